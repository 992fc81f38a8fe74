/*
 * Asks for a new tab name in a small tool window placed at the given screen location. The caller
 * shows it modally and, on OK, reads the result with getText.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenriFen
{
    /// <summary>
    /// Small dialog, opened over a tab, to rename it.
    /// </summary>
    public class EditTab : Form
    {
        private TextBox textBox1;
        private Button OkButton;
        private Button CnclButton;

        public EditTab(string currentText, Point location)
        {
            InitializeComponent();
            textBox1.Text = currentText;
            this.Location = location;
        }

        private void InitializeComponent()
        {
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.OkButton = new System.Windows.Forms.Button();
            this.CnclButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(8, 8);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(184, 20);
            this.textBox1.TabIndex = 0;
            // 
            // OkButton
            // 
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Location = new System.Drawing.Point(36, 36);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 23);
            this.OkButton.TabIndex = 1;
            this.OkButton.Text = "OK";
            // 
            // CnclButton
            // 
            this.CnclButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CnclButton.Location = new System.Drawing.Point(117, 36);
            this.CnclButton.Name = "CnclButton";
            this.CnclButton.Size = new System.Drawing.Size(75, 23);
            this.CnclButton.TabIndex = 2;
            this.CnclButton.Text = "Cancel";
            // 
            // EditTab
            // 
            this.AcceptButton = this.OkButton;
            this.CancelButton = this.CnclButton;
            this.ClientSize = new System.Drawing.Size(200, 67);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.CnclButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "EditTab";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Tab Name";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public string getText()
        {
            return textBox1.Text;
        }
    }
}
