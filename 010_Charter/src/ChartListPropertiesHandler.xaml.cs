/*
 * A WPF control that holds the chart list of one graph, keyed by GraphParent in the shared
 * LoadedGraphsData store. Loading reads an .agf file through GraphFileHandler into that store,
 * lists the chart titles, and raises ChartDataLoaded so the host can redraw. Adding, removing,
 * reordering or templating charts changes the same stored entry and raises an event again. The
 * Save button only raises GetGraphData; the public Save method writes the file and, if
 * Save-and-upload armed m_FileToUploadParameters, starts UploadParameters on the written file.
 * GraphParent must be set before loading, saving or editing, since every stored value is looked up
 * by it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Forms;
using GeneralServicesForTools;
using SelneNia;

namespace Charter
{
    /// <summary>
    /// Interaction logic for ChartListPropertiesHandler.xaml
    /// </summary>
    public partial class ChartListPropertiesHandler : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Post-incremented for each duplicate window, so windows cloned from one control get the
        /// suffixes _Window_0, _Window_1, and so on.
        /// </summary>
        private int m_WindowsCounter;
        /// <summary>
        /// Set by LoadChart so that BTN_LoadGraph_Click skips the file dialog and reads the path
        /// already in TBOX_GraphFile; the click handler resets it to false on each pass.
        /// </summary>
        private bool m_IsLoadNotFromButton;
        /// <summary>
        /// Null means no upload is pending; otherwise Save uploads parameters from the path held
        /// here and then clears it to null.
        /// </summary>
        private string m_FileToUploadParameters;

        public ChartListPropertiesHandler()
        {
            InitializeComponent();

            // The items are added in the order Horizontal, Vertical, Matrix to match the
            // ChartsOrder values 0, 1, 2, because SelectedIndex is cast straight to and from that
            // enum.
            if (SelneNia.MainMenu.LanguageType == 0)
            {
                CBOX_ChartsOrder.Items.Clear();
                CBOX_ChartsOrder.Items.Add("Horizontal");
                CBOX_ChartsOrder.Items.Add("Vertical");
                CBOX_ChartsOrder.Items.Add("Matrix");

                groupBox_TemplateFile.Header = "Template file"; 
            }
            if (SelneNia.MainMenu.LanguageType == 1)
            {
                CBOX_ChartsOrder.Items.Clear();
                CBOX_ChartsOrder.Items.Add("水平");
                CBOX_ChartsOrder.Items.Add("垂直");
                CBOX_ChartsOrder.Items.Add("矩阵");

                groupBox_TemplateFile.Header = "模板文件";
            }

            // The save buttons stay disabled until a load or InitCharts has put this parent's data
            // in the store, because Save indexes that data.
            BTN_Save.IsEnabled = false;
            BTN_SaveAs.IsEnabled = false;
            BTN_SaveAndUploadParam.IsEnabled = false;
            m_IsLoadNotFromButton = false;

            // Any failure to read the stored template path leaves the box empty, not the control
            // unbuilt.
            try
            {
                TBOX_TemplateGraphFile.Text = SettingsHandler.Instance.GetSettingsData("Charts_TemplateFile");
            }
            catch
            {
                TBOX_TemplateGraphFile.Text = "";
            }

            m_FileToUploadParameters = null;
        }

        #region Events

        /// <summary>
        /// Raised with the graph file path after a load, a change of chart order, and an added or
        /// removed chart.
        /// </summary>
        public event SimpleEvent ChartDataLoaded;
        /// <summary>
        /// Raised by the Save button with the graph file path; the file is only written when Save
        /// is called.
        /// </summary>
        public event SimpleEvent GetGraphData;
        /// <summary>
        /// Raised with empty arguments after a template file has replaced this graph's chart list.
        /// </summary>
        public event SimpleEvent UseTemplateFile;

        #endregion

        private void BTN_LoadGraph_Click(object sender, RoutedEventArgs e)
        {
            // When LoadChart has already put the path in the text box, the dialog is skipped.
            if (!m_IsLoadNotFromButton)
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "Graph file|*.agf";
                try
                {
                    openFileDialog.InitialDirectory = SettingsHandler.Instance.GetSettingsData("ChartListPropertiesHandler_LoadGraph_StartDirectory");
                }
                catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception){}
                DialogResult res = openFileDialog.ShowDialog();
                if (res != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                string start_directory = System.IO.Path.GetDirectoryName(openFileDialog.FileName);
                // The folder of the chosen file is stored so the next load dialog opens there.
                SettingsHandler.Instance.SetSettingsData("ChartListPropertiesHandler_LoadGraph_StartDirectory", start_directory);
                TBOX_GraphFile.Text = openFileDialog.FileName;

            }
            // Cleared here so a later button click shows the dialog again.
            m_IsLoadNotFromButton = false;

            if (TBOX_GraphFile.Text == "")
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(34),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(100),
                    EDialogTheme.INFO);
                return;
            }

            // If ReadFile throws, nothing is stored, the buttons keep their state and only the
            // error message is shown.
            try
            {
                List<ChartDataSource> dataSourceList = null;
                List<ChartData> chartDataList = null;
                UploadedDataHeader udh = null;
                ChartsOrder chartsOrder = ChartsOrder.Horizontal;
                GraphAboutData graphAboutData = new GraphAboutData();

                GraphFileHandler gfh = new GraphFileHandler();
                gfh.ReadFile(TBOX_GraphFile.Text, ref udh, ref chartDataList, ref dataSourceList, ref chartsOrder, ref graphAboutData);

                // The entry is created on first load and reused afterwards, so loading again
                // replaces this parent's header, data sources and charts in place.
                if (!LoadedGraphsData.Instance.IsContains(GraphParent))
                {
                    LoadedGraphsData.Instance.Add(GraphParent, new LoadedGraphsData.GraphData());
                }

                LoadedGraphsData.Instance[GraphParent].UploadedDataHeader = udh;
                LoadedGraphsData.Instance[GraphParent].DataSourceList = dataSourceList;
                LoadedGraphsData.Instance[GraphParent].ChartDataList = chartDataList;
                // The file stores the order as an enum value, which is used directly as the combo
                // box index.
                CBOX_ChartsOrder.SelectedIndex = (int)chartsOrder;
                LoadedGraphsData.Instance[GraphParent].GraphAboutData = graphAboutData;

                // Save buttons are enabled only after the read has stored this parent's data.
                BTN_Save.IsEnabled = true;
                BTN_SaveAs.IsEnabled = true;
                BTN_SaveAndUploadParam.IsEnabled = true;

                // List box positions follow ChartDataList order, which BTN_RemoveChart_Click
                // relies on.
                LBOX_Charts.Items.Clear();
                foreach (ChartData chartData in chartDataList)
                {
                    LBOX_Charts.Items.Add(chartData.ChartTitle);
                }
            }
            catch (Exception ex)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(5),
                    "ChartListPropertiesHandler - " + ex.Message + "\r\n" +
                        MessBoxShowData.Instance.GetDataDescriptionByCode(23),
                    EDialogTheme.INFO);
            }

            // Raised after the try block, so it fires even when the read failed and the error
            // message was shown.
            if (this.ChartDataLoaded != null)
            {
                this.ChartDataLoaded(this, new SimpleEvent_EventArgs(TBOX_GraphFile.Text));
            }
        }

        public void InitChartsList()
        {
            // Returns quietly when there is no parent key, no entry or no chart list.
            if (GraphParent == null ||
                LoadedGraphsData.Instance[GraphParent] == null)
            {
                return;
            }

            if (LoadedGraphsData.Instance[GraphParent].ChartDataList == null)
            {
                return;
            }

            // Sorts the stored list in place by ChartIndex so the stored order and the list box
            // order agree; for example indexes 3, 0, 1 become 0, 1, 3.
            LoadedGraphsData.Instance[GraphParent].ChartDataList.Sort(
                delegate(ChartData a, ChartData b)
                {
                    return (a.ChartIndex).CompareTo(b.ChartIndex);
                }
            );

            LBOX_Charts.Items.Clear();
            foreach (ChartData chartData in LoadedGraphsData.Instance[GraphParent].ChartDataList)
            {
                LBOX_Charts.Items.Add(chartData.ChartTitle);
            }
        }

        #region Enums

            /// <summary>
            /// Values 0, 1, 2 match the positions of the order combo box items and are written to
            /// graph files as numbers.
            /// </summary>
            public enum ChartsOrder
            {
                Horizontal, 
                Vertical,
                Matrix
            };

        #endregion

        /// <summary>
        /// The header of a graph that holds no recording (all fields 0).
        /// </summary>
        public static UploadedDataHeader GetDefailtHeader()
        {
            return new UploadedDataHeader();
        }

        #region Properties

            public ChartsOrder SelectedChartsOrder
            {
                get
                {
                    // With no selection, SelectedIndex is -1 and that value is returned cast to
                    // ChartsOrder.
                    return (ChartsOrder)CBOX_ChartsOrder.SelectedIndex;
                }
                set
                {
                    CBOX_ChartsOrder.SelectedIndex = (int)value;
                }
            }

            public string GraphFile
            {
                get
                {
                    return TBOX_GraphFile.Text;
                }
                set
                {
                    TBOX_GraphFile.Text = value;
                }
            }

            public bool IsThinFormat
            {
                set
                {
                    // Only true changes anything; false leaves the current MaxWidth.
                    if (value)
                    {
                        TBOX_GraphFile.MaxWidth = 380;
                    }
                }
            }

            /// <summary>
            /// Key of this control's entry in LoadedGraphsData; duplicate windows derive their keys
            /// from it.
            /// </summary>
            public string GraphParent
            {
                get;
                set;
            }

        #endregion

        private void CBOX_ChartsOrder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A negative index means nothing is selected, as when items are cleared, and raises no
            // redraw.
            if (CBOX_ChartsOrder.SelectedIndex < 0)
            {
                return;
            }

            if (ChartDataLoaded != null)
            {
                ChartDataLoaded(this, new SimpleEvent_EventArgs(TBOX_GraphFile.Text));
            }
        }

        private void BTN_DuplicateWindow_Click(object sender, RoutedEventArgs e)
        {
            // For a parent "Main", the first duplicate gets "Main_Window_0"; a duplicate of that
            // window gets "Main_Window_0_Window_0".
            ChartWindow chartWindow = new ChartWindow() { GraphParent = GraphParent + "_Window_" + (m_WindowsCounter++) };
            string newGraphParent = chartWindow.GraphParent;

            // The new window's entry is made first and then overwritten with a GraphData built
            // from this parent's entry; if this parent has nothing loaded, the new window gets no
            // entry.
            if (LoadedGraphsData.Instance.IsContains(GraphParent))
            {
                if (!LoadedGraphsData.Instance.IsContains(newGraphParent))
                {
                    LoadedGraphsData.Instance.Add(newGraphParent, new LoadedGraphsData.GraphData());
                }
                LoadedGraphsData.Instance[newGraphParent] = new LoadedGraphsData.GraphData(LoadedGraphsData.Instance[GraphParent]);
            }
            // Order and file name are set before LoadChartNotFromFile so the new window builds its
            // charts with them.
            chartWindow.SelectedChartsOrder = this.SelectedChartsOrder;
            chartWindow.GraphFile = TBOX_GraphFile.Text;
            chartWindow.LoadChartNotFromFile();
            chartWindow.Show();
        }

        private void BTN_Save_Click(object sender, RoutedEventArgs e)
        {
            if (this.GetGraphData != null)
            {
                this.GetGraphData(this, new SimpleEvent_EventArgs(TBOX_GraphFile.Text));
            }
        }

        /// <summary>
        /// Called by the host to write the graph; it needs this parent's entry to exist, because
        /// every value written is read from it.
        /// </summary>
        public void Save()
        {
            if (TBOX_GraphFile.Text == "")
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(34),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(95),
                    EDialogTheme.INFO);
                return;
            }

            GraphFileHandler gfh = new GraphFileHandler();
            // The chart order written is the current combo box index cast to ChartsOrder, not a
            // value kept in the store.
            gfh.WriteFile(TBOX_GraphFile.Text, LoadedGraphsData.Instance[GraphParent].UploadedDataHeader,
                LoadedGraphsData.Instance[GraphParent].ChartDataList,
                LoadedGraphsData.Instance[GraphParent].DataSourceList,
                (ChartsOrder)CBOX_ChartsOrder.SelectedIndex,
                LoadedGraphsData.Instance[GraphParent].GraphAboutData);

            // Checks if the parameters should be uploaded after saving.
            if (!string.IsNullOrEmpty(m_FileToUploadParameters))
            {
                // The wait cursor stays until either upload handler resets it.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                UploadParameters uploadParameters = new UploadParameters();
                uploadParameters.UploadParametersEndedEvent += new SimpleEvent(UploadParametersEndedEventHandler);
                uploadParameters.ErrorEvent += new SimpleEvent(UploadParametersErrorEventHandler);
                uploadParameters.Start(m_FileToUploadParameters, ControllerIdentityContainer.Instance.NumberOfAxes);

                // Cleared so later plain saves do not upload again.
                m_FileToUploadParameters = null;
            }
        }

        private void BTN_SaveAs_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // Filter index 1 is the graph format and 2 is Excel; which one is written is decided
            // by the file name below, not by the chosen filter.
            saveFileDialog.Filter = "Graph file|*.agf|Excel file|*.xls";
            try
            {
                saveFileDialog.InitialDirectory = SettingsHandler.Instance.GetSettingsData("ChartListPropertiesHandler_SaveAs_StartDirectory");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception) { }

            DialogResult res = saveFileDialog.ShowDialog();
            if (res != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            string start_directory = System.IO.Path.GetDirectoryName(saveFileDialog.FileName);
            SettingsHandler.Instance.SetSettingsData("ChartListPropertiesHandler_SaveAs_StartDirectory", start_directory);

            string fileName = saveFileDialog.FileName;

            // The field is non-null only while Save-and-upload is running, so plain Save As never
            // arms an upload.
            if (m_FileToUploadParameters != null)
            {
                m_FileToUploadParameters = fileName;
            }

            // Any name containing ".xls" in any case takes this branch, so "Run.XLS" and
            // "run.xlsx" both export to Excel.
            if (fileName.ToLower().Contains(".xls"))
            {
                // The Excel export writes only the data sources; the graph file name is kept and
                // no upload follows.
                GraphFileHandler.WriteDataSourcesToExcelFile(fileName, LoadedGraphsData.Instance[GraphParent].DataSourceList);
                m_FileToUploadParameters = null;
            }
            else
            {
                // The new name becomes the current graph file; saving then goes through
                // GetGraphData like the Save button, and an upload runs only if the host calls
                // Save before this method returns.
                TBOX_GraphFile.Text = fileName;
                BTN_Save_Click(this, null);
            }
        }

        /// <summary>
        /// The path is put in the text box and the flag set before the click handler runs, so it
        /// loads that path without a dialog.
        /// </summary>
        public void LoadChart(string filePath)
        {
            TBOX_GraphFile.Text = filePath;
            m_IsLoadNotFromButton = true;
            BTN_LoadGraph_Click(this, null);
        }

        /// <summary>
        /// Returns the highest ChartIndex plus one, such as 6 for indexes 0, 2, 5, or 0 for an
        /// empty list; -1 comes only when the store holds no graph for any parent.
        /// </summary>
        private int GetLastChartIndex()
        {
            int chartIndex = -1;
            // The check is on the whole store, not on this parent's entry.
            if (LoadedGraphsData.Instance.Count == 0)
            {
                return chartIndex;
            }

            foreach (ChartData chart in LoadedGraphsData.Instance[GraphParent].ChartDataList)
            {
                if (chart.ChartIndex > chartIndex)
                {
                    chartIndex = chart.ChartIndex;
                }
            }
            chartIndex++;
            return chartIndex;
        }

        /// <summary>
        /// Returns one more than the largest number after "New Chart " in the titles, so "New Chart
        /// 2", "New Chart 7" and "Speed" give 8; with no such title it gives 1, and with an empty
        /// store 0.
        /// </summary>
        private int GetLastNewChartNumber()
        {
            int newChartNumber = 0;
            if (LoadedGraphsData.Instance.Count == 0)
            {
                return newChartNumber;
            }
            int pos;
            string newChartNumber_s;
            int newChartNumber_i;
            bool result;
            foreach (ChartData chart in LoadedGraphsData.Instance[GraphParent].ChartDataList)
            {
                if (chart.ChartTitle.Contains("New Chart "))
                {
                    // Only the text after the first "New Chart " is parsed; a title like "New
                    // Chart 3b" fails TryParse and is ignored.
                    pos = chart.ChartTitle.IndexOf("New Chart ");
                    newChartNumber_s = chart.ChartTitle.Substring(pos + "New Chart ".Length);
                    result = Int32.TryParse(newChartNumber_s, out newChartNumber_i);
                    if (result)
                    {
                        if (newChartNumber_i > newChartNumber)
                        {
                            newChartNumber = newChartNumber_i;
                        }
                    }
                }
            }
            newChartNumber++;
            return newChartNumber;
        }

        private void BTN_AddChart_Click(object sender, RoutedEventArgs e)
        {
            // Without a loaded graph for this parent there is no data source for the X axis, so
            // nothing is added.
            if (!LoadedGraphsData.Instance.IsContains(GraphParent))
            {
                return;
            }

            ChartData chart = new ChartData();
            // The new chart gets the highest index and goes at the end of the list, so stored
            // order and list box order stay aligned.
            chart.ChartIndex = GetLastChartIndex();
            chart.ChartTitle = "New Chart " + GetLastNewChartNumber().ToString();
            chart.FrameBackgroundColor = System.Windows.Media.Colors.White;
            chart.GridLinesColor = System.Windows.Media.Color.FromRgb(111, 111, 111);
            chart.GridLines_NumOfHorizontalLines = 5;
            chart.GridLines_NumOfVerticalLines = 5;
            chart.GridLines_IsVisible = true;
            // The X axis defaults to the first data source, so the entry needs at least one data
            // source.
            chart.ChartXAxis = LoadedGraphsData.Instance[GraphParent].DataSourceList[0];
            LoadedGraphsData.Instance[GraphParent].ChartDataList.Add(chart);
            LBOX_Charts.Items.Add(chart.ChartTitle);

            if (ChartDataLoaded != null)
            {
                ChartDataLoaded(this, new SimpleEvent_EventArgs(TBOX_GraphFile.Text));
            }
        }

        private void BTN_RemoveChart_Click(object sender, RoutedEventArgs e)
        {
            if (LBOX_Charts.SelectedIndex < 0)
            {
                return;
            }
            // The stored chart at the list box's position is removed first; removing the list box
            // item first would change SelectedIndex before the second removal.
            LoadedGraphsData.Instance[GraphParent].ChartDataList.RemoveAt(LBOX_Charts.SelectedIndex);
            LBOX_Charts.Items.RemoveAt(LBOX_Charts.SelectedIndex);

            if (ChartDataLoaded != null)
            {
                ChartDataLoaded(this, new SimpleEvent_EventArgs(TBOX_GraphFile.Text));
            }
        }

        /// <summary>
        /// Lists the titles in stored order without sorting and enables saving; does nothing if
        /// this parent has no entry.
        /// </summary>
        public void InitCharts()
        {
            if (!LoadedGraphsData.Instance.IsContains(GraphParent))
            {
                return;
            }

            LBOX_Charts.Items.Clear();
            foreach (ChartData chartData in LoadedGraphsData.Instance[GraphParent].ChartDataList)
            {
                LBOX_Charts.Items.Add(chartData.ChartTitle); 
            }

            BTN_Save.IsEnabled = true;
            BTN_SaveAs.IsEnabled = true;
            BTN_SaveAndUploadParam.IsEnabled = true;
        }

        private void BTN_BrowseGraphFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Graph file|*.agf";
            try
            {
                openFileDialog.InitialDirectory = SettingsHandler.Instance.GetSettingsData("ChartListPropertiesHandler_BrowseGraphFile_StartDirectory");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception) { }

            DialogResult res = openFileDialog.ShowDialog();
            if (res != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            string start_directory = System.IO.Path.GetDirectoryName(openFileDialog.FileName);
            SettingsHandler.Instance.SetSettingsData("ChartListPropertiesHandler_BrowseGraphFile_StartDirectory", start_directory);
            // The template path is saved as Charts_TemplateFile, which the constructor reads back
            // when a control is built.
            TBOX_TemplateGraphFile.Text = openFileDialog.FileName;
            SettingsHandler.Instance.SetSettingsData("Charts_TemplateFile", TBOX_TemplateGraphFile.Text);
        }

        private void BTN_UseTemplateGraphFile_Click(object sender, RoutedEventArgs e)
        {
            if (LoadedGraphsData.Instance[GraphParent] == null)
            {
                return;
            }

            List<ChartData> chartDataList = null;
            ChartsOrder chartsOrder = ChartsOrder.Horizontal;
            bool result = false;
            string filePath = "";
            // The text box is read through the dispatcher so it is read on the UI thread.
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new System.Action(
                        delegate
                        {
                            filePath = TBOX_TemplateGraphFile.Text;
                        }));
            TemplateFileHandler tfh = new TemplateFileHandler();
            GraphAboutData graphAboutData = new GraphAboutData();
            // The template is applied to this graph's current header and data sources; it yields a
            // new chart list, chart order and about data, and leaves the header and data sources
            // as they are.
            tfh.GetTemplateFileData(filePath, LoadedGraphsData.Instance[GraphParent].UploadedDataHeader, LoadedGraphsData.Instance[GraphParent].DataSourceList,
                ref chartDataList, ref chartsOrder, ref graphAboutData,
                out result);
            // On failure a message is shown and the stored entry and the list box stay as they
            // were.
            if (!result)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(34),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(96),
                    EDialogTheme.INFO);
                return;
            }

            LoadedGraphsData.Instance[GraphParent].ChartDataList = chartDataList;
            LoadedGraphsData.Instance[GraphParent].GraphAboutData = graphAboutData;
            this.SelectedChartsOrder = chartsOrder;
            LBOX_Charts.Items.Clear();
            foreach (ChartData cd in chartDataList)
            {
                LBOX_Charts.Items.Add(cd.ChartTitle);
            }

            if (this.UseTemplateFile != null)
            {
                this.UseTemplateFile(this, new SimpleEvent_EventArgs());
            }
        }

        private void BTN_SaveAndUploadParam_Click(object sender, RoutedEventArgs e)
        {
            // An empty string, not null, arms the upload: Save As replaces it with the chosen file
            // name, and Save then uploads that file and clears it back to null. It is cleared
            // afterwards too, so a cancelled Save As leaves no upload armed.
            m_FileToUploadParameters = "";

            // Save As turns the empty string into the chosen file name before saving; an Excel
            // export clears it instead.
            BTN_SaveAs_Click(sender, null);
            m_FileToUploadParameters = null;
        }

        #region UploadParameters events handlers

            // Handles Upload Parameters ended event
            private void UploadParametersEndedEventHandler(object sender, SimpleEvent_EventArgs e)
            {
                 // The cursor is reset through the dispatcher so the change happens on the UI
                 // thread.
                 Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new System.Action(
                        delegate
                        {
                            System.Windows.Input.Mouse.OverrideCursor = null;
                        }));
                // An empty message means success; any other message must hold at least one ';'
                // because both parts are shown.
                if ((e.Message == null) ||
                    (e.Message == ""))
                {
                    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(35),
                        MessBoxShowData.Instance.GetDataDescriptionByCode(97),
                        EDialogTheme.INFO);
                }
                else
                { 
                    char[] delimiter = {';'};
                    // For a message "A;B" the text shows B between descriptions 98 and 99, then A
                    // on a new line.
                    string[] arguments = e.Message.Split(delimiter);
                    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(35),
                        MessBoxShowData.Instance.GetDataDescriptionByCode(98) + arguments[1] + MessBoxShowData.Instance.GetDataDescriptionByCode(99) + "\r\n" + arguments[0],
                        EDialogTheme.INFO);
                }
            }

            // Handles Upload Parameters error event
            private void UploadParametersErrorEventHandler(object sender, SimpleEvent_EventArgs e)
            {
                // Only the cursor is reset; no message is shown for an upload error.
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new System.Action(
                        delegate
                        {
                            System.Windows.Input.Mouse.OverrideCursor = null;
                        }));
            }

        #endregion
    }
}
