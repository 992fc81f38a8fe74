/*
 * Ties the main form to its screens: it loads and saves a key=value file-properties file under the
 * user's documents folder, starts the application, and manages the gauge tabs, settings (menu)
 * screens, monitor screen and notes screens. Settings variables and notes variables live in shared
 * static lists addressed by 1-based selectors, where 0 or anything above the active count reads as
 * absent. Monitor text reaches DecodeMonData, is split variable by variable through MonToBin into
 * raw, display and text values, and is then pushed to the monitor grid, the gauges, and the title
 * bars of settings and notes pages. Settings are range-checked in raw units before transfer and
 * can be exported to and imported from comma-separated text whose layout GetSettingsExport writes
 * and ImportSettings reads back. Problems are reported either in the error box or in modal dialogs
 * that let the user override or cancel.
 */
using System;
using System.Runtime;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Timers;

namespace FenriFen
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Fills the properties form from GalroRel\fileprop.ini in the user's Personal (documents)
        /// folder, first creating the folder if needed. If the file is absent nothing is set, not
        /// even the date.
        /// </summary>
        private void LoadFilePropINI(FilePropForm form)
        {
            string pathFolder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "GalroRel");
            if (!Directory.Exists(pathFolder))
            {
                Directory.CreateDirectory(pathFolder);
            }

            string IniName = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\GalroRel\\fileprop.ini";
            if (File.Exists(IniName))
            {
                // The date is always today's date, not a stored one, and it is set only when the
                // file exists.
                form.SetDateTime(DateTime.Now.ToShortDateString());

                try
                {
                    using (StreamReader sr = File.OpenText(IniName))
                    {
                        // Keys are matched with Contains in the order below, so the first test
                        // that hits wins. The section header line holds none of these keys and is
                        // skipped. Any exception, including a keyed line that has no '=', stops
                        // reading the rest of the file and is reported as Msg012.
                        while (!sr.EndOfStream)
                        {
                            string ReadLine = sr.ReadLine();
                            // The text after the first '=' is the value.
                            String[] words = ReadLine.Split(new char[] { '=' }, 2);

                            if (words[0].Contains("Location"))
                            {
                                form.cmbLocation.Text = words[1];
                            }
                            else if (words[0].Contains("ElapsedTime60ft"))
                            {
                                form.SetElapsedTime60ft(words[1]);
                            }
                            else if (words[0].Contains("ElapsedTime330ft"))
                            {
                                form.SetElapsedTime330ft(words[1]);
                            }
                            else if (words[0].Contains("ElapsedTime8mi"))
                            {
                                form.SetElapsedTime8mi(words[1]);
                            }
                            else if (words[0].Contains("ElapsedTime1000ft"))
                            {
                                form.SetElapsedTime1000ft(words[1]);
                            }
                            else if (words[0].Contains("ElapsedTime4mi"))
                            {
                                form.SetElapsedTime4mi(words[1]);
                            }
                            else if (words[0].Contains("Speed"))
                            {
                                form.SetSpeed(words[1]);
                            }
                            else if (words[0].Contains("Temperature"))
                            {
                                form.SetTemp(words[1]);
                            }
                            else if (words[0].Contains("Humidity"))
                            {
                                form.SetHumidity(words[1]);
                            }
                            else if (words[0].Contains("Notes"))
                            {
                                // Undoes the save step that turned newlines into tabs so the notes
                                // stay on one line; for example a stored "a\tb" becomes two lines
                                // "a" and "b".
                                form.SetNotes(words[1].Replace('\t', '\n'));
                            }
                            else if (words[0].Contains("ApplyToAll"))
                            {
                                // Any value that ConvertToBoolean reads as false, as well as a
                                // false one, clears the flag.
                                if (ConvertToBoolean(words[1]))
                                {
                                    form.ApplyToAll = true;
                                }
                                else
                                    form.ApplyToAll = false;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    ShowCatchMsg("Msg012.  "  + e.Message);
                }
            }

        }

        /// <summary>
        /// Rewrites fileprop.ini from the form's current values in the layout that LoadFilePropINI
        /// reads back: a "[File Properties]" header, then one tab-indented key=value line per
        /// field. StreamWriter replaces any existing file.
        /// </summary>
        private void SaveFilePropINI(FilePropForm form)
        {
            string pathFolder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "GalroRel");
            if (!Directory.Exists(pathFolder))
            {
                Directory.CreateDirectory(pathFolder);
            }

            string IniName = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\GalroRel\\fileprop.ini";

            try
            {
                using (StreamWriter sw = new StreamWriter(IniName))
                {
                    sw.WriteLine("[File Properties]");
                    sw.WriteLine("\t" + "Location=" + form.GetLocationStr());
                    sw.WriteLine("\t" + "ElapsedTime60ft=" + form.GetElapsedTime60ft());
                    sw.WriteLine("\t" + "ElapsedTime330ft=" + form.GetElapsedTime330ft());
                    sw.WriteLine("\t" + "ElapsedTime8mi=" + form.GetElapsedTime8mi());
                    sw.WriteLine("\t" + "ElapsedTime1000ft=" + form.GetElapsedTime1000ft());
                    sw.WriteLine("\t" + "ElapsedTime4mi=" + form.GetElapsedTime4mi());
                    sw.WriteLine("\t" + "Speed=" + form.GetSpeed());
                    sw.WriteLine("\t" + "Temperature=" + form.GetTemp());
                    sw.WriteLine("\t" + "Humidity=" + form.GetHumidity());
                    // Newlines in the notes are stored as tabs so the whole note stays on a single
                    // key=value line; the loader turns the tabs back into newlines.
                    string temp = form.GetNotes();
                    temp = temp.Replace('\n', '\t');
                    sw.WriteLine("\t" + "Notes=" + temp);
                    sw.WriteLine("\t" + "ApplyToAll=" + xfer_file_prop.ApplyToAll.ToString());
                }
            }
            catch (Exception e)
            {
                // A failure while writing is reported as Msg013 and leaves the file as far as it
                // was written.
                ShowCatchMsg("Msg013.  " + e.Message);
            }
        }

        /// <summary>
        /// Brings up the shared error box and appends the message with no separator, so callers
        /// supply their own spacing.
        /// </summary>
        public static void ShowCatchMsg(string strMsg)
        {
            ShowErrorBox();
            ErrorBox.AppendText(strMsg);
        }

        public static void ShowErrorMsg(string strMsg)
        {
            ShowErrorBox();
            ErrorBox.AppendText(strMsg);
        }

        /// <summary>
        /// Entry point. It creates a named mutex owned by the starting thread, turns on visual
        /// styles, and runs Form1 until the form closes.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Mutex m1 = new Mutex(true, "GalroRel");

            // to enable Xp style
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                Application.Run(new Form1());
            }
            catch (ObjectDisposedException ex)
            {
                Console.WriteLine("Caught: {0}",
                    ex.Message);
                MessageBox.Show("Error message = " + ex.Message);
                // Handle the exception from disposing of one of the timer objects.
                Application.Exit();
            }
            catch (Exception e)
            {
                Console.WriteLine("{0} Second exception caught.", e);
                MessageBox.Show("Error message = " + e.Message);

            }

        }
        /// <summary>
        /// Keeps a single DAQ window: a new one is built only when none exists or the last one was
        /// disposed, otherwise the open one is focused.
        /// </summary>
        private void dAQToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // if window is disposed then create new one
            if (daqform == null || daqform.IsDisposed)
            {
                daqform = new DAQForm(this.sp, DecodePartNumber, this);
                daqform.Show();
            }
            else
            {
                daqform.Focus();
            }
        }

        /// <summary>
        /// Unlike the DAQ window, each click opens a new terminal window on the same serial port
        /// and replaces the msdterm reference.
        /// </summary>
        private void mSDTermToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
        {
            msdterm = new TermForm(this.sp);
            msdterm.Show();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the serial port and the form itself. Form1_Load runs on Shown, while the saved
        /// view and the Enabled state are applied on Load, as the comments below explain.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.serialPort1 = new MySerialPort(this.components);
            this.SuspendLayout();
            // 
            // serialPort1
            // 
            // DiscardNull keeps its default (false): Mono throws NotImplementedException on any set.
            this.serialPort1.ReadBufferSize = 16384;
            // 
            // Form1
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(735, 381);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "GalroRel";
            // Shown, not Load: Mono raises Load before the form has noted its thread, and until then the
            // Invoke of the threads started here runs on those threads, not on this form's.
            this.Shown += new System.EventHandler(this.Form1_Load);
            // Mono gives a form run by Application.Run its Enabled only as its window is made, at Load; set
            // later (in Form1_Load, on Shown), the window would stay disabled for input. The saved view
            // settings are applied here too, so the window is placed for the saved size.
            this.Load += delegate { LoadViewIni(); Enabled = true; };
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region GageScreens
        /// <summary>
        /// Makes the gauge tab strip owner-drawn with fixed 108 x 18 tabs, then adds the first
        /// gauge screen.
        /// </summary>
        private void InitializeGageScreen()
        {
            TabCtlGages.DrawMode = TabDrawMode.OwnerDrawFixed;
            TabCtlGages.SizeMode = TabSizeMode.Fixed;
            TabCtlGages.ItemSize = new Size(108, 18);

            AddGageScreen();
        }

        /// <summary>
        /// Called repeatedly. It refreshes the dial and digital gauges of every tab from index 1
        /// up, so tab 0 is left alone.
        /// </summary>
        private void GageUpDate()
        {
            cGageTabPage TabPage;
            int TabIndex;

            //  Skip Monitor Screen

            //  Start with First Menu Tab

            for (TabIndex = 1; TabIndex < TabCtlGages.TabCount; TabIndex++)
            {
                TabPage = (cGageTabPage)TabCtlGages.TabPages[TabIndex];

                TabPage.LoadDialGage();
                TabPage.LoadDigitalGage();
            }

            //  Determine if next gage screen needs to be added

            if (TabCtlGages.TabCount > 0)
            {
                // Once the last tab holds at least one gauge, another empty tab is added, so a
                // blank tab stays at the end for new gauges until AddGageScreen's MaxGageScreens
                // limit stops it.
                TabPage = (cGageTabPage)TabCtlGages.TabPages[(TabCtlGages.TabCount - 1)];
                if (TabPage.GageCount > 0)
                {
                    AddGageScreen();
                }

                //  Top Row
                if (TabCtlGages.ItemSize.Height != TabCtlGages.ItemSize.Height)
                {
                    int TopBarHeight = TabCtlGages.ItemSize.Height;
                    int TopBarWidth = TopBarHeight * 6;
                    TabCtlGages.ItemSize = new Size(TopBarWidth, TopBarHeight);
                }

                int tabindex = TabCtlGages.SelectedIndex;
                // SetGagePosition runs only when the selected gauge tab changes, as tracked in
                // OldIndex, not on every call. Selecting tab 0 leaves OldIndex unchanged.
                if (tabindex > 0)
                {
                    cGageTabPage tabpage = (cGageTabPage)TabCtlGages.TabPages[tabindex];
                    if (OldIndex != tabindex)
                    {
                        OldIndex = tabindex;

                        tabpage.SetGagePosition();
                    }
                }

            }

            //  Update gage timers every fifth call

            GageHundMs = GageHundMs + 1;
            if (GageHundMs >= 5)
            {
                UpDateGageTime();
                GageHundMs = 0;
            }
        }

        /// <summary>
        /// Refreshes the timer indication on every gauge tab from index 1 to the last.
        /// </summary>
        public void UpDateGageTime()
        {
            cGageTabPage TabPage;
            int TabIndex = 1;

            //  Start with First Gage Tab

            while (TabIndex < TabCtlGages.TabCount)
            {
                TabPage = (cGageTabPage)TabCtlGages.TabPages[TabIndex];

                //  Update Timer Indication

                TabPage.SetGageTimer();

                TabIndex++;
            }
        }

        /// <summary>
        /// Reapplies the default monitor and gauge colours on each gauge tab and invalidates it so
        /// the new colours are painted.
        /// </summary>
        public void GageColorDefaults()
        {
            cGageTabPage TabPage;
            int TabIndex = 1;

            //  Start with First Gage Tab

            while (TabIndex < TabCtlGages.TabCount)
            {
                TabPage = (cGageTabPage)TabCtlGages.TabPages[TabIndex];

                //  Update Color Schemes

                TabPage.SetMonDefaultColors();
                TabPage.SetGageDefaultColors();
                TabPage.Invalidate();

                TabIndex++;
            }
        }

        /// <summary>
        /// Appends one gauge tab while fewer than MaxGageScreens tabs exist and names it after its
        /// own index; for example with two tabs present the new one is index 2 and is titled "Gauge
        /// 2". At the limit nothing is added and nothing is reported.
        /// </summary>
        private void AddGageScreen()
        {
            //  Add Generic/Speed Screen
            if (TabCtlGages.TabCount < MaxGageScreens)
            {
                int TabIndex = TabCtlGages.TabCount;
                cGageTabPage TabPage = new cGageTabPage();
                TabCtlGages.Controls.Add(TabPage);

                //  Set Screen Index
                TabPage.LoadGageSelView();

                TabCtlGages.TabPages[TabIndex].Text = "Gauge " + TabIndex.ToString();

                TabCtlGages.TabIndex = 1;
            }
        }

        /// <summary>
        /// Reloads the gauge selection view and gauge positions of every tab except tab 0, for use
        /// after the gauge layout has been rebuilt.
        /// </summary>
        private void LoadGageScreen()
        {
            cGageTabPage TabPage;
            int TabIndex;

            //  Start with Second Menu Tab

            for (TabIndex = 1; TabIndex < TabCtlGages.TabCount; TabIndex++)
            {
                TabPage = (cGageTabPage)TabCtlGages.TabPages[TabIndex];

                TabPage.LoadGageSelView();
                TabPage.SetGagePosition();
            }
        }

        /// <summary>
        /// Removes tabs from the end until only tab 0 is left, then resets MonSelListCount to zero.
        /// </summary>
        private void RemoveGageScreens()
        {
            //  Leave Monitor Screen On

            while (TabCtlGages.TabCount > 1)
            {
                TabCtlGages.TabPages.RemoveAt(TabCtlGages.TabCount - 1);
            }

            //  Clear Monitor Index
            MonSelListCount = 0;
        }
        #endregion

        #region SetVarMethods
        /// <summary>
        /// Maps a 1-based selector to SetVarList; for example VarSel 3 returns SetVarList[2].
        /// Anything outside 1..SetVarActive returns null, so callers must check for null.
        /// </summary>
        private static cSetVarData GetSetVarItem(int VarSel)
        {
            cSetVarData SetVarItem = null;
            if (VarSel > 0 && VarSel <= SetVarActive)
            {
                SetVarItem = SetVarList[VarSel - 1];
            }

            return SetVarItem;
        }

        /// <summary>
        /// Writes a raw value only for a selector in 1..SetVarActive; other selectors are ignored
        /// silently.
        /// </summary>
        private static void SetDataValue(int VarSel, int DataValue)
        {
            if (VarSel > 0 && VarSel <= SetVarActive)
            {
                SetVarList[VarSel - 1].RawData = DataValue;
            }
        }

        /// <summary>
        /// Returns 0 for an unknown selector, which cannot be told apart from a stored raw 0.
        /// </summary>
        private static int GetDataValue(int VarSel)
        {
            int DataValue = 0;
            if (VarSel > 0 && VarSel <= SetVarActive)
            {
                DataValue = SetVarList[VarSel - 1].RawData;
            }

            return DataValue;
        }

        public static int GetMenuVarData(int VarSel)
        {
            int DataValue = 0;

            cSetVarData SetVarItem = GetSetVarItem(VarSel);
            if (SetVarItem != null)
            {
                DataValue = SetVarItem.RawData;
            }

            return DataValue;
        }

        /// <summary>
        /// Adds an entry to LimitErrorList when RawValue falls outside the raw min and max of the
        /// variable's units and limits. Selector 1 clears the list first, so a pass over selectors
        /// 1..N starts from an empty list.
        /// </summary>
        public void LimitCheck(int VarSel, int RawValue)
        {
            if (VarSel == 1)
            {
                ClearLimitErrors();
            }

            cSetVarData SetVarItem = GetSetVarItem(VarSel);
            if (SetVarItem != null)
            {
                int RawMin = GetUnitsMin(SetVarItem.SetUnitsSel, SetVarItem.SetLimitsSel);
                int RawMax = GetUnitsMax(SetVarItem.SetUnitsSel, SetVarItem.SetLimitsSel);

                if (RawValue < RawMin || RawValue > RawMax)
                {
                    string LimitData = SetVarItem.Name + " = " + RawValue.ToString() + ", " + GetSettingsTab(VarSel) + ", S" + VarSel.ToString();
                    LimitErrorList.Add(LimitData);
                }
            }

        }

        /// <summary>
        /// Checks every active settings variable, lists any out-of-range values, and returns
        /// whether the transfer may go ahead. It is true when nothing is out of range, or when the
        /// user chooses YES in the prompt.
        /// </summary>
        public bool Mff3LimitCheck()
        {
            bool RetVal = true;

            //  Clear List
            ClearLimitErrors();

            //  Load List
            int VarSel;
            for (VarSel = 1; VarSel <= SetVarActive; VarSel++)
            {
                int RawValue = GetDataValue(VarSel);
                LimitCheck(VarSel, RawValue);
            }

            //  Display List
            ShowErrorList();

            // Ask If Xfer Variables Anyway
            RetVal = AllowLimitErrorXfer();
            return RetVal;
        }

        public void ClearLimitErrors()
        {
            LimitErrorList.Clear();
        }

        /// <summary>
        /// Shows nothing when the list is empty. Otherwise it shows a single message box with one
        /// out-of-range entry per line.
        /// </summary>
        public void ShowErrorList()
        {
            if (LimitErrorList.Count > 0)
            {
                string DisplayText = "";

                DisplayText = DisplayText + "Value out of range" + "\n\n";

                foreach (string LimitData in LimitErrorList)
                {
                    DisplayText = DisplayText + LimitData + "\n";
                }

                MessageBox.Show(DisplayText, "ERROR", (MessageBoxButtons.OK), MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// With no limit errors the answer is true and no dialog appears. With errors it is true
        /// only when the dialog returns OK with button 1 (YES) pressed; closing it any other way
        /// gives false.
        /// </summary>
        public bool AllowLimitErrorXfer()
        {
            bool RetVal = true;
            if (LimitErrorList.Count > 0)
            {
                //  Default to Xfer disable
                RetVal = false;

                Dialog2Button myForm = new Dialog2Button();
                myForm.pictureBox1.Image = SystemIcons.Exclamation.ToBitmap();
                myForm.Text = "ERROR: Value out of range";
                myForm.label1.Text = ("Value out of range" + "\n\n" + "Do you want to Tranfer Data?");
                myForm.button1.Text = "&YES";
                myForm.Button1Key = 'Y';
                myForm.button2.Text = "&CANCEL";
                myForm.Button2Key = 'C';

                if (myForm.ShowDialog() == DialogResult.OK && myForm.ButtonPushed == 1)
                {
                    RetVal = true;
                }

                myForm.Dispose();
            }

            return RetVal;
        }

        public string GetSettingsTab(int VarSel)
        {
            string TabData = "Tab ";

            for (int MenuSel = 0; MenuSel < ActiveMenus; MenuSel++)
            {
                cMenuScreen MenuPage = MenuScnList[MenuSel];
                int SettingLine = 0;
                foreach (int SettingVar in MenuPage.SettingSel)
                {
                    SettingLine = SettingLine + 1;
                    if (SettingVar == VarSel)
                    {
                        foreach (int TabSel in MenuPage.TabSelList)
                        {
                            if (TabSel > 0)
                            {
                                TabData = TabData + TabSel.ToString() + ",";
                            }
                            else
                            {
                                return TabData + " Line " + SettingLine.ToString();
                            }
                        }
                    }
                }
            }

            // Reached when VarSel is on no screen, or when a matching page's TabSelList has no
            // entry at or below zero; the text then holds only the tab numbers gathered so far.
            return TabData;
        }
        #endregion

        #region CM Specific
        /// <summary>
        /// Formats the variable's raw value as hex with FormatHex, using GetUnitsByteCnt for its
        /// units and limits as the length. An unknown selector gives an empty string.
        /// </summary>
        public string GetMenuVarHex(int VarSel)
        {
            string HexData = "";

            cSetVarData SetVarItem = GetSetVarItem(VarSel);
            if (SetVarItem != null)
            {
                int VarData = SetVarItem.RawData;

                int HexLength = GetUnitsByteCnt(SetVarItem.SetUnitsSel, SetVarItem.SetLimitsSel);

                HexData = HexData + FormatHex(VarData, HexLength);
            }

            return HexData;
        }
        #endregion

        #region SettingsScreens
        /// <summary>
        /// Creates an array of 101 settings-screen slots. AddMenuScreen fills them in order up to
        /// MaxMenus. It also starts the settings-button timer from now.
        /// </summary>
        private void InitializeMenu()
        {
            MenuScnList = new cMenuScreen[101];
            GridButtonBox = new DataGridViewButtonCell();
            SettingButtonTime = System.DateTime.Now;
        }

        /// <summary>
        /// Arms the one-shot button reset from the current time; SettingButtonTimer then resets the
        /// buttons once, more than a second later.
        /// </summary>
        public void SettingsReset()
        {
            SettingButtonTime = System.DateTime.Now;
            SettingDelayEnable = true;
        }

        /// <summary>
        /// Polled. Once armed and more than 1000 ms have passed since SettingButtonTime, it resets
        /// the buttons on all settings screens and disarms, so later calls do nothing until
        /// SettingsReset is called again.
        /// </summary>
        public void SettingButtonTimer()
        {
            if (SettingDelayEnable)
            {
                if (SettingButtonDelay(1000))
                {
                    ResetSettingsButton();
                    SettingDelayEnable = false;
                }
            }
        }

        private bool SettingButtonDelay(int ms)
        {
            TimeSpan span = System.DateTime.Now - SettingButtonTime;
            if (span.TotalMilliseconds > ms)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void ResetSettingsButton()
        {
            for (int TabSel = 0; TabSel < ActiveMenus; TabSel++)
            {
                cMenuScreen MenuPage = MenuScnList[TabSel];
                MenuPage.ResetButtons();
            }
        }

        /// <summary>
        /// Lights a settings page's title bar green when its watched monitor value equals the
        /// page's match value while USB is connected. Otherwise the bar is set back to the default
        /// control colour.
        /// </summary>
        private void LoadSettingsMon()
        {
            int MonBallSel = 0;
            int MonSelBallEnable = 0;
            int MonSelBallMatch = 0;

            for (int TabSel = 0; TabSel < ActiveMenus; TabSel++)
            {
                cMenuScreen MenuPage = MenuScnList[TabSel];

                MonSelBallEnable = MenuPage.MonSelBallEnable;
                MonSelBallMatch = MenuPage.MonSelBallMatch;

                // A positive BallVarSel replaces the page's own enable and match values with those
                // returned by GetMonBallSel and GetMonBallMatch.
                MonBallSel = MenuPage.BallVarSel;
                if(MonBallSel > 0 )
                {
                    MonSelBallEnable = GetMonBallSel(MonBallSel);
                    MonSelBallMatch = GetMonBallMatch(MonBallSel);
                }

                // MonSelBallEnable is 1-based with 0 meaning off, so value 5 reads monitor entry
                // 4. Pages with 0 keep whatever colour they have.
                if (MonSelBallEnable>0)
                {
                    double tempDisplayData = GetMonBinData(MonSelBallEnable - 1);
                    // Any exception while setting the colour is swallowed, so a failing page keeps
                    // its old colour and the loop goes on.
                    try
                    {
                        if (UsbConnected && tempDisplayData == MonSelBallMatch)
                        {
                            MenuPage.TitleBar.BackColor = Color.LightGreen;
                        }
                        else
                        {
                            MenuPage.TitleBar.BackColor = System.Drawing.SystemColors.Control;
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }


        #endregion

        #region 'Import Export Methods

        /// <summary>
        /// Builds the comma-separated export for the given variables. It writes "Setting" and the
        /// tab path, "Units" with Metric or English, "Data" with one row per known variable, then
        /// "Notes". Each data row reads ",Name,,,value,,units", which puts the name in field 1, the
        /// value in field 4 and the units in field 6, where SaveSettingsImport looks for them.
        /// </summary>
        private string GetSettingsExport(int[] VarList, int[] TabSelList)
        {
            string ExpData;

            ExpData = "";

            ExpData = ExpData + "Setting" + "\n";
            string tabsel = GetTabNamePath(TabSelList);
            ExpData = ExpData + "," + tabsel + "\n";

            // LangSelect 0 writes Metric and 1 writes English; any other value writes an empty
            // units line.
            string settingunits = "";
            //  Generic
            if (LangSelect == 0)
            {
                settingunits = "Metric";
            }

            if (LangSelect == 1)
            {
                settingunits = "English";
            }

            ExpData = ExpData + "Units" + "\n";
            ExpData = ExpData + "," + settingunits + "\n";

            ExpData = ExpData + "Data" + "\n";
            for (int Row = 0; Row < VarList.Length; Row++)
            {
                int VarSel = VarList[Row];
                // Selectors that are unknown are skipped, so a row index in the file can differ
                // from the position in VarList.
                cSetVarData SetVarItem = GetSetVarItem(VarSel);
                if (SetVarItem != null)
                {
                    ExpData = ExpData + "," + SetVarItem.Name;

                    ExpData = ExpData + ",,," + GetSettingsDataText(VarSel);

                    ExpData = ExpData + ",," + GetUnitsText(SetVarItem.SetUnitsSel, SetVarItem.SetLimitsSel) + "\n";
                }
            }

            ExpData = ExpData + "Notes" + "\n";

            return ExpData;
        }

        /// <summary>
        /// Converts the raw value to display units with ForwardMath and formats it with the
        /// variable's format string in CultureUs, so the decimal separator does not depend on the
        /// user's locale and StrUsToDouble can read it back.
        /// </summary>
        private string GetSettingsDataText(int VarSel)
        {
            string DisplayData = "";

            cSetVarData SetVarItem = GetSetVarItem(VarSel);
            if (SetVarItem != null)
            {
                DisplayData = ForwardMath(SetVarItem.RawData, SetVarItem.SetUnitsSel, SetVarItem.SetLimitsSel).ToString(
                                        GetFmtStr(SetVarItem.SetUnitsSel, SetVarItem.SetLimitsSel), CultureUs);
            }

            return DisplayData;
        }

        /// <summary>
        /// Imports into the first settings page whose TabSelList matches the selected tabs. It
        /// refuses a read-only page or a file whose first line does not start with "Setting", and
        /// only the first matching page is used.
        /// </summary>
        private void ImportSettings(string[] Buff)
        {
            int ErrorCnt = 0;
            int VarOffset = 0;

            int[] SelTabSelList = GetTabSelectList();

            //  Match any Group Settings tab
            for (int TabSel = 0; TabSel < ActiveMenus; TabSel++)
            {
                cMenuScreen MenuPage = MenuScnList[TabSel];

                int[] TabSelList = MenuPage.TabSelList;
                if (MatchIntList(SelTabSelList, TabSelList))
                {
                    int VarSel;
                    int[] VarList;
                    string[] strCommaList;

                    if (MenuPage.MenuView.View.Lock)
                    {
                        MessageBox.Show("Can not import to Read Only tab");
                        return;
                    }

                    if (!Buff[0].StartsWith("Setting"))
                    {
                        MessageBox.Show("Import file format is not a Settings tab" + "\n"
                                               + "File format is " + Buff[0]);
                        return;
                    }

                    VarList = MenuPage.SettingSel;
                    for (VarSel = 0; VarSel < Buff.Length; VarSel++)
                    {
                        // A null entry marks the end of the lines read, so the scan stops there.
                        if (Buff[VarSel] == null)
                        {
                            break;
                        }

                        strCommaList = Buff[VarSel].Split(',');

                        //Search for line with Data
                        if (strCommaList[0].Length > 0)
                        {
                            VarOffset = 0;
                        }

                        if (strCommaList[0] == "Data")
                        {
                            VarOffset = VarSel;
                        }

                        int RowSel = VarSel - VarOffset;

                        if (VarOffset > 0 && RowSel > 0)
                        {
                            //  Save Variable
                            if (!SaveSettingsImport(VarList, strCommaList, RowSel))
                            {
                                ErrorCnt++;
                            }
                        }

                        //  Data until end of file
                    }

                    // The screen is refreshed even when some rows failed. The success message is
                    // shown only when no row failed; failed rows have already shown their own
                    // dialogs or were blank.
                    DataToScreen();

                    if (ErrorCnt == 0)
                    {
                        MessageBox.Show("Import successful");
                        return;
                    }

                    return;
                }
            }
            return;
        }


        /// <summary>
        /// Stores one imported data row into the variable at VarList[RowSel - 1] and returns false
        /// for a bad index, an unknown variable, a short row, a cancelled mismatch or an
        /// out-of-range value. A name or units mismatch can be overridden by the user. A value out
        /// of range cannot.
        /// </summary>
        private bool SaveSettingsImport(int[] VarList, string[] strCommaList, int RowSel)
        {
            string ErrorMsg = "";

            //  Get Real Index
            int RowIndex = RowSel - 1;
            if (RowIndex < 0 || RowIndex >= VarList.Length)
            {
                return false;
            }

            int VarSel = VarList[RowIndex];

            //  Get Variable
            cSetVarData SetVarItem = GetSetVarItem(VarSel);
            if (SetVarItem == null)
            {
                return false;
            }

            //  strCommaList
            //  [0] = ""
            //  [1] = Name
            //  [2] = ""
            //  [3] = ""
            //  [4] = ActualValue
            //  [5] = ""
            //  [6] = Units

            //  Check min length
            if (strCommaList.Length <= 6)
            {
                //  Blank Row / No Data
                return false;
            }

            //  Check Name [1]
            string strName = SetVarItem.Name;
            string strImportName = strCommaList[1];
            if (!strName.Equals(strImportName))
            {
                ErrorMsg = "File import: name mismatch row " + RowSel.ToString() + "\n"
                             + strName + "\n" + strImportName;
                if (!ShowImportError(ErrorMsg, true))
                {
                    //  Cancel Request
                    return false;
                }
            }

            //  Check Units [6]
            string strUnits = GetUnitsText(SetVarItem.SetUnitsSel, SetVarItem.SetLimitsSel);
            string strImport = strCommaList[6];
            if (!strUnits.Equals(strImport))
            {
                ErrorMsg = "File import: units mismatch row " + RowSel.ToString() + "\n"
                             + strUnits + "\n" + strImport;
                if (!ShowImportError(ErrorMsg, true))
                {
                    //  Cancel Request
                    return false;
                }
            }

            //  Get Math Converted Value [4]
            //  Convert Entry to Raw Value
            //  Check Raw value for range

            double DisplayValue = StrUsToDouble(strCommaList[4]);
            // The display value is converted back to raw units before the range check, so the
            // limits are the same raw limits that LimitCheck uses.
            int RawValue = ReverseMath(DisplayValue, SetVarItem.SetUnitsSel, SetVarItem.SetLimitsSel);
            int MinRawValue = GetUnitsMin(SetVarItem.SetUnitsSel, SetVarItem.SetLimitsSel);
            int MaxRawValue = GetUnitsMax(SetVarItem.SetUnitsSel, SetVarItem.SetLimitsSel);

            if (RawValue < MinRawValue || RawValue > MaxRawValue)
            {
                // For the message only, the raw limits are turned back into display units with the
                // variable's format; this formatting uses the current culture, not CultureUs.
                double DispMin = ForwardMath(MinRawValue, SetVarItem.SetUnitsSel, SetVarItem.SetLimitsSel);
                string DispMinStr = DispMin.ToString(GetFmtStr(SetVarItem.SetUnitsSel, SetVarItem.SetLimitsSel));

                double DispMax = ForwardMath(MaxRawValue, SetVarItem.SetUnitsSel, SetVarItem.SetLimitsSel);
                string DispMaxStr = DispMax.ToString(GetFmtStr(SetVarItem.SetUnitsSel, SetVarItem.SetLimitsSel));

                ErrorMsg = "File import: value out of range" + "\n" +
                              "Row " + RowSel.ToString() + " " + strName + "\n" +
                              "Range " + DispMinStr + " to " + DispMaxStr + "\n" +
                              "Import value " + strCommaList[4];

                // Shown without the override button, so the user can only acknowledge it and the
                // row is always rejected.
                ShowImportError(ErrorMsg, false);
                return false;
            }

            //  Transfer raw value
            SetDataValue(VarSel, RawValue);
            return true;
        }

        /// <summary>
        /// Shows a warning dialog. With AllowOverRide it returns true only when the dialog returns
        /// OK with button 1 (OverRide) pressed. Without it, button 1 is hidden and the caller
        /// ignores the result.
        /// </summary>
        private static bool ShowImportError(string strMsg, bool AllowOverRide)
        {
            bool RetVal = false;

            Dialog2Button myForm = new Dialog2Button();
            myForm.pictureBox1.Image = SystemIcons.Exclamation.ToBitmap();
            myForm.Text = "File Import Warning";
            myForm.label1.Text = strMsg;

            if (AllowOverRide)
            {
                myForm.button1.Text = "&OverRide";
                myForm.Button1Key = 'O';
            }
            else
            {
                //  If not overrideable then hide button
                myForm.button1.Hide();
            }

            myForm.button2.Text = "&Cancel";
            myForm.Button2Key = 'C';

            if (myForm.ShowDialog() == DialogResult.OK && myForm.ButtonPushed == 1)
            {
                RetVal = true;
            }

            myForm.Dispose();

            return RetVal;
        }
        #endregion

        #region Menu Screens
        /// <summary>
        /// Asks each active settings screen to load itself, in list order.
        /// </summary>
        private void LoadMenuScreen()
        {
            int TabSel;

            for (TabSel = 0; TabSel < ActiveMenus; TabSel++)
            {
                MenuScnList[TabSel].LoadScreen();
            }
        }

        /// <summary>
        /// Appends to MenuScnList while ActiveMenus is below MaxMenus; past that, the page is not
        /// registered and an error is shown.
        /// </summary>
        private void AddMenuScreen(cMenuScreen MenuPage)
        {
            if (ActiveMenus < MaxMenus)
            {
                MenuScnList[ActiveMenus++] = MenuPage;
            }
            else
            {
                ShowErrorMsg("Exceeded Max Settings Screen List");
            }
        }

        /// <summary>
        /// Disposes screens from last to first. ActiveMenus is lowered before each Dispose, so it
        /// always equals the number of screens still alive.
        /// </summary>
        private void RemoveMenuScreens()
        {
            while (ActiveMenus > 0)
            {
                ActiveMenus = ActiveMenus - 1;
                MenuScnList[ActiveMenus].Dispose();
            }
        }
        #endregion

        #region MonScreen
        /// <summary>
        /// Creates the monitor screen and docks it to fill the MinorMonitor container.
        /// </summary>
        private void InitializeMonitor()
        {
            MonScreen = new cMonScreen();
            MonScreen.Dock = DockStyle.Fill;
            MinorMonitor.Controls.Add(MonScreen);
        }

        /// <summary>
        /// Decodes one monitor variable from the start of HexStr and stores its raw value, display
        /// value and display text. The return value is the unit's count from GetUnitsByteCnt, which
        /// DecodeMonData uses as the number of characters to skip. When it is 0, nothing is decoded
        /// or saved.
        /// </summary>
        public int MonToBin(string HexStr, int MonSel)
        {
            // Decode Action
            // Convert Data to Raw binary
            // Save Raw Binary
            // Convert Raw binary to MonDisUnits
            // Save Raw binary to MonDisUnits

            //  Get Raw Data
            int UnitSel = GetMonUnitSel(MonSel);
            int LimitSel = GetMonLimitSel(MonSel);

            int HexLength = GetUnitsByteCnt(UnitSel, LimitSel);

            if (HexLength > 0)
            {
                int RawData = (int)HexToSigned(HexStr, UnitSel, LimitSel);
                SaveMonRawData(MonSel, RawData);

                //  Forward Data - Raw binary -> Disp Range -> FormatStr

                double MathData = ForwardMath(RawData, UnitSel, LimitSel);
                SaveMonDisplayData(MonSel, MathData);


                // A non-empty replacement text for this value takes the place of the formatted
                // number; otherwise the number is formatted with the variable's format string.
                string Replace = GetMonReplaceText(MonSel, MathData);
                if (Replace.Length == 0)
                {
                    //  Get Forward Data In Range
                    Replace = MathData.ToString(GetFmtStr(UnitSel, LimitSel));
                }

                SaveMonDisplayText(MonSel, Replace);
            }

            return HexLength;
        }

        /// <summary>
        /// Handles one monitor message split on ';'. Field 1 is the hex number of the first
        /// variable, counted from 1, and field 2 is the packed data. The data is decoded variable
        /// by variable, then the monitor grid, the gauges, the settings and notes title bars, and
        /// the table and plot monitors are refreshed.
        /// </summary>
        public void DecodeMonData(string Buff)
        {

            //  Split at semicolon
            String[] strSemiList;
            strSemiList = Buff.Split(new char[] { ';' });

            //  Buff[0]  "MN"
            //  Buff[1]  "00"
            //  Buff[2]  "0012410008468710370777078305
            //  Buff[3]  "80 60" optional

            if (strSemiList.Length > 2)
            {
                //  Get Start Sel
                int MonSel = ConvertToInt16(strSemiList[1], 16) - 1;

                string MonData = strSemiList[2];

                //  Save Binary Formatted Data
                //  Save Text Formatted Data

                int HexLength = 2;
                // Each pass decodes one variable and drops its characters. For example, with data
                // "00124100" and a count of 4 per variable, the first pass uses "0012", the second
                // sees "4100", whose count is at least the remaining length, and the loop stops. A
                // count of 0 also ends the loop.
                while (HexLength > 0)
                {
                    HexLength = MonToBin(MonData, MonSel);

                    //  Are we done?
                    if (HexLength >= MonData.Length)
                    {
                        break;
                    }

                    //  Shift Start
                    MonData = MonData.Substring(HexLength);
                    MonSel++;

                    //  Shift String for next variable
                    if (MonData.Length == 0)
                    {
                        break;
                    }
                }

                //  Loop for all Monitor Values
                //  Direct index in order of input vars

                for (int Row = 0; Row < MonScreen.MonDataView.View.RowCount; Row++)
                {
                    int MonListSel = MonScreen.DataIndex[Row];
                    MonScreen.MonDataView.View[MonDataColumn.DataText, Row].Value = GetMonTextValue(MonListSel);
                }

                //  Loop for all Gage Tabs (Top Display)
                //  [1.0.4] Do not loop for speedometer zero index
                for (int TabSel = 1; TabSel < TabCtlGages.TabCount; TabSel++)
                {
                    cGageTabPage TabPage = (cGageTabPage)TabCtlGages.TabPages[TabSel];

                    //  Loop for all screens in Gage Tab
                    for (int ScnCnt = 0; ScnCnt < TabPage.GageCount; ScnCnt++)
                    {
                        int ScnSel;
                        //  Get Display Mode / Generic Speedo
                        if ((TabPage.GageCtl[ScnCnt].DisplayMode == cGage.DM_Generic))
                        {
                            ScnSel = 1;
                        }
                        else
                        {
                            ScnSel = TabPage.GageCtl[ScnCnt].DisplayCount;
                        }

                        for (int VarCnt = 0; VarCnt < ScnSel; VarCnt++)
                        {
                            int MonListSel = TabPage.GageCtl[ScnCnt].MonSrcList[VarCnt];

                            double MonBindData = GetMonBinData(MonListSel);
                            string MonStrData = GetMonTextValue(MonListSel);

                            // A gauge is invalidated only when its value or text actually changed,
                            // which keeps unchanged gauges from being repainted on every message.
                            if ((TabPage.GageCtl[ScnCnt].MonValue[VarCnt] != MonBindData) 
                                || (TabPage.GageCtl[ScnCnt].strData[VarCnt] != MonStrData) )
                            {
                                TabPage.GageCtl[ScnCnt].MonValue[VarCnt] = MonBindData;
                                TabPage.GageCtl[ScnCnt].strData[VarCnt] = MonStrData;

                                TabPage.GageCtl[ScnCnt].Invalidate();
                            }

                        }
                    }
                }

            }

            // These refreshes run even when the message had too few fields to decode.
            LoadSettingsMon();
            LoadTableMonitor();
            LoadPlotMonitor();
            LoadNotesMonitor();
        }


        #endregion

        #region Notes Variable
        /// <summary>
        /// Passes text for a given row and column to the notes variable's LoadNotesRows; an unknown
        /// selector is ignored.
        /// </summary>
        public static void PutNotesRowText(int VarSel, string strText, int Row, int Col)
        { 
            cNotesVariable  NotesItem = GetNotesVarItem(VarSel);
            if (NotesItem != null)
            {
                NotesItem.LoadNotesRows(strText, Row, Col);
            }
        }

        public static int GetNotesRowCount(int VarSel)
        {
            int RetVal = 0;

            cNotesVariable NotesItem = GetNotesVarItem(VarSel);
            if (NotesItem != null)
            {
                RetVal = NotesItem.RowCount;
            }

            return RetVal;
        }

        public static void SetNotesRowCount(int VarSel, int RowSet)
        {

            cNotesVariable NotesItem = GetNotesVarItem(VarSel);
            if (NotesItem != null)
            {
              NotesItem.RowCount = RowSet;
            }
        }

        public static string GetNotesRowText(int VarSel, int Row)
        {
            string NotesData = "";

            cNotesVariable NotesItem = GetNotesVarItem(VarSel);
            if (NotesItem != null)
            {
                //  Check Rows
                if (Row > 0 && Row <= NotesItem.RowCount)
                {
                    NotesData  = NotesItem.TextLine[Row-1];
                }
            }

            return NotesData;
        }

        /// <summary>
        /// Accepts rows 1 to 32 and sets RowCount to the row written, so writing row 3 after row 5
        /// cuts the count back to 3. Rows must be written in ascending order to keep them all.
        /// </summary>
        public static void SetNotesRowText(int VarSel, int Row, string strText)
        {
            cNotesVariable NotesItem = GetNotesVarItem(VarSel);
            if (NotesItem != null)
            {
                //  Check Rows
                if (Row > 0 && Row <= 32)
                {
                    NotesItem.TextLine[Row - 1] = strText;
                NotesItem.RowCount = Row;
                }
            }
        }

        /// <summary>
        /// Creates notes variables one at a time until NotesVarActive reaches VarSel, so every
        /// selector up to VarSel becomes valid. VarSel must be in 1..MaxNotesVarList - 1.
        /// </summary>
        public static void AllocNotesVar(int VarSel)
        {
            //  Check VarSel
            
            if (VarSel > 0 && VarSel < MaxNotesVarList)
            {
                //  Create All Vars Up to VarSel
                while (VarSel > NotesVarActive)
                {
                    ReserveNotesVar();
                }
            }
        }

        /// <summary>
        /// Adds a notes variable and returns the new count, which is also the new variable's
        /// 1-based selector. At 99 variables it reports an error and returns 0 without adding one.
        /// </summary>
        public static int ReserveNotesVar() 
        {
            //  Functional Section
            if (NotesVarActive < 99)
            {
                NotesVarList[NotesVarActive] = new cNotesVariable();
                NotesVarActive++;
                return (NotesVarActive);
            }
            
            //  Error Section
            ShowErrorMsg("Exceeded Max Notes Variable List");
            return 0;
        }

       /// <summary>
       /// Same 1-based rule as the settings list: valid selectors are 1..NotesVarActive, and any
       /// other value gives null.
       /// </summary>
       public static cNotesVariable GetNotesVarItem(int NotesSel)
        {
            if (NotesSel > 0 && NotesSel <= NotesVarActive)
            {
                return (NotesVarList[NotesSel - 1]);
            }
            

            return ( null);
        }
        #endregion

        #region NotesScreen

        private void InitializeNotes()
        {
            NotesScnList = new cNotesScreen[MaxNotes];
        }

        /// <summary>
        /// Same title-bar rule as LoadSettingsMon, applied to the notes pages: green while USB is
        /// connected and the watched value matches, the control colour otherwise, and exceptions
        /// are ignored.
        /// </summary>
        private void LoadNotesMonitor()
        {
            int MonBallSel = 0;
            int MonSelBallEnable = 0;
            int MonSelBallMatch = 0;

            for (int TabSel = 0; TabSel < ActiveNotes; TabSel++)
            {
                cNotesScreen NotesPage = NotesScnList[TabSel];

                MonSelBallEnable = NotesPage.MonSelBallEnable;
                MonSelBallMatch = NotesPage.MonSelBallMatch;

                MonBallSel = NotesPage.BallVarSel;
                if (MonBallSel > 0)
                {
                    MonSelBallEnable = GetMonBallSel(MonBallSel);
                    MonSelBallMatch = GetMonBallMatch(MonBallSel);
                }

                if (MonSelBallEnable > 0)
                {
                    double tempDisplayData = GetMonBinData(MonSelBallEnable - 1);
                    try
                    {
                        if (UsbConnected && tempDisplayData == MonSelBallMatch)
                        {
                            NotesPage.TitleBar.BackColor = Color.LightGreen;
                        }
                        else
                        {
                            NotesPage.TitleBar.BackColor = System.Drawing.SystemColors.Control;
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Polled. While notes are being edited, each call adds 0.1 to NotesIdleSec, so roughly 100
        /// calls after the counter was last cleared the edit is marked for sending. EditXfer is
        /// also set, but only when the live connection is Ready.
        /// </summary>
        public void NotesUpDate()
        {
            //  Check for Notes Idle send
            if (NotesEditDirty == true)
            {
                NotesIdleSec =NotesIdleSec + 0.1;
                if (NotesIdleSec > 10)
                {
                    NotesIdleSec = 0;
                    NotesEditDirty = false;
                    Form1.EditDirty = true;
                    if (Form1.LiveConnectState == Form1.ConnectState.Ready)
                        Form1.EditXfer = true;
                }
            }
        }

        /// <summary>
        /// Restarts the idle count and drops the pending notes edit, so no automatic send follows.
        /// </summary>
        public void NotesClearDirty()
        {
            if (NotesEditDirty == true)
            {
                NotesIdleSec = 0;
                NotesEditDirty = false;
            }
        }

        private void LoadNotesScreen()
        {
            for (int TabSel = 0; TabSel < ActiveNotes; TabSel++)
            {
                NotesScnList[TabSel].ListToScreen();
            }
        }

        private void CaptureNotesScreen()
        {
            for (int TabSel = 0; TabSel < ActiveNotes; TabSel++)
            {
               NotesScnList[TabSel].ScreenToList();
            }
        }


        /// <summary>
        /// Creates or updates the notes page on each tab that a wildcard tab selector expands to.
        /// Instance 1, 2, ... replaces the wildcard until no tab page is found. Without a wildcard,
        /// the loop runs once.
        /// </summary>
        private void DecodeMff2NotesGui(string strTabSel, string strYselect, string strBall)
        {
            int ValidMonSel = 0;
            string ExpandStr = "";
            string[] MatchMonSelList = null; ;
            string[] strCommaList;

            //  Check ball monitor
            strCommaList = strBall.Split(new char[] { ',' });
            // strBall holds the monitor selector and a list of match values. After ExpandNames,
            // instance n takes the nth match value; instances beyond the list keep their old
            // match.
            if (strCommaList.Length >= 2)
            {
                ValidMonSel = DecodeMcode(strCommaList[0]);
                ExpandStr = ExpandNames(strCommaList[1]);
                MatchMonSelList = ExpandStr.Split(new char[] { ',' });
            }

            //  Multiple Generic Instances
            int Instance = 1;
            do
            {
                cNotesScreen NotesPage = null;
                string TabSelStr = ReplaceTabWildCard(strTabSel, Instance.ToString());

                System.Windows.Forms.TabPage tabpage = GetTabPage(TabSelStr);
                if (tabpage == null)
                {
                    break;
                }

                System.Windows.Forms.Control[] Finder;
                // Only direct children named "NOTES" are searched. A tab without one gets a new
                // page, which is registered, named and given the tab path it was built for.
                Finder = tabpage.Controls.Find("NOTES", false);
                if (Finder.Length >= 1)
                {
                    NotesPage = (cNotesScreen)Finder[0];
                }
                else
                {
                    //  Allocate New
                    NotesPage = new cNotesScreen();
                    AddNotesScreen( NotesPage);
                    tabpage.Controls.Add(NotesPage);
                    NotesPage.Name = "NOTES";

                    NotesPage.TabSelList = CommaStrToIntList(TabSelStr); ;

                }

                if (NotesPage != null)
                {
                    strCommaList = strYselect.Split(new char[] { ',' });

                    // Target page and text length are applied to existing pages as well, and the
                    // page's notes row count is cleared to 0.
                    if (strCommaList.Length >= 2)
                    {
                        //  Set - even for existing
                        NotesPage.TargetPage = StrToInt32(strCommaList[0]);
                        NotesPage.NotesBox.MaxLength = StrToInt32(strCommaList[1]);

                        SetNotesRowCount(NotesPage.NotesVarSel,0);
                    }

                    NotesPage.MonSelBallEnable = ValidMonSel;

                    if (MatchMonSelList != null && MatchMonSelList.Length >= Instance)
                    {
                        NotesPage.MonSelBallMatch = StrToInt32(MatchMonSelList[(Instance - 1)]);
                    }
                }

                if (NotesPage != null)
                {
                    NotesPage.LoadNotesGui();
                }

                Instance++;

            } while (ContainsTabWildCard(strTabSel));

        }

        /// <summary>
        /// Stores one piece of notes text in the notes page of the first wildcard instance only.
        /// Row and column come from fields 1 and 2 of strRowSel, and if that tab page is missing,
        /// ScnErrorCnt is incremented.
        /// </summary>
        private void Mff2DecodeNotesXfer(string strTabSel, string strRowSel, string strBuff)
        {

            //  Multiple Notes Instances
            //  Use first instance

            //  Check for wild card
            int Instance = 1;
            string TabSelStr = ReplaceTabWildCard(strTabSel, Instance.ToString());

            System.Windows.Forms.TabPage tabpage = GetTabPage(TabSelStr);
            if (tabpage != null)
            {
                System.Windows.Forms.Control[] Finder;
                Finder = tabpage.Controls.Find("NOTES", false);
                if (Finder.Length >= 1)
                {
                    cNotesScreen NotesPage =(cNotesScreen) Finder[0];

                    string[] strCommaList;
                    strCommaList = strRowSel.Split(new char[] { ',' });
                    if (strCommaList.Length >= 3)
                    {
                        //  Get X,Y from comma list
                        int Row = StrToInt32(strCommaList[1]);
                        int Col = StrToInt32(strCommaList[2]);

                        //  Get Start after 3rd ";"
                        int Start = strBuff.IndexOf(';');
                        Start = strBuff.IndexOf(';', Start+1);
                        Start = strBuff.IndexOf(';', Start + 1);
                        Start++;

                        //  Get Length to last ";"
                        int Length = strBuff.LastIndexOf(';');
                        string strData = strBuff.Substring(Start, Length - Start);

                        //  Use current screen instance
                        Form1.PutNotesRowText(NotesPage.NotesVarSel, strData, Row, Col);
                    }
                }
            }
            else
            {
                ScnErrorCnt++;
            }
        }
#endregion
    }
}
