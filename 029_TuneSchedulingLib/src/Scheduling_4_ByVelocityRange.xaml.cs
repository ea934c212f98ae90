/*
 * Edits four velocity thresholds of one axis, "ScheduleVel[1]" to "ScheduleVel[4]", each in its
 * own text box. InitCommandList registers the four pairs in index order and must be called before
 * any transfer. Cancel uploads all four through one long-lived uploader, and Apply downloads all
 * four through a downloader made for that call. A keystroke in any box colours it and sets a flag
 * that stops the page from being left. The flag clears only when an upload or download reports its
 * end, and every end and error event is passed to this page's own events.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using GeneralServices;
using GeneralServicesForTools;

using UIDataControlsInteractionWithController;

namespace TuneSchedulingLib
{
    public partial class Scheduling_ByVelocityRange : UserControl, SubToolInterface, CynevexPageBaseInterface
    {
        public string        Axis                            {get; set;}
        public int           MoreData                        {get; set;}
        /// <summary>
        /// Filled only by InitCommandList together with m_CommandStringToControl; both stay null
        /// until then.
        /// </summary>
        List<string>         m_CommandsList;
        Dictionary<string, Control> m_CommandStringToControl;

        private DataControlsUploader    m_DataControlsUploader;
        /// <summary>
        /// Shared by all four boxes, so an edit in any one blocks exit. Only a completed upload or
        /// download sets it back to true, and ErrorEventHandler does not touch it.
        /// </summary>
        private bool                    m_IsCanExitPage;

        public event SimpleEvent        UploadEndedEvent;
        public event SimpleEvent        DownloadEndedEvent;
        public event SimpleEvent        ErrorEvent;

        public Scheduling_ByVelocityRange()
        {
            this.InitializeComponent();
            this.m_IsCanExitPage = true;
            // Created once and subscribed once, so repeated Cancel clicks reuse the same handlers.
            this.m_DataControlsUploader = new DataControlsUploader();
            this.m_DataControlsUploader.UploadingEndedEvent += ((SimpleEvent)(this.UploadEndedEventHandler));
            this.m_DataControlsUploader.ErrorEvent          += ((SimpleEvent)(this.ErrorEventHandler));
        }

        public bool IsCanExitPage() { return this.m_IsCanExitPage; }
        /// <summary>
        /// Returns false even when boxes were edited; the edit state lives in m_IsCanExitPage.
        /// </summary>
        public bool IsDataChanged() { return false; }
        public void   Close() { }
        public bool   IsAllowedConnected() { return true; }
        public bool   DoShowCommunicationCombo() { return true; }
        public bool   DoShowGeneralButtons() { return true; }
        public bool   DoShowAxisCombo() { return false; }
        public void   AxisChanged(string axis) {}
        public void   ViewChanged(string newView) {}
        public bool   CynevexWindoDoHandleCommunicationError() { return true; }

        public void InitCommandList()
        {
            this.m_CommandsList = new List<string>();
            this.m_CommandStringToControl = new Dictionary<string, Control>();

            Services services = new Services();
            // Each call ties a command name to its box, for example "ScheduleVel[2]" to
            // TBOX_ScheduleVelocity_2. The same false flag goes with all four, and the list and
            // dictionary are passed by ref so Services can fill them.
            services.AddToMessagesList("ScheduleVel[1]",     this.TBOX_ScheduleVelocity_1,     false, ref this.m_CommandsList, ref this.m_CommandStringToControl);
            services.AddToMessagesList("ScheduleVel[2]",     this.TBOX_ScheduleVelocity_2,     false, ref this.m_CommandsList, ref this.m_CommandStringToControl);
            services.AddToMessagesList("ScheduleVel[3]",     this.TBOX_ScheduleVelocity_3,     false, ref this.m_CommandsList, ref this.m_CommandStringToControl);
            services.AddToMessagesList("ScheduleVel[4]",     this.TBOX_ScheduleVelocity_4,     false, ref this.m_CommandsList, ref this.m_CommandStringToControl);
        }

        private void StartUploading()
        {
            string axis = this.Axis;
            // With no axis set (null or ""), requests go to axis "A".
            if ((axis == null) || (axis == "")) { axis = "A"; }

            this.m_DataControlsUploader.StartUploadingData(this.m_CommandsList, this.m_CommandStringToControl, axis);
        }

        private void StartDownloading()
        {
            // Each Apply builds and subscribes a separate downloader before starting it, unlike
            // the single uploader.
            DataControlsDownloader downloader = new DataControlsDownloader();
            downloader.DownloadingEndedEvent += new GeneralServicesForTools.SimpleEvent(this.DownloadEndedEventHandler);
            downloader.ErrorEvent            += this.ErrorEventHandler;

            string axis = this.Axis;
            if ((axis == null) || (axis == "")) { axis = "A"; }

            downloader.StartDownloading(this.m_CommandsList, this.m_CommandStringToControl, axis);
        }

        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Clearing the flag here, not when Cancel is clicked, keeps the page locked until the
            // values are actually back.
            this.m_IsCanExitPage = true;
            if (this.UploadEndedEvent != null) { this.UploadEndedEvent(sender, e); }
        }

        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // The same reset applies after writing, once the downloader reports it has finished.
            this.m_IsCanExitPage = true;
            if (this.DownloadEndedEvent != null) { this.DownloadEndedEvent(sender, e); }
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Errors are only forwarded; the exit flag stays false if an edit was pending.
            if (this.ErrorEvent != null) { this.ErrorEvent(sender, e); }
        }

        public void BTN_CancelChanges_Click() 
        {
            this.StartUploading();
        }

        public void BTN_ApplyChanges_Click()
        {
            // All four registered velocities are downloaded, including boxes that were not edited.
            this.StartDownloading();
        }

        /// <summary>
        /// No offline action.
        /// </summary>
        public void BTN_OffLine_Click() {}

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Tab and either Shift key only move focus, as in Tab and Shift+Tab, so focus moves alone do
            // not flag an edit.
            if ((e.Key == Key.Tab) || (e.Key == Key.LeftShift) || (e.Key == Key.RightShift)) { return; }

            Control control = sender as Control;
            // Only a sender that is a Control can be recoloured; any other sender is ignored.
            if (control == null) { return; }

            // Royal blue marks this box as edited, and the page is blocked from exiting until the
            // next completed transfer.
            control.Foreground  = System.Windows.Media.Brushes.RoyalBlue;
            this.m_IsCanExitPage = false;
        }
    }
}
