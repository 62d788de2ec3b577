using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace InstallHealthCheckDatabase
{
    [RunInstaller(true)]
    public class SQLHealthCheckDBInstaller : Installer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        public SQLHealthCheckDBInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion

        public override void Install(System.Collections.IDictionary stateSaver)
        {
            base.Install(stateSaver);
            // The "dbname" parameter carries the server name. A missing parameter throws here,
            // outside RunDBSetup's try block, so the install fails instead of showing a message
            // box. A setup that failed fails the install too.
            if (!RunDBSetup(Context.Parameters["dbname"].ToString())) throw new InstallException("The SQLServerHealthCheck database was not created.");
        }

        public bool RunDBSetup(string databaseserver)
        {
            try
            {

                // Get the path to the SQL Query, which ships beside this assembly (installutil's own
                // folder is the startup path while it runs the setup action)
                string databaseSetupFile = Path.GetDirectoryName(typeof(SQLHealthCheckDBInstaller).Assembly.Location) + @"\SQLServerHealthCheck.Database.sql";

                // Blank the script's own :setvar lines so that the DefaultDataPath value passed
                // with -v on the command line is the one SQLCMD uses.
                this.ReplaceInFile(databaseSetupFile, ":setvar DefaultDataPath \"\"", string.Empty);
                this.ReplaceInFile(databaseSetupFile, ":setvar DefaultLogPath \"\"", string.Empty);
                // Collapse doubled backslashes, e.g. "HOST\\INST" becomes "HOST\INST".
                databaseserver = databaseserver.Replace("\\\\", "\\");
                // Quotes are stripped so the values cannot break out of the quoted arguments.
                string arguments = "-S\"" + databaseserver.Replace("\"", string.Empty) + "\" -vDefaultDataPath=\"" + this.GetDataFilePath(databaseserver).Replace("\"", string.Empty) + "\" -i\"" + databaseSetupFile + "\"";
                // Doubled backslashes are collapsed; then a backslash that ends a quoted value, as
                // the data path always does, is doubled so that it does not escape the closing quote.
                arguments = arguments.Replace("\\\\", "\\").Replace("\\\"", "\\\\\"");
                ProcessStartInfo startInfo = new ProcessStartInfo("SQLCMD", arguments);
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.RedirectStandardOutput = true;
                using (Process sqlProc = new Process())
                {
                    sqlProc.StartInfo = startInfo;
                    sqlProc.Start();

                    // Wait for SQLCMD to create the database, reading its output so that a full pipe
                    // cannot stall it; a run that fails is an error.
                    string output = sqlProc.StandardOutput.ReadToEnd();
                    sqlProc.WaitForExit();
                    if (sqlProc.ExitCode != 0) throw new Exception("SQLCMD exited with code " + sqlProc.ExitCode + ": " + output);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "    " + ex.StackTrace);
                return false;
            }
            // Returns false when the setup failed; the error is shown to the user.
            return true;
        }
        private string GetDataFilePath(string databaseserver)
        {
            string databasepath = "";
            SqlConnectionStringBuilder connectionBuilder = new SqlConnectionStringBuilder();
            connectionBuilder.DataSource = databaseserver;
            connectionBuilder.InitialCatalog = "master";
            // Connects with the Windows identity of the installing account.
            connectionBuilder.IntegratedSecurity = true;
            using (SqlConnection SqlConn = new SqlConnection(connectionBuilder.ConnectionString))
            {
                SqlConn.Open();
                // Cuts master's primary file path just before its logical name to leave the folder,
                // e.g. "C:\Data\master.mdf" with name "master" gives "C:\Data\". If the name does not
                // appear in the path, the result is an empty string.
                SqlCommand SqlComm = new SqlCommand("select SUBSTRING([filename],0, CHARINDEX([name],[filename],0)) as DataFilePath from sys.sysaltfiles where dbid=1 and fileid=1", SqlConn);
                SqlDataReader DataReader = SqlComm.ExecuteReader();
                // With no row, an empty path is returned and passed on as the data path.
                if (DataReader.Read())
                {
                    databasepath = DataReader["DataFilePath"].ToString();
                }
                DataReader.Close();
            }
            return databasepath;
        }
        public void ReplaceInFile(string filePath, string searchText, string replaceText)
        {
            StreamReader reader = new StreamReader(filePath);
            string content = reader.ReadToEnd();
            reader.Close();

            // searchText is treated as a regular expression, so any metacharacters in it must be
            // escaped by the caller.
            content = Regex.Replace(content, searchText, replaceText);

            StreamWriter writer = new StreamWriter(filePath);
            writer.Write(content);
            writer.Close();
        }
    }
}
