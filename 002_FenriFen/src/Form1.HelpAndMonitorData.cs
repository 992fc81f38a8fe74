/*
 * Builds the main form's top tool strip and tab layout, opens the pop-up windows, loads numbered
 * help texts from a text file, and keeps the static per-monitor records that other code fills and
 * reads. Help text flows from InitializeHelpList through SaveHelpVar into HelpVarList, where
 * GetHelpStr looks it up by number; GetMonitorHelp links a monitor to that text through its stored
 * help number. Monitors are created by AddMonitor with a 1-based number, then written and read by
 * static accessors that take a 0-based slot and ignore any slot outside 0..MonitorsActive-1. Much
 * of the shared state is static fields, many of them fixed-size arrays paired with a count of used
 * slots. AlertForm is an alert window that hides instead of closing.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace FenriFen
{
    public partial class Form1 : Form
    {
        #region TopToolStrip
        /// <summary>
        /// Builds the eight-button tool strip in code: creates each button, adds them in display
        /// order, then sets each one's image, tooltip and click handler. Send, Load, Disconnect and
        /// Save start disabled and stay so until other code enables them; Connect, Open, Recordings
        /// and Help are usable at once.
        /// </summary>
        private void InitTopToolStrip()
        {
            this.TopToolStrip = new System.Windows.Forms.ToolStrip();
            this.SendToButtonIcon = new System.Windows.Forms.ToolStripButton();
            this.LoadFromButtonIcon = new System.Windows.Forms.ToolStripButton();
            this.ConnectButtonIcon = new System.Windows.Forms.ToolStripButton();
            this.DisconnectButtonIcon = new System.Windows.Forms.ToolStripButton();
            this.OpenFileButtonIcon = new System.Windows.Forms.ToolStripButton();
            this.SaveFileButtonIcon = new System.Windows.Forms.ToolStripButton();
            this.RecordingsButtonIcon = new System.Windows.Forms.ToolStripButton();
            this.HelpButtonIcon = new System.Windows.Forms.ToolStripButton();

            // Buttons appear left to right in this array's order, so reordering the array reorders
            // the strip.
            this.TopToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.SendToButtonIcon,
                this.LoadFromButtonIcon,
                this.ConnectButtonIcon,
                this.DisconnectButtonIcon,
                this.OpenFileButtonIcon,
                this.SaveFileButtonIcon,
                this.RecordingsButtonIcon,
                this.HelpButtonIcon});
            this.TopToolStrip.Location = new System.Drawing.Point(0, 24);
            this.TopToolStrip.Name = "TopToolStrip";
            this.TopToolStrip.Size = new System.Drawing.Size(735, 37);
            this.TopToolStrip.TabIndex = 4;
            this.TopToolStrip.Text = "toolStrip1";

            // Send to IXMETOR.
            this.SendToButtonIcon.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.SendToButtonIcon.Enabled = false;
            // The image is looked up in the form's resources by the literal key string, so that
            // key must match a resource entry whatever the field is called.
            this.SendToButtonIcon.Image = ((System.Drawing.Image)(resources.GetObject("SendToButtonIcon.Image")));
            this.SendToButtonIcon.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            // Magenta pixels are drawn transparent; every button here uses the same transparent
            // color, margin and 34x34 size.
            this.SendToButtonIcon.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.SendToButtonIcon.Margin = new System.Windows.Forms.Padding(5, 1, 5, 2);
            this.SendToButtonIcon.Name = "SendToButtonIcon";
            this.SendToButtonIcon.Size = new System.Drawing.Size(34, 34);
            this.SendToButtonIcon.ToolTipText = "Send to IXMETOR";
            this.SendToButtonIcon.Click += new System.EventHandler(this.SendToButtonIcon_Click);

            // Load from IXMETOR.
            this.LoadFromButtonIcon.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.LoadFromButtonIcon.Enabled = false;
            this.LoadFromButtonIcon.Image = ((System.Drawing.Image)(resources.GetObject("LoadFromButtonIcon.Image")));
            this.LoadFromButtonIcon.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.LoadFromButtonIcon.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.LoadFromButtonIcon.Margin = new System.Windows.Forms.Padding(5, 1, 5, 2);
            this.LoadFromButtonIcon.Name = "LoadFromButtonIcon";
            this.LoadFromButtonIcon.Size = new System.Drawing.Size(34, 34);
            this.LoadFromButtonIcon.ToolTipText = "Load from IXMETOR";
            this.LoadFromButtonIcon.Click += new System.EventHandler(this.LoadFromButtonIcon_Click);

            // Connect.
            this.ConnectButtonIcon.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ConnectButtonIcon.Image = ((System.Drawing.Image)(resources.GetObject("ConnectButtonIcon.Image")));
            this.ConnectButtonIcon.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.ConnectButtonIcon.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ConnectButtonIcon.Margin = new System.Windows.Forms.Padding(5, 1, 5, 2);
            this.ConnectButtonIcon.Name = "ConnectButtonIcon";
            this.ConnectButtonIcon.Size = new System.Drawing.Size(34, 34);
            this.ConnectButtonIcon.Text = "toolStripButton3";
            this.ConnectButtonIcon.ToolTipText = "Connect to IXMETOR";
            this.ConnectButtonIcon.Click += new System.EventHandler(this.ConnectButtonIcon_Click);

            // Disconnect.
            this.DisconnectButtonIcon.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.DisconnectButtonIcon.Enabled = false;
            this.DisconnectButtonIcon.Image = ((System.Drawing.Image)(resources.GetObject("DisconnectButtonIcon.Image")));
            this.DisconnectButtonIcon.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.DisconnectButtonIcon.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.DisconnectButtonIcon.Margin = new System.Windows.Forms.Padding(5, 1, 5, 2);
            this.DisconnectButtonIcon.Name = "DisconnectButtonIcon";
            this.DisconnectButtonIcon.Size = new System.Drawing.Size(34, 34);
            this.DisconnectButtonIcon.Text = "toolStripButton4";
            this.DisconnectButtonIcon.ToolTipText = "Disconnect from IXMETOR";
            this.DisconnectButtonIcon.Click += new System.EventHandler(this.DisconnectButtonIcon_Click);

            // Open File.
            this.OpenFileButtonIcon.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.OpenFileButtonIcon.Image = ((System.Drawing.Image)(resources.GetObject("OpenFileButtonIcon.Image")));
            this.OpenFileButtonIcon.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.OpenFileButtonIcon.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.OpenFileButtonIcon.Margin = new System.Windows.Forms.Padding(5, 1, 5, 2);
            this.OpenFileButtonIcon.Name = "OpenFileButtonIcon";
            this.OpenFileButtonIcon.Size = new System.Drawing.Size(34, 34);
            this.OpenFileButtonIcon.Text = "toolStripButton5";
            this.OpenFileButtonIcon.ToolTipText = "Open File";
            this.OpenFileButtonIcon.Click += new System.EventHandler(this.OpenFileButtonIcon_Click);

            // Save File.
            this.SaveFileButtonIcon.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.SaveFileButtonIcon.Enabled = false;
            this.SaveFileButtonIcon.Image = ((System.Drawing.Image)(resources.GetObject("SaveFileButtonIcon.Image")));
            this.SaveFileButtonIcon.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.SaveFileButtonIcon.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.SaveFileButtonIcon.Margin = new System.Windows.Forms.Padding(5, 1, 5, 2);
            this.SaveFileButtonIcon.Name = "SaveFileButtonIcon";
            this.SaveFileButtonIcon.Size = new System.Drawing.Size(34, 34);
            this.SaveFileButtonIcon.Text = "toolStripButton6";
            this.SaveFileButtonIcon.ToolTipText = "Save to File";
            this.SaveFileButtonIcon.Click += new System.EventHandler(this.SaveFileButtonIcon_Click);

            // Recordings.
            this.RecordingsButtonIcon.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.RecordingsButtonIcon.Enabled = true;
            // Unlike the other buttons, this image is read at run time from images/sd.jpg under
            // the startup folder. Image.FromFile throws if the file is missing or unreadable,
            // which stops InitTopToolStrip before the Help button is configured, and the loaded
            // image keeps the file locked while it is in use.
            this.RecordingsButtonIcon.Image = System.Drawing.Image.FromFile(Path.Combine(Application.StartupPath, "images", "sd.jpg"));
            this.RecordingsButtonIcon.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.RecordingsButtonIcon.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.RecordingsButtonIcon.Margin = new System.Windows.Forms.Padding(5, 1, 5, 2);
            this.RecordingsButtonIcon.Name = "RecordingsButtonIcon";
            this.RecordingsButtonIcon.Size = new System.Drawing.Size(34, 34);
            this.RecordingsButtonIcon.Text = "REC";
            this.RecordingsButtonIcon.ToolTipText = "Show Recordings";
            this.RecordingsButtonIcon.Click += new System.EventHandler(this.RecordingsButtonIcon_Click);

            // Help.
            this.HelpButtonIcon.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.HelpButtonIcon.Image = ((System.Drawing.Image)(resources.GetObject("HelpButtonIcon.Image")));
            this.HelpButtonIcon.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.HelpButtonIcon.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.HelpButtonIcon.Margin = new System.Windows.Forms.Padding(5, 1, 5, 2);
            this.HelpButtonIcon.Name = "HelpButtonIcon";
            this.HelpButtonIcon.Size = new System.Drawing.Size(34, 34);
            this.HelpButtonIcon.Text = "toolStripButton7";
            this.HelpButtonIcon.ToolTipText = "Show Help";
            this.HelpButtonIcon.Click += new System.EventHandler(this.HelpButtonIcon_Click);
        }
        /// <summary>
        /// Reuses the menu item's handler so button and menu act the same; it passes null sender
        /// and args, so RecMenuItem_Click should not depend on them.
        /// </summary>
        private void RecordingsButtonIcon_Click(object sender, EventArgs e)
        {
            RecMenuItem_Click(null, null);
        }
        #endregion
        #region MajorTabs
        /// <summary>
        /// Puts TabCtlTop in the upper pane of splitContainerTop and TabCtlGages, holding the
        /// single Monitor page, in the lower pane. Both tab controls are docked Fill, so the
        /// Location and Size given here are replaced by layout once the panes size them.
        /// </summary>
        private void InitMajorTabs()
        {
            TabCtlTop.Name = "TabControl";
            splitContainerTop.BarThick = 8;
            splitContainerTop.Panel1.Controls.Add(TabCtlTop);
            TabCtlTop.Dock = DockStyle.Fill;
            TabCtlTop.Location = new System.Drawing.Point(0, 0);
            TabCtlTop.SelectedIndex = 0;
            TabCtlTop.Size = new System.Drawing.Size(476, 294);
            TabCtlTop.TabIndex = 0;

            splitContainerTop.Panel2.Controls.Add(this.TabCtlGages);
            this.TabCtlGages.Controls.Add(this.MinorMonitor);
            this.TabCtlGages.Dock = DockStyle.Fill;
            this.TabCtlGages.Location = new System.Drawing.Point(3, 3);
            this.TabCtlGages.SelectedIndex = 0;
            this.TabCtlGages.Size = new System.Drawing.Size(721, 303);
            this.TabCtlGages.TabIndex = 0;

            this.MinorMonitor.Location = new System.Drawing.Point(4, 22);
            this.MinorMonitor.Padding = new System.Windows.Forms.Padding(0);
            this.MinorMonitor.Size = new System.Drawing.Size(713, 277);
            this.MinorMonitor.TabIndex = 0;
            this.MinorMonitor.Text = "Monitor";
            this.MinorMonitor.UseVisualStyleBackColor = true;
            // Each time the Monitor page is entered, MinorMonitor_Enter reapplies the stored split
            // percent.
            this.MinorMonitor.Enter += new System.EventHandler(this.MinorMonitor_Enter);
        }
        #endregion
        #region PopUpBoxes
        /// <summary>
        /// Follows the Connect menu item's enabled state, so the label does nothing whenever that
        /// menu item is disabled.
        /// </summary>
        private void BottomConnectLabel_Click(object sender, EventArgs e)
        {
            if (ConnectMenuItem.Enabled)
            {
                ShowConnectBox();
            }
        }
        private void AlertMenuItem_Click(object sender, EventArgs e)
        {
            ShowAlertBox();
        }
        private void BottomAlertButton_Click(object sender, EventArgs e)
        {
            ShowAlertBox();
        }
        /// <summary>
        /// Places the box relative to the main form's top-left corner rather than the screen: a
        /// form at (100, 50) puts it at (130, 250). It only shows and raises the existing AlertBox;
        /// no new window is created here.
        /// </summary>
        private void ShowAlertBox()
        {
            AlertBox.Location = new System.Drawing.Point(this.Left + 30, this.Top + 200);
            AlertBox.Visible = true;
            AlertBox.BringToFront();
        }
        /// <summary>
        /// Same placement scheme as ShowAlertBox with a 100-pixel horizontal offset, so a form at
        /// (100, 50) puts the box at (200, 250).
        /// </summary>
        private void ShowReportBox()
        {
            ReportBox.Location = new System.Drawing.Point(this.Left + 100, this.Top + 200);
            ReportBox.Visible = true;
            ReportBox.BringToFront();
        }
        /// <summary>
        /// Static, so it needs no Form1 instance, but it uses the static ErrorBox field, which
        /// starts null and must be assigned before this is called.
        /// </summary>
        private static void ShowErrorBox()
        {
            ErrorBox.Visible = true;
            ErrorBox.BringToFront();
        }
        /// <summary>
        /// The viewer is expected in a sibling "IXMETOR ReView" folder next to the install folder.
        /// Any start failure shows a message instead of throwing.
        /// </summary>
        private void SelriRixMenuItem_Click(object sender, EventArgs e)
        {
            // A new Process object is made on each click, so repeated clicks can start more than
            // one viewer.
            Process PlotProcess = new Process();
            // Built with Path.Combine: under Mono a backslash path gives the viewer a base folder it
            // cannot find its config and libraries in.
            PlotProcess.StartInfo.FileName = Path.Combine(Application.StartupPath, "..", "IXMETOR ReView", "IXMETOR_ReView.exe");
            try
            {
                PlotProcess.Start();
            }
            catch
            {
                MessageBox.Show("Error Starting IXMETOR ReView. Please make sure IXMETOR ReView is installed.",
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            // Dispose releases only this Process object; a viewer started above keeps running. It
            // runs on both the success and failure paths because the catch does not return.
            PlotProcess.Dispose();
        }
        /// <summary>
        /// MonSplitPercent is shared static state; reapplying it on every entry means a value
        /// changed elsewhere takes effect the next time the page is entered.
        /// </summary>
        private void MinorMonitor_Enter(object sender, EventArgs e)
        {
            MonScreen.MonSplit.SetSplitPercent(MonSplitPercent);
        }
        #endregion
        #region Help
        /// <summary>
        /// Linear search of the used part of HelpVarList for the entry whose HelpSel equals
        /// HelpReq. The first match wins, and an unknown number gives an empty string, so callers
        /// cannot tell a missing entry from an empty text. Being static, it is the lookup
        /// GetMonitorHelp relies on.
        /// </summary>
        public static string GetHelpStr(int HelpReq)
        {
            for (int i = 0; i < HelpVarActive; i++)
            {
                if (HelpVarList[i].HelpSel == HelpReq)
                {
                    return HelpVarList[i].strHelp;
                }
            }
            return "";
        }
        /// <summary>
        /// Same search as GetHelpStr but returns the slot position, or -1 when the number is
        /// absent; SaveHelpVar takes -1 as the signal to append a new slot.
        /// </summary>
        public int FindHelpIndex(int HelpReq)
        {
            for (int i = 0; i < HelpVarActive; i++)
            {
                if (HelpVarList[i].HelpSel == HelpReq)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Appends one empty entry at the end and returns its slot, or -1 once HelpVarActive has
        /// reached MaxHelpVarList. Nothing in this code removes entries, so a slot keeps its
        /// position once given.
        /// </summary>
        public int NewHelpIndex()
        {
            // The write below also needs MaxHelpVarList to be no larger than HelpVarList's length
            // of 1001.
            if (HelpVarActive < MaxHelpVarList)
            {
                HelpVarList[HelpVarActive] = new cHelpVarData();
                HelpVarActive++;
                return HelpVarActive - 1;
            }
            return -1;
        }
        /// <summary>
        /// Inserts or updates the text for a help number: a number already stored has its text
        /// replaced, a new one takes the next free slot. When the list is full the text is dropped
        /// without any message.
        /// </summary>
        public void SaveHelpVar(int HelpSel, string strHelp)
        {
            if (HelpSel > 0)
            {
                int Index = FindHelpIndex(HelpSel);
                if (Index < 0)
                {
                    Index = NewHelpIndex();
                }
                if (Index >= 0)
                {
                    HelpVarList[Index].HelpSel = HelpSel;
                    HelpVarList[Index].strHelp = strHelp;
                }
            }
        }
        // Read the help text file. A line "n;text" starts help entry n,
        // lines without a ';' continue the current entry.
        public void InitializeHelpList()
        {
            string strLine = "";
            string strHelp = "";
            int HelpSel = 0;
            // OldHelpSel starts at 0, and SaveHelpVar ignores numbers of 0 or less. So text read
            // before the first numbered line, and the first flush inside the loop, are discarded.
            int OldHelpSel = 0;
            string strFileName = Application.StartupPath + "\\help\\Help.txt";
            // When the file is absent nothing is loaded and no message is shown; GetHelpStr then
            // returns an empty string for every number.
            if (File.Exists(strFileName))
            {
                try
                {
                    using (StreamReader sr = File.OpenText(strFileName))
                    {
                        string strRead;
                        while ((strRead = sr.ReadLine()) != null)
                        {
                            strLine = strRead;
                            // The count of 2 splits only at the first ';', so "7;Use a;b" gives
                            // "7" and "Use a;b" and later semicolons stay in the text.
                            string[] strFields = strRead.Split(new char[] { ';' }, 2);
                            // Any line containing a ';' is handled as a numbered line, so a
                            // continuation line must not contain one.
                            if (strFields.Length >= 2)
                            {
                                HelpSel = StrToInt32(strFields[0]);
                                // A line whose number part decodes to 0 or less is skipped whole:
                                // it neither starts an entry nor adds to the current one.
                                if (HelpSel > 0)
                                {
                                    // A repeated number continues the current entry instead of
                                    // starting a new one. The text after its leading "n;" is appended.
                                    if (HelpSel == OldHelpSel)
                                    {
                                        if (strHelp.Length > 0)
                                        {
                                            strHelp += "\r\n";
                                        }
                                        strHelp += strFields[1];
                                    }
                                    else
                                    {
                                        // A change of number flushes the text gathered so far
                                        // before starting the new entry. If a stored number
                                        // appears again later, SaveHelpVar replaces that entry's
                                        // text: lines "5;a", "6;b", "5;c" leave entry 5 as "c".
                                        SaveHelpVar(OldHelpSel, strHelp);
                                        OldHelpSel = HelpSel;
                                        strHelp = strFields[1];
                                    }
                                }
                            }
                            else
                            {
                                // Unnumbered lines join the current text with CR LF; a blank line
                                // adds a line break only when text already exists. Trace:
                                // "5;Speed", "in rpm", "5;max", "6;Temp" stores entry 5 as
                                // "Speed\r\nin rpm\r\nmax" and entry 6 as "Temp".
                                if (strHelp.Length > 0)
                                {
                                    strHelp += "\r\n";
                                }
                                strHelp += strLine;
                            }
                        }
                    }
                    // The last entry is still only in strHelp when the loop ends, so this final
                    // flush is what stores it.
                    SaveHelpVar(OldHelpSel, strHelp);
                }
                catch (Exception ex)
                {
                    // Entries already flushed stay in the list; only the text still being gathered
                    // when the exception occurred is lost.
                    ShowCatchMsg("Msg025.  " + ex.Message);
                }
            }
        }
        #endregion
        #region Monitors
        /// <summary>
        /// Stores the two arc expressions for a monitor's gage: a function text beginning with "F"
        /// fills the FA/FB pair, one beginning with "B" fills the BA/BB pair, and any other text
        /// changes nothing. The test is case-sensitive, and strFunc must not be null because
        /// StartsWith is called on it.
        /// </summary>
        public static void AddGageArc(int MonSel, string strMathA, string strMathB, string strFunc)
        {
            if (MonSel >= 0 && MonSel < MonitorsActive)
            {
                if (strFunc.StartsWith("F"))
                {
                    MonitorList[MonSel].strArcMathFA = strMathA;
                    MonitorList[MonSel].strArcMathFB = strMathB;
                }
                if (strFunc.StartsWith("B"))
                {
                    MonitorList[MonSel].strArcMathBA = strMathA;
                    MonitorList[MonSel].strArcMathBB = strMathB;
                }
            }
        }
        /// <summary>
        /// Like every monitor accessor here, it takes a 0-based slot and does nothing for a slot
        /// outside 0..MonitorsActive-1, so writes to a monitor not yet created by AddMonitor are
        /// lost.
        /// </summary>
        public static void AddGageBlink(int MonSel, string strMath)
        {
            if (MonSel >= 0 && MonSel < MonitorsActive)
            {
                MonitorList[MonSel].strBlinkMath = strMath;
            }
        }
        /// <summary>
        /// Raw and display values are kept in separate fields: this stores the integer as given,
        /// SaveMonDisplayData the double value.
        /// </summary>
        public static void SaveMonRawData(int MonSel, int Data)
        {
            if (MonSel >= 0 && MonSel < MonitorsActive)
            {
                MonitorList[MonSel].RawValue = Data;
            }
        }
        public static void SaveMonDisplayData(int MonSel, double BinData)
        {
            if (MonSel >= 0 && MonSel < MonitorsActive)
            {
                MonitorList[MonSel].DisplayValue = BinData;
            }
        }
        public static void SaveMonDisplayText(int MonSel, string strData)
        {
            if (MonSel >= 0 && MonSel < MonitorsActive)
            {
                MonitorList[MonSel].DisplayText = strData;
            }
        }
        /// <summary>
        /// Maps a numeric value to a label from the monitor's comma-separated strReplace list: the
        /// value is truncated toward zero and used as a position. With a list expanding to
        /// "Off,On,Fault", 1.9 gives "On", -0.5 gives "Off", and 3 or -1 give an empty string.
        /// </summary>
        public static string GetMonReplaceText(int MonSel, double BinData)
        {
            if (MonSel >= 0 && MonSel < MonitorsActive)
            {
                int Index = (int)BinData;
                string strReplace = MonitorList[MonSel].strReplace;
                if (strReplace.Length > 0)
                {
                    // ExpandAll runs on each call before splitting, so nothing is cached and the
                    // result follows any change to strReplace.
                    string strExpanded = ExpandAll(strReplace);
                    // Entries are not trimmed, so spaces after commas stay part of the returned
                    // text.
                    string[] strList = strExpanded.Split(new char[] { ',' });
                    if (Index >= 0 && Index < strList.Length)
                    {
                        return strList[Index];
                    }
                }
            }
            return "";
        }
        public static string GetMonitorName(int MonSel)
        {
            if (MonSel >= 0 && MonSel < MonitorsActive)
            {
                return MonitorList[MonSel].Name;
            }
            return "";
        }
        /// <summary>
        /// Combines the monitor's unit and limit selections into display text; an invalid slot
        /// returns an empty string without calling GetUnitsText.
        /// </summary>
        public static string GetMonitorUnits(int MonSel)
        {
            if (MonSel >= 0 && MonSel < MonitorsActive)
            {
                int UnitSel = GetMonUnitSel(MonSel);
                int LimitSel = GetMonLimitSel(MonSel);
                return GetUnitsText(UnitSel, LimitSel);
            }
            return "";
        }
        /// <summary>
        /// An out-of-range slot gives 0 here and in the other numeric getters, which cannot be told
        /// apart from a stored 0.
        /// </summary>
        public static int GetMonUnitSel(int MonSel)
        {
            if (MonSel >= 0 && MonSel < MonitorsActive)
            {
                return MonitorList[MonSel].UnitsSel;
            }
            return 0;
        }
        public static int GetMonLimitSel(int MonSel)
        {
            if (MonSel >= 0 && MonSel < MonitorsActive)
            {
                return MonitorList[MonSel].LimitsSel;
            }
            return 0;
        }
        /// <summary>
        /// HelpIndex holds a help number that GetHelpStr matches against HelpSel, not a position in
        /// HelpVarList, so the number decoded from AddMonitor's "H" code must match a number in the
        /// help file.
        /// </summary>
        public static string GetMonitorHelp(int MonSel)
        {
            if (MonSel >= 0 && MonSel < MonitorsActive)
            {
                int HelpSel = GetMonHelpSel(MonSel);
                return GetHelpStr(HelpSel);
            }
            return "";
        }
        public static int GetMonHelpSel(int MonSel)
        {
            if (MonSel >= 0 && MonSel < MonitorsActive)
            {
                return MonitorList[MonSel].HelpIndex;
            }
            return 0;
        }
        public static double GetMonRawData(int MonSel)
        {
            if (MonSel >= 0 && MonSel < MonitorsActive)
            {
                return MonitorList[MonSel].RawValue;
            }
            return 0.0;
        }
        /// <summary>
        /// Returns DisplayValue, the value written by SaveMonDisplayData.
        /// </summary>
        public static double GetMonBinData(int MonSel)
        {
            if (MonSel >= 0 && MonSel < MonitorsActive)
            {
                return MonitorList[MonSel].DisplayValue;
            }
            return 0.0;
        }
        public static string GetMonTextValue(int MonSel)
        {
            if (MonSel >= 0 && MonSel < MonitorsActive)
            {
                return MonitorList[MonSel].DisplayText;
            }
            return "";
        }
        /// <summary>
        /// Fills monitor number MonSel, counted from 1, into slot MonSel-1, which the 0-based
        /// accessors above reach as slot MonSel-1. Monitors may arrive in any order because missing
        /// slots up to MonSel are first created empty.
        /// </summary>
        public void AddMonitor(int MonSel, string strName, string strUnits, string strEnable, string strHelp, string strReplace)
        {
            if (MonSel < MaxMonitorList)
            {
                // Pads the list with empty records until MonitorsActive equals MonSel. Starting
                // from 0, AddMonitor(3, ...) creates slots 0, 1 and 2 and leaves MonitorsActive at
                // 3; a later AddMonitor(2, ...) creates nothing and just fills slot 1. Slots that
                // already exist are not replaced, so their data survives.
                while (MonitorsActive < MonSel)
                {
                    MonitorList[MonitorsActive] = new cMonitorData();
                    MonitorsActive++;
                }
                int UnitsSel = DecodeUcode(strUnits);
                // The record is filled only for a positive number with a units code that decodes
                // above 0; otherwise the padding above has still happened but the slot keeps its
                // default fields. A negative MonSel passes the range check yet neither pads nor
                // fills.
                if (MonSel > 0 && UnitsSel > 0)
                {
                    // MonSel < MaxMonitorList keeps MonSel-1 inside the array, and the padding
                    // loop guarantees MonitorsActive is at least MonSel.
                    cMonitorData Monitor = MonitorList[MonSel - 1];
                    if (Monitor != null)
                    {
                        Monitor.Name = strName;
                        Monitor.UnitsSel = UnitsSel;
                        Monitor.EnableIndex = DecodePrefixCode(strEnable, "E");
                        Monitor.HelpIndex = DecodePrefixCode(strHelp, "H");
                        Monitor.strReplace = strReplace;
                    }
                }
            }
            else
            {
                // A number at or above MaxMonitorList only produces this message; no slot is
                // created and MonitorsActive is unchanged.
                ShowErrorMsg("Monitor Variable M" + MonSel.ToString() + " is out of range");
            }
        }
        #endregion
        #region Globals
        // CAN USB connection states.
        public static bool UsbConnected = false;

        // Xfer with USB connected to IXMETOR.
        public static bool XferActive = false;

        // This is true as along as this program is active.
        // Can be set to false if application is quit.
        public static bool MffOneActive = true;

        // Scanner State. (IXMETOR State).
        public static int RunState = 0;

        public static int ErrorCount = 0;

        public static string MffPartNumber = "";
        public static int MffVersion = 0;
        private static int Mff3Cat = 0;
        private static int Mff3Var = 0;
        private static int Mff3Trace = 0;
        private static int Mff3Point = 0;

        /// <summary>
        /// Like many tables below, this is a fixed-size array paired with an Active count: only the
        /// first count slots are in use.
        /// </summary>
        public static cBallVariable[] BallVarList = new cBallVariable[101];
        public static int BallVarActive = 0;

        public static bool ClearHistReq = false;
        public static bool ReportXferDone = false;
        public static bool XferToPc = false;    // After send, do a XferToPc to verify.
        public static bool XferCompare = false;
        public static bool EditDirty = false;
        public static bool EditXfer = false;
        public static bool LiveUpdate = false;
        public static bool CanSave = false;
        public static bool ShowSetup = true;
        public static bool OldShowSetup = true;
        public static bool ReqHwId = false;
        public static bool ReqFSInfo = false;
        private static bool ReLoadTables = false;
        public static int LangSelect = 0;
        public static double WidthMpy = 1.5;
        public static int NoMatch = 0;
        private static Font ScnLabelFont = OrigFont;
        public static bool ReqIniSave = false;
        public static bool ReqScreenDraw = false;
        /// <summary>
        /// Set when Form1's static fields are initialized, so it starts near program start rather
        /// than at the first send.
        /// </summary>
        private static DateTime send_time = DateTime.Now;

        /// <summary>
        /// A fixed en-US culture, whose number format uses '.' as the decimal separator regardless
        /// of the user's regional settings, for code that formats or parses with it.
        /// </summary>
        public static System.Globalization.CultureInfo CultureUs =
            new System.Globalization.CultureInfo("en-US");

        public static int[] MonSelList = new int[101];
        public static int MonSelListCount = 0;

        #region SetVariables
        // Hold all of the set variables.
        public static cSetVarData[] SetVarList = new cSetVarData[1001];

        // Keep count of active set variables.
        public static int SetVarActive = 0;

        /// <summary>
        /// A growable list, unlike the fixed arrays around it, so the number of limit error texts
        /// has no set maximum.
        /// </summary>
        public static List<String> LimitErrorList = new List<String>();

        /// <summary>
        /// Read by MinorMonitor_Enter to restore the monitor screen's split; 0 until assigned
        /// elsewhere.
        /// </summary>
        public static int MonSplitPercent = 0;
        #endregion
        #region NotesVariables
        public static double NotesIdleSec = 0;
        public static bool NotesEditDirty = false;

        public static cNotesVariable[] NotesVarList = new cNotesVariable[101];
        public static int NotesVarActive = 0;
        #endregion
        #region Plot_Variables
        private static int ActivePlots = 0;
        public static int[] CustomColorList = new int[100];
        public static int CustomColorCount = 0;
        public static cPlotVarData[] PlotVarList = new cPlotVarData[101];
        public static int PlotVarActive = 0;
        #endregion
        #region Grid_Variables
        public static cGridVarData[] GridVarList = new cGridVarData[101];
        public static int GridVarActive = 0;
        #endregion
        #region Copy_Variables
        // Used for copying table data.
        public static cCopyData[] CopyList = new cCopyData[256];
        public static int CopyListCount = 0;
        public static string CopyListSrc = "";
        public static cTableVariable[] TableVarList = new cTableVariable[101];
        public static int TableVarActive = 0;
        public static int ScnErrorCnt = 0;

        #endregion
        #region GUI
        /// <summary>
        /// Live and file GUI state are kept in two parallel sets of fields (name, list, count,
        /// connect state), so both can be held at the same time.
        /// </summary>
        public static GuiSource DisplaySource = GuiSource.None;
        public static string LiveGuiName = "";
        public static string[] LiveGuiList = new string[1024];
        public static int LiveGuiListCnt = 0;
        public static ConnectState LiveConnectState = ConnectState.None;

        public static string FileGuiName = "";
        public static string[] FileGuiList = new string[1024];
        public static int FileGuiListCnt = 0;
        public static ConnectState FileConnectState = ConnectState.None;
        #endregion

        public static cLimitsData[] LimitsList = new cLimitsData[101];
        public static int LimitsActive = 0;

        public static cUnitData[] UnitsList = new cUnitData[101];
        public static int UnitsActive = 0;

        public static cTextList[] TextList = new cTextList[MaxTextList];
        public static int TextListActive = 0;

        /// <summary>
        /// A one-character string holding the double-quote character, for building text that needs
        /// quotes.
        /// </summary>
        public static string strQuote = "" + '\x0022';

        public static cEnableVar[] mEnableList = new cEnableVar[MaxEnableList];
        public static int mEnableListActive = 0;

        private static int Mff2Group = 0;
        private static int Mff2Page = 0;
        private static int Mff2Row = 0;
        private static int Mff2Col = 0;

        private static ErrorForm ErrorBox = null;

        /// <summary>
        /// Holds up to 1001 help entries by slot; the usable limit is MaxHelpVarList, checked in
        /// NewHelpIndex.
        /// </summary>
        public static cHelpVarData[] HelpVarList = new cHelpVarData[1001];
        public static int HelpVarActive = 0;

        /// <summary>
        /// Sized by MaxMonitorList, the same bound AddMonitor checks, so every monitor number it
        /// accepts has a slot.
        /// </summary>
        public static cMonitorData[] MonitorList = new cMonitorData[MaxMonitorList];
        public static int MonitorsActive = 0;

        /// <summary>
        /// Holds up to MAX_XY_COUNT x/y pairs in two parallel arrays, with XyCount giving how many
        /// leading pairs are used plus a separate Value field. The constructor allocates both
        /// arrays at full size and sets every element to 0.
        /// </summary>
        public class cXyList
        {
            public double[] xData;
            public double[] yData;
            public double Value;
            public int XyCount;
            public cXyList()
            {
                xData = new double[MAX_XY_COUNT];
                yData = new double[MAX_XY_COUNT];
                XyCount = 0;
                Value = 0.0;
                for (int i = 0; i < MAX_XY_COUNT; i++)
                {
                    xData[i] = 0.0;
                    yData[i] = 0.0;
                }

            }
        }
        public partial class AlertForm : Form
        {
            #region ControlDeclarations
            private System.ComponentModel.IContainer components;
            private System.Windows.Forms.SplitContainer AlertSplit;
            private System.Windows.Forms.SplitContainer ActiveSplit;
            private System.Windows.Forms.SplitContainer HistorySplit;
            private System.Windows.Forms.Label ActiveTitle;
            private System.Windows.Forms.Label HistoryTitle;
            private System.Windows.Forms.RichTextBox ActiveText;
            private System.Windows.Forms.RichTextBox HistoryText;
            public System.Windows.Forms.Button HistoryButton;
            private System.Windows.Forms.CheckBox PopUpCheckBox;
            private Font AlertFont;
            private int OldMsgCnt;
            private int[] OldMsgList = new int[100];
            #endregion

            // Constructor.
            public AlertForm()
            {
                ComponentResourceManager resources = new ComponentResourceManager(typeof(AlertForm));
                this.FormBorderStyle = FormBorderStyle.Sizable;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Text = "Alerts";
                this.Visible = false;
                this.Size = new System.Drawing.Size(600, 400);
                // Takes whatever Form1.IxmetorIcon holds at construction time; a later change to
                // that field is not picked up by an existing form.
                this.Icon = Form1.IxmetorIcon;
                // Must run before the title labels are built, since both of them read AlertFont.
                InitAlertFont();
                #region MainSplit

                // AlertSplit stacks the active pane above the history pane with a user-movable
                // splitter at 180 px. Each pane is split again horizontally into a fixed 32 px top
                // strip for its title and controls and a fill area for the text.
                AlertSplit = new System.Windows.Forms.SplitContainer();
                this.Controls.Add(AlertSplit);

                this.AlertSplit.Location = new System.Drawing.Point(0, 0);
                this.AlertSplit.Size = new System.Drawing.Size(768, 576);
                this.AlertSplit.Dock = System.Windows.Forms.DockStyle.Fill;
                AlertSplit.Orientation = System.Windows.Forms.Orientation.Horizontal;
                AlertSplit.SplitterDistance = 180;
                AlertSplit.SplitterWidth = 4;
                AlertSplit.BorderStyle = BorderStyle.Fixed3D;
                AlertSplit.IsSplitterFixed = false;
                AlertSplit.Name = "AlertSplit";
                ActiveSplit = new System.Windows.Forms.SplitContainer();
                AlertSplit.Panel1.Controls.Add(this.ActiveSplit);
                ActiveSplit.Location = new System.Drawing.Point(0, 0);
                ActiveSplit.Size = new System.Drawing.Size(768, 576);
                ActiveSplit.Dock = DockStyle.Fill;
                ActiveSplit.Orientation = Orientation.Horizontal;
                ActiveSplit.SplitterDistance = 32;
                // FixedPanel keeps the 32 px title strip from growing when the window is resized;
                // only the text area below stretches.
                ActiveSplit.FixedPanel = FixedPanel.Panel1;
                ActiveSplit.SplitterWidth = 1;
                ActiveSplit.BorderStyle = BorderStyle.Fixed3D;
                ActiveSplit.IsSplitterFixed = true;
                ActiveSplit.Name = "ActiveSplit";

                HistorySplit = new System.Windows.Forms.SplitContainer();
                AlertSplit.Panel2.Controls.Add(HistorySplit);
                HistorySplit.Location = new System.Drawing.Point(0, 0);
                HistorySplit.Size = new System.Drawing.Size(768, 576);
                HistorySplit.Dock = DockStyle.Fill;
                HistorySplit.Orientation = Orientation.Horizontal;
                HistorySplit.SplitterDistance = 32;
                HistorySplit.FixedPanel = FixedPanel.Panel1;
                HistorySplit.SplitterWidth = 1;
                HistorySplit.BorderStyle = BorderStyle.Fixed3D;
                HistorySplit.IsSplitterFixed = true;
                HistorySplit.Name = "HistorySplit";

                // Title area.
                this.ActiveTitle = new System.Windows.Forms.Label();
                ActiveSplit.Panel1.Controls.Add(this.ActiveTitle);
                ActiveTitle.Location = new System.Drawing.Point(0, 0);
                ActiveTitle.Size = new System.Drawing.Size(150, 30);
                ActiveTitle.Name = "ActiveTitle";
                ActiveTitle.Dock = System.Windows.Forms.DockStyle.Left;
                ActiveTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                ActiveTitle.Font = AlertFont;
                ActiveTitle.TabIndex = 2;
                ActiveTitle.Text = "Active Alerts";

                // Checkbox.
                this.PopUpCheckBox = new System.Windows.Forms.CheckBox();
                ActiveSplit.Panel1.Controls.Add(this.PopUpCheckBox);
                // The check box is placed by coordinates beside the left-docked title, starting at
                // x 150, the title's width.
                PopUpCheckBox.Location = new System.Drawing.Point(150, 0);
                PopUpCheckBox.Size = new System.Drawing.Size(150, 30);
                PopUpCheckBox.Name = "PopUpCheckBox";
                PopUpCheckBox.Text = "Disable auto Popup";

                this.ActiveText = new System.Windows.Forms.RichTextBox();
                ActiveSplit.Panel2.Controls.Add(this.ActiveText);
                this.ActiveText.BackColor = System.Drawing.Color.LightYellow;
                this.ActiveText.BorderStyle = BorderStyle.Fixed3D;
                this.ActiveText.Location = new System.Drawing.Point(0, 0);
                this.ActiveText.Size = new System.Drawing.Size(800, 800);
                this.ActiveText.Name = "ActiveText";
                // Read-only, so users can select and copy the alert text but not edit it.
                this.ActiveText.ReadOnly = true;
                this.ActiveText.Dock = DockStyle.Fill;
                this.ActiveText.TabIndex = 2;
                this.ActiveText.Text = "";

                // Title area.
                HistoryTitle = new System.Windows.Forms.Label();
                HistorySplit.Panel1.Controls.Add(HistoryTitle);
                HistoryTitle.Location = new System.Drawing.Point(0, 0);
                HistoryTitle.Size = new System.Drawing.Size(160, 30);
                HistoryTitle.Name = "HistoryTitle";
                HistoryTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                HistoryTitle.Font = AlertFont;
                HistoryTitle.TabIndex = 2;
                HistoryTitle.Text = "History Alerts";

                // Clear History Button.
                HistoryButton = new System.Windows.Forms.Button();
                HistorySplit.Panel1.Controls.Add(HistoryButton);
                HistoryButton.Location = new System.Drawing.Point(170, 2);
                HistoryButton.Size = new System.Drawing.Size(80, 26);
                HistoryButton.Name = "HistoryButton";
                HistoryButton.Text = "Clear History";
                HistoryButton.Click += new System.EventHandler(this.HistoryButton_Click);

                this.HistoryText = new System.Windows.Forms.RichTextBox();
                HistorySplit.Panel2.Controls.Add(this.HistoryText);
                this.HistoryText.BackColor = System.Drawing.Color.LightYellow;
                this.HistoryText.BorderStyle = BorderStyle.Fixed3D;
                this.HistoryText.Location = new System.Drawing.Point(0, 0);
                this.HistoryText.Size = new System.Drawing.Size(800, 800);
                this.HistoryText.Name = "HistoryText";
                this.HistoryText.ReadOnly = true;
                this.HistoryText.Dock = DockStyle.Fill;
                this.HistoryText.TabIndex = 3;
                this.HistoryText.Text = "";
                #endregion
            }
            // Clear Alert History Button
            private void HistoryButton_Click(object sender, System.EventArgs e)
            {
                // The shared flag carries the clear request to code outside this form; both boxes
                // are emptied here at once.
                ClearHistReq = true;
                HistoryText.Text = "";
                ActiveText.Text = "";
            }
            protected override void OnLostFocus(EventArgs e)
            {
                // Hides the window whenever it loses focus, so clicking back on the main form
                // dismisses it.
                this.Visible = false;
                base.OnLostFocus(e);
            }
            protected override void OnClosing(CancelEventArgs e)
            {
                this.Visible = false;
                // Cancelling the close keeps the form from being disposed; it is only hidden, and
                // the same instance can be shown again by setting Visible.
                e.Cancel = true;
                base.OnClosing(e);
            }
            public void DoAutoPopUp()
            {
                // Shows the window unless the "Disable auto Popup" box is checked.
                if (!PopUpCheckBox.Checked)
                {
                    this.Visible = true;
                    this.BringToFront();
                }
            }
            /// <summary>
            /// Any positive value checks the box and 0 or less clears it. Because a checked box is
            /// what stops DoAutoPopUp from showing the window, SetAutoPopUp(1) turns automatic
            /// pop-up off.
            /// </summary>
            public void SetAutoPopUp(int PopUpOn)
            {
                bool bPopUpOn = false;
                if (PopUpOn > 0)
                {
                    bPopUpOn = true;
                }
                
                PopUpCheckBox.Checked = bPopUpOn;
                PopUpCheckBox.Invalidate();
            }
            /// <summary>
            /// Returns 1 when the box is checked and 0 otherwise, so SetAutoPopUp(GetAutoPopUp())
            /// keeps the state, while a 5 passed to SetAutoPopUp comes back as 1.
            /// </summary>
            public int GetAutoPopUp()
            {
                int PopUpOn = 0;
                if (PopUpCheckBox.Checked)
                {
                    PopUpOn = 1;
                }
                return PopUpOn;
            }
        }
        #endregion
    }
}
