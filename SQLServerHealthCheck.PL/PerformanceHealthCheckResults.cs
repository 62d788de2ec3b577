/*
 * Shows the performance report in a maximized window. On load it fills the
 * DataTablePerformanceDetails table from TableAdapterPerformanceDetails and renders it in a
 * ReportViewer, through a binding source registered as the report's data source. A failure while
 * filling or rendering is written to the exception file and shown in a message box, and the form
 * still opens.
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
    /// Report form for table and index fragmentation details; fills the typed table on load and renders it through an
    /// RDLC local report.
    /// </summary>
    public class PerformanceHealthCheckResults : Form
    {
        private IContainer components = null;
        private DataSetPerformanceDetails DataSetPerformanceDetails;
        private BindingSource DataTablePerformanceDetailsBindingSource;
        private HealthCheckControlPanel hccp;
        private ReportViewer rvPerformanceDetails;
        private DataSetPerformanceDetailsTableAdapters.TableAdapterPerformanceDetails TableAdapterPerformanceDetails;

        public PerformanceHealthCheckResults(HealthCheckControlPanel controlPanel)
        {
            this.hccp = controlPanel;
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The report data source is named DataSet1, which must match the dataset name inside the
        /// RDLC. The binding source reads the DataTablePerformanceDetails table that
        /// DataSetPerformanceDetails creates in its constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ReportDataSource dataSource = new ReportDataSource();
            this.rvPerformanceDetails = new ReportViewer();
            this.DataTablePerformanceDetailsBindingSource = new BindingSource(this.components);
            this.DataSetPerformanceDetails = new DataSetPerformanceDetails();
            this.TableAdapterPerformanceDetails = new DataSetPerformanceDetailsTableAdapters.TableAdapterPerformanceDetails();
            ((ISupportInitialize)this.DataTablePerformanceDetailsBindingSource).BeginInit();
            ((ISupportInitialize)this.DataSetPerformanceDetails).BeginInit();
            base.SuspendLayout();
            this.rvPerformanceDetails.Dock = DockStyle.Fill;
            dataSource.Name = "DataSet1";
            dataSource.Value = this.DataTablePerformanceDetailsBindingSource;
            this.rvPerformanceDetails.LocalReport.DataSources.Add(dataSource);
            this.rvPerformanceDetails.LocalReport.ReportEmbeddedResource = "SQLServerHealthCheck.PL.Reports.PerformanceDetails.rdlc";
            this.rvPerformanceDetails.Location = new Point(0, 0);
            this.rvPerformanceDetails.Name = "rvPerformanceDetails";
            this.rvPerformanceDetails.ServerReport.ReportServerUrl = new Uri("", UriKind.Relative);
            this.rvPerformanceDetails.Size = new Size(1261, 484);
            this.rvPerformanceDetails.TabIndex = 0;
            this.DataTablePerformanceDetailsBindingSource.DataMember = "DataTablePerformanceDetails";
            this.DataTablePerformanceDetailsBindingSource.DataSource = this.DataSetPerformanceDetails;
            this.DataSetPerformanceDetails.DataSetName = "DataSetPerformanceDetails";
            this.DataSetPerformanceDetails.SchemaSerializationMode = SchemaSerializationMode.IncludeSchema;
            this.TableAdapterPerformanceDetails.ClearBeforeFill = true;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(1261, 484);
            base.Controls.Add(this.rvPerformanceDetails);
            base.Name = "PerformanceHealthCheckResults";
            this.Text = "PerformanceHealthCheckResults";
            base.Load += new EventHandler(this.PerformanceHealthCheckResults_Load);
            ((ISupportInitialize)this.DataTablePerformanceDetailsBindingSource).EndInit();
            ((ISupportInitialize)this.DataSetPerformanceDetails).EndInit();
            base.ResumeLayout(false);
        }

        private void PerformanceHealthCheckResults_Load(object sender, EventArgs e)
        {
            try
            {
                // Only tables with at least one index row appear, because the query inner-joins
                // IndexFragmentationDetail; rows arrive ordered by database, table and index.
                this.TableAdapterPerformanceDetails.Fill(this.DataSetPerformanceDetails.DataTablePerformanceDetails);
                this.rvPerformanceDetails.LocalReport.ReportPath = Application.StartupPath + @"\Reports\PerformanceDetails.rdlc";
                base.WindowState = FormWindowState.Maximized;
                this.rvPerformanceDetails.RefreshReport();
            }
            catch (Exception exception)
            {
                InstallationCheck.WriteExceptioninFile("Form:PerformanceHealthCheckResults  Method: PerformanceHealthCheckResults_Load " + exception.Message);
                MessageBox.Show("SQLServerHealthCheck encountered error while showing Report for PerformanceCheck data.Please refer to Exception file for more details", "HealthCheck", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
