/*
 * Provides a WPF panel that edits one controller mode through a combo box and a table of rising-
 * and falling-edge trigger targets and speeds, and can fill the combo from an offline parameter
 * file. Connect builds the command map and uploads the mode. Apply downloads the mode, and when
 * that download ends it downloads the table's cell texts. The table upload is started by
 * button1_Click, which rebuilds the columns from a checkbox and then uploads the row count typed
 * in CBOX_Num. m_IsCanExitTool is the shared clean flag: user edits clear it, and the upload,
 * download and table-error handlers set it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using BraroFen;
using Communication;
using GeneralServices;
using StatusesLibrary;
using UIDataControlsInteractionWithController;
using GeneralServicesForTools;
using SelneNia;

namespace MotionLib
{
    /// <summary>
    /// Interaction logic for IO_AbsTrgt_Control.xaml
    /// </summary>
    /// 
    public partial class IO_AbsTrgt_Control : UserControl, SubToolInterface
    {
        /// <summary>
        /// Raised both by the control-upload handler and by the table-upload handler, so a listener
        /// can receive it from either path.
        /// </summary>
        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;
        
        private TuningTabsType m_TabToShow;
        private List<string> m_CommandsList;
        private Dictionary<string, Control> m_CommandStringToControl;
        /// <summary>
        /// True while no user edit is pending; IsDataChanged returns its negation and IsCanExitPage
        /// returns it directly.
        /// </summary>
        private bool m_IsCanExitTool;
        private List<string> m_StatusesCommandsList;
        private Dictionary<string, Control> m_StatusesCommandStringToTextBox;
        private StatusHandler m_StatusHandler;

        private DataControlsUploader m_DataControlsUploader;
        private string m_Axis;

        private SimpleTable m_SimpleTable;
        /// <summary>
        /// Set by Init_Table and cleared when a table upload ends; while it is true, begin-edit
        /// events neither mark the page dirty nor store a cell's original text.
        /// </summary>
        private bool m_IsFirstUpload;
        private TableDataUploader m_DataUploader;
        private TableDataDownloader m_DataDownloader;
        /// <summary>
        /// Command names in column order; uploads and downloads take only the first NumberOfColumns
        /// of them, so the names must match the order of the columns built in Init_Table.
        /// </summary>
        private List<string> m_TableCommandsList;

        public IO_AbsTrgt_Control()
        {
            InitializeComponent();
            // Item index is the mode value, so in both languages the items must stay in the order
            // 0, 1, 2; any other LanguageType leaves the items defined in XAML.
            if (MainMenu.LanguageType == 0)
            {
                CBOX_AbsModeSwitch.Items.Clear();
                CBOX_AbsModeSwitch.Items.Add("0 - AbsTrgt Control One");
                CBOX_AbsModeSwitch.Items.Add("1 - AbsTrgt Control Two");
                CBOX_AbsModeSwitch.Items.Add("2 - AbsTrgt Control Three");
            }
            else if (MainMenu.LanguageType == 1)
            {
                CBOX_AbsModeSwitch.Items.Clear();
                CBOX_AbsModeSwitch.Items.Add("0 - 绝对位置控制正方向运转");
                CBOX_AbsModeSwitch.Items.Add("1 - 绝对位置控制反方向运转");
                CBOX_AbsModeSwitch.Items.Add("2 - 绝对位置控制正反方向运转");
            }
            m_IsCanExitTool = true;

            m_StatusesCommandStringToTextBox = new Dictionary<string, Control>();
            m_StatusesCommandsList = new List<string>();
            // The same key is passed to StatusHandler on the next line, so the setting is written
            // before the handler is constructed.
            SettingsHandler.Instance.SetSettingsData("Tune_Commutation_StatusItemsUpdate", "0.5");
            m_StatusHandler = new StatusHandler(m_StatusesCommandsList, m_StatusesCommandStringToTextBox, null, null, "Tune_Commutation_StatusItemsUpdate");
            m_DataControlsUploader = new DataControlsUploader();
            m_DataControlsUploader.UploadingEndedEvent += UploadEndedEventHandler;
            m_DataControlsUploader.ErrorEvent += ErrorEventHandler;
            // The panel starts with only the three rising-edge columns; button1_Click rebuilds the
            // table with six when the checkbox is set.
            Init_Table(false);
        }

        public void Connect()
        {
            // With no connection at the current index nothing is connected, built or uploaded.
            if (ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex) == null)
            {
                return;
            }
            m_StatusHandler.Connect();
            // InitCommandList must run before StartUploadingData, because the upload passes the
            // command list and control map that it creates.
            InitCommandList();
            StartUploadingData();
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            // A fresh clearer is given the current command map, and the page is then marked clean
            // because no pending edit survives a disconnect.
            DataControlsClear d = new DataControlsClear();
            d.StartClear(m_CommandsList, m_CommandStringToControl);
            m_IsCanExitTool = true;
            m_StatusHandler.Disconnect();
            m_DataControlsUploader.Disconnect();
        }



        public bool IsCanExitPage()
        {
            // Leaving is allowed only when nothing is pending, and in that case the status handler
            // is disconnected as part of leaving.
            if (m_IsCanExitTool)
                m_StatusHandler.Disconnect();
            return m_IsCanExitTool;
        }

        public bool IsDataChanged()
        {
            return !m_IsCanExitTool;
        }

        public void Close()
        {
            m_StatusHandler.Disconnect();
        }

        public bool IsAllowedConnected()
        {
            return true;
        }

        public bool DoShowCommunicationCombo()
        {
            return true;
        }

        public bool DoShowGeneralButtons()
        {
            return true;
        }

        public bool DoShowAxisCombo()
        {
            return false;
        }

        public void AxisChanged(string axis)
        {
        }

        public void ViewChanged(string newView)
        {
        }

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        /// <summary>
        /// Shared between readPar and writeTB: each slot first holds a name from the section in
        /// par.txt and is then overwritten by the matching value from the offline file.
        /// </summary>
        private string[] TB = new string[50];
        private void readPar()
        {
            // Offline loading runs only when an offline file has been chosen and OnLine is not
            // set.
            if (Log4NetWrapper.Instance.OffLine_File == "" || Log4NetWrapper.Instance.OnLine)
            {
                return;
            }

            string[] readItem = new string[50];
            string[] itemTemp = new string[50];
            string Data;
            int i;
            int CountEr = 0;
            string readTemp = "";
            string itemTB = "";
            string ValueTB = "";

            string MostPath = (System.Windows.Forms.Application.StartupPath) + "\\PcSuiteData\\par.txt";
            System.IO.StreamReader f1 = new System.IO.StreamReader(MostPath);
            System.IO.StreamReader f2 = new System.IO.StreamReader(Log4NetWrapper.Instance.OffLine_File);

            // Skips par.txt lines until this panel's section header; if the file ends first, both
            // readers are closed and nothing changes.
            while (true)
            {
                string read = f1.ReadLine();
                if (read == "#[IO_AbsTrgt_Control]")
                    break;
                else if (read == null)
                {
                    f1.Close();
                    f2.Close();
                    return;
                }

            }
            i = 0;
            // Reads name=key entries until a line containing '#' (the next section) or the end of
            // the file.
            while (true)
            {
                readItem[i] = f1.ReadLine();
                Data = readItem[i];
                if (Data == null || Data.Contains("#"))
                    break;
                // The left part goes to TB and the right part to itemTemp. For example "P_1=Mode"
                // gives TB[0]="P_1" and itemTemp[0]="Mode".
                string[] newD = Data.Split('=');
                TB[i] = newD[0];
                itemTemp[i] = newD[1];
                i++;
            }
            i = 0;
            // Each non-empty key=value line of the offline file is checked against the keys;
            // continuing the example, "Mode=2" finds index 0 and sets TB[0]="2", and i is reset to
            // 0 for the next search.
            while (true)
            {
                readTemp = f2.ReadLine();
                if (readTemp == null)
                    break;
                if (readTemp != "")
                {
                    try
                    {
                        string[] newD = readTemp.Split('=');
                        itemTB = newD[0];
                        ValueTB = newD[1];
                        if (itemTemp.Contains(itemTB))
                        {
                            while (true)
                            {
                                if (itemTemp[i] == itemTB)
                                {
                                    TB[i] = ValueTB;
                                    i = 0;
                                    break;
                                }
                                i++;
                            }
                        }
                    }
                    catch
                    {
                        // A line without '=' throws when newD[1] is read; after more than 50 such
                        // lines the file is rejected, OffLine_File is cleared and nothing is
                        // applied.
                        if (CountEr > 50)
                        {
                            MessageBox.Show("文件选择有误，请重新选择");
                            Log4NetWrapper.Instance.OffLine_File = "";
                            f1.Close();
                            f2.Close();
                            return;
                        }
                        CountEr++;
                    }
                }
            }
            i = 0;
            // Any slot still holding text with '_' is marked "***"; in the example, a name "P_1"
            // that no offline line matched ends as "***".
            while (true)
            {
                if (TB[i] == null)
                    break;
                else if (TB[i].Contains("_"))
                {
                    TB[i] = "***";
                }
                i++;
            }
            f1.Close();
            f2.Close();
            writeTB();
            m_IsCanExitTool = true;
        }

        private void writeTB()
        {
            int n = 0;
            // "***" becomes "-1", so an unmatched parameter clears the combo's selection instead
            // of failing to convert.
            for (int j = 0; j < 50; j++)
            {
                if (TB[j] == "***")
                {
                    TB[j] = "-1";
                }
            }
            // Only slot 0 is applied, to the mode combo: "2" selects item 2 and "-1" sets
            // SelectedIndex to -1, which leaves no item selected.
            CBOX_AbsModeSwitch.SelectedIndex = Convert.ToInt16(TB[n++]);

            m_IsCanExitTool = true;
        }

        private void InitCommandList()
        {
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();

            Services services = new Services();
            // ModMode is the one control command, and it is bound to the mode combo; the uploader
            // and downloader use this map to move its value.
            services.AddToMessagesList("ModMode", CBOX_AbsModeSwitch, false, ref m_CommandsList, ref m_CommandStringToControl);
            m_TableCommandsList = new List<string>();
            // The table commands are set only if the controller's message set contains
            // RINPUTTRIGGER, whose MaxArrayIndex becomes the row count; otherwise the table is
            // emptied.
            if (ControllerMessagesDataContainer.Instance != null && ControllerMessagesDataContainer.Instance.AllMessagesMnemonic != null && ControllerMessagesDataContainer.Instance.AllMessagesMnemonic.Contains("RInputTrigger".ToUpper()))
            {
                ControllerMessagesData pData = ControllerMessagesDataContainer.Instance.MnemonicToData["RInputTrigger".ToUpper()];
                m_SimpleTable.NumberOfRows = pData.MaxArrayIndex;
                m_TableCommandsList.Clear();
                m_TableCommandsList.Add("RInputTrigger");
                m_TableCommandsList.Add("RMoveAbsTrgt");
                m_TableCommandsList.Add("RMoveAbsSpeed");
                m_TableCommandsList.Add("FInputTrigger");
                m_TableCommandsList.Add("FMoveAbsTrgt");
                m_TableCommandsList.Add("FMoveAbsSpeed");
            }
            else
            {
                m_SimpleTable.NumberOfRows = 0;
                m_SimpleTable.DeleteAllRow();
            }
        }
        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Runs on the combo's Dispatcher because the combo is a UI element; Invoke waits, so
            // the check finishes before the flag is set and the event is raised.
            CBOX_AbsModeSwitch.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                if (CBOX_AbsModeSwitch.Tag != null)
                {
                        // The uploader stores the raw value in Tag as a double. A value below 0 or
                        // above 2 is not a valid mode, so the combo falls back to index 1 and is
                        // shown black as unchanged.
                        double a = (double)CBOX_AbsModeSwitch.Tag;
                        if (a < 0 || a > 2)
                        {
                            CBOX_AbsModeSwitch.SelectedIndex = 1;
                            CBOX_AbsModeSwitch.Foreground = Brushes.Black;
                        }

                }
            }));
            // A finished upload leaves the controls equal to the controller's values, so the page
            // counts as clean again.
            m_IsCanExitTool = true;
            if (UploadEndedEvent != null)
            {
                UploadEndedEvent(sender, e);
            }
            CBOX_AbsModeSwitch.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                StartUploading_Table();
            }));
        }

        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCanExitTool = true;
            if (DownloadEndedEvent != null)
            {
                DownloadEndedEvent(sender, e);
            }
            // The table download is chained after the control download, so one Apply sends the
            // mode first and then the table.
            TABLE_Container.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                StartDownloading_Table();
            }));
        }
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (ErrorEvent != null)
            {
                ErrorEvent(sender, e);
            }
        }

        private void ServiceEndedEvent(object sender, IxveDor.DalvaTroCommunicatorEventArgs e)
        {
        }

        private void StartUploadingData()
        {
            string axis = Axis;
            if (axis == null || axis == "")
            {
                axis = "A"; //so it would be default
            }
            // Reuses the one uploader built in the constructor, whose end and error handlers were
            // attached there.
            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, axis);
        }

        private void StartDownloading()
        {
            // A new downloader is built on each Apply, with its handlers attached before the
            // download starts.
            DataControlsDownloader dataControlsDownloader = new DataControlsDownloader();
            dataControlsDownloader.DownloadingEndedEvent += DownloadEndedEventHandler;
            dataControlsDownloader.ErrorEvent += ErrorEventHandler;
            string axis = Axis;
            if (axis == null || axis == "")
            {
                axis = "A"; //so it would be default
            }
            dataControlsDownloader.StartDownloading(m_CommandsList, m_CommandStringToControl, axis);
        }

        public void BTN_CancelChanges_Click()
        {
            StartUploadingData();
        }

        public void BTN_ApplyChanges_Click()
        {
            StartDownloading();
        }

        public void BTN_OffLine_Click()
        {
            readPar();
        }

        public string Axis
        {
            get { return m_Axis; }
            // Null or empty values are ignored; any other value is stored and triggers Connect, so
            // each axis change rebuilds the commands and uploads again.
            set
            {
                if (value == null || value == "")
                    return;
                m_Axis = value;
                Connect();
            }
        }

        public int MoreData
        {
            get
            {
                return (int)m_TabToShow;
            }

            set
            {
                m_TabToShow = (TuningTabsType)value;
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Control c = (sender as Control);
            if (c == null)
                return;

            if (((ComboBox)c).Text == "Not supported" || ((ComboBox)c).Text == "")//not supported is the property of this box to init
            {
                c.Foreground = Brushes.Black;
                m_IsCanExitTool = true;
                return;
            }
            
            // Any real selection marks the combo blue and the page dirty until an upload, download
            // or disconnect resets the flag.
            c.Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;
        }

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Tab and LeftShift are used to move focus, so they do not count as edits.
            if (e.Key == Key.Tab || e.Key == Key.LeftShift)
                return;

            Control c = (sender as Control);
            if (c == null)
                return;

            // Read-only text boxes cannot be edited, so key presses on them do not mark the page
            // dirty.
            if (c is TextBox && ((TextBox)c).IsReadOnly)
                return;
            
            c.Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;
        }

        /// <summary>
        /// Rebuilds the table from the checkbox and then uploads the number of rows typed in
        /// CBOX_Num. Text that is not an integer, including an empty text, uploads nothing.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            bool FInputTrigger;
            // Invoke runs synchronously, so FInputTrigger is assigned before Init_Table reads it,
            // and the new table exists before Uploading_Table uses it.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                if (CHK_FInputTrigger.IsChecked == true)
                {
                    FInputTrigger = true;
                }
                else
                {
                    FInputTrigger = false;
                }
                Init_Table(FInputTrigger );
                Uploading_Table(CBOX_Num.Text);
            }));
        }

        private void Init_Table(bool FInputTrigger)
        {
            // Each call replaces the table with a new SimpleTable, so the columns, rows and edit
            // handlers below are set up again from scratch.
            m_IsFirstUpload = true;
            m_SimpleTable = new SimpleTable();
            m_SimpleTable.SetCellEndEditHandler(TableCellEndEditEventHandler);
            m_SimpleTable.SetCellBeginEditHandler(TableCellBeginEditEventHandler);
            List<SimpleTableColumn> columns = new List<SimpleTableColumn>();
            // ColumnName is the same in both languages and only ColumnHeader changes, so the
            // column order still matches m_TableCommandsList.
            if (MainMenu.LanguageType == 0)
            {
                SimpleTableColumn column = new SimpleTableColumn();
                column.ColumnName = "RInputTrigger";
                column.ColumnHeader = "RInputTrigger";
                column.IsCanResize = false;
                columns.Add(column);
                column = new SimpleTableColumn();
                column.ColumnName = "RMoveAbsTrgt";
                column.ColumnHeader = "RMoveAbsTrgt";
                column.IsCanResize = false;
                columns.Add(column);
                column = new SimpleTableColumn();
                column.ColumnName = "RMoveAbsSpeed";
                column.ColumnHeader = "RMoveAbsSpeed";
                column.IsCanResize = false;
                columns.Add(column);
                if (FInputTrigger)
                {
                    column = new SimpleTableColumn();
                    column.ColumnName = "FInputTrigger";
                    column.ColumnHeader = "FInputTrigger";
                    column.IsCanResize = false;
                    columns.Add(column);
                    column = new SimpleTableColumn();
                    column.ColumnName = "FMoveAbsTrgt";
                    column.ColumnHeader = "FMoveAbsTrgt";
                    column.IsCanResize = false;
                    columns.Add(column);
                    column = new SimpleTableColumn();
                    column.ColumnName = "FMoveAbsSpeed";
                    column.ColumnHeader = "FMoveAbsSpeed";
                    column.IsCanResize = false;
                    columns.Add(column);
                }
            }
            else if (MainMenu.LanguageType == 1)
            {
                SimpleTableColumn column = new SimpleTableColumn();
                column.ColumnName = "RInputTrigger";
                column.ColumnHeader = "上升沿触发";
                column.IsCanResize = false;
                columns.Add(column);
                column = new SimpleTableColumn();
                column.ColumnName = "RMoveAbsTrgt";
                column.ColumnHeader = "绝对位置";
                column.IsCanResize = false;
                columns.Add(column);
                column = new SimpleTableColumn();
                column.ColumnName = "RMoveAbsSpeed";
                column.ColumnHeader = "速度";
                column.IsCanResize = false;
                columns.Add(column);
                if (FInputTrigger)
                {
                    column = new SimpleTableColumn();
                    column.ColumnName = "FInputTrigger";
                    column.ColumnHeader = "下降沿触发";
                    column.IsCanResize = false;
                    columns.Add(column);
                    column = new SimpleTableColumn();
                    column.ColumnName = "FMoveAbsTrgt";
                    column.ColumnHeader = "绝对位置";
                    column.IsCanResize = false;
                    columns.Add(column);
                    column = new SimpleTableColumn();
                    column.ColumnName = "FMoveAbsSpeed";
                    column.ColumnHeader = "速度";
                    column.IsCanResize = false;
                    columns.Add(column);
                }
            }

            m_SimpleTable.ColumnsList = columns;
            m_SimpleTable.IsRowResizable = false;
            m_SimpleTable.IsRowHeaderVisible = false;
            m_SimpleTable.IsMultiSelectAllowed = false;
            // NumberOfColumns is read after ColumnsList is set, so it is 3 here without the
            // checkbox and 6 with it.
            for (int i = 0; i < m_SimpleTable.NumberOfColumns; i++)
            {
                m_SimpleTable.SetColumnWidth(i, 80);
            }
            // Rows are added only by Uploading_Table, so users cannot change the row count from
            // the grid.
            m_SimpleTable.IsAllowAddRow(false);
            m_SimpleTable.IsAllowDeleteRow(false);
            m_SimpleTable.SetTableTextAlignment(System.Windows.Forms.DataGridViewContentAlignment.MiddleRight);

            TABLE_Container.Child = m_SimpleTable;
        }

        private void StartUploading_Table()
        {

        }
        private void Uploading_Table(string num)
        {
            int rows;
            // Text that is not an integer stops the upload: "" or "4a" fail, while "8" gives 8
            // rows.
            if (!int.TryParse(num, out rows))
                return;
            // With three columns, Take yields RInputTrigger, RMoveAbsTrgt and RMoveAbsSpeed; with
            // six, all six names.
            m_DataUploader = new TableDataUploader(m_TableCommandsList.Take(m_SimpleTable.NumberOfColumns).ToList(), rows);
            // The rows are added before the upload starts so TableUploadEndedEvent has cells to
            // fill.
            m_SimpleTable.AddRow(rows);
            m_DataUploader.UploadEndedEvent += TableUploadEndedEvent;
            m_DataUploader.ErrorEvent += TableDataHandlingErrorEvent;
            m_DataUploader.Start();
        }


        private void StartDownloading_Table()
        {
            // Uses the same Take rule as the upload, so each downloaded column is paired with the
            // command name at the same index.
            m_DataDownloader = new TableDataDownloader(m_TableCommandsList.Take(m_SimpleTable.NumberOfColumns).ToList());
            m_DataDownloader.DownloadEndedEvent += TableDownloadEndedEvent;
            m_DataDownloader.ErrorEvent += TableDataHandlingErrorEvent;
            List<List<string>> tableData = null;
            // Cell texts are read on the UI thread and kept in tableData, which is then passed to
            // the downloader.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                tableData = m_SimpleTable.GetTableTexts();
            }));
            // Each row is reset to black before sending, so only cells that the error handler
            // marks later show red.
            for (int row = 0; row < m_SimpleTable.NumberOfRows; row++)
            {
                List<string> rOneRow = tableData[row];
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                {
                    for (int col = 0; col < m_SimpleTable.NumberOfColumns; col++)
                    {
                        m_SimpleTable.SetCellForeColor(row, col, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B); //for all to be black
                    }
                }));
            }
            m_DataDownloader.Start(tableData);
        }

        private string GetValueDuplicatedBy65536(string valueStr)
        {
            // Any exception from GetIntNumber leaves value at 0, so unparsable input returns "0".
            int value = 0;
            try
            {
                value = Services.GetIntNumber(valueStr, "Cell data", true);
            }
            catch
            {
            }
            valueStr = value.ToString();
            return valueStr;
        }
        private void TableUploadEndedEvent(object sender, SimpleEvent_EventArgs e)
        {
            // Each row is written through its own synchronous Invoke, which finishes before the
            // loop moves to the next row.
            List<List<string>> tableData = m_DataUploader.TableData;
            for (int row = 0; row < tableData.Count; row++)
            {
                List<string> theRow = tableData[row];
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                {
                    for (int col = 0; col < theRow.Count; col++)
                    {

                        // Cells are taken out of edit mode before their text is replaced, and all
                        // are shown black as unchanged values.
                        m_SimpleTable.SetCellEditMode(row, col, false);
                        m_SimpleTable.SetTextToCell(row, col, theRow[col]);
                        m_SimpleTable.SetCellForeColor(row, col, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B); //for all to be black


                    }
                }));
            }
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                m_SimpleTable.SelectCell(0, 0);
            }));
            // The table now matches the controller, so the page is clean before listeners are told
            // the upload ended.
            m_IsCanExitTool = true;
            if (UploadEndedEvent != null)
            {
                UploadEndedEvent(sender, e);
            }
            // Cleared only after a table upload has ended, so begin-edit tracking in
            // TableCellBeginEditEventHandler starts only then.
            m_IsFirstUpload = false;
        }

        private void TableDownloadEndedEvent(object sender, SimpleEvent_EventArgs e)
        {
            // Selecting the first cell ends any edit that may still be open in the grid.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                m_SimpleTable.SelectCell(0, 0);
            }));
            m_IsCanExitTool = true;
            if (DownloadEndedEvent != null)
            {
                DownloadEndedEvent(sender, e);
            }
        }

        private void TableDataHandlingErrorEvent(object sender, SimpleEvent_EventArgs e)
        {
            // A message of the form "row,col" marks that cell red; for example "3,1" colors row 3,
            // column 1. A part that fails to parse gives 0.
            char[] seperators = new char[] { ',' };
            string[] strArr = e.Message.Split(seperators);
            if (strArr.Length == 2)
            {
                int rowIndex, colIndex;
                int.TryParse(strArr[0], out rowIndex);
                int.TryParse(strArr[1], out colIndex);
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                {
                    m_SimpleTable.SetCellForeColor(rowIndex, colIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
                }));
            }
            // Any error, with or without a cell position, selects the first cell, marks the page
            // clean and passes the error on.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                m_SimpleTable.SelectCell(0, 0);
            }));
            m_IsCanExitTool = true;
            if (ErrorEvent != null)
            {
                ErrorEvent(sender, e);
            }
        }

        private void TableCellEndEditEventHandler(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            if (m_SimpleTable.IsClearing)
                return;

            // A null tag means begin-edit stored no original text, which happens while
            // m_IsFirstUpload is set, so the cell is left as it is.
            if (m_SimpleTable.GetCellTag(e.RowIndex, e.ColumnIndex) == null)
            {
                return;
            }
            // Blue marks a changed value; it turns back to black if the text equals the original
            // stored in the tag.
            m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Blue.A, Colors.Blue.R, Colors.Blue.G, Colors.Blue.B); //to be blue to show different expected value
            string tableTextValue = m_SimpleTable.GetTextFromCell(e.RowIndex, e.ColumnIndex);
            string origTextValue = m_SimpleTable.GetCellTag(e.RowIndex, e.ColumnIndex) as string;
            if (origTextValue == tableTextValue)
            {
                m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);//bk to be  black
            }

            // Columns 0 and 1 must hold integers, so "12a" turns either one red; other columns are
            // not checked.
            switch (e.ColumnIndex)
            {
                case 0:
                    {
                        int result;
                        bool status = int.TryParse(tableTextValue, out result);
                        if (status == false)
                        {
                            m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B); //to be red as invalid data, set by user
                            return;
                        }
                        break;
                    }
                case 1:
                    {
                        int result;
                        bool status = int.TryParse(tableTextValue, out result);
                        if (status == false)
                        {
                            m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B); //to be red as invalid data, set by user
                        }
                        break;
                    }
            }
        }

        private void TableCellBeginEditEventHandler(object sender, System.Windows.Forms.DataGridViewCellCancelEventArgs e)
        {
            if (m_SimpleTable.IsClearing)
                return;

            // During the first upload the table is filled programmatically, so those edits are not
            // user changes.
            if (m_IsFirstUpload)
                return;

            m_IsCanExitTool = false;
            m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Gray.A, Colors.Gray.R, Colors.Gray.G, Colors.Gray.B); //when begin edit, show the text as gray
            // The text before editing is stored in the tag, so TableCellEndEditEventHandler can
            // compare it and color the cell black again when the value is unchanged.
            m_SimpleTable.SetCellTag(e.RowIndex, e.ColumnIndex, m_SimpleTable.GetTextFromCell(e.RowIndex, e.ColumnIndex));
        }
    }
}
