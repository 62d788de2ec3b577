/*
 * Integration tests drive the health-check repository on live local SQL Server instances through
 * HealthCheckDataContext, the database installer, InstallationCheck and BackupRestore. Each test
 * builds its own context from a connection string and checks results by counting or reading rows
 * back. The ClearAll and restore tests share one database on the default instance, and the restore
 * test clears it first so its own row is the only server left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using InstallHealthCheckDatabase;
using SQLServerHealthCheck.Model;
using SQLServerHealthCheck.SQLServer;
using Xunit;

namespace SQLServerHealthCheck.Tests
{
    /// <summary>
    /// The repository on the SQL Server stand-in: its setup action, ClearAll, backup and restore.
    /// </summary>
    public class RepositoryTests
    {
        /// <summary>
        /// Default local instance with Windows authentication; the setup test instead targets the
        /// named instance SALES.
        /// </summary>
        private const string Repository = "Server=localhost;Database=SQLServerHealthCheck;Integrated Security=True";

        [Fact]
        public void SetupActionCreatesTheRepositoryOnTheNamedServer()
        {
            Assert.True(new SQLHealthCheckDBInstaller().RunDBSetup(@"localhost\SALES"));

            HealthCheckDataContext dc = new HealthCheckDataContext(@"Server=localhost\SALES;Database=SQLServerHealthCheck;Integrated Security=True");
            // A freshly installed repository is expected to clear to 0 and hold no servers.
            Assert.Equal(0, dc.ClearAll());
            Assert.Equal(0, dc.Servers.Count());
        }

        [Fact]
        public void ReachabilityIsTrueForARunningInstanceAndFalseForAnUnknownOne()
        {
            // Replaces the shared static errors list before the checks run.
            InstallationCheck.errors = new List<Exception>();

            Assert.True(InstallationCheck.IsSQLServerAccessible("Server=localhost;database=master;Integrated Security=True"));
            Assert.False(InstallationCheck.IsSQLServerAccessible(@"Server=localhost\NOSUCH;database=master;Integrated Security=True"));
        }

        [Fact]
        public void ClearAllEmptiesWhatTheCollectionFills()
        {
            HealthCheckDataContext dc = new HealthCheckDataContext(Repository);
            Server server = new Server { Name = "cleared" };
            Service service = new Service { Name = "", ServiceTypeID = 1, Server = server };
            // The whole object graph hangs off one server, so the single InsertOnSubmit below
            // inserts every related row through its associations.
            server.ServerDrives.Add(new ServerDrive { Drive = 'C', FreeSpaceInGB = 1.5m, TotalSpaceInGB = 10m });
            Database database = new Database { DatabaseName = "Sales", Service = service };
            database.DatabaseFiles.Add(new DatabaseFile { File = "Sales.mdf", SizeInMb = 10 });
            DatabaseTableDetail table = new DatabaseTableDetail { TableName = "Orders" };
            table.IndexFragmentationDetails.Add(new IndexFragmentationDetail { IndexName = "PK_Orders", Statistics_LastUpdatedDate = DateTime.Today });
            database.DatabaseTableDetails.Add(table);
            service.SQLAgentJobDetails.Add(new SQLAgentJobDetails { JobName = "Backup", Duration = 3 });
            dc.Servers.InsertOnSubmit(server);
            dc.SubmitChanges();
            // One row at the deepest level of the graph shows the full chain was written.
            Assert.Equal(1, dc.IndexFragmentationDetails.Count());

            Assert.Equal(0, dc.ClearAll());

            // A sum of 0 holds only when every one of the eight tables is empty.
            Assert.Equal(0, dc.Servers.Count() + dc.Services.Count() + dc.ServerDrives.Count() + dc.Databases.Count() + dc.DatabaseFiles.Count()
                + dc.DatabaseTableDetails.Count() + dc.IndexFragmentationDetails.Count() + dc.SQLAgentJobDetails.Count());
        }

        [Fact]
        public void RestoreBringsBackWhatTheBackupSaved()
        {
            // The GUID in format N is 32 hex digits without hyphens, giving a unique file name in
            // the temp folder.
            string backup = Path.Combine(Path.GetTempPath(), "SQLServerHealthCheck_" + Guid.NewGuid().ToString("N") + ".bak");
            HealthCheckDataContext dc = new HealthCheckDataContext(Repository);
            // Clearing first means Single at the end finds exactly one server.
            dc.ClearAll();
            Server server = new Server { Name = "before backup" };
            dc.Servers.InsertOnSubmit(server);
            dc.SubmitChanges();

            Assert.Empty(BackupRestore.BackupDatabase(backup));
            server.Name = "after backup";
            dc.SubmitChanges();
            Assert.Empty(BackupRestore.RestoreDatabase(backup));

            // A new context is used because the first one's cached entity would still show the
            // renamed value.
            Assert.Equal("before backup", new HealthCheckDataContext(Repository).Servers.Single().Name);
            File.Delete(backup);
        }
    }
}
