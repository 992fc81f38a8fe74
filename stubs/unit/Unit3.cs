// MFF3 units (0102 version field 03): each data line carries one value and names its variable
// (S<n>, T<n>, P<n>, N<n>) instead of a screen tab. The unit keeps every value as the text its
// line carries, keyed by message, variable and position, in the order first seen, and answers
// with them in that order. The GUI lines are sent as they are; only monitors (0103) and units
// (0104) are read, for the monitor frames.
using System.Collections.Generic;

namespace StandInUnit
{
    partial class Unit
    {
        bool mff3;
        readonly List<string> keys3 = new List<string>();             // "0203;T1;2,-1"
        readonly Dictionary<string, string> vals3 = new Dictionary<string, string>();

        // 0203;<var>;<pos>;<hex>;00 or 0209;N<n>;<row>,<col>;<text>;00
        void Store3(string l)
        {
            string[] f = l.Split(';');
            string key = l.Substring(5, 4) + ";" + F(f, 1) + ";" + F(f, 2);
            int start = l.IndexOf(';', l.IndexOf(';', l.IndexOf(';') + 1) + 1) + 1;
            int end = l.LastIndexOf(';');
            if (start <= 0 || end < start)
                return;
            if (!keys3.Contains(key))
                keys3.Add(key);
            vals3[key] = l.Substring(start, end - start);
        }

        // A new upload sends every plot point and notes text there is: drop the old ones.
        void StartUpload3()
        {
            keys3.RemoveAll(k => k.StartsWith("0203;P") || k.StartsWith("0209;"));
        }

        string[] DataLines3()
        {
            var o = new List<string>();
            foreach (string k in keys3)
                o.Add("HF9" + sa + k + ";" + vals3[k] + ";00");
            o.Add("HF9" + sa + "0204;00");
            return o.ToArray();
        }
    }
}
