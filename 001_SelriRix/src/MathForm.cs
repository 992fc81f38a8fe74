/*
 * Collects a trace's new name and its math settings in a modal dialog whose values are read back
 * after it closes. Only TraceName can be preset; the numeric boxes start at their defaults, which
 * are scale 1 and offset 0. Every numeric getter goes through Typed, so it returns the number the
 * box shows, kept to that box's range, rather than Value alone.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelriRix
{
    /// <summary>
    /// Math/Name dialog of one trace. trace.ShowMathDialog reads the values after OK and rebuilds
    /// the trace from its raw samples: smoothing, then slope, then Y * Scaler + Offset.
    /// </summary>
    public class MathForm : Form
    {
        private TextBox txtName;
        private NumericUpDown nudSmoothing;
        private CheckBox chkSlope;
        private NumericUpDown nudScaler;
        private NumericUpDown nudOffset;
        private Button btnOK;
        private Button btnCancel;

        public MathForm()
        {
            InitializeComponent();
        }

        public string TraceName
        {
            get { return txtName.Text; }
            set { txtName.Text = value; }
        }

        /// <summary>
        /// Samples averaged on each side of a point; 0 turns smoothing off.
        /// </summary>
        public int Smoothing
        {
            // Typed keeps this within 0..1000, so the cast cannot overflow; a typed 2.6 would
            // truncate to 2.
            get { return (int)Typed(nudSmoothing); }
        }

        public bool Slope
        {
            get { return chkSlope.Checked; }
        }

        public decimal Scaler
        {
            get { return Typed(nudScaler); }
        }

        public decimal Offset
        {
            get { return Typed(nudOffset); }
        }

        /// <summary>
        /// The number shown in the box. Mono's NumericUpDown drops the first edit after its
        /// properties are set, so its Value can lag behind what the user typed.
        /// </summary>
        private static decimal Typed(NumericUpDown n)
        {
            decimal d;
            // Text that does not parse in the current culture, such as an empty box, falls back to
            // Value.
            if (!decimal.TryParse(n.Text, out d))
                return n.Value;
            // For example, 2000000 typed in the scale box comes back as 1000000, its Maximum.
            return Math.Max(n.Minimum, Math.Min(n.Maximum, d));
        }

        private void InitializeComponent()
        {
            txtName = new TextBox();
            nudSmoothing = new NumericUpDown();
            chkSlope = new CheckBox();
            nudScaler = new NumericUpDown();
            nudOffset = new NumericUpDown();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();

            AddLabel("&Name:", 12);
            txtName.Location = new Point(90, 12);
            txtName.Size = new Size(180, 20);

            AddLabel("&Smoothing:", 42);
            nudSmoothing.Location = new Point(90, 42);
            nudSmoothing.Size = new Size(80, 20);
            nudSmoothing.Maximum = 1000;

            chkSlope.Location = new Point(90, 70);
            chkSlope.Size = new Size(180, 20);
            chkSlope.Text = "S&lope (dY/dX)";

            AddLabel("S&cale:", 100);
            nudScaler.Location = new Point(90, 100);
            nudScaler.Size = new Size(100, 20);
            nudScaler.DecimalPlaces = 4;
            nudScaler.Minimum = -1000000;
            nudScaler.Maximum = 1000000;
            nudScaler.Value = 1;

            AddLabel("&Offset:", 130);
            nudOffset.Location = new Point(90, 130);
            nudOffset.Size = new Size(100, 20);
            nudOffset.DecimalPlaces = 4;
            nudOffset.Minimum = -1000000;
            nudOffset.Maximum = 1000000;

            btnOK.Location = new Point(114, 166);
            btnOK.Size = new Size(75, 23);
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;

            btnCancel.Location = new Point(195, 166);
            btnCancel.Size = new Size(75, 23);
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;

            Controls.AddRange(new Control[] { txtName, nudSmoothing, chkSlope, nudScaler, nudOffset, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(284, 201);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            // trace.ShowMathDialog shows it without an owner.
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Math/Name";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Each label sits 3 pixels below y so its text lines up with the input placed at the same
        /// y.
        /// </summary>
        private void AddLabel(string text, int y)
        {
            Label l = new Label();
            l.Location = new Point(12, y + 3);
            l.Size = new Size(76, 16);
            l.Text = text;
            Controls.Add(l);
        }
    }
}
