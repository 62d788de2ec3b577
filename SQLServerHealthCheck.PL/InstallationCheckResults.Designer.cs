namespace SQLServerHealthCheck.PL
{
    partial class InstallationCheckResults
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource1 = new Microsoft.Reporting.WinForms.ReportDataSource();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource2 = new Microsoft.Reporting.WinForms.ReportDataSource();
            this.ServerandInstancesBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.DataSetServerandInstances = new SQLServerHealthCheck.PL.DataSetServerandInstances();
            this.ServerandDriveDetailsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.DataSetServerandDriveDetails = new SQLServerHealthCheck.PL.DataSetServerandDriveDetails();
            this.rvServerandInstances = new Microsoft.Reporting.WinForms.ReportViewer();
            this.reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.ServerandInstancesTableAdapter = new SQLServerHealthCheck.PL.DataSetServerandInstancesTableAdapters.ServerandInstancesTableAdapter();
            this.TableAdapterServerandDriveDetails = new SQLServerHealthCheck.PL.DataSetServerandDriveDetailsTableAdapters.TableAdapterServerandDriveDetails();
            ((System.ComponentModel.ISupportInitialize)(this.ServerandInstancesBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DataSetServerandInstances)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ServerandDriveDetailsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DataSetServerandDriveDetails)).BeginInit();
            this.SuspendLayout();
            // 
            // ServerandInstancesBindingSource
            // 
            this.ServerandInstancesBindingSource.DataMember = "ServerandInstances";
            this.ServerandInstancesBindingSource.DataSource = this.DataSetServerandInstances;
            // 
            // DataSetServerandInstances
            // 
            this.DataSetServerandInstances.DataSetName = "DataSetServerandInstances";
            this.DataSetServerandInstances.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // ServerandDriveDetailsBindingSource
            // 
            this.ServerandDriveDetailsBindingSource.DataMember = "ServerandDriveDetails";
            this.ServerandDriveDetailsBindingSource.DataSource = this.DataSetServerandDriveDetails;
            // 
            // DataSetServerandDriveDetails
            // 
            this.DataSetServerandDriveDetails.DataSetName = "DataSetServerandDriveDetails";
            this.DataSetServerandDriveDetails.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // rvServerandInstances
            // 
            this.rvServerandInstances.Dock = System.Windows.Forms.DockStyle.Fill;
            reportDataSource1.Name = "DataSet1";
            reportDataSource1.Value = this.ServerandInstancesBindingSource;
            this.rvServerandInstances.LocalReport.DataSources.Add(reportDataSource1);
            this.rvServerandInstances.LocalReport.ReportEmbeddedResource = "";
            this.rvServerandInstances.LocalReport.ReportPath = "";
            this.rvServerandInstances.Location = new System.Drawing.Point(0, 0);
            this.rvServerandInstances.Name = "rvServerandInstances";
            this.rvServerandInstances.ServerReport.ReportServerUrl = new System.Uri("", System.UriKind.Relative);
            this.rvServerandInstances.Size = new System.Drawing.Size(1342, 698);
            this.rvServerandInstances.TabIndex = 0;
            this.rvServerandInstances.Load += new System.EventHandler(this.rvServerandInstances_Load);
            // 
            // reportViewer1
            // 
            reportDataSource2.Name = "DataSet1";
            reportDataSource2.Value = this.ServerandDriveDetailsBindingSource;
            this.reportViewer1.LocalReport.DataSources.Add(reportDataSource2);
            this.reportViewer1.LocalReport.ReportEmbeddedResource = "SQLServerHealthCheck.PL.Reports.ServerandDriveDetails.rdlc";
            this.reportViewer1.Location = new System.Drawing.Point(455, 529);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.Size = new System.Drawing.Size(396, 96);
            this.reportViewer1.TabIndex = 2;
            this.reportViewer1.Visible = false;
            // 
            // ServerandInstancesTableAdapter
            // 
            this.ServerandInstancesTableAdapter.ClearBeforeFill = true;
            // 
            // TableAdapterServerandDriveDetails
            // 
            this.TableAdapterServerandDriveDetails.ClearBeforeFill = true;
            // 
            // InstallationCheckResults
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1342, 698);
            this.Controls.Add(this.rvServerandInstances);
            this.Controls.Add(this.reportViewer1);
            this.Name = "InstallationCheckResults";
            this.Text = "01 Installation Check Results";
            this.Load += new System.EventHandler(this.InstallationCheckResults_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ServerandInstancesBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DataSetServerandInstances)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ServerandDriveDetailsBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DataSetServerandDriveDetails)).EndInit();
            this.ResumeLayout(false);
        }

        private Microsoft.Reporting.WinForms.ReportViewer rvServerandInstances;
        private System.Windows.Forms.BindingSource ServerandInstancesBindingSource;
        private DataSetServerandInstances DataSetServerandInstances;
        private SQLServerHealthCheck.PL.DataSetServerandInstancesTableAdapters.ServerandInstancesTableAdapter ServerandInstancesTableAdapter;
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;
        private System.Windows.Forms.BindingSource ServerandDriveDetailsBindingSource;
        private DataSetServerandDriveDetails DataSetServerandDriveDetails;
        private SQLServerHealthCheck.PL.DataSetServerandDriveDetailsTableAdapters.TableAdapterServerandDriveDetails TableAdapterServerandDriveDetails;
    }
}
