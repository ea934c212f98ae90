/*
 * Hosts a WPF page for two controller settings, the auxiliary lock enable checkbox and the lock
 * source combo, and exposes lock counter, position and status controls for other code to fill.
 * Setting Axis or calling Connect builds a command list that ties controller command names to
 * controls. A shared DataControlsUploader then reads the values in, and Apply writes them back
 * through a new DataControlsDownloader. User edits paint the controls blue and clear
 * m_IsCanExitTool; each upload, download or error completion sets it again, and IsCanExitPage and
 * IsDataChanged report that flag. UI changes go through Dispatcher.Invoke, which runs them on the
 * control's thread whichever thread calls.
 */
using System;
using System.Windows.Controls;
using System.Windows.Threading;
using GeneralServices;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using UIDataControlsInteractionWithController;
using Communication;
using System.Windows.Media;
using GeneralServicesForTools;
using SelneNia;
using BraroFen;

namespace FeedbackLib
{
    /// <summary>
    /// Interaction logic for AuxLockControl.xaml
    /// </summary>
    public partial class AuxLockControl : UserControl, CynevexPageCommunicationInterface, CynevexPageBaseInterface, SubToolInterface
    {
        /// <summary>
        /// Each of these three events is raised last in its handler, after the dirty flag and
        /// IsEnabled have been reset.
        /// </summary>
        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;

        /// <summary>
        /// Built by InitCommandList on each Connect and null until the first one, which
        /// StartUploadingData checks before reading.
        /// </summary>
        private List<string> m_CommandsList;
        private Dictionary<string, Control> m_CommandStringToControl;
        private DataControlsUploader m_DataControlsUploader;
        /// <summary>
        /// True when no user edit is pending; the checkbox and combo handlers clear it, and upload,
        /// download, error and disconnect set it again.
        /// </summary>
        private bool m_IsCanExitTool;
        /// <summary>
        /// Set only through Axis, which never stores null or empty; while it is unset, upload and
        /// download fall back to "A".
        /// </summary>
        private string m_Axis;

        /// <summary>
        /// this function initiate the feedback auxiliary lock control
        /// </summary>
        public AuxLockControl()
        {
            this.InitializeComponent();

            // Only LanguageType 0 and 1 set the label; any other value keeps the text from the
            // XAML.
            if (MainMenu.LanguageType == 0)
            {
                LED_EanbleLockStatus.Text = "Enable auxiliary position Lock status";
            }

            if (MainMenu.LanguageType == 1)
            {
                LED_EanbleLockStatus.Text = @"使能辅助位置锁存状态";
            }

            m_IsCanExitTool = true;

            // Fills the combo before anything can upload, so GetSelectedIndex always has 14 items
            // to map into.
            InitLockSourceCombo();

            // One uploader serves every upload for the page's lifetime, so its handlers are
            // attached only once, here; each download uses a new downloader.
            this.m_DataControlsUploader = new DataControlsUploader();
            this.m_DataControlsUploader.UploadingEndedEvent += new SimpleEvent(UploadEndedEventHandler);
            m_DataControlsUploader.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            // The page stays disabled until Connect finds a connection.
            this.IsEnabled = false;
        }

        public void Connect()
        {
            CommHandler selectedConnection = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            // With no current connection the page stays disabled and nothing is uploaded.
            if (selectedConnection == null)
            {
                return;
            }

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                this.IsEnabled = true;
            }));

            // The command list is rebuilt before uploading because StartUploadingData returns
            // early while it is null.
            this.InitCommandList();
            this.StartUploadingData();
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            DataControlsClear dataControlsClear = new DataControlsClear();
            // Clears the values shown in the mapped controls before the page is disabled.
            dataControlsClear.StartClear(m_CommandsList, m_CommandStringToControl);

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                this.IsEnabled = false;
            }));

            m_IsCanExitTool = true;
            m_DataControlsUploader.Disconnect();

        }

        public bool IsCanExitPage()
        {
            // A page with no pending edit can be left at once, so the shared uploader is stopped
            // here; with edits pending it keeps running and false is returned.
            if (m_IsCanExitTool == true)
            {
                m_DataControlsUploader.Disconnect();
            }
            return m_IsCanExitTool;
        }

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
            // The axis arrives through the Axis property rather than the shared axis combo, so
            // AxisChanged below has nothing to do.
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
        /// function that this page commands list
        /// </summary>
        private void InitCommandList()
        {
            this.m_CommandsList = new List<string>();
            this.m_CommandStringToControl = new Dictionary<string, Control>();

            Services services=new Services();
            // Binds each of the two controller values this page reads and writes to the control
            // that shows it; the uploader and downloader work from these pairs.
            services.AddToMessagesList("AuxLockEn", this.CHECK_EnableLock, false, ref m_CommandsList, ref m_CommandStringToControl);
            services.AddToMessagesList("AuxLockSrc", this.CBOX_LockSource, false, ref m_CommandsList, ref m_CommandStringToControl);
       }

        private void InitLockSourceCombo()
        {
            // Items 0 to 12 stand for inputs 1 to 13, and the extra last item, index 13, takes any
            // value outside that range.
            for (int i = 1; i <= 13; i++)
            {
                this.CBOX_LockSource.Items.Add("Digital input " + i);
            }
            this.CBOX_LockSource.Items.Add("Unknown");
        }

        private void GetSelectedIndex()
        {
            // Tag is read as a double holding a 1-based source number: 3.0 gives index 2, "Digital
            // input 3", while 0 or 14 falls outside 0..12 and selects "Unknown".
            int selectedIndex = (int)((double)this.CBOX_LockSource.Tag) - 1;
            if (selectedIndex < 0 || selectedIndex > this.CBOX_LockSource.Items.Count - 2)
            {
                this.CBOX_LockSource.SelectedIndex = this.CBOX_LockSource.Items.Count-1;
            }
            else
            {
                this.CBOX_LockSource.SelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// handler when reading the data is finished
        /// </summary>
        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Setting SelectedIndex can raise SelectionChanged, whose handler paints the combo
            // blue and clears m_IsCanExitTool; painting black inside this call and setting the
            // flag after it undoes that, so a fresh upload does not look edited.
            this.CBOX_LockSource.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                // A null Tag leaves the current selection as it is.
                if (this.CBOX_LockSource.Tag != null)
                {
                    this.GetSelectedIndex();
                }
                this.CBOX_LockSource.Foreground = Brushes.Black;
            }));

            this.m_IsCanExitTool = true;
            this.CHECK_EnableLock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                this.CHECK_EnableLock.Background = Brushes.White;
            }));

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                this.IsEnabled = true;
            }));

            //raise the UploadEndedEvent
            if (this.UploadEndedEvent != null)
            {
                this.UploadEndedEvent(this, new SimpleEvent_EventArgs());
            }
        }

        /// <summary>
        /// handler when writing the data is finished
        /// </summary>
        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCanExitTool = true;
            this.CHECK_EnableLock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                this.CHECK_EnableLock.Background = Brushes.White;
                this.CBOX_LockSource.Foreground = Brushes.Black;
            }));

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                this.IsEnabled = true;
            }));

            //raise the DownloadEndedEvent
            if (this.DownloadEndedEvent != null)
            {
                this.DownloadEndedEvent(this, new SimpleEvent_EventArgs());
            }
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Errors re-enable the page and allow exit, but the blue edit marks are left as they
            // are.
            this.m_IsCanExitTool = true;

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                this.IsEnabled = true;
            }));

            //raise the ErrorEvent
            if (this.ErrorEvent != null)
            {
                this.ErrorEvent(this, new SimpleEvent_EventArgs());
            }
        }

        /// <summary>
        /// upload the data from the controller
        /// </summary>
        private void StartUploadingData()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                this.IsEnabled = true;
            }));

            // Returns early while Connect has not yet built the command list; the page is enabled
            // either way.
            if (this.m_CommandsList == null || this.m_CommandStringToControl == null)
            {
                return;
            }

            string axis = Axis;
            // With no axis set yet, the controller is addressed as axis "A".
            if (axis == null || axis == "")
            {
                axis = "A";
            }
            m_DataControlsUploader.StartUploadingData(this.m_CommandsList, this.m_CommandStringToControl, axis);
        }

        /// <summary>
        /// write the data to the controller
        /// </summary>
        private void StartDownloading()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                this.IsEnabled = true;
            }));

            this.CBOX_LockSource.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                // The last item, "Unknown", is replaced by the first input before writing; Tag
                // then holds the 1-based number, e.g. index 13 becomes 0 and Tag 1, while index 4
                // gives Tag 5.
                if (this.CBOX_LockSource.SelectedIndex == this.CBOX_LockSource.Items.Count - 1)
                {
                    this.CBOX_LockSource.SelectedIndex = 0;
                }
                this.CBOX_LockSource.Tag = this.CBOX_LockSource.SelectedIndex + 1;
            }));

            DataControlsDownloader dataControlsDownloader = new DataControlsDownloader();
            // Handlers are attached before StartDownloading, so the end and error events of this
            // downloader reach the page.
            dataControlsDownloader.DownloadingEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            dataControlsDownloader.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            string axis = Axis;
            if (axis == null || axis == "")
            {
                axis = "A";
            }
            dataControlsDownloader.StartDownloading(m_CommandsList, m_CommandStringToControl, axis);
        }

        /// <summary>
        /// this function run when the cancel all changes button in the up bar was clicked by the user
        /// </summary>
        public void BTN_CancelChanges_Click()
        {
            // Re-reads the controller values, overwriting any local edits.
            this.StartUploadingData();
        }

        /// <summary>
        /// this function run when the apply button in the up bar was clicked by the user
        /// </summary>
        public void BTN_ApplyChanges_Click()
        {
            this.StartDownloading();
        }

        /// <summary>
        /// this function run when the off line mode button in the up bar was clicked by the user
        /// </summary>
        public void BTN_OffLine_Click()
        {

        }

        public string Axis
        {
            get
            {
                return this.m_Axis;
            }

            set
            {
                // Null or empty is ignored, keeping the previous axis with no reconnect; any other
                // value, even the same axis again, reconnects and re-uploads.
                if (value == null || value == "")
                {
                    return;
                }

                this.m_Axis = value;
                this.Connect();
            }
        }

        public int MoreData { get; set; }

        private void CHECK_EnableLock_Click(object sender, RoutedEventArgs e)
        {
            this.CHECK_EnableLock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                this.CHECK_EnableLock.Background = Brushes.RoyalBlue;
            }));

            // Marks an edit as pending, so IsCanExitPage returns false and IsDataChanged true
            // until the next completion.
            this.m_IsCanExitTool = false;
        }

        private void CBOX_LockSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.CBOX_LockSource.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                this.CBOX_LockSource.Foreground = Brushes.RoyalBlue;
            }));
            this.m_IsCanExitTool = false;
        }

        /// <summary>
        /// These controls are not in the command list, so this page's uploads never fill them;
        /// other code reaches them through these properties.
        /// </summary>
        public TextBox LockCounter
        {
            get
            {
                return this.TBOX_LockCounter;
            }
        }

        public TextBox LockPosition
        {
            get
            {
                return this.TBOX_LockPosition;
            }
        }

        public Led EanbleLockStatus
        {
            get
            {
                return this.LED_EanbleLockStatus;
            }
        }

    }

}
