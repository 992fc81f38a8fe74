/*
 * Lets the user pick a device from those found on the serial ports, by scanning the ports on a
 * background thread and listing each reply as a grid row. ConnectThread reads the port names on
 * each pass and steps a per-port state machine: it sends a query string, reads the reply on a
 * later pass, and parses the semicolon and comma separated fields into the pn, sn, desc, com and
 * source_addr fields. AddPart copies those fields into a grid row and a Product, and the selection
 * properties read the chosen Product back by the row's Tag. The thread reaches controls only
 * through Invoke. The thread starts when the form is shown, and Form1.sure_kill stops it before
 * the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace FenriFen
{
	public class ConnectForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Failed tries allowed in each wait state before moving on. In WAIT_MFF_ID each failure
		/// also flips mff_one_active, so ten tries send five requests in each message format.
		/// </summary>
		protected const int MAX_SCAN_ATTEMPTS = 10;

		/// <summary>
		/// A REQ state sends a request, and its WAIT state reads the reply on the next pass of the
		/// thread loop.
		/// </summary>
		protected enum port_scan_state_t {
			OPEN,
			EXIT_BOOTLOADER,
			CHK_BOOTLOADER,
			RCV_BOOTLOADER_PS,
			REQ_MFF_ID,
			WAIT_MFF_ID,
			REQ_DATA_ID,
			WAIT_DATA_ID,
			REQ_MODULES,
			WAIT_MODULES,
		};

		/// <summary>
		/// These let the scan thread run the UI methods through Invoke on the form's thread.
		/// </summary>
		private delegate void AddPartCallback();
		private delegate void ClearPartListCallback();
		private delegate void CloseCallback();
		private delegate void RefreshButtonCallback(bool enabled);
		private delegate void SetLEDCallback(bool b);
		private delegate void SetStatusCallback(string s);
		private delegate void ToggleLEDCallback();

		/// <summary>
		/// Values parsed from replies and held across states until AddPart copies them; for
		/// example, pn and desc come from WAIT_MFF_ID and sn from WAIT_DATA_ID for the same row.
		/// </summary>
		public string pn = "";
		protected string sn = "";
		protected string desc = "";
		protected string com = "";
		protected string source_addr = "";

		/// <summary>
		/// Static, and passed by ref to Form1.sure_kill; ConnectThread leaves its loop once the
		/// flag is set.
		/// </summary>
		public static Thread		connect_logic_thread;
		public static bool			abort_connect_logic_thread_flag;

		protected bool				scanning;
		protected bool				auto_connect;
		protected int				port_count;
		/// <summary>
		/// Counts down from port_count - 1 to 0 over the names from SerialPort.GetPortNames.
		/// </summary>
		protected int				scan_port_idx;
		protected int				scan_attempts;
		protected port_scan_state_t port_scan_state;
		protected DateTime			timeout;
		protected List<Product>		product_list;
		/// <summary>
		/// When set, SendMsg and ReadMsg convert messages through oMffOne. NextPort clears it for
		/// each new port, and AddPart stores it in each Product.
		/// </summary>
		protected bool				mff_one_active;
		protected cMffOne			oMffOne;

		/// <summary>
		/// Set through IniPn and IniSn; with auto_connect, a found part matching both closes the
		/// dialog.
		/// </summary>
		protected string			ini_pn = "";
		protected string			ini_sn = "";
		/// <summary>
		/// Counts consecutive write failures; SendMsg moves to the next port on the fifth.
		/// </summary>
		protected int				write_port_error_cnt;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.DataGridView dgvParts;
		private System.Windows.Forms.Panel led;
		private System.Windows.Forms.Label txtStatus;
		private System.Windows.Forms.Button buConnect;
		private System.Windows.Forms.Button buRefresh;
		private System.Windows.Forms.Button buCancel;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private System.Windows.Forms.DataGridViewTextBoxColumn colPn;
		private System.Windows.Forms.DataGridViewTextBoxColumn colSn;
		private System.Windows.Forms.DataGridViewTextBoxColumn colCOM;

		public string PortName {
			get
			{
				string str = "";

				// The selection properties return an empty string, or false, unless exactly one
				// row is selected. They index product_list by the list index AddPart keeps in the
				// row's Tag, which stays with the row when the user sorts the grid.
				if (dgvParts.SelectedRows.Count == 1)
				{
					int index = (int)dgvParts.SelectedRows[0].Tag;

					if (index >= 0)
						str = product_list[index].ComPort;
				}

				return str;
			}
		}

		public string PartNumber
		{
			get
			{
				string str = "";

				if (dgvParts.SelectedRows.Count == 1)
				{
					int index = (int)dgvParts.SelectedRows[0].Tag;

					if(index>=0)
						str = product_list[index].PartNumber;
				}

				return str;
			}
		}

		public string Description
		{
			get
			{
				string str = "";

				if (dgvParts.SelectedRows.Count == 1)
				{
					int index = (int)dgvParts.SelectedRows[0].Tag;

					if (index >= 0)
						str = product_list[index].Description;
				}

				return str;
			}
		}

		public string SerialNumber
		{
			get
			{
				string str = "";

				if (dgvParts.SelectedRows.Count == 1)
				{
					int index = (int)dgvParts.SelectedRows[0].Tag;

					if (index >= 0)
						str = product_list[index].SerialNumber;
				}

				return str;
			}
		}

		public bool MffOne
		{
			get
			{
				bool	bRtn = false;

				if (dgvParts.SelectedRows.Count == 1)
				{
					int index = (int)dgvParts.SelectedRows[0].Tag;

					if (index >= 0)
						bRtn = product_list[index].MffOne;
				}

				return bRtn;
			}
		}

		/// <summary>
		/// These setters are write-only and take effect only if set before the scan finds parts.
		/// </summary>
		public string IniPn
		{
			set { ini_pn = value; }
		}

		public string IniSn
		{
			set { ini_sn = value; }
		}

		public bool AutoConnect
		{
			set { auto_connect = value; }
		}

		public string SourceAddress
		{
			get
			{
				string str = "";

				if (dgvParts.SelectedRows.Count == 1)
				{
					int index = (int)dgvParts.SelectedRows[0].Tag;

					if (index >= 0)
						str = product_list[index].SourceAddress;
				}

				return str;
			}
		}

		/// <summary>
		/// The components container is created here and handed to the serial port in ConnectThread,
		/// and Dispose disposes it.
		/// </summary>
		public ConnectForm()
		{
			InitializeComponent();
			components = new System.ComponentModel.Container();
			product_list = new List<Product>();
			oMffOne = new cMffOne();
		}

		/// <summary>
		/// Runs on Shown. It stops any earlier scan thread, disables Refresh until a scan ends,
		/// starts a new thread and polls every 100 ms until that thread is alive.
		/// </summary>
		private void ConnectForm_Load(object sender, System.EventArgs e)
		{
			Form1.sure_kill(ref connect_logic_thread, ref abort_connect_logic_thread_flag);

			try
			{
				buRefresh.Enabled = false;
				connect_logic_thread = new System.Threading.Thread(new ThreadStart(ConnectThread));
				connect_logic_thread.Priority = System.Threading.ThreadPriority.AboveNormal;
				connect_logic_thread.Start();

				while (!connect_logic_thread.IsAlive)
					System.Threading.Thread.Sleep(100);
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Any exception from the control is ignored, as in SetLED and ToggleLED.
		/// </summary>
		private void SetStatus(string s)
		{
			try
			{
				txtStatus.Text = s;
			}
			catch
			{
				;
			}
		}

		private void SetLED(bool b)
		{
			try
			{
				if(b)
					led.BackColor = System.Drawing.Color.Blue;
				else
					led.BackColor = System.Drawing.Color.Transparent;
			}
			catch
			{
				;
			}
		}

		/// <summary>
		/// Flips the panel between blue and transparent, so repeated calls during a scan make it
		/// blink.
		/// </summary>
		private void ToggleLED()
		{
			try
			{
				if(led.BackColor == System.Drawing.Color.Transparent)
					led.BackColor = System.Drawing.Color.Blue;
				else
					led.BackColor = System.Drawing.Color.Transparent;
			}
			catch
			{
				;
			}
		}

		/// <summary>
		/// Clears the grid and product_list together so that row Tags stay valid indices, and
		/// disables Connect because no row is left.
		/// </summary>
		public void ClearPartList()
		{
			try
			{
				buConnect.Enabled = false;
				dgvParts.Rows.Clear();
				product_list.Clear();
			}
			catch
			{
				;
			}
		}

		/// <summary>
		/// The Tag is product_list.Count read before the Product is added, so it equals that
		/// Product's index; with two products listed, the new row gets Tag 2 and its Product lands
		/// at index 2.
		/// </summary>
		public void AddPart()
		{
			try
			{
				DataGridViewRow row = new DataGridViewRow();

				row.CreateCells(dgvParts);

				row.Cells[0].Value = desc;
				row.Cells[1].Value = pn;
				row.Cells[2].Value = sn;
				row.Cells[3].Value = com;
				row.Tag = product_list.Count;

				dgvParts.Rows.Add(row);
				// Selecting the newest row makes it the default for the Connect button and the
				// Enter key. Mono keeps the earlier rows selected too unless they are cleared.
				dgvParts.ClearSelection();
				dgvParts.Rows[dgvParts.Rows.Count - 1].Selected = true;

				product_list.Add(new Product(pn, sn, com, desc,mff_one_active,source_addr));

				buConnect.Enabled = true;
			}
			catch
			{
				;
			}
		}

		private void RefreshButton(bool enabled)
		{
			buRefresh.Enabled = enabled;
		}

		/// <summary>
		/// Restarts the scan at the last port: with 3 ports it scans indices 2, 1 and then 0. It is
		/// called from the scan thread and from the Refresh click on the UI thread.
		/// </summary>
		private void RefreshScan()
		{
			// With no ports there is nothing to scan, and Refresh is enabled again below.
			scanning = port_count > 0;
			scan_port_idx = port_count - 1;
			port_scan_state = port_scan_state_t.OPEN;

			this.Invoke(new ClearPartListCallback(ClearPartList));
			if (!scanning)
				this.Invoke(new RefreshButtonCallback(RefreshButton), true);
		}

		/// <summary>
		/// Each pass takes one step: it reads the port list, then either advances the state machine
		/// or, when idle, clears the status and LED and sleeps for 100 ms. ReadLine returns after
		/// at most 100 ms with no data, which paces the wait states.
		/// </summary>
		private void ConnectThread()
		{
			MySerialPort sp = new MySerialPort(components);

			sp.BaudRate = 115200;
			sp.ReadTimeout = 100;
			sp.WriteTimeout = 50;

			abort_connect_logic_thread_flag = false;

			while (!abort_connect_logic_thread_flag)
			{
				string[] comports = SerialPort.GetPortNames();

				// Check if port list has changed
				if (comports.Length != port_count)
				{
					port_count = comports.Length;
					RefreshScan();
				}

				SetStatusCallback		SetStatusDelegate	= new SetStatusCallback(SetStatus);
				ToggleLEDCallback		ToggleLEDDelegate	= new ToggleLEDCallback(ToggleLED);

				try
				{
					// The outer catch ignores any exception from a step, and the loop goes on from
					// whatever state that step reached.
					if (scanning)
					{
						Invoke(SetStatusDelegate, "Scanning " + comports[scan_port_idx]);

						switch (port_scan_state)
						{
							// The port is closed before it is renamed and opened again. If Open
							// fails, NextPort skips the port.
							case port_scan_state_t.OPEN:
								// Ensure that port is closed
								if (sp.IsOpen)
								{
									try { sp.Close(); Thread.Sleep(100); }
									catch { ; }
								}

								sp.PortName = comports[scan_port_idx];

								try
								{
									sp.Open();

									// Exit Bootloader and start app.	
									SendMsg("HF92B0301;0;01;",sp);
									Thread.Sleep(100);

									port_scan_state = port_scan_state_t.CHK_BOOTLOADER;
									scan_attempts = 0;
								}
								catch
								{
									NextPort(sp);
								}

								Invoke(ToggleLEDDelegate);
								break;

							// If the send fails the state stays as it is, so the send is tried
							// again on the next pass.
							case port_scan_state_t.CHK_BOOTLOADER:
								if (!SendMsg("HF92B0301;0;03;00",sp))
									break;

								timeout = DateTime.Now.AddMilliseconds(200);
								port_scan_state = port_scan_state_t.RCV_BOOTLOADER_PS;
								break;

							// A reply longer than 7 characters with "03" at positions 5 and 6 is
							// listed as a part with no app and source "2B", and the scan moves to
							// the next port. If the reply has too few fields, the state is kept
							// and another read follows. Any other reply falls through to
							// REQ_MFF_ID.
							case port_scan_state_t.RCV_BOOTLOADER_PS:
								string boot_reply = ReadMsg(sp);

								if (boot_reply.Length > 7 && boot_reply.Substring(5, 2) == "03")
								{
									string[] parts = boot_reply.Split(';');

									if (parts.Length < 3)
										break;

									string[] data = parts[2].Split(',');

									if (data.Length < 5)
										break;

									pn = data[0];
									desc = " [No App] " + data[1];
									sn = data[2];
									com = sp.PortName;
									source_addr = "2B";

									Invoke(new AddPartCallback(AddPart));

									NextPort(sp);
									port_scan_state = port_scan_state_t.OPEN;
									break;
								}

								port_scan_state = port_scan_state_t.REQ_MFF_ID;								
								break;

							case port_scan_state_t.REQ_MFF_ID:
								if (!SendMsg("HF92B0101;0;01;",sp))
									break;

								timeout = DateTime.Now.AddMilliseconds(100);
								Invoke(ToggleLEDDelegate);
								port_scan_state = port_scan_state_t.WAIT_MFF_ID;
								break;

							// pn and desc come from fields 3 and 4 of the third semicolon section.
							// In the MFF-1 format the state goes straight to WAIT_DATA_ID and no
							// data request is sent.
							case port_scan_state_t.WAIT_MFF_ID:
								string id_reply = ReadMsg(sp);

								if (id_reply.StartsWith("HF92B0102"))
								{
									string[] parts = id_reply.Split(';');
									string[] data = parts[2].Split(',');

									pn = data[3];
									desc = data[4];

									if(mff_one_active)
										port_scan_state = port_scan_state_t.WAIT_DATA_ID;
									else
										port_scan_state = port_scan_state_t.REQ_DATA_ID;
									scan_attempts = 0;
									break;
								}

								// Try to communicate with a MFF-1 device...
								if (!mff_one_active)
									mff_one_active = true;
								else
									mff_one_active = false;

								scan_attempts++;

								if (scan_attempts >= MAX_SCAN_ATTEMPTS)
								{
									NextPort(sp);
									port_scan_state = port_scan_state_t.OPEN;
									break;
								}

								port_scan_state = port_scan_state_t.REQ_MFF_ID;
								break;

							case port_scan_state_t.REQ_DATA_ID:
								if (!SendMsg("HF92B0201;0;02;",sp))
									break;

								timeout = DateTime.Now.AddMilliseconds(100);
								Invoke(ToggleLEDDelegate);
								port_scan_state = port_scan_state_t.WAIT_DATA_ID;
								break;

							// Leading zeros are stripped from the serial number, so "000123"
							// becomes "123", and ini_sn is compared with that stripped form. The
							// state goes to REQ_MODULES even after CloseForm has been invoked.
							case port_scan_state_t.WAIT_DATA_ID:
								string data_id_reply = ReadMsg(sp);

								if (data_id_reply.StartsWith("HF92B0202"))
								{
									string[] parts = data_id_reply.Split(';');
									string[] data = parts[2].Split(',');

									sn = data[2].TrimStart('0');									
									com = sp.PortName;
									source_addr = "2B";

									Invoke(new AddPartCallback(AddPart));

									// If serial number and part number matches, connect to port
									if (auto_connect &&(pn == ini_pn && sn == ini_sn))
									{
										sp.Close();
										Thread.Sleep(100);
										
										Invoke(new CloseCallback(CloseForm));
									}

									// Success...
									port_scan_state = port_scan_state_t.REQ_MODULES;
									scan_attempts = 0;
									break;
								}

								scan_attempts++;

								if (scan_attempts >= MAX_SCAN_ATTEMPTS)
								{
									NextPort(sp);
									port_scan_state = port_scan_state_t.OPEN;
									break;
								}

								port_scan_state = port_scan_state_t.REQ_DATA_ID;
								break;

							// The module request is followed by a WAIT_MODULES state that reads as
							// many replies as the device sends.
							case port_scan_state_t.REQ_MODULES:
								if (!SendMsg("HF92B0101;0;04;",sp))
									break;

								timeout = DateTime.Now.AddMilliseconds(100);
								Invoke(ToggleLEDDelegate);
								port_scan_state = port_scan_state_t.WAIT_MODULES;
								break;

							// Each reply starting "HF92B0119" adds one row and keeps this state so
							// that the next pass reads another. A reply starting "HF92B011A" ends
							// the list and moves to the next port.
							case port_scan_state_t.WAIT_MODULES:
								string module_reply = ReadMsg(sp);

								if (module_reply.StartsWith("HF92B0119"))
								{
									string[] parts = module_reply.Split(';');
									string[] data = parts[2].Split(',');

									source_addr = data[0];
									desc = data[1];
									pn = data[2];
									sn = data[3];
									com = sp.PortName;

									Invoke(new AddPartCallback(AddPart));
									break;
								}
								
								if (module_reply.StartsWith("HF92B011A"))
								{
									NextPort(sp);
									port_scan_state = port_scan_state_t.OPEN;
									break;
								}

								scan_attempts++;

								if (scan_attempts >= MAX_SCAN_ATTEMPTS)
								{
									NextPort(sp);
									port_scan_state = port_scan_state_t.OPEN;
									break;
								}

								port_scan_state = port_scan_state_t.REQ_MODULES;
								break;
						}
					}
					else
					{
						try
						{
							// Clear status...
							Invoke(SetStatusDelegate, "");

							// End LED flashing...
							Invoke(new SetLEDCallback(SetLED), false);
							Thread.Sleep(100);
						}
						catch
						{
							;
						}
					}
				}
				catch
				{
					;
				}
			}

			// Reached only once the abort flag is set.
			sp.Close();
			Thread.Sleep(100);
		}

		/// <summary>
		/// Invoked from the scan thread. It stops that thread and then closes the form with
		/// DialogResult OK.
		/// </summary>
		private void CloseForm()
		{
			// Kill connect thread
			Form1.sure_kill(ref connect_logic_thread, ref abort_connect_logic_thread_flag);

			scanning = false;
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}

		private void FirstPort()
		{
			this.mff_one_active = false;
			scan_port_idx = SerialPort.GetPortNames().Length - 1;

			if (scan_port_idx >= 0)
			{
				port_scan_state = port_scan_state_t.OPEN;
				scanning = true;
			}
		}

		/// <summary>
		/// Moves down one port and reopens. At index 0 the scan ends and Refresh is enabled again.
		/// With auto_connect, the form closes if exactly one product was listed, counting module
		/// rows.
		/// </summary>
		private void NextPort(MySerialPort sp)
		{
			mff_one_active = false;

			if (scan_port_idx > 0)
			{
				scan_port_idx--;
				port_scan_state = port_scan_state_t.OPEN;
				return;
			}

			scanning = false;
			Invoke(new RefreshButtonCallback(RefreshButton), true);

			if (auto_connect && product_list.Count == 1)
			{
				sp.Close();
				Thread.Sleep(100);
				
				Invoke(new CloseCallback(CloseForm));
			}
		}

		/// <summary>
		/// In MFF-1 mode the message goes out through Write with no line ending, and otherwise
		/// through WriteLine. It returns false on failure, and a NextPort call on the fifth failure
		/// has already reset the state when the caller breaks.
		/// </summary>
		private bool SendMsg(string msg, MySerialPort sp)
		{
			bool	b = true;

			if (mff_one_active)
			{
				msg = oMffOne.MffTwoToMffOne(msg);
			}

			try
			{
				if(mff_one_active)
					sp.Write(msg);
				else
					sp.WriteLine(msg);

				write_port_error_cnt=0;
			}
			catch
			{
				write_port_error_cnt++;

				if(write_port_error_cnt >= 5)
				{
					write_port_error_cnt=0;
					NextPort(sp);
				}
				b = false;
			}

			return b;
		}

		/// <summary>
		/// An empty string means no reply, whether from a read timeout or any other error. Callers
		/// test only the prefix or the length, so an empty reply counts as a failed try.
		/// </summary>
		private string ReadMsg(MySerialPort sp)
		{
			string	s;
			
			try
			{
				s = sp.ReadLine();

				if (mff_one_active)
				{
					// Remove any leading null
					if (s[0] == 0)
						s = s.Substring(1);

					// Only sent after the target is reset, discard the bootloader
					// name and wait for the app to initialize
					if (s.Contains("BOOTB"))
					{
						sp.DiscardInBuffer();
						System.Threading.Thread.Sleep(750);
					}

					s = oMffOne.MffReply(s);
				}
			}
			catch
			{
				s="";
			}
			
			return s;	
		}

		//*************************
		// Button and Form Events
		//*************************

		private void buRefresh_Click(object sender, System.EventArgs e)
		{
			buRefresh.Enabled = false;
			RefreshScan();
		}

		/// <summary>
		/// Stops the scan thread on every close path, including Cancel and the title bar.
		/// </summary>
		private void ConnectForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			Form1.sure_kill(ref connect_logic_thread, ref abort_connect_logic_thread_flag);
		}

		/// <summary>
		/// The designer sets DialogResult OK on this button, so the form closes after this handler
		/// returns.
		/// </summary>
		private void buConnect_Click(object sender, System.EventArgs e)
		{
			Form1.sure_kill(ref connect_logic_thread, ref abort_connect_logic_thread_flag);
			scanning = false;
		}

		/// <summary>
		/// A left click on a row header accepts that row at once.
		/// </summary>
		private void dgvParts_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if((e.Button == System.Windows.Forms.MouseButtons.Left) && (e.RowIndex >= 0) && (e.ColumnIndex == -1))
			{
				// A row was selected with its row header
				dgvParts.Rows[e.RowIndex].Selected = true;
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		/// <summary>
		/// Enter is always consumed so it never reaches the grid. It closes the form only when
		/// exactly one row is selected.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.Enter)
			{
				if (dgvParts.SelectedRows.Count == 1)
				{
					DialogResult = DialogResult.OK;
					Close();
				}

				return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// A left double-click on any row cell accepts that row.
		/// </summary>
		private void dgvParts_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if ((e.Button == MouseButtons.Left) && (e.RowIndex >= 0))
			{
				// A row was double-clicked
				dgvParts.Rows[e.RowIndex].Selected = true;
				DialogResult = DialogResult.OK;
				Close();
				Form1.sure_kill(ref connect_logic_thread, ref abort_connect_logic_thread_flag);
			}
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
		/// MultiSelect is off and FullRowSelect is on, so SelectedRows holds at most one row. The
		/// form's handler is attached to Shown, and Connect and Cancel serve as the Accept and
		/// Cancel buttons.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectForm));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.dgvParts = new System.Windows.Forms.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colPn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colSn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colCOM = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.led = new System.Windows.Forms.Panel();
			this.txtStatus = new System.Windows.Forms.Label();
			this.buConnect = new System.Windows.Forms.Button();
			this.buRefresh = new System.Windows.Forms.Button();
			this.buCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dgvParts)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(38, 278);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(383, 50);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// dgvParts
			// 
			this.dgvParts.AllowUserToAddRows = false;
			this.dgvParts.AllowUserToDeleteRows = false;
			this.dgvParts.AllowUserToResizeColumns = false;
			this.dgvParts.AllowUserToResizeRows = false;
			this.dgvParts.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.dgvParts.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvParts.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Column1,
			this.colPn,
			this.colSn,
			this.colCOM});
			this.dgvParts.Location = new System.Drawing.Point(38, 52);
			this.dgvParts.MultiSelect = false;
			this.dgvParts.Name = "dgvParts";
			this.dgvParts.ReadOnly = true;
			this.dgvParts.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dgvParts.Size = new System.Drawing.Size(383, 190);
			this.dgvParts.TabIndex = 1;
			this.dgvParts.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvParts_CellMouseClick);
			this.dgvParts.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvParts_CellMouseDoubleClick);
			// 
			// Column1
			// 
			this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.Column1.HeaderText = "Description";
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			this.Column1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			// 
			// colPn
			// 
			this.colPn.HeaderText = "PN";
			this.colPn.Name = "colPn";
			this.colPn.ReadOnly = true;
			this.colPn.Width = 47;
			// 
			// colSn
			// 
			this.colSn.HeaderText = "SN";
			this.colSn.Name = "colSn";
			this.colSn.ReadOnly = true;
			this.colSn.Width = 47;
			// 
			// colCOM
			// 
			this.colCOM.HeaderText = "COM Port";
			this.colCOM.Name = "colCOM";
			this.colCOM.ReadOnly = true;
			this.colCOM.Width = 78;
			// 
			// led
			// 
			this.led.BackColor = System.Drawing.Color.Transparent;
			this.led.Location = new System.Drawing.Point(38, 26);
			this.led.Name = "led";
			this.led.Size = new System.Drawing.Size(21, 20);
			this.led.TabIndex = 2;
			// 
			// txtStatus
			// 
			this.txtStatus.AutoSize = true;
			this.txtStatus.BackColor = System.Drawing.Color.Transparent;
			this.txtStatus.Location = new System.Drawing.Point(85, 28);
			this.txtStatus.Name = "txtStatus";
			this.txtStatus.Size = new System.Drawing.Size(0, 13);
			this.txtStatus.TabIndex = 3;
			// 
			// buConnect
			// 
			this.buConnect.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buConnect.Enabled = false;
			this.buConnect.Location = new System.Drawing.Point(38, 249);
			this.buConnect.Name = "buConnect";
			this.buConnect.Size = new System.Drawing.Size(114, 23);
			this.buConnect.TabIndex = 4;
			this.buConnect.Text = "Connect";
			this.buConnect.UseVisualStyleBackColor = true;
			this.buConnect.Click += new System.EventHandler(this.buConnect_Click);
			// 
			// buRefresh
			// 
			this.buRefresh.Location = new System.Drawing.Point(172, 249);
			this.buRefresh.Name = "buRefresh";
			this.buRefresh.Size = new System.Drawing.Size(114, 23);
			this.buRefresh.TabIndex = 5;
			this.buRefresh.Text = "Refresh";
			this.buRefresh.UseVisualStyleBackColor = true;
			this.buRefresh.Click += new System.EventHandler(this.buRefresh_Click);
			// 
			// buCancel
			// 
			this.buCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buCancel.Location = new System.Drawing.Point(307, 249);
			this.buCancel.Name = "buCancel";
			this.buCancel.Size = new System.Drawing.Size(114, 23);
			this.buCancel.TabIndex = 6;
			this.buCancel.Text = "Cancel";
			this.buCancel.UseVisualStyleBackColor = true;
			// 
			// ConnectForm
			// 
			this.AcceptButton = this.buConnect;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.CancelButton = this.buCancel;
			this.ClientSize = new System.Drawing.Size(454, 350);
			this.Controls.Add(this.buCancel);
			this.Controls.Add(this.buRefresh);
			this.Controls.Add(this.buConnect);
			this.Controls.Add(this.txtStatus);
			this.Controls.Add(this.led);
			this.Controls.Add(this.dgvParts);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConnectForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Connect to MSD";
			// Shown, not Load: Mono raises Load before the form has noted its thread, and until then the
			// Invoke of the threads started here runs on those threads, not on this form's.
			this.Shown += new System.EventHandler(this.ConnectForm_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConnectForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dgvParts)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}

	/// <summary>
	/// Class to hold product information.
	/// </summary>
	public class Product
	{
		/// <summary>
		/// Holds one grid row's values; SourceAddress has no setter, so it stays as passed to the
		/// constructor.
		/// </summary>
		private string	pn;
		private string	sn;
		private string	com;
		private string	desc;
		private bool	mffone;
		private string	source_addr;

		/// <summary>
		/// Constructor
		/// </summary>
		public Product(string p, string s, string c, string d, bool mff, string sa)
		{
			pn = p;
			sn = s;
			com = c;
			desc = d;
			mffone = mff;
			source_addr = sa;
		}

		/// <summary>
		/// Part number
		/// </summary>
		public string PartNumber
		{
			get { return pn; }
			set { pn = value; }
		}

		/// <summary>
		/// Serial number
		/// </summary>
		public string SerialNumber
		{
			get { return sn; }
			set { sn = value; }
		}

		/// <summary>
		/// COM port
		/// </summary>
		public string ComPort
		{
			get { return com; }
			set { com = value; }
		}
		/// <summary>
		/// Part description
		/// </summary>
		public string Description
		{
			get { return desc; }
			set { desc = value; }
		}
		/// <summary>
		/// Flag indicating if the part uses the MFF-1 protocol
		/// </summary>
		public bool MffOne
		{
			get { return mffone; }
			set { mffone = value; }
		}
		/// <summary>
		/// Hexadecimal ID of the part
		/// </summary>
		public string SourceAddress
		{
			get { return source_addr; }
		}
	}
}
