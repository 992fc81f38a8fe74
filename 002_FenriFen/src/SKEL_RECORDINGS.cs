// TEMPORARY compile skeleton: every declaration here is replaced by a real one.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FenriFen
{
    public class Recording { public Recording(string name, int size) { } public string Name; public int Size; public bool Xfer; public bool Delete; }
    public class RecordingForm : Form { public uint FreeSpace; public void AddRow(string name, int size, bool xfer) { } public bool Transfer(int row) { throw new NotImplementedException(); } public bool Delete(int row) { throw new NotImplementedException(); } }
    public class XferFileForm : Form { public string File; public int FileSize; public int Progress; }
    public class FilePropForm : Form
    {
        public ComboBox cmbLocation; public bool ApplyToAll; public bool LaunchSelriRix { get { throw new NotImplementedException(); } } public string FileName;
        public void AllowEditing() { }
        public void SetDateTime(string s) { } public string GetDateTime() { throw new NotImplementedException(); }
        public string GetLocationStr() { throw new NotImplementedException(); }
        public void SetElapsedTime60ft(string s) { } public string GetElapsedTime60ft() { throw new NotImplementedException(); }
        public void SetElapsedTime330ft(string s) { } public string GetElapsedTime330ft() { throw new NotImplementedException(); }
        public void SetElapsedTime8mi(string s) { } public string GetElapsedTime8mi() { throw new NotImplementedException(); }
        public void SetElapsedTime1000ft(string s) { } public string GetElapsedTime1000ft() { throw new NotImplementedException(); }
        public void SetElapsedTime4mi(string s) { } public string GetElapsedTime4mi() { throw new NotImplementedException(); }
        public void SetSpeed(string s) { } public string GetSpeed() { throw new NotImplementedException(); }
        public void SetTemp(string s) { } public string GetTemp() { throw new NotImplementedException(); }
        public void SetHumidity(string s) { } public string GetHumidity() { throw new NotImplementedException(); }
        public void SetNotes(string s) { } public string GetNotes() { throw new NotImplementedException(); }
    }
    public class DAQForm : Form { public DAQForm(MySerialPort sp, string pn, Form1 owner) { } public void DecodeDAQMsg(string msg) { } }
    public class TermForm : Form { public TermForm(MySerialPort sp) { } }
}
public class channelinfo { public channelinfo(ushort number, string name, float scale, float offset, bool enabled) { } }
