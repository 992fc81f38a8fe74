/*
 * Shows a fixed-size warning dialog. Its Upgrade button passes control to the main form's web
 * upgrade handler, with this dialog as sender. Its Close button, which Escape also triggers,
 * returns a Cancel result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenriFen
{
    /// <summary>
    /// Tells the user that the connected unit has no application and must be upgraded; the
    /// upgrade button starts the owner's web upgrade.
    /// </summary>
    public class FormNoApp : Form
    {
        /// <summary>
        /// Kept only so the Upgrade button can call the main form's handler.
        /// </summary>
        private Form1 owner;
        private PictureBox pictureBox1;
        private Label label1;
        private Button UpgradeButton;
        private Button CloseButton;

        public FormNoApp(Form1 owner)
        {
            this.owner = owner;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.UpgradeButton = new System.Windows.Forms.Button();
            this.CloseButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = System.Drawing.SystemIcons.Warning.ToBitmap();
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(56, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(316, 60);
            this.label1.TabIndex = 1;
            this.label1.Text = "The connected unit has no application.\n\nThe unit must be upgraded before it can be used.";
            // 
            // UpgradeButton
            // 
            this.UpgradeButton.Location = new System.Drawing.Point(166, 84);
            this.UpgradeButton.Name = "UpgradeButton";
            this.UpgradeButton.Size = new System.Drawing.Size(100, 26);
            this.UpgradeButton.TabIndex = 2;
            this.UpgradeButton.Text = "&Upgrade";
            this.UpgradeButton.Click += new System.EventHandler(this.UpgradeButton_Click);
            // 
            // CloseButton
            // 
            this.CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseButton.Location = new System.Drawing.Point(272, 84);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(100, 26);
            this.CloseButton.TabIndex = 3;
            this.CloseButton.Text = "&Close";
            // 
            // FormNoApp
            // 
            this.CancelButton = this.CloseButton;
            this.ClientSize = new System.Drawing.Size(384, 122);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.UpgradeButton);
            this.Controls.Add(this.CloseButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormNoApp";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "No Application";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The dialog is hidden first, so the upgrade dialogs open over the main form.
        /// </summary>
        private void UpgradeButton_Click(object sender, EventArgs e)
        {
            this.Hide();
            owner.WebUpgradeProductMenuItem_Click(this, EventArgs.Empty);
            // Runs after the owner's handler returns, so the dialog closes only once the upgrade
            // call is over.
            this.Close();
        }
    }
}
