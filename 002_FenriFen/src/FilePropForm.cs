/*
 * Displays, and optionally edits, the properties of one recording. The caller fills each field
 * through its Set method or property and calls AllowEditing when changes are wanted. After OK, the
 * caller reads the fields back with the Get methods, ApplyToAll and LaunchSelriRix. Every value is
 * a plain string that nothing here parses or checks. The controls form one column, with labels at
 * x 12 and inputs at x 130, spaced 26 pixels apart.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenriFen
{
    /// <summary>
    /// Properties of a downloaded recording: date, location, elapsed times, speed, weather and
    /// notes. The fields are read-only until AllowEditing is called.
    /// </summary>
    public class FilePropForm : Form
    {
        private Label lblFileName;
        private TextBox txtDateTime;
        /// <summary>
        /// Public so the caller can fill its list. It starts disabled, and because its style is
        /// DropDown a value not in the list can still be typed.
        /// </summary>
        public ComboBox cmbLocation;
        private TextBox txtElapsedTime60ft;
        private TextBox txtElapsedTime330ft;
        private TextBox txtElapsedTime8mi;
        private TextBox txtElapsedTime1000ft;
        private TextBox txtElapsedTime4mi;
        private TextBox txtSpeed;
        private TextBox txtTemp;
        private TextBox txtHumidity;
        private RichTextBox rtbNotes;
        private CheckBox chkApplyToAll;
        private CheckBox chkLaunchSelriRix;
        private Button btnOK;
        private Button btnCancel;

        public FilePropForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // lblFileName
            //
            this.lblFileName = new Label();
            this.lblFileName.AutoSize = true;
            this.lblFileName.Location = new Point(12, 12);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Text = "";
            this.Controls.Add(this.lblFileName);
            //
            // fields
            //
            this.txtDateTime = AddTextBox("Date:", 40);
            AddLabel("Location:", 66);
            this.cmbLocation = new ComboBox();
            this.cmbLocation.DropDownStyle = ComboBoxStyle.DropDown;
            this.cmbLocation.Enabled = false;
            this.cmbLocation.Location = new Point(130, 66);
            this.cmbLocation.Name = "cmbLocation";
            this.cmbLocation.Size = new Size(200, 21);
            this.Controls.Add(this.cmbLocation);
            this.txtElapsedTime60ft = AddTextBox("ET 60 ft:", 92);
            this.txtElapsedTime330ft = AddTextBox("ET 330 ft:", 118);
            this.txtElapsedTime8mi = AddTextBox("ET 1/8 mi:", 144);
            this.txtElapsedTime1000ft = AddTextBox("ET 1000 ft:", 170);
            this.txtElapsedTime4mi = AddTextBox("ET 1/4 mi:", 196);
            this.txtSpeed = AddTextBox("Speed:", 222);
            this.txtTemp = AddTextBox("Temperature:", 248);
            this.txtHumidity = AddTextBox("Humidity:", 274);
            AddLabel("Notes:", 300);
            this.rtbNotes = new RichTextBox();
            this.rtbNotes.Location = new Point(130, 300);
            this.rtbNotes.Name = "rtbNotes";
            this.rtbNotes.ReadOnly = true;
            this.rtbNotes.Size = new Size(200, 80);
            this.Controls.Add(this.rtbNotes);
            //
            // chkApplyToAll
            //
            this.chkApplyToAll = new CheckBox();
            this.chkApplyToAll.AutoSize = true;
            this.chkApplyToAll.Enabled = false;
            this.chkApplyToAll.Location = new Point(12, 390);
            this.chkApplyToAll.Name = "chkApplyToAll";
            this.chkApplyToAll.Text = "Apply to all transferred files";
            this.Controls.Add(this.chkApplyToAll);
            //
            // chkLaunchSelriRix
            //
            this.chkLaunchSelriRix = new CheckBox();
            this.chkLaunchSelriRix.AutoSize = true;
            this.chkLaunchSelriRix.Enabled = false;
            this.chkLaunchSelriRix.Location = new Point(12, 414);
            this.chkLaunchSelriRix.Name = "chkLaunchSelriRix";
            this.chkLaunchSelriRix.Text = "Open the files in the viewer when done";
            this.Controls.Add(this.chkLaunchSelriRix);
            //
            // btnOK
            //
            this.btnOK = new Button();
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(174, 446);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 25);
            this.btnOK.Text = "OK";
            this.Controls.Add(this.btnOK);
            //
            // btnCancel
            //
            this.btnCancel = new Button();
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(255, 446);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.Text = "Cancel";
            this.Controls.Add(this.btnCancel);
            //
            // FilePropForm
            //
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(344, 483);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Name = "FilePropForm";
            this.Text = "Recording Properties";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void AddLabel(string text, int y)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.Location = new Point(12, y + 3);
            label.Text = text;
            this.Controls.Add(label);
        }

        /// <summary>
        /// Every text field starts read-only, and only AllowEditing clears that flag. The box is
        /// returned so the caller can keep it in a field.
        /// </summary>
        private TextBox AddTextBox(string label, int y)
        {
            AddLabel(label, y);
            TextBox textBox = new TextBox();
            textBox.Location = new Point(130, y);
            textBox.ReadOnly = true;
            textBox.Size = new Size(200, 20);
            this.Controls.Add(textBox);
            return textBox;
        }

        public void AllowEditing()
        {
            // Walks only the form's direct children, which is where every text field is added.
            // TextBoxBase covers both the TextBoxes and the notes RichTextBox.
            foreach (Control control in this.Controls)
            {
                if (control is TextBoxBase)
                {
                    ((TextBoxBase)control).ReadOnly = false;
                }
            }
            // The combo box and the check boxes have no ReadOnly, so they are enabled one by one.
            // Once this runs, nothing in the form locks the fields again.
            cmbLocation.Enabled = true;
            chkApplyToAll.Enabled = true;
            chkLaunchSelriRix.Enabled = true;
        }

        public string FileName
        {
            get { return lblFileName.Text; }
            // The name is only shown; it is never edited, and the label autosizes to fit it.
            set { lblFileName.Text = value; }
        }

        /// <summary>
        /// Unlike LaunchSelriRix, this has a setter, so the caller can preset the box.
        /// </summary>
        public bool ApplyToAll
        {
            get { return chkApplyToAll.Checked; }
            set { chkApplyToAll.Checked = value; }
        }

        public bool LaunchSelriRix
        {
            // The box starts unchecked and disabled, so this returns true only if the user ticked
            // it after AllowEditing.
            get { return chkLaunchSelriRix.Checked; }
        }

        public void SetDateTime(string s)
        {
            txtDateTime.Text = s;
        }

        public string GetDateTime()
        {
            // Returned as typed; no date format is checked.
            return txtDateTime.Text;
        }

        /// <summary>
        /// The location as typed or picked. It is one value: it is stored as the Location key of
        /// fileprop.ini and as one field of the recording's trailer.
        /// </summary>
        public string GetLocationStr()
        {
            return cmbLocation.Text;
        }

        /// <summary>
        /// Each of the five elapsed-time pairs copies a string straight into or out of its box,
        /// with no conversion and no unit added.
        /// </summary>
        public void SetElapsedTime60ft(string s)
        {
            txtElapsedTime60ft.Text = s;
        }

        public string GetElapsedTime60ft()
        {
            return txtElapsedTime60ft.Text;
        }

        public void SetElapsedTime330ft(string s)
        {
            txtElapsedTime330ft.Text = s;
        }

        public string GetElapsedTime330ft()
        {
            return txtElapsedTime330ft.Text;
        }

        public void SetElapsedTime8mi(string s)
        {
            txtElapsedTime8mi.Text = s;
        }

        public string GetElapsedTime8mi()
        {
            return txtElapsedTime8mi.Text;
        }

        public void SetElapsedTime1000ft(string s)
        {
            txtElapsedTime1000ft.Text = s;
        }

        public string GetElapsedTime1000ft()
        {
            return txtElapsedTime1000ft.Text;
        }

        public void SetElapsedTime4mi(string s)
        {
            txtElapsedTime4mi.Text = s;
        }

        public string GetElapsedTime4mi()
        {
            return txtElapsedTime4mi.Text;
        }

        public void SetSpeed(string s)
        {
            txtSpeed.Text = s;
        }

        public string GetSpeed()
        {
            return txtSpeed.Text;
        }

        public void SetTemp(string s)
        {
            txtTemp.Text = s;
        }

        public string GetTemp()
        {
            return txtTemp.Text;
        }

        public void SetHumidity(string s)
        {
            txtHumidity.Text = s;
        }

        public string GetHumidity()
        {
            return txtHumidity.Text;
        }

        /// <summary>
        /// Notes use a RichTextBox, whose lines end in '\n' only, as fileprop.ini expects.
        /// </summary>
        public void SetNotes(string s)
        {
            rtbNotes.Text = s;
        }

        public string GetNotes()
        {
            // Returns whatever the user left in the box, which may run to several lines.
            return rtbNotes.Text;
        }
    }
}
