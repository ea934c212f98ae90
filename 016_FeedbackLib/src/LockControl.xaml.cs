/*
 * Moves two controller settings, the lock enable flag and the lock source, between the controller
 * and a check box and combo box for one axis. Setting Axis calls Connect, which builds the command
 * list and starts a read through a long-lived DataControlsUploader. When the read ends, the
 * handler turns the combo's numeric Tag into a selection. Apply turns the selection back into a
 * one-based Tag and writes both values through a new DataControlsDownloader. Editing either
 * control clears m_IsCanExitTool, and every end, error or disconnect sets it again, so it doubles
 * as the unsaved-changes flag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using UIDataControlsInteractionWithController;
using System.Windows.Threading;
using GeneralServicesForTools;
using GeneralServices;
using SelneNia;
using Communication;


namespace FeedbackLib
{
    /// <summary>
    /// Interaction logic for LockControl.xaml
    /// </summary>
    public partial class LockControl : System.Windows.Controls.UserControl, CynevexPageCommunicationInterface
    {
        #region Public Members
        public string Axis
        {
            set
            {
                // A null or empty axis is ignored, so it neither replaces the stored axis nor
                // reconnects.
                if (value == null || value == "")
                    return;

                m_Axis = value;
                // Every accepted assignment reconnects and re-reads, even when the value equals
                // the current axis.
                Connect();
            }
            get
            {
                return m_Axis;
            }
        }
        public int MoreData
        {
            set;
            get;
        }        
        /// <summary>
        /// Exposes the counter, position and lights so code outside the page can fill them; this
        /// page only sets the lights' captions.
        /// </summary>
        public TextBox LockCounter
        {
            get
            {
                return TBOX_LockCounter;
            }
        }
        public TextBox LockPosition
        {
            get
            {
                return TBOX_LockPosition;
            }
        }
        public Led EanbleLockStatus
        {
            get
            {
                return LED_EanbleLockStatus;
            }
        }

        public Led EventOnStatus
        {
            get
            {
                return LED_EventOnStatus;
            }
        }
        #endregion Public Members

        #region Events
        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;
        #endregion Events
        public LockControl()
        {
            InitializeComponent();

            // LanguageType 0 gives English captions and 1 gives Chinese; any other value leaves
            // the captions unset here.
            if (MainMenu.LanguageType == 0) { LED_EanbleLockStatus.Text = "Enable main position Lock status"; LED_EventOnStatus.Text = "Event on Status"; }
            if (MainMenu.LanguageType == 1) { LED_EanbleLockStatus.Text = "使能主位置锁存状态"; LED_EventOnStatus.Text = "事件的状态"; }



            // No edits exist yet, so leaving the page is allowed from the start.
            m_IsCanExitTool = true;
            InitLockSourceCombo();

            // One uploader serves the page for its whole life, so its handlers are hooked once
            // here, while each download creates its own downloader.
            m_DataControlsUploader = new DataControlsUploader();
            m_DataControlsUploader.UploadingEndedEvent += new SimpleEvent(UploadEndedEventHandler);
            m_DataControlsUploader.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            // The page stays disabled until Connect finds a connection.
            IsEnabled = false;
        }
        #region Interface Implemantation

        public void Connect()
        {
            // Only the current connection is checked; if there is none, the page stays disabled
            // and nothing is read.
            CommHandler connection = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (connection == null)
                return;

            // Dispatcher.Invoke runs the change on the UI thread and waits for it, so Connect may
            // be called from another thread.
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                IsEnabled = true;
            }));

            // The command list must exist before the read starts; StartUploadingData returns
            // without reading while it is null.
            InitCommandList();             
            StartUploadingData();
        }
        public void Disconnect(bool isCommunicationError = false)
        {
            // Clears the controls listed by the last command list before the uploader is told to
            // disconnect.
            DataControlsClear dataControlsCearer = new DataControlsClear();
            dataControlsCearer.StartClear(m_CommandsList, m_CommandStringToControl);

            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                IsEnabled = false;
            }));

            // After a disconnect, pending edits no longer block leaving the page.
            m_IsCanExitTool = true;
            m_DataControlsUploader.Disconnect();
        }
        public bool IsCanExitPage()
        {
            // Stops the uploader only when leaving is allowed, that is, when no edit is pending.
            if (m_IsCanExitTool)
            {
                m_DataControlsUploader.Disconnect();
            }

            return m_IsCanExitTool;
        }
        public bool IsDataChanged()
        {
            // True while a control has been edited and no read, write or error has completed
            // since.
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
        #endregion Interface Implemantation


        #region Private Methodes
        private void InitCommandList()
        {
            // Rebuilt on every Connect, so repeated connects do not accumulate duplicate commands.
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();

            Services services = new Services();
            // Each call appends a command string and maps it to the control that shows its value.
            services.AddToMessagesList(HumanInterfaceConstStrings.CMD_LOCK_EN, CHECK_EnableLock, false, ref m_CommandsList, ref m_CommandStringToControl);
            services.AddToMessagesList(HumanInterfaceConstStrings.CMD_LOCK_SRC, CBOX_LockSource, false, ref m_CommandsList, ref m_CommandStringToControl);
        }

        private void InitLockSourceCombo()
        {
            // Items 0 to 12 stand for digital inputs 1 to 13, so the controller's one-based source
            // number maps to index number minus one.
            for (int i = 1; i <= 13; i++)                                        
                CBOX_LockSource.Items.Add("Digital input " + i.ToString());
            
            // The last item, index 13, catches any value outside 1 to 13.
            CBOX_LockSource.Items.Add("Unknown");
        }
        #endregion Private Methodes

        #region EventHandling
        void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            CBOX_LockSource.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                if (CBOX_LockSource.Tag != null)
                {
                    // Unboxes Tag as a double, truncates it and shifts it to zero based. Tag 4.0
                    // gives index 3, "Digital input 4". Tag 0 or 14 gives -1 or 13; both lie
                    // outside 0..12 (Items.Count - 2), so "Unknown" is selected.
                    int index = (int)(double)CBOX_LockSource.Tag - 1;
                    if (index < 0 || index > CBOX_LockSource.Items.Count - 2)
                        CBOX_LockSource.SelectedIndex = CBOX_LockSource.Items.Count - 1;                       
                    else
                        CBOX_LockSource.SelectedIndex = index; 
                }
                // Runs after the selection above, whose SelectionChanged handler turns the text
                // blue; black restores the "matches controller" look.
                CBOX_LockSource.Foreground = System.Windows.Media.Brushes.Black;
            }));
            // Must come after the selection change, which clears this flag; resetting it here
            // keeps a plain read from counting as an edit.
            m_IsCanExitTool = true;

            CHECK_EnableLock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                CHECK_EnableLock.Background = System.Windows.Media.Brushes.White;
            }));
           
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                IsEnabled = true;
            }));
            // Raised on the caller's thread only after the UI updates above have finished, because
            // Invoke waits.
            if (UploadEndedEvent != null)
            {
                UploadEndedEvent(this, new SimpleEvent_EventArgs());
            }
        }

        void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {            
            // The written values now match the controller, so leaving is allowed again.
            m_IsCanExitTool = true;

            CHECK_EnableLock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                CHECK_EnableLock.Background = System.Windows.Media.Brushes.White;
                CBOX_LockSource.Foreground = System.Windows.Media.Brushes.Black;
            }));

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                IsEnabled = true;
            }));
            
            if (DownloadEndedEvent != null)
            {
                DownloadEndedEvent(this, new SimpleEvent_EventArgs());
            }
        }

        void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // A failed transfer also allows leaving and re-enables the page; edited values stay in
            // the controls.
            m_IsCanExitTool = true;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                IsEnabled = true;
            }));

            if (ErrorEvent != null)
            {
                ErrorEvent(this, new SimpleEvent_EventArgs());
            }
        }
        #endregion Event Handling

        #region Members
        /// <summary>
        /// Command strings in the order InitCommandList adds them; null until the first Connect.
        /// </summary>
        private List<string> m_CommandsList;
        /// <summary>
        /// Maps each command string to the control that holds its value.
        /// </summary>
        private Dictionary<string, Control> m_CommandStringToControl;
        private DataControlsUploader m_DataControlsUploader;
        /// <summary>
        /// True when no edit is pending; the control handlers clear it, and ends, errors and
        /// disconnects set it.
        /// </summary>
        private bool m_IsCanExitTool;
        #endregion /Members
        private string m_Axis;

        #region StartUploadingAndDownloading
        private void StartUploadingData()
        {
            // Guards calls made before any Connect, such as a Cancel click on a page that never
            // connected.
            if (m_CommandsList == null || m_CommandStringToControl == null)
            {
                return;
            }

            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                // The page stays disabled during the read; the upload-ended or error handler
                // enables it again.
                IsEnabled = false;
            }));

            string axis = Axis;
            // Falls back to axis "A" when no axis has been set.
            if (axis == null || axis == "")
                axis = "A";

            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, axis);
        }        
        
        void StartDownloading()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                IsEnabled = false;
            }));

            CBOX_LockSource.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                // "Unknown" cannot be written, so it becomes the first input. Tag then holds the
                // one-based source: index 0 gives 1, index 12 gives 13.
                if (CBOX_LockSource.SelectedIndex == CBOX_LockSource.Items.Count - 1)
                    CBOX_LockSource.SelectedIndex = 0;
                 
                CBOX_LockSource.Tag = CBOX_LockSource.SelectedIndex + 1;
            }));

            // Each apply hooks a fresh downloader to the same end and error handlers the page
            // uses.
            DataControlsDownloader downloader = new DataControlsDownloader();
            downloader.DownloadingEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            downloader.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            string axis = Axis;
            if (axis == null || axis == "")
                axis = "A";

            downloader.StartDownloading(m_CommandsList, m_CommandStringToControl, axis);
        }       
        #endregion StartUploadingAndDownloading

        #region GUI CODE

        #region GeneralButtonClickHandling
        /////Events for General application buttons
        public void BTN_CancelChanges_Click()
        {
            // Cancel discards edits by re-reading the values from the controller.
            StartUploadingData();
        }

        public void BTN_ApplyChanges_Click()
        {
            // Apply writes the check box and combo values to the controller.
            StartDownloading();
        }
        public void BTN_OffLine_Click()
        {
        }        

        #endregion GeneralButtonClickHandler        

        #region DispatchedEvents
        private void CHECK_EnableLock_Click(object sender, RoutedEventArgs e)
        {
            CHECK_EnableLock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                // Blue marks an unsaved edit until the next read or write ends.
                CHECK_EnableLock.Background = System.Windows.Media.Brushes.RoyalBlue;
            }));

            m_IsCanExitTool = false;
        }
        
        private void CBOX_LockSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CBOX_LockSource.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                CBOX_LockSource.Foreground = System.Windows.Media.Brushes.RoyalBlue;
            }));

            // This also fires when code sets SelectedIndex during a read or before a write, so
            // those paths reset the flag themselves afterwards.
            m_IsCanExitTool = false;
        }
        #endregion Dispatched Events

        #endregion GUI CODE

    }

}
