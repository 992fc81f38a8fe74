/*
 * Shows a two-choice prompt. The caller sets the picture, message, captions and keys through the
 * public members, shows it modally, then reads ButtonPushed. A button's Click handler records its
 * number before that button's DialogResult closes the form. KeyPreview sends typed characters to
 * OnKeyPress first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenriFen
{
    /// <summary>
    /// Message box with a picture, a message and two buttons. Any button closes it with
    /// DialogResult.OK and ButtonPushed tells which one (1 or 2); a ButtonNKey character typed on
    /// the keyboard pushes that button.
    /// </summary>
    public class Dialog2Button : Form
    {
        public PictureBox pictureBox1;
        public Label label1;
        public Button button1;
        public Button button2;
        public char Button1Key;
        public char Button2Key;
        /// <summary>
        /// Stays 0 if the dialog is closed some other way, such as the title bar's close box.
        /// </summary>
        public int ButtonPushed = 0;

        public Dialog2Button()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(56, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(316, 72);
            this.label1.TabIndex = 1;
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(166, 96);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(100, 26);
            this.button1.TabIndex = 2;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button2.Location = new System.Drawing.Point(272, 96);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(100, 26);
            this.button2.TabIndex = 3;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // Dialog2Button
            // 
            this.ClientSize = new System.Drawing.Size(384, 134);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Dialog2Button";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            ButtonPushed = 1;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            ButtonPushed = 2;
        }

        /// <summary>
        /// A hidden button is not pushed by its key (PerformClick does nothing on it).
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Only the typed key is upper-cased, so Button1Key and Button2Key must be set in upper
            // case for letter keys to match.
            char key = char.ToUpper(e.KeyChar);
            if (key == Button1Key)
            {
                button1.PerformClick();
                e.Handled = true;
            }
            else if (key == Button2Key)
            {
                button2.PerformClick();
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }
    }
}
