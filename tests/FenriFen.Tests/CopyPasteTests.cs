/*
 * Drives the main window's Edit copy and paste on an opened copy of an .mff file: on a settings
 * grid, on a fuel table cell and in the notes box. Engine finds the settings screen among the
 * form's descendant controls, and Select marks cells so that Copy and Paste act on exactly those
 * rows. Each test clears the edit flags before closing, so that no save prompt stops the close.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static FenriFen.Tests.MffFileTests;

namespace FenriFen.Tests
{
    public class CopyPasteTests
    {
        /// <summary>
        /// Takes the first settings screen found in a depth-first walk of the form's controls;
        /// First throws if the opened file shows none.
        /// </summary>
        static Form1.cMenuScreen Engine(Form1 form)
        {
            return form.Controls.OfType<Control>().SelectMany(StartTests.Descendants).OfType<Form1.cMenuScreen>().First();
        }

        /// <summary>
        /// Clears the old selection, then selects column 1 in each given row; a row past the grid
        /// throws.
        /// </summary>
        static void Select(DataGridView view, params int[] rows)
        {
            view.ClearSelection();
            foreach (int row in rows)
            {
                view[1, row].Selected = true;
            }
        }

        [Fact]
        public void EditCopyAndPasteBringBackCopiedSettingsAndNotesCopyAndPasteText()
        {
            string file = MffCopy("copy.mff");
            Ui.Run(() =>
            {
                Form1 form = StartOffline();
                Open(form, file);
                Form1.cMenuScreen engine = Engine(form);
                form.ActiveControl = engine.MenuView.View;
                // Waits until both menu items turn on for the focused grid before anything is
                // selected or clicked.
                Assert.True(Ui.WaitFor(() => ConnectTests.Menu(form, "copyMenuItem").Enabled && ConnectTests.Menu(form, "pasteMenuItem").Enabled));
                Select(engine.MenuView.View, 0, 1);
                ConnectTests.Menu(form, "copyMenuItem").PerformClick();
                // Both copied rows are changed after the copy, so the paste must bring back 6500
                // and 850 from the copy list instead of leaving 7000 and 900.
                Edit(engine.MenuView.View, 1, 0, "7000");
                Edit(engine.MenuView.View, 1, 1, "900");
                bool asked = false;
                // Paste asks first. The handler answers OK and records that the dialog appeared at
                // all.
                Ui.WhenOpen<PasteDialog>(d => { asked = true; d.DialogResult = DialogResult.OK; });
                ConnectTests.Menu(form, "pasteMenuItem").PerformClick();
                Assert.True(asked);
                Assert.Equal(new[] { 6500, 850 }, engine.RawData.Take(2));

                Form1.cNotesScreen notes = form.Controls.OfType<Control>().SelectMany(StartTests.Descendants).OfType<Form1.cNotesScreen>().First();
                RichTextBox box = notes.NotesBox;
                // Copies the first word with the first context item and pastes it at the end with
                // the second, so the text gains Engine after its last line.
                box.Select(0, "Engine".Length);
                notes.ContextMenu.MenuItems[0].PerformClick();
                box.Select(box.TextLength, 0);
                notes.ContextMenu.MenuItems[1].PerformClick();
                Assert.Contains("km\nEngine", box.Text);
                // Clearing both dirty flags stops the close from asking to save the edits.
                Form1.EditDirty = Form1.NotesEditDirty = false;
                form.Close();
            });
        }

        [Fact]
        public void PasteLeavesALockedViewAloneAndClampsValuesOutOfRange()
        {
            string file = MffCopy("paste.mff");
            Ui.Run(() =>
            {
                Form1 form = StartOffline();
                Open(form, file);
                // Rev Limit (6500 RPM) is copied onto a fuel table cell, whose most is 20.00 ms.
                Select(Engine(form).MenuView.View, 0);
                // Loads the copy list from the selected Rev Limit row, so the fuel cell later
                // receives 6500 and must clamp it.
                Form1.LoadCopyList();
                // Brings up the second page of the tab control that holds the FUEL TABLE tab
                // before the table is looked up.
                form.Controls.OfType<Control>().SelectMany(StartTests.Descendants).OfType<TabControl>()
                    .First(t => t.TabPages.Cast<TabPage>().Any(p => p.Text == "FUEL TABLE")).SelectedIndex = 1;
                Form1.cDataView table = Table(form);
                int asked = 0;
                Ui.WhenOpen<PasteDialog>(d => { asked++; d.DialogResult = DialogResult.OK; });

                // While locked, Paste is disabled and a direct paste neither asks nor changes the
                // cell, which keeps 6.55.
                table.Lock = true;
                form.ActiveControl = table;
                Assert.True(Ui.WaitFor(() => ConnectTests.Menu(form, "copyMenuItem").Enabled));
                Assert.False(ConnectTests.Menu(form, "pasteMenuItem").Enabled);
                Form1.PasteCopyList();
                Assert.Equal(0, asked);
                Assert.Equal("6.55", table[1, 0].Value);

                table.Lock = false;
                // Once unlocked, the paste asks once and stores the clamped 20.00 instead of 6500.
                Form1.PasteCopyList();
                Assert.Equal(1, asked);
                Assert.Equal("20.00", table[1, 0].Value);
                Form1.EditDirty = false;
                form.Close();
            });
        }
    }
}
