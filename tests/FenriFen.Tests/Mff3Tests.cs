/*
 * Runs settings, table, plot, limit and transfer jobs for GUI version 03, either connected through
 * a UnitLink serving unit3.mff or with that file opened offline. The helpers find controls by
 * walking the main form, invoke private members by reflection and close message boxes from a
 * timer, so the checks follow the same code as a user's clicks. Edit brings up a grid's tabs
 * before editing, and WithFile loads the file and declines saving on close. Mff3With makes a
 * temporary variant of the file for a single test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace FenriFen.Tests
{
    /// <summary>Jobs with a unit whose GUI is version 03 (the stand-in serving stubs/unit/unit3.mff).</summary>
    public class Mff3Tests
    {
        /// <summary>
        /// Also served as the module's file by Mff1Tests.
        /// </summary>
        internal static readonly string Mff3 = Path.Combine(UnitLink.Root, "stubs/unit/unit3.mff");

        /// <summary>
        /// Starts GalroRel connected to the MFF3 stand-in. The program connects by itself to the
        /// unit its ini names (part and serial number), as when this unit was the last one used.
        /// </summary>
        internal static Form1 StartConnected3()
        {
            LastUnit("5520", "456");
            Form1 form = ConnectTests.StartConnected();
            Assert.Equal(3, Form1.MffVersion);
            return form;
        }

        /// <summary>Writes the part and serial number of the unit last used into GalroRel's ini.</summary>
        internal static void LastUnit(string pn, string sn)
        {
            string ini = Ini();
            // Drops the old PartNumber and Sn lines and puts the new ones first, keeping every
            // other line; a missing ini starts empty.
            var lines = File.Exists(ini) ? File.ReadAllLines(ini).Where(l => !l.StartsWith("PartNumber=") && !l.StartsWith("Sn=")).ToList() : new List<string>();
            lines.InsertRange(0, new[] { "PartNumber=" + pn, "Sn=" + sn });
            File.WriteAllLines(ini, lines);
        }

        /// <summary>GalroRel's ini in the home folder; its folder is made if missing.</summary>
        internal static string Ini()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GalroRel");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, "GalroRel.ini");
        }

        internal static object Call(Form1 form, string name, params object[] args)
        {
            // Looks the member up by name across all access levels and static members. A missing
            // name fails at Invoke, an overloaded name throws, and a static member ignores form.
            return typeof(Form1).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).Invoke(form, args);
        }

        internal static IEnumerable<Control> All(Form1 form)
        {
            return form.Controls.OfType<Control>().SelectMany(StartTests.Descendants);
        }

        /// <summary>Selects the tab with this path of names, as clicking the tabs does.</summary>
        internal static void SelectTab(Form1 form, params string[] path)
        {
            // Each name is searched among all tabs, so a path selects the outer tab before the
            // inner one; if a name appears twice, the first match wins.
            foreach (string name in path)
            {
                TabPage page = All(form).OfType<TabPage>().First(p => p.Text == name);
                ((TabControl)page.Parent).SelectedTab = page;
            }
        }

        internal static Form1.cDataView Settings(Form1 form, string firstName)
        {
            // A settings grid is told apart by its Function header and the name in its first row;
            // every other grid is skipped.
            return All(form).OfType<Form1.cDataView>()
                .First(v => v.ColumnCount > 1 && v.Columns[0].HeaderText == "Function" && v.RowCount > 0 && Equals(v[0, 0].Value, firstName));
        }

        internal static void Click(Form1 form, string name)
        {
            // flat is declared before it is assigned, so the lambda can call itself for submenus.
            Func<ToolStripItem, IEnumerable<ToolStripMenuItem>> flat = null;
            flat = i => i is ToolStripMenuItem m ? new[] { m }.Concat(m.DropDownItems.Cast<ToolStripItem>().SelectMany(flat)) : Enumerable.Empty<ToolStripMenuItem>();
            // Searches the whole menu tree by item Name, not by its shown text.
            form.Controls.OfType<MenuStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>()).SelectMany(flat).First(i => i.Name == name).PerformClick();
        }

        /// <summary>Closes every message box that opens and keeps its text, until disposed.</summary>
        internal sealed class MessageBoxes : IDisposable
        {
            public readonly List<string> Texts = new List<string>();
            /// <summary>
            /// Boxes already handled, so a box still visible on the next tick is not recorded
            /// twice.
            /// </summary>
            readonly HashSet<Form> seen = new HashSet<Form>();
            /// <summary>
            /// A WinForms timer: its ticks run on the thread that created it, between that thread's
            /// other messages.
            /// </summary>
            readonly Timer timer = new Timer { Interval = 100 };
            public MessageBoxes()
            {
                timer.Tick += (s, e) =>
                {
                    // Boxes are matched by type name. ToList copies the matches before any close
                    // is queued.
                    foreach (Form f in Ui.OpenForms.Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible && seen.Add(f)).ToList())
                    {
                        // Takes the message from the box's private field when there is one,
                        // otherwise its caption.
                        var text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        Texts.Add(text == null ? f.Text : (string)text.GetValue(f));
                        // Closed on its own thread, through its queue: the box is modal there.
                        f.BeginInvoke(new Action(f.Close));
                    }
                };
                timer.Start();
            }
            /// <summary>
            /// Stops the timer; boxes that open afterwards stay open.
            /// </summary>
            public void Dispose() { timer.Dispose(); }
        }

        /// <summary>Types a value into a cell as a double click and Enter do.</summary>
        internal static void Edit(Form1.cDataView view, int col, int row, string text)
        {
            const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            // As a user does, the view's tabs are brought up first (the chosen tabs come back from the ini).
            for (Control c = view; c != null; c = c.Parent)
                if (c is TabPage page)
                    ((TabControl)page.Parent).SelectedTab = page;
            // StartEdit, the EditBox field and EditBox_EditEvent are private, so they are driven
            // by reflection in the order a double click, typing and Enter take.
            typeof(Form1.cDataView).GetMethod("StartEdit", Any).Invoke(view, new object[] { col, row });
            ((Control)typeof(Form1.cDataView).GetField("EditBox", Any).GetValue(view)).Text = text;
            typeof(Form1.cDataView).GetMethod("EditBox_EditEvent", Any).Invoke(view, null);
        }

        [Fact]
        public void ConnectLoadsScreensWithLimitsTextListsEnablesGridsAndGauges()
        {
            using (new UnitLink(Mff3))
            {
                Ui.Run(() =>
                {
                    Form1 form = StartConnected3();
                    Assert.Contains("Connected 5520 Pump Controller", ConnectTests.Status(form));
                    var pump = Settings(form, "Max Speed");
                    // Rows 0 to 3 of the pump settings: two numbers, a text-list choice and an
                    // empty cell.
                    Assert.Equal(new object[] { "5000", "800", "Auto", "" }, Enumerable.Range(0, 4).Select(r => pump[1, r].Value));
                    Assert.Equal("Alarm at 95.0", Settings(form, "Max Pressure")[0, 1].Value);
                    // The unit limit 6000 is the narrowed one that LimitsNarrowTheirUnit checks as
                    // well.
                    Assert.Equal(6000, Form1.GetUnitsMax(1, 1));
                    Assert.Equal(3.0, Form1.ForwardMath(Form1.GetTableDataPt(1, 1, 3), 9, 0));
                    var plot = All(form).OfType<Form1.cPlotScreen>().Single();
                    Assert.Equal(90, plot.plotControl.xStepMax);
                    Assert.Equal(4, Form1.GetPlotVarTraceItem(1, 1).NumPoints);
                    Assert.Equal("S7", Form1.MonitorList[1].strArcMathFA);
                    Assert.Equal("M2>S7", Form1.MonitorList[1].strBlinkMath);
                    form.Close();
                });
            }
        }

        [Fact]
        public void EditedValuesGoToTheUnitAndComeBack()
        {
            using (new UnitLink(Mff3))
            {
                Ui.Run(() =>
                {
                    Form1 form = StartConnected3();
                    var pump = Settings(form, "Max Speed");
                    Edit(pump, 1, 0, "5500");
                    // The edit reaches the menu data at once; Send To then clears EditDirty once
                    // the transfer is done.
                    Assert.Equal(5500, Form1.GetMenuVarData(1));
                    Click(form, "SendToMenuItem");
                    Assert.True(Ui.WaitFor(() => !Form1.EditDirty));

                    // An unsent edit makes Compare find exactly one mismatch while the local 900
                    // stays.
                    Edit(pump, 1, 1, "900");
                    Click(form, "CompareMenuItem");
                    Assert.True(Ui.WaitFor(() => !Form1.XferCompare));
                    Assert.Equal(1, Form1.NoMatch);
                    Assert.Equal(900, Form1.GetMenuVarData(2));

                    // Load From replaces the unsent 900 with the unit's 800 and keeps the sent
                    // 5500.
                    Click(form, "LoadFromMenuItem");
                    Assert.True(Ui.WaitFor(() => Equals(pump[1, 1].Value, "800")));
                    Assert.Equal("5500", pump[1, 0].Value);
                    form.Close();
                });
            }
        }
    
        [Fact]
        public void OutOfRangeValueIsSentOnlyWhenTransferAnywayIsChosen()
        {
            using (new UnitLink(Mff3))
            {
                Ui.Run(() =>
                {
                    Form1 form = StartConnected3();
                    // A value outside L1 (1000..6000), as an opened file or the unit can hold.
                    Call(form, "SetDataValue", 1, 7000);
                    using (var boxes = new MessageBoxes())
                    {
                        // Button 2 declines the out-of-range transfer and button 1 sends anyway,
                        // so Compare then finds one mismatch and then none.
                        foreach (int button in new[] { 2, 1 })
                        {
                            string prompt = "";
                            Ui.WhenOpen<Dialog2Button>(d => { prompt = d.Text; (button == 1 ? d.button1 : d.button2).PerformClick(); });
                            // Set on each pass so that Send To has something to send.
                            Form1.EditDirty = true;
                            Click(form, "SendToMenuItem");
                            // After declining, EditDirty stays set, so only the prompt is awaited;
                            // after sending, the flag must also clear.
                            Assert.True(Ui.WaitFor(() => prompt != "" && (button == 2 || !Form1.EditDirty)));
                            Assert.Equal("ERROR: Value out of range", prompt);
                            Click(form, "CompareMenuItem");
                            Assert.True(Ui.WaitFor(() => !Form1.XferCompare));
                            Assert.Equal(button == 2 ? 1 : 0, Form1.NoMatch);
                        }
                        // One of the message boxes names the setting and its value.
                        Assert.Contains(boxes.Texts, t => t.Contains("Max Speed = 7000"));
                    }
                    form.Close();
                });
            }
        }

        [Fact]
        public void SavedMffHoldsTheUnitsLinesAndOpensWithItsScreens()
        {
            using (new UnitLink(Mff3))
            {
                Ui.Run(() =>
                {
                    Form1 form = StartConnected3();
                    // A GUID in the name keeps runs from writing the same file.
                    string file = Path.Combine(Path.GetTempPath(), "mff3-save-" + Guid.NewGuid().ToString("N") + ".mff");
                    Call(form, "FileWriteMff", file);
                    // The written file must match unit3.mff line for line, apart from the
                    // HF92B0202 lines, which the saved file does not hold.
                    Assert.Equal(File.ReadAllLines(Mff3).Where(l => !l.StartsWith("HF92B0202")), File.ReadAllLines(file));

                    ConnectTests.Menu(form, "DisconnectMenuItem").PerformClick();
                    Assert.True(Ui.WaitFor(() => ConnectTests.Status(form).Contains("Disconnected")));
                    // Reopened after disconnecting, the file must rebuild its version, its
                    // settings and its plot traces.
                    Call(form, "LoadFileAll", file);
                    Assert.Equal(3, Form1.MffVersion);
                    Assert.Equal("5000", Settings(form, "Max Speed")[1, 0].Value);
                    Assert.Equal(3, Form1.GetPlotVarTraceItem(1, 2).NumPoints);
                    File.Delete(file);
                    form.Close();
                });
            }
        }

        /// <summary>Runs the body with GalroRel showing stubs/unit/unit3.mff opened as a file, not connected.</summary>
        internal static void WithFile(Action<Form1> body, string file = null)
        {
            Ui.Run(() =>
            {
                Ui.WhenOpen<ConnectForm>(c => c.DialogResult = DialogResult.Cancel);
                var form = new Form1();
                form.Show();
                // Waits for the cancelled connect dialog to close, so loading does not overlap
                // with it.
                Assert.True(Ui.WaitFor(() => !Ui.OpenForms.OfType<ConnectForm>().Any()));
                Call(form, "LoadFileAll", file ?? Mff3);
                Assert.Equal(3, Form1.MffVersion);
                body(form);
                // Imports are edits: closing offers to save them; NO drops them.
                Ui.WhenOpen<Dialog3Button>(d => d.button2.PerformClick());
                form.Close();
            });
        }

        /// <summary>A copy of unit3.mff with one line replaced; the caller deletes it.</summary>
        internal static string Mff3With(string line, string with)
        {
            string file = Path.Combine(Path.GetTempPath(), "mff3-" + Guid.NewGuid().ToString("N") + ".mff");
            File.WriteAllLines(file, File.ReadAllLines(Mff3).Select(l => l == line ? with : l));
            return file;
        }

        [Fact]
        public void SettingsLineFromALaterRowFillsThoseRows()
        {
            // Splits the four names over two lines, the second starting at row 3, so the third row
            // must still read Pump Mode.
            string file = Mff3With("HF92B0106;1,1;1;S1,S2,S3,S4;", "HF92B0106;1,1;1;S1,S2;\nHF92B0106;1,1;3;S3,S4;");
            WithFile(form => Assert.Equal("Pump Mode", Settings(form, "Max Speed")[0, 2].Value), file);
            File.Delete(file);
        }

        static string[] Lines(string csv)
        {
            // Splits on newline only; the exports end with one, so the last element is empty.
            return csv.Split('\n');
        }

        [Fact]
        public void ExportAndImportCsvOfSettingsTableAndPlot()
        {
            WithFile(form =>
            {
                using (var boxes = new MessageBoxes())
                {
                    SelectTab(form, "SETUP", "Pump");
                    Assert.True(ConnectTests.Menu(form, "ExportMenuItem").Enabled);
                    // Exports settings 1 to 4 for the selected tab path, changes Idle Speed from
                    // 800 to 1200 in the CSV text and imports the result.
                    string settings = (string)Call(form, "GetSettingsExport", new[] { 1, 2, 3, 4 }, form.GetTabSelectList());
                    Call(form, "ImportSettings", new object[] { Lines(settings.Replace(",Idle Speed,,,800,", ",Idle Speed,,,1200,")) });
                    Assert.Equal("1200", Settings(form, "Max Speed")[1, 1].Value);

                    SelectTab(form, "MAP");
                    string table = (string)Call(form, "GetTableExport", 1, form.GetTabSelectList());
                    // Changes the row-axis value 50 to 55 and its first cell 2.00 to 2.50, which
                    // are held as raw points 55 and 250.
                    Call(form, "ImportTable", new object[] { Lines(table.Replace(",50,,2.00,", ",55,,2.50,")) });
                    Assert.Equal(new[] { 55, 250 }, new[] { Form1.GetTableDataPt(1, -1, 2), Form1.GetTableDataPt(1, 1, 2) });

                    SelectTab(form, "CURVE");
                    var plot = All(form).OfType<Form1.cPlotScreen>().Single();
                    string curve = (string)Call(form, "GetPlotExport", plot, 1, form.GetTabSelectList());
                    // Removes the 7000,80 point from the Base trace, so both the plot variable and
                    // the plot shown keep 3 points.
                    Call(form, "ImportPlot", new object[] { Lines(curve.Replace(",,7000,80\n", "")) });
                    Assert.Equal(3, Form1.GetPlotVarTraceItem(1, 1).NumPoints);
                    Assert.Equal(3, plot.PlotData.TraceData[0].NumPoints);
                    // Each of the three imports shows one box with this text.
                    Assert.Equal(3, boxes.Texts.Count(t => t == "Import successful"));
                }
            });
        }

        [Fact]
        public void ImportOutOfRangeWarnsAndCancelLeavesTheScreen()
        {
            WithFile(form =>
            {
                SelectTab(form, "MAP");
                string table = (string)Call(form, "GetTableExport", 1, form.GetTabSelectList());
                string warning = "";
                Ui.WhenOpen<Dialog2Button>(d => { warning = d.Text; d.button2.PerformClick(); });
                // Raising a cell to 99.00 brings up the range warning; button 2 cancels it, so the
                // cell stays 2.00.
                Call(form, "ImportTable", new object[] { Lines(table.Replace(",2.00,", ",99.00,")) });
                Assert.Equal("File Import Warning", warning);
                var view = All(form).OfType<Form1.cTableScreen>().Single().TableView.View;
                Assert.Equal("2.00", view[0, 1].Value);
            });
        }

        [Fact]
        public void PlotLoadsATraceFromAnExportedOrPlainCsvFile()
        {
            WithFile(form =>
            {
                SelectTab(form, "CURVE");
                var plot = All(form).OfType<Form1.cPlotScreen>().Single();
                // The last trace row is the placeholder for loading a trace from a file.
                int row = plot.PlotData.TraceCount - 1;
                Assert.Equal("Load trace from file", plot.PlotData.DataName[row]);
                string dir = Path.Combine(Path.GetTempPath(), "mff3-trace-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                string exported = Path.Combine(dir, "Exported.csv"), plain = Path.Combine(dir, "Plain.csv");
                File.WriteAllText(exported, (string)Call(form, "GetPlotExport", plot, 1, form.GetTabSelectList()));
                // The plain file holds only x,y pairs; the exported file also carries its header
                // lines and trace names.
                File.WriteAllText(plain, "2000,25\n6000,75\n");
                var load = typeof(Form1.cPlotScreen).GetMethod("LoadFileTrace", BindingFlags.NonPublic | BindingFlags.Instance);
                load.Invoke(plot, new object[] { row, exported });
                load.Invoke(plot, new object[] { row + 1, plain });
                Func<int, string> points = t => string.Join(" ", Enumerable.Range(0, plot.PlotData.TraceData[t].NumPoints)
                    .Select(n => plot.PlotData.TraceData[t].GetX(n) + "," + plot.PlotData.TraceData[t].GetY(n)));
                Assert.Equal("Exported", plot.PlotData.DataName[row]);
                // Both files show x divided by 100, so 1000,20 becomes 10,20 and 6000,75 becomes
                // 60,75. The exported file gives only its first trace, named after the file, and a
                // new placeholder row follows.
                Assert.Equal("10,20 30,40 50,60 70,80", points(row));
                Assert.Equal("20,25 60,75", points(row + 1));
                Assert.Equal("Load trace from file", plot.PlotData.DataName[row + 2]);
                Directory.Delete(dir, true);
            });
        }

        [Fact]
        public void EnableEquationsAndTextListsFollowTheSettings()
        {
            WithFile(form =>
            {
                // Setting 1 at 3000 turns text 2 off; at 5000 the text references expand. Setting
                // 3 at 2 turns enable 2 on.
                Call(form, "SetDataValue", 1, 3000);
                Assert.False(Form1.GetTextActive(2));
                Call(form, "SetDataValue", 1, 5000);
                Assert.Equal("Manual,Auto,Boost", Form1.ExpandAll("@T1,@T2"));
                Assert.False(Form1.GetEnableActive(2));
                Call(form, "SetDataValue", 3, 2);
                Assert.True(Form1.GetEnableActive(2));
                Assert.Equal("Alarm at 95.0", Form1.GetTextList(3));
                // Setting 7 changes the number inside text list 3 from 95.0 to 100.0.
                Call(form, "SetDataValue", 7, 1000);
                Assert.Equal("Alarm at 100.0", Form1.GetTextList(3));
            });
        }

        [Fact]
        public void PlotOperandWithoutTraceGivesNoPoints()
        {
            // A plot operand whose plot has no trace must yield no points rather than fail.
            WithFile(form => Assert.Equal(0, Form1.CalcVarMath("P1").XyCount));
        }

        [Fact]
        public void LimitsNarrowTheirUnit()
        {
            WithFile(form =>
            {
                // The same unit reads 1000..6000 in one case and 0..9000 in the other.
                Assert.Equal(new[] { 1000, 6000, 0, 9000 }, new[] { Form1.GetUnitsMin(1, 1), Form1.GetUnitsMax(1, 1), Form1.GetUnitsMin(1, 0), Form1.GetUnitsMax(1, 0) });
                Assert.Equal(4, Form1.GetUnitsByteCnt(0, 2));
                Assert.Equal(7000L, Form1.HexToSigned("1B58", 0, 1));
            });
        }

        [Fact]
        public void LimitSlotPastTheListIsRefused()
        {
            WithFile(form =>
            {
                using (var boxes = new MessageBoxes())
                {
                    // Limit slot 100 lies past the limit list, so the line is refused with a
                    // message box.
                    Call(form, "Gui3Limits", "HF92B010E;L100;U1;1000,6000,0");
                    Assert.Equal(new[] { "Exeeded Max_Limits_List" }, boxes.Texts);
                }
            });
        }

        [Fact]
        public void CsvLayoutsOfSettingsTableAndPlot()
        {
            WithFile(form =>
            {
                SelectTab(form, "SETUP", "Limits");
                // Settings 5, 7 and 6 come out in the order given, and setting 7's name stays the
                // unexpanded @T3 reference.
                Assert.Equal(new[] { "Setting", ",SETUP:  Limits", "Units", ",Metric", "Data", ",Max Pressure,,,350,,KPA", ",@T3,,,95.0,,DEGC", ",Reset Hours,,,0,,STATE", "Notes", "" },
                    Lines((string)Call(form, "GetSettingsExport", new[] { 5, 7, 6 }, form.GetTabSelectList())));
                SelectTab(form, "MAP");
                // Table rows are listed top row first: 100, then 50, then 0.
                Assert.Equal(new[] { "Table", ",MAP", "Units", ",Metric", "Axis", ",VALVE,,PUMP SPEED", ",%,,RPM", "Data", ",,,1000,2000,3000,4000", "",
                    ",100,,3.00,3.20,3.40,3.60", ",50,,2.00,2.20,2.40,2.60", ",0,,1.00,1.20,1.40,1.60", "Notes", "" },
                    Lines((string)Call(form, "GetTableExport", 1, form.GetTabSelectList())));
                SelectTab(form, "CURVE");
                var plot = All(form).OfType<Form1.cPlotScreen>().Single();
                // Each trace is a name line followed by its x,y points, in the trace's order.
                Assert.Equal(new[] { "Plot", ",CURVE", "Units", ",Metric", "Axis", ",VALVE,,PUMP SPEED", ",%,,RPM", "Data",
                    ",Base", ",,1000,20", ",,3000,40", ",,5000,60", ",,7000,80", ",Cold Start", ",,1000,30", ",,4000,50", ",,8000,70", "Notes", "" },
                    Lines((string)Call(form, "GetPlotExport", plot, 1, form.GetTabSelectList())));
            });
        }
}
}
