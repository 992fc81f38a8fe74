/*
 * A bordered 300 by 80 user control whose only content is a centred label that fills it; it holds
 * no state or logic.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenriFen
{
    /// <summary>
    /// In-window upgrade panel. The upgrade itself is run by ProdUpgradeForm.
    /// </summary>
    public class ProdUpgrade : UserControl
    {
        private Label label1;

        public ProdUpgrade()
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
            this.label1.Text = "Product upgrade";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ProdUpgrade
            // 
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.label1);
            this.Name = "ProdUpgrade";
            this.Size = new System.Drawing.Size(300, 80);
            this.ResumeLayout(false);
        }
    }
}
