namespace Bribelia.StarterPack
{
    partial class InstallationPage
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
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.ProgressComponentLabel = new System.Windows.Forms.Label();
            this.ProgressTotal = new System.Windows.Forms.ProgressBar();
            this.ProgressComponent = new System.Windows.Forms.ProgressBar();
            this.ShowDetails = new System.Windows.Forms.Button();
            this.Details = new System.Windows.Forms.ListBox();
            this.SendBugReport = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.ProgressComponentLabel, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.ProgressTotal, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.ProgressComponent, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.ShowDetails, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.Details, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.SendBugReport, 0, 6);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 7;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(371, 303);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(89, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Gesamtfortschritt:";
            // 
            // ProgressComponentLabel
            // 
            this.ProgressComponentLabel.AutoSize = true;
            this.ProgressComponentLabel.Location = new System.Drawing.Point(3, 42);
            this.ProgressComponentLabel.Name = "ProgressComponentLabel";
            this.ProgressComponentLabel.Size = new System.Drawing.Size(10, 13);
            this.ProgressComponentLabel.TabIndex = 1;
            this.ProgressComponentLabel.Text = " ";
            // 
            // ProgressTotal
            // 
            this.ProgressTotal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ProgressTotal.Location = new System.Drawing.Point(3, 16);
            this.ProgressTotal.Name = "ProgressTotal";
            this.ProgressTotal.Size = new System.Drawing.Size(365, 23);
            this.ProgressTotal.Step = 1;
            this.ProgressTotal.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.ProgressTotal.TabIndex = 2;
            // 
            // ProgressComponent
            // 
            this.ProgressComponent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ProgressComponent.Location = new System.Drawing.Point(3, 58);
            this.ProgressComponent.Name = "ProgressComponent";
            this.ProgressComponent.Size = new System.Drawing.Size(365, 23);
            this.ProgressComponent.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.ProgressComponent.TabIndex = 3;
            // 
            // ShowDetails
            // 
            this.ShowDetails.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.ShowDetails.AutoSize = true;
            this.ShowDetails.Location = new System.Drawing.Point(138, 87);
            this.ShowDetails.Name = "ShowDetails";
            this.ShowDetails.Size = new System.Drawing.Size(95, 23);
            this.ShowDetails.TabIndex = 4;
            this.ShowDetails.Text = "&Details anzeigen";
            this.ShowDetails.UseVisualStyleBackColor = true;
            this.ShowDetails.Click += new System.EventHandler(this.ShowDetails_Click);
            // 
            // Details
            // 
            this.Details.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Details.FormattingEnabled = true;
            this.Details.Location = new System.Drawing.Point(3, 116);
            this.Details.Name = "Details";
            this.Details.Size = new System.Drawing.Size(365, 155);
            this.Details.TabIndex = 5;
            this.Details.Visible = false;
            // 
            // SendBugReport
            // 
            this.SendBugReport.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.SendBugReport.AutoSize = true;
            this.SendBugReport.Enabled = false;
            this.SendBugReport.Location = new System.Drawing.Point(127, 277);
            this.SendBugReport.Name = "SendBugReport";
            this.SendBugReport.Size = new System.Drawing.Size(116, 23);
            this.SendBugReport.TabIndex = 6;
            this.SendBugReport.Text = "Fehlerbericht senden";
            this.SendBugReport.UseVisualStyleBackColor = true;
            this.SendBugReport.Visible = false;
            this.SendBugReport.Click += new System.EventHandler(this.SendBugReport_Click);
            // 
            // InstallationPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "InstallationPage";
            this.Size = new System.Drawing.Size(371, 303);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label ProgressComponentLabel;
        private System.Windows.Forms.ProgressBar ProgressTotal;
        private System.Windows.Forms.ProgressBar ProgressComponent;
        private System.Windows.Forms.Button ShowDetails;
        private System.Windows.Forms.ListBox Details;
        private System.Windows.Forms.Button SendBugReport;
    }
}
