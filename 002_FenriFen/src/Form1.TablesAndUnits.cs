/*
 * Reads and writes the cells and headers of table variables found through GetTableVarItem, using
 * 1-based columns and rows with -1 selecting a header line, and returns 0 when a table is missing.
 * Unit and limit definitions are parsed from semicolon-separated lines into UnitsList and
 * LimitsList. A limit's unit, when set, replaces the caller's unit for byte count, format, math,
 * text and decimal places. Raw values become display values through ForwardMath and turn back
 * through ReverseMath, and hex text is parsed as signed or unsigned according to the unit's format
 * character. Table screens live in TableScnList, with ActiveTables as the count, and are loaded,
 * redrawn, monitored, and exported to or imported from comma-separated text. The rest covers text
 * and enable lookups, tab selection, and opening and reading .mff files line by line.
 */
using System;
using System.IO;
using System.Collections;   // ArrayList.
using System.Threading;     // Thread based process.
using System.Windows.Forms;
using System.Drawing;

namespace FenriFen
{
    public partial class Form1 : Form
    {
        //*******************************************************************
        public static int GetTableDataPt(int TableVarSel, int xColSel, int yRowSel)
        {
            //
            // Get a single Table value from the binary file data arrays.
            //
            //
            int BinData = 0;
            //
            //****************
            // Valid TableData.
            cTableVariable Tp = GetTableVarItem(TableVarSel);
            //
            if (Tp != null)
            {
                //
                //****************
                // xy Cell data area.
                if ((xColSel > 0) && (yRowSel > 0))
                {
                    // Cells are addressed 1-based on both axes, so column 3, row 2 reads
                    // RowCellData[1].TableRow[2]. The three areas are tested separately. Any pair
                    // that fits none of them, such as (0, 0) or (-1, -1), leaves BinData at 0, as
                    // does a table selection that GetTableVarItem cannot find.
                    BinData = Tp.TableData.RowCellData[yRowSel - 1].TableRow[xColSel - 1];
                }
                //
                //****************
                // Column Title data area.
                if ((yRowSel == -1) && (xColSel > 0))
                {
                    // A row selection of -1 picks the column header line, indexed by column, so
                    // column 1 is ColHdrData[0].
                    BinData = Tp.TableData.ColHdrData[xColSel - 1];
                }
                //
                //****************
                // Row Tital data area.
                if ((yRowSel > 0) && (xColSel == -1))
                {
                    // A column selection of -1 picks the row header line, indexed by row, so row 1
                    // is RowHdrData[0].
                    BinData = Tp.TableData.RowHdrData[yRowSel - 1];
                }
            }
            //
            return (BinData);
        }
        /// <summary>
        /// Uses the same addressing as GetTableDataPt, so a value stored at (x, y) reads back from
        /// (x, y). A missing table, or a pair that fits no area, is ignored without any message.
        /// </summary>
        public static void SetTableDataPt(int TableVarSel, int xColSel, int yRowSel, int BinData)
        {
            //
            // Set a single Table value from the binary file data arrays.
            //
            //
            //****************
            // Valid TableData.
            cTableVariable Tp = GetTableVarItem(TableVarSel);
            //
            if (Tp != null)
            {
                //
                //****************
                // xy Cell data area.
                if ((xColSel > 0) && (yRowSel > 0))
                {
                    Tp.TableData.RowCellData[yRowSel - 1].TableRow[xColSel - 1] = BinData;
                }
                //
                //****************
                // Column Title data area.
                if ((yRowSel == -1) && (xColSel > 0))
                {
                    Tp.TableData.ColHdrData[xColSel - 1] = BinData;
                }
                //
                //****************
                // Row Tital data area.
                if ((yRowSel > 0) && (xColSel == -1))
                {
                    Tp.TableData.RowHdrData[yRowSel - 1] = BinData;
                }
            }
        }
        //
        //*******************************************************************
        public static int GetTableVarRowCnt(int TableVarSel)
        {
            // Returns 0 when the table selection is not found, so loops that run from 1 to the row
            // count, as in GetTableExport, then do nothing.
            int RowCnt = 0;
            //
            cTableVariable Tp = GetTableVarItem(TableVarSel);
            //
            if (Tp != null)
            {
                RowCnt = Tp.TableData.RowCount;
            }
            return (RowCnt);
        }
        //
        //*******************************************************************
        public static int GetTableVarColCnt(int TableVarSel)
        {
            // Same lookup as GetTableVarRowCnt, for the number of columns; 0 when the table is not
            // found.
            int ColCnt = 0;
            //
            cTableVariable Tp = GetTableVarItem(TableVarSel);
            //
            if (Tp != null)
            {
                ColCnt = Tp.TableData.ColCount;
            }
            return (ColCnt);
        }
        //
        //*******************************************************************
        public static int GetTableDataUnitSel(int TableVarSel)
        {
            // This getter and the x-axis and y-axis unit and limit getters below share one
            // pattern: they return the selected table's field, or 0 when GetTableVarItem finds no
            // table. GetUnits and GetLimits treat a selection of 0 as none.
            int UnitSel = 0;
            //
            cTableVariable Tp = GetTableVarItem(TableVarSel);
            //
            if (Tp != null)
            {
                UnitSel = Tp.DataUnitSel;
            }
            return (UnitSel);
        }
        //
        //*******************************************************************
        public static int GetTableDataLimitSel(int TableVarSel)
        {
            // A limit selection above 0 takes priority over the unit selection in the unit helpers
            // further down, because a stored limit carries its own unit.
            int LimitSel = 0;
            //
            cTableVariable Tp = GetTableVarItem(TableVarSel);
            //
            if (Tp != null)
            {
                LimitSel = Tp.DataLimitSel;
            }
            return (LimitSel);
        }
        //
        //*******************************************************************
        public static int GetTablexUnitSel(int TableVarSel)
        {
            int UnitSel = 0;
            //
            cTableVariable Tp = GetTableVarItem(TableVarSel);
            //
            if (Tp != null)
            {
                UnitSel = Tp.xUnitSel;
            }
            return (UnitSel);
        }
        //
        //*******************************************************************
        public static int GetTableyUnitSel(int TableVarSel)
        {
            int UnitSel = 0;
            //
            cTableVariable Tp = GetTableVarItem(TableVarSel);
            //
            if (Tp != null)
            {
                UnitSel = Tp.yUnitSel;
            }
            return (UnitSel);
        }
        //
        //*******************************************************************
        public static int GetTablexLimitSel(int TableVarSel)
        {
            int LimitSel = 0;
            //
            cTableVariable Tp = GetTableVarItem(TableVarSel);
            //
            if (Tp != null)
            {
                LimitSel = Tp.xLimitSel;
            }
            return (LimitSel);
        }
        //
        //*******************************************************************
        public static int GetTableyLimitSel(int TableVarSel)
        {
            int LimitSel = 0;
            //
            cTableVariable Tp = GetTableVarItem(TableVarSel);
            //
            if (Tp != null)
            {
                LimitSel = Tp.yLimitSel;
            }
            return (LimitSel);
        }
        //
        //*******************************************************************
        public static int GetTablexMonSel(int TableVarSel)
        {
            // A monitor selection is 1-based, and 0 means the axis has no live monitor.
            // LoadTableMonitor loads an axis monitor only when this value is above 0.
            int MonSel = 0;
            //
            //****************
            // Valid Blob Table Data.
            cTableVariable Tp = GetTableVarItem(TableVarSel);
            //
            if (Tp != null)
            {
                MonSel = Tp.xMonSel;
            }
            return (MonSel);
        }
        //*******************************************************************
        public static int GetTableyMonSel(int TableVarSel)
        {
            // Same lookup as GetTablexMonSel, for the vertical axis.
            int MonSel = 0;
            //
            //****************
            // Valid Blob Table Data.
            cTableVariable Tp = GetTableVarItem(TableVarSel);
            //
            if (Tp != null)
            {
                MonSel = Tp.yMonSel;
            }
            return (MonSel);
        }
        //
        //*******************************************************************
        public string GetTableVarHex(int TableSel, int RowSel, int ColSel)
        {
            // WidthBytes is the unit's HexBytes value, which HexToBin and SignedHexToBin below
            // treat as a count of hex digits. Each axis and the cell area use their own unit and
            // limit pair for it.
            int WidthBytes = 0;
            string BinString = "";
            int BinData = 0;
            string HexString = "";
            //
            //*********************
            // Look for match.
            cTableVariable Vp = GetTableVarItem(TableSel);
            //
            if (Vp != null)
            {
                // RowSel -1 is the column header line, formatted with the x-axis unit and limit.
                // ColSel -1 is the row header line, formatted with the y-axis unit and limit. When
                // the table is not found the result is an empty string.
                if (RowSel == -1)
                {
                    BinData = Vp.TableData.ColHdrData[ColSel - 1];
                    WidthBytes = GetUnitsByteCnt(Vp.xUnitSel, Vp.xLimitSel);
                    BinString = FormatHex(BinData, WidthBytes);
                }
                if (ColSel == -1)
                {
                    BinData = Vp.TableData.RowHdrData[RowSel - 1];
                    WidthBytes = GetUnitsByteCnt(Vp.yUnitSel, Vp.yLimitSel);
                    BinString = FormatHex(BinData, WidthBytes);
                }
                // Body cells use the table's data unit and limit.
                if ((RowSel > 0) && (ColSel > 0))
                {
                    BinData = Vp.TableData.RowCellData[RowSel - 1].TableRow[ColSel - 1];
                    WidthBytes = GetUnitsByteCnt(Vp.DataUnitSel, Vp.DataLimitSel);
                    BinString = FormatHex(BinData, WidthBytes);
                }
                //
            }
            HexString += BinString;
            return (HexString);
        }
        //
        //*******************************************************************
        private void InitializeTables()
        {
            // The array has 101 slots. AddTableScreen limits how many are filled by MaxTables, not
            // by the array length.
            TableScnList = new cTableScreen[101];
        }
        //*******************************************************************
        private void ReDrawTables()
        {
            // Only the first ActiveTables slots hold screens; AddTableScreen fills them in order.
            for (int Slot = 0; Slot < ActiveTables; Slot++)
            {
                cTableScreen Pp = TableScnList[Slot];
                //
                Pp.SetTableSize();
            }
        }
        //*******************************************************************
        private void TableUpDate()
        {
            // The flag is cleared before the reload. A request that sets ReLoadTables again while
            // LoadTableScreen runs is therefore handled on the next call instead of being lost.
            if (ReLoadTables)
            {
                ReLoadTables = false;
                LoadTableScreen();
            }
        }
        //*******************************************************************
        private void LoadTableMonitor()
        {
            //
            int MonBallSel = 0;
            int MonBallEnable = 0;
            int MonBallMatch = 0;
            //

            //
            //****************
            //
            for (int Slot = 0; Slot < ActiveTables; Slot++)
            {
                // For each screen, each axis monitor is loaded only when that axis has a monitor
                // selected. Then the xy ball is shown or hidden and the title bar colour follows
                // it.
                cTableScreen Pp = TableScnList[Slot];
                //
                int xMonSel = Form1.GetTablexMonSel(Pp.TableVarSel);
                if (xMonSel > 0)
                {
                    Pp.LoadHorzMonitor();
                }
                //
                int yMonSel = GetTableyMonSel(Pp.TableVarSel);
                if (yMonSel > 0)
                {
                    Pp.LoadVertMonitor();
                }

                // The screen's own ball settings are the defaults. When the screen names a ball
                // variable (BallVarSel above 0), they are replaced by the values that
                // GetMonBallSel and GetMonBallMatch return for it.
                MonBallEnable = Pp.MonSelBallEnable;
                MonBallMatch = Pp.MonSelBallMatch;
                
                //
                //****************
                // xy Ball.
                MonBallSel = Pp.BallVarSel;
                if (MonBallSel > 0)
                {
                    MonBallEnable = GetMonBallSel(MonBallSel);
                    MonBallMatch = GetMonBallMatch(MonBallSel);
                }
                //
                if (MonBallEnable > 0)
                {
                    //
                    double Data = GetMonBinData(MonBallEnable - 1);
                    // MonBallEnable is 1-based, so a value of 3 reads monitor data index 2. The
                    // ball shows only while USB is connected and that monitor value equals
                    // MonBallMatch exactly. When MonBallEnable is 0 this block is skipped and
                    // EnableXyBall keeps whatever value it had.
                    if ((UsbConnected == true) & (Data == MonBallMatch))
                    {
                        Pp.TableView.View.EnableXyBall = true;
                    }
                    else
                    {
                        Pp.TableView.View.EnableXyBall = false;
                    }
                }
                //
                try
                {
                    // The title bar turns light green while the ball is enabled and goes back to
                    // the system control colour otherwise. Any exception from this update is
                    // caught and ignored, so the loop goes on with the next screen.
                    if (Pp.TableView.View.EnableXyBall)
                    {
                        Pp.TitleBar.BackColor = Color.LightGreen;
                    }
                    else
                    {
                        Pp.TitleBar.BackColor = SystemColors.Control;
                    }
                }
                catch
                {
                }
                //
            }
        }
        //*******************************************************************
        private string GetTableExport(int TableVarSel, int[] TabSelList)
        {
            // Builds the table as comma-separated text with section lines Table, Units, Axis, Data
            // and Notes, each followed by value lines that start with a comma. For a 2 by 2 table
            // the Data part is ',,,c1,c2', then a blank line, then ',r2,,a,b' and ',r1,,c,d'.
            // ImportTable reads this same layout back.
            string ExpData = "";
            //
            ExpData += "Table" + "\n";

            string TabNamePath = GetTabNamePath(TabSelList);
            ExpData += "," + TabNamePath + "\n";
            //

            string LangTemp = "";
            // LangSelect 0 is labelled Metric and 1 is labelled English. Any other value leaves
            // the units value line as a bare comma.
            if (LangSelect == 0)
            {
                LangTemp = "Metric";
            }
            if (LangSelect == 1)
            {
                LangTemp = "English";
            }
            //
            ExpData += "Units" + "\n";
            ExpData += "," + LangTemp + "\n";
            //
            //****************
            ExpData += "Axis" + "\n";
            // y Axis.
            int yMonSel = GetTableyMonSel(TableVarSel);
            // Monitor selections are 1-based, so the name and units lookups receive the selection
            // minus one.
            string yMonName = GetMonitorName(yMonSel - 1);
            string yMonUnits = GetMonitorUnits(yMonSel - 1);
            // x Axis.
            int xMonSel = GetTablexMonSel(TableVarSel);
            string xMonName = GetMonitorName(xMonSel - 1);
            string xMonUnits = GetMonitorUnits(xMonSel - 1);
            //
            ExpData += "," + yMonName + ",," + xMonName + "\n";
            // The y name and units sit in the second field and the x ones in the fourth. This
            // mirrors the data lines, where the row header is the second field and the cells start
            // at the fourth.
            ExpData += "," + yMonUnits + ",," + xMonUnits + "\n";
            //
            //****************
            // 
            ExpData += "Data" + "\n";
            //
            ExpData += ",,";
            int RowCnt;
            int yRowSel;
            //
            int ColCnt;
            int xColSel;
            //
            RowCnt = GetTableVarRowCnt(TableVarSel);
            ColCnt = GetTableVarColCnt(TableVarSel);
            //
            for (xColSel = 1; xColSel <= ColCnt; xColSel++)
            {
                // Column header values are read with row -1. Together with the two commas written
                // above, each value gets three leading fields in total, so header column 1 lines
                // up with the first cell field of the rows below.
                ExpData += "," + GetTableDataText(TableVarSel, xColSel, -1);
            }
            //
            ExpData += "\n";
            // Rows are written from RowCnt down to 1, so the highest row comes first. Each row
            // line starts with a newline, and the newline after the header line therefore leaves
            // one blank line between the header and the first row.
            for (yRowSel = RowCnt; yRowSel > 0; yRowSel--)
            {
                // The row header is read with column -1 and is followed by an empty field, so the
                // cells land in the same fields as the column headers.
                ExpData += "\n" + "," + GetTableDataText(TableVarSel, -1, yRowSel) + ",";
                //
                for (xColSel = 1; xColSel <= ColCnt; xColSel++)
                {
                    ExpData += "," + GetTableDataText(TableVarSel, xColSel, yRowSel);
                }
            }
            //
            //****************
            ExpData += "\n" + "Notes" + "\n";
            // The text ends with a Notes section line that has no content after it.
            return ExpData;
        }
        //
        //*******************************************************************
        private void ImportTable(string[] Buff)
        //
        //Export Format
        //         0  1     2     3  4        5
        //0    Table
        //1		  ,Transmission,Tran			
        //2		Units
        //3		  ,Metric
        //4		Axis
        //5		  ,Tran,,TCC PWM 50ms,WOT_1
        //6		  ,% Current,,mSec
        //7		Table		1		2		3		4		5		6		7		8		9
        //8		Table			0	1000	4000	8000	12000	16000	32000	48000	64000
        //9		Table		24			0
        //10	Table	%Curr/nSec	0	512	512	512	512	512	512	512	512
        //
        {
            // RowIndex holds the buffer index of the Data line and is 0 while outside the Data
            // section. The import targets the first table screen whose tab selection list matches
            // the current tab selection. If none matches, the method returns without any message.
            int RowIndex = 0;
            //
            int[] TabSelList = GetTabSelectList();
            //
            for (int Slot = 0; Slot < ActiveTables; Slot++)
            {
                cTableScreen Pp = TableScnList[Slot];
                int[] SelList = Pp.TabSelList;
                //
                //***************************************
                if (MatchIntList(TabSelList, SelList))
                {
                    //
                    if (Pp.TableView.View.Lock)
                    {
                        // A locked view is treated as read only, so nothing is written and no
                        // other check runs.
                        MessageBox.Show("Can not import to Read Only tab");
                        return;
                    }
                    //
                    if (Buff[0].StartsWith("Table") == false)
                    {
                        // Only the first line is checked for the table format here. Nothing has
                        // been written yet when this message appears.
                        MessageBox.Show("Import file format is not a Table tab" + "\n" + "File format is " + Buff[0]);
                        return;
                    }
                    //
                    int TableVarSel = Pp.TableVarSel;

                    //
                    //****************
                    int RowCnt = GetTableVarRowCnt(TableVarSel);
                    //
                    for (int Index = 0; Index < Buff.Length; Index++)
                    {
                        //
                        //****************
                        if (Buff[Index] == null)
                        {
                            // Reading stops at the first null entry, so a buffer with unused
                            // trailing slots can be passed in.
                            break;
                        }
                        //
                        //****************
                        //Table		4		5		6		7		8		9
                        string[] Buf1 = Buff[Index].Split(',');
                        //
                        if (Buf1[0].Length > 0)
                        {
                            // Any line whose first field is not empty, such as Data or Notes, ends
                            // the current data section. Data lines written by GetTableExport start
                            // with a comma, so their first field is empty and the section stays
                            // open. The Data line then reopens the section at its own index.
                            RowIndex = 0;
                        }
                        if (Buf1[0] == "Data")
                        {
                            RowIndex = Index;
                        }
                        //
                        //****************
                        //Table		1		2		3		4		5		6		7		8		9
                        int DataIndex = Index - RowIndex;
                        // DataIndex counts lines after the Data line: 1 is the column header line,
                        // 2 is the blank line GetTableExport writes, and 3 onwards are table rows
                        // from the highest row down. The RowIndex test skips everything before the
                        // first Data line, and DataIndex 0 skips the Data line itself.
                        if ((RowIndex > 0) && (DataIndex > 0))
                        {
                            //
                            int DataY;
                            if (DataIndex == 1)
                            {
                                DataY = -1;
                            }
                            else
                            {
                                // Row lines map back to the row numbers they were exported from.
                                // With RowCnt 8, DataIndex 3 gives 8 - 3 + 3 = 8 and DataIndex 10
                                // gives 1. The blank line at DataIndex 2 maps to RowCnt + 1.
                                DataY = RowCnt - DataIndex + 3;
                            }
                            //
                            for (int CC = 0; CC < Buf1.Length; CC++)
                            {
                                // Field 1 holds the row header, so CC 1 gives column -1, and CC 3
                                // gives column 1. Fields 0 and 2 give columns -2 and 0, and
                                // SetTableDataText receives them like every other field.
                                int DataX = CC - 2;
                                //
                                double TempData = StrUsToDouble(Buf1[CC]);
                                //
                                if (SetTableDataText(TableVarSel, DataX, DataY, TempData) == false)
                                {

                                    // The first field that SetTableDataText rejects ends the
                                    // import at once. Values written before it stay in the table,
                                    // DataToScreen is not called, and no success message is shown.
                                    return;
                                }
                            }
                        }
                    }
                    //
                    DataToScreen();
                    // DataToScreen runs only once, after every line of the buffer has been
                    // written.
                    MessageBox.Show("Import successful");
                    return;
                }
            }
        }
        //*******************************************************************
        private void LoadTableScreen()
        {
            // For every slot, the screen first loads its table variable GUI and then its screen
            // content, in that order.
            for (int Slot = 0; Slot < ActiveTables; Slot++)
            {
                cTableScreen Pp = TableScnList[Slot];
                Pp.LoadTableVarGui();
                Pp.LoadScreen();
            }
        }
        //*******************************************************************
        private void AddTableScreen(cTableScreen TablePage)
        {
            // ActiveTables is both the count and the next free slot. The post-increment stores at
            // the current count and then raises it. When the list is full, the screen is not
            // stored and an error message is shown instead.
            if (ActiveTables < MaxTables)
            {
                TableScnList[ActiveTables++] = TablePage;
            }
            else
            {
                ShowErrorMsg("Exceeded Max Table List");
            }
        }
        //
        //*******************************************************************
        private void RemoveTableScreens()
        {
            while (ActiveTables > 0)
            {
                // Screens are disposed from the last slot down to slot 0, and the count ends at 0.
                // The array entries still refer to the disposed screens until AddTableScreen
                // overwrites them.
                TableScnList[--ActiveTables].Dispose();
            }
        }
        //
        //*******************************************************************
        public static string GetConnectText()
        {
            // Each ConnectState tested here maps to its own status label; any other state gives
            // Unknown.
            if (LiveConnectState == ConnectState.Disconnected)
            {
                return ("Disconnected");
            }
            //
            if (LiveConnectState == ConnectState.LoadingGui)
            {
                return ("Loading Gui");
            }
            //
            if (LiveConnectState == ConnectState.LoadingData)
            {
                return ("Loading Data");
            }
            //
            if (LiveConnectState == ConnectState.Ready)
            {
                return ("Connected");
            }
            return ("Unknown");
        }
        //*******************************************************************
        public void Gui3Limits(string Buff)
        {
            // Buff is split on ';'. Field 0 is not used, field 1 is the limit code decoded with
            // the L prefix, field 2 is the unit code, and field 3 holds the min, max and lock
            // values. Missing fields stay empty strings.
            string PartPrefix = "";
            string UnitPrefix = "";
            string LimitPrefix = "";
            //
            string[] Buf = Buff.Split(';');
            //
            if (Buf.Length >= 2)
            {
                PartPrefix = Buf[1];
            }
            if (Buf.Length >= 3)
            {
                UnitPrefix = Buf[2];
            }
            if (Buf.Length >= 4)
            {
                LimitPrefix = Buf[3];
            }
            //
            //*****************************************
            // See if Option type is already defined.
            int VSlot = DecodePrefixCode(PartPrefix, "L");
            // A decoded slot of 0 or less is ignored. A slot must be below MaxLimitsList;
            // otherwise a message is shown and nothing is stored.
            if (VSlot > 0)
            {
                if (VSlot < MaxLimitsList)
                {
                    // LimitsList grows until VSlot exists. With LimitsActive 2 and VSlot 5, new
                    // entries are created in slots 2 to 5 and LimitsActive ends at 6. Entries
                    // already present are kept, so a repeated limit code overwrites the earlier
                    // values through LoadLimits.
                    while (LimitsActive <= VSlot)
                    {
                        LimitsList[LimitsActive] = new cLimitsData();
                        LimitsActive++;
                    }
                }
                else
                {
                    MessageBox.Show("Exeeded Max_Limits_List");
                    return;
                }
                //
                int UnitsSel = DecodeUcode(UnitPrefix);
                // The unit code is decoded first, and LoadLimits stores it as the unit this limit
                // uses.
                LoadLimits(VSlot, UnitsSel, LimitPrefix);
            }
        }
        //*******************************************************************
        private void LoadLimits(int LimitSel, int UnitSel, string strMinMax)
        {
            // strMinMax is 'min,max,lock', and any value missing at the end stays 0. String.Split
            // always returns at least one element, so the first length test passes even for an
            // empty string.
            int RawMin = 0;
            int RawMax = 0;
            int Lock = 0;
            //
            LimitsList[LimitSel].UnitsSel = UnitSel;
            //
            string[] Buf2 = strMinMax.Split(',');
            if (Buf2.Length >= 1)
            {
                RawMin = StrToInt32(Buf2[0]);
            }
            if (Buf2.Length >= 2)
            {
                RawMax = StrToInt32(Buf2[1]);
            }
            if (Buf2.Length >= 3)
            {
                Lock = StrToInt32(Buf2[2]);
            }
            //
            LimitsList[LimitSel].RawMin = RawMin;
            LimitsList[LimitSel].RawMax = RawMax;
            LimitsList[LimitSel].Lock = Lock;
        }
        //*******************************************************************
        private void BuildUnits(string Buff)
        {
            // Buff is split on ';'. Field 1 is the U code with its slot number, field 2 the common
            // values, field 3 the English text and field 4 the metric text. Missing fields stay
            // empty strings.
            string UnitPrefix = "";
            string CommonPrefix = "";
            string EnglishPrefix = "";
            string MetricPrefix = "";
            //
            //*************************************************************
            // Break out the 4 elements for first half of Unit code.
            string[] Buf = Buff.Split(';');
            //
            //*************************************************************
            if (Buf.Length >= 2)
            {
                UnitPrefix = Buf[1];
            }
            if (Buf.Length >= 3)
            {
                CommonPrefix = Buf[2];
            }
            if (Buf.Length >= 4)
            {
                EnglishPrefix = Buf[3];
            }
            if (Buf.Length >= 5)
            {
                MetricPrefix = Buf[4];
            }
            //
            //*************************************************************
            if (UnitPrefix[0] == 'U')
            {
                //
                //*************************************************************
                // See if Option type is already defined.
                int VSlot = StrToInt32(UnitPrefix.Substring(1));
                // Only lines whose unit field starts with U are used, and the number after the U
                // is the slot, so U7 stores in slot 7. Slots at or above MaxUnitsList are refused
                // with an error message.
                if (VSlot < MaxUnitsList)
                {
                    // The list grows as in Gui3Limits: empty entries are created up to and
                    // including VSlot, so any gap below a new slot also gets entries.
                    while (UnitsActive <= VSlot)
                    {
                        // Reserve the next Unit list.
                        UnitsList[UnitsActive] = new cUnitData();
                        // Point to the next l;ist location.
                        UnitsActive++;
                    }
                    //
                    LoadCommonUnits(VSlot, CommonPrefix);
                    // Language 0 takes the English field and language 1 takes the metric field.
                    // When the metric field is empty, language 1 falls back to the English field,
                    // so both language entries are filled.
                    LoadLangUnits(VSlot, 0, EnglishPrefix);
                    //
                    //*************************************************************
                    if (MetricPrefix.Length == 0)
                    {
                        LoadLangUnits(VSlot, 1, EnglishPrefix);
                    }
                    else
                    {
                        LoadLangUnits(VSlot, 1, MetricPrefix);
                    }
                }
                else
                {
                    ShowErrorMsg("Exceeded Max Units List");
                }
            }
        }
        //*******************************************************************
        private void LoadCommonUnits(int UnitSel, string strCommon)
        {
            //
            string[] Buf1 = strCommon.Split(',');
            // strCommon is 'hexdigits,format,rawmin,rawmax' with an optional lock fifth. With
            // fewer than four fields the first four values are not set here, and the lock defaults
            // to 0 whenever its field is absent. Only the first character of the format field is
            // kept; HexToSigned treats 'S' as signed.
            if (Buf1.Length >= 4)
            {
                UnitsList[UnitSel].HexBytes = StrToInt32(Buf1[0]);
                UnitsList[UnitSel].Format = Buf1[1][0];
                UnitsList[UnitSel].RawMin = StrToInt32(Buf1[2]);
                UnitsList[UnitSel].RawMax = StrToInt32(Buf1[3]);
            }
            if (Buf1.Length >= 5)
            {
                UnitsList[UnitSel].Lock = StrToInt32(Buf1[4]);
            }
            else
            {
                UnitsList[UnitSel].Lock = 0;
            }
        }
        //*******************************************************************
        private void LoadLangUnits(int UnitSel, int LangSel, string strLang)
        {
            //
            string[] Buf1 = strLang.Split(',');
            //
            UnitsList[UnitSel].LangList[LangSel].UnitsText = Buf1[0];
            // strLang is 'text,decimals,math' with an optional fourth field of space-separated
            // scale numbers. The math string is what ForwardMath and ReverseMath parse.
            UnitsList[UnitSel].LangList[LangSel].DecimalPts = StrToInt32(Buf1[1]);
            UnitsList[UnitSel].LangList[LangSel].Math = Buf1[2];

            //
            //*************************************************************
            if (Buf1.Length >= 4)
            {
                // The seven scale values are, in order: total steps, step size, step start,
                // decimal places, minor tics, gage minimum and gage maximum. With fewer than seven
                // numbers none of them is stored.
                string[] Buf2 = Buf1[3].Split(' ');
                if (Buf2.Length >= 7)
                {
                    UnitsList[UnitSel].LangList[LangSel].TotalSteps = StrToInt32(Buf2[0]);
                    UnitsList[UnitSel].LangList[LangSel].StepSize = StrUsToDouble(Buf2[1]);
                    UnitsList[UnitSel].LangList[LangSel].StepStart = StrUsToDouble(Buf2[2]);
                    UnitsList[UnitSel].LangList[LangSel].DecPlaces = StrToInt32(Buf2[3]);
                    UnitsList[UnitSel].LangList[LangSel].MinorTics = StrToInt32(Buf2[4]);
                    UnitsList[UnitSel].LangList[LangSel].GageMin = StrUsToDouble(Buf2[5]);
                    UnitsList[UnitSel].LangList[LangSel].GageMax = StrUsToDouble(Buf2[6]);
                }
            }
            else
            {
                // A language entry without the fourth field shows its raw text in a message box.
                // The text, decimals and math read above are kept.
                MessageBox.Show("LangUnits=" + strLang);
            }
        }
        //*******************************************************************
        public static int GetUnitsByteCnt(int UnitSel, int LimitSel)
        {
            // A limit selection above 0 that resolves to a stored limit replaces UnitSel with that
            // limit's unit; otherwise the unit passed in is used. The result is the unit's
            // HexBytes, or 0 when no unit is found.
            cLimitsData Lp;
            //
            if (LimitSel > 0)
            {
                Lp = GetLimits(LimitSel);
                if (Lp != null)
                {
                    UnitSel = Lp.UnitsSel;
                }
            }
            //
            //*************************************************************
            cUnitData Up = GetUnits(UnitSel);
            //
            if (Up != null)
            {
                return (Up.HexBytes);
            }
            return (0);
        }
        //*******************************************************************
        public static int GetUnitsConvFmt(int UnitSel, int LimitSel)
        {
            // Resolves the unit in the same way as GetUnitsByteCnt. It returns the format
            // character as an int, for example (int)'S' for signed, or 0 when no unit is found.
            cLimitsData Lp;
            //
            if (LimitSel > 0)
            {
                Lp = GetLimits(LimitSel);
                if (Lp != null)
                {
                    UnitSel = Lp.UnitsSel;
                }
            }
            //
            //*************************************************************
            cUnitData Up = GetUnits(UnitSel);
            //
            if (Up != null)
            {
                return (Up.Format);
            }
            return (0);
        }
        //*******************************************************************
        public static cUnitData GetUnits(int UnitSel)
        {
            // Valid selections run from 1 to UnitsActive - 1. With UnitsActive 4, selections 1 to
            // 3 return entries, while 0 and 4 return null. Slot 0 is never returned, so 0 can mean
            // no unit.
            cUnitData Up = null;
            //
            if (UnitSel > 0)
            {
                if (UnitSel + 1 <= UnitsActive)
                {
                    Up = UnitsList[UnitSel];
                }
            }
            return (Up);
        }
        //*******************************************************************
        public static int GetUnitFromLimit(int LimitSel)
        {
            // Returns the unit attached to a stored limit, or 0 when the limit selection is 0 or
            // not stored. Callers then keep their own unit.
            int UnitSel = 0;
            //
            if (LimitSel > 0)
            {
                cLimitsData Lp = GetLimits(LimitSel);
                if (Lp != null)
                {
                    UnitSel = Lp.UnitsSel;
                }
            }
            return (UnitSel);
        }
        //*******************************************************************
        public static cLimitsData GetLimits(int LimitSel)
        {
            // Same 1-based range check as GetUnits, made against LimitsActive.
            cLimitsData Lp = null;
            //
            if (LimitSel > 0)
            {
                if (LimitSel + 1 <= LimitsActive)
                {
                    Lp = LimitsList[LimitSel];
                }
            }
            return (Lp);
        }
        //*******************************************************************
        public static string GetUnitsText(int UnitSel, int LimitSel)
        {
            // A limit's unit replaces UnitSel when it is above 0. The text comes from the language
            // entry that LangSelect picks, so it changes when the language changes.
            string strText = "";
            //
            int UnSel;
            UnSel = GetUnitFromLimit(LimitSel);
            if (UnSel > 0)
            {
                UnitSel = UnSel;
            }
            //*************************************************************
            // This was getting null from Ram ext.
            cUnitData Up = GetUnits(UnitSel);
            //
            if (Up != null)
            {
                strText = Up.LangList[LangSelect].UnitsText;
            }
            return (strText);
        }
        //*******************************************************************
        public static string GetUnitsMath(int UnitSel, int LimitSel)
        {
            // Resolves the unit in the same way as GetUnitsText and returns that language's math
            // string, or an empty string when no unit is found.
            string strText = "";
            //
            int UnSel;
            UnSel = GetUnitFromLimit(LimitSel);
            if (UnSel > 0)
            {
                UnitSel = UnSel;
            }
            //*************************************************************
            // This was getting null from Ram ext.
            cUnitData Up = GetUnits(UnitSel);
            //
            if (Up != null)
            {
                strText = Up.LangList[LangSelect].Math;
            }
            return (strText);
        }
        //
        //*******************************************************************
        //Math="* 2 + 0.1 ",0
        public static double ForwardMath(double BinData, int UnitSel, int LimitSel)
        {
            // Tokens are split on single spaces and applied left to right. Each token's first
            // character is the operation and the rest is its number, so '*2 +0.1' turns 10 into 20
            // and then into 20.1. An empty math string leaves the value unchanged.
            double DataTemp = 0;

            //*************************************************************
            string strMath = GetUnitsMath(UnitSel, LimitSel);
            string[] Buf = strMath.Split(' ');
            //
            //*************************************************************
            foreach (string Item in Buf)
            {
                //
                //*************************************************************
                if (Item.Length > 1)
                {
                    // DataTemp keeps its last value between tokens, so a one-character token such
                    // as a lone '*' uses the previous token's number, or 0 if there was none.
                    // Tokens that start with any other character apply no operation but still set
                    // DataTemp when they are longer than one character.
                    DataTemp = StrUsToDouble(Item.Substring(1));
                }

                //*************************************************************
                if (Item.StartsWith("*"))
                {
                    BinData *= DataTemp;
                }
                //*************************************************************
                if (Item.StartsWith("+"))
                {
                    BinData += DataTemp;
                }
                //*************************************************************
                if (Item.StartsWith("-"))
                {
                    BinData -= DataTemp;
                }
            }
            return (BinData);
        }
        //*******************************************************************
        //Math="* 2 + 0.1 ",0
        public static int ReverseMath(double BinData, int UnitSel, int LimitSel)
        {
            // Undoes ForwardMath by walking the tokens from last to first with the inverse
            // operations, then converts the result to an integer raw value. With '*2 +0.1', 20.1
            // becomes 20 after the '+0.1' token and 10 after the '*2' token.
            double DataTemp = 0;
            //
            //*************************************************************
            string strMath = GetUnitsMath(UnitSel, LimitSel);
            string[] Buf = strMath.Split(' ');
            //
            //*************************************************************
            int Cnt = Buf.Length;
            for (int Slot = Cnt; Slot > 0; Slot--)
            {
                string strItem = Buf[Slot - 1];
                //
                //*************************************************************
                if (strItem.StartsWith("*"))
                {
                    DataTemp = StrUsToDouble(strItem.Substring(1));
                    // A multiplier of 0 is replaced by 1, so the division never divides by zero
                    // and such a value passes through unchanged.
                    if (DataTemp == 0)
                    {
                        DataTemp = 1;
                    }
                    BinData /= DataTemp;
                }
                //*************************************************************
                if (strItem.StartsWith("+") || strItem.StartsWith("-"))
                {
                    // For '+' and '-' the whole token, sign included, is parsed and then
                    // subtracted, so '+0.1' subtracts 0.1 and '-3' adds 3.
                    DataTemp = StrUsToDouble(strItem);
                    BinData -= DataTemp;
                }
            }
            //
            //*************************************************************
            int DataInt = ConvertToInt32(BinData);
            //
            return (DataInt);
        }
        //*******************************************************************
        public static int GetUnitsMin(int UnitSel, int LimitSel)
        {
            // A limit selection above 0 uses the limit's own RawMin and never falls back to the
            // unit, so a limit selection that is not stored gives 0. Without a limit, the unit's
            // RawMin is used.
            int DataInt = 0;
            //
            if (LimitSel > 0)
            {
                cLimitsData Lp = GetLimits(LimitSel);
                if (Lp != null)
                {
                    DataInt = Lp.RawMin;
                }
            }
            else
            {
                cUnitData Up = GetUnits(UnitSel);
                if (Up != null)
                {
                    DataInt = Up.RawMin;
                }
            }
            return (DataInt);
        }
        //*******************************************************************
        public static int GetUnitsMax(int UnitSel, int LimitSel)
        {
            // Same choice as GetUnitsMin, returning RawMax from the limit or the unit.
            int DataInt = 0;
            //
            if (LimitSel > 0)
            {
                cLimitsData Lp = GetLimits(LimitSel);
                if (Lp != null)
                {
                    DataInt = Lp.RawMax;
                }
            }
            else
            {
                cUnitData Up = GetUnits(UnitSel);
                if (Up != null)
                {
                    DataInt = Up.RawMax;
                }
            }
            return (DataInt);
        }
        //*******************************************************************
        public static int GetUnitsDecPts(int UnitSel, int LimitSel)
        {
            // The decimal count comes from the current language entry, after the limit's unit, if
            // any, has replaced UnitSel. It is 0 when no unit is found.
            int DecPts = 0;

            int UnSel;
            UnSel = GetUnitFromLimit(LimitSel);
            if (UnSel > 0)
            {
                UnitSel = UnSel;
            }

            //
            //*************************************************************
            // This was getting null from Ram ext.
            cUnitData Up = GetUnits(UnitSel);
            //
            if (Up != null)
            {
                DecPts = Up.LangList[LangSelect].DecimalPts;
            }
            return (DecPts);
        }
        //*******************************************************************
        public static string GetFmtStr(int UnitSel, int LimitSel)
        {
            // Maps the decimal count to a fixed-point format string: 2 gives 'F2', so 3.14159
            // prints as 3.14. Counts outside 0 to 6 fall back to 'F0'.
            int DecPtCnt = GetUnitsDecPts(UnitSel, LimitSel);
            switch (DecPtCnt)
            {
                case 0:
                    return ("F0");
                case 1:
                    return ("F1");
                case 2:
                    return ("F2");
                case 3:
                    return ("F3");
                case 4:
                    return ("F4");
                case 5:
                    return ("F5");
                case 6:
                    return ("F6");
                default:
                    return ("F0");
            }
        }
        //
        //*******************************************************************
        public static long HexToSigned(string HexStr, int UnitSel, int LimitSel)
        {
            // The unit's format character picks the parser. 'S' decodes two's complement through
            // SignedHexToBin, and any other format decodes unsigned through HexToBin. Both read
            // the unit's HexBytes digits.
            long BinVal = 0;
            //
            //*************************************************************
            int UnSel;
            UnSel = GetUnitFromLimit(LimitSel);
            if (UnSel > 0)
            {
                UnitSel = UnSel;
            }
            //
            int ByteCnt = GetUnitsByteCnt(UnitSel, LimitSel);
            int UnitFormat = GetUnitsConvFmt(UnitSel, LimitSel);
            if (UnitFormat == (int)'S')
            {
                BinVal = SignedHexToBin(HexStr, ByteCnt);
            }
            else
            {
                BinVal = (long)HexToBin(HexStr, ByteCnt);
            }
            return (BinVal);
        }
        //*******************************************************************
        public static long SignedHexToBin(string HexStr, int ByteCnt)
        {
            // Reads ByteCnt hex digits as a two's complement value of that width. A string shorter
            // than ByteCnt returns 0, and characters after the first ByteCnt are ignored.
            ulong BinVal = 0;
            //
            if (HexStr.Length >= ByteCnt)
            {
                // A first digit of 8 to F means negative, so BinVal starts with every bit set.
                // Shifting the digits in then leaves ones above them: '80' with 2 digits gives
                // ...FF80, which is -128; '7F' gives 127; 'FF' gives -1.
                if (HexStr[0] > '7')
                {
                    BinVal -= 1;
                }
                //
                for (int Slot = 0; Slot < ByteCnt; Slot++)
                {
                    uint Val = HexStr[Slot];
                    Val -= (uint)'0';
                    if (Val > 9)
                    {
                        Val -= 7;
                    }
                    //
                    BinVal <<= 4;
                    // After the 4-bit shift the low four bits are 0, so the OR places the digit
                    // exactly.
                    BinVal |= Val;
                }
            }
            //
            return ((long)BinVal);
        }
        //*******************************************************************
        public static ulong HexToBin(string HexStr, int ByteCnt)
        {
            // Reads the first ByteCnt characters as an unsigned hex number, most significant digit
            // first. '1A' with 2 digits gives 1, then 1 * 16 + 10 = 26. A string shorter than
            // ByteCnt gives 0.
            ulong BinVal = 0;
            //
            if (HexStr.Length >= ByteCnt)
            {
                for (int Slot = 0; Slot < ByteCnt; Slot++)
                {
                    int Val = HexStr[Slot];
                    Val -= '0';
                    if (Val > 9)
                    {
                        // 'A' - '0' is 17; 7 more gives 10. Only uppercase A-F decode correctly.
                        Val -= 7;
                    }
                    //
                    BinVal <<= 4;
                    BinVal += (ulong)Val;
                }
            }
            return (BinVal);
        }
        //
        //*******************************************************************
        public static string GetTextList(int TextSel)
        {
            // Text selections are 1-based, so 1 reads TextList[0]. A selection of 0, or anything
            // past TextListActive, gives an empty string.
            TextSel--;
            //
            if ((TextSel >= 0) && (TextSel < TextListActive))
            {
                string GetText = TextList[TextSel].strText;
                // Text containing strQuote is decoded through GetMathStr; any other text is
                // returned as stored.
                if (GetText.Contains(strQuote))
                {
                    GetText = GetMathStr(GetText);
                }
                return (GetText);
            }
            return ("");
        }
        //*******************************************************************
        public static string GetMathStr(string strText)
        {
            // Each '+'-separated part is decoded on its own and the results are joined in order. A
            // part with quotes adds its quoted text, and any other part adds a set variable's
            // value as text.
            string NewText = "";
            //
            string[] Buf = strText.Split('+');
            for (int Slot = 0; Slot < Buf.Length; Slot++)
            {
                NewText += GetStrDecode(Buf[Slot]);
            }
            return (NewText);
        }
        //*******************************************************************
        public static string GetStrDecode(string strText)
        {
            // Returns an empty string for any part it cannot decode. A quoted part needs exactly
            // one pair of quotes, and any other part needs an S code that GetSetVarItem finds.
            string TextData = "";
            //
            //****************
            if (strText.Contains(strQuote))
            {
                //String Passed in by quotes. Ex. "345";
                string[] Buf = strText.Split('"');
                //
                if (Buf.Length == 3)
                {
                    // Splitting on the double quote character gives three pieces for one quoted
                    // section. Only the middle piece is kept, so any text outside the quotes is
                    // dropped.
                    TextData = Buf[1];
                }
            }
            else
            {
                //
                //*****************************************
                // See if SetVar type is already defined.
                int VSlot = DecodePrefixCode(strText, "S");
                //
                cSetVarData Vp = GetSetVarItem(VSlot);
                //
                if (Vp != null)
                {
                    // The set variable's raw value is converted to display units with its own unit
                    // and limit before any formatting.
                    double RawData = ForwardMath(Vp.RawData, Vp.SetUnitsSel, Vp.SetLimitsSel);
                    //
                    char EditMethod = Vp.EditMethod;
                    switch (EditMethod)
                    {
                        case 'C':
                            {
                                string[] Buf2 = Vp.EditList.Split(',');
                                // For a choice list, the converted value picks an entry of the
                                // comma-separated EditList, so a value of 2 with 'Off,Low,High'
                                // shows High. Values outside the list leave the text empty.
                                int Slot = ConvertToInt32(RawData);
                                if ((Slot >= 0) && (Slot < Buf2.Length))
                                {
                                    TextData = (Buf2[Slot]);
                                }
                                break;
                            }
                        case 'N':
                            {
                                // Numeric variables print with their unit's decimal places,
                                // through GetFmtStr. Edit methods other than 'C' and 'N' give an
                                // empty string.
                                TextData = RawData.ToString(GetFmtStr(Vp.SetUnitsSel, Vp.SetLimitsSel));
                                break;
                            }
                    }
                }
            }
            return (TextData);
        }

        //*******************************************************************
        public static bool GetTextActive(int TextSel)
        {
            // Returns false for a text selection that is out of range; otherwise the text's enable
            // selection decides, and an enable selection of 0 always shows.
            bool DisplayEnable = false;

            TextSel--;

            //
            if ((TextSel >= 0) && (TextSel < TextListActive))
            {
                DisplayEnable = GetEnableActive(TextList[TextSel].EnableSel);
            }
            return (DisplayEnable);
        }
        //*******************************************************************
        // Convert an algebraic enable expression into RPN order.
        private string AlgebraToRpn(string strIn)
        {
            // Converts an enable expression to postfix. E and digits are copied as they come, '|',
            // '&' and '(' are pushed, and ')' pops operators back to its '('. '(E1|E2)&E3' becomes
            // 'E1E2|E3&'. Operators have no precedence and are not popped when the next one is
            // pushed, so 'E1|E2&E3' becomes 'E1E2E3&|'. Any other character, spaces included, is
            // dropped.
            char[] OpStack = new char[64];
            int StackCnt = 0;
            string strRpn = "";
            int Index = 0;
            //
            while (Index < strIn.Length)
            {
                char Ch = strIn[Index++];
                //
                if ((Ch == '|') || (Ch == '&') || (Ch == '('))
                {
                    OpStack[StackCnt++] = Ch;
                }
                //
                if (Ch == ')')
                {
                    while (StackCnt > 0)
                    {
                        char Op = OpStack[--StackCnt];
                        if (Op == '(')
                        {
                            break;
                        }
                        strRpn += Op;
                    }
                }
                //
                if (Ch == 'E')
                {
                    strRpn += Ch;
                }
                //
                if ((Ch >= '0') && (Ch <= '9'))
                {
                    strRpn += Ch;
                }
            }
            //
            //****************
            // Empty what is left on the operator stack.
            while (StackCnt > 0)
            {
                // Operators still on the stack are written in reverse push order, and a leftover
                // '(' stops the emptying.
                char Op = OpStack[--StackCnt];
                if (Op == '(')
                {
                    break;
                }
                strRpn += Op;
            }
            return (strRpn);
        }
        //*******************************************************************
        public static bool GetEnableActive(int EnableSel)
        {
            // Enable selection 0 means always enabled. Otherwise the 1-based entry's equation is
            // evaluated through CalcVarMath, and any non-zero result counts as enabled. The result
            // is stored in DisplayEnable for GetDisplayEnable to return later.
            if (EnableSel == 0)
            {
                return (true);
            }
            //
            if (EnableSel <= mEnableListActive)
            {
                EnableSel--;
                //
                if ((EnableSel >= 0) && (EnableSel < mEnableListActive))
                {
                    cEnableVar ep = mEnableList[EnableSel];
                    if (ep.strEquation.Length > 0)
                    {
                        cXyList vp = Form1.CalcVarMath(ep.strEquation);
                        ep.DisplayEnable = (vp.Value != 0);
                        return (ep.DisplayEnable);
                    }
                    else
                    {
                        // An entry with an empty equation counts as disabled.
                        return (false);
                    }
                }
            }
            else
            {
                // Only a selection above mEnableListActive reports an error; a negative selection
                // returns false without a message.
                ShowErrorMsg("Enable Variable E" + EnableSel.ToString() + " is out of range");
            }
            return (false);
        }
        //*******************************************************************
        public static bool GetDisplayEnable(int EnableSel)
        {
            // Returns the value stored by the last GetEnableActive call for this entry without
            // evaluating the equation again; 0 is always enabled.
            if (EnableSel == 0)
            {
                return (true);
            }
            EnableSel--;  //* To match data array index.
            //
            if ((EnableSel >= 0) && (EnableSel < mEnableListActive))
            {
                return (mEnableList[EnableSel].DisplayEnable);
            }
            ShowErrorMsg("Missing Enable Select " + EnableSel.ToString());
            return (false);
        }
        //*******************************************************************
        public static void SetAllTabs(int[] TabSelList)
        {
            // The second entry of TabSelList is a 1-based tab index for the second level of tabs.
            // A list shorter than two entries, or a value of 0 or less, selects the first tab.
            int Slot = 0;
            //
            if (TabSelList.Length >= 2)
            {
                Slot = TabSelList[1] - 1;
                if (Slot < 0)
                {
                    Slot = 0;
                }
            }
            //
            // Get to next level.

            foreach (TabPage Pg1 in TabCtlTop.Controls.Find("TabPage", false))
            {
                // Controls.Find matches by control name, so only direct children named TabPage,
                // and inside them controls named TabControl, are visited. Each such control gets
                // the same index when it has that many tabs and is left alone otherwise.
                foreach (cTabCtl cT1 in Pg1.Controls.Find("TabControl", false))
                {
                    if (Slot < cT1.TabCount)
                    {
                        cT1.SelectedIndex = Slot;
                    }
                }
            }
        }
        //
        //*******************************************************************
        private string OpenFileName()
        {
            string strNext = "";
            // The dialog opens in a folder for the current part number under the user's documents
            // folder. RestoreDirectory puts the process's current directory back after the dialog
            // closes.
            string myDir = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            myDir += "\\IXMETOR\\GalroRel\\" + MffPartNumber;
            //
            OpenFileDialog OpenDlg = new OpenFileDialog();

            OpenDlg.InitialDirectory = myDir;
            OpenDlg.Filter = "mff files (*.mff)|*.mff";
            OpenDlg.FilterIndex = 1;
            OpenDlg.RestoreDirectory = true;

            // Cancel and a file that no longer exists both give an empty string, so callers test
            // for empty rather than null.
            if (OpenDlg.ShowDialog() == DialogResult.OK)
            {
                strNext = OpenDlg.FileName;
                if (File.Exists(strNext) == false)
                {
                    strNext = "";
                }
            }
            OpenDlg.Dispose();
            return (strNext);
        }
        //*******************************************************************
        private static string GetMyDocumentsFileName(string strFilter)
        {
            // Works like OpenFileName but starts in the part number's traces folder and uses the
            // filter the caller supplies, in the dialog's 'description|pattern' form.
            string strNext = "";
            string myDir = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            myDir += "\\IXMETOR\\GalroRel\\" + MffPartNumber + "\\traces";
            //
            OpenFileDialog OpenDlg = new OpenFileDialog();

            OpenDlg.InitialDirectory = myDir;
            OpenDlg.Filter = strFilter;
            OpenDlg.FilterIndex = 1;
            OpenDlg.RestoreDirectory = true;

            if (OpenDlg.ShowDialog() == DialogResult.OK)
            {
                strNext = OpenDlg.FileName;
                if (File.Exists(strNext) == false)
                {
                    strNext = "";
                }
            }
            OpenDlg.Dispose();
            return (strNext);
        }
        //*******************************************************************
        private bool OpenFileGui()
        {
            string line;
            // Success becomes true only when the file was read to the end without an exception.
            bool Success = false;

            string myDir = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            myDir += "\\IXMETOR\\GalroRel\\" + MffPartNumber;
            //
            OpenFileDialog OpenDlg = new OpenFileDialog();
            OpenDlg.InitialDirectory = myDir;
            OpenDlg.Filter = "mff files (*.mff)|*.mff";
            OpenDlg.FilterIndex = 1;
            OpenDlg.RestoreDirectory = true;

            if (OpenDlg.ShowDialog() == DialogResult.OK)
            {
                string strNext = OpenDlg.FileName;
                if (File.Exists(strNext))
                {
                    try
                    {
                        using (StreamReader sr = File.OpenText(strNext))
                        {
                            while ((line = sr.ReadLine()) != null)
                            {
                                // Each line goes to StoreFileGui as soon as it is read. Lines
                                // stored before an exception stay stored even though the method
                                // then reports failure.
                                StoreFileGui(line);
                            }
                        }
                        // FileGuiName changes only after the whole file has been read.
                        FileGuiName = strNext;
                        //
                        Success = true;
                    }
                    catch (Exception e)
                    {
                        ShowCatchMsg("Msg022.  " + e.Message);
                    }
                }
            }
            OpenDlg.Dispose();
            return (Success);
        }
        //*******************************************************************
        private void LoadFileAll(string MffFileName)
        {
            // A missing file does nothing. Otherwise the existing screens are removed before any
            // line is decoded.
            if (File.Exists(MffFileName))
            {
                //
                RemoveScreens();
                string line;

                //
                //****************
                // Read data from the .mff file.
                try
                {
                    using (StreamReader sr = File.OpenText(MffFileName))
                    {
                        while ((line = sr.ReadLine()) != null)
                        {
                            // Each line goes to DecodePgn with false as its second argument, in
                            // file order.
                            DecodePgn(line, false);
                        }
                    }
                }
                catch (Exception e)
                {
                    // A read error is shown, but the state updates below still run, so FileGuiName
                    // and the status label name this file even when it was only partly decoded.
                    MessageBox.Show(e.Message);
                }
                //
                FileGuiName = MffFileName;

                // After loading, the display source is the file GUI list, the edit state is marked
                // clean, the connect box is closed with its AutoOpen turned off, and the
                // remembered part and serial numbers are cleared.
                DisplaySource = Form1.GuiSource.FileGuiList;
                EditDirty = false;
                ConnectBox.Close();
                ConnectBox.AutoOpen = false;

                OldPartNumber = "";
                OldSerialNumber = "";
                IniPartNumber = "";
                IniSerialNumber = "";

                ActiveId = ShortFileName(MffFileName);
                BottomRightLabel.Text = ActiveId;
                MenuSaveEnable();
            }
        }
        //*******************************************************************
        private string ShortFileName(string FullFileName)
        {
            // Keeps only the last folder and the file name behind a fixed prefix, so C:\a\b\c.mff
            // becomes 'FILE   ...\b\c.mff'. Both slash kinds split the path, and a name with no
            // separator is returned unchanged.
            string ShortName = FullFileName;
            //
            string[] Buf = FullFileName.Split('\\', '/');
            int Len = Buf.Length;
            //
            if (Len >= 2)
            {
                ShortName = "FILE   ..." + "\\" + Buf[Len - 2] + "\\" + Buf[Len - 1];
            }
            return (ShortName);
        }
        //*******************************************************************
        private void LoadFileData(string MffFileName)
        {
            // Reads the file line by line: MffVersion 3 selects the version 3 transfer decoder,
            // and any other value selects the version 2 one. The version is tested again for every
            // line. A missing file is ignored without a message, and a read error shows a message
            // without undoing lines already decoded.
            string line;
            //
            if(File.Exists(MffFileName))
            {
                try
                {
                    using (StreamReader sr = File.OpenText(MffFileName))
                    {
                        while ((line = sr.ReadLine()) != null)
                        {
                            if (MffVersion == 3)
                            {
                                Mff3DecodeXfer(line);
                            }
                            else
                            {
                                Mff2DecodeXfer(line);
                            }

                        }
                    }
                }
                catch (Exception e)
                {
                    ShowCatchMsg("Msg023.  " + e.Message);
                }
            }
        }
        //*******************************************************************
    }
}
