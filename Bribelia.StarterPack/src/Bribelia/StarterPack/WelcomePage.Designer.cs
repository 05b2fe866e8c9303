namespace Bribelia.StarterPack
{
    partial class WelcomePage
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

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.InternetStatus = new System.Windows.Forms.Label();
            this.DisplayComponents = new System.Windows.Forms.Button();
            this.ComponentsList = new System.Windows.Forms.CheckedListBox();
            this.SaveSelection = new System.Windows.Forms.LinkLabel();
            this.LoadSelection = new System.Windows.Forms.LinkLabel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.InternetStatus, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.DisplayComponents, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.ComponentsList, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.SaveSelection, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.LoadSelection, 0, 5);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 2F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(378, 288);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // InternetStatus
            // 
            this.InternetStatus.AutoSize = true;
            this.InternetStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.InternetStatus.Location = new System.Drawing.Point(3, 0);
            this.InternetStatus.Name = "InternetStatus";
            this.InternetStatus.Size = new System.Drawing.Size(372, 13);
            this.InternetStatus.TabIndex = 0;
            this.InternetStatus.Text = "Internetverbindung wird überprüft...";
            this.InternetStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // DisplayComponents
            // 
            this.DisplayComponents.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.DisplayComponents.AutoSize = true;
            this.DisplayComponents.Location = new System.Drawing.Point(120, 16);
            this.DisplayComponents.Name = "DisplayComponents";
            this.DisplayComponents.Size = new System.Drawing.Size(137, 23);
            this.DisplayComponents.TabIndex = 1;
            this.DisplayComponents.Text = "Komponenten auswählen";
            this.DisplayComponents.UseVisualStyleBackColor = true;
            this.DisplayComponents.Click += new System.EventHandler(this.DisplayComponents_Click);
            // 
            // ComponentsList
            // 
            this.ComponentsList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ComponentsList.FormattingEnabled = true;
            this.ComponentsList.Location = new System.Drawing.Point(3, 45);
            this.ComponentsList.Name = "ComponentsList";
            this.ComponentsList.Size = new System.Drawing.Size(372, 212);
            this.ComponentsList.TabIndex = 2;
            this.ComponentsList.Visible = false;
            this.ComponentsList.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.ComponentsList_ItemCheck);
            // 
            // SaveSelection
            // 
            this.SaveSelection.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.SaveSelection.AutoSize = true;
            this.SaveSelection.Location = new System.Drawing.Point(138, 260);
            this.SaveSelection.Name = "SaveSelection";
            this.SaveSelection.Size = new System.Drawing.Size(102, 13);
            this.SaveSelection.TabIndex = 3;
            this.SaveSelection.TabStop = true;
            this.SaveSelection.Text = "Auswahl exportieren";
            this.SaveSelection.Visible = false;
            this.SaveSelection.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.SaveSelection_LinkClicked);
            // 
            // LoadSelection
            // 
            this.LoadSelection.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.LoadSelection.AutoSize = true;
            this.LoadSelection.Location = new System.Drawing.Point(138, 275);
            this.LoadSelection.Name = "LoadSelection";
            this.LoadSelection.Size = new System.Drawing.Size(101, 13);
            this.LoadSelection.TabIndex = 4;
            this.LoadSelection.TabStop = true;
            this.LoadSelection.Text = "Auswahl importieren";
            this.LoadSelection.Visible = false;
            this.LoadSelection.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LoadSelection_LinkClicked);
            // 
            // WelcomePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "WelcomePage";
            this.Size = new System.Drawing.Size(378, 288);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label InternetStatus;
        private System.Windows.Forms.Button DisplayComponents;
        private System.Windows.Forms.CheckedListBox ComponentsList;
        private System.Windows.Forms.LinkLabel SaveSelection;
        private System.Windows.Forms.LinkLabel LoadSelection;
    }
}
