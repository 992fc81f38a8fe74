/*
 * Translates between two text message formats: short commands identified by their first character
 * or a prefix, and semicolon-separated messages that begin with "HF92B". MffReply turns an
 * incoming short message into an HF92B reply, and MffTwoToMffOne maps an HF92B message to a short
 * command by its prefix. Both directions share state in one cMffOne instance. A flag set by
 * MffTwoToMffOne makes the next MffReply decode a serial-number payload. A line counter walks the
 * fixed table in ReadMffOne, and a flag armed by settings or plot conversions turns the next
 * monitor message into an end-of-transfer reply. MySerialPort wraps SerialPort so that opening and
 * disposing swallow exceptions, and the base stream's finalizer stays suppressed between Open and
 * Dispose.
 */
using System;
using System.IO.Ports;


namespace FenriFen
{
    public class cMffOne
    {
        /// <summary>
        /// Index of the next ReadMffOne line to send on a "G" message; "GId" resets it to 0 and
        /// each read advances it.
        /// </summary>
        int MffLineNumber = 0;
        /// <summary>
        /// Set when a settings or plot message is converted; the next monitor message clears it and
        /// is replaced by an end-of-transfer reply.
        /// </summary>
        bool ArmEndOfXfer = false;
        /// <summary>
        /// Set by MffTwoToMffOne on the 0301;0;03 request; the next MffReply call clears it and
        /// decodes that message as hex if it is 32 characters long.
        /// </summary>
        bool sn_reply = false;
        /// <summary>
        /// Echoed in the "Sn=" reply and replaced by the value of an "Id=" message.
        /// </summary>
        string PartNumber = "2351";
        string SerialNumber = "00";

        public cMffOne()
        {

        }

        public string MffReply(string strMsg)
        {
            string strAsk = "";

            if (sn_reply)
            {
                sn_reply = false;
                // The message is read as sixteen hex pairs: the first eight form the part string
                // and the last eight the serial string. Each pair goes through Form1.ConvertToByte
                // in base 16 and is cast to a char. Any other length still clears the flag but
                // gives no serial reply.
                if (strMsg.Length == 32)
                {
                    string strPart = "";
                    string strBuf = strMsg;
                    for (int i = 0; i < 8; ++i)
                    {
                        strPart += (Char)Form1.ConvertToByte(strBuf.Remove(2), 16);
                        strBuf = strBuf.Substring(2);
                    }
                    string strSN = "";
                    for (int i = 0; i < 7; ++i)
                    {
                        strSN += (Char)Form1.ConvertToByte(strBuf.Remove(2), 16);
                        strBuf = strBuf.Substring(2);
                    }
                    // The last pair is all that remains of the buffer, so it is converted without
                    // trimming.
                    strSN += (Char)Form1.ConvertToByte(strBuf, 16);
                    // Trailing spaces are dropped from the serial and leading zeros from the part,
                    // so part characters "00002351" give "2351".
                    strAsk = "HF92B0303;0;" + strSN.TrimEnd(' ') + ",," + strPart.TrimStart('0') + ",,";
                }
            }
            if (strMsg.StartsWith("GId")) MffLineNumber = 0;
            if (strMsg.StartsWith("G")) strAsk = ReadMffOne(MffLineNumber++);
            if (strMsg.StartsWith("Id="))
            {
                PartNumber = GetRightOfEqual(strMsg);
                strAsk = ReadMffOne(0);
            }
            if (strMsg.StartsWith("Sn="))
            {
                SerialNumber = GetRightOfEqual(strMsg);
                strAsk = "HF92B0202;0;" + PartNumber + ", ," + SerialNumber + ",,,;00\n";
            }
            if (strMsg.StartsWith("DataEnd"))
            {
                strAsk = "HF92B0204;0;";
            }
            if (strMsg.Contains("BOOT")) strAsk = "BOOT";

            // An empty message matches no case and gives an empty reply.
            switch (strMsg.Length > 0 ? strMsg[0] : '\0')
            {
                case 'M': strAsk = MffOneToTwoMonitor(strMsg); break;
                case 'L': strAsk = MffOneToTwoSettings(strMsg); break;
                case 'P': strAsk = MffOneToTwoPlot(strMsg); break;
                case 'Y': strAsk = MffOneToTwoAlertList(strMsg); break;
                case 'U': strAsk = MffOneToTwoAlertMsg(strMsg); break;
                case 'Z': strAsk = MffOneToTwoTestMsg(strMsg); break;
                case 'T': strAsk = MffOneToTwoBootMsg(strMsg); break;
            }

            return strAsk;
        }

        public string MffTwoToMffOne(string strMsg)
        {
            string strAsk = "";

            // An else-if chain on prefixes: the first match wins, and an unmatched message gives
            // an empty string.
            if (strMsg.StartsWith("HF92B0301;0;01;")) strAsk = "T$\n";
            else if (strMsg.StartsWith("HF92B0301;0;02;")) strAsk = "T+\n";
            else if (strMsg.StartsWith("HF92B0301;0;03;"))
            {
                strAsk = "T#00000000000000000000000000000000000000000000000000\n";
                sn_reply = true;//need to reply with serial number data
            }
            else if (strMsg.StartsWith("HF92B0302;")) strAsk = "T:" + strMsg.Substring(10);
            else if (strMsg.StartsWith("HF92B0304;0;")) strAsk = "T*" + strMsg.Substring(12);
            else if (strMsg.StartsWith("HF92B0101;0;01;")) strAsk = "I\n";
            else if (strMsg.StartsWith("HF92B0101;0;02;")) strAsk = "G00\n";
            else if (strMsg.StartsWith("HF92B0201;0;03;")) strAsk = "X00\n";
            else if (strMsg.StartsWith("HF92B0101;0;03;")) strAsk = "B\n";
            else if (strMsg.StartsWith("HF92B0201;0;01;")) strAsk = "M00\n";
            else if (strMsg.StartsWith("HF92B0203;1;S,1,1;")) strAsk = MffTwoToOneSettings(strMsg);
            else if (strMsg.StartsWith("HF92B0203;2;P,1,1;")) strAsk = MffTwoToOnePlot(strMsg);
            else if (strMsg.StartsWith("HF92B0201;0;04;")) strAsk = MffSetDefaults();

            return strAsk;
        }



        /// <summary>
        /// Returns one fixed line of a table indexed 0 to 17; any other index gives an empty
        /// string.
        /// </summary>
        public string ReadMffOne(int LineNumber)
        {
            string strAsk = "";

            switch (LineNumber)
            {
                case 0: strAsk = "HF92B0102;0;02,0.1,Nov 18 2009 14:40:00,2351,Fuel Booster;"; break;
                case 1: strAsk = "HF92B0103;M1;BATTERY,U1,MAP,U2,PUMP VOLTS,U3,LOAD,U4;"; break;
                case 2: strAsk = "HF92B0103;M5;ACTUAL TEMP,U5,MAX TEMP,U6;"; break;
                case 3: strAsk = "HF92B0104;U1;4,U,50,200;VOLTS,1,*0.1,12 1 6 0 4 6 18;VOLTS,1,*0.1,12 1 6 0 4 6 18;"; break;
                case 4: strAsk = "HF92B0104;U2;4,U,0,250;KPA,0,*1,10 25 0 0 4 0 250;PSIA,1,*0.145,8 5 0 0 4 0 40;"; break;
                case 5: strAsk = "HF92B0104;U3;4,U,120,220;VOLTS,1,*0.1,10 1 12 0 4 12 22;VOLTS,1,*0.1,10 1 12 0 4 12 22;"; break;
                case 6: strAsk = "HF92B0104;U4;4,U,50,200;AMPS,1,*0.1,8 5 0 0 4 0 40;AMPS,1,*0.1,8 5 0 0 4 0 40;"; break;
                case 7: strAsk = "HF92B0104;U5;4,U,400,1500;DEGC,0,*0.1,6 25 0 0 4 0 150;DEGF,0,*0.1 +40 *1.8 -40,6 50 0 0 4 0 300;"; break;
                case 8: strAsk = "HF92B0104;U6;2,U,40,150;DEGC,0,*1,6 25 0 0 4 0 150;DEGF,0,+40 *1.8 -40,6 50 0 0 4 0 300;"; break;
                case 9: strAsk = "HF92B0104;U7;2,U,0,1;DEGC,0,*1,6 25 0 0 4 0 150;DEGF,0,+40 *1.8 -40,6 50 0 0 4 0 300;"; break;
                case 10: strAsk = "HF92B0104;U8;2,U,0,50;KPA,0,*5,;PSIA,1,*0.145 *5,;"; break;
                case 11: strAsk = "HF92B0104;U9;2,U,120,220;VOLTS,1,*0.1,7 2 6 0 3 6 20;VOLTS,1,*0.1,7 2 6 0 3 6 20;"; break;
                case 12: strAsk = "HF92B0104;U10;2,U,0,50;KPA,0,*1,;PSIA,1,*0.145,;"; break;
                case 13: strAsk = "HF92B0104;U11;2,U,120,220;VOLTS,0,*1,;VOLTS,0,*1,;"; break;
                case 14: strAsk = "HF92B0105;1;SETTINGS,FUEL BOOST;"; break;
                case 15: strAsk = "HF92B0106;1;1;Press to Reset MAX TEMP,U7;;B;"; break;
                case 16: strAsk = "HF92B0108;2;PUMP;M2,M3,U8,U9,U10,U11;0,120,50,220,5,0.1,5,10,10;1,1;"; break;
                case 17: strAsk = "HF92B010A;"; break;
            }
            return strAsk;
        }

        /// <summary>
        /// Returns the text between the only "=" and the first comma, so "Sn=AB12,x" gives "AB12";
        /// with no "=" or more than one, the result is empty.
        /// </summary>
        private string GetRightOfEqual(string Buff)
        {
            string strResult = "";
            string[] tab = Buff.Split('=');
            if (tab.Length == 2)
            {
                string[] tab2 = tab[1].Split(',');
                if (tab2.Length >= 1) strResult = tab2[0];
            }
            return strResult;
        }

        /// <summary>
        /// Drops the first nine characters and arms the end-of-transfer flag; shorter input gives
        /// an empty string and leaves the flag unchanged.
        /// </summary>
        public string MffOneToTwoPlot(string DataStr)
        {
            string strResult = "";
            if (DataStr.Length >= 9)
            {
                ArmEndOfXfer = true;
                strResult = "HF92B0203;2;P,1,1;" + DataStr.Substring(9) + ";00";
            }
            return strResult;
        }

        public string MffTwoToOnePlot(string DataStr)
        {
            string strResult = "";
            string[] tab = DataStr.Split(';');

            if (tab.Length > 3)
            {
                // The fourth ";" field is the data, and its length divided by four (truncating) is
                // written as at least two uppercase hex digits. For example, field "00FF1234"
                // gives count 02 and "p0000000200FF1234\n".
                int Count = tab[3].Length / 4;
                strResult = "p000000" + Count.ToString("X2") + tab[3] + "\n";
            }

            return strResult;
        }

        /// <summary>
        /// Calls Form1.XferFromIxmetor before returning a fixed reply string.
        /// </summary>
        public string MffSetDefaults()
        {
            Form1.XferFromIxmetor();

            return "p00000002128C24B4\n";
        }

        public string MffOneToTwoSettings(string DataStr)
        {
            string strResult = "";
            // Requires seven characters but strips only five, so a six-character message gives no
            // reply and does not arm the flag.
            if (DataStr.Length >= 7)
            {
                ArmEndOfXfer = true;
                strResult = "HF92B0203;1;S,1,1;" + DataStr.Substring(5) + ";00";
            }
            return strResult;
        }

        public string MffTwoToOneSettings(string DataStr)
        {
            string strResult = "";
            string[] tab = DataStr.Split(';');

            if (tab.Length > 3)
            {
                // Prefixes the fourth ";" field with "l0000"; fewer than four fields gives an
                // empty string.
                strResult = "l0000" + tab[3] + "\n";
            }

            return strResult;
        }

        public string MffOneToTwoMonitor(string DataStr)
        {
            string strResult = "";
            if (DataStr.Length >= 5)
            {
                strResult = "HF92B0205;01;" + DataStr.Substring(3) + ";00";
            }
            // Checked after the length test, so an armed flag replaces the reply even for a
            // message shorter than five characters.
            if (ArmEndOfXfer)
            {
                ArmEndOfXfer = false;
                strResult = "HF92B0204;00";
            }
            return strResult;
        }

        public string MffOneToTwoAlertList(string DataStr)
        {
            string strResult = "";
            string AlarmNumber = "";
            string AlarmMsg = "";

            if (DataStr.Length >= 10)
            {
                if (DataStr.StartsWith("YFault "))
                {
                    // The two characters after "YFault " are the alert code, which
                    // MffOneAlertMsgNumber remaps. The message text still includes the code, so
                    // "YFault 21 X" gives "HF92B0109;4,21 X;00".
                    AlarmNumber = DataStr.Substring(7, 2);
                    AlarmNumber = MffOneAlertMsgNumber(AlarmNumber);
                    AlarmMsg = DataStr.Substring(7);
                    strResult = "HF92B0109;" + AlarmNumber + "," + AlarmMsg + ";00";
                }
            }
            return strResult;
        }

        /// <summary>
        /// Maps eight two-digit codes to 1 through 8; any other code passes through unchanged.
        /// </summary>
        private string MffOneAlertMsgNumber(string strSelect)
        {
            if (strSelect == "12") return "1";
            if (strSelect == "13") return "2";
            if (strSelect == "14") return "3";
            if (strSelect == "21") return "4";
            if (strSelect == "22") return "5";
            if (strSelect == "23") return "6";
            if (strSelect == "24") return "7";
            if (strSelect == "31") return "8";
            return strSelect;
        }

        public string MffOneToTwoAlertMsg(string DataStr)
        {
            string strResult = "";

            if (DataStr.Length >= 3)
            {
                // Drops the first three characters, so a three-character message gives an empty
                // payload field.
                strResult = "HF92B0206;" + DataStr.Substring(3) + ";00";
            }
            return strResult;
        }

        public string MffOneToTwoTestMsg(string DataStr)
        {
            string strResult = "";
            if (DataStr.Length >= 3)
            {
                // Only the leading "Z" is dropped here, unlike the three-character skip in the
                // alert message.
                strResult = "HF92B0207;1;" + DataStr.Substring(1) + ";00";
            }
            return strResult;
        }

        string MffOneToTwoBootMsg(string str)
        {
            string strResult = "";
            // Exactly "T#" gives an empty reply; any other message starting with "T" is passed on
            // unchanged.
            switch (str)
            {
                case "T#": break;
                default: strResult = str; break;
            }
            return strResult;
        }
    }

    /// <summary>
    /// The Open and Dispose() members hide rather than override the base members, so they run only
    /// when called through a MySerialPort reference.
    /// </summary>
    public class MySerialPort : SerialPort
    {
        public MySerialPort(System.ComponentModel.IContainer iC)
            : base(iC)
        { }

        /// <summary>
        /// Exceptions from opening are swallowed, so a failed open is silent and callers need to
        /// check IsOpen.
        /// </summary>
        public void Open()
        {
            try
            {
                base.Open();
                // After a successful open, the base stream's finalizer is suppressed until Dispose
                // re-registers it.
                System.GC.SuppressFinalize(this.BaseStream);
            }
            catch { }
        }

        public void Dispose()
        {
            // Goes straight to Dispose(true) without the GC.SuppressFinalize(this) call that
            // Component.Dispose() makes.
            Dispose(true);
        }

        protected override void Dispose(bool disposing)
        {
            // The port leaves its container; the container's other components stay.
            if (disposing && (this.Container != null))
            {
                try { this.Container.Remove(this); }
                catch { }
            }

            // BaseStream throws when the port is not open, hence the guard; this undoes the
            // suppression made in Open before the base dispose runs.
            try { System.GC.ReRegisterForFinalize(this.BaseStream); }
            catch { }
            try { base.Dispose(disposing); }
            catch { }
        }
    }
}
