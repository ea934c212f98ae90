/*
 * Holds the drive's operation-mode combo box and two child pages (position and analog I/O), and
 * passes the host's communication calls on to both children. Connect binds the operation-mode
 * variable to the combo box and starts reading it from the controller. Setting Axis reconnects
 * both children. The children's upload, download and error events go into three shared handlers:
 * when the analog page finishes, the next step runs on the position page, and the final result is
 * raised as this page's own event. m_IsCanExitTool is the shared unsaved-edit flag: combo edits
 * clear it, and completions, errors and disconnects set it again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using GeneralServices;
using GeneralServicesForTools;
using SelneNia;
using Communication;
using UIDataControlsInteractionWithController;

namespace ConfigurationLib
{
    /// <summary>
    /// Interaction logic for Config_Select_Mode.xaml
    /// </summary>
    public partial class Config_Select_Mode : UserControl, CynevexPageCommunicationInterface, CynevexPageBaseInterface, SubToolInterface
    {
        #region Public Event
        /// <summary>
        /// Occurs when Upload Ended Event
        /// </summary>
        public event SimpleEvent UploadEndedEvent;

        /// <summary>
        /// Occurs when Download Ended Event
        /// </summary>
        public event SimpleEvent DownloadEndedEvent;

        /// <summary>
        /// Occurs when Error Event
        /// </summary>
        public event SimpleEvent ErrorEvent;
        #endregion

        #region Private Member
        /// <summary>
        /// False while the combo box holds an edit that has not been written. IsCanExitPage also
        /// ANDs the children's answers into this field, so a false from a child stays until an
        /// upload end, download end, error or disconnect sets it back to true.
        /// </summary>
        private bool m_IsCanExitTool;
        /// <summary>
        /// Last non-empty axis given through Axis. While it is null, uploads and downloads use axis
        /// "A".
        /// </summary>
        private string m_Axis;
        /// <summary>
        /// Rebuilt by InitCommandList on each Connect that finds a connection, and passed to both
        /// the uploader and the downloader.
        /// </summary>
        private List<string> m_CommandsList;
        /// <summary>
        /// Maps each command string in m_CommandsList to the control that shows its value; here
        /// that is only the operation-mode combo box.
        /// </summary>
        private Dictionary<string, Control> m_CommandStringToControl;
        private bool m_IsInitiated;
        /// <summary>
        /// Created once in the constructor and reused by every Connect.
        /// </summary>
        private DataControlsUploader m_DataControlsUploader;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the Config_Select_Mode.xaml.cs
        /// </summary>
        public Config_Select_Mode()
        {
            this.InitializeComponent();
            // The combo items are filled per language. Index 0 is the unknown placeholder, and
            // indices 1 to 3 match the numbered modes, which StartDownloading and IntInGain rely
            // on through SelectedIndex. A language value other than 0 or 1 leaves the combo box
            // empty.
            if (MainMenu.LanguageType == 0)
            {
                CBOX_OperationMode.Items.Clear();
                CBOX_OperationMode.Items.Add("Unknown");
                CBOX_OperationMode.Items.Add("1 - Current(Torque) control");
                CBOX_OperationMode.Items.Add("2 - Velocity control");
                CBOX_OperationMode.Items.Add("3 - Position control");
            }
            if (MainMenu.LanguageType == 1)
            {

                CBOX_OperationMode.Items.Clear();
                CBOX_OperationMode.Items.Add("未知");
                CBOX_OperationMode.Items.Add("1 - 电流（转矩）控制");
                CBOX_OperationMode.Items.Add("2 - 速度控制");
                CBOX_OperationMode.Items.Add("3 - 位置控制");
            }
            // Both children's events go to shared handlers, which tell the children apart by the
            // sender's type.
            CONF_Position_Mode.UploadEndedEvent += new SimpleEvent(UserControlsUploadEndedEventHandle);
            CONF_Position_Mode.DownloadEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            CONF_Position_Mode.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            CONF_Config_IO_Analog.UploadEndedEvent += new SimpleEvent(UserControlsUploadEndedEventHandle);
            CONF_Config_IO_Analog.DownloadEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            CONF_Config_IO_Analog.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            // Starts as true because nothing has been edited yet.
            m_IsCanExitTool = true;

            TAB_Buttons.ButtonClickedEvent += new SimpleEvent(TAB_Buttons_Clicked);
            // TAB_Buttons_Clicked switches pages by the button label it receives, so these labels
            // must equal the strings tested there. The position page is also the one left visible
            // by the markup.
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(65));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(66));
            TAB_Buttons.ClickButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(65));
            m_DataControlsUploader = new DataControlsUploader();
            m_DataControlsUploader.ErrorEvent += new SimpleEvent(ErrorEventHandler);
        }
        #endregion

        #region CynevexPageCommunicationInterface Members
        public void Connect()
        {
            // With no current connection, Connect returns without building commands or reading
            // anything.
            CommHandler currComm = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (currComm == null)
                return;
            InitCommandList();
            StartUploadingData();
        }

        private void InitCommandList()
        {
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();
            Services services = new Services();

            // Registers the operation-mode variable against CBOX_OperationMode, so a read fills
            // the combo box and a write sends its selection.
            services.AddToMessagesList(DictionaryOfVariableNames.OperationMode, this.CBOX_OperationMode, false, ref m_CommandsList, ref m_CommandStringToControl);
        }

        private void StartUploadingData()
        {
            m_IsInitiated = false;

            string axis = this.Axis;
            // A null or empty axis falls back to "A"; StartDownloading uses the same fallback.
            if (axis == null || axis == "")
                axis = "A";

            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, axis);
        }

        private void StartDownloading()
        {
            // Invoke is synchronous, so the placeholder is replaced before the downloader reads
            // the control. For example, SelectedIndex 0 ("Unknown") becomes 1 (current/torque
            // control). That change raises SelectionChanged, which marks the page edited and sends
            // 1 to IntInGain.
            this.CBOX_OperationMode.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (CBOX_OperationMode.SelectedIndex == 0)
                    CBOX_OperationMode.SelectedIndex = 1;
            }));

            DataControlsDownloader downloader = new DataControlsDownloader();
            // A new downloader is made on each call. Its completion reaches
            // DownloadEndedEventHandler with a sender that is not the analog page, so it raises
            // DownloadEndedEvent.
            downloader.DownloadingEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            downloader.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            string axis = this.Axis;
            if (axis == null || axis == "")
                axis = "A";
            
            downloader.StartDownloading(m_CommandsList, m_CommandStringToControl, axis);

        }
        

        /// <summary>
        /// isCommunicationError is not used. Both children are disconnected on their own
        /// dispatchers, and then the edit flag is reset.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            CONF_Config_IO_Analog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                CONF_Config_IO_Analog.Disconnect();
            }));

            CONF_Position_Mode.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                CONF_Position_Mode.Disconnect();
            }));

            m_IsCanExitTool = true;
        }

        /// <summary>
        /// Each child's answer is ANDed into a local that starts from this page's own edit state,
        /// so a child's false result does not stay for later calls.
        /// </summary>
        public bool IsCanExitPage()
        {
            bool isCanExitTool = m_IsCanExitTool;
            CONF_Position_Mode.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                isCanExitTool &= CONF_Position_Mode.IsCanExitPage();
            }));

            CONF_Config_IO_Analog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                isCanExitTool &= CONF_Config_IO_Analog.IsCanExitPage();
            }));

            return isCanExitTool;
        }

        public bool IsDataChanged()
        {
            // Starts from this page's own edit state, then ORs in each child. The synchronous
            // Invoke calls make sure both values are set before the return.
            bool isDataChanged = !m_IsCanExitTool;

            CONF_Config_IO_Analog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                isDataChanged |= CONF_Config_IO_Analog.IsDataChanged();
            }));

            CONF_Position_Mode.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                isDataChanged |= CONF_Position_Mode.IsDataChanged();
            }));

            return isDataChanged;
        }

        public void Close()
        {
            CONF_Config_IO_Analog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                CONF_Config_IO_Analog.Close();
            }));

            CONF_Position_Mode.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                CONF_Position_Mode.Close();
            }));
        }

        public bool IsAllowedConnected()
        {
            return true;  
        }
        #endregion

        #region CynevexPageBaseInterface Members
        public bool DoShowCommunicationCombo()
        {
            return true;
        }
        public bool DoShowGeneralButtons()
        {
            return true;
        }
        /// <summary>
        /// The axis combo box is hidden; the axis arrives through the Axis property instead.
        /// </summary>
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

        #region UserControlsUploadEndedEventHandle
        /// <summary>
        /// Chains uploads: when the analog page finishes, the position page connects. Completion
        /// from any other sender resets the edit flag and raises UploadEndedEvent. Because the Axis
        /// setter already connects the position page, an analog upload end connects it again.
        /// </summary>
        private void UserControlsUploadEndedEventHandle(object sender, SimpleEvent_EventArgs e)
        {
            if (sender is Config_IO_Analog)
            {
                CONF_Position_Mode.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    CONF_Position_Mode.Connect();
                }));
            }
            else   
            {
                m_IsCanExitTool = true;
                if (UploadEndedEvent != null)
                    UploadEndedEvent(this, new SimpleEvent_EventArgs());
            }
        }
        #endregion

        #region DownloadEndedEventHandler
        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // When the analog page's download ends, the position page's apply runs once more.
            // Completion from the position page or from this page's downloader resets the flag and
            // raises DownloadEndedEvent.
            if (sender is Config_IO_Analog)
            {
                CONF_Position_Mode.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    CONF_Position_Mode.BTN_ApplyChanges_Click();
                }));
            }
            else
            {
                m_IsCanExitTool = true;
                if (DownloadEndedEvent != null)
                    DownloadEndedEvent(this, new SimpleEvent_EventArgs());
            }
        }
        #endregion

        #region ErrorEventHandler
        /// <summary>
        /// Every error clears the edit flag and is raised with this page as the sender, so the host
        /// does not learn which part failed.
        /// </summary>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCanExitTool = true;
            if (ErrorEvent != null)
                ErrorEvent(this, new SimpleEvent_EventArgs());
        }
        #endregion
        #region BTN_CancelChanges_Click()
        /// <summary>
        /// Only the children are cancelled; the combo box keeps its current selection.
        /// </summary>
        public void BTN_CancelChanges_Click()
        {
            CONF_Position_Mode.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                CONF_Position_Mode.BTN_CancelChanges_Click();
            }));

            CONF_Config_IO_Analog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                CONF_Config_IO_Analog.BTN_CancelChanges_Click();
            }));
        }
        #endregion

        #region BTN_ApplyChanges_Click()
        /// <summary>
        /// Order: the position page applies, then the analog page, then the combo value is written.
        /// The children's downloads end later, through DownloadEndedEventHandler.
        /// </summary>
        public void BTN_ApplyChanges_Click()
        {
            CONF_Position_Mode.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                CONF_Position_Mode.BTN_ApplyChanges_Click();
            }));

            CONF_Config_IO_Analog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                CONF_Config_IO_Analog.BTN_ApplyChanges_Click();
            }));

            StartDownloading();
        }
        #endregion

        #region BTN_OffLine_Click()
        public void BTN_OffLine_Click()
        {
            CONF_Position_Mode.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                CONF_Position_Mode.BTN_OffLine_Click();
            }));

            CONF_Config_IO_Analog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                CONF_Config_IO_Analog.BTN_OffLine_Click();
            }));
        }
        #endregion

        #region Properties
        public string Axis
        {
            get
            {
                return m_Axis;
            }

            set
            {
                // A null or empty value is ignored, and the previous axis is kept. Otherwise both
                // children get the axis and reconnect, the analog page first; the combo box is
                // read only by Connect.
                if (value == null || value == "")
                    return;
                    
                m_Axis = value;
                CONF_Config_IO_Analog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    CONF_Config_IO_Analog.Axis = value;
                    CONF_Config_IO_Analog.Connect();
                }));
                CONF_Position_Mode.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    CONF_Position_Mode.Axis = value;
                    CONF_Position_Mode.Connect();
                }));
            }
        }

        public int MoreData { get; set; }
        #endregion

        #region Combobox Selection Changed Event
        private void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {
            // Labels that match none of the cases leave the visibility unchanged. Each language
            // has its own label strings, and both map to the same two pages.
            if (MainMenu.LanguageType == 0)
            {
                switch (e.Message)
                {
                    case "Position_Control":
                        CONF_Config_IO_Analog.Visibility = System.Windows.Visibility.Collapsed;
                        CONF_Position_Mode.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case "Analog_Control":
                        CONF_Config_IO_Analog.Visibility = System.Windows.Visibility.Visible;
                        CONF_Position_Mode.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    default:
                        break;
                }
            }
            if (MainMenu.LanguageType == 1)
            {
                switch (e.Message)
                {
                    case "位置控制":
                        CONF_Config_IO_Analog.Visibility = System.Windows.Visibility.Collapsed;
                        CONF_Position_Mode.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case "速度/力矩控制":
                        CONF_Config_IO_Analog.Visibility = System.Windows.Visibility.Visible;
                        CONF_Position_Mode.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    default:
                        break;
                }
            }
        }


        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Control cb = sender as Control;
            if (cb == null)
                return;

            // Text that is empty or "Not supported" is shown in black and counts as unchanged. Any
            // other text turns royal blue and marks the page as edited.
            if (((ComboBox)cb).Text == "Not supported" || ((ComboBox)cb).Text == "")
            {
                cb.Foreground = System.Windows.Media.Brushes.Black;
                m_IsCanExitTool = true;
            }
            else
            {
                cb.Foreground = System.Windows.Media.Brushes.RoyalBlue;
                m_IsCanExitTool = false;
            }
            return;
        }
        private void CBOX_OperationMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Control cb = sender as Control;
            if (cb == null)
                return;

            // Same colouring rule as ComboBox_SelectionChanged. Any selection with visible text
            // marks the page edited, including one set by code.
            if (((ComboBox)cb).Text == "Not supported" || ((ComboBox)cb).Text == "")
            {
                cb.Foreground = System.Windows.Media.Brushes.Black;
                m_IsCanExitTool = true;
            }
            else
            {
                cb.Foreground = System.Windows.Media.Brushes.RoyalBlue;
                m_IsCanExitTool = false;
            }

            CONF_Config_IO_Analog.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // The new index goes to the analog page. For example, choosing "2 - Velocity
                // control" passes 2, and "Unknown" passes 0.
                CONF_Config_IO_Analog.IntInGain(CBOX_OperationMode.SelectedIndex);
            }));
        }
        #endregion
    }
}
