using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FenriFen
{
    public partial class Form1 : Form
    {
        //Monitor Screen
        public partial class cMonScreen : Panel
        {
            //cMonScreen                      Constructor
            //The monitor display is created when cMonScreen creates the object. The
            //Monitor select grid view, and monitor data grid views are created and setup
            //for colors and appearance. The grid views are docked into the monitor split panel.
            //The split panel lists the monitor select view in panel 2, and the monitor data grid view
            //in panel 1. Event handlers are attached at the end of the constructor.
            public cMonScreen()
            {
                this.Dock = DockStyle.Fill;
                this.DoubleBuffered = true;
                this.BorderStyle = BorderStyle.None;

                //split control
                MonSplit = new SplitBar();
                MonSplit.Horizonal = true;
                MonSplit.BarThick = 8;                              
                this.Controls.Add(MonSplit);
                MonSplit.BorderStyle = BorderStyle.None;
                MonSplit.Dock = DockStyle.Fill;                     
                MonSplit.Location = new Point(0, 61);
                MonSplit.Panel1.BackgroundImage = BackImage;
                MonSplit.Name = "MonSplit";                         
                MonSplit.Size = new System.Drawing.Size(735, 298);
                MonSplit.Horizonal = true;
                MonSplit.TabIndex = 5;                            

                //monitor select grid view
                MonSelView = new cView();
                MonSplit.Panel2.Controls.Add(MonSelView);                       //Set up for docking in panel2
                MonSelView.View.AllowUserToAddRows = false;
                MonSelView.View.AllowUserToDeleteRows = false;
                MonSelView.View.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                MonSelView.View.Columns.AddRange(new DataGridViewColumn[] { new DataGridViewCheckBoxColumn() });
                MonSelView.View.Columns.AddRange(new DataGridViewColumn[] { new DataGridViewTextBoxColumn() });
                MonSelView.Location = new Point(0, 0);
                MonSelView.View.RowHeadersVisible = false;
                MonSelView.View.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
                MonSelView.Size = new System.Drawing.Size(0, 5000);
                MonSelView.TabIndex = 0;
                MonSelView.View.RtClickOff = true;
                MonSelView.Dock = DockStyle.Fill;
                MonSelView.View.Dock = DockStyle.Fill;

                MonSelView.View.AutoResizeRows();
                MonSelView.View.AutoResizeColumns();

                MonSelView.View.Columns[0].HeaderText = "All";
                MonSelView.View.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
                MonSelView.View.Columns[0].ReadOnly = true;
                MonSelView.View.Columns[0].Width = 40;
                MonSelView.View.Columns[0].MinimumWidth = 40;
                MonSelView.View.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                MonSelView.View.Columns[1].HeaderText = "Name";
                MonSelView.View.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
                MonSelView.View.Columns[1].ReadOnly = true;
                MonSelView.View.Columns[1].Width = 40;
                MonSelView.View.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

                DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();

                //monitor data view
                MonDataView = new cView();
                MonSplit.Panel1.Controls.Add(MonDataView);                                          //Set up for docking into panel1
                MonDataView.View.Columns.AddRange(new DataGridViewColumn[] { new DataGridViewTextBoxColumn() });
                MonDataView.View.Columns.AddRange(new DataGridViewColumn[] { new DataGridViewTextBoxColumn() });
                MonDataView.View.Columns.AddRange(new DataGridViewColumn[] { new DataGridViewTextBoxColumn() });
                MonDataView.View.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                MonDataView.View.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
                MonDataView.Location = new Point(0, 0);
                MonDataView.Size = new System.Drawing.Size(0, 2048);
                MonDataView.View.RowHeadersVisible = false;
                MonDataView.View.CurrentCellChanged += new EventHandler(MonDataView_CurrentCellChanged);
                MonDataView.TabIndex = 0;
                MonDataView.View.RtClickOff = true;
                MonDataView.Dock = DockStyle.Fill;
                MonDataView.View.Dock = DockStyle.Fill;
                MonDataView.View.AutoResizeRows();
                MonDataView.View.AutoResizeColumns();
                MonDataView.View.Columns[0].HeaderText = "Name";
                MonDataView.View.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
                MonDataView.View.Columns[0].ReadOnly = true;
                MonDataView.View.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                MonDataView.View.Columns[1].HeaderText = "Value";
                dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleRight;
                MonDataView.View.Columns[1].DefaultCellStyle = dataGridViewCellStyle2;
                MonDataView.View.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
                MonDataView.View.Columns[1].ReadOnly = true;
                MonDataView.View.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                MonDataView.View.Columns[2].HeaderText = "Units";
                MonDataView.View.Columns[2].SortMode = DataGridViewColumnSortMode.NotSortable;
                MonDataView.View.Columns[2].ReadOnly = true;
                MonDataView.View.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;


                //Monitor screen event handlers
                IniEvent += new IniEventHandler(cMonScreen_IniEvent);
                MonSplit.Panel1.SizeChanged += new EventHandler(Panel1_SizeChanged);
                MonSelView.View.CellMouseClick += new DataGridViewCellMouseEventHandler(MonSelView_CellMouseClick);
                MonSelView.View.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(MonSelView_ColumnHeaderMouseClick);
                MonDataView.View.CellMouseEnter += new DataGridViewCellEventHandler(MonDataView_CellMouseEnter);
                MonDataView.View.CellMouseLeave += new DataGridViewCellEventHandler(MonDataView_CellMouseLeave);
                MonSelView.View.CellMouseEnter += new DataGridViewCellEventHandler(MonSelView_CellMouseEnter);
                MonSelView.View.CellMouseLeave += new DataGridViewCellEventHandler(MonSelView_CellMouseLeave);
            }

            //MonSelView_CellMouseLeave         Help
            //The mouse leaves a cell in the monitor select panel
            //This event handler is actually attached to the grid 
            //view, and it is located where the grid view was created.
            //It checks that we are not continuing on the same cell 
            //before it calls the help Hide method.
            private void MonSelView_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
            {
                // Hiding only when the active row changed since the last leave stops the tooltip
                // from flickering off while the mouse crosses columns of the same row. A repeat on
                // the same row skips the Hide.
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
                    toolTip1.Hide(MonSelView);              
                }
            }

            //MonSelView_CellMouseEnter         Help
            //The mouse enters a cell in the monitor select panel
            //This event handler is actually attached to the grid 
            //view, and it is located where the grid view was created.
            //It gets information about the cell that the mouse entered,
            //then calls the help Show method.
            private void MonSelView_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
            {
                //Where are we?
                int R = e.RowIndex;
                int C = e.ColumnIndex;

                //Build help message
                if (C == 1 && R >= 0) // Skip select column, skip negative rows
                {
                    int X = MonSelView.View.xHelpLocation(C) + 40;
                    int Y = MonSelView.View.yHelpLocation(R);

                    int MonSel = R;
                    // Version 3 files map a select row through MonSelList, whose entries are
                    // 1-based. An entry of 0 gives -1, and the help lookup below is skipped.
                    if (MffVersion == 3)
                    {
                        // MonSelList entries are 1-based list positions, so subtracting 1 gives
                        // the monitor index.
                        MonSel = MonSelList[R] - 1;
                    }

                    if (MonSel >= 0)
                    {
                        string strHelp = GetMonitorHelp(MonSel);

                        //Activate the help Show method
                        toolTip1.Show(strHelp, MonSelView, X, Y, 30000);
                        // The row is stored 1-based so that row 0 differs from the zero the
                        // counters start at.
                        ToolTipRowAct = R + 1;
                    }
                }
            }

            //MonDataView_CellMouseLeave        Help
            //The mouse leaves a cell in the monitor data panel
            //This event handler is actually attached to the grid 
            //view, and it is located where the grid view was created.
            //It checks that we are not continuing on the same cell 
            //before it calls the help Hide method.
            private void MonDataView_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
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
                    toolTip1.Hide(MonDataView);
                }
            }

            //MonDataView_CellMouseEnter        Help
            //The mouse enters a cell in the monitor data panel
            //This event handler is actually attached to the grid 
            //view, and it is located where the grid view was created.
            //It gets information about the cell that the mouse entered,
            //then calls the help Show method.
            private void MonDataView_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
            {
                //Where are we?
                int R = e.RowIndex;
                int C = e.ColumnIndex;

                //Build help message
                if (C == 0 && R >= 0) // Skip negative rows
                {
                    int X = MonDataView.View.xHelpLocation(C) + 40;
                    int Y = MonDataView.View.yHelpLocation(R);

                    // Data rows are in display order, so DataIndex turns a row back into its
                    // monitor index for the help text.
                    int MonSel = DataIndex[R];                       
                    string strHelp = GetMonitorHelp(MonSel);            

                    //Activate the help Show method
                    toolTip1.Show(strHelp, MonDataView, X, Y, 30000);
                    // Stored 1-based, like the select view, so both views share one prior and
                    // repeat tracker.
                    ToolTipRowAct = R + 1;
                }
            }

            //OnResize                      GUI
            //This is an override to the .Net Resize function
            //By overriding this, we force it to call our functions
            //when the topmost cMonScreen panel is resized.
            //We call baseclass.OnResize first to keep the panel the right size
            //then we resize the column sizes in our functions
            //It is important to size the panel columns first, because the
            //grid views will be shrunk to fit the resized panel boarders and scroll bars
            //appear if necessary.
            protected override void OnResize(EventArgs eventargs)
            {
                base.OnResize(eventargs);
                // The base call runs first so that ClientSize is already updated when the columns
                // are sized.
                MonSelColSize();
            }

            //MonSelColSize                 GUI
            //Resize monitor select column widths. 
            //This is called from OnResize function or can be called from resize functions 
            //in the main forms.
            public void MonSelColSize()
            {
                int wCol1;

                int SelColCount = MonSelView.View.Columns.Count;
                // The 2 pixels allow for the border. For example, a 300 wide view gives Name 300 -
                // 2 - 40 = 258.
                int viewWidth = MonSelView.ClientSize.Width - 2;

                if (SelColCount == 2)
                {
                    MonSelView.View.Columns[0].Width = 40;
                    wCol1 = viewWidth - 40;
                    // Keeps the Name column at least 50 wide even when the panel is narrower.
                    if (wCol1 < 50) wCol1 = 50;
                    MonSelView.View.Columns[1].Width = wCol1;
                }
            }

            //cMonScreen_IniEvent           Form Events
            //This function gets the saved split box location from the ini file,
            //and moves the split box to the location.
            private void cMonScreen_IniEvent(int distance)
            {
                MonSplit.SetSplitPercent(distance);
            }
        
            //Panel1_SizeChanged            Form Events
            //This function is attached to the Split box panel change event.
            //If changed in any way (thin to long, size), we need to update the Split box position in the
            //main forms tabindex, and call a function to save the split box location environment 
            //variable into the ini file.
            private void Panel1_SizeChanged(object sender, EventArgs e)
            {
                // Every size change of panel 1 saves the split position, including ones made by
                // SetSplitPercent when the ini value is applied.
                MonSplitPercent = MonSplit.GetSplitPercent();
                SaveSplitPercent.Invoke(MonSplitPercent);
            }

            //MonSelView_CellMouseClick     Form Events
            //This function is attached to the monitor select grid view cell click event.
            //Depending on the clicked cell, we call a function to activate or remove
            //one or all monitor data screens, then call the load Monitor screen function.
            private void MonSelView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
            {
                if (e.Button.Equals(MouseButtons.Left))
                {
                    if (e.RowIndex >= 0)
                    {
                        AddRemoveOneMonitor();
                    }
                }
            }

            // A click on the column header selects or clears all rows. Mono raises no cell click
            // for the header, so the header's own event is used.
            private void MonSelView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
            {
                if (e.Button.Equals(MouseButtons.Left))
                {
                    AddRemoveAllMonitor(false);
                }
            }

            //AddRemoveOneMonitor           Function
            //Checks selection box and selects/deselects a monitor.
            //Reloads the monitor select grid view and monitor data grid view.
            //cMonScreen monitor lists: Selected[], DataIndex[], DataCount
            //Monitoring lists: MonitorsActive, & MonitorList[].Name
            //Monitoring list is created by reading the .cfg argument variable pointed to by
            //the main EnvArgs (includes .cfg) environment variable loaded from the ini file.
            //Monitor list is read from the file by CMonitorList(EnvArgs).
            private void AddRemoveOneMonitor()
            {
                int Row = MonSelView.View.CurrentCell.RowIndex;
                // A checkbox that reads false becomes true and any other value becomes false,
                // toggling the selection.
                Selected[Row] = MonSelView.View[0, Row].Value.Equals(false);
                MonSelView.View[0, Row].Value = Selected[Row];
                if (Selected[Row])
                {
                    AddDataMonitor(Row);
                }
                else
                {
                    // DataIndex holds monitor indexes, so a version 3 row maps through MonSelList
                    // as AddDataMonitor does.
                    RemoveDataMonitor(MffVersion == 3 ? MonSelList[Row] - 1 : Row);
                }
            }

            //AddRemoveAllMonitor           Function
            //This function clears, or selects all items in the monitor select screen.
            public void AddRemoveAllMonitor(bool SelectAll)
            {
                int SelCount = 0;
                int R;

                int RowCnt = MonSelView.View.RowCount;
                for (R = 0; R < RowCnt; R++)
                {
                    if (Selected[R]) SelCount++;
                }

                // The header click acts as a toggle. If any row is unselected, every row is
                // selected; only when all rows are already selected does the call clear them all.
                if (SelCount < RowCnt) SelectAll = true;

                for (R = 0; R < RowCnt; R++)
                {
                    if (SelectAll)
                    {
                        if (!Selected[R])
                        {
                            // Only rows not yet selected are added, so already shown monitors keep
                            // their order.
                            AddDataMonitor(R);
                            Selected[R] = true;
                        }
                    }
                    else
                    {
                        Selected[R] = false;
                        // Clearing drops the whole data list at once instead of removing entries
                        // one by one.
                        DataCount = 0;
                    }
                }

                //Reload and clear
                LoadMonView();              
                MonSelView.View.ClearSelection();
                MonDataView.View.ClearSelection();
            }

            //AddDataMonitor                Function
            //Any monitoring row can be added without giving away which
            //rows are enabled.  This moves any duplicates to the end.
            private void AddDataMonitor(int SrcRow)
            {
                int MonSel = SrcRow;
                if (MffVersion == 3)
                {
                    // Version 3 stores the monitor index, not the select row, in DataIndex.
                    MonSel = MonSelList[SrcRow] - 1;
                }

                //Look for duplicates
                if (FindDataIndex(MonSel) >= 0)
                {
                    RemoveDataMonitor(MonSel);
                }

                // DataIndex has no bound check here; DataCount must stay below its length.
                DataIndex[DataCount] = MonSel;
                DataCount++;

                LoadMonView();
            }

            //RemoveDataMonitor                     Function
            //Remove a monitor data and all others below it move up
            private void RemoveDataMonitor(int MonSel)
            {
                int index = FindDataIndex(MonSel);
                if (index >= 0)
                {
                    DataCount--;
                    // Shifts the later entries up one. For example, [4,7,9] with 7 removed becomes
                    // [4,9].
                    for (int x = index; x < DataCount; x++)
                    {
                        DataIndex[x] = DataIndex[x + 1];
                    }
                }
                LoadMonView();
            }

            //FindDataIndex                     Function
            private int FindDataIndex(int MonSel)
            {
                for (int x = 0; x < DataCount; x++)
                {
                    if (DataIndex[x] == MonSel) return x;
                }
                return -1;  //not found
            }

            //RemoveMonitorScreens          Function
            //Remove and clear monitoring grid views and reset monitoring list
            //so that new monitoring item list can be loaded from a different version file. 
            //Called from the LoadFile and RefreshFile functions in menu.cs
            public void RemoveMonitorScreens()
            {
                MonSelView.View.Rows.Clear();
                MonDataView.View.Rows.Clear();
                DataCount = 0;                  //Remove from data monitor list
                MonitorsActive = 0;             //Clear available monitor list
            }

            //LoadMonView                   Function
            //Calls each monitoring panel load function. Called from 
            //the LoadAll function in forms.cs
            public void LoadMonView()
            {
                LoadMonSelView();
                LoadMonDataView();
            }

            //LoadMonSelView                Function
            //Select the correct monitor select panel loader based on file type.
            private void LoadMonSelView()
            {
                MonSelView.View.Dock = DockStyle.Fill;
                switch (MffVersion)
                {
                    case 0:
                        // Type 0 files are loaded the same way as version 2.
                        Mff2LoadMonSelView();
                        break;
                    case 2:
                        Mff2LoadMonSelView();
                        break;
                    case 3:
                        Mff3LoadMonSelView();
                        break;
                    default:
                        break;
                }
                MonSelColSize();
                MonSelView.Invalidate();
            }

            //Mff2LoadMonSelView            Function
            //Load the monitor names into the monitor select screen.
            //Environment variables: MonitorsActive, MonitorList[].Name
            //created by reading the .cfg file set by EnvArgs and 
            private void Mff2LoadMonSelView()
            {
                for (int x = 0; x < MonitorsActive; x++)
                {
                    string txtCell1 = MonitorList[x].Name; 
                    object[] objRow = { false, txtCell1};
                    // Rows are added only the first time. Later reloads just refresh the check
                    // state and tooltip, so user selections survive.
                    if (MonSelView.View.Rows.Count <= x)
                    {
                        MonSelView.View.Rows.Add(objRow);       //Add monitor names once
                        // Version 2 and version 0 files start with every monitor selected.
                        Selected[x] = true;
                        // Rebuilds DataIndex from the rows added so far, so it grows to match the
                        // row count inside the loop.
                        LoadDataIndex(); 
                    }
                    MonSelView.View[0, x].Value = Selected[x];  //Always show selections

                    //Add the help tooltip
                    MonSelView.View[1, x].ToolTipText = GetMonitorHelp(x);
                }
            }

            //Mff3LoadMonSelView            Function
            //Add monitor names from CMonSelList (.cfg file) to monitor select screen.
            //Environment variable: MonSelList[] (.cfg file saved).
            //MonitorsActive++ all available monitors, MonitorList[] all monitor data stuff from .cfg file
            //Does not clear our monitor view lists.
            private void Mff3LoadMonSelView()
            {
                for (int x = 0; x < MonSelListCount; x++)
                {
                    int RowIdx = MonSelList[x] - 1;
                    if (RowIdx >= 0)
                    {
                        string txtCell1 = GetMonitorName(RowIdx); 
                        object[] objRow = { false, txtCell1 };
                        // The row index here is the list position x, not RowIdx. Entries below 1
                        // add no row, and that can shift later rows.
                        if (MonSelView.View.Rows.Count <= x)
                        {
                            MonSelView.View.Rows.Add(objRow);       //Add monitor names once
                            // Version 3 files start with nothing selected.
                            Selected[x] = false;
                            LoadDataIndex();
                        }
                        MonSelView.View[0, x].Value = Selected[x];  //Always show selections

                        //Add the help tooltip
                        MonSelView.View[1, x].ToolTipText = GetMonitorHelp(RowIdx);    
                    }
                }
            }

            //LoadMonDataView               Function
            //Launch the Monitor data screen
            private void LoadMonDataView()
            {
                MonDataView.Left = 0;
                // Trims surplus rows first so that deselected monitors vanish. The rows kept are
                // then overwritten in place instead of being rebuilt.
                if (MonDataView.View.RowCount > DataCount)
                {
                    MonDataView.View.RowCount = DataCount;
                }

                for (int x = 0; x < DataCount; x++)
                {
                    int src = DataIndex[x];
                    string txtCell1 = GetMonitorName(src);            //3.0
                    string txtCell3 = GetMonitorUnits(src);            //3.0
                    // The value column starts blank; only names and units are filled here.
                    object[] objRow = { txtCell1, "", txtCell3 };

                    if (MonDataView.View.RowCount <= x)
                    {
                        MonDataView.View.Rows.Add(objRow);                          //Add monitor names once
                    }
                    else
                    {
                        MonDataView.View.Rows[x].SetValues(objRow);
                    }
                    //Add the help tooltip
                    MonDataView.View.Rows[x].Cells[0].ToolTipText = GetMonitorHelp(src);
                }
                MonDataView.Invalidate();
            }

            //LoadDataIndex                 Function
            private void LoadDataIndex()
            {
                // Rebuilds the data list from the check states in row order, which drops any
                // ordering made by AddDataMonitor.
                DataCount = 0;
                int RowCount = MonSelView.View.RowCount;
                for (int R = 0; R < RowCount; R++)
                {
                    if (Selected[R]) DataIndex[DataCount++] = R;
                }
            }

            //MonDataView_CurrentCellChanged             Form1 event
            //Forces to maintain row selection, but column can change.
            //(Last I knew you had to do this to keep grid selection working well)
            private void MonDataView_CurrentCellChanged(object sender, EventArgs e)
            {
                // CurrentCell is null when the grid is empty or cleared.
                if (MonDataView.View.CurrentCell != null)
                {
                    int r = MonDataView.View.CurrentCell.RowIndex;
                    // All three cells are selected so the whole row reads as selected while the
                    // column can still change.
                    MonDataView.View[0, r].Selected = true;
                    MonDataView.View[1, r].Selected = true;
                    MonDataView.View[2, r].Selected = true;
                }
            }

        } //End Monitor display

        public class cNotesVariable
        {
            public int TargetPage;
            public string[] TextLine;
            public int RowCount;

            public cNotesVariable()
            {
                TextLine = new string[32];
            }

            /// <summary>
            /// Writes or compares one notes row. Row and Col arrive 1-based; 0 is treated the same
            /// as 1. Rows at 32 or above are dropped without notice.
            /// </summary>
            public void LoadNotesRows(string strText, int Row, int Col)
            {
                string strLine = "";
                string strNew = "";

                //Convert to a zero base to match the array index we use to talk to the grid view.
                if (Row > 0) Row--;
                if (Col > 0) Col--;

                // TextLine holds 32 rows, so this bound keeps the array index in range.
                if (Row < 32)
                {
                    // In compare mode nothing is written. Each differing or too-short row only
                    // adds to NoMatch, so the caller can count mismatches against the stored page.
                    if (!XferCompare)
                    {
                        strLine = TextLine[Row];
                        if (Col == 0)
                        {
                            strNew = strText;
                        }
                        else
                        {
                            // A nonzero column keeps the first Col characters of the old line and
                            // replaces the rest. For example, "ABCDEF" with Col 2 and "xy" gives
                            // "ABxy".
                            strNew = strLine.Substring(0, Col) + strText;
                        }

                        TextLine[Row] = strNew;
                        // RowCount follows the last row written, not the highest row ever written.
                        // Writing row 3 after row 10 leaves RowCount at 3.
                        RowCount = Row + 1;
                    }
                    else
                    {
                        // A row never written compares as an empty line.
                        strLine = TextLine[Row] ?? "";
                        // The stored line must reach past the compared span. A shorter line counts
                        // as a mismatch instead of throwing in Substring.
                        if (strLine.Length >= Col + strText.Length)
                        {
                            strNew = strLine.Substring(Col, strText.Length);
                            if (strText != strNew)
                            {
                                NoMatch++;
                            }
                        }
                        else
                        {
                            NoMatch++;
                        }
                    }
                }
            }
        }

        //Notes Screen
        public class cNotesScreen : Panel
        {
            //Notes panel variables
            public SplitContainer TitleSplit;
            public cTitleBar TitleBar;
            public int[] TabSelList;

            //Notes insert variables
            public System.Windows.Forms.RichTextBox NotesBox;
            public bool Lock = false;
            private ContextMenu PopUpMenu;
            private MenuItem PopUpItemOne;
            private MenuItem PopUpItemTwo;

            public int MonSelBallEnable;
            public int MonSelBallMatch;

            //Tab list variables above this line are loaded 
            //and stored locally in this class
            //NotesVar, BallVar, EnableVar and HelpVar are stored in the complete notes list,
            //So Title Screen needs to be established after the complete screens are created, 
            //so that an entery can be made in the correct lists.

            public int TargetPage;
            public int NotesVarSel;
            public int BallVarSel;
            public int EnableVarSel;
            public int HelpSel;

            //cNotesScreen                      Constructor
            //The notes display is created when cNotesScreen creates the object. Built with a Title
            //bar and label, and a richText box that parallels the grid view notes pages.
            public cNotesScreen()
            {
                TabSelList = new int[16];

                this.Location = new Point(4, 22);
                this.Padding = new Padding(0);
                this.Size = new Size(680, 340);
                this.BorderStyle = BorderStyle.None;
                this.Dock = DockStyle.Fill;

                //split container
                TitleSplit = new SplitContainer();
                this.Controls.Add(TitleSplit);
                TitleSplit.BorderStyle = BorderStyle.Fixed3D;
                TitleSplit.Dock = DockStyle.Fill;
                TitleSplit.Location = new Point(0, 61);
                TitleSplit.IsSplitterFixed = true;
                TitleSplit.Name = "TitleSplit";
                TitleSplit.Size = new System.Drawing.Size(735, 298);
                TitleSplit.Orientation = System.Windows.Forms.Orientation.Horizontal;
                TitleSplit.SplitterDistance = 10;
                TitleSplit.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
                TitleSplit.SplitterWidth = 1;
                TitleSplit.TabIndex = 5;

                //title bar
                try
                {
                    TitleBar = new cTitleBar();
                    TitleSplit.Panel1.Controls.Add(TitleBar);               //set up for docking into Panel1
                }
                catch
                {
                }

                //notes text box
                NotesBox = new System.Windows.Forms.RichTextBox();
                TitleSplit.Panel2.Controls.Add(NotesBox);                   //set up for docking into Panel2
                NotesBox.Dock = DockStyle.Fill;
                // Limits a notes page to 500 characters.
                NotesBox.MaxLength = 500; //Max chars allowed per page.

                //Notes popup menu items
                PopUpMenu = new ContextMenu();
                this.ContextMenu = PopUpMenu;

                PopUpItemOne = new MenuItem();
                PopUpItemOne.Text = "Copy";
                PopUpMenu.MenuItems.Add(PopUpItemOne);

                PopUpItemTwo = new MenuItem();
                PopUpItemTwo.Text = "Paste";
                PopUpMenu.MenuItems.Add(PopUpItemTwo);

                PopUpItemOne.Click += new EventHandler(PopUpItemOne_Click);
                PopUpItemTwo.Click += new EventHandler(PopUpItemTwo_Click);


                //Notes screen event handlers
                NotesBox.KeyUp += new KeyEventHandler(NotesBox_KeyUp);
                NotesBox.MouseDown += new MouseEventHandler(NotesBox_MouseDown);
                NotesBox.TextChanged += new EventHandler(NotesBox_TextChanged);
            }

            //LoadNotesGui                      Notes load
            //Create/add notes items into monitor notes list
            public void LoadNotesGui()
            {
                //NotesVarSel is initialized to zero
                if (NotesVarSel == 0)
                {
                    // Zero means no notes variable is reserved yet, so a page is reserved only
                    // once.
                    NotesVarSel = ReserveNotesVar();
                }
            }

            //NotesBox_TextChanged              Notes Event
            //Mark the notes as edited and restart the idle time
            private void NotesBox_TextChanged(object sender, EventArgs e)
            {
                NotesEditDirty = true;
                // Any edit marks the notes dirty and restarts the idle timer.
                NotesIdleSec = 0d;
            }

            //NotesBox_MouseDown                Notes Event
            //Popup menu - Copy and paste items
            private void NotesBox_MouseDown(object sender, MouseEventArgs e)
            {

                if (e.Button.Equals(MouseButtons.Right))
                {
                    PopUpItemOne.Enabled = true;
                    PopUpItemTwo.Enabled = true;

                    // Copy is offered only with a selection, and Paste only when the page is not
                    // read only.
                    if (NotesBox.SelectedText.Length == 0)
                    {
                        PopUpItemOne.Enabled = false;
                    }
                    if (Lock)
                    {
                        PopUpItemTwo.Enabled = false;
                    }
                    //Display the list
                    PopUpMenu.Show(this, e.Location);
                }
            }

            //PopUpItemOne_Click                Notes Event
            //Allow copy function
            private void PopUpItemOne_Click(object sender, EventArgs e)
            {
                NotesBox.Copy();
            }

            //PopUpItemTwo_Click                Notes Event
            //Allow paste function
            private void PopUpItemTwo_Click(object sender, EventArgs e)
            {
                NotesBox.Paste();
            }

            //NotesBox_KeyUp                    Notes Event
            //Make Notes edit changes effective
            private void NotesBox_KeyUp(object sender, KeyEventArgs e)
            {
                ScreenToList();
            }

            //ListToScreen                      Notes Lists
            //Write the notes pages from their variables. for monitors: 
            //gets strText from NotesVar, Col=0, Row+1, Seq+0, GetNotesRowText, and LoadNotesRow List.
            //for the 2.0 grid notes screen its Legacy Notes Pages, from MaintPage by GetTabNamePath.
            public void ListToScreen()
            {
                // The title bar may have failed to build in the constructor, so each use of it is
                // guarded.
                try
                {
                    TitleBar.ScnStatusLabel.Font = ScnLabelFont;
                }
                catch
                {
                }

                string strTabPath = GetTabNamePath(TabSelList);
                if (Lock) strTabPath += "  (Read Only)";

                try
                {
                    TitleBar.SetText(strTabPath);
                }
                catch
                {
                }

                // The title height follows the label font. For example, a 16 pixel font gives a 24
                // pixel splitter distance.
                TitleSplit.SplitterDistance = (int)(ScnLabelFont.Height * 1.5);

                // Showing the stored notes is not an edit: the text change leaves the dirty flag
                // and the idle time as they were, so a redraw does not queue or delay a send.
                bool WasDirty = NotesEditDirty;
                double WasIdle = NotesIdleSec;
                NotesBox.Text = "";

                int RowCount = GetNotesRowCount(NotesVarSel);
                // Note rows are read 1-based, from 1 to RowCount, each ended by a newline.
                for (int R = 1; R <= RowCount; R++)
                {
                    NotesBox.Text += GetNotesRowText(NotesVarSel, R) + "\n";
                }
                NotesEditDirty = WasDirty;
                NotesIdleSec = WasIdle;
            }

            //ScreenToList                      Notes Lists
            //Write the notes pages to their variables. for monitors: 
            //MonSel Variable by ReserveNotesVar, strText -in NotesBox_KeyUp
            //Loaded NotesBox Row by NotesVar, Row+1, Col=0, strText and LoadNotesRow List
            public void ScreenToList()
            {
                int R;

                // A null page reference means no notes variable is reserved yet; the typed text
                // then stays only in the text box.
                cNotesVariable NotesVarRef = GetNotesVarItem(NotesVarSel);
                if (NotesVarRef != null)
                {
                    // Each line goes in at column 1, which LoadNotesRows turns into column 0, so
                    // every stored row is replaced whole rather than spliced. A trailing newline
                    // ends the last row, as ListToScreen writes it, and adds no empty row.
                    string[] lines = NotesBox.Text.Split(new char[] { '\n' });
                    int Count = NotesBox.Text.EndsWith("\n") ? lines.Length - 1 : lines.Length;
                    for (R = 0; R < Count; R++)
                    {
                        NotesVarRef.LoadNotesRows(lines[R], R + 1, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Holds the per plot screen settings that are saved to the ini file: trace names, help
        /// indexes, enables, reference lines, and the unit and limit selectors. Every array holds
        /// 32 traces.
        /// </summary>
        public class cPlotVarData          //  This holds variables per plot data screen basis that save environment variables in ini.  Edits, and defaulting changes this. 
        {
            //Plot variables
            public int TraceCount;                                  //Enable all plot traces
            public string[] TraceNameList;                          //Name of traces for legend
            public int[] HelpIndexList;                             //Set up/created by Plot commands in menu1 & train1.   Held throughout session
                                                                    //Plot Setup selections - also possibly from train class settings
            public cTraceData[] TraceData;                          //Trace data class, has the points, x,y vectors.
            public int[] EnableList;                                //Hold enable selection ptr.  Used to make a trace visible or not.
            public int xUnitSelVar;                                 //Units variable for graph plot axiss
            public int yUnitSelVar;                                 //Units variable for graph plot axiss
            public int xLimitSelVar;                                //Limits variable for trace descriptors
            public int yLimitSelVar;                                //Limits variable for trace descriptors
            public bool[] RefLine;
            public string[] strRefMath;

            //cPlotVarData                      Constructor
            //This creates all the variables to do with the plots setup.
            //Last of all are units and limits variables used to describe each plot.
            public cPlotVarData()
            {
                TraceNameList = new string[32];
                HelpIndexList = new int[32];
                TraceData = new cTraceData[32];
                TraceCount = 0;                                     // Any Traces read in from plot command processing by SetupPlotVariables
                EnableList = new int[32];                           // Hold enable var selector to be stored in cPlotVarData PlotVarList
                xUnitSelVar = 0;
                yUnitSelVar = 0;
                xLimitSelVar = 0;
                yLimitSelVar = 0;
                RefLine = new bool[32];
                strRefMath = new string[32];
            }

            public void AddTrace(string TraceName, int TraceSel, int HelpIndex)
            {
                // TraceSel is 1-based, from 1 to 32. Values outside that range are ignored.
                if ((TraceSel > 0) && (TraceSel <= 32))
                {
                    TraceNameList[TraceSel - 1] = TraceName;
                    HelpIndexList[TraceSel - 1] = HelpIndex;
                    // TraceCount becomes the last trace added, not the highest, so adding trace 2
                    // after trace 5 lowers it to 2.
                    TraceCount = TraceSel;
                    TraceData[TraceSel - 1] = new cTraceData();
                    RefLine[TraceSel - 1] = false;
                    // A new trace starts with enable selector 0 and no reference line.
                    EnableList[TraceSel - 1] = 0;
                }
            }

            public void AddTraceEnable(string strEnable, int TraceSel)
            {
                if ((TraceSel > 0) && (TraceSel <= 32))
                {
                    EnableList[TraceSel - 1] = DecodePrefixCode(strEnable, "E");
                }
            }

            public string GetPlotVarTraceName(int TraceSel)
            {
                // Assumes TraceSel is at least 1. Anything above TraceCount gives an empty name.
                if (TraceSel <= TraceCount)
                {
                    return TraceNameList[TraceSel - 1];
                }
                return "";
            }

            public int GetPlotVarEnableSel(int TraceSel)
            {
                if (TraceSel <= TraceCount)
                {
                    return EnableList[TraceSel - 1];
                }
                return 0;
            }
        }

        // This class structure holds list of discrete data being saved/changed by learning process.
        public class cGridVarData
        {
            public string strData = "";
            public cGridVarData()
            {
            }
        }

        //Plot Data
        public class cPlotData            // This holds the real data plot data curve data in rows x,y
        {
            // Plot variables
            public string[] DataName;           //Trace names are read from a line command in ASCII mmf files
            public bool[] TraceOn;              //TraceOn is enable imposed on plot when data is read in table.  Either
                                                //default set or learn train sets these booleans.  DataName given EnableSel.
                                                //Display of the trace is conditioned on the combination of data present (no commands), 
                                                //default settings in the plot command, optional Train settings, 
                                                //Default mode gets means 1) no command at all, 2) any DefaultModeSel followed by more.
            public int TraceCount;
            public string Tab;
            public cTraceData[] TraceData;
            public Color[] TraceColor;
            public bool[] ImportedCsv;

            //Trace Enable variable values            
            public int[] EnableList;            //Enabling trace selector from plot var enable list is stored into 
            //plot data trace enable list

            public int[] DataPlotVar;

            //cPlotData                             Constructor
            public cPlotData()
            {
                DataName = new string[32];
                TraceOn = new bool[32];
                TraceCount = 0;
                Tab = "";
                TraceData = new cTraceData[32];
                TraceColor = new Color[32];
                ImportedCsv = new bool[32];

                EnableList = new int[32];
                DataPlotVar = new int[32];
                SetDefaultColors();
            }
            public void SetDefaultColors()
            {
                for (int x = 0; x < 32; x++)
                {
                    TraceColor[x] = GetTraceColor(x);
                }
            }
            private Color GetTraceColor(int trace)
            {
                Color c;
                // Colours repeat every 16 traces, so trace 17 gets the same colour as trace 1.
                switch (trace % 16)
                {
                    case 0:
                        c = Color.Black;
                        break;
                    case 1:
                        c = Color.Blue;
                        break;
                    case 2:
                        c = Color.Red;
                        break;
                    case 3:
                        c = Color.Green;
                        break;
                    case 4:
                        c = Color.Purple;
                        break;
                    case 5:
                        c = Color.BlueViolet;
                        break;
                    case 6:
                        c = Color.Gray;
                        break;
                    case 7:
                        c = Color.IndianRed;
                        break;
                    case 8:
                        c = Color.DarkMagenta;
                        break;
                    case 9:
                        c = Color.DarkOrchid;
                        break;
                    case 10:
                        c = Color.DarkRed;
                        break;
                    case 11:
                        c = Color.DarkSeaGreen;
                        break;
                    case 12:
                        c = Color.DarkOrange;
                        break;
                    case 13:
                        c = Color.DarkSlateBlue;
                        break;
                    case 14:
                        c = Color.DarkSlateGray;
                        break;
                    case 15:
                        c = Color.DarkTurquoise;
                        break;
                    default:
                        c = Color.Black;
                        break;
                }
                return c;
            }

            //ActivateTrace             Plot data
            //Activate trace line includes EnableSel, so that EnableList is moved for plotdata trace selection
            public void ActivateTrace(string TraceName, int TraceNumber, int EnableSel, int PlotVar)
            {
                // TraceNumber is 0-based. Missing traces up to it are created empty, so TraceCount
                // ends at TraceNumber + 1 at least. It must stay below 32.
                while (TraceCount < TraceNumber + 1)
                {
                    TraceData[TraceCount] = new cTraceData();
                    TraceCount++;
                }

                DataName[TraceNumber] = TraceName;
                EnableList[TraceNumber] = EnableSel; 
                DataPlotVar[TraceNumber] = PlotVar;
                bool enabled = Form1.GetDisplayEnable(EnableSel);
                // The display enable is ANDed with the current flag, so a trace shows only if
                // LoadPlotRow already turned it on. Calling this first leaves it off.
                TraceOn[TraceNumber] = TraceOn[TraceNumber] && enabled;
            }

            //LoadPlotRow               Plot data
            //Sets the trace name and turns the trace on.
            public void LoadPlotRow(string TraceName, int TraceNumber)      //This plot data line assignment is for lines in an ASCII mmf
            {                                                               //file with a Tab Tab combination between the descripotr and data.
                DataName[TraceNumber] = TraceName;
                TraceOn[TraceNumber] = true;
            }

            public int GetPntCnt(int trace)
            {
                int cnt = 0;
                // Out of range or unallocated traces report 0 points instead of failing.
                if (trace < 32 && TraceData[trace] != null)
                {
                    cnt = TraceData[trace].NumPoints;
                }
                return cnt;
            }
            public void SetPntCnt(int trace, int NumPts)
            {
                if (trace < 32 && TraceData[trace] != null)
                {
                    // A trace holds at most 32 points; larger counts are cut to 32.
                    if (NumPts > 32) NumPts = 32;
                    TraceData[trace].NumPoints = NumPts;
                }
            }

            // Called by LoadPlot to set x,y pairs into data base
            public void SetPlotDataPt(int trace, int pt, int xValue, int yValue)
            {
                if (trace < TraceCount)
                {
                    TraceData[trace].SetDataPt(pt, xValue, yValue);  // Writes the x,y pair into the trace data
                }
            }
            public void SortTraceData(int trace)
            {
                if (trace < TraceCount)
                {
                    TraceData[trace].Sort();
                }
            }
            public int FindRow(int trace, int xData)            //Searches for x value in trace list. 
            {
                if (trace < TraceCount)
                {
                    return TraceData[trace].FindRow(xData);
                }
                return 0;
            }
            public bool RemoveDuplicateX(int trace)     //Makes sure no x value is in list more than once.
            {
                bool reDo = true;
                bool removedAny = false;
                if (trace < TraceCount)
                {
                    // Repeats the pass until one removes nothing. The result is true when any
                    // duplicate was removed.
                    while (reDo)
                    {
                        reDo = TraceData[trace].RemoveDuplicates();
                        removedAny |= reDo;
                    }
                }
                return removedAny;
            }

            public void CompareTracePt(int trace, int pt, int xValue, int yValue)
            {
                if (trace < TraceCount)
                {
                    int cnt = GetPntCnt(trace);
                    // Points past the stored count are not compared and add no mismatch.
                    if (pt < cnt)
                    {
                        int x = TraceData[trace].GetX(pt);
                        int y = TraceData[trace].GetY(pt);
                        if (xValue != x) NoMatch++;
                        if (yValue != y) NoMatch++;
                    }
                }
            }
            public void ChangeX(int trace, int pt, int xValue)
            {
                if (trace < TraceCount && pt < TraceData[trace].NumPoints)
                {
                    TraceData[trace].SetX(xValue, pt);
                    EditDirty = true;
                }
            }
            public void ChangeY(int trace, int pt, int yValue)
            {
                if (trace < TraceCount && pt < TraceData[trace].NumPoints)
                {
                    TraceData[trace].SetY(yValue, pt);
                    EditDirty = true;
                }
            }
            public void RemoveDataPt(int trace, int pt)
            {
                int i;
                int cnt = TraceData[trace].NumPoints;
                if (trace < TraceCount && pt < cnt)
                {
                    if (pt < 32 && pt < cnt && cnt >= 2)
                    {
                        // Moves every later point down one, then drops the count. For example,
                        // points A,B,C with B removed become A,C.
                        for (i = pt; i < cnt - 1; i++)
                        {
                            int x = TraceData[trace].GetX(i + 1);
                            int y = TraceData[trace].GetY(i + 1);
                            TraceData[trace].SetX(x, i);
                            TraceData[trace].SetY(y, i);
                        }
                    }
                    TraceData[trace].NumPoints--;
                    EditDirty = true;
                }
            }
            public void Clear()
            {
                // Walks the traces down to zero, blanking each name and point count while keeping
                // the trace objects.
                while (TraceCount > 0)
                {
                    TraceCount--;
                    DataName[TraceCount] = "";
                    TraceData[TraceCount].NumPoints = 0;
                }
            }
        }  // End of Plot data

        //Plot Data Structure                 Learn
        public partial class cTraceData
        {
        }

    }  // End of Form1
}  // End of namespace FenriFen
