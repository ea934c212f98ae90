/*
 * Panel that lists identification runs in a Windows Forms table hosted inside WPF, and lets the
 * user load and save graph files. LoadTable reads the graph data stored under GraphParent, builds
 * one summary row per run and fills the table. Ticking the first-column checkbox adds or removes
 * that run's gain and phase lines in the shared chart data, then raises LoadGraphEvent so
 * subscribers redraw. Loading a file only raises LoadGraphFromFileEvent with the chosen path; the
 * subscriber does the reading and must call LoadTable afterwards. Init must run before any table
 * method, which the constructor ensures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using BraroFen;
using SelneNia;
using GeneralServicesForTools;
using Charter;

namespace IdentificationLib
{
    /// <summary>
    /// Interaction logic for ident_management.xaml
    /// </summary>
    public partial class Ident_Management : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Hosted grid; created in Init and placed into HOST_GraphTable.
        /// </summary>
        private SimpleTable m_SimpleTable = null;
        /// <summary>
        /// One entry per table row in the same order, so a grid row index also indexes this list;
        /// rebuilt by each LoadTable.
        /// </summary>
        private List<IdentificationGraphTableData> m_TableDataList = null;
        
        /// <summary>
        /// Builds the six columns, sets table behavior and hosts the grid. Column order matters
        /// because SetDataToTable writes cells by index 0 to 5 and the click handler treats column
        /// 0 as the checkbox.
        /// </summary>
        public void Init()
        {
            m_SimpleTable = new SimpleTable();
            m_SimpleTable.SetCellEndEditHandler(TableCellEndEditEventHandler);
            m_SimpleTable.SetCellBeginEditHandler(TableCellBeginEditEventHandler);
            m_SimpleTable.CellContentClickedEvent += new System.Windows.Forms.DataGridViewCellEventHandler(dataGridView1_CellContentClick);
            m_SimpleTable.DeletingUnCommitedRow += new SimpleEvent(DeletingUnCommitedRowHandler);
            List<SimpleTableColumn> columnsList = new List<SimpleTableColumn>();

            // Only language types 0 and 1 add columns; any other value leaves the column list
            // empty.
            if (MainMenu.LanguageType == 0)//ENGLISH
            {
                //Show
                SimpleTableColumn ShowSplitVector = new SimpleTableColumn();
                ShowSplitVector.ColumnName = "ShowVector";
                ShowSplitVector.ColumnHeader = "Show";
                ShowSplitVector.IsCanResize = false;
                // Only the checkbox column is editable; the others keep the table's default.
                ShowSplitVector.IsReadOnly = false;
                ShowSplitVector.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
                ShowSplitVector.IsCheckBoxColumn = true;
                columnsList.Add(ShowSplitVector);

                //Number
                SimpleTableColumn Numebr = new SimpleTableColumn();
                Numebr.ColumnName = "Noumber";
                Numebr.ColumnHeader = "No.";
                Numebr.IsCanResize = false;
                Numebr.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
                columnsList.Add(Numebr);

                //Max harmonics quality
                SimpleTableColumn MaxHarmonics = new SimpleTableColumn();
                MaxHarmonics.ColumnName = "MaxHarmonicQuality";
                MaxHarmonics.ColumnHeader = "Max Harmonic Quality";
                MaxHarmonics.IsCanResize = false;
                MaxHarmonics.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
                columnsList.Add(MaxHarmonics);

                //Freq. For max harmonics quality
                SimpleTableColumn FrequencyForMaxHarmonics = new SimpleTableColumn();
                FrequencyForMaxHarmonics.ColumnName = "FreqForMaxHarmonicQuality";
                FrequencyForMaxHarmonics.ColumnHeader = "Freq. For Max Harmonic Quality [Hz]";
                FrequencyForMaxHarmonics.IsCanResize = false;
                FrequencyForMaxHarmonics.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
                columnsList.Add(FrequencyForMaxHarmonics);

                //Max noise quality
                SimpleTableColumn MaxNoise = new SimpleTableColumn();
                MaxNoise.ColumnName = "MaxNoiseQuality";
                MaxNoise.ColumnHeader = "Max Noise Quality [%]";
                MaxNoise.IsCanResize = false;
                MaxNoise.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
                MaxNoise.IsChangeColumnHeaderAlignment = true;
                MaxNoise.ColumnHeaderAlignment = System.Windows.Forms.DataGridViewContentAlignment.BottomCenter;
                columnsList.Add(MaxNoise);

                //Freq. For max noise quality
                SimpleTableColumn FrequencyForMaxNoise = new SimpleTableColumn();
                FrequencyForMaxNoise.ColumnName = "FreqForMaxNoiseQuality";
                FrequencyForMaxNoise.ColumnHeader = "Freq. For Max Noise Quality [Hz]";
                FrequencyForMaxNoise.IsCanResize = false;
                FrequencyForMaxNoise.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
                columnsList.Add(FrequencyForMaxNoise);
            }

            if (MainMenu.LanguageType == 1)//CHINESE
            {
                //Show
                SimpleTableColumn ShowSplitVector = new SimpleTableColumn();
                ShowSplitVector.ColumnName = "ShowVector";
                ShowSplitVector.ColumnHeader = "显示";
                ShowSplitVector.IsCanResize = false;
                ShowSplitVector.IsReadOnly = false;
                ShowSplitVector.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
                ShowSplitVector.IsCheckBoxColumn = true;
                columnsList.Add(ShowSplitVector);

                //Number
                SimpleTableColumn Numebr = new SimpleTableColumn();
                Numebr.ColumnName = "Noumber";
                Numebr.ColumnHeader = "数字";
                Numebr.IsCanResize = false;
                Numebr.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
                columnsList.Add(Numebr);

                //Max harmonics quality
                SimpleTableColumn MaxHarmonics = new SimpleTableColumn();
                MaxHarmonics.ColumnName = "MaxHarmonicQuality";
                MaxHarmonics.ColumnHeader = "最大谐波质量";
                MaxHarmonics.IsCanResize = false;
                MaxHarmonics.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
                columnsList.Add(MaxHarmonics);

                //Freq. For max harmonics quality
                SimpleTableColumn FrequencyForMaxHarmonics = new SimpleTableColumn();
                FrequencyForMaxHarmonics.ColumnName = "FreqForMaxHarmonicQuality";
                FrequencyForMaxHarmonics.ColumnHeader = "最大谐波质量的频率";
                FrequencyForMaxHarmonics.IsCanResize = false;
                FrequencyForMaxHarmonics.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
                columnsList.Add(FrequencyForMaxHarmonics);

                //Max noise quality
                SimpleTableColumn MaxNoise = new SimpleTableColumn();
                MaxNoise.ColumnName = "MaxNoiseQuality";
                MaxNoise.ColumnHeader = "最大澡声质量[%]";
                MaxNoise.IsCanResize = false;
                MaxNoise.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
                MaxNoise.IsChangeColumnHeaderAlignment = true;
                MaxNoise.ColumnHeaderAlignment = System.Windows.Forms.DataGridViewContentAlignment.BottomCenter;
                columnsList.Add(MaxNoise);

                //Freq. For max noise quality
                SimpleTableColumn FrequencyForMaxNoise = new SimpleTableColumn();
                FrequencyForMaxNoise.ColumnName = "FreqForMaxNoiseQuality";
                FrequencyForMaxNoise.ColumnHeader = "最大澡声质量的频率[Hz]";
                FrequencyForMaxNoise.IsCanResize = false;
                FrequencyForMaxNoise.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
                columnsList.Add(FrequencyForMaxNoise);
            }

            
            m_SimpleTable.ColumnsList = columnsList;
            m_SimpleTable.IsRowResizable = false;
            m_SimpleTable.IsRowHeaderVisible = false;
            m_SimpleTable.IsMultiSelectAllowed = false;

            // Only the first four columns get fixed widths; the two noise columns keep their
            // default width.
            m_SimpleTable.SetColumnWidth(0, 50);
            m_SimpleTable.SetColumnWidth(1, 50);
            m_SimpleTable.SetColumnWidth(2, 90);
            m_SimpleTable.SetColumnWidth(3, 90);
            
            // Rows come only from SetDataToTable, so the user cannot add or delete them.
            m_SimpleTable.IsAllowAddRow(false);
            m_SimpleTable.IsAllowDeleteRow(false);
            m_SimpleTable.SetTableTextAlignment(System.Windows.Forms.DataGridViewContentAlignment.MiddleRight);

            // Assigning the child makes the grid visible in the WPF layout row sized to fill the
            // rest of the panel.
            HOST_GraphTable.Child = m_SimpleTable;
        }

        private void TableCellEndEditEventHandler(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {

        }

        /// <summary>
        /// When editing starts, grays the cell text and saves its current text in the cell tag as
        /// the pre-edit value. It does nothing while the table is being cleared.
        /// </summary>
        private void TableCellBeginEditEventHandler(object sender, System.Windows.Forms.DataGridViewCellCancelEventArgs e)
        {
            if (m_SimpleTable.IsClearing)
            {
                return;
            }
            
            // Passes the alpha, red, green and blue components of the WPF gray color separately.
            m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, System.Windows.Media.Colors.Gray.A, System.Windows.Media.Colors.Gray.R, System.Windows.Media.Colors.Gray.G, System.Windows.Media.Colors.Gray.B);
            m_SimpleTable.SetCellTag(e.RowIndex, e.ColumnIndex, m_SimpleTable.GetTextFromCell(e.RowIndex, e.ColumnIndex));
        }

        public SimpleTable GetTable()
        {
            return m_SimpleTable;
        }

        /// <summary>
        /// Enables or disables the grid, and grays the text when disabled or restores black when
        /// enabled.
        /// </summary>
        public void EnableTable(bool isEnabled)
        {
            m_SimpleTable.EnableTable(isEnabled);
            if (isEnabled == false)
            {
                m_SimpleTable.SetTableCellsTextColor(System.Drawing.Color.Gray);
                return;
            }
            m_SimpleTable.SetTableCellsTextColor(System.Drawing.Color.Black);
        }

        /// <summary>
        /// Reacts only to clicks in column 0. The checkbox value read here picks removal or
        /// addition of that run's lines; the row index maps to m_TableDataList because rows were
        /// added in list order.
        /// </summary>
        private void dataGridView1_CellContentClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 0)
            {
                bool isChecked = m_SimpleTable.GetCheckBoxCellValue(e.RowIndex, e.ColumnIndex);   
                if (!isChecked)
                {
                    RemoveLineFromChart(m_TableDataList[e.RowIndex].IdentificationNumber); 
                }                 
                else
                {
                    AddLineFromChart(m_TableDataList[e.RowIndex].IdentificationNumber);                 
                }
                // Raised after every checkbox change so listeners redraw the charts from the
                // updated chart data.
                if (LoadGraphEvent != null)
                {
                    LoadGraphEvent(this, new SimpleEvent_EventArgs());
                }
            }
        }
        
        #region Set data to table
        /// <summary>
        /// Rebuilds the grid from m_TableDataList: clears all rows, then appends one row per entry
        /// and fills it from the entry's values.
        /// </summary>
        private void SetDataToTable()
        {
            ClearTable();
            
            foreach (IdentificationGraphTableData tableData in m_TableDataList)
            {
                m_SimpleTable.AddRow();
                // The row just added is the last one, so its index is the row count minus one.
                int lastRowIndex = m_SimpleTable.NumberOfRows - 1;

                m_SimpleTable.SetCheckBoxCellValue(lastRowIndex, 0, tableData.IsUsed);
                m_SimpleTable.SetTextToCell(lastRowIndex, 1, tableData.IdentificationNumber.ToString());
                m_SimpleTable.SetTextToCell(lastRowIndex, 2, tableData.MaxHarmonicsQuality.ToString());
                m_SimpleTable.SetTextToCell(lastRowIndex, 3, tableData.FreqForMaxHarmonicsQuality.ToString());
                m_SimpleTable.SetTextToCell(lastRowIndex, 4, tableData.MaxNoiseQuality.ToString());
                m_SimpleTable.SetTextToCell(lastRowIndex, 5, tableData.FreqForMaxNoiseQuality.ToString());
            }
        }

        public void ClearTable()
        {
            m_SimpleTable.DeleteAllRow();
        }

        #endregion Set data to table

        #region Forms functions
        public int GetNumberOfRows()
        {
            return m_SimpleTable.NumberOfRows;
        }

        /// <summary>
        /// Sets the cell text back to black, the color used after the begin-edit handler grayed it.
        /// </summary>
        public void SetCellColor(int row, int col)
        {
            m_SimpleTable.SetCellForeColor(row, col, System.Windows.Media.Colors.Black.A, System.Windows.Media.Colors.Black.R, System.Windows.Media.Colors.Black.G, System.Windows.Media.Colors.Black.B);
        }

        #endregion Forms functions

        /// <summary>
        /// Shows a message dialog when the table reports an uncommitted row being deleted.
        /// </summary>
        void DeletingUnCommitedRowHandler(object sender, SimpleEvent_EventArgs e)
        {
            ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16), MessBoxShowData.Instance.GetDataDescriptionByCode(114), EDialogTheme.ERROR, "", "",false);
        }

        public event SimpleEvent LoadGraphFromFileEvent;
        public event SimpleEvent LoadGraphEvent;
        public event SimpleEvent AddVerticalMarkersEvent;

        /// <summary>
        /// GraphParent must be set before any load or save, because every lookup in
        /// LoadedGraphsData uses it as the key.
        /// </summary>
        public Ident_Management()
        {

            InitializeComponent();
            GraphParent = "Identification";
            Init();

        }

#region Load / Save handlers

        /// <summary>
        /// Lets the user pick an .afr file, shows its path and name, remembers its folder as the
        /// next start directory, then raises LoadGraphFromFileEvent with the full path. Cancelling
        /// changes nothing.
        /// </summary>
        private void BTN_LoadGraph_Click(object sender, RoutedEventArgs e)
        {
            var selectFileDialog = new System.Windows.Forms.OpenFileDialog();

            selectFileDialog.Filter = "Graph file|*.afr";
            try
            {
                // A missing settings tag is ignored, so the dialog opens at its default folder.
                selectFileDialog.InitialDirectory = SettingsHandler.Instance.GetSettingsData("IdentificationGraphFile_LoadGraph_StartDirectory");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
            }
            System.Windows.Forms.DialogResult res = selectFileDialog.ShowDialog();

            if (res != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            string curDir = System.IO.Path.GetDirectoryName(selectFileDialog.FileName);
            SettingsHandler.Instance.SetSettingsData("IdentificationGraphFile_LoadGraph_StartDirectory", curDir);

            TBOX_GraphFile.Text = selectFileDialog.FileName;
            LABEL_GraphFile.Content = System.IO.Path.GetFileName(selectFileDialog.FileName);
            if (null != LoadGraphFromFileEvent) LoadGraphFromFileEvent(this, new SimpleEvent_EventArgs(TBOX_GraphFile.Text)); 
            
        }

        /// <summary>
        /// Writes the loaded graph data to the path in TBOX_GraphFile. An empty path shows a
        /// message; if nothing is loaded under GraphParent, it returns without writing.
        /// </summary>
        private void BTN_Save_Click(object sender, RoutedEventArgs e)
        {
            if (TBOX_GraphFile.Text == "")
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16), MessBoxShowData.Instance.GetDataDescriptionByCode(95), EDialogTheme.ERROR, "", "",false);
                return;
            }

            if (LoadedGraphsData.Instance[GraphParent] == null)
            {
                return;
            }

            GraphFileHandler writeGraphData = new GraphFileHandler();
            // Writes header, chart list, data sources and about data with the default chart order.
            writeGraphData.WriteFile(TBOX_GraphFile.Text, LoadedGraphsData.Instance[GraphParent].UploadedDataHeader, LoadedGraphsData.Instance[GraphParent].ChartDataList, LoadedGraphsData.Instance[GraphParent].DataSourceList, ChartListPropertiesHandler.ChartsOrder.Horizontal, LoadedGraphsData.Instance[GraphParent].GraphAboutData, false);
            
        }

        /// <summary>
        /// Picks a target file, stores its folder and path the same way as loading, then reuses
        /// BTN_Save_Click to write it, so the same checks apply.
        /// </summary>
        private void BTN_SaveAs_Click(object sender, RoutedEventArgs e)
        {
            var selectFileDialog = new System.Windows.Forms.SaveFileDialog();

            selectFileDialog.Filter = "Graph file|*.afr";
            try
            {
                selectFileDialog.InitialDirectory = SettingsHandler.Instance.GetSettingsData("IdentificationGraphFile_SaveAs_StartDirectory");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
            }
            System.Windows.Forms.DialogResult res = selectFileDialog.ShowDialog();

            if (res != System.Windows.Forms.DialogResult.OK)
            {
                
                return;
            }
            string curDir = System.IO.Path.GetDirectoryName(selectFileDialog.FileName);
            SettingsHandler.Instance.SetSettingsData("IdentificationGraphFile_SaveAs_StartDirectory", curDir);

            string fileName = selectFileDialog.FileName;				
            TBOX_GraphFile.Text = fileName;
            LABEL_GraphFile.Content = System.IO.Path.GetFileName(selectFileDialog.FileName);
            BTN_Save_Click(this, new RoutedEventArgs());
        }

#endregion Load / Save handlers
       
        #region Show table
        /// <summary>
        /// Builds one table entry per run number, starting at 1, from the data sources whose titles
        /// contain that number and Frequency, HarmonicsQuality or NoiseQuality. The loop bound is
        /// the count of data sources. It stops at the first number for which no matching source
        /// exists, so run numbers are expected to be consecutive. Every new entry starts ticked.
        /// </summary>
        public void LoadTable()
        {
            m_TableDataList = new List<IdentificationGraphTableData>();

            for (int i = 1; i < LoadedGraphsData.Instance[GraphParent].DataSourceList.Count; i++)
            {
                ChartDataSource freqSrs = null;
                ChartDataSource harmQualSrs = null;
                ChartDataSource noiseQualSrs = null;

                foreach (ChartDataSource cds in LoadedGraphsData.Instance[GraphParent].DataSourceList)
                {
                    // Titles end with "_" and the run number (Gain_1 .. Gain_13), so run 1 does not
                    // take the lines of runs 10 to 13.
                    if (cds.Title.EndsWith("_" + i.ToString()) == true)
                    {//Load sources by identification no.
                        if (cds.Title.Contains("Frequency") == true)
                        {
                            freqSrs = cds;
                        }
                        else if (cds.Title.Contains("HarmonicsQuality") == true)
                        {
                            harmQualSrs = cds;
                        }
                        else if (cds.Title.Contains("NoiseQuality") == true)
                        {
                            noiseQualSrs = cds;
                        }
                    }
                }
               
                if (freqSrs == null && harmQualSrs == null && noiseQualSrs == null)
                {
                    break;
                }
                
                IdentificationGraphTableData tableData = new IdentificationGraphTableData();
                tableData.IsUsed = true;
                tableData.IdentificationNumber = i;

                // The index of the largest harmonic quality also reads the frequency source, so
                // both sources must have index-aligned points.
                int maxHamIndex = GetMaxValueIndexFromDataSource(harmQualSrs);
                tableData.MaxHarmonicsQuality = harmQualSrs.Data[maxHamIndex];
                tableData.FreqForMaxHarmonicsQuality = freqSrs.Data[maxHamIndex];

                // Noise quality gets its own peak index; its frequency is read at that index.
                int maxQualIndex = GetMaxValueIndexFromDataSource(noiseQualSrs);
                tableData.MaxNoiseQuality = noiseQualSrs.Data[maxQualIndex];
                tableData.FreqForMaxNoiseQuality = freqSrs.Data[maxQualIndex];

                m_TableDataList.Add(tableData);
            }

            SetDataToTable();
        }

        /// <summary>
        /// Returns the index of the largest value, keeping the first one on ties because the
        /// comparison is strict. Example: 3, 7, 7, 2 gives index 1. Empty data returns 0.
        /// </summary>
        private int GetMaxValueIndexFromDataSource(ChartDataSource dataSource)
        {
            double max = 0;
            int maxIndex = 0;
            for (int i = 0; i < dataSource.Data.Count; i++)
            {
                if (i == 0)
                {
                    max = dataSource.Data[i];
                    maxIndex = i;
                    continue;
                }

                if (max < dataSource.Data[i])
                {
                    max = dataSource.Data[i];
                    maxIndex = i;
                }
            }

            return maxIndex;
        }

        /// <summary>
        /// For each chart in the shared chart list, removes the first line whose title contains the
        /// run number; later matches in the same chart stay.
        /// </summary>
        private void RemoveLineFromChart(int identificationNumber)
        {
            List<ChartDataSource> sourceToDelete;
            foreach (ChartData cd in LoadedGraphsData.Instance[GraphParent].ChartDataList)
            {
                sourceToDelete = new List<ChartDataSource>();
                foreach (ChartDataSource cds in cd.ChartLines)
                {
                    if (cds.Title.EndsWith("_" + identificationNumber.ToString()) == true)
                    {
                        sourceToDelete.Add(cds);
                        break;
                    }
                }
                if (sourceToDelete.Count >= 0)
                {
                    foreach (ChartDataSource cds in sourceToDelete)
                    {
                        cd.ChartLines.Remove(cds);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the run's frequency, gain and phase sources by title substring, makes copies of
        /// gain and phase with the run's color and the frequency source as x axis, and adds them to
        /// every chart whose title contains Gain or Phase. The colors are shared with
        /// WriteToAFRFile, so a run looks the same as in files it writes.
        /// </summary>
        private void AddLineFromChart(int identificationNumber)
        {
            ChartDataSource freqSrs = null;
            ChartDataSource gainSrs = null;
            ChartDataSource phaseSrs = null;

            foreach (ChartDataSource cds in LoadedGraphsData.Instance[GraphParent].DataSourceList)
            {
                if (cds.Title.EndsWith("_" + identificationNumber.ToString()) == true)
                {
                    if (cds.Title.Contains("Frequency") == true)
                    {
                        freqSrs = cds;
                    }
                    else if (cds.Title.Contains("Gain") == true)
                    {
                        gainSrs = cds;
                    }
                    else if (cds.Title.Contains("Phase") == true)
                    {
                        phaseSrs = cds;
                    }
                }
            }

            // Returns only when none of the three sources was found.
            if (freqSrs == null && gainSrs == null && phaseSrs == null)
            {
                return;
            }

            ChartDataSource gainDataSource = new ChartDataSource(gainSrs);
            // Run numbers start at 1, so run 1 takes the first entry of m_OptionalColors.
            gainDataSource.Color = (Color)ColorConverter.ConvertFromString(WriteToAFRFile.m_OptionalColors[identificationNumber - 1]);

            ChartDataSource phaseDataSource = new ChartDataSource(phaseSrs);
            phaseDataSource.Color = (Color)ColorConverter.ConvertFromString(WriteToAFRFile.m_OptionalColors[identificationNumber - 1]);

            gainDataSource.XAxisDataSource = freqSrs;
            phaseDataSource.XAxisDataSource = freqSrs;

            foreach (ChartData cd in LoadedGraphsData.Instance[GraphParent].ChartDataList)
            {
                if (cd.ChartTitle.Contains("Gain") == true)
                {
                    cd.ChartLines.Add(gainDataSource);
                }
                else if (cd.ChartTitle.Contains("Phase") == true)
                {
                    cd.ChartLines.Add(phaseDataSource);
                }
            }
        }
#endregion Show table

        public string GraphParent { get; set; }
        /// <summary>
        /// The setter keeps the text box (full path) and the label (file name only) in step.
        /// </summary>
        public string GraphFileName
        {
            get { return TBOX_GraphFile.Text; }
            set
            {
                TBOX_GraphFile.Text = value;
                LABEL_GraphFile.Content = System.IO.Path.GetFileName(value);
            }
        }

        /// <summary>
        /// Raises AddVerticalMarkersEvent with empty arguments; it does nothing if no one
        /// subscribes.
        /// </summary>
        private void BTN_AddVerticalMarkers_Click(object sender, RoutedEventArgs e)
        {
            if (AddVerticalMarkersEvent != null)
            {
                AddVerticalMarkersEvent(this, new SimpleEvent_EventArgs());
            }
        }

        void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
        }

        void FilterCalculationCommandsSendEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
        }

        public string Axis { get; set; }
        /// <summary>
        /// Empties the grid and the file path and label. m_TableDataList keeps its entries until
        /// the next LoadTable.
        /// </summary>
        public void ClearFile()
        {
            m_SimpleTable.DeleteAllRow();
            TBOX_GraphFile.Text = "";
            LABEL_GraphFile.Content = null;
        }
    }
}
