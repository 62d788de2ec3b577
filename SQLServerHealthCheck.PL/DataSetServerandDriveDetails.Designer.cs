namespace SQLServerHealthCheck.PL
{
    /// <summary>
    /// Typed DataSet of the drives subreport of the Installation Check report; its one table is filled by TableAdapterServerandDriveDetails.
    /// </summary>
    [global::System.ComponentModel.DesignerCategory("code")]
    public class DataSetServerandDriveDetails : global::System.Data.DataSet
    {
        public DataSetServerandDriveDetails()
        {
            this.Tables.Add(new global::System.Data.DataTable("ServerandDriveDetails"));
        }

        public global::System.Data.DataTable ServerandDriveDetails
        {
            get
            {
                return this.Tables["ServerandDriveDetails"];
            }
        }
    }
}

namespace SQLServerHealthCheck.PL.DataSetServerandDriveDetailsTableAdapters
{
    public class TableAdapterServerandDriveDetails : global::SQLServerHealthCheck.PL.RepositoryTableAdapter
    {
        public TableAdapterServerandDriveDetails()
            : base(@"SELECT [srv].[ServerID], [srv].[Name] AS [ServerName], [d].[Drive], [d].[FreeSpaceInGB], [d].[TotalSpaceInGB]
                FROM [dbo].[ServerDrive] AS [d]
                INNER JOIN [dbo].[Server] AS [srv] ON [srv].[ServerID] = [d].[ServerID]
                ORDER BY [srv].[Name], [d].[Drive]")
        {
        }
    }
}
