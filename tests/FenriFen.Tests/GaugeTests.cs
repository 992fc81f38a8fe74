/*
 * Checks the gauge tabs of the main window. Monitors ticked in a tab's grid become dial, on/off or
 * digital gauges, and gauges follow decoded monitor values. Tabs can be renamed and closed, and
 * gauge layout, colours and tab names must survive a restart. AsNewUser moves the product ini
 * aside around each body and restores it, so every test starts from default tabs. GaugePage
 * selects a tab and waits for its six-row grid to be laid out before clicks land on it.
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
    public class GaugeTests
    {
        /// <summary>
        /// The per-product ini for part 4471 in the user's documents folder, which the restart test
        /// relies on to carry the gauge layout.
        /// </summary>
        static readonly string ProdIni = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GalroRel/4471/4471.ini");

        /// <summary>Runs the body as a new user, with no product ini; the user's own file is put back afterwards.</summary>
        static void AsNewUser(Action body)
        {
            string kept = ProdIni + ".kept";
            // A .kept file left by an interrupted run is removed first, because File.Move throws
            // when its target exists.
            File.Delete(kept);
            if (File.Exists(ProdIni))
            {
                File.Move(ProdIni, kept);
            }
            try
            {
                body();
            }
            finally
            {
                // Deletes the ini the body wrote before moving the kept one back, since File.Move
                // will not overwrite it.
                File.Delete(ProdIni);
                if (File.Exists(kept))
                {
                    File.Move(kept, ProdIni);
                }
            }
        }

        static Form1.cGageTabPage GaugePage(Form1 form, int index)
        {
            var tabs = MonitorTests.Find<Form1.cGageTabCtl>(form);
            tabs.SelectedIndex = index;
            var page = (Form1.cGageTabPage)tabs.TabPages[index];
            // Grid rows and column widths exist only after layout, so clicks wait for six rows and
            // a visible first column.
            Assert.True(Ui.WaitFor(() => page.GageView.View.RowCount == 6 && page.GageView.View.GetColumnDisplayRectangle(0, false).Width > 0));
            return page;
        }

        [Fact]
        public void TickedMonitorsBecomeGaugesThatFollowTheValues()
        {
            using (new UnitLink())
            {
                AsNewUser(() => Ui.Run(() =>
                {
                    Form1 form = ConnectTests.StartConnected();
                    var tabs = MonitorTests.Find<Form1.cGageTabCtl>(form);
                    Form1.cGageTabPage page = GaugePage(form, 1);
                    // There are two tabs before any gauge is added; ticking one adds a third,
                    // empty tab.
                    Assert.Equal(2, tabs.TabCount);
                    MonitorTests.Click(page.GageView.View, 0, 0);     // ENGINE SPEED: a dial
                    MonitorTests.Click(page.GageView.View, 0, 5);     // FAN: on/off
                    Assert.Equal(2, page.GageCount);
                    // Display mode 0 is the dial and 1 the on/off gauge, in the order the rows
                    // were ticked.
                    Assert.Equal(new[] { 0, 1 }, new[] { page.GageCtl[0].DisplayMode, page.GageCtl[1].DisplayMode });
                    Assert.True(Ui.WaitFor(() => tabs.TabCount == 3), "no new empty gauge tab");

                    // Decodes one fixed monitor frame, which gives engine speed 4000 and the fan
                    // on.
                    form.DecodeMonData(MonitorTests.Frame);
                    Assert.Equal(4000, page.GageCtl[0].MonValue[0]);
                    Assert.Equal("4000", page.GageCtl[0].strData[0]);
                    Assert.Equal(1, page.GageCtl[1].MonValue[0]);
                    // The UnitLink keeps sending changing values, so the dial must later leave
                    // 4000.
                    Assert.True(Ui.WaitFor(() => page.GageCtl[0].MonValue[0] != 4000), "the dial does not follow the unit");

                    // Rename with a right click on the tab's name, delete with its close mark.
                    Assert.True(Ui.WaitFor(() => tabs.NameR[1].Width > 0));
                    Ui.WhenOpen<EditTab>(d => { d.Controls.OfType<TextBox>().First().Text = "Engine"; d.DialogResult = DialogResult.OK; });
                    MonitorTests.Click(tabs, new Point(tabs.NameR[1].X + 5, tabs.NameR[1].Y + 5), MouseButtons.Right);
                    Assert.Equal("Engine", tabs.TabPages[1].Text);
                    var close = new Point(tabs.butR[1].X + 2, tabs.butR[1].Y + 2);
                    // OnMouseMove is protected, so it is called by reflection. The repeated moves
                    // put the pointer over the close mark before the click, as a hover would.
                    var move = typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance);
                    for (int i = 0; i < 4; i++)
                    {
                        move.Invoke(tabs, new object[] { new MouseEventArgs(MouseButtons.None, 0, close.X, close.Y, 0) });
                    }
                    MonitorTests.Click(tabs, close);
                    Assert.Equal(2, tabs.TabCount);
                    Assert.DoesNotContain("Engine", tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
                    form.Close();
                }));
            }
        }

        [Fact]
        public void GaugeLayoutColoursAndTabNamesComeBackAfterRestart()
        {
            // The custom colour list is kept here and put back at the end of the second run.
            int[] before = Form1.GetCustomColors();
            int[] custom = Enumerable.Range(0, 16).Select(i => i == 0 ? 0x0A5B72 : 0xFFFFFF).ToArray();
            Color orange = Color.FromArgb(200, 100, 0);
            // Each Ui.Run is one program start: a closed main window's timer keeps running on its thread.
            AsNewUser(() =>
            {
                Ui.Run(() =>
                {
                    Form1 form = Ui.Decoded();
                    Form1.cGageTabPage page = GaugePage(form, 1);
                    MonitorTests.Click(page.GageView.View, 0, 2);     // THROTTLE
                    MonitorTests.Click(page.GageView.View, 0, 5);     // FAN
                    // As a colour picked with a right click on the THROTTLE gauge.
                    page.GetType().GetMethod("GageControl_GageEvent", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(page, new object[] { 2, orange });
                    page.Text = "Engine";
                    Form1.PutCustomColors(custom);
                    form.Close();
                });
                // Zeroes the colours between runs, so the second start must load them from saved
                // state and cannot find them still set.
                Form1.PutCustomColors(new int[16]);
                Ui.Run(() =>
                {
                    Form1 form = Ui.Decoded();
                    Form1.cGageTabPage page = GaugePage(form, 1);
                    Assert.Equal("Engine", page.Text);
                    // Gauges come back in tick order with their monitor rows 2 and 5.
                    Assert.Equal(new[] { 2, 5 }, new[] { page.GageCtl[0].MonSrcList[0], page.GageCtl[1].MonSrcList[0] });
                    // The colour is applied some time after load, so the test waits for it.
                    Assert.True(Ui.WaitFor(() => page.GageCtl[0].DialColor[0].ToArgb() == orange.ToArgb()));
                    Assert.Equal(custom, Form1.GetCustomColors());
                    Form1.PutCustomColors(before);
                    form.Close();
                });
            });
        }

        [Fact]
        public void UnitsTicSpecPicksTheGaugeKind()
        {
            AsNewUser(() => Ui.Run(() =>
            {
                // Steps 1 (STATE) make an on/off gauge, no steps a digital one, more steps a dial.
                Form1 form = Ui.Decoded(File.ReadAllLines(Path.Combine(UnitLink.Root, "stubs/unit/unit.mff"))
                    .Select(l => l.Replace("HF92B0103;M4;BATTERY,U4", "HF92B0103;M4;RUN TIME,U9")).ToArray());
                Form1.cGageTabPage page = GaugePage(form, 1);
                // AddMonGage is called directly with rows 0, 3 and 5; each list must hold just its
                // one row within its count.
                foreach (int row in new[] { 0, 3, 5 })
                {
                    page.AddMonGage(row);
                }
                Assert.Equal(new[] { 0 }, page.DialList.Take(page.DialListCnt));
                Assert.Equal(new[] { 3 }, page.DigitalList.Take(page.DigitalListCnt));
                Assert.Equal(new[] { 5 }, page.OnOffList.Take(page.OnOffListCnt));
                form.Close();
            }));
        }
    }
}
