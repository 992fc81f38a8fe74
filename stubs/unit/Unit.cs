// Stand-in for the vehicle data unit (a device) that the PC program talks to over its serial
// link. It is NOT the unit's firmware: it only plays the unit's side of the line protocol, for
// tests without hardware. It speaks on standard input and output, one message per line ended
// by "\n" (socat puts it on a pty), takes its GUI definition and starting data from an .mff
// file (the line format the PC program saves), keeps the values the PC sends it, and answers
// every request from that state. Monitor values are simulated from the time since start; the
// .mff's 0207 lines (a test message) follow every monitor frame. Two recordings, made at start
// from simulated runs, can be listed, downloaded and deleted.
// Asked to reboot into its bootloader (0101;0;03), it plays the bootloader until told to run the
// application (0301;0;01), which then reports the version the written image carries.
// UNIT_MFF1=1: it speaks the older MFF-1 dialect instead (Unit1.cs). UNIT_MODULES=<.mff>: it
// reports one module, played from that file at source address 2C.
//
// Usage: mono StandInUnit.exe <file.mff>
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace StandInUnit
{
    // One 0104 units entry: value width in hex characters, signed or not, raw limits.
    class Units
    {
        public int Width;
        public bool Signed;
        public int Min, Max;
    }

    // One screen of the GUI definition and the values the unit keeps for it.
    class Screen
    {
        public char Kind;                                  // 'S' settings, 'T' table, 'P' plot, 'N' notes
        public string Tab;                                 // tab path as the PC writes it, e.g. "1,2"
        public int Rows;                                   // settings rows
        public int[] RowUnit = new int[32];
        public int[] Val = new int[32];
        public int Cols, TRows, Ux, Uy, Ud;                // table size and units (plot uses Ux, Uy)
        public int[] ColHdr = new int[32], RowHdr = new int[32];
        public int[,] Cell = new int[32, 32];
        public int[] PntCnt = new int[32];                 // plot points per trace
        public int[,] X = new int[32, 32], Y = new int[32, 32];
        public int NoteRows;                               // notes text rows
        public string[] Text = new string[32];
    }

    partial class Unit
    {
        string sa = "2B";
        string idLine;                                     // the 0102 line
        string[] hwId;                                     // fields of the 0202 reply
        readonly List<string> gui = new List<string>();    // major-1 lines, sent as they are
        readonly List<string> startData = new List<string>();
        readonly List<string> testMsg = new List<string>();  // 0207 lines, sent after each monitor frame
        readonly Dictionary<int, Units> units = new Dictionary<int, Units>();
        readonly List<int> monUnit = new List<int>();      // units code of M1, M2, ...
        readonly List<Screen> screens = new List<Screen>();
        bool upload;                                       // a data upload from the PC is running
        Unit module;                                       // the module it reports, if any
        string moduleSa;                                   // a module's own source address
        // UNIT_ALERTS=1: alert n (of the 0109 texts) is active while monitor M(2n) is in the top
        // fifth of its range; the history keeps every alert seen active until it is cleared.
        // UNIT_NOAPP=1: the unit has no application: it stays in its bootloader until one is written.
        readonly bool alerts = Environment.GetEnvironmentVariable("UNIT_ALERTS") == "1";
        static readonly bool noApp = Environment.GetEnvironmentVariable("UNIT_NOAPP") == "1";
        bool boot = noApp;                                 // running as the bootloader
        int alertCnt;
        readonly List<int> active = new List<int>();
        readonly SortedSet<int> history = new SortedSet<int>();
        readonly SortedDictionary<uint, byte[]> image = new SortedDictionary<uint, byte[]>(); // application image, 16 bytes a record
        bool erased;                                       // the image was erased in this bootloader run
        const uint AppStart = 0x4000, AppEnd = 0x1FFF0;    // application address range (0306)
        string storedChecksum = "";                        // the 0304 record's checksum text
        readonly Stopwatch clock = Stopwatch.StartNew();
        const uint RecordStoreKiB = 65536;                 // recording store
        readonly List<KeyValuePair<string, byte[]>> recordings = new List<KeyValuePair<string, byte[]>>();
        readonly Stream output = Console.OpenStandardOutput();

        static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: mono StandInUnit.exe <file.mff>");
                Environment.Exit(2);
            }
            var unit = new Unit();
            unit.Load(args[0]);
            string mod = Environment.GetEnvironmentVariable("UNIT_MODULES");
            if (!string.IsNullOrEmpty(mod))
            {
                unit.module = new Unit { moduleSa = "2C" };
                unit.module.Load(mod);
            }

            // Lines are split on "\n" only; a "\r" before it is dropped.
            Stream input = Console.OpenStandardInput();
            var line = new StringBuilder();
            var buf = new byte[4096];
            int n;
            while ((n = input.Read(buf, 0, buf.Length)) > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    char c = (char)buf[i];
                    if (c == '\n')
                    {
                        if (unit.mff1)
                            unit.Handle1(line.ToString().TrimEnd('\r'));
                        else
                            unit.Handle(line.ToString().TrimEnd('\r'));
                        line.Clear();
                    }
                    else
                    {
                        line.Append(c);
                    }
                }
            }
        }

        static void Log(string s) { Console.Error.WriteLine("unit: " + s); }

        // ------------------------------------------------------------------ loading the .mff

        void Load(string path)
        {
            foreach (string raw in File.ReadAllLines(path))
            {
                string l = raw.TrimEnd('\r', '\n');
                if (!l.StartsWith("H") || l.Length < 10)  // the PC's loader skips these too
                    continue;
                if (moduleSa != null)
                    l = "HF9" + moduleSa + l.Substring(5);
                int major = Hex(l.Substring(5, 2)), minor = Hex(l.Substring(7, 2));
                string[] f = l.Split(';');
                if (major == 1)
                {
                    if (minor == 2)
                    {
                        gui.Clear();
                        idLine = l;
                        sa = l.Substring(3, 2);
                        mff3 = F(f, 2).StartsWith("03");
                    }
                    gui.Add(l);
                    if (!mff3 || minor == 3 || minor == 4)
                        DefineGui(minor, f);
                }
                else if (major == 2 && minor == 2)
                {
                    hwId = F(f, 2).Split(',');
                }
                else if (major == 2 && (minor == 3 || minor == 9))
                {
                    startData.Add(l);
                }
                else if (major == 2 && minor == 7)
                {
                    testMsg.Add(l);
                }
            }
            if (idLine == null)
            {
                Log("no 0102 line in " + path);
                Environment.Exit(1);
            }
            string[] id = F(idLine.Split(';'), 2).Split(',');
            if (hwId == null || hwId.Length < 5)
                hwId = new[] { F(id, 3), F(id, 4), "0", "", "" };
            SetDefaults();
            DateTime now = DateTime.Now;
            for (int r = 0; r < 2; r++)
                recordings.Add(new KeyValuePair<string, byte[]>(
                    Int(hwId[2]).ToString("D3") + "_" + now.AddMinutes(10 * (r - 2)).ToString("yyMMdd_HHmmss") + ".daq", Run(r)));
            Log(string.Format("{0}: PN {1} \"{2}\" SN {3}, {4} GUI lines, {5} monitors, {6} screens, SA {7}",
                path, F(id, 3), F(id, 4), hwId[2], gui.Count, monUnit.Count, screens.Count, sa));
        }

        void DefineGui(int minor, string[] f)
        {
            switch (minor)
            {
                case 3: // monitors: M<start>;name,U<n>,name,U<n>...
                {
                    int start = Int(F(f, 1).Substring(1));
                    string[] p = F(f, 2).Split(',');
                    for (int i = 0; i + 1 < p.Length; i += 2)
                    {
                        int m = start + i / 2;           // 1-based
                        while (monUnit.Count < m) monUnit.Add(0);
                        monUnit[m - 1] = Code(p[i + 1], 'U');
                    }
                    break;
                }
                case 4: // units: U<n>;width,fmt,min,max[,lock];lang0;lang1
                {
                    string[] p = F(f, 2).Split(',');
                    if (p.Length >= 4)
                        units[Code(F(f, 1), 'U')] = new Units
                        {
                            Width = Int(p[0]),
                            Signed = p[1].StartsWith("S"),
                            Min = Int(p[2]),
                            Max = Int(p[3])
                        };
                    break;
                }
                case 6: // settings rows: tab;firstRow;name,U<n>,...;ball;edit;combo;enable
                {
                    Screen s = Get('S', F(f, 1), true);
                    if (s == null) break;
                    int row = Math.Max(Int(F(f, 2)) - 1, 0);
                    string[] p = F(f, 3).Split(',');
                    for (int i = 0; i + 1 < p.Length; i += 2)
                        foreach (string name in Expand(p[i]).Split(','))
                        {
                            if (row < 32)
                            {
                                s.RowUnit[row] = Code(p[i + 1], 'U');
                                s.Rows = row + 1;
                            }
                            row++;
                        }
                    break;
                }
                case 7: // table: tab;cols,rows,M<x>,M<y>,U<x>,U<y>,U<data>;ball
                {
                    string[] p = F(f, 2).Split(',');
                    if (p.Length < 7) break;
                    Screen s = Get('T', F(f, 1), true);
                    if (s == null) break;
                    s.Cols = Math.Min(Int(p[0]), 32);
                    s.TRows = Math.Min(Int(p[1]), 32);
                    s.Ux = Code(p[4], 'U');
                    s.Uy = Code(p[5], 'U');
                    s.Ud = Code(p[6], 'U');
                    break;
                }
                case 8: // plot: tab;traces;M<x>,M<y>,U<x>,U<y>[,..];grid;ball
                {
                    string[] p = F(f, 3).Split(',');
                    Screen s = Get('P', F(f, 1), true);
                    if (s == null || p.Length < 4) break;
                    s.Ux = Code(p[2], 'U');
                    s.Uy = Code(p[3], 'U');
                    break;
                }
                case 9: // alert text: n,text
                    alertCnt = Math.Max(alertCnt, Int(F(f, 1).Split(',')[0]));
                    break;
                case 12: // notes: tab;targetPage,maxLength;ball
                    Get('N', F(f, 1), true);
                    break;
            }
        }

        // Back to the state of the .mff file: the values a freshly built GUI has, then the
        // file's data lines.
        void SetDefaults()
        {
            foreach (Screen s in screens)
            {
                Array.Clear(s.Val, 0, 32);
                Array.Clear(s.Cell, 0, s.Cell.Length);
                for (int i = 0; i < 32; i++)
                {
                    s.ColHdr[i] = 10 * i;
                    s.RowHdr[i] = 10 * i;
                    s.Text[i] = null;
                }
                Array.Clear(s.PntCnt, 0, 32);
                s.NoteRows = 0;
            }
            keys3.Clear();
            foreach (string l in startData)
                Store(l);
        }

        // ------------------------------------------------------------------ requests

        void Handle(string l)
        {
            if (module != null && l.StartsWith("HF9" + module.sa))
            {
                module.Handle(l);
                return;
            }
            // Anything that is not an HF9 line for this unit is ignored: empty lines, the bare
            // "HF9<SA>" lines after an upload, and the probes of the older protocol ("I", "T$").
            if (!l.StartsWith("HF9") || l.Length < 9 || l.Substring(3, 2) != sa)
                return;
            string code = l.Substring(5, 4);
            string[] f = l.Split(';');
            string sel = F(f, 2);
            string h = "HF9" + sa;
            if (!(code == "0201" && sel == "01") && !code.StartsWith("0302"))
                Log("rx " + l);
            if (boot)
            {
                Boot(code, l, sel);
                return;
            }

            switch (code)
            {
                case "0101":
                    if (sel == "01") Send(idLine);                        // identity
                    else if (sel == "02") Send(gui.ToArray());            // GUI definition
                    else if (sel == "04" && module == null) Send(h + "011A;");  // module list: none
                    else if (sel == "04")
                    {
                        string[] m = F(module.idLine.Split(';'), 2).Split(',');
                        Send(h + "0119;0;" + module.sa + "," + F(m, 4) + "," + F(m, 3) + "," + module.hwId[2] + ";", h + "011A;");
                    }
                    else if (sel == "03") { boot = true; erased = false; Log("bootloader"); }
                    break;
                case "0201":
                    if (sel == "01") { Send(MonitorFrame()); Send(testMsg.ToArray()); }  // monitor poll
                    if (sel == "01" && alerts)
                        Send(h + "0206;" + string.Join(",", active) + ";00", h + "0208;" + string.Join(",", history) + ";00");
                    else if (sel == "02") Send(h + "0202;0;" + string.Join(",", hwId) + ";00");
                    else if (sel == "03") Send(DataLines());              // send all data
                    else if (sel == "04") { SetDefaults(); Send(DataLines()); }
                    else if (sel == "05") history.Clear();                // clear alert history
                    break;
                case "0203":
                case "0209":
                    if (!upload)
                    {
                        // A new upload: the PC sends every non-empty plot trace and notes row,
                        // so what it leaves out is empty now.
                        upload = true;
                        StartUpload3();
                        foreach (Screen s in screens)
                        {
                            Array.Clear(s.PntCnt, 0, 32);
                            s.NoteRows = 0;
                        }
                    }
                    Store(l);
                    break;
                case "0204":
                    upload = false;
                    break;
                case "0501":
                    if (sel == "12")
                    {
                        uint used = 0;
                        foreach (var r in recordings) used += (uint)KiB(r.Value);
                        Send(h + "0512;0;" + (RecordStoreKiB - used).ToString("X") + ";00");
                    }
                    else if (sel == "13")
                    {
                        var o = new List<string>();
                        foreach (var r in recordings) o.Add(h + "0513;0;" + r.Key + ";" + KiB(r.Value).ToString("X") + ";00");
                        o.Add(h + "050B;00");
                        Send(o.ToArray());
                    }
                    break;
                case "050C":                                              // a recording's data, 32 bytes a line
                case "0510":                                              // delete a recording
                {
                    int i = recordings.FindIndex(r => r.Key == F(f, 1));
                    if (i < 0)
                        Send(h + "050F;No recording " + F(f, 1) + ";00");
                    else if (code == "0510")
                    {
                        recordings.RemoveAt(i);
                        Send(h + "0511;00");
                    }
                    else
                    {
                        byte[] d = recordings[i].Value;
                        var o = new List<string>();
                        for (int k = 0; k < d.Length; k += 32)
                            o.Add(h + "050D;" + BitConverter.ToString(d, k, Math.Min(32, d.Length - k)).Replace("-", "") + ";00");
                        o.Add(h + "050E;00");
                        Send(o.ToArray());
                    }
                    break;
                }
                // 0301 (bootloader) is not answered: a 03 reply would mean "in the bootloader".
            }
        }

        // The bootloader: identity, address range, record writes, checksum, run the application.
        // It answers nothing else.
        void Boot(string code, string l, string sel)
        {
            string h = "HF9" + sa;
            string[] id = F(idLine.Split(';'), 2).Split(',');
            if (code == "0301" && sel == "03")
                Send(h + "0303;0;" + hwId[0] + "," + hwId[1] + "," + hwId[2] + "," + F(hwId, 5) + "," + F(hwId, 6) + ";00");
            else if (code == "0301" && sel == "05")
                Send(h + "0306;" + AppStart.ToString("X8") + "," + AppEnd.ToString("X8") + ";00");
            else if (code == "0302")
            {
                byte[] r = Record(F(l.Split(';'), 1), 21);
                uint addr = r == null ? 0 : (uint)(r[0] << 24 | r[1] << 16 | r[2] << 8 | r[3]);
                if (r == null || addr < AppStart || addr + 16 >= AppEnd)
                {
                    Log("bad record " + l);
                    Send(h + "0302;1;00");
                    return;
                }
                if (!erased) { image.Clear(); erased = true; }
                var data = new byte[16];
                Array.Copy(r, 4, data, 0, 16);
                image[addr] = data;
                Send(h + "0302;0;00");
            }
            else if (code == "0301" && sel == "02")
                Send(h + "0305;" + Checksum() + ";00");
            else if (code == "0304")
            {
                byte[] r = Record(F(l.Split(';'), 2), 21);
                storedChecksum = r == null ? "" : Encoding.ASCII.GetString(r, 4, 16).Trim();
                Log("checksum record " + storedChecksum + (storedChecksum == Checksum() ? "" : " does not match " + Checksum()));
            }
            else if (code == "0301" && sel == "01" && (image.Count > 0 || !noApp))
            {
                // The application runs again; the version is the one the image carries: the
                // first record's data as ASCII up to a 00 byte (a convention of the stand-ins).
                boot = false;
                string ver = ImageVersion(image);
                if (ver != "" && ver != F(id, 1))
                {
                    id[1] = ver;
                    string[] f = idLine.Split(';');
                    f[2] = string.Join(",", id);
                    idLine = string.Join(";", f);
                    gui[0] = idLine;
                }
                Log("application " + F(id, 1));
            }
        }

        // Hex text -> bytes when it holds n bytes that sum to 0 (mod 256), else null.
        static byte[] Record(string hex, int n)
        {
            if (hex.Length < 2 * n) return null;
            var b = new byte[n];
            int sum = 0;
            for (int i = 0; i < n; i++)
            {
                int v = Hex(hex.Substring(2 * i, 2));
                if (v < 0) return null;
                b[i] = (byte)v;
                sum += v;
            }
            return (sum & 0xFF) == 0 ? b : null;
        }

        // Sum of the image's bytes, as 8 hex digits.
        string Checksum()
        {
            uint sum = 0;
            foreach (byte[] d in image.Values)
                foreach (byte b in d)
                    sum += b;
            return sum.ToString("X8");
        }

        static string ImageVersion(SortedDictionary<uint, byte[]> img)
        {
            foreach (byte[] d in img.Values)
            {
                int n = Array.IndexOf(d, (byte)0);
                return Encoding.ASCII.GetString(d, 0, n < 0 ? 16 : n);
            }
            return "";
        }

        void Send(params string[] lines)
        {
            var sb = new StringBuilder();
            foreach (string l in lines)
                sb.Append(l).Append('\n');
            byte[] b = Encoding.ASCII.GetBytes(sb.ToString());
            output.Write(b, 0, b.Length);
            output.Flush();
            if (lines.Length > 1)
                Log("tx " + lines.Length + " lines");
        }

        // ------------------------------------------------------------------ data lines

        // Stores one 0203 or 0209 line (from the .mff or from the PC) into the screens.
        void Store(string l)
        {
            if (mff3)
            {
                Store3(l);
                return;
            }
            string[] f = l.Split(';');
            string sel = F(f, 2), data = F(f, 3);
            bool notes = l.Substring(7, 2) == "09";
            Screen s = Get(notes ? 'N' : sel.Length > 0 ? sel[0] : '?', F(f, 1), false);
            if (s == null)
            {
                Log("no screen for " + l);
                return;
            }
            string[] p = sel.Split(',');
            if (notes)
            {
                // Text runs from after the third ';' to the last ';' and may hold ';'.
                int start = l.IndexOf(';');
                start = l.IndexOf(';', start + 1);
                start = l.IndexOf(';', start + 1) + 1;
                int end = l.LastIndexOf(';');
                string text = end > start ? l.Substring(start, end - start) : "";
                int row = Math.Max(Int(F(p, 1)) - 1, 0), col = Math.Max(Int(F(p, 2)) - 1, 0);
                if (row >= 32) return;
                string old = s.Text[row] ?? "";
                s.Text[row] = col == 0 ? text : old.PadRight(col).Substring(0, col) + text;
                s.NoteRows = row + 1;
                return;
            }
            switch (s.Kind)
            {
                case 'S':
                {
                    for (int row = Math.Max(Int(F(p, 2)) - 1, 0); row < s.Rows; row++)
                    {
                        int w = Width(s.RowUnit[row]);
                        if (w <= 0 || data.Length < w) break;
                        s.Val[row] = Dec(data, s.RowUnit[row]);
                        data = data.Substring(w);
                    }
                    break;
                }
                case 'T':
                {
                    int col = Int(F(p, 1)), row = Int(F(p, 2));
                    if (row == -1 && col >= 1 && col <= 32)
                        for (int i = col - 1; i < s.Cols && Width(s.Ux) > 0 && data.Length >= Width(s.Ux); i++)
                        {
                            s.ColHdr[i] = Dec(data, s.Ux);
                            data = data.Substring(Width(s.Ux));
                        }
                    else if (col == -1 && row >= 1 && row <= 32)
                        for (int i = row - 1; i < s.TRows && Width(s.Uy) > 0 && data.Length >= Width(s.Uy); i++)
                        {
                            s.RowHdr[i] = Dec(data, s.Uy);
                            data = data.Substring(Width(s.Uy));
                        }
                    else if (row >= 1 && row <= 32 && col >= 1 && col <= 32)
                    {
                        s.TRows = Math.Max(s.TRows, row);
                        for (int i = col - 1; i < 32 && Width(s.Ud) > 0 && data.Length >= Width(s.Ud); i++)
                        {
                            s.Cell[row - 1, i] = Dec(data, s.Ud);
                            s.Cols = Math.Max(s.Cols, i + 1);
                            data = data.Substring(Width(s.Ud));
                        }
                    }
                    break;
                }
                case 'P':
                {
                    int c = Math.Max(Int(F(p, 1)) - 1, 0), t = Math.Max(Int(F(p, 2)) - 1, 0);
                    int wx = Width(s.Ux), wy = Width(s.Uy);
                    if (t >= 32 || wx <= 0 || wy <= 0) break;
                    for (; data.Length >= wx + wy && c < 32; c++)
                    {
                        s.X[t, c] = Dec(data, s.Ux);
                        s.Y[t, c] = Dec(data.Substring(wx), s.Uy);
                        data = data.Substring(wx + wy);
                    }
                    s.PntCnt[t] = c;
                    break;
                }
            }
        }

        // All data lines, in the order the PC itself sends them: settings, table axes, table
        // rows, plot points (4 per line), notes (32 characters per line), then 0204.
        string[] DataLines()
        {
            if (mff3)
                return DataLines3();
            string h = "HF9" + sa;
            var o = new List<string>();
            foreach (Screen s in Of('S'))
                for (int r = 0; r < s.Rows; r++)
                    o.Add(h + "0203;" + s.Tab + ";S,1," + (r + 1) + ";" + Enc(s.Val[r], s.RowUnit[r]) + ";00");
            foreach (Screen s in Of('T'))
            {
                var cols = new StringBuilder();
                for (int i = 0; i < s.Cols; i++) cols.Append(Enc(s.ColHdr[i], s.Ux));
                var rows = new StringBuilder();
                for (int i = 0; i < s.TRows; i++) rows.Append(Enc(s.RowHdr[i], s.Uy));
                o.Add(h + "0203;" + s.Tab + ";T,1,-1;" + cols + ";00");
                o.Add(h + "0203;" + s.Tab + ";T,-1,1;" + rows + ";00");
            }
            foreach (Screen s in Of('T'))
                for (int r = 0; r < s.TRows; r++)
                {
                    var cells = new StringBuilder();
                    for (int i = 0; i < s.Cols; i++) cells.Append(Enc(s.Cell[r, i], s.Ud));
                    o.Add(h + "0203;" + s.Tab + ";T,1," + (r + 1) + ";" + cells + ";00");
                }
            foreach (Screen s in Of('P'))
                for (int t = 0; t < 32; t++)
                    for (int c = 0; c < s.PntCnt[t]; c += 4)
                    {
                        var pts = new StringBuilder();
                        for (int i = c; i < c + 4 && i < s.PntCnt[t]; i++)
                            pts.Append(Enc(s.X[t, i], s.Ux)).Append(Enc(s.Y[t, i], s.Uy));
                        o.Add(h + "0203;" + s.Tab + ";P," + (c + 1) + "," + (t + 1) + ";" + pts + ";00");
                    }
            int k = 0;
            foreach (Screen s in Of('N'))
            {
                k++;
                for (int r = 0; r < s.NoteRows; r++)
                {
                    string text = s.Text[r] ?? "";
                    for (int c = 0; c < text.Length; c += 32)
                        o.Add(h + "0209;" + s.Tab + ";" + k + "," + (r + 1) + "," + (c + 1) + ";"
                              + text.Substring(c, Math.Min(32, text.Length - c)) + ";00");
                }
            }
            o.Add(h + "0204;00");
            return o.ToArray();
        }

        // ------------------------------------------------------------------ monitors

        // One 0205 frame with every monitor from M1, each in its unit's width. The values follow
        // time: even monitors a sine wave, odd ones a ramp up and down, on/off monitors toggle;
        // all stay inside 10..90 % of their unit's raw limits.
        string MonitorFrame()
        {
            double t = clock.Elapsed.TotalSeconds;
            var sb = new StringBuilder();
            active.Clear();
            for (int i = 0; i < monUnit.Count; i++)
            {
                Units u;
                if (!units.TryGetValue(monUnit[i], out u) || u.Width <= 0)
                    break;                              // the PC stops decoding there too
                int span = u.Max - u.Min, v;
                if (span <= 1)
                    v = u.Min + (int)(t / (3 + i)) % 2 * span;
                else
                {
                    double phase = t / (6.0 + 2.5 * i), frac;
                    if (i % 2 == 0)
                        frac = 0.5 - 0.5 * Math.Cos(2 * Math.PI * phase);
                    else
                        frac = 1 - Math.Abs(2 * (phase - Math.Floor(phase)) - 1);
                    v = u.Min + (int)Math.Round(span * (0.1 + 0.8 * frac));
                }
                sb.Append(Enc(v, monUnit[i]));
                if (i % 2 == 1 && (i + 1) / 2 <= alertCnt && v > u.Max - span / 5)
                {
                    active.Add((i + 1) / 2);
                    history.Add((i + 1) / 2);
                }
            }
            return "HF9" + sa + "0205;01;" + sb + ";00";
        }

        // ------------------------------------------------------------------ recordings

        static int KiB(byte[] d) { return (d.Length + 1023) / 1024; }

        // A simulated launch, recorded as big-endian 16-bit words: per 0.5 ms scan the analog
        // channels 16 engine speed (rpm/10), 17 boost and 18 throttle (0x0000-0x7FFF: channel in
        // bits 14-10, value in bits 9-0), a time tick 0.25 ms into the scan (11 + ticks of
        // 10 us), then the digital bits (10 + bit 0 brake, 1 launch, 2 shift); FFFF marks the
        // trigger, when the launch button is let go. Run r launches from a higher speed.
        static byte[] Run(int r)
        {
            var w = new List<int>();
            int scans = 2000 + 1000 * r, trigger = 500;
            double rpm = 3500 + 500 * r;
            for (int n = 0; n < scans; n++)
            {
                bool go = n >= trigger, shift = false;
                if (n == trigger)
                    w.Add(0xFFFF);
                if (go)
                {
                    rpm += 4.0;
                    if (rpm > 7000) { rpm = 5000; shift = true; }
                }
                int boost = go ? Math.Min(800, (n - trigger) / 2) : 100, throttle = go ? 1000 : 300;
                w.Add(16 << 10 | Math.Min(1023, (int)rpm / 10));
                w.Add(17 << 10 | boost);
                w.Add(18 << 10 | throttle);
                w.Add(0xC000 | 25);
                w.Add(0x8000 | (go ? 0 : 3) | (shift ? 4 : 0));
            }
            var b = new byte[w.Count * 2];
            for (int i = 0; i < w.Count; i++)
            {
                b[2 * i] = (byte)(w[i] >> 8);
                b[2 * i + 1] = (byte)w[i];
            }
            return b;
        }

        // ------------------------------------------------------------------ helpers

        Screen Get(char kind, string tab, bool create)
        {
            string t = Tab(tab);
            if (t == null)
            {
                Log("tab path \"" + tab + "\" (wildcard or empty) is not modelled");
                return null;
            }
            foreach (Screen s in screens)
                if (s.Kind == kind && s.Tab == t)
                    return s;
            if (!create)
                return null;
            var n = new Screen { Kind = kind, Tab = t };
            screens.Add(n);
            return n;
        }

        IEnumerable<Screen> Of(char kind)
        {
            foreach (Screen s in screens)
                if (s.Kind == kind)
                    yield return s;
        }

        // "1, 2" -> "1,2"; null for a path holding a 0 (wildcard) or nothing.
        static string Tab(string path)
        {
            var parts = new List<string>();
            foreach (string p in path.Split(','))
            {
                int v = Int(p);
                if (v <= 0) return null;
                parts.Add(v.ToString());
            }
            return string.Join(",", parts);
        }

        int Width(int unit)
        {
            Units u;
            return units.TryGetValue(unit, out u) ? u.Width : 0;
        }

        // Value -> right-most width hex characters (two's complement for negatives).
        string Enc(int v, int unit)
        {
            int w = Width(unit);
            if (w <= 0) return "";
            string s = ((long)v & 0xFFFFFFFFL).ToString("X8");
            return w <= 8 ? s.Substring(8 - w) : s.PadLeft(w, v < 0 ? 'F' : '0');
        }

        // First width hex characters -> value, sign-extended for signed units.
        int Dec(string s, int unit)
        {
            Units u = units[unit];
            long v = Convert.ToInt64(s.Substring(0, u.Width), 16);
            if (u.Signed && u.Width < 16 && v >= 1L << (4 * u.Width - 1))
                v -= 1L << (4 * u.Width);
            return (int)v;
        }

        // Name[a b c] -> Name<a>,Name<a+b>,... (c names), as the PC expands names.
        static string Expand(string name)
        {
            string[] p = name.Split('[', ']');
            if (p.Length != 3) return name;
            string[] n = p[1].Split(' ');
            if (n.Length != 3) return "";
            var o = new List<string>();
            for (int i = 0, v = Int(n[0]); i < Int(n[2]); i++, v += Int(n[1]))
                o.Add(p[0] + v + p[2]);
            return string.Join(",", o);
        }

        static int Code(string s, char prefix) { return s.Length >= 2 && s[0] == prefix ? Int(s.Substring(1)) : 0; }
        static int Hex(string s) { try { return Convert.ToInt32(s, 16); } catch { return -1; } }
        static int Int(string s) { int v; return int.TryParse(s.Trim(), out v) ? v : 0; }
        static string F(string[] f, int i) { return i < f.Length ? f[i] : ""; }
    }
}
