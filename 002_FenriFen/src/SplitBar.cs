using System;
using System.Windows.Forms;

namespace FenriFen
{
    /// <summary>
    /// Split container whose splitter position is set and read as a percent of its width
    /// (vertical bar) or height (horizontal bar).
    /// </summary>
    public class SplitBar : SplitContainer
    {
        private int splitPercent = 50;
        private bool splitPending = false;

        public SplitBar()
        {
            // The main form adds its split bar without docking it, so it fills its parent by default.
            this.Dock = DockStyle.Fill;
        }

        public bool Horizonal
        {
            set { this.Orientation = value ? Orientation.Horizontal : Orientation.Vertical; }
        }

        public int BarThick
        {
            set { this.SplitterWidth = value; }
        }

        private int SplitSpan()
        {
            return (this.Orientation == Orientation.Horizontal) ? this.Height : this.Width;
        }

        private bool IsSized()
        {
            return SplitSpan() >= this.Panel1MinSize + this.Panel2MinSize + this.SplitterWidth;
        }

        /// <summary>
        /// Moves the splitter to the given percent. Until the control is big enough to hold both
        /// panels the percent is kept and applied on the next size change.
        /// </summary>
        public void SetSplitPercent(int percent)
        {
            splitPercent = percent;
            splitPending = true;
            ApplySplitPercent();
        }

        /// <summary>
        /// The splitter position in percent. While a set percent is not applied yet, or the control
        /// is too small to hold both panels, the last known percent is returned.
        /// </summary>
        public int GetSplitPercent()
        {
            if (!splitPending && IsSized())
            {
                int span = SplitSpan();
                splitPercent = (this.SplitterDistance * 100 + span / 2) / span;
            }
            return splitPercent;
        }

        private void ApplySplitPercent()
        {
            if (splitPending && IsSized())
            {
                splitPending = false;
                this.SplitterDistance = (SplitSpan() * splitPercent + 50) / 100;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ApplySplitPercent();
        }
    }
}
