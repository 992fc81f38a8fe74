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
        void InitializePlot() { throw new NotImplementedException(); }
        void AddPlotScreen(cPlotScreen page) { throw new NotImplementedException(); }
        void LoadPlotScreen() { throw new NotImplementedException(); }
        void RemovePlotScreens() { throw new NotImplementedException(); }
        void LoadPlotMonitor() { throw new NotImplementedException(); }
        static void PlotUpDate() { throw new NotImplementedException(); }
        void PlotInvalidate() { throw new NotImplementedException(); }
        void ReDrawPlots() { throw new NotImplementedException(); }
        void PlotColorDefaults() { throw new NotImplementedException(); }
        void DecodePlotColor(string value) { throw new NotImplementedException(); }
        void WritePlotColor(StreamWriter sw) { throw new NotImplementedException(); }
        void ImportPlot(string[] lines) { throw new NotImplementedException(); }
        string GetPlotExport(cPlotScreen plot, int plotVarSel, int[] tabPos) { throw new NotImplementedException(); }
        static cXyList GetPlotTraceData(int plotVarSel, int trace) { throw new NotImplementedException(); }
        static cPlotVarData GetPlotVarItem(int plotVarSel) { throw new NotImplementedException(); }
        static int GetPlotVarTraceCnt(int plotVarSel) { throw new NotImplementedException(); }
        static cTraceData GetPlotVarTraceItem(int plotVarSel, int trace) { throw new NotImplementedException(); }
        int GetPlotVarPointCnt(int plotVarSel, int trace) { throw new NotImplementedException(); }
        int GetPlotXferTraceCnt(int plotVarSel) { throw new NotImplementedException(); }
        static void PlotDataToPlotVar(int plotVarSel, cPlotData data, int trace) { throw new NotImplementedException(); }
        static string GetGridVar(int gridSel) { throw new NotImplementedException(); }
        void SaveGridVar(int gridSel, string text) { throw new NotImplementedException(); }
        public static int[] GetCustomColors() { throw new NotImplementedException(); }
        public static void PutCustomColors(int[] colors) { throw new NotImplementedException(); }
        void DecodeCustomColors(string value) { throw new NotImplementedException(); }
        string EncodeCustomColors() { throw new NotImplementedException(); }
        void AddNotesScreen(cNotesScreen page) { throw new NotImplementedException(); }
        void RemoveNoteScreens() { throw new NotImplementedException(); }
        void TrySaveNotes() { throw new NotImplementedException(); }
        static cTableVariable GetTableVarItem(int tableVarSel) { throw new NotImplementedException(); }
        static int ReserveTableVar() { throw new NotImplementedException(); }
        string GetTableDataText(int tableVarSel, int col, int row) { throw new NotImplementedException(); }
        bool SetTableDataText(int tableVarSel, int col, int row, double value) { throw new NotImplementedException(); }
        public partial class cPlotScreen
        {
            void DrawButtonBox(DataGridViewCellPaintingEventArgs e) { throw new NotImplementedException(); }
            void DrawRadioButton(DataGridViewCellPaintingEventArgs e, bool access) { throw new NotImplementedException(); }
            void DrawCheckBox(DataGridViewCellPaintingEventArgs e, bool access) { throw new NotImplementedException(); }
            void DrawColorBox(DataGridViewCellPaintingEventArgs e, bool access) { throw new NotImplementedException(); }
        }
    }
}
