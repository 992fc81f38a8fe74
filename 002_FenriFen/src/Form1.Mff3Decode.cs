/*
 * Decodes MFF3 lines that come from the unit or are read from a file, and builds the MFF3 lines
 * sent back to the unit. Mff3DecodeMff checks the 'H' header and routes each line by its major
 * command: 1 builds screens and variable tables, 2 carries transfer data, and 5 goes to the DAQ
 * handling. The ';' fields after the header are fetched with Mff3Field, so a missing field arrives
 * as an empty string. Received values are either stored or, while XferCompare is set, only counted
 * into NoMatch, and DecodeXferEnd closes both paths. For sending, GetMff3XferLine is called once
 * per line and steps through Mff3Cat, Mff3Var, Mff3Trace and Mff3Point.
 */
using System;
using System.Windows.Forms;

namespace FenriFen
{
    public partial class Form1
    {
        /// <summary>
        /// Major command 2, minor 4: the unit has sent all of its data. The first data load after
        /// the GUI makes the link Ready; a compare only reports its mismatch count, anything else
        /// is a real receive and refreshes the screens.
        /// </summary>
        private void DecodeXferEnd()
        {
            // The link state changes before the compare or receive branch, so the first data load
            // after the GUI is also the point where the connection becomes Ready and ShowConnect
            // shows it.
            if (LiveConnectState == ConnectState.LoadingData)
            {
                LiveConnectState = ConnectState.Ready;
                ShowConnect();
                // A transmit that was requested before the unit's data arrived becomes a pending
                // edit transfer once the data has loaded.
                if (xfer_xmt_after_mff)
                {
                    xfer_xmt_after_mff = false;
                    EditXfer = true;
                }
            }

            // A compare stores nothing, so the screens keep their local values and only the
            // NoMatch count built by Mff3DecodeXferData is reported.
            if (XferCompare)
            {
                if (ReportXferDone)
                {
                    if (NoMatch == 0)
                    {
                        UserMessage("Compare complete, no differences");
                    }
                    else
                    {
                        UserMessage("Compare complete, " + NoMatch.ToString() + " differences");
                    }
                }
                XferCompare = false;
            }
            else
            {
                // The received values replace what the screens show, so local edits are no longer
                // pending and EditDirty is cleared along with the notes.
                DataToScreen();
                // The received notes replace any notes edit still waiting to be sent.
                NotesClearDirty();
                EditDirty = false;
                if (ReportXferDone)
                {
                    UserMessage("Transfer from unit complete");
                }
            }
            // Both flags are cleared on every end line, so a later transfer reports or requests
            // defaults only if it sets them again.
            ReportXferDone = false;
            DefaultReq = false;

            // Transfer icons are enabled only in the Ready state; in any other state they are left
            // as they were.
            if (LiveConnectState == ConnectState.Ready)
            {
                TransferIcons(true);
            }
        }

        private void Mff3DecodeMff(string Buff, bool LiveUnit)
        {
            // Ten characters cover the 'H', the major command at positions 5 and 6 and the minor
            // command at 7 and 8, so every Substring below stays inside the line.
            if (Buff.Length < 10)
            {
                return;
            }
            // Lines that do not start with 'H' are dropped without notice.
            if (Buff[0] == 'H')
            {
                int MainCmd = (int)HexToBin(Buff.Substring(5, 2), 2);
                if (MainCmd == 1)
                {
                    Mff3DecodeGui(Buff, LiveUnit);
                }
                if (MainCmd == 2)
                {
                    Mff3DecodeXfer(Buff);
                }
                // A DAQ line is decoded here first and is then also passed to the DAQ form, but
                // only while that form exists and has not been disposed.
                if (MainCmd == 5)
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
        /// Index 0 is the header, so field 1 is the text after the first ';'. An index past the end
        /// of the split gives "", which lets the decoders accept lines with trailing fields left
        /// out.
        /// </summary>
        private static string Mff3Field(string[] MsgList, int Index)
        {
            if (MsgList.Length > Index)
            {
                return MsgList[Index];
            }
            return "";
        }

        /// <summary>
        /// Major command 1 for MFF3. Minors 2 to 12 keep their MFF2 meaning; the screens name
        /// variables (S, T, P, G, B codes) that minors 13 to 24 define.
        /// </summary>
        private void Mff3DecodeGui(string Buff, bool LiveUnit)
        {
            // All six fields are taken up front, whatever the minor command is; each handler uses
            // only the fields its line carries.
            string[] MsgList = Buff.Split(';');
            string N = Mff3Field(MsgList, 1);
            string X = Mff3Field(MsgList, 2);
            string Y = Mff3Field(MsgList, 3);
            string Z = Mff3Field(MsgList, 4);
            string W = Mff3Field(MsgList, 5);
            string b1 = Mff3Field(MsgList, 6);

            // The minor command is read from positions 7 and 8, just after the major command.
            int MinorCmd = (int)HexToBin(Buff.Substring(7, 2), 2);
            switch (MinorCmd)
            {
                case 2: DecodeMffId(Buff); break;
                case 3: Mff3BuildMonitor(N, X, Y, Z, W); break;
                case 4: BuildUnits(Buff); break;
                case 5: BuildTabs(N, X); break;
                case 6: Mff3BuildSettings(N, X, Y, Z); break;
                case 7: Mff3BuildTable(N, X, Y); break;
                case 8: Mff3BuildPlot(N, X, Y, Z, W); break;
                case 9: BuildAlertList(N); break;
                case 10: GuiEnd(LiveUnit); break;
                case 11: TabLock(N, X); break;
                case 12: DecodeMff2NotesGui(N, X, Y); break;
                case 13: Mff3SetVariable(N, X, Y, Z, W, b1); break;
                case 14: Gui3Limits(Buff); break;
                case 15: Mff3TextVariable(N, X, Y, Z); break;
                case 16: Mff3EnableVariable(N, X); break;
                case 17: SaveHelpVar(DecodePrefixCode(N, "H"), X); break;
                case 18: Gui3TableVariable(Buff); break;
                case 19: Gui3PlotVariable(Buff); break;
                case 20: Gui3GridVariable(Buff); break;
                case 21: Gui3GageArc(Buff); break;
                case 22: Gui3GageBlink(Buff); break;
                // The first comma field of X names the monitor, and the second is read as an
                // integer through GetCommaInt32.
                case 23: AddBallVariable(DecodePrefixCode(N, "B"), DecodeMcode(X.Split(',')[0]), GetCommaInt32(X, 1)); break;
                case 24: Mff3MonSelList(N); break;
            }

            // Stored the same way as the MFF2 GUI lines, so save and compatibility checks work.
            Buff = Buff.TrimEnd(new char[] { '\n', '\r' });
            // Lines from the unit and lines from a file fill separate lists with separate counts.
            if (LiveUnit)
            {
                // Minor 2 is the ID line that starts a GUI, so it restarts the list at slot 0 and
                // lines from an earlier GUI are overwritten.
                if (MinorCmd == 2)
                {
                    LiveGuiListCnt = 0;
                }
                // Once MAX_GUI_CNT lines are held, further lines are not stored, and GuiListError
                // is raised for each of them.
                if (LiveGuiListCnt < MAX_GUI_CNT)
                {
                    LiveGuiList[LiveGuiListCnt++] = Buff;
                }
                else
                {
                    GuiListError();
                }
            }
            else
            {
                // The file list follows the same reset and capacity rules as the live list.
                if (MinorCmd == 2)
                {
                    FileGuiListCnt = 0;
                }
                if (FileGuiListCnt < MAX_GUI_CNT)
                {
                    FileGuiList[FileGuiListCnt++] = Buff;
                }
                else
                {
                    GuiListError();
                }
            }
        }

        // M<n>;name,U<n>[,name,U<n>...];E<n>;H<n>;replace list
        private void Mff3BuildMonitor(string strSel, string strText, string strEnable, string strHelp, string strReplace)
        {
            // Names and units come in pairs, and each pair creates the next monitor number. With
            // strSel decoding to 5 and strText "Rpm,U2,Temp,U7", monitors 5 and 6 are added, and a
            // trailing unpaired name is dropped by the division by 2. Enable, help and replace
            // apply to every monitor in the line.
            int MonSel = DecodeMcode(strSel);
            string[] strList = strText.Split(',');
            for (int i = 0; i < strList.Length / 2; i++)
            {
                AddMonitor(MonSel + i, strList[i * 2], strList[(i * 2) + 1], strEnable, strHelp, strReplace);
            }
        }

        // tab;firstRow;S1,S2,...;B<n>
        private void Mff3BuildSettings(string strTabSel, string strYselect, string strVariable, string strBall)
        {
            // A line whose tab GetTabPage cannot find is dropped.
            TabPage MyTab = GetTabPage(strTabSel);
            if (MyTab == null)
            {
                return;
            }
            cMenuScreen MyMenu;
            // Each tab holds one settings screen. The first line creates it, and later lines for
            // that tab find it by the name "SETTINGS" and only add rows, which is why the name is
            // set at creation.
            Control[] ctrls = MyTab.Controls.Find("SETTINGS", false);
            if (ctrls.Length >= 1)
            {
                MyMenu = (cMenuScreen)ctrls[0];
            }
            else
            {
                MyMenu = new cMenuScreen();
                this.AddMenuScreen(MyMenu);
                MyTab.Controls.Add(MyMenu);
                MyMenu.Name = "SETTINGS";
                // The tab list is stored only when the screen is created; later lines for the tab
                // do not change it.
                MyMenu.TabSelList = CommaStrToIntList(strTabSel);
            }
            // The variable list goes through ExpandAll before the row is built, and strYselect
            // gives the row number.
            MyMenu.Gui3SetRow(ExpandAll(strVariable), StrToInt32(strYselect));
            // This is set on every line, so the ball variable of the last settings line for the
            // tab is the one kept.
            MyMenu.BallVarSel = DecodePrefixCode(strBall, "B");
        }

        // tab;T<n>;B<n>
        private void Mff3BuildTable(string strTabSel, string strTableSel, string strBall)
        {
            TabPage MyTab = GetTabPage(strTabSel);
            if (MyTab == null)
            {
                return;
            }
            // Unlike settings, every table line adds a new screen, even on a tab that already
            // holds one.
            cTableScreen TableScreen = new cTableScreen();
            AddTableScreen(TableScreen);
            MyTab.Controls.Add(TableScreen);
            TableScreen.Name = "TABLE";
            TableScreen.TabSelList = CommaStrToIntList(strTabSel);
            TableScreen.TableVarSel = DecodePrefixCode(strTableSel, "T");
            TableScreen.BallVarSel = DecodePrefixCode(strBall, "B");
        }

        // tab;P<n>;conv;G<n>;B<n>
        private void Mff3BuildPlot(string strTabSel, string strPlotSel, string strConv, string strGridSel, string strBall)
        {
            TabPage MyTab = GetTabPage(strTabSel);
            if (MyTab == null)
            {
                return;
            }
            // Each plot line also adds a new screen.
            cPlotScreen PlotScreen = new cPlotScreen();
            AddPlotScreen(PlotScreen);
            MyTab.Controls.Add(PlotScreen);
            PlotScreen.Name = "PLOT";
            PlotScreen.TabSelList = CommaStrToIntList(strTabSel);
            PlotScreen.PlotVarSel = DecodePrefixCode(strPlotSel, "P");
            PlotScreen.PlotGridSel = DecodePrefixCode(strGridSel, "G");
            PlotScreen.BallVarSel = DecodePrefixCode(strBall, "B");
            // MFF3 plots offer the "Load trace from file" row, as File > Import is MFF3 only.
            PlotScreen.ImportSel = 1;
            // The loaders run after PlotVarSel, PlotGridSel and BallVarSel are set, with the
            // conversion first and the trace names last.
            PlotScreen.LoadPlotConv(strConv);
            PlotScreen.LoadGridVar();
            PlotScreen.LoadGridData();
            PlotScreen.LoadPlotVar();
            PlotScreen.LoadTraceNames();
        }

        // S<n>;name,U<n>|L<n>;edit method;edit list;E<n>;H<n>
        private void Mff3SetVariable(string strVarSel, string strText, string strEdit, string strList, string strEnable, string strHelp)
        {
            int VarSel = DecodePrefixCode(strVarSel, "S");
            // Selectors are 1-based, from 1 to MaxSetVarList; 0, a negative number or a larger
            // number only raises an error message.
            if ((VarSel > 0) && (VarSel <= MaxSetVarList))
            {
                // Entries are created up to the selector. Defining S4 while two are active creates
                // S3 and S4 and then fills S4. Existing entries are reused, so a second line for
                // the same S code overwrites its fields.
                while (SetVarActive < VarSel)
                {
                    SetVarList[SetVarActive] = new cSetVarData();
                    SetVarActive++;
                }
                cSetVarData SetVarItem = SetVarList[VarSel - 1];
                string[] strSel = strText.Split(',');
                SetVarItem.Name = strSel[0];
                // The second name field is one code that is read both as a units selector and as a
                // limits selector. Without this field, the earlier selectors stay.
                if (strSel.Length >= 2)
                {
                    SetVarItem.SetUnitsSel = DecodeUcode(strSel[1]);
                    SetVarItem.SetLimitsSel = DecodeLcode(strSel[1]);
                }
                // Only the first character of the edit method is kept; an empty field leaves the
                // previous method in place.
                if (strEdit.Length >= 1)
                {
                    SetVarItem.EditMethod = strEdit[0];
                }
                SetVarItem.EditList = strList;
                SetVarItem.EnableSel = DecodePrefixCode(strEnable, "E");
                SetVarItem.HelpSel = DecodePrefixCode(strHelp, "H");
            }
            else
            {
                ShowErrorMsg("Set Variable " + strVarSel + " is out of range");
            }
        }

        // T<n>;text;E<n>;H<n>
        private void Mff3TextVariable(string strTextSel, string strText, string strEnable, string strHelp)
        {
            int TextSel = DecodePrefixCode(strTextSel, "T");
            // This uses the same 1-based range against MaxTextList, with entries created up to the
            // selector and reused after that.
            if ((TextSel > 0) && (TextSel <= MaxTextList))
            {
                while (TextListActive < TextSel)
                {
                    TextList[TextListActive] = new cTextList();
                    TextListActive++;
                }
                cTextList TextItem = TextList[TextSel - 1];
                TextItem.TextSel = TextSel;
                TextItem.strText = strText;
                TextItem.EnableSel = DecodePrefixCode(strEnable, "E");
                TextItem.HelpSel = DecodePrefixCode(strHelp, "H");
            }
            else
            {
                ShowErrorMsg("Text Variable " + strTextSel + " is out of range");
            }
        }

        // E<n>;equation
        private void Mff3EnableVariable(string strEnableSel, string strEquation)
        {
            int EnableSel = DecodePrefixCode(strEnableSel, "E");
            // This uses the same 1-based range against MaxEnableList, and the entry grows the same
            // way.
            if ((EnableSel > 0) && (EnableSel <= MaxEnableList))
            {
                while (mEnableListActive < EnableSel)
                {
                    mEnableList[mEnableListActive] = new cEnableVar();
                    mEnableListActive++;
                }
                // Only the equation text is stored; a later line for the same E code replaces it.
                mEnableList[EnableSel - 1].strEquation = strEquation;
            }
            else
            {
                ShowErrorMsg("Enable Variable " + strEnableSel + " is out of range");
            }
        }

        // M1,M2,... appended to the monitors the monitor and gauge lists offer
        private void Mff3MonSelList(string strMonList)
        {
            // The list goes through ExpandAll before it is split on commas.
            string[] strList = ExpandAll(strMonList).Split(',');
            for (int i = 0; i < strList.Length; i++)
            {
                int MonSel = DecodeMcode(strList[i]);
                // Selectors that decode to 0 or less are skipped, and entries beyond MAX_MONITOR
                // are dropped without a message. Each line appends, so several lines build one
                // list.
                if ((MonSel > 0) && (MonSelListCount < MAX_MONITOR))
                {
                    MonSelList[MonSelListCount++] = MonSel;
                }
            }
        }

        /// <summary>
        /// Major command 2 for MFF3, with the MFF2 minors. The data lines name a variable
        /// instead of a screen tab. Other lines, such as GUI lines read from a file, are ignored.
        /// </summary>
        private void Mff3DecodeXfer(string Buff)
        {
            // The header checks are repeated so that any line can be passed here, not only lines
            // that Mff3DecodeMff has already routed.
            if ((Buff.Length < 10) || (Buff[0] != 'H'))
            {
                return;
            }
            string[] MsgList = Buff.Split(';');
            string N = Mff3Field(MsgList, 1);
            string X = Mff3Field(MsgList, 2);
            string Y = Mff3Field(MsgList, 3);

            int MainCmd = (int)HexToBin(Buff.Substring(5, 2), 2);
            int MinorCmd = (int)HexToBin(Buff.Substring(7, 2), 2);
            // Only major command 2 is decoded; any other line passes through with no effect.
            if (MainCmd == 2)
            {
                switch (MinorCmd)
                {
                    // Each minor takes only the fields it needs, while the monitor data, test and
                    // notes handlers also receive the whole line.
                    case 2: DecodeHwdId(X); break;
                    case 3: Mff3DecodeXferData(N, X, Y); break;
                    case 4: DecodeXferEnd(); break;
                    case 5: DecodeMonData(Buff); break;
                    case 6: DecodeActiveAlert(N); break;
                    case 7: DisplayTestMsg(X); break;
                    case 8: DecodeHistoryAlert(N); break;
                    case 9: Mff3DecodeNotesXfer(N, X, Buff); break;
                }
            }
        }

        /// <summary>
        /// One value per line: S<n> (position ignored), T<n> with col,row (-1 selects a header),
        /// P<n> with point,trace and an x then y value. A compare only counts differences.
        /// </summary>
        private void Mff3DecodeXferData(string strVarSel, string strPos, string strData)
        {
            // The selector needs a letter and at least one digit, e.g. "S12" gives the letter 'S'
            // and the number 12.
            if (strVarSel.Length < 2)
            {
                return;
            }
            int VarSel = StrToInt32(strVarSel.Substring(1));
            // The position is two comma fields; for tables and plots these are the first and
            // second index.
            int Index1 = GetCommaInt32(strPos, 0);
            int Index2 = GetCommaInt32(strPos, 1);
            int Data;
            switch (strVarSel[0])
            {
                case 'S':
                    cSetVarData SetVarItem = GetSetVarItem(VarSel);
                    if (SetVarItem != null)
                    {
                        Data = (int)HexToSigned(strData, SetVarItem.SetUnitsSel, SetVarItem.SetLimitsSel);
                        // Settings with edit method 'B' are never counted as differences, although
                        // a receive still stores their value.
                        if ((SetVarItem.RawData != Data) && (SetVarItem.EditMethod != 'B'))
                        {
                            // NoMatch is counted on a receive as well as on a compare; only the
                            // end of a compare reports it.
                            NoMatch++;
                        }
                        if (!XferCompare)
                        {
                            SetVarItem.RawData = Data;
                        }
                    }
                    break;

                case 'T':
                    if (GetTableVarItem(VarSel) != null)
                    {
                        int UnitSel = GetTableDataUnitSel(VarSel);
                        int LimitSel = GetTableDataLimitSel(VarSel);
                        // The units follow the kind of value. A -1 in the second position selects
                        // the x header units, and a -1 in the first selects the y header units.
                        // When both are -1, the y units win because that test runs last.
                        if (Index2 == -1)
                        {
                            UnitSel = GetTablexUnitSel(VarSel);
                            LimitSel = GetTablexLimitSel(VarSel);
                        }
                        if (Index1 == -1)
                        {
                            UnitSel = GetTableyUnitSel(VarSel);
                            LimitSel = GetTableyLimitSel(VarSel);
                        }
                        Data = (int)HexToSigned(strData, UnitSel, LimitSel);
                        // The comparison reads the stored value before a receive overwrites it.
                        if (GetTableDataPt(VarSel, Index1, Index2) != Data)
                        {
                            NoMatch++;
                        }
                        if (!XferCompare)
                        {
                            SetTableDataPt(VarSel, Index1, Index2, Data);
                        }
                    }
                    break;

                case 'P':
                    cPlotVarData PlotVar = GetPlotVarItem(VarSel);
                    cTraceData Trace = GetPlotVarTraceItem(VarSel, Index2);
                    // Point numbers start at 1, so point 0, a missing plot or a missing trace
                    // skips the line.
                    if ((PlotVar != null) && (Trace != null) && (Index1 > 0))
                    {
                        int xBytes = GetUnitsByteCnt(PlotVar.xUnitSelVar, PlotVar.xLimitSelVar);
                        int x = (int)HexToSigned(strData, PlotVar.xUnitSelVar, PlotVar.xLimitSelVar);
                        // x is read from the start of the data, and y from the text after the x
                        // field, whose width GetUnitsByteCnt gives for the x units. Math.Min keeps
                        // the Substring inside a short data string.
                        int y = (int)HexToSigned(strData.Substring(Math.Min(xBytes, strData.Length)), PlotVar.yUnitSelVar, PlotVar.yLimitSelVar);
                        // x and y are checked separately, so one point can add 2 to NoMatch.
                        if (Trace.GetX(Index1 - 1) != x)
                        {
                            NoMatch++;
                        }
                        if (Trace.GetY(Index1 - 1) != y)
                        {
                            NoMatch++;
                        }
                        if (!XferCompare)
                        {
                            // As in MFF2, the last point received sets the trace's point count.
                            Trace.SetDataPt(Index1 - 1, x, y);
                            Trace.NumPoints = Index1;
                        }
                    }
                    break;
            }
        }

        // N<n>;row,col;text;00 - the text runs from after the third ';' to the last ';'
        private void Mff3DecodeNotesXfer(string strVarSel, string strRowSel, string strBuff)
        {
            // Three IndexOf calls find the third ';', and End is the last one, so the text may
            // contain ';' itself. For example, "…;N2;3,1;a;b;00" gives "a;b".
            int Start = strBuff.IndexOf(';');
            Start = strBuff.IndexOf(';', Start + 1);
            Start = strBuff.IndexOf(';', Start + 1);
            Start++;
            int End = strBuff.LastIndexOf(';');
            string strData = strBuff.Substring(Start, End - Start);
            // The first position field is passed before the second, in the order they were
            // received.
            PutNotesRowText(DecodePrefixCode(strVarSel, "N"), strData, GetCommaInt32(strRowSel, 0), GetCommaInt32(strRowSel, 1));
        }

        /// <summary>
        /// Builds the line for the item GetXferSel moves to, then steps past it. The END step
        /// gives the 0204 line and the DONE step only clears the transfer state; an empty string
        /// is returned when there is nothing to send.
        /// </summary>
        public string GetMff3XferLine(bool FileFormat)
        {
            // The line stays "" unless GetXferSel finds an item; the DONE step also leaves it
            // empty.
            string strLine = "";
            if (GetXferSel())
            {
                switch (Mff3Cat)
                {
                    case MFF3_SETTINGS_VAR:
                        // The position field is always "1", which Mff3DecodeXferData ignores for S
                        // lines; the value comes from GetMenuVarHex for this setting.
                        strLine = MffHeader(2, 3) + "S" + Mff3Var.ToString() + ";1;" + GetMenuVarHex(Mff3Var) + MffTrailer(FileFormat);
                        NextVar();
                        break;

                    case MFF3_TABLE_AXIS:
                        // Trace 1 walks the row headers and trace 2 the column headers.
                        strLine = MffHeader(2, 3) + "T" + Mff3Var.ToString() + ";";
                        // The -1 marks which header is being sent, and the point number fills the
                        // other position.
                        if (Mff3Trace == 1)
                        {
                            strLine += "-1," + Mff3Point.ToString() + ";" + GetTableVarHex(Mff3Var, Mff3Point, -1);
                        }
                        else
                        {
                            strLine += Mff3Point.ToString() + ",-1;" + GetTableVarHex(Mff3Var, -1, Mff3Point);
                        }
                        strLine += MffTrailer(FileFormat);
                        // Each header line advances one point.
                        NextPoint(1);
                        break;

                    case MFF3_TABLE_VAR:
                        // The position is the point and then the trace, while GetTableVarHex takes
                        // the trace first.
                        strLine = MffHeader(2, 3) + "T" + Mff3Var.ToString() + ";" + Mff3Point.ToString() + "," + Mff3Trace.ToString() + ";";
                        strLine += GetTableVarHex(Mff3Var, Mff3Trace, Mff3Point) + MffTrailer(FileFormat);
                        NextPoint(1);
                        break;

                    case MFF3_PLOT_VAR:
                        cPlotVarData PlotVar = GetPlotVarItem(Mff3Var);
                        cTraceData Trace = GetPlotVarTraceItem(Mff3Var, Mff3Trace);
                        // Points are 1-based in the line and 0-based in the trace, hence Mff3Point
                        // - 1.
                        strLine = MffHeader(2, 3) + "P" + Mff3Var.ToString() + ";" + Mff3Point.ToString() + "," + Mff3Trace.ToString() + ";";
                        // When the plot or trace is missing, the line still goes out with its
                        // position and no value.
                        if ((PlotVar != null) && (Trace != null))
                        {
                            // x and y are joined at the widths GetUnitsByteCnt gives, which is the
                            // layout Mff3DecodeXferData splits on receive.
                            strLine += FormatHex(Trace.GetX(Mff3Point - 1), GetUnitsByteCnt(PlotVar.xUnitSelVar, PlotVar.xLimitSelVar));
                            strLine += FormatHex(Trace.GetY(Mff3Point - 1), GetUnitsByteCnt(PlotVar.yUnitSelVar, PlotVar.yLimitSelVar));
                        }
                        strLine += MffTrailer(FileFormat);
                        NextPoint(1);
                        break;

                    case MFF3_NOTES_VAR:
                        // Up to 32 characters of the row go out per line, from the current point.
                        string strText = GetNotesRowText(Mff3Var, Mff3Trace).Substring(Mff3Point - 1);
                        if (strText.Length > 0x20)
                        {
                            strText = strText.Substring(0, 0x20);
                        }
                        // Notes use minor 9, with the row before the point in the position field.
                        strLine = MffHeader(2, 9) + "N" + Mff3Var.ToString() + ";" + Mff3Trace.ToString() + "," + Mff3Point.ToString() + ";";
                        strLine += strText + MffTrailer(FileFormat);
                        // The step advances by the characters sent, so a 70-character row goes out
                        // as 32, 32 and 6 characters, starting at points 1, 33 and 65.
                        NextPoint(strText.Length);
                        break;

                    case MFF3_END:
                        // END sends the bare "0204" plus the trailer and, unlike the item steps,
                        // calls no Next method here.
                        strLine = "0204" + MffTrailer(FileFormat);
                        break;

                    case MFF3_DONE:
                        // The completion message appears only for a transfer to the unit, not for
                        // live updates or file writes, and Invoke runs UserMessage on the form's
                        // thread.
                        if (!LiveUpdate && !FileFormat)
                        {
                            UserMessageCallback callback = new UserMessageCallback(this.UserMessage);
                            this.Invoke(callback, new object[] { "Transfer to unit complete" });
                        }
                        // The settings state and all transfer flags are reset, and EditDirty is
                        // cleared because the edits just sent are no longer pending.
                        this.SettingsReset();
                        XferActive = false;
                        LiveUpdate = false;
                        EditDirty = false;
                        break;
                }
            }
            return strLine;
        }
    }
}
