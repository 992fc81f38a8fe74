/*
 * Drives the main window through its File menu to check how .mff settings files are opened, saved,
 * mailed and compared, with or without a connected unit. Each test writes its own copy of the
 * unit's .mff under the home folder with MffCopy, sometimes rewriting one line, and starts the
 * window offline or attached to a UnitLink port. It then registers answers for the dialogs it
 * expects and clicks menu items. Screens flattens the tab titles and every settings and table cell
 * into one string, so a whole display can be compared before and after a round trip. Static fields
 * on Form1 outlive each test, so StartOffline resets them before a window is built.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace FenriFen.Tests
{
    public class MffFileTests
    {
        /// <summary>
        /// The user's documents folder. It holds the test copies and the program's own user-file
        /// folder used by the Save As test.
        /// </summary>
        static readonly string Home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// Lets the tests reach the non-public instance members of the window and its views by
        /// reflection.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>The stand-in unit's .mff, changed by edit, as a file of the given name.</summary>
        internal static string MffCopy(string name, Func<string, string> edit = null)
        {
            // All copies share one subfolder. CreateDirectory does nothing when the folder exists,
            // and WriteAllText overwrites an earlier copy of the same name, so each run starts
            // from freshly edited text.
            string dir = Path.Combine(Home, "mfftests");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            string text = File.ReadAllText(Path.Combine(UnitLink.Root, "stubs/unit/unit.mff"));
            File.WriteAllText(path, edit == null ? text : edit(text));
            return path;
        }

        /// <summary>Starts GalroRel with no unit: every connect dialog, at start or for a new port, is cancelled.</summary>
        internal static Form1 StartOffline()
        {
            // This timer polls rather than answering one dialog. Every 100 ms it cancels each
            // visible connect dialog for as long as it runs, which covers both the dialog shown at
            // start and any raised later for a new port.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // ToList takes a snapshot first, because setting DialogResult closes a modal form
                // and can change the open-forms collection while it is being enumerated.
                foreach (ConnectForm c in Ui.OpenForms.OfType<ConnectForm>().Where(c => c.Visible).ToList())
                {
                    c.DialogResult = DialogResult.Cancel;
                }
            };
            timer.Start();
            // The program's statics outlive earlier tests' windows in this process; a started program has these.
            Form1.UsbConnected = false;
            Form1.EditDirty = Form1.NotesEditDirty = false;
            var form = new Form1();
            form.Show();
            return form;
        }

        /// <summary>Connect > Connect..., then picks the unit on this port once the scan is done, as a user does
        /// when other units are listed too.</summary>
        internal static void ConnectTo(Form1 form, string port)
        {
            // A tick does nothing until the scan has listed a row with this port in some cell and
            // Connect is enabled. Only then does the timer stop itself and pick that row, so early
            // ticks during the scan are harmless.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                ConnectForm c = Ui.OpenForms.OfType<ConnectForm>().FirstOrDefault(x => x.Visible);
                DataGridView grid = c?.Controls.Find("dgvParts", true).OfType<DataGridView>().FirstOrDefault();
                DataGridViewRow row = grid?.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Cells.Cast<DataGridViewCell>().Any(x => Convert.ToString(x.Value) == port));
                Button connect = c?.Controls.Find("buConnect", true).OfType<Button>().FirstOrDefault();
                if (row != null && connect != null && connect.Enabled)
                {
                    timer.Stop();
                    timer.Dispose();
                    // Clearing first leaves the port's row as the only selected one, whatever the
                    // grid had selected before.
                    grid.ClearSelection();
                    row.Selected = true;
                    connect.PerformClick();
                }
            };
            timer.Start();
            // The timer has to be running before this click, because the dialog it answers appears
            // as a result of the click.
            ConnectTests.Menu(form, "ConnectMenuItem").PerformClick();
            // Waits up to 60 seconds for the Ready state, with the status text as the failure
            // message. The chosen port must then appear in that status.
            Assert.True(Ui.WaitFor(() => Form1.LiveConnectState == Form1.ConnectState.Ready, 60000), ConnectTests.Status(form));
            Assert.Contains(port, ConnectTests.Status(form));
        }

        internal static void Open(Form1 form, string path)
        {
            Ui.PickFile(path);
            ConnectTests.Menu(form, "OpenMenuItem").PerformClick();
        }

        internal static Form1.cDataView[] Settings(Form1 form)
        {
            // Collects every cMenuScreen anywhere under the window, in control order, as its data
            // view. Index 0 is the settings screen the tests edit.
            return form.Controls.OfType<Control>().SelectMany(StartTests.Descendants).OfType<Form1.cMenuScreen>().Select(m => m.MenuView.View).ToArray();
        }

        internal static Form1.cDataView Table(Form1 form)
        {
            // Single fails the test unless exactly one table screen exists.
            return form.Controls.OfType<Control>().SelectMany(StartTests.Descendants).OfType<Form1.cTableScreen>().Single().TableView.View;
        }

        /// <summary>Types text into a cell through the view's own in-cell editor.</summary>
        internal static void Edit(Form1.cDataView view, int col, int row, string text)
        {
            // Calls the private StartEdit, sets the EditBox text and then raises
            // EditBox_EditEvent, in that order. The value is therefore stored by the view's own
            // commit code instead of being written into the cell directly.
            typeof(Form1.cDataView).GetMethod("StartEdit", Private).Invoke(view, new object[] { col, row });
            ((Control)typeof(Form1.cDataView).GetField("EditBox", Private).GetValue(view)).Text = text;
            typeof(Form1.cDataView).GetMethod("EditBox_EditEvent", Private).Invoke(view, null);
        }

        static string Screens(Form1 form)
        {
            var tabs = form.Controls.OfType<Control>().SelectMany(StartTests.Descendants).OfType<TabPage>().Select(p => p.Text);
            // Tab titles come first, then every cell of every settings view and finally the table,
            // each as text and joined with '|'. Two displays with the same screens and values give
            // the same string.
            var cells = Settings(form).Concat(new[] { Table(form) })
                .SelectMany(v => v.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>()))
                .Select(c => Convert.ToString(c.Value));
            return string.Join("|", tabs.Concat(cells));
        }

        [Fact]
        public void OpenWithNoUnitRebuildsTheScreensFromTheFile()
        {
            // 1B58 is 7000 in hex, and the test expects 7000 in the first settings cell. That cell
            // can only show 7000 if it was read from the edited file.
            string file = MffCopy("offline.mff", t => t.Replace("S,1,1;1964;", "S,1,1;1B58;"));
            Ui.Run(() =>
            {
                Form1 form = StartOffline();
                Open(form, file);
                // The status shows the path shortened to its last folder and the file name.
                Assert.Contains("FILE   ...\\mfftests\\offline.mff", ConnectTests.Status(form));
                Assert.Contains("FUEL TABLE", Screens(form));
                Assert.Equal("7000", Settings(form)[0][1, 0].Value);
                form.Close();
            });
        }

        [Fact]
        public void OpenWhenConnectedSendsAMatchingFileAndRefusesOneThatDoesNotMatch()
        {
            string match = MffCopy("match.mff", t => t.Replace("S,1,1;1964;", "S,1,1;1B58;"));
            // Dropping one line from the file changes its line count, which the compatibility
            // check rejects, as the MffGuiMatch test below shows.
            string other = MffCopy("other.mff", t => t.Replace("HF92B0109;2,Low battery voltage;\n", ""));
            using (var unit = new UnitLink())
            {
                // The log is the unit's record of what it received, kept in a temp folder named
                // after the port. The test reads it to see whether the file data reached the unit.
                string log = Path.Combine(Path.GetTempPath(), "unitlink" + Path.GetFileName(unit.Port), "unit.log");
                Ui.Run(() =>
                {
                    Ui.WhenOpen<ConnectForm>(c => c.DialogResult = DialogResult.Cancel);
                    var form = new Form1();
                    form.Show();
                    ConnectTo(form, unit.Port);
                    string asked = null;
                    // Answers the send question with button1. The log must then show the file's
                    // 1B58 value received within 20 seconds.
                    Ui.WhenOpen<Dialog3Button>(d => { asked = d.label1.Text; d.button1.PerformClick(); });
                    Open(form, match);
                    Assert.Equal("Send file data to connected unit?", asked);
                    Assert.True(Ui.WaitFor(() => File.ReadAllText(log).Contains("rx HF92B0203;1,1;S,1,1;1B58;00"), 20000));

                    Ui.WhenOpen<Dialog2Button>(d => { asked = d.label1.Text; d.button2.PerformClick(); });
                    Open(form, other);
                    Assert.Equal("File is not compatible with connected unit", asked);
                    // After the refusal the unit must still be connected, and the status still
                    // names it.
                    Assert.Contains("Connected 4471", ConnectTests.Status(form));

                    ConnectTests.Menu(form, "DisconnectMenuItem").PerformClick();
                    form.Close();
                });
            }
        }

        [Fact]
        public void SaveAsWritesTheNextUserFileThatOpensToTheSameScreensAndSaveWritesItBack()
        {
            string file = MffCopy("save.mff");
            string dir = Path.Combine(Home, "IXMETOR/GalroRel/4471");
            // Picks the first of User01 to User98 that does not exist yet, the name Save As is
            // expected to choose. D2 pads to two digits, and First throws if all 98 already exist.
            string saved = Enumerable.Range(1, 98).Select(i => Path.Combine(dir, "User" + i.ToString("D2") + ".mff")).First(p => !File.Exists(p));
            Ui.Run(() =>
            {
                Form1 form = StartOffline();
                Open(form, file);
                // Changes column 1 of row 1 to 900, so the saved file carries an edit and is not
                // just a copy.
                Edit(Settings(form)[0], 1, 1, "900");
                string before = Screens(form);
                Ui.PickFile(null);
                ConnectTests.Menu(form, "SaveAsMenuItem").PerformClick();
                // Save As must write the next free user file by itself.
                Assert.True(File.Exists(saved));

                Open(form, saved);
                Assert.Equal(before, Screens(form));
                Assert.Equal("900", Settings(form)[0][1, 1].Value);

                // Puts 7000 into row 0, then Save must overwrite the same file. 7000 is written
                // back as the hex field 1B58 on that line.
                Edit(Settings(form)[0], 1, 0, "7000");
                ConnectTests.Menu(form, "SaveMenuItem").PerformClick();
                Assert.Contains("HF92B0203;1,1;S,1,1;1B58;00", File.ReadAllLines(saved));
                form.Close();
            });
            // Each run would leave one more UserNN.mff in the home folder.
            File.Delete(saved);
        }

        [Fact]
        public void ExitWithUnsavedEditsAsksFirstAndCancelKeepsTheProgramOpen()
        {
            string file = MffCopy("exit.mff");
            string saved = Path.Combine(Home, "mfftests", "exit-saved.mff");
            // Deleting first means the final assertion can only pass on a file this run wrote.
            // File.Delete does nothing when the file is missing.
            File.Delete(saved);
            Ui.Run(() =>
            {
                Form1 form = StartOffline();
                Open(form, file);
                Edit(Settings(form)[0], 1, 1, "900");
                string asked = null;
                // Answers the save question with button3. After that, Exit must leave the window
                // open.
                Ui.WhenOpen<Dialog3Button>(d => { asked = d.label1.Text; d.button3.PerformClick(); });
                ConnectTests.Menu(form, "ExitMenuItem").PerformClick();
                Assert.Equal("Do you want to save changes to file?", asked);
                Assert.False(form.IsDisposed);
                // So do Cancel when the window is closed, and Yes with Save As cancelled.
                Ui.WhenOpen<Dialog3Button>(d => d.button3.PerformClick());
                form.Close();
                Assert.False(form.IsDisposed);
                Ui.WhenOpen<Dialog3Button>(d => d.button1.PerformClick());
                Ui.WhenOpen("DialogForm", f => ((Button)f.CancelButton).PerformClick());
                ConnectTests.Menu(form, "ExitMenuItem").PerformClick();
                Assert.False(form.IsDisposed);

                Ui.WhenOpen<Dialog3Button>(d => d.button1.PerformClick());
                Ui.PickFile(saved);
                // Once a file name is supplied, Yes saves and the window closes. The saved line
                // carries 0384, which is the 900 typed earlier, in hex.
                ConnectTests.Menu(form, "ExitMenuItem").PerformClick();
                Assert.True(form.IsDisposed);
                Assert.Contains("HF92B0203;1,1;S,1,2;0384;00", File.ReadAllLines(saved));
            });
        }

        [Fact]
        public void AnMffPathOnTheCommandLineOpensThatFileInsteadOfTheConnectDialog()
        {
            string file = MffCopy("cmdline.mff");
            Ui.Run(() =>
            {
                bool connectShown = false;
                Ui.WhenOpen<ConnectForm>(c => { connectShown = true; c.DialogResult = DialogResult.Cancel; });
                var form = new Form1();
                // As the constructor keeps an argument ending in .mff.
                typeof(Form1).GetField("load_mff_fn", Private).SetValue(form, file);
                // Show is what loads the file, so the field must be set between construction and
                // Show. The connect dialog must then never appear.
                form.Show();
                Assert.False(connectShown);
                Assert.Contains("cmdline.mff", ConnectTests.Status(form));
                Assert.Contains("FUEL TABLE", Screens(form));
                form.Close();
            });
        }

        [Fact]
        public void SendToHandsTheFileToTheMailProgram()
        {
            string file = MffCopy("sendto.mff");
            string outbox = Path.Combine(Home, "SendTo", "outbox");
            // Files already in the outbox are remembered, so only a message written by this test
            // is read.
            string[] old = Directory.Exists(outbox) ? Directory.GetFiles(outbox) : new string[0];
            Ui.Run(() =>
            {
                Form1 form = StartOffline();
                Open(form, file);
                Ui.PickFile(file);
                ConnectTests.Menu(form, "FileSendToMenuItem").PerformClick();
                string text = "";
                Assert.True(Ui.WaitFor(() =>
                {
                    string msg = Directory.Exists(outbox) ? Directory.GetFiles(outbox).Except(old).FirstOrDefault() : null;
                    text = msg == null ? "" : File.ReadAllText(msg);
                    // The message is taken as complete once it ends with the whole .mff text.
                    // Until then the loop keeps rereading, and on timeout the last text read
                    // becomes the failure message.
                    return text.EndsWith(File.ReadAllText(file));
                }, 30000), text);
                Assert.Contains("Subject: My MFF File P/N:4471", text);
                Assert.Contains("Attachment: sendto.mff", text);
                Assert.Contains("Add any comments here", text);
                form.Close();
            });
        }

        [Fact]
        public void GuiMatchSkipsTheFirstLineButNeedsEveryOtherLineAndTheSameCount()
        {
            // GetUninitializedObject runs no constructor, so no window or control is made.
            // SuppressFinalize keeps the finalizer from running on fields that were never set.
            var form = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Form1));
            GC.SuppressFinalize(form);
            // Keeps only lines whose characters at index 5 and 6 read "01". Substring throws on
            // any line shorter than seven characters.
            string[] gui = File.ReadAllLines(Path.Combine(UnitLink.Root, "stubs/unit/unit.mff")).Where(l => l.Substring(5, 2) == "01").ToArray();
            Func<string[], bool> match = file =>
            {
                // MffGuiMatch compares static lists and counts, so each call overwrites both
                // arrays and counts from the previous call.
                gui.CopyTo(Form1.LiveGuiList, 0);
                Form1.LiveGuiListCnt = gui.Length;
                file.CopyTo(Form1.FileGuiList, 0);
                Form1.FileGuiListCnt = file.Length;
                return (bool)typeof(Form1).GetMethod("MffGuiMatch", Private).Invoke(form, null);
            };
            // Returns a copy of the gui lines with line i replaced.
            Func<int, string, string[]> with = (i, line) => gui.Select((l, n) => n == i ? line : l).ToArray();

            Assert.True(match(gui));
            Assert.True(match(with(0, gui[0].Replace("1.20", "1.30"))));
            Assert.False(match(with(5, gui[5].Replace("HF92B", "HF92C"))));
            Assert.False(match(gui.Take(gui.Length - 1).ToArray()));
            // Resets the counts so these lines do not carry into later tests through the shared
            // statics.
            Form1.LiveGuiListCnt = Form1.FileGuiListCnt = 0;
        }
    }
}
