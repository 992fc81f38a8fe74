using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FenriFen.Tests
{
    [Collection("unit")]
    public class ConnectTests
    {
        internal static string Status(Form1 form)
        {
            return string.Join("|", form.Controls.OfType<StatusStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>()).Select(i => i.Text));
        }

        internal static ToolStripMenuItem Menu(Form1 form, string name)
        {
            return form.Controls.OfType<MenuStrip>().SelectMany(m => m.Items.Cast<ToolStripItem>())
                .OfType<ToolStripMenuItem>().SelectMany(i => i.DropDownItems.OfType<ToolStripMenuItem>())
                .First(i => i.Name == name);
        }

        /// <summary>Starts GalroRel as a user does; the connect dialog finds the one unit and connects.</summary>
        internal static Form1 StartConnected()
        {
            var form = new Form1();
            form.Show();
            Assert.True(Ui.WaitFor(() => Form1.LiveConnectState == Form1.ConnectState.Ready, 60000), Status(form));
            return form;
        }

        [Fact]
        public void ConnectLoadsScreensAndDataThenDisconnects()
        {
            using (var unit = new UnitLink())
            {
                Ui.Run(() =>
                {
                    Form1 form = StartConnected();
                    Assert.Contains("Connected 4471 Engine Monitor Sn", Status(form));
                    Assert.Contains(unit.Port, Status(form));
                    var tabs = form.Controls.OfType<Control>().SelectMany(StartTests.Descendants).OfType<TabPage>().Select(p => p.Text).ToList();
                    Assert.Contains("SETTINGS", tabs);
                    Assert.Contains("FUEL TABLE", tabs);
                    var settings = form.Controls.OfType<Control>().SelectMany(StartTests.Descendants).OfType<Form1.cDataView>()
                        .First(v => v.ColumnCount > 1 && v.Columns[0].HeaderText == "Function");
                    Assert.Equal("6500", settings[1, 0].Value);

                    Menu(form, "DisconnectMenuItem").PerformClick();
                    Assert.True(Ui.WaitFor(() => Status(form).Contains("Disconnected")));
                    form.Close();
                });
            }
        }
    }
}
