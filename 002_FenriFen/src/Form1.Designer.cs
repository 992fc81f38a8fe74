using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenriFen
{
    public partial class Form1
    {
        public partial class AlertForm : Form
        {
            public void ClearText()
            {
                ActiveText.Text = "";
                HistoryText.Text = "";
            }
            public void AppendText(String strMsg)
            {
                ActiveText.Text += strMsg;
                ActiveText.Text += "\n";
            }
            public void SetActiveText(string strMsg, int[] NewMsgList, int NewMsgCnt)
            {
                bool NewMsg = false;
                ActiveText.Text = strMsg;

                for (int msgSel = 0; msgSel < NewMsgCnt; msgSel++)
                {
                    int ArmSet = NewMsgList[msgSel];

                    if (!(InOldList(ArmSet)))
                    {
                        NewMsg = true;
                    }
                }
                SaveMsgList(NewMsgList, NewMsgCnt);

                if (NewMsg)
                {
                    DoAutoPopUp();
                }
            }
            public bool InOldList(int NewMsg)
            {
                for (int f = 0; f < OldMsgCnt; f++)
                {
                    if (NewMsg == OldMsgList[f])
                    {
                        return true;
                    }
                }
                return false;
            }
            public void SaveMsgList(int[] NewMsgList, int NewMsgCnt)
            {
                if (NewMsgCnt > 100)
                {
                    NewMsgCnt = 100;
                }
                for (int f = 0; f < NewMsgCnt; f++)
                {
                    OldMsgList[f] = NewMsgList[f];
                }
                OldMsgCnt = NewMsgCnt;
            }
            public void SetHistoryText(String strMsg)
            {
                HistoryText.Text = strMsg;
            }
            protected override void Dispose(bool disposing)
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            private void InitAlertFont()
            {
                try
                {
                    AlertFont = new Font(Font.FontFamily.Name, 1.5f * Font.Size, FontStyle.Bold);
                }
                catch
                {
                    AlertFont = Font;
                }
            }
        }
    }
}
