namespace SQLServerHealthCheck.PL
{
    /// <summary>
    /// Typed DataSet of the SQL Agent Check report: the jobs of each instance; its one table is filled by TableAdapterSQLAgentJobDetails.
    /// </summary>
    [global::System.ComponentModel.DesignerCategory("code")]
    public class DataSetSQLAgentJobResults : global::System.Data.DataSet
    {
        public DataSetSQLAgentJobResults()
        {
            this.Tables.Add(new global::System.Data.DataTable("DataTableSQLAgentJobDetails"));
        }

        public global::System.Data.DataTable DataTableSQLAgentJobDetails
        {
            get
            {
                return this.Tables["DataTableSQLAgentJobDetails"];
            }
        }
    }
}

namespace SQLServerHealthCheck.PL.DataSetSQLAgentJobResultsTableAdapters
{
    public class TableAdapterSQLAgentJobDetails : global::SQLServerHealthCheck.PL.RepositoryTableAdapter
    {
        public TableAdapterSQLAgentJobDetails()
            : base(@"SELECT [srv].[Name] AS [ServerName], [svc].[Name] AS [InstanceName], [j].[JobName], [j].[Enabled], [j].[LastRunStatus], [j].[Category], [j].[LastRunDateTime], [j].[Duration]
                FROM [dbo].[SQLAgentJobDetails] AS [j]
                INNER JOIN [dbo].[Service] AS [svc] ON [svc].[ServiceID] = [j].[ServiceID]
                INNER JOIN [dbo].[Server] AS [srv] ON [srv].[ServerID] = [svc].[ServerID]
                ORDER BY [srv].[Name], [svc].[Name], [j].[JobName]")
        {
        }
    }
}
