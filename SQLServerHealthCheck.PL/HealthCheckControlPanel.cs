/*
 * Maintains a list of SQL Server instances and runs four kinds of health-check collection against
 * them. On load it fills the list from a network enumeration, and the user can also add or remove
 * names by hand. Each name is probed with a Windows-authenticated connection to master, and its
 * icon shows the result: index 0 for reachable, index 1 for not. Each Collect Data button first
 * rebuilds SQLServerInstances from the selected rows, or from every row if none is selected. It
 * then checks the store named by the ConnectionStringTemplate app setting and calls the matching
 * SQLServer Generate method. After that it reads the static arr collections on the SQLServer check
 * classes to report instances that failed, and writes any returned exceptions to the exception
 * file. Each Show Report button opens a results form and passes this form to it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;

namespace SQLServerHealthCheck.PL
{
    public partial class HealthCheckControlPanel : System.Windows.Forms.Form
    {
        private HealthCheckControlPanel hccp;
        /// <summary>
        /// Rebuilt by AddSQLInstanceCollection at the start of every Collect Data handler and
        /// passed to the Generate method, so its contents reflect only the most recent collection
        /// run.
        /// </summary>
        public List<String> SQLServerInstances = new List<string>();

        public HealthCheckControlPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Validates and adds a typed instance name. A blank or whitespace-only entry is rejected.
        /// A name whose trimmed text already matches a row exactly is also rejected. Any other name
        /// is probed and added whether or not the probe succeeds, and only the probe result changes
        /// its icon.
        /// </summary>
        private void btnAddSQLInstance_Click(object sender, EventArgs e)
        {
            if (txtSQLInstance.Text.Trim().TrimStart() == "")
            {
                MessageBox.Show("Please enter a valid SQL Server instance name", "SQLServerHealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Uses SQLInstanceAlreadyAdded, which compares case-sensitively, so "SRV01" and
            // "srv01" both pass and become separate rows.
            if (SQLInstanceAlreadyAdded(txtSQLInstance.Text.Trim().TrimStart()))
            {
                MessageBox.Show("SQL Server instance " + txtSQLInstance.Text.Trim() + "  was already added", "SQLServerHealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                // The probe runs on the UI thread, so the form does not respond until
                // IsSQLServerAccessible returns; the wait cursor covers only this branch.
                this.Cursor = Cursors.WaitCursor;
                // The connection string is built from the trimmed text, so an input of "
                // SRV01\SQL2 " becomes "Server=SRV01\SQL2;database=master;Integrated
                // Security=True".
                if (SQLServer.InstallationCheck.IsSQLServerAccessible("Server=" + txtSQLInstance.Text.Trim().TrimStart() + ";database=master;Integrated Security=True"))
                {
                    // Image index 0 is the Database_Server_On bitmap, because AddImagestoImageList
                    // adds it first.
                    lstSQLInstances.Items.Add(txtSQLInstance.Text.Trim().TrimStart(), 0);
                }
                else
                {
                    MessageBox.Show("Couldn't verify connection to the SQLInstance " + txtSQLInstance.Text.Trim().TrimStart() + " but it will still be added to list", "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // Image index 1 is the Database_Server_Off bitmap; the row is added even
                    // though the connection failed.
                    lstSQLInstances.Items.Add(txtSQLInstance.Text.Trim().TrimStart(), 1);
                }

                // The text box is cleared only when a row was added; the blank and duplicate paths
                // leave the text as typed.
                txtSQLInstance.Text = "";
                this.Cursor = Cursors.Default;
            }

                
        }

        /// <summary>
        /// Load order matters: the image list is filled first, then the instance list is populated,
        /// then the old exception file is removed. An exception in any step skips the steps after
        /// it and is reported by one of the two catch blocks.
        /// </summary>
        private void HealthCheckControlPanel_Load(object sender, EventArgs e)
        {
            try
            {
                // Must run before AddSQLInstances so that the ImageIndex values 0 and 1 assigned
                // there refer to the on and off images.
                AddImagestoImageList();
                AddSQLInstances();
                lblStatus.Visible = false;

                //Clean previous exception file
                string strFile = System.Windows.Forms.Application.StartupPath + "\\SQLServerHealthCheck_Exception.txt";
                // Deletes the exception file from the previous run, so a file left over from
                // earlier is gone before this session's handlers write to it with
                // WriteExceptioninFile.
                if (System.IO.File.Exists(strFile))
                {
                    System.IO.File.Delete(strFile);
                }
            }
            catch (System.Security.SecurityException)
            {
                // A SecurityException is shown to the user but not written to the exception file.
                MessageBox.Show("You don't have permission to delete file in path " + System.Windows.Forms.Application.StartupPath, "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show("SQLServerHealthCheck encountered error while showing Report for DatabaseCheck data.Please refer to Exception file for more details", "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Any other load failure is logged with a prefix naming the form and method,
                // followed by the exception message.
                SQLServer.InstallationCheck.WriteExceptioninFile("Form:HealthCheckControlPanel_Load " + " " + "Method: HealthCheckControlPanel_Load " + ex.Message);
            }
        }


        /// <summary>
        /// Removes every selected row. An empty list and a list with no selection each show a
        /// message and return without changing anything.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (lstSQLInstances.Items.Count == 0)
            {
                MessageBox.Show("None entries of SQL Server instances found", "SQLServerHealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            else if (lstSQLInstances.SelectedItems.Count == 0)
            {
                MessageBox.Show("Please select a SQL Server Intance to remove", "SQLServerHealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            else
            {
                foreach (ListViewItem strSelectItem in this.lstSQLInstances.SelectedItems)
                {
                    lstSQLInstances.Items.Remove(strSelectItem);
                }
            }
        }

        /// <summary>
        /// Fills the list from the instances that SqlDataSourceEnumerator finds on the network,
        /// checking each with a Windows-authenticated connection to master. Each row becomes
        /// "server\instance", taken from the first two columns of the enumerator's table, or just
        /// "server" for a default instance, whose instance name is empty. An
        /// instance that can't be reached is still listed, but with the "off" icon and a message
        /// box for each one.
        /// </summary>
        private void AddSQLInstances()
        {
            // GetDataSources blocks while the network is queried, and this runs during Load,
            // before the form is shown.
            System.Data.Sql.SqlDataSourceEnumerator instance = System.Data.Sql.SqlDataSourceEnumerator.Instance;
            System.Data.DataTable table = instance.GetDataSources();

            for (int i = 0; i < table.Rows.Count; i++)
            {
                // A row with ServerName "SRV01" and InstanceName "SQL2" gives "SRV01\SQL2". A row
                // with an empty or DBNull instance name gives just "SRV01", because
                // DBNull.ToString() returns an empty string.
                string strSQLInstance = table.Rows[i][0].ToString() + (table.Rows[i][1].ToString() == "" ? "" : "\\" + table.Rows[i][1].ToString());
                lstSQLInstances.Items.Add(strSQLInstance);
                if (SQLServer.InstallationCheck.IsSQLServerAccessible("Server=" + strSQLInstance + ";database=master;Integrated Security=True"))
                {
                    // Indexing by i works only because the list starts empty when Load calls this
                    // method and each row adds exactly one item, so item i is the one just added.
                    lstSQLInstances.Items[i].ImageIndex = 0;
                }
                else
                {
                    // One message box appears per unreachable instance, and each must be dismissed
                    // before enumeration continues.
                    MessageBox.Show("Couldn't verify connection to the SQLInstance " + strSQLInstance + " but it will still be added to list", "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    lstSQLInstances.Items[i].ImageIndex = 1;
                }
            }
        }


        /// <summary>
        /// Collects performance data for the chosen instances. The ConnectionStringTemplate app
        /// setting must exist, because ToString is called on its value directly. If the store is
        /// unreachable, nothing is collected and only a message is shown.
        /// </summary>
        private void cmdPerfCollectData_Click(object sender, EventArgs e)
        {
            // Runs before the wait cursor is set. With no rows in the list, SQLServerInstances is
            // empty and is still passed to GeneratePerformanceOverview.
            AddSQLInstanceCollection();
            this.Cursor = Cursors.WaitCursor;
            if (SQLServer.InstallationCheck.IsSQLServerAccessible(System.Configuration.ConfigurationManager.AppSettings["ConnectionStringTemplate"].ToString()))
            {
                List<System.Exception> objExceptionToImport;

                objExceptionToImport = SQLServer.PerformanceCheck.GeneratePerformanceOverview(SQLServerInstances);

                // Success requires all three collections to be empty: installation, database and
                // performance. An entry left in any of them from this or an earlier run switches
                // to the problem message.
                if (SQLServer.InstallationCheck.arrInstallationCheck.Count == 0 && SQLServer.DatabasesCheck.arrDatabaseCheck.Count == 0 && SQLServer.PerformanceCheck.arrPerformanceCheck.Count == 0)
                {
                    MessageBox.Show("Performance related data gathered", "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    String objControlException = string.Empty;
                    // Each entry's ToString is appended after three spaces, performance entries
                    // first, then database, then installation. For example, entries A and B give "
                    // A   B".
                    for (int iCntr = 0; iCntr < SQLServer.PerformanceCheck.arrPerformanceCheck.Count; iCntr++)
                    {
                        objControlException = objControlException + "   " + SQLServer.PerformanceCheck.arrPerformanceCheck[iCntr].ToString();
                    }
                    for (int iCntr = 0; iCntr < SQLServer.DatabasesCheck.arrDatabaseCheck.Count; iCntr++)
                    {
                        objControlException = objControlException + "   " + SQLServer.DatabasesCheck.arrDatabaseCheck[iCntr].ToString();
                    }
                    for (int iCntr = 0; iCntr < SQLServer.InstallationCheck.arrInstallationCheck.Count; iCntr++)
                    {
                        objControlException = objControlException + "   " + SQLServer.InstallationCheck.arrInstallationCheck[iCntr].ToString();
                    }

                    MessageBox.Show("Performance related data gathered but there were problems in imporing details of " + objControlException, "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                // This check is separate from the summary above, so a run can show both the
                // information box and this error box. Exception messages are joined with a leading
                // "\n" each, so messages X and Y become "\nX\nY".
                if (objExceptionToImport.Count > 0)
                {
                    string strControlException = "";
                    foreach (System.Exception objException in objExceptionToImport)
                    {
                        strControlException = strControlException + "\n" + objException.Message;
                    }
                    SQLServer.InstallationCheck.WriteExceptioninFile(strControlException);
                    MessageBox.Show("SQLServerHealthCheck encountered error while collecting Performance Check data.Please refer to Exception file for more details", "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("The SQLServerHealthCheck database to store health check details is inaccessible.Please check if database server is up or check the config file to see a valid Server name has been entered.", "SQLServerHealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            // Reached on both branches, so the cursor is restored whether or not the store was
            // reachable.
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Opens a performance results form tied to this form. It becomes a child of the same MDI
        /// parent as this form, if there is one. The cursor is restored before Show.
        /// </summary>
        private void cmdPerformanceShowReport_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            PerformanceHealthCheckResults objPerformanceHealthCheck = new PerformanceHealthCheckResults(this);
            objPerformanceHealthCheck.MdiParent = this.MdiParent;
            this.Cursor = Cursors.Default;
            objPerformanceHealthCheck.Show();
        }

        /// <summary>
        /// Same flow as the performance handler, but success depends only on the database and
        /// installation collections, and the message lists database entries before installation
        /// entries.
        /// </summary>
        private void cmdDatabaseCollectData_Click(object sender, EventArgs e)
        {
            AddSQLInstanceCollection();
            this.Cursor = Cursors.WaitCursor;
            if (SQLServer.InstallationCheck.IsSQLServerAccessible(System.Configuration.ConfigurationManager.AppSettings["ConnectionStringTemplate"].ToString()))
            {
                List<System.Exception> objExceptionToImport;

                // Receives the instance list just rebuilt by AddSQLInstanceCollection.
                objExceptionToImport = SQLServer.DatabasesCheck.GenerateDatabasesOverview(SQLServerInstances);

                if (SQLServer.DatabasesCheck.arrDatabaseCheck.Count == 0 && SQLServer.InstallationCheck.arrInstallationCheck.Count == 0)
                {
                    MessageBox.Show("Database Check related data gathered", "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    String objControlException=string.Empty;
                    for (int iCntr = 0; iCntr < SQLServer.DatabasesCheck.arrDatabaseCheck.Count; iCntr++)
                    {
                        objControlException = objControlException + "   " + SQLServer.DatabasesCheck.arrDatabaseCheck[iCntr].ToString();
                    }
                    for (int iCntr = 0; iCntr < SQLServer.InstallationCheck.arrInstallationCheck.Count; iCntr++)
                    {
                        objControlException = objControlException + "   " + SQLServer.InstallationCheck.arrInstallationCheck[iCntr].ToString();
                    }

                    MessageBox.Show("Database Check related data gathered but there were problems in importing details of SQL Instance" + objControlException + " .Please verify connectivity to these instances", "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                if (objExceptionToImport.Count > 0)
                {
                    string strControlException = "";
                    foreach (System.Exception objException in objExceptionToImport)
                    {
                        strControlException = strControlException + "\n" + objException.Message;
                    }
                    SQLServer.InstallationCheck.WriteExceptioninFile(strControlException);
                    MessageBox.Show("SQLServerHealthCheck encountered error while collecting DatabaseCheck data.Please refer to Exception file for more details", "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            else
            {
                MessageBox.Show("The SQLServerHealthCheck database to store health check details is inaccessible.Please check if database server is up or check the config file to see a valid Server name has been entered.", "SQLServerHealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Opens the database results form with this form as its constructor argument and the same
        /// MdiParent.
        /// </summary>
        private void cmdDatabaseShowReport_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            DatabaseCheckResults objDatabaseHealthCheck = new DatabaseCheckResults(this);
            objDatabaseHealthCheck.MdiParent = this.MdiParent;
            this.Cursor = Cursors.Default;
            objDatabaseHealthCheck.Show();
        }



        /// <summary>
        /// Same flow as the other collect handlers. Only arrInstallationCheck decides between the
        /// success message and the problem message.
        /// </summary>
        private void cmdInstallCollectData_Click(object sender, EventArgs e)
        {
            AddSQLInstanceCollection();
            this.Cursor = Cursors.WaitCursor;
            if (SQLServer.InstallationCheck.IsSQLServerAccessible(System.Configuration.ConfigurationManager.AppSettings["ConnectionStringTemplate"].ToString()))
            {
                List<System.Exception> objExceptionToImport;

                objExceptionToImport = SQLServer.InstallationCheck.GenerateServicesOverview(SQLServerInstances);
                if (SQLServer.InstallationCheck.arrInstallationCheck.Count == 0)
                {
                    MessageBox.Show("Installation Check related data gathered", "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    String objControlException = string.Empty;                        
                    for (int iCntr = 0; iCntr < SQLServer.InstallationCheck.arrInstallationCheck.Count; iCntr++)
                    {
                        objControlException = objControlException + "   " + SQLServer.InstallationCheck.arrInstallationCheck[iCntr].ToString();
                    }

                    MessageBox.Show("Installation Check related data gathered but there were problems in importing details of SQL Instance" + objControlException + " .Please verify connectivity to these instances", "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                if (objExceptionToImport.Count > 0)
                {
                    string strControlException = "";
                    foreach (System.Exception objException in objExceptionToImport)
                    {
                        strControlException = strControlException + "\n" + objException.Message;
                    }
                    SQLServer.InstallationCheck.WriteExceptioninFile(strControlException);
                    MessageBox.Show("SQLServerHealthCheck encountered error while collecting InstallationCheck data.Please refer to Exception file for more details", "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            else
            {
                MessageBox.Show("The SQLServerHealthCheck database to store health check details is inaccessible.Please check if database server is up or check the config file to see a valid Server name has been entered.", "SQLServerHealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            this.Cursor = Cursors.Default;
        }



        /// <summary>
        /// Opens the installation results form with this form as its constructor argument and the
        /// same MdiParent.
        /// </summary>
        private void cmdInstallShowReport_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            InstallationCheckResults objInstallationCheck = new InstallationCheckResults(this);
            objInstallationCheck.MdiParent = this.MdiParent;
            this.Cursor = Cursors.Default;
            objInstallationCheck.Show();
        }

        /// <summary>
        /// Chooses the instances for a collection run. Selected rows win; with no selection every
        /// row is used. For rows A, B and C with only B selected, the result is [B]; with nothing
        /// selected it is [A, B, C]. An empty list gives an empty result.
        /// </summary>
        private void AddSQLInstanceCollection()
        {
            // Clearing first keeps earlier runs from leaving names in the shared list.
            SQLServerInstances.Clear();
            if (lstSQLInstances.SelectedItems.Count == 0)
            {
                foreach (ListViewItem lstItem in lstSQLInstances.Items)
                {
                    SQLServerInstances.Add(lstItem.Text);
                }
            }
            else
            {
                foreach (ListViewItem lstItem in lstSQLInstances.SelectedItems)
                {
                    SQLServerInstances.Add(lstItem.Text);
                }
            }
        }

        /// <summary>
        /// Same flow as the other collect handlers. Success needs both the SQL Agent and
        /// installation collections to be empty, and the message lists agent entries before
        /// installation entries.
        /// </summary>
        private void cmdSQLAgentCollectData_Click(object sender, EventArgs e)
        {
            AddSQLInstanceCollection();
            this.Cursor = Cursors.WaitCursor;
            if (SQLServer.InstallationCheck.IsSQLServerAccessible(System.Configuration.ConfigurationManager.AppSettings["ConnectionStringTemplate"].ToString()))
            {
                List<System.Exception> objExceptionToImport;

                objExceptionToImport = SQLServer.SQLAgentCheck.GenerateSQLAgentJobsOverview(SQLServerInstances);

                if (SQLServer.SQLAgentCheck.arrSQLAgentCheck.Count == 0 && SQLServer.InstallationCheck.arrInstallationCheck.Count == 0)
                {
                    MessageBox.Show("SQL Agent Job related data gathered", "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    String objControlException = string.Empty;
                    for (int iCntr = 0; iCntr < SQLServer.SQLAgentCheck.arrSQLAgentCheck.Count; iCntr++)
                    {
                        objControlException = objControlException + "   " + SQLServer.SQLAgentCheck.arrSQLAgentCheck[iCntr].ToString();
                    }
                    for (int iCntr = 0; iCntr < SQLServer.InstallationCheck.arrInstallationCheck.Count; iCntr++)
                    {
                        objControlException = objControlException + "   " + SQLServer.InstallationCheck.arrInstallationCheck[iCntr].ToString();
                    }

                    MessageBox.Show("SQLAgent Job related data gathered but there were problems in importing details of SQL Instance" + objControlException + " .Please verify connectivity to these instances", "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                if (objExceptionToImport.Count > 0)
                {
                    string strControlException = "";
                    foreach (System.Exception objException in objExceptionToImport)
                    {
                        strControlException = strControlException + "\n" + objException.Message;
                    }
                    SQLServer.InstallationCheck.WriteExceptioninFile(strControlException);
                    MessageBox.Show("SQLServerHealthCheck encountered error while collecting SQLAgent Job related data.Please refer to Exception file for more details", "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            else
            {
                MessageBox.Show("The SQLServerHealthCheck database to store health check details is inaccessible.Please check if database server is up or check the config file to see a valid Server name has been entered.", "SQLServerHealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Unlike the other report handlers, the cursor is reset after Show.
        /// </summary>
        private void cmdSQLAgentShowReport_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            SQLAgentJobResults objSQLAgentJob = new SQLAgentJobResults(this);
            objSQLAgentJob.MdiParent = this.MdiParent;
            objSQLAgentJob.Show();
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// The order of Images.Add fixes the icon indexes used elsewhere: index 0 is on and index 1
        /// is off. Adding in a different order would swap the meaning of every row's icon.
        /// </summary>
        private void AddImagestoImageList()
        {
            Bitmap imgServerStarted = PL.SQLServerHealthCheck_Resource.Database_Server_On;
            Bitmap imgServerStopped = PL.SQLServerHealthCheck_Resource.Database_Server_Off;
            Bitmap imgHealthCheckHeader = PL.SQLServerHealthCheck_Resource.SQLServerHealthCheck_Header;

            ImgListView.Images.Add(imgServerStarted);
            ImgListView.Images.Add(imgServerStopped);
            PictHealthCheckHeader.Image = imgHealthCheckHeader;
        }

        /// <summary>
        /// Checks each row's Text against the given name with an exact, case-sensitive comparison.
        /// It returns false for an empty list.
        /// </summary>
        private bool SQLInstanceAlreadyAdded(String strSQLInstance)
        {
            foreach (ListViewItem lstItem in lstSQLInstances.Items)
            {
                if (lstItem.Text == strSQLInstance)
                    return true;
            }
            return false;
        }

       

        
    }
}
