using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using GeneralServices;
using GeneralServicesForTools;

namespace TuneSchedulingLib
{
    /// <summary>
    /// Interaction logic for scheduling_7_bypulsedirectionpulses.xaml
    /// </summary>
    public partial class Scheduling_ByPulseDirectionPulses  : UserControl, SubToolInterface , CynevexPageBaseInterface
    {
        // to notify TuneClass of upload events
        public event SimpleEvent UploadEndedEvent;
        /// <summary>
        /// DownloadEndedEvent is raised only after a download started by BTN_ApplyChanges_Click
        /// ends. ErrorEvent is raised for errors from both the uploader and the downloader.
        /// </summary>
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;

        // variables

        List<string> m_CommandsList = null;                                           // used for upload and download
        /// <summary>
        /// This maps each command string in m_CommandsList to the control that shows its value.
        /// Both collections are null until InitCommandList runs.
        /// </summary>
        Dictionary<string, Control> m_CommandStringToControl = null;                  // used for upload and download
        UIDataControlsInteractionWithController.DataControlsUploader m_DataControlsUploader = null;
        /// <summary>
        /// This is false from the first edit keystroke until an upload or download ends. An error
        /// does not reset it, so the page stays locked after a failed transfer.
        /// </summary>
        bool m_IsCanExitPage;

        public Scheduling_ByPulseDirectionPulses()
        {
            InitializeComponent();

            m_IsCanExitPage = true;

            // initialize upload check
            m_DataControlsUploader = new UIDataControlsInteractionWithController.DataControlsUploader();
            // There is one uploader for the page's whole life, so these handlers are attached only
            // once. Creating another uploader per cancel would leave this one's subscriptions
            // attached.
            m_DataControlsUploader.UploadingEndedEvent += new SimpleEvent(this.UploadEndedEventHandler);
            m_DataControlsUploader.ErrorEvent += new SimpleEvent(this.ErrorEventHandler);
        }


        //
        // handling of the CynevexPage base interface
        //

        public bool IsCanExitPage()
        {
            // This returns false while the text box holds edits that have not been sent or
            // reloaded, which blocks leaving the page.
            return m_IsCanExitPage;
        }

        public bool IsDataChanged()
        {
            // This always returns false, so edits are reported only through IsCanExitPage.
            return false;
        }


        //
        // handling of the Cynevex PC SubTool Interface
        //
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
            // The page does not show the axis combo; the axis comes from the Axis property
            // instead.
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

        public string Axis { get; set; }
        public int MoreData { get; set; }


        //
        // Init Upload and Download Functions
        //
        public void InitCommandList()
        {
            // New collections are made on each call, so calling this again does not duplicate
            // entries.
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();

            // add to communication list only uploadable UI controls 
            UIDataControlsInteractionWithController.Services serv = new UIDataControlsInteractionWithController.Services();

            // "ScheduleTime" is read into and written from this one text box. The quiet-standing
            // page uses the same command string with its own box.
            serv.AddToMessagesList("ScheduleTime", TBOX_TimeToWaitAfterLastPulse, false, ref m_CommandsList, ref m_CommandStringToControl);

        }

        /// <summary>
        /// InitCommandList must run first, or null collections are passed to the uploader.
        /// </summary>
        private void StartUploading()
        {

            string axisToSend = Axis;
            // A null or empty Axis falls back to "A". For example, an unset Axis reads
            // ScheduleTime for axis "A".
            if (axisToSend == null || axisToSend == "")
                axisToSend = "A";

            // reqest data uploading from hardware 
            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, axisToSend);

            return;
        }

        private void StartDownloading()
        {
            // A new downloader is made for each apply, and its handlers are attached before
            // StartDownloading so the end event is not missed.
            UIDataControlsInteractionWithController.DataControlsDownloader downloader = new UIDataControlsInteractionWithController.DataControlsDownloader();

            // config the onloader - we use simple download for download - we do not verify the downloaded data
            // with the uploaded data
            downloader.DownloadingEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            downloader.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            // This uses the same "A" fallback as StartUploading, so reading and writing target the
            // same axis.
            string axisToSend = Axis;
            if (axisToSend == null || axisToSend == "")
                axisToSend = "A";


            // reqest data downloading to hardware 

            downloader.StartDownloading(m_CommandsList, m_CommandStringToControl, axisToSend);

            return;
        }


        //
        // event handlers to confirm upload and download end
        //


        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // The box now holds the controller's value again, so leaving the page is allowed.
            m_IsCanExitPage = true;

            // notify tune class
            if (UploadEndedEvent != null)
                UploadEndedEvent(sender, e);
        }

        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCanExitPage = true;

            // notify tune class
            if (DownloadEndedEvent != null)
                DownloadEndedEvent(sender, e);
        }
        // error upload event handler
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // notify tune class
            if (ErrorEvent != null)
                ErrorEvent(sender, e);
        }


        //
        // general button handlers called from outside of tool - usually from TuneClass
        //
        public void BTN_CancelChanges_Click()
        {
            // Cancel reloads the controller's value over the edit instead of restoring a local
            // copy.
            StartUploading();
        }

        public void BTN_ApplyChanges_Click()
        {
            StartDownloading();
        }

        public void BTN_OffLine_Click()
        {

        }

        private void TextBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {

          
            // Tab and either Shift key only move focus (Tab or Shift+Tab), so they do not count as an
            // edit.
            if (e.Key == Key.Tab || e.Key == Key.LeftShift || e.Key == Key.RightShift)
                return;

            Control ctrl;

            ctrl = sender as Control;

            if (ctrl == null)
                return;

            // The RoyalBlue foreground marks the box as edited.
            ctrl.Foreground = Brushes.RoyalBlue;

            m_IsCanExitPage = false;

        }

    }
}
