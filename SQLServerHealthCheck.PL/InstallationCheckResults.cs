/*
 * Shows the server and instances report in a maximized window, with drive details fed to its
 * subreport. On load, the subreport handler is attached, both typed datasets are filled, the main
 * report definition is loaded from disk, and both viewers are rendered.
 */
using System;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;
using SQLServerHealthCheck.SQLServer;

namespace SQLServerHealthCheck.PL
{
    public partial class InstallationCheckResults : Form
    {
        private HealthCheckControlPanel hccp;

        public InstallationCheckResults(HealthCheckControlPanel controlPanel)
        {
            hccp = controlPanel;
            InitializeComponent();
        }

        private void InstallationCheckResults_Load(object sender, EventArgs e)
        {
            try
            {
                // Attached before rendering so the subreport can get its data while RefreshReport
                // processes the main report.
                rvServerandInstances.LocalReport.SubreportProcessing += new SubreportProcessingEventHandler(MySubreportEventHandler);
                this.ServerandInstancesTableAdapter.Fill(this.DataSetServerandInstances.ServerandInstances);
                this.TableAdapterServerandDriveDetails.Fill(this.DataSetServerandDriveDetails.ServerandDriveDetails);

                // The path is relative to the executable's folder, so the Reports folder must sit
                // beside it.
                this.rvServerandInstances.LocalReport.ReportPath = Application.StartupPath + @"\Reports\ServerandInstances.rdlc";

                this.WindowState = FormWindowState.Maximized;
                this.rvServerandInstances.RefreshReport();
                this.reportViewer1.RefreshReport();
            }
            catch (Exception ex)
            {
                InstallationCheck.WriteExceptioninFile("Form:InstallationCheckResults  Method: InstallationCheckResults_Load " + ex.Message);
                MessageBox.Show("SQLServerHealthCheck encountered error while showing Report for InstallationCheck data.Please refer to Exception file for more details", "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        private void rvServerandInstances_Load(object sender, EventArgs e)
        {
            
        }

        private void MySubreportEventHandler(object sender, SubreportProcessingEventArgs e)
        {
            // Runs each time the subreport is processed. The name DataSet1 must match the
            // subreport's dataset, and the whole drive-details table is passed with no filtering
            // here.
            e.DataSources.Add(new ReportDataSource("DataSet1", ServerandDriveDetailsBindingSource ));
        }



    }
}
