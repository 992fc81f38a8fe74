/*
 * Shows a fixed About dialog. The constructor fills the program line, and the caller fills the
 * list through ClearProdDetails and AddProdDetails, one line per item.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenriFen
{
    /// <summary>
    /// About box: program name and version, and the details of the connected product.
    /// </summary>
    public class AboutBox1 : Form
    {
        private PictureBox LogoPicture;
        private Label ProgramLabel;
        private ListBox ProdDetails;
        private Button OkButton;

        public AboutBox1()
        {
            InitializeComponent();
            ProgramLabel.Text = Application.ProductName + "  Version " + Application.ProductVersion;
        }

        private void InitializeComponent()
        {
            this.LogoPicture = new System.Windows.Forms.PictureBox();
            this.ProgramLabel = new System.Windows.Forms.Label();
            this.ProdDetails = new System.Windows.Forms.ListBox();
            this.OkButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.LogoPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // LogoPicture
            // 
            this.LogoPicture.Image = Form1.LogoImage;
            this.LogoPicture.Location = new System.Drawing.Point(12, 12);
            this.LogoPicture.Name = "LogoPicture";
            this.LogoPicture.Size = new System.Drawing.Size(120, 120);
            this.LogoPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.LogoPicture.TabIndex = 0;
            this.LogoPicture.TabStop = false;
            // 
            // ProgramLabel
            // 
            this.ProgramLabel.Location = new System.Drawing.Point(144, 12);
            this.ProgramLabel.Name = "ProgramLabel";
            this.ProgramLabel.Size = new System.Drawing.Size(300, 23);
            this.ProgramLabel.TabIndex = 1;
            this.ProgramLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ProdDetails
            // 
            this.ProdDetails.IntegralHeight = false;
            this.ProdDetails.Location = new System.Drawing.Point(144, 40);
            this.ProdDetails.Name = "ProdDetails";
            this.ProdDetails.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.ProdDetails.Size = new System.Drawing.Size(300, 130);
            this.ProdDetails.TabIndex = 2;
            // 
            // OkButton
            // 
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Location = new System.Drawing.Point(369, 180);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 23);
            this.OkButton.TabIndex = 3;
            this.OkButton.Text = "&OK";
            // 
            // AboutBox1
            // 
            this.AcceptButton = this.OkButton;
            this.CancelButton = this.OkButton;
            this.ClientSize = new System.Drawing.Size(456, 215);
            this.Controls.Add(this.LogoPicture);
            this.Controls.Add(this.ProgramLabel);
            this.Controls.Add(this.ProdDetails);
            this.Controls.Add(this.OkButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox1";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About";
            ((System.ComponentModel.ISupportInitialize)(this.LogoPicture)).EndInit();
            this.ResumeLayout(false);
        }

        public void ClearProdDetails()
        {
            // Call this before refilling so that lines from an earlier product do not stay in the
            // list.
            ProdDetails.Items.Clear();
        }

        public void AddProdDetails(string line)
        {
            ProdDetails.Items.Add(line);
        }
    }
}
