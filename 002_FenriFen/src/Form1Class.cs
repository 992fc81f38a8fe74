/*
 * Moves plot data between a trace store (PlotData), a drawing control (plotControl) and two grids:
 * a point table (PlotTableView) and a trace list (PlotTraceView). Grid settings come from a comma
 * list. Trace points can be loaded from CSV files or hex strings, and sent back out as hex. The
 * typical order is LoadGridVar then LoadGridData, and LoadPlotVar then LoadPlotData, which copies
 * PlotData into the control and refreshes the table. Trace list clicks and painting keep the
 * radio, check box and colour columns in step with PlotData. Two yellow editor controls, a combo
 * and a text box, raise EditEvent when editing ends and handle arrow keys and typed characters
 * themselves.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace FenriFen
{
    #region Class cPlotScreen

    public partial class Form1
    {
        public partial class cPlotScreen : Panel
        {
            /// <summary>
            /// Splits the grid string for PlotGridSel at commas and assigns the fields in order, so
            /// a short list leaves the later fields unchanged. For example, "0,0,100,50" sets only
            /// the four step limits, and data-per-step, steps-per-grid and MaxPoints keep their old
            /// values. Fields 5 and 6 are parsed with StrUsToDouble and the rest with StrToInt32.
            /// Nothing changes when PlotGridSel is 0 or below.
            /// </summary>
            public void LoadGridVar()
            {
                if (PlotGridSel > 0)
                {
                    string strList = GetGridVar(PlotGridSel);
                    string[] strData = strList.Split(',');
                    if (strData.Length >= 1)
                    {
                        xStepMin = StrToInt32(strData[0]);
                    }
                    if (strData.Length >= 2)
                    {
                        yStepMin = StrToInt32(strData[1]);
                    }
                    if (strData.Length >= 3)
                    {
                        xStepMax = StrToInt32(strData[2]);
                    }
                    if (strData.Length >= 4)
                    {
                        yStepMax = StrToInt32(strData[3]);
                    }
                    if (strData.Length >= 5)
                    {
                        xDataPerStep = StrUsToDouble(strData[4]);
                    }
                    if (strData.Length >= 6)
                    {
                        yDataPerStep = StrUsToDouble(strData[5]);
                    }
                    if (strData.Length >= 7)
                    {
                        xStepsPerGrid = StrToInt32(strData[6]);
                    }
                    if (strData.Length >= 8)
                    {
                        yStepsPerGrid = StrToInt32(strData[7]);
                    }
                    if (strData.Length >= 9)
                    {
                        MaxPoints = StrToInt32(strData[8]);
                    }
                }
            }

            /// <summary>
            /// Pushes the grid fields filled by LoadGridVar into plotControl, so call it after
            /// LoadGridVar for the control to see new values.
            /// </summary>
            public void LoadGridData()
            {
                plotControl.xStepMin = xStepMin;
                plotControl.yStepMin = yStepMin;
                plotControl.xStepMax = xStepMax;
                plotControl.yStepMax = yStepMax;
                plotControl.xDataPerStep = xDataPerStep;
                plotControl.yDataPerStep = yDataPerStep;
                plotControl.xStepsPerGrid = xStepsPerGrid;
                plotControl.yStepsPerGrid = yStepsPerGrid;
                plotControl.MaxPoints = MaxPoints;
            }

            /// <summary>
            /// Trace numbers in the plot variable run from 1 to cnt, and each one activates
            /// PlotData slot n-1 with its name and enable selection. Nothing happens when
            /// PlotVarSel is 0 or below or the plot variable is not found.
            /// </summary>
            public void LoadPlotVar()
            {
                if (PlotVarSel > 0)
                {
                    cPlotVarData Node;
                    Node = GetPlotVarItem(PlotVarSel);
                    if (Node != null)
                    {
                        string strData;
                        int cnt = GetPlotVarTraceCnt(PlotVarSel);
                        for (int n = 1; n <= cnt; n++)
                        {
                            strData = Node.GetPlotVarTraceName(n);
                            int TableDataSel = Node.GetPlotVarEnableSel(n);
                            PlotData.ActivateTrace(strData, n - 1, TableDataSel, PlotVarSel);
                        }
                    }
                }
            }

            public void LoadPlotData()
            {
                cPlotVarData Node;
                Node = GetPlotVarItem(PlotVarSel);

                // All 32 control slots are switched off first, so a slot at or beyond
                // PlotData.TraceCount cannot stay visible from an earlier load.
                plotControl.NumPlots = 32;
                for (int n = 0; n < plotControl.NumPlots; n++)
                {
                    plotControl.TraceOn[n] = false;
                }

                for (int n = 0; n < PlotData.TraceCount; n++)
                {
                    bool xLock;
                    // A trace is locked when the screen-wide Lock is set or when its plot variable
                    // marks it as a reference line. Without a plot-variable node only Lock counts.
                    if (Node != null)
                    {
                        xLock = Lock | Node.RefLine[n];
                    }
                    else
                    {
                        xLock = Lock;
                    }
                    int Cnt = PlotData.TraceData[n].NumPoints;
                    for (int m = 0; m < Cnt; m++)
                    {
                        int x = PlotData.TraceData[n].GetX(m);
                        int y = PlotData.TraceData[n].GetY(m);
                        plotControl.TraceList[n].SetX(x, m);
                        plotControl.TraceList[n].SetY(y, m);
                    }
                    plotControl.TraceLock[n] = xLock;
                    plotControl.TraceOn[n] = PlotData.TraceOn[n];
                    plotControl.TraceColor[n] = PlotData.TraceColor[n];
                    // The point count is set after the copy loop, so it matches the Cnt points
                    // just written.
                    plotControl.TraceList[n].SetPntCount(Cnt);
                }

                plotControl.LoadUnits(xUnitSel, yUnitSel, xGridUnitSel, yGridUnitSel, xMonSel);
                plotControl.LoadLimits(xLimitSel, yLimitSel);

                LoadPlotTableData();
            }

            /// <summary>
            /// Shows the selected trace's points in the table, plus one blank row at the end. The
            /// row count is brought to PntCnt+1, so 3 points give 4 rows: rows 0 to 2 are filled
            /// and row 3 is blanked.
            /// </summary>
            public void LoadPlotTableData()
            {
                int TraceSel = plotControl.TraceSelect;

                PlotTableView.View.Lock = plotControl.TraceLock[TraceSel];

                int PntCnt = PlotData.GetPntCnt(TraceSel);
                // The clamp is written back into PlotData, so points beyond MaxPoints are dropped
                // from the trace, not only hidden from the table.
                if (PntCnt > MaxPoints)
                {
                    PntCnt = MaxPoints;
                    PlotData.SetPntCnt(TraceSel, MaxPoints);
                }
                // Too many rows are cut by setting RowCount. Too few are added one at a time until
                // the count reaches PntCnt+1.
                if (PlotTableView.View.RowCount > PntCnt + 1)
                {
                    PlotTableView.View.RowCount = PntCnt + 1;
                }
                while (PlotTableView.View.RowCount < PntCnt + 1)
                {
                    PlotTableView.View.Rows.Add(1);
                }
                for (int n = 0; n < PntCnt; n++)
                {
                    double x, y;
                    x = ForwardMath(PlotData.TraceData[TraceSel].GetX(n), xUnitSel, xLimitSel);
                    y = ForwardMath(PlotData.TraceData[TraceSel].GetY(n), yUnitSel, yLimitSel);
                    // These table strings use the current culture, while GetPlotTextX and
                    // GetPlotTextY format with CultureUs.
                    PlotTableView.View.Rows[n].Cells[0].Value = x.ToString(GetFmtStr(xUnitSel, xLimitSel));
                    PlotTableView.View.Rows[n].Cells[1].Value = y.ToString(GetFmtStr(yUnitSel, yLimitSel));
                }
                int cnt = PlotTableView.View.RowCount;
                if (cnt > 0)
                {
                    // Empties the row at index PntCnt, the one after the last point, so stale text
                    // from a longer trace does not stay there.
                    if (cnt > PntCnt)
                    {
                        object[] Item = { "", "" };
                        PlotTableView.View.Rows[PntCnt].SetValues(Item);
                    }
                }
                PlotTableView.View.Invalidate();
            }

            /// <summary>
            /// Returns the x value of 1-based point PointSel in a plot-variable trace, converted by
            /// ForwardMath with the screen's x unit and limit and formatted with CultureUs.
            /// PointSel 1 reads GetX(0). The result is empty when the trace is not found or
            /// PointSel lies outside 1 to NumPoints.
            /// </summary>
            public string GetPlotTextX(int PlotSel, int TraceSel, int PointSel)
            {
                string strData = "";

                cTraceData Node;
                Node = GetPlotVarTraceItem(PlotSel, TraceSel);
                if (Node != null)
                {
                    int PntCnt = Node.NumPoints;
                    if ((PointSel > 0) && (PointSel <= PntCnt))
                    {
                        int xi = Node.GetX(PointSel - 1);
                        strData = ForwardMath(xi, xUnitSel, xLimitSel).ToString(GetFmtStr(xUnitSel, xLimitSel), CultureUs);
                    }
                }
                return strData;
            }

            /// <summary>
            /// Counterpart of GetPlotTextX for y. It uses the same 1-based point rule and returns
            /// an empty string on a missing trace or a bad index.
            /// </summary>
            public string GetPlotTextY(int PlotSel, int TraceSel, int PointSel)
            {
                string strData = "";

                cTraceData Node;
                Node = GetPlotVarTraceItem(PlotSel, TraceSel);
                if (Node != null)
                {
                    int PntCnt = Node.NumPoints;
                    if ((PointSel > 0) && (PointSel <= PntCnt))
                    {
                        int yi = Node.GetY(PointSel - 1);
                        strData = ForwardMath(yi, yUnitSel, yLimitSel).ToString(GetFmtStr(yUnitSel, yLimitSel), CultureUs);
                    }
                }
                return strData;
            }

            /// <summary>
            /// Rebuilds one trace-list row per PlotData trace. The name is blank when the trace's
            /// enable entry is not active, and such traces are forced off. Existing rows are
            /// overwritten and missing ones appended; rows beyond TraceCount are left as they are.
            /// Afterwards trace 0 becomes the selected trace.
            /// </summary>
            public void LoadTraceNames()
            {
                for (int n = 0; n < PlotData.TraceCount; n++)
                {
                    int CfgSel = PlotData.EnableList[n];
                    bool ListAccess = GetEnableActive(CfgSel);

                    string strTxt = "";
                    if (ListAccess == false)
                    {
                        PlotData.TraceOn[n] = false;
                    }
                    if (ListAccess)
                    {
                        strTxt = PlotData.DataName[n];
                    }
                    object[] Item ={ strTxt, false, PlotData.TraceOn[n] };
                    if (PlotTraceView.View.RowCount > n)
                    {
                        PlotTraceView.View.Rows[n].SetValues(Item);
                    }
                    else
                    {
                        PlotTraceView.View.Rows.Add(Item);
                    }
                    PlotTraceView.View.EnableSel[n] = PlotData.EnableList[n];
                    // The radio and check box are cleared first. TraceEnable then sets TraceOn and
                    // the check box from ListAccess, so each accessible trace ends switched on
                    // unless it is an imported trace with a grayed check box.
                    SetRadioButtonData(n, false);
                    SetCheckBoxData(n, false);
                    TraceEnable(n, ListAccess);
                    bool RefLine = false;
                    cPlotVarData Node;
                    // The reference-line flag is read from the plot variable that owns the trace
                    // (DataPlotVar[n]), indexed by slot n. A reference line's name is drawn gray.
                    Node = GetPlotVarItem(PlotData.DataPlotVar[n]);
                    if (Node != null)
                    {
                        RefLine = Node.RefLine[n];
                    }
                    if (RefLine)
                    {
                        PlotTraceView.View.Rows[n].Cells[0].Style.ForeColor = Color.Gray;
                    }
                }
                // Trace 0 is switched on, its radio is marked, and it becomes the control's
                // selected trace. The view is then repainted.
                TraceEnable(0, true);
                SetRadioButtonData(0, true);
                plotControl.TraceSelect = 0;
                PlotTraceView.Invalidate();
            }

            /// <summary>
            /// Copies every trace colour into the control and into the colour column of the trace
            /// list.
            /// </summary>
            public void LoadTraceColors()
            {
                for (int n = 0; n < PlotData.TraceCount; n++)
                {
                    Color Clr = PlotData.TraceColor[n];
                    plotControl.TraceColor[n] = Clr;
                    SetTraceViewColor(n, Clr);
                }
            }

            /// <summary>
            /// Colours the text of column 3 only for an existing trace whose display enable is
            /// active. Otherwise the cell keeps its colour.
            /// </summary>
            public void SetTraceViewColor(int trace, Color TraceColor)
            {
                if (trace < PlotData.TraceCount)
                {
                    int DisplaySel = PlotData.EnableList[trace];
                    bool ListAccess = GetDisplayEnable(DisplaySel);
                    if (ListAccess)
                    {
                        PlotTraceView.View[3, trace].Style.ForeColor = TraceColor;
                    }
                }
            }

            /// <summary>
            /// Writes the control's points for one trace back into PlotData, with its point count,
            /// and sets EditDirty. HexPlotData and plotControl_PlotEvent call this first, so any
            /// edits made in the control reach PlotData before it is read.
            /// </summary>
            public void CopyCtlToClass(int trace)
            {
                int Cnt = plotControl.TraceList[trace].NumPoints;
                for (int n = 0; n < Cnt; n++)
                {
                    int x = plotControl.TraceList[trace].GetX(n);
                    int y = plotControl.TraceList[trace].GetY(n);
                    PlotData.TraceData[trace].SetX(x, n);
                    PlotData.TraceData[trace].SetY(y, n);
                }
                PlotData.TraceData[trace].NumPoints = Cnt;
                EditDirty = true;
            }

            /// <summary>
            /// Parses a hex string of alternating x and y fields into PlotData. yRow picks the
            /// trace and xCol the first point; both are 1-based and clamped to 0. Field widths in
            /// characters come from GetUnitsByteCnt. With 4-character fields, 20 characters give
            /// two full pairs, then the last 4 are read as an x with no y, the loop breaks, and the
            /// trace ends with 2 points.
            /// </summary>
            public void LoadXferData(int xCol, int yRow, string strData)
            {
                int x;
                int y;

                int r = yRow - 1;
                if (r < 0)
                {
                    r = 0;
                }
                int c = xCol - 1;
                if (c < 0)
                {
                    c = 0;
                }
                int xBytes = GetUnitsByteCnt(xUnitSel, xLimitSel);
                int yBytes = GetUnitsByteCnt(yUnitSel, yLimitSel);

                while (strData.Length >= xBytes)
                {
                    x = (int)HexToSigned(strData, xUnitSel, xLimitSel);
                    strData = strData.Substring(xBytes);
                    if (strData.Length >= yBytes)
                    {
                        y = (int)HexToSigned(strData, yUnitSel, yLimitSel);
                        strData = strData.Substring(yBytes);
                        PlotData.SetPlotDataPt(r, c, x, y);
                        c++;
                    }
                    else
                    {
                        break;
                    }
                }
                // The point count becomes one past the last point written, so points that were
                // stored after it are cut off.
                PlotData.SetPntCnt(r, c);

                LoadPlotData();
            }

            /// <summary>
            /// Syncs the control into PlotData for this trace, then encodes at most 4 points
            /// starting at index pnt as x and y hex fields back to back. With pnt 6 and 8 points,
            /// only points 6 and 7 are sent. The result is empty when pnt is at or past the point
            /// count.
            /// </summary>
            public string HexPlotData(int trace, int pnt)
            {
                int CharCnt = 0;
                string strData = "";
                CopyCtlToClass(trace);
                int xBytes = GetUnitsByteCnt(xUnitSel, xLimitSel);
                int yBytes = GetUnitsByteCnt(yUnitSel, yLimitSel);

                int Cnt = PlotData.GetPntCnt(trace);

                for (int n = pnt; (n < Cnt) && (CharCnt < 4); n++, CharCnt++)
                {
                    int x = PlotData.TraceData[trace].GetX(n);
                    int y = PlotData.TraceData[trace].GetY(n);

                    strData = strData + FormatHex(x, xBytes) + FormatHex(y, yBytes);
                }
                return strData;
            }

            /// <summary>
            /// When import is on (ImportSel &gt; 0), appends a placeholder trace named "Load trace
            /// from file" after the last trace. It does so only if there is room below MaxTraces
            /// and the last trace is not already that placeholder, so at most one sits at the end.
            /// With no traces, LastTrace is clamped to 0 and slot 0's name is checked.
            /// </summary>
            public void AddPromptTrace()
            {
                if (ImportSel > 0)
                {
                    int NewTrace = PlotData.TraceCount;
                    int LastTrace = NewTrace - 1;
                    if (LastTrace < 0)
                    {
                        LastTrace = 0;
                    }
                    if ((NewTrace < MaxTraces) && (PlotData.DataName[LastTrace] != "Load trace from file"))
                    {
                        PlotData.ActivateTrace("Load trace from file", NewTrace, 0, 0);
                        // The row is created by LoadTraceNames. The flags set afterwards mark the
                        // slot as imported, switch it off and gray its check box.
                        LoadTraceNames();
                        PlotData.ImportedCsv[NewTrace] = true;
                        PlotData.TraceOn[NewTrace] = false;
                        SetCheckBoxData(NewTrace, false);
                        SetCheckBoxReadOnly(NewTrace, true);
                    }
                }
            }

            /// <summary>
            /// Imports a CSV file into trace TraceSel, but only when that slot is flagged as
            /// imported. An empty fn opens a file dialog filtered to csv. A first line starting
            /// with "Plot" selects the sectioned format; any other first line is read as plain x,y
            /// rows. Unless a range error was flagged, the trace is then switched on, a new
            /// placeholder is appended, and every view is reloaded.
            /// </summary>
            private void LoadFileTrace(int TraceSel, string fn)
            {
                bool Err = false;

                string strValue = "";
                string strMin = "";
                string strMax = "";
                string strTxt = "";

                if (PlotData.ImportedCsv[TraceSel])
                {
                    string filename;
                    int n = 0;
                    int xi, yi;
                    const string strFilt = "csv files (*.csv)|*.csv";

                    if (fn == "")
                    {
                        filename = GetMyDocumentsFileName(strFilt);
                    }
                    else
                    {
                        filename = fn;
                    }

                    if ((filename.Length > 0) && (File.Exists(filename)))
                    {
                        try
                        {
                            using (StreamReader sr = File.OpenText(filename))
                            {
                                string s;
                                if ((s = sr.ReadLine()) != null)
                                {
                                    // The first line renames the trace to the file name without
                                    // extension and clears its points before any point is stored.
                                    string FileTitle = Path.GetFileNameWithoutExtension(filename);
                                    PlotData.ActivateTrace(FileTitle, TraceSel, 0, 0);
                                    PlotData.TraceData[TraceSel].ClearTrace();
                                }

                                // Range limits use the table columns' unit and limit settings
                                // (column 0 for x, column 1 for y). The "Plot" branch converts
                                // values with the screen's xUnitSel and yUnitSel.
                                int xUnitMode = PlotTableView.View.ViewUnitSel[0];
                                int xLimitMode = PlotTableView.View.ViewLimitSel[0];
                                int xMin = GetUnitsMin(xUnitMode, xLimitMode);
                                int xMax = GetUnitsMax(xUnitMode, xLimitMode);
                                
                                int yUnitMode = PlotTableView.View.ViewUnitSel[1];
                                int yLimitMode = PlotTableView.View.ViewLimitSel[1];
                                int yMin = GetUnitsMin(yUnitMode, yLimitMode);
                                int yMax = GetUnitsMax(yUnitMode, yLimitMode);

                                if (s.StartsWith("Plot"))
                                {
                                    int PlotBgn = 0;
                                    int NmrCnt = 0;
                                    int NmrBgn = 0;
                                    int LineCnt = 0;
                                    char[] Sep;
                                    int LineNmr;
                                    double fx, fy;
                                    string[] strData;
                                    while ((s = sr.ReadLine()) != null)
                                    {
                                        LineCnt++;
                                        Sep = new char[1];
                                        Sep[0] = ',';
                                        strData = s.Split(Sep);

                                        if (strData[0].Length > 0)
                                        {
                                            PlotBgn = 0;
                                        }

                                        if (strData[0] == "Data")
                                        {
                                            PlotBgn = LineCnt;
                                        }

                                        if ((PlotBgn > 0) && (LineCnt > PlotBgn))
                                        {
                                            if (strData[1].Length > 0)
                                            {
                                                NmrBgn = LineCnt;
                                                NmrCnt++;
                                            }
                                            if ((NmrCnt == 1) && (LineCnt > NmrBgn))
                                            {
                                                LineNmr = LineCnt - NmrBgn;
                                                fx = StrUsToDouble(strData[2]);
                                                fy = StrUsToDouble(strData[3]);
                                                xi = ReverseMath(fx, xUnitSel, xLimitSel);
                                                yi = ReverseMath(fy, yUnitSel, yLimitSel);
                                                // An out-of-range x or y shows a message and stops
                                                // the whole import. Err suppresses the view refresh
                                                // below, and points stored before the bad row stay
                                                // in PlotData.
                                                if ((xi < xMin) || (xi > xMax))
                                                {
                                                    strMin = ForwardMath(xMin, xUnitSel, xLimitSel).ToString(GetFmtStr(xUnitSel, xLimitSel));
                                                    strMax = ForwardMath(xMax, xUnitSel, xLimitSel).ToString(GetFmtStr(xUnitSel, xLimitSel));
                                                    strValue = fx.ToString(GetFmtStr(xUnitSel, xLimitSel));
                                                    strTxt = "File import: x value out of range" +
                                                        "\nTrace " + TraceSel.ToString() +
                                                        ", Point " + LineNmr.ToString() +
                                                        "\nRange " + strMin + " to " + strMax +
                                                        "\nImport value " + strValue;
                                                    ShowImportError(strTxt, false);
                                                    Err = true;
                                                    break;
                                                }
                                                else if ((yi < yMin) || (yi > yMax))
                                                {
                                                    strMin = ForwardMath(yMin, yUnitSel, yLimitSel).ToString(GetFmtStr(yUnitSel, yLimitSel));
                                                    strMax = ForwardMath(yMax, yUnitSel, yLimitSel).ToString(GetFmtStr(yUnitSel, yLimitSel));
                                                    strValue = fy.ToString(GetFmtStr(yUnitSel, yLimitSel));
                                                    strTxt = "File import: y value out of range" +
                                                        "\nTrace " + TraceSel.ToString() +
                                                        ", Point " + LineNmr.ToString() +
                                                        "\nRange " + strMin + " to " + strMax +
                                                        "\nImport value " + strValue;
                                                    ShowImportError(strTxt, false);
                                                    Err = true;
                                                    break;
                                                }
                                                // LineNmr counts from 1 after the group header, so
                                                // it is stored at index LineNmr-1.
                                                PlotData.SetPlotDataPt(TraceSel, LineNmr - 1, xi, yi);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The first line, already read, is a point too.
                                    do
                                    {
                                        char[] Sep;
                                        Sep = new char[1];
                                        Sep[0] = ',';
                                        string[] strData = s.Split(Sep);
                                        // Rows with fewer than two fields are skipped. A row whose
                                        // converted x is outside the range is skipped without a
                                        // message, and y is not range-checked. n counts only kept
                                        // points, so they are stored without gaps.
                                        if (strData.Length >= 2)
                                        {
                                            int x, y;
                                            x = PlotStrToData(strData[0].Trim(), 0);
                                            if ((x >= xMin) && (x <= xMax))
                                            {
                                                y = PlotStrToData(strData[1].Trim(), 1);
                                                PlotData.SetPlotDataPt(TraceSel, n, x, y);
                                                n++;
                                            }
                                        }
                                    } while ((s = sr.ReadLine()) != null);
                                }
                            }
                        }
                        catch (Exception Ex)
                        {
                            // Let the user know what went wrong.
                            ShowCatchMsg("Msg021.  " + Ex.Message);
                        }

                        // The control trace is cleared so that LoadPlotData refills it from
                        // PlotData. The check box is made editable and set, and AddPromptTrace
                        // appends the next placeholder.
                        if (!Err)
                        {
                            plotControl.TraceList[TraceSel].ClearTrace();
                            PlotData.ImportedCsv[TraceSel] = true;
                            SetCheckBoxReadOnly(TraceSel, false);
                            PlotData.TraceOn[TraceSel] = true;
                            SetCheckBoxData(TraceSel, true);
                            AddPromptTrace();
                            LoadTraceNames();
                            LoadTraceColors();
                            LoadPlotData();
                            PlotTraceView.Invalidate();
                        }
                    }
                }
            }

            /// <summary>
            /// A read-only state is stored only as a gray text colour in the cell style, with White
            /// meaning editable. GetRadioButtonReadOnly and GetCheckBoxReadOnly compare against
            /// Color.Gray. Column 1 holds the radio button.
            /// </summary>
            private void SetRadioButtonReadOnly(int row, bool ReadOnly)
            {
                Color Clr = Color.White;
                if (ReadOnly)
                {
                    Clr = Color.Gray;
                }
                PlotTraceView.View[1, row].Style.ForeColor = Clr;
            }

            private bool GetRadioButtonReadOnly(int row)
            {
                bool ReadOnly = PlotTraceView.View[1, row].Style.ForeColor == Color.Gray;
                return ReadOnly;
            }

            private void SetRadioButtonData(int row, bool Data)
            {
                PlotTraceView.View[1, row].Value = Data;
            }

            private bool GetRadioButtonData(int row)
            {
                // The cell value is cast straight to bool, so the cell must have been given a bool
                // by SetRadioButtonData or LoadTraceNames first.
                bool Data = (bool)PlotTraceView.View[1, row].Value;
                return Data;
            }

            /// <summary>
            /// Same gray-colour flag as the radio button, but on column 2, the check box column.
            /// </summary>
            private void SetCheckBoxReadOnly(int row, bool ReadOnly)
            {
                Color Clr = Color.White;
                if (ReadOnly)
                {
                    Clr = Color.Gray;
                }
                PlotTraceView.View[2, row].Style.ForeColor = Clr;
            }

            private bool GetCheckBoxReadOnly(int row)
            {
                bool ReadOnly = PlotTraceView.View[2, row].Style.ForeColor == Color.Gray;
                return ReadOnly;
            }

            /// <summary>
            /// Rows outside the grid are ignored, so callers may pass a trace index that has no row
            /// yet.
            /// </summary>
            private void SetCheckBoxData(int row, bool Data)
            {
                if ((row >= 0) && (row < PlotTraceView.View.RowCount))
                {
                    PlotTraceView.View[2, row].Value = Data;
                }
            }

            private bool GetCheckBoxData(int row)
            {
                bool Data = (bool)PlotTraceView.View[2, row].Value;
                return Data;
            }

            /// <summary>
            /// Parses text with StrThemToDouble and converts it to a raw value using the unit and
            /// limit of table column col: 0 for x, 1 for y.
            /// </summary>
            private int PlotStrToData(string strData, int col)
            {
                int Mode = PlotTableView.View.ViewUnitSel[col];
                int LimitSel = PlotTableView.View.ViewLimitSel[col];
                double f = StrThemToDouble(strData);
                int Data = ReverseMath(f, Mode, LimitSel);
                return Data;
            }

            /// <summary>
            /// Copies the selected trace from the control into PlotData, refreshes the table, and
            /// stores the trace in the plot variable, where trace numbers are 1-based, hence
            /// TraceSel + 1. EditXfer is set only when a transfer is asked for and the live
            /// connection is Ready.
            /// </summary>
            private void plotControl_PlotEvent(bool PlotXfer)
            {
                int TraceSel = plotControl.TraceSelect;
                CopyCtlToClass(TraceSel);
                LoadPlotTableData();
                PlotDataToPlotVar(PlotVarSel, PlotData, TraceSel + 1);
                if (PlotXfer && (LiveConnectState == ConnectState.Ready))
                {
                    EditXfer = true;
                }
            }

            /// <summary>
            /// Clicks are ignored on rows whose display enable is off. Header clicks (row -1) skip
            /// that test and count as allowed. Column 1 selects a trace or, on an imported row,
            /// starts a file import. Column 2 toggles one trace, or all traces from the header.
            /// Column 3 picks a colour.
            /// </summary>
            private void PlotTraceView_CellClick(object sender, DataGridViewCellEventArgs e)
            {
                bool Access = true;
                int n;
                bool ReadOnly = false;
                bool Data = false;
                int Rows = PlotTraceView.View.RowCount;
                int col = e.ColumnIndex;
                int row = e.RowIndex;

                if ((row >= 0) && (row < Rows))
                {
                    int DisplaySel = PlotData.EnableList[row];
                    Access = GetDisplayEnable(DisplaySel);
                }

                if (Access)
                {

                    if ((col == 1) && (row >= 0))
                    {
                        // On an imported row, the radio is shown as set only while the file dialog
                        // and import run.
                        if (PlotData.ImportedCsv[row])
                        {
                            SetRadioButtonData(row, true);
                            LoadFileTrace(row, "");
                            SetRadioButtonData(row, false);
                        }
                        else
                        {
                            // Selecting clears the radios of all non-imported rows, then marks
                            // this one. A grayed radio blocks the selection.
                            ReadOnly = GetRadioButtonReadOnly(row);
                            if (!ReadOnly)
                            {
                                for (n = 0; n < Rows; n++)
                                {
                                    if (!PlotData.ImportedCsv[n])
                                    {
                                        SetRadioButtonData(n, false);
                                    }
                                }
                                SetRadioButtonData(row, true);
                                plotControl.TraceSelect = row;
                                plotControl_PlotEvent(true);
                                TraceEnable(row, true);
                                PlotTraceView.View.Invalidate();
                            }
                        }
                    }
                    if ((col == 2) && (row >= 0))
                    {
                        // TraceEnable may override the toggle: the selected non-imported trace
                        // stays on, and a grayed imported trace stays off.
                        Data = !GetCheckBoxData(row);
                        TraceEnable(row, Data);
                    }
                    // Header click on column 2 counts editable traces that are on. If more than
                    // one is on, all editable traces go off; otherwise all go on. With 3 editable
                    // traces, 2 on turns them all off and 1 on turns them all on.
                    if ((col == 2) && (row < 0))
                    {
                        int Cnt = 0;
                        for (n = 0; n < Rows; n++)
                        {
                            ReadOnly = GetCheckBoxReadOnly(n);
                            if (!ReadOnly && GetCheckBoxData(n))
                            {
                                Cnt++;
                            }
                        }
                        Data = true;
                        if (Cnt > 1)
                        {
                            Data = false;
                        }

                        for (n = 0; n < Rows; n++)
                        {
                            ReadOnly = GetCheckBoxReadOnly(n);
                            if (!ReadOnly)
                            {
                                PlotData.TraceOn[n] = Data;
                                SetCheckBoxData(n, Data);
                                TraceEnable(n, Data);
                            }
                        }
                    }
                    if ((col == 3) && (row >= 0))
                    {
                        // The chosen colour goes to PlotData, the control and the grid cell. The
                        // dialog's custom colours are kept, and ReqIniSave is raised. Cancel
                        // changes nothing but still repaints.
                        ColorDialog MyDialog = new ColorDialog();
                        MyDialog.CustomColors = GetCustomColors();
                        MyDialog.Color = plotControl.TraceColor[row];
                        if (MyDialog.ShowDialog(this) == DialogResult.OK)
                        {
                            PlotData.TraceColor[row] = MyDialog.Color;
                            plotControl.TraceColor[row] = MyDialog.Color;
                            PlotTraceView.View[3, row].Style.ForeColor = MyDialog.Color;
                            PutCustomColors(MyDialog.CustomColors);
                            ReqIniSave = true;
                        }
                        MyDialog.Dispose();

                        PlotTraceView.View.Invalidate();
                        plotControl.Invalidate();
                    }
                }
            }

            /// <summary>
            /// Sets a trace's on state in PlotData, the check box and the control, then repaints
            /// the control. An imported trace with a grayed check box, such as the placeholder, is
            /// forced off. The selected non-imported trace is forced on, so the trace being edited
            /// cannot be hidden.
            /// </summary>
            private void TraceEnable(int trace, bool request)
            {
                if (PlotData.ImportedCsv[trace])
                {
                    bool ReadOnly = GetCheckBoxReadOnly(trace);
                    if (ReadOnly)
                    {
                        request = false;
                    }
                }
                else
                {
                    if (plotControl.TraceSelect == trace)
                    {
                        request = true;
                    }
                }
                PlotData.TraceOn[trace] = request;
                SetCheckBoxData(trace, request);
                plotControl.TraceOn[trace] = PlotData.TraceOn[trace];
                plotControl.Invalidate();
            }

            /// <summary>
            /// Runs while painting. It grays the check box of the non-imported row whose radio is
            /// set and un-grays the other non-imported rows. The header click in column 2 relies on
            /// this gray state. Imported rows keep the gray state set during import.
            /// </summary>
            private void ReadOnlyCheckBox(DataGridViewCellPaintingEventArgs e)
            {
                if (!PlotData.ImportedCsv[e.RowIndex])
                {
                    bool ReadOnly = false;
                    if (GetRadioButtonData(e.RowIndex))
                    {
                        ReadOnly = true;
                    }
                    SetCheckBoxReadOnly(e.RowIndex, ReadOnly);
                }
            }

            /// <summary>
            /// Custom drawing for data rows in columns 1 to 3: a button box for imported rows and a
            /// radio button for the rest in column 1, a check box in column 2 and a colour box in
            /// column 3. The row's display enable is passed to each drawer. Header cells and column
            /// 0 are not drawn here.
            /// </summary>
            private void PlotTraceView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
            {
                if (e.RowIndex >= 0)
                {
                    int DisplaySel = PlotData.EnableList[e.RowIndex];
                    bool Access = GetDisplayEnable(DisplaySel);

                    switch (e.ColumnIndex)
                    {
                        case 1:
                            if (PlotData.ImportedCsv[e.RowIndex])
                            {
                                DrawButtonBox(e);
                            }
                            else
                            {
                                DrawRadioButton(e, Access);
                            }
                            break;
                        case 2:
                            ReadOnlyCheckBox(e);
                            DrawCheckBox(e, Access);
                            break;
                        case 3:
                            DrawColorBox(e, Access);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        #endregion

        #region Class cCopyData
        /// <summary>
        /// Holds one text value with its column and row, starting empty at 0,0.
        /// </summary>
        public class cCopyData
        {
            public string Value;
            public int Col;
            public int Row;

            public cCopyData()
            {
                Value = "";
                Col = 0;
                Row = 0;
            }
        }
        #endregion

        #region Class cEditCombo

        /// <summary>
        /// A yellow combo box that raises EditEvent both when its drop-down closes and when it
        /// loses focus.
        /// </summary>
        public class cEditCombo : ComboBox
        {
            public delegate void EditEventHandler();
            public event EditEventHandler EditEvent;
            public string OrigText = "";
            public int UnitSel;

            public cEditCombo()
                : base()
            {
                FormattingEnabled = true;
                BackColor = Color.Yellow;
                LostFocus += new EventHandler(EditCombo_LostFocus);
                DropDownClosed += new EventHandler(EditCombo_DropDownClosed);
            }

            void EditCombo_DropDownClosed(object sender, EventArgs e)
            {
                EditEvent();
            }

            void EditCombo_LostFocus(object sender, EventArgs e)
            {
                EditEvent();
            }

            /// <summary>
            /// Up and Down move the selection by one within the list and are consumed, so the
            /// default combo handling never sees them. Down from index -1 selects item 0 when the
            /// list has items, and Up at index 0 or -1 does nothing.
            /// </summary>
            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                if (keyData.Equals(Keys.Down))
                {
                    if (SelectedIndex < Items.Count - 1)
                    {
                        SelectedIndex += 1;
                    }
                    Invalidate();
                    return true;
                }
                else if (keyData.Equals(Keys.Up))
                {
                    if (SelectedIndex > 0)
                    {
                        SelectedIndex -= 1;
                    }
                    Invalidate();
                    return true;
                }
                else
                {
                    return base.ProcessCmdKey(ref msg, keyData);
                }
            }
         }
        #endregion

        #region Class cEditBox

        public partial class cEditBox : TextBox
        {
            public delegate void EditEventHandler();
            public event EditEventHandler EditEvent;
            public string OrigText = "";
            /// <summary>
            /// The raw integer that the text shows. UpDateEditBox keeps it within MinData to
            /// MaxData; TextToRaw sets it from the text without clamping.
            /// </summary>
            public int RawData;
            public int EditUnitSel;
            public int EditLimitSel;
            public int MinData;
            public int MaxData = 100;
            private bool PeriodFound = false;
            public cEditBox()
                : base()
            {
                BackColor = Color.Yellow;
                ShortcutsEnabled = false;
                LostFocus += new EventHandler(EditBox_LostFocus);
            }

            /// <summary>
            /// Steps RawData by ReqAdd, clamped to MinData to MaxData, and repeats until the
            /// formatted text differs from the current text or a limit is hit. If two neighbouring
            /// raw values format to the same text, one Up press therefore moves two raw steps. The
            /// new text is then shown.
            /// </summary>
            public void UpDateEditBox(int ReqAdd)
            {
                string rData = "";
                bool LimitErr;
                do
                {
                    LimitErr = false;
                    RawData = RawData + ReqAdd;
                    if (RawData < MinData)
                    {
                        RawData = MinData;
                        LimitErr = true;
                    }
                    if (RawData > MaxData)
                    {
                        RawData = MaxData;
                        LimitErr = true;
                    }
                    double f = ForwardMath(RawData, EditUnitSel, EditLimitSel);
                    rData = f.ToString(GetFmtStr(EditUnitSel, EditLimitSel));
                } while (!LimitErr && (Text == rData));
                Text = rData;
            }

            /// <summary>
            /// Parses the shown text with StrThemToDouble and converts it back to a raw value with
            /// ReverseMath for the current unit and limit.
            /// </summary>
            public void TextToRaw()
            {
                double f = StrThemToDouble(Text);
                RawData = ReverseMath(f, EditUnitSel, EditLimitSel);
            }

            private void EditBox_LostFocus(object sender, EventArgs e)
            {
                EditEvent();
            }

            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                // The first period goes to EditKeyPress and its key is swallowed. PeriodFound is
                // only ever set, so every later period goes through normal key handling.
                if (keyData.Equals(Keys.OemPeriod) || keyData.Equals(Keys.Decimal))
                {
                    if (!PeriodFound)
                    {
                        EditKeyPress('.');
                        PeriodFound = true;
                        return true;
                    }
                }
                // Up and Down step the value through UpDateEditBox. Left and Right drop the
                // selection and move the caret one place within the text. All four keys are
                // consumed.
                if (keyData.Equals(Keys.Up))
                {
                    UpDateEditBox(1);
                    return true;
                }
                if (keyData.Equals(Keys.Down))
                {
                    UpDateEditBox(-1);
                    return true;
                }
                if (keyData.Equals(Keys.Right))
                {
                    SelectionLength = 0;
                    if (SelectionStart < Text.Length)
                    {
                        SelectionStart += 1;
                    }
                    return true;
                }
                if (keyData.Equals(Keys.Left))
                {
                    SelectionLength = 0;
                    if (SelectionStart > 0)
                    {
                        SelectionStart -= 1;
                    }
                    return true;
                }
                return base.ProcessCmdKey(ref msg, keyData);
            }

            /// <summary>
            /// Every typed character is routed through EditKeyPress and marked handled, so the
            /// TextBox never inserts it itself.
            /// </summary>
            protected override void OnKeyPress(KeyPressEventArgs e)
            {
                EditKeyPress(e.KeyChar);
                e.Handled = true;
                base.OnKeyPress(e);
            }

            /// <summary>
            /// Rebuilds Text from the parts left and right of the selection, so every key replaces
            /// or removes the selection, even a rejected key. Digits are inserted, and '.' only if
            /// no period remains outside the selection. '+' or '-' always goes to the front: on
            /// "12.5" with the caret at 2, '-' gives "-12.5" with the caret at 1.
            /// </summary>
            public void EditKeyPress(char KeyChar)
            {
                string strLt = "";
                string strRt = "";
                bool Add = false;

                int posn = SelectionStart;
                strLt = Text.Substring(0, SelectionStart);
                strRt = Text.Substring(SelectionStart + SelectionLength);

                if ((KeyChar == '+') || (KeyChar == '-'))
                {
                    strRt = strLt + strRt;
                    strLt = "";
                    posn = 0;
                    Add = true;
                }
                // Backspace removes the character left of the caret; a selection alone is removed
                // below, because strLt already excludes the selected text.
                if ((KeyChar == (char)8) && (SelectionLength == 0))
                {
                    if (strLt.Length > 0)
                    {
                        strLt = strLt.Substring(0, strLt.Length - 1);
                    }
                    if (posn > 0)
                    {
                        posn--;
                    }
                }

                if ((KeyChar >= '0') && (KeyChar <= '9'))
                {
                    Add = true;
                }
                if ((KeyChar == '.') && !strLt.Contains(".") && !strRt.Contains("."))
                {
                    Add = true;
                }
                if (Add)
                {
                    Text = strLt + KeyChar + strRt;
                    // If a sign appears after the first character, the character at index 1 is
                    // dropped; it is the old sign pushed back by the new one. '+' on "-12.5" gives
                    // "+12.5". A digit typed at the start of "-12" gives "512".
                    strRt = Text.Substring(1);
                    if (strRt.Contains("+") || strRt.Contains("-"))
                    {
                        Text = Text.Substring(0, 1) + strRt.Substring(1);
                    }
                    // The caret lands just after the inserted character. For a sign posn is 0, so
                    // the caret ends right after the sign.
                    SelectionStart = posn + 1;
                }
                else
                {
                    // A rejected key leaves the text minus any selection, with the caret where the
                    // selection began, or one place back after a backspace.
                    Text = strLt + strRt;
                    SelectionStart = posn;
                }
            }
        }
        #endregion
    }
}
