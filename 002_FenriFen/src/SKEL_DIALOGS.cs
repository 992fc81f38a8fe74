// TEMPORARY compile skeleton: every declaration here is replaced by a real one.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FenriFen
{
    public class SplashForm : Form { }
    public class ConnectDialog : UserControl { public bool AutoOpen; public void Close() { throw new NotImplementedException(); } }
    public class ProdUpgrade : UserControl { }
    public class SplitBar : SplitContainer
    {
        public bool Horizonal { set { throw new NotImplementedException(); } }
        public int BarThick { set { throw new NotImplementedException(); } }
        public void SetSplitPercent(int percent) { throw new NotImplementedException(); }
        public int GetSplitPercent() { throw new NotImplementedException(); }
    }
    public class EditTab : Form { public EditTab(string text, Point location) { } public string getText() { throw new NotImplementedException(); } }
    public class AboutBox1 : Form { public void ClearProdDetails() { } public void AddProdDetails(string line) { } }
    public class Dialog2Button : Form { public PictureBox pictureBox1; public Label label1; public Button button1, button2; public char Button1Key, Button2Key; public int ButtonPushed; }
    public class Dialog3Button : Form { public PictureBox pictureBox1; public Label label1; public Button button1, button2, button3; public char Button1Key, Button2Key, Button3Key; public int ButtonPushed; }
    public class FontNameDialog : Form { public ComboBox FontCombo; }
    public class FormNoApp : Form { public FormNoApp(Form1 owner) { } }
    public class PasteDialog : Form { public Label label2, label3; }
    public class YesNoForm : Form { public void SetQuestion(string q) { } }
    public partial class Form1
    {
        public class PromptMessage : Label { public void ShowMsg(string msg) { } public void Close() { } }
    }
}
