namespace SQLServerHealthCheck.PL
{
    /// <summary>
    /// Typed DataSet of the Performance Check report: tables of each user database with their index fragmentation; its one table is filled by TableAdapterPerformanceDetails.
    /// </summary>
    [global::System.ComponentModel.DesignerCategory("code")]
    public class DataSetPerformanceDetails : global::System.Data.DataSet
    {
        public DataSetPerformanceDetails()
        {
            this.Tables.Add(new global::System.Data.DataTable("DataTablePerformanceDetails"));
        }

        public global::System.Data.DataTable DataTablePerformanceDetails
        {
            get
            {
                return this.Tables["DataTablePerformanceDetails"];
            }
        }
    }
}

namespace SQLServerHealthCheck.PL.DataSetPerformanceDetailsTableAdapters
{
    public class TableAdapterPerformanceDetails : global::SQLServerHealthCheck.PL.RepositoryTableAdapter
    {
        public TableAdapterPerformanceDetails()
            : base(@"SELECT [d].[DatabaseName], [t].[TableName], [i].[IndexName], [i].[IndexType], [i].[IndexSize], [i].[Statistics_LastUpdatedDate], [i].[Fragmentation], [i].[Recommendation]
                FROM [dbo].[DatabaseTableDetail] AS [t]
                INNER JOIN [dbo].[Database] AS [d] ON [d].[DatabaseID] = [t].[DatabaseID]
                INNER JOIN [dbo].[IndexFragmentationDetail] AS [i] ON [i].[DatabaseTableDetailID] = [t].[DatabaseTableDetailID]
                ORDER BY [d].[DatabaseName], [t].[TableName], [i].[IndexName]")
        {
        }
    }
}
