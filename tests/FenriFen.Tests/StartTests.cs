using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FenriFen.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartBuildsMainWindowAndOpensConnectDialog()
        {
            Ui.Run(() =>
            {
                bool connectShown = false;
                System.Exception failed = null;
                Ui.WhenOpen<ConnectForm>(c => { connectShown = true; c.DialogResult = DialogResult.Cancel; });
                // A window size saved by an earlier run (the line GalroRel writes at exit when not maximized).
                System.IO.File.AppendAllText(Mff3Tests.Ini(), "\nSize=1208,927\n");
                var form = new Form1();
                // Checked after the program's own Shown handler (the start, with its connect dialog), the
                // window run as Main runs it.
                form.Shown += (s, e) =>
                {
                    try
                    {
                        Assert.True(connectShown);
                        Assert.True(form.Visible);
                        // Placed for the saved size: whole on the screen, its status bar too.
                        Assert.True(Screen.PrimaryScreen.WorkingArea.Contains(form.Bounds), form.Bounds.ToString());
                        // Mono keeps mouse and keyboard input from a window it holds disabled.
                        Assert.True((bool)typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI")
                            .GetMethod("IsEnabled", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                            .Invoke(null, new object[] { form.Handle }));
                        Assert.NotEmpty(form.Controls.OfType<MenuStrip>());
                        var tabs = form.Controls.OfType<Control>().SelectMany(Descendants).OfType<TabPage>().Select(p => p.Text).ToList();
                        Assert.Contains("Monitor", tabs);
                        Assert.Contains(tabs, t => t.StartsWith("Gauge"));
                    }
                    catch (System.Exception x) { failed = x; }
                    form.Close();
                };
                Application.Run(form);
                Assert.Null(failed);
            });
        }

        internal static System.Collections.Generic.IEnumerable<Control> Descendants(Control c)
        {
            yield return c;
            foreach (Control child in c.Controls)
                foreach (Control d in Descendants(child))
                    yield return d;
        }
    }
}
