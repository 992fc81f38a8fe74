/*
 * A small terminal window that writes typed lines to a shared MySerialPort and shows the lines it
 * is given. Send, or Enter as the accept button, writes the text box contents. A failed write is
 * shown in the log instead of propagating.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenriFen
{
    /// <summary>
    /// Terminal on the program's serial port. Send writes the typed line with WriteLine, as
    /// Form1 does. The port is read only by Form1's monitor thread; Form1 hands each line it
    /// receives to AppendLine.
    /// </summary>
    public class TermForm : Form
    {
        private MySerialPort sp;
        private RichTextBox rtbLog;
        private TextBox txtLine;
        private Button btnSend;

        public TermForm(MySerialPort sp)
        {
            this.sp = sp;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.rtbLog = new RichTextBox();
            this.txtLine = new TextBox();
            this.btnSend = new Button();
            this.SuspendLayout();
            //
            // rtbLog
            //
            this.rtbLog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.rtbLog.BackColor = Color.LightYellow;
            this.rtbLog.Location = new Point(12, 12);
            this.rtbLog.Name = "rtbLog";
            this.rtbLog.ReadOnly = true;
            this.rtbLog.Size = new Size(416, 280);
            this.rtbLog.TabStop = false;
            //
            // txtLine
            //
            this.txtLine.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtLine.Location = new Point(12, 302);
            this.txtLine.Name = "txtLine";
            this.txtLine.Size = new Size(335, 20);
            this.txtLine.TabIndex = 0;
            //
            // btnSend
            //
            this.btnSend.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnSend.Location = new Point(353, 300);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new Size(75, 25);
            this.btnSend.TabIndex = 1;
            this.btnSend.Text = "Send";
            this.btnSend.Click += new EventHandler(this.btnSend_Click);
            //
            // TermForm
            //
            this.AcceptButton = this.btnSend;
            this.ClientSize = new Size(440, 334);
            this.Controls.Add(this.rtbLog);
            this.Controls.Add(this.txtLine);
            this.Controls.Add(this.btnSend);
            this.Name = "TermForm";
            this.Text = "Terminal";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            try
            {
                sp.WriteLine(txtLine.Text);
                // The box is cleared only after a successful write, because an exception skips
                // this line and keeps the text for resending.
                txtLine.Text = "";
            }
            catch (Exception ex)
            {
                AppendLine(ex.Message);
            }
        }

        /// <summary>
        /// Adds one received line to the log. Called on the UI thread.
        /// </summary>
        public void AppendLine(string line)
        {
            // Scrolling to the caret after appending keeps the newest line in view.
            rtbLog.AppendText(line + "\n");
            rtbLog.ScrollToCaret();
        }
    }
}
