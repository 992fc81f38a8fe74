/*
 * Decodes the device's text protocol, which arrives as ';'-separated lines beginning with 'H' with
 * a hex major and minor command at characters 5–8, and builds or updates the form's screens from
 * it. DecodePgn echoes each line and chooses a decoder by MffVersion, which DecodeMffId sets. For
 * major command 1, Mff2DecodeGui replays screen-building commands and records each line for later
 * reuse. For major command 2, Mff2DecodeXfer routes data into existing tab screens. SendMsg and
 * ReadMsg frame messages on the serial port, and the remaining methods set up alert lists, the
 * test-message banner, ports and the tab layout.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;
using System.Drawing;

namespace FenriFen
{
    public partial class Form1

    {
        /// <summary>
        /// Handles major command 1, the commands that build the GUI. The first eight ';' fields are
        /// copied into N..b2, and any missing field stays "". Buff must hold at least nine
        /// characters, because characters 5–6 give the major command and 7–8 the minor one. After
        /// dispatch, the line is stored without CR/LF in the live list or the file list, so the
        /// layout can be rebuilt later.
        /// </summary>
        private void Mff2DecodeGui(string Buff, bool LiveUnit)
        {

            string N = "";
            string X = "";
            string Y = "";
            string Z = "";
            string W = "";
            string b1 = "";
            string b2 = "";

            if (Buff.StartsWith("H"))
            {
                string[] MsgList = Buff.Split(';');
                if (MsgList.Length >= 1)
                {
                    string Load = MsgList[0];
                }
                if (MsgList.Length >= 2)
                {
                    N = MsgList[1];
                }
                if (MsgList.Length >= 3)
                {
                    X = MsgList[2];
                }
                if (MsgList.Length >= 4)
                {
                    Y = MsgList[3];
                }
                if (MsgList.Length >= 5)
                {
                    Z = MsgList[4];
                }
                if (MsgList.Length >= 6)
                {
                    W = MsgList[5];
                }
                if (MsgList.Length >= 7)
                {
                    b1 = MsgList[6];
                }
                if (MsgList.Length >= 8)
                {
                    b2 = MsgList[7];
                }

                // Both command codes are two-character hex fields; for example "0106" at offsets
                // 5–8 gives MainCmd 1 and MinorCmd 6, which routes to BuildSettings.
                int MainCmd = (int)HexToBin(Buff.Substring(5, 2), 2);
                int MinorCmd = (int)HexToBin(Buff.Substring(7, 2), 2);
                if (MainCmd == 1)
                {
                    switch (MinorCmd)
                    {
                        case 2: DecodeMffId(Buff); break;
                        case 3: BuildMonitor(N, X); break;
                        case 4: BuildUnits(Buff); break;
                        case 5: BuildTabs(N, X); break;
                        case 6: BuildSettings(N, X, Y, Z, W, b1, b2); break;
                        case 7: BuildTableGui(N, X, Y); break;
                        case 8: BuildPlotGui(N, X, Y, Z, W); break;
                        case 9: BuildAlertList(N); break;
                        case 10: GuiEnd(LiveUnit); break;
                        case 11: TabLock(N, X); break;
                        case 12: DecodeMff2NotesGui(N, X, Y); break;
                    }

                    Buff = Buff.TrimEnd(new char[] { '\n', '\r' });

                    if (LiveUnit)
                    {
                        // An ID message (minor 2) starts a new GUI description, so recording
                        // restarts at slot 0 and earlier lines are overwritten.
                        if (MinorCmd == 2)
                        {
                            LiveGuiListCnt = 0;
                        }
                        // A full list is not grown: the line is dropped and the counters are reset
                        // through GuiListError.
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
            }
        }

        /// <summary>
        /// Resets both recording counters, so the next line is stored at slot 0, and then tells the
        /// user the recorded GUI list overflowed.
        /// </summary>
        public void GuiListError()
        {
            LiveGuiListCnt = 0;
            FileGuiListCnt = 0;
            MessageBox.Show("Gui list buffer overflow.\n Exit and restart program to correct");
            LiveGuiListCnt = 0;
            FileGuiListCnt = 0;
        }

        /// <summary>
        /// Handles major command 2: identity, data transfer, monitor data, active alerts and test
        /// messages and alert history.
        /// </summary>
        private void Mff2DecodeXfer(string Buff)
        {

            // Only the first four ';' fields are needed: N is the tab selector or list text, X the
            // sub-selector and Y the payload.
            string N = "";
            string X = "";
            string Y = "";

            if (Buff.StartsWith("H"))
            {
                string[] MsgList = Buff.Split(';');
                if (MsgList.Length >= 1)
                {
                    string Load = MsgList[0];
                }
                if (MsgList.Length >= 2)
                {
                    N = MsgList[1];
                }
                if (MsgList.Length >= 3)
                {
                    X = MsgList[2];
                }
                if (MsgList.Length >= 4)
                {
                    Y = MsgList[3];
                }
                if (MsgList.Length >= 5)
                {
                    string Z = MsgList[4];
                }

                int MainCmd = (int)HexToBin(Buff.Substring(5, 2), 2);
                int MinorCmd = (int)HexToBin(Buff.Substring(7, 2), 2);
                if (MainCmd == 2)
                {
                    switch (MinorCmd)
                    {
                        case 2: DecodeHwdId(X); break;
                        case 3: Mff2DecodeXferData(N, X, Y); break;
                        case 4: DecodeXferEnd(); break;
                        case 5: DecodeMonData(Buff); break;
                        case 6: DecodeActiveAlert(N); break;
                        case 7: DisplayTestMsg(X); break;
                        case 8: DecodeHistoryAlert(N); break;
                        case 9: Mff2DecodeNotesXfer(N, X, Buff); break;

                    }

                }
            }
        }
        /// <summary>
        /// The first character of the sub-selector picks the screen kind ('S' settings, 'T' table,
        /// 'P' plot). An empty selector or any other letter is ignored.
        /// </summary>
        private void Mff2DecodeXferData(string strTabSel, string strXySel, string strData)
        {

            if (strXySel.Length >= 1)
            {
                switch (strXySel[0])
                {
                    case 'S': Mff2DecodeXferSettings(strTabSel, strXySel, strData); break;
                    case 'T': Mff2DecodeXferTable(strTabSel, strXySel, strData); break;
                    case 'P': Mff2DecodeXferPlot(strTabSel, strXySel, strData); break;

                }

            }
        }

        /// <summary>
        /// Unpacks a run of packed hex values into the settings rows of the first matching tab.
        /// Each row's unit and limit selections decide how many characters it uses and how it is
        /// read as a signed value, so the rows must already be built by BuildSettings.
        /// </summary>
        private void Mff2DecodeXferSettings(string strTabSel, string strXySel, string strData)
        {
            // The second comma field of the selector is a 1-based starting row. It is made
            // zero-based, and 0 or negative values are clamped to row 0.
            int RawDataIx = GetCommaInt32(strXySel, 2);
            RawDataIx -= 1;
            if (RawDataIx < 0)
            {
                RawDataIx = 0;
            }

            int Tabx = 1;
            // The wildcard in the tab name is always replaced with 1, so only the first tab of a
            // repeated group receives transfer data.
            string strTbName = ReplaceTabWildCard(strTabSel, Tabx.ToString());

            TabPage MyTab = GetTabPage(strTbName);
            if (MyTab != null)
            {
                Control[] ctrls = MyTab.Controls.Find("SETTINGS", false);
                if (ctrls.Length >= 1)
                {
                    cMenuScreen MyMenuScreen = (cMenuScreen)ctrls[0];
                    int DataCnt = strData.Length;
                    // Consumes strData row by row. For example, with 8 characters and two rows of
                    // 4 each, DataCnt goes 8→4→0 and the loop ends after two rows. It also stops
                    // early when rows run out.
                    while (DataCnt > 0)
                    {
                        if (RawDataIx >= MyMenuScreen.MenuView.View.RowCount)
                        {
                            return;
                        }
                        int UnitSel = MyMenuScreen.MenuView.View.ViewUnitSel[RawDataIx];
                        int LimitSel = MyMenuScreen.MenuView.View.ViewLimitSel[RawDataIx];
                        int DataSize = GetUnitsByteCnt(UnitSel, LimitSel);
                        int Data = (int)HexToSigned(strData, UnitSel, LimitSel);

                        //------- Save Xfer Data for Compare --------------
                        if ((MyMenuScreen.RawData[RawDataIx] != Data) && (MyMenuScreen.MenuView.View.EditCell[RawDataIx] != 'B'))
                        {
                            NoMatch++;
                        }
                        // In compare mode the stored values are left untouched, so a transfer can
                        // be checked against the screen without changing it.
                        if (!XferCompare)
                        {
                            MyMenuScreen.RawData[RawDataIx] = Data;
                        }
                        DataCnt -= DataSize;
                        // If the last value is shorter than its row needs, DataCnt goes negative,
                        // the string is not cut, and the loop ends.
                        if (DataCnt >= 0)
                        {
                            strData = strData.Substring(DataSize);
                        }
                        RawDataIx++;
                    }

                }
            }
            else
            {
                // A missing tab is only counted in ScnErrorCnt. A tab without a SETTINGS control
                // is passed over with nothing counted.
                ScnErrorCnt++;
            }
        }
        /// <summary>
        /// Hands a block of table data to the TABLE control on the first matching tab. The
        /// selector's first and second comma fields give the start index and the maximum count, and
        /// LoadTableData interprets them.
        /// </summary>
        private void Mff2DecodeXferTable(string strTabSel, string strXySel, string strData)
        {
            int Index = GetCommaInt32(strXySel, 1);
            int MaxDataCnt = GetCommaInt32(strXySel, 2);

            int Tabx = 1;
            string strTbName = ReplaceTabWildCard(strTabSel, Tabx.ToString());


            TabPage MyTab = GetTabPage(strTbName); 
            if (MyTab != null)
            {
                Control[] ctrls = MyTab.Controls.Find("TABLE", false);
                if (ctrls.Length >= 1)
                {
                    cTableScreen MyTableScreen = (cTableScreen)ctrls[0];
                    MyTableScreen.LoadTableData(Index, MaxDataCnt, strData);
                }
            }
            else
            {
                ScnErrorCnt++;
            }
        }
        /// <summary>
        /// Same routing as the table transfer, but for the PLOT control, with a plot index and a
        /// point count. A missing tab is reported to the user instead of being counted.
        /// </summary>
        private void Mff2DecodeXferPlot(string strTabSel, string strXySel, string strData)
        {
            int PlotIndex = GetCommaInt32(strXySel, 1);
            int PointCnt = GetCommaInt32(strXySel, 2);

            int Tabx = 1;
            string strTbName = ReplaceTabWildCard(strTabSel, Tabx.ToString());

            TabPage MyTab = GetTabPage(strTbName);
            if (MyTab != null)
            {
                Control[] ctrls = MyTab.Controls.Find("PLOT", false);
                if (ctrls.Length >= 1)
                {
                    cPlotScreen MyPlotScreen = (cPlotScreen)ctrls[0];
                    MyPlotScreen.LoadXferData(PlotIndex, PointCnt, strData);
                }
            }
            else
            {
                MessageBox.Show("Missing Plot Screen at " + strTabSel);
            }
        }

        /// <summary>
        /// Reads the identity record in the third ';' field. It needs at least five comma items:
        /// protocol version, application version, date code, part number and description. The
        /// version sets MffVersion, which DecodePgn uses to pick the decoder for every later line.
        /// The alert box is cleared for the new unit.
        /// </summary>
        private void DecodeMffId(string Buff)
        {

            string[] MsgList = Buff.Split(';');
            if (MsgList.Length >= 3)
            {
                string[] strSubList = MsgList[2].Split(',');
                if (strSubList.Length >= 5)
                {
                    MffVersion = StrToInt32(strSubList[0]);
                    this.PartAppVersion = strSubList[1];
                    this.PartAppDateCode = strSubList[2];
                    this.DecodePartNumber = strSubList[3];
                    this.PartDescription = strSubList[4];
                    this.AlertBox.ClearText();
                }
            }
        }
        private void BuildMonitor(string strSel, string strText)
        {
            //  xxN;M100;Flame1,Flame2,Flame3,Ct3,Ct2,Ct1;


            if (strSel[0] == 'M')
            {
                int LfOffset = StrToInt32(strSel.Substring(1));
                string[] TextList = strText.Split(',');
                int LineCnt = TextList.Length / 2;
                for (int i = 0; i < LineCnt; i++)
                {
                    string Long = TextList[(i * 2)];
                    string Short = TextList[(i * 2) + 1];
                    AddMonitor(LfOffset, Long, Short, "", "", "");
                    LfOffset++;
                }
            }
        }

        /// <summary>
        /// Defines one settings row on every tab that matches the selector, creating the SETTINGS
        /// menu screen on a tab that lacks one. strBall carries an M-code and a name list. The
        /// names are spread over the tabs in order, so tab 2 gets the second entry as its
        /// MonSelBallMatch.
        /// </summary>
        private void BuildSettings(string strTabSel, string strYselect, string strText, String strBall, string EditSelect, string strCombo, string strEnableSel)
        {
            int MonSelBallEnable = 0;
            string strMonSelEnableNames = "";
            string[] strMonSelEnableNameList = null;
            string[] strBallList = strBall.Split(',');
            if (strBallList.Length >= 2)
            {
                MonSelBallEnable = DecodeMcode(strBallList[0]);
                strMonSelEnableNames = ExpandNames(strBallList[1]);
                strMonSelEnableNameList = strMonSelEnableNames.Split(',');
            }

            int Tabx = 1;
            // Tabx counts 1, 2, 3… in place of the wildcard until no tab has that name. A selector
            // without a wildcard runs the loop body once.
            do
            {
                cMenuScreen MyMenu = null;
                string strTbName = ReplaceTabWildCard(strTabSel, Tabx.ToString());

                TabPage MyTab = GetTabPage(strTbName);
                if (MyTab == null)
                {
                    return;
                }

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
                    // The new screen keeps the list of tab numbers parsed from its resolved tab
                    // name.
                    MyMenu.TabSelList = CommaStrToIntList(strTbName);
                }


                if (MyMenu != null)
                {
                    // The row number is passed 1-based to LoadMenuRows and then made zero-based
                    // for the per-row arrays. Row 0 stays 0.
                    int rowx = StrToInt32(strYselect);
                    MyMenu.LoadMenuRows(strText, rowx, EditSelect);
                    if (rowx > 0)
                    {
                        rowx--;
                    }
                    // A combo value starting "@T" is stored as a text-list selection. Any other
                    // value becomes the combo list, and the text-list selection is cleared so the
                    // two do not both apply.
                    if (strCombo.StartsWith("@T"))
                    {
                        MyMenu.MenuView.View.TextListSelect[rowx] = strCombo;
                    }
                    else
                    {
                        MyMenu.MenuView.View.ComboList[rowx] = strCombo;
                        MyMenu.MenuView.View.TextListSelect[rowx] = "";
                    }
                    MyMenu.MonSelBallEnable = MonSelBallEnable;

                    if ((strMonSelEnableNameList != null) && (strMonSelEnableNameList.Length >= Tabx))
                    {
                        MyMenu.MonSelBallMatch = StrToInt32(strMonSelEnableNameList[Tabx - 1]);
                    }
                    // An enable selector such as "E12" sets the row's enable selection to 12.
                    // Shorter values or values without 'E' leave it unchanged.
                    if ((strEnableSel.Length >= 2) && (strEnableSel[0] == 'E'))
                    {
                        MyMenu.MenuView.View.EnableSel[rowx] = StrToInt32(strEnableSel.Substring(1));
                    }

                }
                Tabx++;
            } while (ContainsTabWildCard(strTabSel));
        }

        /// <summary>
        /// Creates the upgrade and connect dialogs at the same spot on the form, the converter
        /// object for the older protocol, and the yellow banner that DisplayTestMsg fills. It also
        /// records SeqTime as the starting time.
        /// </summary>
        private void InitializePorts()
        {
            SeqTime = DateTime.Now;

            UpGradeBox = new ProdUpgrade();
            UpGradeBox.Location = new Point(40, 85);
            UpGradeBox.Font = this.Font;
            UpGradeBox.TabIndex = 0;
            this.Controls.Add(UpGradeBox);


            ConnectBox = new ConnectDialog();
            ConnectBox.Location = new Point(40, 85);
            ConnectBox.Font = this.Font;
            ConnectBox.TabIndex = 0;
            this.Controls.Add(ConnectBox);


            MffOne = new cMffOne();

            MessageDisplay = new Label();
            MessageDisplay.Location = new Point(100, 300);
            MessageDisplay.Size = new Size(250, 30);
            MessageDisplay.Font = new Font(this.Font.FontFamily.Name, 16);
            MessageDisplay.TabIndex = 0;
            MessageDisplay.BorderStyle = BorderStyle.Fixed3D;
            MessageDisplay.TextAlign = ContentAlignment.MiddleCenter;
            MessageDisplay.BackColor = Color.Yellow;
            this.Controls.Add(MessageDisplay);
        }

        /// <summary>
        /// The short 50 ms read timeout lets ReadMsg return "" quickly when no line arrives,
        /// instead of blocking the caller.
        /// </summary>
        private void InitSerialPort(MySerialPort sp)
        {
            sp.BaudRate = 115200;
            sp.ReadTimeout = 50;
            sp.WriteTimeout = 100;
            sp.PortName = this.ConnectPort;
        }

        /// <summary>
        /// Joins two hex digits into one byte value. For example 'A','5' gives 16·10+5 = 165.
        /// </summary>
        private int Decode(char chHigh, char chLow)
        {
            int HighBin = AsciiToBin(chHigh);
            int LowBin = AsciiToBin(chLow);
            int Data = (16 * HighBin) + LowBin;

            return Data;
        }

        /// <summary>
        /// Accepts upper- or lower-case hex digits. Any other character adds to HexError and counts
        /// as 0, so decoding continues with a wrong digit and does not throw.
        /// </summary>
        private int AsciiToBin(char chIn)
        {
            if ((chIn >= '0') && (chIn <= '9'))
            {
                return chIn - '0';
            }
            else if ((chIn >= 'A') && (chIn <= 'F'))
            {
                return (chIn - 'A') + 10;
            }
            else if ((chIn >= 'a') && (chIn <= 'f'))
            {  // also allow lower case
                return (chIn - 'a') + 10;
            }

            HexError++;
            return 0;
        }


        /// <summary>
        /// Reads one line from the port. In MffOne mode a leading NUL character is stripped and the
        /// reply is converted to the protocol that the decoders read. A timeout or any other
        /// exception, including an empty line in MffOne mode, gives "".
        /// </summary>
        public string ReadMsg(MySerialPort sp)
        {
            string strRead;
            try
            {
                strRead = sp.ReadLine();
                if (MffOneActive)
                {
                    if (strRead[0] == 0)
                    {
                        strRead = strRead.Substring(1);
                    }

                    strRead = MffOne.MffReply(strRead);
                }
            }
            catch
            {
                strRead = "";   // empty string when time-out occurs.
            }

            return strRead;
        }
        /// <summary>
        /// Prefixes every outgoing message with "HF9" and PartSA. In MffOne mode the message is
        /// converted and sent with Write, so no line ending is added here. Returns false if the
        /// port throws.
        /// </summary>
        private bool SendMsg(string msg, MySerialPort sp)
        {
            string MsgSend = "HF9" + PartSA + msg;
            bool bSuccess = true;

            try
            {
                if (MffOneActive)
                {
                    sp.Write(MffOne.MffTwoToMffOne(MsgSend));
                }
                else
                {
                    sp.WriteLine(MsgSend);
                }
            }
            catch
            {
                bSuccess = false;
            }
            return bSuccess;
        }

        /// <summary>
        /// True only after more than sec seconds have passed since AlertTime. Exactly sec seconds
        /// still returns false.
        /// </summary>
        private bool AlertSec(int sec)
        {
            if ((DateTime.Now - AlertTime).TotalSeconds > sec)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Returns the first comma item after '='. For example "RATE=12,34" gives "12". A string
        /// with no '=' or with more than one gives "".
        /// </summary>
        private string GetRightOfEqual(string Buff)
        {
            string strValue = "";
            string[] strList = Buff.Split('=');
            if (strList.Length == 2)
            {
                string[] strSplit = strList[1].Split(',');
                if (strSplit.Length >= 1)
                {
                    strValue = strSplit[0];
                }
            }
            return strValue;
        }

        /// <summary>
        /// Entry point for each received or file line. The line is echoed to the report window if
        /// it is open, and live-unit lines also go to the terminal window. It is then decoded
        /// according to MffVersion.
        /// </summary>
        private void DecodePgn(string Buff, bool LiveUnit)
        {
            if (ReportBox.Visible)
            {
                ReportBox.AppendText(Buff);
            }
            if (LiveUnit && (msdterm != null) && !msdterm.IsDisposed)
            {
                msdterm.AppendLine(Buff);
            }

            //-------- Sanity Check MAJOR;MINOR;LOAD --- e.g.   NN;SS;L
            if (Buff.Length >= 5)
            {
                if (Buff[0] == 'H')
                {
                    // Versions 0 and 2 share the Mff2 decoder, and 3 uses the Mff3 one. Version 1
                    // and unknown versions are not decoded at all.
                    switch (MffVersion)
                    {
                        case 1: break;
                        case 0: Mff2DecodeMff(Buff, LiveUnit); break;
                        case 2: Mff2DecodeMff(Buff, LiveUnit); break;
                        case 3: Mff3DecodeMff(Buff, LiveUnit); break;

                    }
                }
            }
        }

        /// <summary>
        /// Stores alert text by 1-based number. For example "3,Low Flame" fills slot 2 and sets
        /// AlertListCnt to 3. The count follows the last number received, so alerts must arrive in
        /// ascending order for all of them to stay in range.
        /// </summary>
        public void BuildAlertList(string strAlert)
        {
            string[] strList = strAlert.Split(',');
            if (strList.Length > 1)
            {
                int AlertNo = StrToInt32(strList[0]);
                if ((AlertNo > 0) && (AlertNo < MAX_ALERT_LIST))
                {
                    AlertList[AlertNo - 1] = strList[1];
                    AlertListCnt = AlertNo;
                }
                else
                {
                    ShowErrorMsg("ALert Variable " + AlertNo + " is out of range");
                }
            }
        }

        /// <summary>
        /// Shows the yellow banner with the device's test message on top of the other controls.
        /// </summary>
        public void DisplayTestMsg(string Buff)
        {
            MessageDisplay.Text = Buff;
            SetMessageSize();
            MessageDisplay.Show();
            MessageDisplay.BringToFront();
        }

        public static void HideTestMsg()
        {
            MessageDisplay.Hide();
            MessageDisplay.SendToBack();
        }


        /// <summary>
        /// Repositions the banner whenever the form size changes, so it stays along the bottom of
        /// the tab area.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            SetMessageSize();
        }

        /// <summary>
        /// Places the banner 15 pixels inside the left, right and bottom edges of TabCtlTop. Any
        /// exception is ignored, so a resize that happens before these controls exist does nothing.
        /// </summary>
        public void SetMessageSize()
        {
            try
            {
                MessageDisplay.Left = TabCtlTop.Left + 15;
                MessageDisplay.Width = TabCtlTop.Width - 30;
                MessageDisplay.Top = TabCtlTop.Bottom - MessageDisplay.Height - 15;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Turns a comma list of active alert numbers into text lines and an array of numbers,
        /// using at most 100 entries. For example "2,5" with AlertListCnt 4 keeps alert 2 and
        /// silently drops 5. The bottom button turns yellow and shows the count when at least one
        /// alert is active.
        /// </summary>
        private void DecodeActiveAlert(string strData)
        {
            string AlertString = "";
            int AlertCnt = 0;
            int[] AlertDecoded = new int[100];

            string[] FaultNumbers = strData.Split(',');
            int FaultNumCount = FaultNumbers.Length;
            if (FaultNumCount > 100)
            {
                FaultNumCount = 100;
            }

            for (int i = 0; i < FaultNumCount; i++)
            {
                int FaultNumValue = StrToInt32(FaultNumbers[i]);
                if ((FaultNumValue > 0) && (FaultNumValue <= AlertListCnt))
                {
                    if (AlertList[FaultNumValue - 1] != null)
                    {
                        AlertString = AlertString + AlertList[FaultNumValue - 1];
                        AlertString += "\r\n";
                        AlertDecoded[AlertCnt] = FaultNumValue;
                        AlertCnt++;
                    }
                    else
                    {
                        ShowErrorMsg("Missing Alert Message for Alert " + FaultNumValue);
                    }
                }
            }
            Color AlertColor = Color.LightYellow;
            if (AlertCnt > 0)
            {
                AlertColor = Color.Yellow;
            }
            BottomAlertButton.BackColor = AlertColor;
            BottomAlertButton.Text = "     Alerts: " + AlertCnt + "     ";

            AlertBox.SetActiveText(AlertString, AlertDecoded, AlertCnt);
        }

        /// <summary>
        /// Builds the history text from alert numbers in the same way, accepting only
        /// 1..AlertListCnt, but with no 100-entry limit.
        /// </summary>
        private void DecodeHistoryAlert(string strData)
        {
            string AlertString = "";
            int AlertCnt = 0;
            foreach (string strAlert in strData.Split(','))
            {
                int FaultNumValue = StrToInt32(strAlert);
                if ((FaultNumValue > 0) && (FaultNumValue <= AlertListCnt))
                {
                    AlertString = AlertString + AlertList[FaultNumValue - 1];
                    AlertString += "\r\n";
                    AlertCnt++;
                }
            }

            AlertBox.SetHistoryText(AlertString);

        }

        /// <summary>
        /// Builds the command prefix from two uppercase hex digits each. For example (1, 6) gives
        /// "0106;".
        /// </summary>
        private string MffHeader(int MajorPgn, int MinorPgn)
        {
            return MajorPgn.ToString("X02") + MinorPgn.ToString("X02") + ";";
        }

        /// <summary>
        /// File records end in ";00" only, while serial messages also get CR/LF so the device can
        /// read them as a line.
        /// </summary>
        private string MffTrailer(bool FileFormat)
        {
            string strTrail = ";00";
            if (!FileFormat)
            {
                strTrail += "\r\n";
            }
            return strTrail;
        }

        /// <summary>
        /// Creates the split container, tool strip, menu, status bar and the alert, report and
        /// error windows, and adds them to the form before the major tabs are built. Layout is
        /// suspended throughout and resumed at the end, with one final layout pass.
        /// </summary>
        private void InitializeMajorTabs()
        {
            MinorMonitor = new TabPage();

            TabCtlGages = new cGageTabCtl();
            TabCtlTop = new cTabCtl();
            TabCtlTop.SuspendLayout();
            TabCtlGages.SuspendLayout();
            this.SuspendLayout();
            splitContainerTop = new SplitBar();

            splitContainerTop.SuspendLayout();

            InitTopMenu();
            InitBottomStatusBar();
            InitBackImage();
            InitTopToolStrip();

            AlertBox = new AlertForm();
            ReportBox = new ReportForm();
            ErrorBox = new ErrorForm();

            this.Controls.Add(splitContainerTop);
            this.Controls.Add(TopToolStrip);
            this.Controls.Add(menuStrip1);
            this.Controls.Add(BottomStatusBar);
            MainMenuStrip = menuStrip1;

            InitMajorTabs();

            TabCtlTop.ResumeLayout(false);
            splitContainerTop.ResumeLayout(false);
            TabCtlGages.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
