/*
 * Manages the plot screens and the plot, grid and colour data they draw from. Screens are
 * registered in a static array of MaxPlots slots as the GUI builds them. LoadPlotScreen then fills
 * each one from its plot variable, and ReDrawPlots, PlotUpDate, PlotInvalidate and LoadPlotMonitor
 * refresh them, while trace colours are saved and restored by slot number. Plot variables, traces
 * and grid variables use 1-based selectors into arrays that grow as they are defined, and the
 * accessors return null, 0 or "" outside that range. Plots export to and import from a comma text
 * layout with Plot, Units, Axis, Data and Notes sections, and the cell painters draw the trace
 * list grid.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace FenriFen
{
    public partial class Form1 : Form
    {
        #region Plot Screens
        //*******************************************************************
        private void InitializePlot()
        {
            // This must run before AddPlotScreen, which fills this array from slot 0.
            PlotScnList = new cPlotScreen[MaxPlots];
            ActivePlots = 0;
        }
        //*******************************************************************
        private void AddPlotScreen(cPlotScreen PlotPage)
        {
            // Beyond MaxPlots the screen is not listed, so none of the loops in this file reach
            // it; only an error message is shown.
            if (ActivePlots < MaxPlots)
            {
                PlotScnList[ActivePlots++] = PlotPage;
            }
            else
            {
                ShowErrorMsg("Exceeded Max Plot List");
            }
        }
        //*******************************************************************
        private void RemovePlotScreens()
        {
            // Screens are disposed from the last slot down, which leaves ActivePlots at 0, ready
            // for the next GUI.
            while (ActivePlots > 0)
            {
                PlotScnList[--ActivePlots].Dispose();
            }
        }
        //*******************************************************************
        private void LoadPlotScreen()
        {
            for (int Slot = 0; Slot < ActivePlots; Slot++)
            {
                cPlotScreen Pp = PlotScnList[Slot];
                //
                string strTitle = GetTabNamePath(Pp.TabSelList);
                if (Pp.Lock)
                {
                    strTitle += "  (Read Only)";
                }
                // Failures while setting the title bar are ignored, so one screen cannot stop the
                // others from loading.
                try
                {
                    Pp.TitleBar.ScnStatusLabel.Font = ScnLabelFont;
                    Pp.TitleBar.SetText(strTitle);
                    Pp.TitleBar.SetToolTip(Pp.HelpSel);
                }
                catch
                {
                }
                // The splitter is set to 1.5 font heights; for example, a 16-pixel font gives 24.
                Pp.TitleSplit.SplitterDistance = (int)(1.5 * ScnLabelFont.Height);
                //
                //****************
                // Plot variable: units, traces and points.
                cPlotVarData PD = GetPlotVarItem(Pp.PlotVarSel);
                // Without a plot variable, the units and points stay as they were and only the
                // loads after this block run.
                if (PD != null)
                {
                    Pp.xUnitSel = PD.xUnitSelVar;
                    Pp.yUnitSel = PD.yUnitSelVar;
                    Pp.xLimitSel = PD.xLimitSelVar;
                    Pp.yLimitSel = PD.yLimitSelVar;
                    // View slot 0 holds the x selectors and slot 1 the y selectors.
                    Pp.PlotTableView.View.ViewUnitSel[0] = Pp.xUnitSel;
                    Pp.PlotTableView.View.ViewUnitSel[1] = Pp.yUnitSel;
                    Pp.PlotTableView.View.ViewLimitSel[0] = Pp.xLimitSel;
                    Pp.PlotTableView.View.ViewLimitSel[1] = Pp.yLimitSel;
                    Pp.LoadPlotVar();
                    //
                    int TraceCnt = GetPlotVarTraceCnt(Pp.PlotVarSel);
                    for (int TraceSel = 1; TraceSel <= TraceCnt; TraceSel++)
                    {
                        cTraceData Node = GetPlotVarTraceItem(Pp.PlotVarSel, TraceSel);
                        if (Node != null)
                        {
                            // Trace n of the variable goes to plot data index n - 1, and its point
                            // count is copied so the screen shows exactly the stored points.
                            // Missing traces are skipped.
                            for (int n = 0; n < Node.NumPoints; n++)
                            {
                                Pp.PlotData.SetPlotDataPt(TraceSel - 1, n, Node.GetX(n), Node.GetY(n));
                            }
                            Pp.PlotData.SetPntCnt(TraceSel - 1, Node.NumPoints);
                        }
                    }
                }
                //
                Pp.LoadGridVar();
                Pp.LoadGridData();
                Pp.LoadTraceNames();
                Pp.LoadTraceColors();
                Pp.AddPromptTrace();
                Pp.CalcPlotLine();
                Pp.LoadAxisText();
                Pp.LoadPlotData();
            }
        }
        //*******************************************************************
        private void ReDrawPlots()
        {
            // Each plot's size is recalculated without reloading its data.
            for (int Slot = 0; Slot < ActivePlots; Slot++)
            {
                cPlotScreen Pp = PlotScnList[Slot];
                //
                Pp.CalcPlotSize();
            }
        }
        //*******************************************************************
        private void PlotInvalidate()
        {
            // The monitor line is only drawn while connected, so every plot is redrawn.
            for (int Slot = 0; Slot < ActivePlots; Slot++)
            {
                PlotScnList[Slot].plotControl.Invalidate();
            }
        }
        //*******************************************************************
        /// <summary>
        /// Runs on every timer tick and after a plot edit: refreshes the mouse readout and redraws
        /// each plot. Static, because the plot screens call it too.
        /// </summary>
        public static void PlotUpDate()
        {
            // This reads only the static PlotScnList and ActivePlots, so it needs no form
            // instance.
            for (int Slot = 0; Slot < ActivePlots; Slot++)
            {
                cPlotScreen Pp = PlotScnList[Slot];
                //
                Pp.LoadTopLabel();
                Pp.plotControl.Invalidate();
            }
        }
        //*******************************************************************
        private void LoadPlotMonitor()
        {
            int MonBallSel = 0;
            int MonBallEnable = 0;
            int MonBallMatch = 0;
            //
            for (int Slot = 0; Slot < ActivePlots; Slot++)
            {
                cPlotScreen Pp = PlotScnList[Slot];
                //
                // x monitor value for the vertical line on the plot.
                if (Pp.xMonSel > 0)
                {
                    // xMonSel is 1-based with 0 meaning none, so the monitor index passed is one
                    // less.
                    Pp.plotControl.MonData = ConvertToInt32(GetMonBinData(Pp.xMonSel - 1));
                }
                //
                MonBallEnable = Pp.MonSelBallEnable;
                MonBallMatch = Pp.MonSelBallMatch;
                //
                //****************
                // Ball variable.
                MonBallSel = Pp.BallVarSel;
                // A ball variable, when set, replaces those defaults with its own monitor and
                // match values.
                if (MonBallSel > 0)
                {
                    MonBallEnable = GetMonBallSel(MonBallSel);
                    MonBallMatch = GetMonBallMatch(MonBallSel);
                }
                //
                if (MonBallEnable > 0)
                {
                    double Data = GetMonBinData(MonBallEnable - 1);
                    // Colour errors are ignored, so the loop continues with the next plot.
                    try
                    {
                        if ((UsbConnected == true) & (Data == MonBallMatch))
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
                }
            }
        }
        #endregion

        #region Plot Colors
        //*******************************************************************
        private void PlotColorDefaults()
        {
            for (int Slot = 0; Slot < ActivePlots; Slot++)
            {
                // Both the trace list and the plot are redrawn with the default colours.
                cPlotScreen Pp = PlotScnList[Slot];
                //
                Pp.PlotData.SetDefaultColors();
                Pp.LoadTraceColors();
                Pp.PlotTraceView.View.Invalidate();
                Pp.plotControl.Invalidate();
            }
        }
        //*******************************************************************
        /// <summary>
        /// Reads one "TraceColor=plot,trace,argb" value as written by WritePlotColor. The plot
        /// number is the slot in the plot screen list.
        /// </summary>
        private void DecodePlotColor(string Buff)
        {
            // For example, "0,2,-65536" stores opaque red (ARGB FF,FF,00,00) for trace 2 of the
            // first listed plot. Fewer than three values, or a slot outside the list, is ignored.
            // Because slots follow registration order, colours return to the same screens only
            // when the GUI builds them in the same order.
            String[] saVal = Buff.Split(',');
            //
            if (saVal.Length >= 3)
            {
                int PlotSel = StrToInt32(saVal[0]);
                int TraceSel = StrToInt32(saVal[1]);
                // The integer includes the alpha byte, so transparency is restored as well.
                Color TraceColor = Color.FromArgb(StrToInt32(saVal[2]));
                //
                if ((PlotSel >= 0) && (PlotSel < ActivePlots))
                {
                    PlotScnList[PlotSel].StoreTraceColor(TraceSel, TraceColor);
                }
            }
        }
        //*******************************************************************
        private void WritePlotColor(StreamWriter sw)
        {
            for (int Slot = 0; Slot < ActivePlots; Slot++)
            {
                // The slot number is written so that DecodePlotColor finds the same screen.
                PlotScnList[Slot].WriteTraceColor(sw, Slot);
            }
        }
        #endregion

        #region Plot Import Export
        //*******************************************************************
        /// <summary>
        /// Same layout as the table export. In the Data block each trace starts with a line
        /// ",name", followed by one ",,x,y" line per point, which is also the layout the trace
        /// file load reads.
        /// </summary>
        private string GetPlotExport(cPlotScreen Plot, int PlotVarSel, int[] TabSelList)
        {
            // Every line is either a section name or starts with ',', so an importer can tell them
            // apart by column one.
            string BinString = "";
            //
            BinString += "Plot" + "\n";

            string TabNamePath = GetTabNamePath(TabSelList);
            BinString += "," + TabNamePath + "\n";
            //

            string LangTemp = "";
            // Any LangSelect other than 0 or 1 leaves the units name empty.
            if (LangSelect == 0)
            {
                LangTemp = "Metric";
            }
            if (LangSelect == 1)
            {
                LangTemp = "English";
            }
            //
            BinString += "Units" + "\n";
            BinString += "," + LangTemp + "\n";
            //
            //****************
            BinString += "Axis" + "\n";
            // Monitor selectors are 1-based, so each index passed is one less.
            string yMonName = GetMonitorName(Plot.yMonSel - 1);
            string yMonUnits = GetMonitorUnits(Plot.yMonSel - 1);
            string xMonName = GetMonitorName(Plot.xMonSel - 1);
            string xMonUnits = GetMonitorUnits(Plot.xMonSel - 1);
            //
            BinString += "," + yMonName + ",," + xMonName + "\n";
            BinString += "," + yMonUnits + ",," + xMonUnits + "\n";
            //
            //****************
            BinString += "Data" + "\n";
            //
            cPlotVarData PD = GetPlotVarItem(PlotVarSel);
            int TraceCnt = GetPlotVarTraceCnt(PlotVarSel);
            for (int TraceSel = 1; TraceSel <= TraceCnt; TraceSel++)
            {
                // Trace numbers that were never defined have no data and are left out.
                if (GetPlotVarTraceItem(PlotVarSel, TraceSel) != null)
                {
                    // For example, trace "Base" with two points gives ",Base", ",,100,5" and
                    // ",,200,7", where the values are the screen's formatted text.
                    BinString += "," + PD.GetPlotVarTraceName(TraceSel) + "\n";
                    //
                    int PntCnt = GetPlotVarPointCnt(PlotVarSel, TraceSel);
                    for (int PointSel = 1; PointSel <= PntCnt; PointSel++)
                    {
                        BinString += ",," + Plot.GetPlotTextX(PlotVarSel, TraceSel, PointSel) +
                                     "," + Plot.GetPlotTextY(PlotVarSel, TraceSel, PointSel) + "\n";
                    }
                }
            }
            //
            //****************
            BinString += "Notes" + "\n";
            return BinString;
        }
        //
        //*******************************************************************
        /// <summary>
        /// Reads the GetPlotExport layout. Each ",name" line selects the trace of that name and
        /// clears it; the ",,x,y" lines after it become its points, in order.
        /// </summary>
        private void ImportPlot(string[] Buff)
        {
            int RowIndex = 0;
            //
            int[] TabSelList = GetTabSelectList();
            //
            for (int Slot = 0; Slot < ActivePlots; Slot++)
            {
                cPlotScreen Pp = PlotScnList[Slot];
                int[] SelList = Pp.TabSelList;
                //
                //***************************************
                if (MatchIntList(TabSelList, SelList))
                {
                    //
                    if (Pp.Lock)
                    {
                        MessageBox.Show("Can not import to Read Only tab");
                        return;
                    }
                    //
                    if (Buff[0].StartsWith("Plot") == false)
                    {
                        MessageBox.Show("Import file format is not a Plot tab" + "\n" + "File format is " + Buff[0]);
                        return;
                    }
                    //
                    int PlotVarSel = Pp.PlotVarSel;
                    cPlotVarData PD = GetPlotVarItem(PlotVarSel);
                    cTraceData Node = null;
                    int TraceSel = 0;
                    int PointSel = 0;
                    //
                    for (int Index = 0; Index < Buff.Length; Index++)
                    {
                        //
                        //****************
                        if (Buff[Index] == null)
                        {
                            // A null entry ends the input, and entries after it are not read.
                            break;
                        }
                        //
                        string[] strCommaList = Buff[Index].Split(',');
                        //
                        if (strCommaList[0].Length > 0)
                        {
                            RowIndex = 0;
                        }
                        if (strCommaList[0] == "Data")
                        {
                            RowIndex = Index;
                        }
                        //
                        if ((RowIndex > 0) && (Index > RowIndex))
                        {
                            //
                            //****************
                            // ",name" starts a trace.
                            if ((strCommaList.Length >= 2) && (strCommaList[1].Length > 0))
                            {
                                Node = null;
                                TraceSel = 0;
                                PointSel = 0;
                                // Names are compared exactly with the variable's trace names. An
                                // unknown name leaves Node null, so its points are skipped until
                                // the next name line.
                                int TraceCnt = GetPlotVarTraceCnt(PlotVarSel);
                                for (int n = 1; n <= TraceCnt; n++)
                                {
                                    if (PD.GetPlotVarTraceName(n) == strCommaList[1])
                                    {
                                        TraceSel = n;
                                        Node = GetPlotVarTraceItem(PlotVarSel, n);
                                        break;
                                    }
                                }
                                if (Node != null)
                                {
                                    Node.ClearTrace();
                                }
                            }
                            //
                            //****************
                            // ",,x,y" is the next point of that trace.
                            else if ((Node != null) && (strCommaList.Length >= 4))
                            {
                                PointSel++;
                                // Values are parsed with StrUsToDouble, turned into raw steps by
                                // ReverseMath, and checked against the unit range in raw steps.
                                double fx = StrUsToDouble(strCommaList[2]);
                                double fy = StrUsToDouble(strCommaList[3]);
                                int xi = ReverseMath(fx, Pp.xUnitSel, Pp.xLimitSel);
                                int yi = ReverseMath(fy, Pp.yUnitSel, Pp.yLimitSel);
                                int xMin = GetUnitsMin(Pp.xUnitSel, Pp.xLimitSel);
                                int xMax = GetUnitsMax(Pp.xUnitSel, Pp.xLimitSel);
                                int yMin = GetUnitsMin(Pp.yUnitSel, Pp.yLimitSel);
                                int yMax = GetUnitsMax(Pp.yUnitSel, Pp.yLimitSel);
                                //
                                if ((xi < xMin) || (xi > xMax) || (yi < yMin) || (yi > yMax))
                                {
                                    // The message shows the range converted back through
                                    // ForwardMath, in the units' display format.
                                    string strTxt = "File import: value out of range" +
                                        "\nTrace " + TraceSel.ToString() +
                                        ", Point " + PointSel.ToString() +
                                        "\nx Range " + ForwardMath(xMin, Pp.xUnitSel, Pp.xLimitSel).ToString(GetFmtStr(Pp.xUnitSel, Pp.xLimitSel)) +
                                        " to " + ForwardMath(xMax, Pp.xUnitSel, Pp.xLimitSel).ToString(GetFmtStr(Pp.xUnitSel, Pp.xLimitSel)) +
                                        "\ny Range " + ForwardMath(yMin, Pp.yUnitSel, Pp.yLimitSel).ToString(GetFmtStr(Pp.yUnitSel, Pp.yLimitSel)) +
                                        " to " + ForwardMath(yMax, Pp.yUnitSel, Pp.yLimitSel).ToString(GetFmtStr(Pp.yUnitSel, Pp.yLimitSel)) +
                                        "\nImport value " + strCommaList[2] + ", " + strCommaList[3];
                                    // Like the table import, a bad value stops the import and the
                                    // points already read are kept.
                                    ShowImportError(strTxt, false);
                                    return;
                                }
                                // PointSel restarts at 1 for each trace, so point n is stored at
                                // index n - 1.
                                Node.SetDataPt(PointSel - 1, xi, yi);
                            }
                        }
                    }
                    //
                    DataToScreen();
                    MessageBox.Show("Import successful");
                    return;
                }
            }
        }
        #endregion

        #region Plot Variables
        //*******************************************************************
        /// <summary>
        /// Plot selectors are 1-based; 0, negatives or anything beyond the allocated count give
        /// null.
        /// </summary>
        public static cPlotVarData GetPlotVarItem(int PlotVarSel)
        {
            if ((PlotVarSel > 0) && (PlotVarSel <= PlotVarActive))
            {
                return (PlotVarList[PlotVarSel - 1]);
            }
            return (null);
        }
        //*******************************************************************
        public static int GetPlotVarTraceCnt(int PlotVarSel)
        {
            // An unknown variable gives 0, so loops over its traces do not run.
            int TraceCnt = 0;
            //
            cPlotVarData PD = GetPlotVarItem(PlotVarSel);
            //
            if (PD != null)
            {
                TraceCnt = PD.TraceCount;
            }
            return (TraceCnt);
        }
        //*******************************************************************
        /// <summary>
        /// Trace selectors are 1-based. A trace number that was never added gives null.
        /// </summary>
        public static cTraceData GetPlotVarTraceItem(int PlotVarSel, int TraceSel)
        {
            cTraceData Node = null;
            //
            cPlotVarData PD = GetPlotVarItem(PlotVarSel);
            //
            if (PD != null)
            {
                if ((TraceSel > 0) && (TraceSel <= PD.TraceCount))
                {
                    Node = PD.TraceData[TraceSel - 1];
                }
            }
            return (Node);
        }
        //*******************************************************************
        public int GetPlotVarPointCnt(int PlotVarSel, int TraceSel)
        {
            // A missing variable or trace gives 0 points.
            int PntCnt = 0;
            //
            cTraceData Node = GetPlotVarTraceItem(PlotVarSel, TraceSel);
            //
            if (Node != null)
            {
                PntCnt = Node.NumPoints;
            }
            return (PntCnt);
        }
        //*******************************************************************
        /// <summary>
        /// Traces sent to the unit: reference lines at the end of the list are calculated here and
        /// are not sent.
        /// </summary>
        public int GetPlotXferTraceCnt(int PlotVarSel)
        {
            int TraceCnt = 0;
            //
            cPlotVarData PD = GetPlotVarItem(PlotVarSel);
            //
            if (PD != null)
            {
                TraceCnt = PD.TraceCount;
                // Only the trailing run of reference lines is removed. Flags false, false, true,
                // true give 2, while false, true, false give 3.
                while ((TraceCnt > 0) && PD.RefLine[TraceCnt - 1])
                {
                    TraceCnt--;
                }
            }
            return (TraceCnt);
        }
        //*******************************************************************
        /// <summary>
        /// Points of one trace as an x,y list in raw steps, for the plot tokens P&lt;n&gt;[trace]
        /// of the variable math.
        /// </summary>
        public static cXyList GetPlotTraceData(int PlotVarSel, int TraceSel)
        {
            cXyList XyList = new cXyList();
            //
            cTraceData Node = GetPlotVarTraceItem(PlotVarSel, TraceSel);
            //
            if (Node != null)
            {
                // Points are copied from 0 up to NumPoints. A missing trace returns the list as
                // constructed, with nothing copied.
                for (int n = 0; n < Node.NumPoints; n++)
                {
                    XyList.xData[n] = Node.GetX(n);
                    XyList.yData[n] = Node.GetY(n);
                }
                XyList.XyCount = Node.NumPoints;
            }
            return (XyList);
        }
        //*******************************************************************
        /// <summary>
        /// Copies the points of one plot screen trace into the plot variable. TraceSel is
        /// 1-based, as for the other plot variable calls.
        /// </summary>
        public static void PlotDataToPlotVar(int PlotVarSel, cPlotData PlotData, int TraceSel)
        {
            cTraceData Node = GetPlotVarTraceItem(PlotVarSel, TraceSel);
            //
            if (Node != null)
            {
                // Screen trace index TraceSel - 1 matches variable trace TraceSel, the same
                // mapping LoadPlotScreen uses.
                cTraceData Src = PlotData.TraceData[TraceSel - 1];
                int PntCnt = Src.NumPoints;
                //
                Node.ClearTrace();
                for (int n = 0; n < PntCnt; n++)
                {
                    Node.SetDataPt(n, Src.GetX(n), Src.GetY(n));
                }
            }
        }
        #endregion

        #region Grid Variables
        //*******************************************************************
        /// <summary>
        /// Returns the stored grid text of G&lt;n&gt;, or "" when it is not defined.
        /// </summary>
        public static string GetGridVar(int GridSel)
        {
            if ((GridSel > 0) && (GridSel <= GridVarActive))
            {
                return GridVarList[GridSel - 1].strData;
            }
            return "";
        }
        //*******************************************************************
        /// <summary>
        /// Stores the text of grid G&lt;n&gt;, creating every slot up to it as the table and
        /// plot variables do. Only G1 to G99 are accepted.
        /// </summary>
        public void SaveGridVar(int GridSel, string strText)
        {
            // The limit of 99 is fixed here. Defining G5 while two are active creates G3 to G5,
            // and other entries keep their text.
            if ((GridSel > 0) && (GridSel < 100))
            {
                while (GridVarActive < GridSel)
                {
                    GridVarList[GridVarActive] = new cGridVarData();
                    GridVarActive++;
                }
                GridVarList[GridSel - 1].strData = strText;
            }
            else
            {
                ShowErrorMsg("Grid Variable G" + GridSel.ToString() + " is out of range");
            }
        }
        #endregion

        #region Custom Colors
        //*******************************************************************
        /// <summary>
        /// The custom colours of the colour dialogs, shared by the plots and the gauges.
        /// </summary>
        public static int[] GetCustomColors()
        {
            // A copy is returned, so a colour dialog's changes reach the shared list only through
            // PutCustomColors.
            int[] Colors = new int[CustomColorCount];
            for (int i = 0; i < CustomColorCount; i++)
            {
                Colors[i] = CustomColorList[i];
            }
            return Colors;
        }
        //*******************************************************************
        public static void PutCustomColors(int[] Colors)
        {
            // The whole list is replaced, and the count becomes the length of Colors.
            CustomColorCount = 0;
            for (int i = 0; i < Colors.Length; i++)
            {
                CustomColorList[CustomColorCount++] = Colors[i];
            }
        }
        //*******************************************************************
        /// <summary>
        /// Reads "CustomColors=c1,c2,..." from the view ini; empty entries are skipped.
        /// </summary>
        private void DecodeCustomColors(string Buff)
        {
            String[] ColorList = Buff.Split(',');

            CustomColorCount = 0;
            foreach (string strColor in ColorList)
            {
                // The trailing comma written by EncodeCustomColors leaves an empty last entry that
                // is skipped here; for example, "255,65280," gives two colours.
                if (strColor != "")
                {
                    CustomColorList[CustomColorCount++] = StrToInt32(strColor);
                }
            }
        }
        //*******************************************************************
        private string EncodeCustomColors()
        {
            string strColors = "";
            for (int i = 0; i < CustomColorCount; i++)
            {
                // Every value is followed by a comma, and the result is "" when there are no
                // colours.
                strColors += CustomColorList[i].ToString() + ",";
            }
            return strColors;
        }
        #endregion

        #region Class cPlotScreen
        public partial class cPlotScreen : Panel
        {
            /// <summary>
            /// Column 1 of an imported row: a push button that shows pressed while its file loads.
            /// </summary>
            private void DrawButtonBox(DataGridViewCellPaintingEventArgs e)
            {
                // The background is painted first, and Handled stops the grid from drawing the
                // cell itself.
                e.PaintBackground(e.ClipBounds, true);
                //
                Rectangle Box = e.CellBounds;
                // This leaves a 2-pixel margin inside the cell.
                Box.Inflate(-2, -2);
                ButtonState State = ButtonState.Normal;
                if (GetRadioButtonData(e.RowIndex))
                {
                    State = ButtonState.Pushed;
                }
                ControlPaint.DrawButton(e.Graphics, Box, State);
                e.Handled = true;
            }

            /// <summary>
            /// Column 1: the trace select. It looks inactive without access or when read-only.
            /// </summary>
            private void DrawRadioButton(DataGridViewCellPaintingEventArgs e, bool Access)
            {
                e.PaintBackground(e.ClipBounds, true);
                //
                int Size = 13;
                // The 13-pixel box is centred; in a 60 by 22 cell it sits 23 pixels right and 4
                // down.
                Rectangle Box = new Rectangle(e.CellBounds.X + (e.CellBounds.Width - Size) / 2,
                                              e.CellBounds.Y + (e.CellBounds.Height - Size) / 2, Size, Size);
                ButtonState State = ButtonState.Normal;
                if (GetRadioButtonData(e.RowIndex))
                {
                    State |= ButtonState.Checked;
                }
                // The inactive look keeps the checked mark, so a read-only selection still shows.
                if ((!Access) || GetRadioButtonReadOnly(e.RowIndex))
                {
                    State |= ButtonState.Inactive;
                }
                ControlPaint.DrawRadioButton(e.Graphics, Box, State);
                e.Handled = true;
            }

            /// <summary>
            /// Column 2: trace visible. It looks inactive without access or when read-only.
            /// </summary>
            private void DrawCheckBox(DataGridViewCellPaintingEventArgs e, bool Access)
            {
                e.PaintBackground(e.ClipBounds, true);
                //
                int Size = 13;
                Rectangle Box = new Rectangle(e.CellBounds.X + (e.CellBounds.Width - Size) / 2,
                                              e.CellBounds.Y + (e.CellBounds.Height - Size) / 2, Size, Size);
                ButtonState State = ButtonState.Normal;
                if (GetCheckBoxData(e.RowIndex))
                {
                    State |= ButtonState.Checked;
                }
                if ((!Access) || GetCheckBoxReadOnly(e.RowIndex))
                {
                    State |= ButtonState.Inactive;
                }
                ControlPaint.DrawCheckBox(e.Graphics, Box, State);
                e.Handled = true;
            }

            /// <summary>
            /// Column 3: a box filled with the trace colour, kept as the cell's fore colour. Without
            /// access only a gray empty box is drawn.
            /// </summary>
            private void DrawColorBox(DataGridViewCellPaintingEventArgs e, bool Access)
            {
                e.PaintBackground(e.ClipBounds, true);
                //
                Rectangle Box = e.CellBounds;
                // The box is shrunk one more pixel because DrawRectangle covers width + 1 by
                // height + 1 pixels, which keeps the outline inside the cell.
                Box.Inflate(-4, -4);
                Box.Width -= 1;
                Box.Height -= 1;
                if (Access)
                {
                    SolidBrush ColorBrush = new SolidBrush(e.CellStyle.ForeColor);
                    e.Graphics.FillRectangle(ColorBrush, Box);
                    // The brush is disposed once the fill is done.
                    ColorBrush.Dispose();
                    e.Graphics.DrawRectangle(Pens.Black, Box);
                }
                else
                {
                    e.Graphics.DrawRectangle(Pens.Gray, Box);
                }
                e.Handled = true;
            }
        }
        #endregion
    }
}
