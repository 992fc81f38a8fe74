// TEMPORARY compile skeleton: every declaration here is replaced by a real one.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FenriFen
{
    public partial class Form1
    {
        string GetMff3XferLine(bool fileFormat) { throw new NotImplementedException(); }
        void Mff3DecodeMff(string buff, bool liveUnit) { throw new NotImplementedException(); }
        void Mff3DecodeXfer(string line) { throw new NotImplementedException(); }
        void DecodeXferEnd() { throw new NotImplementedException(); }
    }
}
