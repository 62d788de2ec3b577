/*
 * Shows SQL Agent job details in a maximized report viewer form. The constructor keeps the control
 * panel reference and builds the controls. On load, the table adapter fills the typed data set's
 * job-details table, a binding source exposes that table to the local report, and the viewer is
 * refreshed. Any failure is logged and reported instead of closing the form.
 */
namespace SQLServerHealthCheck.PL
{
    using Microsoft.Reporting.WinForms;
    using SQLServerHealthCheck.SQLServer;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Report form for agent job details; fills the typed table on load and renders it through an
    /// RDLC local report.
    /// </summary>
    public class SQLAgentJobResults : Form
    {
        private IContainer components = null;
        private DataSetSQLAgentJobResults DataSetSQLAgentJobResults;
        private BindingSource DataTableSQLAgentJobDetailsBindingSource;
        private HealthCheckControlPanel hccp;
        private ReportViewer rvSQLAgentJobDetails;
        private DataSetSQLAgentJobResultsTableAdapters.TableAdapterSQLAgentJobDetails TableAdapterSQLAgentJobDetails;

        public SQLAgentJobResults(HealthCheckControlPanel controlPanel)
        {
            this.hccp = controlPanel;
            this.InitializeComponent();
        }

        /// <summary>
        /// Only the designer container is released here when disposing is true; the base form then
        /// disposes its child controls, including the viewer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The report data source is registered under the name DataSet1, so the report definition's
        /// dataset must use that name. BeginInit and EndInit defer the binding source and data set
        /// setup until both DataMember and DataSource are set.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ReportDataSource dataSource = new ReportDataSource();
            this.rvSQLAgentJobDetails = new ReportViewer();
            this.DataTableSQLAgentJobDetailsBindingSource = new BindingSource(this.components);
            this.DataSetSQLAgentJobResults = new DataSetSQLAgentJobResults();
            this.TableAdapterSQLAgentJobDetails = new DataSetSQLAgentJobResultsTableAdapters.TableAdapterSQLAgentJobDetails();
            ((ISupportInitialize)this.DataTableSQLAgentJobDetailsBindingSource).BeginInit();
            ((ISupportInitialize)this.DataSetSQLAgentJobResults).BeginInit();
            base.SuspendLayout();
            this.rvSQLAgentJobDetails.Dock = DockStyle.Fill;
            dataSource.Name = "DataSet1";
            dataSource.Value = this.DataTableSQLAgentJobDetailsBindingSource;
            this.rvSQLAgentJobDetails.LocalReport.DataSources.Add(dataSource);
            this.rvSQLAgentJobDetails.LocalReport.ReportEmbeddedResource = "SQLServerHealthCheck.PL.Reports.SQLAgentJobReports.rdlc";
            this.rvSQLAgentJobDetails.Location = new Point(0, 0);
            this.rvSQLAgentJobDetails.Name = "rvSQLAgentJobDetails";
            this.rvSQLAgentJobDetails.ServerReport.ReportServerUrl = new Uri("", UriKind.Relative);
            this.rvSQLAgentJobDetails.Size = new Size(1261, 484);
            this.rvSQLAgentJobDetails.TabIndex = 0;
            this.DataTableSQLAgentJobDetailsBindingSource.DataMember = "DataTableSQLAgentJobDetails";
            this.DataTableSQLAgentJobDetailsBindingSource.DataSource = this.DataSetSQLAgentJobResults;
            this.DataSetSQLAgentJobResults.DataSetName = "DataSetSQLAgentJobResults";
            this.DataSetSQLAgentJobResults.SchemaSerializationMode = SchemaSerializationMode.IncludeSchema;
            this.TableAdapterSQLAgentJobDetails.ClearBeforeFill = true;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(1261, 484);
            base.Controls.Add(this.rvSQLAgentJobDetails);
            base.Name = "SQLAgentJobResults";
            this.Text = "SQLAgentJobResults";
            base.Load += new EventHandler(this.SQLAgentJobResults_Load);
            ((ISupportInitialize)this.DataTableSQLAgentJobDetailsBindingSource).EndInit();
            ((ISupportInitialize)this.DataSetSQLAgentJobResults).EndInit();
            base.ResumeLayout(false);
        }

        private void SQLAgentJobResults_Load(object sender, EventArgs e)
        {
            try
            {
                // ClearBeforeFill is set, so each Fill replaces the table's rows rather than
                // appending to them.
                this.TableAdapterSQLAgentJobDetails.Fill(this.DataSetSQLAgentJobResults.DataTableSQLAgentJobDetails);
                // Setting ReportPath makes the viewer load the .rdlc file from the Reports folder
                // beside the executable instead of the embedded resource set at initialisation.
                this.rvSQLAgentJobDetails.LocalReport.ReportPath = Application.StartupPath + @"\Reports\SQLAgentJobReports.rdlc";
                base.WindowState = FormWindowState.Maximized;
                // Rendering happens only after both the fill and the switch to the file-based
                // report definition.
                this.rvSQLAgentJobDetails.RefreshReport();
            }
            catch (Exception exception)
            {
                // Errors are written to the exception file and shown in a message box, not
                // rethrown, so the form still opens with an empty report.
                InstallationCheck.WriteExceptioninFile("Form:SQLAgentJobResults  Method: SQLAgentJobResults_Load " + exception.Message);
                MessageBox.Show("SQLServerHealthCheck encountered error while showing Report for SQLAgentJob check data.Please refer to Exception file for more details", "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
