using System;
using System.Windows.Forms;

namespace FenriFen
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        public partial class cTabCtl : System.Windows.Forms.TabControl
        {
            // A new tab shows a different screen, so the screens and the menu items that depend
            // on the selected screen are refreshed on the next timer tick.
            void TabCtl_Selected(object sender, TabControlEventArgs e)
            {
                ReqScreenDraw = true;
            }
        }
    }
}
