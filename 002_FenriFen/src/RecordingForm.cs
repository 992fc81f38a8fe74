/*
 * A grid dialog for choosing what happens to each recording. The caller sets FreeSpace, adds one
 * row per recording with AddRow, shows the form, and after OK asks Transfer and Delete for each
 * row index. AddRow fills the columns in their fixed order, which is why Transfer reads cell 2 and
 * Delete reads cell 3. The dirty-state handler commits check box clicks at once, so those reads
 * see the final ticks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenriFen
{
    /// <summary>
    /// Lists the recordings on the unit with their size and a Transfer and a Delete check box
    /// for each. The rows are read back by index after OK.
    /// </summary>
    public class RecordingForm : Form
    {
        private Label lblFreeSpace;
        private DataGridView dgvRecordings;
        private DataGridViewTextBoxColumn colName;
        private DataGridViewTextBoxColumn colSize;
        private DataGridViewCheckBoxColumn colTransfer;
        private DataGridViewCheckBoxColumn colDelete;
        private Button btnOK;
        private Button btnCancel;
        /// <summary>
        /// Backing value for FreeSpace, kept as a number because the label holds only formatted
        /// text.
        /// </summary>
        private uint free_space;

        public RecordingForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblFreeSpace = new Label();
            this.dgvRecordings = new DataGridView();
            this.colName = new DataGridViewTextBoxColumn();
            this.colSize = new DataGridViewTextBoxColumn();
            this.colTransfer = new DataGridViewCheckBoxColumn();
            this.colDelete = new DataGridViewCheckBoxColumn();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvRecordings)).BeginInit();
            this.SuspendLayout();
            //
            // lblFreeSpace
            //
            this.lblFreeSpace.AutoSize = true;
            this.lblFreeSpace.Location = new Point(12, 12);
            this.lblFreeSpace.Name = "lblFreeSpace";
            this.lblFreeSpace.Text = "Free Space:";
            //
            // columns
            //
            this.colName.HeaderText = "Recording";
            this.colName.Name = "colName";
            this.colName.ReadOnly = true;
            this.colName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.colSize.HeaderText = "Size (KB)";
            this.colSize.Name = "colSize";
            this.colSize.ReadOnly = true;
            this.colSize.Width = 80;
            this.colTransfer.HeaderText = "Transfer";
            this.colTransfer.Name = "colTransfer";
            this.colTransfer.Width = 60;
            this.colDelete.HeaderText = "Delete";
            this.colDelete.Name = "colDelete";
            this.colDelete.Width = 60;
            //
            // dgvRecordings
            //
            this.dgvRecordings.AllowUserToAddRows = false;
            this.dgvRecordings.AllowUserToDeleteRows = false;
            this.dgvRecordings.RowHeadersVisible = false;
            this.dgvRecordings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dgvRecordings.Columns.AddRange(new DataGridViewColumn[] { this.colName, this.colSize, this.colTransfer, this.colDelete });
            this.dgvRecordings.Location = new Point(12, 36);
            this.dgvRecordings.Name = "dgvRecordings";
            this.dgvRecordings.Size = new Size(416, 220);
            this.dgvRecordings.TabIndex = 0;
            this.dgvRecordings.CurrentCellDirtyStateChanged += new EventHandler(this.dgvRecordings_CurrentCellDirtyStateChanged);
            //
            // btnOK
            //
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(272, 266);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 25);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            //
            // btnCancel
            //
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(353, 266);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            //
            // RecordingForm
            //
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(440, 303);
            this.Controls.Add(this.lblFreeSpace);
            this.Controls.Add(this.dgvRecordings);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Name = "RecordingForm";
            this.Text = "Data Acquisition Recordings";
            ((System.ComponentModel.ISupportInitialize)(this.dgvRecordings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Free space reported by the unit, shown above the list.
        /// </summary>
        public uint FreeSpace
        {
            get { return free_space; }
            set
            {
                free_space = value;
                lblFreeSpace.Text = "Free Space: " + value.ToString() + " KB";
            }
        }

        public void AddRow(string name, int size, bool xfer)
        {
            // Delete always starts unticked; for example, AddRow("a", 12, true) gives the cells
            // "a", 12, true and false.
            dgvRecordings.Rows.Add(name, size, xfer, false);
        }

        public bool Transfer(int row)
        {
            // An out-of-range row throws ArgumentOutOfRangeException from the Rows collection.
            return Form1.ConvertToBoolean(dgvRecordings.Rows[row].Cells[2].Value);
        }

        public bool Delete(int row)
        {
            return Form1.ConvertToBoolean(dgvRecordings.Rows[row].Cells[3].Value);
        }

        // A ticked check box is committed at once, so OK reads the new value.
        private void dgvRecordings_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dgvRecordings.IsCurrentCellDirty)
            {
                dgvRecordings.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }
    }
}
