using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenriFen
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Short message shown over the main form until Close is called.
        /// </summary>
        public class PromptMessage : Label
        {
            public PromptMessage()
            {
                this.AutoSize = true;
                this.BorderStyle = BorderStyle.Fixed3D;
                this.BackColor = Color.LightYellow;
                this.Padding = new Padding(8);
                this.TextAlign = ContentAlignment.MiddleCenter;
                this.Visible = false;
                // Measured the way it is drawn: with Main's SetCompatibleTextRenderingDefault(false)
                // Mono sizes the label too low for its line and then draws no text.
                this.UseCompatibleTextRendering = true;
            }

            public void ShowMsg(string msg)
            {
                this.Text = msg;
                this.Visible = true;
                // It is added to the form after the docked screens, so it is brought in front of them.
                this.BringToFront();
            }

            public void Close()
            {
                this.Visible = false;
            }
        }
    }
}
