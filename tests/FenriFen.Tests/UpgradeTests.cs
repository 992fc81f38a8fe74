using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace FenriFen.Tests
{
    public class UpgradeTests
    {
        internal static readonly string Sample = Path.Combine(UnitLink.Root, "stubs/unit/app-1.30.ehe");
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>Closes the next message box and gives its text to the action.</summary>
        internal static void WhenMessage(Action<string> action)
        {
            Ui.WhenOpen("MessageBoxForm", b => { action((string)b.GetType().GetField("msgbox_text", Any).GetValue(b)); b.Close(); });
        }

        internal static string AppVersion(Form1 form)
        {
            return (string)typeof(Form1).GetField("PartAppVersion", Any).GetValue(form);
        }

        /// <summary>Disconnects, as the connect test does, so the link state (static) is None for the next test, then closes.</summary>
        internal static void DisconnectAndClose(Form1 form)
        {
            ConnectTests.Menu(form, "DisconnectMenuItem").PerformClick();
            Assert.True(Ui.WaitFor(() => ConnectTests.Status(form).Contains("Disconnected")));
            form.Close();
        }

        /// <summary>ProdUpgradeForm on the unit's port, as Form1 opens it; returns the text of its message box.</summary>
        static string Upgrade(string port, string ehe)
        {
            string text = null;
            WhenMessage(t => text = t);
            using (var f = new ProdUpgradeForm { PortName = port, FileName = ehe, SourceAddress = "2B" })
            {
                f.ShowDialog();
                Assert.True(f.UpgradeError);
            }
            return text;
        }

        [Fact]
        public void UpgradeFromFileWritesTheImageAndReconnects()
        {
            using (var unit = new UnitLink())
            {
                Ui.Run(() =>
                {
                    Form1 form = ConnectTests.StartConnected(unit.Port);
                    Assert.Equal("1.20", AppVersion(form));
                    string text = null;
                    Ui.PickFile(Sample);
                    WhenMessage(t => text = t);
                    ConnectTests.Menu(form, "FileUpgradeProductMenuItem").PerformClick();

                    // The stand-in's checksum is the sum of the data bytes it was written.
                    Assert.Equal("Upgrade Complete, Checksum=0000389A", text);
                    Assert.True(Ui.WaitFor(() => Form1.LiveConnectState == Form1.ConnectState.Ready && AppVersion(form) == "1.30", 30000), ConnectTests.Status(form));
                    var tabs = form.Controls.OfType<Control>().SelectMany(StartTests.Descendants).OfType<TabPage>().Select(p => p.Text).ToList();
                    Assert.Contains("FUEL TABLE", tabs);
                    DisconnectAndClose(form);
                });
            }
        }

        [Fact]
        public void BadFilesStopBeforeWritingAndTheUnitStaysUsable()
        {
            string[] lines = File.ReadAllLines(Sample);
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ehe" + Guid.NewGuid().ToString("N"))).FullName;
            Func<string, string[], string> write = (name, l) => { string p = Path.Combine(dir, name); File.WriteAllLines(p, l); return p; };
            string otherPart = write("pn.ehe", new[] { "PartNumber=9999" }.Concat(lines.Skip(1)).ToArray());
            // Line 4 is the third record; its last digit makes the 21 bytes sum to 1, not 0.
            string badSum = write("sum.ehe", lines.Select((l, i) => i == 3 ? l.Substring(0, l.Length - 1) + (l.EndsWith("9") ? "8" : "9") : l).ToArray());
            // A record below the application range the bootloader reports (0306).
            string lowAddress = write("addr.ehe", lines.Take(2).Concat(new[] { "T:0000200000000000000000000000000000000000E0" }).ToArray());
            string shortLine = write("short.ehe", lines.Take(2).Concat(new[] { "T:0000" }).ToArray());
            try
            {
                using (var unit = new UnitLink())
                {
                    Ui.Run(() =>
                    {
                        Assert.Equal("Part Number Mismatch 9999 4471", Upgrade(unit.Port, otherPart));
                        Assert.Equal("Invalid Checksum, Line: 4", Upgrade(unit.Port, badSum));
                        Assert.Equal("Invalid Application Address: 00002000", Upgrade(unit.Port, lowAddress));
                        Assert.Equal("Cannot Open /dev/ttyNONE", Upgrade("/dev/ttyNONE", Sample));

                        // Still in its bootloader, the unit is started again by the connect dialog.
                        Form1 form = ConnectTests.StartConnected(unit.Port);
                        Assert.Equal("1.20", AppVersion(form));
                        // A record cut short fails the upgrade, which leaves the unit disconnected.
                        Ui.PickFile(shortLine);
                        ConnectTests.Menu(form, "FileUpgradeProductMenuItem").PerformClick();
                        Assert.Contains("Disconnected", ConnectTests.Status(form));
                        // Its error report is shown from the window's thread, not the upgrade thread.
                        Assert.False(Ui.OpenForms.OfType<Form1.ErrorForm>().First(f => f.Visible).InvokeRequired);
                        DisconnectAndClose(form);
                    });
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
