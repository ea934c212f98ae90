namespace TuneSchedulingLib
{
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Input;
    using GeneralServices;
    using GeneralServicesForTools;
    using UIDataControlsInteractionWithController;

    /// <summary>
    /// Interaction logic for Scheduling_ForOptimalSettlingByInTarget.xaml
    /// </summary>
    public partial class Scheduling_ForOptimalSettlingByInTarget : UserControl, SubToolInterface, CynevexPageBaseInterface
    {
        /// <summary>
        /// List of commands related to this view
        /// </summary>
        private List<string> m_CommandsList;
        
        /// <summary>
        /// Dictionary for viewing messages from controller
        /// </summary>
        private Dictionary<string, Control> m_CommandStringToControl;

        /// <summary>
        /// Uploader of the data from the controller
        /// </summary>
        private DataControlsUploader m_DataControlsUploader;

        /// ******************************************************************
        /// <summary>
        /// Additional value for carrying additional data
        /// </summary>
        public int MoreData { get; set; } 

        /// ******************************************************************
        /// <summary>
        /// Null constructor
        /// </summary>
        public Scheduling_ForOptimalSettlingByInTarget()
        {
            // Named elements such as the text boxes exist only after InitializeComponent, so it
            // must run before anything below touches them.
            InitializeComponent();

            // A fresh page has no edits, so leaving it is allowed until a key press in a text box
            // clears this flag.
            m_IsCanExitPage = true;
            
            // One uploader is kept for the life of the page and its handlers are attached once
            // here, so every later upload reuses the same subscriptions.
            m_DataControlsUploader = new DataControlsUploader();
            m_DataControlsUploader.UploadingEndedEvent += 
                new SimpleEvent(UploadEndedEventHandler);
            m_DataControlsUploader.ErrorEvent += 
                new SimpleEvent(ErrorEventHandler);
        }

        /// ******************************************************************
        /// <summary>
        /// Implements GeneralServices.CynevexPageBaseInterface.IsCanExitPage
        /// </summary>
        /// <returns></returns>
        public bool IsCanExitPage()
        {
            // This is false from the first edit keystroke until an upload or a download reports
            // that it ended; an error alone leaves it false.
            return m_IsCanExitPage; 
        }
        
        /// ******************************************************************
        /// <summary>
        /// Implement GeneralServices.CynevexPageBaseInterface
        /// </summary>
        /// <returns></returns>
        public bool IsDataChanged()
        {
            return false;
        }

        /// ******************************************************************
        /// <summary>
        /// to Close method in GeneralServices.CynevexPageBaseInterface
        /// </summary>
        public void Close()
        {

        }

        /// ******************************************************************
        /// <summary>
        /// to IsAllowedConnected method in GeneralServices.CynevexPageBaseInterface
        /// </summary>
        /// <returns></returns>
        public bool IsAllowedConnected()
        {
            return true;
        }
        
        /// ******************************************************************
        /// <summary>
        /// to DoShowCommunicationCombo method in GeneralServices.CynevexPageBaseInterface
        /// </summary>
        /// <returns></returns>
        public bool DoShowCommunicationCombo()
        {
            return true;
        }
        
        /// ******************************************************************
        /// <summary>
        /// to DoShowGeneralButtons method in GeneralServices.CynevexPageBaseInterface
        /// </summary>
        /// <returns></returns>
        public bool DoShowGeneralButtons()
        {
            return true;
        }         

        /// ******************************************************************
        /// <summary>
        /// Implement GeneralServices.CynevexPageBaseInterface.DoShowAxisCombo 
        /// </summary>
        /// <returns></returns>
        public bool DoShowAxisCombo()
        {            
            return false;
        }

        /// ******************************************************************
        /// <summary>
        /// to AxisChanged method in GeneralServices.CynevexPageBaseInterface
        /// </summary>
        /// <param name="axis"></param>
        public void AxisChanged(string axis)
        {
        }

        /// ******************************************************************
        /// <summary>
        /// to ViewChanged method in GeneralServices.CynevexPageBaseInterface
        /// </summary>
        /// <param name="newView"></param>
        public void ViewChanged(string newView)
        {
        }

        /// ******************************************************************
        /// <summary>
        /// Do public implementation - CynevexWindoDoHandleCommunicationError
        /// </summary>
        /// <returns></returns>
        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        /// ******************************************************************
        /// <summary>
        /// Implement subscribable events and delegates
        /// </summary>
        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;
        private bool m_IsCanExitPage;

        /// ******************************************************************
        /// <summary>
        /// Initialize the commands array
        /// </summary>
        public void InitCommandList()
        {
            // New collections are created on every call, so calling this again replaces the
            // command set rather than adding duplicate entries.
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();
            

            Services services = new Services();
            // The command name "InTargetTol" differs from the box name, and the controller message
            // is matched by the string, not by the control.
            services.AddToMessagesList("InTargetTol", 
                     TBOX_InTargetTolerance, 
                     false, 
                     ref m_CommandsList, 
                     ref m_CommandStringToControl);
            services.AddToMessagesList("InTargetTime", 
                     TBOX_InTargetTime, 
                     false, 
                     ref m_CommandsList, 
                     ref m_CommandStringToControl);
        }

        /// ******************************************************************
        /// <summary>
        /// Start uploading data from the controller.
        /// </summary>
        private void StartUploading()
        {
            // An empty or null Axis falls back to axis "A", so the page still works when the host
            // never sets Axis.
            string axis = Axis;

            if (axis == null || axis == "")
            {
                axis = "A";
            }

            // Both collections stay null until InitCommandList has run, so it must be called
            // before the first upload or download.
            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, axis);
        }

        /// ******************************************************************
        /// <summary>
        /// Download the data towards the controller.
        /// </summary>
        private void StartDownloading()
        {
            // A new downloader is created for every apply and its handlers are attached to that
            // instance only, unlike the single uploader created in the constructor.
            DataControlsDownloader downloader = new DataControlsDownloader();
            downloader.DownloadingEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            downloader.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            string axis = Axis;

            if (axis == null || axis == "")
            {
                axis = "A";
            }

            downloader.StartDownloading(m_CommandsList, m_CommandStringToControl, axis);
        }

 
        
        /// ******************************************************************
        /// <summary>
        /// Notify the upload ended
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // A finished read replaces the edited values with the controller's values, so the page
            // is no longer dirty.
            m_IsCanExitPage = true;
            if (null != UploadEndedEvent)
            {
                UploadEndedEvent(sender, e);
            }
        }

        /// ******************************************************************
        /// <summary>
        /// Notify the download ended 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // After a write the controller holds what the boxes show, so leaving the page is
            // allowed again.
            m_IsCanExitPage = true;
            if (null!=DownloadEndedEvent)
            {
                DownloadEndedEvent(sender, e);
            }
        }

        /// ******************************************************************
        /// <summary>
        /// Notify error
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Errors are only passed on, and the dirty flag is left as it was, so a failed write
            // still blocks leaving the page.
            if (null!=ErrorEvent)
            {
                ErrorEvent(sender, e);
            }
        }

        #region Command Button Click Event Handlers
        /// ******************************************************************
        /// <summary>
        /// BTN_CancelChanges_Click.
        /// </summary>
        public void BTN_CancelChanges_Click()
        {
            // read from controller
            StartUploading();
        }

        /// ******************************************************************
        /// <summary>
        /// BTN_ApplyChanges_Click.
        /// </summary>
        public void BTN_ApplyChanges_Click()
        {
            // put data to controller
            StartDownloading();
        }

        /// ******************************************************************
        /// <summary>
        /// BTN_OffLine_Click.
        /// </summary>
        public void BTN_OffLine_Click()
        {
            // Do nothing
        }
        #endregion

        /// ******************************************************************
        /// <summary>
        /// Implement SubToolInterface Axis
        /// </summary>
        public string Axis { get; set; }

        /// ******************************************************************
        /// <summary>
        /// Mark change in the event handler related to the controls on the view.
        /// The purpose is to dirty the page so it will give warning on change window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // keys that only move the focus do not change the value
            if (e.Key == Key.Tab || e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                // Tab and either Shift key are ignored so that moving between fields does not mark the
                // page as edited; every other key, arrow keys included, does mark it.
                return;
            }

            Control control = sender as Control;

            if (control == null)
            {
                return;
            }

            // The blue text marks the box as edited; nothing on this page sets the colour back
            // after an upload or a download.
            control.Foreground = Brushes.RoyalBlue;
            m_IsCanExitPage = false;            
        }
    }
}
