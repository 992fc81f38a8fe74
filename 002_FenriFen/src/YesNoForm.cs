/*
 * A three-way confirm dialog whose text is set with SetQuestion before ShowDialog. Escape maps to
 * No through CancelButton. There is no AcceptButton, so Enter presses whichever button has focus.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenriFen
{
    /// <summary>
    /// Yes / Yes to all / No question. ShowDialog returns DialogResult.Yes for "Yes",
    /// DialogResult.OK for "Yes to all" and DialogResult.No for "No".
    /// </summary>
    public class YesNoForm : Form
    {
        private PictureBox pictureBox1;
        private Label QuestionLabel;
        private Button YesButton;
        private Button YesAllButton;
        private Button NoButton;

        public YesNoForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.QuestionLabel = new System.Windows.Forms.Label();
            this.YesButton = new System.Windows.Forms.Button();
            this.YesAllButton = new System.Windows.Forms.Button();
            this.NoButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = System.Drawing.SystemIcons.Question.ToBitmap();
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // QuestionLabel
            // 
            this.QuestionLabel.Location = new System.Drawing.Point(56, 12);
            this.QuestionLabel.Name = "QuestionLabel";
            this.QuestionLabel.Size = new System.Drawing.Size(316, 48);
            this.QuestionLabel.TabIndex = 1;
            // 
            // YesButton
            // 
            this.YesButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.YesButton.Location = new System.Drawing.Point(135, 72);
            this.YesButton.Name = "YesButton";
            this.YesButton.Size = new System.Drawing.Size(75, 23);
            this.YesButton.TabIndex = 2;
            this.YesButton.Text = "&Yes";
            // 
            // YesAllButton
            // 
            this.YesAllButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.YesAllButton.Location = new System.Drawing.Point(216, 72);
            this.YesAllButton.Name = "YesAllButton";
            this.YesAllButton.Size = new System.Drawing.Size(75, 23);
            this.YesAllButton.TabIndex = 3;
            this.YesAllButton.Text = "Yes to &all";
            // 
            // NoButton
            // 
            this.NoButton.DialogResult = System.Windows.Forms.DialogResult.No;
            this.NoButton.Location = new System.Drawing.Point(297, 72);
            this.NoButton.Name = "NoButton";
            this.NoButton.Size = new System.Drawing.Size(75, 23);
            this.NoButton.TabIndex = 4;
            this.NoButton.Text = "&No";
            // 
            // YesNoForm
            // 
            this.CancelButton = this.NoButton;
            this.ClientSize = new System.Drawing.Size(384, 107);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.QuestionLabel);
            this.Controls.Add(this.YesButton);
            this.Controls.Add(this.YesAllButton);
            this.Controls.Add(this.NoButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "YesNoForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Confirm";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        public void SetQuestion(string q)
        {
            QuestionLabel.Text = q;
        }
    }
}
