using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenriFen
{
    /// <summary>
    /// Progress window for the download of one recording. Progress is the number of bytes
    /// received so far out of FileSize.
    /// </summary>
    public class XferFileForm : Form
    {
        private Label lblFile;
        private ProgressBar pbProgress;
        private Label lblBytes;
        private int file_size;
        private int progress;

        public XferFileForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblFile = new Label();
            this.pbProgress = new ProgressBar();
            this.lblBytes = new Label();
            this.SuspendLayout();
            //
            // lblFile
            //
            this.lblFile.AutoSize = true;
            this.lblFile.Location = new Point(12, 12);
            this.lblFile.Name = "lblFile";
            this.lblFile.Text = "";
            //
            // pbProgress
            //
            this.pbProgress.Location = new Point(12, 36);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new Size(316, 20);
            //
            // lblBytes
            //
            this.lblBytes.AutoSize = true;
            this.lblBytes.Location = new Point(12, 64);
            this.lblBytes.Name = "lblBytes";
            this.lblBytes.Text = "";
            //
            // XferFileForm
            //
            this.ClientSize = new Size(340, 90);
            this.Controls.Add(this.lblFile);
            this.Controls.Add(this.pbProgress);
            this.Controls.Add(this.lblBytes);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Name = "XferFileForm";
            this.Text = "Transferring Recording";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public string File
        {
            get { return lblFile.Text; }
            set { lblFile.Text = value; }
        }

        /// <summary>
        /// Expected size in bytes; it is the end of the progress bar.
        /// </summary>
        public int FileSize
        {
            get { return file_size; }
            set
            {
                file_size = value;
                pbProgress.Maximum = value;
                ShowProgress();
            }
        }

        public int Progress
        {
            get { return progress; }
            set
            {
                progress = value;
                ShowProgress();
            }
        }

        // The size is given in whole 1024-byte units, so the bytes received can pass it; the bar
        // then stays full.
        private void ShowProgress()
        {
            pbProgress.Value = Math.Min(progress, pbProgress.Maximum);
            lblBytes.Text = progress.ToString() + " of " + file_size.ToString() + " bytes";
        }
    }
}
