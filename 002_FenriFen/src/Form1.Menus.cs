/*
 * Handles the main form's menus and toolbar icons. It covers CSV import and export for the screen
 * that matches the selected tabs, and copy and paste between settings and table grids. It also
 * starts transfers with the connected unit and a unit upgrade, shows help and about boxes, and
 * sets text size, font and units. Screens are matched to the current tab selection with
 * MatchIntList. Most transfer handlers only set shared flags such as EditXfer, ReportXferDone and
 * XferCompare, or send a message on sp, and do no transfer themselves. Actions that discard data
 * go through PromptFileSave first and stop when it returns false. View and per-part settings are
 * saved to ini files by SaveViewIni and SaveProdIni.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;
using System.Media;

using System.Net.Security;
using System.Security.Authentication;
using System.Web.Services;

namespace FenriFen
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// FileImport leaves unused slots null. So the null test on the first slot rejects a
		/// cancelled dialog, a missing, empty or unreadable file, and a read that failed before the
		/// first line. ImportSettings, ImportTable and ImportPlot then receive the same lines, in
		/// that order.
		/// </summary>
		private void ImportMenuItem_Click(object sender, System.EventArgs e)
		{
			string[] StrData = FileImport();
			if (StrData.Length >= 1)
			{
				if (StrData[0] != null)
				{
					ImportSettings(StrData);
					ImportTable(StrData);
					ImportPlot(StrData);
				}
			}
		}

		/// <summary>
		/// Exports the first menu, table and plot screen whose TabSelList matches the current tab
		/// selection. Each kind that matches gets its own save dialog, so more than one dialog can
		/// appear. If nothing matches, nothing happens.
		/// </summary>
		private void ExportMenuItem_Click(object sender, System.EventArgs e)
		{
			string StrData = "";
			int[] ExportTabPos = GetTabSelectList();
			int i;

			for (i = 0; i < ActiveMenus; i++)
			{
				cMenuScreen TempMenu = MenuScnList[i];
				int[] TempTabPos = TempMenu.TabSelList;
				if (MatchIntList(ExportTabPos, TempTabPos))
				{
					StrData = GetSettingsExport(TempMenu.SettingSel, ExportTabPos);
					FileExport(StrData);
					// The break stops at the first matching screen of this kind only; the table
					// and plot lists are still searched.
					break;
				}
			}
			for (i = 0; i < ActiveTables; i++)
			{
				cTableScreen TempTable = TableScnList[i];
				int[] TempTabPos = TempTable.TabSelList;
				if (MatchIntList(ExportTabPos, TempTabPos))
				{
					StrData = GetTableExport(TempTable.TableVarSel, ExportTabPos);
					FileExport(StrData);
					break;
				}
			}
			for (i = 0; i < ActivePlots; i++)
			{
				cPlotScreen TempPlot = PlotScnList[i];
				int[] TempTabPos = TempPlot.TabSelList;
				if (MatchIntList(ExportTabPos, TempTabPos))
				{
					StrData = GetPlotExport(TempPlot, TempPlot.PlotVarSel, ExportTabPos);
					FileExport(StrData);
					break;
				}
			}
		}

		/// <summary>
		/// The dialog starts in the same per-part import folder under the user's Documents that
		/// FileImport opens.
		/// </summary>
		private void FileExport(string strData)
		{
			string TempDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			TempDir += "\\IXMETOR\\GalroRel\\" + MffPartNumber + "\\import";

			SaveFileDialog save_dlg = new SaveFileDialog();
			save_dlg.InitialDirectory = TempDir;

			int FileNum;
			string DefaultName = "";
			// Suggests the first ExportNN.csv that does not yet exist, for NN from 01 to 98. With
			// Export01.csv and Export02.csv present, the suggestion is Export03.csv. If all 98
			// names exist, the loop ends on Export98.csv because the name is built before the
			// check.
			for (FileNum = 1; FileNum < 99; FileNum++)
			{
				// D02 pads to two digits, so 7 gives "07".
				DefaultName = "Export" + FileNum.ToString("D02") + ".csv";
				if (System.IO.File.Exists(TempDir + "\\" + DefaultName) == false) break;
			}
			save_dlg.FileName = DefaultName;
			save_dlg.Filter = "csv files (*.csv)|*.csv";
			save_dlg.DefaultExt = "csv";
			save_dlg.FilterIndex = 1;
			save_dlg.RestoreDirectory = true;
			if (save_dlg.ShowDialog() == DialogResult.OK)
			{
				string TempFile = save_dlg.FileName;
				// The extension is appended when MatchFileExtention reports no csv extension, so
				// "data" is saved as "data.csv".
				if (MatchFileExtention(TempFile, "csv") == false)
				{
					TempFile += ".csv";
				}
				FileWriteExport(TempFile, strData);
			}
			save_dlg.Dispose();
		}

		/// <summary>
		/// Returns an array of 200 slots. Lines past that count are dropped, and slots
		/// after the last line read stay null.
		/// </summary>
		private string[] FileImport()
		{
			string[] StrData = new string[200];
			string TempFile = "";

			string TempDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			TempDir += "\\IXMETOR\\GalroRel\\" + MffPartNumber + "\\import";

			OpenFileDialog open_dlg = new OpenFileDialog();
			open_dlg.InitialDirectory = TempDir;
			open_dlg.Filter = "csv files (*.csv)|*.csv";
			open_dlg.FilterIndex = 1;
			open_dlg.RestoreDirectory = true;
			if (open_dlg.ShowDialog() == DialogResult.OK)
			{
				TempFile = open_dlg.FileName;
				// A file gone between the dialog and this check gives the same empty result as
				// Cancel.
				if (System.IO.File.Exists(TempFile) == false)
				{
					TempFile = "";
				}
			}
			open_dlg.Dispose();
			if (TempFile.Length > 0)
			{
				int i = 0;
				try
				{
					using (StreamReader sr = System.IO.File.OpenText(TempFile))
					{
						while (i < StrData.Length)
						{
							string input = sr.ReadLine();
							if (input == null) break;
							StrData[i++] = input;
						}
					}
				}
				catch
				{
					// Lines read before the error stay in the array, so the caller may still
					// import a partial file.
					MessageBox.Show("Can not open " + TempFile);
				}
			}
			return StrData;
		}

		/// <summary>
		/// Nothing is written while no data source is loaded. A write error is shown in a message box.
		/// </summary>
		public void FileWriteExport(string FileName, string strData)
		{
			try
			{
				if (DisplaySource != GuiSource.None)
				{
					using (StreamWriter sw = new StreamWriter(FileName))
					{
						sw.WriteLine(strData);
					}
				}
			}
			catch
			{
				MessageBox.Show("Can not write " + FileName);
			}
		}

		/// <summary>
		/// Compares position by position over ListOne's length and stops with true at the first
		/// zero in ListOne, once that zero has matched. Entries after it are ignored: {2,1,0,5}
		/// matches {2,1,0,7}, but {2,1,0} does not match {2,3,0}. ListTwo must be at least as long
		/// as ListOne up to that zero, or indexing throws.
		/// </summary>
		private bool MatchIntList(int[] ListOne, int[] ListTwo)
		{
			for (int i = 0; i < ListOne.Length; i++)
			{
				if (ListOne[i] != ListTwo[i]) return false;
				if (ListOne[i] == 0) break;
			}
			return true;
		}

		/// <summary>
		/// Joins the values with commas into one message box, so {2,1,0} shows "2,1,0".
		/// </summary>
		private void ShowIntList(int[] IntList)
		{
			string TempStr = "";
			for (int i = 0; i < IntList.Length; i++)
			{
				if (i > 0)
				{
					TempStr += ',';
				}
				TempStr += IntList[i].ToString();
			}
			MessageBox.Show(TempStr);
		}

		/// <summary>
		/// Close raises FormClosing, which prompts again. After a successful prompt here the dirty
		/// flags are already cleared, so that second prompt does not ask.
		/// </summary>
		private void ExitMenuItem_Click(object sender, System.EventArgs e)
		{
			if (PromptFileSave() == true)
			{
				RequestExit = true;
				Close();
			}
		}

		private void defaultMenuItem_Click(object sender, System.EventArgs e)
		{
			if (PromptFileSave() == true)
			{
				// Button 1 is the only choice that sets DefaultReq and sends the message. Cancel
				// or closing the dialog changes nothing.
				Dialog2Button ButtDlg = new Dialog2Button();
				ButtDlg.pictureBox1.Image = SystemIcons.Exclamation.ToBitmap();
				ButtDlg.Text = "Set data to factory defaults";
				ButtDlg.label1.Text = "Defaults will overwrite present data";
				ButtDlg.button1.Text = "&SET DEFAULTS";
				ButtDlg.Button1Key = 'S';
				ButtDlg.button2.Text = "&CANCEL";
				ButtDlg.Button2Key = 'C';
				if (ButtDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					if (ButtDlg.ButtonPushed == 1)
					{
						DefaultReq = true;
						SendMsg("0201;0;04;", sp);	// Defaults
					}
				}
				ButtDlg.Dispose();
			}
		}

		private void copyMenuItem_Click(object sender, System.EventArgs e)
		{
			LoadCopyList();
		}

		/// <summary>
		/// Searches only the direct children of the active tab page for controls named SETTINGS and
		/// TABLE. Both are checked, so if a page held both, the table copy would run last and its
		/// path would end up in CopyListSrc. CopyListSrc is the source path shown later by
		/// PromptOkToPaste.
		/// </summary>
		public static void LoadCopyList()
		{
			TabPage TempTabPage = GetActiveTabPage();
			if (TempTabPage != null)
			{
				Control[] TheControl = TempTabPage.Controls.Find("SETTINGS", false);
				if (TheControl.Length >= 1)
				{
					// The cast assumes the control named SETTINGS is a cMenuScreen; any other type
					// throws InvalidCastException.
					cMenuScreen MenuPage = (cMenuScreen)TheControl[0];
					MenuPage.MenuView.View.CopySelectedCells();
					CopyListSrc = GetTabNamePath(MenuPage.TabSelList);
				}
				TheControl = TempTabPage.Controls.Find("TABLE", false);
				if (TheControl.Length >= 1)
				{
					cTableScreen TablePage = (cTableScreen)TheControl[0];
					TablePage.TableView.View.CopySelectedCells();
					CopyListSrc = GetTabNamePath(TablePage.TabSelList);
				}
			}
		}

		private void pasteMenuItem_Click(object sender, System.EventArgs e)
		{
			PasteCopyList();
		}

		/// <summary>
		/// A locked view is skipped without any message. ShowPasteCells runs before the confirm
		/// dialog, and PasteSelectedCells only after OK.
		/// </summary>
		public static void PasteCopyList()
		{
			TabPage TempTabPage = GetActiveTabPage();
			if (TempTabPage != null)
			{
				Control[] TheControl = TempTabPage.Controls.Find("SETTINGS", false);
				if (TheControl.Length >= 1)
				{
					cMenuScreen MenuPage = (cMenuScreen)TheControl[0];
					if (MenuPage.MenuView.View.Lock == false)
					{
						MenuPage.MenuView.View.ShowPasteCells();
						if (PromptOkToPaste(MenuPage.TabSelList))
						{
							MenuPage.MenuView.View.PasteSelectedCells();
						}
					}
				}
				TheControl = TempTabPage.Controls.Find("TABLE", false);
				if (TheControl.Length >= 1)
				{
					cTableScreen TablePage = (cTableScreen)TheControl[0];
					if (TablePage.TableView.View.Lock == false)
					{
						TablePage.TableView.View.ShowPasteCells();
						if (PromptOkToPaste(TablePage.TabSelList))
						{
							TablePage.TableView.View.PasteSelectedCells();
						}
					}
				}
			}
		}

		/// <summary>
		/// Shows the source path kept from the last copy and the target path built from TabPos.
		/// Returns true only when the dialog closes with OK.
		/// </summary>
		public static bool PromptOkToPaste(int[] TabPos)
		{
			bool Xfer = false;
			PasteDialog PaDlg = new PasteDialog();
			PaDlg.label2.Text = "Data From:   " + CopyListSrc;
			PaDlg.label3.Text = "Data To:     " + GetTabNamePath(TabPos);
			if (PaDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				Xfer = true;
			}
			PaDlg.Dispose();
			return Xfer;
		}

		/// <summary>
		/// Only sets EditXfer; this handler sends nothing itself.
		/// </summary>
		private void SendToMenuItem_Click(object sender, System.EventArgs e)
		{
			EditXfer = true;
		}

		/// <summary>
		/// Notes are captured before XferActive is set and FirstGroup starts. EditDirty is cleared
		/// so PromptFileSave no longer asks about these edits.
		/// </summary>
		public void XferToIxmetor()
		{
			CaptureNotesScreen();
			XferActive = true;
			FirstGroup();
			EditDirty = false;
		}

		/// <summary>
		/// Sends the same request as CompareMenuItem_Click, which differs only by resetting NoMatch
		/// and setting XferCompare; XferCompare is left unchanged here.
		/// </summary>
		private void LoadFromMenuItem_Click(object sender, System.EventArgs e)
		{
			ReportXferDone = true;
			TransferIcons(false);
			ClearLimitErrors();
			SendMsg("0201;0;03;00", sp);
		}

		/// <summary>
		/// If the save prompt is cancelled, no flag changes. Otherwise XferCompare is cleared,
		/// XferToPc is set and EditDirty is cleared.
		/// </summary>
		private void LoadFromIxmetor()
		{
			if (PromptFileSave() == true)
			{
				XferCompare = false;
				XferToPc = true;
				ReportXferDone = true;
				EditDirty = false;
			}
		}

		private void CompareMenuItem_Click(object sender, System.EventArgs e)
		{
			// NoMatch is reset before the request so the count covers this compare only.
			NoMatch = 0;
			XferCompare = true;
			ReportXferDone = true;
			TransferIcons(false);
			ClearLimitErrors();
			SendMsg("0201;0;03;00", sp);
		}

		private void MetricMenuItem_Click(object sender, System.EventArgs e)
		{
			// The two check marks are kept exclusive, and DataToScreen is called so values show in
			// the new units.
			LangSelect = Units.Metric;
			MetricMenuItem.Checked = true;
			EnglishMenuItem.Checked = false;
			DataToScreen();
		}

		private void EnglishMenuItem_Click(object sender, System.EventArgs e)
		{
			LangSelect = Units.English;
			MetricMenuItem.Checked = false;
			EnglishMenuItem.Checked = true;
			DataToScreen();
		}

		private void FontNameMenuItem_Click(object sender, System.EventArgs e)
		{
			FontNameDialog FnDlg = new FontNameDialog();
			if (FnDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				try
				{
					// The FontFamily constructor throws for a name that is not installed. The
					// catch then restores OrigFont, and SaveViewIni runs only on success. The
					// current point size is kept.
					FontFamily TempFont = new FontFamily(FnDlg.FontCombo.Text);
					this.Font = new System.Drawing.Font(TempFont.Name, this.Font.Size);
					SaveViewIni();
				}
				catch
				{
					MessageBox.Show("Font not found");
					this.Font = OrigFont;
				}
			}
			FnDlg.Dispose();
		}

		private void RecMenuItem_Click(object sender, System.EventArgs e)
		{
			// Clears recording_list and sets two request flags; the listing itself is not fetched
			// here.
			recording_list.Clear();
			ReqFSInfo = true;
			show_file_prop_form = true;
		}

		private void HelpMenuItem_Click(object sender, System.EventArgs e)
		{
			ShowHelpFile();
		}

		private void ProductHelpMenuItem_Click(object sender, System.EventArgs e)
		{
			// The help file name comes from DecodePartNumber. When that file is missing, ErrorForm
			// is shown instead.
			string TempFile = Application.StartupPath + "\\help\\galrorel-" + DecodePartNumber + ".chm";

			if (System.IO.File.Exists(TempFile))
			{
				Help.ShowHelpIndex(this, "file://" + TempFile);
			}
			else
			{
				ErrorForm erDlg = new ErrorForm();
				erDlg.ShowDialog();
				erDlg.Dispose();
			}
		}

		private void BrowseHelpMenuItem_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog open_dlg = new OpenFileDialog();
			open_dlg.InitialDirectory = Application.StartupPath + "\\help";
			open_dlg.Filter = "Help Files (*.chm)|*.chm";

			if (open_dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				Help.ShowHelpIndex(this, open_dlg.FileName);
			}
		}

		private void ShowHelpFile()
		{
			// Unlike ProductHelpMenuItem_Click, there is no existence check before the guide
			// opens.
			string TempFile = "file://" + Application.StartupPath + "\\help\\galrorel-guide.chm";
			Help.ShowHelpIndex(this, TempFile);
		}

		private void AboutMenuItem_Click(object sender, System.EventArgs e)
		{
			AboutBox1 AbBox = new AboutBox1();
			// Details are cleared first and added only while UsbConnected, so without a unit the
			// box shows none.
			AbBox.ClearProdDetails();

			if (UsbConnected == true)
			{
				AbBox.AddProdDetails("P/N: " + DecodePartNumber);
				AbBox.AddProdDetails("Description: " + PartDescription);
				AbBox.AddProdDetails("S/N: " + SerialNumber);

				AbBox.AddProdDetails("SW Version: " + PartAppVersion + " " + PartAppDateCode);
				AbBox.AddProdDetails("HW Version: " + HwdVersion);
				AbBox.AddProdDetails("Manufacturing Date: " + HwdDateCode);
				AbBox.AddProdDetails("BL SW Version: " + BootloaderVersion + " " + BootloaderDateCode);

				AbBox.AddProdDetails("COM Port: " + sp.PortName);
			}

			AbBox.ShowDialog();
			AbBox.Dispose();
		}

		private void Form1_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Cancelling the save prompt keeps the form open.
			TrySaveNotes();
			if (PromptFileSave() == false)
			{
				e.Cancel = true;
				return;
			}
			// ExitFlag is set and the monitor stopped before the ini files are written by
			// SaveProductSetup.
			ExitFlag = true;
			sure_kill_monitor();
			SaveProductSetup();
		}

		/// <summary>
		/// SaveProductSetup writes both ini files only while a data source is loaded; with
		/// GuiSource.None it does nothing.
		/// </summary>
		private void SaveProductSetup()
		{
			if (DisplaySource != GuiSource.None)
			{
				SaveViewIni();
				SaveProdIni();
			}
		}

		private void ConnectMenuItem_Click(object sender, System.EventArgs e)
		{
			ShowConnectBox();
		}

		/// <summary>
		/// Both ini files are written here even with no source loaded; SaveProdIni still skips when
		/// MffPartNumber is empty.
		/// </summary>
		private void ShowConnectBox()
		{
			SaveViewIni();
			SaveProdIni();
			ShowConnectDialog(false);
			BlinkDisconnect = false;
			BrickedFirst = false;
		}

		private void DisconnectMenuItem_Click(object sender, System.EventArgs e)
		{
			UserDisconnect();
		}

		private void UserDisconnect()
		{
			// The setup is saved before Disconnect runs.
			SaveProductSetup();
			Disconnect();
			BlinkDisconnect = false;
		}

		private void LargestTextMenuItem_Click(object sender, System.EventArgs e)
		{
			// The text size handlers follow one order. SaveViewIni runs before SetFontSize, so the
			// saved Font entry is the current family, which does not change. SetFontSize clears
			// every size check mark, so the chosen item must be checked after it.
			text_size = text_sizes.TEXT_SIZE_LARGEST;
			SaveViewIni();
			WidthMpy = 2;   // TextBoxes
			SetFontSize(16);
			LargestTextMenuItem.Checked = true;
			DataToScreen();
			ReLoadTables = true;
		}

		private void LargerTextMenuItem_Click(object sender, System.EventArgs e)
		{
			text_size = text_sizes.TEXT_SIZE_LARGER;
			SaveViewIni();
			WidthMpy = 1.8f;     // TextBoxes
			SetFontSize(12f);
			LargerTextMenuItem.Checked = true;
			DataToScreen();
			ReLoadTables = true;
		}

		private void MediumTextMenuItem_Click(object sender, System.EventArgs e)
		{
			text_size = text_sizes.TEXT_SIZE_MEDIUM;
			SaveViewIni();
			WidthMpy = 1.5;     // TextBoxes
			SetFontSize(11);
			MediumTextMenuItem.Checked = true;
			DataToScreen();
			ReLoadTables = true;
		}

		private void SmallerTextMenuItem_Click(object sender, System.EventArgs e)
		{
			text_size = text_sizes.TEXT_SIZE_SMALLER;
			SaveViewIni();
			WidthMpy = 1;     // TextBoxes
			SetFontSize(8.25f);
			SmallerTextMenuItem.Checked = true;
			DataToScreen();
			ReLoadTables = true;
		}

		private void SmallestTextMenuItem_Click(object sender, System.EventArgs e)
		{
			text_size = text_sizes.TEXT_SIZE_SMALLEST;
			SaveViewIni();
			WidthMpy = 1;     // TextBoxes
			SetFontSize(7.25f);
			SmallestTextMenuItem.Checked = true;
			DataToScreen();
			ReLoadTables = true;
		}

		/// <summary>
		/// ScnLabelFont is bold at 1.5 times the size, so 12 gives an 18 point label font. If
		/// building a font throws, all three fonts fall back to OrigFont. All five size items end
		/// unchecked for the caller to set one.
		/// </summary>
		private void SetFontSize(float FontSize)
		{
			try
			{
				this.Font = new System.Drawing.Font(this.Font.FontFamily.Name, FontSize);
				SizedFont = this.Font;
				ScnLabelFont = new System.Drawing.Font(this.Font.FontFamily.Name, FontSize * 1.5f, System.Drawing.FontStyle.Bold);
			}
			catch
			{
				SizedFont = OrigFont;
				this.Font = OrigFont;
				ScnLabelFont = OrigFont;
			}
			LargestTextMenuItem.Checked = false;
			LargerTextMenuItem.Checked = false;
			MediumTextMenuItem.Checked = false;
			SmallerTextMenuItem.Checked = false;
			SmallestTextMenuItem.Checked = false;
		}

		public void WebUpgradeProductMenuItem_Click(object sender, System.EventArgs e)
		{
			Thread.Sleep(100);

			// DisconnectButtonIcon is enabled only by ShowConnect, so it serves as the test for a
			// live connection.
			if (DisconnectButtonIcon.Enabled == false)
			{
				System.Windows.Forms.MessageBox.Show("Please make sure your device has been connected and try again.",
					"No Device Connected");
				return;
			}

			byte[] web_data = null;

			try
			{
				// The parse is only a check: a non-numeric or out-of-range serial number throws
				// and stops the upgrade here.
				int test = int.Parse(SerialNumber);
			}
			catch
			{
				System.Windows.Forms.MessageBox.Show(this,
					"Connect to an IXMETOR Product to check for an upgrade.",
					"Connection Issue");
				return;
			}

			try
			{
				// Any exception from UpgradeProduct leaves web_data null, so the handler returns
				// with the port and monitor untouched.
				web_data = WebUpgrade.UpgradeProduct(HwdPartNumber, int.Parse(SerialNumber), HwdVersion, BootloaderVersion, PartAppVersion, this);
			}
			catch (Exception)
			{
			}

			if (web_data == null)
				return;

			SaveProdIni();
			sure_kill_monitor();
			// The monitor is stopped and the port closed before the upgrade form gets the port
			// name; the 100 ms pause follows the close.
			sp.Close();
			Thread.Sleep(100);

			ProdUpgradeForm TheForm = new ProdUpgradeForm();
			TheForm.PortName = sp.PortName;
			TheForm.FileName = "IXMETOR Servers to Device Upgrade";
			TheForm.web_data = web_data;
			TheForm.MffOneActive = MffOneActive;
			TheForm.SourceAddress = PartSA;
			TheForm.ShowDialog();
			// sure_kill_thread runs after the modal form returns. On an upgrade error the unit is
			// disconnected, and the port is not reopened.
			TheForm.sure_kill_thread();
			if (TheForm.UpgradeError == true)
			{
				Disconnect();
				BlinkDisconnect = false;
				return;
			}

			// On success the connected state is shown and the port reopened, the old screens
			// removed, and the monitor and part transfer restarted.
			ShowConnect();
			sp.Open();
			RemoveScreens();
			xfer_xmt_after_mff = false;
			StartMonitorThread();
			StartMFFTransfer();
		}

		/// <summary>
		/// Runs the same upgrade sequence as the web path, reading an .ehe file instead of
		/// downloaded data. There is no connection check before the port is closed.
		/// </summary>
		private void FileUpgradeProductMenuItem_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog open_dlg = new OpenFileDialog();
			open_dlg.Filter = "Encrypted HEX Files (*.ehe)|*.ehe";

			if (open_dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				SaveProdIni();
				sure_kill_monitor();
				sp.Close();
				Thread.Sleep(100);

				ProdUpgradeForm TheForm = new ProdUpgradeForm();
				TheForm.PortName = sp.PortName;
				TheForm.FileName = open_dlg.FileName;
				TheForm.MffOneActive = MffOneActive;
				TheForm.SourceAddress = PartSA;
				TheForm.ShowDialog();
				TheForm.sure_kill_thread();
				if (TheForm.UpgradeError == true)
				{
					Disconnect();
					BlinkDisconnect = false;
					return;
				}

				ShowConnect();
				sp.Open();
				RemoveScreens();
				xfer_xmt_after_mff = false;
				StartMonitorThread();
				StartMFFTransfer();
			}
		}

		private void SendToButtonIcon_Click(object sender, System.EventArgs e)
		{
			EditXfer = true;
		}

		private void LoadFromButtonIcon_Click(object sender, System.EventArgs e)
		{
			ReportXferDone = true;
			TransferIcons(false);
			ClearLimitErrors();
			SendMsg("0201;0;03;00", sp);
		}

		/// <summary>
		/// Disables both transfer icons and sets ReqSendLoadEnable, with the current time kept in
		/// ButtonTime.
		/// </summary>
		private void BlinkSendLoad()
		{
			SendToButtonIcon.Enabled = false;
			LoadFromButtonIcon.Enabled = false;
			ReqSendLoadEnable = true;
			ButtonTime = DateTime.Now;
		}

		private void ConnectButtonIcon_Click(object sender, System.EventArgs e)
		{
			ShowConnectBox();
		}

		private void DisconnectButtonIcon_Click(object sender, System.EventArgs e)
		{
			UserDisconnect();
		}

		private void OpenFileButtonIcon_Click(object sender, System.EventArgs e)
		{
			UserFileOpen();
		}

		/// <summary>
		/// When connected, a file matching the unit offers a send, and a file that does not match
		/// offers a disconnect. When not connected, the file is loaded directly. The second
		/// PromptFileSave on that path normally asks nothing, since the first one cleared the
		/// flags.
		/// </summary>
		private void UserFileOpen()
		{
			if (PromptFileSave() == false) return;

			if (UsbConnected)
			{
				if (OpenFileGui())
				{
					if (MffGuiMatch())
					{
						PromptSendData();
					}
					else if (PromptDisconnect())
					{
						UserDisconnect();
						// The order matters. SaveProductSetup writes the old part's setup while
						// DisplaySource is still set, because it skips on GuiSource.None. After
						// LoadFileAll, MffPartNumber is taken from the new file, and the second
						// save writes under the new part.
						SaveProductSetup();
						DisplaySource = GuiSource.None;
						LoadFileAll(FileGuiName);
						MffPartNumber = DecodePartNumber;
						SaveProductSetup();
					}
				}
			}
			else
			{
				string input = OpenFileName();
				if (input.Length > 0)
				{
					if (PromptFileSave() == true)
					{
						SaveProductSetup();
						DisplaySource = GuiSource.None;
						LoadFileAll(input);
						MffPartNumber = DecodePartNumber;
						SaveProductSetup();
					}
				}
			}
		}

		/// <summary>
		/// YES loads the file data and sets EditXfer to send it. DISCONNECT drops the unit and
		/// loads the whole file with no unit attached. CANCEL or closing the dialog does nothing.
		/// </summary>
		private void PromptSendData()
		{
			Dialog3Button ButtDlg = new Dialog3Button();
			ButtDlg.pictureBox1.Image = SystemIcons.Question.ToBitmap();
			ButtDlg.Text = "File To IXMETOR";
			ButtDlg.label1.Text = "Send file data to connected unit?";
			ButtDlg.button1.Text = "&YES";
			ButtDlg.Button1Key = 'Y';
			ButtDlg.button2.Text = "&DISCONNECT";
			ButtDlg.Button2Key = 'D';
			ButtDlg.button3.Text = "&CANCEL";
			ButtDlg.Button3Key = 'C';
			if (ButtDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				if (ButtDlg.ButtonPushed == 1)
				{
					LoadFileData(FileGuiName);
					EditXfer = true;
				}
				if (ButtDlg.ButtonPushed == 2)
				{
					UserDisconnect();
					DisplaySource = GuiSource.None;
					LoadFileAll(FileGuiName);
					MffPartNumber = DecodePartNumber;
				}
			}
			ButtDlg.Dispose();
		}

		/// <summary>
		/// Returns true only when button 1 (DISCONNECT) closes the dialog with OK.
		/// </summary>
		private bool PromptDisconnect()
		{
			bool disconnected = false;

			Dialog2Button ButtDlg = new Dialog2Button();
			ButtDlg.pictureBox1.Image = SystemIcons.Exclamation.ToBitmap();
			ButtDlg.Text = "Not Compatible";
			ButtDlg.label1.Text = "File is not compatible with connected unit";
			ButtDlg.button1.Text = "&DISCONNECT";
			ButtDlg.Button1Key = 'D';
			ButtDlg.button2.Text = "&CANCEL";
			ButtDlg.Button2Key = 'C';
			if (ButtDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				if (ButtDlg.ButtonPushed == 1)
				{
					disconnected = true;
				}
			}
			ButtDlg.Dispose();

			return disconnected;
		}

		private void SaveFileButtonIcon_Click(object sender, System.EventArgs e)
		{
			SaveAsMff();
		}

		private void HelpButtonIcon_Click(object sender, System.EventArgs e)
		{
			ShowHelpFile();
		}

		/// <summary>
		/// Uses the same tab matching as the export handler. Export is enabled when any screen kind
		/// matches. Import is enabled only when the matched view is not locked, and a later kind
		/// overrides an earlier one, so a matching table's lock wins over a matching menu's. With
		/// no match, both are disabled.
		/// </summary>
		public void EnableMenuItems()
		{
			bool MenuFound = false;
			int[] TabPos = GetTabSelectList();

			for (int i = 0; i < ActiveMenus; i++)
			{
				cMenuScreen TempMenu = MenuScnList[i];
				int[] TabSelList = TempMenu.TabSelList;
				if (MatchIntList(TabPos, TabSelList))
				{
					if (TempMenu.MenuView.View.Lock == true)
					{
						EnableImport(false);
					}
					else
					{
						EnableImport(true);
					}
					EnableExport(true);
					MenuFound = true;
					break;
				}
			}
			for (int i = 0; i < ActiveTables; i++)
			{
				cTableScreen TempTable = TableScnList[i];
				int[] TabSelList = TempTable.TabSelList;
				if (MatchIntList(TabPos, TabSelList))
				{
					if (TempTable.TableView.View.Lock == true)
					{
						EnableImport(false);
					}
					else
					{
						EnableImport(true);
					}
					EnableExport(true);
					MenuFound = true;
					break;
				}
			}
			for (int i = 0; i < ActivePlots; i++)
			{
				cPlotScreen TempPlot = PlotScnList[i];
				int[] TabSelList = TempPlot.TabSelList;
				if (MatchIntList(TabPos, TabSelList))
				{
					if (TempPlot.Lock == true)
					{
						EnableImport(false);
					}
					else
					{
						EnableImport(true);
					}
					EnableExport(true);
					MenuFound = true;
					break;
				}
			}

			if (MenuFound == false)
			{
				EnableImport(false);
				EnableExport(false);
			}
		}

		/// <summary>
		/// The caller's choice is forced to false unless MffVersion is 3, and EnableExport does the
		/// same for export.
		/// </summary>
		public static void EnableImport(bool MyEnable)
		{
			if (MffVersion != 3)
			{
				MyEnable = false;
			}
			ImportMenuItem.Enabled = MyEnable;
		}

		public static void EnableExport(bool MyEnable)
		{
			if (MffVersion != 3)
			{
				MyEnable = false;
			}
			ExportMenuItem.Enabled = MyEnable;
		}

		/// <summary>
		/// Save is enabled only for a file-backed source, while Save As and the save icon are
		/// enabled for any loaded source. With GuiSource.None nothing changes.
		/// </summary>
		public void MenuSaveEnable()
		{
			if (DisplaySource != GuiSource.None)
			{
				if (DisplaySource == GuiSource.FileGuiList)
				{
					SaveMenuItem.Enabled = true;
				}
				else
				{
					SaveMenuItem.Enabled = false;
				}
				SaveAsMenuItem.Enabled = true;
				SaveFileButtonIcon.Enabled = true;
			}
		}

		/// <summary>
		/// With any source other than the live one, the disconnected state is shown instead.
		/// UsbConnected is set only after the labels are filled.
		/// </summary>
		public void ShowConnect()
		{
			if (DisplaySource != GuiSource.LiveGuiList)
			{
				ShowDisconnect();
				return;
			}
			MenuSaveEnable();
			ConnectButtonIcon.Enabled = false;
			DisconnectButtonIcon.Enabled = true;
			ConnectMenuItem.Enabled = false;
			DisconnectMenuItem.Enabled = true;
			EnableXferButtons();

			BottomConnectLabel.Text = GetConnectText() + " " + DecodePartNumber + " " + PartDescription + " Sn" + SerialNumber + " " + ConnectPort;
			BottomConnectLabel.BackColor = Color.LightGreen;
			BottomRightLabel.Text = DecodePartNumber + " " + PartDescription + " Sn " + SerialNumber;
			UsbConnected = true;
		}

		/// <summary>
		/// Clears EditXfer and DefaultReq so no send or defaults request is left pending after the
		/// link drops.
		/// </summary>
		public void ShowDisconnect()
		{
			EditXfer = false;
			LiveConnectState = ConnectState.None;
			ConnectButtonIcon.Enabled = true;
			DisconnectButtonIcon.Enabled = false;
			ConnectMenuItem.Enabled = true;
			DisconnectMenuItem.Enabled = false;
			EnableXferButtons();
			DefaultReq = false;
			UsbConnected = false;
			BottomConnectLabel.Text = "Disconnected";
			BottomConnectLabel.BackColor = Color.DeepPink;
			LoadSettingsMon();
			PlotInvalidate();
		}

		/// <summary>
		/// Transfer menus, icons, defaults and the alert history button are all enabled only in
		/// ConnectState.Ready.
		/// </summary>
		public void EnableXferButtons()
		{
			bool GoodToXfer = false;
			if (LiveConnectState == ConnectState.Ready)
			{
				GoodToXfer = true;
			}
			SendToMenuItem.Enabled = GoodToXfer;
			LoadFromMenuItem.Enabled = GoodToXfer;
			CompareMenuItem.Enabled = GoodToXfer;
			SendToButtonIcon.Enabled = GoodToXfer;
			LoadFromButtonIcon.Enabled = GoodToXfer;
			defaultMenuItem.Enabled = GoodToXfer;
			AlertBox.HistoryButton.Enabled = GoodToXfer;
		}

		/// <summary>
		/// Returns true when it is fine to go on: there were no edits, the user chose No, or chose
		/// Yes and saved. Cancel, closing the dialog or cancelling Save As returns false and keeps
		/// the dirty flags.
		/// </summary>
		public bool PromptFileSave()
		{
			bool SaveOk = false;
			if ((EditDirty) || (NotesEditDirty))
			{
				Dialog3Button ButtDlg = new Dialog3Button();
				ButtDlg.pictureBox1.Image = SystemIcons.Exclamation.ToBitmap();
				ButtDlg.Text = "Save Changes";
				ButtDlg.label1.Text = "Do you want to save changes to file?";
				ButtDlg.button1.Text = "&YES";
				ButtDlg.Button1Key = 'Y';
				ButtDlg.button2.Text = "&NO";
				ButtDlg.Button2Key = 'N';
				ButtDlg.button3.Text = "&CANCEL";
				ButtDlg.Button3Key = 'C';
				if (ButtDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					if (ButtDlg.ButtonPushed == 1)
					{
						// The dirty flags are kept when Save As is cancelled.
						if (SaveAsMff())
						{
							EditDirty = false;
							NotesEditDirty = false;
							SaveOk = true;
						}
					}
					// Choosing No clears both dirty flags without saving, so the edits are
					// discarded for later prompts.
					if (ButtDlg.ButtonPushed == 2)
					{
						EditDirty = false;
						NotesEditDirty = false;
						SaveOk = true;
					}
				}
				ButtDlg.Dispose();
			}
			else SaveOk = true;
			return SaveOk;
		}

		/// <summary>
		/// Each line is split on '='. Only lines with exactly one '=' are used, so "Font=A=B" is
		/// skipped. Keys are matched case-sensitively. IdSelect is copied from IniPartNumber only
		/// when the whole file reads without an exception.
		/// </summary>
		private void LoadViewIni()
		{
			WindowState = System.Windows.Forms.FormWindowState.Maximized;		// Maximize default

			string TempDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			TempDir += "\\GalroRel";

			string TempFile = TempDir + "\\GalroRel.ini";

			char[] delimiter = new char[1];
			delimiter[0] = '=';

			if (System.IO.File.Exists(TempFile))
			{
				try
				{
					using (StreamReader sr = System.IO.File.OpenText(TempFile))
					{
						string input;
						while ((input = sr.ReadLine()) != null)
						{
							string[] wd = (input).Split(delimiter);
							if (wd.Length == 2)
							{
								if (wd[0].Equals("PartNumber")) IniPartNumber = wd[1];
								if (wd[0].Equals("Sn")) IniSerialNumber = wd[1];
								if (wd[0].Equals("HwdPartNumber")) IniHwdPartNumber = wd[1];
								if (wd[0].Equals("Units")) DecodeUnitsSelect(wd[1]);
								if (wd[0].Equals("Maximized")) WindowState = System.Windows.Forms.FormWindowState.Maximized;
								if (wd[0].Equals("Size")) DecodeSize(wd[1]);
								if (wd[0].Equals("TextSize")) DecodeTextSize(wd[1]);
								if (wd[0].Equals("Font")) DecodeFont(wd[1]);
								if (wd[0].Equals("AutoPopUp")) DecodePopUp(wd[1]);
								if (wd[0].Equals("CustomColors")) DecodeCustomColors(wd[1]);
							}
						}
					}

					IdSelect = IniPartNumber;
				}
				catch (Exception ex)
				{
					ShowCatchMsg("Msg002.  " + ex.Message);
				}
			}
		}

		/// <summary>
		/// Rewrites the whole file in the key=value form LoadViewIni reads. It writes either
		/// Maximized=1 or Size=width,height, never both, and TextSize as the enum's integer value.
		/// Any error is ignored.
		/// </summary>
		private void SaveViewIni()
		{
			try
			{
				string TempDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				TempDir += "\\GalroRel";

				string TempFile = TempDir + "\\GalroRel.ini";
				if (System.IO.Directory.Exists(TempDir) == false)
				{
					System.IO.Directory.CreateDirectory(TempDir);
				}
				if (System.IO.Directory.Exists(TempDir) == true)
				{
					using (StreamWriter sw = new StreamWriter(TempFile))
					{
						sw.WriteLine("PartNumber=" + MffPartNumber);
						sw.WriteLine("Sn=" + SerialNumber);
						sw.WriteLine("HwdPartNumber=" + HwdPartNumber);
						sw.WriteLine("Units=" + LangSelect.ToString());
						if (WindowState.Equals(System.Windows.Forms.FormWindowState.Maximized))
						{
							sw.WriteLine("Maximized=1");
						}
						else
						{
							sw.WriteLine("Size=" + Size.Width.ToString() + "," + Size.Height.ToString());
						}
						sw.WriteLine("TextSize=" + (int)(text_size));
						sw.WriteLine("Font=" + this.Font.FontFamily.Name);
						sw.WriteLine("AutoPopUp=" + AlertBox.GetAutoPopUp());
						sw.WriteLine("CustomColors=" + EncodeCustomColors());
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Writes a per-part ini under a folder named by MffPartNumber, and does nothing when the
		/// part number is empty. The sections are written in the order shown. Errors are reported
		/// with the Msg042 prefix.
		/// </summary>
		private void SaveProdIni()
		{
			if (MffPartNumber.Length > 0)
			{
				try
				{
					string TempDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
					TempDir += "\\GalroRel\\" + MffPartNumber;

					string TempFile = TempDir + "\\" + MffPartNumber + ".ini";
					if (System.IO.Directory.Exists(TempDir) == false)
					{
						System.IO.Directory.CreateDirectory(TempDir);
					}
					if (System.IO.Directory.Exists(TempDir) == true)
					{
						using (StreamWriter sw = new StreamWriter(TempFile))
						{
							SaveGageSetup(sw);
							SaveTabSelect(sw);
							SaveTabNames(sw);
							SaveSpiltPos(sw);
							WritePlotColor(sw);
							SaveRecordingList(sw);
						}
					}
				}
				catch (Exception ex)
				{
					ShowCatchMsg("Msg042.  " + ex.Message);
				}
			}
		}

	}
}
