using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace SelriRix
{
    /// <summary>
    /// Draws the traces, each in its own slot (stacked) or all over the whole area (overlay), with
    /// time along X, the time grid passed to the AxisControl and the two cursors passed to the
    /// YAxis. A left drag on empty space zooms (pushed on each trace's zoom stacks), a left drag
    /// on a cursor line moves it, a click moves the nearer cursor. The menu handlers act on
    /// right_click_trace, the trace selected in the YAxis or by clicking its slot here.
    /// </summary>
    public class PlotControl : UserControl
    {
        #region Fields

        public List<trace> traces = new List<trace>();
        public int right_click_trace = -1;
        public bool overlay_mode = false;

        protected YAxis yaxis;
        protected AxisControl axis;
        protected float cursor_1;
        protected float cursor_2;
        protected bool cursors_placed = false;

        /// <summary>
        /// 0 when no cursor is being dragged, else 1 or 2.
        /// </summary>
        protected int drag_cursor = 0;
        protected bool mouse_left_down = false;
        protected Point mouse_left_origin;
        protected Point mouse_current;

        /// <summary>
        /// Pixels around a cursor line that pick it up, and the drag size below which a press is
        /// taken as a click.
        /// </summary>
        protected const int PICK_DISTANCE = 4;

        private IContainer components;
        private ContextMenuStrip cmsPlot;
        private ToolStripMenuItem zoomOutToolStripMenuItem;
        private ToolStripMenuItem renameToolStripMenuItem;
        private ToolStripMenuItem timeOffsetToolStripMenuItem;
        private ToolStripMenuItem onTimeToolStripMenuItem;
        private ToolStripMenuItem offTimeToolStripMenuItem;
        private ToolStripMenuItem filterToolStripMenuItem;
        private ToolStripMenuItem smoothingToolStripMenuItem;
        private ToolStripMenuItem derivativeToolStripMenuItem;
        private ToolStripMenuItem rPMToolStripMenuItem;

        #endregion Fields

        public PlotControl()
        {
            InitializeComponent();
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            UpdateStyles();
        }

        public void SetAxes(YAxis y, AxisControl a)
        {
            yaxis = y;
            axis = a;
        }

        /// <summary>
        /// Inserts t at index, clamped to the list. The first trace after an empty plot puts the
        /// cursors at a quarter and three quarters of its time range.
        /// </summary>
        public void InsertTrace(int index, trace t)
        {
            if (index < 0)
                index = 0;
            if (index > traces.Count)
                index = traces.Count;
            traces.Insert(index, t);

            if (!cursors_placed)
            {
                cursors_placed = true;
                SetCursors(t.view_min.X + (t.view_max.X - t.view_min.X) * 0.25f, t.view_min.X + (t.view_max.X - t.view_min.X) * 0.75f);
            }
            Changed();
        }

        /// <summary>
        /// The front trace is the first one: the top slot when stacked, drawn last when overlaid.
        /// </summary>
        public void BringTraceToFront()
        {
            trace t = Selected();
            if (t == null)
                return;
            traces.RemoveAt(right_click_trace);
            traces.Insert(0, t);
            right_click_trace = 0;
            Changed();
        }

        public void SendTraceToBack()
        {
            trace t = Selected();
            if (t == null)
                return;
            traces.RemoveAt(right_click_trace);
            traces.Add(t);
            right_click_trace = traces.Count - 1;
            Changed();
        }

        #region Drawing

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);

            float x0, x1;
            GetXRange(out x0, out x1);

            // Time grid: steps of 1, 2 or 5 times a power of ten, about 80 pixels apart.
            if (axis != null)
                axis.ClearGrid();
            if (traces.Count > 0 && Width > 0)
            {
                double raw = (x1 - x0) / Math.Max(1.0, Width / 80.0);
                double step = Math.Pow(10, Math.Floor(Math.Log10(raw)));
                if (raw / step > 5) step *= 5;
                else if (raw / step > 2) step *= 2;

                Pen grid_pen = new Pen(Color.Gainsboro, 1);
                for (double t = Math.Ceiling(x0 / step) * step; t <= x1; t += step)
                {
                    float px = XToPixel((float)t, x0, x1);
                    g.DrawLine(grid_pen, px, 0, px, Height);
                    if (axis != null)
                        axis.SetGrid(px, (float)(Math.Abs(t) < step / 2 ? 0 : t));
                }
            }
            if (axis != null)
                axis.Invalidate();

            // Drawn back to front, so the first trace ends on top when overlaid.
            for (int i = traces.Count - 1; i >= 0; i--)
            {
                trace t = traces[i];
                RectangleF r = TraceRect(i);
                g.SetClip(r);
                DrawTrace(g, t, r, x0, x1, i == right_click_trace);
                g.ResetClip();

                if (!overlay_mode && i < traces.Count - 1)
                {
                    g.DrawLine(Pens.Gray, 0, r.Bottom, Width, r.Bottom);
                }
            }

            Pen c1 = new Pen(Color.Blue, 1);
            Pen c2 = new Pen(Color.Red, 1);
            float p1 = XToPixel(cursor_1, x0, x1);
            float p2 = XToPixel(cursor_2, x0, x1);
            g.DrawLine(c1, p1, 0, p1, Height);
            g.DrawLine(c2, p2, 0, p2, Height);

            if (mouse_left_down && drag_cursor == 0)
            {
                Pen zp = new Pen(Color.Black, 1);
                zp.DashStyle = DashStyle.Dot;
                g.DrawRectangle(zp, Math.Min(mouse_left_origin.X, mouse_current.X), Math.Min(mouse_left_origin.Y, mouse_current.Y),
                    Math.Abs(mouse_current.X - mouse_left_origin.X), Math.Abs(mouse_current.Y - mouse_left_origin.Y));
            }

            // Raises Paint for the owner after the plot is drawn.
            base.OnPaint(e);
        }

        /// <summary>
        /// Lines between samples, or steps for digital traces. Only the samples inside the X view
        /// plus one on each side are drawn.
        /// </summary>
        private void DrawTrace(Graphics g, trace t, RectangleF r, float x0, float x1, bool selected)
        {
            List<PointF> pts = new List<PointF>();
            for (int i = 0; i < t.data.Count; i++)
            {
                if (i + 1 < t.data.Count && t.data[i + 1].X < x0)
                    continue;
                PointF p = new PointF(XToPixel(t.data[i].X, x0, x1), YToPixel(t.data[i].Y, t, r));
                if (t.IsDigital() && pts.Count > 0)
                    pts.Add(new PointF(p.X, pts[pts.Count - 1].Y));
                pts.Add(p);
                if (t.data[i].X > x1)
                    break;
            }
            if (pts.Count > 1)
            {
                Pen pen = new Pen(t.color, selected ? 2.0f : 1.0f);
                g.DrawLines(pen, pts.ToArray());
            }
        }

        protected RectangleF TraceRect(int i)
        {
            if (overlay_mode || traces.Count == 0)
                return new RectangleF(0, 0, Width, Height);
            // Same integer slot tops as the YAxis uses.
            int top = i * Height / traces.Count;
            int bottom = (i + 1) * Height / traces.Count;
            return new RectangleF(0, top, Width, bottom - top);
        }

        protected void GetXRange(out float x0, out float x1)
        {
            x0 = float.MaxValue;
            x1 = float.MinValue;
            foreach (trace t in traces)
            {
                if (t.view_min.X < x0) x0 = t.view_min.X;
                if (t.view_max.X > x1) x1 = t.view_max.X;
            }
            if (traces.Count == 0)
            {
                x0 = 0;
                x1 = 1;
            }
            if (x1 <= x0)
                x1 = x0 + 1;
        }

        protected float XToPixel(float x, float x0, float x1)
        {
            return (x - x0) / (x1 - x0) * Width;
        }

        protected float PixelToX(int px)
        {
            float x0, x1;
            GetXRange(out x0, out x1);
            return x0 + (x1 - x0) * px / Math.Max(1, Width);
        }

        protected float YToPixel(float y, trace t, RectangleF r)
        {
            float span = t.view_max.Y - t.view_min.Y;
            if (span == 0)
                span = 1;
            // Two pixels are kept free at the top and bottom of the slot.
            return r.Bottom - 2 - (y - t.view_min.Y) / span * (r.Height - 4);
        }

        protected float PixelToY(int py, trace t, RectangleF r)
        {
            return t.view_min.Y + (r.Bottom - 2 - py) / Math.Max(1, r.Height - 4) * (t.view_max.Y - t.view_min.Y);
        }

        #endregion Drawing

        #region Mouse

        private void PlotControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            mouse_left_down = true;
            mouse_left_origin = e.Location;
            mouse_current = e.Location;

            float x0, x1;
            GetXRange(out x0, out x1);
            if (Math.Abs(e.X - XToPixel(cursor_1, x0, x1)) <= PICK_DISTANCE)
                drag_cursor = 1;
            else if (Math.Abs(e.X - XToPixel(cursor_2, x0, x1)) <= PICK_DISTANCE)
                drag_cursor = 2;
            else
                drag_cursor = 0;

            SelectAt(e.Y);
        }

        private void PlotControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (!mouse_left_down)
                return;
            mouse_current = e.Location;
            if (drag_cursor == 1)
                SetCursors(PixelToX(e.X), cursor_2);
            else if (drag_cursor == 2)
                SetCursors(cursor_1, PixelToX(e.X));
            Invalidate();
        }

        private void PlotControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                SelectAt(e.Y);
                if (traces.Count > 0)
                    cmsPlot.Show(this, e.Location);
                return;
            }
            if (e.Button != MouseButtons.Left || !mouse_left_down)
                return;

            mouse_left_down = false;
            if (drag_cursor == 0)
            {
                if (Math.Abs(e.X - mouse_left_origin.X) > PICK_DISTANCE)
                {
                    Zoom(mouse_left_origin, e.Location);
                }
                else
                {
                    // A click moves the nearer cursor to the clicked time.
                    float x = PixelToX(e.X);
                    if (Math.Abs(x - cursor_1) <= Math.Abs(x - cursor_2))
                        SetCursors(x, cursor_2);
                    else
                        SetCursors(cursor_1, x);
                }
            }
            drag_cursor = 0;
            Invalidate();
        }

        /// <summary>
        /// Selects the slot under y when stacked. Overlaid traces share the area, so the
        /// selection stays the one made in the YAxis.
        /// </summary>
        private void SelectAt(int y)
        {
            if (overlay_mode || traces.Count == 0 || Height < traces.Count)
                return;
            right_click_trace = Math.Min(y / (Height / traces.Count), traces.Count - 1);
            Changed();
        }

        private void SetCursors(float c1, float c2)
        {
            cursor_1 = c1;
            cursor_2 = c2;
            if (yaxis != null)
            {
                yaxis.SetCursor1(c1);
                yaxis.SetCursor2(c2);
            }
            Invalidate();
        }

        /// <summary>
        /// Every trace takes the dragged time span. A trace also takes the dragged Y span when the
        /// drag was taller than PICK_DISTANCE and lies inside its area: the slot when stacked, the
        /// whole plot when overlaid. The previous views go on the zoom stacks.
        /// </summary>
        private void Zoom(Point a, Point b)
        {
            float xa = PixelToX(Math.Min(a.X, b.X));
            float xb = PixelToX(Math.Max(a.X, b.X));
            int top = Math.Min(a.Y, b.Y);
            int bottom = Math.Max(a.Y, b.Y);

            for (int i = 0; i < traces.Count; i++)
            {
                trace t = traces[i];
                RectangleF r = TraceRect(i);
                t.zoom_stack_min.Push(t.view_min);
                t.zoom_stack_max.Push(t.view_max);

                PointF vmin = new PointF(xa, t.view_min.Y);
                PointF vmax = new PointF(xb, t.view_max.Y);
                if (bottom - top > PICK_DISTANCE && top >= r.Top && bottom <= r.Bottom)
                {
                    vmin.Y = PixelToY(bottom, t, r);
                    vmax.Y = PixelToY(top, t, r);
                }
                t.view_min = vmin;
                t.view_max = vmax;
            }
            Changed();
        }

        private void zoomOutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach (trace t in traces)
            {
                if (t.zoom_stack_min.Count > 0)
                {
                    t.view_min = t.zoom_stack_min.Pop();
                    t.view_max = t.zoom_stack_max.Pop();
                }
            }
            Changed();
        }

        #endregion Mouse

        #region Menu handlers (also reached from the YAxis menu)

        public void colorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            trace t = Selected();
            if (t == null)
                return;
            ColorDialog dlg = new ColorDialog();
            dlg.Color = t.color;
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                t.color = dlg.Color;
                Changed();
            }
        }

        public void renameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            trace t = Selected();
            if (t == null)
                return;
            string name = AskValue("Rename", "Name:", t.name);
            if (name != null)
            {
                t.name = name;
                Changed();
            }
        }

        public void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Selected() == null)
                return;
            traces.RemoveAt(right_click_trace);
            if (right_click_trace >= traces.Count)
                right_click_trace = traces.Count - 1;
            Changed();
        }

        public void removeAllStripMenuItem1_Click(object sender, EventArgs e)
        {
            traces.Clear();
            right_click_trace = -1;
            cursors_placed = false;
            Changed();
        }

        /// <summary>
        /// Removes every trace that came from the selected trace's file.
        /// </summary>
        public void removeFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            trace t = Selected();
            if (t == null)
                return;
            traces.RemoveAll(x => x.filename == t.filename);
            right_click_trace = -1;
            if (traces.Count == 0)
                cursors_placed = false;
            Changed();
        }

        public void moveUpToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            trace t = Selected();
            if (t == null || right_click_trace == 0)
                return;
            traces[right_click_trace] = traces[right_click_trace - 1];
            traces[right_click_trace - 1] = t;
            right_click_trace--;
            Changed();
        }

        public void moveDownToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            trace t = Selected();
            if (t == null || right_click_trace == traces.Count - 1)
                return;
            traces[right_click_trace] = traces[right_click_trace + 1];
            traces[right_click_trace + 1] = t;
            right_click_trace++;
            Changed();
        }

        /// <summary>
        /// Opens the trace's Math/Name dialog, then fits the Y view to the new data, because the
        /// trace leaves its view unchanged for scale and offset.
        /// </summary>
        public void mathToolStripMenuItem_Click(object sender, EventArgs e)
        {
            trace t = Selected();
            if (t == null)
                return;
            List<PointF> before = t.data;
            t.ShowMathDialog(t.name);
            if (t.data != before)
                FitY(t);
            Changed();
        }

        /// <summary>
        /// Export to CSV: the selected trace as time,value lines with a header.
        /// </summary>
        public void exportToCSVToolStripMenuItem_Click(object sender, EventArgs e)
        {
            trace t = Selected();
            if (t == null)
                return;
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
            dlg.FileName = Path.GetFileNameWithoutExtension(t.filename) + " " + t.name + ".csv";
            if (dlg.ShowDialog(this) != DialogResult.OK)
                return;
            try
            {
                File.WriteAllText(dlg.FileName, TraceText(t, ",", CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Export to CSV", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Copies the selected trace to the clipboard as tab-separated time and value columns.
        /// </summary>
        public void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            trace t = Selected();
            if (t == null)
                return;
            Clipboard.SetText(TraceText(t, "\t", CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Adds the entered number of seconds to the times of every trace of the selected file.
        /// </summary>
        public void timeOffsetToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            trace t = Selected();
            if (t == null)
                return;
            float dx;
            if (AskNumber("Time Offset", "Seconds to add to " + t.filename + ":", 0, out dx))
                ShiftFile(t.filename, dx);
        }

        /// <summary>
        /// Moves the selected trace's file in time so that the trace's first turn-on is at 0.
        /// </summary>
        public void onTimeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AlignOnEdge(true);
        }

        /// <summary>
        /// Moves the selected trace's file in time so that the trace's first turn-off is at 0.
        /// </summary>
        public void offTimeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AlignOnEdge(false);
        }

        /// <summary>
        /// First-order low-pass filter of the displayed data with the entered time constant.
        /// </summary>
        public void filterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            trace t = Selected();
            if (t == null || t.data.Count == 0)
                return;
            float tau;
            if (!AskNumber("Filter", "Time constant (s):", 0.01f, out tau) || tau <= 0)
                return;
            float y = t.data[0].Y;
            for (int i = 1; i < t.data.Count; i++)
            {
                float dt = t.data[i].X - t.data[i - 1].X;
                y += dt / (tau + dt) * (t.data[i].Y - y);
                t.data[i] = new PointF(t.data[i].X, y);
            }
            Changed();
        }

        /// <summary>
        /// Centred moving average of the displayed data over the entered number of samples on
        /// each side; the window shrinks at the ends so no sample is dropped.
        /// </summary>
        public void smoothingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            trace t = Selected();
            if (t == null)
                return;
            float n;
            if (!AskNumber("Smoothing", "Samples on each side:", 2, out n) || n < 1)
                return;
            int k = (int)n;
            List<PointF> smooth = new List<PointF>();
            for (int i = 0; i < t.data.Count; i++)
            {
                int from = Math.Max(0, i - k);
                int to = Math.Min(t.data.Count - 1, i + k);
                float sum = 0;
                for (int j = from; j <= to; j++)
                    sum += t.data[j].Y;
                smooth.Add(new PointF(t.data[i].X, sum / (to - from + 1)));
            }
            t.data = smooth;
            Changed();
        }

        /// <summary>
        /// Adds a new trace below the selected one with dY/dX by central differences.
        /// </summary>
        public void derivativeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            trace t = Selected();
            if (t == null)
                return;
            trace d = NewTraceFrom(t, "d/dt " + t.name);
            for (int i = 1; i < t.data.Count - 1; i++)
            {
                float dx = t.data[i + 1].X - t.data[i - 1].X;
                if (dx != 0)
                    d.AddPoint(t.data[i].X, (t.data[i + 1].Y - t.data[i - 1].Y) / dx);
            }
            AddComputed(d);
        }

        /// <summary>
        /// Adds an "Engine RPM" trace from the pulses of the selected trace: each rising edge gives
        /// 60 / (time since the previous edge * pulses per revolution).
        /// </summary>
        public void rPMToolStripMenuItem_Click(object sender, EventArgs e)
        {
            trace t = Selected();
            if (t == null)
                return;
            float ppr;
            if (!AskNumber("RPM", "Pulses per revolution:", 1, out ppr) || ppr <= 0)
                return;
            trace r = NewTraceFrom(t, "Engine RPM " + t.name);
            float last_edge = float.NaN;
            foreach (float x in Edges(t, true))
            {
                if (!float.IsNaN(last_edge) && x > last_edge)
                    r.AddPoint(x, 60.0f / ((x - last_edge) * ppr));
                last_edge = x;
            }
            if (r.data.Count == 0)
            {
                MessageBox.Show(this, "Fewer than two pulses in " + t.name + ".", "RPM", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            AddComputed(r);
        }

        #endregion Menu handlers

        #region Helpers

        private trace Selected()
        {
            if (right_click_trace < 0 || right_click_trace >= traces.Count)
                return null;
            return traces[right_click_trace];
        }

        private void Changed()
        {
            Invalidate();
            if (yaxis != null)
                yaxis.Invalidate();
        }

        private static string TraceText(trace t, string sep, CultureInfo ci)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Time (s)" + sep + t.name);
            foreach (PointF p in t.data)
                sb.AppendLine(p.X.ToString(ci) + sep + p.Y.ToString(ci));
            return sb.ToString();
        }

        /// <summary>
        /// Times where the trace crosses the middle of its Y range upwards (rising) or downwards.
        /// </summary>
        private static List<float> Edges(trace t, bool rising)
        {
            List<float> edges = new List<float>();
            float min = float.MaxValue;
            float max = float.MinValue;
            foreach (PointF p in t.data)
            {
                if (p.Y < min) min = p.Y;
                if (p.Y > max) max = p.Y;
            }
            float mid = (min + max) / 2;
            for (int i = 1; i < t.data.Count; i++)
            {
                bool was_on = t.data[i - 1].Y > mid;
                bool is_on = t.data[i].Y > mid;
                if (was_on != is_on && is_on == rising)
                    edges.Add(t.data[i].X);
            }
            return edges;
        }

        private void AlignOnEdge(bool rising)
        {
            trace t = Selected();
            if (t == null)
                return;
            List<float> edges = Edges(t, rising);
            if (edges.Count == 0)
            {
                MessageBox.Show(this, t.name + " never turns " + (rising ? "on." : "off."), rising ? "On Time" : "Off Time",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            ShiftFile(t.filename, -edges[0]);
        }

        /// <summary>
        /// Adds dx to every time of the file's traces, raw samples and ranges included. Their zoom
        /// stacks are cleared because the stored views are in the old times.
        /// </summary>
        private void ShiftFile(string filename, float dx)
        {
            foreach (trace t in traces)
            {
                if (t.filename != filename)
                    continue;
                for (int i = 0; i < t.data.Count; i++)
                    t.data[i] = new PointF(t.data[i].X + dx, t.data[i].Y);
                for (int i = 0; i < t.orig_data.Count; i++)
                    t.orig_data[i] = new PointF(t.orig_data[i].X + dx, t.orig_data[i].Y);
                t.orig_min.X += dx;
                t.orig_max.X += dx;
                t.view_min.X += dx;
                t.view_max.X += dx;
                t.zoom_stack_min.Clear();
                t.zoom_stack_max.Clear();
            }
            Changed();
        }

        private trace NewTraceFrom(trace t, string name)
        {
            trace n = new trace(name);
            n.filename = t.filename;
            n.channel = t.channel;
            n.units = "computed,0,0,;computed,0,0";
            n.color = t.color;
            return n;
        }

        /// <summary>
        /// A computed trace goes right below its source, with the source's time view.
        /// </summary>
        private void AddComputed(trace n)
        {
            trace src = Selected();
            n.AdjustY();
            n.view_min.X = src.view_min.X;
            n.view_max.X = src.view_max.X;
            InsertTrace(right_click_trace + 1, n);
        }

        private static void FitY(trace t)
        {
            if (t.data.Count == 0)
                return;
            float min = float.MaxValue;
            float max = float.MinValue;
            foreach (PointF p in t.data)
            {
                if (p.Y < min) min = p.Y;
                if (p.Y > max) max = p.Y;
            }
            t.orig_min.Y = min;
            t.orig_max.Y = max;
            t.AdjustY();
            t.view_min.Y = t.orig_min.Y;
            t.view_max.Y = t.orig_max.Y;
        }

        private bool AskNumber(string title, string prompt, float initial, out float value)
        {
            value = initial;
            string s = AskValue(title, prompt, initial.ToString());
            if (s == null)
                return false;
            double d;
            if (!double.TryParse(s, out d))
            {
                MessageBox.Show(this, "\"" + s + "\" is not a number.", title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            value = (float)d;
            return true;
        }

        /// <summary>
        /// Small text prompt; returns null when cancelled.
        /// </summary>
        private string AskValue(string title, string prompt, string initial)
        {
            Form f = new Form();
            Label l = new Label();
            TextBox tb = new TextBox();
            Button ok = new Button();
            Button cancel = new Button();
            l.Text = prompt;
            l.Location = new Point(12, 12);
            l.Size = new Size(260, 16);
            tb.Text = initial;
            tb.Location = new Point(12, 32);
            tb.Size = new Size(260, 20);
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(116, 64);
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(197, 64);
            f.Controls.AddRange(new Control[] { l, tb, ok, cancel });
            f.AcceptButton = ok;
            f.CancelButton = cancel;
            f.ClientSize = new Size(284, 99);
            f.FormBorderStyle = FormBorderStyle.FixedDialog;
            f.MaximizeBox = false;
            f.MinimizeBox = false;
            f.ShowInTaskbar = false;
            f.StartPosition = FormStartPosition.CenterParent;
            f.Text = title;
            string result = f.ShowDialog(this) == DialogResult.OK ? tb.Text : null;
            f.Dispose();
            return result;
        }

        #endregion Helpers

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            cmsPlot = new ContextMenuStrip(components);
            zoomOutToolStripMenuItem = new ToolStripMenuItem();
            renameToolStripMenuItem = new ToolStripMenuItem();
            timeOffsetToolStripMenuItem = new ToolStripMenuItem();
            onTimeToolStripMenuItem = new ToolStripMenuItem();
            offTimeToolStripMenuItem = new ToolStripMenuItem();
            filterToolStripMenuItem = new ToolStripMenuItem();
            smoothingToolStripMenuItem = new ToolStripMenuItem();
            derivativeToolStripMenuItem = new ToolStripMenuItem();
            rPMToolStripMenuItem = new ToolStripMenuItem();
            cmsPlot.SuspendLayout();
            SuspendLayout();
            // 
            // cmsPlot: the actions the YAxis menu does not offer
            // 
            cmsPlot.Items.AddRange(new ToolStripItem[] {
                zoomOutToolStripMenuItem,
                new ToolStripSeparator(),
                renameToolStripMenuItem,
                timeOffsetToolStripMenuItem,
                onTimeToolStripMenuItem,
                offTimeToolStripMenuItem,
                new ToolStripSeparator(),
                filterToolStripMenuItem,
                smoothingToolStripMenuItem,
                derivativeToolStripMenuItem,
                rPMToolStripMenuItem});
            cmsPlot.Name = "cmsPlot";
            zoomOutToolStripMenuItem.Text = "&Zoom Out";
            zoomOutToolStripMenuItem.Click += new EventHandler(zoomOutToolStripMenuItem_Click);
            renameToolStripMenuItem.Text = "&Rename...";
            renameToolStripMenuItem.Click += new EventHandler(renameToolStripMenuItem_Click);
            timeOffsetToolStripMenuItem.Text = "&Time Offset...";
            timeOffsetToolStripMenuItem.Click += new EventHandler(timeOffsetToolStripMenuItem_Click_1);
            onTimeToolStripMenuItem.Text = "O&n Time";
            onTimeToolStripMenuItem.Click += new EventHandler(onTimeToolStripMenuItem_Click);
            offTimeToolStripMenuItem.Text = "O&ff Time";
            offTimeToolStripMenuItem.Click += new EventHandler(offTimeToolStripMenuItem_Click);
            filterToolStripMenuItem.Text = "F&ilter...";
            filterToolStripMenuItem.Click += new EventHandler(filterToolStripMenuItem_Click);
            smoothingToolStripMenuItem.Text = "&Smoothing...";
            smoothingToolStripMenuItem.Click += new EventHandler(smoothingToolStripMenuItem_Click);
            derivativeToolStripMenuItem.Text = "&Derivative";
            derivativeToolStripMenuItem.Click += new EventHandler(derivativeToolStripMenuItem_Click);
            rPMToolStripMenuItem.Text = "R&PM...";
            rPMToolStripMenuItem.Click += new EventHandler(rPMToolStripMenuItem_Click);
            // 
            // PlotControl
            // 
            BackColor = Color.White;
            Name = "PlotControl";
            MouseDown += new MouseEventHandler(PlotControl_MouseDown);
            MouseMove += new MouseEventHandler(PlotControl_MouseMove);
            MouseUp += new MouseEventHandler(PlotControl_MouseUp);
            cmsPlot.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
