/*
 * Exercises editing in the settings grid and the table, plot and notes screens, and the Send,
 * Receive, Compare and Default commands, checked against the lines the unit logged as received.
 * Edits go through the private edit methods of Form1.cDataView and its edit box by reflection, in
 * the order a double click, key presses or a list choice would call them. Connected gives each
 * test a fresh unit and window, and Shut closes the window without the save prompt. An upload
 * counts as finished once the line HF92B0204;00 arrives. The last tests feed lines to Ui.Decode on
 * a decoded window with no unit at all.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace FenriFen.Tests
{
    /// <summary>Editing settings, tables, plots and notes, and Send, Receive, Compare and Default with the unit.</summary>
    public class TransferTests
    {
        /// <summary>
        /// Binding flags for the private instance members reached below.
        /// </summary>
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

        static T Find<T>(Form1 form, System.Func<T, bool> pick = null) where T : Control
        {
            // Searches every nested control; First throws if nothing matches pick.
            T c = form.Controls.OfType<Control>().SelectMany(StartTests.Descendants).OfType<T>().First(pick ?? (x => true));
            // As the user does: the tab pages holding it are brought to the front.
            for (Control p = c; p != null; p = p.Parent)
            {
                // A control on an unselected tab page is switched to, as a user would have to.
                if (p is TabPage page)
                {
                    ((TabControl)page.Parent).SelectedTab = page;
                }
            }
            return c;
        }

        static Form1.cDataView Settings(Form1 form)
        {
            // The settings grid is the one with more than one column and "Function" as its first
            // header.
            return Find<Form1.cDataView>(form, v => v.ColumnCount > 1 && v.Columns[0].HeaderText == "Function");
        }

        /// <summary>
        /// A double click on the cell opens the edit box; each key goes in as the box takes it (a period as
        /// a command key first), and the typed text is taken when it closes.
        /// </summary>
        static void Type(Form1.cDataView v, int col, int row, string text)
        {
            // Opens the edit box on the given cell.
            typeof(Form1.cDataView).GetMethod("StartEdit", Hidden).Invoke(v, new object[] { col, row });
            var box = (Form1.cEditBox)typeof(Form1.cDataView).GetField("EditBox", Hidden).GetValue(v);
            foreach (char c in text)
            {
                var m = new Message();
                // Only a period is first offered to ProcessCmdKey as OemPeriod; it goes on to
                // EditKeyPress only when ProcessCmdKey returns false. Other characters skip
                // ProcessCmdKey because of the short-circuit.
                if (c != '.' || !(bool)typeof(Form1.cEditBox).GetMethod("ProcessCmdKey", Hidden).Invoke(box, new object[] { m, Keys.OemPeriod }))
                {
                    box.EditKeyPress(c);
                }
            }
            // Commits the typed text to the cell, where range limits are applied.
            typeof(Form1.cDataView).GetMethod("EditBox_EditEvent", Hidden).Invoke(v, null);
        }

        static void Choose(Form1.cDataView v, int row, int index)
        {
            // Always edits column 1.
            typeof(Form1.cDataView).GetMethod("StartEdit", Hidden).Invoke(v, new object[] { 1, row });
            v.EditComboBox.SelectedIndex = index;
            // The list is closed before the edit event so the chosen index is taken.
            v.EditComboBox.DroppedDown = false;
            typeof(Form1.cDataView).GetMethod("EditComboBox_EditEvent", Hidden).Invoke(v, null);
        }

        internal static void Press(Form1.cDataView v, int row)
        {
            // Calls DataGridView's protected click handler for column 1 of the row, as a click on
            // that cell would.
            typeof(DataGridView).GetMethod("OnCellContentClick", Hidden).Invoke(v, new object[] { new DataGridViewCellEventArgs(1, row) });
        }

        /// <summary>The lines the stand-in unit received (its log leaves out the monitor polls).</summary>
        internal static string[] Received(UnitLink unit)
        {
            // Must match the run folder UnitLink builds: the temp folder, "unitlink" plus the
            // port's file name, then unit.log.
            string log = Path.Combine(Path.GetTempPath(), "unitlink" + Path.GetFileName(unit.Port), "unit.log");
            // ReadWrite sharing lets the log be read while the unit process still has it open for
            // writing.
            using (var r = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                // Keeps only lines starting with "unit: rx " and cuts off that 9-character prefix.
                return r.ReadToEnd().Split('\n').Where(l => l.StartsWith("unit: rx ")).Select(l => l.Substring(9)).ToArray();
            }
        }

        /// <summary>Waits for the next upload from the PC to end and returns its lines.</summary>
        static string[] NextUpload(UnitLink unit, System.Action act)
        {
            // Lines already in the log are counted first so that only lines after the action are
            // returned.
            int from = Received(unit).Length;
            act();
            Assert.True(Ui.WaitFor(() => Received(unit).Skip(from).Contains("HF92B0204;00")));
            return Received(unit).Skip(from).ToArray();
        }

        /// <summary>Closes without the save prompt: what the tests edited is not kept in a file.</summary>
        static void Shut(Form1 form)
        {
            // Clearing the flag keeps Close from opening the save prompt.
            Form1.EditDirty = false;
            form.Close();
        }

        /// <summary>Starts the unit and GalroRel connected to it, runs the body, then closes both.</summary>
        static void Connected(System.Action<UnitLink, Form1> body)
        {
            using (var unit = new UnitLink())
            {
                Ui.Run(() =>
                {
                    // As in a newly started program, no data request is waiting from a test before.
                    Form1.XferToPc = false;
                    Form1 form = ConnectTests.StartConnected();
                    // The window is closed even when an assertion in body fails.
                    try { body(unit, form); }
                    finally { Shut(form); }
                });
            }
        }

        /// <summary>A menu item at any depth (Connect > Transfer > Send).</summary>
        static void Click(Form1 form, string name)
        {
            // Declared as null first so the lambda can call itself.
            System.Func<ToolStripItemCollection, System.Collections.Generic.IEnumerable<ToolStripMenuItem>> all = null;
            // Lists each item before the items under it, at any depth.
            all = items => items.OfType<ToolStripMenuItem>().SelectMany(i => new[] { i }.Concat(all(i.DropDownItems)));
            all(form.Controls.OfType<MenuStrip>().First().Items).First(i => i.Name == name).PerformClick();
        }

        static bool Sent(UnitLink unit, string line, int ms = 10000)
        {
            // Polls the log until this exact line appears, for 10 s unless ms says otherwise.
            return Ui.WaitFor(() => Received(unit).Contains(line), ms);
        }

        static string Message()
        {
            // Gives "" while the message is hidden, so waits match only a message on show.
            return Form1.MessageDone.Visible ? Form1.MessageDone.Text : "";
        }

        [Fact]
        public void SendSendsEveryEditedSetting()
        {
            Connected((unit, form) =>
            {
                var v = Settings(form);
                // One edit of each kind: typed value, list choice and button press.
                Type(v, 1, 0, "7000");
                Choose(v, 2, 2);
                Press(v, 3);
                Assert.Equal("Sport", v[1, 2].Value);
                Assert.Equal("Busy", v[2, 3].Value);

                string[] sent = NextUpload(unit, () => Click(form, "SendToMenuItem"));
                // The first four lines sent must be settings rows 1 to 4 in order; a line from
                // another group must follow later in the same upload.
                Assert.Equal(new[] { "HF92B0203;1,1;S,1,1;1B58;00", "HF92B0203;1,1;S,1,2;0352;00", "HF92B0203;1,1;S,1,3;02;00",
                    "HF92B0203;1,1;S,1,4;01;00" }, sent.Take(4));
                Assert.Contains("HF92B0203;1,2;S,1,1;03B6;00", sent);
            });
        }

        [Fact]
        public void TablePlotAndNotesEditsAreSentByThemselves()
        {
            Connected((unit, form) =>
            {
                // The top grid row is table row 5.
                Type(Find<Form1.cTableScreen>(form).TableView.View, 0, 0, "3.33");
                // Only this table row is sent after the edit, with no Send command.
                Assert.True(Sent(unit, "HF92B0203;2;T,1,5;014D028F02A802C102DA02F3;00"));

                // Deleting one plot point sends the two plot lines checked below.
                Find<PlotOne.PlotControl>(form).DeleteDot(2);
                Assert.True(Sent(unit, "HF92B0203;3;P,1,1;0805140E321E4121;00"));
                Assert.True(Sent(unit, "HF92B0203;3;P,5,1;5022;00"));

                // Typed notes are kept on each key; they go out once typing has stopped for 10 s.
                var notes = Find<Form1.cNotesScreen>(form);
                notes.NotesBox.Text = "Engine Monitor stand-in unit\nOil change due at 15000 km\nTyres checked";
                // Stores the text as typing would; the 20 s wait leaves room past the 10 s pause.
                notes.ScreenToList();
                Assert.True(Sent(unit, "HF92B0209;4;1,3,1;Tyres checked;00", 20000));
            });
        }

        [Fact]
        public void LockedTraceTakesNoPointKeys()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Decoded();
                var plot = Find<PlotOne.PlotControl>(form);
                // The selected trace is locked and point 1 selected before Delete is pressed; its
                // point count must not change.
                plot.TraceLock[plot.TraceSelect] = true;
                int points = plot.TraceList[plot.TraceSelect].NumPoints;
                typeof(PlotOne.PlotControl).GetField("DataIndex", Hidden).SetValue(plot, 1);
                typeof(PlotOne.PlotControl).GetMethod("ProcessCmdKey", Hidden).Invoke(plot, new object[] { new Message(), Keys.Delete });
                Assert.Equal(points, plot.TraceList[plot.TraceSelect].NumPoints);
                Shut(form);
            });
        }

        [Fact]
        public void ReceiveReloadsTheValuesTheUnitKept()
        {
            Connected((unit, form) =>
            {
                var v = Settings(form);
                Type(v, 1, 0, "7000");
                // 7000 is kept by the unit; 5000 is then typed but never sent.
                NextUpload(unit, () => Click(form, "SendToMenuItem"));
                Type(v, 1, 0, "5000");

                Click(form, "LoadFromMenuItem");
                // The current message is the failure text if the wait times out.
                Assert.True(Ui.WaitFor(() => Message() == "Transfer from unit complete"), Message());
                Assert.Equal("7000", v[1, 0].Value);
            });
        }

        [Fact]
        public void CompareCountsTheValuesThatDiffer()
        {
            Connected((unit, form) =>
            {
                var v = Settings(form);
                // Two values now differ from what the unit holds.
                Type(v, 1, 0, "7000");
                Type(v, 1, 1, "900");

                Click(form, "CompareMenuItem");
                Assert.True(Ui.WaitFor(() => Message().StartsWith("Compare complete")), Message());
                Assert.Equal("Compare complete, 2 differences", Message());
                // Compare only counts; the edited value stays in the grid.
                Assert.Equal("7000", v[1, 0].Value);
            });
        }

        [Fact]
        public void DefaultAsksThenBringsBackTheFactoryValues()
        {
            Connected((unit, form) =>
            {
                var v = Settings(form);
                Type(v, 1, 0, "7000");
                NextUpload(unit, () => Click(form, "SendToMenuItem"));

                string asked = null;
                // button1 is pressed as the confirm choice, and the dialog's title is kept for the
                // check below.
                Ui.WhenOpen<Dialog2Button>(d => { asked = d.Text; d.button1.PerformClick(); });
                Click(form, "defaultMenuItem");
                Assert.Equal("Set data to factory defaults", asked);
                // The grid must return to the factory value 6500, and the unit must have received
                // the default request.
                Assert.True(Ui.WaitFor(() => (string)v[1, 0].Value == "6500"));
                Assert.Contains("HF92B0201;0;04;", Received(unit));
            });
        }

        // ------------------------------------------------------------------ rules, without a unit

        [Fact]
        public void NumericEntryIsKeptWithinItsLimits()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Decoded();
                var v = Settings(form);
                // Entries are clamped: 99999 becomes the upper limit 9000 and -5 becomes 0.
                Type(v, 1, 0, "99999");
                Assert.Equal("9000", v[1, 0].Value);
                Type(v, 1, 0, "-5");
                Assert.Equal("0", v[1, 0].Value);
                Shut(form);
            });
        }

        [Fact]
        public void SettingsLineWithSeveralValuesFillsOneRowEach()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Decoded();
                var v = Settings(form);
                // One line carrying three values after one row address fills rows 0, 1 and 2 in
                // turn.
                Ui.Decode(form, "HF92B0203;1,1;S,1,1;1B58038402;00");
                Ui.Decode(form, "HF92B0204;00");
                Assert.Equal(new object[] { "7000", "900", "Sport" }, new[] { v[1, 0].Value, v[1, 1].Value, v[1, 2].Value });
                Shut(form);
            });
        }

        [Fact]
        public void CompareCountsANotesRowThePcNeverHad()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Decoded();
                // Compare mode and its counter are static state, set here directly before the
                // lines arrive.
                Form1.XferCompare = true;
                Form1.NoMatch = 0;
                // A notes row the PC never had counts as one difference.
                Ui.Decode(form, "HF92B0209;4;1,5,1;Spare;00");
                Ui.Decode(form, "HF92B0204;00");
                Assert.Equal(1, Form1.NoMatch);
                Shut(form);
            });
        }

        [Fact]
        public void CompareEndsWithItsTransferAndTheNextIsARealReceive()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Decoded();
                var v = Settings(form);
                // The first transfer runs under compare; its closing HF92B0204;00 must end compare
                // mode, so the second transfer loads 7000 into the grid.
                Form1.XferCompare = true;
                Ui.Decode(form, "HF92B0203;1,1;S,1,1;1B58;00");
                Ui.Decode(form, "HF92B0204;00");
                Ui.Decode(form, "HF92B0203;1,1;S,1,1;1B58;00");
                Ui.Decode(form, "HF92B0204;00");
                Assert.Equal("7000", v[1, 0].Value);
                Shut(form);
            });
        }
    }
}
