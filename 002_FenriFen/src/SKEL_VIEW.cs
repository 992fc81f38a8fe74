// TEMPORARY compile skeleton: every declaration here is replaced by a real one.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FenriFen
{
    public partial class Form1
    {
        public partial class cDataView
        {
            public event DataViewEventHandler DataViewEvent;
            public char[] EditCell; public string[] ComboList; public string[] TextListSelect; public int[] EnableSel; public int[] ViewUnitSel; public int[] ViewLimitSel;
            public bool Lock; public bool RtClickOff; public bool HeaderReadOnly; public bool ConvZero; public bool ConvColumn; public bool EnableXyBall;
            public cEditCombo EditComboBox; public double xMonitorBin, yMonitorBin;
            public int xHelpLocation(int col) { throw new NotImplementedException(); }
            public int yHelpLocation(int row) { throw new NotImplementedException(); }
        }
        public partial class cTabCtl { void TabCtl_Selected(object sender, TabControlEventArgs e) { throw new NotImplementedException(); } }
        public partial class cGageTabPage { public static class GageClass { public const int NUMERIC = 1; } public IniEventHandler MonSplitChanged; }
        public partial class cMonScreen { public IniEventHandler SaveSplitPercent; }
    }
    public partial class ProdUpgradeForm { private System.ComponentModel.IContainer components; }
}
