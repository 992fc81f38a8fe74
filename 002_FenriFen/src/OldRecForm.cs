/*
 * Loads a channel list from a .cinfo file next to a .idat data file of hex words, shows it in a
 * grid for editing, and turns the data into a gnuplot plot. LoadChannels fills the grid, sample
 * period, Y limits and notes, and SaveCInfoFile writes them back in the same order after each grid
 * edit or Auto Set. plot_Click reads the data twice: LookForTriggerEvent finds the trigger time,
 * then DecodeDAQData writes one text row per sample. CreateCmdFile then writes a gnuplot script
 * and wgnuplot.exe is started. Both passes share the timing fields below, which are reset before
 * each pass so their times line up, and both need sample_period from LoadChannels.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

using FenriFen;

namespace FenriFen
{
    public partial class OldRecForm : Form
    {
        /// <summary>
        /// Set by DecodeDAQData when the 0xffff trigger word is decoded; CreateCmdFile draws the
        /// trigger line only when this is true.
        /// </summary>
        bool trigger_element_found = false;
        float trigger_ts = 0;

        /// <summary>
        /// Running sample time in raw ticks; it grows by sample_period each time the first analog
        /// channel comes round again.
        /// </summary>
        long rec_ts = 0;
        int ts_adder = 0;

        /// <summary>
        /// Raw ticks between analog sampling rounds, read from the .cinfo file; 0 until a file has
        /// been loaded.
        /// </summary>
        uint sample_period;
        /// <summary>
        /// First analog channel seen in a pass, which marks the start of each sampling round;
        /// 0xffff means none seen yet, since real channels are only 0..31.
        /// </summary>
        uint first_ch = 0xffff;

        /// <summary>
        /// Time, tick and round values of the last digital sample written, kept only by
        /// DecodeDAQData.
        /// </summary>
        float last_ts = 0;
        int last_ts_adder = 0;
        long last_rec_ts = 0;
        /// <summary>
        /// Trigger time found by the first pass; the second pass subtracts it so the trigger falls
        /// at x = 0. It stays 0 if no trigger word exists.
        /// </summary>
        float x_offset = 0;

        /// <summary>
        /// Set by grid edits and Auto Set; cleared on Load and read through IsDirty.
        /// </summary>
        bool dirty = false;

        /// <summary>
        /// Sample time in seconds is analog_ts_offset plus digital_ts_offset: the first counts
        /// whole sampling rounds, the second the tick word received within the current round.
        /// </summary>
        double analog_ts_offset = 0;
        double digital_ts_offset = 0;

        /// <summary>
        /// Starting folder for the Browse dialog, taken from the last loaded file.
        /// </summary>
        string path;

        public OldRecForm()
        {
            InitializeComponent();
        }

        public void LoadChannels(string fn)
        {
            // The .cinfo path is made by replacing ".idat" in this text, so the text box has to
            // hold the full data file path.
            data_file.Text = fn;
            path = Path.GetDirectoryName(fn);

            string pathname = data_file.Text;
            pathname = pathname.Replace(".idat", ".cinfo");

            try
            {
                using (System.IO.StreamReader sr = System.IO.File.OpenText(pathname))
                {
                    // Layout: a count line, then count lines of
                    // "number;name;enabled;scale;offset;locked", then sample period, YMin, YMax
                    // and one notes line.
                    int count = Form1.ConvertToInt16(sr.ReadLine());

                    channels.Rows.Clear();
                    for (int i = 0; i < count; i++)
                    {
                        string sdata = sr.ReadLine();

                        string[] items = sdata.Split(';');

                        DataGridViewRow dgvr = new DataGridViewRow();

                        // CreateCells gives the row one cell per grid column, so the indexes 0..6
                        // below follow the column order Column5, Column1, Column4, Column2,
                        // Column3, Column6, Locked.
                        dgvr.CreateCells(channels);

                        // A short line stops at the first missing item, so the cells after it keep
                        // no value.
                        try
                        {
                            dgvr.Cells[0].Value = items[0];
                            dgvr.Cells[1].Value = items[1];
                            dgvr.Cells[2].Value = Form1.ConvertToBoolean(items[2]);
                            dgvr.Cells[3].Value = items[3];
                            dgvr.Cells[4].Value = items[4];
                            // Has Data is not stored in the file; it is rebuilt from the Enabled
                            // item on each load.
                            dgvr.Cells[5].Value = Form1.ConvertToBoolean(items[2]);        // set Has Data to ... Enabled?  until proven false
                            dgvr.Cells[6].Value = Form1.ConvertToBoolean(items[5]);
                        }
                        catch
                        {
                            // Catch this early on so that if the data file has channel descriptions with different lengths it doesn't break here.
                        }

                        // Set appropriate background color, for last column
                        DataGridViewCellStyle dgvcs = new DataGridViewCellStyle();
                        // The length test keeps a line with fewer than three items from throwing
                        // here; such a row gets the pink style.
                        if (items.Length > 2 && Form1.ConvertToBoolean(items[2]))
                        {
                            dgvcs.BackColor = Color.LightGreen;
                        }
                        else
                        {
                            dgvcs.BackColor = Color.DeepPink;
                        }
                        dgvr.Cells[5].Style = dgvcs;

                        dgvcs = new DataGridViewCellStyle();
                        // The Locked colours are the reverse of Has Data: a locked row shows pink,
                        // an unlocked one green.
                        if (Form1.ConvertToBoolean(dgvr.Cells[6].Value))
                        {
                            dgvcs.BackColor = Color.DeepPink;
                        }
                        else
                        {
                            dgvcs.BackColor = Color.LightGreen;
                        }
                        dgvr.Cells[6].Style = dgvcs;

                        channels.Rows.Add(dgvr);
                    }

                    // These four reads follow the channel lines in the order SaveCInfoFile writes
                    // them.
                    this.sample_period = Form1.ConvertToUInt16(sr.ReadLine());
                    this.ymin.Value = Form1.ConvertToDecimal(sr.ReadLine());
                    this.ymax.Value = Form1.ConvertToDecimal(sr.ReadLine());
                    this.txtNotes.Text = sr.ReadLine();
                }
            }
            catch (Exception ex)
            {
                // Any read or parse failure ends the load at that point, leaving rows already
                // added and earlier values in place.
                Form1.ShowCatchMsg("Msg019.  " + ex.Message);
            }

            channels.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        private void browse_Click(object sender, EventArgs e)
        {
            openFileDialog.InitialDirectory = path;

            // On OK both the remembered folder and the grid switch to the chosen file; on Cancel
            // nothing changes.
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                path = Path.GetDirectoryName(openFileDialog.FileName);

                LoadChannels(openFileDialog.FileName);
            }
        }

        private void plot_Click(object sender, EventArgs e)
        {
            // Look for trigger
            this.trigger_element_found = false;
            // All timing state is reset so that a second press of Plot starts from the same state
            // as the first.
            this.trigger_ts = 0;

            this.rec_ts = 0;
            this.ts_adder = 0;

            this.first_ch = 0xffff;

            this.last_ts = 0;
            this.last_ts_adder = 0;
            this.last_rec_ts = 0;

            try
            {
                using (StreamReader sr = File.OpenText(this.data_file.Text))
                {
                    // First get x_offset (time of e.g. 1st sample, 2nd, etc..)
                    this.x_offset = 0;

                    this.first_ch = 0xffff;

                    this.rec_ts = 0;
                    this.ts_adder = 0;

                    analog_ts_offset = 0;
                    digital_ts_offset = 0;

                    // First pass: walk the words only until the trigger, which sets x_offset; the
                    // timing fields are reset again before the second pass so both compute the
                    // same times.
                    while (!sr.EndOfStream)
                    {
                        if (LookForTriggerEvent(sr.ReadLine()))
                        {
                            break;
                        }
                    }
                }

                // This local path hides the form's path field; the plot file always goes to an
                // MsdView folder under the user's Personal folder and is recreated on every plot.
                string path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "MsdView", "plot.dat");
                FileStream mystream = null;
                StreamWriter sw = null;
                using (StreamReader sr = System.IO.File.OpenText(this.data_file.Text))
                {
                    mystream = File.Create(path);

                    using (sw = new StreamWriter(mystream))
                    {
                        this.first_ch = 0xffff;

                        this.rec_ts = 0;
                        this.ts_adder = 0;

                        analog_ts_offset = 0;
                        digital_ts_offset = 0;

                        // Second pass: every word of the file is decoded and its rows are written
                        // to plot.dat.
                        while (!sr.EndOfStream)
                        {
                            DecodeDAQData(sr.ReadLine(), sw);
                        }
                    }
                }

                // The script sits beside the data file, as plot.cmd.
                string cmdpath = path.Replace(".dat", ".cmd");

                using (StreamWriter swcmd = new StreamWriter(cmdpath))
                {
                    CreateCmdFile(swcmd, path);
                }

                Process proc = new Process();

                proc.StartInfo.FileName = "wgnuplot.exe";
                // gnuplot runs the script and then, because of the trailing "-", keeps reading
                // commands interactively so the window stays open.
                proc.StartInfo.Arguments = "\"" + cmdpath + "\" - ";
                proc.Start();
            }
            catch (Exception ex)
            {
                Form1.ShowCatchMsg("Msg020.  " + ex.Message);
            }
        }

        private void CreateCmdFile(StreamWriter sw, string fn)
        {
            try
            {
                // Data rows separate fields with spaces and quote each value, so an empty "" field
                // leaves that column blank for the row.
                sw.WriteLine("set key outside above box title 'Legend'\n");
                sw.WriteLine("set datafile separator \" \"");

                string str = "set yrange[" + ymin.Value.ToString() + ":" + ymax.Value.ToString() + "]";

                sw.WriteLine(str);

                str = "plot ";

                bool first_entry_done = false;
                // Create graphs
                for (int i = 0; i < channels.Rows.Count; i++)
                {
                    if (Form1.ConvertToBoolean(channels.Rows[i].Cells[2].Value))  // Enable
                    {
                        if (first_entry_done)
                        {
                            str += ", ";
                        }
                        else
                        {
                            first_entry_done = true;
                        }

                        int chnum = Form1.ConvertToInt16(channels.Rows[i].Cells[0].Value);

                        // Column 1 of plot.dat is time, and DecodeDAQData puts channel n's value
                        // after n empty fields, so it lands in column n + 2; channel 19 is read
                        // with "using 1:21".
                        str += "'" + fn + "' using 1:" + Convert.ToString(chnum + 2) + " title '" + channels.Rows[i].Cells[1].Value + "' ";

                        // Channels below 16 are drawn as steps and the rest as lines.
                        if (chnum < 16)
                        {
                            // Digital
                            str += "with steps ";
                        }
                        else
                        {
                            // Analog
                            str += "with lines ";
                        }
                    }
                }

                sw.WriteLine(str);

                if (trigger_element_found)
                {
                    // In parametric mode x = const and y = t, with t running over the Y range, so
                    // this draws a vertical black line at x = 0, where the trigger was moved by
                    // x_offset.
                    sw.WriteLine("set parametric");
                    sw.WriteLine("const=0.0");

                    // Add parametric line defining where trigger happened
                    str = "set trange [" + ymin.Value.ToString() + ":" + ymax.Value.ToString() + "]";

                    sw.WriteLine(str);
                    sw.WriteLine("replot const,t title 'Trigger' lc rgb \"black\"");
                }

                // Keep xrange at same scale when plotting multiple graphs
                sw.WriteLine("bind \"Right\" \"set xrange [GPVAL_X_MIN+(GPVAL_X_MAX-GPVAL_X_MIN)*0.01:GPVAL_X_MAX+(GPVAL_X_MAX-GPVAL_X_MIN)*0.01]; replot\"");
                sw.WriteLine("bind \"ctrl-Right\" \"set xrange [GPVAL_X_MIN+(GPVAL_X_MAX-GPVAL_X_MIN)*0.1:GPVAL_X_MAX+(GPVAL_X_MAX-GPVAL_X_MIN)*0.1]; replot\"");

                sw.WriteLine("bind \"Left\" \"set xrange [GPVAL_X_MIN-(GPVAL_X_MAX-GPVAL_X_MIN)*0.01:GPVAL_X_MAX-(GPVAL_X_MAX-GPVAL_X_MIN)*0.01]; replot\"");
                sw.WriteLine("bind \"ctrl-Left\" \"set xrange [GPVAL_X_MIN-(GPVAL_X_MAX-GPVAL_X_MIN)*0.1:GPVAL_X_MAX-(GPVAL_X_MAX-GPVAL_X_MIN)*0.1]; replot\"");

                sw.WriteLine("bind \"Up\" \"set yrange [GPVAL_Y_MIN+(GPVAL_Y_MAX-GPVAL_Y_MIN)*0.01:GPVAL_Y_MAX+(GPVAL_Y_MAX-GPVAL_Y_MIN)*0.01]; replot\"");
                sw.WriteLine("bind \"ctrl-Up\" \"set yrange [GPVAL_Y_MIN+(GPVAL_Y_MAX-GPVAL_Y_MIN)*0.1:GPVAL_Y_MAX+(GPVAL_Y_MAX-GPVAL_Y_MIN)*0.1]; replot\"");

                sw.WriteLine("bind \"Down\" \"set yrange [GPVAL_Y_MIN-(GPVAL_Y_MAX-GPVAL_Y_MIN)*0.01:GPVAL_Y_MAX-(GPVAL_Y_MAX-GPVAL_Y_MIN)*0.01]; replot\"");
                sw.WriteLine("bind \"ctrl-Down\" \"set yrange [GPVAL_Y_MIN-(GPVAL_Y_MAX-GPVAL_Y_MIN)*0.1:GPVAL_Y_MAX-(GPVAL_Y_MAX-GPVAL_Y_MIN)*0.1]; replot\"");
            }
            catch (Exception ex)
            {
                Form1.ShowCatchMsg("Msg015.  " + ex.Message);
            }
        }

        /// <summary>
        /// Word layout: 0xffff is the trigger; bit 15 clear is an analog sample; bit 15 and bit 14
        /// set is a tick count; bit 15 set with bit 14 clear holds 14 digital bits. The trigger
        /// test must come first, because 0xffff would otherwise match the tick case.
        /// </summary>
        private void DecodeDAQData(string sdata, StreamWriter sw)
        {
            try
            {
                // Convert from string to ushort.
                ushort data = Form1.ConvertToUInt16(sdata, 16);

                if (data == 0xffff)
                {
                    this.trigger_element_found = true;
                    this.trigger_ts = (float)(analog_ts_offset + digital_ts_offset);
                }
                else if ((data & 0x8000) == 0)     // Analog
                {
                    // Channel is bits 10..14 and value the low 10 bits; 0x4C05 gives channel 19,
                    // value 5.
                    UInt32 ch = (uint)((data >> 10) & 0x1f);

                    if (this.first_ch == 0xffff)
                    {
                        this.first_ch = ch;
                        // The first analog word starts round one at one sample period, so with
                        // sample_period 50 its time is 50 / 100000 = 0.0005 s.
                        this.rec_ts = this.sample_period;     // to make it start after the trigger

                        this.ts_adder = 0;

                        analog_ts_offset = (double)this.sample_period / 100000;
                        digital_ts_offset = 0;
                    }
                    else if (this.first_ch == ch)
                    {
                        // Each return of the first channel starts a new round: time moves on one
                        // period and the tick part is cleared, so later channels in the round
                        // share that time.
                        this.rec_ts += this.sample_period;

                        this.ts_adder = 0;

                        analog_ts_offset += (double)this.sample_period / 100000;
                        digital_ts_offset = 0;
                    }

                    // The result is the raw 10-bit value, 0..1023.
                    Int16 idata = (Int16)(data & 0x3ff);
                    int tmpint = idata * 64;
                    idata = (Int16)(tmpint / 64);

                    string tmp = Convert.ToString((analog_ts_offset + digital_ts_offset) - this.x_offset) + ' ';

                    // Channel n gets n empty fields before its value so it falls into column n + 2
                    // of the plot file.
                    for (int i = 0; i < ch; i++)
                    {
                        tmp += "\"\" ";
                    }

                    // find scale info
                    bool ch_found = false;
                    int ch_idx = 0;
                    // The grid row is matched by channel number, not position; a channel with no
                    // row writes nothing.
                    for (int i = 0; i < this.channels.Rows.Count; i++)
                    {
                        int ch_check = Form1.ConvertToInt16(channels.Rows[i].Cells[0].Value);
                        if (ch_check == ch)
                        {
                            ch_idx = i;
                            ch_found = true;
                            break;
                        }
                    }

                    if (ch_found)
                    {
                        double scale = Form1.ConvertToDouble(channels.Rows[ch_idx].Cells[3].Value);
                        double offset = Form1.ConvertToDouble(channels.Rows[ch_idx].Cells[4].Value);

                        double temp = idata * scale + offset;

                        tmp = tmp + '\"' + Convert.ToString(temp) + '\"';

                        sw.WriteLine(tmp);
                    }
                }
                else if ((data & 0x4000) != 0)      // Time ticks
                {
                    // The low 14 bits count ticks since the round started; 0x4010 adds 16 / 100000
                    // = 0.00016 s.
                    this.ts_adder = (data & 0x3fff);

                    this.digital_ts_offset = (data & 0x3fff) / 100000d;

                    // Counts above 0.06 s are moved back by 0.065536 s, 65536 ticks; 0x3000 gives
                    // 0.12288 - 0.065536 = 0.057344 s.
                    if (digital_ts_offset > 0.06)
                    {
                        digital_ts_offset -= 0.065536;
                    }
                }
                else              // Digital
                {
                    // Bit i of the word is digital channel i, so 0x8005 turns on channels 0 and 2.
                    Int16 idata = (Int16)(data & 0x3fff);

                    // We want to create the data as 14 long or so analog signals, but only with graphs where the 'Enable' == true.
                    for (int i = 0; i < 14; i++)
                    {
                        int j;
                        for (j = 0; j < channels.Rows.Count; j++)
                        {
                            int ch = Form1.ConvertToInt16(channels.Rows[j].Cells[0].Value);

                            if (ch == i)
                                break;
                        }

                        // Each of the 14 bits writes a row only if a grid row has that channel
                        // number and is enabled.
                        if (j < channels.Rows.Count && Form1.ConvertToBoolean(channels.Rows[j].Cells[2].Value))  // Enable
                        {
                            // Is it on?
                            UInt32 thisdata;
                            if ((idata & (1 << i)) == 0)
                            {
                                thisdata = 0;
                            }
                            else
                            {
                                thisdata = 1;
                            }

                            // Calculate this (analog) value of this timestamp

                            float timestamp = ((float)(analog_ts_offset + digital_ts_offset) - this.x_offset);
                            string sts = Convert.ToString(timestamp) + ' ';

                            last_ts = timestamp;
                            last_rec_ts = this.rec_ts;
                            last_ts_adder = this.ts_adder;

                            int chnum = Form1.ConvertToInt16(channels.Rows[j].Cells[0].Value);
                            for (int k = 0; k < chnum; k++)
                            {
                                sts += "\"\" ";
                            }

                            double scale = Form1.ConvertToDouble(channels.Rows[j].Cells[3].Value);
                            double ofs = Form1.ConvertToDouble(channels.Rows[j].Cells[4].Value);

                            // A bit of 0 plots at the offset and 1 at offset + scale, which lets
                            // Auto Set stack digital traces one above the other.
                            double temp = thisdata * scale + ofs;

                            sts = sts + '\"' + Convert.ToString(temp) + '\"';

                            sw.WriteLine(sts);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Form1.ShowCatchMsg("Msg016.  " + ex.Message);
            }
        }

        private void channels_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Every finished cell edit rewrites the whole .cinfo file at once.
            dirty = true;

            // Save channel file with new setting.
            SaveCInfoFile();

            // Check for new column state (locked)
            if (e.ColumnIndex == 6)
            {
                DataGridViewCellStyle dgvcs = new DataGridViewCellStyle();
                if (Form1.ConvertToBoolean(channels.Rows[e.RowIndex].Cells[6].Value))
                {
                    dgvcs.BackColor = Color.DeepPink;
                }
                else
                {
                    dgvcs.BackColor = Color.LightGreen;
                }
                channels.Rows[e.RowIndex].Cells[6].Style = dgvcs;
            }
        }

        private void SaveCInfoFile()
        {
            // Without ".idat" in the name Replace gives the same path back, and with no file
            // loaded both are empty, so either case returns without writing.
            string cinfo_path = data_file.Text.Replace(".idat", ".cinfo");

            // Never overwrite the data file itself
            if (cinfo_path == data_file.Text)
            {
                return;
            }

            try
            {
                using (StreamWriter sw = new StreamWriter(cinfo_path))
                {
                    sw.WriteLine(channels.Rows.Count.ToString());

                    foreach (DataGridViewRow dgvr in channels.Rows)
                    {
                        // Has Data, cell 5, is not saved; LoadChannels rebuilds it from Enabled.
                        // ToString on Enabled throws if that cell has no value, and the catch
                        // below reports it.
                        string s = dgvr.Cells[0].Value + ";" + dgvr.Cells[1].Value + ";" + dgvr.Cells[2].Value.ToString() + ";" + dgvr.Cells[3].Value + ";" + dgvr.Cells[4].Value + ";" + dgvr.Cells[6].Value;
                        sw.WriteLine(s);
                    }

                    sw.WriteLine(sample_period.ToString());
                    sw.WriteLine(ymin.Value.ToString());
                    sw.WriteLine(ymax.Value.ToString());
                    sw.WriteLine(txtNotes.Text);
                }
            }
            catch (Exception ex)
            {
                Form1.ShowCatchMsg("Msg017.  " + ex.Message);
            }
        }

        /// <summary>
        /// Uses the same word layout and timing as DecodeDAQData but writes nothing; it returns
        /// true at the trigger, after setting x_offset to the time reached so far.
        /// </summary>
        bool LookForTriggerEvent(string sdata)
        {
            bool ret = false;

            // Convert from string to ushort.
            ushort data = Form1.ConvertToUInt16(sdata, 16);

            if (data == 0xffff)
            {
                x_offset = (float)(analog_ts_offset + digital_ts_offset);

                ret = true;
            }
            else if ((data & 0x8000) == 0)       // Analog
            {
                UInt32 ch = (uint)((data >> 10) & 0x1f);

                if (this.first_ch == 0xffff)
                {
                    this.first_ch = ch;
                    this.rec_ts = this.sample_period;       // to make it start after the trigger

                    this.analog_ts_offset = (double)this.sample_period / 100000;
                    this.digital_ts_offset = 0;
                }
                else if (this.first_ch == ch)
                {
                    this.rec_ts += this.sample_period;

                    this.analog_ts_offset += (double)this.sample_period / 100000;
                    this.digital_ts_offset = 0;
                }
            }
            else if ((data & 0x4000) != 0)       // Time ticks
            {
                // Same tick handling as DecodeDAQData, so the trigger time matches the times that
                // pass writes.
                ts_adder = (data & 0x3fff);

                this.digital_ts_offset = (data & 0x3fff) / 100000d;      // 3fff max for 100khz on a 65.536ms type deal

                if (digital_ts_offset > 0.06)
                {
                    digital_ts_offset -= 0.065536;
                }
            }

            return ret;
        }

        private void OldRecForm_Load(object sender, EventArgs e)
        {
            this.dirty = false;

            this.channels.AutoResizeColumns();
        }

        public bool IsDirty()
        {
            return this.dirty;
        }

        public int GetChannelCount()
        {
            return this.channels.Rows.Count;
        }

        public channelinfo GetCInfo(int i)
        {
            // Arguments go in the order number, name, scale, offset, enabled, with scale and
            // offset narrowed to float.
            channelinfo info = new channelinfo(Form1.ConvertToUInt16(this.channels.Rows[i].Cells[0].Value), this.channels.Rows[i].Cells[1].Value.ToString(),
                (float)Form1.ConvertToDouble(channels.Rows[i].Cells[3].Value), (float)Form1.ConvertToDouble(channels.Rows[i].Cells[4].Value), Form1.ConvertToBoolean(this.channels.Rows[i].Cells[2].Value));

            return info;
        }

        /// <summary>
        /// Returns the first value at or above offset that no locked row uses as its offset,
        /// searching no higher than 1000; with locked offsets 0 and 1 and a start of 0 it returns
        /// 2.
        /// </summary>
        private UInt32 FindNextOffset(UInt32 offset)
        {
            while (offset < 1000)
            {
                bool found = false;
                // The scan starts over after each increment, so the order of the rows does not
                // matter.
                foreach (DataGridViewRow dgvr in this.channels.Rows)
                {
                    // Loop through the previously set channels to find if the offset has already been set.
                    if (Form1.ConvertToBoolean(dgvr.Cells[6].Value))    // locked?
                    {
                        if (Form1.ConvertToInt16(dgvr.Cells[4].Value) == offset)
                        {
                            // Yes, we've used this offset before
                            found = true;
                            offset++;
                            break;
                        }
                    }
                }

                if (!found)
                {
                    break;
                }
            }

            return offset;
        }

        // For Auto Set button, because it needs some help setting range of digital data
        private void buAutoSet_Click(object sender, EventArgs e)
        {
            // First loop through the readonly graphs
            UInt32 offset = 0;
            foreach (DataGridViewRow dgvr in this.channels.Rows)
            {
                // Only rows that have data, are enabled and are not locked are changed; locked
                // rows keep their scale and offset, and FindNextOffset steps round them.
                if (Form1.ConvertToBoolean(dgvr.Cells[5].Value) && Form1.ConvertToBoolean(dgvr.Cells[2].Value) && !Form1.ConvertToBoolean(dgvr.Cells[6].Value))
                {
                    // This is a readonly graph.  Calculate the optimum setting for the scale.
                    UInt32 ch = Form1.ConvertToUInt16(dgvr.Cells[0].Value);

                    // Channels 16 and up are treated as analog, matching the steps/lines split in
                    // CreateCmdFile.
                    if (ch >= 16)       // analog
                    {
                        // Read the file and determine the maximum 
                        Int16 max = 0;
                        try
                        {
                            using (StreamReader sr = File.OpenText(data_file.Text))
                            {
                                // Reads the whole data file once for each analog row to find that
                                // channel's largest raw value.
                                while (!sr.EndOfStream)
                                {
                                    // Convert from string to ushort.
                                    ushort data = Form1.ConvertToUInt16(sr.ReadLine(), 16);

                                    if ((data & 0x8000) == 0)
                                    {
                                        UInt32 ch2 = (uint)((data >> 10) & 0x1f);
                                        if (ch == ch2)
                                        {
                                            Int16 idata = (Int16)(data & 0x3ff);
                                            int tmpint = idata * 64;
                                            idata = (Int16)(tmpint / 64);

                                            if (idata > max)
                                            {
                                                max = idata;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Form1.ShowCatchMsg("Msg018.  " + ex.Message);
                        }

                        // Look for max value from data, and auto adjust the scale accordingly.
                        float scale;
                        // The scale keeps the peak below about 1 so each trace stays in its own
                        // band; a peak of 512 gets 0.001 and reaches 0.512 above its offset.
                        if (max <= 9)
                        {
                            scale = 0.1f;
                        }
                        else if (max <= 90)
                        {
                            scale = 0.01f;
                        }
                        else if (max <= 900)
                        {
                            scale = 0.001f;
                        }
                        else
                        {
                            scale = 0.0001f;
                        }

                        dgvr.Cells[3].Value = scale.ToString();

                        // Each changed row takes the next free offset and the counter then moves
                        // past it, giving one unit band per graph.
                        offset = FindNextOffset(offset);
                        dgvr.Cells[4].Value = offset.ToString();
                        offset++;
                    }
                    else
                    {
                        // Digital rows get scale 0.9, so 0 and 1 plot at offset and offset + 0.9
                        // and stay inside their band.
                        offset = FindNextOffset(offset);

                        // The scale for digital cahnnel is irrelevant
                        dgvr.Cells[3].Value = "0.9";

                        dgvr.Cells[4].Value = offset.ToString();

                        offset++;
                    }
                }
            }

            // Unlocked limits are set to fit the stack: after graphs at offsets 0, 1 and 2, offset
            // is 3 and YMax becomes 4, while YMin is -0.5.
            if (!chbYMinLock.Checked)
            {
                ymin.Value = (decimal)-0.5;
            }

            if (!chbYMaxLock.Checked)
            {
                ymax.Value = (decimal)(offset + 1);
            }

            // Settings are saved before plotting; plot_Click ignores its arguments, so calling it
            // with nulls works the same as pressing Plot.
            SaveCInfoFile();

            // Trigger a rebuild of the file
            this.dirty = true;

            plot_Click(null, null);
        }

        public float GetYMin()
        {
            return (float)this.ymin.Value;
        }

        public float GetYMax()
        {
            return (float)this.ymax.Value;
        }

        private void chbYMinLock_CheckedChanged(object sender, EventArgs e)
        {
            // Red shows the limit is locked and Auto Set will not change it.
            if (chbYMinLock.Checked)
            {
                chbYMinLock.BackColor = Color.Red;
            }
            else
            {
                chbYMinLock.BackColor = Color.Transparent;
            }
        }

        private void chbYMaxLock_CheckedChanged(object sender, EventArgs e)
        {
            if (chbYMaxLock.Checked)
            {
                chbYMaxLock.BackColor = Color.Red;
            }
            else
            {
                chbYMaxLock.BackColor = Color.Transparent;
            }
        }
    }
}
