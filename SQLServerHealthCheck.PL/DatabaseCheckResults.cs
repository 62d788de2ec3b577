/*
 * Shows the database and file details report in a maximized window. On load, the table adapter
 * fills the table that the report's binding source reads, the report definition is loaded from
 * disk, and the report is rendered.
 */
using System;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;
using SQLServerHealthCheck.SQLServer;

namespace SQLServerHealthCheck.PL
{
    public partial class DatabaseCheckResults : Form
    {
        private HealthCheckControlPanel hccp;

        public DatabaseCheckResults(HealthCheckControlPanel controlPanel)
        {
            hccp = controlPanel;
            InitializeComponent();
        }

        private void DatabaseCheckResults_Load(object sender, EventArgs e)
        {
            try
            {
                // Runs before RefreshReport because the report reads these rows through the
                // binding source; ClearBeforeFill makes a refill replace rows rather than append.
                this.TableAdapterDatabaseandFiles.Fill(this.DataSetDatabaseandFiles.DataTableDatabaseandFiles);

                this.rvDatabaseandFiles.LocalReport.ReportPath = Application.StartupPath + @"\Reports\DatabaseandFileDetails.rdlc";

                this.WindowState = FormWindowState.Maximized;
                this.rvDatabaseandFiles.RefreshReport();
            }
            catch (Exception ex)
            {
                // A failure in filling, loading or rendering is logged with the form and method
                // name and then shown to the user, and the form stays open without a report.
                InstallationCheck.WriteExceptioninFile("Form:DatabaseCheckResults  Method: DatabaseCheckResults_Load " + ex.Message);
                MessageBox.Show("SQLServerHealthCheck encountered error while showing Report for DatabaseCheck data.Please refer to Exception file for more details", "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

    }
}
