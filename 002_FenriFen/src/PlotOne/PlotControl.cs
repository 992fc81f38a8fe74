/*
 * A WinForms control that draws up to 32 traces of integer step points on a dotted grid, with tick
 * labels produced through Form1's conversion helpers, and lets the user edit the selected trace by
 * mouse dragging, a right-click menu and the keyboard. cXyTrace holds each trace as index-aligned
 * X and Y lists in step units. CalcGrid turns the control's current size into pixels per step, and
 * the step/pixel converters read that scale, so CalcGrid runs before each paint, hit test, drag or
 * insert. Every edit raises PlotEvent and invalidates the control. The mouse and key handlers
 * share TraceSelect, DataIndex, the stored mouse-down position and the drag and Shift flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FenriFen;

namespace PlotOne
{
    /// <summary>
    /// All geometry is kept in integer steps. Pixel positions are recomputed from the control's
    /// current size on every paint and are never stored in a trace.
    /// </summary>
    public class PlotControl : UserControl
    {
        /// <summary>
        /// The bool is false for the events raised on each drag move. It is true for mouse-up, key
        /// edits, add and delete, and Tab selection.
        /// </summary>
        public delegate void PlotEventHandler(bool PlotXfer);

        // xStepMin and xStepMax are derived from the following values:
        // xDataMin and xDataMax are bytes read from the USB port
        // xDataPerStep is a scale factor between above and below
        // xStepMin is the minimum allowable number of points in X
        // xStepMax is the maximum allowable number of points in X
        // xGridMin in the screen location of the lower left edge of the screen grid
        // xGridMax in the screen location of the lower right edge of the screen grid
        // where later, the mouse location on the screen will be interpreted
        // to determine requested steps to move a data point

        public const int MAX_TRACES = 32;  // maximum number of traces user can display
        /// <summary>
        /// DrawPlots only visits traces below this count, and ProcessCmdKey only acts when
        /// TraceSelect is below it. InitPlots sets it to 1.
        /// </summary>
        public int NumPlots;  // actual number of traces in use
        /// <summary>
        /// The right-click handler only enables Add Dot below this count, and AddDotMenuItem_Click
        /// and DeleteDot clamp their working count to it.
        /// </summary>
        public int MaxPoints = 32; // used for hardware dots per trace
        /// <summary>
        /// These are pixel margins around the grid. The left margin also holds the Y labels, which
        /// are right-aligned against it. The bottom margin holds the X labels. The Y margins are
        /// measured up from the bottom edge.
        /// </summary>
        const int X_GRID_OFFSET_LEFT = 25;
        const int X_GRID_OFFSET_RIGHT = 20;
        const int Y_GRID_OFFSET_TOP = 10;
        const int Y_GRID_OFFSET_BOTTOM = 25;
        /// <summary>
        /// CalcGrid spreads these step ranges across the grid pixels. MovePointUp and MovePointDown
        /// keep every Y inside yStepMin..yStepMax, and the arrow keys keep X inside
        /// xStepMin..xStepMax.
        /// </summary>
        public int xStepMin = -50;
        public int yStepMin = -50;
        public int xStepMax = 50;
        public int yStepMax = 50;
        /// <summary>
        /// The 0.1f literal is a float widened to double, so the stored value is only close to 0.1.
        /// DrawVertLine divides MonData by it: 100 / 0.1 gives about 1000 steps, which lands on the
        /// right grid edge with the default range.
        /// </summary>
        public double xDataPerStep = 0.1f;
        public double yDataPerStep = 0.1f;

        public int xStepsPerGrid = 10;
        public int yStepsPerGrid = 10;


        /// <summary>
        /// Holds one trace as parallel X and Y step lists. NumPoints is the logical count and may
        /// be smaller than the lists, because shrinking NumPoints never removes list entries. GetX
        /// and GetY return 0 past the end of a list.
        /// </summary>
        public class cXyTrace
        {
            System.Collections.Generic.List<int> xList;
            System.Collections.Generic.List<int> yList;
            public int NumPoints;

            public cXyTrace()
            {
                xList = new System.Collections.Generic.List<int>();
                yList = new System.Collections.Generic.List<int>();
                NumPoints = 0;
            }

            /// <summary>
            /// Writing past the end grows both lists and raises NumPoints to index + 1.
            /// </summary>
            public void SetPoint(int xStep, int yStep, int index)
            {
                SetX(xStep, index);
                SetY(yStep, index);
            }
            /// <summary>
            /// Empties both lists, so afterwards every GetX and GetY returns 0 until points are set
            /// again.
            /// </summary>
            public void ClearTrace()
            {
                NumPoints = 0;
                xList.Clear();
                yList.Clear();
            }
            /// <summary>
            /// This only ever lowers the count. For example, with NumPoints 5, SetPntCount(8)
            /// leaves it at 5.
            /// </summary>
            public void SetPntCount(int PtCnt)
            {
                if (NumPoints > PtCnt)
                {
                    NumPoints = PtCnt;
                }
            }
            /// <summary>
            /// Pads the list with zeros up to the index. For example, on an empty trace SetX(7, 3)
            /// gives [0,0,0,7] and NumPoints 4. The Y list is not touched, so the Y of the new
            /// points reads as 0.
            /// </summary>
            public void SetX(int xStep, int index)
            {
                while (xList.Count < index + 1)
                xList.Add(0);
                xList[index] = xStep;
                if (NumPoints <= index)
                {
                    NumPoints = index + 1;
                }
            }
            public void SetY(int yStep, int index)
            {
                while (yList.Count < index + 1)
                    yList.Add(0);
                yList[index] = yStep;
                if (NumPoints <= index)
                {
                    NumPoints = index + 1;
                }
            }
            /// <summary>
            /// Indexes past the list end return 0. The index must not be negative, because List
            /// indexing throws for negative values.
            /// </summary>
            public int GetX(int index)
            {
                int y = 0;
                if (index < xList.Count)
                    y = xList[index];
                return(y);
            }
            public int GetY(int index)
            {
                int y = 0;
                if (index < yList.Count)
                    y = yList[index];
                return (y);
            }

        } // end of cXyTrace class

        /// <summary>
        /// These four arrays are parallel, with MAX_TRACES entries each, indexed by trace number.
        /// </summary>
        public cXyTrace[] TraceList;
        public Color[] TraceColor;
        public bool[] TraceOn;  // true if plot is to be dsplayed
        public bool[] TraceLock;  // true if Trace Lock turned on

        /// <summary>
        /// OnPaint and the mouse handlers index the arrays with this without a range check, so it
        /// must stay within 0..MAX_TRACES-1.
        /// </summary>
        public int TraceSelect; // index of current plot selected

        /// <summary>
        /// These selections are only passed through to Form1.ForwardMath, ReverseMath and
        /// GetFmtStr. LoadUnits and LoadLimits set them.
        /// </summary>
        public int xUnitSel;    // index of X local math language selected
        public int yUnitSel;    // index of Y local math language selected
        public int xLimitSel;   // index of X active limits selected
        public int yLimitSel;   // index of Y active limits selected
        public int xGridUnitSel;  // index of the X local language grid spacing selected
        public int yGridUnitSel;  // index of the Y local language grid spacing selected
        public int xMonitorSel;  // index of language for monitor and alarm checkboxes

        /// <summary>
        /// DrawVertLine divides this by xDataPerStep to place the red line.
        /// </summary>
        public int MonData = 100; // hardware monitor value

        public event PlotEventHandler PlotEvent;

        // these values are for finding mouse location on screen
        double xLangMin = 0;  // the minimum value possible in X
        /// <summary>
        /// CalcLangGrid overwrites these axis bounds and tick spacings on every paint, so the
        /// initial values only last until the first paint.
        /// </summary>
        double xLangMax = 100; // the maximum value possible in X
        double yLangMin = 0;
        double yLangMax = 100;
        double xLangStep = 10;  // the amount X changes between grid lines
        double yLangStep = 10;

        /// <summary>
        /// CalcGrid sets these bounds. The X bounds are pixels from the left edge. The Y bounds are
        /// pixels up from the bottom edge, and YStepToScreenGrid flips them into screen
        /// coordinates.
        /// </summary>
        int xGridMin; // the minimum X position in screen pixels for the grid
        int xGridMax = 100; // the maximum X position in screen pixels for the grid
        int yGridMin;
        int yGridMax = 100;
        /// <summary>
        /// This is pixels per step. For example, a 545-pixel-wide control gives a 500-pixel grid,
        /// which divided by 100 steps is 5 pixels per step.
        /// </summary>
        double xGridStep = 1; // scale factor to convert steps to screen pixels
        double yGridStep = 1;

        /// <summary>
        /// Set by a left mouse-down on a dot and cleared by a left mouse-up. While it is set, mouse
        /// moves drag the point instead of only updating the cursor.
        /// </summary>
        bool DragActive = false;
        /// <summary>
        /// Set in OnKeyDown when Shift is the only modifier and cleared on any key release. DragDot
        /// reads it to move the whole trace instead of one point.
        /// </summary>
        bool ShiftKeyOn = false;

        /// <summary>
        /// Updated on every mouse move and at the start of a drag. The GetMouseData methods read
        /// these values.
        /// </summary>
        public int LastMouseX;
        public int LastMouseY;

        /// <summary>
        /// Every mouse-down sets this to the hit dot, or to -1 when no dot is hit. Tab cycles it,
        /// AddDot sets it to the new point, and DrawTrace highlights the point at this index.
        /// </summary>
        int DataIndex; // index of selected data point in dragging mode

        /// <summary>
        /// These hold the last mouse-down position, so the context menu handlers act where the
        /// right-click happened rather than where the menu item was clicked.
        /// </summary>
        int xMouse;
        int yMouse;

        private System.ComponentModel.IContainer components;

        // initialize the pulse graph
        public PlotControl()
        {
            // OnPaint clears and redraws the whole surface on every Invalidate, including each
            // drag move. Double buffering with painting confined to WM_PAINT draws into a back
            // buffer, so the cleared background does not flash.
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer,
                true   // last boolean argument specifies setting control styles value
            ); // end of SetStyle
            UpdateStyles();
            // InitPlots must run before the first paint, because OnPaint reads
            // TraceLock[TraceSelect].
            InitializeComponent();
            InitMouse();
            InitPlots();
            InitPopUpMenu();
        }
        void InitMouse()
        {
            this.SuspendLayout();
            this.MouseDown += new MouseEventHandler(PlotCtrl_MouseDown);
            this.MouseMove += new MouseEventHandler(PlotCtrl_MouseMove);
            this.MouseUp += new MouseEventHandler(PlotCtrl_MouseUp);
            this.ResumeLayout(false);
        }
        /// <summary>
        /// All 32 traces are created empty, black, off and unlocked, so any index can be read
        /// safely. Trace 0 starts with one point at step (0,0) and is turned on.
        /// </summary>
        void InitPlots()
        {
            TraceList = new cXyTrace[MAX_TRACES];
            TraceColor = new Color[MAX_TRACES];
            TraceOn = new bool[MAX_TRACES];
            TraceLock = new bool[MAX_TRACES];

            for (int i = 0; i < MAX_TRACES; i++)
            {
                TraceList[i] = new cXyTrace();
                TraceColor[i] = Color.Black;
                TraceOn[i] = false;
                TraceLock[i] = false;
            }

            TraceList[0].SetPoint(0, 0, 0);
            TraceOn[0] = true;
            NumPlots = 1;
        }

        // load some default values 
        public void LoadUnits(int xMathSel, int yMathSel, int xAxisMath, int yAxisMath, int xMonSel)
        {
            // This only stores the selections. Nothing repaints until the caller invalidates the
            // control.
            xUnitSel = xMathSel;
            yUnitSel = yMathSel;
            xGridUnitSel = xAxisMath;
            yGridUnitSel = yAxisMath;
            xMonitorSel = xMonSel;
        }

        public void LoadLimits(int xMathSel, int yMathSel)
        {
            // As with LoadUnits, the new limits only take effect at the next paint.
            xLimitSel = xMathSel;
            yLimitSel = yMathSel;
        }

        // pop up menu for insertion and deletion of plot points
        ContextMenuStrip PopUpMenu;
        ToolStripMenuItem AddDotMenuItem;
        ToolStripMenuItem DelDotMenuItem;
        ToolStripMenuItem PasteMenuItem;
        /// <summary>
        /// Both dot items start disabled. PlotCtrl_MouseDown enables at most one of them on each
        /// right-click, depending on whether a dot was hit.
        /// </summary>
        void InitPopUpMenu()
        {
            PopUpMenu = new ContextMenuStrip();
            this.ContextMenuStrip = PopUpMenu;
            AddDotMenuItem = new ToolStripMenuItem();
            DelDotMenuItem = new ToolStripMenuItem();
            PasteMenuItem = new ToolStripMenuItem();
            PopUpMenu.Items.AddRange(new ToolStripItem[] { AddDotMenuItem, DelDotMenuItem });
            PopUpMenu.Name = "PopUpMenu";
            AddDotMenuItem.Name = "AddDotMenuItem";
            AddDotMenuItem.Text = "Add Dot";
            AddDotMenuItem.Enabled = false;
            AddDotMenuItem.Click += new System.EventHandler(AddDotMenuItem_Click);
            DelDotMenuItem.Name = "DelDotMenuItem";
            DelDotMenuItem.Text = "Del Dot";
            DelDotMenuItem.Enabled = false;
            DelDotMenuItem.Click += new System.EventHandler(DelDotMenuItem_Click);
            PasteMenuItem.Name = "PasteMenuItem";
            PasteMenuItem.Text = "Paste Trace";
            PasteMenuItem.Enabled = true;
            PasteMenuItem.Click += new System.EventHandler(PasteMenuItem_Click);
        }
        void PasteMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The background turns the system control colour when the selected trace is locked. After
        /// the clear, the scale is recalculated for the current size, then the grid, labels and
        /// zero lines are drawn, then the traces, and the monitor line last so it lies on top.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Color bkgcolor = Color.White;
            if (TraceLock[TraceSelect])
            {
                bkgcolor = SystemColors.Control;
            }
            e.Graphics.Clear(bkgcolor);   // call before making calculations
            CalcGrid();
            CalcLangGrid();
            DrawLangGrid(e);
            DrawLangAxisX(e);
            DrawLangAxisY(e);
            DrawZeroX(e);
            DrawZeroY(e);
            DrawPlots(e);
            DrawVertLine(e);
        }

        /// <summary>
        /// Worked example for a 545x325 control with steps -50..50: xGridMin is 25, xSize 500,
        /// xGridMax 525 and xGridStep 5. yGridMin is 25, ySize 290, yGridMax 315 and yGridStep 2.9.
        /// An empty step range is treated as 1 so the division is defined.
        /// </summary>
        void CalcGrid()
        {
            int xSize;
            int ySize;
            double xDiv;
            double yDiv;

            xSize = this.Size.Width;
            xGridMin = X_GRID_OFFSET_LEFT;
            xSize = xSize - X_GRID_OFFSET_RIGHT - X_GRID_OFFSET_LEFT;
            xGridMax = xSize + xGridMin;

            ySize = this.Size.Height;
            // yGridMin is a distance from the bottom edge, not a screen Y coordinate.
            yGridMin = Y_GRID_OFFSET_BOTTOM;    // bottom is higher on screen than top
            ySize = ySize - Y_GRID_OFFSET_TOP - Y_GRID_OFFSET_BOTTOM;
            yGridMax = ySize + yGridMin;

            xDiv = xStepMax - xStepMin;
            yDiv = yStepMax - yStepMin;
            if (xDiv == 0)
                xDiv = 1;
            if (yDiv == 0)
                yDiv = 1;

            xGridStep = (xSize) / xDiv;
            yGridStep = (ySize) / yDiv;
        }

        /// <summary>
        /// Maps the four step limits through Form1.ForwardMath, then chooses a tick spacing for
        /// each axis from the resulting span.
        /// </summary>
        void CalcLangGrid()
        {
            xLangMin = Form1.ForwardMath(xStepMin, xUnitSel, xLimitSel);
            xLangMax = Form1.ForwardMath(xStepMax, xUnitSel, xLimitSel);
            yLangMin = Form1.ForwardMath(yStepMin, yUnitSel, yLimitSel);
            yLangMax = Form1.ForwardMath(yStepMax, yUnitSel, yLimitSel);

            xLangStep = LangStepSize(xLangMin, xLangMax);
            yLangStep = LangStepSize(yLangMin, yLangMax);
        }

        // find a good step size for displaying the graph
        // which is roughly 10 steps per range
        double LangStepSize(double LangMin, double LangMax)
        {
            // The span divided by 10 is scaled by powers of ten into 1..10, then rounded up to 1,
            // 2, 5 or 10 times that power. For example, span 100 gives 10. Span 37 gives raw 3.7
            // and returns 5. Span 250 gives raw 2.5 with decims 10, returning 50. Span 0.3 gives
            // 0.05.
            double tmp;
            tmp = LangMax - LangMin;
            if (tmp == 0)
                tmp = 1;

            double raw = tmp / 10;
            double decims = 1;
            while (raw > 10)
            {
                raw = raw / 10;
                decims = decims * 10;
            }
            while (raw < 1)
            {
                raw = raw * 10;
                decims = decims / 10;
            }
            // Rounding up means the chosen step is never smaller than a tenth of the span, so at
            // most about ten intervals are drawn.
            if (raw <= 1)
                return 1 * decims;
            if (raw <= 2)
                return 2 * decims;
            if (raw <= 5)
                return 5 * decims;
            return 10 * decims;
        }

        /// <summary>
        /// Draws a 2-pixel dot at every crossing of an X tick and a Y tick. Each tick value is
        /// turned back into steps through Form1.ReverseMath so the dot lands where that value sits
        /// on the step grid. The loops start at the exact axis minimum.
        /// </summary>
        void DrawLangGrid(PaintEventArgs e)
        {
            Pen gridPen = new Pen(Color.Black);
            int xpos;
            int ypos;
            double raw;
            for (double yraw = yLangMin; yraw <= yLangMax; yraw += yLangStep)
            {
                for (raw = xLangMin; raw <= xLangMax; raw += xLangStep)
                {
                    int steps;
                    
                    steps = Form1.ReverseMath(raw, xUnitSel, xLimitSel);
                    xpos = XStepToScreenGrid(steps) - 1;  // the minus 1 centers the dot
                    steps = Form1.ReverseMath(yraw, yUnitSel, yLimitSel);
                    ypos = YStepToScreenGrid(steps) - 1;  // the minus 1 centers the dot
                    e.Graphics.DrawEllipse(gridPen, xpos, ypos, 2, 2);
                }             
            }
            gridPen.Dispose();
        }

        /// <summary>
        /// Labels start at the first multiple of xLangStep at or above xLangMin. For example, with
        /// min -5 and step 2, the cast gives -2 because it truncates toward zero, i-- makes it -3,
        /// raw becomes -6, and the while loop advances it to -4. The labels are then -4, -2, 0 and
        /// so on.
        /// </summary>
        void DrawLangAxisX(PaintEventArgs e)
        {
            SizeF size = new SizeF();
            SolidBrush MyBrush = new SolidBrush(Color.Black);
            Point txtpos = new Point(0,0);
            txtpos.Y = YStepToScreenGrid(yStepMin) + 7;  // the plus 7 moves text down below axis

            int i = (int)(xLangMin / xLangStep);
            i--;
            double raw = i * xLangStep;
            while (raw < xLangMin)
                raw += xLangStep;
            while (raw <= xLangMax)
            {
                // The decimals follow the step size. For example, a step of 0.05 gives 2 places
                // and format "F2". Each label is centred on its tick by subtracting half its
                // measured width.
                int decpts = CntDecPt(xLangStep);
                string rawStr = raw.ToString(GetDecPtFmt(decpts));
                size = e.Graphics.MeasureString(rawStr, Font);
                int xSteps = Form1.ReverseMath(raw, xUnitSel, xLimitSel);
                txtpos.X = XStepToScreenGrid(xSteps) - (int)size.Width / 2;
                e.Graphics.DrawString(rawStr,
                            Font,
                            MyBrush,
                            txtpos);
                raw += xLangStep;
            }
            MyBrush.Dispose();
        }

        /// <summary>
        /// Uses the same multiple-of-step start as the X axis. Each label is centred vertically on
        /// its tick using half the height of a sample string, and right-aligned 2 pixels inside the
        /// left margin.
        /// </summary>
        void DrawLangAxisY(PaintEventArgs e)
        {
            SizeF size = new SizeF();
            size = e.Graphics.MeasureString("123", Font);
            int halfDigit = (int)size.Height / 2;
            SolidBrush MyBrush = new SolidBrush(Color.Black);
            Point txtpos = new Point();
            int i = (int)(yLangMin / yLangStep);
            i--;
            double raw = i * yLangStep;
            while (raw < yLangMin)
                        raw += yLangStep;
            while (raw <= yLangMax)
            {
                int ySteps = Form1.ReverseMath(raw, yUnitSel, yLimitSel);
                txtpos.Y = YStepToScreenGrid(ySteps) - halfDigit;
                int decpts = CntDecPt(yLangStep);
                string rawStr = raw.ToString(GetDecPtFmt(decpts));
                size = e.Graphics.MeasureString(rawStr, Font);
                txtpos.X = X_GRID_OFFSET_LEFT - (int)size.Width - 2;  // the minus 2 offsets spacing
                // don't allow negative position, because it could wrap around
                if (txtpos.X < 0)
                    txtpos.X = 0;
                e.Graphics.DrawString(rawStr,
                            Font,
                            MyBrush,
                            txtpos);
                raw += yLangStep;
            }
            MyBrush.Dispose();
        }

        // count the number of decimal places for formatting 
        // into a decimal place format
        int CntDecPt(double data)
        {
            // Multiplies by ten until the value reaches 1. For example, 0.05 becomes 0.5 and then
            // 5, returning 2. Any value of 1 or more returns 0.
            int tmp = 0;
            while (data < 1)
            {
                data *= 10;
                tmp++;
            }
            return(tmp);
        }
        /// <summary>
        /// Maps a count to the standard fixed-point format string. Counts above 6 fall back to
        /// "F0", so such labels show no decimals.
        /// </summary>
        string GetDecPtFmt(int DecPlaces)
        {
            switch (DecPlaces)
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

        /// <summary>
        /// Draws the blue horizontal line at Y step 0, and only when step 0 lies within the Y
        /// range. It spans the full grid width.
        /// </summary>
        void DrawZeroX(PaintEventArgs e)
        {
            if (yStepMin <= 0 && yStepMax >= 0)
            {
                Pen myPen = new Pen(Color.Blue);
                myPen.Width = 1;
                int xBegin = XStepToScreenGrid(xStepMin);
                int xEnd = XStepToScreenGrid(xStepMax);
                int yPos = YStepToScreenGrid(0);
                e.Graphics.DrawLine(myPen, xBegin, yPos, xEnd, yPos);
                myPen.Dispose();
            }
        }

        /// <summary>
        /// Draws the vertical blue line at X step 0 under the same rule, spanning the full grid
        /// height.
        /// </summary>
        void DrawZeroY(PaintEventArgs e)
        {
            if (xStepMin <= 0 && xStepMax >= 0)
            {
                Pen myPen = new Pen(Color.Blue);
                myPen.Width = 1;
                int yBegin = YStepToScreenGrid(yStepMin);
                int yEnd = YStepToScreenGrid(yStepMax);
                int xPos = XStepToScreenGrid(0);
                e.Graphics.DrawLine(myPen, xPos, yBegin, xPos, yEnd);
                myPen.Dispose();
            }
        }

        /// <summary>
        /// Clamps the pixel to the grid, removes the left margin, divides by pixels per step and
        /// adds xStepMin, with the cast truncating toward zero. For example, at 5 px per step,
        /// pixel 277 gives 252/5 = 50.4 - 50 = 0.4, which becomes 0. Pixel 10 clamps to 25 and
        /// gives -50.
        /// </summary>
        public int XScreenToSteps(int xPoint)
        {
            if (xPoint < xGridMin)
                xPoint = xGridMin;
            if (xPoint > xGridMax + 1)
                xPoint = xGridMax + 1;
            // CalcGrid produces a zero scale when the grid has no width, for example on a control
            // exactly 45 pixels wide.
            if (xGridStep == 0)
                xGridStep = 1;
            int xSteps = (int)((xPoint - X_GRID_OFFSET_LEFT)/xGridStep + xStepMin);
            return (xSteps);
        }

        /// <summary>
        /// First turns the mouse Y into a distance up from the bottom edge, then clamps and scales
        /// it like X. For example, with height 325 and 2.9 px per step, y 155 becomes 170, then
        /// (170-25)/2.9 = 50, minus 50 gives step 0.
        /// </summary>
        public int YScreenToSteps(int yPoint)
        {
            int y = yPoint;
            y = (this.Size.Height) - y;
            if (y < yGridMin)
                y = yGridMin;
            if (y > yGridMax + 1)
                y = yGridMax + 1;
            if (yGridStep == 0)
                yGridStep = 1;
            int ySteps = (int)((y - Y_GRID_OFFSET_BOTTOM) / yGridStep + yStepMin);
            return (ySteps);
        }

        /// <summary>
        /// This is the inverse of XScreenToSteps. Steps outside the range are drawn on the grid
        /// edge. For example, at 5 px per step, step 0 gives 250 + 25 = 275.
        /// </summary>
        int XStepToScreenGrid(int xSteps)
        {
            int xPoint;
            xPoint = (int)(xGridStep * (xSteps - xStepMin));
            xPoint = xPoint + X_GRID_OFFSET_LEFT;

            if (xPoint < xGridMin)
                xPoint = xGridMin;
            if (xPoint > xGridMax)
                xPoint = xGridMax;
            return (xPoint);
        }

        // used to show monitor input
        double XStepToScreenPoint(double xSteps)
        {
            // Works like XStepToScreenGrid but keeps fractional steps. A monitor value that falls
            // between steps is therefore placed proportionally until DrawVertLine casts it to an
            // int.
            double xData;
            xData = xGridStep * (xSteps - xStepMin);
            xData = xData + X_GRID_OFFSET_LEFT;

            if (xData < xGridMin)
                xData = xGridMin;
            if (xData > xGridMax)
                xData = xGridMax;
            return (xData);
        }

        /// <summary>
        /// The position is computed and clamped as a distance from the bottom, then flipped by
        /// subtracting it from the height. For example, with height 325 and 2.9 px per step, step 0
        /// gives 145 + 25 = 170 and then screen y 155. That matches the YScreenToSteps example.
        /// </summary>
        public int YStepToScreenGrid(int ySteps)
        {
            int yPoint;
            yPoint = (int)(yGridStep * (ySteps - yStepMin));
            yPoint = yPoint + yGridMin;

            if (yPoint < yGridMin)
                yPoint = yGridMin;
            if (yPoint > yGridMax)
                yPoint = yGridMax;
            yPoint = (this.Size.Height) - yPoint;
            return (yPoint);
        }

        // draw a red vertical line when monitor input detected
        void DrawVertLine (PaintEventArgs e)
        {
            // The line is drawn only when Form1.UsbConnected is true. It runs from the bottom grid
            // edge to the top grid edge.
            if (Form1.UsbConnected && xDataPerStep != 0)
            {
                Pen myPen = new Pen(Color.Red);

                double screensteps = MonData / xDataPerStep;
                int xpos = (int)XStepToScreenPoint(screensteps);

                e.Graphics.DrawLine(myPen, xpos, this.Size.Height - Y_GRID_OFFSET_BOTTOM, xpos, this.Size.Height - yGridMax);
                myPen.Dispose();
            }
        }


        /// <summary>
        /// Traces are drawn in index order, so a higher-numbered trace paints over a lower one
        /// where they overlap.
        /// </summary>
        void DrawPlots(PaintEventArgs e)
        {
            for (int i = 0; i < NumPlots; i++)
            {
                if (TraceOn[i])
                {
                    DrawTrace(e, i);
                }
            }
        }

        /// <summary>
        /// Consecutive points are joined by straight lines. The selected trace gets a 2-pixel pen,
        /// 6-pixel dots, a red selected dot and its value text. An empty trace still draws a flat
        /// line across the grid at step 0, because GetY(0) returns 0.
        /// </summary>
        void DrawTrace(PaintEventArgs e, int trace)
        {
            int NumPoints = TraceList[trace].NumPoints;
            Color Clr = TraceColor[trace];
            SolidBrush MyBrush = new SolidBrush(Clr);
            SolidBrush SelectedBrush = new SolidBrush(Color.Red);
            Pen myPen = new Pen(Clr);
            myPen.Width = 1;
            if (trace == TraceSelect)
            {
                myPen.Width = 2;
            }
            // The line starts at the left grid edge at the first point's height, so the trace
            // extends flat to the left. InterpolateTrace returns that same Y for X values before
            // the first point.
            int previous_x = XStepToScreenGrid(xStepMin);
            int previous_y = YStepToScreenGrid(TraceList[trace].GetY(0));

            int x;
            int y;

            for (int i = 0; i < NumPoints; i++)
            {
                int px = TraceList[trace].GetX(i);
                int py = TraceList[trace].GetY(i);

                x = XStepToScreenGrid(px);
                y = YStepToScreenGrid(py);
                if (trace == TraceSelect)
                {
                    if (i == DataIndex)
                    {
                        DrawDot(e, x, y, SelectedBrush, 3);
                        ShowDotText(e, px, py, x, y, MyBrush);
                    }
                    else
                    {
                        DrawDot(e, x, y, MyBrush, 3);
                    }
                }
                e.Graphics.DrawLine(myPen, previous_x, previous_y, x, y);
                previous_x = x;
                previous_y = y;
            }
            // Extends the trace flat from the last point to the right grid edge.
            x = XStepToScreenGrid(xStepMax);
            e.Graphics.DrawLine(myPen, previous_x, previous_y, x, previous_y);
            myPen.Dispose();
            MyBrush.Dispose();
            SelectedBrush.Dispose();
        }

        /// <summary>
        /// Shows the point as "x,  y" in the selected units. Points right of the grid centre get
        /// their text shifted 30 px left. Points lower on screen than yorg get the text 25 px above
        /// the dot, and the rest get it 5 px below.
        /// </summary>
        void ShowDotText(PaintEventArgs e, double xData, double yData, int xpos, int ypos, SolidBrush MyBrush)
        {
            double ScaledX = Form1.ForwardMath(xData, xUnitSel, xLimitSel);
            double ScaledY = Form1.ForwardMath(yData, yUnitSel, yLimitSel);

            string strText = ScaledX.ToString(Form1.GetFmtStr(xUnitSel,xLimitSel));
            strText += ",  ";
            strText += ScaledY.ToString(Form1.GetFmtStr(yUnitSel, yLimitSel));
            int xorg = (((xGridMax - xGridMin) / 2) + xGridMin);
            int yorg = (((yGridMax - yGridMin) / 2) + yGridMin);
            if (xpos > xorg)
            {
                xpos = xpos - 30;
            }
            else
            {
                xpos = xpos;
            }
            if (ypos > yorg)
            {
                ypos = ypos - 25;
            }
            else
            {
                ypos = ypos + 5;
            }
            e.Graphics.DrawString(strText, Font, MyBrush, xpos, ypos);
        }

        /// <summary>
        /// The dot is a filled circle of diameter 2*HalfDot centred on the point, so HalfDot 3
        /// gives a 6-pixel dot.
        /// </summary>
        void DrawDot(PaintEventArgs e, int xpos, int ypos, SolidBrush MyBrush, int HalfDot)
        {
            Rectangle tmpRect = new Rectangle();
            tmpRect.Width = 2 * HalfDot;
            tmpRect.Height = 2 * HalfDot;
            tmpRect.X = xpos - HalfDot;
            tmpRect.Y = ypos - HalfDot;
            e.Graphics.FillEllipse(MyBrush, tmpRect);
        }

        // find which dot is clicked
        int GetSelectedPoint(int XClk, int YClk)
        {
            // Each dot gets a 7x7 hit box starting 3 px up and left of its screen position. The
            // offset is skipped at 3 or less so the box never starts at a negative coordinate. The
            // lowest matching index wins, and -1 means no dot was hit. It relies on the pixel
            // scale from the latest CalcGrid.
            Rectangle tmpRect = new Rectangle();
            int Numpts = TraceList[TraceSelect].NumPoints;
            for (int i = 0; i < Numpts; i++)
            {
                int xStep = TraceList[TraceSelect].GetX(i);
                int yStep = TraceList[TraceSelect].GetY(i);
                tmpRect.X = XStepToScreenGrid(xStep);
                tmpRect.Y = YStepToScreenGrid(yStep);
                if (tmpRect.X > 3)
                {
                    tmpRect.X -= 3;
                }
                if (tmpRect.Y > 3)
                {
                    tmpRect.Y -= 3;
                }
                tmpRect.Width = 7;
                tmpRect.Height = 7;
                if (tmpRect.Contains(XClk, YClk))
                {
                    return (i);
                }
            }
            return (-1);
        }

        /// <summary>
        /// Returns the first index whose screen X is strictly right of the click, or NumPoints when
        /// none is. For example, with points at pixels 100, 200 and 300, a click at 250 returns 2.
        /// AddDot inserts at that index.
        /// </summary>
        int GetHigherPoint(int XClk)
        {
            int Numpts = TraceList[TraceSelect].NumPoints;
            int tmpX = 0;
            for (int i = 0; i < Numpts; i++)
            {
                int xStep = TraceList[TraceSelect].GetX(i);
                tmpX = XStepToScreenGrid(xStep);
                if (tmpX > XClk)
                {
                    return(i);
                }
            }
            return (Numpts);
        }

        /// <summary>
        /// Keeps the selected point's X strictly between its neighbours, so X stays increasing
        /// along the trace. For example, with neighbours 10 and 14, a request of 20 returns 13.
        /// With adjacent neighbours 10 and 11, the upper clamp runs last and returns 10.
        /// </summary>
        int xStepLimit(int xSteps)
        {
            int xMinLimit;

            if (DataIndex > 0)
            {
                xMinLimit = TraceList[TraceSelect].GetX(DataIndex - 1);
                if (xSteps <= xMinLimit)
                    xSteps = xMinLimit + 1;
            }

            int Numpts = TraceList[TraceSelect].NumPoints;
            int xMaxLimit;
            if (DataIndex < Numpts - 1)
            {
                xMaxLimit = TraceList[TraceSelect].GetX(DataIndex + 1);
                if (xSteps >= xMaxLimit)
                    xSteps = xMaxLimit - 1;
            }
            return (xSteps);
        }

    public string GetMouseDataX ()
    {
      // Uses the pixel scale from the last CalcGrid, which is normally the last paint.
      int xSteps = XScreenToSteps(LastMouseX);
      double ScaledX = Form1.ForwardMath(xSteps, xUnitSel, xLimitSel);
      string strText = ScaledX.ToString(Form1.GetFmtStr(xUnitSel, xLimitSel));
      return (strText);
    }

    public string GetMouseDataY ()
    {
      int ySteps = YScreenToSteps(LastMouseY);
      double ScaledY = Form1.ForwardMath(ySteps, yUnitSel, yLimitSel);
      string strText = ScaledY.ToString(Form1.GetFmtStr(yUnitSel, yLimitSel));
      return (strText);
    }


  // return the selected trace's Y value interpolated at the last mouse X position,
  // formatted in the selected Y units
    public string GetMouseTraceY ()
    {
      int xSteps = XScreenToSteps(LastMouseX);
      int ySteps = InterpolateTrace(xSteps);
      double ScaledY = Form1.ForwardMath(ySteps, yUnitSel, yLimitSel);
      string strText = ScaledY.ToString(Form1.GetFmtStr(yUnitSel, yLimitSel));
      return (strText);
    }

        /// <summary>
        /// X values at or before the first point return the first Y, and values at or after the
        /// last point return the last Y, matching the flat ends that DrawTrace draws. Inside, the
        /// method finds the segment and interpolates. For example, between (0,10) and (10,30), x 4
        /// gives 4*20/10 = 8, plus 10 = 18. An empty trace returns 0.
        /// </summary>
        private int InterpolateTrace(int xDataIn)
        {
            int NumPoints = TraceList[TraceSelect].NumPoints;
            if (NumPoints > 0)
            {
                int xBegin = TraceList[TraceSelect].GetX(0);
                int xEnd = TraceList[TraceSelect].GetX(NumPoints - 1);
                if (xDataIn <= xBegin)
                {
                    return (TraceList[TraceSelect].GetY(0));
                }
                else
                {
                    if (xDataIn >= xEnd)
                    {
                        return (TraceList[TraceSelect].GetY(NumPoints - 1));
                    }
                    else
                    {
                        for (int i = 0; i < (NumPoints - 1); i++)
                        {
                            int x1 = TraceList[TraceSelect].GetX(i);
                            int x2 = TraceList[TraceSelect].GetX(i + 1);
                            if (xDataIn == x1)
                            {
                                return (TraceList[TraceSelect].GetY(i));
                            }
                            else
                            {
                                if (xDataIn > x1 && xDataIn < x2)
                                {
                                    int y1 = TraceList[TraceSelect].GetY(i);
                                    int y2 = TraceList[TraceSelect].GetY(i + 1);

                                    double tmpDbl = (double)(xDataIn - x1) * (double)(y2 - y1) / (double)(x2 - x1);
                                    int ySteps = Form1.ConvertToInt32(tmpDbl) + y1;
                                    return (ySteps);
                                }
                            }
                        }
                    }
                }
            }
            return (0);
        }

        /// <summary>
        /// Invokes the subscribers synchronously with the flag unchanged.
        /// </summary>
        public virtual void RaisePlotEvent(bool PlotXfer)
        {
            PlotEvent(PlotXfer);   // event
        }

        /// <summary>
        /// Any left release clears the drag and sends a final true event, whether or not a drag was
        /// running.
        /// </summary>
        void PlotCtrl_MouseUp (object sender, MouseEventArgs e)
        {
            if (e.Button.Equals(System.Windows.Forms.MouseButtons.Left))
            {
                DragActive = false;
                RaisePlotEvent(true);  // send unit info
            }
        }

        /// <summary>
        /// Drag handling reads the position before LastMouseX and LastMouseY are overwritten with
        /// the new one.
        /// </summary>
        void PlotCtrl_MouseMove(object sender, MouseEventArgs e)
        {
            if (DragActive)
            {
                DragDot(e.X, e.Y);
            }
            else
            {
                TryCursor(e.X, e.Y);
            }
            LastMouseX = e.X;
            LastMouseY = e.Y;
        }

        /// <summary>
        /// Shows the hand cursor only while hovering over a dot of the selected trace when that
        /// trace is unlocked.
        /// </summary>
        void TryCursor(int xpos, int ypos)
        {
            if (!TraceLock[TraceSelect])
            {
                cXyTrace MyTrace = TraceList[TraceSelect];
                int HitIndex = GetSelectedPoint(xpos, ypos);
                if (HitIndex >= 0)
                {
                    System.Windows.Forms.Cursor.Current = Cursors.Hand;
                }
            }
        }

        /// <summary>
        /// DataIndex is at least 0 here because a drag only starts on a hit. With Shift held, the
        /// whole trace moves one step toward the mouse Y on each move event, comparing against the
        /// selected point's Y. Without Shift, the point takes the mouse Y and an X limited between
        /// its neighbours.
        /// </summary>
        void DragDot(int xpos, int ypos)
        {
            if (DataIndex >= 0)
            {
                CalcGrid();
                int tmp;
                int ySteps = YScreenToSteps(ypos);

                if (ShiftKeyOn)
                {
                    int yhere;
                    cXyTrace MyTrace = TraceList[TraceSelect];
                    ySteps = YScreenToSteps(ypos);
                    yhere = TraceList[TraceSelect].GetY(DataIndex);
                    if (yhere < ySteps)
                    {
                        MoveTraceUp(MyTrace);
                    }
                    else if (yhere > ySteps)
                    {
                        MoveTraceDown(MyTrace);
                    }
                }
                else
                {
                    tmp = XScreenToSteps(xpos);
                    ySteps = YScreenToSteps(ypos);
                    TraceList[TraceSelect].SetPoint(xStepLimit(tmp), ySteps, DataIndex);
                }

                // notify Form1.cs that something changed
                RaisePlotEvent(false);     // send plot only information 

                this.Invalidate();
            }
        }

        /// <summary>
        /// Every press resets both menu items and rehits DataIndex, so clicking empty space clears
        /// the keyboard selection. On a locked trace nothing further happens. A right-click on a
        /// dot enables Del Dot when more than one point remains. A right-click elsewhere enables
        /// Add Dot while the count is below MaxPoints.
        /// </summary>
        void PlotCtrl_MouseDown (object sender, MouseEventArgs e)
        {
            AddDotMenuItem.Enabled = false;
            DelDotMenuItem.Enabled = false;
            CalcGrid();
            xMouse = e.X;
            yMouse = e.Y;
            DataIndex = GetSelectedPoint(e.X, e.Y);
            if (!TraceLock[TraceSelect])
            {
                if (e.Button.Equals(System.Windows.Forms.MouseButtons.Left) && (DataIndex >= 0))
                {
                    LastMouseX = e.X;
                    LastMouseY = e.Y;
                    DragActive = true;
                    System.Windows.Forms.Cursor.Current = Cursors.Hand;
                    this.Invalidate();
                }
                if (e.Button.Equals(System.Windows.Forms.MouseButtons.Right))
                {
                    Control senderCtrl = (Control)sender;

                    // here the user right mouse clicked on a dot, so allow them to delete it
                    int Numpts = TraceList[TraceSelect].NumPoints;

                    if (DataIndex >= 0)
                    {
                        if (Numpts > 1)
                        {
                            DelDotMenuItem.Enabled = true;
                        }
                        else
                        {
                            DelDotMenuItem.Enabled = false;
                        }
                    }
                    else
                    {
                        if (Numpts < MaxPoints)
                        {
                            AddDotMenuItem.Enabled = true;
                        }
                        else
                        {
                            AddDotMenuItem.Enabled = false;
                        }
                    }
                    // The menu opens at the click position converted to screen coordinates.
                    PopUpMenu.Show(senderCtrl.PointToScreen(new Point(e.X, e.Y)));
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Inserts a point where the right-click happened. For example, with points at X 0, 10 and
        /// 20 and a click at step 13, index0 is 2, the limits are 10 and 20, the point at index 2
        /// moves to 3, and (13, y) goes in at 2. If the neighbours are adjacent steps, the clamping
        /// lands on a limit and nothing is inserted.
        /// </summary>
        void AddDotMenuItem_Click(object sender, EventArgs e)
        {
            CalcGrid();
            int index0 = GetHigherPoint(xMouse);
            int actual_num_points = TraceList[TraceSelect].NumPoints;
            if (actual_num_points > MaxPoints)
                actual_num_points = MaxPoints;
            if (index0 < MaxPoints)
            {
                int temp = XScreenToSteps(xMouse);
                int ytemp = YScreenToSteps(yMouse);
                // A side with no neighbour gets a limit one step beyond the click, so it never
                // clamps.
                int lowlimit = temp-1;
                if (index0 > 0)
                {
                    lowlimit = TraceList[TraceSelect].GetX(index0 - 1);
                }
                int hilimit = temp + 1;
                if (index0 < actual_num_points)
                {
                    hilimit = TraceList[TraceSelect].GetX(index0);
                }
                if (temp <= lowlimit)
                    temp = lowlimit+1;
                if (temp >= hilimit)
                    temp = hilimit - 1;
                if (temp == lowlimit || temp == hilimit)
                {
                    // no room, don't divide by zero
                }
                else
                {
                   // Points are copied from the end downward, so nothing is overwritten before it
                   // has moved. Writing at actual_num_points grows the lists.
                   for (int i = actual_num_points; i > index0; i--)
                    {
                        int x = TraceList[TraceSelect].GetX(i - 1);
                        int y = TraceList[TraceSelect].GetY(i - 1);
                        TraceList[TraceSelect].SetPoint(x, y, i);
                    }
                    TraceList[TraceSelect].SetPoint(temp,ytemp,index0);
                    // The new point becomes the selection for keyboard editing.
                    DataIndex = index0;
                    actual_num_points++;
                    if (actual_num_points > MaxPoints)
                        actual_num_points = MaxPoints;
                    TraceList[TraceSelect].NumPoints = actual_num_points;
                }
            }
            RaisePlotEvent(true);
            this.Invalidate();
        }
        void DelDotMenuItem_Click(object sender, EventArgs e)
        {
            // Hit-tests again at the stored press position, so the dot deleted is the one that was
            // right-clicked.
            int index = GetSelectedPoint(xMouse, yMouse);
            DeleteDot(index);
        }

        // removes dot, hiding it from the display 
        // Index is index of dot to be removed from the graph
        public void DeleteDot(int Index)
        {
            // Shifts every later point down one place and lowers NumPoints by one, leaving the old
            // last entry in the lists beyond the count. An out-of-range index, or a request to
            // remove the only point, changes nothing. The event and repaint still happen in that
            // case.
            cXyTrace MyTrace = TraceList[TraceSelect];
            CalcGrid();

            // only count valid points
            int Numpts = TraceList[TraceSelect].NumPoints;
            if (Numpts > MaxPoints)
                Numpts = MaxPoints;

            if (Index >= 0 && Index < Numpts && Numpts > 1)
            {
                for (int i = Index; i < Numpts - 1; i++)
                {
                    int x = TraceList[TraceSelect].GetX(i + 1);
                    int y = TraceList[TraceSelect].GetY(i + 1);
                    TraceList[TraceSelect].SetPoint(x, y, i);
                }
                MyTrace.NumPoints = Numpts - 1;
            }
            RaisePlotEvent(true);
            this.Invalidate();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Only Shift alone sets the flag. Any other modifier combination leaves it as it was.
            Keys modifiers = e.KeyData & Keys.Modifiers; // strips away the key code, keeping Alt, Shift, Ctrl
            if (modifiers == Keys.Shift)
            {
                ShiftKeyOn = true;
            }
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Any key release clears the flag, not just releasing Shift.
            ShiftKeyOn = false;
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Keys are handled here, before normal dispatch, so arrows and Tab edit the trace instead
        /// of moving focus. Returning true marks a key as handled. Shift+Up and Shift+Down move the
        /// whole trace, and plain arrows move the selected point one step. Delete removes the
        /// point, and Tab and Shift+Tab cycle the selection.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            int tmp;
            bool shift = (keyData & Keys.Modifiers) == Keys.Shift;
            if (TraceSelect >= 0 && TraceSelect < NumPlots)
            {
                cXyTrace MyTrace = TraceList[TraceSelect];

                int Numpts = MyTrace.NumPoints;
                // A locked trace takes no point keys; Tab still steps the selected point.
                if (DataIndex >= 0 && DataIndex < Numpts && !TraceLock[TraceSelect])
                {
                    if (shift)
                    {
                        Keys key = keyData & Keys.KeyCode;
                        switch (key)
                        {
                            case Keys.Up:
                                MoveTraceUp(MyTrace);
                                RaisePlotEvent(true);
                                this.Invalidate();
                                return (true);
                            case Keys.Down:
                                MoveTraceDown(MyTrace);
                                RaisePlotEvent(true);
                                this.Invalidate();
                                return (true);
                        }
                    }

                    // Equals matches only when no modifier is held. Shift+Left, Shift+Right and
                    // Ctrl+arrows therefore fall through to the Tab check and then to the base
                    // class.
                    if (keyData.Equals(Keys.Up))
                    {
                        MovePointUp(MyTrace, DataIndex);
                        RaisePlotEvent(true);
                        this.Invalidate();
                        return (true);
                    }
                    if (keyData.Equals(Keys.Down))
                    {
                        MovePointDown(MyTrace, DataIndex);
                        RaisePlotEvent(true);
                        this.Invalidate();
                        return (true);
                    }
                    if (keyData.Equals(Keys.Right))
                    {
                        tmp = MyTrace.GetX(DataIndex);
                        tmp++;
                        // The new X is first clamped to the step range, then kept between the
                        // neighbours by xStepLimit.
                        if (tmp > xStepMax)
                            tmp = xStepMax;
                        MyTrace.SetX(xStepLimit(tmp), DataIndex);
                        RaisePlotEvent(true);
                        this.Invalidate();
                        return (true);
                    }
                    if (keyData.Equals(Keys.Left))
                    {
                        tmp = MyTrace.GetX(DataIndex);
                        tmp--;
                        if (tmp < xStepMin)
                            tmp = xStepMin;
                        MyTrace.SetX(xStepLimit(tmp),DataIndex);
                        RaisePlotEvent(true);
                        this.Invalidate();
                        return (true);
                    }

                    if (keyData.Equals(Keys.Delete))
                    {
                        DeleteDot(DataIndex);
                        return (true);
                    }
                }

                // Selection wraps around. With 3 points, Tab from index 2 goes to 0 and Shift+Tab
                // from 0 goes to 2. From -1, Tab selects the first point.
                if ((keyData & Keys.KeyCode) == Keys.Tab)
                {
                    if (shift)
                    {
                        DataIndex--;
                        if (DataIndex < 0)
                            DataIndex = Numpts - 1;
                        RaisePlotEvent(true);
                        this.Invalidate();
                        return (true);
                    }
                    else
                    {
                        DataIndex++;
                        if (DataIndex >= Numpts)
                            DataIndex = 0;
                        RaisePlotEvent(true);
                        this.Invalidate();
                        return (true);
                    }
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        // move all points up in y by one unit
        void MoveTraceUp(cXyTrace MyTrace)
        {
            // Moves all or nothing. If any point already sits at yStepMax, no point moves, so the
            // trace keeps its shape.
            int i;
            int Numpts = MyTrace.NumPoints;
            for (i = 0; i < Numpts; i++)
            {
                if (MyTrace.GetY(i) == yStepMax)
                {
                    return;
                }
            }

            for (i = 0; i < Numpts; i++)
            {
                MovePointUp(MyTrace, i);
            }
        }

        // move all points down in y by one unit
        void MoveTraceDown(cXyTrace MyTrace)
        {
            // As with MoveTraceUp, a single point at yStepMin blocks the whole move.
            int i;
            int Numpts = MyTrace.NumPoints;
            for (i = 0; i < Numpts; i++)
            {
                if (MyTrace.GetY(i) == yStepMin)
                {
                    return;
                }
            }
            for (i = 0; i < Numpts; i++)
            {
                MovePointDown(MyTrace, i);
            }
        }

        // move single point up in y by one unit
        void MovePointUp(cXyTrace MyTrace, int Index)
        {
            // The Y is clamped at yStepMax, so pressing Up at the top leaves it unchanged.
            int ypnt = MyTrace.GetY(Index);
            ypnt++;
            if (ypnt > yStepMax)
                ypnt = yStepMax;
            MyTrace.SetY(ypnt,Index);
        }

        // move single point down in y by one unit
        void MovePointDown(cXyTrace MyTrace, int Index)
        {
            // The Y is clamped at yStepMin, so pressing Down at the bottom leaves it unchanged.
            int ypnt = MyTrace.GetY(Index);
            ypnt--;
            if (ypnt < yStepMin)
                ypnt = yStepMin;
            MyTrace.SetY(ypnt, Index);
        }


        /// <summary>
        /// Disposes the component container when disposing from code, then lets the base class
        /// release the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates the component container that Dispose releases and sets font-based auto-scaling.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

        }
    }
}
