// MFF-1 units (UNIT_MFF1=1): the older dialect, one short request a line ("I", "G00", "X00",
// "M00", "l...", "p..."), answered in its own forms ("Id=", "Sn=", "G...", "L...", "P...",
// "DataEnd", "M..."). The PC holds this unit's GUI definition itself and only counts the "G"
// lines, so the .mff must describe the same screens (unit1.mff). The dialect carries the rows of
// the first settings screen and the points of the first plot trace.
using System.Collections.Generic;
using System.Text;

namespace StandInUnit
{
    partial class Unit
    {
        readonly bool mff1 = System.Environment.GetEnvironmentVariable("UNIT_MFF1") == "1";

        void Handle1(string l)
        {
            // Lines of the newer protocol ("HF9...") and the bootloader's ("T...") are not answered.
            if (l.Length == 0 || l[0] == 'H' || l[0] == 'T')
                return;
            if (l != "M00")
                Log("rx " + l);
            string[] id = F(idLine.Split(';'), 2).Split(',');
            Screen set = First('S'), plot = First('P');
            switch (l[0])
            {
                case 'I':                                           // identity and serial number
                    Send("Id=" + F(id, 3) + "," + F(id, 1), "Sn=" + hwId[2] + "," + F(hwId, 3));
                    break;
                case 'G':                                           // description: one line per GUI line
                {
                    var o = new List<string> { "GId=" + F(id, 3) + "," + F(id, 4) };
                    for (int i = 1; i < gui.Count; i++)
                        o.Add("G" + gui[i].Substring(5));
                    Send(o.ToArray());
                    break;
                }
                case 'X':                                           // all data
                {
                    var rows = new StringBuilder();
                    for (int r = 0; set != null && r < set.Rows; r++)
                        rows.Append(Enc(set.Val[r], set.RowUnit[r]));
                    var pts = new StringBuilder();
                    for (int c = 0; plot != null && c < plot.PntCnt[0]; c++)
                        pts.Append(Enc(plot.X[0, c], plot.Ux)).Append(Enc(plot.Y[0, c], plot.Uy));
                    Send("L0000" + rows, "P000000" + (plot == null ? 0 : plot.PntCnt[0]).ToString("X2") + pts, "DataEnd");
                    break;
                }
                case 'M':                                           // monitor values, as in a 0205 frame
                    Send("M00" + MonitorFrame().Split(';')[2]);
                    break;
                case 'l':                                           // settings rows from the first
                    if (set != null && l.Length > 5)
                        Store("HF9" + sa + "0203;" + set.Tab + ";S,1,1;" + l.Substring(5) + ";00");
                    break;
                case 'p':                                           // plot points: count, then x y pairs
                    if (plot != null && l.Length > 9)
                    {
                        int n = Hex(l.Substring(7, 2)), w = Width(plot.Ux) + Width(plot.Uy);
                        Store("HF9" + sa + "0203;" + plot.Tab + ";P,1,1;" + l.Substring(9, System.Math.Min(n * w, l.Length - 9)) + ";00");
                    }
                    break;
            }
        }

        Screen First(char kind)
        {
            foreach (Screen s in Of(kind))
                return s;
            return null;
        }
    }
}
