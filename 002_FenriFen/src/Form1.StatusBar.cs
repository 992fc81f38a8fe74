/*==============================================================================
CLASS:
	Form1.cs

	This is the main MSDView main form.
==============================================================================*/
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Web.Services.Protocols;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;


namespace FenriFen
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		#region Menu Setup

		#region Top Menu Definition
		/// <summary>
		/// Builds the whole top menu in code. It creates every ToolStripMenuItem first, then fills
		/// the strip and each drop-down with AddRange, then sets each item's Name, Size and Text
		/// and attaches its Click handler. Only leaf items get handlers; the headers File, Edit,
		/// Connect, Transfer, View, Text Size, Units, Data Acquisition and Help only open their
		/// drop-downs.
		/// </summary>
		private void InitTopMenu()
			{
			// Every item must be created before any AddRange below, because the arrays passed to
			// AddRange read these fields and would otherwise hold nulls.
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.FileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.OpenMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SaveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SaveAsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			ImportMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			ExportMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ExitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.defaultMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			copyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			pasteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.FileSendToMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.CommMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.DisconnectMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ConnectMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.TransferMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SendToMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.LoadFromMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.CompareMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ViewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.FontNameMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.FontSizeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.LargestTextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.LargerTextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.MediumTextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SmallerTextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SmallestTextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.UnitsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.MetricMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.EnglishMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AlertMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.DefaultViewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.DataAcqMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.RecMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SelriRixMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.dAQToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mSDTermToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.HelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.HelpMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ProductHelpMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.BrowseHelpMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.FileUpgradeProductMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.WebUpgradeProductMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AboutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			// The order in this array is the left-to-right order on the strip: File, Edit,
			// Connect, View, Data Acquisition, Help.
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FileMenuItem,
            this.toolStripMenuItem1,
            this.CommMenuItem,
            this.ViewMenuItem,
            this.DataAcqMenuItem,
            this.HelpToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			// The 735 width matches the status strip built in InitBottomStatusBar, so both bars
			// span the same form width.
			this.menuStrip1.Size = new System.Drawing.Size(735, 24);
			this.menuStrip1.TabIndex = 0;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// FileMenuItem
			// 
			this.FileMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.OpenMenuItem,
            this.SaveMenuItem,
            this.SaveAsMenuItem,
            this.FileSendToMenuItem,
            ImportMenuItem,
            ExportMenuItem,
            this.ExitMenuItem});
			// Items appear in the array order above, not the order they are configured below, so
			// Send To sits between Save As and Import.
			this.FileMenuItem.Name = "FileMenuItem";
			this.FileMenuItem.Size = new System.Drawing.Size(35, 20);
			// The ampersand marks the Alt-key mnemonic; here Alt+F opens the File menu.
			this.FileMenuItem.Text = "&File";
			// 
			// OpenMenuItem
			// 
			this.OpenMenuItem.Name = "OpenMenuItem";
			this.OpenMenuItem.Size = new System.Drawing.Size(125, 22);
			this.OpenMenuItem.Text = "&Open...";
			// Each Click += attaches the handler once; running InitTopMenu again on the same items
			// would not add duplicates, because it replaces the item objects with new ones.
			this.OpenMenuItem.Click += new System.EventHandler(this.OpenMenuItem_Click);
			// 
			// SaveMenuItem
			// 
			this.SaveMenuItem.Name = "SaveMenuItem";
			this.SaveMenuItem.Size = new System.Drawing.Size(125, 22);
			this.SaveMenuItem.Text = "&Save";
			this.SaveMenuItem.Click += new System.EventHandler(this.SaveMenuItem_Click);
			// 
			// SaveAsMenuItem
			// 
			this.SaveAsMenuItem.Name = "SaveAsMenuItem";
			this.SaveAsMenuItem.Size = new System.Drawing.Size(125, 22);
			// The mnemonic here falls on the A of As, so Alt+A picks Save As inside the File
			// drop-down.
			this.SaveAsMenuItem.Text = "Save&As...";
			this.SaveAsMenuItem.Click += new System.EventHandler(this.SaveAsMenuItem_Click);
			// 
			// ImportMenuItem
			// 
			ImportMenuItem.Name = "ImportMenuItem";
			ImportMenuItem.Size = new System.Drawing.Size(125, 22);
			ImportMenuItem.Text = "&Import...";
			ImportMenuItem.Click += new System.EventHandler(this.ImportMenuItem_Click);
			// 
			// ExportMenuItem
			// 
			ExportMenuItem.Name = "ExportMenuItem";
			ExportMenuItem.Size = new System.Drawing.Size(125, 22);
			ExportMenuItem.Text = "Ex&port...";
			ExportMenuItem.Click += new System.EventHandler(this.ExportMenuItem_Click);
			// 
			// FileSendToMenuItem
			// 
			this.FileSendToMenuItem.Name = "FileSendToMenuItem";
			this.FileSendToMenuItem.Size = new System.Drawing.Size(125, 22);
			this.FileSendToMenuItem.Text = "S&end To...";
			// This opens the File menu's Send To entry, a separate handler from the Send item
			// under Connect > Transfer.
			this.FileSendToMenuItem.Click += new System.EventHandler(this.FileSendToMenuItem_Click);
			// 
			// ExitMenuItem
			// 
			this.ExitMenuItem.Name = "ExitMenuItem";
			this.ExitMenuItem.Size = new System.Drawing.Size(125, 22);
			this.ExitMenuItem.Text = "E&xit";
			this.ExitMenuItem.Click += new System.EventHandler(this.ExitMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.defaultMenuItem,
            copyMenuItem,
            pasteMenuItem});
			// The field is named toolStripMenuItem1, but its Text makes it the Edit menu holding
			// Default, Copy and Paste.
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(37, 20);
			this.toolStripMenuItem1.Text = "&Edit";
			// 
			// defaultMenuItem
			// 
			this.defaultMenuItem.Name = "defaultMenuItem";
			this.defaultMenuItem.Size = new System.Drawing.Size(109, 22);
			this.defaultMenuItem.Text = "&Default";
			// Default starts greyed out, and its Click handler cannot run until Enabled is set
			// true.
			this.defaultMenuItem.Enabled = false;
			this.defaultMenuItem.Click += new System.EventHandler(this.defaultMenuItem_Click);
			// 
			// copyMenuItem
			// 
			copyMenuItem.Name = "copyMenuItem";
			copyMenuItem.Size = new System.Drawing.Size(109, 22);
			copyMenuItem.Text = "&Copy";
			copyMenuItem.Click += new System.EventHandler(this.copyMenuItem_Click);
			// 
			// pasteMenuItem
			// 
			pasteMenuItem.Name = "pasteMenuItem";
			pasteMenuItem.Size = new System.Drawing.Size(109, 22);
			pasteMenuItem.Text = "&Paste";
			pasteMenuItem.Click += new System.EventHandler(this.pasteMenuItem_Click);
			// 
			// CommMenuItem
			// 
			this.CommMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.DisconnectMenuItem,
            this.ConnectMenuItem,
            this.TransferMenuItem});
			// Disconnect is listed before Connect, so it is the first entry in this drop-down.
			this.CommMenuItem.Name = "CommMenuItem";
			this.CommMenuItem.Size = new System.Drawing.Size(59, 20);
			// The top-level header and the Connect... entry inside it both show Connect; the
			// ellipsis marks the one that acts.
			this.CommMenuItem.Text = "&Connect";
			// 
			// DisconnectMenuItem
			// 
			this.DisconnectMenuItem.Name = "DisconnectMenuItem";
			this.DisconnectMenuItem.Size = new System.Drawing.Size(126, 22);
			this.DisconnectMenuItem.Text = "&Disconnect";
			this.DisconnectMenuItem.Click += new System.EventHandler(this.DisconnectMenuItem_Click);
			// 
			// ConnectMenuItem
			// 
			this.ConnectMenuItem.Name = "ConnectMenuItem";
			this.ConnectMenuItem.Size = new System.Drawing.Size(126, 22);
			this.ConnectMenuItem.Text = "&Connect...";
			this.ConnectMenuItem.Click += new System.EventHandler(this.ConnectMenuItem_Click);
			// 
			// TransferMenuItem
			// 
			this.TransferMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SendToMenuItem,
            this.LoadFromMenuItem,
            this.CompareMenuItem});
			// Transfer is a nested submenu with no handler of its own; only Send, Receive and
			// Compare act.
			this.TransferMenuItem.Name = "TransferMenuItem";
			this.TransferMenuItem.Size = new System.Drawing.Size(126, 22);
			this.TransferMenuItem.Text = "&Transfer";
			// 
			// SendToMenuItem
			// 
			this.SendToMenuItem.Name = "SendToMenuItem";
			this.SendToMenuItem.Size = new System.Drawing.Size(117, 22);
			this.SendToMenuItem.Text = "&Send";
			// Send here is the Transfer submenu's entry and is wired to SendToMenuItem_Click.
			this.SendToMenuItem.Click += new System.EventHandler(this.SendToMenuItem_Click);
			// 
			// LoadFromMenuItem
			// 
			this.LoadFromMenuItem.Name = "LoadFromMenuItem";
			this.LoadFromMenuItem.Size = new System.Drawing.Size(117, 22);
			this.LoadFromMenuItem.Text = "&Receive";
			// The field is named LoadFrom, but the user sees Receive; search by field name when
			// tracing this handler.
			this.LoadFromMenuItem.Click += new System.EventHandler(this.LoadFromMenuItem_Click);
			// 
			// CompareMenuItem
			// 
			this.CompareMenuItem.Name = "CompareMenuItem";
			this.CompareMenuItem.Size = new System.Drawing.Size(117, 22);
			this.CompareMenuItem.Text = "&Compare";
			this.CompareMenuItem.Click += new System.EventHandler(this.CompareMenuItem_Click);
			// 
			// ViewMenuItem
			// 
			this.ViewMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FontNameMenuItem,
            this.FontSizeMenuItem,
            this.UnitsMenuItem,
            this.AlertMenuItem,
            this.DefaultViewMenuItem,
            this.dAQToolStripMenuItem,
            this.mSDTermToolStripMenuItem});
			this.ViewMenuItem.Name = "ViewMenuItem";
			this.ViewMenuItem.Size = new System.Drawing.Size(41, 20);
			// The View drop-down also holds the hidden DAQ and MSD Term entries, listed last.
			this.ViewMenuItem.Text = "&View";
			// 
			// FontNameMenuItem
			// 
			this.FontNameMenuItem.Name = "FontNameMenuItem";
			this.FontNameMenuItem.Size = new System.Drawing.Size(122, 22);
			this.FontNameMenuItem.Text = "&Fonts...";
			// Fonts... has its own handler, separate from the fixed sizes in the Text Size
			// submenu.
			this.FontNameMenuItem.Click += new System.EventHandler(this.FontNameMenuItem_Click);
			// 
			// FontSizeMenuItem
			// 
			this.FontSizeMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.LargestTextMenuItem,
            this.LargerTextMenuItem,
            this.MediumTextMenuItem,
            this.SmallerTextMenuItem,
            this.SmallestTextMenuItem});
			// The five size choices are listed from largest to smallest, and each has its own
			// Click handler.
			this.FontSizeMenuItem.Name = "FontSizeMenuItem";
			this.FontSizeMenuItem.Size = new System.Drawing.Size(122, 22);
			this.FontSizeMenuItem.Text = "&Text Size";
			// 
			// LargestTextMenuItem
			// 
			this.LargestTextMenuItem.Name = "LargestTextMenuItem";
			this.LargestTextMenuItem.Size = new System.Drawing.Size(113, 22);
			this.LargestTextMenuItem.Text = "Largest";
			// None of the size items set Checked here, so any check mark on the current size comes
			// from the handlers.
			this.LargestTextMenuItem.Click += new System.EventHandler(this.LargestTextMenuItem_Click);
			// 
			// LargerTextMenuItem
			// 
			this.LargerTextMenuItem.Name = "LargerTextMenuItem";
			this.LargerTextMenuItem.Size = new System.Drawing.Size(113, 22);
			this.LargerTextMenuItem.Text = "Larger";
			this.LargerTextMenuItem.Click += new System.EventHandler(this.LargerTextMenuItem_Click);
			// 
			// MediumTextMenuItem
			// 
			this.MediumTextMenuItem.Name = "MediumTextMenuItem";
			this.MediumTextMenuItem.Size = new System.Drawing.Size(113, 22);
			this.MediumTextMenuItem.Text = "Medium";
			this.MediumTextMenuItem.Click += new System.EventHandler(this.MediumTextMenuItem_Click);
			// 
			// SmallerTextMenuItem
			// 
			this.SmallerTextMenuItem.Name = "SmallerTextMenuItem";
			this.SmallerTextMenuItem.Size = new System.Drawing.Size(113, 22);
			this.SmallerTextMenuItem.Text = "Smaller";
			this.SmallerTextMenuItem.Click += new System.EventHandler(this.SmallerTextMenuItem_Click);
			// 
			// SmallestTextMenuItem
			// 
			this.SmallestTextMenuItem.Name = "SmallestTextMenuItem";
			this.SmallestTextMenuItem.Size = new System.Drawing.Size(113, 22);
			this.SmallestTextMenuItem.Text = "Smallest";
			this.SmallestTextMenuItem.Click += new System.EventHandler(this.SmallestTextMenuItem_Click);
			// 
			// UnitsMenuItem
			// 
			this.UnitsMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MetricMenuItem,
            this.EnglishMenuItem});
			// Units is a submenu with Metric and English below it.
			this.UnitsMenuItem.Name = "UnitsMenuItem";
			this.UnitsMenuItem.Size = new System.Drawing.Size(122, 22);
			this.UnitsMenuItem.Text = "&Units";
			// 
			// MetricMenuItem
			// 
			this.MetricMenuItem.Checked = true;
			this.MetricMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.MetricMenuItem.Name = "MetricMenuItem";
			this.MetricMenuItem.Size = new System.Drawing.Size(107, 22);
			this.MetricMenuItem.Text = "&Metric";
			this.MetricMenuItem.Click += new System.EventHandler(this.MetricMenuItem_Click);
			// 
			// EnglishMenuItem
			// 
			this.EnglishMenuItem.Checked = true;
			this.EnglishMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.EnglishMenuItem.Name = "EnglishMenuItem";
			this.EnglishMenuItem.Size = new System.Drawing.Size(107, 22);
			this.EnglishMenuItem.Text = "&English";
			this.EnglishMenuItem.Click += new System.EventHandler(this.EnglishMenuItem_Click);
			// 
			// AlertMenuItem
			// 
			this.AlertMenuItem.Name = "AlertMenuItem";
			this.AlertMenuItem.Size = new System.Drawing.Size(122, 22);
			this.AlertMenuItem.Text = "Alerts";
			// Alerts opens the same AlertMenuItem_Click path as a menu action; the status bar's
			// alert button has its own handler, BottomAlertButton_Click.
			this.AlertMenuItem.Click += new System.EventHandler(this.AlertMenuItem_Click);
			// 
			// DefaultViewMenuItem
			// 
			this.DefaultViewMenuItem.Name = "DefaultViewMenuItem";
			this.DefaultViewMenuItem.Size = new System.Drawing.Size(122, 22);
			this.DefaultViewMenuItem.Text = "Restore View";
			// Restore View runs DefaultViewMenuItem_Click, defined in this file just below the
			// menu setup.
			this.DefaultViewMenuItem.Click += new System.EventHandler(this.DefaultViewMenuItem_Click);
			// 
			// DataAcqMenuItem
			// 
			this.DataAcqMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.RecMenuItem,
            this.SelriRixMenuItem});
			// The Data Acquisition drop-down holds only Recordings and MSD ReView; both are
			// visible.
			this.DataAcqMenuItem.Name = "DataAcqMenuItem";
			this.DataAcqMenuItem.Size = new System.Drawing.Size(41, 20);
			this.DataAcqMenuItem.Text = "&Data Acquisition";
			// 
			// RecToolStripMenuItem
			// 
			this.RecMenuItem.Name = "RecToolStripMenuItem";
			this.RecMenuItem.Size = new System.Drawing.Size(122, 22);
			this.RecMenuItem.Text = "&Recordings";
			this.RecMenuItem.Visible = true;
			// ShortcutKeys makes F7 raise this item's Click even while the menu is closed, as long
			// as the form has focus.
			this.RecMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F7;
			this.RecMenuItem.Click += new System.EventHandler(this.RecMenuItem_Click);
			// 
			// SelriRixToolStripMenuItem
			// 
			this.SelriRixMenuItem.Name = "SelriRixToolStripMenuItem";
			this.SelriRixMenuItem.Size = new System.Drawing.Size(122, 22);
			this.SelriRixMenuItem.Text = "&MSD ReView";
			this.SelriRixMenuItem.Visible = true;
			// F8 triggers MSD ReView the same way F7 triggers Recordings.
			this.SelriRixMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F8;
			this.SelriRixMenuItem.Click += new System.EventHandler(this.SelriRixMenuItem_Click);
			// 
			// dAQToolStripMenuItem
			// 
			this.dAQToolStripMenuItem.Name = "dAQToolStripMenuItem";
			this.dAQToolStripMenuItem.Size = new System.Drawing.Size(122, 22);
			this.dAQToolStripMenuItem.Text = "&DAQ";
			// DAQ stays in the View drop-down but hidden, with its handler already attached, so
			// setting Visible true is enough to expose it; it has no shortcut key.
			this.dAQToolStripMenuItem.Visible = false;
			this.dAQToolStripMenuItem.Click += new System.EventHandler(this.dAQToolStripMenuItem_Click);
			// 
			// mSDTermToolStripMenuItem
			// 
			this.mSDTermToolStripMenuItem.Name = "mSDTermToolStripMenuItem";
			this.mSDTermToolStripMenuItem.Size = new System.Drawing.Size(122, 22);
			this.mSDTermToolStripMenuItem.Text = "&MSD Term";
			// MSD Term is hidden the same way as DAQ and has no shortcut key.
			this.mSDTermToolStripMenuItem.Visible = false;
			this.mSDTermToolStripMenuItem.Click += new System.EventHandler(this.mSDTermToolStripMenuItem_Click);
			// 
			// HelpToolStripMenuItem
			// 
			this.HelpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.HelpMenuItem,
            this.ProductHelpMenuItem,
            this.BrowseHelpMenuItem,
            this.FileUpgradeProductMenuItem,
            this.WebUpgradeProductMenuItem,
            this.AboutMenuItem});
			// The six Help entries appear in this order; both upgrade entries sit between the help
			// links and About.
			this.HelpToolStripMenuItem.Name = "HelpToolStripMenuItem";
			this.HelpToolStripMenuItem.Size = new System.Drawing.Size(40, 20);
			this.HelpToolStripMenuItem.Text = "&Help";
			// 
			// HelpMenuItem
			// 
			this.HelpMenuItem.Name = "HelpMenuItem";
			this.HelpMenuItem.Size = new System.Drawing.Size(167, 22);
			this.HelpMenuItem.Text = "&MSDView Help";
			this.HelpMenuItem.Click += new System.EventHandler(this.HelpMenuItem_Click);
			// 
			// ProductHelpMenuItem
			// 
			this.ProductHelpMenuItem.Name = "ProductHelpMenuItem";
			this.ProductHelpMenuItem.Size = new System.Drawing.Size(167, 22);
			this.ProductHelpMenuItem.Text = "&Product Help";
			this.ProductHelpMenuItem.Click += new System.EventHandler(this.ProductHelpMenuItem_Click);
			// 
			// BrowseHelpMenuItem
			// 
			this.BrowseHelpMenuItem.Name = "BrowseHelpMenuItem";
			this.BrowseHelpMenuItem.Size = new System.Drawing.Size(167, 22);
			this.BrowseHelpMenuItem.Text = "&Browse Help...";
			this.BrowseHelpMenuItem.Click += new System.EventHandler(this.BrowseHelpMenuItem_Click);
			// 
			// FileUpgradeProductMenuItem
			//
			this.FileUpgradeProductMenuItem.Name = "FileUpgradeProductMenuItem";
			this.FileUpgradeProductMenuItem.Size = new System.Drawing.Size(167, 22);
			this.FileUpgradeProductMenuItem.Text = "Upgrade From File ...";
			// Upgrade From File and Check For Upgrade use separate handlers.
			this.FileUpgradeProductMenuItem.Click += new System.EventHandler(this.FileUpgradeProductMenuItem_Click);
			//
			// WebUpgradeProductMenuItem
			//
			this.WebUpgradeProductMenuItem.Name = "WebUpgradeProductMenuItem";
			this.WebUpgradeProductMenuItem.Size = new System.Drawing.Size(167, 22);
			this.WebUpgradeProductMenuItem.Text = "Check For Upgrade ...";
			this.WebUpgradeProductMenuItem.Click += new System.EventHandler(this.WebUpgradeProductMenuItem_Click);
			// 
			// AboutMenuItem
			// 
			this.AboutMenuItem.Name = "AboutMenuItem";
			this.AboutMenuItem.Size = new System.Drawing.Size(167, 22);
			this.AboutMenuItem.Text = "&About...";
			// About is the last item configured; the strip's own layout settings were fixed
			// earlier in this method.
			this.AboutMenuItem.Click += new System.EventHandler(this.AboutMenuItem_Click);

		}
		#endregion Menu Definition

		/// <summary>
		/// Resets the view settings in a fixed order. Plot colours and units are reset, then gauge
		/// colours, then both split containers go to 75 percent. SaveProdIni runs last so it writes
		/// out the restored values rather than the old ones.
		/// </summary>
		void DefaultViewMenuItem_Click(object sender, System.EventArgs e)
			{
			//Default Plot Colors and units
			PlotColorDefaults();
			//default Gage Colors
			GageColorDefaults();
			//reset main form and monitor form
			splitContainerTop.SetSplitPercent(75);
			// MonScreen must already exist here, since its MonSplit is reset along with the main
			// split container.
			MonScreen.MonSplit.SetSplitPercent(75);
			SaveProdIni();
			}	
		#endregion Menu Setup

		#region Bottom Toolstrips Setup
		/// <summary>
		/// Builds the bottom status strip with four items: com-port label, connection label, alert
		/// button and product label. The strip's built-in item tooltips are turned off, and each
		/// item's ToolTipText is only read by DrawToolTip to fill a single shared ToolTip. Every
		/// item's MouseMove and the strip's MouseHover call DrawToolTip; every MouseLeave hides the
		/// tip and resets OldToolTipX.
		/// </summary>
		private void InitBottomStatusBar()
			{
			this.BottomStatusBar = new System.Windows.Forms.StatusStrip();
			BottomLeftLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.BottomConnectLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.BottomAlertButton = new System.Windows.Forms.ToolStripButton();
			this.BottomRightLabel = new System.Windows.Forms.ToolStripStatusLabel();
			// One ToolTip serves the whole strip; DrawToolTip picks its text from whichever item
			// lies under the cursor.
			this.BottomToolTip = new System.Windows.Forms.ToolTip();

			// -100 makes the next DrawToolTip always show a tip: for any x of 0 or more the gap is
			// at least 100, well over the 4-pixel threshold.
			this.OldToolTipX = -100;
			// Layout is suspended while the items are added and configured, and resumed at the
			// end, so the strip lays itself out once.
			this.BottomStatusBar.SuspendLayout();

			// This order sets the left-to-right positions that DrawToolTip sums widths over;
			// reordering the array breaks its hit test.
			this.BottomStatusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            BottomLeftLabel,
            this.BottomConnectLabel,
            this.BottomAlertButton,
            this.BottomRightLabel});
			// Location is overridden once Dock is set to Bottom below; the strip sticks to the
			// form's bottom edge.
			this.BottomStatusBar.Location = new System.Drawing.Point(0, 359);
			this.BottomStatusBar.Name = "BottomStatusBar";
			this.BottomStatusBar.Size = new System.Drawing.Size(735, 22);
			this.BottomStatusBar.TabIndex = 1;
			this.BottomStatusBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			// Built-in item tooltips are turned off so they do not appear alongside the shared
			// BottomToolTip.
			this.BottomStatusBar.ShowItemToolTips = false;
			// MouseHover on the strip covers spots that raise no item MouseMove, such as empty
			// strip area.
			this.BottomStatusBar.MouseHover += new System.EventHandler(this.BottomStatusBar_MouseHover);
			this.BottomStatusBar.MouseLeave += new System.EventHandler(this.BottomStatusBar_MouseLeave);

			// 
			// BottomLeftLabel
			// 
			BottomLeftLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			BottomLeftLabel.Name = "BottomLeftLabel";
			BottomLeftLabel.Size = new System.Drawing.Size(240, 17);
			// Spring lets this label share the strip's leftover width with the connection and
			// product labels; the alert button does not spring.
			BottomLeftLabel.Spring = true;
			// No Com Ports is only the starting text.
			BottomLeftLabel.Text = "No Com Ports";
			BottomLeftLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			BottomLeftLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
			// Only the right edge is etched, giving a divider between this label and the
			// connection label.
			BottomLeftLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
			BottomLeftLabel.ToolTipText = "System Com Ports";
			// MouseMove and MouseLeave on each item drive the shared tooltip.
			BottomLeftLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BottomLeftLabel_MouseMove);
			BottomLeftLabel.MouseLeave += new System.EventHandler(this.BottomLeftLabel_MouseLeave);

			// 
			// BottomConnectLabel
			// 
			this.BottomConnectLabel.BackColor = System.Drawing.Color.Red;
			this.BottomConnectLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.BottomConnectLabel.Name = "BottomConnectLabel";
			this.BottomConnectLabel.Size = new System.Drawing.Size(240, 17);
			this.BottomConnectLabel.Spring = true;
			this.BottomConnectLabel.Text = "Disconnected";
			// Clicking the connection label runs BottomConnectLabel_Click.
			this.BottomConnectLabel.Click += new System.EventHandler(this.BottomConnectLabel_Click);
			this.BottomConnectLabel.ToolTipText = "Connected MSD box";
			this.BottomConnectLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BottomConnectLabel_MouseMove);
			this.BottomConnectLabel.MouseLeave += new System.EventHandler(this.BottomConnectLabel_MouseLeave);
			// 
			// BottomAlertButton
			// 
			this.BottomAlertButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.BottomAlertButton.Name = "BottomAlertButton";
			this.BottomAlertButton.Size = new System.Drawing.Size(240, 17);
			// AutoSize sizes the alert button from its text, so the 240 width set above does not
			// hold it.
			this.BottomAlertButton.AutoSize = true;
			this.BottomAlertButton.BackColor = System.Drawing.Color.LightYellow;
			// The spaces around the count widen the button and so widen its region in
			// DrawToolTip's hit test.
			this.BottomAlertButton.Text = "    Alerts: 0    ";
			// This text is shown through the shared tooltip, since item tooltips are off.
			this.BottomAlertButton.ToolTipText = "Click To View Alerts";
			this.BottomAlertButton.Click += new System.EventHandler(this.BottomAlertButton_Click);
			this.BottomAlertButton.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BottomAlertButton_MouseMove);
			this.BottomAlertButton.MouseLeave += new System.EventHandler(this.BottomAlertButton_MouseLeave);
			
			// 
			// BottomRightLabel
			// 
			this.BottomRightLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.BottomRightLabel.Name = "BottomRightLabel";
			this.BottomRightLabel.Size = new System.Drawing.Size(240, 17);
			// The product label springs like the other two labels and aligns its text to the right
			// edge.
			this.BottomRightLabel.Spring = true;
			this.BottomRightLabel.Text = "ProductName";
			// ProductName is only the starting text.
			this.BottomRightLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.BottomRightLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
			this.BottomRightLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
			this.BottomRightLabel.ToolTipText = "Active Product";
			this.BottomRightLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BottomRightLabel_MouseMove);
			this.BottomRightLabel.MouseLeave += new System.EventHandler(this.BottomRightLabel_MouseLeave);
			// ResumeLayout(false) skips an immediate layout, and PerformLayout then lays the strip
			// out once with all items in place.
			this.BottomStatusBar.ResumeLayout(false);
			this.BottomStatusBar.PerformLayout();
			}
		#endregion Bottom Toolstrips Definition

		#region Bottom Toolstrip Methods
		/// <summary>
		/// Each MouseLeave handler below does the same two things: it resets OldToolTipX to -100 so
		/// the next move always redraws, and it hides the shared tooltip.
		/// </summary>
		private void BottomRightLabel_MouseLeave(object sender, System.EventArgs e)
			{
			// Without this reset, coming back within 4 pixels of the last x would show no tip.
			OldToolTipX = -100;
			BottomToolTip.Hide(BottomStatusBar);
			}
		/// <summary>
		/// Each MouseMove handler only calls DrawToolTip; which item was entered does not matter,
		/// because DrawToolTip finds the item from the cursor's x.
		/// </summary>
		private void BottomRightLabel_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
			{
			DrawToolTip();
			}
		/// <summary>
		/// Same reset-and-hide as the other leave handlers.
		/// </summary>
		private void BottomAlertButton_MouseLeave(object sender, System.EventArgs e)
			{
			OldToolTipX = -100;
			BottomToolTip.Hide(BottomStatusBar);
			}
		/// <summary>
		/// Same as the other move handlers; the alert button's text is chosen by position inside
		/// DrawToolTip.
		/// </summary>
		private void BottomAlertButton_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
			{
			DrawToolTip();
			}
		/// <summary>
		/// Same reset-and-hide as the other leave handlers.
		/// </summary>
		private void BottomConnectLabel_MouseLeave(object sender, System.EventArgs e)
			{
			OldToolTipX = -100;
			BottomToolTip.Hide(BottomStatusBar);
			}
		/// <summary>
		/// Same reset-and-hide as the other leave handlers.
		/// </summary>
		private void BottomLeftLabel_MouseLeave(object sender, System.EventArgs e)
			{
			OldToolTipX = -100;
			BottomToolTip.Hide(BottomStatusBar);
			}
		/// <summary>
		/// Same as the other move handlers.
		/// </summary>
		private void BottomConnectLabel_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
			{
			DrawToolTip();
			}
		/// <summary>
		/// Same as the other move handlers.
		/// </summary>
		private void BottomLeftLabel_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
			{
			DrawToolTip();
			}
		/// <summary>
		/// Leaving the strip itself also resets and hides, covering exits that skip an item's
		/// MouseLeave.
		/// </summary>
		private void BottomStatusBar_MouseLeave(object sender, System.EventArgs e)
			{
			OldToolTipX = -100;
			BottomToolTip.Hide(BottomStatusBar);
			}
		/// <summary>
		/// Hover on the strip redraws the tip from the current cursor position.
		/// </summary>
		private void BottomStatusBar_MouseHover(object sender, System.EventArgs e)
			{
			DrawToolTip();
			}
		/// <summary>
		/// Shows the shared tooltip above the item under the cursor. It maps the cursor into strip
		/// coordinates and redraws only after a horizontal move of more than 4 pixels. It then
		/// picks the text by summing item widths from the strip's left edge.
		/// </summary>
		private void DrawToolTip()
			{
			string ttext = "";
			// Control.MousePosition is in screen coordinates; PointToClient turns it into pixels
			// from the strip's top-left corner.
			Point pt = BottomStatusBar.PointToClient(Control.MousePosition);
			int x = pt.X;
			int y = pt.Y;

			// Negative values mean the cursor is left of or above the strip, and nothing is drawn
			// then.
			if (x >= 0 && y >= 0)
				{
				// For example, OldToolTipX = 120 and x = 118 gives a gap of 2, so nothing is
				// redrawn and the tip does not flicker; x = 126 gives 6 and redraws.
				int diff = x - OldToolTipX;
				if (diff < 0) diff = -diff;
				// The threshold checks only x; moving up and down alone never redraws.
				if (diff > 4)
					{
					// The boundaries add up widths in strip order and assume the first item starts
					// at x = 0. With widths 200, 200 and 90 they are 200, 400 and 490.
					int secone = BottomLeftLabel.Width;
					int sectwo = secone + BottomConnectLabel.Width;
					int secthree = sectwo + BottomAlertButton.Width;

					// The tests use strict comparisons, so with the widths above x = 250 picks the
					// connection label. At exactly x = 200, 400 or 490 no test matches, ttext
					// stays empty, and an empty tip is shown.
					if (x < secone) ttext = BottomLeftLabel.ToolTipText;
					if (x > secone && x < sectwo) ttext = BottomConnectLabel.ToolTipText;
					if (x > sectwo && x < secthree) ttext = BottomAlertButton.ToolTipText;
					// Anything past the alert button, including springed space, falls to the
					// product label.
					if (x > secthree) ttext = BottomRightLabel.ToolTipText;

					// The tip is hidden first so that Show redraws it at the new x.
					BottomToolTip.Hide(BottomStatusBar);
					// The tip appears 20 pixels above the strip's top edge at the cursor's x and
					// stays up to 30000 ms unless a leave handler hides it.
					BottomToolTip.Show(ttext, BottomStatusBar, x, -20, 30000);
					// The new x becomes the reference for the next 4-pixel check.
					OldToolTipX = x;
					}
				}
			}
		#endregion ToolStrip Methods

		#region design generated code
		/// <summary>
		/// Loads the background image from the form's resources into an ImageList and keeps the
		/// first image in BackImage.
		/// </summary>
		private void InitBackImage()
			{
			// Passing components registers the ImageList with the form's container, so it is
			// disposed along with it.
			this.imageList1 = new ImageList(this.components);

			// The stream must be loaded before SetKeyName, since keys attach only to images that
			// already exist.
			this.imageList1.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = Color.Transparent;
			// Index 0 gets the key msdslant.bmp, so it can also be found by key.
			this.imageList1.Images.SetKeyName(0, "msdslant.bmp");

			// Images[0] throws if the stream held no images.
			BackImage = this.imageList1.Images[0];
			}
		#endregion design generated code

		}
	}
