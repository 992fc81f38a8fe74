/*
 * Extends the grid so that cells and headers are edited only through an overlaid EditBox or
 * EditComboBox. Per-row settings choose numeric, combo or button behaviour and whether a row is
 * enabled. A double-click calls StartEdit, which places an overlay on the cell and records EditCol
 * and EditRow. When the overlay reports the end of an edit, the handler writes the text back, or
 * leaves the combo choice for the listener, and raises DataViewEvent only if the value changed;
 * button rows raise it on a content click instead. Copy and paste run through a right-click menu
 * and the form's Edit menu, and a red ball can be painted at a monitor position interpolated from
 * numeric header values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenriFen
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        public partial class cDataView : System.Windows.Forms.DataGridView
        {
            /// <summary>
            /// Raised with the column and row of a changed cell or header, a combo choice or a
            /// clicked button; -1 in one index means a header.
            /// </summary>
            public event DataViewEventHandler DataViewEvent;

            // Per-row settings; no view has more rows than the monitor list.
            public char[] EditCell = new char[MAX_MONITOR];         // 'N' numeric, 'B' button, 'C' combo
            public string[] ComboList = new string[MAX_MONITOR];
            public string[] TextListSelect = new string[MAX_MONITOR];
            /// <summary>
            /// Passed to GetDisplayEnable; a row whose setting is not enabled can be neither edited
            /// nor pasted into.
            /// </summary>
            public int[] EnableSel = new int[MAX_MONITOR];
            // Unit and limit selections are per row, per column with ConvColumn, and with ConvZero
            // [0] for the cells, [1] for the column headers (x) and [2] for the row headers (y).
            public int[] ViewUnitSel = new int[MAX_MONITOR];
            /// <summary>
            /// Together with the unit selection, gives the edit box its minimum and maximum through
            /// GetUnitsMin and GetUnitsMax.
            /// </summary>
            public int[] ViewLimitSel = new int[MAX_MONITOR];

            public bool Lock;               // no edits and no paste
            public bool RtClickOff;         // no Copy/Paste menu on a right click
            public bool HeaderReadOnly;
            public bool ConvZero;
            public bool ConvColumn;
            public cEditCombo EditComboBox;
            /// <summary>
            /// Values that BallPosition places along the column and row headers while the ball is
            /// enabled.
            /// </summary>
            public double xMonitorBin;
            public double yMonitorBin;

            private bool XyBall;
            private cEditBox EditBox;
            private ContextMenuStrip RtClickStrip;
            /// <summary>
            /// The cell under edit, set when an overlay is shown and read by its handler; -1 stands
            /// for the header.
            /// </summary>
            private int EditCol;
            private int EditRow;

            public cDataView()
            {
                // Cells are only edited through EditBox and EditComboBox; rows come from the unit.
                EditMode = DataGridViewEditMode.EditProgrammatically;
                AllowUserToAddRows = false;
                AllowUserToDeleteRows = false;

                EditBox = new cEditBox();
                EditBox.Visible = false;
                // Added as child controls of the grid, so their Bounds use the same coordinates as
                // GetCellDisplayRectangle.
                Controls.Add(EditBox);
                EditBox.EditEvent += new cEditBox.EditEventHandler(EditBox_EditEvent);

                EditComboBox = new cEditCombo();
                // DropDownList lets only the listed choices be picked.
                EditComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                EditComboBox.Visible = false;
                Controls.Add(EditComboBox);
                EditComboBox.EditEvent += new cEditCombo.EditEventHandler(EditComboBox_EditEvent);

                RtClickStrip = new ContextMenuStrip();
                RtClickStrip.Items.Add("Copy", null, new EventHandler(CopyItem_Click));
                // Paste must stay the second item: OnMouseUp enables it through Items[1].
                RtClickStrip.Items.Add("Paste", null, new EventHandler(PasteItem_Click));
            }

            public bool EnableXyBall
            {
                get { return XyBall; }
                set
                {
                    // Repaints only on a change, so OnPaint adds or removes the ball.
                    if (XyBall != value)
                    {
                        XyBall = value;
                        Invalidate();
                    }
                }
            }

            // Help tooltips are shown on the cView holding this grid, so the points include the
            // grid's own location.
            public int xHelpLocation(int col)
            {
                return Left + GetColumnDisplayRectangle(col, false).X;
            }

            public int yHelpLocation(int row)
            {
                // The tooltip point sits at the bottom edge of the row.
                return Top + GetRowDisplayRectangle(row, false).Bottom;
            }

            /// <summary>
            /// Picks the index into ViewUnitSel and ViewLimitSel. ConvColumn, which wins over
            /// ConvZero, gives the column. ConvZero gives 1 for a column header (row -1), 2 for a
            /// row header (col -1) and 0 for any cell; otherwise the row is used. For example, with
            /// ConvZero a double-click on the header of column 3 has row -1 and uses entry 1.
            /// </summary>
            private int ConvSel(int col, int row)
            {
                if (ConvColumn)
                {
                    return col;
                }
                if (ConvZero)
                {
                    if (row < 0)
                    {
                        return 1;
                    }
                    if (col < 0)
                    {
                        return 2;
                    }
                    return 0;
                }
                return row;
            }

            // Mono starts its own cell editor on a click whatever the EditMode; cells are only
            // edited through EditBox and EditComboBox.
            protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
            {
                e.Cancel = true;
            }

            protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
            {
                base.OnCellDoubleClick(e);
                // Double-click is the only path into StartEdit.
                StartEdit(e.ColumnIndex, e.RowIndex);
            }

            private void StartEdit(int col, int row)
            {
                string strText;
                // Nothing is editable while Lock is set, and the top-left corner cell, with both
                // indices -1, has no value.
                if (Lock || ((col < 0) && (row < 0)))
                {
                    return;
                }
                if ((col < 0) || (row < 0))
                {
                    // Only table headers have unit selections of their own.
                    if (HeaderReadOnly || !ConvZero)
                    {
                        return;
                    }
                    if (row < 0)
                    {
                        strText = Columns[col].HeaderText;
                    }
                    else
                    {
                        strText = Convert.ToString(Rows[row].HeaderCell.Value);
                    }
                }
                else
                {
                    // A cell follows its column's ReadOnly and its row's enable setting before the
                    // row type is looked at.
                    if (Columns[col].ReadOnly || !GetDisplayEnable(EnableSel[row]))
                    {
                        return;
                    }
                    if (EditCell[row] == 'C')
                    {
                        ShowEditCombo(col, row);
                        return;
                    }
                    // Buttons act on a click; '#' marks a disabled setting.
                    if ((EditCell[row] == 'B') || (EditCell[row] == '#'))
                    {
                        return;
                    }
                    strText = Convert.ToString(this[col, row].Value);
                }
                // Recorded here because the edit ends later in EditBox_EditEvent, which writes
                // back to these indices.
                EditCol = col;
                EditRow = row;
                int sel = ConvSel(col, row);
                EditBox.EditUnitSel = ViewUnitSel[sel];
                EditBox.EditLimitSel = ViewLimitSel[sel];
                // The unit and limit selections fix the range the edit box gets in MinData and
                // MaxData.
                EditBox.MinData = GetUnitsMin(EditBox.EditUnitSel, EditBox.EditLimitSel);
                EditBox.MaxData = GetUnitsMax(EditBox.EditUnitSel, EditBox.EditLimitSel);
                EditBox.Text = strText;
                // OrigText is what the end of the edit compares with, so a value left as it was
                // raises no event.
                EditBox.OrigText = strText;
                EditBox.TextToRaw();
                // With -1 in one index this is the header cell's rectangle, so the box covers the
                // header being edited.
                EditBox.Bounds = GetCellDisplayRectangle(col, row, false);
                EditBox.Visible = true;
                EditBox.Focus();
                // Selecting all lets typing replace the old value.
                EditBox.SelectAll();
            }

            // A pasted value goes only where a typed edit could go: not into read-only columns,
            // disabled rows, combos or buttons.
            public bool PasteTakes(int col, int row)
            {
                return !Columns[col].ReadOnly && GetDisplayEnable(EnableSel[row])
                    && (EditCell[row] != 'C') && (EditCell[row] != 'B') && (EditCell[row] != '#');
            }

            private void ShowEditCombo(int col, int row)
            {
                EditCol = col;
                EditRow = row;
                EditComboBox.Items.Clear();
                // The row's choices are one comma-separated string; the items are rebuilt each
                // time because rows carry different lists.
                EditComboBox.Items.AddRange(ComboList[row].Split(','));
                EditComboBox.OrigText = Convert.ToString(this[col, row].Value);
                // If the current value is not in the list, IndexOf gives -1 and nothing is
                // selected.
                EditComboBox.SelectedIndex = EditComboBox.Items.IndexOf(EditComboBox.OrigText);
                EditComboBox.Bounds = GetCellDisplayRectangle(col, row, false);
                EditComboBox.Visible = true;
                EditComboBox.Focus();
                // Opens the list at once, so the choices show without another click.
                EditComboBox.DroppedDown = true;
            }

            // The edit box text goes into the cell or header unchanged; the handler converts,
            // clamps and rewrites it.
            private void EditBox_EditEvent()
            {
                // The Visible check makes the handler act once per edit even if the end is
                // reported again; hiding first marks the edit as finished.
                if (EditBox.Visible)
                {
                    EditBox.Visible = false;
                    if (EditBox.Text != EditBox.OrigText)
                    {
                        // EditRow -1 means a column header and EditCol -1 a row header, as set by
                        // StartEdit.
                        if (EditRow < 0)
                        {
                            Columns[EditCol].HeaderText = EditBox.Text;
                        }
                        else if (EditCol < 0)
                        {
                            Rows[EditRow].HeaderCell.Value = EditBox.Text;
                        }
                        else
                        {
                            this[EditCol, EditRow].Value = EditBox.Text;
                        }
                        // Raised only after the text is stored, so the handler finds the new value
                        // in the cell or header.
                        DataViewEvent(EditCol, EditRow);
                    }
                }
            }

            // The handler reads the choice from EditComboBox itself.
            private void EditComboBox_EditEvent()
            {
                if (EditComboBox.Visible)
                {
                    EditComboBox.Visible = false;
                    // The cell is not written here; a change is found by comparing the combo's
                    // text with the value it showed at the start.
                    if (EditComboBox.Text != EditComboBox.OrigText)
                    {
                        DataViewEvent(EditCol, EditRow);
                    }
                }
            }

            // Enter ends an edit and Escape drops it; both give the focus back to the grid.
            protected override bool ProcessDialogKey(Keys keyData)
            {
                if (EditBox.Focused && ((keyData == Keys.Enter) || (keyData == Keys.Escape)))
                {
                    if (keyData == Keys.Escape)
                    {
                        // Restoring OrigText makes EditBox_EditEvent see no change, so nothing is
                        // written.
                        EditBox.Text = EditBox.OrigText;
                    }
                    Focus();
                    // Returning true keeps the grid from acting on the key as well.
                    return true;
                }
                return base.ProcessDialogKey(keyData);
            }

            protected override void OnCellContentClick(DataGridViewCellEventArgs e)
            {
                base.OnCellContentClick(e);
                // Only button rows act here, and not on headers (negative indices), in read-only
                // columns or while Lock is set.
                if (!Lock && (e.RowIndex >= 0) && (e.ColumnIndex >= 0) && !Columns[e.ColumnIndex].ReadOnly
                    && (EditCell[e.RowIndex] == 'B'))
                {
                    DataViewEvent(e.ColumnIndex, e.RowIndex);
                }
            }

            // Edit > Copy and Edit > Paste only act while a grid has the focus.
            protected override void OnEnter(EventArgs e)
            {
                base.OnEnter(e);
                copyMenuItem.Enabled = true;
                // Paste stays off on a locked grid.
                pasteMenuItem.Enabled = !Lock;
            }

            protected override void OnLeave(EventArgs e)
            {
                base.OnLeave(e);
                copyMenuItem.Enabled = false;
                pasteMenuItem.Enabled = false;
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);
                if ((e.Button == MouseButtons.Right) && !RtClickOff)
                {
                    // Paste is greyed out on a locked grid while Copy stays available.
                    RtClickStrip.Items[1].Enabled = !Lock;
                    RtClickStrip.Show(this, e.Location);
                }
            }

            private void CopyItem_Click(object sender, EventArgs e)
            {
                LoadCopyList();
            }

            private void PasteItem_Click(object sender, EventArgs e)
            {
                PasteCopyList();
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                // BallPosition reads entry 0 of the headers, so the ball needs at least one column
                // and one row.
                if (XyBall && (ColumnCount > 0) && (RowCount > 0))
                {
                    float x = BallPosition(xMonitorBin, true);
                    float y = BallPosition(yMonitorBin, false);
                    // The ball's diameter is the font height, centred on the computed point.
                    float d = Font.Height;
                    e.Graphics.FillEllipse(Brushes.Red, x - d / 2, y - d / 2, d, d);
                }
            }

            /// <summary>
            /// Pixel position of a monitor value along the column headers (x) or the row headers
            /// (y), interpolated between the two header values around it. A value outside the
            /// headers stays on the nearer end header.
            /// </summary>
            private float BallPosition(double Bin, bool Column)
            {
                int count = Column ? ColumnCount : RowCount;
                float[] posn = new float[count];
                double[] hdr = new double[count];
                for (int i = 0; i < count; i++)
                {
                    Rectangle r;
                    if (Column)
                    {
                        r = GetColumnDisplayRectangle(i, false);
                        // Positions are cell centres in grid coordinates.
                        posn[i] = r.X + r.Width / 2F;
                        // A header that does not parse counts as 0, since TryParse leaves 0 on
                        // failure.
                        double.TryParse(Columns[i].HeaderText, out hdr[i]);
                    }
                    else
                    {
                        r = GetRowDisplayRectangle(i, false);
                        posn[i] = r.Y + r.Height / 2F;
                        double.TryParse(Convert.ToString(Rows[i].HeaderCell.Value), out hdr[i]);
                    }
                }
                float pos = posn[0];
                // This is the result when no header pair brackets Bin: the end header nearer in
                // value. For example, 4000 against headers 1000, 2000, 3000 gives the last one.
                if (Math.Abs(Bin - hdr[count - 1]) < Math.Abs(Bin - hdr[0]))
                {
                    pos = posn[count - 1];
                }
                for (int i = 0; i < count - 1; i++)
                {
                    // Uses the first adjacent pair whose headers lie on either side of Bin
                    // (product of differences at most 0), in either sort order; equal neighbours
                    // are skipped to avoid dividing by zero. For headers 1000, 2000, 3000 with
                    // centres 50, 150, 250, Bin 2500 falls between 2000 and 3000 and gives 150 +
                    // 0.5 × 100 = 200.
                    if ((hdr[i] != hdr[i + 1]) && ((Bin - hdr[i]) * (Bin - hdr[i + 1]) <= 0))
                    {
                        pos = posn[i] + (float)((Bin - hdr[i]) / (hdr[i + 1] - hdr[i])) * (posn[i + 1] - posn[i]);
                        break;
                    }
                }
                return pos;
            }
        }
    }
}
