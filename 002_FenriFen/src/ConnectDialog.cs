using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenriFen
{
    /// <summary>
    /// In-window connect panel. Connecting itself is done by ConnectForm; this panel only asks
    /// for a unit and is closed once a file has been loaded.
    /// </summary>
    public class ConnectDialog : UserControl
    {
        private Label label1;

        /// <summary>
        /// Whether the panel may open by itself.
        /// </summary>
        public bool AutoOpen = true;

        public ConnectDialog()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Name = "label1";
            this.label1.TabIndex = 0;
            this.label1.Text = "Connect a unit or open a file.";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ConnectDialog
            // 
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.label1);
            this.Name = "ConnectDialog";
            this.Size = new System.Drawing.Size(300, 80);
            this.ResumeLayout(false);
        }

        public void Close()
        {
            this.Hide();
        }
    }
}
