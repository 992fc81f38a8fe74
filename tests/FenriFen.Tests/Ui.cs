using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

// Every test drives one GalroRel main window at a time, as the program runs one.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace FenriFen.Tests
{
    /// <summary>Runs test code on an STA thread with a WinForms message loop, as the program does.</summary>
    static class Ui
    {
        /// <summary>
        /// The program finds its images, help and helper programs beside its exe (Application.StartupPath),
        /// which under the test runner is the test host's folder: link the program's folder entries there.
        /// </summary>
        static Ui()
        {
            string from = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string name in new[] { "images", "SendTo.exe" })
            {
                var link = new Mono.Unix.UnixSymbolicLinkInfo(Path.Combine(Application.StartupPath, name));
                if (link.Exists && link.IsSymbolicLink)
                {
                    link.Delete();
                }
                if (!link.Exists)
                {
                    link.CreateSymbolicLinkTo(Path.Combine(from, name));
                }
            }
        }

        public static void Run(Action body)
        {
            Exception error = null;
            earlier = Application.OpenForms.Cast<Form>().ToList();
            var t = new Thread(() =>
            {
                // Under Mono a timer started on a thread with no message queue yet goes to whichever thread
                // makes a window next: the test thread gets its queue before the test starts its timers.
                Application.DoEvents();
                try { body(); }
                catch (Exception e) { error = e; }
                // A failed test leaves its main window open with the program's serial threads running
                // against the next test's unit: it is closed here, without the unsaved-edits prompt.
                Form1.EditDirty = Form1.NotesEditDirty = false;
                foreach (Form1 f in OpenForms.OfType<Form1>())
                {
                    try { f.Close(); }
                    catch { }
                }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            if (!t.Join(TimeSpan.FromSeconds(120)))
            {
                // The test's windows (a dialog it waits in, too) are closed on its own thread, so the
                // hung test does not hold the next one up.
                foreach (Form f in OpenForms)
                {
                    try { f.BeginInvoke(new Action(f.Close)); }
                    catch { }
                }
                throw new TimeoutException("UI test did not finish");
            }
            if (error != null)
            {
                throw new Exception("UI test failed: " + error, error);
            }
        }

        /// <summary>
        /// A main window that has decoded the stand-in's .mff (or these lines) as a connect does, with no link;
        /// no data request is left from it for the next connect.
        /// </summary>
        public static Form1 Decoded(string[] lines = null)
        {
            WhenOpen<ConnectForm>(c => c.DialogResult = DialogResult.Cancel);
            var form = new Form1();
            form.Show();
            var hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            typeof(Form1).GetMethod("RemoveScreens", hidden).Invoke(form, null);
            Form1.DisplaySource = Form1.GuiSource.LiveGuiList;
            Form1.LiveConnectState = Form1.ConnectState.LoadingGui;
            foreach (string line in lines ?? File.ReadAllLines(Path.Combine(UnitLink.Root, "stubs/unit/unit.mff")))
            {
                if (line.Contains("0204;"))
                {
                    Form1.LiveConnectState = Form1.ConnectState.LoadingData;
                }
                Decode(form, line);
            }
            Form1.LiveConnectState = Form1.ConnectState.None;
            Form1.XferToPc = false;
            return form;
        }

        /// <summary>Decodes one line as if the unit had sent it.</summary>
        public static void Decode(Form1 form, string line)
        {
            typeof(Form1).GetMethod("DecodePgn", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(form, new object[] { line, true });
        }

        /// <summary>Answers the next file dialog with the path, or with null takes the name it proposes.</summary>
        public static void PickFile(string path)
        {
            WhenOpen("DialogForm", f =>
            {
                if (path != null)
                {
                    f.Controls.OfType<ComboBox>().First(c => c.TabIndex == 1).Text = path;
                }
                ((Button)f.AcceptButton).PerformClick();
            });
        }

        /// <summary>Pumps messages until the condition holds or the time runs out.</summary>
        public static bool WaitFor(Func<bool> cond, int ms = 10000)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            while (!cond() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return cond();
        }

        /// <summary>The forms open when this test started: a test that failed can leave its windows open.</summary>
        static System.Collections.Generic.List<Form> earlier = new System.Collections.Generic.List<Form>();

        /// <summary>The open forms of this test.</summary>
        public static System.Collections.Generic.List<Form> OpenForms
        {
            get { return Application.OpenForms.Cast<Form>().Except(earlier).ToList(); }
        }

        /// <summary>
        /// Calls the action once a form of type T is open (also inside a modal loop), on the form's own
        /// thread: the program shows some dialogs from its send thread.
        /// </summary>
        public static void WhenOpen<T>(Action<T> action) where T : Form
        {
            WhenOpen(f => f is T, f => action((T)f));
        }

        /// <summary>Calls the action once a form whose type has this name is open (forms Mono keeps internal).</summary>
        public static void WhenOpen(string typeName, Action<Form> action)
        {
            WhenOpen(f => f.GetType().Name == typeName, action);
        }

        static void WhenOpen(Func<Form, bool> match, Action<Form> action)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form f = OpenForms.FirstOrDefault(x => x.Visible && match(x));
                if (f != null)
                {
                    timer.Stop();
                    timer.Dispose();
                    f.BeginInvoke(action, f);
                }
            };
            timer.Start();
        }
    }
}
