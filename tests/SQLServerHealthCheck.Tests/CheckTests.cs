/*
 * Runs each health check through its static entry point against the instances in Instances, then
 * reads what the check stored back through a new HealthCheckDataContext on the repository database
 * and compares it with fixed expected values. Setting reads a configuration option straight from
 * an instance's master database, so a test can see that an option a check switched on is back as
 * it was. The tests share the repository and the static members of the check classes, and nothing
 * here clears them, so every Single and exact count rests on what the checks leave there.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using SQLServerHealthCheck.Model;
using SQLServerHealthCheck.PL;
using SQLServerHealthCheck.SQLServer;
using Xunit;

namespace SQLServerHealthCheck.Tests
{
    /// <summary>
    /// The four checks as the control panel runs them, against the SQL Server stand-in's host localhost
    /// (stubs/hosts/localhost.json), read back from the repository.
    /// </summary>
    public class CheckTests
    {
        /// <summary>
        /// The default instance and the named instance SALES; the installation check test adds a
        /// third, NOSUCH, which is expected not to answer.
        /// </summary>
        private static readonly List<string> Instances = new List<string> { "localhost", @"localhost\SALES" };

        private static HealthCheckDataContext Repository()
        {
            return new HealthCheckDataContext("Server=localhost;Database=SQLServerHealthCheck;Integrated Security=True");
        }

        /// <summary>The value in use of a configuration option of an instance.</summary>
        private static int Setting(string instance, string option)
        {
            using (var conn = new SqlConnection("Server=" + instance + ";Database=master;Integrated Security=True"))
            {
                conn.Open();
                // An option name that matches no row makes ExecuteScalar return null, and the
                // unboxing cast below then throws, failing the test.
                var cmd = new SqlCommand("SELECT CAST(value_in_use as int) FROM sys.configurations WHERE name=@option", conn);
                cmd.Parameters.AddWithValue("@option", option);
                return (int)cmd.ExecuteScalar();
            }
        }

        [Fact]
        public void InstallationCheckStoresTheServerItsInstancesAndDrivesAndListsAnUnreachableInstance()
        {
            // NOSUCH is expected in arrInstallationCheck, the list of unreachable instances, and
            // not among the returned errors, so errors must stay empty.
            var errors = InstallationCheck.GenerateServicesOverview(new List<string> { "localhost", @"localhost\SALES", @"localhost\NOSUCH" });

            Assert.Empty(errors);
            Assert.Equal(new[] { @"localhost\NOSUCH" }, InstallationCheck.arrInstallationCheck.Cast<string>());
            var server = Repository().Servers.Single();
            Assert.Equal("localhost", server.Name);
            Assert.Equal(8, server.ProcessorCount);
            // 32768 MB of memory.
            Assert.Equal(32, server.MemoryInGB);
            Assert.Equal("Microsoft Windows Server 2019 Standard", server.OSVersion);
            var instances = server.Services.Where(s => s.ServiceTypeID == 1).OrderBy(s => s.Name).ToList();
            Assert.Equal(new[] { "", "sales" }, instances.Select(s => s.Name));
            // Both lists follow the order of the names above, the default instance's empty name
            // first and sales second.
            Assert.Equal(new[] { "15.00.2000.5", "13.00.5026.0" }, instances.Select(s => s.ProductVersion));
            Assert.Equal("SP2", instances[1].Description);
            // Counts every stored service that is not an instance, that is, each one whose
            // ServiceTypeID is not 1.
            Assert.Equal(4, server.Services.Count(s => s.ServiceTypeID != 1));
            // Free and total space are MB / 1024: 8100 of 102400 MB on D.
            var d = server.ServerDrives.Single(x => x.Drive == 'D');
            Assert.Equal(7.91m, d.FreeSpaceInGB);
            Assert.Equal(100m, d.TotalSpaceInGB);
            // The options switched on for the queries are back as they were.
            Assert.Equal(0, Setting("localhost", "xp_cmdshell"));
            Assert.Equal(0, Setting("localhost", "Ole Automation Procedures"));
        }

        [Fact]
        public void ServicesOfAHostThatCannotBeReachedAreAnError()
        {
            // errors is static and may still hold errors from an earlier call, so it is emptied
            // before the call whose error count is checked.
            InstallationCheck.errors = new List<System.Exception>();
            Server server = new Server { Name = "nosuchhost" };

            InstallationCheck.FillServices(Repository(), new List<Server> { server });

            Assert.Single(InstallationCheck.errors);
            Assert.Empty(server.Services);
        }

        [Fact]
        public void DatabaseCheckKeepsADatabaseMetOncePerFileOnceWithAllItsFiles()
        {
            // An empty result means no instance raised an error while its databases were read.
            Assert.Empty(DatabasesCheck.GenerateDatabasesOverview(Instances));

            var dc = Repository();
            var sales = dc.Databases.Single(x => x.DatabaseName == "Sales");
            Assert.Equal(new[] { "Sales.mdf", "Sales_Archive.ndf", "Sales_log.ldf" }, sales.DatabaseFiles.Select(f => f.File).OrderBy(f => f));
            Assert.Equal(new[] { "ARCHIVE", "LOG", "PRIMARY" }, sales.DatabaseFiles.Select(f => f.FileGroup).OrderBy(f => f));
            Assert.Equal(100m, sales.DatabaseFiles.Single(f => f.File == "Sales_Archive.ndf").SizeInMb);
            Assert.Equal(new System.DateTime(2026, 12, 12, 23, 14, 0), sales.LatestFullBackup);
            Assert.Equal(new System.DateTime(2026, 12, 13, 14, 0, 0), sales.LatestLogBackup);
            Assert.Null(dc.Databases.Single(x => x.DatabaseName == "HR").LatestFullBackup);
            // The offline database builds no query, so it does not come back; Inventory, whose owner login is gone, does.
            Assert.Equal("", dc.Databases.Single(x => x.DatabaseName == "Inventory").Owner);
            // Only databases of the SALES instance, whose service is stored under the lower-case
            // name sales.
            Assert.Equal(new[] { "Inventory", "master", "model", "msdb", "tempdb" }, dc.Databases.Where(x => x.Service.Name == "sales").Select(x => x.DatabaseName).OrderBy(x => x));
        }

        [Fact]
        public void PerformanceCheckStoresIndexFragmentationOfUserDatabasesOnly()
        {
            Assert.Empty(PerformanceCheck.GeneratePerformanceOverview(Instances));

            var dc = Repository();
            // System databases must not appear; only the three user databases have table rows.
            Assert.Equal(new[] { "HR", "Inventory", "Sales" }, dc.DatabaseTableDetails.Select(t => t.Database.DatabaseName).Distinct().OrderBy(x => x));
            var orders = dc.DatabaseTableDetails.Single(t => t.TableName == "Orders").IndexFragmentationDetails.ToList();
            // The index with no fragmentation is left out; the rest, at their leaf level, follow the script's thresholds.
            Assert.Equal(new[] { "REBUILD THIS INDEX", "DEFRAG THIS INDEX" }, orders.OrderBy(i => i.IndexType).Select(i => i.Recommendation));
            // Both lists are ordered by IndexType, so PK_Orders pairs with REBUILD THIS INDEX and
            // IX_Orders_CustomerID with DEFRAG THIS INDEX.
            Assert.Equal(new[] { "PK_Orders", "IX_Orders_CustomerID" }, orders.OrderBy(i => i.IndexType).Select(i => i.IndexName));
            var heap = dc.DatabaseTableDetails.Single(t => t.TableName == "ImportLog").IndexFragmentationDetails.Single();
            Assert.Equal("CREATE A CLUSTERED INDEX THEN DROP IT", heap.Recommendation);
            // Fragmentation is stored as text with three decimals, so it is compared as the string
            // 66.667.
            Assert.Equal("66.667", heap.Fragmentation);
        }

        [Fact]
        public void SQLAgentCheckKeepsEachJobOnceWithItsLastRun()
        {
            Assert.Empty(SQLAgentCheck.GenerateSQLAgentJobsOverview(Instances));

            var jobs = Repository().SQLAgentJobDetails.ToList();
            // Five jobs over both instances; a job with several history rows must still appear
            // only once.
            Assert.Equal(5, jobs.Count);
            // Two history rows match its last run; the first is kept.
            var maintenance = jobs.Single(j => j.JobName == "Index maintenance");
            Assert.Equal("Fail", maintenance.LastRunStatus);
            // Duration is in seconds: 3723 is 3600 + 2 * 60 + 3, the 1:02:03 named below.
            Assert.Equal(3723, maintenance.Duration);
            // Started at 1:30:00 and ran 1:02:03.
            Assert.Equal("Dec 13 2026  2:32AM", maintenance.LastRunDateTime);
            var never = jobs.Single(j => j.JobName == "Load sales feed");
            Assert.Equal("Disabled", never.Enabled);
            // A job that has never run has no duration.
            Assert.Null(never.Duration);
            // SALES hides the advanced options, as by default; the check shows them for its query only.
            Assert.Equal("Retry", jobs.Single(j => j.JobName == "Stock reconciliation").LastRunStatus);
            Assert.Equal(0, Setting(@"localhost\SALES", "show advanced options"));
        }

        [Fact]
        public void SQLAgentReportShowsTheCollectedJobs()
        {
            // The check runs first so that the repository holds the jobs the report reads.
            SQLAgentCheck.GenerateSQLAgentJobsOverview(Instances);
            using (var report = new SQLAgentJobResults(new HealthCheckControlPanel()))
            {
                report.Show();
                // Handles the messages queued while showing the form, so that its start-up work
                // has run before the grid is read.
                Application.DoEvents();

                var grid = report.Controls.Find("DataSet1", true).OfType<DataGridView>().Single();
                Assert.Equal(5, grid.Rows.Count);
                // InstanceName holds the lower-case service name, as stored in the repository.
                Assert.Contains(grid.Rows.Cast<DataGridViewRow>(), r => (string)r.Cells["JobName"].Value == "Stock reconciliation" && (string)r.Cells["InstanceName"].Value == "sales");
            }
        }
    }
}
