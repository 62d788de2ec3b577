namespace SQLServerHealthCheck.PL
{
    /// <summary>
    /// Typed DataSet of the Installation Check report: servers with their services and instances; its one table is filled by ServerandInstancesTableAdapter.
    /// </summary>
    [global::System.ComponentModel.DesignerCategory("code")]
    public class DataSetServerandInstances : global::System.Data.DataSet
    {
        public DataSetServerandInstances()
        {
            this.Tables.Add(new global::System.Data.DataTable("ServerandInstances"));
        }

        public global::System.Data.DataTable ServerandInstances
        {
            get
            {
                return this.Tables["ServerandInstances"];
            }
        }
    }
}

namespace SQLServerHealthCheck.PL.DataSetServerandInstancesTableAdapters
{
    public class ServerandInstancesTableAdapter : global::SQLServerHealthCheck.PL.RepositoryTableAdapter
    {
        public ServerandInstancesTableAdapter()
            : base(@"SELECT [srv].[ServerID], [srv].[Name] AS [ServerName], [srv].[ProcessorCount], [srv].[ProcessorType], [srv].[MemoryInGB], [srv].[OSVersion], [svc].[Name] AS [ServiceName], [svc].[ServiceTypeID], [svc].[LogOnAs], [svc].[StartMode], [svc].[ProductVersion], [svc].[Edition], [svc].[Description]
                FROM [dbo].[Server] AS [srv]
                LEFT OUTER JOIN [dbo].[Service] AS [svc] ON [svc].[ServerID] = [srv].[ServerID]
                ORDER BY [srv].[Name], [svc].[ServiceTypeID], [svc].[Name]")
        {
        }
    }
}
