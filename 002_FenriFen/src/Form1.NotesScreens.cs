using System;
using System.Windows.Forms;

namespace FenriFen
{
    public partial class Form1 : Form
    {
        #region Notes Screens
        private void AddNotesScreen(cNotesScreen NotesPage)
        {
            // InitializeNotes allocates 100 slots.
            if (ActiveNotes < MaxNotes)
            {
                NotesScnList[ActiveNotes++] = NotesPage;
            }
            else
            {
                ShowErrorMsg("Exceeded Max Notes Screen List");
            }
        }

        private void RemoveNoteScreens()
        {
            // Disposes from the last page down and leaves ActiveNotes at 0.
            while (ActiveNotes > 0)
            {
                ActiveNotes = ActiveNotes - 1;
                NotesScnList[ActiveNotes].Dispose();
            }
        }

        /// <summary>
        /// On close the notes idle time is not waited for: pending notes edits are marked as an
        /// edit at once, and sent while the live connection is Ready, as NotesUpDate does.
        /// </summary>
        private void TrySaveNotes()
        {
            if (NotesEditDirty == true)
            {
                NotesIdleSec = 0;
                NotesEditDirty = false;
                Form1.EditDirty = true;
                if (Form1.LiveConnectState == Form1.ConnectState.Ready)
                    Form1.EditXfer = true;
            }
        }
        #endregion

        #region Table Variables
        //*******************************************************************
        /// <summary>
        /// Table selectors are 1-based. 0, negatives or anything beyond the allocated count give
        /// null.
        /// </summary>
        public static cTableVariable GetTableVarItem(int TableVarSel)
        {
            if ((TableVarSel > 0) && (TableVarSel <= TableVarActive))
            {
                return (TableVarList[TableVarSel - 1]);
            }
            return (null);
        }
        //*******************************************************************
        /// <summary>
        /// Returns the new count, which is also the 1-based selector of the table just created,
        /// or 0 once 99 tables exist.
        /// </summary>
        public static int ReserveTableVar()
        {
            if (TableVarActive < 99)
            {
                TableVarList[TableVarActive] = new cTableVariable();
                TableVarActive++;
                return (TableVarActive);
            }
            ShowErrorMsg("Exceeded Max Table Variable List");
            return 0;
        }
        //*******************************************************************
        /// <summary>
        /// One table value in display units. Takes the selects of GetTableDataPt: -1 on the row
        /// gives a column header (x units), -1 on the column a row header (y units).
        /// </summary>
        private string GetTableDataText(int TableVarSel, int xColSel, int yRowSel)
        {
            int UnitSel = GetTableDataUnitSel(TableVarSel);
            int LimitSel = GetTableDataLimitSel(TableVarSel);
            if (yRowSel == -1)
            {
                UnitSel = GetTablexUnitSel(TableVarSel);
                LimitSel = GetTablexLimitSel(TableVarSel);
            }
            if (xColSel == -1)
            {
                UnitSel = GetTableyUnitSel(TableVarSel);
                LimitSel = GetTableyLimitSel(TableVarSel);
            }
            //
            double DisplayData = ForwardMath(GetTableDataPt(TableVarSel, xColSel, yRowSel), UnitSel, LimitSel);
            return DisplayData.ToString(GetFmtStr(UnitSel, LimitSel), CultureUs);
        }
        //*******************************************************************
        /// <summary>
        /// Stores one imported display value. Selects outside the table, such as the blank and
        /// spacer fields of an import line, are skipped and return true. A value out of its unit
        /// range is reported and returns false.
        /// </summary>
        private bool SetTableDataText(int TableVarSel, int xColSel, int yRowSel, double Data)
        {
            int ColCnt = GetTableVarColCnt(TableVarSel);
            int RowCnt = GetTableVarRowCnt(TableVarSel);
            int UnitSel;
            int LimitSel;
            //
            if ((xColSel > 0) && (xColSel <= ColCnt) && (yRowSel > 0) && (yRowSel <= RowCnt))
            {
                UnitSel = GetTableDataUnitSel(TableVarSel);
                LimitSel = GetTableDataLimitSel(TableVarSel);
            }
            else if ((yRowSel == -1) && (xColSel > 0) && (xColSel <= ColCnt))
            {
                UnitSel = GetTablexUnitSel(TableVarSel);
                LimitSel = GetTablexLimitSel(TableVarSel);
            }
            else if ((xColSel == -1) && (yRowSel > 0) && (yRowSel <= RowCnt))
            {
                UnitSel = GetTableyUnitSel(TableVarSel);
                LimitSel = GetTableyLimitSel(TableVarSel);
            }
            else
            {
                return true;
            }
            //
            int BinData = ReverseMath(Data, UnitSel, LimitSel);
            int MinData = GetUnitsMin(UnitSel, LimitSel);
            int MaxData = GetUnitsMax(UnitSel, LimitSel);
            if ((BinData < MinData) || (BinData > MaxData))
            {
                string strMin = ForwardMath(MinData, UnitSel, LimitSel).ToString(GetFmtStr(UnitSel, LimitSel));
                string strMax = ForwardMath(MaxData, UnitSel, LimitSel).ToString(GetFmtStr(UnitSel, LimitSel));
                string ErrorMsg = "File import: value out of range" + "\n" +
                                  "Column " + xColSel.ToString() + ", Row " + yRowSel.ToString() + "\n" +
                                  "Range " + strMin + " to " + strMax + "\n" +
                                  "Import value " + Data.ToString(GetFmtStr(UnitSel, LimitSel));
                ShowImportError(ErrorMsg, false);
                return false;
            }
            //
            SetTableDataPt(TableVarSel, xColSel, yRowSel, BinData);
            return true;
        }
        #endregion
    }
}
