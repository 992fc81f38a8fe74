/*
 * Holds one plotted data series as a working point list plus an untouched original copy, and
 * tracks its Y extremes, its original and current view bounds, and zoom history. Each AddPoint
 * overload writes to both lists and widens the original and view bounds together, so the view
 * starts out showing every point. ShowMathDialog rebuilds the working list from the original copy,
 * then applies smoothing, slope, scale and offset in that order. Four text boxes per trace keep a
 * position, a size and a hover flag for mouse hit testing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace SelriRix
{
    public class trace:ICloneable
    {
        public List<PointF> data;
        public List<PointF> orig_data;
        public string name = "";
        public string orig_name = "";
        public Color color = Color.Black;
        public bool enabled = true;
        public string filename = "";
        public string units = "";
        public float y_min = float.MaxValue;
        public float y_max = float.MinValue;
        public PointF view_min;
        public PointF view_max;
        public PointF orig_min;
        public PointF orig_max;
        public Stack<PointF> zoom_stack_min;
        public Stack<PointF> zoom_stack_max;

        public PointF[] text_pos;
        public SizeF[] text_size;
        public bool[] text_hover;

        public int channel;
        
        public float cur1_y;
        public float cur2_y;

        public MathForm mathform;
        public bool digital;

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the same lists, stacks, arrays and
        /// mathform with this trace, and changing one changes both.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public trace(string n)
        {

            name = n;
            orig_name = n;
            data = new List<PointF>();
            orig_data = new List<PointF>();
            
            // These are sentinel values that any normal first point replaces. For example, a first
            // Y of 3.2 becomes both the minimum and the maximum.
            orig_min.Y = 10000000;
            orig_max.Y = -10000000;

            text_pos = new PointF[4];
            text_size = new SizeF[4];
            text_hover = new bool[4];
            for (int i = 0; i < 4; i++) { text_hover[i] = false; }


            zoom_stack_max = new Stack<PointF>();
            zoom_stack_min = new Stack<PointF>();
            mathform = new MathForm();
        }

        /// <summary>
        /// Each point is added to both lists. A bound update copies the new extreme into the view
        /// as well, so the view only moves when the original range grows. y_min and y_max track the
        /// raw data apart from the padding that AdjustY adds to orig_min and orig_max.
        /// </summary>
        public void AddPoint(float x, float y)
        {
            PointF p = new PointF();

            p.X = x;
            p.Y = y;
            data.Add(p);
            orig_data.Add(p);
            

            if (p.Y < orig_min.Y) { orig_min.Y = p.Y; view_min.Y = p.Y; }
            if (p.Y > orig_max.Y) { orig_max.Y = p.Y; view_max.Y = p.Y; }
            if (p.X < orig_min.X) { orig_min.X = p.X; view_min.X = p.X; }
            if (p.X > orig_max.X) { orig_max.X = p.X; view_max.X = p.X; }

            if (y > y_max) { y_max = y; }
            if (y < y_min) { y_min = y; }
        }

        /// <summary>
        /// Only the two lists change here. No bounds or extremes are recomputed, so the caller must
        /// adjust them if the inserted point lies outside the current range.
        /// </summary>
        public void InsertPoint(int idx,PointF p)
        {
            data.Insert(idx,p);
            orig_data.Insert(idx, p);
        }
        public void AddPoint(PointF p)
        {
            data.Add(p);
            orig_data.Add(p);

            if (p.Y < orig_min.Y) { orig_min.Y = p.Y; view_min.Y = p.Y; }
            if (p.Y > orig_max.Y) { orig_max.Y = p.Y; view_max.Y = p.Y; }
            if (p.X < orig_min.X) { orig_min.X = p.X; view_min.X = p.X; }
            if (p.X > orig_max.X) { orig_max.X = p.X; view_max.X = p.X; }

            if (p.Y > y_max) { y_max = p.Y; }
            if (p.Y < y_min) { y_min = p.Y; }
            
        }
        public void SetDigital()
        {
            digital = true;
        }
        public bool IsDigital()
        {
            return digital;
        }
        /// <summary>
        /// Pads the Y range by 5% of its span. Example: min 10 and max 30 give a pad of 1, so 9 to
        /// 31. For a flat trace the pad is 5% of the value's size, and for a flat trace at zero the
        /// range is fixed at -0.5 to 0.5.
        /// </summary>
        public void AdjustY()
        {
            float to_add = (orig_max.Y - orig_min.Y) * .05F;
            if (to_add == 0) { to_add = Math.Abs(orig_max.Y) * 0.05F; }
            if (to_add == 0)
            {
                orig_max.Y = 0.5F;
                orig_min.Y = -0.5F;
                view_max.Y = 0.5F;
                view_min.Y = -0.5F;
                return;
            }
            orig_max.Y += to_add;
            view_max.Y += to_add;
            orig_min.Y -= to_add;
            view_min.Y -= to_add;

        }

        public void SetYRange(bool english)
        {

            string[] fields;

            // The units string is split on semicolons or commas, so "V;0;5" gives the fields "V",
            // "0" and "5".
            fields = units.Split(new char[] { ';' , ','});

            // The English range comes from fields 1 and 2, and the other range from fields 5 and
            // 6. The units string therefore needs at least 3 or 7 fields, and its numbers must use
            // a period decimal point because parsing uses the invariant culture.
            if (english)
            {
                orig_min.Y = (float)System.Convert.ToDouble(fields[1], System.Globalization.CultureInfo.InvariantCulture);
                orig_max.Y = (float)System.Convert.ToDouble(fields[2], System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                orig_min.Y = (float)System.Convert.ToDouble(fields[5], System.Globalization.CultureInfo.InvariantCulture);
                orig_max.Y = (float)System.Convert.ToDouble(fields[6], System.Globalization.CultureInfo.InvariantCulture);
            }
            view_min.Y = orig_min.Y;
            view_max.Y = orig_max.Y;
        }
        public void SetTextPosSize(int idx,PointF p,SizeF s)
        {
            text_pos[idx] = p;
            text_size[idx] = s;
        }

        /// <summary>
        /// The test uses strict inequalities, so a point exactly on a box edge counts as outside. A
        /// box at (10,10) with size 20x5 contains (15,12) but not (10,12). The method returns true
        /// only if some flag actually flipped, which lets a caller skip redrawing when nothing
        /// changed.
        /// </summary>
        public bool CheckTextHover(Point p)
        {
            bool change=false;
            for (int i = 0; i < 4; i++)
            {
                if (p.X > text_pos[i].X && p.X < text_pos[i].X + text_size[i].Width &&
                    p.Y > text_pos[i].Y && p.Y < text_pos[i].Y + text_size[i].Height)
                {
                    if (!text_hover[i])
                    { text_hover[i] = true; change = true; }

                }
                else
                {
                    if (text_hover[i])
                    { text_hover[i] = false; change = true; }
                }
                   
            }
            return change;
        }
        public void ClearHover()
        {
            for (int i = 0; i < 4; i++) { text_hover[i] = false; }
        }
        public void Filter()
        {

        }
        public void ShowMathDialog(string name)
        {

            mathform.TraceName = name;

            // On OK the working list is rebuilt from orig_data, so repeated dialog use starts from
            // the raw points each time instead of stacking effects.
            if (mathform.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.name = mathform.TraceName;

                data = new List<PointF>();
                data.Clear();
                for (int i = 0; i < orig_data.Count; i++)
                {
                    PointF p = new PointF();
                    p.X = orig_data[i].X;
                    p.Y = orig_data[i].Y;
                    
                    data.Add(p);
                }

                // The view is reset to the original bounds before the slope step, so the slope's
                // widening starts from the raw range.
                view_max = orig_max;
                view_min = orig_min;
                if (mathform.Smoothing > 0)
                {
                    List<PointF> avg_data = new List<PointF>();
                    // This is a centered moving average over 2k+1 points that drops k points at
                    // each end. With Smoothing 2 and 10 points, indices 2 to 7 remain, giving 6
                    // points that are each the mean of 5 Y values.
                    for (int i = mathform.Smoothing; i < orig_data.Count - mathform.Smoothing; i++)
                    {
                        PointF p;
                        float sum = 0;
                        for (int j = i - mathform.Smoothing; j <= i + mathform.Smoothing; j++)
                        {
                            sum += orig_data[j].Y;
                        }
                        p = new PointF();
                        p.X = orig_data[i].X;
                        p.Y = sum / (mathform.Smoothing * 2 + 1);
                        avg_data.Add(p);

                    }
                    data = avg_data;
                }
                if (mathform.Slope)
                {
                    try
                    {
                        List<PointF> slope_data = new List<PointF>();

                        // The slope is a central difference across 8 index steps that drops 4
                        // points at each end. For example, data[i-4] = (0,4) and data[i+4] =
                        // (8,20) give a slope of 16/8 = 2. The view bounds only widen here, and
                        // the original bounds are then set to match them.
                        for (int i = 4; i < data.Count - 4; i++)
                        {
                            PointF p = new PointF();
                            p.X = data[i].X;
                            p.Y = (data[i + 4].Y - data[i - 4].Y) / (data[i + 4].X - data[i - 4].X);
                            slope_data.Add(p);
                            if (p.Y < view_min.Y) { view_min.Y = p.Y; }
                            if (p.Y > view_max.Y) { view_max.Y = p.Y; }

                        }
                        data = slope_data;
                        orig_min = view_min;
                        orig_max = view_max;
                    }
                    catch { }
                }

                // Scale and offset apply last, to whatever list the earlier steps produced. For
                // example, with Scaler 2 and Offset 1, a Y of 3 becomes 7. The bounds are not
                // recomputed after this step.
                for (int i = 0; i < data.Count; i++)
                {
                    PointF p = new PointF();
                    p.X = data[i].X;
                    p.Y = data[i].Y * (float)mathform.Scaler + (float)mathform.Offset;
                    data[i] = p;
                }


            }

        }
        


        
    }
}
