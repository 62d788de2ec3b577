namespace SQLServerHealthCheck.PL
{
    /// <summary>
    /// Typed DataSet of the Database Check report: databases with their files; its one table is filled by TableAdapterDatabaseandFiles.
    /// </summary>
    [global::System.ComponentModel.DesignerCategory("code")]
    public class DataSetDatabaseandFiles : global::System.Data.DataSet
    {
        public DataSetDatabaseandFiles()
        {
            this.Tables.Add(new global::System.Data.DataTable("DataTableDatabaseandFiles"));
        }

        public global::System.Data.DataTable DataTableDatabaseandFiles
        {
            get
            {
                return this.Tables["DataTableDatabaseandFiles"];
            }
        }
    }
}

namespace SQLServerHealthCheck.PL.DataSetDatabaseandFilesTableAdapters
{
    public class TableAdapterDatabaseandFiles : global::SQLServerHealthCheck.PL.RepositoryTableAdapter
    {
        public TableAdapterDatabaseandFiles()
            : base(@"SELECT [srv].[Name] AS [ServerName], [svc].[Name] AS [InstanceName], [d].[DatabaseName], [d].[Owner], [d].[Collation], [d].[RecoveryModel], [d].[State], [d].[CompatibilityLevel], [d].[DatabaseVersion], [d].[CreateDate], [d].[LatestFullBackup], [d].[LatestDifferentialBackup], [d].[LatestLogBackup], [f].[File], [f].[FileGroup], [f].[Drive], [f].[SizeInMb]
                FROM [dbo].[Database] AS [d]
                INNER JOIN [dbo].[Service] AS [svc] ON [svc].[ServiceID] = [d].[ServiceID]
                INNER JOIN [dbo].[Server] AS [srv] ON [srv].[ServerID] = [svc].[ServerID]
                LEFT OUTER JOIN [dbo].[DatabaseFile] AS [f] ON [f].[DatabaseID] = [d].[DatabaseID]
                ORDER BY [srv].[Name], [svc].[Name], [d].[DatabaseName], [f].[File]")
        {
        }
    }
}
