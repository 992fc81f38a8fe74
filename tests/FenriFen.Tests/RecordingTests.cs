/*
 * Drives recording downloads from a connected unit and the file-properties dialogs through the
 * main window, reaching Form1's private fields and methods by reflection. Dir gives the folder a
 * download is expected in: the user's documents, fixed application folders, the part number, then
 * today's date, so a check must run on the day the files were written. Offline and ConnectTo start
 * the window without or with a unit. Props fills a FilePropForm with fixed values, and Trailer is
 * the text those values must leave at the end of each downloaded file. Dialogs are answered by
 * handlers registered with Ui.WhenOpen before the action that opens them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace FenriFen.Tests
{
    public class RecordingTests
    {
        /// <summary>
        /// Root of every download folder checked here; the rule test also deletes its own folder
        /// under it.
        /// </summary>
        static readonly string Home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>
        /// For example, pn "4471" gives Home, then the two application folders, then 4471, then
        /// today's date written as yyyy-MM-dd.
        /// </summary>
        static string Dir(string pn)
        {
            return Path.Combine(Home, "IXMETOR", "IXMETOR ReView", pn, DateTime.Now.ToString("yyyy-MM-dd"));
        }

        /// <summary>
        /// GetField returns null for a name Form1 lacks, so a misspelled field fails here with a
        /// NullReferenceException.
        /// </summary>
        static object Get(Form1 form, string field)
        {
            return typeof(Form1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        static void Set(Form1 form, string field, object value)
        {
            // Writes the private field directly, so no code in Form1 runs when the value changes.
            typeof(Form1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, value);
        }

        static void Call(Form1 form, string method, params object[] args)
        {
            // Exceptions thrown by the called method arrive wrapped in a
            // TargetInvocationException.
            typeof(Form1).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        /// <summary>GalroRel started with the connect dialog cancelled.</summary>
        static Form1 Offline()
        {
            // Registered before the window is built, because starting it opens the connect dialog.
            Ui.WhenOpen<ConnectForm>(c => c.DialogResult = DialogResult.Cancel);
            var form = new Form1();
            form.Show();
            return form;
        }

        /// <summary>Starts GalroRel connected to the test unit on this port.</summary>
        static Form1 ConnectTo(string port)
        {
            // As the program starts: a GUI load decoded by an earlier test leaves this set.
            Form1.DisplaySource = Form1.GuiSource.None;
            return ConnectTests.StartConnected(port);
        }

        /// <summary>
        /// Sets every field the trailer holds and returns p, so a caller can go on to set
        /// ApplyToAll.
        /// </summary>
        static FilePropForm Props(FilePropForm p, string notes)
        {
            p.SetDateTime("2024-06-01");
            p.cmbLocation.Text = "Strip 2";
            p.SetElapsedTime60ft("1.1");
            p.SetElapsedTime330ft("2.2");
            p.SetElapsedTime8mi("3.3");
            p.SetElapsedTime1000ft("4.4");
            p.SetElapsedTime4mi("5.5");
            p.SetSpeed("180");
            p.SetTemp("20");
            p.SetHumidity("40");
            p.SetNotes(notes);
            return p;
        }

        /// <summary>
        /// The first line holds date, location, 60 ft time, temperature, humidity and the notes'
        /// first line. The notes' second line follows, then the 330 ft, 8 mi, 1000 ft and 4 mi
        /// times and the speed, and the text ends with a NUL.
        /// </summary>
        const string Trailer = "2024-06-01,Strip 2,1.1,20,40,run\nlaunch,2.2,3.3,4.4,5.5,180\0";

        [Fact]
        public void RecordingsDownloadWithPropertiesThenOneIsDeletedFromTheUnit()
        {
            using (var unit = new UnitLink())
            {
                Ui.Run(() =>
                {
                    Form1 form = ConnectTo(unit.Port);
                    var names = new List<string>();
                    // Runs on the recording dialog's own thread. It records every listed name,
                    // then ticks column 3 of the first row, which must leave only names[1] in the
                    // second listing.
                    Ui.WhenOpen<RecordingForm>(r => r.Invoke((Action)(() =>
                    {
                        var grid = r.Controls.OfType<DataGridView>().Single();
                        names.AddRange(grid.Rows.Cast<DataGridViewRow>().Select(row => (string)row.Cells[0].Value));
                        // Ticks column 3 of the first recording.
                        grid.Rows[0].Cells[3].Value = true;
                        r.DialogResult = DialogResult.OK;
                    })));
                    Ui.WhenOpen<FilePropForm>(p =>
                    {
                        // ApplyToAll lets this one properties dialog serve both recordings.
                        Props(p, "run\nlaunch").ApplyToAll = true;
                        p.DialogResult = DialogResult.OK;
                    });
                    // Any yes/no prompt raised during the transfer is answered Yes.
                    Ui.WhenOpen<YesNoForm>(y => y.DialogResult = DialogResult.Yes);
                    ConnectTests.Menu(form, "RecToolStripMenuItem").PerformClick();

                    // Waits up to 60 s for both names, for the second recording's .dqi file, and
                    // for xfer_file_idx back at -1.
                    Assert.True(Ui.WaitFor(() => names.Count == 2 && File.Exists(Path.Combine(Dir("4471"), names[1].Replace(".daq", ".dqi")))
                                                 && (int)Get(form, "xfer_file_idx") == -1, 60000));
                    foreach (string name in names)
                    {
                        byte[] b = File.ReadAllBytes(Path.Combine(Dir("4471"), name.Replace(".daq", ".dqi")));
                        Assert.EndsWith(Trailer, Encoding.ASCII.GetString(b));
                        // The bytes before the trailer must contain 0xFF, so each file holds
                        // recording data and not only the properties.
                        Assert.Contains((byte)0xFF, b.Take(b.Length - Trailer.Length));
                    }

                    var listed = new List<string>();
                    bool ticked = true;
                    // The second listing is read and cancelled without a download.
                    Ui.WhenOpen<RecordingForm>(r => r.Invoke((Action)(() =>
                    {
                        var grid = r.Controls.OfType<DataGridView>().Single();
                        listed.AddRange(grid.Rows.Cast<DataGridViewRow>().Select(row => (string)row.Cells[0].Value));
                        // Keeps whether row 0 of the new listing reports its transfer flag; the
                        // test expects false.
                        ticked = r.Transfer(0);
                        r.DialogResult = DialogResult.Cancel;
                    })));
                    ConnectTests.Menu(form, "RecToolStripMenuItem").PerformClick();
                    Assert.True(Ui.WaitFor(() => listed.Count > 0, 20000));
                    Assert.Equal(new[] { names[1] }, listed);
                    Assert.False(ticked);

                    // The unit is disconnected and the status confirmed before the window closes.
                    ConnectTests.Menu(form, "DisconnectMenuItem").PerformClick();
                    Assert.True(Ui.WaitFor(() => ConnectTests.Status(form).Contains("Disconnected")));
                    form.Close();
                });
            }
        }

        [Fact]
        public void DownloadGoesUnderPartAndDateAndANameCannotLeaveThatFolder()
        {
            Ui.Run(() =>
            {
                Form1 form = Offline();
                string pn = Form1.MffPartNumber;
                // Downloads go to a throwaway part folder named "rule", which is removed at the
                // end; the real part number is put back before the asserts.
                Form1.MffPartNumber = "rule";
                var list = (List<Recording>)Get(form, "recording_list");
                // Recordings are put straight into the private list with Xfer set, with no unit
                // listing them.
                list.Add(new Recording("in_place.daq", 1) { Xfer = true });
                // This name climbs two folders up out of the download folder.
                list.Add(new Recording("..\\..\\escaped.daq", 1) { Xfer = true });
                for (int i = 0; i < 2; i++)
                {
                    // Each pass selects one recording and calls XferFile, then closes the progress
                    // form that call leaves open.
                    Set(form, "xfer_file_idx", i);
                    Call(form, "XferFile");
                    ((Form)Get(form, "xfer_file_form")).Close();
                }
                ((FileStream)Get(form, "xfer_file_fs")).Close();
                Form1.MffPartNumber = pn;

                Assert.True(File.Exists(Path.Combine(Dir("rule"), "in_place.dqi")));
                // No file may appear two levels above the download folder.
                Assert.False(File.Exists(Path.Combine(Dir("rule"), "..", "..", "escaped.dqi")));
                // The rejected name must be reported in the text of the error window.
                string errors = Ui.OpenForms.OfType<Form1.ErrorForm>().Single().Controls.OfType<RichTextBox>().Single().Text;
                Assert.Contains("Invalid recording name: ..\\..\\escaped.daq", errors);
                Directory.Delete(Path.Combine(Home, "IXMETOR", "IXMETOR ReView", "rule"), true);
                form.Close();
            });
        }

        [Fact]
        public void PropertiesSavedToFilepropIniAreOfferedAgainWithTodaysDate()
        {
            Ui.Run(() =>
            {
                Form1 form = Offline();
                // This form is never shown; Props fills it and it stands for the dialog the user
                // filled in.
                FilePropForm saved = Props(new FilePropForm(), "line one\nline two");
                saved.ApplyToAll = true;
                // SaveFilePropINI is given the form both through this field and as its argument.
                Set(form, "xfer_file_prop", saved);
                Call(form, "SaveFilePropINI", saved);
                var offered = new FilePropForm();
                Call(form, "LoadFilePropINI", offered);

                // The date is not restored from the file; today's short date is offered instead.
                Assert.Equal(DateTime.Now.ToShortDateString(), offered.GetDateTime());
                Func<FilePropForm, string[]> fields = p => new[] { p.GetLocationStr(), p.GetElapsedTime60ft(), p.GetElapsedTime330ft(),
                    p.GetElapsedTime8mi(), p.GetElapsedTime1000ft(), p.GetElapsedTime4mi(), p.GetSpeed(), p.GetTemp(), p.GetHumidity(), p.GetNotes() };
                // Every other field must come back unchanged, including the two-line notes.
                Assert.Equal(fields(saved), fields(offered));
                Assert.True(offered.ApplyToAll);
                form.Close();
            });
        }
    }
}
