/*
 * Flashes an upgrade image into a device over a serial port. Showing the form stops other port
 * users, opens the port and starts UpgradeThread. That thread reboots the device into its
 * bootloader, matches part numbers, validates every data line, writes the lines one by one and
 * sends an application checksum. The worker reaches GUI state only through delegates passed to
 * Invoke. Failures go to Error, which sets UpgradeError and closes the port and the form.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;

namespace FenriFen
{
	public partial class ProdUpgradeForm : Form
	{
		/// <summary>
		/// When this is left null, it is filled from the file named in txtFileName; a caller may
		/// preset it to skip that read.
		/// </summary>
		public byte[] web_data;
		
		public ProdUpgradeForm()
		{
			InitializeComponent();
			
			txtStatus.Text = "";
			oMffOne = new cMffOne();
			
			web_data = null;
			
			// These are built once so the worker can pass them to Invoke and have GUI updates run
			// on the form's thread.
			statuscb = 	new SetStatusCallback(SetStatus);
			progresscb = new SetProgressCallback(SetProgress);
			errorcb = new ErrorCallback(Error);
			infocb = new InfoCallback(Info);
			closecb = new CloseCallback(CloseForm);
		}
		

		public string FileName
		{
			set{this.txtFileName.Text = value;}
		}
		
		public string PortName
		{
			set{this.sp.PortName = value;}
		}
		
		public bool UpgradeError
		{
			get{return this.upgrade_error;}
		}
		
		public bool MffOneActive
		{
			set{this.mff_one_active = value;}
		}
		
		private string source_addr = "";
		public string SourceAddress
		{
			set{this.source_addr = value;}
		}		
	
		private delegate void SetStatusCallback(string status);
		private delegate void SetProgressCallback(int min, int max, int val);
		private delegate void ErrorCallback(string error);
		private delegate void InfoCallback(string info);
		private delegate void CloseCallback();
		
		bool upgrade_error;
		bool mff_one_active;
		cMffOne oMffOne;
		
		SetStatusCallback statuscb = null;
		SetProgressCallback progresscb = null;
		ErrorCallback errorcb = null;
		InfoCallback infocb = null;
		CloseCallback closecb = null;

		Thread upgrade_thread;
		
		/// <summary>
		/// Both kills come first so that no connect thread or earlier upgrade thread still uses the
		/// port when it is opened.
		/// </summary>
		void ProdUpgradeForm_Load(object sender, EventArgs e)
		{
			bool dump_flag = false;
			Form1.sure_kill(ref ConnectForm.connect_logic_thread, ref ConnectForm.abort_connect_logic_thread_flag);
			Form1.sure_kill(ref upgrade_thread, ref dump_flag);
			
			try
			{
				if (!this.sp.IsOpen) this.sp.Open();
				// A port that is still closed after Open becomes an exception, which is reported
				// through Error.
				if (!this.sp.IsOpen) throw new IOException("Cannot Open " + this.sp.PortName);
				
				upgrade_thread = new Thread(UpgradeThread);
				upgrade_thread.Priority = ThreadPriority.Highest;
				upgrade_thread.Start();
				while (!upgrade_thread.IsAlive) Thread.Sleep(100);
			}
			catch (System.Exception ex){this.Error(ex.Message);};
		}
		#region Gui methods

		private void SetStatus(string status)
		{
			this.txtStatus.Text = status;
		}

		private void SetProgress(int min, int max, int val)
		{
			this.progress.Minimum = min;
			this.progress.Maximum = max;
			this.progress.Value = val;
		}
		
		void Error(string error)
		{
			upgrade_error = true;
			MessageBox.Show(error, "Product Upgrade", MessageBoxButtons.OK, MessageBoxIcon.Error);
			sp.Close();
			Thread.Sleep(100);
			this.Close();
		}
		
		void Info(string info)
		{
			MessageBox.Show(info, "Product Upgrade", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}
		
		void CloseForm()
		{
			this.Close();
		}

		#endregion Gui methods
		
		#region Bootloader communication methods
		/// <summary>
		/// Error paths return without closecb because Error has already closed the form; the normal
		/// and catch paths both end with closecb.
		/// </summary>
		private void UpgradeThread()
		{
			string RcvBuff = "";
			string CmdBuff;
			
			uint Start_Address = 0;
			uint End_Address = 0;

			SetStatusCallback myCallback = this.statuscb; 
			object[] progress_args;
			object[] status_args = new object[1];
			
			myCallback = this.statuscb; 
			status_args[0] = "Rebooting";
			this.Invoke(myCallback, status_args);

			int i; //lets reboot into bootloader
			// Ten tries, each waiting up to one second for a reply. A reply containing BOOT, or
			// one whose characters 5 and 6 are 03, counts as success.
			for (i = 0; i < 10; i++)
			{
				sp.DiscardInBuffer();
				sp.DiscardOutBuffer();
				this.SendMsg("0101;0;03;00", sp);
				Thread.Sleep(100);
				this.SendMsg("0301;0;03;00", sp);
				sp.ReadTimeout = 1000;
				RcvBuff = this.ReadMsg(sp);
				if (RcvBuff.Contains("BOOT") || 
					(RcvBuff.Length > 7 && RcvBuff.Substring(5, 2) == "03")) break;
				if (i >= 9)
				{
					this.Invoke(errorcb, "Cannot Enter Bootloader");
					return;
				}
			}
			
			Thread.Sleep(50);
			
			bool read_sn = false;
			// Five polls. Replies still carrying BOOT are retried, and only a reply whose text
			// after the first five characters starts with 0303 is accepted.
			for (i = 0; i < 5; i++)
			{
				sp.DiscardInBuffer();
				this.SendMsg("0301;0;03;00", sp);
				sp.ReadTimeout = 200;
				RcvBuff = this.ReadMsg(sp);
				if (RcvBuff.StartsWith("HF9"))
				{
					try
					{
						CmdBuff = RcvBuff.Substring(5);
						if (RcvBuff.Contains("BOOT"))
						{
							sp.DiscardInBuffer(); //try again
							continue;
						}

						if (CmdBuff.StartsWith("0303"))
						{
							read_sn = true;
							break;			
						}
					}
					catch (System.Exception exc)
					{
						this.Invoke(new ErrorCallback(Form1.ShowCatchMsg), "Msg027.  " + exc.Message);
						continue;
					}
				}
			};
			
			if (read_sn == false)
			{
				this.Invoke(errorcb, "Cannot Read S/N From Bootloader");
				return;
			}
			
			string[] FwReplyParam = RcvBuff.Split(';');
			// The first comma-separated item of the reply's third field is the part number, which
			// is compared with the value in the image's key=value header line.
			string[] BootReplyParam = FwReplyParam[2].Split(',');

			int file_line = 0;
			System.Collections.Generic.List<string> data_list = new System.Collections.Generic.List<string>();
			
			try
			{
				if (web_data == null)//store web_data in a member to potentially save multiple fetches
				{
					using (FileStream fs = File.Open(this.txtFileName.Text, FileMode.Open, FileAccess.Read))
					{
						this.web_data = new byte[fs.Length];
						
						fs.Read(this.web_data, 0, (int)fs.Length);
					}
				}
				
				using (MemoryStream ms = new MemoryStream(this.web_data))
            	using (StreamReader sr = new StreamReader(ms))
				{
					//get part_number for web_data
					
				    string line = sr.ReadLine();
				    string[] FileParam = line.Split('=');
				    
				    if (FileParam[1] != BootReplyParam[0])
				    {
						this.Invoke(errorcb, "Part Number Mismatch " + FileParam[1] + " " + BootReplyParam[0]);
				    	return;
				    }
				    
					sp.DiscardInBuffer();
					this.SendMsg("0301;0;05;", sp);
					RcvBuff = this.ReadMsg(sp);
					// A short or empty reply leaves CmdBuff empty, so no address range is taken
					// and the bounds check below is skipped.
					if (RcvBuff.Length >= 5)
						CmdBuff = RcvBuff.Substring(5);
					else
						CmdBuff = "";
					
					bool app_address_get = false;
					if (CmdBuff.StartsWith("0306"))
					{
						string[] AddrReplyParam = RcvBuff.Split(new char[] {';', ','});
						Start_Address = Form1.ConvertToUInt32(AddrReplyParam[1], 16);
						End_Address = Form1.ConvertToUInt32(AddrReplyParam[2], 16);
						app_address_get = true;
					};
					
					while (!sr.EndOfStream)
					{
						line = sr.ReadLine();

						if (line.StartsWith("T:"))
						{

							if (app_address_get)
							{ //check the hex bounds before applying
								string AddrHex = "";
								// The address is read from the eight hex digits after T: and must
								// satisfy Start <= address and address + 16 < End. With End at
								// 0x2000, an address of 0x1FF0 already fails.
								for (int j = 0; j < 8; j++)
								{
									AddrHex += line[j + 2];
								}
								
								uint app_address = Form1.ConvertToUInt32(AddrHex, 16);
								if (app_address < Start_Address || app_address + 16 >= End_Address)
								{
									this.Invoke(errorcb, "Invalid Application Address: " + app_address.ToString("X8"));
									return;
								}
							}
                                
							Byte sum = 0;
                                
							int char_idx = 2;
							// The 21 byte pairs starting at character 2 must sum to 0 mod 256; for
							// example, 0x10 plus 0xF0 passes. Lines shorter than 44 characters
							// throw and end in the outer catch.
							for (int byte_idx = 0; byte_idx < 21; byte_idx++)
							{
                                    
								string HexByte = "";
								HexByte += line[char_idx];
								HexByte += line[char_idx + 1];
                                    
								Byte b = Form1.ConvertToByte(HexByte, 16);
								sum = (Byte)((sum + b) & 0xff);
                                    
								char_idx += 2;
							}
                                
							if (sum != 0)
							{
								// The reported number counts the header line and is 1-based among
								// the accepted data lines.
								this.Invoke(errorcb, "Invalid Checksum, Line: " + (file_line + 2).ToString());
								return;
							}
                                
							data_list.Add(line);
							file_line++;
						}
					}
				}
				
				myCallback = this.statuscb;
				
				status_args[0] = "Writing";
				this.Invoke(myCallback, status_args);
		
				sp.ReadTimeout = 10000;
		
				int retry_cnt = 0;
				
				string data_ln = "";
				
				for (int j = 0; j < file_line; j++)
				{
					progress_args = new object[3];
					progress_args[0] = 0;
					progress_args[1] = file_line;
					progress_args[2] = j;
					
					this.Invoke(progresscb, progress_args);

					sp.DiscardInBuffer();
					// Replaces the T: prefix with 0302; before the line is sent.
					data_ln = "0302;" + data_list[j].Remove(0, 2);
					SendMsg(data_ln, sp);

					Thread.Sleep(2);

					RcvBuff = this.ReadMsg(sp);
					// An empty reply resends the same line through j--, and six empty replies in a
					// row abort. The first reply may take up to ten seconds; after any reply the
					// limit is one second.
					if (RcvBuff.Length == 0)
					{
						retry_cnt++;
						if (retry_cnt > 5)
						{
							string msg = "Error During Write. To retry,\n";
							msg += "Turn power off, disconnect and reconnect device from PC.\n";
							msg += "Some units may have to be sent to IXMETOR to enable upgrades.\n";
							msg += "Call IXMETOR customer service at 888 555-0100.";
							this.Invoke(errorcb, msg);
							return;
						}
						j--;  //repeat this one
					}
					else
					{
						retry_cnt = 0;
						sp.ReadTimeout = 1000;
					}
				}

				myCallback = this.statuscb;

				status_args[0] = "Updating Checksum";
				this.Invoke(myCallback, status_args);

				sp.DiscardInBuffer();
				this.SendMsg("0301;0;02;00", sp);
				sp.ReadTimeout = 2000;
				// Reads again while the device answers W; an empty read means a timeout or a
				// failure.
				do
				{
					RcvBuff = this.ReadMsg(sp);
				}while(RcvBuff == "W");
				
				if (RcvBuff == "")
				{
					this.Invoke(errorcb, "Error During Checksum");
					return;
				}
				CmdBuff = RcvBuff;
				FwReplyParam = CmdBuff.Split(';');

				// WrAppCkSum turns the checksum reply into the write command, which is sent before
				// the final request.
				this.SendMsg(this.WrAppCkSum(RcvBuff), sp);
				Thread.Sleep(100);

				this.SendMsg("0301;0;01;00", sp);

				Thread.Sleep(100);
				
				this.Invoke(infocb, "Upgrade Complete, Checksum=" + FwReplyParam[1]);
			}
			catch (System.Exception exc)
			{
				// Exceptions from short replies or malformed lines land here. The finally block
				// closes the port, and closecb then closes the form.
				upgrade_error = true;
				this.Invoke(new ErrorCallback(Form1.ShowCatchMsg), "Msg026.  " + exc.Message);
			}
			finally
			{
				sp.Close();
				Thread.Sleep(100);
			}
			this.Invoke(closecb);
		}

		public void sure_kill_thread()
		{
			bool dump_flag = false;
			Form1.sure_kill(ref upgrade_thread, ref dump_flag);
		}
		
		#endregion Bootloader communication methods

		/// <summary>
		/// Sends field 1 of the checksum reply, padded with spaces to 16 characters, as hex bytes.
		/// These are followed by the negated byte sum mod 256, so that all the bytes total 0 mod
		/// 256. For A plus 15 spaces, the sum is 0x221 and DF is appended.
		/// </summary>
		private string WrAppCkSum(string RcvBuff)
		{
			string CmdBuff;
			string[] CkSumReplyParam;
			string RcvStr;

			Int64 sum;

			int Min_Address = 0;
			int Max_Address = 0;
			
			int char_idx;
			Byte RcvData;

			sum = 0;

			// Both addresses are zero, so these terms add nothing and the command carries
			// 00000000.
			sum += Min_Address / 256; //stepdown for accumulation exceed 256
			sum += Min_Address % 256;
			sum += Max_Address / 256;
			sum += Max_Address % 256;

			CkSumReplyParam = RcvBuff.Split(';');
			RcvStr = CkSumReplyParam[1] + "                ".Substring(0, 16);
			CmdBuff = "0304;0;" + Min_Address.ToString("X4") + Max_Address.ToString("X4");

			for (char_idx = 0; char_idx < 16; char_idx++)
			{
				RcvData = (Byte) RcvStr[char_idx];
				CmdBuff += RcvData.ToString("X2");
				sum += RcvData;
			}

			sum = -sum;

			sum &= 0xff;

			CmdBuff += sum.ToString("X2");
			
			return CmdBuff;
		}

		/// <summary>
		/// Frames each message as HF9, then SourceAddress, then the body. With mff_one_active set,
		/// the frame is converted and written without a line ending. A write failure waits two
		/// seconds and returns false.
		/// </summary>
		private bool SendMsg(String msg, MySerialPort sp)
		{
			msg = "HF9" + this.source_addr + msg;
			bool success = true;
			
			try
			{
				if (this.mff_one_active)
				{
					msg = oMffOne.MffTwoToMffOne(msg);
					sp.Write(msg);
				}
				else
				{
					sp.WriteLine(msg);
				}
			}
			catch
			{
				Thread.Sleep(2000);
				success = false;
			}
			return success;
		}

		/// <summary>
		/// Returns an empty string on a timeout or any other failure, meaning no reply. With
		/// mff_one_active set, a leading NUL is dropped first; an empty line throws at that check
		/// and also yields an empty string.
		/// </summary>
		public string ReadMsg(MySerialPort sp)
		{
			string RcvBuff;
			try
			{
				RcvBuff = sp.ReadLine();
				if (this.mff_one_active)
				{
					if (RcvBuff[0] == 0) //shift out one uninitialized first char
						RcvBuff = RcvBuff.Substring(1);
					RcvBuff = oMffOne.MffReply(RcvBuff);
				}
			}
			catch (System.TimeoutException)
			{
				RcvBuff = "";
			}
			catch (System.Exception)
			{
				RcvBuff = "";
			}
			return RcvBuff;
		}
	}
}
