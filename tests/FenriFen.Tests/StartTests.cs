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
                Ui.WhenOpen<ConnectForm>(c => { connectShown = true; c.DialogResult = DialogResult.Cancel; });
                var form = new Form1();
                form.Show();
                Assert.True(Ui.WaitFor(() => connectShown));
                Assert.True(form.Visible);
                Assert.NotEmpty(form.Controls.OfType<MenuStrip>());
                var tabs = form.Controls.OfType<Control>().SelectMany(Descendants).OfType<TabPage>().Select(p => p.Text).ToList();
                Assert.Contains("Monitor", tabs);
                Assert.Contains(tabs, t => t.StartsWith("Gauge"));
                form.Close();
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
