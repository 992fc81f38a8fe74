using System;
using System.Windows.Forms;

namespace SelriRix
{
    static class Program
    {
        /// <summary>
        /// GalroRel starts the viewer with no arguments from its menu, and with the quoted paths of
        /// the downloaded .dqi files after a transfer. Each argument is opened as a recording.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1(args));
        }
    }
}
