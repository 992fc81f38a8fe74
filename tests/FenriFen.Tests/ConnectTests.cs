/*
 * Integration tests drive the real main form against the unit provided by UnitLink, and small unit
 * tests check the serial port's disposal and hex decoding. ChooseUnit arms a watcher for the next
 * ConnectForm before anything opens it. StartConnected then arms it, shows a new Form1 and waits
 * until LiveConnectState is Ready. Status and Menu read the form's status strip and menu items by
 * searching its controls, so the assertions see what a user sees.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FenriFen.Tests
{
    public class ConnectTests
    {
        internal static string Status(Form1 form)
        {
            // Joins the text of every status strip item with "|"; for example, the items
            // "Connected" and "COM3" give "Connected|COM3", so Contains can match any one of them.
            // The result is empty when there is no StatusStrip.
            return string.Join("|", form.Controls.OfType<StatusStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>()).Select(i => i.Text));
        }

        internal static ToolStripMenuItem Menu(Form1 form, string name)
        {
            // Searches only the drop-down items one level below the top menu items; First throws
            // InvalidOperationException when no item has the name.
            return form.Controls.OfType<MenuStrip>().SelectMany(m => m.Items.Cast<ToolStripItem>())
                .OfType<ToolStripMenuItem>().SelectMany(i => i.DropDownItems.OfType<ToolStripMenuItem>())
                .First(i => i.Name == name);
        }

        /// <summary>The descriptions the connect dialog listed when ChooseUnit chose.</summary>
        internal static string[] Listed;

        /// <summary>
        /// Once the connect dialog's scan is over, chooses the unit on the given port (and with
        /// this description, if given; the dialog connects by itself when it finds only that one).
        /// </summary>
        internal static void ChooseUnit(string port, string desc = null)
        {
            Ui.WhenOpen<ConnectForm>(c =>
            {
                // A Windows Forms Timer ticks on the UI thread, so it can read the dialog's grid
                // directly; polling every 200 ms waits out the dialog's scan.
                var poll = new Timer { Interval = 200 };
                poll.Tick += (s, e) =>
                {
                    var all = StartTests.Descendants(c).ToList();
                    // rows is null once the dialog has been disposed, and row then stays null
                    // through the ?. operator.
                    var rows = c.IsDisposed ? null : all.OfType<DataGridView>().First().Rows.Cast<DataGridViewRow>().ToList();
                    // A row matches when any of its cells equals the port name and, if desc is
                    // given, its first cell equals desc.
                    DataGridViewRow row = rows?.FirstOrDefault(r => r.Cells.Cast<DataGridViewCell>().Any(x => port.Equals(x.Value))
                        && (desc == null || desc.Equals(r.Cells[0].Value)));
                    // Polling stops when the dialog has closed on its own, or when the unit is
                    // listed and Refresh is enabled again, which is taken to mean the scan has
                    // ended.
                    if (c.IsDisposed || (row != null && all.First(b => b.Text == "Refresh").Enabled))
                    {
                        poll.Dispose();
                        if (!c.IsDisposed)
                        {
                            // Records every listed description before the selection changes, so
                            // tests can inspect what the dialog offered.
                            Listed = rows.Select(r => (string)r.Cells[0].Value).ToArray();
                            // Clearing first leaves the chosen row as the only selected one when
                            // DialogResult closes the dialog.
                            row.DataGridView.ClearSelection();
                            row.Selected = true;
                            c.DialogResult = DialogResult.OK;
                        }
                    }
                };
                poll.Start();
            });
        }

        /// <summary>
        /// Starts GalroRel as a user does, choosing the unit as ChooseUnit does; then waits until the
        /// link is ready, or until the given condition holds.
        /// </summary>
        internal static Form1 StartConnected(string port = null, string desc = null, System.Func<bool> until = null)
        {
            // ChooseUnit must be armed before Form1 exists, because the dialog can open while the
            // form starts up; when no port is given, the port is UnitLink.TestPort.
            ChooseUnit(port ?? UnitLink.TestPort, desc);
            // As in a new program: an earlier window's Dispose leaves a load to the PC pending, and the
            // static daqform may still hold an earlier test's DAQ window, which the menu would only focus.
            Form1.XferToPc = false;
            Form1.daqform = null;
            var form = new Form1();
            form.Show();
            // Waits up to 60000 ms; on a timeout, the status bar text becomes the failure message,
            // which shows where connecting stopped.
            Assert.True(Ui.WaitFor(until ?? (() => Form1.LiveConnectState == Form1.ConnectState.Ready), 60000), Status(form));
            return form;
        }

        [Fact]
        public void ConnectLoadsScreensAndDataThenDisconnects()
        {
            using (var unit = new UnitLink())
            {
                Ui.Run(() =>
                {
                    Form1 form = StartConnected(unit.Port);
                    Assert.Contains("Connected 4471 Engine Monitor Sn", Status(form));
                    Assert.Contains(unit.Port, Status(form));
                    var tabs = form.Controls.OfType<Control>().SelectMany(StartTests.Descendants).OfType<TabPage>().Select(p => p.Text).ToList();
                    Assert.Contains("SETTINGS", tabs);
                    Assert.Contains("FUEL TABLE", tabs);
                    // Takes the first grid that has more than one column and "Function" as its
                    // first header as the settings view; its row 0, column 1 must read 6500.
                    var settings = form.Controls.OfType<Control>().SelectMany(StartTests.Descendants).OfType<Form1.cDataView>()
                        .First(v => v.ColumnCount > 1 && v.Columns[0].HeaderText == "Function");
                    Assert.Equal("6500", settings[1, 0].Value);

                    // PerformClick runs the menu handler as a click would, and the disconnect is
                    // then confirmed through the status text.
                    Menu(form, "DisconnectMenuItem").PerformClick();
                    Assert.True(Ui.WaitFor(() => Status(form).Contains("Disconnected")));
                    form.Close();
                });
            }
        }

        [Fact]
        public void SortedListStillGivesTheChosenUnit()
        {
            using (var unit = new UnitLink(null, "UNIT_MODULES=1"))
            {
                Ui.Run(() =>
                {
                    // Passing the description makes ChooseUnit pick that unit among the several
                    // the extra unit setting lists.
                    ChooseUnit(unit.Port, "Engine Monitor");
                    using (var c = new ConnectForm())
                    {
                        c.ShowDialog();
                        var grid = StartTests.Descendants(c).OfType<DataGridView>().First();
                        // The descending sort reorders the rows after the choice is made, yet
                        // PartNumber must still report the chosen unit.
                        grid.Sort(grid.Columns[0], System.ComponentModel.ListSortDirection.Descending);
                        Assert.Equal("4471", c.PartNumber);
                    }
                });
            }
        }

        [Fact]
        public void DisposingThePortLeavesItsContainersOtherParts()
        {
            var parts = new System.ComponentModel.Container();
            var port = new MySerialPort(parts);
            var other = new System.ComponentModel.Component();
            parts.Add(port); // as .NET's constructor does; Mono's leaves the port out
            parts.Add(other);
            bool gone = false;
            other.Disposed += (s, e) => gone = true;
            // Disposing the port must not dispose the container it sits in, or other would be
            // disposed with it.
            port.Dispose();
            Assert.False(gone);
        }

        [Fact]
        public void WildcardTableAndPlotGoOnEachChildPage()
        {
            Ui.Run(() =>
            {
                // Keeps the stub lines up to the first one containing "0107;" and adds two child
                // page definitions, so the wildcard table and plot lines are decoded after those
                // pages exist.
                var lines = System.IO.File.ReadAllLines(System.IO.Path.Combine(UnitLink.Root, "stubs/unit/unit.mff")).TakeWhile(l => !l.Contains("0107;")).ToList();
                lines.AddRange(new[] { "HF92B0105;2,1;A,B;", "HF92B0105;3,1;C,D;" });
                Form1 form = Ui.Decoded(lines.ToArray());
                Assert.Null(Form1.GetTabPage("2,3"));
                Ui.Decode(form, "HF92B0107;2,0;6,5,M1,M3,U10,U3,U11;;");
                Ui.Decode(form, "HF92B0108;3,0;Base,Cold Start;M1,M3,U10,U12;0,-20,90,60,100,1,10,10,16;;");
                var all = form.Controls.OfType<Control>().SelectMany(StartTests.Descendants).ToList();
                // A single table line and a single plot line yield two of each, so each was placed
                // once on each child page.
                Assert.Equal(2, all.OfType<Form1.cTableScreen>().Count());
                Assert.Equal(2, all.OfType<Form1.cPlotScreen>().Count());
                form.Close();
            });
        }

        [Fact]
        public void HexWithLettersDecodes()
        {
            // Hex letters decode in both forms. For example, "FFFE" over 4 digits is 65534
            // unsigned but -2 signed as a 16-bit value, while "007B" stays a positive 123.
            Assert.Equal(0x1A2FUL, Form1.HexToBin("1A2F", 4));
            Assert.Equal(10UL, Form1.HexToBin("0A", 2));
            Assert.Equal(-2L, Form1.SignedHexToBin("FFFE", 4));
            Assert.Equal(0x7BL, Form1.SignedHexToBin("007B", 4));
        }
    }
}
