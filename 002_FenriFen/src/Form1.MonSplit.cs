using System;
using System.Windows.Forms;

namespace FenriFen
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        public partial class cGageTabPage : TabPage
        {
            public static class GageClass
            {
                // DisplayMode 1 (On/Off) and 2 (Digital) show several monitors, 0 (dial) only one.
                public const int NUMERIC = 1;
            }

            public event IniEventHandler MonSplitChanged = SplitPercentChanged;
        }

        public partial class cMonScreen : Panel
        {
            public event IniEventHandler SaveSplitPercent = SplitPercentChanged;
        }

        // The moved split is already in MonSplitPercent; it is written as SplitGage with the
        // product ini on the next one-second tick.
        private static void SplitPercentChanged(int percent)
        {
            ReqIniSave = true;
        }
    }
}
