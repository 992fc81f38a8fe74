/*
 * Parses semicolon-separated definition lines into table, plot, grid, gage-arc, gage-blink and
 * ball variables, and runs the form's start-up, periodic timer and serial-link threads. The
 * constructor reads command-line arguments, builds the screens and images, and starts a 100 ms UI
 * timer whose tick refreshes screens and counts tenths into seconds, which drive the once-a-second
 * GUI-load retry. After Load, a port-list thread checks serial port names every 2 s and opens the
 * connect dialog when a new port appears. Choosing a unit opens the port and starts a monitor
 * thread that reads replies and a send thread that turns shared request flags into messages.
 * Worker threads reach the screen through Invoke, and sure_kill_monitor stops both link threads
 * through monitor_exit.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.IO.Ports;
using System.Diagnostics;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Xml.XPath;
using System.Xml.Serialization;

namespace FenriFen
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Splits Buff on ';': field 0 is the message header, field 1 names the tables, field 2
        /// holds comma items for column count, row count, x and y monitor codes and x, y and data
        /// scale codes, field 3 is the enable code and field 4 the help code. A missing trailing
        /// field leaves its string empty. Every table named on the line receives the same settings.
        /// </summary>
        private void Gui3TableVariable(string Buff)
        {
            string TableVarSel = "";
            string ColVarSel = "";
            string EnableSel = "";
            string HelpSel = "";

            //===================================================
            //Define one Table Variable
            //Table:T1,1,5;TS1,TS2,TS3,TS4,TS5;true or variable;help text
            //===================================================

            string[] Dlines = Buff.Split(';');
            if (Dlines.Length >= 1)
            {
                //Disregard First Header
            }
            if (Dlines.Length >= 2)
            {
                TableVarSel = Dlines[1];
            }
            if (Dlines.Length >= 3)
            {
                ColVarSel = Dlines[2];
            }
            if (Dlines.Length >= 4)
            {
                EnableSel = Dlines[3];
            }
            if (Dlines.Length >= 5)
            {
                HelpSel = Dlines[4];
            }

            // The whole table field goes through ExpandAll and the result is split on commas, so
            // each resulting piece is handled as one table reference.
            string xdef = ExpandAll(TableVarSel);
            string[] xTableSel = xdef.Split(',');

            //Loop for each Table referenced
            for (int xTidx = 0; xTidx < xTableSel.Length; xTidx++)
            {
                // The decoded number is used as a 1-based index: a result of 3 selects
                // TableVarList[2]. Results of zero or below, or of MaxTableVarList or more, go to
                // the error branch, so the highest usable number is MaxTableVarList - 1.
                int xTsel = DecodePrefixCode(xTableSel[xTidx], "T");
                if ((xTsel > 0) && (xTsel < MaxTableVarList))
                {
                    // Fills every slot from TableVarActive up to xTsel - 1 with a new
                    // cTableVariable and raises TableVarActive to xTsel. Example: with
                    // TableVarActive 1 and xTsel 3, slots 1 and 2 are created and TableVarActive
                    // becomes 3. A table already inside the active count is reused, so a later
                    // line for it overwrites its settings.
                    while (TableVarActive < xTsel)
                    {
                        TableVarList[TableVarActive] = new cTableVariable();
                        TableVarActive++;
                    }
                    cTableVariable xTable = TableVarList[xTsel - 1];
                    if (xTable != null)
                    {
                        //Load Table Column and Row from the reference line
                        string[] TableData = ColVarSel.Split(',');
                        // Items 0 and 1 are the column and row counts and items 2 and 3 the x and
                        // y monitor codes. Items 4 to 6 each give both a unit and a limit
                        // selection, for x, y and data in turn, read by DecodeUcode and
                        // DecodeLcode from the same text.
                        if (TableData.Length >= 1)
                        {
                            xTable.TableData.ColCount = StrToInt32(TableData[0]);
                        }
                        if (TableData.Length >= 2)
                        {
                            xTable.TableData.RowCount = StrToInt32(TableData[1]);
                        }
                        if (TableData.Length >= 3)
                        {
                            xTable.xMonSel = DecodeMcode(TableData[2]);
                        }
                        if (TableData.Length >= 4)
                        {
                            xTable.yMonSel = DecodeMcode(TableData[3]);
                        }
                        if (TableData.Length >= 5)
                        {
                            xTable.xUnitSel = DecodeUcode(TableData[4]);
                            xTable.xLimitSel = DecodeLcode(TableData[4]);
                        }
                        if (TableData.Length >= 6)
                        {
                            xTable.yUnitSel = DecodeUcode(TableData[5]);
                            xTable.yLimitSel = DecodeLcode(TableData[5]);
                        }
                        if (TableData.Length >= 7)
                        {
                            xTable.DataUnitSel = DecodeUcode(TableData[6]);
                            xTable.DataLimitSel = DecodeLcode(TableData[6]);
                        }

                        //Pass Table Enable and Help selections
                        xTable.EnableSel = DecodePrefixCode(EnableSel, "E");
                        // Like the enable code just above, the help code is decoded from its
                        // prefix and applied unchanged to every table named on the line.
                        xTable.HelpSel = DecodePrefixCode(HelpSel, "H");

                    }
                }
                else
                {
                    // An out-of-range reference only reports the error, and the loop goes on with
                    // the next table.
                    ShowErrorMsg("Table Variable " + xTableSel[xTidx] + " is out of range");
                }
            }
        }


        /// <summary>
        /// Splits Buff on ';': field 1 holds the plot names and the starting trace number, field 2
        /// the trace names, field 3 the x and y scale codes, field 4 the trace enable names and
        /// field 5 the help code. Every plot named on the line gets the same traces, enables and
        /// scaling.
        /// </summary>
        private void Gui3PlotVariable(string Buff)
        {
            string PlotVarSel = "";
            string TraceNumber = "";
            string TraceDataSel = "";
            string TraceEnableSel = "";
            string PlotUnitSel = "";
            string HelpSel = "";

            //=======================================
            // Plot Screen1: P1,P2;TraceData;PlotScale;TraceEnable;Help Text
            //==============================
            string[] Slines = Buff.Split(';');
            if (Slines.Length >= 1)
            {
                //Disregard First Header
            }
            if (Slines.Length >= 2)
            {
                PlotVarSel = Slines[1];
            }
            if (Slines.Length >= 3)
            {
                TraceDataSel = Slines[2];
            }
            if (Slines.Length >= 4)
            {
                PlotUnitSel = Slines[3];
            }
            if (Slines.Length >= 5)
            {
                TraceEnableSel = Slines[4];
            }
            if (Slines.Length >= 6)
            {
                HelpSel = Slines[5];
            }

            string[] Velem = PlotVarSel.Split(',');
            if (Velem.Length >= 1)
            {
                // Only the first comma item of field 1 is expanded. Its result is split again on
                // commas, so that one item can name several plots, and the second item is kept as
                // the starting trace number.
                string xdef = ExpandAll(Velem[0]);
                if (Velem.Length >= 2)
                {
                    TraceNumber = Velem[1];
                }

                string[] PlotSel = xdef.Split(',');
                for (int xPlotSel = 0; xPlotSel < PlotSel.Length; xPlotSel++)
                {
                    // Both counters restart from TraceNumber for each plot, so every plot of the
                    // line uses the same numbers. xTrace numbers the trace names and yTrace the
                    // enable names. Example: with a start of 1, traces A,B get 1 and 2, and the
                    // first two enable names also get 1 and 2, pairing each enable with the trace
                    // at the same position.
                    int xTrace = StrToInt32(TraceNumber);
                    int yTrace = xTrace;
                    int xPsel = DecodePrefixCode(PlotSel[xPlotSel], "P");
                    // Same 1-based range rule as for tables: valid numbers run from 1 to
                    // MaxPlotVarList - 1.
                    if ((xPsel > 0) && (xPsel < MaxPlotVarList))
                    {
                        // Creates the missing plot entries below xPsel so the list stays filled up
                        // to PlotVarActive, as the table handler does.
                        while (PlotVarActive < xPsel)
                        {
                            PlotVarList[PlotVarActive] = new cPlotVarData();
                            PlotVarActive++;
                        }
                        cPlotVarData xPlot = GetPlotVarItem(xPsel);
                        if (xPlot != null)
                        {
                            //Trace Num
                            string[] TraceSel = TraceDataSel.Split(',');
                            for (int k = 0; k < TraceSel.Length; k++)
                            {
                                // Each comma item may expand to several names. The counter keeps
                                // rising across items, so names are numbered in order of
                                // appearance across the whole field, and each trace gets the same
                                // help code.
                                string[] TraceList = ExpandNames(TraceSel[k]).Split(',');
                                for (int l = 0; l < TraceList.Length; l++)
                                {
                                    xPlot.AddTrace(TraceList[l],
                                        xTrace,
                                        DecodePrefixCode(HelpSel, "H"));
                                    xTrace++;
                                }
                            }

                            //yTrace Num
                            string[] EnableSel = TraceEnableSel.Split(',');
                            for (int k = 0; k < EnableSel.Length; k++)
                            {
                                string[] EnableList = ExpandNames(EnableSel[k]).Split(',');
                                for (int l = 0; l < EnableList.Length; l++)
                                {
                                    xPlot.AddTraceEnable(EnableList[l], yTrace);
                                    yTrace++;
                                }
                            }

                            //Setup Plot Scaling
                            string[] PlotScale = PlotUnitSel.Split(',');
                            // The first scale item sets the x unit and limit, and the second sets
                            // the y unit and limit. Both values of a pair are decoded from the
                            // same text.
                            if (PlotScale.Length >= 1)
                            {
                                xPlot.xUnitSelVar = DecodeUcode(PlotScale[0]);
                                xPlot.xLimitSelVar = DecodeLcode(PlotScale[0]);
                            }
                            if (PlotScale.Length >= 2)
                            {
                                xPlot.yUnitSelVar = DecodeUcode(PlotScale[1]);
                                xPlot.yLimitSelVar = DecodeLcode(PlotScale[1]);
                            }
                        }
                    }
                    else
                    {
                        ShowErrorMsg("Plot Variable " + PlotSel[xPlotSel] + "is out of range");
                    }
                }
            }
        }

        /// <summary>
        /// Takes the grid selector from field 1 and the grid text from field 2, leaving either
        /// empty when its field is missing. It passes the number decoded from the G prefix to
        /// SaveGridVar as it is, without the minus one that the gage handlers below apply.
        /// </summary>
        public void Gui3GridVariable(string Buff)
        {
			int DefIdx = 0;
			string ScreenSel = "";
			string GridText = "";

			//=====================================
			//Grid Message
			//GR;K1;"0\t0.5\t1.0\t1.1\t1.2"
			//======================================
			string[] Slines = Buff.Split(';');
			if (Slines.Length >= 1)
			{
				//Disregard First Identifier
			}
			if (Slines.Length >= 2)
			{
				ScreenSel = Slines[1];
			}
			if (Slines.Length >= 3)
			{
				GridText = Slines[2];
			}

			//Decode Screen Number
			DefIdx = DecodePrefixCode(ScreenSel, "G");

			//Save off Grid Text variable
			SaveGridVar(DefIdx, GridText);

		}

		/// <summary>
		/// Field 1 is the gage code and field 2, the font size, is skipped. Fields 3 to 5 are
		/// passed to AddGageArc as range, style and level text, without parsing. The gage index is
		/// the decoded M number less one, so a decoded 1 gives index 0.
		/// </summary>
		public void Gui3GageArc(string Buff)
		{
			int ScreenIdx = 0;
			string M_Code = "";

			string Range = "";
			string Style = "";
			string Level = "";

			//===============================
			//GUI3 Message Objects
			//Arc Message
			//AR,M1;-22.0,20.12;Gage,Center,-18;"20\t50\t75\t100"
			//===============================

			string[] Slines = Buff.Split(';');
			if (Slines.Length >= 1)
			{
				//Disregard First Identifier
			}
			if (Slines.Length >= 2)
			{
				M_Code = Slines[1];
			}
			if (Slines.Length >= 3)
			{
				//Disregard Font Size
			}
			if (Slines.Length >= 4)
			{
				Range = Slines[3];
			}
			if (Slines.Length >= 5)
			{
				Style = Slines[4];
			}
			if (Slines.Length >= 6)
			{
				Level = Slines[5];
			}

			//Find Associated Gage Number
			ScreenIdx = DecodePrefixCode(M_Code, "M") - 1;

			//Save off Gage Arc Message
			AddGageArc(ScreenIdx, Range, Style, Level);

		}

        /// <summary>
        /// Field 1 is the gage code and field 3 the colour text. Field 2, the high/low choice, is
        /// skipped. The gage index is the decoded M number less one before the text goes to
        /// AddGageBlink.
        /// </summary>
        public void Gui3GageBlink(string Buff)
        {
            int ScreenIdx = 0;
            string M_Code = "";
			string T_Color = "";

			//===============================
			//GUI3 Message Objects
			//Blink Message
			//BK,M1;High,T(I);W
			//===============================

            string[] Slines = Buff.Split(';');
            if (Slines.Length >= 1)
            {
                //Disregard First Identifier
            }
            if (Slines.Length >= 2)
            {
                M_Code = Slines[1];
            }
            if (Slines.Length >= 3)
			{
				//Disregard High/Low Selection
			}
			if (Slines.Length >= 4)
            {
				T_Color = Slines[3];
            }

			//Find Associated Gage Number
			ScreenIdx = DecodePrefixCode(M_Code, "M") - 1;

			AddGageBlink(ScreenIdx, T_Color);
        }


        /// <summary>
        /// Stores a monitor selection and a match value in the 1-based ball slot MonBallVar. It
        /// first creates any missing slots below that slot, as the table and plot handlers do.
        /// Numbers outside 1 to MaxBallVarList - 1 are ignored with no message.
        /// </summary>
        public static void AddBallVariable(int MonBallVar, int MonBallSel, int MatchValue)
        {
            if ((MonBallVar > 0) && (MonBallVar < MaxBallVarList))
            {
                while (BallVarActive < MonBallVar)
                {
                    BallVarList[BallVarActive] = new cBallVariable();
                    BallVarActive++;
                }
                cBallVariable xBallVar = BallVarList[MonBallVar - 1];
                if (xBallVar != null)
                {
                    xBallVar.MonitorSel = MonBallSel;
                    xBallVar.MatchData = MatchValue;
                }
            }
        }

        /// <summary>
        /// Returns the monitor selection of a 1-based ball slot, or 0 when the number is outside 1
        /// to BallVarActive. A return of 0 is therefore also what a missing slot gives.
        /// </summary>
        public static int GetMonBallSel(int MonBallVar)
        {
            int TempVal = 0;
            if ((MonBallVar > 0) && (MonBallVar <= BallVarActive))
            {
                TempVal = BallVarList[MonBallVar - 1].MonitorSel;
            }
            return TempVal;
        }

        /// <summary>
        /// Same bounds rule as GetMonBallSel, returning the stored match value, or 0 for a slot
        /// that is not active.
        /// </summary>
        public static int GetMonBallMatch(int MonBallVar)
        {
            int TempVal = 0;
            if ((MonBallVar > 0) && (MonBallVar <= BallVarActive))
            {
                TempVal = BallVarList[MonBallVar - 1].MatchData;
            }
            return TempVal;
        }



        //==============================================
        //Top and Main Form Class
        //==============================================

        //========================================
        //Program Entry
        //========================================

        private string ConnectPort = "";
		/// <summary>
		/// Below zero, the send thread is free to send status polls. The poll branch is taken only
		/// while this value is negative.
		/// </summary>
		private int xfer_file_idx = -1;
        /// <summary>
        /// Set from a command-line argument ending in .mff. When it is not empty, Form1_Load loads
        /// that file instead of opening the connect dialog.
        /// </summary>
        private string load_mff_fn = "";

        /// <summary>
        /// Source address of the chosen unit, taken from the connect dialog. The boot and
        /// application probes compare reply characters 3 and 4 against it.
        /// </summary>
        private string PartSA = "";

        private System.DateTime AlertTime = System.DateTime.Now;

        private string OldPartNumber = "";
        /// <summary>
        /// When both the remembered part number and serial number are set, a newly seen port opens
        /// the connect dialog in auto mode.
        /// </summary>
        private string IniPartNumber = "";
        public string DecodePartNumber = "";
        /// <summary>
        /// A "[No App]" mark added to this text by RetryLoadMff makes TicTimer show the
        /// no-application dialog and stop the load retries.
        /// </summary>
        private string PartDescription = "";
        private string PartAppVersion = "";
        private string PartAppDateCode = "";
        private string BootloaderVersion = "";
        private string BootloaderDateCode = "";
        private string SerialNumber = "";
        private string OldSerialNumber = "";
        private string IniHwdPartNumber = "";
        private string IniSerialNumber = "";

        private string HwdPartNumber = "";
        private string HwdPartDescription = "";
        private string HwdVersion = "";
        private string HwdDateCode = "";

        private string ActiveId = "ProductName";

		public string IdSelect = "";
		public string StrSn = "0";

		string[] AlertList = new string[MAX_ALERT_LIST];

        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));

        public text_sizes text_size = text_sizes.TEXT_SIZE_MEDIUM;

        /// <summary>
        /// Command-line arguments are scanned first, each split on '=' so bits[0] is the text
        /// before the first '='. "/u" starts msiexec from the system folder with "/x" and the given
        /// id, then sets ExitFlag, which skips all the setup below. An argument ending in .mff is
        /// remembered for Load.
        /// </summary>
        public Form1()
        {
            foreach (string arg in System.Environment.GetCommandLineArgs())
            {
                string[] bits = arg.Split('=');

                if (bits[0] == "/u")
                {
                    string id = bits[1];
                    string dir = Environment.GetFolderPath(Environment.SpecialFolder.System);
                    System.Diagnostics.Process proc = new System.Diagnostics.Process();

                    proc.StartInfo.FileName = dir + "\\msiexec.exe";
                    proc.StartInfo.Arguments = "/x " + id;
                    proc.StartInfo.WorkingDirectory = dir;
                    proc.Start();
                    ExitFlag = true;
                }
                else if (bits[0].EndsWith(".mff"))
                {
                    load_mff_fn = bits[0];
                }
            }

			if (!ExitFlag)
			{
				//Move Splash Screen to Front
				SplashScreen = new SplashForm();
				SplashScreen.Owner = this;
				SplashScreen.Show();
                Application.DoEvents();
                // The form stays disabled while it is set up behind the splash screen and is turned
                // back on at Load (Form1.ScreenData.cs).
                Enabled = false;

				//Switch to US Culture
				Thread.CurrentThread.CurrentCulture = CultureUs;
				Thread.CurrentThread.CurrentUICulture = CultureUs;
				// Both cultures are set before the designer controls are created, so the controls
				// and number handling on the UI thread follow the US culture.
				InitializeComponent();
				IxmetorIcon = Icon;
				serialPort1.BaudRate = 115200;


				//Initialize All Program Screens
				InitializeMajorTabs();
				InitializeMonitor();
				InitializeGageScreen();
				InitializeMenu();
				InitializeNotes();
				InitializeTables();
				InitializePlot();
				InitializeHelpList();


				//Un-Involved Edit Functions
				copyMenuItem.Enabled = false;
				pasteMenuItem.Enabled = false;

				//Measurement Type
				EnglishMenuItem.Checked = false;
				MetricMenuItem.Checked = true;

				//Disable Special Save Features
				SaveMenuItem.Enabled = false;
				SaveAsMenuItem.Enabled = false;
				ExportMenuItem.Enabled = false;
				ImportMenuItem.Enabled = false;


				//Check if we should show DAQ button.
				string path = Application.StartupPath + "\\EnableDAQ.ixmetor";
				// The data-acquisition menu items appear only when this file exists in the start
				// folder and its first line equals the expected marker text. A read error is
				// reported through ShowCatchMsg and does not stop start-up.
				if (File.Exists(path))
				{
					try
					{
						using (StreamReader sr = File.OpenText(path))
						{
							// read a line of text
							string s = sr.ReadLine();
							if (s == "GalroRel - This line enables our Data Acquisition")
							{
								dAQToolStripMenuItem.Visible = true;
								mSDTermToolStripMenuItem.Visible = true;
							}
						}
					}
					catch (Exception e)
					{
						ShowCatchMsg("Msg014.  " + e.Message);
					}
				}

				//Startup Connection
				InitializePorts();

				//Startup Defaults
				OrigFont = Font;
				SizedFont = OrigFont;
				WidthMpy = 1.5;
				// Medium text is the start-up default, matching the checked Medium menu item and
				// the initial text_size.
				SetFontSize(11f);
				MediumTextMenuItem.Checked = true;
				// MessageDone is the prompt that MessageDoneTimer closes once 2500 ms have passed
				// since MessageTime.
				MessageDone = new PromptMessage();
				MessageDone.Location = new Point(40, 85);
				MessageDone.Font = Font;
				MessageDone.TabIndex = 0;
				Controls.Add(MessageDone);

                // sp is the port object that every SendMsg and ReadMsg of the link code uses. It
                // is created here and opened only when a unit is chosen in the connect dialog.
                sp = new MySerialPort(components);

                // Images load from an images folder beside the executable. Image.FromFile throws
                // if a file is missing, which ends the constructor with an exception.
                string app_path = Path.Combine(Application.StartupPath, "images") + Path.DirectorySeparatorChar;
                BezelImage = Image.FromFile(app_path + "bezel5.gif");
                NeedleImage = Image.FromFile(app_path + "Needle2.gif");
                LogoImage = Image.FromFile(app_path + "msdgage3.png");
                DlgBackImage = Image.FromFile(app_path + "WinBak.jpg");
                DlgUpGrade = Image.FromFile(app_path + "UpGrade.png");
                DlgConnect = Image.FromFile(app_path + "ConnectUSB.png");
                LedOffImage = Image.FromFile(app_path + "LedOff.gif");
                LedOnImage = Image.FromFile(app_path + "LedOn.gif");
                SqBezelImage = Image.FromFile(app_path + "sq_bezel.gif");

                // The port count at start-up is the baseline, so only ports that appear later make
                // UpdatePortList offer the connect dialog.
                portlist_count = SerialPort.GetPortNames().Length;

                // A UI-thread timer ticking every 100 ms drives all periodic screen work. TicTimer
                // treats each tick as a tenth of a second.
                lp_timer = new System.Windows.Forms.Timer();
                lp_timer.Interval = 100;
                lp_timer.Tick += new EventHandler(lp_timer_Tick);
                lp_timer.Enabled = true;
				//Recording list for End File Mode and functions.
				recording_list = new List<Recording>();
				old_recording_list = new List<string>();
                toolTip1 = new System.Windows.Forms.ToolTip();

			}
        }




        /// <summary>
        /// Runs on the UI thread every 100 ms. The full redraw through DataToScreen happens only
        /// when ReqScreenDraw was set, so any number of requests made between ticks collapse into
        /// one redraw.
        /// </summary>
        void lp_timer_Tick(object sender, EventArgs e)
        {
            SettingButtonTimer();
            GageUpDate();
            GageSetUp();
            NotesUpDate();
            PlotUpDate();
            TicTimer();
            MessageDoneTimer();

            if (ReqScreenDraw)
            {
                DataToScreen();
                ReqScreenDraw = false;
            }

        }

        /// <summary>
        /// Every tenth tick, about once a second, it: flashes the disconnect label while
        /// BlinkDisconnect is set; writes a pending ini save; shows the no-application dialog once,
        /// or runs RetryLoadMff instead. OneSec wraps at 10 and bumps TenSec. Example: OneSec even
        /// shows DeepPink and odd shows Pink, so the colour alternates each second.
        /// </summary>
        private void TicTimer()
        {
            TenthSec++;
            if (TenthSec >= 10)
            {
                TenthSec = 0;
                OneSec++;

                if (BlinkDisconnect)
                {
                    if ((OneSec % 2) == 0)
                    {
                        BottomConnectLabel.BackColor = Color.DeepPink;
                    }
                    else
                    {
                        BottomConnectLabel.BackColor = Color.Pink;
                    }
                }

                //Simple Delay Save
                if (ReqIniSave)
                {
                    // Saves requested through ReqIniSave wait for the next whole second, so
                    // several requests within one second cause a single SaveProdIni.
                    SaveProdIni();
                    ReqIniSave = false;
                }


				//Put alert on if no app
                if (PartDescription.Contains("[No App]"))
                {
					// BrickedFirst is set before ShowDialog. Timer ticks that arrive while the
					// modal dialog runs its own message loop therefore cannot open a second
					// dialog.
					if (!BrickedFirst)
					{
						PartAppVersion = "0.0";
						BrickedFirst = true;
						FormNoApp NoApp = new FormNoApp(this);
						NoApp.ShowDialog(this);
					}
                }
                else
                {
                    // The load retry runs only while the description lacks the "[No App]" mark, so
                    // once RetryLoadMff sets that mark the retries stop.
                    RetryLoadMff();
                }

                if (OneSec >= 10)
                {
                    OneSec = 0;
                    TenSec++;
                }
            }
        }


        /// <summary>
        /// Runs on the UI thread, called by PortListThread every 2 s. The bottom label shows the
        /// current port names, separated by two spaces. The connect dialog opens only while no USB
        /// link is up and the port count has grown. Example: with a stored count of 2 and 3 ports
        /// now listed, it opens, and the count becomes 3. Exceptions are swallowed.
        /// </summary>
        private void UpdatePortList()
        {
            try
            {
                string[] xPortList = SerialPort.GetPortNames();
                string allports = "";
                foreach (string port in xPortList)
                {
                    allports = allports + port + "  ";
                }
                BottomLeftLabel.Text = allports;

                //Show Connect Port Dialog
                if ((!UsbConnected) && (xPortList.Length > portlist_count))
                {
                    // Auto mode is requested only when both the remembered part number and serial
                    // number are non-empty.
                    bool auto = (IniPartNumber != "" && IniSerialNumber != "");
                    ShowConnectDialog(auto);
                    BlinkDisconnect = false;
                }
                // The count is also updated when ports disappear. A port that is removed and then
                // added again therefore counts as new and opens the dialog again.
                portlist_count = xPortList.Length;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Background loop that hands UpdatePortList to the UI thread with Invoke, which waits
        /// until it returns, so a modal connect dialog holds this thread until it closes. The loop
        /// ends when ExitFlag is set. Exceptions from the Invoke call are dropped and the loop goes
        /// on.
        /// </summary>
        private void PortListThread()
        {
            //Delegate Fcn define for Enable or Disable Data sets
            UpdatePortListCallback upc = new UpdatePortListCallback(UpdatePortList);

            while (!ExitFlag)
            {
                try
                {
                    Invoke(upc);
                    System.Threading.Thread.Sleep(2000);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Enables or disables the send-to and load-from buttons. The worker threads reach it
        /// through Invoke with TransferIconsCallback.
        /// </summary>
        private void TransferIcons(bool enabled)
        {
            SendToButtonIcon.Enabled = enabled;
            LoadFromButtonIcon.Enabled = enabled;
        }

        /// <summary>
        /// Sends the 0101 "01" request, waits 50 ms, then sets mff_active and sends the "02"
        /// request. While mff_active is set the send thread sends nothing; the monitor thread
        /// clears it on a reply whose text after the header starts with 010A. The LoadingGui state
        /// is what RetryLoadMff watches for stalled loads.
        /// </summary>
        private void StartMFFTransfer()
        {
			//Enable Screen Fields on Response
            SendMsg("0101;0;01;", sp);

            //Give it time to turn off
            Thread.Sleep(50);

            //Start the transfer right away
			mff_active = true;
            SendMsg("0101;0;02;", sp);

			LiveConnectState = ConnectState.LoadingGui;
			ShowConnect(); 
        }

		/// <summary>
		/// Reopens the port after 100 ms, then sends the "03" probe up to three times with a 200 ms
		/// read timeout. A reply longer than 6 characters whose characters 3–4 equal PartSA and 5–6
		/// equal "03" counts as boot mode, and the "01" request is sent before returning true.
		/// Three misses return false.
		/// </summary>
		bool is_in_boot_mode()
		{
			bool retvalue = false;
			sp.Close();
			Thread.Sleep(100);
			sp.Open();
			int temp_rt = sp.ReadTimeout;
			string rmsg = "";

			//try get module ready a few times
			for (int i = 0; i < 3; i++)
			{
				SendMsg("0301;0;03;00", sp);
				sp.ReadTimeout = 200;
				rmsg = ReadMsg(sp);
				if (rmsg.Length > 6 && rmsg.Substring(3, 2) == PartSA && rmsg.Substring(5, 2) == "03")
				{
					SendMsg("0301;0;01;00", sp);
					retvalue = true;
					break;
				}
			}

			// The caller's read timeout is put back, since the probe used 200 ms as the
			// timeout.
			sp.ReadTimeout = temp_rt;

			return retvalue;
		}

		/// <summary>
		/// Same probe loop as is_in_boot_mode, but without reopening the port. It sends the "01"
		/// request and expects "01" at characters 5–6 of the reply, restoring the earlier read
		/// timeout afterwards.
		/// </summary>
		bool is_in_application()
		{
			bool retvalue = false;
			int temp_rt = sp.ReadTimeout;
			string rmsg = "";

			//try get module ready a few times
			for (int i = 0; i < 3; i++)
			{
				SendMsg("0101;0;01;00", sp);
				sp.ReadTimeout = 200;
				rmsg = ReadMsg(sp);
				if (rmsg.Length > 6 && rmsg.Substring(3, 2) == PartSA && rmsg.Substring(5, 2) == "01")
				{
					retvalue = true;
					break;
				}
			}

			sp.ReadTimeout = temp_rt;
			return retvalue;
		}

		/// <summary>
		/// Called once a second from TicTimer. While loading the GUI, it compares LiveGuiListCnt
		/// with the value from the previous second and counts stalled seconds. Retries start after
		/// the fourth stalled second, and each further stalled second triggers another, since
		/// RetryNoProgress is not reset by a retry. Example: counts unchanged for four seconds
		/// bring RetryNoProgress to 4 and retry 1, and a fifth unchanged second brings retry 2. Any
		/// progress resets the stall count, and any other state resets all three counters.
		/// </summary>
		void RetryLoadMff()
		{
			if (LiveConnectState == ConnectState.LoadingGui)
			{
				//Get up to date fail check
				if (LiveGuiListCnt == RetryGuiListCnt)
				{
					RetryNoProgress++;
					if (RetryNoProgress > 3)
					{
						//try 3 times then give up
						if (RetryGuiReqCnt < 3)
						{
							// The first three retries (RetryGuiReqCnt 0 to 2) reopen the port
							// through the boot probe. The application probe then decides whether
							// to restart the GUI transfer.
							is_in_boot_mode();
							if (is_in_application())
							{
								StartMFFTransfer();
							}
							RetryGuiReqCnt++;
						}
						else
						{
							// Once three retries are used, a unit still answering in boot mode
							// gets the "[No App]" mark. Otherwise the link is dropped with a
							// message.
							if (is_in_boot_mode())
							{
								//No app, set bricked flag
								//There are three failure conditions, one of which
								//is bricked while this one handles the other two conditions
                                if (!PartDescription.Contains("No App"))
                                {
                                    PartDescription = "[No App] " + PartDescription;
                                }
                            }

							else
							{
								BlinkDisconnect = true;
								//Disconnect
								DisconnectCallback dc = new DisconnectCallback(Disconnect);
								// RetryLoadMff runs on the UI thread, where Invoke calls
								// Disconnect directly.
								Invoke(dc);
								sure_kill_monitor();
								MessageBox.Show("Can not load data");
							}
						}
					}
				}
				else
				{
					RetryNoProgress = 0;
				}
				// The count is stored every second, so progress is always measured against the
				// previous second.
				RetryGuiListCnt = LiveGuiListCnt;
			}
			else
			{
				//Reset Loading Idle
				RetryGuiListCnt = 0;
				RetryNoProgress = 0;
				RetryGuiReqCnt = 0;
			}
		}

        /// <summary>
        /// Runs on the send thread when XferToPc is set. It enters the LoadingData state and
        /// disables the transfer buttons, which stay off until the monitor thread sees a 0204
        /// reply. It then sends the "0201;0;03;" request.
        /// </summary>
        private void StartDataRcvTransfer()
        {
			LiveConnectState = ConnectState.LoadingData;
            // Runs on the send thread: the status bar is set on the UI thread, as TransferIcons is.
            Invoke(new MethodInvoker(ShowConnect));

			//Send and Load from Buttons Off
			TransferIconsCallback tic = new TransferIconsCallback(TransferIcons);
			Invoke(tic, false);

			//try to clear Limit error some product require this
			ClearLimitErrors();

			//Enable Message Stream
			SendMsg("0201;0;03;", sp);
        }


		/// <summary>
		/// Runs on the send thread when EditXfer is set. The notes screen is captured on the UI
		/// thread. Lines are then sent by MffVersion: version 2 walks groups from FirstGroup until
		/// Mff2Group reaches 0, and version 3 runs Mff3LimitCheck and walks categories until
		/// Mff3Cat reaches 0. Any other version sends nothing and only re-enables the buttons.
		/// </summary>
		public void StartDataXmtTransfer()
		{
			string LineBuff;
			bool timeout = false;

			TransferIconsCallback tic;
			if (!LiveUpdate)
			{
				tic = new TransferIconsCallback(TransferIcons);
				Invoke(tic, false);
			}

			//Capture screen message
			CaptureNotesCallback cnc = new CaptureNotesCallback(CaptureNotesScreen);
			Invoke(cnc);

			//Transfer to Product
			LineBuff = "";
			if (MffVersion == 2)
			{
				FirstGroup();
				while (Mff2Group > 0)
				{
					// The walk ends only when GetMff2XferLine moves Mff2Group to 0, or when a send
					// fails.
					if (!SendMsg(GetMff2XferLine(false), sp))
					{
						timeout = true;
						break;
					}
				}
			}

			if (MffVersion == 3)
			{
				//Limit Screen settings check (its dialogs are shown on the UI thread)
				if ((bool)Invoke(new Func<bool>(Mff3LimitCheck)))
				{
					FirstCat();
					while (Mff3Cat > 0)
					{
						LineBuff = GetMff3XferLine(false);
						// Empty version 3 lines are skipped without a send. Each line that is sent
						// is followed by a 1 ms pause.
						if (LineBuff.Length > 0)
						{
							if (!SendMsg(LineBuff, sp))
							{
								timeout = true;
								break;
							}
							Thread.Sleep(1);
						}
					}
				}
			}

			// A failed send shows the error and leaves the transfer buttons off. For version 2,
			// LineBuff is never filled, so the message carries no line text.
			if (timeout)
			{
				MessageBox.Show("TRANSFER TO PRODUCT FAILED  " + LineBuff, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				tic = new TransferIconsCallback(TransferIcons);
				Invoke(tic, true);
			}

		}

		/// <summary>
		/// Sets the thread's stop flag, waits up to 1 s for the thread to end, calls Abort, and
		/// clears the reference. For a null thread it returns at once and leaves the flag
		/// untouched. Because the flag is passed by ref, the write reaches the field that the
		/// thread's loop polls.
		/// </summary>
		public static void sure_kill(ref Thread th, ref bool flag)
		{
			if (th == null)
			{
				return;
			}
			flag = true;
			th.Join(1000);
			th.Abort();
			th = null;
		}

		/// <summary>
		/// The send thread is given a throwaway flag, but its loop also tests monitor_exit, which
		/// the first call has already set.
		/// </summary>
		private void sure_kill_monitor()
		{
			bool dummy = false;

			sure_kill(ref monitor_thread, ref monitor_exit);
			sure_kill(ref send_thread, ref dummy);
		}

		private void StartMonitorThread()
		{
			//try to close existing monitor thread
			sure_kill_monitor();
			// The stop flag an earlier sure_kill left set is cleared before either thread starts;
			// cleared by the monitor thread, the send thread could read it first and end at once.
			monitor_exit = false;
			// The last link's poll state is cleared too: left set, the send thread's first pass
			// polls at once, in the same moment as the GUI request, and the second write fails.
			monitor_rcv_idle = 0;
			// send_time starts at now, so the first status poll waits at least 125 ms.
			send_time = DateTime.Now;
			//start monitor thread
			monitor_thread = new Thread(new ThreadStart(MonitorThread));
			monitor_thread.Priority = ThreadPriority.Lowest;
			monitor_thread.Start();
			//wait for thread to actually start
			while (monitor_thread.IsAlive == false)
			{
				// Waits in 100 ms steps until the monitor thread reports alive before the send
				// thread is created.
				Thread.Sleep(100);
			}

			send_thread = new Thread(new ThreadStart(SendThread));
			send_thread.Priority = ThreadPriority.BelowNormal;
			send_thread.Start();
			//wait for thread to actually start
			while (send_thread.IsAlive == false)
			{
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// Loops every 5 ms until monitor_exit is set. While no GUI load is active, each pass
		/// serves one request, in this order: transfer to product, transfer to PC, hardware id,
		/// filesystem info, history clear, status poll. Each flag is cleared before its work, so a
		/// flag set again during that work is served on a later pass.
		/// </summary>
		private void SendThread()
		{
			while (!monitor_exit)
			{
				try
				{

					if (!mff_active)
					{
						//if doing transfer do not send anything
						if (EditXfer)
						{
							EditXfer = false;
							LiveUpdate = true;
							StartDataXmtTransfer();
							send_time = DateTime.Now;
						}
						else if (XferToPc)
						{
							XferToPc = false;
							StartDataRcvTransfer();
						}
						else if (ReqHwId)
						{
							//Request Product Id
							ReqHwId = false;
							SendMsg("0201;0;02;00", sp);
						}
						else if (ReqFSInfo)
						{
							//Request Filesystem usage response
							ReqFSInfo = false;
							SendMsg("0501;0;12;", sp);
						}
						else if (ClearHistReq)
						{
							ClearHistReq = false;
							SendMsg("0201;0;05;", sp);
						}
						else if ((xfer_file_idx < 0) && (monitor_rcv_idle > 0))
						{
                            // The idle count is cleared even when 125 ms have not yet passed, so a
                            // poll skipped for timing waits for the next empty read from the
                            // monitor thread.
                            monitor_rcv_idle = 0;

                            if (send_time.AddMilliseconds(125) <= DateTime.Now)
                            {
                                // A poll needs no file transfer marked, at least one empty read
                                // since the last check, and 125 ms since the last send.
                                if (SendMsg("0201;0;01;", sp))
                                {
                                    send_time = DateTime.Now;
                                    monitor_reqs++;

                                    // monitor_reqs counts polls that got no HF9 reply; reaching
                                    // 20 unanswered polls, or a failed send,
                                    // disconnects and stops both threads.
                                    if (monitor_reqs >= 20)
                                    {
                                        BlinkDisconnect = true;

                                        //Disconnect
                                        DisconnectCallback dc = new DisconnectCallback(Disconnect);
                                        Invoke(dc);
                                        sure_kill_monitor();
                                    }
                                }
                                else
                                {
                                    BlinkDisconnect = true;
                                    //Disconnect
                                    DisconnectCallback dc = new DisconnectCallback(Disconnect);
                                    Invoke(dc);
                                    sure_kill_monitor();
                                }
                            }
						}
					}

					Thread.Sleep(5);

				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Reads one message per pass until monitor_exit is set. An empty read raises
		/// monitor_rcv_idle, which allows the send thread to poll, and a reply starting HF9 resets
		/// the unanswered-poll count. After the first five characters are dropped, 0204 re-enables
		/// the buttons and 010A clears mff_active, releasing the send thread. Every non-empty
		/// message then goes to DecodePgn on the UI thread.
		/// </summary>
		private void MonitorThread()
		{
			while (!monitor_exit)
			{
				try
				{
					//should we keep track of the time of incomming messages so we 
					//get get rid of variables when they stop comming in
					string rmsg = ReadMsg(sp);
					if (rmsg == "")
					{
						monitor_rcv_idle++;
					}
					else
					{
						if (rmsg.StartsWith("HF9"))
						{
							monitor_reqs = 0;
						}

						//get rid of header
						string trmsg = rmsg.Substring(5);
						if (trmsg.StartsWith("0204"))
						{
							//End Data Transfer;
							TransferIconsCallback tic = new TransferIconsCallback(TransferIcons);
							Invoke(tic, true);//{reenable buttons}
						}
						else if (trmsg.StartsWith("010A"))
						{
							mff_active = false;
						}

						DecodePgnCallback dpc = new DecodePgnCallback(DecodePgn);
						Invoke(dpc, rmsg, true);
					}

				}
				catch
				{
				}
			}

		}

        //========================================
        //Class Screen Events
        //========================================
        private void Form1_Load(object sender, EventArgs e)
        {
			
			// Power events are watched so that a system suspend closes an open link.
			Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);

            // The UI thread pauses one second with the splash still up, then the form is enabled
            // and shown and the splash is closed.
            Thread.Sleep(1000);

            Enabled = true;
            Visible = true;
            SplashScreen.Close();

            // Without a file argument, the connect dialog opens in auto mode. With one, the file
            // is loaded and its part number kept as MffPartNumber, which names the folder used by
            // FileSendToMenuItem_Click.
            if (load_mff_fn == "")
            {
                ShowConnectDialog(true);
                BlinkDisconnect = false;
            }
            else
            {
                DisplaySource = GuiSource.None;
                LoadFileAll(load_mff_fn);
                MffPartNumber = DecodePartNumber;

                //Save File INI Files
                SaveProductSetup();
            }

            // The port-list thread starts last, after the first dialog or file load. Load then
            // waits until that thread reports alive.
            portlist_thread = new Thread(new ThreadStart(PortListThread));
            portlist_thread.Priority = ThreadPriority.Lowest;
            portlist_thread.Start();

            while (portlist_thread.IsAlive == false)
            {
                Thread.Sleep(100);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
			// Any resize, or any move at OnMove below, hides AlertBox when one exists before the
			// base handling runs.
			if (AlertBox != null)
			{
				AlertBox.Visible = false;
			}
			base.OnSizeChanged(e);
        }

		protected override void OnMove(EventArgs e)
		{
			if (AlertBox != null)
			{
				AlertBox.Visible = false;
			}
			base.OnMove(e);
		}

		void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
		{
			// Only Suspend acts: a live USB link is closed and the disconnect blink is turned off.
			// Resume does nothing.
			switch (e.Mode)
			{
				case Microsoft.Win32.PowerModes.Suspend:
					if (UsbConnected)
					{
						Disconnect();
						BlinkDisconnect = false;
					}
					break;

				case Microsoft.Win32.PowerModes.Resume:
					break;
			}
		}

		/// <summary>
		/// After a lost link (BlinkDisconnect set), the unsaved-edit prompt is skipped; otherwise
		/// cancelling that prompt ends the call. A call made while the modal dialog is still up,
		/// such as from UpdatePortList, finds connect_form neither null nor disposed and does not
		/// open another. On OK, the old screens are cleared, the unit's details copied in, the port
		/// opened, the link threads started and the GUI transfer begun.
		/// </summary>
		private void ShowConnectDialog(bool auto)
        {
            bool unit_chosen = false;
            if (BlinkDisconnect)
            {
            }
            else
            {
                if (EditDirty)
                {   
                    if (!PromptFileSave())
                    {
                        return;
                    }
                }
            }

            if (connect_form == null || connect_form.IsDisposed)
            {
                connect_form = new ConnectForm();
                connect_form.IniPn = IniPartNumber;
                connect_form.IniSn = IniSerialNumber;
                connect_form.AutoConnect = auto;
                if (connect_form.ShowDialog() == DialogResult.OK)
                {
                    //Save off Edited Gui and Machine Values
                    if (EditDirty)
                    {   
                        if(!PromptFileSave())
                        {
                            return;
                        }
                        EditDirty = false;
                        EditXfer = false;
                        // XferToPc is read only by the send thread started below, which serves it
                        // on a pass where no GUI transfer is active.
                        XferToPc = true;
                        EditDirty = false;
                    }

                    RemoveScreens();
                    unit_chosen = true;
                    DecodePartNumber = connect_form.PartNumber;
                    IniPartNumber = DecodePartNumber;
                    SerialNumber = connect_form.SerialNumber;
                    IniSerialNumber = SerialNumber;
                    PartDescription = connect_form.Description;
                    ConnectPort = connect_form.PortName;

					MffOneActive = connect_form.MffOne;
					//Save off transmitting source address
					PartSA = connect_form.SourceAddress;
					DisplaySource = GuiSource.LiveGuiList;

					//Load connected hardware id
					HwdPartNumber = connect_form.pn;
					ShowConnect();

                    InitSerialPort(sp);

                    try
                    {
                        sp.Open();

                        //Create new thread for monitor and command link up
                        StartMonitorThread();
                        // The hardware id request is served by the send thread on a pass with no
                        // GUI transfer active. Its order against the transfer started just after
                        // depends on timing.
                        ReqHwId = true;

                        //Read in MFF file while other xmit threads timeout
                        if (unit_chosen)
                        {
                            StartMFFTransfer();
                        }
                    }
                    catch
                    {
                        // A failure opening the port or starting the threads disconnects without
                        // the blinking label.
                        Disconnect();
                        BlinkDisconnect = false;
                    }
                }
                connect_form.Dispose();
            }
        }

        /// <summary>
        /// Closes the port, ignoring errors, then saves the product setup, shows the disconnected
        /// state and stops both link threads. It runs on the UI thread, either directly or through
        /// Invoke from a worker.
        /// </summary>
        private void Disconnect()
        {
            //Close Port
            try
            {
                sp.Close();
                Thread.Sleep(100);
            }
            catch
            {
            }
            //Always save last setup
            SaveProductSetup();
            ShowDisconnect();

            sure_kill_monitor();

        }

        //Form1 KeyPress event doesn't get F1 key press
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
        {
            if (keyData == System.Windows.Forms.Keys.F1)
            {
                ShowHelpFile();
                // Returning true marks F1, and F9 below, as handled, so the key does not reach the
                // focused control.
                return true;
            }

            if (keyData == System.Windows.Forms.Keys.F9)
            {
				ShowReportBox();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Checked on every timer tick. The prompt closes on the first tick more than 2500 ms after
        /// MessageTime, so it stays up between 2.5 s and about 2.6 s.
        /// </summary>
        public void MessageDoneTimer()
        {
            if (MessageTimerEnable && MessageDelay(2500))
            {
                MessageDone.Close();
                MessageTimerEnable = false;
            }
        }

        private bool MessageDelay(int ms)
        {
            if ((DateTime.Now - MessageTime).TotalMilliseconds > ms)
            {
                return true;
            }

            return false;
        }

		/// <summary>
		/// While ReqSendLoadEnable is set, both transfer buttons are re-enabled on the first call
		/// made more than 1000 ms after ButtonTime, and the request is then cleared.
		/// </summary>
		public void ButtonSetup()
		{
			if (ReqSendLoadEnable && ButtonDelay(1000))
			{
				SendToButtonIcon.Enabled = true;
                LoadFromButtonIcon.Enabled = true;
                ReqSendLoadEnable = false;
			}
		}

		private bool ButtonDelay(int ms)
		{
			if ((DateTime.Now - ButtonTime).TotalMilliseconds > ms)
			{
				return true;
			}

			return false;
		}

        /// <summary>
        /// Redraws only when ShowSetup has changed. OldShowSetup is updated first, so each change
        /// gives exactly one redraw.
        /// </summary>
        public void GageSetUp()
        {
            if (OldShowSetup != ShowSetup)
            {
				OldShowSetup = ShowSetup;
                DataToScreen();
                Invalidate();
            }
        }

        /// <summary>
        /// Reloads every screen from the current variable lists, the monitor view first, then
        /// updates which menu items are enabled.
        /// </summary>
        private void DataToScreen()
        {

            //Load Monitor
            MonScreen.LoadMonView();

            //Load Gage Screens
            LoadGageScreen();
            LoadMenuScreen();
            LoadTableScreen();
            LoadPlotScreen();
            LoadNotesScreen();

            EnableMenuItems();
        }

        /// <summary>
        /// Zeroes the active counts of the variable lists before the screens are removed, so the
        /// Gui3 handlers above start filling again from slot 0. The gage screen is added back after
        /// the tabs are removed. MffVersion 0 makes StartDataXmtTransfer send nothing until a new
        /// file sets a version.
        /// </summary>
        private void RemoveScreens()
        {
            //Remove Edit Tab Message
            EditDirty = false;

            UnitsActive = 0;
            AlertListCnt = 0;
			SetVarActive = 0;

            TableVarActive = 0;
            PlotVarActive = 0;
            NotesVarActive = 0;

			mEnableListActive = 0;

            //Remove Any Loaded MFF
            MonScreen.RemoveMonitorScreens();
            RemoveGageScreens();
            RemoveMenuScreens();
            RemoveTableScreens();
            RemovePlotScreens();
            RemoveNoteScreens();
            RemoveTabs();
            AddGageScreen();

            MffVersion = 0;
        }

        //========================================
        //Class Save, SaveAs, Open Events
        //======================================
        private void OpenMenuItem_Click(object sender, EventArgs e)
        {
            UserFileOpen();
        }

        private void SaveMenuItem_Click(object sender, EventArgs e)
        {
            SaveMffFile();
        }

        private void SaveAsMenuItem_Click(object sender, EventArgs e)
        {
            SaveAsMff();
        }

        /// <summary>
        /// Builds the argument line for the SendTo helper in the start folder: the chosen file, a
        /// ";" recipient, a subject with P/N and S/N when they are known, and a placeholder body.
        /// The helper runs hidden, and a failure to start it is ignored. Example: part A1 and
        /// serial 7 give the subject "My MFF File P/N:A1   S/N:7".
        /// </summary>
        private void FileSendToMenuItem_Click(object sender, EventArgs e)
        {
            string UserPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            // The file dialog opens in a per-part folder under the user's documents, named by
            // MffPartNumber.
            UserPath = UserPath + "\\IXMETOR\\GalroRel\\" + MffPartNumber;

            OpenFileDialog open_dlg = new OpenFileDialog();
            open_dlg.InitialDirectory = UserPath;
            open_dlg.Filter = "MFF Files (*.mff)|*.mff|All Files (*.*)|*.*";

            if (open_dlg.ShowDialog() == DialogResult.OK)
            {
                string MapiLine = "-files \"" + open_dlg.FileName + "\" " + "-to \";\" ";
                MapiLine = MapiLine + "-subject \"My MFF File ";
                if (DecodePartNumber != "")
                {
                    MapiLine = MapiLine + "P/N:" + DecodePartNumber + "   ";
                }
                if (SerialNumber != "")
                {
                    MapiLine = MapiLine + "S/N:" + SerialNumber;
                }
                MapiLine = MapiLine + "\" -body \"Add any comments here\" - ";
                try
                {
                    System.Diagnostics.Process SendToProc = new System.Diagnostics.Process();
                    SendToProc.StartInfo.FileName = Application.StartupPath + "\\SendTo.exe";
                    SendToProc.StartInfo.Arguments = MapiLine;
                    SendToProc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    SendToProc.Start();
                }
                catch
                {
                }
            }
        }



    }
}
