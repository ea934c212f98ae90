/*
 * Shows a table of per-measurement quality values with a checkbox per row, and lets the user load
 * and save graph files for the chart data stored in LoadedGraphsData under the key GraphParent.
 * Ticking or clearing a checkbox adds or removes that measurement's gain and phase lines on the
 * stored charts, then raises LoadGraphEvent so a listener can redraw them. Load only picks an .afr
 * file, remembers its folder in settings and raises LoadGraphFromFileEvent with the full path, so
 * the listener does the reading. Save and Save As write the whole graph through GraphFileHandler,
 * while Save with isNewFile false appends only the newest data source. The collapsed
 * TBOX_GraphFile holds the current full path and is the state that Save, GraphFileName and
 * FileName share, and GraphParent must be set before any chart or save call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using SelneNia;
using BraroFen;
using Charter;
using GeneralServicesForTools;
using IdentificationLib;

namespace VibrationLib
{
    /// <summary>
    /// Interaction logic for Management.xaml
    /// </summary>
    public partial class Management : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Created in Init, which the constructor calls, and used by every table method in this
        /// class.
        /// </summary>
        private SimpleTable m_SimpleTable;
        /// <summary>
        /// Row i of the table is read as entry i of this list when a checkbox is clicked, so rows
        /// must be added in list order, as SetDataToTable does.
        /// </summary>
        private List<IdentificationGraphTableData> m_TableDataList;

        /// <summary>
        /// Defines the columns in a fixed order: checkbox at index 0, then number, max harmonic
        /// quality, its frequency, max noise quality and its frequency; the indexes 0 to 5 used in
        /// the other methods depend on this order.
        /// </summary>
        public void Init()
        {
            m_SimpleTable = new SimpleTable();

            m_SimpleTable.SetCellEndEditHandler(TableCellEndEditEventHandler);
            m_SimpleTable.SetCellBeginEditHandler(TableCellBeginEditEventHandler);
            m_SimpleTable.CellContentClickedEvent += new System.Windows.Forms.DataGridViewCellEventHandler(dataGridView1_CellContentClick);

            m_SimpleTable.DeletingUnCommitedRow += DeletingUnCommitedRowHandler;

            List<SimpleTableColumn> columnsList = new List<SimpleTableColumn>();

            SimpleTableColumn simpleTableColumn = new SimpleTableColumn();
            simpleTableColumn.ColumnName = "ShowVector";
            simpleTableColumn.ColumnHeader = "Show";
            simpleTableColumn.IsCanResize = false;
            simpleTableColumn.IsReadOnly = false;
            simpleTableColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            simpleTableColumn.IsCheckBoxColumn = true;
            columnsList.Add(simpleTableColumn);

            simpleTableColumn = new SimpleTableColumn();
            simpleTableColumn.ColumnName = "Noumber";
            simpleTableColumn.ColumnHeader = "No.";
            simpleTableColumn.IsCanResize = false;
            simpleTableColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            columnsList.Add(simpleTableColumn);

            simpleTableColumn = new SimpleTableColumn();
            simpleTableColumn.ColumnName = "MaxHarmonicQuality";
            simpleTableColumn.ColumnHeader = "Max Harmonic Quality";
            simpleTableColumn.IsCanResize = false;
            simpleTableColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            columnsList.Add(simpleTableColumn);

            simpleTableColumn = new SimpleTableColumn();
            simpleTableColumn.ColumnName = "FreqForMaxHarmonicQuality";
            simpleTableColumn.ColumnHeader = "Freq. For Max Harmonic Quality [Hz]";
            simpleTableColumn.IsCanResize = false;
            simpleTableColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            columnsList.Add(simpleTableColumn);

            simpleTableColumn = new SimpleTableColumn();
            simpleTableColumn.ColumnName = "MaxNoiseQuality";
            simpleTableColumn.ColumnHeader = "Max Noise Quality [%]";
            simpleTableColumn.IsCanResize = false;
            simpleTableColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            simpleTableColumn.IsChangeColumnHeaderAlignment = true;
            simpleTableColumn.ColumnHeaderAlignment = System.Windows.Forms.DataGridViewContentAlignment.BottomCenter;
            columnsList.Add(simpleTableColumn);

            simpleTableColumn = new SimpleTableColumn();
            simpleTableColumn.ColumnName = "FreqForMaxNoiseQuality";
            simpleTableColumn.ColumnHeader = "Freq. For Max Noise Quality [Hz]";
            simpleTableColumn.IsCanResize = false;
            simpleTableColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            columnsList.Add(simpleTableColumn);

            m_SimpleTable.ColumnsList = columnsList;
            m_SimpleTable.IsRowResizable = false;
            m_SimpleTable.IsRowHeaderVisible = false;
            m_SimpleTable.IsMultiSelectAllowed = false;

            // Only the first four columns get a fixed width; columns 4 and 5 keep the table's
            // default width.
            m_SimpleTable.SetColumnWidth(0, 50);
            m_SimpleTable.SetColumnWidth(1, 50);
            m_SimpleTable.SetColumnWidth(2, 90);
            m_SimpleTable.SetColumnWidth(3, 90);

            // Rows come only from code, so the user can neither add nor delete them.
            m_SimpleTable.IsAllowAddRow(false);
            m_SimpleTable.IsAllowDeleteRow(false);
            m_SimpleTable.SetTableTextAlignment(System.Windows.Forms.DataGridViewContentAlignment.MiddleRight);
        }

        #region Table Event Handlers
        private void TableCellEndEditEventHandler(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Grays the cell text and stores the cell's current text in its tag, so the value from
        /// before the edit can be read back later; SetCellColor turns the text black again.
        /// </summary>
        private void TableCellBeginEditEventHandler(object sender, System.Windows.Forms.DataGridViewCellCancelEventArgs e)
        {
            // Skipped while the table is clearing, so deleting rows does not restyle or tag cells.
            if (m_SimpleTable.IsClearing)
                return;
            m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Gray.A, Colors.Gray.R, Colors.Gray.G, Colors.Gray.B);
            m_SimpleTable.SetCellTag(e.RowIndex, e.ColumnIndex, m_SimpleTable.GetTextFromCell(e.RowIndex, e.ColumnIndex));
            
        }

        public SimpleTable GetTable()
        {
            return m_SimpleTable;
        }

        public void EnableTable(bool isEnabled)
        {
            m_SimpleTable.EnableTable(isEnabled);

            // The text color follows the enabled state, gray when disabled and black when enabled.
            if (!isEnabled)
                m_SimpleTable.SetTableCellsTextColor(System.Drawing.Color.Gray);
            else
                m_SimpleTable.SetTableCellsTextColor(System.Drawing.Color.Black);
        }
        #endregion

        /// <summary>
        /// Only column 0, the checkbox, reacts, and the value read is the checkbox's new state: for
        /// example, ticking the row whose IdentificationNumber is 3 adds the gain and phase lines
        /// for measurement 3, and clearing it removes them.
        /// </summary>
        private void dataGridView1_CellContentClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 0)
            {
                bool isUsed = m_SimpleTable.GetCheckBoxCellValue(e.RowIndex, e.ColumnIndex);
                if (!isUsed)
                    RemoveLineFromChart(m_TableDataList[e.RowIndex].IdentificationNumber);
                else
                    AddLineFromChart(m_TableDataList[e.RowIndex].IdentificationNumber);
                // Raised after both adding and removing, so the listener can redraw in either
                // case.
                if (LoadGraphEvent != null)
                    LoadGraphEvent(this, new SimpleEvent_EventArgs());
            }
        }

        /// <summary>
        /// Rebuilds the table from m_TableDataList; AddRow appends at the end, so the new row's
        /// index is always NumberOfRows - 1.
        /// </summary>
        private void SetDataToTable()
        {
            ClearTable();

            foreach (IdentificationGraphTableData data in m_TableDataList)
            {
                m_SimpleTable.AddRow();
                int rowIndex = m_SimpleTable.NumberOfRows - 1;
                m_SimpleTable.SetCheckBoxCellValue(rowIndex, 0,data.IsUsed);
                m_SimpleTable.SetTextToCell(rowIndex, 1,data.IdentificationNumber.ToString());
                m_SimpleTable.SetTextToCell(rowIndex, 2,data.MaxHarmonicsQuality.ToString());
                m_SimpleTable.SetTextToCell(rowIndex, 3,data.FreqForMaxHarmonicsQuality.ToString());
                m_SimpleTable.SetTextToCell(rowIndex, 4,data.MaxNoiseQuality.ToString());
                m_SimpleTable.SetTextToCell(rowIndex, 5,data.FreqForMaxNoiseQuality.ToString());
            }
            return;
        }

        public void ClearTable()
        {
            m_SimpleTable.DeleteAllRow();
        }

        public int GetNumberOfRows()
        {
            return m_SimpleTable.NumberOfRows;
        }

        public void SetCellColor(int row, int col)
        {
            m_SimpleTable.SetCellForeColor(row, col, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
        }

        /// <summary>
        /// Shows a modal message from the message table instead of letting the uncommitted row be
        /// deleted silently.
        /// </summary>
        private void DeletingUnCommitedRowHandler(object sender, SimpleEvent_EventArgs e)
        {
            ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16), MessBoxShowData.Instance.GetDataDescriptionByCode(114), EDialogTheme.INFO,"","",false);
        }
      
        public event SimpleEvent LoadGraphFromFileEvent;
        public event SimpleEvent LoadGraphEvent;
        public event SimpleEvent AddVerticalMarkersEvent;

        public Management()
        {
            InitializeComponent();


            Init();
        }

        /// <summary>
        /// A missing settings tag is swallowed, so the dialog opens in its default folder the first
        /// time. Cancelling leaves the path, label and settings unchanged.
        /// </summary>
        private void BTN_LoadGraph_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
            fileDialog.Filter = "Graph file|*.afr";
            try
            {
                fileDialog.InitialDirectory = SettingsHandler.Instance.GetSettingsData("IdentificationGraphFile_LoadGraph_StartDirectory");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
            }

            if (fileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            string startDirectory = System.IO.Path.GetDirectoryName(fileDialog.FileName);
            SettingsHandler.Instance.SetSettingsData("IdentificationGraphFile_LoadGraph_StartDirectory", startDirectory);

            TBOX_GraphFile.Text = fileDialog.FileName;
            LABEL_GraphFile.Content = Path.GetFileName(fileDialog.FileName);
            // The event carries the full path; this control does not read the file itself.
            if (LoadGraphFromFileEvent != null)
                LoadGraphFromFileEvent(this, new SimpleEvent_EventArgs(TBOX_GraphFile.Text));
        }

        /// <summary>
        /// Asks for a file only when no path is stored yet; otherwise it writes straight over the
        /// current file without asking.
        /// </summary>
        private void BTN_Save_Click(object sender, RoutedEventArgs e)
        {
            string fileName = TBOX_GraphFile.Text;

            if (fileName == "")
            {
                System.Windows.Forms.SaveFileDialog fileDialog = new System.Windows.Forms.SaveFileDialog();
                fileDialog.Filter = "Graph file|*.afr";
                try
                {
                    fileDialog.InitialDirectory = SettingsHandler.Instance.GetSettingsData("VibrationsGraphFile_Save_StartDirectory");
                }
                catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
                {
                }

                if (fileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                string startDirectory = System.IO.Path.GetDirectoryName(fileDialog.FileName);
                SettingsHandler.Instance.SetSettingsData("VibrationsGraphFile_Save_StartDirectory", startDirectory);
                fileName = fileDialog.FileName;
            }

            Save(fileName);
        }


        /// <summary>
        /// Returns without writing when LoadedGraphsData holds nothing under GraphParent. With
        /// isNewFile true it stores the path, updates the label and writes the header, charts, data
        /// sources, chart order and about data to that file.
        /// </summary>
        public void Save(string fileName, bool isNewFile = true)
        {
            if (LoadedGraphsData.Instance[GraphParent] == null)
                return;
            GraphFileHandler graphFileHandler = new GraphFileHandler();
            if(isNewFile)
            {
                TBOX_GraphFile.Text = fileName;
                LABEL_GraphFile.Content = Path.GetFileName(fileName);
                graphFileHandler.WriteFile(TBOX_GraphFile.Text, LoadedGraphsData.Instance[GraphParent].UploadedDataHeader, LoadedGraphsData.Instance[GraphParent].ChartDataList, LoadedGraphsData.Instance[GraphParent].DataSourceList, ChartListPropertiesHandler.ChartsOrder.Horizontal, LoadedGraphsData.Instance[GraphParent].GraphAboutData, false);
            }
            else
            {
                // In append mode the fileName argument is not used: the last entry of
                // DataSourceList is added to the file already in TBOX_GraphFile. With five
                // sources, index 4 is appended. The list must hold at least one entry, or the
                // index becomes -1.
                int index = LoadedGraphsData.Instance[GraphParent].DataSourceList.Count - 1;
                graphFileHandler.AddLine(TBOX_GraphFile.Text, LoadedGraphsData.Instance[GraphParent].DataSourceList[index]);
            }
        }

        /// <summary>
        /// Always asks for a file, then updates the path and label and writes the full graph
        /// through Save.
        /// </summary>
        private void BTN_SaveAs_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog fileDialog = new System.Windows.Forms.SaveFileDialog();
            fileDialog.Filter = "Graph file|*.afr";
            try
            {
                fileDialog.InitialDirectory = SettingsHandler.Instance.GetSettingsData("VibrationsGraphFile_SaveAs_StartDirectory");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
            }

            if (fileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            string startDirectory = System.IO.Path.GetDirectoryName(fileDialog.FileName);
            SettingsHandler.Instance.SetSettingsData("VibrationsGraphFile_SaveAs_StartDirectory", startDirectory);

            string fileName = fileDialog.FileName;

            TBOX_GraphFile.Text = fileName;

            LABEL_GraphFile.Content = Path.GetFileName(fileDialog.FileName);


            Save(fileDialog.FileName);
        }


        public void LoadTable()
        {
        }


        /// <summary>
        /// Returns the index of the largest value. The first element seeds the maximum, so
        /// all-negative data still works; ties keep the first index, and empty data returns 0.
        /// </summary>
        private int GetMaxValueIndexFromDataSource(ChartDataSource dataSource)
        {
            double max = 0;
            int index = 0;
            for (int i = 0; i < dataSource.Data.Count; i++)
            {
                if (i == 0)
                {
                    max = dataSource.Data[i];
                    index = i;
                }
                else if (max < dataSource.Data[i])
                {
                    max = dataSource.Data[i];
                    index = i;
                }
            }
            return index;
        }
        
        /// <summary>
        /// For each stored chart, removes at most one line whose title ends with "_" and the number
        /// (e.g. Gain_1, not Gain_10), since the inner loop stops at the first match.
        /// </summary>
        private void RemoveLineFromChart(int identificationNumber)
        {
            foreach (ChartData chart in LoadedGraphsData.Instance[GraphParent].ChartDataList)
            {
                 // Matches are collected first and removed after the scan, because removing from
                 // ChartLines while enumerating it would throw InvalidOperationException.
                 List<ChartDataSource> listToRemove=new List<ChartDataSource>();
                 foreach (ChartDataSource dataSource in chart.ChartLines)
                 {
                     if (dataSource.Title.EndsWith("_" + identificationNumber.ToString()))
                     {
                         listToRemove.Add(dataSource);
                         break;
                     }
                 }
                 if (listToRemove.Count >= 0)
                 {
                     foreach (ChartDataSource dataSource in listToRemove)
                     {
                         chart.ChartLines.Remove(dataSource);
                     }
                 }
            }
        }

        /// <summary>
        /// Scans every stored data source whose title ends with "_" and the number (so measurement 1
        /// takes Gain_1, not Gain_10) and sorts it by title into the x-axis source (Frequency), gain
        /// or phase. It then adds a copy of the gain source to every chart titled Gain and a copy of
        /// the phase source to every chart titled Phase.
        /// </summary>
        private void AddLineFromChart(int identificationNumber)
        {
            ChartDataSource time = null;
            ChartDataSource gain = null;
            ChartDataSource phase = null;
            foreach (ChartDataSource dataSource in LoadedGraphsData.Instance[GraphParent].DataSourceList)
            {
                if (dataSource.Title.EndsWith("_" + identificationNumber.ToString()))
                {
                    // Frequency is checked first, so a title that holds both Frequency and Gain
                    // counts as the x-axis source.
                    if (dataSource.Title.Contains("Frequency"))
                    {
                        time = dataSource;
                    }
                    else if(dataSource.Title.Contains("Gain"))
                    {
                        gain = dataSource;
                    }
                    else if (dataSource.Title.Contains("Phase"))
                    {
                        phase = dataSource;
                    }
                }
            }
            if (time == null && gain == null && phase == null)return;
            ChartDataSource chartDataGain = new ChartDataSource(gain);
            // The color is taken by number minus one, so number 1 gets the first entry of
            // m_OptionalColors; gain and phase of one measurement always share a color.
            chartDataGain.Color = (Color)ColorConverter.ConvertFromString(WriteToAFRFile.m_OptionalColors[identificationNumber-1]);
            ChartDataSource chartDataPhase = new ChartDataSource(phase);
            chartDataPhase.Color = (Color)ColorConverter.ConvertFromString(WriteToAFRFile.m_OptionalColors[identificationNumber-1]);
            // Both copies use the frequency source as their x values.
            chartDataGain.XAxisDataSource = time;
            chartDataPhase.XAxisDataSource = time;
            foreach (ChartData chart in LoadedGraphsData.Instance[GraphParent].ChartDataList)
            {
                if (chart.ChartTitle.Contains("Gain"))
                {
                    chart.ChartLines.Add(chartDataGain);
                }
                else if (chart.ChartTitle.Contains("Phase"))
                {
                    chart.ChartLines.Add(chartDataPhase);
                }
            }
        }

        /// <summary>
        /// Key into LoadedGraphsData.Instance that selects the charts and sources this control
        /// works on.
        /// </summary>
        public string GraphParent { get; set; }

        /// <summary>
        /// Setting this also updates the visible label with the file name alone, for example a path
        /// ending in run1.afr shows as run1.afr.
        /// </summary>
        public string GraphFileName
        {
            get
            {
                return TBOX_GraphFile.Text;
            }
            set
            {
                TBOX_GraphFile.Text = value;
                LABEL_GraphFile.Content = Path.GetFileName(value);
            }
        }


        /// <summary>
        /// Raises AddVerticalMarkersEvent with empty arguments and does nothing else.
        /// </summary>
        private void BTN_AddVerticalMarkers_Click(object sender, RoutedEventArgs e)
        {
            if (AddVerticalMarkersEvent != null)
                AddVerticalMarkersEvent(this, new SimpleEvent_EventArgs());
        }

        

        

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {

        }

        private void FilterCalculationCommandsSendEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {

        }


        string m_Axis;

        public string Axis
        {
            get
            {
                return m_Axis;
            }
            set
            {
                m_Axis = value;
            }
        }

        /// <summary>
        /// After this the stored path is empty, so the next Save asks for a file.
        /// </summary>
        public void ClearFile()
        {
            m_SimpleTable.DeleteAllRow();

            TBOX_GraphFile.Text = "";
            LABEL_GraphFile.Content = null;
            
        }

        /// <summary>
        /// Unlike GraphFileName, setting this changes only the stored path and leaves the label as
        /// it was.
        /// </summary>
        public string FileName
        {
            get {
                return TBOX_GraphFile.Text;
            }
            set {
                TBOX_GraphFile.Text = value;
            }
        }

        /// <summary>
        /// IsChecked is a nullable bool, so an unset state counts as false.
        /// </summary>
        public bool IsUseNewResultFile
        {
            get { return RBTN_NewResultFile.IsChecked==true?true:false; }
        }
    }
}
