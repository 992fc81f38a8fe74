/*
 * Paints up to four monitored values in one of three styles picked by DisplayMode: an analog dial,
 * a column of on/off LED rows, or two stacked digital panels. Callers fill the public arrays and
 * scale fields and then invalidate the control. OnPaint dispatches to the drawing methods for the
 * current mode. In analog mode the static dial (bezel, face, colour arcs, tics, labels and logo)
 * is rendered once into a cached bitmap keyed on the control size, while the value text and needle
 * are redrawn on every paint. A right click lets the user recolour a panel, raises GageEvent and
 * forces the cached dial to be rebuilt.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GageOne
{
    public class GageControl : UserControl
    {
        #region Variable Declarations

        /// <summary>
        /// Converts degrees to radians for Math.Sin and Math.Cos in the tic layout.
        /// </summary>
        const double DegRad = 0.017453278435601127;
        /// <summary>
        /// Only slot 0 drives the analog needle and value text; in on/off mode any value above zero
        /// counts as ON.
        /// </summary>
        public double[] MonValue;
        public string[] NameList;
        /// <summary>
        /// Per-panel source identifiers; GageEvent reports these rather than the panel index.
        /// </summary>
        public int[] MonSrcList;
        /// <summary>
        /// Numeric format string applied to MonValue[0] in analog mode, for example "F0" or "F2".
        /// </summary>
        public string[] DisplayDp;
        public string[] DisplayUnits;
        /// <summary>
        /// Number of panels drawn in on/off mode (up to four) and digital mode (up to two); analog
        /// mode ignores it.
        /// </summary>
        public int DisplayCount;
        public int DisplayMode;     // 0 = analog, 1 = On/Off, 2 = Digital
        /// <summary>
        /// Text shown unchanged as the digital panel value; nothing here formats MonValue into it.
        /// </summary>
        public string[] strData;
        /// <summary>
        /// Panel background colours; index 0 also fills the analog dial face.
        /// </summary>
        public Color[] DialColor;
        /// <summary>
        /// Only its parity matters: on odd values, name text of panels with a nonzero BlinkOn entry
        /// turns BlinkColor.
        /// </summary>
        public int HalfSecTimer;
        public Color BlinkColor;

        public delegate void GageEventHandler(int MonIndex, Color DialColor);
        public event GageEventHandler GageEvent;

        public double MinMon;
        public double MaxMon;
        public double TicStart;
        /// <summary>
        /// Number of major intervals across the 270 degree sweep, so there are TicTotalSteps + 1
        /// labelled tics.
        /// </summary>
        public int TicTotalSteps = 10;
        public double TicStepSize = 1;
        public int TicDecPlaces;
        public int TicMinors = 1; // 0 = none, n = minors per step
        /// <summary>
        /// Drawing size in pixels for all modes; the control's own Size only sets the bitmap size,
        /// the cache key and a few margins.
        /// </summary>
        public int TotalDiameter = 200;
        /// <summary>
        /// Only its width and height are ever changed, so every dial element is laid out from the
        /// origin.
        /// </summary>
        Rectangle TotalRect = new Rectangle(0, 0, 200, 200);
        /// <summary>
        /// Starting angle for the tic maths, which use x = sin and y = cos, so -45 lands at the
        /// lower left of the dial; the sweep then covers 270 degrees.
        /// </summary>
        float startAngle = -45.0f;
        float sweepAngle = (360.0f - 2 * 45.0f);
        /// <summary>
        /// Value range of the red front arc, in the same units as MinMon and MaxMon; BA and BB
        /// bound the wider green back arc, which is drawn first and so lies underneath.
        /// </summary>
        public double ArcValueFA;
        public double ArcValueFB;
        public double ArcValueBA;
        public double ArcValueBB;
        /// <summary>
        /// Nonzero entries let a panel's name text blink with HalfSecTimer.
        /// </summary>
        public int[] BlinkOn;

        #endregion

        public GageControl()
        {
            // Double buffering with all painting in WM_PAINT keeps the full redraw on every paint
            // from flickering.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            UpdateStyles();
            InitializeComponent();
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.GageControl_MouseClick);
            this.BackColor = Color.Transparent;
            // Every per-panel array holds four slots, matching the most panels that on/off mode
            // draws.
            NameList = new string[4];
            MonSrcList = new int[4];
            MonValue = new double[4];
            DisplayDp = new string[4];
            DisplayUnits = new string[4];
            strData = new string[4];
            DialColor = new Color[4];
            BlinkOn = new int[4];
            // A zero size never equals the real size, so the first analog paint always builds the
            // background bitmap.
            last_size = new Size(0, 0);
            Color bgc = System.Drawing.Color.FromArgb(0, 0, 160);
            for (int i = 0; i < 4; i++)
            {
                DisplayDp[i] = "F0";
                DisplayUnits[i] = "Volts";
                MonValue[i] = 0;
                strData[i] = "0";
                DialColor[i] = bgc;
                BlinkOn[i] = 0;
            }
            BlinkColor = Color.FromArgb(255, 150, 150);
        }
        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();
            // Also releases the cached dial bitmap owned by this control.
            if (disposing && bgimg != null)
                bgimg.Dispose();
            base.Dispose(disposing);
        }

        #endregion Dispose

        #region Implementation
        private void GageControl_MouseClick(object sender, MouseEventArgs e)
        {
            int i = 0;

            // Picks the panel under the cursor: in on/off mode the row is e.Y divided by a quarter
            // of the height, for example Height 200 and e.Y 130 give 130 / 50 = 2; digital mode
            // splits at half height; analog mode always edits panel 0.
            if (e.Button.Equals(MouseButtons.Right))
            {
                int twDisplayDeltaHeight = this.Height / 4;
                switch (this.DisplayMode)
                {
                    case 1:     // OnOff mode
                        // Keeps a control shorter than four pixels from dividing by zero.
                        if (twDisplayDeltaHeight == 0) twDisplayDeltaHeight++;
                        i = e.Y / twDisplayDeltaHeight;
                        if (i < 0) i = 0;
                        if (i > 3) i = 3;
                        break;
                    case 2:     // Digital mode
                        if (e.Y > this.Height / 2) i = 1;
                        else i = 0;
                        break;
                    default:
                        break;
                }
                ColorDialog dlgColor = new ColorDialog();
                // The dialog's custom colour list is shared through Form1, so picks made on one
                // gauge are offered on the others.
                dlgColor.CustomColors = FenriFen.Form1.GetCustomColors();
                dlgColor.Color = DialColor[i];
                if (dlgColor.ShowDialog(this) == DialogResult.OK)
                {
                    FenriFen.Form1.PutCustomColors(dlgColor.CustomColors);
                    DialColor[i] = dlgColor.Color;
                    // Subscribers are told the panel's source identifier from MonSrcList together
                    // with the new colour.
                    GageEvent(MonSrcList[i], DialColor[i]);
                }
                dlgColor.Dispose();
                // The dial face colour is baked into the cached bitmap, so the cache has to be
                // rebuilt, not only repainted.
                RedrawBmp();
                this.Invalidate();
            }
        }
        /// <summary>
        /// Forces the analog background bitmap to be regenerated on the next paint by clearing the
        /// size it is compared with; callers use this after changing scale, arcs or colours.
        /// </summary>
        public void RedrawBmp()
        {
            last_size.Width = 0;
            last_size.Height = 0;
            this.Invalidate();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            switch (DisplayMode)
            {
                // Any DisplayMode other than 0, 1 or 2 paints nothing beyond the base background.
                default:
                    return;
                case 0: // analog
                    // The layer order matters: bezel, then green back arc, then red front arc over
                    // it, then tics and labels on top.
                    if (this.Size != last_size)
                    {
                        try
                        {
                            Bitmap img = new Bitmap(this.Width, this.Height, e.Graphics);
                            if (bgimg != null) bgimg.Dispose();
                            bgimg = img;
                            Graphics bg = Graphics.FromImage(bgimg);
                            DrawDialBezel(bg);
                            DrawColorArc(bg, ArcValueBA, ArcValueBB, 1);
                            DrawColorArc(bg, ArcValueFA, ArcValueFB, 0);
                            DrawDialTic(bg);
                            bg.Dispose();
                        }
                        catch
                        {
                        }
                    }
                    // The needle is drawn last because it replaces the Graphics transform with a
                    // rotation, and no later drawing in this paint uses it.
                    e.Graphics.DrawImage(bgimg, 0, 0);
                    DrawGaugeValue(e);
                    DrawPhotoNeedle(e);
                    last_size = this.Size;
                    break;
                case 1: // onoff
                    if (DisplayCount > 0) DrawOnOff(e, 0);
                    if (DisplayCount > 1) DrawOnOff(e, 1);
                    if (DisplayCount > 2) DrawOnOff(e, 2);
                    if (DisplayCount > 3) DrawOnOff(e, 3);
                    break;
                case 2: // digital
                    if (DisplayCount > 0) DrawDigital(e, 0);
                    if (DisplayCount > 1) DrawDigital(e, 1);
                    break;
            }
        }

        /// <summary>
        /// Draws one of two half-height digital panels: units are right-aligned near the right
        /// edge, the value is placed just to their left above the midline, and the name is centred
        /// below the midline.
        /// </summary>
        private void DrawDigital(PaintEventArgs e, int SubSelect)
        {
            Brush b;
            Color tc;
            SizeF valueSize;
            valueSize = new SizeF();
            SizeF unitsSize;
            unitsSize = new SizeF();
            SizeF nameSize;
            nameSize = new SizeF();
            // With TotalDiameter 200 the label font is 200 / 16 - 2 = 10 and the value font is 200
            // / 9 - 2 = 20; at small diameters the method returns before drawing.
            int fontSize = (this.TotalDiameter / 16) - 2;
            if (fontSize < 1) return;
            Font f = new Font(Font.FontFamily, fontSize, Font.Style, Font.Unit);
            int valueFontSize = (this.TotalDiameter / 9) - 2;
            Font f2 = new Font(Font.FontFamily, valueFontSize, Font.Style, Font.Unit);
            Brush b0 = new SolidBrush(DialColor[SubSelect]);
            int x = (this.Width / 32);
            int y = (this.Height / 32);
            // Panel 0 starts at the top and panel 1 half a diameter lower.
            int yRect = SubSelect * this.TotalDiameter / 2;
            Rectangle r = new Rectangle(x, yRect + y, this.TotalDiameter - 2 * x, this.TotalDiameter / 2 - 2 * y);
            Rectangle r2 = r;
            // The colour fill is inset four pixels so the bezel image drawn over the full
            // rectangle covers its edges.
            r2.Inflate(-4, -4);
            e.Graphics.FillRectangle(b0, r2);
            e.Graphics.DrawImage(FenriFen.Form1.SqBezelImage, r, 0, 0, 500, 249, GraphicsUnit.Pixel);
            string s = strData[SubSelect];
            string u = DisplayUnits[SubSelect];
            valueSize = e.Graphics.MeasureString(s, f2);
            unitsSize = e.Graphics.MeasureString(u, f);
            int loX = r.Left + r.Width / 2;
            int loY = r.Top + r.Height / 2;
            PointF p;
            p = new PointF();
            p.X = r.Right - 2 * x;
            b = new SolidBrush(Color.White);
            if (unitsSize.Width > 0)
            {
                // p.X moves left by each measured width in turn, so the value always ends where
                // the units text starts.
                p.X -= (int)unitsSize.Width;
                p.Y = loY - (int)unitsSize.Height - 3;
                e.Graphics.DrawString(u, f, b, p);
            }
            if (valueSize.Width > 0)
            {
                p.X -= (int)valueSize.Width;
                p.Y = loY - (int)valueSize.Height + y - 3;
                e.Graphics.DrawString(s, f2, b, p);
            }
            string n = NameList[SubSelect];
            nameSize = e.Graphics.MeasureString(n, f);
            if (HalfSecTimer % 2 == 0)
            {
                tc = Color.White;
            }
            else
            {
                tc = BlinkColor;
            }
            if (BlinkOn[SubSelect] == 0) tc = Color.White;
            b.Dispose();
            b = new SolidBrush(tc);
            if (nameSize.Width > 0)
            {
                p.Y = loY + y + 3;
                p.X = loX - (int)(nameSize.Width / 2);
                e.Graphics.DrawString(n, f, b, p);
            }
            b.Dispose();
            b0.Dispose();
            f2.Dispose();
            f.Dispose();
        }
        /// <summary>
        /// Draws one of four quarter-height rows as an LED image, lit when the value is above zero,
        /// with the name plus ON or OFF centred on it.
        /// </summary>
        private void DrawOnOff(PaintEventArgs e, int SubSelect)
        {
            SizeF size;
            size = new SizeF();
            int fontSize = (this.TotalDiameter / 20);
            if (fontSize < 1) return;
            Font f = new Font(Font.FontFamily, fontSize, Font.Style, Font.Unit);
            Color tc = Color.White;
            // Black text is used on the lit LED image and white on the unlit one.
            if (MonValue[SubSelect] > 0) tc = Color.Black;
            Brush b = new SolidBrush(tc);
            Image img = FenriFen.Form1.LedOffImage;
            if (MonValue[SubSelect] > 0) img = FenriFen.Form1.LedOnImage;
            int x = (this.Width / 16);
            int y = (this.Height / 32);
            int yRect = SubSelect * this.TotalDiameter / 4;
            Rectangle r = new Rectangle(x, yRect + y, this.TotalDiameter - 2 * x, this.TotalDiameter / 4 - 2 * y);
            e.Graphics.DrawImage(img, r, 0, 0, 846, 182, GraphicsUnit.Pixel);

            int loX = (this.TotalDiameter / 2);
            int loY;
            string n;
            // The row centre lies an eighth of the diameter below the row top; the text is lifted
            // by 0.6 of its height to sit on that centre.
            loY = yRect + TotalDiameter / 8;
            n = NameList[SubSelect];
            if (MonValue[SubSelect] > 0)
            {
                n += " ON";
            }
            else
            {
                n += " OFF";
            }
            size = e.Graphics.MeasureString(n, f);
            int textX;
            int textY;
            textY = loY - (int)(0.6 * size.Height);
            if (size.Width > 0)
            {
                textX = loX - (int)(size.Width / 2);
                e.Graphics.DrawString(n, f, b, textX, textY);
            }
            b.Dispose();
            f.Dispose();
        }
        /// <summary>
        /// Draws the bezel image scaled to TotalDiameter and then fills a face circle inset by one
        /// eleventh of the diameter on each side with DialColor[0].
        /// </summary>
        private void DrawDialBezel(System.Drawing.Graphics g)
        {
            Brush b;
            b = new SolidBrush(DialColor[0]);
            TotalRect.Width = this.TotalDiameter;
            TotalRect.Height = this.TotalDiameter;
            g.DrawImage(FenriFen.Form1.BezelImage, TotalRect, 0, 0, 1069, 1069, GraphicsUnit.Pixel);
            Rectangle FaceRect = TotalRect;
            FaceRect.Inflate(-this.TotalDiameter / 11, -this.TotalDiameter / 11);
            g.FillEllipse(b, FaceRect);
            b.Dispose();
        }
        /// <summary>
        /// Draws the units caption, minor and major tics, numeric labels and the logo into the
        /// cached background bitmap.
        /// </summary>
        private void DrawDialTic(System.Drawing.Graphics g)
        {
            int textX;
            int textY;
            SizeF size;
            size = new SizeF();
            int fontSize = (this.TotalDiameter / 20);
            if (fontSize < 1) return;
            Font f = new Font(Font.FontFamily, fontSize, Font.Style, Font.Unit);
            {

                Pen p = new Pen(Color.White, this.TotalDiameter / 50);
                Pen p2 = new Pen(Color.White, this.TotalDiameter / 100);
                Brush b = new SolidBrush(DialColor[0]);
                Brush b2 = new SolidBrush(Color.White);
                string s;
                Rectangle FaceRect;
                double FaceDiameter;
                Rectangle TicRect;
                Rectangle NumRect;
                double TicDiameter;
                double NumDiameter;
                s = DisplayUnits[0];
                TotalRect.Width = this.TotalDiameter;
                TotalRect.Height = this.TotalDiameter;
                FaceRect = TotalRect;
                FaceRect.Inflate(-this.TotalDiameter / 11, -this.TotalDiameter / 11);
                // These are radii, not diameters: half the height of each nested rectangle, with
                // the tics just inside the face and the numbers further in.
                FaceDiameter = FaceRect.Height / 2;
                TicRect = FaceRect;
                TicRect.Inflate(-this.TotalDiameter / 50, -this.TotalDiameter / 50);
                TicDiameter = TicRect.Height / 2;
                NumRect = FaceRect;
                NumRect.Inflate(-this.TotalDiameter / 10, -this.TotalDiameter / 10);
                NumDiameter = NumRect.Height / 2;

                // A zero step count is written back as 1 so the angle step below cannot divide by
                // zero.
                if (TicTotalSteps == 0) TicTotalSteps = 1;
                double stepdeg;
                // With 10 steps each major interval spans 270 / 10 = 27 degrees.
                stepdeg = this.sweepAngle / TicTotalSteps;
                int CX = TotalDiameter / 2;
                int CY = CX;
                size = g.MeasureString(NameList[0], f);
                // The caption's vertical position repeats the offsets DrawGaugeValue uses for the
                // two name lines and the value, so the units end up one line below the value text.
                textY = CY + (int)(0.6 * size.Height);
                textY += (int)(0.8 * size.Height);
                size = g.MeasureString(s, f);
                textX = CX - (int)(size.Width / 2);
                textY += (int)(size.Height);
                textY += (int)(size.Height);
                g.DrawString(s, f, b2, textX, textY);

                int mTicLen;
                mTicLen = NumRect.Height * 3 / 100;
                double mAngle;
                int mSinC;
                double mSin;
                double mCos;
                int mCX;
                int mCY;
                int mTX;
                int mTY;
                int minor;
                int minors;
                if (TicMinors > 0)
                {
                    // Each major interval is split into TicMinors + 1 parts; with TicMinors 1 and
                    // 10 steps that is 20 parts and 21 thin lines every 13.5 degrees, including
                    // the major positions.
                    for (mSinC = 0, minor = TicMinors + 1, minors = TicTotalSteps * minor; mSinC <= minors; mSinC++)
                    {
                        if (minor == 0) minor++;
                        mAngle = startAngle - mSinC * stepdeg / (minor);
                        mSin = Math.Sin(mAngle * DegRad);
                        mCos = Math.Cos(mAngle * DegRad);
                        mCX = (int)(CX + TicDiameter * mSin);
                        mCY = (int)(CY + TicDiameter * mCos);
                        mTX = (int)(CX + (TicDiameter - mTicLen) * mSin);
                        mTY = (int)(CY + (TicDiameter - mTicLen) * mCos);
                        g.DrawLine(p2, mCX, mCY, mTX, mTY);
                    }
                }
                mTicLen = NumRect.Height * 6 / 100;
                int sinc;
                double angle;
                double sin;
                double cos;
                int cx;
                int cy;
                int tx;
                int ty;
                string nums;
                // Each major tic's label is TicStart + step * TicStepSize, so TicStart 0 and
                // TicStepSize 1 give 0 to 10 from the lower left around to the lower right.
                for (sinc = 0; sinc <= TicTotalSteps; sinc++)
                {
                    angle = startAngle - sinc * stepdeg;
                    sin = Math.Sin(angle * DegRad);
                    cos = Math.Cos(angle * DegRad);
                    cx = (int)(CX + NumDiameter * sin);
                    cy = (int)(CY + NumDiameter * cos);
                    double x;
                    x = sinc * TicStepSize + TicStart;
                    nums = x.ToString(GetDecPtFmt(TicDecPlaces));
                    size = g.MeasureString(nums, f);
                    // Moving back by half the text size centres each label on its point on the
                    // number circle.
                    cx -= (int)(size.Width / 2);
                    cy -= (int)(size.Height / 2);
                    g.DrawString(nums, f, b2, cx, cy);
                    cx = (int)(CX + TicDiameter * sin);
                    cy = (int)(CY + TicDiameter * cos);
                    tx = (int)(CX + (TicDiameter - mTicLen) * sin);
                    ty = (int)(CY + (TicDiameter - mTicLen) * cos);
                    g.DrawLine(p, cx, cy, tx, ty);
                }
                int totDiam = TotalDiameter;
                Rectangle r = new Rectangle((int)(0.38f * totDiam), (int)(0.30f * totDiam), totDiam / 4, totDiam / 8);
                g.DrawImage(FenriFen.Form1.LogoImage, r, 0, 0, 190, 100, GraphicsUnit.Pixel);
                p.Dispose();
                p2.Dispose();
                b.Dispose();
                b2.Dispose();
                f.Dispose();
            }
        }
        /// <summary>
        /// Maps 0 to 6 decimal places to the fixed-point formats "F0" to "F6"; any other count
        /// falls back to "F0".
        /// </summary>
        private string GetDecPtFmt(int DecPlaces)
        {
            switch (DecPlaces)
            {
                case 0: return "F0";
                case 1: return "F1";
                case 2: return "F2";
                case 3: return "F3";
                case 4: return "F4";
                case 5: return "F5";
                case 6: return "F6";
            }
            return "F0";
        }
        /// <summary>
        /// Draws the analog name, split over two lines at the space nearest its middle, with the
        /// value underneath, centred on the dial's vertical axis.
        /// </summary>
        private void DrawGaugeValue(System.Windows.Forms.PaintEventArgs e)
        {
            SizeF size;
            size = new SizeF();
            int fontSize = (this.TotalDiameter / 20);
            if (fontSize < 1) return;
            int textX;
            int textY;
            int loX = (this.TotalDiameter / 2);
            int loY;

            Color tc;
            if (HalfSecTimer % 2 == 0)
            {
                tc = Color.White;
            }
            else
            {
                tc = BlinkColor;
            }
            // The name can blink, but the value text below is always drawn in white.
            if (BlinkOn[0] == 0) tc = Color.White;
            Brush b = new SolidBrush(tc);
            string s;
            s = MonValue[0].ToString(DisplayDp[0]);
            Font f = new Font(Font.FontFamily, fontSize, Font.Style, Font.Unit);
            loY = loX;
            size = e.Graphics.MeasureString(NameList[0], f);
            textY = loY + (int)(0.6 * size.Height);

            int blpos = CenterBlank(NameList[0]);
            if (blpos > 0)
            {
                string buff = NameList[0].Substring(0, blpos);
                size = e.Graphics.MeasureString(buff, f);
                textX = loX - (int)(size.Width / 2);
                e.Graphics.DrawString(buff, f, b, textX, textY);
            }
            // Skipping the split space starts the second line after it; with no suitable space the
            // whole name goes on the second line.
            if (blpos > 0) blpos++;
            string rest = NameList[0].Substring(blpos);
            size = e.Graphics.MeasureString(rest, f);
            textX = loX - (int)(size.Width / 2);
            textY += (int)(0.8 * size.Height);
            e.Graphics.DrawString(rest, f, b, textX, textY);

            size = e.Graphics.MeasureString(s, f);
            textX = loX - (int)(size.Width / 2);
            textY += (int)(size.Height);
            b.Dispose();
            b = new SolidBrush(Color.White);
            e.Graphics.DrawString(s, f, b, textX, textY);
            b.Dispose();
            f.Dispose();
        }
        /// <summary>
        /// Draws a coloured band along the dial between two values, green and wide for the back arc
        /// when SelBack is above zero, otherwise red and narrow.
        /// </summary>
        private void DrawColorArc(System.Drawing.Graphics g, double ValueA, double ValueB, int SelBack)
        {
            int td = this.TotalDiameter;
            int arcwidth;
            Color colorsel;
            if (SelBack > 0)
            {
                colorsel = Color.Green;
                arcwidth = 35;
            }
            else
            {
                colorsel = Color.Red;
                arcwidth = 16;
            }
            int c = 40;
            // Pen width and inset scale with the diameter: at 200 pixels the green pen is 35 wide,
            // the red one 16, and both follow a circle inset by 40 pixels.
            Pen p = new Pen(colorsel, td * arcwidth / 200);
            float adeg;
            float bdeg;
            // ToDialDeg gives 0 at the top, but DrawArc measures clockwise from the positive x
            // axis, so subtracting 90 lines the arc up with the needle.
            adeg = ToDialDeg(ValueA) - 90;
            bdeg = ToDialDeg(ValueB) - 90;
            float arclen = bdeg - adeg;
            // When ValueB is below ValueA the sweep is flipped so the arc is still drawn forwards
            // from the smaller angle.
            if (arclen < 0)
            {
                arclen = -arclen;
                adeg = bdeg;
            }
            int arcsize = -(td * c) / 200;
            Rectangle r = new Rectangle();
            r = TotalRect;
            r.Inflate(arcsize, arcsize);
            g.DrawArc(p, r, adeg, arclen);
            p.Dispose();
        }

        /// <summary>
        /// Rotates the Graphics transform about the dial centre by the needle angle and draws the
        /// upright needle image through it.
        /// </summary>
        private void DrawPhotoNeedle(PaintEventArgs e)
        {
            float Deg;
            Deg = this.ToDialDeg(this.MonValue[0]);
            int x = TotalRect.Left + TotalDiameter / 2;
            int y = TotalRect.Top + TotalDiameter / 2;
            PointF Center = new PointF(x, y);
            double Diameter = TotalDiameter / 2;
            Diameter *= 0.75;
            int xoff;
            int yoff;
            xoff = (int)(0.06548176f * TotalDiameter);
            yoff = (int)(0.07325322f * TotalDiameter);
            Rectangle Rect = new Rectangle(x - xoff, yoff, TotalDiameter / 8, TotalDiameter / 2);
            Matrix persp = new Matrix();
            persp.RotateAt(Deg, Center, MatrixOrder.Append);
            e.Graphics.Transform = persp;
            e.Graphics.DrawImage(FenriFen.Form1.NeedleImage, Rect, 0, 0, 140, 509, GraphicsUnit.Pixel);
            persp.Dispose();
        }
        /// <summary>
        /// Clamps Value to MinMon..MaxMon and maps it linearly onto -135 to +135 degrees: with
        /// MinMon 0 and MaxMon 10, a value of 5 gives 0 (straight up) and 12 is clamped to 10,
        /// giving 135.
        /// </summary>
        private float ToDialDeg(double Value)
        {
            if (Value > MaxMon)
            {
                Value = MaxMon;
            }
            if (Value < MinMon)
            {
                Value = MinMon;
            }
            double vRange;
            vRange = MaxMon - MinMon;
            // An empty range is treated as 1, so equal limits place any value at -135 instead of
            // dividing by zero.
            if (vRange == 0) vRange = 1;
            return 270 * (float)((Value - MinMon) / (vRange)) - 135;
        }
        /// <summary>
        /// Returns the index of the space closest to the middle of the name, or 0 when there is
        /// none; for "Oil Pressure Main" (middle 8) the space at 12 beats the one at 3, and on a
        /// tie the earlier space wins because the comparison is strict.
        /// </summary>
        private int CenterBlank(string strName)
        {
            int Len = strName.Length;
            int MidPt = Len / 2;
            int LastMatch = 0;
            for (int i = 0; i < Len; i++)
            {
                {
                    if (strName[i] == ' ')
                    {
                        int d = (MidPt - i);
                        if (d < 0) d = -d;
                        int l = (MidPt - LastMatch);
                        if (l < 0) l = -l;
                        if (d < l) LastMatch = i;
                    }
                }
            }
            return LastMatch;
        }
        #endregion Implementation
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // GageControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "GageControl";
            this.Size = new System.Drawing.Size(150, 175);
            this.ResumeLayout(false);

        }
        #endregion Component Designer generated code

        /// <summary>
        /// Cached analog background, replaced and disposed whenever the size changes or RedrawBmp
        /// runs.
        /// </summary>
        private Bitmap bgimg;
        /// <summary>
        /// Control size when the bitmap was last built; zeroing it triggers a rebuild.
        /// </summary>
        private Size last_size;
        private IContainer components;
    }
}
