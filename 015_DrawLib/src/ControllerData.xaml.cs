/*
 * Hosts three editing pages for a controller's ECAM data: a local table, the controller's table
 * data and its master settings, with tab buttons switching between them in FRAME_Main. Uploading
 * and downloading both go through the same steps: read the selected table number from
 * CBOX_ActiveECAMTable, let the two ECAM controls fill the shared command list and control map,
 * and hand them to an uploader or downloader. When that transfer ends, the code rebuilds
 * m_CommandsList as AGenData commands for the downloaded index range. It then sends them one at a
 * time through the singleton communicator, advancing only when each reply arrives. Upload replies
 * fill m_TableDataList, which becomes the slave column of m_Table. While a transfer runs the page
 * is disabled, and each end or error path re-enables it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Globalization;

namespace DrawLib
{
    /// <summary>
    /// Interaction logic for ControllerData.xaml
    /// </summary>
    public partial class ControllerData : UserControl, GeneralServices.CynevexPageCommunicationInterface
    {
        #region inner storages

        /// <summary>
        /// The two ECAM controls and the local table are created once in the constructor and reused
        /// as FRAME_Main's pages for the whole life of this control.
        /// </summary>
        MotionLib.ECAM_Table m_ECAM_Table;
        MotionLib.ECAM_Master m_ECAM_Master;
        Table m_Table;

        /// <summary>
        /// Each upload, download or clear builds a fresh instance. The AGenData send chain then
        /// replaces it with its own commands, so only one operation may be using it at a time.
        /// </summary>
        List<string> m_CommandsList;
        /// <summary>
        /// Maps each command string to the control that shows or supplies its value. It is filled
        /// together with m_CommandsList by the InitCommandList calls.
        /// </summary>
        Dictionary<string, System.Windows.Controls.Control> m_CommandStringToControl;

        TextBox m_TBOX_MasterGap;

        /// <summary>
        /// Filled by Register in the constructor and used as the sender id for every AGenData
        /// command.
        /// </summary>
        ulong m_CommunicatorId;

        /// <summary>
        /// Position of the next command to send in the AGenData chain; it is reset by
        /// StartSendingGenData and advanced in MessageReceived.
        /// </summary>
        int m_CommandListIndex;
        List<double> m_TableDataList;

        /// <summary>
        /// Set by Connect and cleared after the first ECAMTableNum query reply, so only that reply
        /// passes true to InitStatusHandler.
        /// </summary>
        bool m_IsConnecting;
        /// <summary>
        /// Read by IsCanExitPage and inverted by IsDataChanged.
        /// </summary>
        bool m_IsCanExitTool;

        UIDataControlsInteractionWithController.DataControlsUploader m_DataControlsUploader;

        MotionLib.MotionGeneralServices m_MotionGeneralServices;
        #endregion

        #region cunstructors
        /// <summary>
        /// Wires the transfer and service events to this page, builds the three pages and registers
        /// with the communicator. Both ECAM controls start disabled, and only Connect enables them.
        /// </summary>
        public ControllerData()
        {
            this.InitializeComponent();

            // init
            m_DataControlsUploader = new UIDataControlsInteractionWithController.DataControlsUploader();
            m_DataControlsUploader.UploadingEndedEvent += new GeneralServicesForTools.SimpleEvent(UploadEndedEventHandler);
            m_DataControlsUploader.ErrorEvent += new GeneralServicesForTools.SimpleEvent(ErrorEventHandler);

            m_MotionGeneralServices = new MotionLib.MotionGeneralServices();
            m_MotionGeneralServices.ErrorEvent += new GeneralServicesForTools.SimpleEvent(ErrorEventHandler);
            m_MotionGeneralServices.ServiceEndedEvent += new IxveDor.DalvaTroCommunicatorEvent(ServiceEndedEvent);
                
            m_ECAM_Table = new MotionLib.ECAM_Table();
            m_ECAM_Master = new MotionLib.ECAM_Master();
            m_Table = new Table();
            
            m_ECAM_Table.IsShowCycleCounter = false;
            m_ECAM_Master.IsGapReadOnly = true;

            m_ECAM_Table.IsEnabled = false;
            m_ECAM_Master.IsEnabled = false;

            TAB_Buttons.ButtonClickedEvent += new GeneralServicesForTools.SimpleEvent(TAB_Buttons_Clicked);

            // The labels added here must match the ones compared in TAB_Buttons_Clicked. A
            // LanguageType other than 0 or 1 adds no tab buttons at all.
            if (SelneNia.MainMenu.LanguageType == 0)
            {
                TAB_Buttons.AddButton("Table");
                TAB_Buttons.AddButton("Table Data");
                TAB_Buttons.AddButton("Master");
                TAB_Buttons.ClickButton("Table");
            }
            else if(SelneNia.MainMenu.LanguageType == 1)
            {
                TAB_Buttons.AddButton("表格");
                TAB_Buttons.AddButton("表格数据");
                TAB_Buttons.AddButton("主轴");
                TAB_Buttons.ClickButton("表格");
            }

            // The id returned through ref is what SendNextGenDataCommand passes with each command,
            // and replies come back to DalvaTroCommunicatorEvent.
            IxveDor.DalvaTroCommunicator.Instance.Register(
            new IxveDor.DalvaTroCommunicatorEvent(DalvaTroCommunicatorEvent), ref m_CommunicatorId);

            m_IsCanExitTool = true;
            m_IsConnecting = false;
        }
        #endregion


        #region public methods

        //##########################################################################################
        #region DalvaTro tools navigation functions
        public void Connect()
        {
            // Without a current connection nothing is enabled or connected. The ECAM controls are
            // touched through their dispatchers because this method can run off the UI thread.
            Communication.CommHandler commHandler = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
            if (commHandler == null)
            {
                return;
            }

            m_ECAM_Table.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                delegate()
                {
                    m_ECAM_Table.Connect();
                    m_ECAM_Table.IsEnabled = true;
                }));

            m_ECAM_Master.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                delegate()
                {
                    m_ECAM_Master.Connect();
                    m_ECAM_Master.IsEnabled = true;
                }));

            m_IsConnecting = true;

            // The combo must be filled before ECAMTableNum is bound to it below, so that a table
            // number can map to an item index.
            this.InitActiveTableCombo();
            
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();

            UIDataControlsInteractionWithController.Services services = new UIDataControlsInteractionWithController.Services();

            services.AddToMessagesList("ECAMTableNum", CBOX_ActiveECAMTable, false, ref m_CommandsList, ref m_CommandStringToControl);

            // Table number 1 is used here regardless of what the combo will later select.
            m_ECAM_Table.InitCommandList(1, ref m_CommandsList, ref m_CommandStringToControl);
            m_ECAM_Master.InitCommandList(1, ref m_CommandsList, ref m_CommandStringToControl);
        }

        /// <summary>
        /// Disconnects and disables both ECAM controls on their own dispatchers. The local table is
        /// left as it is.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {

            m_ECAM_Table.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                delegate()
                {
                    m_ECAM_Table.Disconnect(false);
                    m_ECAM_Table.IsEnabled = false;
                }));

            m_ECAM_Master.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                delegate()
                {
                    m_ECAM_Master.Disconnect(false);
                    m_ECAM_Master.IsEnabled = false;
                }));
        }

        public bool IsCanExitPage()
        {
            // The flag is captured before the ECAM controls are disconnected, and that captured
            // value is what gets returned.
            bool temp = m_IsCanExitTool;

            m_ECAM_Table.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                delegate()
                {
                    m_ECAM_Table.Disconnect(false);
                }));

            m_ECAM_Master.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                delegate()
                {
                    m_ECAM_Master.Disconnect(false);
                }));

            return temp;
        }


        /// <summary>
        /// Reports the inverse of the same flag IsCanExitPage returns.
        /// </summary>
        public bool IsDataChanged()
        {
            return !m_IsCanExitTool;
        }

        public void Close()
        {
            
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
        #endregion
        //##########################################################################################

        private void InitActiveTableCombo()
        {
            // Defaults to one table when no ECAMSTART mnemonic is known. Items are "1" to n, so
            // item index i stands for table i + 1; for example, MaxArrayIndex 4 gives items 1, 2,
            // 3 and 4.
            int numberOfTables = 1;
            if (GeneralServicesForTools.ControllerMessagesDataContainer.Instance.MnemonicToData.ContainsKey("ECAMStart".ToUpper()))
            {
                GeneralServicesForTools.ControllerMessagesData data = GeneralServicesForTools.ControllerMessagesDataContainer.Instance.MnemonicToData["ECAMStart".ToUpper()];
                numberOfTables = data.MaxArrayIndex;
            }

            CBOX_ActiveECAMTable.Items.Clear();
            for (int index = 1; index <= numberOfTables; index++)
            {
                CBOX_ActiveECAMTable.Items.Add(index.ToString());
            }
        }

        public void SetValues(List<double> masterSubs, List<double> slaveValues)
        {
            m_Table.SetValues(masterSubs, slaveValues);
        }

        public void GetMasterSlaveFromTable(ref List<double> master, ref List<double> slave)
        {
            m_Table.GetMasterSlaveFromTable(ref master, ref slave);
        }

        public BraroFen.SimpleTable GetTable()
        {
            return m_Table.GetTable();
        }

        private void StartUploadingData()
        {
            // A return inside the dispatcher delegate only leaves the delegate, so isReturn
            // carries the early exit out to this method.
            bool isReturn = false;
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                delegate()
                {
                    m_CommandsList = new List<string>();
                    m_CommandStringToControl = new Dictionary<string, Control>();

                    int number = 1;
                    CBOX_ActiveECAMTable.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                        delegate()
                        {
                            number = CBOX_ActiveECAMTable.SelectedIndex + 1;
                        }));

                    // SelectedIndex is -1 when nothing is selected, which gives 0 here. In that
                    // case the page is re-enabled and no upload starts.
                    if (number == 0)
                    {
                        IsEnabled = true;
                        isReturn = true;
                        return;
                    }

                    m_ECAM_Table.InitCommandList(number, ref m_CommandsList, ref m_CommandStringToControl);
                    m_ECAM_Master.InitCommandList(number, ref m_CommandsList, ref m_CommandStringToControl);
                }));

            if (isReturn)
            {
                return;
            }

            // The axis comes from the master control, and an empty or null axis falls back to "A".
            string axis = Axis;
            if (axis == null || axis == "")
            {
                axis = "A";
            }

            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, axis);
        }

        private void StartDownloading()
        {
            // Same early-exit pattern as StartUploadingData: isReturn carries a return out of the
            // dispatcher delegate.
            bool isReturn = false;
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                delegate()
                {
                    MotionLib.ECAM_TableDataEvent_Args args = m_ECAM_Table.GetDownloadedTable();
                    // A missing range, or a start or end index of 0, means no table range is
                    // known. The user is told with message 110 and the page is re-enabled.
                    if (args == null || args.StartIndex == 0 || args.EndIndex == 0)
                    {
                        SelneNia.ModalDialogHandler.Instance.ShowModalWindow(
                            GeneralServicesForTools.MessBoxShowData.Instance.GetHeaderDescriptionByCode(12), 
                            GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(110),
                            default(SelneNia.EDialogTheme), "", "", false);
                        this.IsEnabled = true;
                        isReturn = true;
                        return;
                    }

                    // The page stays disabled from here until DownloadEndedEventHandler,
                    // ErrorEventHandler or the end of the AGenData chain re-enables it.
                    this.IsEnabled = false;

                    m_CommandsList = new List<string>();
                    m_CommandStringToControl = new Dictionary<string, Control>();

                    int number = 1;
                    CBOX_ActiveECAMTable.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                        delegate()
                        {
                            number = CBOX_ActiveECAMTable.SelectedIndex + 1;
                        }));

                    if (number == 0)
                    {
                        this.IsEnabled = true;
                        isReturn = true;
                        return;
                    }

                    m_ECAM_Table.InitCommandList(number, ref m_CommandsList, ref m_CommandStringToControl);
                    m_ECAM_Master.InitCommandList(number, ref m_CommandsList, ref m_CommandStringToControl);
                }));    

            if (isReturn)
            {
                return;
            }

            UIDataControlsInteractionWithController.DataControlsDownloader dcd = new UIDataControlsInteractionWithController.DataControlsDownloader();
            dcd.DownloadingEndedEvent += new GeneralServicesForTools.SimpleEvent(DownloadEndedEventHandler);
            dcd.ErrorEvent += new GeneralServicesForTools.SimpleEvent(ErrorEventHandler);
            // A new downloader is made for each call and always uses axis "A"; its end event
            // continues in DownloadEndedEventHandler.
            dcd.StartDownloading(m_CommandsList, m_CommandStringToControl, "A");
        }
        #endregion


        #region private event handlers
        private void TAB_Buttons_Clicked(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            string tableButton;
            string tableDataButton;
            string masterButton;

            // These labels must stay identical to the ones added in the constructor, or a click
            // matches no page.
            if (SelneNia.MainMenu.LanguageType == 0)
            {
                tableButton = "Table";
                tableDataButton = "Table Data";
                masterButton = "Master";
            }
            else if (SelneNia.MainMenu.LanguageType == 1)
            {
                tableButton = "表格";
                tableDataButton = "表格数据";
                masterButton = "主轴";
            }
            else
            {
                // With an unknown language no labels exist to match against, so the click is
                // ignored.
                return;
            }

            if (e.Message == tableButton)
            {
                FRAME_Main.Navigate(m_Table);
                NumberOfSeleTable.Visibility = Visibility.Hidden;
                TextBox_NumberofTab.Visibility = Visibility.Hidden;
            }
            else if (e.Message == tableDataButton)
            {
                FRAME_Main.Navigate(m_ECAM_Table);
                NumberOfSeleTable.Visibility = Visibility.Visible;
                TextBox_NumberofTab.Visibility = Visibility.Visible;
                // The Table Data page shows how many rows the local table holds, which DownloadAll
                // compares with the controller's index range.
                TextBox_NumberofTab.Text = m_Table.GetNumberOfRows().ToString();
            }
            else if (e.Message == masterButton)
            {
                FRAME_Main.Navigate(m_ECAM_Master);
                NumberOfSeleTable.Visibility = Visibility.Hidden;
                TextBox_NumberofTab.Visibility = Visibility.Hidden;
            }
        }

        private void UploadEndedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            // When IsNoUploading is set, the master gap is copied from the TextBox given to
            // MasterGap, so SendNextGenDataCommand spaces master positions by that value.
            if (IsNoUploading)
            {
                m_ECAM_Master.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                    delegate()
                    {
                        m_ECAM_Master.MasterGap = m_TBOX_MasterGap.Text;
                    }));
            }

            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                delegate()
                {
                    // The master settings are applied before the table values are read back.
                    m_ECAM_Master.SetMaster();
                    // With no downloaded range, the AGenData read is skipped and the page is
                    // enabled again.
                    MotionLib.ECAM_TableDataEvent_Args args = m_ECAM_Table.GetDownloadedTable();
                    if (args == null)
                    {
                        IsEnabled = true;
                        return;
                    }

                    m_CommandsList = new List<string>();

                    // Builds one query per index, inclusive. For example, a range of 3 to 5 gives
                    // AGenData[3], AGenData[4] and AGenData[5].
                    for (int index = args.StartIndex; index <= args.EndIndex; index++)
                    {
                        m_CommandsList.Add("AGenData[" + index.ToString() + "]\r");
                    }

                    StartSendingGenData();
                }));
        }

        private void DownloadEndedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                delegate()
                {
                    // The local table supplies the slave values to write. An empty table means
                    // nothing is sent and the page is re-enabled.
                    List<double> master = new List<double>();
                    List<double> slave = new List<double>();
                    m_Table.GetMasterSlaveFromTable(ref master, ref slave);
                    if (master.Count == 0)
                    {
                        IsEnabled = true;
                        return;
                    }

                    MotionLib.ECAM_TableDataEvent_Args args = m_ECAM_Table.GetDownloadedTable();
                    if (args == null)
                    {
                        return;
                    }

                    m_CommandsList = new List<string>();

                    // Stops at whichever ends first, the index range or the slave values. For
                    // example, with start 5, end 8 and 3 slave values, indexes 5, 6 and 7 get
                    // slave[0], slave[1] and slave[2].
                    for (int index = args.StartIndex; ((index <= args.EndIndex) && ((index - args.StartIndex) < slave.Count)); index++)
                    {
                        int i = index - args.StartIndex;
                        // The invariant culture writes '.' as the decimal separator whatever the
                        // UI culture is. Because these commands contain "=", MessageReceived does
                        // not add their replies to m_TableDataList.
                        m_CommandsList.Add("AGenData[" + index.ToString() + "]=" + slave[i].ToString(CultureInfo.InvariantCulture) + "\r");
                    }

                    StartSendingGenData();
                }));
        }

        /// <summary>
        /// The uploader, downloader and motion services all report errors here, and the only
        /// recovery is to make the page usable again.
        /// </summary>
        private void ErrorEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                delegate()
                {
                    IsEnabled = true;
                }));
        }
        #endregion


        #region public properties
        public string Axis
        {
            get
            {
                return m_ECAM_Master.Axis;
            }
            // Setting the axis reconnects both ECAM controls so that they use the new axis; the
            // getter reads it from the master control only.
            set
            {
                m_ECAM_Master.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                    delegate()
                    {
                        m_ECAM_Master.Axis = value;
                        m_ECAM_Master.Connect();
                    }));

                m_ECAM_Table.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                    delegate()
                    {
                        m_ECAM_Table.Axis = value;
                        m_ECAM_Table.Connect();
                    }));
            }
        }
        #endregion
        //###############################################

        #region private methods
        //###############################################

        private void ServiceEndedEvent(object sender, IxveDor.DalvaTroCommunicatorEventArgs e)
        {
            // Only ECAMTableNum replies are handled; the motion services' other replies are
            // ignored here.
            if (e.MessageSend.Contains("ECAMTableNum"))
            {
                // A set command comes from DownloadAll, after the controller's active table was
                // changed, so the download continues from here.
                if (e.MessageSend.Contains("="))
                {
                    this.StartDownloading();
                    return;
                }
                else
                {

                    int number;
                    char[] trimChars = { '\r', '>' };
                    string recievedString = e.MessageFromController.Trim(trimChars);
                    // A reply that does not parse leaves number at 0. That targets index -1, which
                    // either matches an empty selection or clears the current one.
                    int.TryParse(recievedString, out number);

                    CBOX_ActiveECAMTable.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                    delegate()
                    {
                        // If the combo already shows the controller's table, no SelectionChanged
                        // will fire, so the upload is started directly. Otherwise setting
                        // SelectedIndex raises SelectionChanged, which uploads unless
                        // IsNoUploading is set.
                        if (this.CBOX_ActiveECAMTable.SelectedIndex == number - 1)
                        {
                            this.StartUploadingData(); 
                        }
                        else
                        {
                            CBOX_ActiveECAMTable.SelectedIndex = number - 1; 
                        }
                    }));

                    // Passes true only for the first query reply after Connect, because
                    // m_IsConnecting is cleared straight after it.
                    m_ECAM_Table.InitStatusHandler(number, m_IsConnecting);
                } m_IsConnecting = false;
            }
        }

        private void CBOX_ActiveECAMTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting another table reloads its data from the controller unless uploading is
            // turned off.
            if (!IsNoUploading)
            {
                StartUploadingData();
            }

            int number = 1;
            CBOX_ActiveECAMTable.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                    delegate()
                    {
                        number = CBOX_ActiveECAMTable.SelectedIndex + 1;
                    }));

            // With no selection, number is 0 here.
            m_ECAM_Table.InitStatusHandler(number, false);
        }

        public void DownloadAll()
        {
            // Disables the page first; every early return below re-enables it.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                delegate()
                {
                    IsEnabled = false;
                }));
            

            int number = 1;
            CBOX_ActiveECAMTable.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                    delegate()
                    {
                        number = CBOX_ActiveECAMTable.SelectedIndex + 1;
                    }));

            int numberOfTableRows = 0;
            m_Table.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                    delegate()
                    {
                        numberOfTableRows = m_Table.GetNumberOfRows();
                    }));

            int startIndex = 0;
            int endIndex = 0;
            bool doReturn = false;
            m_ECAM_Table.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                delegate()
                {
                    try
                    {
                        // GetIntNumber is wrapped in try/catch; any exception aborts the download
                        // and re-enables the page.
                        startIndex = UIDataControlsInteractionWithController.Services.GetIntNumber(m_ECAM_Table.StartIndex, "Start index of table", true);
                        endIndex = UIDataControlsInteractionWithController.Services.GetIntNumber(m_ECAM_Table.EndIndex, "End index of table", true);
                    }
                    catch
                    {
                        doReturn = true;
                    }
                }));

            if (doReturn)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                    delegate()
                    {
                        IsEnabled = true;
                    }));
                return;
            }


            // The controller range must hold exactly as many entries as the local table has rows.
            // For example, start 1 and end 10 need 10 rows; otherwise message 111 is shown.
            if (endIndex - startIndex + 1 != numberOfTableRows)
            {
                SelneNia.ModalDialogHandler.Instance.ShowModalWindow(
                    GeneralServicesForTools.MessBoxShowData.Instance.GetHeaderDescriptionByCode(12),
                    GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(111),
                    default(SelneNia.EDialogTheme), "", "", false);

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                    delegate()
                    {
                        IsEnabled = true;
                    }));
                return;
            }

            // With IsNoUploading set, the download starts at once. Otherwise the controller's
            // active table is first set to the selected number, and ServiceEndedEvent continues
            // with StartDownloading when that set command ends.
            if (IsNoUploading)
            {
                StartDownloading();
            }
            else
            {
                m_MotionGeneralServices.SetECAMTableNum("A", number);
            }
        }

        /// <summary>
        /// Disables the page until UploadEndedEventHandler finishes the AGenData chain or an error
        /// re-enables it.
        /// </summary>
        public void UploadAll()
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                delegate()
                {
                    IsEnabled = false;
                }));
            
            StartUploadingData();
        }

        /// <summary>
        /// Keeps the TextBox itself as well as copying its text, so UploadEndedEventHandler can
        /// read its current text again later.
        /// </summary>
        public TextBox MasterGap
        {
            set
            {
                m_ECAM_Master.MasterGap = value.Text;
                m_TBOX_MasterGap = value;
            }
        }

        public string MasterGapText
        {
            set
            {
                m_ECAM_Master.MasterGap = value;
            }
        }

        /// <summary>
        /// The local table is always cleared. The controller-side clear runs only when a downloaded
        /// range is known and a table is selected.
        /// </summary>
        public void Clear()
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                    delegate()
                    {
                        m_Table.ClearTable();

                        MotionLib.ECAM_TableDataEvent_Args args = m_ECAM_Table.GetDownloadedTable();
                        if (args == null || args.StartIndex == 0 || args.EndIndex == 0)
                        {
                            return;
                        }

                        m_CommandsList = new List<string>();
                        m_CommandStringToControl = new Dictionary<string, Control>();

                        int number = 1;
                        CBOX_ActiveECAMTable.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                            delegate()
                            {
                                number = CBOX_ActiveECAMTable.SelectedIndex + 1;
                            }));

                        if (number == 0)
                        {
                            return;
                        }

                        m_ECAM_Table.InitCommandList(number, ref m_CommandsList, ref m_CommandStringToControl);
                        m_ECAM_Master.InitCommandList(number, ref m_CommandsList, ref m_CommandStringToControl);

                        UIDataControlsInteractionWithController.DataControlsClear dcc = new UIDataControlsInteractionWithController.DataControlsClear();
                        dcc.StartClear(m_CommandsList, m_CommandStringToControl);
                    }));
        }

        /// <summary>
        /// When true, selection changes do not upload, DownloadAll skips setting the controller's
        /// active table, and the end of an upload takes the master gap from the MasterGap TextBox.
        /// </summary>
        public bool IsNoUploading { get; set; }
        /// <summary>
        /// Starts the chain over m_CommandsList from its first entry with an empty value list; each
        /// reply in MessageReceived sends the next command.
        /// </summary>
        private void StartSendingGenData()
        {
            m_TableDataList = new List<double>();
            m_CommandListIndex = 0;
            SendNextGenDataCommand();
        }

        private void SendNextGenDataCommand()
        {
            // Once every command has had a reply, the page is re-enabled and any collected values
            // are written to the local table.
            if (m_CommandListIndex >= m_CommandsList.Count)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                    delegate()
                    {
                        IsEnabled = true;
                    }));

                // Only upload queries add values, so after a download chain this list is empty and
                // the local table keeps its contents.
                if (m_TableDataList.Count != 0)
                {
                    List<double> master = new List<double>();

                    int masterGap = 0;
                    m_ECAM_Master.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                        delegate()
                        {
                            // A gap that does not parse stays 0, which makes every master position
                            // 0.
                            int.TryParse(m_ECAM_Master.MasterGap, out masterGap);
                        }));
                    int i = 0;
                    // Master positions go up in steps of the gap starting at 0. For example, a gap
                    // of 10 and 4 values give 0, 10, 20 and 30.
                    for (int index = 0; index < m_TableDataList.Count; index++)
                    {
                        master.Add(i);
                        i += masterGap;
                    }

                    m_Table.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(
                    delegate()
                    {
                        m_Table.SetValues(master, m_TableDataList);
                    }));                            
                }
                return;
            }

            Communication.CommHandler commHandler = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
            if (commHandler == null)
            {
                return;
            }

            // m_CommunicatorId comes from Register in the constructor. The reply returns through
            // DalvaTroCommunicatorEvent.
            IxveDor.DalvaTroCommunicator.Instance.Send(
                m_CommunicatorId,
                m_CommandsList[m_CommandListIndex],
                commHandler,
                3500);
        }

        /// <summary>
        /// Only MessageReceived events are handled; other event types are ignored.
        /// </summary>
        private void DalvaTroCommunicatorEvent(object sender, IxveDor.DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case IxveDor.DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    this.MessageReceived(e);
                    break;
            }
        }

        private void MessageReceived(IxveDor.DalvaTroCommunicatorEventArgs e)
        {
            // An error reply is passed to the shared error handler, and the index is not advanced,
            // so the chain stops at this command.
            if (e.MessageFromController.Contains("ERR"))
            {
                UIDataControlsInteractionWithController.Services service = new UIDataControlsInteractionWithController.Services();
                service.HandlerErrorFromController(e, null);
                return;
            }

            // Replies to set commands, which contain "=", are not stored, because only queries
            // return table values.
            if (!e.MessageSend.Contains("="))
            {
                char[] trimChars = { '\r', '>' };
                string recievedString = e.MessageFromController.Trim(trimChars);
                double number;
                double.TryParse(recievedString, NumberStyles.Float, CultureInfo.InvariantCulture, out number);

                // A query reply is parsed into the next table value. A reply that does not parse
                // as a number is stored as 0, so each query still adds exactly one entry and
                // list positions stay aligned with table indexes.
                m_TableDataList.Add(number);
            }

            // Advancing here and then sending keeps exactly one command in flight at a time, in
            // list order.
            m_CommandListIndex++;
            this.SendNextGenDataCommand();
        }

        //#####################################################################################
        #endregion
    }
}
