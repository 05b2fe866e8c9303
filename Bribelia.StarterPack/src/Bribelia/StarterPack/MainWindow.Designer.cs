namespace Bribelia.StarterPack
{
    partial class MainWindow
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
            this.PagePanel = new System.Windows.Forms.Panel();
            this.CancelSetup = new System.Windows.Forms.Button();
            this.NextPage = new System.Windows.Forms.Button();
            this.CloseSetup = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.PagePanel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.CancelSetup, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.NextPage, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.CloseSetup, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(400, 360);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // PagePanel
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.PagePanel, 3);
            this.PagePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PagePanel.Location = new System.Drawing.Point(3, 3);
            this.PagePanel.Name = "PagePanel";
            this.PagePanel.Size = new System.Drawing.Size(394, 325);
            this.PagePanel.TabIndex = 0;
            // 
            // CancelSetup
            // 
            this.CancelSetup.Location = new System.Drawing.Point(241, 334);
            this.CancelSetup.Name = "CancelSetup";
            this.CancelSetup.Size = new System.Drawing.Size(75, 23);
            this.CancelSetup.TabIndex = 1;
            this.CancelSetup.Text = "&Abbrechen";
            this.CancelSetup.UseVisualStyleBackColor = true;
            this.CancelSetup.Click += new System.EventHandler(this.CancelSetup_Click);
            // 
            // NextPage
            // 
            this.NextPage.Enabled = false;
            this.NextPage.Location = new System.Drawing.Point(322, 334);
            this.NextPage.Name = "NextPage";
            this.NextPage.Size = new System.Drawing.Size(75, 23);
            this.NextPage.TabIndex = 2;
            this.NextPage.Text = "&Weiter >";
            this.NextPage.UseVisualStyleBackColor = true;
            this.NextPage.Click += new System.EventHandler(this.NextPage_Click);
            // 
            // CloseSetup
            // 
            this.CloseSetup.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.CloseSetup.Location = new System.Drawing.Point(160, 334);
            this.CloseSetup.Name = "CloseSetup";
            this.CloseSetup.Size = new System.Drawing.Size(75, 23);
            this.CloseSetup.TabIndex = 3;
            this.CloseSetup.Text = "&Beenden";
            this.CloseSetup.UseVisualStyleBackColor = true;
            this.CloseSetup.Visible = false;
            this.CloseSetup.Click += new System.EventHandler(this.CloseSetup_Click);
            // 
            // MainWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 360);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "MainWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Bribelia StarterPack";
            this.Load += new System.EventHandler(this.MainWindow_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel PagePanel;
        private System.Windows.Forms.Button CancelSetup;
        private System.Windows.Forms.Button NextPage;
        private System.Windows.Forms.Button CloseSetup;
    }
}
