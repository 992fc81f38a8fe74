/*
 * Draws the label column beside a plot. For each trace in the shared PlotControl it writes the
 * file name, the measurement name, the trace value at two cursor positions and their difference,
 * plus slew and margin rows for traces whose name contains "Engine RPM". Stacked mode splits the
 * control's height into equal bands, one per trace, while overlay mode lists fixed-height blocks
 * from the top. SetPlot must be called before painting does anything, and SetForm before any trace
 * with samples is painted, because OnPaint reads frm1.english_units there; the mouse handlers use
 * the plot without checking it. Mouse handlers turn a Y position into a trace index kept in
 * plot.right_click_trace: a left drag reorders traces, and a right click opens a context menu
 * whose items forward to the plot. Painting also stores each interpolated cursor value on its
 * trace and resizes column 1 of the form's table layout to fit the widest text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

namespace SelriRix
{
    /// <summary>
    /// Holds no trace data of its own; everything it paints comes from the PlotControl passed to
    /// SetPlot and the Form1 passed to SetForm.
    /// </summary>
    public class YAxis : UserControl
    {
        #region Fields (6)

        /// <summary>
        /// Context menu that a right mouse release opens at the pointer; it is created inside
        /// components, so Dispose releases it with that container.
        /// </summary>
        public ContextMenuStrip cmsTrace;
        /// <summary>
        /// Point size shared by the painted labels and the mouse handlers, which measure a line
        /// height with the same font so their row arithmetic matches what OnPaint drew.
        /// </summary>
        public const float fontsize = 8.0f;
        /// <summary>
        /// Set through SetPlot; OnPaint returns early while it is null.
        /// </summary>
        protected PlotControl plot;
        /// <summary>
        /// Set through SetForm; supplies the English-units flag and the layout panel whose column
        /// this control resizes.
        /// </summary>
        protected Form1 frm1;
        /// <summary>
        /// Height of one overlay block's text, seven line heights, written during overlay painting.
        /// </summary>
        protected float trace_y;
        /// <summary>
        /// Set on a left press and cleared on a left release; MouseMove reads it to show the drag
        /// pointer.
        /// </summary>
        protected bool mouse_left_down;
        /// <summary>
        /// Where the left press happened, recorded by MouseDown.
        /// </summary>
        protected Point mouse_left_origin;

        /// <summary>
        /// Changed by SetPositiveMode and SetNegativeMode, which, unlike the other setters, do not
        /// request a repaint.
        /// </summary>
        protected bool positive_mode = true;
        /// <summary>
        /// True paints one band per trace, false paints overlay blocks; starts in stacked mode.
        /// </summary>
        protected bool stacked_mode = true;
        /// <summary>
        /// Cursor positions in the traces' X units; OnPaint clamps each one to a trace's X range
        /// and interpolates Y there.
        /// </summary>
        protected float cursor_1 = 0.25f;
        protected float cursor_2 = 0.75f;
        /// <summary>
        /// Changed through SetGrid, which also repaints.
        /// </summary>
        protected bool grid = true;

        /// <summary>
        /// Measurement names longer than this keep only their last 20 characters, so a 25-character
        /// name loses its first 5.
        /// </summary>
        protected const int MAX_NAME_LENGTH = 20;

        /// <summary>
        /// Designer container that owns cmsTrace and is released in Dispose.
        /// </summary>
        private IContainer components;
        private ToolStripMenuItem colorToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripMenuItem removeAllStripMenuItem1;
        private ToolStripMenuItem orderToolStripMenuItem;
        private ToolStripMenuItem moveUpToolStripMenuItem;
        private ToolStripMenuItem moveDownToolStripMenuItem;
        private ToolStripMenuItem mathToolStripMenuItem;
        private ToolStripMenuItem exportToCSVToolStripMenuItem;
        private ToolStripMenuItem bringToFrontToolStripMenuItem;
        private ToolStripMenuItem sendToBackToolStripMenuItem;
        private ToolStripMenuItem removeFileToolStripMenuItem;
        private ToolStripMenuItem copyToolStripMenuItem;

        #endregion Fields

        /// <summary>
        /// Builds the menu first, then switches on double-buffered user painting so OnPaint draws
        /// into an off-screen buffer and the frequent repaints caused by cursor moves do not
        /// flicker.
        /// </summary>
        public YAxis()
        {
            InitializeComponent();
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            UpdateStyles();
        }

        #region Overrides (1)

        /// <summary>
        /// Paints every trace's labels for the current mode while tracking the widest string in
        /// width, then resizes the form's column and draws the right-hand border.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Until a plot is set nothing is drawn, not even the border.
            if (plot == null)
                return;

            float width = 0;

            // One font serves for measuring and drawing; linesize, the height of a sample string,
            // is the fixed line pitch used for every label row.
            Font f = new Font("Lucida Fax", fontsize);
            SizeF linesize = e.Graphics.MeasureString("Test", f);

            if (stacked_mode)
            {
                int which_trace = 0;

                // Band height per trace; with no traces the loop below does not run, so the
                // whole-height fallback only avoids a division by zero.
                int individual_height = 0;
                if (plot.traces.Count > 0)
                    individual_height = Height / plot.traces.Count;
                else
                    individual_height = Height;

                foreach (trace t in plot.traces)
                {
                    // Band tops use integer arithmetic on Height minus 17 pixels: with Height 417
                    // and 4 traces, trace 1 starts at 1*400/4 = 100, while its band is 417/4 = 104
                    // pixels tall.
                    float y = which_trace * (Height - 17) / plot.traces.Count;
                    float end_y = y + individual_height;

                    SolidBrush b = new SolidBrush(t.color);

                    // h, the file name's height, is the fit test for every row of this trace: a
                    // row is drawn only when it ends above end_y, so short bands lose their lower
                    // rows.
                    float h = e.Graphics.MeasureString(t.filename,f).Height;

                    // width collects the widest drawn string across all traces and rows; it later
                    // sets the column width.
                    float w = e.Graphics.MeasureString(t.filename, f).Width;
                    if (w > width)
                        width = w;
                    if ((y + h) < end_y)
                        e.Graphics.DrawString(t.filename, f, b, 2, y);
                    // Rows advance by one line height whether or not they were drawn.
                    y += linesize.Height;

                    string measurement_name = t.name;
                    if (measurement_name.Length > MAX_NAME_LENGTH)
                    {
                        measurement_name = measurement_name.Substring(measurement_name.Length - MAX_NAME_LENGTH);
                    }

                    w = e.Graphics.MeasureString(measurement_name, f).Width;
                    if (w > width)
                        width = w;
                    if ((y + h) < end_y)
                        e.Graphics.DrawString(measurement_name, f, b, 2, y);
                    y += linesize.Height;

                    // The same brush is recoloured for each row: blue for cursor 1, red for cursor
                    // 2, black for ΔY and the rows after it.
                    b.Color = Color.Blue;
                    float cur_1_y = 0;
                    // Traces without samples show only the two name rows and store no cursor
                    // values.
                    if (t.data.Count > 0)
                    {
                        // Clamp the cursor into the trace's X range, so a cursor before the first
                        // sample reads the first sample's value and one past the last reads the
                        // last sample's value.
                        if (cursor_1 < t.data[0].X)
                        {
                            cur_1_y = t.data[0].X;
                        }
                        else if (cursor_1 > t.data[t.data.Count - 1].X)
                        {
                            cur_1_y = t.data[t.data.Count - 1].X;
                        }
                        else
                        {
                            cur_1_y = cursor_1;
                        }

                        // Linear search for the first segment whose X span holds the clamped
                        // position, which assumes samples in ascending X; samples (1,10) and
                        // (2,20) with a cursor at 1.5 give 15.
                        for (int i = 0; i < t.data.Count - 1; i++)
                        {
                            if (cur_1_y >= t.data[i].X && cur_1_y <= t.data[i + 1].X)
                            {
                                cur_1_y = Interpolate(cur_1_y, t.data[i].X, t.data[i].Y, t.data[i + 1].X, t.data[i + 1].Y);
                                break;
                            }
                        }
                        // A single sample has no segment, so its Y is taken directly.
                        if (t.data.Count == 1)
                            cur_1_y = t.data[0].Y;
                        // The conversion changes both the displayed value and the value stored on
                        // the trace.
                        if (frm1.english_units)
                        {
                            cur_1_y = ConvertToEnglish(cur_1_y, t.units);
                        }

                        // Stored on the trace; the slew computation below reads it back from
                        // there.
                        t.cur1_y = cur_1_y;
                        string m;
                        m = "Cur1: " + cur_1_y.ToString("F3");
                        if ((y + h) < end_y)
                            e.Graphics.DrawString(m, f, b, 2, y);
                        w = e.Graphics.MeasureString(m, f).Width;
                        if (w > width)
                            width = w;

                        b.Color = Color.Red;
                        y += linesize.Height;

                        float cur_2_y = 0;
                        if (cursor_2 < t.data[0].X)
                        {
                            cur_2_y = t.data[0].X;
                        }
                        else if (cursor_2 > t.data[t.data.Count - 1].X)
                        {
                            cur_2_y = t.data[t.data.Count - 1].X;
                        }
                        else
                        {
                            cur_2_y = cursor_2;
                        }

                        for (int i = 0; i < t.data.Count - 1; i++)
                        {
                            if (cur_2_y >= t.data[i].X && cur_2_y <= t.data[i + 1].X)
                            {
                                cur_2_y = Interpolate(cur_2_y, t.data[i].X, t.data[i].Y, t.data[i + 1].X, t.data[i + 1].Y);
                                break;
                            }
                        }
                        if (t.data.Count == 1)
                            cur_2_y = t.data[0].Y;
                        if (frm1.english_units)
                        {
                            cur_2_y = ConvertToEnglish(cur_2_y, t.units);
                        }

                        t.cur2_y = cur_2_y;
                        m = "Cur2: " + cur_2_y.ToString("F3");
                        if ((y + h) < end_y)
                            e.Graphics.DrawString(m, f, b, 2, y);
                        w = e.Graphics.MeasureString(m, f).Width;
                        if (w > width)
                            width = w;

                        b.Color = Color.Black;
                        y += linesize.Height;

                        // ΔY is an absolute difference, so it is the same whichever cursor lies
                        // further right.
                        m = "ΔY: " + Math.Abs(cur_2_y - cur_1_y).ToString("F3");
                        if ((y + h) < end_y)
                            e.Graphics.DrawString(m, f, b, 2, y);
                        w = e.Graphics.MeasureString(m, f).Width;
                        if (w > width)
                            width = w;

                        // Only names containing this exact text get the two extra Slew and Margin
                        // rows.
                        if (t.name.Contains("Engine RPM"))
                        {
                            // The two branches mirror each other so the left cursor is always the
                            // base of the line and of the margin.
                            if (cursor_1 <= cursor_2)
                            {
                                // Cursors at 1 and 3 with values 1000 and 1400 give a slew of
                                // 400/2 = 200 per X unit.
                                float slew_rate = (t.cur2_y - t.cur1_y) / (cursor_2 - cursor_1);

                                // start becomes the first sample at or right of the left cursor;
                                // it stays 0 if no sample reaches that far.
                                int start = 0;
                                for (int i = 0; i < t.data.Count; i++)
                                {
                                    if (t.data[i].X >= cursor_1)
                                    {
                                        start = i;
                                        break;
                                    }
                                }

                                // Sentinel extremes; if no sample lies between the cursors they
                                // are kept and the margin is computed from them.
                                float high = -100000;
                                float low = 100000;
                                float margin;

                                // When cursor_2 is past the last sample, the walk stops at the
                                // end of the list.
                                try
                                {
                                    // Each sample's residual is its Y minus the straight line from
                                    // the left cursor at the slew rate; with the numbers above,
                                    // X=2 and Y=1250 give 1250-200 = 1050, and X=1 and Y=1000 give
                                    // 1000.
                                    while (start < t.data.Count && t.data[start].X < cursor_2)
                                    {
                                        PointF p = new PointF();
                                        p.X = t.data[start].X;
                                        p.Y = t.data[start].Y - slew_rate * (t.data[start].X - cursor_1);

                                        if (p.Y > high)
                                            high = p.Y;
                                        if (p.Y < low)
                                            low = p.Y;

                                        start++;
                                    }
                                    // Margin is the residual spread as a percentage of the left
                                    // cursor value: a spread of 50 over 1000 gives 5%.
                                    margin = (high - low) * 100 / t.cur1_y;
                                }
                                catch
                                {
                                    margin = 0;
                                }

                                // Slew and Margin take the two rows after ΔY, still in black and
                                // still subject to the band fit test.
                                y += linesize.Height;
                                m = "Slew: " + slew_rate.ToString("F2");
                                if ((y + h) < end_y)
                                    e.Graphics.DrawString(m, f, b, 2, y);
                                y += linesize.Height;
                                m = "Margin: " + margin.ToString("F2") + "%";
                                if ((y + h) < end_y)
                                    e.Graphics.DrawString(m, f, b, 2, y);
                            }
                            else
                            {
                                // Same computation with cursor 2 as the left base; its value
                                // becomes the margin's divisor.
                                float slew_rate = (t.cur1_y - t.cur2_y) / (cursor_1 - cursor_2);

                                int start = 0;
                                for (int i = 0; i < t.data.Count; i++)
                                {
                                    if (t.data[i].X >= cursor_2)
                                    {
                                        start = i;
                                        break;
                                    }
                                }

                                float high = -100000;
                                float low = 100000;

                                while (start < t.data.Count && t.data[start].X < cursor_1)
                                {
                                    PointF p = new PointF();
                                    p.X = t.data[start].X;
                                    p.Y = t.data[start].Y - slew_rate * (t.data[start].X - cursor_2);

                                    if (p.Y > high)
                                        high = p.Y;
                                    if (p.Y < low)
                                        low = p.Y;

                                    start++;
                                }

                                float margin = (high - low) * 100 / t.cur2_y;

                                y += linesize.Height;
                                m = "Slew: " + slew_rate.ToString("F2");
                                if ((y + h) < end_y)
                                    e.Graphics.DrawString(m, f, b, 2, y);
                                y += linesize.Height;
                                m = "Margin: " + margin.ToString("F2") + "%";
                                if ((y + h) < end_y)
                                    e.Graphics.DrawString(m, f, b, 2, y);
                            }
                        }
                    }



                    // A gray separator goes under every band except the last, at the next band's
                    // top.
                    if (which_trace < plot.traces.Count - 1)
                    {
                        Pen p = new Pen(Color.Gray, 0.5f);
                        float hLoc = (which_trace + 1) * (Height - 17) / plot.traces.Count;

                        e.Graphics.DrawLine(p, 0, hLoc, Width, hLoc);
                        p.Dispose();
                    }

                    b.Dispose();
                    which_trace++;
                }
            }
            else // overlay mode
            {
                
                // Overlay blocks stack downward from y_pos and are not clipped to the control's
                // height.
                int which_trace = 0;
                float y_pos = 0;

                foreach (trace t in plot.traces)
                {
                	// Each trace has 7 lines of text associated with it,
                    // and there must be 5 pixels between for visual separation
                    f.Dispose();
                    // The trace in plot.right_click_trace is drawn bold, marking the one last
                    // picked with the mouse.
                    if (plot.right_click_trace == which_trace)
                        f = new Font("Lucida Fax", fontsize, FontStyle.Bold);
                    else
                        f = new Font("Lucida Fax", fontsize, FontStyle.Regular);

                    SolidBrush b = new SolidBrush(t.color);

                    // Recomputed each pass, though every pass gives the same value.
                    trace_y = linesize.Height * 7;
                    y_pos += 5;

                    // File name
                    float w = e.Graphics.MeasureString(t.filename, f).Width;
                    if (w > width)
                        width = w;
                    e.Graphics.DrawString(t.filename, f, b, 2, y_pos);
                    y_pos += linesize.Height;

                    // Measurement
                    string measurement_name = t.name;
                    if (measurement_name.Length > MAX_NAME_LENGTH)
                    {
                        measurement_name = measurement_name.Substring(measurement_name.Length - MAX_NAME_LENGTH);
                    }

                    e.Graphics.DrawString(measurement_name, f, b, 2, y_pos);

                    w = e.Graphics.MeasureString(measurement_name, f).Width;
                    if (w > width)
                        width = w;
                    y_pos += linesize.Height;

                    // Cursor values are found as in stacked mode, but every row is drawn without a
                    // fit test.
                    b.Color = Color.Blue;
                    float cur_1_y = 0;
                    if (t.data.Count > 0)
                    {
                        if (cursor_1 < t.data[0].X)
                        {
                            cur_1_y = t.data[0].X;
                        }
                        else if (cursor_1 > t.data[t.data.Count - 1].X)
                        {
                            cur_1_y = t.data[t.data.Count - 1].X;
                        }
                        else
                        {
                            cur_1_y = cursor_1;
                        }

                        // Cursor 1

                        for (int i = 0; i < t.data.Count - 1; i++)
                        {
                            if (cur_1_y >= t.data[i].X && cur_1_y <= t.data[i + 1].X)
                            {
                                cur_1_y = Interpolate(cur_1_y, t.data[i].X, t.data[i].Y, t.data[i + 1].X, t.data[i + 1].Y);
                                break;
                            }
                        }
                        if (t.data.Count == 1)
                            cur_1_y = t.data[0].Y;
                        if (frm1.english_units)
                        {
                            cur_1_y = ConvertToEnglish(cur_1_y, t.units);
                        }
                        t.cur1_y = cur_1_y;
                        string m;
                        m = "Cur1: " + cur_1_y.ToString("F3");

                        e.Graphics.DrawString(m, f, b, 2, y_pos);
                        w = e.Graphics.MeasureString(m, f).Width;
                        if (w > width)
                            width = w;

                        b.Color = Color.Red;
                        y_pos += linesize.Height;

                        // Cursor 2
                        float cur_2_y = 0;
                        if (cursor_2 < t.data[0].X)
                        {
                            cur_2_y = t.data[0].X;
                        }
                        else if (cursor_2 > t.data[t.data.Count - 1].X)
                        {
                            cur_2_y = t.data[t.data.Count - 1].X;
                        }
                        else
                        {
                            cur_2_y = cursor_2;
                        }

                        for (int i = 0; i < t.data.Count - 1; i++)
                        {
                            if (cur_2_y >= t.data[i].X && cur_2_y <= t.data[i + 1].X)
                            {
                                cur_2_y = Interpolate(cur_2_y, t.data[i].X, t.data[i].Y, t.data[i + 1].X, t.data[i + 1].Y);
                                break;
                            }
                        }
                        if (t.data.Count == 1)
                            cur_2_y = t.data[0].Y;
                        if (frm1.english_units)
                        {
                            cur_2_y = ConvertToEnglish(cur_2_y, t.units);
                        }
                        t.cur2_y = cur_2_y;
                        m = "Cur2: " + cur_2_y.ToString("F3");

                        e.Graphics.DrawString(m, f, b, 2, y_pos);
                        w = e.Graphics.MeasureString(m, f).Width;
                        if (w > width)
                            width = w;

                        b.Color = Color.Black;
                        y_pos += linesize.Height;

                        m = "ΔY: " + Math.Abs(cur_2_y - cur_1_y).ToString("F3");

                        e.Graphics.DrawString(m, f, b, 2, y_pos);
                        w = e.Graphics.MeasureString(m, f).Width;
                        if (w > width)
                            width = w;

                        // Same slew and margin rules as in stacked mode; the margin is computed
                        // inline in the string.
                        if (t.name.Contains("Engine RPM"))
                        {
                            if (cursor_1 <= cursor_2)
                            {
                                float slew_rate = (t.cur2_y - t.cur1_y) / (cursor_2 - cursor_1);

                                int start = 0;
                                for (int i = 0; i < t.data.Count; i++)
                                {
                                    if (t.data[i].X >= cursor_1)
                                    {
                                        start = i;
                                        break;
                                    }
                                }

                                float high = -100000;
                                float low = 100000;

                                while (start < t.data.Count && t.data[start].X < cursor_2)
                                {
                                    PointF p = new PointF();
                                    p.X = t.data[start].X;
                                    p.Y = t.data[start].Y - slew_rate * (t.data[start].X - cursor_1);

                                    if (p.Y > high)
                                        high = p.Y;
                                    if (p.Y < low)
                                        low = p.Y;

                                    start++;
                                }

                                y_pos += linesize.Height;
                                m = "Slew: " + slew_rate.ToString("F2");
                                e.Graphics.DrawString(m, f, b, 2, y_pos);
                                y_pos += linesize.Height;
                                m = "Margin: " + ((high - low) * 100 / t.cur1_y).ToString("F2") + "%";
                                e.Graphics.DrawString(m, f, b, 2, y_pos);
                            }
                            else
                            {
                                float slew_rate = (t.cur1_y - t.cur2_y) / (cursor_1 - cursor_2);

                                int start = 0;
                                for (int i = 0; i < t.data.Count; i++)
                                {
                                    if (t.data[i].X >= cursor_2)
                                    {
                                        start = i;
                                        break;
                                    }
                                }

                                float high = -100000;
                                float low = 100000;

                                while (start < t.data.Count && t.data[start].X < cursor_1)
                                {
                                    PointF p = new PointF();
                                    p.X = t.data[start].X;
                                    p.Y = t.data[start].Y - slew_rate * (t.data[start].X - cursor_2);

                                    if (p.Y > high)
                                        high = p.Y;
                                    if (p.Y < low)
                                        low = p.Y;

                                    start++;
                                }

                                y_pos += linesize.Height;
                                m = "Slew: " + slew_rate.ToString("F2");
                                e.Graphics.DrawString(m, f, b, 2, y_pos);
                                y_pos += linesize.Height;
                                m = "Margin: " + ((high - low) * 100 / t.cur2_y).ToString("F2") + "%";
                                e.Graphics.DrawString(m, f, b, 2, y_pos);
                            }
                        }
                        else
                        {
                            // Traces without the RPM rows skip two blank rows, so every trace with
                            // samples takes the same block height that the mouse handlers divide
                            // by.
                            y_pos += (2.0f * linesize.Height);
                        }
                    }
                    // The closing advance completes the block: a trace with samples uses 5 pixels
                    // plus seven line heights, which is 96 pixels with a 13-pixel line.
                    y_pos += linesize.Height;

                    b.Dispose();
                    ++which_trace;
                }

            }
            // The column is set to the widest string, at least 75 pixels, plus 12 pixels of
            // padding, and the plot is asked to repaint after the change.
            if (frm1 != null)
            {
                if (width < 75.0f)
                    width = 75.0f;
                if (frm1.tableLayoutPanel1.ColumnStyles[1].Width != width)
                {
                    frm1.tableLayoutPanel1.ColumnStyles[1].Width = width + 2.0f + 10.0f;
                    plot.Invalidate();
                }
            }
            
            {
                // Black 2.5-pixel border drawn last, two pixels in from the right edge, so it lies
                // over any text there.
                Pen bp = new Pen(Color.Black, 2.5f);
                e.Graphics.DrawLine(bp, Width - 2, 0, Width - 2, Height);
                bp.Dispose();
            }
            // Disposes whichever font is current: the first one, or the last one made in the
            // overlay loop.
            f.Dispose();
        }

        #endregion Overrides

        /// <summary>
        /// Needed before painting any trace with samples, since OnPaint reads the units flag from
        /// this form.
        /// </summary>
        public void SetForm(Form1 f)
        {
            frm1 = f;
        }

        /// <summary>
        /// Needed before painting or mouse input; the mouse handlers dereference it directly.
        /// </summary>
        public void SetPlot(PlotControl p)
        {
            plot = p;
        }

        public void SetPositiveMode()
        {
            positive_mode = true;
        }
        public void SetNegativeMode()
        {
            positive_mode = false;
        }

        /// <summary>
        /// Mode changes repaint at once; the mouse handlers read the plot's own overlay_mode
        /// instead of this flag.
        /// </summary>
        public void SetStackedMode()
        {
            stacked_mode = true;
            Invalidate();
        }
        public void SetOverlayMode()
        {
            stacked_mode = false;
            Invalidate();
        }

        /// <summary>
        /// Each cursor change repaints so the readouts follow the cursor.
        /// </summary>
        public void SetCursor1(float c1)
        {
            cursor_1 = c1;
            Invalidate();
        }
        public void SetCursor2(float c2)
        {
            cursor_2 = c2;
            Invalidate();
        }

        public void SetGrid(bool g)
        {
            grid = g;
            Invalidate();
        }

        /// <summary>
        /// Linear interpolation through (x1,y1) and (x2,y2): x=1.5 between (1,10) and (2,20) gives
        /// 10*0.5/1 + 10 = 15; equal X values return 0, not either Y.
        /// </summary>
        private float Interpolate(float x, float x1, float y1, float x2, float y2)
        {
            float return_value;
            float a = x2 - x1;

            if (a == 0)
                return_value = 0;
            else
                return_value = ((y2 - y1) * (x - x1)) / (a) + y1;

            return return_value;
        }

        /// <summary>
        /// A left press records the drag start and stores the trace under the pointer in
        /// plot.right_click_trace.
        /// </summary>
        private void YAxis_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                mouse_left_down = true;
                mouse_left_origin = e.Location;

                if (plot.overlay_mode == true)
                {
                    // A throwaway 16x16 bitmap supplies a Graphics, which this handler has no
                    // other way to get, to measure the same line height OnPaint uses.
                    Bitmap c = new Bitmap(16, 16);
                    Graphics gr = Graphics.FromImage(c);
                    Font f = new Font("Lucida Fax", fontsize);
                    SizeF linesize = gr.MeasureString("Test", f);
                    f.Dispose(); gr.Dispose(); c.Dispose();

                    // Each overlay block is 7 lines plus 5 pixels, so with 13-pixel lines Y=200
                    // picks 200/96 = trace 2; the index is not compared with the trace count here.
                    int trace_selected = (int)(e.Y / (7 * linesize.Height + 5));

                    plot.right_click_trace = trace_selected;

                    plot.Invalidate();
                    Invalidate();
                }
                else
                {
                    int trace_selected;
                    try
                    {
                        // Stacked rows split the plot's height, not this control's, evenly among
                        // traces; with no traces, or a plot shorter than the trace count, the
                        // integer division by zero throws and the stored selection stays as it
                        // was.
                        trace_selected = e.Y / (plot.Height / plot.traces.Count);
                        plot.right_click_trace = trace_selected;
                    }
                    catch
                    {
                        trace_selected = -1;
                    }
                }
            }
        }

        /// <summary>
        /// While the left button is held the pointer shows an up arrow; the left release restores
        /// the default.
        /// </summary>
        private void YAxis_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouse_left_down)
            {
                Cursor = Cursors.UpArrow;
            }
        }

        /// <summary>
        /// A right release picks the trace under the pointer and opens cmsTrace there; a left
        /// release ends a drag and moves the selected trace to the row under the pointer.
        /// </summary>
        private void YAxis_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // With no traces nothing is picked and no menu appears.
                if (plot.traces.Count > 0)
                {
                    if (plot.overlay_mode == false)
                    {
                        // Same row arithmetic as MouseDown: the plot's height split evenly among
                        // the traces.
                        plot.right_click_trace = e.Y / (plot.Height / plot.traces.Count);
                    }
                    else // need to calculate which trace on y-axis for overlay control
                    {
                        Bitmap c = new Bitmap(16, 16);
                        Graphics g = Graphics.FromImage(c);
                        Font f = new Font("Lucida Fax", fontsize);
                        SizeF linesize = g.MeasureString("Test", f);
                        f.Dispose(); g.Dispose(); c.Dispose();

                        int trace_selected = (int)(e.Y / (7 * linesize.Height + 5));

                        // A click below the last overlay block returns before the menu is shown
                        // and leaves the selection unchanged.
                        if (trace_selected < plot.traces.Count)
                        {
                            plot.right_click_trace = trace_selected;

                            plot.Invalidate();
                            Invalidate();
                        }
                        else
                            return;
                    }
                    // The menu opens at the release point, in this control's coordinates.
                    cmsTrace.Show(this, new Point(e.X, e.Y));
                }
                
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Releasing the left button always ends the drag state, whichever row it lands on.
                mouse_left_down = false;
                Cursor = Cursors.Default;

                // new_position starts as the current selection, so if the stacked division throws,
                // the test below fails and nothing moves.
                int new_position = plot.right_click_trace;
                if (plot.overlay_mode == true)
                {
                    Bitmap c = new Bitmap(16,16);
                    Graphics g = Graphics.FromImage(c);
                    Font f = new Font("Lucida Fax", fontsize);
                    SizeF linesize = g.MeasureString("Test", f);
                    f.Dispose(); g.Dispose(); c.Dispose();

                    new_position = (int)(e.Y / (7 * linesize.Height + 5));

                }
                else
                {
                    try
                    {
                        new_position = e.Y / (plot.Height / plot.traces.Count);
                    }
                    catch
                    {
                    }
                }

                // Only a selection inside the list that lands on a different row moves: the trace
                // is removed, handed to plot.InsertTrace with the target index, and the selection
                // is set to that index.
                if (new_position != plot.right_click_trace && plot.right_click_trace < plot.traces.Count && plot.right_click_trace >= 0)
                {
                    trace t = plot.traces[plot.right_click_trace];

                    plot.traces.RemoveAt(plot.right_click_trace);
                    plot.InsertTrace(new_position, t);

                    plot.right_click_trace = new_position;

                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Each menu handler forwards to the plot's matching handler with null sender and arguments
        /// and keeps no state of its own.
        /// </summary>
        private void filterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            plot.filterToolStripMenuItem_Click(null, null);
        }

        private void smoothingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            plot.smoothingToolStripMenuItem_Click(null, null);
        }

        private void derivativeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            plot.derivativeToolStripMenuItem_Click(null, null);
        }

        private void colorToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            plot.colorToolStripMenuItem_Click(null, null);
        }

        private void renameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            plot.renameToolStripMenuItem_Click(null, null);
        }

        private void deleteToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            plot.deleteToolStripMenuItem_Click(null, null);
        }

        private void removeAllToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            plot.removeAllStripMenuItem1_Click(null, null);
        }

        private void moveUpToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            plot.moveUpToolStripMenuItem_Click_1(null, null);
        }

        private void moveDownToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            plot.moveDownToolStripMenuItem_Click_1(null, null);
        }

        /// <summary>
        /// The ordering items call plot methods directly instead of its click handlers.
        /// </summary>
        private void sendToBackToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            plot.SendTraceToBack();
        }

        private void bringToFrontToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            plot.BringTraceToFront();
        }

        private void onTimeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            plot.onTimeToolStripMenuItem_Click(null, null);
        }

        private void offTimeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            plot.offTimeToolStripMenuItem_Click(null, null);
        }

        private void exportToCSVToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            plot.exportToCSVToolStripMenuItem_Click(null, null);
        }

        /// <summary>
        /// Applies a chain of arithmetic steps taken from the fourth comma field of the first
        /// semicolon-separated section of units. Steps are separated by spaces, each an operator
        /// character followed by a number, and run left to right, so 100 with "*2 +5" becomes 205.
        /// Fewer than four fields throws IndexOutOfRangeException; an unknown operator leaves the
        /// value unchanged once its number has parsed.
        /// </summary>
        public float ConvertToEnglish(float input, string units)
        {
            string[] split_semi = units.Split(';');
            string[] split_comma = split_semi[0].Split(',');
            string conv = split_comma[3];

            // Splitting on single spaces makes doubled spaces produce empty tokens, which the loop
            // skips.
            string[] ops = conv.Split(' ');

            foreach (string op in ops)
            {
                if (op.Length == 0)
                    continue;

                // The number is written with a dot and parsed before the operator is checked. A
                // token whose tail is not numeric throws FormatException even if its operator is
                // unknown.
                float val = (float)Convert.ToDouble(op.Substring(1), System.Globalization.CultureInfo.InvariantCulture);

                switch (op[0])
                {
                    case '*':
                        input = input * val;
                        break;
                    case '/':
                        input = input / val;
                        break;
                    case '+':
                        input = input + val;
                        break;
                    case '-':
                        input = input - val;
                        break;
                }
            }

            return input;
        }

        private void rPMToolStripMenuItem_Click(object sender, EventArgs e)
        {
            plot.rPMToolStripMenuItem_Click(null, null);
        }

        private void mathToolStripMenuItem_Click(object sender, EventArgs e)
        {
            plot.mathToolStripMenuItem_Click(null, null);
        }

        private void timeOffsetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            plot.timeOffsetToolStripMenuItem_Click_1(null, null);
        }

        private void removeAllStripMenuItem1_Click(object sender, EventArgs e)
        {
            plot.removeAllStripMenuItem1_Click(null, null);
        }

        private void removeFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            plot.removeFileToolStripMenuItem_Click(null, null);
        }

        private void YAxis_DragLeave(object sender, EventArgs e)
        {

        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            plot.copyToolStripMenuItem_Click(null, null);
        }

        /// <summary>
        /// Releases the designer container, and with it cmsTrace, before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates cmsTrace with eight top-level items, the Order item holding four reordering
        /// entries, loads item images from the control's resources, and hooks up the three mouse
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(YAxis));
            cmsTrace = new ContextMenuStrip(components);
            colorToolStripMenuItem = new ToolStripMenuItem();
            deleteToolStripMenuItem = new ToolStripMenuItem();
            removeAllStripMenuItem1 = new ToolStripMenuItem();
            removeFileToolStripMenuItem = new ToolStripMenuItem();
            orderToolStripMenuItem = new ToolStripMenuItem();
            bringToFrontToolStripMenuItem = new ToolStripMenuItem();
            moveUpToolStripMenuItem = new ToolStripMenuItem();
            moveDownToolStripMenuItem = new ToolStripMenuItem();
            sendToBackToolStripMenuItem = new ToolStripMenuItem();
            mathToolStripMenuItem = new ToolStripMenuItem();
            exportToCSVToolStripMenuItem = new ToolStripMenuItem();
            copyToolStripMenuItem = new ToolStripMenuItem();
            cmsTrace.SuspendLayout();
            SuspendLayout();
            // 
            // cmsTrace
            // 
            cmsTrace.Items.AddRange(new ToolStripItem[] {
                colorToolStripMenuItem,
                deleteToolStripMenuItem,
                removeAllStripMenuItem1,
                removeFileToolStripMenuItem,
                orderToolStripMenuItem,
                mathToolStripMenuItem,
                exportToCSVToolStripMenuItem,
                copyToolStripMenuItem});
            cmsTrace.Name = "cmsTrace";
            cmsTrace.Size = new Size(154, 202);
            // 
            // colorToolStripMenuItem
            // 
            colorToolStripMenuItem.Image = (Image)resources.GetObject("colorToolStripMenuItem.Image");
            colorToolStripMenuItem.Name = "colorToolStripMenuItem";
            colorToolStripMenuItem.Size = new Size(153, 22);
            colorToolStripMenuItem.Text = "&Color...";
            colorToolStripMenuItem.Click += new EventHandler(colorToolStripMenuItem_Click_1);
            // 
            // deleteToolStripMenuItem
            // 
            deleteToolStripMenuItem.Image = (Image)resources.GetObject("deleteToolStripMenuItem.Image");
            deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            deleteToolStripMenuItem.Size = new Size(153, 22);
            deleteToolStripMenuItem.Text = "R&emove";
            deleteToolStripMenuItem.Click += new EventHandler(deleteToolStripMenuItem_Click_1);
            // 
            // removeAllStripMenuItem1
            // 
            removeAllStripMenuItem1.Image = (Image)resources.GetObject("removeAllStripMenuItem1.Image");
            removeAllStripMenuItem1.Name = "removeAllStripMenuItem1";
            removeAllStripMenuItem1.Size = new Size(153, 22);
            removeAllStripMenuItem1.Text = "Remove &All";
            removeAllStripMenuItem1.Click += new EventHandler(removeAllStripMenuItem1_Click);
            // 
            // removeFileToolStripMenuItem
            // 
            removeFileToolStripMenuItem.Image = (Image)resources.GetObject("removeFileToolStripMenuItem.Image");
            removeFileToolStripMenuItem.Name = "removeFileToolStripMenuItem";
            removeFileToolStripMenuItem.Size = new Size(153, 22);
            removeFileToolStripMenuItem.Text = "Remove &File";
            removeFileToolStripMenuItem.Click += new EventHandler(removeFileToolStripMenuItem_Click);
            // 
            // orderToolStripMenuItem
            // 
            orderToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                bringToFrontToolStripMenuItem,
                moveUpToolStripMenuItem,
                moveDownToolStripMenuItem,
                sendToBackToolStripMenuItem});
            orderToolStripMenuItem.Name = "orderToolStripMenuItem";
            orderToolStripMenuItem.Size = new Size(153, 22);
            orderToolStripMenuItem.Text = "&Order";
            // 
            // bringToFrontToolStripMenuItem
            // 
            bringToFrontToolStripMenuItem.Name = "bringToFrontToolStripMenuItem";
            bringToFrontToolStripMenuItem.Size = new Size(140, 22);
            bringToFrontToolStripMenuItem.Text = "Bring to &Front";
            bringToFrontToolStripMenuItem.Click += new EventHandler(bringToFrontToolStripMenuItem_Click_1);
            // 
            // moveUpToolStripMenuItem
            // 
            moveUpToolStripMenuItem.Image = (Image)resources.GetObject("moveUpToolStripMenuItem.Image");
            moveUpToolStripMenuItem.Name = "moveUpToolStripMenuItem";
            moveUpToolStripMenuItem.Size = new Size(140, 22);
            moveUpToolStripMenuItem.Text = "Move &Up";
            moveUpToolStripMenuItem.Click += new EventHandler(moveUpToolStripMenuItem_Click_1);
            // 
            // moveDownToolStripMenuItem
            // 
            moveDownToolStripMenuItem.Image = (Image)resources.GetObject("moveDownToolStripMenuItem.Image");
            moveDownToolStripMenuItem.Name = "moveDownToolStripMenuItem";
            moveDownToolStripMenuItem.Size = new Size(140, 22);
            moveDownToolStripMenuItem.Text = "Move Do&wn";
            moveDownToolStripMenuItem.Click += new EventHandler(moveDownToolStripMenuItem_Click_1);
            // 
            // sendToBackToolStripMenuItem
            // 
            sendToBackToolStripMenuItem.Name = "sendToBackToolStripMenuItem";
            sendToBackToolStripMenuItem.Size = new Size(140, 22);
            sendToBackToolStripMenuItem.Text = "Send to &Back";
            sendToBackToolStripMenuItem.Click += new EventHandler(sendToBackToolStripMenuItem_Click_1);
            // 
            // mathToolStripMenuItem
            // 
            mathToolStripMenuItem.Name = "mathToolStripMenuItem";
            mathToolStripMenuItem.Size = new Size(153, 22);
            mathToolStripMenuItem.Text = "&Math/Name...";
            mathToolStripMenuItem.Click += new EventHandler(mathToolStripMenuItem_Click);
            // 
            // exportToCSVToolStripMenuItem
            // 
            exportToCSVToolStripMenuItem.Name = "exportToCSVToolStripMenuItem";
            exportToCSVToolStripMenuItem.Size = new Size(153, 22);
            exportToCSVToolStripMenuItem.Text = "&Export to CSV...";
            exportToCSVToolStripMenuItem.Click += new EventHandler(exportToCSVToolStripMenuItem_Click_1);
            // 
            // copyToolStripMenuItem
            // 
            copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            copyToolStripMenuItem.Size = new Size(153, 22);
            copyToolStripMenuItem.Text = "Co&py";
            copyToolStripMenuItem.Click += new EventHandler(copyToolStripMenuItem_Click);
            // 
            // YAxis
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            Name = "YAxis";
            MouseMove += new MouseEventHandler(YAxis_MouseMove);
            MouseDown += new MouseEventHandler(YAxis_MouseDown);
            MouseUp += new MouseEventHandler(YAxis_MouseUp);
            cmsTrace.ResumeLayout(false);
            ResumeLayout(false);
        }
    } // class YAxis
} // namespace SelriRix
