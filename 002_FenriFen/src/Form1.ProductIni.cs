/*
 * Persists and restores the window layout for the current part number as a key=value text file,
 * and drives the transfer of recordings from a data-acquisition device. LoadProdIni reads the file
 * line by line and routes each key to a Decode method, which rebuilds tabs, gauges, colours and
 * split positions. The Save methods each write the matching keys to a shared StreamWriter, so the
 * reader and writer formats must stay in step. The transfer part is a message-driven sequence:
 * device messages fill recording_list, the user picks files, and xfer_file_idx walks that list one
 * file at a time through XferFile and the FileDataEnd handler until LaunchSelriRix runs.
 * old_recording_list links the two halves, because it is loaded from and saved to the same file
 * and marks recordings already fetched.
 */
using System;
using System.IO;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Net.NetworkInformation;

namespace FenriFen
{
    public partial class Form1 : System.Windows.Forms.Form 
    {
        #region Decode and Save MSDtools.Ini

        private void LoadProdIni()
        {
            // set defaults
            DecodeTabSel("0,0");
            // The defaults are applied before the file is read, so a missing file or a file
            // without these keys still leaves tab 1 titled and empty. DecodeGagePos with an empty
            // right side clears the gauges on tab 1, and adds the tab if it does not yet exist.
            DecodeTabText("TabText,1", "Gauge 1");
            DecodeGagePos("GagePos,1", "");

            // The file is at Personal\GalroRel\<part>\<part>.ini; DeleteProdIni builds the same
            // path and must stay in step with it.
            string ini_dir = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            ini_dir = ini_dir + "\\GalroRel\\" + MffPartNumber;
            string ini_file = ini_dir + "\\" + MffPartNumber + ".ini";

            // When the folder or file is absent, nothing is read and only the defaults above
            // apply.
            if (Directory.Exists(ini_dir) && File.Exists(ini_file))
            {
                try
                {
                    using (StreamReader sr = File.OpenText(ini_file))
                    {
                        String input;

                        while ((input = sr.ReadLine()) != null)
                        {
                            // A line must split into exactly two parts, so lines with no '=' or
                            // with a second '=' in the value are ignored.
                            String[] splitString = input.Split('=');

                            if (splitString.Length == 2)
                            {
                                // Keys are matched by prefix so indexed keys such as "GagePos,3"
                                // or "GageColor,1,2" reach their decoders whole. TabSel alone is
                                // an exact match. The checks are separate ifs rather than
                                // else-ifs, so a key matching two prefixes would run both
                                // decoders.
                                if (splitString[0].StartsWith("GagePos"))
                                {
                                    DecodeGagePos(splitString[0], splitString[1]);
                                }

                                if (splitString[0].StartsWith("GageColor"))
                                {
                                    DecodeGageColor(splitString[0], splitString[1]);
                                }

                                if (splitString[0].Equals("TabSel"))
                                {
                                    DecodeTabSel(splitString[1]);
                                }

                                if (splitString[0].StartsWith("TabText"))
                                {
                                    DecodeTabText(splitString[0], splitString[1]);
                                }

                                if (splitString[0].StartsWith("SplitTop"))
                                {
                                    // SplitTop is written by SaveSpiltPos from GetSplitPercent and
                                    // applied here without clamping.
                                    int val = StrToInt32(splitString[1]);
                                    splitContainerTop.SetSplitPercent(val);
                                }
                                if (splitString[0].StartsWith("SplitGage"))
                                {
                                    DecodeGageSplit(splitString[1]);
                                }
                                if (splitString[0].StartsWith("GageTab"))
                                {
                                    DecodeGageTab(splitString[1]);
                                }
                                if (splitString[0].StartsWith("TraceColor"))
                                {
                                    DecodePlotColor(splitString[1]);
                                }
                                if (splitString[0].StartsWith("Recordings"))
                                {
                                    DecodeRecordings(splitString[1]);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in a decoder stops the loop, so the lines after the failing
                    // one are not applied, while those before it stay in effect.
                    ShowCatchMsg("Msg003.  " + ex.Message);
                }
            }
        }
 
        /// <summary>
        /// Rebuilds old_recording_list from a comma list and drops empty entries. This absorbs the
        /// trailing comma that SaveRecordingList writes: "a.daq,b.daq," gives the two names a.daq
        /// and b.daq.
        /// </summary>
        private void DecodeRecordings(string recordings)
        {
            String[] recording_list = recordings.Split(',');

            old_recording_list.Clear();

            foreach (string name in recording_list)
            {
                if (name != "")
                {
                    old_recording_list.Add(name);
                }
            }
        }


        /// <summary>
        /// Writes "Recordings=" followed by each name with a comma after it, then a bare '\n'.
        /// DecodeRecordings reads this format back.
        /// </summary>
        private void SaveRecordingList(StreamWriter sw)
        {
            try
            {
                sw.Write("Recordings=");

                foreach (string name in old_recording_list)
                {
                    sw.Write(name + ",");
                }
                sw.Write("\n");
            }
            catch (Exception ex)
            {
                ShowCatchMsg("Msg004.  " + ex.Message);
            }
        }
  
        #region MonSplit
        /// <summary>
        /// Static event raised with the monitor split percent whenever SplitGage is decoded.
        /// </summary>
        public static event IniEventHandler IniEvent;

        /// <summary>
        /// Clamps values below 1 up to 1, so "0" or "-5" both store 1. It then raises IniEvent so
        /// listeners apply the split.
        /// </summary>
        private void DecodeGageSplit(string Buff)
        {
            int Val = StrToInt32(Buff);
            if (Val < 1) Val = 1;
            MonSplitPercent = Val;
            IniEvent(MonSplitPercent);
        }
        #endregion MonSplit

        /// <summary>
        /// Deletes this part number's layout file from the path LoadProdIni reads. Only IOException
        /// is caught here; other exceptions from File.Delete reach the caller.
        /// </summary>
        private void DeleteProdIni()
        {
            string ini_dir = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            ini_dir = ini_dir + "\\GalroRel\\" + MffPartNumber;
            string ini_file = ini_dir + "\\" + MffPartNumber + ".ini";

            if (Directory.Exists(ini_dir) && File.Exists(ini_file))
            {
                try
                {
                    File.Delete(ini_file);
                }
                catch (IOException e)
                {
                    MessageBox.Show(e.Message);
                }
            }
        }

        /// <summary>
        /// Deletes the GalroRel.ini file one folder above the per-part folders, which is separate
        /// from the per-part file.
        /// </summary>
        private void DeleteGalroRelIni()
        {
            string ini_dir = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            ini_dir = ini_dir + "\\GalroRel";
            string ini_file = ini_dir + "\\GalroRel.ini";

            if (Directory.Exists(ini_dir) && File.Exists(ini_file))
            {
                try
                {
                    File.Delete(ini_file);
                }
                catch (IOException e)
                {
                   MessageBox.Show(e.Message);
                }
            }
        }

        /// <summary>
        /// Walks down from TabCtlTop through nested tab controls and records the selected index at
        /// each level. The result is written as "TabSel=i0,i1,...", which DecodeTabSel replays.
        /// </summary>
        private void SaveTabSelect(StreamWriter sw)
        {
            try
            {
                TabControl tc = TabCtlTop;
                // The array holds at most 32 levels of nesting; a deeper chain would overflow it
                // and end in the catch.
                int[] indx = new int[32];
                int count = 0;


                while (true)
                {

                    if (tc.TabCount == 0)
                    {
                        break;
                    }

                    int selected = tc.SelectedIndex;

                    indx[count++] = selected;

                    TabPage tp = tc.TabPages[selected];

                    // Find matches on the control's Name "TabControl" and, with false, looks only
                    // at the page's direct children. A nested tab control under any other name or
                    // deeper in the page ends the walk.
                    Control[] ts = tp.Controls.Find("TabControl", false);

                    if (ts.Length == 0)
                    {
                        break;
                    }

                    tc = (TabControl)ts[0];
                }

                // Indices are 0-based and comma-joined. For example, top tab 2 selected with its
                // inner tab 0 selected gives "TabSel=2,0".
                String buff = "TabSel=";

                for (int i = 0; i < count; i++)
                {
                    if (i > 0)
                        buff += (',');

                    buff += indx[i];
                }

                sw.WriteLine(buff);
            }
            catch (Exception ex)
            {
                ShowCatchMsg("Msg005.  " + ex.Message);
            }
        }

 
        //*************************************************************************
        // Routine    : GetTabSelectList
        // Description: Returns a list of the active TabSelect control index values.
        //*************************************************************************          
        public int[] GetTabSelectList()
        {
            // Uses the same walk as SaveTabSelect but returns 1-based indices. Unused slots of the
            // 32-entry array stay 0, so a 0 marks the end of the chain.
            TabControl tc = TabCtlTop;
            int[] indx = new int[32];
            int count = 0;

            while (true)
            {

                if (tc.TabCount == 0)
                {
                    break;
                }

                int selected = tc.SelectedIndex;

                // Stored 1-based, so the first tab reads as 1 and 0 can mean an unused slot.
                indx[count++] = selected+1;

                TabPage tp = tc.TabPages[selected];

                Control[] ts = tp.Controls.Find("TabControl", false);

                if (ts.Length == 0)
                {
                    break;
                }

                tc = (TabControl)ts[0];
            }
            return indx;
        }


        /// <summary>
        /// Replays a "TabSel" list from the top control down. Each number selects a tab, and then
        /// the walk continues into that tab's nested control named "TabControl".
        /// </summary>
        private void DecodeTabSel(string Buff)
        {
            string[] saVal = Buff.Split(',');

            int Count = saVal.Length;

            TabControl tc = TabCtlTop;

            for (int i = 0; i < Count; i++)
            {
                int sel = StrToInt32(saVal[i]);

                // An index past the end of the current control stops the replay, so entries for
                // deeper levels are ignored.
                if (sel >= tc.TabCount)
                    break;

                tc.SelectedIndex = sel;

                TabPage tp = tc.TabPages[sel];

                Control[] ts = tp.Controls.Find("TabControl", false);

                if (ts.Length == 0)
                {
                    break;
                }

                tc = (TabControl)ts[0];
            }
        }

        /// <summary>
        /// Writes the title of each gauge tab as "TabText,N=title" and the selected gauge tab as
        /// "GageTab=N".
        /// </summary>
        private void SaveTabNames(StreamWriter sw)
        {
            try
            {
                int index, count;
                count = TabCtlGages.TabPages.Count;

                // Tab page 0 is skipped, matching the other gauge-tab loops that all start at 1.
                for (index = 1; index < count; index++)
                {
                    sw.WriteLine("TabText," + index + "=" + TabCtlGages.TabPages[index].Text);
                }

                int sel = TabCtlGages.SelectedIndex;

                sw.WriteLine("GageTab=" + sel);
            }

            catch (Exception ex)
            {
                ShowCatchMsg("Msg006.  " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the two split settings that LoadProdIni reads back through SetSplitPercent and
        /// DecodeGageSplit.
        /// </summary>
        private void SaveSpiltPos(StreamWriter sw)
        {
            try
            {
                sw.WriteLine("SplitTop=" + splitContainerTop.GetSplitPercent());
                sw.WriteLine("SplitGage=" + MonSplitPercent);
            }
            catch (Exception ex)
            {
                ShowCatchMsg("Msg007.  " + ex.Message);
            }
        }

        /// <summary>
        /// Maps a 1-based monitor selection to a gauge-view row index. For the version-3 path, a
        /// selection not found in MonSelList returns -1.
        /// </summary>
        private int GetRowFromMonSel(int sel)
        {
            int result = -1;

            // MFF2 rows list every monitor in order; only MFF3 rows go through MonSelList.
            if (MffVersion != 3)
            {
                return sel - 1;
            }

            // The row is the position in MonSelList holding sel. For example, MonSelList {4, 7, 9}
            // with sel 7 gives row 1.
            for (int i = 0; i < MonSelListCount; i++)
            {
                if (MonSelList[i] == sel)
                {
                    result = i;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Writes one "GagePos,N=" line per gauge tab and then one "GageColor,N,G=argb" line per
        /// gauge slot. DecodeGagePos and DecodeGageColor rebuild the tabs from these lines.
        /// </summary>
        unsafe private void SaveGageSetup(StreamWriter sw)
        {
            try
            {
                int index;
                cGageTabPage tp;
                int gage_count;

                for (index = 1; index < TabCtlGages.TabCount; index++)
                {

                    tp = (cGageTabPage)TabCtlGages.TabPages[index];

                    sw.Write("GagePos," + index + "=");

                    gage_count = 0;

                    while (gage_count < tp.GageCount)
                    {

                        if (gage_count > 0)
                            sw.Write(",");

                        // MonSrcList holds 0-based selections, and GetRowFromMonSel expects
                        // 1-based ones, hence the +1.
                        int sel = tp.GageCtl[gage_count].MonSrcList[0];

                        int row = GetRowFromMonSel(sel + 1);
                        sw.Write(row);

                        int display_count;

                        // Display modes at or above NUMERIC can show several sources. Their extra
                        // rows follow the first, separated by spaces. A numeric gauge on rows 4, 5
                        // and 6 followed by a plain gauge on row 2 gives "GagePos,1=4 5 6,2".
                        if (tp.GageCtl[gage_count].DisplayMode >= cGageTabPage.GageClass.NUMERIC)
                        {
                            display_count = tp.GageCtl[gage_count].DisplayCount;

                            for (int i = 1; i < display_count; i++)
                            {
                                sw.Write(" ");
                                sel = tp.GageCtl[gage_count].MonSrcList[i];
                                row = GetRowFromMonSel(sel + 1);
                                sw.Write(row);
                            }
                        }

                        gage_count++;
                    }
                    sw.WriteLine(""); //NewLine
                }

                // Colours are written in a second pass, after all positions, so that when reading
                // every tab already exists before its colours load.
                index = 1;

                while (index < TabCtlGages.TabCount)
                {

                    tp = (cGageTabPage)TabCtlGages.TabPages[index];

                    gage_count = 0;

                    // The count is MonitorsActive, not the tab's GageCount, so a colour is saved
                    // for every monitor slot on every tab.
                    while (gage_count < MonitorsActive)
                    {

                        sw.Write("GageColor," + index + "," + gage_count + "=");

                        Color gage_color = tp.GageColor[gage_count];

                        // ToArgb gives a signed int that FromArgb in DecodeGageColor restores
                        // exactly. Opaque red, for example, is written as -65536.
                        sw.Write(gage_color.ToArgb());
                        sw.WriteLine(""); //NewLine

                        gage_count++;
                    }
                    index++;
                }
            }
            catch (Exception ex)
            {
                ShowCatchMsg("Msg008.  " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the current GUI layout to &lt;part&gt;.mff in a per-part folder under Personal.
        /// This runs only when the display is not driven from a file list; that case is handled by
        /// SaveMffFile.
        /// </summary>
        private void SaveProdMff()
        {
            try
            {
                if (DisplaySource != GuiSource.FileGuiList)
                {
                    String folderPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                    String guiPath = folderPath + "\\IXMETOR\\GalroRel\\" + Form1.MffPartNumber;
                    String name = guiPath + "\\" + Form1.MffPartNumber + ".mff";

                    if (!Directory.Exists(guiPath))
                    {
                        Directory.CreateDirectory(guiPath);
                    }

                    // Checked again because CreateDirectory can fail without the write being
                    // attempted, and FileWriteMff then would not run.
                    if (Directory.Exists(guiPath))
                    {
                        FileWriteMff(name);
                    }
                }
            }
            catch (Exception ex)
            {
                ShowCatchMsg("Msg009.  " + ex.Message);
            }
        }

        /// <summary>
        /// Writes back to the file the GUI was loaded from, and only when its folder still exists.
        /// </summary>
        private void SaveMffFile()
        {
            if (DisplaySource == GuiSource.FileGuiList)
            {
                string pathDir = Path.GetDirectoryName(FileGuiName);

                if (Directory.Exists(pathDir))
                {

                    FileWriteMff(FileGuiName);
                }

            }
        }

        /// <summary>
        /// Handles "GagePos,N=list". The gauge tab is cleared and refilled from comma-separated
        /// groups, with each space-separated number treated as a row of the gauge view.
        /// </summary>
        unsafe private void DecodeGagePos(string strLeft, string strRight)
        {
            String[] saVal = strLeft.Split(',');

            if (saVal.Length == 2)
            {  // Format is "GagePos,X". Decode Gage Screen Pos.

                int gauge_num = StrToInt32(saVal[1]);

                // Only one screen is added, so this works when tab numbers arrive in order, each
                // at most one past the current count.
                if (gauge_num >= TabCtlGages.TabCount)
                {
                    AddGageScreen();
                }

                cGageTabPage tp = (cGageTabPage)TabCtlGages.TabPages[gauge_num];

                // Clearing first makes the saved list replace the tab's gauges instead of adding
                // to them.
                tp.RemoveAllGages();

                saVal = strRight.Split(',');

                for (int i = 0; i < saVal.Length; i++)
                {
                    if (saVal[i].Length > 0)
                    {
                        // Each number in a group, such as the 4, 5 and 6 of "4 5 6", gets its own
                        // AddMonGage call and check mark.
                        String[] val = saVal[i].Split(' ');

                        foreach (String item in val)
                        {
                            int sel=StrToInt32(item);

                            // Rows outside the gauge view, including the -1 that GetRowFromMonSel
                            // can write, are skipped.
                            if (sel >= 0 && sel < tp.GageView.View.RowCount)
                            {
                                tp.AddMonGage(sel);
                                tp.GageView.View[0, sel].Value = true;
                            }
                        }
                    }
                }

                // Lays out the gauges once, after all of them have been added.
                tp.SetGagePosition();
            }
        }


        /// <summary>
        /// Handles "GageColor,N,G=argb" by loading the colour into gauge slot G of tab N. Only the
        /// first comma field of the value is used.
        /// </summary>
        private void DecodeGageColor(string strLeft, string strRight)
        {
            String[] saVal = strLeft.Split(',');

            if (saVal.Length >= 3)
            {  // Format is "GageColor,X,Y". Decode Gage Screen Pos.

                int gauge_num = StrToInt32(saVal[1]);

                if (gauge_num >= TabCtlGages.TabCount)
                {
                    AddGageScreen();
                }

                cGageTabPage tp = (cGageTabPage)TabCtlGages.TabPages[gauge_num];

                // G is the slot index written by SaveGageSetup's second loop, which counts from 0.
                int cur_gage = StrToInt32(saVal[2]);

                saVal = strRight.Split(',');

                if (saVal.Length >= 1)
                {
                    // An exception from LoadGageColor is reported here and does not stop the file
                    // from being read further.
                    Color gage_color = Color.FromArgb(StrToInt32(saVal[0]));
                    try
                    {
                        tp.LoadGageColor(cur_gage, gage_color);
                    }
                    catch (Exception ex)
                    {
                        ShowCatchMsg("Msg010.  " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the title of gauge tab N. An N beyond the existing tabs throws from the TabPages
        /// indexer, and that ends LoadProdIni's loop.
        /// </summary>
        private void DecodeTabText(string strLeft, string strRight)
        {
            String[] saVal = strLeft.Split(',');

            if (saVal.Length >= 2)
            {
                int tab_num =StrToInt32(saVal[1]);
                TabCtlGages.TabPages[tab_num].Text=strRight;
            }
        }

        /// <summary>
        /// Selects the saved gauge tab only when it exists; otherwise the current selection stays.
        /// </summary>
        private void DecodeGageTab(string Buff)
        {
            int value = StrToInt32(Buff);
            if (value < TabCtlGages.TabCount)
                TabCtlGages.SelectedIndex = value;
        }

        /// <summary>
        /// Any value other than 1 is treated as 0. For example, "1" checks English, while "0", "5"
        /// or "-1" check Metric.
        /// </summary>
        private void DecodeUnitsSelect(string Buff)
        {
            EnglishMenuItem.Checked = false;
            MetricMenuItem.Checked = false;
            LangSelect = StrToInt32(Buff);

            if (LangSelect != 1)
                LangSelect = 0;

            if (LangSelect == 0)
                MetricMenuItem.Checked = true;
            if (LangSelect == 1)
                EnglishMenuItem.Checked = true;
        }

        /// <summary>
        /// Passes the stored number straight to AlertBox.SetAutoPopUp.
        /// </summary>
        private void DecodePopUp(string Buff)
        {
            int value = StrToInt32(Buff);
            AlertBox.SetAutoPopUp(value);
        }

        /// <summary>
        /// Expects "width,height". Each dimension is raised to at least 400, so "300,900" gives a
        /// 400x900 window.
        /// </summary>
        private void DecodeSize(string Buff)
        {
            string[] saVal = Buff.Split(',');

            if (saVal.Length == 2)
            {
                // The window is set to Normal first, so it is not left maximized or minimized when
                // the size is applied.
                WindowState = FormWindowState.Normal;
                int width = StrToInt32(saVal[0]);
                int height = StrToInt32(saVal[1]);
                if (width < 400)
                    width = 400;
                if (height < 400)
                    height = 400;
                this.Size = new Size(width, height);
            }
        }

        #region String Decoding
        /// <summary>
        /// The stored number is cast to text_sizes; any value without a case falls to default,
        /// which shares the medium settings. Each case pairs a width multiplier with a font size
        /// and checks its menu item.
        /// </summary>
        private void DecodeTextSize(string s)
        {
            text_size = (text_sizes)ConvertToInt16(s);

            switch (text_size)
            {
                default:
                case text_sizes.TEXT_SIZE_MEDIUM:
                    WidthMpy = 1.5;
                    SetFontSize(11);
                    MediumTextMenuItem.Checked = true;
                    break;
                case text_sizes.TEXT_SIZE_LARGEST:
                    WidthMpy = 2.0;
                    SetFontSize(16);
                    LargestTextMenuItem.Checked = true;
                    break;
                case text_sizes.TEXT_SIZE_LARGER:
                    WidthMpy = 1.8F;
                    SetFontSize(12);
                    LargerTextMenuItem.Checked = true;
                    break;
                case text_sizes.TEXT_SIZE_SMALLER:
                    WidthMpy = 1.0;
                    SetFontSize(8.25F);
                    SmallerTextMenuItem.Checked = true;
                    break;
                case text_sizes.TEXT_SIZE_SMALLEST:
                    WidthMpy = 1.0;
                    SetFontSize(7.25F);
                    SmallestTextMenuItem.Checked = true;
                    break;
            }

            // Redraws with the new font and sets ReLoadTables so the tables are rebuilt with the
            // new widths.
            DataToScreen();
            ReLoadTables = true;
        }

        /// <summary>
        /// Replaces the font family and keeps the current size. An unknown family name raises an
        /// exception, which is reported here, and the font is left unchanged.
        /// </summary>
        private void DecodeFont(string s)
        {
            try
            {
                this.Font = new System.Drawing.Font(s, this.Font.Size);
                SizedFont = this.Font;
            }
            catch (System.Exception ex)
            {
                ShowCatchMsg("Msg041.  " + ex.Message);
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Shows a message box at a fixed position and stores the time and timer flag so the timer
        /// can track how long it has been shown.
        /// </summary>
        public void UserMessage(string strMsg)
        {
            MessageDone.Location = new Point(200, 200);
            MessageDone.ShowMsg(strMsg);
            MessageTime = DateTime.Now;
            MessageTimerEnable = true;
        }

        //************************************************************************
        // ROUTINE    : XferFromIxmetor
        // DESCRIPTION: Set's flags for a new file xfer.
        //************************************************************************
        public static void XferFromIxmetor()
        {
            // Resets the transfer flags so the next transfer is treated as a fresh copy to the PC,
            // with no compare and no completion report pending.
            XferCompare = false;
            XferToPc = true;
            ReportXferDone = false;
            EditDirty = false;
        }

        #region DAQ
        /// <summary>
        /// Handles one device message. Messages without the "HF9" prefix are ignored. The rest of
        /// the message is split on ';' and ',', and split[0] carries a code that selects the step
        /// of the recording-list and file-transfer sequence.
        /// </summary>
        private void DecodeDAQPgn(string msg)
        {
            if (!msg.StartsWith("HF9"))
                return;

            // Drops the first five characters before splitting, so the field indices below count
            // from what remains.
            msg = msg.Substring(5);

            string[] split = msg.Split(new char[] { ';', ',' });

            if (split[0].StartsWith("0513"))
            {
                // FileSend

                // HF9;0513;059_100719_051054.daq;15320
                if (split.Length >= 4)
                {
                    // The size field is parsed as hexadecimal, and each entry is appended to
                    // recording_list for the list dialog.
                    Recording rec = new Recording(split[2], ConvertToInt32(split[3], 16));
                    recording_list.Add(rec);
                }
            }
            else if (split[0].StartsWith("050B"))
            {
                
                // RecordListEnd

                RecordingForm recordForm=new RecordingForm();

                recordForm.Location = new Point(this.Location.X + 100, this.Location.Y + 100);
                recordForm.FreeSpace = daq_free_space;

                // A recording is pre-marked for transfer unless its name is already in
                // old_recording_list, meaning it was fetched before.
                foreach (Recording recording in recording_list)
                {
                    bool xfer = true;
                    foreach (string name in old_recording_list)
                    {
                        if (name == recording.Name)
                        {
                            xfer = false;
                            break;
                        }
                    }
                    recordForm.AddRow(recording.Name, recording.Size, xfer);
                    
                }

                // Resets yes-to-all for delete confirmations at the start of each new list.
                delete_yestoall = false;

                if (recording_list.Count > 0)
                {
                    // Shown from the UI thread's queue, not a thread of its own: under Mono text drawn from two
                    // threads at once corrupts the drawing library. BeginInvoke leaves the monitor thread reading.
                    BeginInvoke(new ParameterizedThreadStart(ShowTransferForm), recordForm);
                }
                else
                {
                    MessageBox.Show("No Recordings Available", "Data Acquisition Recordings", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

            else if (split[0].StartsWith("050D"))
            {

                // FileData

                // HF9;050D;0D860010B40507774DAE950EBE328E7EEC6BBDA815C29AD39FA8D
                int cnt = 0;
                // Converts the hex payload two characters at a time into bytes of the open file.
                // For example, "0D86" writes 0x0D and 0x86 and gives cnt 2.
                while (split[1].Length > 0)
                {
                    xfer_file_fs.WriteByte(ConvertToByte(split[1].Substring(0, 2), 16));
                    split[1] = split[1].Remove(0, 2);
                    cnt += 1;
                }

                // Invoke runs the progress update on the UI thread, which owns xfer_file_form.
                XferProgressCallback XferProgress = new XferProgressCallback(this.XferProgress);
                this.Invoke(XferProgress, cnt);

                return;
            }

            else if (split[0].StartsWith("050E"))
            {

                // FileDataEnd
                xfer_file_form.Close();
                // Closes the data stream before StoreFileProperties reopens the same file to
                // append to it.
                xfer_file_fs.Close();

                // Records the finished file as fetched, unless it is already listed, so later
                // lists do not pre-mark it.
                bool push_idx = true;
                foreach (string name in old_recording_list)
                {
                    if (name == recording_list[xfer_file_idx].Name)
                    {
                        push_idx = false;
                        break;
                    }
                }
                if(push_idx)
                    old_recording_list.Add(recording_list[xfer_file_idx].Name);
                // The properties dialog appears after each file until the user chooses ApplyToAll,
                // after which the last entered values are reused.
                if (show_file_prop_form)
                {
                    xfer_file_prop = new FilePropForm();
                    xfer_file_prop.AllowEditing();
                    xfer_file_prop.FileName = recording_list[xfer_file_idx].Name;
                    LoadFilePropINI(xfer_file_prop);
                    xfer_file_prop.Location = new Point(this.Location.X + 100, this.Location.Y + 100);
                    if (xfer_file_prop.ShowDialog() != DialogResult.OK)
                    {

                        // Cancelling the dialog sets the index to -1 and returns, which ends the
                        // sequence: no properties are stored and no further files are requested.
                        xfer_file_idx = -1;
                        return;
                    }
                    SaveFilePropINI(xfer_file_prop);
                    if (xfer_file_prop.ApplyToAll)
                        show_file_prop_form = false;

                }
                StoreFileProperties();

                // When deletion is chosen, the delete request is sent and the next file waits for
                // the RecordingDeleted reply. Otherwise the next file starts at once.
                if (recording_list[xfer_file_idx].Delete)
                {
                    if (!delete_yestoall)
                    {
                        YesNoForm yesNoForm = new YesNoForm();
                        yesNoForm.SetQuestion("Are you sure you wish to delete " + recording_list[xfer_file_idx].Name + "?");
                        // Yes deletes this one, OK means yes to all for the rest of this list, and
                        // any other answer skips the delete and moves on.
                        DialogResult dr = yesNoForm.ShowDialog();
                        if (dr == DialogResult.Yes)
                        {
                            SendMsg("0510;" + recording_list[xfer_file_idx].Name + ";", sp);
                        }
                        else if (dr == DialogResult.OK)
                        {
                            delete_yestoall = true;
                            SendMsg("0510;" + recording_list[xfer_file_idx].Name + ";", sp);
                        }
                        else
                        {
                            // Skipping the delete does not wait for a device reply, so the next
                            // file is started or the viewer is launched here.
                            xfer_file_idx += 1;
                            if (xfer_file_idx < recording_list.Count)
                            {
                                XferFileCallback XferFile = new XferFileCallback(this.XferFile);
                                this.Invoke(XferFile);
                            }
                            else
                            {
                                xfer_file_idx = -1;
                                LaunchSelriRixCallback LaunchSelriRix = new LaunchSelriRixCallback(this.LaunchSelriRix);
                                this.Invoke(LaunchSelriRix);
                            }
                        }
                    }
                    else
                    {
                        SendMsg("0510;" + recording_list[xfer_file_idx].Name + ";", sp);
                    }
                }
                else
                {
                    xfer_file_idx += 1;
                    if (xfer_file_idx < recording_list.Count)
                    {
                        XferFileCallback XferFile = new XferFileCallback(this.XferFile);
                        this.Invoke(XferFile);
                    }
                    else
                    {
                        xfer_file_idx = -1;
                        LaunchSelriRixCallback LaunchSelriRix = new LaunchSelriRixCallback(this.LaunchSelriRix);
                        this.Invoke(LaunchSelriRix);

                    }
                }


            }
            else if (split[0].StartsWith("050F"))
            {

                // FileError
                if (xfer_file_form != null && !xfer_file_form.IsDisposed)
                {
                    // Transfer errors are reported only while the progress form is still open; the
                    // stream is closed in any case.
                    MessageBox.Show("Error Transferring File: " + split[1]);
                    xfer_file_form.Close();
                    xfer_file_idx = -1;
                }
                if (xfer_file_fs != null)
                    xfer_file_fs.Close();
            }
            else if (split[0].StartsWith("0511"))
            {
                // RecordingDeleted

                xfer_file_idx += 1;
                // The device confirmed a delete, so the sequence moves to the next file, or
                // finishes and launches the viewer once past the end.
                if (xfer_file_idx < recording_list.Count)
                {
                    XferFileCallback XferFile = new XferFileCallback(this.XferFile);
                    this.Invoke(XferFile);
                }
                else
                {
                    xfer_file_idx = -1;
                    LaunchSelriRixCallback LaunchSelriRix = new LaunchSelriRixCallback(this.LaunchSelriRix);
                    this.Invoke(LaunchSelriRix);
                }
            }
            else if (split[0].StartsWith("0512"))
            {
                // FreeSpace

                daq_free_space = ConvertToUInt32(split[2], 16);
                // The free space is parsed as hex and kept for the list dialog. Then the recording
                // list is requested, which starts the sequence that leads to the list-end handler
                // above.
                SendMsg("0501;0;13;", sp); //RecordList
            }
        }

        /// <summary>
        /// Runs on the UI thread through BeginInvoke. It copies each row's transfer and delete
        /// choices into recording_list by position, then starts the chain at index 0. Closing the
        /// dialog without OK leaves nothing queued.
        /// </summary>
        private void ShowTransferForm(object obj)
        {
            RecordingForm refForm = (RecordingForm)obj;
            if (refForm.ShowDialog() == DialogResult.OK)
            {
                for (int i=0; i<recording_list.Count; i++)
                {
                    recording_list[i].Xfer=refForm.Transfer(i);
                    recording_list[i].Delete=refForm.Delete(i);
                }
                xfer_file_idx = 0;
                XferFileCallback XferFile = new XferFileCallback(this.XferFile);
                this.Invoke(XferFile);
            }
        }

        /// <summary>
        /// Adds the byte count of one data message to the progress form.
        /// </summary>
        private void XferProgress(int bytes)
        {
            xfer_file_form.Progress += bytes;
        }

        /// <summary>
        /// Reopens the finished recording and appends eleven property fields separated by commas
        /// (byte 44), ending with a 0 byte. Each char is cast to one byte, so only its low 8 bits
        /// are kept.
        /// </summary>
        private void StoreFileProperties()
        {
            try
            {
                // Positioned at the end so the properties follow the raw data bytes.
                FileStream fs = File.Open(xfer_file_fs.Name, FileMode.Open);
                fs.Position = fs.Length;
                string val = xfer_file_prop.GetDateTime();
                foreach (char c in val)
                {
                    fs.WriteByte((byte)c);
                }
                fs.WriteByte((byte)44);
                val = xfer_file_prop.GetLocationStr();
                foreach (char c in val)
                {
                    fs.WriteByte((byte)c);
                }
                fs.WriteByte((byte)44);
                val = xfer_file_prop.GetElapsedTime60ft();
                foreach (char c in val)
                {
                    fs.WriteByte((byte)c);
                }
                fs.WriteByte((byte)44);
                val = xfer_file_prop.GetTemp();
                foreach (char c in val)
                {
                    fs.WriteByte((byte)c);
                }
                fs.WriteByte((byte)44);
                val = xfer_file_prop.GetHumidity();
                foreach (char c in val)
                {
                    fs.WriteByte((byte)c);
                }
                fs.WriteByte((byte)44);
                val = xfer_file_prop.GetNotes();
                foreach (char c in val)
                {
                    fs.WriteByte((byte)c);
                }
                fs.WriteByte((byte)44);
                val = xfer_file_prop.GetElapsedTime330ft();
                foreach (char c in val)
                {
                    fs.WriteByte((byte)c);
                }
                fs.WriteByte((byte)44);
                val = xfer_file_prop.GetElapsedTime8mi();
                foreach (char c in val)
                {
                    fs.WriteByte((byte)c);
                }
                fs.WriteByte((byte)44);
                val = xfer_file_prop.GetElapsedTime1000ft();
                foreach (char c in val)
                {
                    fs.WriteByte((byte)c);
                }
                fs.WriteByte((byte)44);
                val = xfer_file_prop.GetElapsedTime4mi();
                foreach (char c in val)
                {
                    fs.WriteByte((byte)c);
                }
                fs.WriteByte((byte)44);
                val = xfer_file_prop.GetSpeed();
                foreach (char c in val)
                {
                    fs.WriteByte((byte)c);
                }
                fs.WriteByte((byte)0);
                fs.Close();
            }
            catch (Exception ex)
            {
                ShowCatchMsg("Msg011.  " + ex.Message);
            }
        }

        /// <summary>
        /// Processes the recording at xfer_file_idx. A file to transfer gets its progress form and
        /// output file, and the data is requested. A file only to delete goes through the
        /// confirmation. Anything else is skipped by recursing to the next index until the list
        /// ends, and then LaunchSelriRix runs.
        /// </summary>
        private void XferFile()
        {
            string datestr, path;

            if (recording_list[xfer_file_idx].Xfer)
            {
                xfer_file_form = new XferFileForm();
                xfer_file_form.Location = new Point(this.Location.X + 100, this.Location.Y + 100);
                xfer_file_form.File = recording_list[xfer_file_idx].Name;
                // The size is multiplied by 1024 to give the progress form its total in bytes.
                xfer_file_form.FileSize = recording_list[xfer_file_idx].Size * 1024;
                xfer_file_form.Show();
                
                try
                {
                    // The folder name is year-month-day with the month and day padded to two
                    // digits, so month 3 is written as 03. LaunchSelriRix rebuilds the same name.
                    datestr = DateTime.Now.Year + "-" + DateTime.Now.Month.ToString("D2") + "-" + DateTime.Now.Day.ToString("D2");
                    path = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                    path += "\\IXMETOR\\IXMETOR ReView\\" + Form1.MffPartNumber + "\\" + datestr;
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }

                    // Both paths are made absolute and compared. A recording name that resolves
                    // outside the dated folder, for example one with a parent-folder segment, is
                    // refused by an IOException that lands in the catch instead of creating a
                    // file.
                    string base_dir = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    // The ".daq" in the device name is replaced with ".dqi", so run.daq is stored
                    // as run.dqi.
                    string file_name = Path.GetFullPath(path + "\\" + recording_list[xfer_file_idx].Name.Replace(".daq", ".dqi"));
                    if (!file_name.StartsWith(base_dir, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new IOException("Invalid recording name: " + recording_list[xfer_file_idx].Name);
                    }

                    xfer_file_fs = File.Create(file_name);
                    // Requests the file data. The replies arrive as the data and data-end messages
                    // handled in DecodeDAQPgn, which continue the chain.
                    SendMsg("050C;" + recording_list[xfer_file_idx].Name + ";", sp); //FileData
                }

                catch (Exception ex)
                {
                    ShowCatchMsg("Msg043.  " + ex.Message);
                }
            }
            else if (recording_list[xfer_file_idx].Delete)
            {
                // This is the same confirmation as the data-end handler, for files chosen only for
                // deletion. Here a sent delete also waits for the device reply before moving on.
                if (!delete_yestoall)
                {
                    YesNoForm yesNoForm = new YesNoForm();
                    yesNoForm.SetQuestion("Are you sure you wish to delete " + recording_list[xfer_file_idx].Name + "?");
                    DialogResult dr = yesNoForm.ShowDialog();
                    if (dr == DialogResult.Yes)
                    {
                        SendMsg("0510;" + recording_list[xfer_file_idx].Name + ";", sp);
                    }
                    else if (dr == DialogResult.OK)
                    {
                        delete_yestoall = true;
                        SendMsg("0510;" + recording_list[xfer_file_idx].Name + ";", sp);
                    }
                    else
                    {
                        xfer_file_idx += 1;
                        if (xfer_file_idx < recording_list.Count)
                        {
                            // Recurses directly, since this already runs on the UI thread, and
                            // walks forward until a file needs device work or the list ends.
                            XferFile();
                        }
                        else
                        {
                            xfer_file_idx = -1;
                            LaunchSelriRixCallback LaunchSelriRix = new LaunchSelriRixCallback(this.LaunchSelriRix);
                            this.Invoke(LaunchSelriRix);
                        }
                    }
                }
                else
                {
                    SendMsg("0510;" + recording_list[xfer_file_idx].Name + ";", sp);
                }
            }
            else
            {
                xfer_file_idx += 1;
                if (xfer_file_idx < recording_list.Count)
                {
                    XferFile();
                }
                else
                {
                    xfer_file_idx = -1;
                    LaunchSelriRixCallback LaunchSelriRix = new LaunchSelriRixCallback(this.LaunchSelriRix);
                    this.Invoke(LaunchSelriRix);
                }
            }
        }

        /// <summary>
        /// Collects the .dqi path of each transferred recording in today's dated folder, each in
        /// quotes with a trailing space. The viewer is started with that list when the last
        /// properties dialog asked for it.
        /// </summary>
        private void LaunchSelriRix()
        {
            string files = "";
            string datestr, path;

            datestr = DateTime.Now.Year + "-" + DateTime.Now.Month.ToString("D2") + "-" + DateTime.Now.Day.ToString("D2");
            path = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            path += "\\IXMETOR\\IXMETOR ReView\\" + Form1.MffPartNumber + "\\" + datestr;

            foreach (Recording recording in recording_list)
            {
                if (recording.Xfer)
                {
                    // Quoting keeps paths with spaces as single arguments, for example
                    // "...\run.dqi" followed by a space.
                    files += "\"" + path + "\\" + recording.Name.Replace(".daq", ".dqi") + "\" ";
                }
            }

            // Nothing is launched when no recording was transferred.
            if (files != "" && xfer_file_prop.LaunchSelriRix)
            {
                Process process = new Process();
                // Built with Path.Combine: under Mono a backslash path gives the viewer a base folder it
                // cannot find its config and libraries in.
                process.StartInfo.FileName = Path.Combine(Application.StartupPath, "..", "IXMETOR ReView", "IXMETOR_ReView.exe");
                // The whole quoted list goes as one argument string.
                process.StartInfo.Arguments = files;
                try
                {
                    // Any start failure, such as a missing executable, is turned into the install
                    // message below.
                    process.Start();
                }
                catch
                {
                    MessageBox.Show("Error Starting IXMETOR ReView. Please make sure IXMETOR ReView is installed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        #endregion
    }
}
