/*
 * Installs the health-check database on a chosen SQL Server instance and points the application at
 * it. Install first checks that master is reachable. It then reads a SQLCMD-style script shipped
 * beside the executable, strips its SQLCMD directives and fills in its variables, asking the two
 * path helpers where master's data and log files live. The finished script runs through SMO on a
 * master connection, and only after it succeeds is the new database's connection string written to
 * the executable's appSettings.
 */
using System;
using System.IO;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using System.Configuration;
using System.Windows.Forms;

namespace SQLServerHealthCheck.SQLServer
{
    public static class DatabaseInstaller
    {
        /// <summary>
        /// Does nothing when master on the instance cannot be reached; any failure during install
        /// is shown to the user, and the setting stays unchanged.
        /// </summary>
        public static void Install(string instanceName)
        {
            // Connection string for the database the script creates; nothing connects with it
            // here, it is only saved to the config once the script has run.
            string connectionString = String.Format("Server={0};Database={1};Integrated Security=True;", instanceName, "SQLServerOptimizer");
            string masterConnectionString = String.Format("Server={0};Database={1};Integrated Security=True;", instanceName, "Master");

            if (CollectServerAndServiceData.IsSQLServerAccessible(masterConnectionString))
            {
                try
                {
                    // The script is expected in a Database folder under the executable's
                    // directory; if the file is missing, the open throws and the catch below shows
                    // the message.
                    string sqlScript = Application.StartupPath + "\\Database\\SQLServerHealthCheck.Database.sql";

                    FileInfo fi = new FileInfo(sqlScript);
                    string sql;
                    using (StreamReader reader = fi.OpenText()) sql = reader.ReadToEnd();
                    // SMO runs plain T-SQL, not SQLCMD mode, so these exact :setvar and :on error
                    // lines are deleted and each $(...) variable is replaced by its literal value.
                    // A directive whose text differs even slightly would stay in the script and
                    // make the run fail.
                    sql = sql.Replace(":setvar DatabaseName \"SQLServerOptimizer\"", "");
                    sql = sql.Replace(":setvar DefaultDataPath \"C:\\Program Files\\Microsoft SQL Server\\MSSQL10.MSSQLSERVER\\MSSQL\\DATA\\\"", "");
                    sql = sql.Replace(":setvar DefaultLogPath \"C:\\Program Files\\Microsoft SQL Server\\MSSQL10.MSSQLSERVER\\MSSQL\\DATA\\\"", "");
                    sql = sql.Replace(":on error exit", "");
                    sql = sql.Replace("$(DatabaseName)", "SQLServerOptimizer");
                    sql = sql.Replace("$(DefaultDataPath)", GetDataFilePath(instanceName));
                    sql = sql.Replace("$(DefaultLogPath)", GetLogFilePath(instanceName));

                    using (SqlConnection serverConnection = new SqlConnection(masterConnectionString))
                    {
                        Server server = new Server(new ServerConnection(serverConnection));
                        // ServerConnection.ExecuteNonQuery splits the script on GO separators,
                        // which a single SqlCommand would not accept.
                        server.ConnectionContext.ExecuteNonQuery(sql);
                    }

                    Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    // The ConnectionStringSSHCDatabase key must already exist in the config file,
                    // otherwise this throws and the catch shows it.
                    config.AppSettings.Settings["ConnectionStringSSHCDatabase"].Value = connectionString;
                    config.Save(ConfigurationSaveMode.Modified);
                    // Refreshing the section lets later ConfigurationManager.AppSettings reads in
                    // this process, such as those in the issue checks, see the new connection
                    // string without a restart.
                    ConfigurationManager.RefreshSection("appSettings");

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private static string GetDataFilePath(string databaseserver)
        {
            string datafilePath = "";

            try
            {
                using (SqlConnection sqlConn = new SqlConnection("Server=" + databaseserver + ";Database=master;Integrated Security=True"))
                {
                    sqlConn.Open();

                    // dbid 1 is master and fileid 1 is its primary data file. The substring keeps
                    // the physical path up to where the logical name starts, e.g. filename
                    // C:\Data\master.mdf with name master gives C:\Data\. If the logical name does
                    // not appear in the path, CHARINDEX returns 0 and the result is empty.
                    SqlCommand sqlCmdDataPath = new SqlCommand(@"select SUBSTRING([filename],0, CHARINDEX([name],[filename],0)) as DataFilePath from sys.sysaltfiles where dbid=1 and fileid=1", sqlConn);
                    SqlDataReader reader = sqlCmdDataPath.ExecuteReader();

                    if (reader.Read())
                    {
                        datafilePath = reader["DataFilePath"].ToString();
                    }
                    reader.Close();
                }

            }
            catch (SqlException ex)
            {
                // A SqlException is shown, and the method then returns the initial value, which
                // the script receives in place of a path.
                MessageBox.Show(ex.Message);
            }

            return datafilePath;
        }

        private static string GetLogFilePath(string databaseserver)
        {
            string logfilePath = "";

            try
            {
                using (SqlConnection sqlConnLogPath = new SqlConnection("Server=" + databaseserver + ";Database=master;Integrated Security=true"))
                {
                    sqlConnLogPath.Open();

                    // Same as the data path query but with fileid 2, master's log file, e.g.
                    // C:\Data\mastlog.ldf with name mastlog gives C:\Data\.
                    SqlCommand sqlCmdLogPath = new SqlCommand(@"select SUBSTRING([filename],0, CHARINDEX([name],[filename],0))  as LogFilePath from sys.sysaltfiles where dbid=1 and fileid=2", sqlConnLogPath);
                    SqlDataReader reader = sqlCmdLogPath.ExecuteReader();

                    if (reader.Read())
                    {
                        logfilePath = reader["LogFilePath"].ToString();
                    }

                    reader.Close();
                }

            }
            catch (SqlException ex)
            {
                MessageBox.Show(ex.Message);
            }

            return logfilePath;
        }
    }
}
