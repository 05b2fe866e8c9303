namespace Bribelia.StarterPack
{
    partial class OSSelector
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
            this.SelectWindows10 = new System.Windows.Forms.RadioButton();
            this.SelectWindows11 = new System.Windows.Forms.RadioButton();
            this.SelectWindowsServer = new System.Windows.Forms.RadioButton();
            this.SelectWindowsServer11 = new System.Windows.Forms.RadioButton();
            this.ConfirmSelection = new System.Windows.Forms.Button();
            this.CancelSelection = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.SelectWindows10, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.SelectWindows11, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.SelectWindowsServer, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.SelectWindowsServer11, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.ConfirmSelection, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.CancelSelection, 1, 5);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(284, 161);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.label1, 2);
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(250, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Das Betriebssystem wurde nicht erkannt. Bitte auswählen:";
            // 
            // SelectWindows10
            // 
            this.SelectWindows10.AutoSize = true;
            this.SelectWindows10.Checked = true;
            this.tableLayoutPanel1.SetColumnSpan(this.SelectWindows10, 2);
            this.SelectWindows10.Location = new System.Drawing.Point(3, 16);
            this.SelectWindows10.Name = "SelectWindows10";
            this.SelectWindows10.Size = new System.Drawing.Size(86, 17);
            this.SelectWindows10.TabIndex = 1;
            this.SelectWindows10.TabStop = true;
            this.SelectWindows10.Text = "Windows 10";
            this.SelectWindows10.UseVisualStyleBackColor = true;
            // 
            // SelectWindows11
            // 
            this.SelectWindows11.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.SelectWindows11, 2);
            this.SelectWindows11.Location = new System.Drawing.Point(3, 39);
            this.SelectWindows11.Name = "SelectWindows11";
            this.SelectWindows11.Size = new System.Drawing.Size(86, 17);
            this.SelectWindows11.TabIndex = 2;
            this.SelectWindows11.Text = "Windows 11";
            this.SelectWindows11.UseVisualStyleBackColor = true;
            // 
            // SelectWindowsServer
            // 
            this.SelectWindowsServer.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.SelectWindowsServer, 2);
            this.SelectWindowsServer.Location = new System.Drawing.Point(3, 62);
            this.SelectWindowsServer.Name = "SelectWindowsServer";
            this.SelectWindowsServer.Size = new System.Drawing.Size(200, 17);
            this.SelectWindowsServer.TabIndex = 3;
            this.SelectWindowsServer.Text = "Windows Server";
            this.SelectWindowsServer.UseVisualStyleBackColor = true;
            // 
            // SelectWindowsServer11
            // 
            this.SelectWindowsServer11.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.SelectWindowsServer11, 2);
            this.SelectWindowsServer11.Location = new System.Drawing.Point(3, 85);
            this.SelectWindowsServer11.Name = "SelectWindowsServer11";
            this.SelectWindowsServer11.Size = new System.Drawing.Size(200, 17);
            this.SelectWindowsServer11.TabIndex = 4;
            this.SelectWindowsServer11.Text = "Windows Server (Generation Windows 11)";
            this.SelectWindowsServer11.UseVisualStyleBackColor = true;
            // 
            // ConfirmSelection
            // 
            this.ConfirmSelection.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.ConfirmSelection.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ConfirmSelection.Location = new System.Drawing.Point(33, 135);
            this.ConfirmSelection.Name = "ConfirmSelection";
            this.ConfirmSelection.Size = new System.Drawing.Size(75, 23);
            this.ConfirmSelection.TabIndex = 5;
            this.ConfirmSelection.Text = "OK";
            this.ConfirmSelection.UseVisualStyleBackColor = true;
            // 
            // CancelSelection
            // 
            this.CancelSelection.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.CancelSelection.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelSelection.Location = new System.Drawing.Point(175, 135);
            this.CancelSelection.Name = "CancelSelection";
            this.CancelSelection.Size = new System.Drawing.Size(75, 23);
            this.CancelSelection.TabIndex = 6;
            this.CancelSelection.Text = "Abbrechen";
            this.CancelSelection.UseVisualStyleBackColor = true;
            // 
            // OSSelector
            // 
            this.AcceptButton = this.ConfirmSelection;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelSelection;
            this.ClientSize = new System.Drawing.Size(284, 161);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OSSelector";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Betriebssystem auswählen";
            this.TopMost = true;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton SelectWindows10;
        private System.Windows.Forms.RadioButton SelectWindows11;
        private System.Windows.Forms.RadioButton SelectWindowsServer;
        private System.Windows.Forms.RadioButton SelectWindowsServer11;
        private System.Windows.Forms.Button ConfirmSelection;
        private System.Windows.Forms.Button CancelSelection;
    }
}
