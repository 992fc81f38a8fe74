/*
 * Shows and edits a two-axis table of raw integer values in a grid, converting between stored raw
 * values and displayed text in both directions. cTableScreen loads a table's shape and unit
 * selections from a comma list and fills a cTableData of up to 32 by 32 cells. LoadScreen then
 * writes formatted headers and cells into a cDataView, which sits in a cView panel with two label
 * strips for the axis monitors. Edits or pastes raise DataViewEvent, whose handler parses every
 * cell and header back to raw values, clamps the cells and marks the edit dirty. Hex strings come
 * in through LoadTableData and go out through GetTableRowHex and GetAxisHex, all keyed by the
 * shared TableVarSel; the grid shows data row 0 at the bottom, so passes between grid and data map
 * rows through RowCount - 1 - row.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Threading;                     //Used for delay Thread.Sleep() and Timers
using System.Diagnostics;                   //Used for StackTrace
using System.Text.RegularExpressions;       //for regular expressions
namespace FenriFen
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        public partial class cDataView : System.Windows.Forms.DataGridView
        {
            /// <summary>
            /// Signature of DataViewEvent, which PasteSelectedCells raises with the column and row
            /// of each pasted cell; cTableScreen subscribes its edit handler to it.
            /// </summary>
            public delegate void DataViewEventHandler(int col, int row);

            /// <summary>
            /// Fills CopyList from the selected cells, starting again at index zero so only the
            /// latest copy is kept. Cells in read-only columns are left out. Each entry records the
            /// cell text together with the column and row it came from, which FindCopyListRowCol
            /// later matches against.
            /// </summary>
            public void CopySelectedCells()
            {
                // Resetting the count discards the earlier copy; old entries beyond the count stay
                // in the array but are never searched.
                CopyListCount = 0;
                if (SelectedCells.Count >= 1)
                {
                    for (int i = 0; i < SelectedCells.Count; i++)
                    {
                        int col = SelectedCells[i].ColumnIndex;
                        // Read-only columns are skipped, so a copy never carries values from
                        // columns the user cannot edit.
                        if (!Columns[col].ReadOnly)
                        {
                            cCopyData CopyData = new cCopyData();
                            // Stores the displayed text of the cell, so a paste writes back
                            // exactly the string that was shown.
                            CopyData.Value = SelectedCells[i].Value.ToString();
                            CopyData.Col = SelectedCells[i].ColumnIndex;
                            CopyData.Row = SelectedCells[i].RowIndex;
                            CopyList[CopyListCount++] = CopyData;
                        }
                    }
                }
            }

            /// <summary>
            /// Previews a paste by replacing the current selection with every cell that
            /// PasteSelectedCells would write: cells that PasteTakes accepts and that have a copied
            /// value at the same column and row. No values are changed.
            /// </summary>
            public void ShowPasteCells()
            {
                ClearSelection();
                int col;
                int row;
                // Scans the whole grid rather than the copy list, so copied cells are found by
                // position; a 4 by 3 grid makes 12 lookups, each a linear search of CopyList.
                for (row = 0; row < RowCount; row++)
                {
                    for (col = 0; col < ColumnCount; col++)
                    {
                        // PasteTakes decides for each cell whether a paste may write there; cells
                        // it refuses stay unselected even when a copy matches their position.
                        if (PasteTakes(col, row))
                        {
                            int index = FindCopyListRowCol(col, row);
                            if (index >= 0)
                            {
                                Rows[row].Cells[col].Selected = true;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Writes each copied value back to its own column and row and raises DataViewEvent
            /// once per written cell, so the edit handler runs once for every pasted cell.
            /// </summary>
            public void PasteSelectedCells()
            {
                int col;
                int row;
                for (row = 0; row < RowCount; row++)
                {
                    for (col = 0; col < ColumnCount; col++)
                    {
                        if (PasteTakes(col, row))
                        {
                            int index = FindCopyListRowCol(col, row);
                            if (index >= 0)
                            {
                                // Values go back into the same column and row they were copied
                                // from; cells an edit could not change are skipped. The handler
                                // converts, clamps and stores each pasted value as after an edit.
                                Rows[row].Cells[col].Value = CopyList[index].Value;
                                DataViewEvent(col, row);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Linear search of the first CopyListCount entries for a copy taken from the given
            /// column and row. Returns its index, or -1 when nothing matches, as after a copy of no
            /// editable cells, where the count is zero.
            /// </summary>
            public int FindCopyListRowCol(int Col, int Row)
            {
                for (int i = 0; i < CopyListCount; i++)
                {
                    if ((CopyList[i].Col == Col) && (CopyList[i].Row == Row))
                    {
                        return i;
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Panel that hosts the grid and two label strips: a top status strip, and a left tool
        /// strip with vertical text. Both strips stay hidden until ShowTopStrip or ShowLeftStrip is
        /// called. AutoScroll lets the grid scroll when it is larger than the panel.
        /// </summary>
        public class cView : System.Windows.Forms.Panel
        {
            public int BorderSize;
            public cDataView View;
            public StatusStrip TopStrip;
            public ToolStripStatusLabel TopLabel;
            public ToolStrip LeftStrip;
            public ToolStripLabel LeftLabel;
            public DataGridViewCell SaveCell;
            public double FontCharWidth;

            public cView()
            {
                AutoScroll = true;
                DoubleBuffered = true;
                Size = new Size(1000, 1000);
                Location = new Point(0, 0);
                Dock = DockStyle.Fill;
                // The top strip docks to the top, and its label springs to fill the strip width so
                // the text is centred; strip and label start hidden.
                TopStrip = new StatusStrip();
                Controls.Add(TopStrip);
                TopLabel = new ToolStripStatusLabel();
                TopStrip.Items.AddRange(new ToolStripItem[] { this.TopLabel });
                TopStrip.Location = new Point(0, 0);
                TopStrip.Size = new Size(400, 24);
                TopStrip.Dock = DockStyle.Top;
                TopStrip.AutoSize = true;
                TopStrip.GripStyle = ToolStripGripStyle.Hidden;
                TopStrip.BackColor = SystemColors.Control;
                TopLabel.AutoSize = true;
                TopLabel.Spring = true;
                TopLabel.Dock = DockStyle.None;
                TopLabel.TextAlign = ContentAlignment.MiddleCenter;
                TopLabel.Text = "";
                TopStrip.Visible = false;
                TopLabel.Visible = false;

                // The left strip is neither docked nor auto-sized; SetTableSize sets its height to
                // the panel's client height less 24 on each resize, and its label draws text
                // rotated 270 degrees.
                LeftStrip = new System.Windows.Forms.ToolStrip();
                Controls.Add(LeftStrip);
                LeftLabel = new System.Windows.Forms.ToolStripLabel();
                LeftStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                    LeftLabel});
                LeftStrip.Location = new System.Drawing.Point(0, 0);
                LeftStrip.Size = new System.Drawing.Size(20, 600);
                LeftStrip.Dock = System.Windows.Forms.DockStyle.None;
                LeftStrip.TextDirection = System.Windows.Forms.ToolStripTextDirection.Vertical270;
                LeftStrip.AutoSize = false;
                LeftStrip.GripStyle = ToolStripGripStyle.Hidden;
                LeftStrip.BackColor = SystemColors.Control;
                LeftLabel.AutoSize = true;
                LeftLabel.TextDirection = System.Windows.Forms.ToolStripTextDirection.Vertical270;
                LeftLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                LeftLabel.Text = "";
                LeftStrip.Visible = false;
                LeftLabel.Visible = false;

                // The grid starts undocked at the origin; ShowLeftStrip or ShowTopStrip later
                // moves it to (24, 24) to clear the strips.
                View = new cDataView();
                Controls.Add(View);
                View.Dock = DockStyle.None;
                View.Location = new Point(0, 0);
                View.Size = new Size(2000, 2000);
            }

            /// <summary>
            /// Clears highlighted cells and the current cell; the null check covers calls made
            /// before the grid exists.
            /// </summary>
            public void ClearSelections()
            {
                if (View != null)
                {
                    View.ClearSelection();
                    View.CurrentCell = null;
                }
            }

            /// <summary>
            /// Acts only while the strip is hidden, so the grid is repositioned once. Both show
            /// methods place the grid at (24, 24), matching the 24-pixel margins that SetTableSize
            /// subtracts from the client size.
            /// </summary>
            public void ShowLeftStrip()
            {
                if (!LeftStrip.Visible)
                {
                    LeftStrip.Visible = true;
                    LeftLabel.Visible = true;
                    View.Location = new Point(24, 24);
                    LeftLabel.Enabled = true;
                }
            }

            /// <summary>
            /// Top-strip counterpart of ShowLeftStrip; both set the same grid location, so calling
            /// either one or both leaves the grid at (24, 24).
            /// </summary>
            public void ShowTopStrip()
            {
                if (!TopStrip.Visible)
                {
                    TopStrip.Visible = true;
                    TopLabel.Visible = true;
                    View.Location = new Point(24, 24);
                    TopLabel.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Everything needed to show one table: its data plus the monitor, unit and limit
        /// selections for the x axis, the y axis and the cell data. LoadTableGui fills the monitor
        /// and unit selections from its comma list; the limit, enable and help selections are not
        /// set there.
        /// </summary>
        public class cTableVariable
        {
            public cTableData TableData;
            public int xMonSel;             // Monitor Select index
            public int yMonSel;             // Monitor Select index
            public int xUnitSel;            // Base (native) units index
            public int yUnitSel;            // Base (native) units index
            public int xLimitSel;           // Data internal units, uScaleLimit
            public int yLimitSel;           // Data internal units, uScaleLimit
            public int DataUnitSel;         // Base (native) units index
            public int DataLimitSel;        // Data internal units, uScaleLimit
            public int EnableSel;
            public int HelpSel;
            public cTableVariable()
            {
                TableData = new cTableData();
            }
        }

        /// <summary>
        /// One table row with fixed room for 32 values; the table's ColCount says how many of them
        /// are in use.
        /// </summary>
        public class cTableRow
        {
            public Int32[] TableRow;       //[32]
            public cTableRow()
            {
                TableRow = new Int32[32];
            }
        }

        /// <summary>
        /// Raw integer table with a fixed capacity of 32 rows by 32 columns, plus one header value
        /// per row and per column. RowCount and ColCount mark the part in use and start at zero.
        /// The loaders grow them, and the display and export loops are bounded by them, so cells
        /// past the counts are kept but ignored.
        /// </summary>
        public class cTableData
        {
            public cTableRow[] RowCellData;     // Table data for cells, row and column headers
            public Int32[] RowHdrData;          //[32]; 
            public Int32[] ColHdrData;          //[32];
            public Int32 RowCount;              // Number of rows
            public Int32 ColCount;              // Number of columns

            public cTableData()
            {
                int i;
                // All 32 rows are created up front, so any row index below 32 is usable without
                // further allocation.
                RowCellData = new cTableRow[32];
                for (i = 0; i < 32; i++)
                {
                    RowCellData[i] = new cTableRow();
                }
                RowHdrData = new Int32[32];
                ColHdrData = new Int32[32];
                RowCount = 0;
                ColCount = 0;
            }

            /// <summary>
            /// Resets the in-use part of the table: cells become 0 and headers become steps of 10
            /// from 0, so with RowCount 3 the row headers are 0, 10 and 20. Does nothing if either
            /// count is zero or less, and never touches cells past the counts.
            /// </summary>
            public void FillTable()
            {
                Int32 max_rows = RowCount;
                Int32 max_cols = ColCount;

                if ((max_cols > 0) && (max_rows > 0))
                {
                    Int32 row;
                    Int32 col;
                    for (row = 0; row < max_rows; row++)
                    {
                        for (col = 0; col < max_cols; col++)
                        {
                            RowCellData[row].TableRow[col] = 0;
                        }
                    }
                    for (row = 0; row < max_rows; row++)
                    {
                        RowHdrData[row] = 10 * row;
                    }
                    for (col = 0; col < max_cols; col++)
                    {
                        ColHdrData[col] = 10 * col;
                    }
                }
            }
        }

        /// <summary>
        /// Panel that pairs a title bar with the table view in a horizontal split, and handles the
        /// conversions between the selected table variable's raw data and the grid text.
        /// TableVarSel picks the table variable for every method here; LoadTableGui reserves one
        /// when it is zero.
        /// </summary>
        public class cTableScreen : System.Windows.Forms.Panel
        {
            public SplitContainer TitleSplit;
            public cTitleBar TitleBar;
            public int[] TabSelList;
            public cView TableView;                     //data grid view
            public int MonSelBallEnable;                //multi-ball 2 options
            public int MonSelBallMatch;
            public int TableVarSel;
            public int BallVarSel;
            public int EnableVarSel;                    //multi-ball 2 options

            public cTableScreen()
            {
                // Holds up to 16 tab selections, which GetTabNamePath turns into the table title.
                TabSelList = new int[16];                   // Tab selection history;
                TabSelList[0] = 0;
                this.Location = new Point(0, 0);
                this.Padding = new Padding(0);
                this.BorderStyle = BorderStyle.None;
                this.Size = new Size(2000, 2000);
                this.Dock = DockStyle.Fill;

                // The split fills the panel. Its first panel, held at a fixed height, holds the
                // title bar, and the second holds the table view; LoadScreen later sets the
                // splitter distance from the label font height.
                TitleSplit = new SplitContainer();
                this.Controls.Add(TitleSplit);
                TitleSplit.BorderStyle = BorderStyle.Fixed3D;
                TitleSplit.Size = new Size(2000, 2000);
                TitleSplit.Dock = DockStyle.Fill;
                TitleSplit.Location = new Point(0, 61);
                TitleSplit.IsSplitterFixed = true;
                TitleSplit.Panel2.BackgroundImage = BackImage;
                TitleSplit.Name = "TitleSplit";
                TitleSplit.Size = new Size(735, 298);
                TitleSplit.Orientation = Orientation.Horizontal;
                TitleSplit.SplitterDistance = 10;
                TitleSplit.FixedPanel = FixedPanel.Panel1;
                TitleSplit.SplitterWidth = 1;
                TitleSplit.TabIndex = 5;
                // If the title bar cannot be built, the exception is swallowed and TitleBar stays
                // null; the later calls on it in LoadScreen sit in try blocks as well.
                try
                {
                    TitleBar = new cTitleBar();
                    TitleSplit.Panel1.Controls.Add(TitleBar);
                }
                catch
                {
                }

                // Dock Fill, set below, makes the view follow the split panel, so the fixed sizes
                // given here only last until layout runs.
                TableView = new cView();
                TableView.Name = "TableView";
                TitleSplit.Panel2.Controls.Add(TableView);
                TableView.Location = new Point(0, 0);
                TableView.Size = new Size(4000,4000);

                TableView.Size = new Size(400, 400);

                TableView.View.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                TableView.View.AllowUserToResizeColumns = false;
                TableView.View.AllowUserToResizeRows = false;
                TableView.View.ConvZero = true;
                TableView.View.RowHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                TableView.View.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                TableView.View.HeaderReadOnly = false;
                TableView.View.GridColor = Color.Blue;
                TableView.Dock = DockStyle.Fill;
                TableView.View.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
                TableView.View.TabIndex = 0;
                // Every edit or paste reported through DataViewEvent reaches TableView_ViewEvent,
                // which rewrites the whole stored table from the grid.
                TableView.View.DataViewEvent += new cDataView.DataViewEventHandler(TableView_ViewEvent);
            }

            /// <summary>
            /// Rows and columns are resized after the base layout has run, so the new client size
            /// is used.
            /// </summary>
            protected override void OnResize(EventArgs eventargs)
            {
                base.OnResize(eventargs);
                SetTableSize();
            }

            /// <summary>
            /// SetTableSize runs before the base call on every invalidation, including the one
            /// LoadScreen requests at its end, so the grid is resized again after each reload.
            /// </summary>
            protected override void OnInvalidated(InvalidateEventArgs e)
            {
                SetTableSize();
                base.OnInvalidated(e);
            }

            /// <summary>
            /// Starts a new table from a comma list of at least seven fields: column count, row
            /// count, x and y monitor codes, then x, y and data unit codes, in that order. Shorter
            /// lists are ignored; for "4,3,..." the table gets 4 columns and 3 rows. If reserving a
            /// table variable yields zero or less, nothing loads. Unit choices go to the grid, then
            /// FillTable resets the data before it is shown, so earlier cell values of that
            /// variable are lost.
            /// </summary>
            public void LoadTableGui(string strTable)
            {
                char[] splitter = { ',' };
                string[] strSplit = strTable.Split(splitter);

                if (strSplit.Length >= 7)
                {
                    if (TableVarSel == 0)
                    {
                        TableVarSel = ReserveTableVar();
                    }
                    if (TableVarSel > 0)
                    {
                        cTableVariable TV = GetTableVarItem(TableVarSel);

                        TV.TableData.ColCount = StrToInt32(strSplit[0]);
                        TV.TableData.RowCount = StrToInt32(strSplit[1]);
                        TV.xMonSel = DecodeMcode(strSplit[2]);
                        TV.yMonSel = DecodeMcode(strSplit[3]);
                        TV.xUnitSel = DecodeUcode(strSplit[4]);
                        TV.yUnitSel = DecodeUcode(strSplit[5]);
                        TV.DataUnitSel = DecodeUcode(strSplit[6]);
                        LoadTableVarGui();

                        TV.TableData.FillTable();
                        LoadScreen();
                    }
                }
            }

            /// <summary>
            /// Copies the unit and limit selections into the grid's arrays: index 0 for cell data,
            /// 1 for the x axis and 2 for the y axis. LoadTableGui calls it after setting the unit
            /// codes, so the grid gets the new choices.
            /// </summary>
            public void LoadTableVarGui()
            {
                cTableVariable TV = GetTableVarItem(TableVarSel);
                if (TV != null)
                {
                    TableView.View.ViewUnitSel[0] = TV.DataUnitSel;
                    TableView.View.ViewUnitSel[1] = TV.xUnitSel;
                    TableView.View.ViewUnitSel[2] = TV.yUnitSel;
                    TableView.View.ViewLimitSel[0] = TV.DataLimitSel;
                    TableView.View.ViewLimitSel[1] = TV.xLimitSel;
                    TableView.View.ViewLimitSel[2] = TV.yLimitSel;
                    TableView.View.ConvZero = true;
                }
            }

            /// <summary>
            /// Rebuilds the visible table from stored data: title, column headers, row headers,
            /// axis labels, then cells. Each raw value goes through ForwardMath with the matching
            /// unit and limit selection and is formatted with GetFmtStr. Grid columns and rows are
            /// added until the table counts are reached; none are removed here.
            /// </summary>
            public void LoadScreen()
            {
                Int32 cIndex;
                string strD;
                double dtemp;
                Int32 col;
                Int32 row;
                Int32 row_cnt;
                Int32 col_cnt;
                Double rowY;
                Double colX;
                Int32 Ysel;
                Int32 Xsel;
                Int32 Ucode;
                Int32 Limit;

                /* Table over-all title */
                string strTitle = GetTabNamePath(TabSelList);
                // A locked view has " (Read Only)" added to its title.
                if (TableView.View.Lock == true)
                {
                    strTitle += "  (Read Only)";
                }
                try
                {
                    TitleBar.ScnStatusLabel.Font = ScnLabelFont;
                    TitleBar.SetText(strTitle);

                }
                catch
                {
                }

                // The title pane is one and a half label heights tall, for example 24 pixels for a
                // 16-pixel font.
                TitleSplit.SplitterDistance = (Int32)(1.5 * ScnLabelFont.Height);

                /* Table info */
                cTableVariable TV = GetTableVarItem(TableVarSel);
                if (TV != null)
                {
                    /* Table beautify */
                    try
                    {
                        TitleBar.SetToolTip(TV.HelpSel);
                    }
                    catch
                    {
                    }

                    /* Column Headers */
                    row_cnt = TV.TableData.RowCount;
                    col_cnt = TV.TableData.ColCount;
                    // Adds text columns one at a time until the grid has at least ColCount of
                    // them.
                    while (TableView.View.ColumnCount < col_cnt)
                    {
                        TableView.View.Columns.AddRange(new DataGridViewTextBoxColumn[] { new DataGridViewTextBoxColumn() });
                    }
                    // Column headers use the x unit and limit selections.
                    Ucode = GetTablexUnitSel(TableVarSel);
                    Limit = GetTablexLimitSel(TableVarSel);
                    for (col = 0; col < col_cnt; col++)
                    {
                        dtemp = TV.TableData.ColHdrData[col];
                        colX = ForwardMath(dtemp, Ucode, Limit);
                        strD = colX.ToString(GetFmtStr(Ucode, Limit));
                        TableView.View.Columns[col].HeaderText = strD;
                        // Sorting stays off because the edit handler maps grid positions straight
                        // to table indexes; reordered columns or rows would be stored in the wrong
                        // place.
                        TableView.View.Columns[col].SortMode = DataGridViewColumnSortMode.NotSortable;
                        /* Table column header beautify */
                        TableView.View.Columns[col].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                    }
                    /* Row Headers */
                    while (TableView.View.RowCount < row_cnt)
                    {
                        // Each new row gets one "0" per column from StrListZeros, so every cell
                        // has a value before the data loop writes it.
                        TableView.View.Rows.Add(StrListZeros(TV.TableData.ColCount));
                    }

                    Ucode = GetTableyUnitSel(TableVarSel);
                    Limit = GetTableyLimitSel(TableVarSel);
                    // Row headers are written in reverse: with RowCount 3, data row 0 goes to grid
                    // row 2 and data row 2 to grid row 0, so the lowest index sits at the bottom.
                    for (row = 0; row < row_cnt; row++)
                    {
                        cIndex = TV.TableData.RowCount - 1 - row;
                        dtemp = TV.TableData.RowHdrData[row];
                        rowY = ForwardMath(dtemp, Ucode, Limit);
                        strD = rowY.ToString(GetFmtStr(Ucode, Limit));
                        TableView.View.Rows[cIndex].HeaderCell.Value = strD;
                    }
                    TableView.View.ColumnHeadersVisible = true;
                    // Showing the left strip also moves the grid to leave room for it; the strip
                    // is labelled with the y monitor's name, value text and units.
                    TableView.ShowLeftStrip();

                    Ysel = GetTableyMonSel(TableVarSel);
                    // The stored monitor selection is reduced by one before each lookup, here and
                    // for the x monitor below.
                    TableView.LeftLabel.Text = GetMonitorName(Ysel - 1) + "  " +
                        GetMonTextValue(Ysel - 1) + "  " + GetMonitorUnits(Ysel - 1);
                    TableView.ShowTopStrip();

                    Xsel = GetTablexMonSel(TableVarSel);
                    TableView.TopLabel.Text = GetMonitorName(Xsel - 1) + "  " +
                        GetMonTextValue(Xsel - 1) + "  " + GetMonitorUnits(Xsel - 1);

                    /* Table data */
                    Ucode = GetTableDataUnitSel(TableVarSel);
                    Limit = GetTableDataLimitSel(TableVarSel);
                    // Cells use the same reversed row mapping as the row headers, so each value
                    // stays beside its header.
                    for (row = 0; row < row_cnt; row++)
                    {
                        cIndex = TV.TableData.RowCount - 1 - row;
                        for (col = 0; col < col_cnt; col++)
                        {
                            dtemp = TV.TableData.RowCellData[row].TableRow[col];
                            dtemp = ForwardMath(dtemp, Ucode, Limit);
                            strD = dtemp.ToString(GetFmtStr(Ucode, Limit));
                            TableView.View[col, cIndex].Value = strD;
                        }
                    }
                    // Sizes rows and columns now; the Invalidate below triggers OnInvalidated,
                    // which sizes them once more.
                    SetTableSize();
                }
                this.Invalidate();
            }

            /// <summary>
            /// Fits the grid into the view's client area less 24 pixels on each axis. That space is
            /// divided into ColCount plus two column widths and the grid row count plus two row
            /// heights. Each size has a floor based on the panel font and a fixed minimum. Nothing
            /// changes when no table variable is selected.
            /// </summary>
            public void SetTableSize()
            {
                cTableVariable TV = GetTableVarItem(TableVarSel);
                if (TV != null)
                {
                    if ((TableView != null) && (TableView.View != null))
                    {
                        int col_cnt = TV.TableData.ColCount;
                        // Rows are counted from the grid, while columns come from the table data.
                        int row_cnt = TableView.View.Rows.Count;

                        Size csize = TableView.ClientSize;
                        int cr_wt = csize.Width - 24;
                        int cr_ht = TableView.ClientSize.Height - 24;

                        if (TableView.LeftStrip != null)
                        {
                            TableView.LeftStrip.Height = cr_ht;
                        }
                        TableView.View.Width = cr_wt;
                        TableView.View.Height = cr_ht;

                        /* Rows and columns adjustment */
                        int col_wt = cr_wt / (col_cnt + 2);
                        Int32 xClientMin = (Int32)(this.Font.Height * 5 * 0.7);
                        if (col_wt < xClientMin)
                        {
                            col_wt = xClientMin;
                        }
                        if (col_wt < 40)
                        {
                            col_wt = 40;
                        }
                        TableView.View.RowHeadersWidth = col_wt + (col_wt / 4);
                        for (Int32 col = 0; col < col_cnt; col++)
                        {
                            TableView.View.Columns[col].Width = col_wt;
                        }

                        // Example: client height 424 leaves 400, and 8 rows give row_ht 400 / 10 =
                        // 40. That is above the 13-pixel font floor of (int)(13 * 1.5) = 19 and
                        // above the fixed 10.
                        int row_ht = cr_ht / (row_cnt + 2);
                        Int32 yClientMin = (Int32)(this.Font.Height * 1.5);
                        if (row_ht < yClientMin)
                        {
                            row_ht = yClientMin;
                        }
                        if (row_ht < 10)
                        {
                            row_ht = 10;
                        }
                        for (Int32 row = 0; row < row_cnt; row++)
                        {
                            TableView.View.Rows[row].Height = row_ht;
                        }
                        TableView.View.RowHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                    }
                }
            }

            /// <summary>
            /// Rebuilds the whole stored table from the grid whenever any cell changes; the col and
            /// row arguments are reassigned as loop counters, so they do not limit the work. Each
            /// cell's text is parsed, turned into a raw value by ReverseMath, clamped, stored, and
            /// then written back formatted, so the grid shows the value actually stored. Headers
            /// are parsed back without clamping or rewriting. Finally the edit is marked dirty and,
            /// with a ready live connection, flagged for transfer.
            /// </summary>
            void TableView_ViewEvent(Int32 col, Int32 row)
            {
                Int32 cIndex;
                double fv = 0;
                string strV;
                cTableVariable TV = GetTableVarItem(TableVarSel);
                if (TV != null)
                {
                    int Ucode = GetTableDataUnitSel(TableVarSel);
                    int Limit = GetTableDataLimitSel(TableVarSel);
                    Int32 row_cnt = TV.TableData.RowCount;
                    Int32 col_cnt = TV.TableData.ColCount;

                    for (row = 0; row < row_cnt; row++)
                    {
                        // Uses the same reversed mapping as LoadScreen: grid row RowCount - 1 -
                        // row holds data row row.
                        cIndex = TV.TableData.RowCount - 1 - row;
                        for (col = 0; col < col_cnt; col++)
                        {
                            strV = TableView.View[col, cIndex].Value.ToString();
                            fv = StrThemToDouble(strV);
                            Int32 Value = ReverseMath(fv, Ucode, Limit);
                            Int32 nMin = GetUnitsMin(Ucode, Limit);
                            Int32 nMax = GetUnitsMax(Ucode, Limit);
                            // Clamp example: with a range of 0 to 255, a raw result of 300 is
                            // stored as 255 and -5 as 0; the redisplay then shows the clamped
                            // value in place of the typed text.
                            if (Value < nMin)
                            {
                                Value = nMin;
                            }
                            if (Value > nMax)
                            {
                                Value = nMax;
                            }
                            TV.TableData.RowCellData[row].TableRow[col] = Value;
                            fv = ForwardMath(Value, Ucode, Limit);
                            TableView.View[col, cIndex].Value = fv.ToString(GetFmtStr(Ucode, Limit));
                        }
                    }

                    // Column headers are read back by position, parsed, and stored through
                    // ReverseMath with the x unit and limit selections.
                    for (col = 0; col < col_cnt; col++)
                    {
                        Int32 Xsel = GetTablexUnitSel(TableVarSel);
                        Int32 Xlimit = GetTablexLimitSel(TableVarSel);
                        strV = TableView.View.Columns[col].HeaderText.ToString();
                        fv = StrThemToDouble(strV);
                        Int32 colX = ReverseMath(fv, Xsel, Xlimit);
                        TV.TableData.ColHdrData[col] = colX;
                    }
                    // Row headers use the y selections and the same reversed row mapping.
                    for (row = 0; row < row_cnt; row++)
                    {
                        Int32 Ysel = GetTableyUnitSel(TableVarSel);
                        Int32 Ylimit = GetTableyLimitSel(TableVarSel);
                        cIndex = TV.TableData.RowCount - 1 - row;
                        strV = TableView.View.Rows[cIndex].HeaderCell.Value.ToString();
                        fv = StrThemToDouble(strV);
                        Int32 rowY = ReverseMath(fv, Ysel, Ylimit);
                        TV.TableData.RowHdrData[row] = rowY;
                    }
                }
                // EditDirty is set even when no table variable is selected; EditXfer is set only
                // while LiveConnectState is Ready.
                EditDirty = true;
                if (LiveConnectState == ConnectState.Ready)
                {
                    EditXfer = true;
                }
            }

            /// <summary>
            /// Builds an array of max strings, each "0", by joining and then splitting; 3 gives
            /// {"0", "0", "0"}. With max 0 the empty string splits into one empty element, not into
            /// an empty array.
            /// </summary>
            public string[] StrListZeros(int max)
            {
                string strL = "";
                int i;
                for (i = 0; i < max; i++)
                {
                    if (i > 0)
                    {
                        strL += ",";
                    }
                    strL += "0";
                }
                char[] splitter = { ',' };
                return strL.Split(splitter);
            }

            /// <summary>
            /// Parses the text of the grid's current cell with StrThemToDouble; it reads the
            /// displayed, already converted text, not the stored raw value.
            /// </summary>
            public double GetValue()
            {
                double fValue = 0;
                int col = TableView.View.CurrentCell.ColumnIndex;
                int row = TableView.View.CurrentCell.RowIndex;
                string strValue = TableView.View[col, row].Value.ToString();
                fValue = StrThemToDouble(strValue);
                return fValue;
            }

            /// <summary>
            /// Routes one hex block by its one-based position. Row and column 1 to 32 load cells,
            /// row -1 loads column headers and column -1 loads row headers, each shifted to
            /// zero-based; col 3, row 2 loads cells from data row 1, column 2. Any other position,
            /// such as 0 or 33, is ignored.
            /// </summary>
            public void LoadTableData(int col, int row, string HexBuff)
            {
                if ((row >= 1) && (row <= 32) && (col >= 1) && (col <= 32))
                {
                    LoadCellData(HexBuff, row - 1, col - 1);
                }
                if ((row == -1) && (col >= 1) && (col <= 32))
                {
                    LoadColHeader(HexBuff, col - 1);
                }
                if ((row >= 1) && (row <= 32) && (col == -1))
                {
                    LoadRowHeader(HexBuff, row - 1);
                }
            }

            /// <summary>
            /// Decodes consecutive values from the hex string into one data row, starting at
            /// ColStart, stepping bCnt characters per value, at most 32 values. RowCount and
            /// ColCount grow to cover every written cell. Each value is compared with the stored
            /// one, and NoMatch counts the differences; when XferCompare is set the table is only
            /// compared, not changed. A byte count of zero or less, or no selected table variable,
            /// loads nothing.
            /// </summary>
            public void LoadCellData(string HexStr, int RowStart, int ColStart)
            {
                Int32 StrIndex = 0;
                int UnitSel = GetTableDataUnitSel(TableVarSel);
                int LimitSel = GetTableDataLimitSel(TableVarSel);
                int bCnt = GetUnitsByteCnt(UnitSel, LimitSel);

                if (bCnt > 0)
                {
                    cTableVariable TV = GetTableVarItem(TableVarSel);
                    if (TV != null)
                    {
                        if (TV.TableData.RowCount <= RowStart)
                        {
                            TV.TableData.RowCount = RowStart + 1;
                        }

                        // Example: a 16-character string with bCnt 4 yields 4 values; trailing
                        // characters short of a full value are dropped by the integer division.
                        Int32 ActCount = HexStr.Length / bCnt;
                        if (ActCount > 32)
                        {
                            ActCount = 32;
                        }
                        for (Int32 col = ColStart; col < ColStart + ActCount; col++)
                        {
                            if (TV.TableData.ColCount <= col)
                            {
                                TV.TableData.ColCount = col + 1;
                            }
                            Int32 nVal = (Int32)HexToSigned(HexStr.Substring(StrIndex), UnitSel, LimitSel);
                            if (TV.TableData.RowCellData[RowStart].TableRow[col] != nVal)
                            {
                                NoMatch++;
                            }
                            if (XferCompare == false)
                            {
                                TV.TableData.RowCellData[RowStart].TableRow[col] = nVal;
                            }
                            StrIndex += bCnt;
                        }
                    }
                }
            }

            /// <summary>
            /// Loads column header values the way LoadCellData loads cells, using the x unit and
            /// limit selections, counting mismatches into NoMatch and storing only when XferCompare
            /// is false.
            /// </summary>
            public void LoadColHeader(string HexStr, int ColStart)
            {
                Int32 StrIndex = 0;
                int UnitSel = GetTablexUnitSel(TableVarSel);
                int LimitSel = GetTablexLimitSel(TableVarSel);
                int bCnt = GetUnitsByteCnt(UnitSel, LimitSel);

                if (bCnt > 0)
                {
                    cTableVariable TV = GetTableVarItem(TableVarSel);
                    if (TV != null)
                    {
                        // The count is held to the columns from ColStart to the current ColCount
                        // and to 32, so header loads never add columns beyond the table.
                        Int32 ActCount = HexStr.Length / bCnt;
                        // Example: with ColCount 8 and ColStart 6, at most 2 values are taken,
                        // however long the string.
                        if (ActCount > TV.TableData.ColCount - ColStart)
                        {
                            ActCount = TV.TableData.ColCount - ColStart;
                        }
                        if (ActCount > 32)
                        {
                            ActCount = 32;
                        }
                        for (Int32 col = ColStart; col < ColStart + ActCount; col++)
                        {
                            if (TV.TableData.ColCount <= col)
                            {
                                TV.TableData.ColCount = col + 1;
                            }
                            Int32 nVal = (Int32)HexToSigned(HexStr.Substring(StrIndex), UnitSel, LimitSel);
                            if (TV.TableData.ColHdrData[col] != nVal)
                            {
                                NoMatch++;
                            }
                            if (XferCompare == false)
                            {
                                TV.TableData.ColHdrData[col] = nVal;
                            }
                            StrIndex += bCnt;
                        }
                    }
                }
            }

            /// <summary>
            /// Row-header counterpart of LoadColHeader, using the y unit and limit selections and
            /// data row indexes, not grid rows.
            /// </summary>
            public void LoadRowHeader(string HexStr, int RowStart)
            {
                Int32 StrIndex = 0;
                int UnitSel = GetTableyUnitSel(TableVarSel);
                int LimitSel = GetTableyLimitSel(TableVarSel);
                int bCnt = GetUnitsByteCnt(UnitSel, LimitSel);

                if (bCnt > 0)
                {
                    cTableVariable TV = GetTableVarItem(TableVarSel);
                    if (TV != null)
                    {
                        // The count is held to the rows from RowStart to the current RowCount
                        // and to 32, so header loads never add rows beyond the table.
                        Int32 ActCount = HexStr.Length / bCnt;
                        // Example: with RowCount 5 and RowStart 0, a string holding 8 values still
                        // loads only 5.
                        if (ActCount > TV.TableData.RowCount - RowStart)
                        {
                            ActCount = TV.TableData.RowCount - RowStart;
                        }
                        if (ActCount > 32)
                        {
                            ActCount = 32;
                        }
                        for (Int32 row = RowStart; row < RowStart + ActCount; row++)
                        {
                            if (TV.TableData.RowCount <= row)
                            {
                                TV.TableData.RowCount = row + 1;
                            }
                            Int32 nVal = (Int32)HexToSigned(HexStr.Substring(StrIndex), UnitSel, LimitSel);
                            if (TV.TableData.RowHdrData[row] != nVal)
                            {
                                NoMatch++;
                            }
                            if (XferCompare == false)
                            {
                                TV.TableData.RowHdrData[row] = nVal;
                            }
                            StrIndex += bCnt;
                        }
                    }
                }
            }

            /// <summary>
            /// Refreshes the left strip from the current y monitor and keeps the grid undocked. The
            /// label, the stored bin value and the repaint change only when the text or the bin
            /// differs, so repeated calls with unchanged readings cause no redraw.
            /// </summary>
            public void LoadVertMonitor()
            {
                if (TableView.View.Dock != DockStyle.None)
                {
                    TableView.View.Dock = DockStyle.None;
                }
                // The grid is shifted right by 20 pixels to make room for the vertical strip.
                if (TableView.View.Left != 20)
                {
                    TableView.View.Left = 20;
                }

                Int32 yMon = GetTableyMonSel(TableVarSel);
                string yText = GetMonitorName(yMon - 1) + "  " + GetMonTextValue(yMon - 1) + "  " + GetMonitorUnits(yMon - 1);
                double yBin = GetMonBinData(yMon - 1);
                // Comparing the bin value too catches a reading change that leaves the label text
                // the same.
                if ((yText != TableView.LeftLabel.Text) || (yBin != TableView.View.yMonitorBin))
                {
                    TableView.LeftLabel.Text = yText;
                    TableView.View.yMonitorBin = yBin;

                    TableView.ShowLeftStrip();

                    TableView.View.Invalidate();
                }
            }

            /// <summary>
            /// Top-strip counterpart of LoadVertMonitor for the x monitor; the grid top is kept 24
            /// pixels down, below the strip.
            /// </summary>
            public void LoadHorzMonitor()
            {
                if (TableView.View.Dock != DockStyle.None)
                {
                    TableView.View.Dock = DockStyle.None;
                }
                if (TableView.View.Top != 24)
                {
                    TableView.View.Top = 24;
                }

                Int32 xMon = GetTablexMonSel(TableVarSel);
                string xText = GetMonitorName(xMon - 1) + "  " + GetMonTextValue(xMon - 1) + "  " + GetMonitorUnits(xMon - 1);
                double xBin = GetMonBinData(xMon - 1);
                if ((xText != TableView.TopLabel.Text) || (xBin != TableView.View.xMonitorBin))
                {
                    TableView.TopLabel.Text = xText;
                    TableView.View.xMonitorBin = xBin;

                    TableView.ShowTopStrip();

                    TableView.View.Invalidate();
                }
            }

            /// <summary>
            /// Encodes one data row as hex, one FormatHex piece per in-use column, sized by the
            /// data unit byte count. A row at or past RowCount, or no selected table variable,
            /// gives an empty string. The index is a data row, so row 0 is the bottom grid row.
            /// </summary>
            public string GetTableRowHex(Int32 row)
            {
                string strHex = "";
                Int32 value;
                int UnitSel = GetTableDataUnitSel(TableVarSel);
                int LimitSel = GetTableDataLimitSel(TableVarSel);
                cTableVariable TV = GetTableVarItem(TableVarSel);
                if (TV != null)
                {
                    if (row < TV.TableData.RowCount)
                    {
                        Int32 numCol = TV.TableData.ColCount;
                        for (Int32 col = 0; col < numCol; col++)
                        {
                            value = TV.TableData.RowCellData[row].TableRow[col];
                            Int32 bCnt = GetUnitsByteCnt(UnitSel, LimitSel);
                            strHex += FormatHex(value, bCnt);
                        }
                    }
                }
                return strHex;
            }

            /// <summary>
            /// Encodes one axis's headers as hex, capped at 32 values, each sized by that axis's
            /// unit byte count. Any other Row value leaves the count at zero and returns an empty
            /// string.
            /// </summary>
            public string GetAxisHex(Int32 Row) // Row 0 for columns, Row 1 for rows
            {
                string strHex = "";
                int bCnt = 0;
                Int32 value = 0;
                Int32 maxData = 0;
                cTableVariable TV = GetTableVarItem(TableVarSel);
                if (TV != null)
                {
                    if (Row == 0) // This is x -- dump column headers
                    {
                        Int32 UnitSel = GetTablexUnitSel(TableVarSel);
                        Int32 LimitSel = GetTablexLimitSel(TableVarSel);
                        maxData = TV.TableData.ColCount;
                        bCnt = GetUnitsByteCnt(UnitSel, LimitSel);
                    }
                    if (Row == 1) // This is y -- dump Row headers
                    {
                        Int32 UnitSel = GetTableyUnitSel(TableVarSel);
                        Int32 LimitSel = GetTableyLimitSel(TableVarSel);
                        maxData = TV.TableData.RowCount;
                        bCnt = GetUnitsByteCnt(UnitSel, LimitSel);
                    }
                    if (maxData > 32)
                    {
                        maxData = 32;
                    }
                    for (Int32 i = 0; i < maxData; i++)
                    {
                        if (Row == 0)
                        {
                            value = TV.TableData.ColHdrData[i];
                        }
                        if (Row == 1)
                        {
                            value = TV.TableData.RowHdrData[i];
                        }
                        strHex += FormatHex(value, bCnt);
                    }
                }
                return strHex;
            }
        } //End of public class cTableScreen : Panel

        /// <summary>
        /// Holder for a unit selection with a raw minimum, a raw maximum and a lock value, all zero
        /// after construction.
        /// </summary>
        public class cLimitsData
        {
            public int UnitsSel;
            public int RawMin;
            public int RawMax;
            public int Lock;
            public cLimitsData()
            {
                UnitsSel = 0;
                RawMin = 0;
                RawMax = 0;
                Lock = 0;
            }
        }

        /// <summary>
        /// Unit description with hex width, format and raw range, plus exactly two cUnitLang
        /// entries created up front, so both indexes are non-null after construction.
        /// </summary>
        public class cUnitData
        {
            public cUnitLang[] LangList;
            public int HexBytes;
            public int Format;
            public int RawMin;
            public int RawMax;
            public int Lock;
            public cUnitData()
            {
                LangList = new cUnitLang[2];
                LangList[0] = new cUnitLang();
                LangList[1] = new cUnitLang();
            }
        }

        /// <summary>
        /// Display settings for one unit entry; the string members start empty, not null, and the
        /// numbers start at zero.
        /// </summary>
        public class cUnitLang
        {
            public int DecimalPts;
            public int TotalSteps;
            public double StepSize;
            public double StepStart;
            public int DecPlaces;
            public int MinorTics;
            public double GageMin;
            public double GageMax;
            public string UnitsText = "";
            public string Math = "";
            public cUnitLang()
            {
            }
        }

        /// <summary>
        /// Text entry whose selection indexes start at zero and whose text starts empty.
        /// </summary>
        public class cTextList
        {
            public int TextSel;
            public int EnableSel;
            public int HelpSel;
            public string strText = "";
            public cTextList()
            {
                strText = "";
                TextSel = 0;
                EnableSel = 0;
                HelpSel = 0;
            }
        }

        /// <summary>
        /// Display starts enabled, with empty equation and selection strings.
        /// </summary>
        public class cEnableVar
        {
            public string strEquation;
            public bool DisplayEnable;
            public string strTabSel;
            public string strXySel;
            public cEnableVar()
            {
                strEquation = "";
                DisplayEnable = true;
                strTabSel = "";
                strXySel = "";
            }
        }

        public partial class cTabCtl : System.Windows.Forms.TabControl
        {
            /// <summary>
            /// Hooks TabCtl_Selected, so every tab change on this control runs that handler.
            /// </summary>
            public cTabCtl()
            {
                Selected += new TabControlEventHandler(TabCtl_Selected);
            }
        }

    } //End of public partial class Form1 : Form
} //End of namespace FenriFen
