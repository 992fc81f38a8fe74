using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SelriRix;
using Xunit;

namespace FenriFen.Tests
{
    /// <summary>The recording viewer (001_SelriRix) on .dqi files laid out as GalroRel writes them.</summary>
    public class ReViewTests
    {
        /// <summary>
        /// ch16 = 100, ch17 = 306, digital bit 0, tick 1 ms, digital bits 0 and 1, ch16 = 200 (next scan),
        /// trigger, ch16 = 300, digital all off.
        /// </summary>
        static readonly ushort[] Sample = { 0x4064, 0x4532, 0x8001, 0xC064, 0x8003, 0x40C8, 0xFFFF, 0x412C, 0x8000 };

        static readonly string Dir = Path.Combine(Path.GetTempPath(), "review-tests-" + Environment.UserName);

        /// <summary>
        /// The unit's bytes, each word high byte first, then the properties trailer that
        /// StoreFileProperties appends (none when notes is null): eleven comma-separated fields and a 0 byte.
        /// </summary>
        static string Dqi(string name, string notes, params ushort[] words)
        {
            Directory.CreateDirectory(Dir);
            var bytes = new List<byte>();
            foreach (ushort w in words)
            {
                bytes.Add((byte)(w >> 8));
                bytes.Add((byte)w);
            }
            if (notes != null)
            {
                bytes.AddRange(Encoding.ASCII.GetBytes(DateTime.Now.ToShortDateString() + ",Test Track,1.234,72,40," + notes + ",5.678,7.890,9.123,11.456,120.5"));
                bytes.Add(0);
            }
            string path = Path.Combine(Dir, name);
            File.WriteAllBytes(path, bytes.ToArray());
            return path;
        }

        static T Find<T>(Control c) => StartTests.Descendants(c).OfType<T>().Single();

        static ToolStripMenuItem Item(ToolStripItemCollection items, string text) =>
            items.OfType<ToolStripMenuItem>().Single(i => i.Text == text);

        [Fact]
        public void StartOpensEachRecordingIntoTraces()
        {
            string a = Dqi("a.dqi", "first", Sample);
            // b was downloaded with its properties form cancelled: it has no trailer.
            string b = Dqi("b.dqi", null, Sample);
            Ui.Run(() =>
            {
                var form = new SelriRix.Form1(new[] { a, b });
                form.Show();
                var plot = Find<PlotControl>(form);
                Assert.True(Ui.WaitFor(() => plot.traces.Count == 8));
                Assert.Equal(new[] { "Digital 0", "Digital 1", "Analog 16", "Analog 17" }, plot.traces.Take(4).Select(t => t.name));
                Assert.Equal(new[] { "a.dqi", "b.dqi" }, plot.traces.Select(t => t.filename).Distinct());
                Assert.True(plot.traces[1].IsDigital() && !plot.traces[2].IsDigital());

                // The cursors sit at a quarter and three quarters of the first trace's span (-1 ms to
                // 0.5 ms): before ch16's first sample, and a quarter of the way from 200 to 300.
                trace analog = plot.traces[2];
                Assert.True(Ui.WaitFor(() => Math.Abs(analog.cur1_y - 100) < 0.01 && Math.Abs(analog.cur2_y - 225) < 0.01));
                // ch17 has one sample: both cursors read it.
                Assert.True(Ui.WaitFor(() => plot.traces[3].cur1_y == 306 && plot.traces[3].cur2_y == 306));
                form.Close();
            });
        }

        [Fact]
        public void MathDialogSmoothsScalesAndRenames()
        {
            string f = Dqi("ramp.dqi", "ramp", 0x4064, 0x40C8, 0x412C, 0x4190, 0x41F4);
            Ui.Run(() =>
            {
                var form = new SelriRix.Form1(new[] { f });
                form.Show();
                var plot = Find<PlotControl>(form);
                Assert.True(Ui.WaitFor(() => plot.traces.Count == 1));

                Ui.WhenOpen<MathForm>(m =>
                {
                    m.TraceName = "Boost";
                    var numbers = m.Controls.OfType<NumericUpDown>().ToList();
                    numbers[0].Value = 1;   // smoothing: one sample each side
                    numbers[1].Value = 2;   // scale
                    numbers[2].Value = 10;  // offset
                    ((Button)m.AcceptButton).PerformClick();
                });
                plot.right_click_trace = 0;
                Item(Find<YAxis>(form).cmsTrace.Items, "&Math/Name...").PerformClick();

                trace t = plot.traces[0];
                Assert.Equal("Boost", t.name);
                // 100..500 averaged over three samples gives 200, 300, 400; then * 2 + 10.
                Assert.Equal(new[] { 410f, 610f, 810f }, t.data.Select(p => p.Y));
                Assert.Equal(390f, t.view_min.Y);
                Assert.Equal(830f, t.view_max.Y);
                form.Close();
            });
        }

        [Fact]
        public void OverlayPressSelectsTheEntryUnderThePointer()
        {
            string a = Dqi("o1.dqi", "o1", Sample), b = Dqi("o2.dqi", "o2", Sample);
            Ui.Run(() =>
            {
                var form = new SelriRix.Form1(new[] { a, b });
                form.Height = 1000;
                form.Show();
                var plot = Find<PlotControl>(form);
                var yaxis = Find<YAxis>(form);
                Assert.True(Ui.WaitFor(() => plot.traces.Count == 8));
                Item(Item(form.MainMenuStrip.Items, "&View").DropDownItems, "&Overlay").PerformClick();

                // Entries are painted 7 lines and 5 pixels apart: press the middle of the last one.
                float line = yaxis.CreateGraphics().MeasureString("Test", new System.Drawing.Font("Lucida Fax", YAxis.fontsize)).Height;
                var press = new MouseEventArgs(MouseButtons.Left, 1, 5, (int)(7.5f * (7 * line + 5)), 0);
                typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(yaxis, new object[] { press });
                Assert.Equal(7, plot.right_click_trace);
                form.Close();
            });
        }

        [Fact]
        public void WordsDecodeAsOldRecFormDecodesThem()
        {
            // The sample, then a tick past 0.06 s (6500: wraps to 0.065 - 0.065536 s) and digital bit 0.
            string f = Dqi("words.dqi", "words", Sample.Concat(new ushort[] { 0xD964, 0x8001 }).ToArray());
            Ui.Run(() =>
            {
                var form = new SelriRix.Form1(new string[0]);
                form.Show();
                form.OpenRecording(f);
                var plot = Find<PlotControl>(form);

                // Digital 2-13 never turn on; the trailer is not read as words.
                Assert.Equal(new[] { "Digital 0", "Digital 1", "Analog 16", "Analog 17" }, plot.traces.Select(t => t.name));
                // Times in seconds from the trigger (1 ms): one scan (0.5 ms) each time ch16 comes
                // round, plus the latest tick.
                AssertPoints(plot.traces[2], -0.0005, 100, 0, 200, 0.0005, 300);
                AssertPoints(plot.traces[3], -0.0005, 306);
                AssertPoints(plot.traces[0], -0.0005, 1, 0.0005, 1, 0.0005, 0, -0.000036, 1);
                AssertPoints(plot.traces[1], -0.0005, 0, 0.0005, 1, 0.0005, 0, -0.000036, 0);
                form.Close();
            });
        }

        static void AssertPoints(trace t, params double[] xy)
        {
            Assert.Equal(xy.Length / 2, t.data.Count);
            for (int i = 0; i < t.data.Count; i++)
            {
                Assert.Equal(xy[2 * i], t.data[i].X, 6);
                Assert.Equal(xy[2 * i + 1], t.data[i].Y, 6);
            }
        }

        [Fact]
        public void EnglishUnitsConvertTheCursorValues()
        {
            string f = Dqi("units.dqi", "units", Sample);
            Ui.Run(() =>
            {
                var form = new SelriRix.Form1(new[] { f });
                form.Show();
                var plot = Find<PlotControl>(form);
                var yaxis = Find<YAxis>(form);
                Assert.True(Ui.WaitFor(() => plot.traces.Count == 4));

                // Operations apply left to right; decoded channels carry no conversion. Factors are
                // written with a dot on a machine whose decimal separator is a comma too.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal(212f, yaxis.ConvertToEnglish(100, "C,32,212,*1.8 +32;C,0,100"), 3);
                Assert.Equal(4f, yaxis.ConvertToEnglish(10, "x,0,0,/2  -1;x,0,0"), 3);
                Assert.Equal(5f, yaxis.ConvertToEnglish(5, plot.traces[2].units));

                trace analog = plot.traces[2];
                analog.units = "C,32,212,*1.8 +32;C,0,100";
                Assert.True(Ui.WaitFor(() => Math.Abs(analog.cur1_y - 100) < 0.01));
                Item(Item(form.MainMenuStrip.Items, "&View").DropDownItems, "&English Units").PerformClick();
                Assert.True(Ui.WaitFor(() => Math.Abs(analog.cur1_y - 212) < 0.01 && Math.Abs(analog.cur2_y - 437) < 0.01));
                form.Close();
            });
        }

        [Fact]
        public void CsvExportWritesTimeAndValueInvariantly()
        {
            string f = Dqi("csv.dqi", "csv", Sample);
            string csv = Path.Combine(Dir, "analog16.csv");
            File.Delete(csv);
            Ui.Run(() =>
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                var form = new SelriRix.Form1(new[] { f });
                form.Show();
                var plot = Find<PlotControl>(form);
                Assert.True(Ui.WaitFor(() => plot.traces.Count == 4));

                // The save dialog: type the path over the offered name and press Save.
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    // Waits for the dialog that offers the .csv name (another window may show first).
                    ComboBox name = Ui.OpenForms.Where(x => x != form && x.Visible).SelectMany(StartTests.Descendants)
                        .OfType<ComboBox>().FirstOrDefault(c => c.Text.EndsWith(".csv"));
                    if (name == null)
                        return;
                    timer.Stop();
                    name.Text = csv;
                    StartTests.Descendants(name.FindForm()).OfType<Button>().First(x => x.Text.Contains("Save")).PerformClick();
                };
                timer.Start();
                plot.right_click_trace = 2;
                Item(Find<YAxis>(form).cmsTrace.Items, "&Export to CSV...").PerformClick();
                form.Close();
            });

            string[] lines = File.ReadAllLines(csv);
            Assert.Equal("Time (s),Analog 16", lines[0]);
            double[][] rows = lines.Skip(1).Select(l => l.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToArray();
            Assert.Equal(new[] { 100.0, 200, 300 }, rows.Select(r => r[1]));
            Assert.Equal(new[] { -0.0005, 0, 0.0005 }, rows.Select(r => Math.Round(r[0], 6)));
        }
    }
}
