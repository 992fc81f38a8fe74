/*
 * Builds nested tab pages from GUI description lines, places table, plot, menu and notes screens
 * into them, and writes their contents to .mff files. GUI lines whose header decodes to major
 * group 1 are kept in FileGuiList (from a file) or LiveGuiList, and the two can be compared
 * strictly or loosely. For version 2, FileWriteMff drives a shared cursor (Mff2Group, Mff2Page,
 * Mff2Row, Mff2Col). It starts with FirstGroup, then calls GetMff2XferLine repeatedly; each call
 * first runs GetMff2Page to skip exhausted pages and groups, then emits one line. Tab paths are
 * comma-separated, 1-based page numbers in which a 0 field is a wildcard; builder loops substitute
 * 1, 2, 3… until GetTabPage finds no page. Label and name lists pass through ExpandAll, which
 * expands bracketed numeric ranges and @T text-list references.
 */
namespace FenriFen
{
    using System;
    using System.IO;
    using System.Media;
    using System.Threading;
    using System.Windows.Forms;
    public partial class Form1 : Form
    {
        /// <summary>
        /// Writes the GUI lines from the list DisplaySource selects, then the data lines for the
        /// current MffVersion, and clears EditDirty. When DisplaySource is ActiveGui no file is
        /// created, but EditDirty is still cleared.
        /// </summary>
        public void FileWriteMff(string FileName)
        {
            string mff2Line;
            string mff3Line;
            int index;
            if (DisplaySource != GuiSource.ActiveGui)
            {
                using (StreamWriter writer = new StreamWriter(FileName))
                {
                    if (DisplaySource == GuiSource.LiveGuiList)
                    {
                        for (index = 0; index < LiveGuiListCnt; index++)
                        {
                            writer.WriteLine(LiveGuiList[index]);
                        }
                    }
                    if (DisplaySource == GuiSource.FileGuiList)
                    {
                        for (index = 0; index < FileGuiListCnt; index++)
                        {
                            writer.WriteLine(FileGuiList[index]);
                        }
                    }
                    CaptureNotesScreen();
                    if (MffVersion == 2)
                    {
                        // FirstGroup puts the cursor on the settings group. Each GetMff2XferLine
                        // call advances the cursor. The loop ends only once Mff2Group is zero or
                        // below, which happens after GetMff2Page runs past the last group and
                        // assigns MFF2_NONE.
                        FirstGroup();
                        string partSA = this.PartSA;
                        // An empty PartSA falls back to "2B" as the second piece of each line's
                        // prefix.
                        if (partSA == "")
                        {
                            partSA = "2B";
                        }
                        while (Mff2Group > 0)
                        {
                            mff2Line = this.GetMff2XferLine(true);
                            // Some steps produce an empty line, such as the final done step or a
                            // call after the walk has ended. These are skipped so no line
                            // consisting of only the prefix is written.
                            if (mff2Line != "")
                            {
                                writer.WriteLine("HF9" + partSA + mff2Line);
                            }
                        }
                    }
                    if (MffVersion == 3)
                    {
                        // Version 3 follows the same pattern with its own category cursor Mff3Cat:
                        // a limit check, a reset through FirstCat, and repeated GetMff3XferLine
                        // calls until Mff3Cat is no longer positive.
                        this.Mff3LimitCheck();
                        FirstCat();
                        string partSA = this.PartSA;
                        if (partSA == "")
                        {
                            partSA = "2B";
                        }
                        while (Mff3Cat > 0)
                        {
                            mff3Line = this.GetMff3XferLine(true);
                            if (mff3Line != "")
                            {
                                writer.WriteLine("HF9" + partSA + mff3Line);
                            }
                        }
                    }
                }
            }
            EditDirty = false;
        }

        /// <summary>
        /// Opens a save dialog in a per-part folder below the user's Personal folder, with
        /// MffPartNumber naming the last level. It proposes the first unused UserNN.mff name and,
        /// on OK, writes through FileWriteMff. Returns true only when the user confirmed the
        /// dialog.
        /// </summary>
        public bool SaveAsMff()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            folder = folder + "\\IXMETOR\\GalroRel\\" + MffPartNumber;
            // The dialog opens in the product's folder, made on the first save.
            Directory.CreateDirectory(folder);
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.InitialDirectory = folder;
            string fileName = "";
            // Tries User01.mff through User98.mff; the "D02" format pads 5 to "05". If all 98
            // exist, the loop ends with User98.mff still proposed.
            for (int index = 1; index < 99; index++)
            {
                fileName = "User" + index.ToString("D02") + ".mff";
                if (!File.Exists(folder + "\\" + fileName))
                {
                    break;
                }
            }
            dialog.FileName = fileName;
            dialog.Filter = "mff files (*.mff)|*.mff";
            dialog.DefaultExt = "mff";
            dialog.FilterIndex = 1;
            dialog.RestoreDirectory = true;
            bool saved = false;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                string selectedName = dialog.FileName;
                // Appends the extension when the chosen name does not end in it, so "run.txt"
                // becomes "run.txt.mff" while "run.MFF" is kept as is.
                if (!this.MatchFileExtention(selectedName, "mff"))
                {
                    selectedName = selectedName + ".mff";
                }
                this.FileWriteMff(selectedName);
                saved = true;
            }
            dialog.Dispose();
            return saved;
        }

        /// <summary>
        /// Compares the text after the last dot with the wanted extension, ignoring case. A name
        /// with no dot splits into one part, so the whole name is compared: "mff" matches but
        /// "file" does not.
        /// </summary>
        private bool MatchFileExtention(string FileName, string FileExtention)
        {
            string[] parts = FileName.Split(new char[] { '.' });
            int length = parts.Length;
            if ((length > 0) && (parts[length - 1].ToLower() == FileExtention.ToLower()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps only lines whose header decodes to major group 1. Both header fields are two-digit
        /// hex at offsets 5 and 7, so a line starting with "H" must have at least 9 characters. A
        /// minor value of 2 empties the list first, so each new GUI description replaces the
        /// previous one instead of appending to it.
        /// </summary>
        private void StoreFileGui(string Buff)
        {
            if (Buff.StartsWith("H"))
            {
                int majorPgn = (int)HexToBin(Buff.Substring(5, 2), 2);
                int minorPgn = (int)HexToBin(Buff.Substring(7, 2), 2);
                if (majorPgn == 1)
                {
                    // Trailing CR/LF are removed so stored lines compare equal with live lines,
                    // and WriteLine adds only one line ending when the list is saved again.
                    Buff = Buff.TrimEnd(new char[] { '\n', '\r' });
                    if (minorPgn == 2)
                    {
                        FileGuiListCnt = 0;
                    }
                    if (FileGuiListCnt < MAX_GUI_CNT)
                    {
                        FileGuiList[FileGuiListCnt++] = Buff;
                        return;
                    }
                    // Once MAX_GUI_CNT lines are stored, further lines are dropped and
                    // GuiListError is called for each one.
                    GuiListError();
                }
            }
        }

        /// <summary>
        /// Strict check: the counts must match, and lines are compared with ordinal string equality
        /// from index 1 on. The first line is never compared, so two one-line lists always match.
        /// </summary>
        private bool MffGuiMatch()
        {
            string fileLine = "";
            string liveLine = "";
            if (FileGuiListCnt != LiveGuiListCnt)
            {
                return false;
            }
            for (int index = 1; index < FileGuiListCnt; index++)
            {
                fileLine = FileGuiList[index];
                liveLine = LiveGuiList[index];
                if (!fileLine.Equals(liveLine))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Loose check that only compares chosen fields of the minor-group 6, 7 and 8 lines,
        /// pairing lines by their order within each group. Minor 6 compares ';' fields 1 and 2 and
        /// the even-positioned items of field 3. Minor 7 compares field 1 and the first two comma
        /// numbers of field 2. Minor 8 compares only field 1. Any count mismatch or too-short line
        /// fails.
        /// </summary>
        private bool MffCompatible()
        {
            int index;
            int i;
            int liveCnt;
            int fileCnt;
            // Both scratch arrays are reused for all three groups. Each Find call refills them
            // from index 0 and returns the count, so entries left from an earlier group beyond
            // that count are never read.
            string[] liveList = new string[MAX_GUI_CNT];
            string[] fileList = new string[MAX_GUI_CNT];
            liveCnt = this.FindLivePgn(liveList, 1, 6);
            fileCnt = this.FindFilePgn(fileList, 1, 6);
            if (liveCnt != fileCnt)
            {
                return false;
            }
            for (index = 0; index < liveCnt; index++)
            {
                string[] liveFields = liveList[index].Split(new char[] { ';' });
                string[] fileFields = fileList[index].Split(new char[] { ';' });
                if (liveFields.Length <= 3)
                {
                    return false;
                }
                if (fileFields.Length <= 3)
                {
                    return false;
                }
                if (liveFields[1] != fileFields[1])
                {
                    return false;
                }
                if (liveFields[2] != fileFields[2])
                {
                    return false;
                }
                string[] liveItems = liveFields[3].Split(new char[] { ',' });
                string[] fileItems = fileFields[3].Split(new char[] { ',' });
                if (liveItems.Length != fileItems.Length)
                {
                    return false;
                }
                // Only items 0, 2, 4… must be equal, so "a,5,b,7" and "a,9,b,2" are treated as
                // compatible; the odd positions may differ.
                for (i = 0; i < liveItems.Length; i += 2)
                {
                    if (liveItems[i] != fileItems[i])
                    {
                        return false;
                    }
                }
            }
            liveCnt = this.FindLivePgn(liveList, 1, 7);
            fileCnt = this.FindFilePgn(fileList, 1, 7);
            if (liveCnt != fileCnt)
            {
                return false;
            }
            for (index = 0; index < liveCnt; index++)
            {
                string[] liveFields = liveList[index].Split(new char[] { ';' });
                string[] fileFields = fileList[index].Split(new char[] { ';' });
                if (liveFields.Length <= 2)
                {
                    return false;
                }
                if (fileFields.Length <= 2)
                {
                    return false;
                }
                if (liveFields[1] != fileFields[1])
                {
                    return false;
                }
                // GetCommaInt32 picks the comma-separated number at the given position, so only
                // the first two numbers of field 2 take part in the comparison.
                if (GetCommaInt32(liveFields[2], 0) != GetCommaInt32(fileFields[2], 0))
                {
                    return false;
                }
                if (GetCommaInt32(liveFields[2], 1) != GetCommaInt32(fileFields[2], 1))
                {
                    return false;
                }
            }
            liveCnt = this.FindLivePgn(liveList, 1, 8);
            fileCnt = this.FindFilePgn(fileList, 1, 8);
            if (liveCnt != fileCnt)
            {
                return false;
            }
            for (index = 0; index < liveCnt; index++)
            {
                string[] liveFields = liveList[index].Split(new char[] { ';' });
                string[] fileFields = fileList[index].Split(new char[] { ';' });
                if (liveFields.Length <= 2)
                {
                    return false;
                }
                if (fileFields.Length <= 2)
                {
                    return false;
                }
                if (liveFields[1] != fileFields[1])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies, in list order, each LiveGuiList line whose hex header fields match the requested
        /// major and minor numbers, and returns how many were copied. OutList must have room for
        /// all matches.
        /// </summary>
        private int FindLivePgn(string[] OutList, int MajorPgn, int MinorPgn)
        {
            int count = 0;
            for (int index = 0; index < LiveGuiListCnt; index++)
            {
                string line = LiveGuiList[index];
                if (line.StartsWith("H"))
                {
                    int majorPgn = (int)HexToBin(line.Substring(5, 2), 2);
                    int minorPgn = (int)HexToBin(line.Substring(7, 2), 2);
                    if ((MajorPgn == majorPgn) && (MinorPgn == minorPgn))
                    {
                        OutList[count++] = line;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Same search as FindLivePgn, over FileGuiList and FileGuiListCnt.
        /// </summary>
        private int FindFilePgn(string[] OutList, int MajorPgn, int MinorPgn)
        {
            int count = 0;
            for (int index = 0; index < FileGuiListCnt; index++)
            {
                string line = FileGuiList[index];
                if (line.StartsWith("H"))
                {
                    int majorPgn = (int)HexToBin(line.Substring(5, 2), 2);
                    int minorPgn = (int)HexToBin(line.Substring(7, 2), 2);
                    if ((MajorPgn == majorPgn) && (MinorPgn == minorPgn))
                    {
                        OutList[count++] = line;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Clears all seven identity fields first, so a reply with fewer than five comma fields
        /// leaves every field empty. Seven or more fields also fill the bootloader pair; for
        /// example "P,D,00123,V,DC" sets SerialNumber to "123".
        /// </summary>
        private void DecodeHwdId(string strText)
        {
            string[] fields = strText.Split(new char[] { ',' });
            this.HwdPartNumber = "";
            this.HwdPartDescription = "";
            this.SerialNumber = "";
            this.HwdVersion = "";
            this.HwdDateCode = "";
            this.BootloaderVersion = "";
            this.BootloaderDateCode = "";
            if (fields.Length >= 5)
            {
                this.HwdPartNumber = fields[0];
                this.HwdPartDescription = fields[1];
                this.SerialNumber = this.RemoveLeadingZeros(fields[2]);
                this.HwdVersion = fields[3];
                this.HwdDateCode = fields[4];
                if (fields.Length >= 7)
                {
                    this.BootloaderVersion = fields[5];
                    this.BootloaderDateCode = fields[6];
                }
            }
        }

        /// <summary>
        /// Locks the first screen found on each page the path selects, checking names in the order
        /// SETTINGS, TABLE, PLOT, NOTES. A path without a wildcard is processed once. With a
        /// wildcard, pages 1, 2, 3… are tried until GetTabPage returns null. A page holding none of
        /// the four screens also ends the walk.
        /// </summary>
        private void TabLock(string strTabSel, string strLock)
        {
            int pageNum = 0;
            do
            {
                pageNum++;
                string tabSel = this.ReplaceTabWildCard(strTabSel, pageNum.ToString());
                TabPage tabPage = GetTabPage(tabSel);
                if (tabPage == null)
                {
                    return;
                }
                // The false argument limits Find to the page's direct children, so screens inside
                // nested tab controls are not locked by this page's pass.
                Control[] controlArray = tabPage.Controls.Find("SETTINGS", false);
                if (controlArray.Length >= 1)
                {
                    cMenuScreen menuScreen = (cMenuScreen)controlArray[0];
                    menuScreen.MenuView.View.Lock = true;
                }
                else
                {
                    controlArray = tabPage.Controls.Find("TABLE", false);
                    if (controlArray.Length >= 1)
                    {
                        cTableScreen tableScreen = (cTableScreen)controlArray[0];
                        tableScreen.TableView.View.Lock = true;
                    }
                    else
                    {
                        controlArray = tabPage.Controls.Find("PLOT", false);
                        if (controlArray.Length >= 1)
                        {
                            cPlotScreen plotScreen = (cPlotScreen)controlArray[0];
                            plotScreen.Lock = true;
                            plotScreen.PlotTableView.View.Lock = true;
                        }
                        else
                        {
                            controlArray = tabPage.Controls.Find("NOTES", false);
                            if (controlArray.Length < 1)
                            {
                                break;
                            }
                            cNotesScreen notesScreen = (cNotesScreen)controlArray[0];
                            notesScreen.Lock = true;
                            notesScreen.NotesBox.ReadOnly = true;
                        }
                    }
                }
            }
            while (this.ContainsTabWildCard(strTabSel));
        }

        /// <summary>
        /// Adds a cTableScreen named "TABLE" to each page the path selects, one page per wildcard
        /// value starting at 1, and stops at the first missing page. strBall is split on commas:
        /// field 0 goes through DecodeMcode and field 1 is expanded into a per-page list. Page n
        /// takes entry n-1, and pages beyond the list keep the screen's default match value.
        /// </summary>
        private void BuildTableGui(string strTabSel, string strText, string strBall)
        {
            int ballEnable = 0;
            string ballList = "";
            string[] ballArray = null;
            string[] ballFields = strBall.Split(new char[] { ',' });
            if (ballFields.Length >= 2)
            {
                ballEnable = DecodeMcode(ballFields[0]);
                ballList = ExpandAll(ballFields[1]);
                ballArray = ballList.Split(new char[] { ',' });
            }
            int pageNum = 1;
            do
            {
                string tabSel = this.ReplaceTabWildCard(strTabSel, pageNum.ToString());
                TabPage tabPage = GetTabPage(tabSel);
                if (tabPage == null)
                {
                    return;
                }
                cTableScreen tableScreen = new cTableScreen();
                // The screen is registered with AddTableScreen before it is placed on the page.
                // Its name and TabSelList are set before LoadTableGui reads the table description.
                AddTableScreen(tableScreen);
                tabPage.Controls.Add(tableScreen);
                tableScreen.Name = "TABLE";
                tableScreen.TabSelList = this.CommaStrToIntList(tabSel);
                tableScreen.MonSelBallEnable = ballEnable;
                if ((ballArray != null) && (ballArray.Length >= pageNum))
                {
                    tableScreen.MonSelBallMatch = StrToInt32(ballArray[pageNum - 1]);
                }
                tableScreen.LoadTableGui(strText);
                pageNum++;
            }
            while (this.ContainsTabWildCard(strTabSel));
        }

        /// <summary>
        /// Does the same page walk as BuildTableGui for plots. Each cPlotScreen is set up in a
        /// fixed order: conversion, grid, grid data, expanded trace list, then trace names,
        /// followed by the ball settings.
        /// </summary>
        private void BuildPlotGui(string strTabSel, string strText, string strConv, string strGrid, string strBall)
        {
            int ballEnable = 0;
            string expanded = "";
            string[] ballArray = null;
            string[] ballFields = strBall.Split(new char[] { ',' });
            if (ballFields.Length >= 2)
            {
                ballEnable = DecodeMcode(ballFields[0]);
                expanded = ExpandAll(ballFields[1]);
                ballArray = expanded.Split(new char[] { ',' });
            }
            int pageNum = 1;
            do
            {
                string tabSel = this.ReplaceTabWildCard(strTabSel, pageNum.ToString());
                TabPage tabPage = GetTabPage(tabSel);
                if (tabPage == null)
                {
                    return;
                }
                cPlotScreen plotScreen = new cPlotScreen();
                AddPlotScreen(plotScreen);
                tabPage.Controls.Add(plotScreen);
                plotScreen.Name = "PLOT";
                plotScreen.TabSelList = this.CommaStrToIntList(tabSel);
                plotScreen.LoadPlotConv(strConv);
                plotScreen.LoadPlotGrid(strGrid);
                plotScreen.LoadGridData();
                // Reusing expanded for the trace text is harmless, because ballArray was already
                // split from the earlier ball expansion.
                expanded = ExpandAll(strText);
                plotScreen.LoadPlotTrace(expanded, 0);
                plotScreen.LoadTraceNames();
                plotScreen.MonSelBallEnable = ballEnable;
                if ((ballArray != null) && (ballArray.Length >= pageNum))
                {
                    plotScreen.MonSelBallMatch = StrToInt32(ballArray[pageNum - 1]);
                }
                pageNum++;
            }
            while (this.ContainsTabWildCard(strTabSel));
        }

        /// <summary>
        /// Creates the nested tab rows a path needs, using the same expanded label list at every
        /// level. For each level except the last, the page named at that level gets a child cTabCtl
        /// filled with the labels; a 0 fills every page of that control. The walk then descends
        /// into that page, or page 1 for a wildcard. For example, "2,0,1" fills page 2 of the top,
        /// then every page below it, and the final field creates nothing.
        /// </summary>
        private void BuildTabs(string strTabSel, string strText)
        {
            string textList = ExpandAll(strText);
            int level;
            cTabCtl tabCtl = TabCtlTop;
            // Only the first 32 path fields are used.
            int[] pageNums = new int[0x20];
            string[] fields = strTabSel.Split(new char[] { ',' });
            int length = Math.Min(fields.Length, pageNums.Length);
            int index;
            for (index = 0; index < length; index++)
            {
                pageNums[index] = StrToInt32(fields[index]);
            }
            if (length > 0)
            {
                // The top row is filled only while it is empty, so later calls reuse the existing
                // top tabs instead of adding more.
                if (TabCtlTop.Controls.Count < 1)
                {
                    this.AddTabRow(TabCtlTop, textList);
                }
                tabCtl = TabCtlTop;
            }
            for (level = 1; level < length; level++)
            {
                int pageNum = pageNums[level - 1];
                if (pageNum == 0)
                {
                    int pageCnt = tabCtl.Controls.Count;
                    for (index = 0; index < pageCnt; index++)
                    {
                        this.AddTabPage(index + 1, tabCtl, textList);
                    }
                }
                else
                {
                    this.AddTabPage(pageNum, tabCtl, textList);
                }
                if (pageNum < 1)
                {
                    pageNum = 1;
                }
                // An index beyond the existing tabs throws here, because there is no range check
                // or catch.
                TabPage tabPage = (TabPage)tabCtl.Controls[pageNum - 1];
                tabCtl = (cTabCtl)tabPage.Controls[0];
            }
        }

        /// <summary>
        /// Gives the numbered page a child tab control when it has no controls yet, and fills that
        /// control with labels only if it has no tabs. Calling it twice for the same page therefore
        /// adds nothing the second time. The page's first control must be a cTabCtl.
        /// </summary>
        private void AddTabPage(int page, cTabCtl OldTabCtl, string strTextList)
        {
            TabPage tabPage = (TabPage)OldTabCtl.Controls[page - 1];
            this.AddTabCtl(tabPage);
            OldTabCtl = (cTabCtl)tabPage.Controls[0];
            if (OldTabCtl.Controls.Count < 1)
            {
                cTabCtl newTabCtl = (cTabCtl)tabPage.Controls[0];
                this.AddTabRow(newTabCtl, strTextList);
            }
        }

        /// <summary>
        /// A page that already holds any control gets no tab control.
        /// </summary>
        private void AddTabCtl(TabPage OldTabPage)
        {
            if (OldTabPage.Controls.Count < 1)
            {
                cTabCtl tabCtl = new cTabCtl();
                // GetTabPage, GetTabNamePath and GetActiveTabPage search for this exact name to
                // find nested controls.
                tabCtl.Name = "TabControl";
                tabCtl.Dock = DockStyle.Fill;
                OldTabPage.Controls.Add(tabCtl);
            }
        }

        private void AddTabRow(cTabCtl MyTabCtl, string strText)
        {
            string str = ExpandAll(strText);
            string[] labels = str.Split(new char[] { ',' });
            for (int index = 0; index < labels.Length; index++)
            {
                this.LoadOneTab(MyTabCtl, labels[index]);
            }
        }

        private void LoadOneTab(cTabCtl MyTabCtl, string strLabel)
        {
            TabPage tabPage = new TabPage();
            tabPage.Dock = DockStyle.Fill;
            tabPage.Text = strLabel;
            // RemoveTabs finds top-level pages by this name.
            tabPage.Name = "TabPage";
            MyTabCtl.Controls.Add(tabPage);
        }

        /// <summary>
        /// Disposes the top row's pages, which also disposes any nested controls and screens inside
        /// them. Find returns a separate array, so disposing entries while iterating over it does
        /// not disturb the loop.
        /// </summary>
        public void RemoveTabs()
        {
            cTabCtl tabCtl = TabCtlTop;
            Control[] controlArray = tabCtl.Controls.Find("TabPage", false);
            for (int index = controlArray.Length - 1; index >= 0; index--)
            {
                controlArray[index].Dispose();
            }
        }

        public static string ExpandAll(string strIn)
        {
            string[] items;
            int index;
            string str = "";
            items = strIn.Split(new char[] { ',' });
            for (index = 0; index < items.Length; index++)
            {
                if (index > 0)
                {
                    str = str + ",";
                }
                str = str + ExpandNames(items[index]);
            }
            items = str.Split(new char[] { ',' });
            str = "";
            for (index = 0; index < items.Length; index++)
            {
                if (index > 0)
                {
                    str = str + ",";
                }
                str = str + ExpandTextList(items[index]);
            }
            return str;
        }

        /// <summary>
        /// Expands each comma item separately with ExpandOneName. ExpandAll passes single items, so
        /// there the split produces one item.
        /// </summary>
        public static string ExpandNames(string Buff)
        {
            string str = "";
            string[] items = Buff.Split(new char[] { ',' });
            for (int index = 0; index < items.Length; index++)
            {
                if (index > 0)
                {
                    str = str + ",";
                }
                str = str + ExpandOneName(items[index]);
            }
            return str;
        }

        /// <summary>
        /// Expands "prefix[start step count]suffix" into count names, such as "T[0 5 3]s" to
        /// "T0s,T5s,T10s". Text without exactly one bracket pair is returned unchanged. With a
        /// bracket pair but not exactly three space-separated values, or with a count of zero or
        /// less, the result is an empty string.
        /// </summary>
        public static string ExpandOneName(string Buff)
        {
            string str = "";
            string[] parts = Buff.Split(new char[] { '[', ']' });
            if (parts.Length == 3)
            {
                string[] rangeArgs = parts[1].Split(new char[] { ' ' });
                if (rangeArgs.Length == 3)
                {
                    string prefix = parts[0];
                    string suffix = parts[2];
                    int startVal = StrToInt32(rangeArgs[0]);
                    int incVal = StrToInt32(rangeArgs[1]);
                    int repCnt = StrToInt32(rangeArgs[2]);
                    for (int index = 0; index < repCnt; index++)
                    {
                        string name = prefix + startVal.ToString() + suffix;
                        if (index > 0)
                        {
                            str = str + ",";
                        }
                        str = str + name;
                        startVal += incVal;
                    }
                }
            }
            else
            {
                str = Buff;
            }
            return str;
        }

        public static string ExpandSubText(string strTextList)
        {
            string str = "";
            string[] entries = strTextList.Split(new char[] { ',' });
            int length = entries.Length;
            for (int index = 0; index < length; index++)
            {
                string entry = entries[index];
                if (entry.Contains("@T"))
                {
                    int textIndex = DecodePrefixCode(entry, "@T");
                    entry = GetTextActive(textIndex) ? GetTextList(textIndex) : "";
                }
                if (entry.Length > 0)
                {
                    if (str.Length > 0)
                    {
                        str = str + ",";
                    }
                    str = str + entry;
                }
            }
            return str;
        }

        public static string ExpandTextList(string strTextList)
        {
            string str = strTextList;
            while (str.Contains("@T"))
            {
                str = ExpandSubText(str);
            }
            return str;
        }

        /// <summary>
        /// The four cursor steps form a hierarchy: each step advances its own level and zeroes
        /// every finer level, so a new group starts at page 0, row 0, column 0.
        /// </summary>
        public void FirstGroup()
        {
            Mff2Group = MFF2_SETTINGS;
            Mff2Page = 0;
            Mff2Row = 0;
            Mff2Col = 0;
        }

        /// <summary>
        /// The group value simply increments, so the walk visits groups in the numeric order of the
        /// MFF2_ constants.
        /// </summary>
        public void NextGroup()
        {
            Mff2Group++;
            Mff2Page = 0;
            Mff2Row = 0;
            Mff2Col = 0;
        }

        public void NextPage()
        {
            Mff2Page++;
            Mff2Row = 0;
            Mff2Col = 0;
        }

        public void NextRow()
        {
            Mff2Row++;
            Mff2Col = 0;
        }

        /// <summary>
        /// Finishes loading a GUI description. Screens are filled and monitors refreshed, then
        /// MffPartNumber is set from DecodePartNumber before LoadProdIni runs. XferToPc is set only
        /// for a live unit, and tables and plots are redrawn last.
        /// </summary>
        private void GuiEnd(bool LiveUnit)
        {
            DataToScreen();
            MonScreen.AddRemoveAllMonitor(true);
            MffPartNumber = DecodePartNumber;
            LoadProdIni();
            if (LiveUnit)
            {
                XferToPc = true;
            }
            ReDrawTables();
            ReDrawPlots();
        }

        /// <summary>
        /// Descends from TabCtlTop through each selected tab to the deepest selected page. The
        /// result is null when the top control has no tabs. When a nested control exists but has no
        /// tabs, the page holding that control is returned.
        /// </summary>
        public static TabPage GetActiveTabPage()
        {
            Control[] controlArray;
            int selectedIndex;
            TabPage selectedTab = null;
            cTabCtl selectedTabCtl = TabCtlTop;
            while (selectedTabCtl.TabCount != 0)
            {
                selectedIndex = selectedTabCtl.SelectedIndex;
                selectedTab = selectedTabCtl.TabPages[selectedIndex];
                controlArray = selectedTab.Controls.Find("TabControl", false);
                if (controlArray.Length == 0)
                {
                    break;
                }
                selectedTabCtl = (cTabCtl)controlArray[0];
            }
            if (selectedTabCtl.TabCount > 0)
            {
                selectedIndex = selectedTabCtl.SelectedIndex;
                selectedTab = selectedTabCtl.TabPages[selectedIndex];
            }
            return selectedTab;
        }

        /// <summary>
        /// Moves the cursor forward past finished pages and groups until it rests on an item that
        /// has data, then returns true. A group with no pages is skipped at once through NextGroup.
        /// Past the last group, the cursor is reset to MFF2_NONE and false is returned.
        /// </summary>
        public bool GetMff2Page()
        {
            while (Mff2Group == MFF2_SETTINGS)
            {
                if (Mff2Page >= this.ActiveMenus)
                {
                    NextGroup();
                }
                else if (Mff2Row >= this.MenuScnList[Mff2Page].MenuView.View.RowCount)
                {
                    NextPage();
                }
                else
                {
                    return true;
                }
            }
            while (Mff2Group == MFF2_TABLE_AXIS)
            {
                if (Mff2Page >= ActiveTables)
                {
                    NextGroup();
                }
                else if (Mff2Row >= 2)
                {
                    NextPage();
                }
                else
                {
                    return true;
                }
            }
            while (Mff2Group == MFF2_TABLE_DATA)
            {
                if (Mff2Page >= ActiveTables)
                {
                    NextGroup();
                }
                else if (Mff2Row >= TableScnList[Mff2Page].TableView.View.RowCount)
                {
                    NextPage();
                }
                else
                {
                    return true;
                }
            }
            while (Mff2Group == MFF2_PLOT)
            {
                if (Mff2Page >= ActivePlots)
                {
                    NextGroup();
                }
                else if (Mff2Row >= PlotScnList[Mff2Page].PlotTraceView.View.RowCount)
                {
                    NextPage();
                }
                else if (Mff2Col >= PlotScnList[Mff2Page].PlotData.GetPntCnt(Mff2Row))
                {
                    NextRow();
                }
                else
                {
                    return true;
                }
            }
            while (Mff2Group == MFF2_NOTES)
            {
                if (Mff2Page >= ActiveNotes)
                {
                    NextGroup();
                }
                else if (Mff2Row >= GetNotesRowCount(NotesScnList[Mff2Page].NotesVarSel))
                {
                    NextPage();
                }
                else if (Mff2Col >= GetNotesRowText(NotesScnList[Mff2Page].NotesVarSel, Mff2Row + 1).Length)
                {
                    NextRow();
                }
                else
                {
                    return true;
                }
            }
            // The end and done groups each produce exactly one step. On page 0 the cursor moves to
            // page 1 before returning, so the next call moves on to the following group.
            while (Mff2Group == MFF2_END)
            {
                if (Mff2Page > 0)
                {
                    NextGroup();
                }
                else
                {
                    NextPage();
                    return true;
                }
            }
            while (Mff2Group == MFF2_DONE)
            {
                if (Mff2Page > 0)
                {
                    NextGroup();
                }
                else
                {
                    NextPage();
                    return true;
                }
            }
            Mff2Group = MFF2_NONE;
            Mff2Page = 0;
            Mff2Row = 0;
            Mff2Col = 0;
            return false;
        }

        /// <summary>
        /// Follows a comma-separated, 1-based page path down the nested tab controls. An
        /// out-of-range index is caught and returns null; a path deeper than the tabs stops at
        /// the last page found.
        /// </summary>
        public static TabPage GetTabPage(string strTabSel)
        {
            int[] pageNums;
            string[] fields;
            int length;
            int pageNum;
            int level;
            Control[] controlArray;
            TabPage tabPage = null;
            cTabCtl tabCtl = TabCtlTop;
            // Only the first 32 path fields are used.
            pageNums = new int[0x20];
            fields = strTabSel.Split(new char[] { ',' });
            length = Math.Min(fields.Length, pageNums.Length);
            for (pageNum = 0; pageNum < length; pageNum++)
            {
                pageNums[pageNum] = StrToInt32(fields[pageNum]);
            }
            tabCtl = TabCtlTop;
            if (length > 0)
            {
                try
                {
                    pageNum = pageNums[0];
                    // A 0 (wildcard) or out-of-range number makes the index invalid, and the catch
                    // turns that into null. This is why callers replace wildcards before looking a
                    // page up.
                    tabPage = (TabPage)TabCtlTop.Controls[pageNum - 1];
                    for (level = 1; level < length; level++)
                    {
                        pageNum = pageNums[level];
                        controlArray = tabPage.Controls.Find("TabControl", false);
                        if (controlArray.Length == 0)
                        {
                            break;
                        }
                        tabCtl = (cTabCtl)controlArray[0];
                        tabPage = tabCtl.TabPages[pageNum - 1];
                    }
                }
                catch
                {
                    tabPage = null;
                }
            }
            return tabPage;
        }

        /// <summary>
        /// Joins the labels along a page path with a colon and two spaces; for example, positions
        /// [2,1] give "Second:  First-sub". A bad index ends the walk and keeps the text gathered
        /// so far. Extra positions beyond the nesting are ignored.
        /// </summary>
        public static string GetTabNamePath(int[] TabPos)
        {
            string str = "";
            int length = TabPos.Length;
            cTabCtl tabCtl = TabCtlTop;
            TabPage page = null;
            if (length > 0)
            {
                try
                {
                    int pageNum = TabPos[0];
                    page = TabCtlTop.TabPages[pageNum - 1];
                    str = str + page.Text;
                    for (int i = 1; i < length; i++)
                    {
                        pageNum = TabPos[i];
                        Control[] controlArray = page.Controls.Find("TabControl", false);
                        if (controlArray.Length == 0)
                        {
                            break;
                        }
                        tabCtl = (cTabCtl)controlArray[0];
                        page = tabCtl.TabPages[pageNum - 1];
                        str = str + ":  ";
                        str = str + page.Text;
                    }
                }
                catch
                {
                }
            }
            return str;
        }

        /// <summary>
        /// Positions the cursor on the next item with data, formats one line for that item's group,
        /// and advances the cursor within the page. Row and column numbers in the line are 1-based.
        /// After the walk has finished, no case matches and the result is empty.
        /// </summary>
        public string GetMff2XferLine(bool FileFormat)
        {
            string rowText;
            string colText;
            int length;
            UserMessageCallback callback;
            this.GetMff2Page();
            string line = "";
            switch (Mff2Group)
            {
                case MFF2_SETTINGS:
                    line = this.MffHeader(2, 3);
                    line = line + MffTabSel(MenuScnList[Mff2Page].TabSelList);
                    line = line + "S,1," + (Mff2Row + 1).ToString() + ";";
                    line = line + MenuScnList[Mff2Page].GetMenuRowHex(Mff2Row);
                    line = line + this.MffTrailer(FileFormat);
                    Mff2Row++;
                    break;

                case MFF2_TABLE_AXIS:
                    line = this.MffHeader(2, 3);
                    line = line + MffTabSel(TableScnList[Mff2Page].TabSelList);
                    if (Mff2Row == 0)
                    {
                        // The two axis rows are marked "T,1,-1;" and "T,-1,1;", and GetAxisHex
                        // supplies each axis's data.
                        line = line + "T,1,-1;";
                    }
                    if (Mff2Row == 1)
                    {
                        line = line + "T,-1,1;";
                    }
                    line = line + TableScnList[Mff2Page].GetAxisHex(Mff2Row);
                    line = line + this.MffTrailer(FileFormat);
                    Mff2Row++;
                    break;

                case MFF2_TABLE_DATA:
                    line = this.MffHeader(2, 3);
                    line = line + MffTabSel(TableScnList[Mff2Page].TabSelList);
                    line = line + "T,1," + (Mff2Row + 1).ToString() + ";";
                    line = line + TableScnList[Mff2Page].GetTableRowHex(Mff2Row);
                    line = line + this.MffTrailer(FileFormat);
                    Mff2Row++;
                    break;

                case MFF2_PLOT:
                    line = this.MffHeader(2, 3);
                    line = line + MffTabSel(PlotScnList[Mff2Page].TabSelList);
                    // The column is written before the row. For example, point index 4 of trace 0
                    // gives "P,5,1;", and the next call continues 4 points later.
                    line = line + "P," + (Mff2Col + 1).ToString() + "," + (Mff2Row + 1).ToString() + ";";
                    line = line + PlotScnList[Mff2Page].HexPlotData(Mff2Row, Mff2Col);
                    line = line + this.MffTrailer(FileFormat);
                    Mff2Col += 4;
                    break;

                case MFF2_NOTES:
                    line = this.MffHeader(2, 9);
                    line = line + MffTabSel(NotesScnList[Mff2Page].TabSelList);
                    line = line + (Mff2Page + 1).ToString() + "," + (Mff2Row + 1).ToString() + "," + (Mff2Col + 1).ToString() + ";";
                    rowText = GetNotesRowText(NotesScnList[Mff2Page].NotesVarSel, Mff2Row + 1);
                    colText = rowText.Substring(Mff2Col);
                    length = colText.Length;
                    // Each notes line carries at most 32 characters, starting at the current
                    // offset; the last piece of a row may be shorter.
                    if (length > 0x20)
                    {
                        length = 0x20;
                    }
                    line = line + colText.Substring(0, length);
                    line = line + this.MffTrailer(FileFormat);
                    Mff2Col += 0x20;
                    break;

                case MFF2_END:
                    // The end line is the fixed "0204" plus the trailer, with no header or tab
                    // path.
                    line = "0204" + this.MffTrailer(FileFormat);
                    Mff2Row++;
                    break;

                // Writing a file reaches this step too, so saving also runs SettingsReset and
                // clears XferActive, LiveUpdate and EditDirty. The line stays empty, so nothing is
                // written for it.
                case MFF2_DONE:
                    if (!LiveUpdate && !FileFormat)
                    {
                        // The completion message is shown only for a non-live transfer to the
                        // unit, not for a file. Invoke runs UserMessage on the form's UI thread.
                        callback = new UserMessageCallback(this.UserMessage);
                        this.Invoke(callback, new object[] { "Transfer to IXMETOR complete" });
                    }
                    this.SettingsReset();
                    XferActive = false;
                    LiveUpdate = false;
                    EditDirty = false;
                    break;
            }
            return line;
        }

        /// <summary>
        /// Writes the nonzero page numbers that come before the first 0, comma-separated and ending
        /// with ';'. For example, {1,3,0,…} gives "1,3;" and a list starting with 0 gives ";". At
        /// most 16 entries are read, so the array must hold at least 16.
        /// </summary>
        public static string MffTabSel(int[] TabList)
        {
            string str = "";
            for (int index = 0; index < 16; index++)
            {
                int pageNum = TabList[index];
                if (pageNum == 0)
                {
                    break;
                }
                if (index > 0)
                {
                    str = str + ",";
                }
                str = str + pageNum.ToString();
            }
            str = str + ";";
            return str;
        }

        /// <summary>
        /// Lines shorter than 10 characters are ignored, which also guarantees the hex field at
        /// offset 5 is present. Major group 1 feeds the GUI decoder, 2 the transfer decoder, and 5
        /// the DAQ decoder. Group 5 lines are also forwarded to the DAQ form while it is open and
        /// not disposed.
        /// </summary>
        private void Mff2DecodeMff(string Buff, bool LiveUnit)
        {
            if (Buff.Length < 10)
            {
                return;
            }
            if (Buff[0] == 'H')
            {
                int majorPgn = (int)HexToBin(Buff.Substring(5, 2), 2);
                if (majorPgn == 1)
                {
                    Mff2DecodeGui(Buff, LiveUnit);
                }
                if (majorPgn == 2)
                {
                    Mff2DecodeXfer(Buff);
                }
                if (majorPgn == 5)
                {
                    DecodeDAQPgn(Buff);
                    if ((daqform != null) && !daqform.IsDisposed)
                    {
                        daqform.DecodeDAQMsg(Buff);
                    }
                }
            }
        }

        /// <summary>
        /// Fills at most 31 of the 32 slots, so the slot after the last page is always 0 and acts
        /// as the terminator MffTabSel stops at. For example, "2,1" gives {2,1,0,…}.
        /// </summary>
        public int[] CommaStrToIntList(string strTabSel)
        {
            int[] tabList = new int[0x20];
            string[] fields = strTabSel.Split(new char[] { ',' });
            int length = Math.Min(fields.Length, tabList.Length - 1);
            for (int index = 0; index < length; index++)
            {
                tabList[index] = StrToInt32(fields[index]);
            }
            tabList[length] = 0;
            return tabList;
        }

        /// <summary>
        /// Replaces every field that reads as 0 with the given page number. For example, "1,0,2"
        /// with "3" gives "1,3,2". Other fields are copied as written.
        /// </summary>
        public string ReplaceTabWildCard(string strTabSel, string strWildSel)
        {
            string str = "";
            string[] fields = strTabSel.Split(new char[] { ',' });
            int length = fields.Length;
            for (int i = 0; i < length; i++)
            {
                if (i > 0)
                {
                    str = str + ",";
                }
                if (StrToInt32(fields[i]) == 0)
                {
                    str = str + strWildSel;
                    continue;
                }
                str = str + fields[i];
            }
            return str;
        }

        /// <summary>
        /// The builder and lock loops use this test to decide whether to try the next page number
        /// or stop after one pass.
        /// </summary>
        public bool ContainsTabWildCard(string strTabSel)
        {
            string[] fields = strTabSel.Split(new char[] { ',' });
            int length = fields.Length;
            for (int i = 0; i < length; i++)
            {
                if (StrToInt32(fields[i]) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Strips only leading '0' characters, so "0120" becomes "120" and "000" becomes an empty
        /// string.
        /// </summary>
        private string RemoveLeadingZeros(string Buff)
        {
            while (Buff.Length > 0)
            {
                if (Buff[0] != '0')
                {
                    break;
                }
                Buff = Buff.Substring(1);
            }
            return Buff;
        }
    }
}
