/*
 * Draws a time axis: a thick line along the top edge and, below it, one label in seconds at each
 * stored horizontal position. SetGrid appends a position and time pair and ClearGrid empties them,
 * and both request a repaint so OnPaint redraws from the stored lists. PositiveDisplay switches
 * between black-on-white and white-on-black, setting the background at once and the text and line
 * colours at the next paint.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace SelriRix
{
    public partial class AxisControl : UserControl
    {
        /// <summary>
        /// Parallel lists where index i pairs a horizontal pixel position with a time in seconds;
        /// only SetGrid and ClearGrid change them, always together, so their counts stay equal,
        /// which OnPaint relies on when it reads grid_t with grid_x's indices.
        /// </summary>
        private List<float> grid_x;
        private List<float> grid_t;
        private bool positive = true;

        /*-----------------------------------------------------------------------------
         * コンストラクタ
         * 
         * @access  public
         *---------------------------------------------------------------------------*/
        public AxisControl()
        {
            InitializeComponent();

            // Double buffering with all painting done in the paint message avoids flicker, since
            // every SetGrid call causes a full repaint.
            this.SetStyle(ControlStyles.UserPaint
                | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer, true);
            this.UpdateStyles();

            grid_x = new List<float>();
            grid_t = new List<float>();
        }


        /*-----------------------------------------------------------------------------
         * グリッド情報を削除する
         * 
         * @access  public
         *---------------------------------------------------------------------------*/
        public void ClearGrid()
        {
            grid_x.Clear();
            grid_t.Clear();

            this.Invalidate();
        }


        /*-----------------------------------------------------------------------------
         * グリッド情報を追加する
         * 
         * @access  public
         * @param   x       X軸座標位置
         * @param   t       時間(秒)
         *---------------------------------------------------------------------------*/
        public void SetGrid(float x, float t)
        {
            grid_x.Add(x);
            grid_t.Add(t);

            // Each added pair repaints the whole control, so adding many labels in a loop repaints
            // once per label.
            this.Invalidate();
        }

        /*-----------------------------------------------------------------------------
         * 描画処理
         * 
         * @access      protected
         * @overwrite   UserControl
         * @param       e   イベント
         *---------------------------------------------------------------------------*/
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Pen linePen     = new Pen(Color.Black, 2.5f);
            Pen blackPen1   = new Pen(Color.Black, 2.0f);
            SolidBrush textBrush;
            if (positive)
            {
                textBrush = new SolidBrush(Color.Black);
            }
            else
            {
                textBrush = new SolidBrush(Color.White);
                // On the black background from PositiveDisplay, the axis line and labels turn
                // white to stay visible.
                linePen.Color = Color.White;
            }
            Font font = new Font(FontFamily.GenericSerif, 8.0f);

            for (int i = 0; i < grid_x.Count; i++)
            {
                // Six decimals, then trailing zeros and a bare decimal separator are trimmed:
                // 1.250000 becomes "1.25s", 2.000000 becomes "2." and then "2s".
                string str = grid_t[i].ToString("F6");
                str = str.TrimEnd('0');
                // The last character is a separator (period or comma, by culture) only when the
                // fraction was all zeros, as in 0.000000 becoming "0." and then "0s".
                if (!char.IsDigit(str[str.Length - 1]))
                {
                    str = str.Remove(str.Length - 1);
                }
                str = str + "s";

                // Each label's left edge sits at its grid position, a tenth of the control's
                // height below the top.
                e.Graphics.DrawString(str, font, textBrush, grid_x[i], this.Height * 0.1f);
            }

            e.Graphics.DrawLine(linePen, 0, 0, Width, 0);
            // The pens, brush and font are created on every paint and disposed here.
            linePen.Dispose(); blackPen1.Dispose(); textBrush.Dispose(); font.Dispose();
        }

        /*-----------------------------------------------------------------------------
         * 色を反転する処理
         * 
         * @access      public
         * @param       (Bool)p - 正の時の判定
         *---------------------------------------------------------------------------*/
        public void PositiveDisplay(bool p)
        {
            positive = p;
            if (positive)
            {
                this.BackColor = Color.White;
            }
            else
            {
                this.BackColor = Color.Black;
            }
            this.Invalidate();
        }
    }
}
