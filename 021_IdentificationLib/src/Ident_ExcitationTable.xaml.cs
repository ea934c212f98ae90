/*
 * Hosts an editable three-column grid of frequency, excitation amplitude and settling time, and
 * converts its rows to and from lists of ExcitationTableData. Rows enter the grid from a frequency
 * sweep built from the start, end and point-count text boxes, or from SetExcitationTableData.
 * GetExcitationTableData reads them back and validates every row except the last. Transfer to and
 * from the device happens in whatever subscribes to SaveSetupDataEvent and LoadSetupDataEvent,
 * which the two buttons only raise. The begin-edit and end-edit handlers share each cell's tag to
 * color edited, unchanged and invalid cells, and every member relies on Init_Table having created
 * m_SimpleTable in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using System.Windows.Media.Animation;      // needed for easing

using Microsoft.Win32;

using System.Diagnostics;   // needed for Trace statements sent to the Output window
using System.Windows.Threading; //for dispatcher timer
using System.Windows.Forms.Integration;
using System.Windows.Forms;

using SelneNia;
using IdentificationLib;

using GeneralServicesForTools;
using UIDataControlsInteractionWithController;
using BraroFen;
using System.Drawing; //for excitation table graph


namespace IdentificationLib
{
    public partial class Ident_ExcitationTable : System.Windows.Controls.UserControl
    {
        #region Public Events//////////////////////////
        public event SimpleEvent SaveSetupDataEvent;
        public event SimpleEvent LoadSetupDataEvent;
        #endregion Public Events///////////////////////

        #region Private Members////////////////////////
        /// <summary>
        /// The grid behind the excitation table, created and configured in Init_Table; no other
        /// member checks it for null.
        /// </summary>
        private SimpleTable m_SimpleTable;       //for excitation table
        /// <summary>
        /// True only while Init_Table runs, so the begin-edit handler ignores edit events raised
        /// during setup.
        /// </summary>
        private bool m_IsFirstUpload = false;
        #endregion Private Members/////////////////////

        #region Constructor////////////////////////////////////////////
        public Ident_ExcitationTable()
        {
            InitializeComponent();
            // At start only the frequency calculation and clear buttons are usable; the other four
            // buttons are disabled and hidden.
            BTN_CalcFrequency.IsEnabled = true;
            BTN_CalcAmplitude.IsEnabled = false;
            BTN_CalcSettling.IsEnabled = false;
            BTN_ClearTable.IsEnabled = true;
            BTN_AddLine.IsEnabled = false;
            BTN_AddRange.IsEnabled = false;

            BTN_CalcAmplitude.Visibility = Visibility.Hidden;
            BTN_CalcSettling.Visibility = Visibility.Hidden;
            BTN_AddLine.Visibility = Visibility.Hidden;
            BTN_AddRange.Visibility = Visibility.Hidden;

            // Must stay in the constructor, because every handler and public method dereferences
            // m_SimpleTable, which is created here.
            Init_Table();                   //excitation frequency table
        }
        #endregion Constructor/////////////////////////////////////////

        #region XAML Handlers /////////////////////////////////////////
        #region Excitation and setup Data function

        private void BTN_SaveSetupAndExcitationTable_Click(object sender, RoutedEventArgs e)
        {   // saving exitation (and setup) data from excitation table and controls to device
            // The actual save is done by the subscriber; with no handler attached the click has no
            // effect.
            if (SaveSetupDataEvent != null)
                SaveSetupDataEvent(this, new SimpleEvent_EventArgs());
        }

        private void BTN_LoadSetupAndExcitationTable_Click(object sender, RoutedEventArgs e)
        {   //Loading excitation (and setup) data from device to excitation table and to controls
            // As with saving, the grid is only refilled if a subscriber does it, for example
            // through SetExcitationTableData.
            if (LoadSetupDataEvent != null)
                LoadSetupDataEvent(this, new SimpleEvent_EventArgs());
        }
        #endregion Excitation and setup Data function

        private void BTN_CalcFrequency_Click(object sender, RoutedEventArgs e)
        {
            double sfreq = 0, efreq = 0, nofp = 0;
            // A failed TryParse leaves the value at 0, so unreadable start or end text becomes a
            // zero frequency rather than an error; only a zero or unparsable point count stops the
            // method.
            double.TryParse(TBOX_StartFrequency.Text, out sfreq);
            double.TryParse(TBOX_EndFrequency.Text, out efreq);
            double.TryParse(TBOX_NumOfPoints.Text, out nofp);
            if (nofp == 0)
                return;

            List<ExcitationTableData> exctb = new List<ExcitationTableData>();
            ExcitationTableData exctb_row;
            double calcfreq = 0;
            calcfreq = (efreq - sfreq) / (nofp);

            // The inclusive bound produces nofp + 1 rows, so both ends appear: start 10, end 20
            // and 5 points give a step of 2 and rows 10, 12, 14, 16, 18, 20.
            for (int i = 0; i <= (nofp); i++)
            {
                exctb_row = new ExcitationTableData();
                exctb_row.Frequency = sfreq + (calcfreq * i);
                // Every row gets the same amplitude and settling time, reparsed from the start
                // boxes on each pass; unparsable text gives 0.
                double.TryParse(TBOX_StartAmplitude.Text, out exctb_row.Amplitude);
                double.TryParse(TBOX_StartSettlingTime.Text, out exctb_row.SettingTime);
                exctb.Add(exctb_row);
            }

            // The sweep replaces all existing rows rather than being appended to them.
            m_SimpleTable.DeleteAllRow();

            int z = 0;
            foreach (ExcitationTableData ett in exctb)
            {
                m_SimpleTable.AddRow();
                m_SimpleTable.SetTextToCell(z, 0, ett.Frequency.ToString("F02"));
                // Adding 0.5 and truncating rounds the amplitude, so 12.5 is shown as 13 and 12.4
                // as 12; frequency is shown with two decimals.
                m_SimpleTable.SetTextToCell(z, 1, ((int)(ett.Amplitude + 0.5)).ToString());
                m_SimpleTable.SetTextToCell(z, 2, ett.SettingTime.ToString());
                z++;
            }
        }

        /// <summary>
        /// Inserts a sweep into the existing rows instead of replacing them; an exception from
        /// Services.GetDoubleNumber on any of the three boxes ends the method with the table
        /// unchanged.
        /// </summary>
        private void CalculateFrequencies()
        {
            double startFrequency;
            double endFrequency;
            double numberOfPoints;
            try
            {
                startFrequency = Services.GetDoubleNumber(TBOX_StartFrequency.Text, "Start frequency", true);
                endFrequency = Services.GetDoubleNumber(TBOX_EndFrequency.Text, "End frequency", true);
                numberOfPoints = Services.GetDoubleNumber(TBOX_NumOfPoints.Text, "Number of points", true);
            }
            catch
            {
                return;
            }
            int tablePositionForNewFrequencies = 0;
            // With one row or fewer the position stays 0, so AddFrequencies starts inserting at
            // row 1.
            if (m_SimpleTable.NumberOfRows > 1)  //table isn't empty
            {
                tablePositionForNewFrequencies = GetTablePositionForNewFreq(startFrequency, endFrequency);
                if (tablePositionForNewFrequencies < 0)
                {
                    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16), MessBoxShowData.Instance.GetDataDescriptionByCode(130), EDialogTheme.ERROR);
                    return;
                }
            }
            AddFrequencies(startFrequency, endFrequency, numberOfPoints, tablePositionForNewFrequencies);
        }
        /// <summary>
        /// Scans rows in order, skipping cells whose frequency does not parse, and returns the row
        /// after which the new range should be inserted.
        /// </summary>
        private int GetTablePositionForNewFreq(double startFrequency, double endFrequency)
        {
            int suggestedPosition = -1;
            for (int i = 0; i < m_SimpleTable.NumberOfRows; i++)
            {
                string freqCellData = m_SimpleTable.GetTextFromCell(i, 0);
                double freq = -1; 
                try
                {
                    freq = Services.GetDoubleNumber(freqCellData, "Frequecy at row " + i.ToString(), true);
                }
                catch{continue;}

                // Example: rows 5, 10 and 30 with start 12 and end 20. Rows 0 and 1 are not above
                // 12, but row 2 is 30, which is above 12 and at least 20, so 1 is returned and the
                // sweep goes in before 30. If the first row is already above the start, 0 is
                // returned.
                if (freq > startFrequency)
                {
                    if (i == 0)
                        return 0;
                    if (suggestedPosition <= startFrequency && freq >= endFrequency)
                        return i - 1;
                }
            }
            // If no row matches, the last row's index is returned and the range goes after it.
            return (m_SimpleTable.NumberOfRows-1);
        }
        private void AddFrequencies(double startFrequency, double endFrequency, double numberOfPoints, int startRowInTable)
        {
            // Moves the insertion point to just after the returned row.
            startRowInTable++;
            // The +1 enlarges the step, so the end frequency itself is not produced: start 10, end
            // 19 and 5 points give a step of 2 and rows 10, 12, 14, 16, 18.
            double step = (endFrequency - startFrequency + 1) / numberOfPoints;
            double frequency = startFrequency;
            for (int i = startRowInTable; i < numberOfPoints + startRowInTable; i++)
            {
                // Each insert pushes later rows down, so consecutive indices keep the new rows in
                // order. Only the frequency column is filled, unformatted, and the amplitude and
                // settling-time cells stay empty.
                m_SimpleTable.InsertRow(i);
                m_SimpleTable.SetTextToCell(i, 0, frequency.ToString());
                frequency += step;
            }
        }

        private void BTN_ClearTable_Click(object sender, RoutedEventArgs e)
        {
            // Clears the cell texts through ClearTableTexts, whereas the sweep and
            // SetExcitationTableData remove rows with DeleteAllRow.
            m_SimpleTable.ClearTableTexts();
        }

        #region Excitation Table stuff
        private void Init_Table()
        {
            // Set before any configuration and reset at the end of the method, so the begin-edit
            // handler does nothing during setup.
            m_IsFirstUpload = true;
            m_SimpleTable = new SimpleTable();
            m_SimpleTable.SetCellEndEditHandler(TableCellEndEditEventHandler);
            m_SimpleTable.SetCellBeginEditHandler(TableCellBeginEditEventHandler);
            List<SimpleTableColumn> columnsList = new List<SimpleTableColumn>();

            // LanguageType 0 gives English headers and 1 gives Chinese headers, with the same
            // column names in both. Any other value leaves the list empty, so the table gets no
            // columns.
            if (SelneNia.MainMenu.LanguageType == 0)
            {
                SimpleTableColumn column = new SimpleTableColumn();
                column.ColumnName = "Frequency";
                column.ColumnHeader = "Frequency [Hz]";
                column.IsCanResize = false;
                columnsList.Add(column);

                column = new SimpleTableColumn();
                column.ColumnName = "Amplitude";
                column.ColumnHeader = "Excitation Amp. [mA]";
                column.IsCanResize = false;
                columnsList.Add(column);

                column = new SimpleTableColumn();
                column.ColumnName = "SettingTime";
                column.ColumnHeader = "Setting Time [ms]";
                column.IsCanResize = false;
                columnsList.Add(column);
            }

            if (SelneNia.MainMenu.LanguageType == 1)
            {
                SimpleTableColumn column = new SimpleTableColumn();
                column.ColumnName = "Frequency";
                column.ColumnHeader = "频率[Hz]";
                column.IsCanResize = false;
                columnsList.Add(column);

                column = new SimpleTableColumn();
                column.ColumnName = "Amplitude";
                column.ColumnHeader = "激励电流幅值[mA]";
                column.IsCanResize = false;
                columnsList.Add(column);

                column = new SimpleTableColumn();
                column.ColumnName = "SettingTime";
                column.ColumnHeader = "整定时间[ms]";
                column.IsCanResize = false;
                columnsList.Add(column);
            }

            m_SimpleTable.ColumnsList = columnsList;
            m_SimpleTable.IsRowResizable = false;
            m_SimpleTable.IsRowHeaderVisible = false;
            m_SimpleTable.IsMultiSelectAllowed = false;
            for (int i = 0; i < m_SimpleTable.NumberOfColumns; i++)
                m_SimpleTable.SetColumnWidth(i, 160);
            // Users can add and delete rows themselves, including through the context menu set up
            // next.
            m_SimpleTable.IsAllowAddRow(true);
            m_SimpleTable.IsAllowDeleteRow(true);
            m_SimpleTable.SetContextMenu();
            m_SimpleTable.SetTableTextAlignment(System.Windows.Forms.DataGridViewContentAlignment.MiddleRight);

            // The grid is visible only once it is placed into TABLE_Excitation.
            TABLE_Excitation.Child = m_SimpleTable;
            m_IsFirstUpload = false;
        }

        private void TableCellEndEditEventHandler(object sender, DataGridViewCellEventArgs e)
        {
            // Edits fired while the table is clearing are ignored, so no colors are changed.
            if (m_SimpleTable.IsClearing)
                return;
            // The cell is first colored blue, then black if its text equals the tag saved at
            // begin-edit. Blue therefore marks a changed value and black an unchanged one, and the
            // checks below can still turn the cell red.
            m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, System.Windows.Media.Colors.Blue.A, System.Windows.Media.Colors.Blue.R, System.Windows.Media.Colors.Blue.G, System.Windows.Media.Colors.Blue.B);
            string text = m_SimpleTable.GetTextFromCell(e.RowIndex, e.ColumnIndex);
            string cellTag = m_SimpleTable.GetCellTag(e.RowIndex, e.ColumnIndex) as string;
            if (cellTag == text)
                m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, System.Windows.Media.Colors.Black.A, System.Windows.Media.Colors.Black.R, System.Windows.Media.Colors.Black.G, System.Windows.Media.Colors.Black.B);
            // The frequency must parse as a nonzero double. Negative values pass this check and
            // are rejected only by GetExcitationTableData.
            if (e.ColumnIndex == 0)
            {
                double num;
                bool isParsed = double.TryParse(text, out num);
                if (!isParsed)
                {
                    m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, System.Windows.Media.Colors.Red.A, System.Windows.Media.Colors.Red.R, System.Windows.Media.Colors.Red.G, System.Windows.Media.Colors.Red.B);
                    return;
                }
                else if (num == 0)
                {
                    m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, System.Windows.Media.Colors.Red.A, System.Windows.Media.Colors.Red.R, System.Windows.Media.Colors.Red.G, System.Windows.Media.Colors.Red.B);
                    return;
                }
            }
            else
            {
                // Amplitude and settling time must parse as nonzero unsigned integers, so values
                // such as "12.5" or "-3" turn red.
                uint uintNum;
                bool isParsed = uint.TryParse(text, out uintNum);
                if (!isParsed)
                {
                    m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, System.Windows.Media.Colors.Red.A, System.Windows.Media.Colors.Red.R, System.Windows.Media.Colors.Red.G, System.Windows.Media.Colors.Red.B);
                    return;
                }
                else if (uintNum == 0)
                {
                    m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, System.Windows.Media.Colors.Red.A, System.Windows.Media.Colors.Red.R, System.Windows.Media.Colors.Red.G, System.Windows.Media.Colors.Red.B);
                    return;
                }
            }
        }

        private void TableCellBeginEditEventHandler(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (m_SimpleTable.IsClearing)
                return;
            if (m_IsFirstUpload == true)
                return;
            // The cell turns gray while it is being edited. Its current text is saved in the tag
            // so the end-edit handler can tell whether it changed.
            m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, System.Windows.Media.Colors.Gray.A, System.Windows.Media.Colors.Gray.R, System.Windows.Media.Colors.Gray.G, System.Windows.Media.Colors.Gray.B);
            m_SimpleTable.SetCellTag(e.RowIndex, e.ColumnIndex, m_SimpleTable.GetTextFromCell(e.RowIndex, e.ColumnIndex));
            return;
        }

        #endregion Excitation Table stuff
        #endregion XAML Handlers///////////////////////////////////////

        #region Methods //////////////////////////////////////////////
        /// <summary>
        /// Converts the grid text to ExcitationTableData and can fail in two ways. An unparsable
        /// cell returns null for the whole table. A parsed value of zero or less throws
        /// Ident_ExcitationTable_InvalidTableValue with the 1-based line number, so callers must
        /// handle both.
        /// </summary>
        public List<ExcitationTableData> GetExcitationTableData()
        {
            List<ExcitationTableData> excitationTableDataList = new List<ExcitationTableData>();
            List<List<string>> tableTexts = m_SimpleTable.GetTableTexts();
            int lineNumber = 0;
            foreach (List<string> tableRow in tableTexts)
            {
                lineNumber++;
                // A reference comparison with the last list entry leaves out the final row. A
                // table with only that row gives an empty list.
                if (tableTexts[tableTexts.Count-1] != tableRow) //Ignore last row
                {
                    ExcitationTableData excitationTableDate = new ExcitationTableData();

                    try { excitationTableDate.Frequency = Services.GetDoubleNumber(tableRow[0], "Frequency", true); }
                    catch{ return null;}
                    if(excitationTableDate.Frequency<=0)
                        throw new Ident_ExcitationTable_InvalidTableValue("Invalid frequency in line " + lineNumber.ToString() + " of exitation table");

                    // Amplitude and settling time are parsed as integers although they are stored
                    // as doubles.
                    try{excitationTableDate.Amplitude = Services.GetIntNumber(tableRow[1], "Excitation amplitude", true);}
                    catch{return null;}
                    if(excitationTableDate.Amplitude<=0)
                        throw new Ident_ExcitationTable_InvalidTableValue("Invalid amplitude in line " + lineNumber.ToString() + " of exitation table");
                        
                    try{excitationTableDate.SettingTime = Services.GetIntNumber(tableRow[2], "Setting time", true);}
                    catch{return null;}
                    if(excitationTableDate.SettingTime<=0)
                        throw new Ident_ExcitationTable_InvalidTableValue("Invalid setting time in line " + lineNumber.ToString() + " of exitation table");
                        
                    excitationTableDataList.Add(excitationTableDate);
                }
            }
            return excitationTableDataList;
        }

        /// <summary>
        /// A null list is ignored and the table stays as it is. Otherwise all rows are replaced,
        /// using the same formatting and amplitude rounding as the sweep button.
        /// </summary>
        public void SetExcitationTableData(List<ExcitationTableData> excitationTableDataList)
        {
            if (excitationTableDataList == null)
                return;
            m_SimpleTable.DeleteAllRow();

            int index = 0;
            foreach (ExcitationTableData excitationTableDate in excitationTableDataList)
            {
                m_SimpleTable.AddRow();
                m_SimpleTable.SetTextToCell(index, 0, excitationTableDate.Frequency.ToString("F02"));
                m_SimpleTable.SetTextToCell(index, 1, ((int)(excitationTableDate.Amplitude + 0.5)).ToString());
                m_SimpleTable.SetTextToCell(index, 2, excitationTableDate.SettingTime.ToString());
                index++;
            }
        }

        /// <summary>
        /// Set the Excitation Table is enabled or not
        /// When we not have connection to the device we need to set this table to disabled
        /// </summary>
        /// <param name="isEnabled"></param>
        public void EnableTable(bool isEnabled)
        {
            // Marks the state by recoloring all cell text, gray when disabled and black when
            // enabled.
            if (isEnabled == false)
            {
                m_SimpleTable.SetTableCellsTextColor(System.Drawing.Color.Gray);
            }
            else
            {
                m_SimpleTable.SetTableCellsTextColor(System.Drawing.Color.Black);
            }
        }
        #endregion Methods ///////////////////////////////////////////
    }
}
