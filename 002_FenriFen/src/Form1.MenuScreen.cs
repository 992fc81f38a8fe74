/*
 * Builds two parts of the screen. One is an owner-drawn tab control: each tab has a name area and
 * a square button area, hovering then left-clicking the button removes a tab, and right-clicking
 * the name opens a rename dialog. The other is a menu panel: a title bar above a three-column
 * Function/Value/Units grid whose rows hold settings. Rows are loaded from comma-separated
 * name/unit strings into the parallel per-row arrays DataName, RawData and SettingSel, then drawn
 * by the MFF2 or MFF3 path chosen by Form1.MffVersion. Edits come back through the grid's
 * DataViewEvent, where they are converted to raw values, clamped, stored and flagged for redraw.
 */
using System;
using System.ComponentModel;
using System.IO.Ports; // for COM port constants
using System.Web;  //used to support % Base64 Code
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;

namespace FenriFen
{
  public partial class Form1 : System.Windows.Forms.Form
  {

  public partial class cGageTabCtl : System.Windows.Forms.TabControl
  {

    /// <summary>
    /// Index of the selected tab whose button area the mouse is over, or -1. MouseMove writes it,
    /// and DrawOnTab and MouseClick read it.
    /// </summary>
    public int TabX = -1;
    /// <summary>
    /// Index of the tab being renamed, or -1. MouseClick sets it only for the duration of the
    /// rename dialog.
    /// </summary>
    public int NameX = -1;



    public cGageTabCtl()
    {
      // One slot per tab for the button and name rectangles recorded by DrawOnTab. A tab index of
      // 32 or more would fall outside these arrays.
      butR  = new Rectangle[32];
      NameR = new Rectangle[32];
      TabX = -1;
      NameX = -1;

      this.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Location = new System.Drawing.Point(0, 0);
      this.SelectedIndex = 0;
      this.Size = new System.Drawing.Size(292, 266);
      this.TabIndex = 0;
      this.DrawItem += new DrawItemEventHandler(this.DrawOnTab);
      this.MouseMove += new MouseEventHandler(cGageTabCtl_MouseMove);
      this.MouseClick += new MouseEventHandler(cGageTabCtl_MouseClick);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      // The background image is drawn first so that the base painting lands on top of it.
      Rectangle bgR = new Rectangle(0, -20, 800, 20 );
      e.Graphics.DrawImage(DlgBackImage, bgR);
      base.OnPaint(e);
    }

    /// <summary>
    /// Repaints every tab on each DrawItem call, not only e.Index. A 100x24 tab at X=0 gets a
    /// button square X=76, width 24, shrunk by 24/8=3 to X=79, width 18. Its name area of width 76
    /// is shrunk by 3 horizontally and 1 vertically to X=3, width 70. The selected tab is white
    /// with an orange strip; the others are WhiteSmoke.
    /// </summary>
    private void DrawOnTab(Object sender, DrawItemEventArgs e)
    {
      Graphics parentGraphics = e.Graphics;
      Pen RedPen = new Pen(Color.Red);
      Pen BlackPen = new Pen(Color.Black);
      StringFormat sf = new StringFormat();
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = StringAlignment.Center;
      SolidBrush blackBrush = new SolidBrush(Color.Black);
      SolidBrush whiteBrush = new SolidBrush(Color.White);
      SolidBrush whPlusBrush = new SolidBrush(Color.WhiteSmoke);
      SolidBrush orangeBrush = new SolidBrush(Color.Orange);
      Rectangle tbR;   // tab rectangle
      Rectangle butR;  // button rectangle
      Rectangle disR;  // display rectangle
      Rectangle outR;  // outline rectangle

      for (int index = 0; index < TabCount; index++)
      {
        tbR = GetTabRect(index);
        // Orange selection strip covering the top eighth of the tab.
        Rectangle selR = new Rectangle(tbR.X, tbR.Y, tbR.Width, tbR.Height / 8);
        // One pixel narrower on each side, so neighbouring tab fills do not touch.
        Rectangle tabR = new Rectangle(tbR.X + 1, tbR.Y, tbR.Width - 2, tbR.Height);
        if (index == SelectedIndex)
        {
          parentGraphics.FillRectangle(whiteBrush, tabR);
          parentGraphics.FillRectangle(orangeBrush, selR);
        }
        else
        {
          parentGraphics.FillRectangle(whPlusBrush, tabR);
        }

        if (index < TabCount)
        {
          // button rectangle
          butR = new Rectangle(tbR.X, tbR.Y, tbR.Width, tbR.Height);
          butR.X = tbR.Left + tbR.Width - tbR.Height;
          butR.Width = tbR.Height;

          // display rectangle
          disR = tbR;
          disR.Width = tbR.Width - butR.Width;
          disR.Inflate(-3, -1);
          
          // outline rectangle
          int outside = tbR.Height / 8;
          butR.Inflate(-outside, -outside);

          string tabName = TabPages[index].Text;
          if (index == 0)
          {
            tabName = "Monitor"; // used to get confused during close
          }
          // With three or more tabs, the last tab's label is drawn empty. With exactly two tabs,
          // index 1 fails the index>1 test and keeps its name.
          if (index > 1)
          {
            if (index == (TabCount - 1))
            {
              tabName = "";
            }
          }
          parentGraphics.DrawString(tabName, e.Font, blackBrush, disR, sf);
          outR = new Rectangle(butR.Left, butR.Top, butR.Width, butR.Height);

          // The mouse handlers hit-test against these stored rectangles, so they match the last
          // paint rather than the current layout.
          this.butR[index] = butR;
          this.NameR[index] = disR;

          // A mark is drawn only on the selected tab, never on tab 0, and only while more than two
          // tabs exist. When the mouse hovers over the button it gets a red X and a black frame;
          // otherwise a smaller black X inset by 4 pixels per side (Inflate -2 plus the 2-pixel
          // offsets).
          if (index > 0)
          {
            if (index == this.SelectedIndex)
            {
              if (TabCount > 2)
              {
                if (TabX == index)
                {
                  if (TabCount > 1) //You must have at least one tab
                  {
                    parentGraphics.DrawLine(RedPen, outR.Left, outR.Top,
                                                    outR.Right, outR.Bottom);
                    parentGraphics.DrawLine(RedPen, outR.Left, outR.Bottom,
                                                    outR.Right, outR.Top);
                    parentGraphics.DrawRectangle(BlackPen, butR);
                  }
                }
                else
                {
                  outR.Inflate(-2, -2);
                  parentGraphics.DrawLine(BlackPen, outR.Left + 2, outR.Top + 2,
                                                    outR.Right - 2, outR.Bottom - 2);
                  parentGraphics.DrawLine(BlackPen, outR.Left + 2, outR.Bottom - 2,
                                                    outR.Right - 2, outR.Top + 2);
                }
              }
            }
          }
        }
      }
      RedPen.Dispose();
      BlackPen.Dispose();
      sf.Dispose();
      blackBrush.Dispose();
      whiteBrush.Dispose();
      orangeBrush.Dispose();
      whPlusBrush.Dispose();
    }


  /// <summary>
  /// Hover tracking. X becomes the selected index only when the pointer is inside that tab's stored
  /// button rectangle. A change of state resets TabRepeat and repaints. Otherwise TabRepeat counts
  /// consecutive move events in the same state, capped at 100; MouseClick uses it as the delete
  /// arm.
  /// </summary>
  private void cGageTabCtl_MouseMove(object sender, MouseEventArgs e)
  {
    int X = -1;
    if (this.SelectedIndex > 0)
    {
      if (this.SelectedIndex < TabCount)
      {
        if (this.butR[this.SelectedIndex].Contains(new Point(e.X, e.Y)))
        {
          X = this.SelectedIndex;
        }
      }
    }

    if (X != TabX)
    {
      TabRepeat = 0;
      TabX = X;
      this.Invalidate();
    }
    else  // Enable delete function
    {
      if (TabRepeat < 100)
      {
        TabRepeat++;
      }
    }
  }

  /// <summary>
  /// A right-click inside the selected tab's name area (index 1 or higher) opens EditTab at the
  /// tab's screen top-left. On OK the dialog's text becomes the tab text. NameX is put back to -1
  /// afterwards, so the next right-click opens the dialog again.
  /// </summary>
  private void cGageTabCtl_MouseClick(object sender, MouseEventArgs e)
  {
    int X = -1;
    if (e.Button.Equals (MouseButtons.Right) )
    {
      if (this.SelectedIndex >= 1)
      {
        if (this.SelectedIndex < TabCount)
        {
          if (this.NameR[this.SelectedIndex ].Contains(new Point(e.X, e.Y)))
          {
            X = this.SelectedIndex;
          }
        }
      }
    }

    if (NameX != X)
    {
      NameX = X;
      if (NameX >= 0)
      {
         Rectangle NameRt = RectangleToScreen(GetTabRect(NameX));
        Point NameXY = new Point(NameRt.X, NameRt.Y);
        EditTab MyTab = new EditTab(TabPages[NameX].Text, NameXY);
        DialogResult result = MyTab.ShowDialog();
        if (result == DialogResult.OK)
        {
          TabPages[NameX].Text = MyTab.getText();
        }
        NameX = -1;
        MyTab.Dispose();
        this.Invalidate();
      }
    }
    // A left-click deletes the hovered button's tab only after more than two move events over it
    // and while more than two tabs exist, and tab 0 is never removed. Example: with 3 tabs,
    // selected 2 and TabRepeat 3, tab 2 is removed and the two that remain can no longer be
    // deleted.
    if (e.Button.Equals(MouseButtons.Left))
    {
      if ((SelectedIndex == TabX) && (TabRepeat > 2) && (TabCount > 2))
      {
        if ((TabX >= 1) && (TabX < TabCount ))
        {
          TabPages.RemoveAt(TabX);
        }
      }
    }
  }

 }   // End of Custom Tab Class



  /// <summary>
  /// Per-setting description looked up through GetSetVarItem by the menu code. Its selector fields
  /// are indexes into tables used by the help, units, limits and enable lookups.
  /// </summary>
  public class cSetVarData
  {
    public string Name = "";     // Name
    /// <summary>
    /// The menu code matches 'N' (formatted number), 'C' (entry from EditList), 'B' (button) and
    /// '#' (blank value).
    /// </summary>
    public char   EditMethod = 'N';   // EditMethod 
    /// <summary>
    /// Comma-separated choices, expanded with ExpandAll and indexed by RawData to show the current
    /// choice.
    /// </summary>
    public string EditList = "";  // Combo Box Text
    public int    SetLimitsSel;  // index to UnitLimits
    public int    SetUnitsSel;   // index to UnitLimits
    public int    HelpSel;       // index to HelpStr
    public int    RawData;       // raw data
    public int    EnableSel;     // index to DataEnableSel and EnableTable
    /// <summary>
    /// Mff3AddMenuRow recomputes this from EnableSel on every row draw.
    /// </summary>
    public bool   Enabled = true;

  } // end of cSetVarData  














    /// <summary>
    /// Settings panel: a fixed-height title bar in TitleSplit.Panel1 and the MenuView grid in
    /// Panel2. Row r uses DataName[r], RawData[r] and SettingSel[r] together with the grid's
    /// per-row arrays.
    /// </summary>
    public class cMenuScreen :Panel
    {
      public  SplitContainer TitleSplit;
      public  cTitleBar TitleBar; // added for bigger Title Font
      public int MonSelBallEnable= 0;
      public int MonSelBallMatch = 0;
      /// <summary>
      /// The tab selection path, passed to GetTabNamePath by LoadScreen to build the title.
      /// </summary>
      public int[] TabSelList;
      public cView MenuView = null;

      /// <summary>
      /// Each of these per-row arrays has 32 slots, so row numbers run 0 to 31.
      /// </summary>
      public string[] DataName;     // Saved Text Prompt
      public int[] RawData;
      /// <summary>
      /// One past the highest row last added by MenuAddRow, and the count LoadScreen redraws.
      /// </summary>
      public int RowCount ;
      /// <summary>
      /// Maps a grid row to its setting index for GetSetVarItem and SetDataValue.
      /// </summary>
      public int[] SettingSel;
      public int BallVarSel = 0;
      public int HelpSel = 0;
      public int EnableVar = 0;

      public cMenuScreen() : base()
      {

      TabSelList = new int[16];
      TabSelList[0] = 0;

      this.Location = new System.Drawing.Point(4, 22);
      this.Padding = new System.Windows.Forms.Padding(0);
      this.Size = new System.Drawing.Size(680, 340);
      this.BorderStyle = BorderStyle.None ;
      this.Dock = DockStyle.Fill;

      DataName = new string[32];     // Saved Text Prompt
      RawData = new int[32];
      SettingSel = new int[32];
      RowCount = 0;


        //
        // Title Split Container
        //
        this.TitleSplit = new System.Windows.Forms.SplitContainer();
        this.Controls.Add(TitleSplit);
        // TitleSplit Size
        this.TitleSplit.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        this.TitleSplit.Dock = System.Windows.Forms.DockStyle.Fill;
        this.TitleSplit.Location = new System.Drawing.Point(0, 61);
        this.TitleSplit.IsSplitterFixed = true;
        this.TitleSplit.Name = "TitleSplit";
        this.TitleSplit.Size = new System.Drawing.Size(735, 298);
        this.TitleSplit.Orientation = System.Windows.Forms.Orientation.Horizontal;
        this.TitleSplit.SplitterDistance = 10;
        this.TitleSplit.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
        this.TitleSplit.SplitterWidth = 1;
        this.TitleSplit.TabIndex = 5;

        // Errors while creating the title bar are swallowed, which can leave TitleBar null.
        // LoadScreen guards its own TitleBar calls in the same way.
        try
        {
          // TitleSplit .Panel1 
          TitleBar = new cTitleBar();
          TitleSplit.Panel1.Controls.Add(TitleBar);
        }
        catch { }


        MenuView = new cView();
        MenuView.Name = "MenuView";
        // 
        // MenuView.Panel2
        //
        this.TitleSplit.Panel2.Controls.Add(this.MenuView);


        this.TitleSplit.Panel2.BackgroundImage = Form1.BackImage;

        this.MenuView.View.AllowUserToAddRows = false;
        this.MenuView.View.AllowUserToDeleteRows = false;
        this.MenuView.View.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
        this.MenuView.View.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.MenuView.View.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            new System.Windows.Forms.DataGridViewTextBoxColumn(),
            new System.Windows.Forms.DataGridViewTextBoxColumn(),
            new System.Windows.Forms.DataGridViewTextBoxColumn()});
        this.MenuView.Location = new System.Drawing.Point(3, 3);
        this.MenuView.View.RowHeadersVisible = false;
        this.MenuView.View.HeaderReadOnly = true;
        this.MenuView.View.ConvZero = false;
        this.MenuView.View.RtClickOff = true;

        this.MenuView.Dock = System.Windows.Forms.DockStyle.Fill;
        this.MenuView.View.Dock = System.Windows.Forms.DockStyle.Fill;

        this.MenuView.View.Columns[0].HeaderText = "Function";
        this.MenuView.View.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
        this.MenuView.View.Columns[0].ReadOnly = true;
        this.MenuView.View.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

        this.MenuView.View.Columns[1].HeaderText = " Value ";
        this.MenuView.View.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
        this.MenuView.View.Columns[1].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
        this.MenuView.View.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

        this.MenuView.View.Columns[2].HeaderText = " Units ";
        this.MenuView.View.Columns[2].SortMode = DataGridViewColumnSortMode.NotSortable;
        this.MenuView.View.Columns[2].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
        this.MenuView.View.Columns[2].ReadOnly = true;
        this.MenuView.View.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        // Committed cell edits arrive in MenuView_ViewEvent with the cell's column and row.
        MenuView.View.DataViewEvent += MenuView_ViewEvent;

        this.MenuView.View.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(View_CellMouseEnter);
        this.MenuView.View.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(View_CellMouseLeave);
      }

      private void View_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
      {
        toolTip1.Hide(this.MenuView);
      }

      /// <summary>
      /// Tooltips appear only for column 0 of data rows, and only when the row's setting exists and
      /// is enabled. The tip sits 40 pixels right of the grid's help location and stays for 30000
      /// ms (30 s).
      /// </summary>
      private void View_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
      {
        int row = e.RowIndex;
        int col = e.ColumnIndex;


        if ((col == 0) && (row >= 0))
        {
          int x = MenuView.View.xHelpLocation(col) +40;
          int y = MenuView.View.yHelpLocation(row);
          int DataIndex = this.SettingSel[row];
          cSetVarData devItem = GetSetVarItem(DataIndex);
          if (devItem != null)
          {
            bool enable = GetDisplayEnable(devItem.EnableSel);
            if (enable)
            {
              string strH = GetHelpStr(devItem.HelpSel);
              toolTip1.Show(strH, this.MenuView, x, y, 30000);
            }
          }
        }
      }
















      /// <summary>
      /// Clears every button row. The units cell holds the "Busy" text set by MenuView_ViewEvent,
      /// and it is emptied along with RawData going back to 0. A row counts as a button row when
      /// its value cell has the same runtime type as GridButtonBox.
      /// </summary>
      public void ResetButtons()
      {
        int Col = 1;
        for(int row = 0; row< RowCount;row++ )
        {
          if (MenuView.View[Col, row].GetType() == GridButtonBox.GetType())
          {
            MenuView.View[Col+1, row].Value = "";
            RawData[row] = 0;
          }
        }
      }


      /// <summary>
      /// StartRow is one-based: values 0 and 1 both start at row 0. strText holds name,unitcode
      /// pairs, and a trailing odd item is dropped by the /2. Only the first character of
      /// strEditSel is used, for every row, and an empty strEditSel leaves ' ', which MFF2 draws as
      /// numeric. Example: "A,U1,B,U2" with StartRow 3 fills rows 2 and 3. Rows past 31 are
      /// skipped.
      /// </summary>
      public void LoadMenuRows(string strText, int StartRow, string strEditSel)
      {
        char EditMethod = ' ';
        if (StartRow > 0) { StartRow--; }



        string strPromptS = ExpandNamePairs (strText );

        string[] strSel = strPromptS.Split(',');
        int iCnt = strSel.Length / 2;
        for (int row = 0; row < iCnt; row++)
        {
          int curRow = StartRow + row;
          if (curRow < 32)
          {
            int index = 2 * row;
            if (strEditSel.Length >= 1)
            {
              EditMethod = strEditSel[0];
            }
            MenuAddRow(strSel[index], strSel[index + 1], curRow, EditMethod);
          }
        }
      }


      // Use GUI3 string for menu
      public void Gui3SetRow(string strVariable, int StartRow)
      {
        // Each comma item becomes one row, with the same one-based StartRow as LoadMenuRows and a
        // fixed "U1" unit code. The setting index is decoded from the item with prefix "S".
        char EditMethod = 'N';

        if (StartRow > 0) { StartRow--; }

        string[] strSel = strVariable.Split(',');
        int iCnt = strSel.Length ;
        for (int row = 0; row < iCnt; row++)
        {
          int curRow = StartRow + row;
          // SettingSel is set first: Mff3AddMenuRow builds the row from SettingSel[curRow].
          SettingSel[curRow] = DecodePrefixCode (strSel[row], "S");
          MenuAddRow(strSel[row], "U1", curRow, EditMethod);
        }
      }



      /// <summary>
      /// Rebuilds a name,unit list in which each name is passed through ExpandOneName. If that
      /// returns a comma list, each resulting name is paired with the same unit. Example: if "X"
      /// expands to "a,b", then "X,U1" becomes "a,U1,b,U1".
      /// </summary>
      public static string ExpandNamePairs(string strIn)
      {
        string strOut = "";
        string[] strSel = strIn.Split(',');

        for (int index = 0; index < strSel.Length/2; index++)
        {
          if (index > 0)
          {
            strOut += ",";
          }
          string strName = ExpandOneName(strSel[2 * index + 0]);
          string[] strNames = strName.Split(',');
          for (int j = 0; j < strNames.Length; j++)
          {
            if (j > 0)
            {
              strOut += ",";
            }
            strOut += strNames[j] + "," +strSel[2 * index + 1];
          }
        }

        return strOut;
      }






      /// <summary>
      /// The single unit code yields both the unit and the limit selection. RowCount is set to
      /// Row+1 even if it was larger before, so adding a lower row after a higher one shortens what
      /// LoadScreen redraws.
      /// </summary>
      public void MenuAddRow(string Name, string strUnitSel, int Row, char EditMethod)
      {
        DataName[Row] = ExpandAll(Name);
        MenuView.View.ViewUnitSel [Row] = DecodeUcode(strUnitSel);
        MenuView.View.ViewLimitSel[Row] = DecodeLcode(strUnitSel);

        RowCount = Row+1;

        AddViewRow(Row, EditMethod);
      }


      /// <summary>
      /// Versions other than MFF2 and MFF3 add nothing to the grid.
      /// </summary>
      public void AddViewRow(int Row, char EditMethod)
      {
        switch (Form1.MffVersion)
        {
          case MFFTYPE.MFF2:
            Mff2AddMenuRow(Row, EditMethod);
            break;
          case MFFTYPE.MFF3: // New MFF3 driven screen
            Mff3AddMenuRow(Row);
            break;
          default:
            break;
        }
      }



      /// <summary>
      /// Grows the grid until the row exists, then fills it from the row's cSetVarData. An unknown
      /// setting leaves the row untouched. A disabled setting blanks the name, units, help and list
      /// and uses '#', so the value cell is emptied too. The value shown is ForwardMath applied to
      /// the raw data, formatted for its units.
      /// </summary>
      public void Mff3AddMenuRow(int row)
      {
  
  
        while (MenuView.View.RowCount <= row)
        {
          MenuView.View.Rows.Add(1);
          MenuView.View.EditCell[RowCount-1] = 'N';
        }
        int index = this.SettingSel[row];
        cSetVarData varSetting = GetSetVarItem(index);
        if (varSetting != null)
        {
          int DataEnableSel = varSetting.EnableSel;
          varSetting.Enabled = GetEnableActive(DataEnableSel);
          // mff3 Varables
          int UnitsSel = varSetting.SetUnitsSel;
          int LimitsSel = varSetting.SetLimitsSel;
          MenuView.View.ViewUnitSel[row] = UnitsSel;
          MenuView.View.ViewLimitSel[row] = LimitsSel;
          DataName[row] = varSetting.Name;
          string strName = "";
          string strUnits = "";
          string strHelp = "";
          string strList = "";
          char EditMethod = '#';
          if (varSetting.Enabled)
          {
             strName = Form1.ExpandAll(varSetting.Name);
             strUnits = GetUnitsText(UnitsSel, LimitsSel);
             EditMethod = varSetting.EditMethod;
             strHelp  = GetHelpStr(varSetting.HelpSel);
             strList = varSetting.EditList ;

          }
          MenuView.View.EditCell[row] = EditMethod;


          MenuView.View.Rows[row].Cells[0].Value = strName;
          MenuView.View.Rows[row].Cells[2].Value = strUnits;
          MenuView.View.Rows[row].Cells[0].ToolTipText = strHelp;
          MenuView.View.EnableSel[row] = DataEnableSel;
          MenuView.View.TextListSelect[row] = strList; 
          RawData[row] = varSetting.RawData;
          double Val = varSetting.RawData;
          Val = ForwardMath(Val, UnitsSel, LimitsSel);
          switch (EditMethod)
          {
            case 'B':
              break;
            case 'C':
              // The value text comes from the expanded EditList indexed by RawData[row].
              ShowComboBox(row);
              break;
            case 'N':
              if (MenuView.View.EditCell[row] != 'N')
              {
                MenuView.View.EditCell[row] = 'N';
              }
              MenuView.View.Rows[row].Cells[1].Value = Val.ToString(Form1.GetFmtStr(UnitsSel, LimitsSel));
              break;
            case '#':
              MenuView.View.Rows[row].Cells[1].Value = "";
              break;
          }
        }

      }

      /// <summary>
      /// Example: a list "Off,On" with RawData 1 shows "On". An index outside the list leaves the
      /// value cell as it was. A missing list becomes "", which splits to one empty choice. When
      /// the row's enable check fails, all three cells are cleared.
      /// </summary>
      public void ShowComboBox(int row )
      {
        string strList = MenuView.View.TextListSelect[row];
        if ((strList != null)&&( strList.Length >0))
        {
          MenuView.View.ComboList[row] = ExpandAll(strList);
        }
        if (MenuView.View.ComboList[row] == null)
        {
          MenuView.View.ComboList[row] = "";
        }
        string List = MenuView.View.ComboList[row];
        string[] strSel = List.Split(',');
        bool enable = GetDisplayEnable(MenuView.View.EnableSel[row]);
        if (enable)
        {
          int index = this.RawData[row];
          if ((index >= 0) && (index < strSel.Length))
          {
            MenuView.View.Rows[row].Cells[1].Value = strSel[index];
          }
          MenuView.View.Rows[row].Cells[2].Value =
            GetUnitsText(MenuView.View.ViewUnitSel[row], MenuView.View.ViewLimitSel[row]);
        }
        else
        {
          MenuView.View.Rows[row].Cells[0].Value = "";
          MenuView.View.Rows[row].Cells[1].Value = "";
          MenuView.View.Rows[row].Cells[2].Value = "";
        }
      }


      /// <summary>
      /// Draws the row from the grid's stored unit, limit and enable selections instead of
      /// cSetVarData. 'B' turns the value cell into a button labelled "Reset". 'C' shows the list
      /// entry picked by RawData, as ShowComboBox does, but gated by GetEnableActive. Any other
      /// method shows the formatted number and its units.
      /// </summary>
      public void Mff2AddMenuRow(int row, char EditMethod)
      {
        int enableSel = MenuView.View.EnableSel[row];
        bool enableFlag = GetEnableActive(enableSel);
        int unitsSel = MenuView.View.ViewUnitSel[row];
        int limitsSel = MenuView.View.ViewLimitSel[row];

        while (MenuView.View.RowCount <= row)
        {
          MenuView.View.Rows.Add(1);
          MenuView.View.EditCell[RowCount-1] = 'N';
        }
        MenuView.View.Rows[row].Cells[0].Value = DataName[row];
        double Val = RawData[row];
        Val = ForwardMath(Val, unitsSel, limitsSel);

        switch (EditMethod)
        {
          case 'B':
            // The cell is replaced only when the row is not already a button row, so redraws keep
            // the existing button cell.
            if (MenuView.View.EditCell[row] != 'B')
            {
              MenuView.View.EditCell[row] = 'B';
              MenuView.View[1, row] = new DataGridViewButtonCell();
              MenuView.View[1, row].ReadOnly = false;
              MenuView.View[1, row].Value = "Reset";
            }
            break;
          case 'C':
            if (MenuView.View.EditCell[row] != 'C')
            {
              MenuView.View.EditCell[row] = 'C';
            }
            string strList = MenuView.View.TextListSelect[row];
            if ((strList != null) && (strList.Length > 0))
            {
              MenuView.View.ComboList[row] = ExpandAll(strList);
            }
            if (MenuView.View.ComboList[row] == null)
            {
              MenuView.View.ComboList[row] = "";
            }
            string List = MenuView.View.ComboList[row];
            string[] strSel = List.Split(',');
            if (enableFlag)
            {
              int record = this.RawData[row];
              if ((record >= 0) && (record < strSel.Length))
              {
                MenuView.View.Rows[row].Cells[1].Value = strSel[record];
              }
              MenuView.View.Rows[row].Cells[2].Value = GetUnitsText(unitsSel, limitsSel);
            }
            else
            {
              MenuView.View.Rows[row].Cells[0].Value = "";
              MenuView.View.Rows[row].Cells[1].Value = "";
              MenuView.View.Rows[row].Cells[2].Value = "";
            }
            break;
          default:
            if (MenuView.View.EditCell[row] != 'N')
            {
              MenuView.View.EditCell[row] = 'N';
            }
            MenuView.View.Rows[row].Cells[1].Value = Val.ToString(Form1.GetFmtStr(unitsSel, limitsSel));
            MenuView.View.Rows[row].Cells[2].Value = GetUnitsText(unitsSel, limitsSel);
            break;
        }
      }



      /// <summary>
      /// Refreshes the title, with its read-only note, and the help tooltip, then redraws rows 0 to
      /// RowCount-1 with each row's stored edit method. The title area height is 1.5 times the
      /// label font height, so a 16-pixel font gives 24.
      /// </summary>
      public void LoadScreen()
      {
        try
        {
          TitleBar.ScnStatusLabel.Font =  Form1.ScnLabelFont;
        }
        catch { }
        string title = GetTabNamePath(TabSelList);
        if (MenuView.View.Lock) // prevent write to inductive sensor - change makes out of position
        {
          title += "  (Read Only)";
        }
        try
        {
          TitleBar.SetText(title);
          TitleBar.SetToolTip(HelpSel);
        }
        catch { }

        TitleSplit.SplitterDistance = (int) (Form1.ScnLabelFont.Height * 1.5);
        for (int i = 0; i < RowCount; i++)
        {
          char EditMethod = MenuView.View.EditCell[i];
          AddViewRow(i, EditMethod);
        }

        Invalidate();
      }

      /// <summary>
      /// Returns RawData[row] as hex, with the byte count taken from the row's unit and limit
      /// selection. Rows at or beyond RowCount give "".
      /// </summary>
      public string GetMenuRowHex(int row )
      {
        string rtnString = "";
        if (row < RowCount)
        {
          int Val = RawData[row];
          int nrByte = GetUnitsByteCnt(MenuView.View.ViewUnitSel[row], MenuView.View.ViewLimitSel[row]);
          rtnString += FormatHex(Val, nrByte);
        }
        return rtnString;
      } 

      /// <summary>
      /// col is forced to 1 (the value column) whatever cell was reported. 'B' marks the units cell
      /// "Busy" and sets raw 1 without calling SetDataValue; ResetButtons clears it. 'C' stores the
      /// combo's selected index. 'N' parses the text, converts it to raw and clamps it to the
      /// units' min and max; for example, with limits 0..100 a raw of 150 becomes 100. It then
      /// stores the value and shows ForwardMath(100) in place of the entry.
      /// </summary>
      private void MenuView_ViewEvent(int col, int row)
      {
        if (row >= 0 && row < RowCount)
        {
          col = 1;
          switch (MenuView.View.EditCell[row])
          {
            case 'B':
              MenuView.View[col + 1, row].Value = "Busy";
              RawData[row] = 1;
              break;
            case 'C':
              MenuView.View[col, row].Value = MenuView.View.EditComboBox.Text;
              RawData[row] = MenuView.View.EditComboBox.SelectedIndex;
              SetDataValue(SettingSel[row], RawData[row]);
              break;
            case 'N':
              int unitsSel = MenuView.View.ViewUnitSel[row];
              int limitsSel = MenuView.View.ViewLimitSel[row];
              string strIn = MenuView.View[col, row].Value.ToString();
              double Val = StrThemToDouble(strIn);
              int raw = ReverseMath(Val, unitsSel, limitsSel);
              int min = GetUnitsMin(unitsSel,limitsSel);
              int max = GetUnitsMax(unitsSel, limitsSel);

              if (raw < min ) { raw = min; }
              if (raw > max) { raw = max; }
              RawData[row] = raw;
              SetDataValue(SettingSel[row], raw);
              Val = ForwardMath(raw, unitsSel, limitsSel);
              MenuView.View[col, row].Value = Val.ToString(GetFmtStr(unitsSel, limitsSel));
            break;
          }
        }

        // Both flags are set even when the row is out of range and nothing was stored.
        EditDirty = true;

        ReqScreenDraw = true;
      }


    } // end of cMenuScreen



    public partial class cMonScreen : Panel
    {
      public SplitBar MonSplit;
      public cView MonSelView;
      public cView MonDataView;
      /// <summary>
      /// Selected and DataIndex each hold MAX_MONITOR entries.
      /// </summary>
      public bool[] Selected = new bool[MAX_MONITOR];
      public int[] DataIndex = new int[MAX_MONITOR];
      public int DataCount;

      // For Tool tips
      private int ToolTipRowAct;
      private int ToolTipRowPrior;
      private int ToolTipRowRepeat = 0;
    }





  } // End of Form1
}  // End of namespace
