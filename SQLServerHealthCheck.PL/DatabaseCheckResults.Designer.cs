namespace SQLServerHealthCheck.PL
{
    partial class DatabaseCheckResults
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
            this.rvDatabaseandFiles = new Microsoft.Reporting.WinForms.ReportViewer();
            this.DataTableDatabaseandFilesBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.DataSetDatabaseandFiles = new SQLServerHealthCheck.PL.DataSetDatabaseandFiles();
            this.TableAdapterDatabaseandFiles = new SQLServerHealthCheck.PL.DataSetDatabaseandFilesTableAdapters.TableAdapterDatabaseandFiles();
            ((System.ComponentModel.ISupportInitialize)(this.DataTableDatabaseandFilesBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DataSetDatabaseandFiles)).BeginInit();
            this.SuspendLayout();
            // 
            // rvDatabaseandFiles
            // 
            this.rvDatabaseandFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            reportDataSource1.Name = "DataSetDataandFiles";
            reportDataSource1.Value = this.DataTableDatabaseandFilesBindingSource;
            this.rvDatabaseandFiles.LocalReport.DataSources.Add(reportDataSource1);
            this.rvDatabaseandFiles.LocalReport.ReportEmbeddedResource = "SQLServerHealthCheck.PL.Reports.DatabaseandFileDetails.rdlc";
            this.rvDatabaseandFiles.Location = new System.Drawing.Point(0, 0);
            this.rvDatabaseandFiles.Name = "rvDatabaseandFiles";
            this.rvDatabaseandFiles.ServerReport.ReportServerUrl = new System.Uri("", System.UriKind.Relative);
            this.rvDatabaseandFiles.Size = new System.Drawing.Size(1257, 486);
            this.rvDatabaseandFiles.TabIndex = 2;
            // 
            // DataTableDatabaseandFilesBindingSource
            // 
            this.DataTableDatabaseandFilesBindingSource.DataMember = "DataTableDatabaseandFiles";
            this.DataTableDatabaseandFilesBindingSource.DataSource = this.DataSetDatabaseandFiles;
            // 
            // DataSetDatabaseandFiles
            // 
            this.DataSetDatabaseandFiles.DataSetName = "DataSetDatabaseandFiles";
            this.DataSetDatabaseandFiles.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // TableAdapterDatabaseandFiles
            // 
            this.TableAdapterDatabaseandFiles.ClearBeforeFill = true;
            // 
            // DatabaseCheckResults
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1257, 486);
            this.Controls.Add(this.rvDatabaseandFiles);
            this.Name = "DatabaseCheckResults";
            this.Text = "DatabaseCheckResults";
            this.Load += new System.EventHandler(this.DatabaseCheckResults_Load);
            ((System.ComponentModel.ISupportInitialize)(this.DataTableDatabaseandFilesBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DataSetDatabaseandFiles)).EndInit();
            this.ResumeLayout(false);
        }

        private Microsoft.Reporting.WinForms.ReportViewer rvDatabaseandFiles;
        private System.Windows.Forms.BindingSource DataTableDatabaseandFilesBindingSource;
        private DataSetDatabaseandFiles DataSetDatabaseandFiles;
        private SQLServerHealthCheck.PL.DataSetDatabaseandFilesTableAdapters.TableAdapterDatabaseandFiles TableAdapterDatabaseandFiles;
    }
}
