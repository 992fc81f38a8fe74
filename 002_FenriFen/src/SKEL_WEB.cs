// TEMPORARY compile skeleton: every declaration here is replaced by a real one.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FenriFen
{
    public static class WebUpgrade { public static byte[] UpgradeProduct(string hwdPartNumber, int serialNumber, string hwdVersion, string bootloaderVersion, string appVersion, Form1 owner) { throw new NotImplementedException(); } }
}
