namespace SQLServerHealthCheck.PL
{
    partial class HealthCheckControlPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnAddSQLInstance = new System.Windows.Forms.Button();
            this.txtSQLInstance = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnRemove = new System.Windows.Forms.Button();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.button9 = new System.Windows.Forms.Button();
            this.button10 = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.cmdDatabaseShowReport = new System.Windows.Forms.Button();
            this.cmdDatabaseCollectData = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cmdPerformanceShowReport = new System.Windows.Forms.Button();
            this.cmdPerfCollectData = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.cmdInstallShowReport = new System.Windows.Forms.Button();
            this.cmdInstallCollectData = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cmdSQLAgentShowReport = new System.Windows.Forms.Button();
            this.cmdSQLAgentCollectData = new System.Windows.Forms.Button();
            this.lstSQLInstances = new System.Windows.Forms.ListView();
            this.SQLInstance = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.ImgListView = new System.Windows.Forms.ImageList(this.components);
            this.PictHealthCheckHeader = new System.Windows.Forms.PictureBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.groupBox6.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictHealthCheckHeader)).BeginInit();
            this.SuspendLayout();
            // 
            // btnAddSQLInstance
            // 
            this.btnAddSQLInstance.Location = new System.Drawing.Point(12, 104);
            this.btnAddSQLInstance.Name = "btnAddSQLInstance";
            this.btnAddSQLInstance.Size = new System.Drawing.Size(169, 23);
            this.btnAddSQLInstance.TabIndex = 1;
            this.btnAddSQLInstance.Text = "Add";
            this.btnAddSQLInstance.UseVisualStyleBackColor = true;
            this.btnAddSQLInstance.Click += new System.EventHandler(this.btnAddSQLInstance_Click);
            // 
            // txtSQLInstance
            // 
            this.txtSQLInstance.Location = new System.Drawing.Point(13, 78);
            this.txtSQLInstance.Name = "txtSQLInstance";
            this.txtSQLInstance.Size = new System.Drawing.Size(379, 20);
            this.txtSQLInstance.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 62);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(110, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "SQL Server instances";
            // 
            // btnRemove
            // 
            this.btnRemove.Location = new System.Drawing.Point(223, 104);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(169, 23);
            this.btnRemove.TabIndex = 10;
            this.btnRemove.Text = "Remove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.button9);
            this.groupBox6.Controls.Add(this.button10);
            this.groupBox6.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.groupBox6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox6.Location = new System.Drawing.Point(16, 572);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(376, 56);
            this.groupBox6.TabIndex = 22;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Security Check";
            // 
            // button9
            // 
            this.button9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button9.Location = new System.Drawing.Point(195, 19);
            this.button9.Name = "button9";
            this.button9.Size = new System.Drawing.Size(143, 23);
            this.button9.TabIndex = 3;
            this.button9.Text = "Show Report";
            this.button9.UseVisualStyleBackColor = true;
            // 
            // button10
            // 
            this.button10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button10.Location = new System.Drawing.Point(25, 19);
            this.button10.Name = "button10";
            this.button10.Size = new System.Drawing.Size(143, 23);
            this.button10.TabIndex = 2;
            this.button10.Text = "Collect Data";
            this.button10.UseVisualStyleBackColor = true;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.cmdDatabaseShowReport);
            this.groupBox4.Controls.Add(this.cmdDatabaseCollectData);
            this.groupBox4.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.groupBox4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox4.Location = new System.Drawing.Point(16, 386);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(376, 56);
            this.groupBox4.TabIndex = 20;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Database Check";
            // 
            // cmdDatabaseShowReport
            // 
            this.cmdDatabaseShowReport.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdDatabaseShowReport.Location = new System.Drawing.Point(195, 19);
            this.cmdDatabaseShowReport.Name = "cmdDatabaseShowReport";
            this.cmdDatabaseShowReport.Size = new System.Drawing.Size(143, 23);
            this.cmdDatabaseShowReport.TabIndex = 3;
            this.cmdDatabaseShowReport.Text = "Show Report";
            this.cmdDatabaseShowReport.UseVisualStyleBackColor = true;
            this.cmdDatabaseShowReport.Click += new System.EventHandler(this.cmdDatabaseShowReport_Click);
            // 
            // cmdDatabaseCollectData
            // 
            this.cmdDatabaseCollectData.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdDatabaseCollectData.Location = new System.Drawing.Point(25, 19);
            this.cmdDatabaseCollectData.Name = "cmdDatabaseCollectData";
            this.cmdDatabaseCollectData.Size = new System.Drawing.Size(143, 23);
            this.cmdDatabaseCollectData.TabIndex = 2;
            this.cmdDatabaseCollectData.Text = "Collect Data";
            this.cmdDatabaseCollectData.UseVisualStyleBackColor = true;
            this.cmdDatabaseCollectData.Click += new System.EventHandler(this.cmdDatabaseCollectData_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cmdPerformanceShowReport);
            this.groupBox2.Controls.Add(this.cmdPerfCollectData);
            this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox2.Location = new System.Drawing.Point(16, 448);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(376, 56);
            this.groupBox2.TabIndex = 21;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Performance Check";
            // 
            // cmdPerformanceShowReport
            // 
            this.cmdPerformanceShowReport.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdPerformanceShowReport.Location = new System.Drawing.Point(195, 19);
            this.cmdPerformanceShowReport.Name = "cmdPerformanceShowReport";
            this.cmdPerformanceShowReport.Size = new System.Drawing.Size(143, 23);
            this.cmdPerformanceShowReport.TabIndex = 3;
            this.cmdPerformanceShowReport.Text = "Show Report";
            this.cmdPerformanceShowReport.UseVisualStyleBackColor = true;
            this.cmdPerformanceShowReport.Click += new System.EventHandler(this.cmdPerformanceShowReport_Click);
            // 
            // cmdPerfCollectData
            // 
            this.cmdPerfCollectData.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdPerfCollectData.Location = new System.Drawing.Point(25, 19);
            this.cmdPerfCollectData.Name = "cmdPerfCollectData";
            this.cmdPerfCollectData.Size = new System.Drawing.Size(143, 23);
            this.cmdPerfCollectData.TabIndex = 2;
            this.cmdPerfCollectData.Text = "Collect Data";
            this.cmdPerfCollectData.UseVisualStyleBackColor = true;
            this.cmdPerfCollectData.Click += new System.EventHandler(this.cmdPerfCollectData_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.cmdInstallShowReport);
            this.groupBox3.Controls.Add(this.cmdInstallCollectData);
            this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.groupBox3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox3.Location = new System.Drawing.Point(16, 324);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(376, 56);
            this.groupBox3.TabIndex = 18;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Installation Check";
            // 
            // cmdInstallShowReport
            // 
            this.cmdInstallShowReport.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdInstallShowReport.Location = new System.Drawing.Point(195, 19);
            this.cmdInstallShowReport.Name = "cmdInstallShowReport";
            this.cmdInstallShowReport.Size = new System.Drawing.Size(143, 23);
            this.cmdInstallShowReport.TabIndex = 3;
            this.cmdInstallShowReport.Text = "Show Report";
            this.cmdInstallShowReport.UseVisualStyleBackColor = true;
            this.cmdInstallShowReport.Click += new System.EventHandler(this.cmdInstallShowReport_Click);
            // 
            // cmdInstallCollectData
            // 
            this.cmdInstallCollectData.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdInstallCollectData.Location = new System.Drawing.Point(25, 19);
            this.cmdInstallCollectData.Name = "cmdInstallCollectData";
            this.cmdInstallCollectData.Size = new System.Drawing.Size(143, 23);
            this.cmdInstallCollectData.TabIndex = 2;
            this.cmdInstallCollectData.Text = "Collect Data";
            this.cmdInstallCollectData.UseVisualStyleBackColor = true;
            this.cmdInstallCollectData.Click += new System.EventHandler(this.cmdInstallCollectData_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cmdSQLAgentShowReport);
            this.groupBox1.Controls.Add(this.cmdSQLAgentCollectData);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new System.Drawing.Point(16, 510);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(376, 56);
            this.groupBox1.TabIndex = 19;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "SQL Agent Check";
            // 
            // cmdSQLAgentShowReport
            // 
            this.cmdSQLAgentShowReport.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdSQLAgentShowReport.Location = new System.Drawing.Point(195, 19);
            this.cmdSQLAgentShowReport.Name = "cmdSQLAgentShowReport";
            this.cmdSQLAgentShowReport.Size = new System.Drawing.Size(143, 23);
            this.cmdSQLAgentShowReport.TabIndex = 3;
            this.cmdSQLAgentShowReport.Text = "Show Report";
            this.cmdSQLAgentShowReport.UseVisualStyleBackColor = true;
            this.cmdSQLAgentShowReport.Click += new System.EventHandler(this.cmdSQLAgentShowReport_Click);
            // 
            // cmdSQLAgentCollectData
            // 
            this.cmdSQLAgentCollectData.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdSQLAgentCollectData.Location = new System.Drawing.Point(25, 19);
            this.cmdSQLAgentCollectData.Name = "cmdSQLAgentCollectData";
            this.cmdSQLAgentCollectData.Size = new System.Drawing.Size(143, 23);
            this.cmdSQLAgentCollectData.TabIndex = 2;
            this.cmdSQLAgentCollectData.Text = "Collect Data";
            this.cmdSQLAgentCollectData.UseVisualStyleBackColor = true;
            this.cmdSQLAgentCollectData.Click += new System.EventHandler(this.cmdSQLAgentCollectData_Click);
            // 
            // lstSQLInstances
            // 
            this.lstSQLInstances.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.SQLInstance});
            this.lstSQLInstances.Location = new System.Drawing.Point(16, 157);
            this.lstSQLInstances.Name = "lstSQLInstances";
            this.lstSQLInstances.Size = new System.Drawing.Size(379, 161);
            this.lstSQLInstances.SmallImageList = this.ImgListView;
            this.lstSQLInstances.TabIndex = 23;
            this.lstSQLInstances.UseCompatibleStateImageBehavior = false;
            this.lstSQLInstances.View = System.Windows.Forms.View.Details;
            // 
            // SQLInstance
            // 
            this.SQLInstance.Text = "SQL Server Instances";
            this.SQLInstance.Width = 370;
            // 
            // ImgListView
            // 
            this.ImgListView.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.ImgListView.ImageSize = new System.Drawing.Size(16, 16);
            this.ImgListView.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // PictHealthCheckHeader
            // 
            this.PictHealthCheckHeader.Location = new System.Drawing.Point(-2, -1);
            this.PictHealthCheckHeader.Name = "PictHealthCheckHeader";
            this.PictHealthCheckHeader.Size = new System.Drawing.Size(422, 50);
            this.PictHealthCheckHeader.TabIndex = 24;
            this.PictHealthCheckHeader.TabStop = false;
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.ForeColor = System.Drawing.Color.Blue;
            this.lblStatus.Location = new System.Drawing.Point(13, 141);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(110, 13);
            this.lblStatus.TabIndex = 25;
            this.lblStatus.Text = "SQL Server instances";
            this.lblStatus.Visible = false;
            // 
            // HealthCheckControlPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(421, 640);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.PictHealthCheckHeader);
            this.Controls.Add(this.lstSQLInstances);
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtSQLInstance);
            this.Controls.Add(this.btnAddSQLInstance);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HealthCheckControlPanel";
            this.Load += new System.EventHandler(this.HealthCheckControlPanel_Load);
            this.groupBox6.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.PictHealthCheckHeader)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnAddSQLInstance;
        private System.Windows.Forms.TextBox txtSQLInstance;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.Button button9;
        private System.Windows.Forms.Button button10;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Button cmdDatabaseShowReport;
        private System.Windows.Forms.Button cmdDatabaseCollectData;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button cmdPerformanceShowReport;
        private System.Windows.Forms.Button cmdPerfCollectData;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button cmdInstallShowReport;
        private System.Windows.Forms.Button cmdInstallCollectData;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button cmdSQLAgentShowReport;
        private System.Windows.Forms.Button cmdSQLAgentCollectData;
        private System.Windows.Forms.ListView lstSQLInstances;
        private System.Windows.Forms.ColumnHeader SQLInstance;
        private System.Windows.Forms.ImageList ImgListView;
        private System.Windows.Forms.PictureBox PictHealthCheckHeader;
        private System.Windows.Forms.Label lblStatus;
    }
}
