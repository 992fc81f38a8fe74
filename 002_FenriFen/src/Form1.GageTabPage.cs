/*
 * Holds the nested windows and controls of Form1 that show text, a title bar with a help tip, and
 * a page of monitor gauges. ErrorForm and ReportForm are read-only text windows that hide instead
 * of closing, so one instance is shown again and again. cTitleBar is a status strip with one
 * centered label whose tooltip text comes from GetHelpStr. In cGageTabPage, ticking rows in the
 * monitor grid calls AddMonGage or RemoveMonGage, which sort monitor indexes into dial, on-off and
 * digital lists. SetGagePosition then grows or shrinks the GageCtl array to match those lists,
 * loads each gauge from the monitor and units tables, and places the gauges in a grid sized by
 * FindGageColCnt. The split between gauges and grid is kept in sync through the shared
 * MonSplitPercent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenriFen
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// A window with one read-only rich text box that fills it. Text is replaced whole by
        /// SetText or added a line at a time by AppendText. The window hides itself whenever it
        /// loses focus.
        /// </summary>
        public class ErrorForm : Form
        {
            private System.ComponentModel.IContainer components = null;
            private RichTextBox ErrorText;
            public ErrorForm()
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorForm));
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Text = "Error Report";
                this.Visible = false;
                this.Size = new System.Drawing.Size(400, 400);
                this.Icon = IxmetorIcon;

                this.ErrorText = new System.Windows.Forms.RichTextBox();
                this.Controls.Add(this.ErrorText);
                this.ErrorText.BackColor = System.Drawing.Color.LightYellow;
                this.ErrorText.BorderStyle = BorderStyle.None;
                this.ErrorText.Location = new System.Drawing.Point(0, 0);
                // This fixed size stops mattering once Dock is set to Fill below; the box then
                // tracks the client area as the window is resized.
                this.ErrorText.Size = new System.Drawing.Size(800, 800);
                this.ErrorText.Name = "ErrorText";
                this.ErrorText.ReadOnly = true;
                this.ErrorText.Dock = System.Windows.Forms.DockStyle.Fill;
                this.ErrorText.TabIndex = 2;
                this.ErrorText.Text = "";
            }
            /// <summary>
            /// Losing focus only hides the window. The instance and its text remain for the next
            /// Show.
            /// </summary>
            protected override void OnLostFocus(EventArgs e)
            {
                this.Visible = false;
                base.OnLostFocus(e);
            }
            /// <summary>
            /// Closing is cancelled and the window is hidden and cleared, so the same instance can
            /// be reused. A modal one (Product Help) closes: Mono keeps its owner disabled while
            /// the close of a modal form is cancelled.
            /// </summary>
            protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
            {
                this.Visible = false;
                ErrorText.Text = "";
                e.Cancel = !Modal;
                base.OnClosing(e);
            }
            public void ClearText()
            {
                ErrorText.Text = "";
            }
            public void AppendText(String strMsg)
            {
                // Each call adds the message and then a newline, so successive calls stack lines.
                // Each += rebuilds the whole text, so the cost grows with the length already
                // shown.
                ErrorText.Text += strMsg;
                ErrorText.Text += "\n";
            }
            public void SetText(String strMsg)
            {
                ErrorText.Text = strMsg;
            }
            protected override void Dispose(bool disposing)
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Same layout and behavior as ErrorForm, titled Report. The difference is that closing is
        /// cancelled in every case, while ErrorForm lets a modal instance close.
        /// </summary>
        public class ReportForm : Form
        {
            private System.ComponentModel.IContainer components = null;
            private RichTextBox ReportText;

            public ReportForm()
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportForm));
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Text = "Report";
                this.Visible = false;
                this.Size = new System.Drawing.Size(400, 400);
                this.Icon = IxmetorIcon;
                this.ReportText = new System.Windows.Forms.RichTextBox();
                this.Controls.Add(this.ReportText);
                this.ReportText.BackColor = System.Drawing.Color.LightYellow;
                this.ReportText.BorderStyle = BorderStyle.None;
                this.ReportText.Location = new System.Drawing.Point(0, 0);
                this.ReportText.Size = new System.Drawing.Size(800, 800);
                this.ReportText.Name = "ReportText";
                this.ReportText.ReadOnly = true;
                this.ReportText.Dock = System.Windows.Forms.DockStyle.Fill;
                this.ReportText.TabIndex = 2;
                this.ReportText.Text = "";
            }
            protected override void OnLostFocus(EventArgs e)
            {
                this.Visible = false;
                base.OnLostFocus(e);
            }
            protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
            {
                this.Visible = false;
                ReportText.Text = "";
                // Cancelled whether modal or not. The window is only hidden and emptied, so the
                // same instance takes the next report.
                e.Cancel = true;
                base.OnClosing(e);
            }
            public void ClearText()
            {
                ReportText.Text = "";
            }
            public void AppendText(String strMsg)
            {
                ReportText.Text += strMsg;
                ReportText.Text += "\n";
            }
            public void SetText(String strMsg)
            {
                ReportText.Text = strMsg;
            }
            protected override void Dispose(bool disposing)
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
        }
        /// <summary>
        /// A status strip used as a bar with one label. The label springs to fill the width and
        /// shows centered text, and a help tip chosen by HelpSel appears while the mouse is over
        /// it.
        /// </summary>
        public class cTitleBar : StatusStrip
        {
            public System.Windows.Forms.ToolStripStatusLabel ScnStatusLabel;
            /// <summary>
            /// Help index passed to GetHelpStr each time the mouse enters the label. It is set
            /// through SetToolTip.
            /// </summary>
            public int HelpSel;

            // The ball lights the bar by its BackColor; Mono does not repaint a tool strip when
            // only that changes.
            public new Color BackColor
            {
                get { return base.BackColor; }
                set
                {
                    // Comparing first means writing the color it already has causes no repaint.
                    if (base.BackColor != value)
                    {
                        base.BackColor = value;
                        Invalidate();
                    }
                }
            }

            public cTitleBar()
            {
                // An exception while building the label is swallowed, so the strip is still
                // created. SetText then reports any later problem through its own message box.
                try
                {
                    this.Dock = DockStyle.Fill;
                    this.ShowItemToolTips = true;
                    ScnStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
                    ScnStatusLabel.Text = "";
                    // Spring gives the label all of the strip's free width, so MiddleCenter
                    // centers the text across the whole bar.
                    ScnStatusLabel.Spring = true;
                    ScnStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    ScnStatusLabel.Font = ScnLabelFont;
                    ScnStatusLabel.MouseEnter += new System.EventHandler(ScnStatusLabel_MouseEnter);
                    ScnStatusLabel.MouseLeave += new System.EventHandler(ScnStatusLabel_MouseLeave);
                    this.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { ScnStatusLabel });
                }
                catch
                {
                }
            }
            private void ScnStatusLabel_MouseLeave(object sender, System.EventArgs e)
            {
                try
                {
                    // Hides the tip shown in MouseEnter, so it does not wait out its 30 second
                    // timeout.
                    toolTip1.Hide(this);
                }
                catch (Exception err)
                {
                    MessageBox.Show("cTitleBar MouseLeave " + err.Message);
                }
            }
            private void ScnStatusLabel_MouseEnter(object sender, System.EventArgs e)
            {
                try
                {
                    // The help text is looked up on every entry, so a SetToolTip call takes effect
                    // the next time the mouse arrives.
                    String HelpStr = GetHelpStr(HelpSel);

                    // X is the middle of the strip. Y is Bottom, which is Top plus Height in the
                    // parent's coordinates, used here as an offset inside the strip. For a strip
                    // at the top of its parent, that puts the tip just below it, shown for up to
                    // 30000 ms.
                    int X = this.Width / 2;
                    int Y = this.Bottom;
                    toolTip1.Show(HelpStr, this, X, Y, 30000);
                }
                catch (Exception err)
                {
                    MessageBox.Show("cTitleBar MouseEnter " + err.Message);
                }
            }
            public void SetText(string strTitle)
            {
                try
                {
                    ScnStatusLabel.Text = strTitle;
                }
                catch (Exception err)
                {
                    MessageBox.Show(err.Message);
                }
            }
            public void SetToolTip(int HelpIndex)
            {
                try
                {
                    // Only stores the index. No tip is shown until the mouse next enters the
                    // label.
                    HelpSel = HelpIndex;
                }
                catch (Exception err)
                {
                    MessageBox.Show("SetToolTip " + err.Message);
                }
            }
        }
        public class cBallVariable
        {
            public int MonitorSel;
            public int MatchData;
            public cBallVariable()
            {
                MonitorSel = 0;
                MatchData = 0;
            }
        }
        public class cOnOffCtl
        {
            public cOnOffCtl()
            {
            }
        }
        public class cDigitalCtl
        {
            public cDigitalCtl()
            {
            }
        }
        public partial class cGageTabPage : TabPage
        {
            /// <summary>
            /// Only the first GageCount entries are live gauges on Panel1. SetGagePosition creates
            /// and disposes entries from the end to match the three monitor lists.
            /// </summary>
            public GageOne.GageControl[] GageCtl;
            /// <summary>
            /// Dial color per monitor index, not per gauge. LoadGage reads it;
            /// GageControl_GageEvent and LoadGageColor write it.
            /// </summary>
            public Color[] GageColor;
            public int GageCount;
            /// <summary>
            /// Tick state per grid row, written by AddRemoveOneGage.
            /// </summary>
            public bool[] Selected;
            /// <summary>
            /// Grid pitch in pixels. FindGageColCnt may overwrite it on each layout, and
            /// GagePosition draws each gauge at 90% of it.
            /// </summary>
            public int GageBackDiameter;
            public int LeftGageMargin = 20;
            public int TopGageMargin = 10;


            /// <summary>
            /// Length of the three monitor lists, the color array, the row flags and the gauge
            /// array.
            /// </summary>
            public const int MaxGageCount = 128;
            public SplitBar GageSplit;
            public String Tab;
            public cView GageView;
            /// <summary>
            /// Monitor indexes shown one per gauge, in the order added. Only the first DialListCnt
            /// entries are valid.
            /// </summary>
            public int[] DialList;
            public int DialListCnt;
            public cOnOffCtl[] OnOffCtl;
            /// <summary>
            /// Monitor indexes whose units have exactly one step. Up to four of them share one
            /// gauge.
            /// </summary>
            public int[] OnOffList;
            public int OnOffListCnt;
            public const int MaxOnOffCount = 100;
            public int OnOffCount;
            public cDigitalCtl[] DigitalCtl;
            /// <summary>
            /// Monitor indexes whose units have zero steps. Up to two of them share one gauge.
            /// </summary>
            public int[] DigitalList;
            public int DigitalListCnt;
            public const int MaxDigitalCount = 100;
            public int DigitalCount;
            /// <summary>
            /// ToolTipRowAct holds the last row plus one whose tip was shown, so 0 means no row
            /// yet. With ToolTipRowPrior and ToolTipRowRepeat it decides in GridView_CellMouseLeave
            /// whether to hide the tip.
            /// </summary>
            private int ToolTipRowAct;
            private int ToolTipRowPrior;
            private int ToolTipRowRepeat;
            /// <summary>
            /// A count handed to every gauge by SetGageTimer. It only grows.
            /// </summary>
            private int GageHalfSecTimer;

            /// <summary>
            /// Allocates every array at full capacity before any control is built. It then places
            /// the gauge area in Panel1 of the split bar and the two-column monitor grid in Panel2,
            /// and hooks the grid, size and ini events.
            /// </summary>
            public cGageTabPage()
            {
                DialList = new int[MaxGageCount];
                OnOffList = new int[MaxGageCount];
                DigitalList = new int[MaxGageCount];
                GageCtl = new GageOne.GageControl[MaxGageCount];
                GageColor = new Color[MaxGageCount];
                Selected = new bool[MaxGageCount];
                GageCount = 0;
                GageBackDiameter = 200;
                OnOffCtl = new cOnOffCtl[MaxOnOffCount];
                DigitalCtl = new cDigitalCtl[MaxDigitalCount];

                // Every monitor starts with the same dark blue until LoadGageColor or a gauge
                // event changes its color.
                SetMonDefaultColors();

                this.DoubleBuffered = true;
                this.Location = new System.Drawing.Point(4, 22);
                this.Padding = new System.Windows.Forms.Padding(0);
                this.Dock = DockStyle.Fill;
                this.Size = new System.Drawing.Size(680, 340);
                this.UseVisualStyleBackColor = false;
                this.BorderStyle = BorderStyle.None;

                //GageSplit
                GageSplit = new SplitBar();
                GageSplit.Horizonal = true;
                GageSplit.BarThick = 8;
                this.Controls.Add(this.GageSplit);
                GageSplit.BorderStyle = System.Windows.Forms.BorderStyle.None;
                GageSplit.Dock = System.Windows.Forms.DockStyle.Fill;
                GageSplit.Location = new System.Drawing.Point(0, 61);
                GageSplit.Name = "GageSplit";
                GageSplit.Size = new System.Drawing.Size(735, 298);
                GageSplit.TabIndex = 5;
                GageSplit.Panel1.BackgroundImage = BackImage;
                GageSplit.Size = new System.Drawing.Size(735, 298);
                GageSplit.TabIndex = 5;

                //GageView
                GageView = new cView();
                GageSplit.Panel2.Controls.Add(this.GageView);
                this.GageView.View.AllowUserToAddRows = false;
                this.GageView.View.AllowUserToDeleteRows = false;
                this.GageView.View.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
                this.GageView.View.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                this.GageView.View.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[]{new System.Windows.Forms.DataGridViewCheckBoxColumn()});
                this.GageView.View.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[]{new System.Windows.Forms.DataGridViewTextBoxColumn()});
                this.GageView.Dock = System.Windows.Forms.DockStyle.Fill;
                this.GageView.Location = new System.Drawing.Point(0, 0);
                this.GageView.View.RowHeadersVisible = false;
                this.GageView.Size = new System.Drawing.Size(0, 5000);
                this.GageView.View.CurrentCellChanged += new System.EventHandler(this.GageView_CurrentCellChanged);
                this.GageView.View.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GageView_KeyDown);
                this.GageView.View.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.GageView_CellMouseClick);
                this.GageView.View.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.GageView_ColumnHeaderMouseClick);
                this.GageView.TabIndex = 0;
                this.GageView.View.RtClickOff = true;

                this.GageView.Dock = DockStyle.Fill;
                this.GageView.View.Dock = DockStyle.Fill;
                this.GageView.View.AutoResizeRows();
                this.GageView.View.AutoResizeColumns();

                // Column 0 is read-only, so its tick changes only through AddRemoveOneGage,
                // AddRemoveAllGages and RemoveAllGages, never by direct cell editing.
                this.GageView.View.Columns[0].HeaderText = "All";
                this.GageView.View.Columns[0].SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
                this.GageView.View.Columns[0].ReadOnly = true;
                this.GageView.View.Columns[0].Width = 40;
                this.GageView.View.Columns[0].MinimumWidth = 40;
                this.GageView.View.Columns[0].AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;

                // Name column. LoadGageSelView fills it with the monitor name and sets the monitor
                // help as each cell's tooltip.
                this.GageView.View.Columns[1].HeaderText = "Name";
                this.GageView.View.Columns[1].SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
                this.GageView.View.Columns[1].ReadOnly = true;
                this.GageView.View.Columns[1].Width = 40;
                this.GageView.View.Columns[1].AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;

                this.Enter += new System.EventHandler(this.cGageTabPage_Enter);
                // A split value loaded from the ini arrives as a percent and is applied straight
                // to the split bar.
                IniEvent += new IniEventHandler(cGageTabPage_IniEvent);
                // Any change in the gauge panel's size republishes the split percent and lays the
                // gauges out again.
                GageSplit.Panel1.SizeChanged += new System.EventHandler(this.Panel1_SizeChanged);
                GageSplit.Panel2.SizeChanged += new System.EventHandler(this.Panel2_SizeChanged);
                GageView.View.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(GridView_CellMouseEnter);
                GageView.View.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(GridView_CellMouseLeave);
            }

            /// <summary>
            /// Fills all MaxGageCount slots, not just the used ones, so any monitor index below the
            /// capacity has a color.
            /// </summary>
            public void SetMonDefaultColors()
            {
                Color color = Color.FromArgb(0, 0, 160);
                for (int i = 0; i < MaxGageCount; i++)
                {
                    GageColor[i] = color;
                }
            }
            /// <summary>
            /// Resets all four sub-dial colors on each live gauge and redraws it. GageColor is left
            /// unchanged, so the next LoadGage for a slot puts the monitor's stored color back.
            /// </summary>
            public void SetGageDefaultColors()
            {
                Color color = Color.FromArgb(0, 0, 160);

                for (int i = 0; i < GageCount; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        GageCtl[i].DialColor[j] = color;
                    }
                    GageCtl[i].Invalidate(true);
                    GageCtl[i].RedrawBmp();
                }
            }

            /// <summary>
            /// Each call adds one to the counter and copies the same value to every live gauge,
            /// which is then repainted.
            /// </summary>
            public void SetGageTimer()
            {
                GageHalfSecTimer++;
                for (int i = 0; i < GageCount; i++)
                {
                    GageCtl[i].HalfSecTimer = GageHalfSecTimer;
                    GageCtl[i].Invalidate(true);
                }
            }

            /// <summary>
            /// Hides the tip only when the row left differs from the one handled last time. For
            /// example, entering row 2's name sets Act to 3. The first leave finds Prior 0, so
            /// Repeat becomes 0 and the tip is hidden. Leaving again while Act is still 3 finds
            /// Prior equal to Act, so Repeat grows and the tip stays shown until its 30 s timeout.
            /// </summary>
            private void GridView_CellMouseLeave(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
            {
                if (ToolTipRowPrior == ToolTipRowAct)
                {
                    ToolTipRowRepeat++;
                }
                else
                {
                    ToolTipRowRepeat = 0;
                }
                ToolTipRowPrior = ToolTipRowAct;
                if (ToolTipRowRepeat == 0)
                {
                    toolTip1.Hide(this.GageView);
                }
            }
            /// <summary>
            /// Only cells of the Name column in data rows show a tip. Header rows have RowIndex -1
            /// and are skipped.
            /// </summary>
            private void GridView_CellMouseEnter(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
            {
                int RowIndex = e.RowIndex;
                int ColIndex = e.ColumnIndex;

                if ((ColIndex == 1) && (RowIndex >= 0))
                {
                    // X is the column's help position shifted 40 pixels right. Y is the row's help
                    // position.
                    int X = GageView.View.xHelpLocation(ColIndex) + 40;
                    int Y = GageView.View.yHelpLocation(RowIndex);

                    int MonSel = RowIndex;

                    // In this mode each row maps to MonSelList, whose entries are one-based. For
                    // example, an entry of 7 means monitor 6, and an entry of 0 gives -1, which is
                    // skipped below.
                    if (MffVersion == 3)
                    {
                        MonSel = (MonSelList[RowIndex] - 1);
                    }
                    if (MonSel >= 0)
                    {
                        String HelpStr = GetMonitorHelp(MonSel);
                        toolTip1.Show(HelpStr, this.GageView, X, Y, 30000);
                        // Stored plus one so that 0 stays free to mean no row.
                        ToolTipRowAct = RowIndex + 1;
                    }
                }
            }

            /// <summary>
            /// Raised by a gauge with the monitor index and its new dial color. The color is kept
            /// per monitor, and ReqIniSave is set.
            /// </summary>
            private void GageControl_GageEvent(int MonIndex, Color DialColor)
            {
                GageColor[MonIndex] = DialColor;
                ReqIniSave = true;
            }

            private void cGageTabPage_IniEvent(int distance)
            {
                GageSplit.SetSplitPercent(distance);
            }

            /// <summary>
            /// Each time the page is entered, it reapplies the shared split percent, which another
            /// view may have changed.
            /// </summary>
            private void cGageTabPage_Enter(object sender, System.EventArgs e)
            {
                GageSplit.SetSplitPercent(MonSplitPercent);
            }

            private void Panel1_SizeChanged(object sender, System.EventArgs e)
            {
                // Reads the new percent back from the split bar and passes it to MonSplitChanged,
                // then lays the gauges out for the new panel size.
                MonSplitPercent = GageSplit.GetSplitPercent();
                MonSplitChanged.Invoke(MonSplitPercent);
                SetGagePosition();
            }

            private void Panel2_SizeChanged(object sender, System.EventArgs e)
            {
                // Keeps the tick column at 40 pixels when the grid panel resizes.
                if (this.GageView.View.ColumnCount >= 1)
                {
                    this.GageView.View.Columns[0].Width = 40;
                }
            }

            public void LoadGageColor(int MonSel, Color Dial)
            {
                // Indexes at or above the capacity are ignored rather than written.
                if (MonSel < MaxGageCount)
                {
                    GageColor[MonSel] = Dial;
                }
            }
            public void LoadGageTab(String Buff)
            {
                Tab = Buff;
            }
            /// <summary>
            /// Fills the grid with one row per monitor, or per MonSelList entry when MffVersion is
            /// 3. A row is added only when the grid is still short of that index, so calling again
            /// does not duplicate rows. Later calls keep existing ticks and names, and only refresh
            /// each row's tooltip.
            /// </summary>
            public void LoadGageSelView()
            {
                String MonName;

                int MonSel;
                int TotalCnt = MonitorsActive;
                if (MffVersion == 3)
                {
                    TotalCnt = MonSelListCount;
                }
                for (int gageIndex = 0; gageIndex < TotalCnt; gageIndex++)
                {
                    MonSel = gageIndex;

                    if (MffVersion == 3)
                    {
                        MonSel = MonSelList[gageIndex] - 1;
                    }
                    if (MonSel >= 0)
                    {
                        MonName = GetMonitorName(MonSel);

                        object[] GageArr = { false, MonName };

                        if (GageView.View.Rows.Count <= gageIndex)
                        {
                            GageView.View.Rows.Add(GageArr);
                        }

                        GageView.View[1, gageIndex].ToolTipText = GetMonitorHelp(MonSel);
                    }
                }
                GageView.Invalidate();
            }
            /// <summary>
            /// Sorts a grid row's monitor into a list by its units' TotalSteps: 1 goes to on-off, 0
            /// to digital, anything else to dial. For example, TotalSteps 10 puts the monitor in
            /// DialList. A monitor already in its list is not added twice. The gauges themselves
            /// change only at the next SetGagePosition.
            /// </summary>
            public void AddMonGage(int row)
            {
                int MonSel = row;

                if (MffVersion == 3)
                {
                    MonSel = MonSelList[row] - 1;
                }
                int UnitsSel = GetMonUnitSel(MonSel);

                // The step count comes from the units entry for the current language, so a
                // language change can move a monitor to another list on its next add.
                int TotalSteps = UnitsList[UnitsSel].LangList[LangSelect].TotalSteps;

                int gageType = 0;

                if (TotalSteps == 1)
                {
                    gageType = 1;
                }
                if (TotalSteps == 0)
                {
                    gageType = 2;
                }
                switch (gageType)
                {
                    case 0:
                        if (!DialListContains(MonSel))
                        {
                            this.DialList[this.DialListCnt++] = MonSel;
                        }
                        break;

                    case 1:
                        if (!OnOffListContains(MonSel))
                        {
                            this.OnOffList[this.OnOffListCnt++] = MonSel;
                        }
                        break;

                    case 2:
                        if (!DigitalListContains(MonSel))
                        {
                            this.DigitalList[this.DigitalListCnt++] = MonSel;
                        }
                        break;

                    default:
                        break;
                }
            }

            /// <summary>
            /// Linear scan of the valid part of the list. The same applies to the two checks below.
            /// </summary>
            private bool DigitalListContains(int MonSel)
            {
                for (int i = 0; i < DigitalListCnt; i++)
                {
                    if (DigitalList[i] == MonSel)
                    {
                        return true;
                    }
                }
                return false;
            }

            private bool OnOffListContains(int MonSel)
            {
                for (int i = 0; i < OnOffListCnt; i++)
                {
                    if (OnOffList[i] == MonSel)
                    {
                        return true;
                    }
                }
                return false;
            }

            private bool DialListContains(int MonSel)
            {
                for (int i = 0; i < DialListCnt; i++)
                {
                    if (DialList[i] == MonSel)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Removes the row's monitor from all three lists, since its list is not recorded.
            /// Walking each list from the end means the shift in Remove*Index never skips an entry
            /// that was not yet checked.
            /// </summary>
            public void RemoveMonGage(int row)
            {
                int MonSel = row;
                if (MffVersion == 3)
                {
                    MonSel = MonSelList[row] - 1;
                }
                for (int i = DialListCnt - 1; i >= 0; i--)
                {
                    if (MonSel == DialList[i])
                    {
                        RemoveDialIndex(i);
                    }
                }
                for (int j = OnOffListCnt - 1; j >= 0; j--)
                {
                    if (MonSel == OnOffList[j])
                    {
                        RemoveOnOffIndex(j);
                    }
                }
                for (int k = DigitalListCnt - 1; k >= 0; k--)
                {
                    if (MonSel == DigitalList[k])
                    {
                        RemoveDigitalIndex(k);
                    }
                }
            }
            /// <summary>
            /// Closes the gap by shifting later entries left. For example, [4, 9, 2] with count 3
            /// and index 1 becomes [4, 2] with count 2; the slot past the count keeps a stale 2,
            /// which is never read. The on-off and digital versions below work the same way.
            /// </summary>
            public void RemoveDialIndex(int index)
            {
                if (DialListCnt > 0)
                {
                    for (int i = index; i < (DialListCnt - 1); i++)
                    {
                        DialList[i] = DialList[i + 1];
                    }
                    DialListCnt--;
                }
            }
            public void RemoveOnOffIndex(int index)
            {
                if (OnOffListCnt > 0)
                {
                    for (int i = index; i < (OnOffListCnt - 1); i++)
                    {
                        OnOffList[i] = OnOffList[i + 1];
                    }
                    OnOffListCnt--;
                }
            }
            public void RemoveDigitalIndex(int index)
            {
                if (DigitalListCnt > 0)
                {
                    for (int i = index; i < (DigitalListCnt - 1); i++)
                    {
                        DigitalList[i] = DigitalList[i + 1];
                    }
                    DigitalListCnt--;
                }
            }

            /// <summary>
            /// Number of gauges needed: dials take one each, digitals two per gauge rounded up, and
            /// on-offs four per gauge rounded up. For example, 3 dials, 3 digitals and 5 on-offs
            /// give 3 + 2 + 2 = 7.
            /// </summary>
            public void SetGagePosition()
            {
                int TotalCount = this.DialListCnt + (DigitalListCnt + 1) / 2 + (OnOffListCnt + 3) / 4;

                // Surplus gauges are removed from the end and disposed. New ones are appended to
                // Panel1 and subscribed to GageEvent, so every index below GageCount holds a live
                // control before loading.
                while (this.GageCount > TotalCount)
                {
                    this.GageCount--;
                    this.GageSplit.Panel1.Controls.Remove(this.GageCtl[this.GageCount]);
                    this.GageCtl[this.GageCount].Dispose();
                }
                while (this.GageCount < TotalCount)
                {
                    this.GageCtl[this.GageCount] = new GageOne.GageControl();
                    this.GageSplit.Panel1.Controls.Add(this.GageCtl[this.GageCount]);
                    this.GageCtl[this.GageCount].GageEvent += new GageOne.GageControl.GageEventHandler(this.GageControl_GageEvent);
                    this.GageCount++;
                }

                // The order matches the index math. Dials fill gauges from 0, digitals follow at
                // DialListCnt, and on-offs follow after the digital gauges.
                this.LoadDialGage();
                this.LoadDigitalGage();
                this.LoadOnOffGage();
                // Apart from returning the column count, this call may change GageBackDiameter,
                // which GagePosition reads, so it must run before any gauge is placed.
                int MaxCol = FindGageColCnt(this.GageCount);

                for (int i = 0; i < this.GageCount; i++)
                {
                    this.GagePosition(i, MaxCol);

                    // Only gauges in dial mode rebuild their bitmap here.
                    if (GageCtl[i].DisplayMode == 0)
                    {
                        GageCtl[i].RedrawBmp();
                    }
                }

                this.Invalidate(true);
            }

            /// <summary>
            /// Places gauges row by row. For example, with MaxCol 3 and pitch 200, gauge 4 is at
            /// row 1, column 1: Top 210, Left 220, and 180 pixels square. With MaxCol 0 there are
            /// no gauges, so nothing moves.
            /// </summary>
            public void GagePosition(int GageNumber, int MaxCol)
            {
                GageOne.GageControl gc = this.GageCtl[GageNumber];

                if (MaxCol > 0)
                {
                    int Row = GageNumber / MaxCol;
                    int Col = GageNumber % MaxCol;

                    gc.Top = (Row * GageBackDiameter) + TopGageMargin;
                    gc.Left = (Col * GageBackDiameter) + LeftGageMargin;
                    gc.TotalDiameter = (int)(GageBackDiameter * 0.9f);

                    gc.Width = gc.TotalDiameter;
                    gc.Height = gc.TotalDiameter;
                }
            }

            /// <summary>
            /// Each dial monitor gets its own gauge, at the same index as in DialList, using
            /// sub-dial 0.
            /// </summary>
            public void LoadDialGage()
            {
                for (int i = 0; i < DialListCnt; i++)
                {
                    int MonSel = DialList[i];

                    LoadGage(i, 0, MonSel);
                    this.GageCtl[i].DisplayMode = 0;
                }
            }

            private void LoadOnOffGage()
            {
                for (int i = 0; i < OnOffListCnt; i++)
                {
                    int MonSel = OnOffList[i];

                    // Four on-off monitors share a gauge after the dial and digital ones. For
                    // example, with 3 dials and 3 digitals, on-off 5 goes to gauge 3 + 2 + 1 = 6,
                    // sub-dial 1.
                    int GageSel = DialListCnt + (DigitalListCnt + 1) / 2 + (i / 4);
                    int SubGage = i % 4;
                    LoadGage(GageSel, SubGage, MonSel);
                    this.GageCtl[GageSel].DisplayMode = 1;
                }
            }

            public void LoadDigitalGage()
            {
                for (int i = 0; i < DigitalListCnt; i++)
                {
                    int MonSel = DigitalList[i];

                    // Two digital monitors share a gauge after the dials. For example, digital 2
                    // with 3 dials goes to gauge 4, sub-dial 0.
                    int GageSel = DialListCnt + (i / 2);
                    int SubGage = i % 2;
                    LoadGage(GageSel, SubGage, MonSel);
                    this.GageCtl[GageSel].DisplayMode = 2;
                }
            }

            /// <summary>
            /// Finds the largest square pitch at which TotalCnt gauges fit. The first pass splits
            /// the width into 1 to 10 columns. The second splits the height into 1 to 10 rows and
            /// takes a fit only if it is no smaller than the pitch already chosen. For example,
            /// with a 600×300 area and 5 gauges, the first pass fits at pitch 150 (4 columns, 2
            /// rows) and the second agrees. If nothing fits, the result is 1 column and the old
            /// pitch is kept.
            /// </summary>
            private int FindGageColCnt(int TotalCnt)
            {
                if (TotalCnt <= 0)
                {
                    return 0;
                }
                int MaxCol = 1;
                int maxWidth = GageSplit.Panel1.Width - LeftGageMargin;

                if (maxWidth < 0)
                {
                    maxWidth = 0;
                }

                int maxHeight = GageSplit.Panel1.Height - TopGageMargin;

                //First Prefer horizontal, or no slanting
                for (int repCnt = 1; repCnt <= 10; repCnt++)
                {
                    int BackDiameter = maxWidth / repCnt;

                    // Prevents a division by zero when the area is narrower than the split count.
                    if (BackDiameter == 0)
                    {
                        BackDiameter++;
                    }
                    int colCnt = maxWidth / BackDiameter;
                    int rowCnt = maxHeight / BackDiameter;

                    if ((rowCnt * colCnt) >= TotalCnt)
                    {
                        MaxCol = colCnt;
                        GageBackDiameter = BackDiameter;
                        break;
                    }
                }

                for (int repCnt = 1; repCnt <= 10; repCnt++)
                {
                    int BackDiameter = maxHeight / repCnt;

                    if (BackDiameter == 0)
                    {
                        BackDiameter++;
                    }
                    // Each later split only gets smaller, so once the pitch drops below the
                    // current pick, no larger fit remains.
                    if (BackDiameter < GageBackDiameter)
                    {
                        break;
                    }
                    int colCnt = maxWidth / BackDiameter;
                    int rowCnt = maxHeight / BackDiameter;

                    if ((rowCnt * colCnt) >= TotalCnt)
                    {
                        MaxCol = colCnt;
                        GageBackDiameter = BackDiameter;
                        break;
                    }
                }
                return MaxCol;
            }

            /// <summary>
            /// Fills one sub-dial of a gauge from the monitor, its units in the current language,
            /// and its live value. DisplayCount becomes SubGage + 1, so filling sub-dials in
            /// increasing order leaves it at the number filled. A null gauge slot is skipped.
            /// </summary>
            public void LoadGage(int GageSel, int SubGage, int MonSel)
            {
                GageOne.GageControl gc = this.GageCtl[GageSel];

                if (gc != null)
                {
                    gc.MonSrcList[SubGage] = MonSel;
                    gc.NameList[SubGage] = MonitorList[MonSel].Name;
                    gc.DisplayCount = SubGage + 1;
                    int UnitsSel = MonitorList[MonSel].UnitsSel;
                    int LimitsSel = MonitorList[MonSel].LimitsSel;
                    gc.DisplayUnits[SubGage] = GetUnitsText(UnitsSel, LimitsSel);
                    gc.DisplayDp[SubGage] = GetFmtStr(UnitsSel, LimitsSel);
                    gc.TicTotalSteps = UnitsList[UnitsSel].LangList[LangSelect].TotalSteps;
                    gc.TicStepSize = UnitsList[UnitsSel].LangList[LangSelect].StepSize;
                    gc.TicStart = UnitsList[UnitsSel].LangList[LangSelect].StepStart;
                    gc.TicDecPlaces = UnitsList[UnitsSel].LangList[LangSelect].DecPlaces;
                    gc.TicMinors = UnitsList[UnitsSel].LangList[LangSelect].MinorTics;
                    gc.MonValue[SubGage] = GetMonBinData(MonSel);
                    gc.MinMon = UnitsList[UnitsSel].LangList[LangSelect].GageMin;
                    gc.MaxMon = UnitsList[UnitsSel].LangList[LangSelect].GageMax;
                    gc.DialColor[SubGage] = GageColor[MonSel];

                    double ArcValue_FA = GetArcValue(MonSel, MonitorList[MonSel].strArcMathFA);
                    double ArcValue_FB = GetArcValue(MonSel, MonitorList[MonSel].strArcMathFB);
                    double ArcValue_BA = GetArcValue(MonSel, MonitorList[MonSel].strArcMathBA);
                    double ArcValue_BB = GetArcValue(MonSel, MonitorList[MonSel].strArcMathBB);
                    gc.BlinkOn[SubGage] = GetBlinkOn(MonSel, MonitorList[MonSel].strBlinkMath);

                    // Reset to dial mode here. The loaders for on-off and digital gauges set their
                    // own mode after this call returns.
                    gc.DisplayMode = 0;

                    // The four arc values are computed on every load, but the gauge is repainted
                    // and its bitmap rebuilt only when one of them has changed.
                    if ((gc.ArcValueFA != ArcValue_FA) ||
                        (gc.ArcValueFB != ArcValue_FB) ||
                        (gc.ArcValueBA != ArcValue_BA) ||
                        (gc.ArcValueBB != ArcValue_BB))
                    {
                        gc.ArcValueFA = ArcValue_FA;
                        gc.ArcValueFB = ArcValue_FB;
                        gc.ArcValueBA = ArcValue_BA;
                        gc.ArcValueBB = ArcValue_BB;
                        gc.Invalidate(true);
                        gc.RedrawBmp();
                    }
                }
            }
            /// <summary>
            /// An empty expression counts as 0. The value then always passes through ForwardMath
            /// with the monitor's units and limits, so even 0 can come back converted.
            /// </summary>
            public double GetArcValue(int MonSel, String strMath)
            {
                double ArcValue = 0;
                if (strMath.Length > 0)
                {
                    cXyList Cv = CalcVarMath(strMath);
                    ArcValue = Cv.Value;
                }
                int UnitsSel = GetMonUnitSel(MonSel);
                int LimitsSel = GetMonLimitSel(MonSel);
                ArcValue = ForwardMath(ArcValue, UnitsSel, LimitsSel);

                return ArcValue;
            }

            /// <summary>
            /// An empty expression gives 0. Otherwise the expression's value is converted to an int
            /// by ConvertToInt32.
            /// </summary>
            public int GetBlinkOn(int MonSel, String strMath)
            {
                double MatchNum = 0;
                if (strMath.Length > 0)
                {
                    cXyList Cv = CalcVarMath(strMath);
                    MatchNum = Cv.Value;
                }
                return ConvertToInt32(MatchNum);
            }

            /// <summary>
            /// Toggles every row as a group. If any row is unticked, all unticked rows are ticked
            /// and added. Only when every row is ticked are all of them unticked and removed. For
            /// example, with 3 of 5 ticked, the other 2 are added. Selection highlight is cleared
            /// on every row, and the layout is redone once at the end.
            /// </summary>
            private void AddRemoveAllGages()
            {
                int TotalCnt = 0;
                int maxCnt = GageView.View.RowCount;

                for (int rowSel = 0; rowSel < maxCnt; rowSel++)
                {
                    if (GageView.View[0, rowSel].Value.Equals(true))
                    {
                        TotalCnt++;
                    }
                }
                for (int rowSel = 0; rowSel < maxCnt; rowSel++)
                {
                    if (TotalCnt < maxCnt)
                    {
                        if (GageView.View[0, rowSel].Value.Equals(false))
                        {
                            AddMonGage(rowSel);
                            GageView.View[0, rowSel].Value = true;
                        }
                    }
                    else
                    {
                        if (GageView.View[0, rowSel].Value.Equals(true))
                        {
                            RemoveMonGage(rowSel);
                            GageView.View[0, rowSel].Value = false;
                        }
                    }
                    GageView.View[0, rowSel].Selected = false;
                    GageView.View[1, rowSel].Selected = false;
                }
                SetGagePosition();
            }

            /// <summary>
            /// Unticks and removes every ticked row, then lays out once. The rows stay in the grid.
            /// </summary>
            public void RemoveAllGages()
            {
                for (int rowSel = 0; rowSel < this.GageView.View.RowCount; rowSel++)
                {
                    if (GageView.View[0, rowSel].Value.Equals(true))
                    {
                        RemoveMonGage(rowSel);
                        GageView.View[0, rowSel].Value = false;
                    }
                }
                SetGagePosition();
            }


            /// <summary>
            /// A left click on a data row toggles the current cell's row; the clicked row index is
            /// not passed on.
            /// </summary>
            private void GageView_CellMouseClick(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
            {
                if (e.Button.Equals(System.Windows.Forms.MouseButtons.Left))
                {
                    if (e.RowIndex >= 0)
                    {
                        AddRemoveOneGage();
                    }
                }
            }
            // Mono raises no cell click for the column header, so the header's own event is used.
            private void GageView_ColumnHeaderMouseClick(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
            {
                if (e.Button.Equals(System.Windows.Forms.MouseButtons.Left))
                {
                    AddRemoveAllGages();
                }
            }
            /// <summary>
            /// Space toggles the current row. Enter runs the same all-rows toggle as a header
            /// click.
            /// </summary>
            private void GageView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Space)
                {
                    AddRemoveOneGage();
                }
                if (e.KeyCode == Keys.Enter)
                {
                    AddRemoveAllGages();
                }
            }
            /// <summary>
            /// Highlights both cells of the current row, so the whole row shows as selected.
            /// </summary>
            private void GageView_CurrentCellChanged(object sender, System.EventArgs e)
            {
                if (GageView.View.CurrentCell != null)
                {
                    int rowSel = GageView.View.CurrentCell.RowIndex;
                    GageView.View[0, rowSel].Selected = true;
                    GageView.View[1, rowSel].Selected = true;
                }
            }

            /// <summary>
            /// Flips the tick of the current row, records it in Selected, and adds or removes the
            /// monitor to match before relaying out the gauges.
            /// </summary>
            private void AddRemoveOneGage()
            {
                int rowSel = GageView.View.CurrentCell.RowIndex;

                Selected[rowSel] = GageView.View[0, rowSel].Value.Equals(false);
                GageView.View[0, rowSel].Value = Selected[rowSel];
                if (Selected[rowSel])
                {
                    AddMonGage(rowSel);
                }
                else
                {
                    RemoveMonGage(rowSel);
                }
                SetGagePosition();
                // Selects the row's cells again after the layout, so the row stays highlighted.
                GageView.View[0, rowSel].Selected = true;
                GageView.View[1, rowSel].Selected = true;
            }
            /// <summary>
            /// The base call runs first so the new size is in place before the gauges are relaid
            /// out.
            /// </summary>
            protected override void OnResize(System.EventArgs eventargs)
            {
                base.OnResize(eventargs);
                SetGagePosition();
            }
        }
        public partial class cGageTabCtl : TabControl
        {
            public TextBox tabTextBox;
            public Rectangle[] butR;
            public Rectangle[] NameR;
            public int TabRepeat;
        }
    }
}
