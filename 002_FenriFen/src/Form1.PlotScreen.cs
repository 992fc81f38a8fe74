/*
 * Holds plot traces and builds the panel that shows and edits them. The nested trace class keeps
 * parallel integer x and y lists with a point count; it can grow them by index, drop repeated x
 * values and sort by x. The panel lays out a title bar, a trace list and an editable x/y table on
 * the left, and the plot with three label strips on the right. An edit in the table, or a Delete
 * key press while the table has focus, rebuilds the selected trace in PlotData, sorts it and
 * writes it back with PlotDataToPlotVar. It then reloads and redraws, sets EditDirty, and sets
 * EditXfer only when the live connection is Ready. The Load methods parse comma-separated setting
 * strings into the grid, unit and axis fields.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading;
using PlotOne;
using System.IO;
using System.Diagnostics;
using System.Data;
using System.Net.Sockets;

namespace FenriFen
{
  public partial class Form1 : System.Windows.Forms.Form
  {
    //****************************************
    //
    // Class cTraceData
    //
    //****************************************
    public partial class cTraceData
    {
      /// <summary>
      /// Parallel lists: entry i of xList pairs with entry i of yList. The list lengths can be
      /// larger than NumPoints, because RemoveDuplicates lowers the count without shrinking the
      /// lists.
      /// </summary>
      List<int> xList;
      List<int> yList;
      /// <summary>
      /// One past the highest index written by SetX or SetY, or reduced by RemoveDuplicates. Loops
      /// in this class stop at this count, not at the list lengths.
      /// </summary>
      public int NumPoints;
      public cTraceData()
      {
        xList = new List<int>();
        yList = new List<int>();
        NumPoints = 0;
      }
      /// <summary>
      /// Writing index 3 into an empty trace pads indices 0 to 2 of both lists with 0 and leaves
      /// NumPoints at 4.
      /// </summary>
      public void SetDataPt(int index, int xValue, int yValue)
      {
        SetX(xValue, index);
        SetY(yValue, index);
      }
      //clear trace and table
      public void ClearTrace()
      {
        // Resets the count and both lists together, so GetX and GetY return 0 for every index
        // afterwards.
        NumPoints = 0;
        xList.Clear();
        yList.Clear();
      }
      /// <summary>
      /// The argument order is value then index, unlike SetDataPt. The list is padded with zeros up
      /// to the index, so gaps read back as 0.
      /// </summary>
      public void SetX(int xStep, int index)
      {
        while (xList.Count < (index + 1))
        {
          xList.Add(0);
        }
        xList[index] = xStep;
        // The count only grows here. Writing a lower index never shrinks it.
        if (NumPoints <= index)
        {
          NumPoints = index + 1;
        }
      }
      public void SetY(int yStep, int index)
      {
        while (yList.Count < (index + 1))
        {
          yList.Add(0);
        }
        yList[index] = yStep;
        if (NumPoints <= index)
        {
          NumPoints = index + 1;
        }
      }
      /// <summary>
      /// An index at or past the list length returns 0 instead of throwing, so callers can read
      /// past the end of a short trace.
      /// </summary>
      public int GetX(int index)
      {
        int Value = 0;
        if (index < xList.Count)
        {
          Value = xList[index];
        }
        return (Value);
      }
      public int GetY(int index)
      {
        int Value = 0;
        if (index < yList.Count)
        {
          Value = yList[index];
        }
        return (Value);
      }
      /// <summary>
      /// Linear scan of the first NumPoints x values for the first exact match. A miss also returns
      /// 0, so a caller cannot tell a miss from a match at row 0.
      /// </summary>
      public int FindRow(int xValue)
      {
        int index;
        for (index = 0; index < NumPoints; index++)
        {
          if (xList[index] == xValue)
          {
            return (index);
          }
        }
        return (0);
      }
      //remove duplicate entries
      public bool RemoveDuplicates()
      {
        // Compares each pair of points. When two x values match, the later point's y is copied
        // onto the earlier slot, the later point is removed by shifting the rest left, and the
        // count drops. Example: x={1,2,1}, y={10,20,30} gives x={1,2}, y={30,20} with NumPoints 2.
        bool removed = false;
        int xIndex, yIndex;
        for (xIndex = 0; xIndex < NumPoints - 1; xIndex++) //outer loop
        {
          for (yIndex = xIndex + 1; yIndex < NumPoints; yIndex++) // inner loop
          {
            if (xList[xIndex] == xList[yIndex])
            {
              // The x values are already equal here, so only the y copy changes anything. The
              // later point's y value is the one kept.
              xList[xIndex] = xList[yIndex];
              yList[xIndex] = yList[yIndex];
              for (int zIndex = yIndex; zIndex < NumPoints - 1; zIndex++)
              {
                xList[zIndex] = xList[zIndex + 1];
                yList[zIndex] = yList[zIndex + 1];
              }
              NumPoints--;
              // The point shifted into yIndex is checked on the next pass.
              yIndex--;
              removed = true;
            }
          }
        }
        return (removed);
      }
      // sort the high and lows, from low to high
      public void Sort()
      {
        // Bubble sort on x that swaps the y entry alongside, so pairs stay matched. Passes repeat
        // until one makes no swap. Only a strictly greater x swaps, so points with equal x keep
        // their order.
        int loop, temp;
        bool repeat;
        do
        {
          repeat = false;
          for (loop = 0; loop < NumPoints - 1; loop++)
          {
            if (xList[loop] > xList[loop + 1])
            {
              temp = xList[loop];
              xList[loop] = xList[loop + 1];
              xList[loop + 1] = temp;

              temp = yList[loop];
              yList[loop] = yList[loop + 1];
              yList[loop + 1] = temp;
              repeat = true;
            }
          }
        } while (repeat);
      }
    }

    //****************************************
    //
    // Class cPlotScreen
    //
    //****************************************
    public partial class cPlotScreen : Panel
    {
      public SplitContainer TitleSplit;
      public cTitleBar TitleBar;

      // Plot Data Struct
      public int xStepMin = -50;
      /// <summary>
      /// With the default step limits of -50 to 50 and 0.1 data per step, the axes span about -5 to
      /// 5 in data units. LoadPlotGrid overwrites all of these.
      /// </summary>
      public int yStepMin = -50;
      public int xStepMax = 50;
      public int yStepMax = 50;
      public double xDataPerStep = 0.1F;
      public double yDataPerStep = 0.1F;
      public int xStepsPerGrid = 10; // how many steps per grid
      public int yStepsPerGrid = 10;
      public int[] TabSelList;
      /// <summary>
      /// Holds the trace points, colours, enable flags and trace count that the table, the trace
      /// list and the plot all read.
      /// </summary>
      public cPlotData PlotData;
      public string VerticalConvMath = "";
      /// <summary>
      /// Overwritten by the ninth field of a Grid line in LoadPlotGrid.
      /// </summary>
      public int MaxPoints = 32;
      //
      public cView PlotTraceView;  //trace view
      public cView PlotTableView;  //table view

      public SplitContainer PlotSplitContainer;
      public SplitContainer PlotViewSplitContainer;
      public PlotControl plotControl;

      public StatusStrip PlotTopStrip;
      public ToolStripStatusLabel TopLabel1, TopLabel2;
      public StatusStrip PlotBottomStrip;
      public ToolStripStatusLabel BottomLabel1;
      public StatusStrip PlotLeftStrip;
      public ToolStripStatusLabel LeftLabel1;

      // combo box selections
      public int xUnitSel;
      public int yUnitSel;
      public int xLimitSel;
      public int yLimitSel;
      public int xMonSel;
      public int yMonSel;
      public int xGridUnitSel;
      public int yGridUnitSel;
      public int MonSelBallEnable;
      public int MonSelBallMatch;

      public bool Lock;
      public int PlotVarSel;
      public int PlotGridSel;
      public int BallVarSel;
      public int EnableVarSel;
      public int HelpSel;
      public int ImportSel;
      public cPlotScreen()
      {
        PlotData = new cPlotData();
        // Sixteen slots. Only slot 0 is set here.
        TabSelList = new int[16];
        TabSelList[0] = 0;

        // Form
        this.Location = new Point(0, 0);
        this.Size = new Size(768, 576);
        this.Padding = new Padding(0);
        BorderStyle = BorderStyle.None;
        this.Dock = DockStyle.Fill;
        

        // Splitter
        TitleSplit = new SplitContainer();
        // The top pane is fixed at 10 pixels for the title bar. The bottom pane holds the whole
        // plot area.
        this.Controls.Add(TitleSplit);
        TitleSplit.BorderStyle = BorderStyle.Fixed3D;
        TitleSplit.Location = new Point(0, 0);
        TitleSplit.Size = new Size(768, 576);
        TitleSplit.Dock = DockStyle.Fill;
        TitleSplit.IsSplitterFixed = true;
        TitleSplit.Panel2.BackgroundImage = BackImage;
        TitleSplit.Name = "TitleSplit";
        TitleSplit.Orientation = System.Windows.Forms.Orientation.Horizontal;
        TitleSplit.SplitterDistance = 10;
        TitleSplit.SplitterWidth = 1;
        TitleSplit.TabIndex = 5;
        // Title Bar
        try
        {
          // If the title bar constructor throws, the error is swallowed, TitleBar stays null and
          // the rest of the layout still builds.
          TitleBar = new cTitleBar();
          TitleSplit.Panel1.Controls.Add(TitleBar);
        }
        catch
        {

        }

        // The left pane is fixed at 200 pixels for the two grids. The right pane takes any extra
        // width when the panel resizes.
        PlotSplitContainer = new System.Windows.Forms.SplitContainer();
        TitleSplit.Panel2.Controls.Add(PlotSplitContainer);
        PlotSplitContainer.Location = new System.Drawing.Point(0, 0);
        PlotSplitContainer.Size = new System.Drawing.Size(768, 576);
        PlotSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
        PlotSplitContainer.SplitterDistance = 200;
        PlotSplitContainer.Visible = true;
        PlotSplitContainer.SplitterWidth = 5;
        PlotSplitContainer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        PlotSplitContainer.FixedPanel = FixedPanel.Panel1;


        plotControl = new PlotControl();
        // plotControl is added before the three strips. WinForms docks children from the last
        // added to the first, so the strips claim the top, bottom and left edges before the
        // Fill-docked plot takes the remaining area.
        PlotSplitContainer.Panel2.Controls.Add(plotControl);

        // Plot screen strips
        PlotTopStrip = new System.Windows.Forms.StatusStrip();
        PlotSplitContainer.Panel2.Controls.Add(PlotTopStrip);
        PlotBottomStrip = new System.Windows.Forms.StatusStrip();
        PlotSplitContainer.Panel2.Controls.Add(PlotBottomStrip);
        PlotLeftStrip = new System.Windows.Forms.StatusStrip();
        PlotSplitContainer.Panel2.Controls.Add(PlotLeftStrip);

        PlotSplitContainer.TabIndex = 1;



        //split container for both views
        PlotViewSplitContainer = new System.Windows.Forms.SplitContainer();
        // Stacks the trace list above the data table. The upper pane is fixed at 300 pixels.
        PlotSplitContainer.Panel1.Controls.Add(PlotViewSplitContainer);
        PlotViewSplitContainer.Location = new System.Drawing.Point(0, 0);

        PlotViewSplitContainer.Size = new System.Drawing.Size(200, 576);
        PlotViewSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
        PlotViewSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
        PlotViewSplitContainer.SplitterDistance = 300;
        PlotViewSplitContainer.Visible = true;
        PlotViewSplitContainer.SplitterWidth = 5;
        PlotViewSplitContainer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        PlotViewSplitContainer.FixedPanel = FixedPanel.Panel1;
        PlotViewSplitContainer.TabIndex = 1;


        PlotTraceView = new cView(); //trace view
        PlotViewSplitContainer.Panel1.Controls.Add(PlotTraceView);


        // The right-click menu offers Paste, which loads a .csv file named on the clipboard into a
        // trace.
        System.Windows.Forms.ContextMenuStrip RtClickStrip = new ContextMenuStrip();
        ToolStripMenuItem PasteItem = new System.Windows.Forms.ToolStripMenuItem();
        PasteItem.Name = "PasteItem";
        PasteItem.Size = new System.Drawing.Size(152, 22);
        PasteItem.Text = "Paste";
        PasteItem.Click += new System.EventHandler(this.PasteItem_Click);
        RtClickStrip.Items.AddRange(new ToolStripItem[] { PasteItem });

        PlotTraceView.ContextMenuStrip = RtClickStrip;
        // Four columns, all read-only and not sortable, so clicks act through the event handlers
        // rather than by editing cells.
        PlotTraceView.View.AllowUserToAddRows = false;
        PlotTraceView.View.AllowUserToDeleteRows = false;
        PlotTraceView.View.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        PlotTraceView.View.Columns.AddRange(new DataGridViewColumn[] {new DataGridViewTextBoxColumn()});
        PlotTraceView.View.Columns.AddRange(new DataGridViewColumn[] {new DataGridViewTextBoxColumn()});
        PlotTraceView.View.Columns.AddRange(new DataGridViewColumn[] {new DataGridViewTextBoxColumn()});
        PlotTraceView.View.Columns.AddRange(new DataGridViewColumn[] {new DataGridViewTextBoxColumn()});
        PlotTraceView.Dock = System.Windows.Forms.DockStyle.Fill;
        PlotTraceView.View.Dock = System.Windows.Forms.DockStyle.Fill;
        PlotTraceView.Location = new System.Drawing.Point(0, 0);
        PlotTraceView.View.RowHeadersVisible = false;
        PlotTraceView.Size = new System.Drawing.Size(200, 300);
        PlotTraceView.TabIndex = 1;
        PlotTraceView.View.RtClickOff = true;
        PlotTraceView.View.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;

        PlotTraceView.View.Columns[0].HeaderText = "Trace";
        PlotTraceView.View.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
        PlotTraceView.View.Columns[0].ReadOnly = true;
        PlotTraceView.View.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

        PlotTraceView.View.Columns[1].HeaderText = "Edit";
        PlotTraceView.View.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
        PlotTraceView.View.Columns[1].ReadOnly = true;
        PlotTraceView.View.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

        PlotTraceView.View.Columns[2].HeaderText = "View";
        PlotTraceView.View.Columns[2].SortMode = DataGridViewColumnSortMode.NotSortable;
        PlotTraceView.View.Columns[2].ReadOnly = true;
        PlotTraceView.View.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

        PlotTraceView.View.Columns[3].HeaderText = "Color";
        PlotTraceView.View.Columns[3].SortMode = DataGridViewColumnSortMode.NotSortable;
        PlotTraceView.View.Columns[3].ReadOnly = true;
        PlotTraceView.View.Columns[3].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;


        // Two editable columns hold the selected trace's x and y values in display units. Edits
        // come back through DataViewEvent.
        PlotTableView = new cView(); //table view
        PlotViewSplitContainer.Panel2.Controls.Add(PlotTableView);
        PlotTableView.Location = new System.Drawing.Point(0, 0);
        PlotTableView.Size = new System.Drawing.Size(200, 200);
        PlotTableView.View.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        PlotTableView.View.AllowUserToAddRows = false;
        PlotTableView.View.AllowUserToDeleteRows = false;

        PlotTableView.View.RowHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
        PlotTableView.View.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

        PlotTableView.View.HeaderReadOnly = false;
        PlotTableView.View.GridColor = Color.Blue;
        PlotTableView.Dock = System.Windows.Forms.DockStyle.Fill;
        PlotTableView.View.Dock = System.Windows.Forms.DockStyle.Fill;
        PlotTableView.View.Size = new Size(1000, 1000);

        PlotTableView.View.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
        PlotTableView.View.ReadOnly = false;
        PlotTableView.View.Columns.AddRange(new DataGridViewColumn[] {new DataGridViewTextBoxColumn()});
        PlotTableView.View.Columns.AddRange(new DataGridViewColumn[] {new DataGridViewTextBoxColumn()});

        PlotTableView.View.RowHeadersVisible = false;
        PlotTableView.View.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
        PlotTableView.TabIndex = 2;
        PlotTableView.View.RtClickOff = true;
        PlotTableView.View.ConvColumn = true;

        // One right-aligned style is shared by both columns so the numbers line up.
        DataGridViewCellStyle Xdatastyle = new DataGridViewCellStyle();
        Xdatastyle.Alignment = DataGridViewContentAlignment.MiddleRight;
        // These placeholder headers are replaced with monitor names by LoadAxisText.
        PlotTableView.View.Columns[0].HeaderText = "_X_data_";
        PlotTableView.View.Columns[0].DefaultCellStyle = Xdatastyle;
        PlotTableView.View.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
        PlotTableView.View.Columns[0].ReadOnly = false;

        PlotTableView.View.Columns[1].HeaderText = "_Y_data_";
        PlotTableView.View.Columns[1].DefaultCellStyle = Xdatastyle;
        PlotTableView.View.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
        PlotTableView.View.Columns[1].ReadOnly = false;

        //
        // plotControl
        //
        plotControl.Dock = System.Windows.Forms.DockStyle.Fill;
        plotControl.Location = new System.Drawing.Point(0, 0);
        plotControl.Size = new System.Drawing.Size(447, 334);
        plotControl.TabIndex = 0;

        
        // TopLabel1 springs to fill the strip. TopLabel2 is a fixed-width yellow box for the mouse
        // position written by LoadTopLabel.
        TopLabel1 = new ToolStripStatusLabel();
        TopLabel2 = new ToolStripStatusLabel();

        PlotTopStrip.Items.AddRange(new ToolStripItem[] {TopLabel1,TopLabel2});

        PlotTopStrip.Dock = System.Windows.Forms.DockStyle.Top;
        PlotTopStrip.AutoSize = true;
        TopLabel1.AutoSize = true;
        TopLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        TopLabel1.Spring = true;
        TopLabel1.Text = "Top Label";
        PlotTopStrip.Visible = true;
        TopLabel1.Visible = true;

        TopLabel2.AutoSize = false;
        // The starting size only lasts until OnSizeChanged fits the box to the strip height and
        // the measured text width.
        TopLabel2.Size = new Size(100, 100);
        TopLabel2.TextAlign = ContentAlignment.MiddleCenter;
        TopLabel2.BackColor = Color.Yellow;
        TopLabel2.Visible = true;

        BottomLabel1 = new ToolStripStatusLabel();
        PlotBottomStrip.Items.AddRange(new ToolStripItem[] { BottomLabel1 });

        PlotBottomStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
        BottomLabel1.Alignment = ToolStripItemAlignment.Right;
        PlotBottomStrip.AutoSize = true;
        BottomLabel1.AutoSize = true;
        BottomLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        BottomLabel1.Spring = true;
        BottomLabel1.Text = "Bottom Label";
        PlotBottomStrip.Visible = true;
        BottomLabel1.Visible = true;

        LeftLabel1 = new ToolStripStatusLabel();
        PlotLeftStrip.Items.AddRange(new ToolStripItem[] { LeftLabel1 });

        PlotLeftStrip.Dock = System.Windows.Forms.DockStyle.Left;
        // Rotates the left strip's text so the y-axis label reads along the plot's left edge.
        PlotLeftStrip.TextDirection = System.Windows.Forms.ToolStripTextDirection.Vertical270;
        PlotLeftStrip.AutoSize = true;
        LeftLabel1.AutoSize = true;
        LeftLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        LeftLabel1.Spring = true;
        LeftLabel1.Text = "Left Label";
        PlotLeftStrip.Visible = true;
        LeftLabel1.Visible = true;

        // Events
        PlotTraceView.View.CellClick += new DataGridViewCellEventHandler(PlotTraceView_CellClick);
        PlotTraceView.View.CellPainting += new DataGridViewCellPaintingEventHandler(PlotTraceView_CellPainting);
        plotControl.PlotEvent += new PlotControl.PlotEventHandler(plotControl_PlotEvent);
        // A table edit reports the edited column and row to PlotDataView_DataViewEvent, which
        // rebuilds the trace.
        PlotTableView.View.DataViewEvent += new cDataView.DataViewEventHandler(PlotDataView_DataViewEvent);
        PlotTraceView.View.CellMouseEnter += new DataGridViewCellEventHandler(PlotTraceView_CellMouseEnter);
        PlotTraceView.View.CellMouseLeave += new DataGridViewCellEventHandler(PlotTraceView_CellMouseLeave);
      }
      private void PasteItem_Click(object sender, EventArgs e)
      {
        // The clipboard text is treated as a file path. Only text ending in ".csv"
        // (case-sensitive) is loaded, into the last row of the trace list, with SetRadioButtonData
        // set true before the load and false after it.
        IDataObject iData = Clipboard.GetDataObject();

        // Determines whether the data is in a format you can use.
        if (iData.GetDataPresent(DataFormats.Text))
        {
          // Yes it is, so load the named file into the last trace.
          string filename = (string)iData.GetData(DataFormats.Text);
          if (filename.EndsWith(".csv"))
          {
            int trace = PlotTraceView.View.RowCount - 1;
            SetRadioButtonData(trace, true);
            LoadFileTrace(trace, filename);
            SetRadioButtonData(trace, false);
          }
        }
      }
      /// <summary>
      /// Sets TopLabel2 to the strip height and to the width of "12345 12345" in the panel font, so
      /// two five-character values fit.
      /// </summary>
      protected override void OnSizeChanged(EventArgs e)
      {
        // Setting Size in the constructor raises this event before the strips exist, so the null
        // check skips that first call.
        if (PlotTopStrip != null)
        {
          TopLabel2.Height = PlotTopStrip.Height;
          Graphics gfx = PlotTopStrip.CreateGraphics();
          TopLabel2.Width = (int)gfx.MeasureString("12345 12345", Font).Width;
          // Graphics from CreateGraphics must be disposed by the caller.
          gfx.Dispose();
        }
        base.OnSizeChanged(e);
      }

      private void PlotTraceView_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
      {
        // The tooltip is a single static one on Form1, shared by every screen.
        FenriFen.Form1.toolTip1.Hide(PlotTraceView);
      }

      private void PlotTraceView_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
      {
        // Only data rows of the Trace column show help. A row index of -1 is the header row.
        int row = e.RowIndex;
        int col = e.ColumnIndex;

        if ((col == 0) && (row >= 0))
        {
          int xPos; int yPos; int EnableSel; bool enable;
          // The tooltip appears 40 pixels to the right of the column's help location and stays for
          // 30000 ms unless the mouse leaves the cell first.
          xPos = PlotTraceView.View.xHelpLocation(col) + 40;
          yPos = PlotTraceView.View.yHelpLocation(row);
          // Help is shown only for traces whose enable selection passes GetDisplayEnable, using
          // the row's help index in the selected plot variable.
          EnableSel = PlotData.EnableList[row];
          enable = GetDisplayEnable(EnableSel);
          if (enable)
          {
            cPlotVarData PD = GetPlotVarItem(PlotVarSel);
            if (PD != null)
            {
              string strData = GetHelpStr(PD.HelpIndexList[row]);
              FenriFen.Form1.toolTip1.Show(strData, PlotTraceView, xPos, yPos, 30000);
            }
          }
        }
      }

      protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
      {
        // Delete while the table has focus removes the selected rows from the selected trace. The
        // trace is copied aside, emptied, then refilled with only the unselected rows, packed from
        // index 0. Example: with four points and rows 1 and 2 selected, points 0 and 3 become
        // indices 0 and 1.
        if (keyData.Equals(Keys.Delete) && PlotTableView.View.Focused)
        {
          cTraceData oTraceData = new cTraceData();

          int trace = plotControl.TraceSelect;
          int tableCnt, xIndex, index;
          tableCnt = PlotData.GetPntCnt(trace);

          //save trace
          for (xIndex = 0; xIndex < tableCnt; xIndex++)
          {
            oTraceData.SetDataPt(xIndex, PlotData.TraceData[trace].GetX(xIndex), PlotData.TraceData[trace].GetY(xIndex));
          }

          //reset trace
          PlotData.TraceData[trace].NumPoints = 0;
          index = 0;

          //recover trace
          for (xIndex = 0; xIndex < tableCnt; xIndex++)
          {
            // Table rows match the trace's points in order, so row xIndex stands for point xIndex.
            // Rows whose x cell is selected or empty are skipped.
            if ((!(PlotTableView.View.Rows[xIndex].Cells[0].Selected)) && PlotTableView.View.Rows[xIndex].Cells[0].Value != null)
            {
              PlotData.SetPlotDataPt(trace, index, oTraceData.GetX(xIndex), oTraceData.GetY(xIndex));
              index++;
            }
          }

          // If every row was deleted, the first original point is put back, so the trace still has
          // one point.
          if (index == 0)
          {
            PlotData.SetPlotDataPt(trace, 0, oTraceData.GetX(0), oTraceData.GetY(0));
          }

          //resort traces
          PlotData.SortTraceData(trace);

          //load trace to variable
          PlotDataToPlotVar(PlotVarSel, PlotData, trace + 1); //function requires trace to start at 1
          
          LoadPlotData();
          PlotUpDate();
          EditDirty = true;
          // EditXfer is set only when the live connection is Ready. EditDirty is set either way.
          if (LiveConnectState == ConnectState.Ready)
          {
            EditXfer = true;
          }
          
        }

        // The key still goes to the base handling after the trace is rebuilt.
        return base.ProcessCmdKey(ref msg, keyData);

      }

      /// <summary>
      /// Both checks let this run before the views or their grids exist.
      /// </summary>
      public void CalcPlotSize()
      {
        if ((PlotTraceView != null) && (PlotTraceView.View != null))
        {
          PlotTraceView.View.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
        }
        if ((PlotTableView != null) && (PlotTableView.View != null))
        {
          PlotTableView.View.Invalidate();
        }
      }

      //************************************************************************
      //*
      //*		PlotDataView
      //*
      //************************************************************************
      void PlotDataView_DataViewEvent(int EditCol, int EditRow)
      {
        // The table must have no more than 64 rows, the size of this buffer.
        int[] xList = new int[64];
        int xListCnt = 0;
        int xData, yData, index;
        int trace = plotControl.TraceSelect;  // get the currently selected trace
        // Rows is the index of the last table row. Example: with RowCount 5, Rows is 4. Rows 0 to
        // 4 are read, but only the first 4 take part in the duplicate check unless row 4 is the
        // one being edited.
        int Rows = PlotTableView.View.RowCount - 1; //don't check the extra+1 row
        for (int row = 0; row <= Rows; row++)
        {
          xList[row] = GetPlotTableXy(row, 0);
        }
        xListCnt = Rows;

        // The last row will not be in the table yet, so include it, when checking for duplicate
        if (EditRow == Rows)
        {
          xListCnt += 1;
        }

        // On a duplicate x the trace data is left unchanged and nothing is written back.
        if (DuplicateList(xList, xListCnt))
        {
          MessageBox.Show("Error entering data.  Point already exists.");
          return;
        }

        //if no duplicates right to variable
        for (index = 0; index < (Rows); index++) // dont want last row because it's an empty row
        {
          // get the data points
          xData = GetPlotTableXy(index, 0);
          yData = GetPlotTableXy(index, 1);
          PlotData.SetPlotDataPt(trace, index, xData, yData);
        }

        // save the last entry
        if (EditRow == Rows)
        {
          // get the data points
          xData = GetPlotTableXy(EditRow, 0);
          yData = GetPlotTableXy(EditRow, 1);
          PlotData.SetPlotDataPt(trace, EditRow, xData, yData);
        }
        // Sorting is needed because an edited x value can land out of order.
        PlotData.SortTraceData(trace); //if no duplicates, must sort
        PlotDataToPlotVar(PlotVarSel, PlotData, trace + 1);
        LoadPlotData();
        PlotUpDate();
        EditDirty = true;
        if (LiveConnectState == ConnectState.Ready)
        {
          EditXfer = true;
        }
      }

      //function that checks to see if there are duplicates in the entered list, returns true if theres a duplicate
      public bool DuplicateList(int[] xList, int xListCnt)
      {

        int xIndex, yIndex;
        for (xIndex = 0; xIndex < xListCnt; xIndex++)
        {
          for (yIndex = 0; yIndex < xListCnt; yIndex++)
          {
            if ((xIndex != yIndex) && (xList[xIndex] == xList[yIndex]))
            {
              return true;
            }
          }
        }
        return false;
      }

      //************************************************************************
      //*
      //*		Plot Memory File I/O
      //*
      //************************************************************************
      public void WriteTraceColor(StreamWriter sw, int PlotNumber)
      {
        int index;
        int TraceCount = PlotData.TraceCount;
        for (index = 0; index < TraceCount; index++)
        {
          sw.Write("TraceColor=" + PlotNumber.ToString() + "," + index.ToString() + ",");
          Color foreColor = PlotData.TraceColor[index];
          sw.Write(foreColor.ToArgb().ToString());
          sw.WriteLine("");
        }
      }
      /// <summary>
      /// Trace numbers at or above TraceCount are ignored. Otherwise the colour is stored in
      /// PlotData, in the Color column cell of the trace list (column 3, row trace) and in the plot
      /// control, and both controls are repainted.
      /// </summary>
      public void StoreTraceColor(int trace, Color MyColor)
      {
        if (trace < PlotData.TraceCount)
        {
          PlotData.TraceColor[trace] = MyColor;
          PlotTraceView.View[3, trace].Style.ForeColor = MyColor;
          plotControl.TraceColor[trace] = MyColor;
          PlotTraceView.View.Invalidate();
          plotControl.Invalidate();
        }
      }
      /// <summary>
      /// Turns a table cell into a plot step. The cell text is parsed to a double, mapped to a step
      /// by ReverseMath using that column's unit and limit selections, then clamped to the unit's
      /// range. Example: with a range of -50 to 50, a computed step of 73 returns 50.
      /// </summary>
      private int GetPlotTableXy(int row, int col)
      {
        int unitSel = PlotTableView.View.ViewUnitSel[col];
        int limitSel = PlotTableView.View.ViewLimitSel[col];
        string strData = PlotTableView.View[col, row].Value.ToString();
        double doubleData = StrThemToDouble(strData);
        int step = ReverseMath(doubleData, unitSel, limitSel);
        int stepMin = GetUnitsMin(unitSel, limitSel);
        int stepMax = GetUnitsMax(unitSel, limitSel);
        if (step < stepMin) step = stepMin;
        if (step > stepMax) step = stepMax;
        return (step);
      }
      /// <summary>
      /// Recomputes only the traces flagged as reference lines in the selected plot variable. Other
      /// traces, and every trace when no variable is selected, are left as they are.
      /// </summary>
      public void CalcPlotLine()
      {
        cPlotVarData PD;
        cXyList XyList;
        int TraceCount;
        int xData, yData;

        PD = GetPlotVarItem(PlotVarSel);
        if (PD != null)
        {
          TraceCount = PD.TraceCount;
          for (int index = 0; index < TraceCount; index++)
          {
            // is this a reference line
            if (PD.RefLine[index])
            {
              XyList = CalcVarMath(PD.strRefMath[index]);
              // A result with no points becomes a single point at x 0 with the result's value as
              // y.
              if (XyList.XyCount == 0) // this is for reference vars
              {
                xData = 0;
                yData = ConvertToInt32(XyList.Value);
                PlotData.SetPlotDataPt(index, 0, xData, yData);
                PlotData.SetPntCnt(index, 1);
              }
              // A result with points is copied point by point, and the trace count is set to that
              // number of points.
              if (XyList.XyCount > 0) // this is for live vars
              {
                for (int xyindex = 0; xyindex < XyList.XyCount; xyindex++)
                {
                  xData = ConvertToInt32(XyList.xData[xyindex]);
                  yData = ConvertToInt32(XyList.yData[xyindex]);
                  PlotData.SetPlotDataPt(index, xyindex, xData, yData);
                }
                PlotData.SetPntCnt(index, XyList.XyCount);
              }
            }
          }
        }
      }

      protected override void Dispose(bool disposing)
      {
        // The plot data is cleared before the base control is disposed.
        PlotData.Clear();
        base.Dispose(disposing);
      }
      // This could be one, two, three, or up to 16 traces
      public void LoadPlotTrace(string Buff, int ReLoad)
      {
        // Each comma-separated word activates the trace at its position, so "a,b" activates traces
        // 0 and 1. The ReLoad argument is not read.
        string[] Words = Buff.Split(',');
        for (int index = 0; index < Words.Length; index++)
        {
          PlotData.ActivateTrace(Words[index], index, 0, 0);
        }
      }
      public void LoadPlotConv(string Buff)
      {
        // Conv=xMonSel,yMonSel,xUnitSel,yUnitSel, xGridUnitSel, yGridUnitSel
        //    0       1      2      3      4          5
        string[] Words = Buff.Split(',');

        // Fewer than four fields changes nothing. Four or five fields set the monitor and unit
        // selections, and six or more also set the grid units.
        if (Words.Length >= 4)
        {
          xMonSel = DecodeMcode(Words[0]);
          yMonSel = DecodeMcode(Words[1]);
          xUnitSel = DecodeUcode(Words[2]);
          yUnitSel = DecodeUcode(Words[3]);
          // The table takes the same unit selections, so GetPlotTableXy converts x and y cells
          // with the axis units.
          PlotTableView.View.ViewUnitSel[0] = xUnitSel;
          PlotTableView.View.ViewUnitSel[1] = yUnitSel;
        }
        if (Words.Length >= 6)
        {
          xGridUnitSel = DecodeUcode(Words[4]);
          yGridUnitSel = DecodeUcode(Words[5]);
        }

      }
      public void LoadPlotGrid(string Buff)
      {
        // Grid=xStepMin,yStepMin,xStepMax,yStepMax,xDataPerStep,yDataPerStep,xSteps,ySteps,MaxPoints
        //         0          1         2         3         4         5         6      7      8
        string[] Words = Buff.Split(',');
        // Only a line with exactly nine fields is applied. Any other count leaves every grid field
        // as it was.
        if (Words.Length == 9)
        {
          xStepMin = StrToInt32(Words[0]);
          yStepMin = StrToInt32(Words[1]);
          xStepMax = StrToInt32(Words[2]);
          yStepMax = StrToInt32(Words[3]);
          // The two data-per-step fields are parsed by StrUsToDouble. The other seven are parsed
          // by StrToInt32.
          xDataPerStep = StrUsToDouble(Words[4]);
          yDataPerStep = StrUsToDouble(Words[5]);
          xStepsPerGrid = StrToInt32(Words[6]);
          yStepsPerGrid = StrToInt32(Words[7]);
          MaxPoints = StrToInt32(Words[8]);
        }
      }
      public void LoadAxisText()
      {
        // actually load a line of text for each axis, no name for ball axis
        // X/Y  monitor 1  monitor 2
        // 
        int xIndex = xMonSel - 1;
        // The monitor selections start at 1, while the name and unit lookups start at 0, so an
        // xMonSel of 3 reads monitor index 2.
        int yIndex = yMonSel - 1;
        string xName = GetMonitorName(xIndex);
        string yName = GetMonitorName(yIndex);
        string xUnits = GetMonitorUnits(xIndex);
        string yUnits = GetMonitorUnits(yIndex);

        // The top label reads as y against x, and the bottom and left labels add each axis's
        // units.
        TopLabel1.Text = yName + "  vs  " + xName;
        BottomLabel1.Text = xName + "   " + xUnits;
        LeftLabel1.Text = yName + "    " + yUnits;

        // Load the data Grid title
        PlotTableView.View.Columns[0].HeaderText = xName + "  ";
        PlotTableView.View.Columns[1].HeaderText = yName;
      }
      public void LoadTopLabel()
      {
        // The plot control formats the mouse position. The two values are joined with two spaces
        // into the box sized in OnSizeChanged.
        string xStr = plotControl.GetMouseDataX();
        string yStr = plotControl.GetMouseDataY();
        TopLabel2.Text = xStr + "  " + yStr;
      }
    }
  }
}
