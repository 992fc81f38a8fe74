/*
 * Checks the View menu settings across a restart, the alert window with and without a unit, the
 * report window, the About list and a unit that only runs its bootloader. Menu items are found at
 * any depth by Item, which walks each menu with All. StartUnconnected cancels the connect dialog
 * and clears the static monitor count; tests needing a unit pass environment flags to its start
 * script through this process's environment. Environment flags are removed in finally blocks so
 * later tests start a plain unit.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace FenriFen.Tests
{
    /// <summary>View menu, alerts, report window, About and a unit stuck in its bootloader.</summary>
    public class ViewHelpAlertTests
    {
        static ToolStripMenuItem Item(Form1 form, string name)
        {
            // Walks every menu strip's items depth first and throws if no item has this name.
            return form.Controls.OfType<MenuStrip>().SelectMany(m => m.Items.OfType<ToolStripMenuItem>()).SelectMany(All).First(i => i.Name == name);
        }

        static System.Collections.Generic.IEnumerable<ToolStripMenuItem> All(ToolStripMenuItem i)
        {
            return new[] { i }.Concat(i.DropDownItems.OfType<ToolStripMenuItem>().SelectMany(All));
        }

        static Form1 StartUnconnected()
        {
            Ui.WhenOpen<ConnectForm>(c => c.DialogResult = DialogResult.Cancel);
            // As in a new program: an earlier test's GUI leaves its monitors counted, which a
            // redraw of this window's empty monitor list would then add.
            Form1.MonitorsActive = 0;
            var form = new Form1();
            form.Show();
            return form;
        }

        [Fact]
        public void TextSizeAndUnitsComeBackAfterRestart()
        {
            Ui.Run(() =>
            {
                Form1 form = StartUnconnected();
                Item(form, "EnglishMenuItem").PerformClick();
                Item(form, "SmallestTextMenuItem").PerformClick();
                // The smallest text size maps to a 7.25 point font.
                Assert.Equal(7.25f, form.Font.Size);
                form.Close();
                // Resetting the static choice shows that the second start reads the choice back
                // from saved settings.
                Form1.LangSelect = 0;

                form = StartUnconnected();
                Assert.Equal(1, Form1.LangSelect);
                Assert.True(Item(form, "EnglishMenuItem").Checked);
                Assert.Equal(7.25f, form.Font.Size);
                Item(form, "MetricMenuItem").PerformClick();
                Item(form, "MediumTextMenuItem").PerformClick();
                Assert.Equal(11f, form.Font.Size);
                form.Close();
            });
        }

        [Fact]
        public void AlertPopsUpWithHistoryAndClearHistoryClearsItOnTheUnit()
        {
            // Set before UnitLink starts, so the start script inherits it through the copied
            // environment.
            Environment.SetEnvironmentVariable("UNIT_ALERTS", "1");
            try
            {
                using (var unit = new UnitLink())
                {
                    Ui.Run(() =>
                    {
                        Form1 form = StartConnected(unit.Port);
                        Form1.AlertForm alerts = null;
                        // Waits up to 30 s for a visible alert window and keeps it for the checks
                        // below.
                        Assert.True(Ui.WaitFor(() => (alerts = Ui.OpenForms.OfType<Form1.AlertForm>().FirstOrDefault(f => f.Visible)) != null, 30000));
                        Func<string> history = () => StartTests.Descendants(alerts).OfType<RichTextBox>().First(t => t.Name == "HistoryText").Text;
                        Assert.True(Ui.WaitFor(() => history().Contains("Coolant over temperature")));
                        // Clear History must empty the history text.
                        alerts.HistoryButton.PerformClick();
                        Assert.Equal("", history());
                        form.Close();
                    });
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNIT_ALERTS", null);
            }
        }

        static Form1 StartConnected(string port)
        {
            return ConnectTests.StartConnected(port);
        }

        [Fact]
        public void ReportWindowTracesLinesAndAboutListsTheUnit()
        {
            using (var unit = new UnitLink())
            {
                Ui.Run(() =>
                {
                    Form1 form = StartConnected(unit.Port);
                    // Opens the report window through Form1's private method.
                    typeof(Form1).GetMethod("ShowReportBox", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
                    Form1.ReportForm report = Ui.OpenForms.OfType<Form1.ReportForm>().First(f => f.Visible);
                    // The report must show a received line containing HF92B0205.
                    Assert.True(Ui.WaitFor(() => StartTests.Descendants(report).OfType<RichTextBox>().First().Text.Contains("HF92B0205")));
                    report.Hide();

                    string[] details = null;
                    Ui.WhenOpen<AboutBox1>(a =>
                    {
                        // Copies the About list's lines, then closes the box so PerformClick
                        // returns.
                        details = StartTests.Descendants(a).OfType<ListBox>().First().Items.Cast<string>().ToArray();
                        a.Close();
                    });
                    Item(form, "AboutMenuItem").PerformClick();
                    Assert.Contains("P/N: 4471", details);
                    Assert.Contains("BL SW Version: 1.4 2023-11-20", details);
                    Assert.Contains("COM Port: " + unit.Port, details);
                    form.Close();
                });
            }
        }

        [Fact]
        public void BootloaderUnitIsListedNoAppAndToldOnceToUpgrade()
        {
            Environment.SetEnvironmentVariable("UNIT_NOAPP", "1");
            try
            {
                using (var unit = new UnitLink())
                {
                    Ui.Run(() =>
                    {
                        int shown = 0;
                        string status = null;
                        // Counts each time the window appears and records the status text at the
                        // first one.
                        Ui.WhenOpen<FormNoApp>(f => { shown++; status = ConnectTests.Status(Ui.OpenForms.OfType<Form1>().First()); f.Close(); });
                        // The connect helper returns as soon as the window has appeared once.
                        Form1 form = ConnectTests.StartConnected(unit.Port, until: () => shown == 1);
                        Assert.Contains("[No App] Engine Monitor", status);
                        // No second window may appear within 3 s.
                        Assert.False(Ui.WaitFor(() => shown > 1, 3000));
                        form.Close();
                    });
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNIT_NOAPP", null);
            }
        }

        [Fact]
        public void TextSizesMapToFontSizes()
        {
            Ui.Run(() =>
            {
                Form1 form = StartUnconnected();
                var decode = typeof(Form1).GetMethod("DecodeTextSize", BindingFlags.NonPublic | BindingFlags.Instance);
                // Indices 0 to 4 map to these sizes in order.
                float[] sizes = { 7.25f, 8.25f, 11f, 12f, 16f };
                for (int i = 0; i < sizes.Length; i++)
                {
                    decode.Invoke(form, new object[] { i.ToString() });
                    Assert.Equal(sizes[i], form.Font.Size);
                }
                // An out-of-range code gives 11 points, the same as index 2.
                decode.Invoke(form, new object[] { "9" });
                Assert.Equal(11f, form.Font.Size);
                form.Close();
            });
        }

        [Fact]
        public void AlertWindowPopsUpOnlyForANewAlertWhileAutoPopUpIsOn()
        {
            Ui.Run(() =>
            {
                var alerts = new Form1.AlertForm();
                // The first active alert opens the window.
                alerts.SetActiveText("A\r\n", new[] { 1 }, 1);
                Assert.True(alerts.Visible);
                alerts.Visible = false;
                // The same alert again leaves the hidden window hidden.
                alerts.SetActiveText("A\r\n", new[] { 1 }, 1);
                Assert.False(alerts.Visible);
                // With auto pop-up set to 1, even the new alert B does not open the window.
                alerts.SetAutoPopUp(1);
                alerts.SetActiveText("A\r\nB\r\n", new[] { 1, 2 }, 2);
                Assert.False(alerts.Visible);
                alerts.SetAutoPopUp(0);
                // With auto pop-up set to 0, the new alert C opens it again.
                alerts.SetActiveText("C\r\n", new[] { 3 }, 1);
                Assert.True(alerts.Visible);
                alerts.Dispose();
            });
        }
    }
}
