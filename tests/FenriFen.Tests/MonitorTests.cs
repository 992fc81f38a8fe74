/*
 * Checks the monitor screen. It covers how raw hex monitor values are scaled into text and units,
 * how ticks in the selection grid choose which monitors the data grid lists, and how a page's
 * title bar lights from a binary monitor. Tests either run against a live UnitLink and wait for
 * values to change, or feed frames and values straight to DecodeMonData and MonToBin on an already
 * decoded window. Click raises the grid's own mouse handlers, so the selection logic runs as it
 * does for a user.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace FenriFen.Tests
{
    public class MonitorTests
    {
        // M1..M6 of unit.mff: ENGINE SPEED 4000, COOLANT TEMP -100 (x0.1), THROTTLE 60,
        // BATTERY 123 (x0.1), OIL PRESSURE 500, FAN 1.
        internal const string Frame = "HF92B0205;01;0FA0FF9C3C007B01F401;00";

        internal static T Find<T>(Control root)
        {
            // First throws when no control of type T exists under root.
            return StartTests.Descendants(root).OfType<T>().First();
        }

        /// <summary>A mouse click on a grid cell, or on a column header for row -1, as the user gives it.</summary>
        internal static void Click(Control c, Point p, MouseButtons button = MouseButtons.Left)
        {
            // Uses a click count of 1 and a wheel delta of 0. The three protected handlers run in
            // the order a real click produces them, so code bound to any of them runs.
            var e = new MouseEventArgs(button, 1, p.X, p.Y, 0);
            foreach (string name in new[] { "OnMouseDown", "OnMouseUp", "OnMouseClick" })
            {
                typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
            }
        }

        internal static void Click(DataGridView grid, int col, int row)
        {
            Rectangle r = grid.GetColumnDisplayRectangle(col, false);
            // Row -1 aims at the middle of the header band. Any other row aims five pixels below
            // its top, always at the column's horizontal centre.
            int y = row < 0 ? grid.ColumnHeadersHeight / 2 : grid.GetRowDisplayRectangle(row, false).Y + 5;
            Click(grid, new Point(r.X + r.Width / 2, y));
        }

        internal static string[] Column(DataGridView grid, int col)
        {
            // The cast fails unless every value in the column is a string or null.
            return Enumerable.Range(0, grid.RowCount).Select(r => (string)grid[col, r].Value).ToArray();
        }

        [Fact]
        public void MonitorGridShowsTheUnitsValuesAndFollowsTheTicks()
        {
            using (new UnitLink())
            {
                Ui.Run(() =>
                {
                    Form1 form = ConnectTests.StartConnected();
                    DataGridView data = form.MonScreen.MonDataView.View, sel = form.MonScreen.MonSelView.View;
                    // Waits for six rows with a non-empty first value, then for that value to
                    // change, which proves the grid follows later ticks.
                    Assert.True(Ui.WaitFor(() => data.RowCount == 6 && (string)data[1, 0].Value != ""));
                    string first = (string)data[1, 0].Value;
                    Assert.True(Ui.WaitFor(() => (string)data[1, 0].Value != first), "values do not change");

                    form.DecodeMonData(Frame);
                    Assert.Equal(new[] { "4000", "-10.0", "60", "12.3", "500", "1" }, Column(data, 1));
                    Assert.Equal(new[] { "RPM", "DEGC", "%", "VOLTS", "KPA", "STATE" }, Column(data, 2));

                    // Unticking row 1 removes coolant. The first header click brings it back at
                    // the end, the second header click empties the grid, and a further frame plus
                    // a header click restores all six rows.
                    Click(sel, 0, 1);
                    Assert.DoesNotContain("COOLANT TEMP", Column(data, 0));
                    Click(sel, 0, -1);
                    Assert.Equal("COOLANT TEMP", Column(data, 0).Last());
                    Click(sel, 0, -1);
                    Assert.Equal(0, data.RowCount);
                    form.DecodeMonData(Frame);
                    Click(sel, 0, -1);
                    Assert.Equal(6, data.RowCount);
                    form.Close();
                });
            }
        }

        [Fact]
        public void UntickingAVersion3MonitorRemovesThatMonitor()
        {
            string file = Mff3Tests.Mff3With("HF92B0118;M1,M2,M[3 1 3]", "HF92B0118;M2,M4");
            Mff3Tests.WithFile(form =>
            {
                DataGridView data = form.MonScreen.MonDataView.View, sel = form.MonScreen.MonSelView.View;
                // All start ticked; the first row is the second monitor.
                Click(sel, 0, 0);
                Assert.Equal(new[] { "PRESSURE" }, Column(data, 0));
            }, file);
            File.Delete(file);
        }

        [Fact]
        public void TitleBarLightsOnItsBallAndTheTestMessageShows()
        {
            using (new UnitLink())
            {
                Ui.Run(() =>
                {
                    Form1 form = ConnectTests.StartConnected();
                    // The Cooling page's ball is FAN (M6) = 1; the unit's FAN monitor toggles.
                    var cooling = StartTests.Descendants(form).OfType<TabPage>().First(p => p.Text == "Cooling");
                    var title = Find<Form1.cTitleBar>(cooling);
                    // Waits up to 20 seconds each way, first for FAN (index 5) at 1 with a green
                    // title, then at 0 with the title back to the control colour.
                    Assert.True(Ui.WaitFor(() => Form1.GetMonBinData(5) == 1 && title.BackColor == Color.LightGreen, 20000), "not lit");
                    Assert.True(Ui.WaitFor(() => Form1.GetMonBinData(5) == 0 && title.BackColor == SystemColors.Control, 20000), "still lit");

                    Ui.Decode(form, "HF92B0207;1;Unit in test mode;00");
                    Assert.True(Form1.MessageDisplay.Visible);
                    Assert.Equal("Unit in test mode", Form1.MessageDisplay.Text);
                    form.Close();
                });
            }
        }

        [Fact]
        public void MonToBinScalesSignedAndUnsignedRawValues()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Decoded();
                // Returns the width it used; the text follows the unit's math and decimals.
                Assert.Equal(4, form.MonToBin("FF9C", 1));
                // FF9C read as signed 16 bits is -100. The raw value keeps -100, and the x0.1
                // scale with one decimal gives -10.0.
                Assert.Equal(-100.0, Form1.GetMonRawData(1));
                Assert.Equal("-10.0", Form1.GetMonTextValue(1));
                // The two hex digits FA give 250, read unsigned.
                Assert.Equal(2, form.MonToBin("FA", 2));
                Assert.Equal("250", Form1.GetMonTextValue(2));
                // A monitor with no unit has width 0, which ends a frame.
                Assert.Equal(0, form.MonToBin("0001", 6));
                form.Close();
            });
        }

        [Fact]
        public void EnglishUnitsConvertValueAndUnitsText()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Decoded();
                // LangSelect is static, so the finally block puts it back to 0 even when an
                // assertion fails.
                Form1.LangSelect = 1;
                try
                {
                    form.MonToBin("FF9C", 1);
                    // -10.0 DEGC is 14.0 DEGF (-10 × 9/5 + 32), and 500 KPA is about 72.5 PSI.
                    Assert.Equal("14.0", Form1.GetMonTextValue(1));
                    Assert.Equal("DEGF", Form1.GetMonitorUnits(1));
                    form.MonToBin("01F4", 4);
                    Assert.Equal("72.5", Form1.GetMonTextValue(4));
                    Assert.Equal("PSI", Form1.GetMonitorUnits(4));
                }
                finally
                {
                    Form1.LangSelect = 0;
                }
                form.Close();
            });
        }
    }
}
