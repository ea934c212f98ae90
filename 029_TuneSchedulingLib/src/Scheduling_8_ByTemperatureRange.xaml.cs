namespace TuneSchedulingLib
{
    using System;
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
    /// Interaction logic for Scheduling_ByTemperatureRange.xaml
    /// </summary>
    public partial class Scheduling_ByTemperatureRange : UserControl, SubToolInterface, CynevexPageBaseInterface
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
        public Scheduling_ByTemperatureRange()
        {
            // Named elements such as the text boxes and labels exist only after
            // InitializeComponent, so it must run before anything below touches them.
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
        /// Called whenever the user control is connected to the controller.
        /// Shows the fields supported by the controller and initializes the commands.
        /// </summary>
        public void Connect()
        {
            // All six rows are hidden first so that a second Connect against a controller with
            // fewer points does not leave rows from the previous controller visible.
            TBOX_ScheduleTemp_1.Visibility = Visibility.Hidden;
            LABLE_ScheduleTemp_1.Visibility = Visibility.Hidden;
            LABLE_ScheduleTemp_1_Units.Visibility = Visibility.Hidden;

            TBOX_ScheduleTemp_2.Visibility = Visibility.Hidden;
            LABLE_ScheduleTemp_2.Visibility = Visibility.Hidden;
            LABLE_ScheduleTemp_2_Units.Visibility = Visibility.Hidden;

            TBOX_ScheduleTemp_3.Visibility = Visibility.Hidden;
            LABLE_ScheduleTemp_3.Visibility = Visibility.Hidden;
            LABLE_ScheduleTemp_3_Units.Visibility = Visibility.Hidden;

            TBOX_ScheduleTemp_4.Visibility = Visibility.Hidden;
            LABLE_ScheduleTemp_4.Visibility = Visibility.Hidden;
            LABLE_ScheduleTemp_4_Units.Visibility = Visibility.Hidden;

            TBOX_ScheduleTemp_5.Visibility = Visibility.Hidden;
            LABLE_ScheduleTemp_5.Visibility = Visibility.Hidden;
            LABLE_ScheduleTemp_5_Units.Visibility = Visibility.Hidden;

            TBOX_ScheduleTemp_6.Visibility = Visibility.Hidden;
            LABLE_ScheduleTemp_6.Visibility = Visibility.Hidden;
            LABLE_ScheduleTemp_6_Units.Visibility = Visibility.Hidden;

            // The mnemonic is looked up in upper case, so the container's list is expected to hold
            // upper-case names; if it is missing the page shows only the header and builds no
            // command list.
            if (!ControllerMessagesDataContainer.Instance.AllMessagesMnemonic.Contains("ScheduleTemp".ToUpper()))
            {
                LABEL_Header.Content = "Schedule temperature - not supported in this version";
                return;
            }
            
            LABEL_Header.Content = "Schedule temperature:";

            // The indexer is reached only after the Contains check above, so the key is known to
            // be present here.
            ControllerMessagesData messageData =
            ControllerMessagesDataContainer.Instance.MnemonicToData["ScheduleTemp".ToUpper()];            

            // Rows are shown for indexes 1 through maxIndex, capped at six; for example a maxIndex
            // of 4 shows rows 1 to 4, and zero or a negative value shows none.
            int maxIndex = messageData.MaxArrayIndex;

            if (maxIndex > 0)
            {
                TBOX_ScheduleTemp_1.Visibility = Visibility.Visible;
                LABLE_ScheduleTemp_1.Visibility = Visibility.Visible;
                LABLE_ScheduleTemp_1_Units.Visibility = Visibility.Visible;
            }
            if (maxIndex > 1)
            {
                TBOX_ScheduleTemp_2.Visibility = Visibility.Visible;
                LABLE_ScheduleTemp_2.Visibility = Visibility.Visible;
                LABLE_ScheduleTemp_2_Units.Visibility = Visibility.Visible;
            }
            if (maxIndex > 2)
            {
                TBOX_ScheduleTemp_3.Visibility = Visibility.Visible;
                LABLE_ScheduleTemp_3.Visibility = Visibility.Visible;
                LABLE_ScheduleTemp_3_Units.Visibility = Visibility.Visible;
            }
            if (maxIndex > 3)
            {
                TBOX_ScheduleTemp_4.Visibility = Visibility.Visible;
                LABLE_ScheduleTemp_4.Visibility = Visibility.Visible;
                LABLE_ScheduleTemp_4_Units.Visibility = Visibility.Visible;
            }
            if (maxIndex > 4)
            {
                TBOX_ScheduleTemp_5.Visibility = Visibility.Visible;
                LABLE_ScheduleTemp_5.Visibility = Visibility.Visible;
                LABLE_ScheduleTemp_5_Units.Visibility = Visibility.Visible;
            }
            if (maxIndex > 5)
            {
                TBOX_ScheduleTemp_6.Visibility = Visibility.Visible;
                LABLE_ScheduleTemp_6.Visibility = Visibility.Visible;
                LABLE_ScheduleTemp_6_Units.Visibility = Visibility.Visible;
            }

            // The same maxIndex drives both visibility and the command list, so each visible box
            // has exactly one ScheduleTemp entry to read and write.
            InitCommandList(maxIndex);
        }

        /// ******************************************************************
        /// <summary>
        /// Initialize the commands array
        /// </summary>
        public void InitCommandList(int numberOfItems)
        {
            // New collections are created on every call, so commands from an earlier connection
            // never stay in the lists.
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();
            

            Services services = new Services();
            // The thresholds match those in Connect; the command string index is 1-based, as in
            // ScheduleTemp[1] for the first box.
            if (numberOfItems > 0)
            {
                services.AddToMessagesList("ScheduleTemp[1]", TBOX_ScheduleTemp_1, false, ref m_CommandsList, ref m_CommandStringToControl);
            }
            if (numberOfItems > 1)
            {
                services.AddToMessagesList("ScheduleTemp[2]", TBOX_ScheduleTemp_2, false, ref m_CommandsList, ref m_CommandStringToControl);
            }
            if (numberOfItems > 2)
            {
                services.AddToMessagesList("ScheduleTemp[3]", TBOX_ScheduleTemp_3, false, ref m_CommandsList, ref m_CommandStringToControl);
            }
            if (numberOfItems > 3)
            {
                services.AddToMessagesList("ScheduleTemp[4]", TBOX_ScheduleTemp_4, false, ref m_CommandsList, ref m_CommandStringToControl);
            }
            if (numberOfItems > 4)
            {
                services.AddToMessagesList("ScheduleTemp[5]", TBOX_ScheduleTemp_5, false, ref m_CommandsList, ref m_CommandStringToControl);
            }
            if (numberOfItems > 5)
            {
                services.AddToMessagesList("ScheduleTemp[6]", TBOX_ScheduleTemp_6, false, ref m_CommandsList, ref m_CommandStringToControl);
            }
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

            // If Connect returned early because the message is not supported, both collections are
            // still null when this is called.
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
