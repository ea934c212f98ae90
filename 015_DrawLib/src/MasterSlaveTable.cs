/*
 * Wraps a two-column master/slave grid: Init_MasterSlave builds it and hooks its edit events, and
 * every other member works on that grid, so Init must run first. ValidatNewValue checks edited
 * master cells: the first row must be 0, and later rows must be above 0 and strictly above the row
 * before. Failures get red text and a warning dialog; passes get black text. SetValues fills the
 * grid from lists, while GetMasterSlaveFromTable reads it back and throws ArgumentException on
 * text that does not parse.
 */
using System;
using System.Collections.Generic;
using GeneralServicesForTools;
using System.Windows.Forms;
using System.Windows;
using BraroFen;
using SelneNia;


namespace DrawLib
{
    public class MasterSlaveTable
    {
        /// <summary>
        /// The grid all members work on; it is null until Init_MasterSlave runs.
        /// </summary>
        SimpleTable         m_SimpleTable_MasterSlave;
        /// <summary>
        /// Set true by Init_MasterSlave; while true, starting a cell edit leaves the cell's color
        /// and tag untouched.
        /// </summary>
        bool                m_IsFirstUpload_MasterSlave;
        /// <summary>
        /// Copy of the isRawDataTable argument; that argument also decides whether the master
        /// column is editable.
        /// </summary>
        bool                m_IsRawDataTable;
        /// <summary>
        /// When true, each finished cell edit turns that cell's text royal blue.
        /// </summary>
        bool                m_IsChangeColorOnRowEdit;

        /// <summary>
        /// Returns false when a master rule fails; the failing validator has already shown its
        /// warning and turned the text red. An empty cell passes at once, and slave column cells
        /// skip all checks and just get black text.
        /// </summary>
        public bool ValidatNewValue(int row, int col)
        {
            string masterValueStr = m_SimpleTable_MasterSlave.GetTextFromCell(row, col);
            double masterValue;
            // The parse result is ignored, so unparsable text is treated as 0. For example, "abc"
            // in row 3 becomes 0 and fails the larger-than-zero check.
            double.TryParse(masterValueStr, out masterValue);

            if (masterValueStr == "")
            {
                return true;
            }

            bool isOkForAddNewValue = true;
            if (col == 0)   // validate master table
            {
                // Using &= rather than && runs all three validators. Each one skips the cases the
                // others handle, so at most one of them fails and shows a dialog for a given cell.
                isOkForAddNewValue = ValidateFirstMasterValue(row, col, masterValue);
                isOkForAddNewValue &= ValidateMasterValueIsLargerThanZero(row, col, masterValue);
                isOkForAddNewValue &= ValidateMasterValueIsLargerThanPreviouse(row, col, masterValue);
            }

            if (isOkForAddNewValue)
            {
                // A passing cell is set back to black, which clears an earlier red, gray or blue
                // mark.
                m_SimpleTable_MasterSlave.SetCellForeColor(row, col, (int)System.Windows.Media.Colors.Black.A, (int)System.Windows.Media.Colors.Black.R, (int)System.Windows.Media.Colors.Black.G, (int)System.Windows.Media.Colors.Black.B);
            }

            return isOkForAddNewValue;
        }


        /// <summary>
        /// Applies only to the top-left cell, which must hold exactly 0. For example, 5 shows a
        /// warning, turns the cell red and returns false.
        /// </summary>
        private bool ValidateFirstMasterValue(int row, int col, double value)
        {
            if (row != 0 || col != 0) // let other validators decides
            {
                return true;
            }

            if (value != 0)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(12), MessBoxShowData.Instance.GetDataDescriptionByCode(113), EDialogTheme.ERROR, "", "", false);
                m_SimpleTable_MasterSlave.SetCellForeColor(row, col, (int)System.Windows.Media.Colors.Red.A, (int)System.Windows.Media.Colors.Red.R, (int)System.Windows.Media.Colors.Red.G, (int)System.Windows.Media.Colors.Red.B);
                return false;
            }

            return true;
        }


        /// <summary>
        /// For master cells below the first row, rejects values of 0 or less.
        /// </summary>
        private bool ValidateMasterValueIsLargerThanZero(int row, int col, double value)
        {
            if (row == 0 && col == 0)    // let other validators decides
            {
                return true;
            }

            if (col == 1)   // let other validators decides
            {
                return true;
            }

            if (value <= 0) // The key value isn't larger than zero
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(12), MessBoxShowData.Instance.GetDataDescriptionByCode(116), EDialogTheme.ERROR, "", "", false);
                m_SimpleTable_MasterSlave.SetCellForeColor(row, col, (int)System.Windows.Media.Colors.Red.A, (int)System.Windows.Media.Colors.Red.R, (int)System.Windows.Media.Colors.Red.G, (int)System.Windows.Media.Colors.Red.B);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Compares with the master cell one row up, and equal values fail too: rows 0, 10, 10
        /// reject the second 10. Values of 0 or less are left to the zero check so that only one
        /// warning appears.
        /// </summary>
        private bool ValidateMasterValueIsLargerThanPreviouse(int row, int col, double value)
        {
            if (row == 0 && col == 0) // let other validators decides
            {
                return true;
            }

            if (col == 1)   // let other validators decides
            {
                return true;
            }

            if (value <= 0) // let other validators decides
            {
                return true;
            }

            string prevMasterValueStr = m_SimpleTable_MasterSlave.GetTextFromCell(row - 1, col);
            double prevMasterValue;
            // Empty or unparsable text above counts as 0, so any positive value passes against it.
            double.TryParse(prevMasterValueStr, out prevMasterValue);

            if (prevMasterValue >= value)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(12), MessBoxShowData.Instance.GetDataDescriptionByCode(115), EDialogTheme.ERROR, "", "", false);
                m_SimpleTable_MasterSlave.SetCellForeColor(row, col, (int)System.Windows.Media.Colors.Red.A, (int)System.Windows.Media.Colors.Red.R, (int)System.Windows.Media.Colors.Red.G, (int)System.Windows.Media.Colors.Red.B);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a new grid, resets the flags and returns the grid so the caller can place it.
        /// When isRawDataTable is false, the master column is read-only. isAlowAddRemove switches
        /// row adding, row deleting and the context menu together.
        /// </summary>
        public SimpleTable Init_MasterSlave(bool isRawDataTable, bool isAlowAddRemove, bool isChangeColorOnRowEdit)
        {
            m_IsChangeColorOnRowEdit = isChangeColorOnRowEdit;
            m_IsRawDataTable = isRawDataTable;
            m_IsFirstUpload_MasterSlave = true;
            m_SimpleTable_MasterSlave = new SimpleTable();

            m_SimpleTable_MasterSlave.SetCellEndEditHandler(new DataGridViewCellEventHandler(this.TableCellEndEditEventHandler_MasterSlave));
            m_SimpleTable_MasterSlave.SetCellBeginEditHandler(new DataGridViewCellCancelEventHandler(this.TableCellBeginEditEventHandler_MasterSlave));


            // The handler only shows a warning; it does not cancel or change anything.
            m_SimpleTable_MasterSlave.DeletingUnCommitedRow += new SimpleEvent(DeletingUnCommitedRowHandler);

            List<SimpleTableColumn> table_MasterSlave_Header = new List<SimpleTableColumn>();
            SimpleTableColumn column = new SimpleTableColumn();

            // Header text follows the UI language; for any other language neither branch sets the
            // name or header.
            if (SelneNia.MainMenu.LanguageType == 0)       //English
            {
                column.ColumnName = "Master";
                column.ColumnHeader = "Master";
            }
            else if (SelneNia.MainMenu.LanguageType == 1)   //Chinese
            {
                column.ColumnName = "Master";
                column.ColumnHeader = "主轴";
            }
            column.IsCanResize = false;
            column.IsReadOnly = !isRawDataTable;
            column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            table_MasterSlave_Header.Add(column);
            column = new SimpleTableColumn();  // Clear

            if (SelneNia.MainMenu.LanguageType == 0)       //English
            {
                column.ColumnName = "Slave";
                column.ColumnHeader = "Slave";
            }
            else if (SelneNia.MainMenu.LanguageType == 1)   //Chinese
            {
                column.ColumnName = "Slave";
                column.ColumnHeader = "从轴";
            }

            column.IsCanResize = false;
            column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            table_MasterSlave_Header.Add(column);

            //Now we can init the 'Master/Slave' table
            m_SimpleTable_MasterSlave.ColumnsList = table_MasterSlave_Header;
            m_SimpleTable_MasterSlave.IsRowResizable = false;
            m_SimpleTable_MasterSlave.IsRowHeaderVisible = true;
            m_SimpleTable_MasterSlave.IsMultiSelectAllowed = false;

            for (int i = 0; i < m_SimpleTable_MasterSlave.NumberOfColumns; i++)
            {
                // Every column gets the same fixed width of 107.
                m_SimpleTable_MasterSlave.SetColumnWidth(i, 107);
            }

            m_SimpleTable_MasterSlave.IsAllowAddRow(isAlowAddRemove);
            m_SimpleTable_MasterSlave.IsAllowDeleteRow(isAlowAddRemove);

            if (isAlowAddRemove)
            {
                m_SimpleTable_MasterSlave.SetContextMenu();
            }

            m_SimpleTable_MasterSlave.SetTableTextAlignment(System.Windows.Forms.DataGridViewContentAlignment.MiddleRight);

            return m_SimpleTable_MasterSlave;
        }

        /// <summary>
        /// Marks edited cells blue only when the flag is set; a later ValidatNewValue pass turns
        /// them black.
        /// </summary>
        private void TableCellEndEditEventHandler_MasterSlave(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            if (m_IsChangeColorOnRowEdit)
            {
                m_SimpleTable_MasterSlave.SetCellForeColor(e.RowIndex, e.ColumnIndex, (int)System.Windows.Media.Colors.RoyalBlue.A, (int)System.Windows.Media.Colors.RoyalBlue.R, (int)System.Windows.Media.Colors.RoyalBlue.G, (int)System.Windows.Media.Colors.RoyalBlue.B);
            }
        }

        /// <summary>
        /// Unless the table is clearing or still on its first upload, the cell turns gray and its
        /// current text is saved in the cell tag. This keeps the value the cell had before the
        /// edit.
        /// </summary>
        private void TableCellBeginEditEventHandler_MasterSlave(object sender, System.Windows.Forms.DataGridViewCellCancelEventArgs e)
        {
            if (m_SimpleTable_MasterSlave.IsClearing)   // Ignore the first nulling event
            {
                return;
            }

            if (m_IsFirstUpload_MasterSlave)
            {
                return;
            }

            m_SimpleTable_MasterSlave.SetCellForeColor(e.RowIndex, e.ColumnIndex, (int)System.Windows.Media.Colors.Gray.A, (int)System.Windows.Media.Colors.Gray.R, (int)System.Windows.Media.Colors.Gray.G, (int)System.Windows.Media.Colors.Gray.B);
            m_SimpleTable_MasterSlave.SetCellTag(e.RowIndex, e.ColumnIndex, m_SimpleTable_MasterSlave.GetTextFromCell(e.RowIndex, e.ColumnIndex));
        }

        public SimpleTable GetTable()
        {
            return m_SimpleTable_MasterSlave;
        }

        /// <summary>
        /// Sets all cell text to gray when disabled and to black when enabled, which also
        /// overwrites any red or blue marks.
        /// </summary>
        public void EnableTable(bool isEnabled)
        {
            m_SimpleTable_MasterSlave.EnableTable(isEnabled);
            if (!isEnabled)
            {
                m_SimpleTable_MasterSlave.SetTableCellsTextColor(System.Drawing.Color.Gray);
            }
            else
            {
                m_SimpleTable_MasterSlave.SetTableCellsTextColor(System.Drawing.Color.Black);
            }
        }

        /// <summary>
        /// Replaces all rows, but a null or empty slave list leaves the table as it is. Rows run to
        /// the shorter list, so 5 master steps and 4 slave values give 4 rows. masterSubs must not
        /// be null when slaveValues has items.
        /// </summary>
        public void SetValues(List<double> masterSubs, List<double> slaveValues)
        {
            if (slaveValues == null || slaveValues.Count == 0)
            {
                return;
            }

            m_SimpleTable_MasterSlave.DeleteAllRow();
            for (int raw = 0; raw < masterSubs.Count && raw < slaveValues.Count; raw++)
            {
                double masterVal = masterSubs[raw];
                double slaveVal = slaveValues[raw];
                m_SimpleTable_MasterSlave.AddRow();
                // ToString and the TryParse in GetMasterSlaveFromTable both use the current
                // culture, so written values read back the same.
                m_SimpleTable_MasterSlave.SetTextToCell(raw, 0, masterVal.ToString());
                m_SimpleTable_MasterSlave.SetTextToCell(raw, 1, slaveVal.ToString());
            }
        }

        /// <exception cref="ArgumentException"/>
        public void GetMasterSlaveFromTable(ref List<double> master, ref List<double> slave)
        {
            // Appends to the caller's lists without clearing them first and skips rows where both
            // cells are empty. A row with only one empty cell throws, because "" does not parse.
            // The exception message is the 1-based row and the bad text, for example "3;abc" for
            // row index 2.
            List<List<string>> tableData = m_SimpleTable_MasterSlave.GetTableTexts();
            for (int i = 0; i < tableData.Count; i++)
            {
                List<string> recordStr = tableData[i];
                if (recordStr[0] == "" && recordStr[1] == "")    // both master and slave are empty
                {
                    continue;
                }

                double masterValue;
                bool isParsed = double.TryParse(recordStr[0], out masterValue);
                if (!isParsed)
                {
                    int row = i + 1;
                    throw new ArgumentException(row.ToString() + ";" + recordStr[0]);
                }

                double slaveValue;
                isParsed = double.TryParse(recordStr[1], out slaveValue);
                if (!isParsed)
                {
                    throw new ArgumentException((i + 1).ToString() + ";" + recordStr[1]);
                }

                // Both lists grow together, so they stay the same length and in table order.
                master.Add(masterValue);
                slave.Add(slaveValue);
            }
        }

        /// <summary>
        /// ATTENTION: ASSUMES THE TABLE HAS A 'ROW-HEADER'
        /// </summary>
        /// <returns></returns>
        public double GetLastMasterValue()
        {
            // With 6 rows this reads row index 4; an empty or unparsable cell gives 0.
            string masterValStr = m_SimpleTable_MasterSlave.GetTextFromCell(m_SimpleTable_MasterSlave.NumberOfRows - 2, 0); // last raw is for 'new line creator' -> Nothing interesting
            double lastMaterValue;
            double.TryParse(masterValStr, out lastMaterValue);

            return lastMaterValue;
        }

        public void ClearTable()
        {
            m_SimpleTable_MasterSlave.DeleteAllRow();
        }

        public int GetNumberOfRows()
        {
            return m_SimpleTable_MasterSlave.NumberOfRows;
        }

        /// <summary>
        /// Resets one cell's text to black, the same color ValidatNewValue gives a passing cell.
        /// </summary>
        public void SetCellColor(int row, int col)
        {
            m_SimpleTable_MasterSlave.SetCellForeColor(row, col, (int)System.Windows.Media.Colors.Black.A, (int)System.Windows.Media.Colors.Black.R, (int)System.Windows.Media.Colors.Black.G, (int)System.Windows.Media.Colors.Black.B);
        }

        private void DeletingUnCommitedRowHandler(object sender, SimpleEvent_EventArgs e)
        {
            ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(12), MessBoxShowData.Instance.GetDataDescriptionByCode(114), EDialogTheme.ERROR, "", "", false);
        }
    }
}
