/*
 * Runs a data acquisition window around a serial port passed in by the caller, which this form
 * only writes to. Incoming text reaches the log through DecodeDAQMsg and outgoing lines go through
 * the send box. The two buttons open modal record and plot dialogs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenriFen
{
    /// <summary>
    /// Data acquisition window. Form1 hands it every major-5 message it decodes, on the UI
    /// thread, and they are listed in the log. It opens the record viewer and the plot options.
    /// A line typed here is written to the port.
    /// </summary>
    public class DAQForm : Form
    {
        private MySerialPort sp;
        private RichTextBox rtbLog;
        private TextBox txtLine;
        private Button btnSend;
        private Button btnViewRecords;
        private Button btnPlotOptions;

        public DAQForm(MySerialPort sp, string partNumber, Form1 owner)
        {
            this.sp = sp;
            InitializeComponent();
            this.Text = "Data Acquisition - " + partNumber;
            // This offset from the owner's corner only takes effect because InitializeComponent
            // sets a Manual start position. The owner must not be null.
            this.Location = new Point(owner.Location.X + 100, owner.Location.Y + 100);
        }

        private void InitializeComponent()
        {
            this.rtbLog = new RichTextBox();
            this.txtLine = new TextBox();
            this.btnSend = new Button();
            this.btnViewRecords = new Button();
            this.btnPlotOptions = new Button();
            this.SuspendLayout();
            //
            // btnViewRecords
            //
            this.btnViewRecords.Location = new Point(12, 12);
            this.btnViewRecords.Name = "btnViewRecords";
            this.btnViewRecords.Size = new Size(100, 25);
            this.btnViewRecords.TabIndex = 2;
            this.btnViewRecords.Text = "View Records";
            this.btnViewRecords.Click += new EventHandler(this.btnViewRecords_Click);
            //
            // btnPlotOptions
            //
            this.btnPlotOptions.Location = new Point(118, 12);
            this.btnPlotOptions.Name = "btnPlotOptions";
            this.btnPlotOptions.Size = new Size(100, 25);
            this.btnPlotOptions.TabIndex = 3;
            this.btnPlotOptions.Text = "Plot Options";
            this.btnPlotOptions.Click += new EventHandler(this.btnPlotOptions_Click);
            //
            // rtbLog
            //
            this.rtbLog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.rtbLog.BackColor = Color.LightYellow;
            this.rtbLog.Location = new Point(12, 45);
            this.rtbLog.Name = "rtbLog";
            this.rtbLog.ReadOnly = true;
            this.rtbLog.Size = new Size(456, 280);
            this.rtbLog.TabStop = false;
            //
            // txtLine
            //
            this.txtLine.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtLine.Location = new Point(12, 335);
            this.txtLine.Name = "txtLine";
            this.txtLine.Size = new Size(375, 20);
            this.txtLine.TabIndex = 0;
            //
            // btnSend
            //
            this.btnSend.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnSend.Location = new Point(393, 333);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new Size(75, 25);
            this.btnSend.TabIndex = 1;
            this.btnSend.Text = "Send";
            this.btnSend.Click += new EventHandler(this.btnSend_Click);
            //
            // DAQForm
            //
            this.AcceptButton = this.btnSend;
            this.ClientSize = new Size(480, 367);
            this.Controls.Add(this.btnViewRecords);
            this.Controls.Add(this.btnPlotOptions);
            this.Controls.Add(this.rtbLog);
            this.Controls.Add(this.txtLine);
            this.Controls.Add(this.btnSend);
            this.StartPosition = FormStartPosition.Manual;
            this.Name = "DAQForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Adds one major-5 message from the unit to the log. Form1 calls it from DecodePgn,
        /// which runs on the UI thread.
        /// </summary>
        public void DecodeDAQMsg(string msg)
        {
            rtbLog.AppendText(msg + "\n");
            // Scrolls so that the newest line stays in view.
            rtbLog.ScrollToCaret();
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            try
            {
                sp.WriteLine(txtLine.Text);
                // The box is cleared only after WriteLine succeeds. If the write fails, the text
                // stays in the box to resend and the error message goes to the log.
                txtLine.Text = "";
            }
            catch (Exception ex)
            {
                rtbLog.AppendText(ex.Message + "\n");
            }
        }

        private void btnViewRecords_Click(object sender, EventArgs e)
        {
            OldRecForm oldRecForm = new OldRecForm();
            oldRecForm.ShowDialog(this);
            // ShowDialog does not dispose the form when it closes, so it is disposed here.
            oldRecForm.Dispose();
        }

        private void btnPlotOptions_Click(object sender, EventArgs e)
        {
            PlotForm plotForm = new PlotForm();
            plotForm.ShowDialog(this);
            plotForm.Dispose();
        }
    }
}
