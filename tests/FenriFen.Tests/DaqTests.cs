/*
 * Exercises the DAQ and terminal windows against a UnitLink's port, and the recording viewer
 * against files in a per-process temp folder. The static constructor puts a shell script named
 * wgnuplot.exe first on PATH, so plotting runs gnuplot and writes a PNG into that folder.
 * WithSwitch writes the enabling file beside the program for one body and always deletes it. Stop
 * closes a window, disconnects and waits for the status before closing the main form. Idat and
 * cinfo files are copied or written into the folder before a viewer opens them.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FenriFen.Tests
{
    /// <summary>The DAQ and Term windows that EnableDAQ.ixmetor shows, with View Records and Plot Options.</summary>
    public class DaqTests
    {
        /// <summary>
        /// The process id in the name keeps runs in separate processes from sharing one folder.
        /// </summary>
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "daqtests" + System.Diagnostics.Process.GetCurrentProcess().Id);
        /// <summary>
        /// plot.dat and plot.cmd are read back from here by IdatWordsBecomePlotLines.
        /// </summary>
        static readonly string MsdView = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "MsdView");

        /// <summary>
        /// Plot starts wgnuplot.exe from PATH: here Debian's gnuplot, drawing into plot.png instead of a window.
        /// Plot writes into Documents\MsdView, which the user has.
        /// </summary>
        static DaqTests()
        {
            Directory.CreateDirectory(Dir);
            Directory.CreateDirectory(MsdView);
            string exe = Path.Combine(Dir, "wgnuplot.exe");
            // The script sets a PNG terminal and output file before the caller's arguments and
            // gives gnuplot no input, so it exits instead of waiting.
            File.WriteAllText(exe, "#!/bin/sh\nexec gnuplot -e \"set terminal png; set output '" + Dir + "/plot.png'\" \"$@\" </dev/null\n");
            new Mono.Unix.UnixFileInfo(exe).FileAccessPermissions = (Mono.Unix.FileAccessPermissions)0x1ed;
            // Prepending puts the script ahead of any other wgnuplot on PATH; the colon separator
            // is the Unix form.
            Environment.SetEnvironmentVariable("PATH", Dir + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>Runs the body with the switch file beside the program, as the README makes it.</summary>
        static void WithSwitch(Action body)
        {
            string path = Path.Combine(Application.StartupPath, "EnableDAQ.ixmetor");
            File.WriteAllText(path, "GalroRel - This line enables our Data Acquisition\n");
            // The finally clause removes the file even when the body fails, so later tests never
            // find it left over.
            try { Ui.Run(body); }
            finally { File.Delete(path); }
        }

        /// <summary>
        /// Reads the first RichTextBox placed directly on the window, where both windows show their
        /// message log.
        /// </summary>
        static string Log(Form f) => f.Controls.OfType<RichTextBox>().First().Text;

        /// <summary>
        /// Finds a button by Name anywhere in the window's control tree; it throws if there is
        /// none.
        /// </summary>
        static Button Button(Form f, string name) => StartTests.Descendants(f).OfType<Button>().First(b => b.Name == name);

        static void Stop(Form1 form, Form window)
        {
            window.Close();
            ConnectTests.Menu(form, "DisconnectMenuItem").PerformClick();
            // Waiting for the Disconnected status lets the link close before the form and the
            // UnitLink are disposed.
            Assert.True(Ui.WaitFor(() => ConnectTests.Status(form).Contains("Disconnected")));
            form.Close();
        }

        [Fact]
        public void TermSendsALineAndShowsTheUnitsAnswer()
        {
            using (var unit = new UnitLink())
            {
                WithSwitch(() =>
                {
                    Form1 form = ConnectTests.StartConnected(unit.Port);
                    ConnectTests.Menu(form, "mSDTermToolStripMenuItem").PerformClick();
                    TermForm term = Form1.msdterm;
                    term.Controls.OfType<TextBox>().First().Text = "HF92B0201;0;02;";
                    Button(term, "btnSend").PerformClick();
                    // The reply must show up in the log; the log text is passed as the failure
                    // message.
                    Assert.True(Ui.WaitFor(() => Log(term).Contains("HF92B0202;0;4471,Engine Monitor,000123,")), Log(term));
                    Stop(form, term);
                });
            }
        }

        [Fact]
        public void DaqWindowShowsTheUnitsMajor5Messages()
        {
            using (var unit = new UnitLink())
            {
                WithSwitch(() =>
                {
                    Form1 form = ConnectTests.StartConnected(unit.Port);
                    // With the enabling file present, the DAQ item must be available.
                    Assert.True(ConnectTests.Menu(form, "dAQToolStripMenuItem").Available);
                    ConnectTests.Menu(form, "dAQToolStripMenuItem").PerformClick();
                    // The unit lists its recordings; the list window is closed as it opens.
                    Ui.WhenOpen<RecordingForm>(r => r.Close());
                    ConnectTests.Menu(form, "RecToolStripMenuItem").PerformClick();
                    // Waits for the closing message, then checks that the log starts with the
                    // first message and holds the second on a later line.
                    Assert.True(Ui.WaitFor(() => Log(Form1.daqform).Contains("HF92B050B;00")), Log(Form1.daqform));
                    Assert.StartsWith("HF92B0512;0;", Log(Form1.daqform));
                    Assert.Contains("\nHF92B0513;0;", Log(Form1.daqform));
                    Stop(form, Form1.daqform);
                });
            }
        }

        [Fact]
        public void ViewRecordsAutoSetPlotsInGnuplotAndPlotOptionsOpen()
        {
            string png = Path.Combine(Dir, "plot.png");
            // Deleting an old PNG makes the later wait prove that this run drew the plot.
            File.Delete(png);
            foreach (string f in new[] { "sample.idat", "sample.cinfo" })
            {
                File.Copy(Path.Combine(UnitLink.Root, "samples", f), Path.Combine(Dir, f), true);
            }
            // alone.idat has no .cinfo beside it, so loading it raises the Msg019 error checked
            // below, while sample.idat finds sample.cinfo by name.
            File.Copy(Path.Combine(Dir, "sample.idat"), Path.Combine(Dir, "alone.idat"), true);
            WithSwitch(() =>
            {
                // Cancelling the connect dialog starts the main window offline.
                Ui.WhenOpen<ConnectForm>(c => c.DialogResult = DialogResult.Cancel);
                Form1.daqform = null; // as in a new program: an earlier test's DAQ window may still be held
                var form = new Form1();
                form.Show();
                ConnectTests.Menu(form, "dAQToolStripMenuItem").PerformClick();
                DAQForm daq = Form1.daqform;
                string error = null, notes = null;
                float ymin = 0;
                // View Records opens the viewer modally, so its checks run in this handler and
                // keep their results in locals for after the click returns.
                Ui.WhenOpen<OldRecForm>(rec =>
                {
                    rec.LoadChannels(Path.Combine(Dir, "alone.idat"));
                    // Takes the text of the visible error window that the failed load left open.
                    error = Log(Ui.OpenForms.OfType<Form1.ErrorForm>().First(f => f.Visible));
                    rec.LoadChannels(Path.Combine(Dir, "sample.idat"));
                    Button(rec, "buAutoSet").PerformClick();
                    // Auto Set saved the .cinfo: loaded again, it gives the same limits and notes.
                    rec.LoadChannels(Path.Combine(Dir, "sample.idat"));
                    ymin = rec.GetYMin();
                    notes = StartTests.Descendants(rec).OfType<TextBoxBase>().First(t => t.Name == "txtNotes").Text;
                    // Cancel ends the modal viewer and returns control to the click.
                    rec.DialogResult = DialogResult.Cancel;
                });
                Button(daq, "btnViewRecords").PerformClick();
                Assert.Contains("Msg019.  Could not find file", error);
                // The first band, at offset 0, spans 0 to 0.9.
                Assert.Equal(-0.5f, ymin);
                Assert.Equal("Sample launch recording", notes);
                // gnuplot runs as a separate process, so the test waits for a PNG that is not
                // empty.
                Assert.True(Ui.WaitFor(() => File.Exists(png) && new FileInfo(png).Length > 0));

                bool options = false;
                // Plot Options must open its dialog; cancelling it lets the click return.
                Ui.WhenOpen<PlotForm>(p => { options = true; p.DialogResult = DialogResult.Cancel; });
                Button(daq, "btnPlotOptions").PerformClick();
                Assert.True(options);
                daq.Close();
                form.Close();
            });
        }

        [Fact]
        public void YMaxOutsideZeroToHundredLoads()
        {
            // Only the .cinfo is written. The number before the notes line, 150, lies outside
            // 0..100 and must still be read back as Y max.
            File.WriteAllText(Path.Combine(Dir, "wide.cinfo"), "1\n16;Engine RPM;True;1;0;False\n50\n-200\n150\nwide\n");
            float ymax = 0;
            Ui.Run(() =>
            {
                var rec = new OldRecForm();
                rec.Show();
                rec.LoadChannels(Path.Combine(Dir, "wide.idat"));
                ymax = rec.GetYMax();
                rec.Close();
            });
            Assert.Equal(150f, ymax);
        }

        /// <summary>
        /// Analog words give the channel's column and scaled value, digital words one line per channel bit,
        /// tick words move the time within a scan (wrapping at 65.536 ms), and times count from the trigger.
        /// </summary>
        [Fact]
        public void IdatWordsBecomePlotLines()
        {
            string idat = Path.Combine(Dir, "rules.idat");
            // Three channels: bit channels 0 and 1 with height 0.9 at offsets 0 and 1, and channel
            // 16 scaled by 0.01 at offset 2, followed by the limits and the notes line.
            File.WriteAllText(Path.Combine(Dir, "rules.cinfo"),
                "3\n0;Brake;True;0.9;0;False\n1;Launch;True;0.9;1;False\n16;Engine RPM;True;0.01;2;False\n50\n-1\n5\nrules\n");
            // ch16 100; bits 01; tick 1 ms; bits 10; ch16 104 (next scan); trigger; ch17 (no row); tick 70 ms; bits 11
            File.WriteAllText(idat, "4064\n8001\nC064\n8002\n4068\nFFFF\n4464\nDB58\n8003\n");
            Ui.Run(() =>
            {
                var rec = new OldRecForm();
                rec.Show();
                rec.LoadChannels(idat);
                Button(rec, "plot").PerformClick();
                rec.Close();
            });
            // Each plot.dat line becomes: time rounded to 6 places, field count, and last field
            // without quotes. Adding 0 turns a -0 time into 0.
            var lines = File.ReadAllLines(Path.Combine(MsdView, "plot.dat")).Select(l => l.Split(' '))
                .Select(f => (Math.Round(double.Parse(f[0]), 6) + 0) + " " + f.Length + " " + f.Last().Trim('"'));
            // Worked values: RPM 100 gives 100*0.01+2 = 3 and 104 gives 3.04. Bits 01 give Brake
            // 0.9 and Launch its offset 1, and bits 10 give 0 and 1.9. The 70 ms tick wraps to
            // 70-65.536 = 4.464 ms. The field count places channel 16 in column 18 and bits 0 and
            // 1 in columns 2 and 3.
            Assert.Equal(new[]
            {
                "-0.0005 18 3", "-0.0005 2 0.9", "-0.0005 3 1",
                "0.0005 2 0", "0.0005 3 1.9",
                "0 18 3.04",
                "0.004464 2 0.9", "0.004464 3 1.9",
            }, lines);
            // The trigger time is drawn as a constant line added to the plot command file.
            Assert.Contains("replot const,t title 'Trigger'", File.ReadAllText(Path.Combine(MsdView, "plot.cmd")));
        }
    }
}
