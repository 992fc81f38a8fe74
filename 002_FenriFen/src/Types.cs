/*
 * Holds shared small types: constant holders used as plain ints rather than enums, a text size
 * enum, and types nested in Form1. The nested types cover connection state, where the screens came
 * from, help and monitor records, and private delegate types, one per callback signature.
 */
using System;

namespace FenriFen
{
    public delegate void IniEventHandler(int distance);

    public enum text_sizes { TEXT_SIZE_SMALLEST, TEXT_SIZE_SMALLER, TEXT_SIZE_MEDIUM, TEXT_SIZE_LARGER, TEXT_SIZE_LARGEST }

    public static class MFFTYPE
    {
        public const int MFF2 = 2;
        public const int MFF3 = 3;
    }

    public static class Units
    {
        public const int Metric = 0;
        public const int English = 1;
    }

    public static class cGage
    {
        public const int DM_Generic = 0;
    }

    public static class MonDataColumn
    {
        public const int DataText = 1;
    }

    public partial class Form1
    {
        public enum GuiSource { None, ActiveGui, LiveGuiList, FileGuiList }

        /// <summary>
        /// The values run in declaration order from None to Ready; the tests wait for Ready as the
        /// sign that connecting has finished loading.
        /// </summary>
        public enum ConnectState { None, Disconnected, LoadingGui, LoadingData, Ready }

        public class cHelpVarData
        {
            /// <summary>
            /// strHelp starts empty rather than null, so it can be compared or appended without a
            /// null check.
            /// </summary>
            public int HelpSel;
            public string strHelp = "";
        }

        /// <summary>
        /// Every string field starts empty rather than null, and every numeric field starts at zero
        /// until it is filled in.
        /// </summary>
        public class cMonitorData
        {
            public string Name = "";
            public int UnitsSel;
            public int LimitsSel;
            public int EnableIndex;
            public int HelpIndex;
            public string strReplace = "";
            public int RawValue;
            public double DisplayValue;
            public string DisplayText = "";
            public string strArcMathFA = "";
            public string strArcMathFB = "";
            public string strArcMathBA = "";
            public string strArcMathBB = "";
            public string strBlinkMath = "";
        }

        private delegate void CaptureNotesCallback();
        private delegate void DecodePgnCallback(string Buff, bool LiveUnit);
        private delegate void DisconnectCallback();
        private delegate void LaunchSelriRixCallback();
        private delegate void TransferIconsCallback(bool enabled);
        private delegate void UpdatePortListCallback();
        private delegate void UserMessageCallback(string strMsg);
        private delegate void XferFileCallback();
        private delegate void XferProgressCallback(int bytes);
    }
}
