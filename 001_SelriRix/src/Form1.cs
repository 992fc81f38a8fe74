using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace SelriRix
{
    /// <summary>
    /// Main window: the file properties column, the YAxis label column (column 1, sized by YAxis),
    /// and the plot with the time axis below it. Opens .dqi recordings from the command line and
    /// from File > Open.
    /// </summary>
    public class Form1 : Form
    {
        public TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// When set, YAxis shows the cursor values through YAxis.ConvertToEnglish.
        /// </summary>
        public bool english_units = false;

        /// <summary>
        /// Scan period in units of 10 µs, as in the .cinfo files OldRecForm reads (50 = 0.5 ms).
        /// A .dqi file carries no period of its own, so this one is used for every recording.
        /// </summary>
        protected const uint SAMPLE_PERIOD = 50;

        /// <summary>
        /// Field names of the trailer that GalroRel's StoreFileProperties appends, in file order.
        /// </summary>
        protected static readonly string[] PROPERTY_NAMES = { "Date", "Location", "60 ft", "Temperature", "Humidity", "Notes",
                                                              "330 ft", "1/8 mile", "1000 ft", "1/4 mile", "Speed" };

        protected static readonly Color[] PALETTE = { Color.DarkBlue, Color.DarkGreen, Color.Firebrick, Color.DarkOrange,
                                                      Color.Purple, Color.Teal, Color.SaddleBrown, Color.Olive,
                                                      Color.DeepPink, Color.SteelBlue, Color.SeaGreen, Color.Chocolate };

        protected string[] start_files;
        /// <summary>
        /// Properties text of each open file, keyed by the file name the traces carry.
        /// </summary>
        protected Dictionary<string, string> file_properties = new Dictionary<string, string>();

        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem stackedToolStripMenuItem;
        private ToolStripMenuItem overlayToolStripMenuItem;
        private ToolStripMenuItem englishUnitsToolStripMenuItem;
        private TextBox txtProperties;
        private YAxis yAxis1;
        private PlotControl plotControl1;
        private AxisControl axisControl1;

        public Form1(string[] files)
        {
            start_files = files;
            InitializeComponent();

            yAxis1.SetForm(this);
            yAxis1.SetPlot(plotControl1);
            plotControl1.SetAxes(yAxis1, axisControl1);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            foreach (string fn in start_files)
            {
                OpenRecording(fn);
            }
        }

        /// <summary>
        /// Adds one trace per channel with data, and the file's properties when it has them. A file
        /// that is not a recording is refused with a message and nothing is added.
        /// </summary>
        public void OpenRecording(string fn)
        {
            byte[] bytes;
            try
            {
                bytes = File.ReadAllBytes(fn);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Cannot read " + fn + ".\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            string[] props;
            int data_len = FindPropertiesTrailer(bytes, out props);
            // With no trailer (its properties form was cancelled at download) the whole file is data.
            if (data_len < 0)
                data_len = bytes.Length & ~1;
            List<trace> new_traces = null;
            string name = Path.GetFileName(fn);
            if (data_len >= 2)
                new_traces = DecodeRecording(bytes, data_len, name);

            if (new_traces == null || new_traces.Count == 0)
            {
                MessageBox.Show(this, fn + " is not a recording.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            foreach (trace t in new_traces)
            {
                plotControl1.InsertTrace(plotControl1.traces.Count, t);
            }
            if (props == null)
                return;

            StringBuilder sb = new StringBuilder(name + "\r\n");
            // Notes (field 5) may themselves hold commas; the pieces beyond 11 fields are theirs.
            int extra = props.Length - PROPERTY_NAMES.Length;
            for (int i = 0; i < PROPERTY_NAMES.Length; i++)
            {
                string val = i < 5 ? props[i] : i == 5 ? string.Join(",", props, 5, extra + 1) : props[i + extra];
                sb.Append(PROPERTY_NAMES[i] + ": " + val.Replace("\n", "\r\n") + "\r\n");
            }
            file_properties[name] = sb.ToString();
        }

        /// <summary>
        /// The trailer is ASCII ending with a 0 byte: DateTime (a short date), then ten more fields,
        /// all separated by commas. Returns the length of the binary part in front of it, or -1
        /// when there is no trailer. Only even starts are tried because the data are 16-bit words.
        /// </summary>
        protected static int FindPropertiesTrailer(byte[] b, out string[] fields)
        {
            fields = null;
            int end = b.Length - 1;
            if (end < 0 || b[end] != 0)
                return -1;

            // Earliest byte the trailer can start at: the text run before the final 0.
            int lo = end;
            while (lo > 0 && (b[lo - 1] >= 32 || b[lo - 1] == 9 || b[lo - 1] == 10 || b[lo - 1] == 13))
                lo--;

            int commas = 0;
            for (int i = lo; i < end; i++)
                if (b[i] == ',') commas++;

            for (int s = lo; s < end && commas >= PROPERTY_NAMES.Length - 1; s++)
            {
                if (s % 2 == 0 && b[s] >= '0' && b[s] <= '9')
                {
                    int comma = Array.IndexOf(b, (byte)',', s, end - s);
                    if (comma - s > 40)
                        continue;
                    string date = Encoding.GetEncoding(28591).GetString(b, s, comma - s);
                    DateTime dt;
                    if (DateTime.TryParse(date, out dt) ||
                        DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                    {
                        fields = Encoding.GetEncoding(28591).GetString(b, s, end - s).Split(',');
                        return s;
                    }
                }
                if (b[s] == ',')
                    commas--;
            }
            return -1;
        }

        /// <summary>
        /// Reads big-endian 16-bit words and decodes them as OldRecForm decodes .idat words:
        /// FFFF trigger, 0xxx analog (channel bits 14-10, value bits 9-0), 11xx time tick,
        /// 10xx digital bits 0-13. Time advances one scan period each time the first analog
        /// channel recurs, plus the latest tick; all times are relative to the first trigger.
        /// </summary>
        protected List<trace> DecodeRecording(byte[] b, int length, string filename)
        {
            trace[] analog = new trace[32];
            trace[] digital = new trace[14];
            bool[] digital_on = new bool[14];
            double period = SAMPLE_PERIOD / 100000.0;
            double analog_ts = 0;
            double digital_ts = 0;
            int first_ch = -1;
            bool trigger_found = false;
            double x_offset = 0;

            for (int i = 0; i + 1 < length; i += 2)
            {
                ushort data = (ushort)((b[i] << 8) | b[i + 1]);

                if (data == 0xffff)
                {
                    if (!trigger_found)
                        x_offset = analog_ts + digital_ts;
                    trigger_found = true;
                }
                else if ((data & 0x8000) == 0)          // Analog
                {
                    int ch = (data >> 10) & 0x1f;
                    if (first_ch < 0)
                    {
                        first_ch = ch;
                        analog_ts = period;
                        digital_ts = 0;
                    }
                    else if (first_ch == ch)
                    {
                        analog_ts += period;
                        digital_ts = 0;
                    }
                    if (analog[ch] == null)
                        analog[ch] = NewTrace("Analog " + ch, ch, filename, "counts,0,1023,;counts,0,1023");
                    analog[ch].AddPoint((float)(analog_ts + digital_ts), data & 0x3ff);
                }
                else if ((data & 0x4000) != 0)          // Time ticks
                {
                    digital_ts = (data & 0x3fff) / 100000d;
                    if (digital_ts > 0.06)
                        digital_ts -= 0.065536;
                }
                else                                    // Digital
                {
                    for (int bit = 0; bit < 14; bit++)
                    {
                        if (digital[bit] == null)
                        {
                            digital[bit] = NewTrace("Digital " + bit, bit, filename, "state,0,1,;state,0,1");
                            digital[bit].SetDigital();
                        }
                        int state = (data >> bit) & 1;
                        if (state != 0)
                            digital_on[bit] = true;
                        digital[bit].AddPoint((float)(analog_ts + digital_ts), state);
                    }
                }
            }

            // A digital channel has data when its bit is set at least once; analog channels when
            // any sample came in.
            List<trace> result = new List<trace>();
            for (int bit = 0; bit < 14; bit++)
            {
                if (digital[bit] != null && digital_on[bit])
                    result.Add(digital[bit]);
            }
            foreach (trace t in analog)
            {
                if (t != null)
                    result.Add(t);
            }

            for (int n = 0; n < result.Count; n++)
            {
                trace t = result[n];
                if (trigger_found)
                {
                    for (int i = 0; i < t.data.Count; i++)
                    {
                        t.data[i] = new PointF(t.data[i].X - (float)x_offset, t.data[i].Y);
                        t.orig_data[i] = t.data[i];
                    }
                    t.orig_min.X -= (float)x_offset;
                    t.orig_max.X -= (float)x_offset;
                    t.view_min.X = t.orig_min.X;
                    t.view_max.X = t.orig_max.X;
                }
                t.AdjustY();
                t.color = PALETTE[n % PALETTE.Length];
            }
            return result;
        }

        private static trace NewTrace(string name, int channel, string filename, string units)
        {
            trace t = new trace(name);
            t.channel = channel;
            t.filename = filename;
            t.units = units;
            return t;
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Recordings (*.dqi)|*.dqi|All Files (*.*)|*.*";
            dlg.Multiselect = true;
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                foreach (string fn in dlg.FileNames)
                {
                    OpenRecording(fn);
                }
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void stackedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            plotControl1.overlay_mode = false;
            stackedToolStripMenuItem.Checked = true;
            overlayToolStripMenuItem.Checked = false;
            yAxis1.SetStackedMode();
            plotControl1.Invalidate();
        }

        private void overlayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            plotControl1.overlay_mode = true;
            stackedToolStripMenuItem.Checked = false;
            overlayToolStripMenuItem.Checked = true;
            yAxis1.SetOverlayMode();
            plotControl1.Invalidate();
        }

        private void englishUnitsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            english_units = !english_units;
            englishUnitsToolStripMenuItem.Checked = english_units;
            yAxis1.Invalidate();
        }

        private void yAxis1_Resize(object sender, EventArgs e)
        {
            yAxis1.Invalidate();
        }

        /// <summary>
        /// Every change of selection or trace list repaints the plot, so the properties of the
        /// selected trace's file are refreshed here.
        /// </summary>
        private void plotControl1_Paint(object sender, PaintEventArgs e)
        {
            string text = "";
            int sel = plotControl1.right_click_trace;
            if (sel >= 0 && sel < plotControl1.traces.Count)
                file_properties.TryGetValue(plotControl1.traces[sel].filename, out text);
            if (txtProperties.Text != text)
                txtProperties.Text = text;
        }

        private void InitializeComponent()
        {
            menuStrip1 = new MenuStrip();
            fileToolStripMenuItem = new ToolStripMenuItem();
            openToolStripMenuItem = new ToolStripMenuItem();
            exitToolStripMenuItem = new ToolStripMenuItem();
            viewToolStripMenuItem = new ToolStripMenuItem();
            stackedToolStripMenuItem = new ToolStripMenuItem();
            overlayToolStripMenuItem = new ToolStripMenuItem();
            englishUnitsToolStripMenuItem = new ToolStripMenuItem();
            tableLayoutPanel1 = new TableLayoutPanel();
            txtProperties = new TextBox();
            yAxis1 = new YAxis();
            plotControl1 = new PlotControl();
            axisControl1 = new AxisControl();
            menuStrip1.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // menuStrip1
            // 
            menuStrip1.Items.AddRange(new ToolStripItem[] { fileToolStripMenuItem, viewToolStripMenuItem });
            menuStrip1.Name = "menuStrip1";
            fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { openToolStripMenuItem, exitToolStripMenuItem });
            fileToolStripMenuItem.Text = "&File";
            openToolStripMenuItem.Text = "&Open...";
            openToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.O;
            openToolStripMenuItem.Click += new EventHandler(openToolStripMenuItem_Click);
            exitToolStripMenuItem.Text = "E&xit";
            exitToolStripMenuItem.Click += new EventHandler(exitToolStripMenuItem_Click);
            viewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { stackedToolStripMenuItem, overlayToolStripMenuItem, englishUnitsToolStripMenuItem });
            viewToolStripMenuItem.Text = "&View";
            stackedToolStripMenuItem.Text = "&Stacked";
            stackedToolStripMenuItem.Checked = true;
            stackedToolStripMenuItem.Click += new EventHandler(stackedToolStripMenuItem_Click);
            overlayToolStripMenuItem.Text = "&Overlay";
            overlayToolStripMenuItem.Click += new EventHandler(overlayToolStripMenuItem_Click);
            englishUnitsToolStripMenuItem.Text = "&English Units";
            englishUnitsToolStripMenuItem.Click += new EventHandler(englishUnitsToolStripMenuItem_Click);
            // 
            // tableLayoutPanel1: column 0 file properties, column 1 the YAxis labels (its width is
            // set by YAxis), column 2 the plot over the time axis. YAxis spans both rows, which is
            // why it lays out its slots over Height - 17.
            // 
            tableLayoutPanel1.ColumnCount = 3;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 75F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 17F));
            tableLayoutPanel1.Controls.Add(txtProperties, 0, 0);
            tableLayoutPanel1.Controls.Add(yAxis1, 1, 0);
            tableLayoutPanel1.Controls.Add(plotControl1, 2, 0);
            tableLayoutPanel1.Controls.Add(axisControl1, 2, 1);
            tableLayoutPanel1.SetRowSpan(txtProperties, 2);
            tableLayoutPanel1.SetRowSpan(yAxis1, 2);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // txtProperties
            // 
            txtProperties.Dock = DockStyle.Fill;
            txtProperties.Margin = new Padding(0);
            txtProperties.Multiline = true;
            txtProperties.ReadOnly = true;
            txtProperties.ScrollBars = ScrollBars.Vertical;
            txtProperties.Name = "txtProperties";
            // 
            // yAxis1, plotControl1, axisControl1
            // 
            yAxis1.Dock = DockStyle.Fill;
            yAxis1.Margin = new Padding(0);
            yAxis1.Name = "yAxis1";
            // YAxis resizes its own column while painting; the whole label panel is then redrawn.
            yAxis1.Resize += new EventHandler(yAxis1_Resize);
            plotControl1.Dock = DockStyle.Fill;
            plotControl1.Margin = new Padding(0);
            plotControl1.Name = "plotControl1";
            plotControl1.Paint += new PaintEventHandler(plotControl1_Paint);
            axisControl1.Dock = DockStyle.Fill;
            axisControl1.Margin = new Padding(0);
            axisControl1.Name = "axisControl1";
            // 
            // Form1
            // 
            ClientSize = new Size(1000, 650);
            Controls.Add(tableLayoutPanel1);
            Controls.Add(menuStrip1);
            MainMenuStrip = menuStrip1;
            Name = "Form1";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "IXMETOR ReView";
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
