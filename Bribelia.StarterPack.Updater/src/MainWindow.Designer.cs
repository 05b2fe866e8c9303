using System.Drawing;

namespace Bribelia.StarterPack.Updater
{
    partial class MainWindow
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.DownloadProgress = new System.Windows.Forms.ProgressBar();
            this.CancelUpdate = new System.Windows.Forms.Button();
            this.VersionDisplay = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.DownloadProgress, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.CancelUpdate, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.VersionDisplay, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(303, 95);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // DownloadProgress
            // 
            this.DownloadProgress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DownloadProgress.Location = new System.Drawing.Point(3, 39);
            this.DownloadProgress.Name = "DownloadProgress";
            this.DownloadProgress.Size = new System.Drawing.Size(297, 23);
            this.DownloadProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.DownloadProgress.TabIndex = 0;
            // 
            // CancelUpdate
            // 
            this.CancelUpdate.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.CancelUpdate.Location = new System.Drawing.Point(88, 68);
            this.CancelUpdate.Name = "CancelUpdate";
            this.CancelUpdate.Size = new System.Drawing.Size(126, 23);
            this.CancelUpdate.TabIndex = 1;
            this.CancelUpdate.Text = "&Abbrechen";
            this.CancelUpdate.UseVisualStyleBackColor = true;
            this.CancelUpdate.Click += new System.EventHandler(this.CancelUpdate_Click);
            // 
            // VersionDisplay
            // 
            this.VersionDisplay.AutoSize = true;
            this.VersionDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.VersionDisplay.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.VersionDisplay.Location = new System.Drawing.Point(3, 0);
            this.VersionDisplay.Name = "VersionDisplay";
            this.VersionDisplay.Size = new System.Drawing.Size(297, 36);
            this.VersionDisplay.TabIndex = 3;
            this.VersionDisplay.Text = "Lokale Version: 1.6.0.0\r\nAktuelle Version: 1.6.0.0";
            // 
            // MainWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(303, 95);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Bribelia StarterPack - Updater";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainWindow_FormClosing);
            this.Load += new System.EventHandler(this.MainWindow_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ProgressBar DownloadProgress;
        private System.Windows.Forms.Button CancelUpdate;
        private System.Windows.Forms.Label VersionDisplay;
    }
}
