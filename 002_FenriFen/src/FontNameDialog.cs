/*
 * Shows a fixed-size modal dialog that lists every installed font family by name in a combo box;
 * OK and Cancel close it through their dialog results.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenriFen
{
    /// <summary>
    /// Asks for a font name; FontCombo lists the installed font families.
    /// </summary>
    public class FontNameDialog : Form
    {
        private Label label1;
        public ComboBox FontCombo;
        private Button OkButton;
        private Button CnclButton;

        public FontNameDialog()
        {
            InitializeComponent();
            // Names are added in the order that FontFamily.Families returns them.
            foreach (FontFamily family in FontFamily.Families)
            {
                FontCombo.Items.Add(family.Name);
            }
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.FontCombo = new System.Windows.Forms.ComboBox();
            this.OkButton = new System.Windows.Forms.Button();
            this.CnclButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.TabIndex = 0;
            this.label1.Text = "Font:";
            // 
            // FontCombo
            // 
            this.FontCombo.Location = new System.Drawing.Point(60, 12);
            this.FontCombo.Name = "FontCombo";
            this.FontCombo.Size = new System.Drawing.Size(220, 21);
            this.FontCombo.TabIndex = 1;
            // 
            // OkButton
            // 
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Location = new System.Drawing.Point(124, 48);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 23);
            this.OkButton.TabIndex = 2;
            this.OkButton.Text = "OK";
            // 
            // CnclButton
            // 
            this.CnclButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CnclButton.Location = new System.Drawing.Point(205, 48);
            this.CnclButton.Name = "CnclButton";
            this.CnclButton.Size = new System.Drawing.Size(75, 23);
            this.CnclButton.TabIndex = 3;
            this.CnclButton.Text = "Cancel";
            // 
            // FontNameDialog
            // 
            this.AcceptButton = this.OkButton;
            this.CancelButton = this.CnclButton;
            this.ClientSize = new System.Drawing.Size(292, 83);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.FontCombo);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.CnclButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FontNameDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Font Name";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
