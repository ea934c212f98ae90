/*
 * Edits one axis value, the controller command "ScheduleTime", through a single text box.
 * InitCommandList pairs the command with the box, and it must run first. Cancel reads the value
 * again through a shared uploader. Apply writes it through a new downloader each time. Typing
 * marks the box and blocks leaving the page until a transfer ends, and end and error events are
 * passed on to the host.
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
    public partial class Shceduling_ForOptimalSettlingByTime : UserControl, SubToolInterface, CynevexPageBaseInterface
    {
        public string        Axis                            {get; set;}
        public int           MoreData                        {get; set;}
        /// <summary>
        /// With m_CommandStringToControl, this is assigned only in InitCommandList, so before that
        /// call Cancel and Apply pass null collections.
        /// </summary>
        List<string>         m_CommandsList;
        Dictionary<string, Control> m_CommandStringToControl;

        private DataControlsUploader    m_DataControlsUploader;
        /// <summary>
        /// True at start and after each finished upload or download, false after an edit keystroke;
        /// an error leaves it as it was.
        /// </summary>
        private bool                    m_IsCanExitPage;

        public event SimpleEvent        UploadEndedEvent;
        public event SimpleEvent        DownloadEndedEvent;
        public event SimpleEvent        ErrorEvent;

        public Shceduling_ForOptimalSettlingByTime()
        {
            this.InitializeComponent();
            this.m_IsCanExitPage = true;
            // One uploader serves every Cancel, so its handlers are subscribed once here.
            this.m_DataControlsUploader = new DataControlsUploader();
            this.m_DataControlsUploader.UploadingEndedEvent += ((SimpleEvent)(this.UploadEndedEventHandler));
            this.m_DataControlsUploader.ErrorEvent          += ((SimpleEvent)(this.ErrorEventHandler));
        }

        public bool IsCanExitPage() { return this.m_IsCanExitPage; }
        /// <summary>
        /// Always false; pending edits show only through IsCanExitPage.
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
            // Registers "ScheduleTime" against the box; both collections go by ref so Services can
            // fill them.
            services.AddToMessagesList("ScheduleTime",       this.TBOX_SettlingTimeToUseControlSet2,       false, ref this.m_CommandsList, ref this.m_CommandStringToControl);
        }

        private void StartUploading()
        {
            string axis = this.Axis;
            // An unset axis falls back to "A": Axis null or "" sends the request for axis A.
            if ((axis == null) || (axis == "")) { axis = "A"; }

            this.m_DataControlsUploader.StartUploadingData(this.m_CommandsList, this.m_CommandStringToControl, axis);
        }

        private void StartDownloading()
        {
            // A new downloader per Apply, with its handlers attached before the transfer starts.
            DataControlsDownloader downloader = new DataControlsDownloader();
            downloader.DownloadingEndedEvent += new GeneralServicesForTools.SimpleEvent(this.DownloadEndedEventHandler);
            downloader.ErrorEvent            += this.ErrorEventHandler;

            string axis = this.Axis;
            if ((axis == null) || (axis == "")) { axis = "A"; }

            downloader.StartDownloading(this.m_CommandsList, this.m_CommandStringToControl, axis);
        }

        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Upload finished, so leaving the page is allowed again.
            this.m_IsCanExitPage = true;
            if (this.UploadEndedEvent != null) { this.UploadEndedEvent(sender, e); }
        }

        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.m_IsCanExitPage = true;
            if (this.DownloadEndedEvent != null) { this.DownloadEndedEvent(sender, e); }
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (this.ErrorEvent != null) { this.ErrorEvent(sender, e); }
        }

        public void BTN_CancelChanges_Click() 
        {
            // Cancel discards edits by uploading the registered value again.
            this.StartUploading();
        }

        public void BTN_ApplyChanges_Click()
        {
            this.StartDownloading();
        }

        public void BTN_OffLine_Click() {}

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Tab and either Shift key only move focus, as in Tab and Shift+Tab, so they leave the field
            // unmarked.
            if ((e.Key == Key.Tab) || (e.Key == Key.LeftShift) || (e.Key == Key.RightShift)) { return; }

            Control control = sender as Control;
            if (control == null) { return; }

            // Royal blue text marks a field as edited and not yet written.
            control.Foreground  = System.Windows.Media.Brushes.RoyalBlue;
            this.m_IsCanExitPage = false;
        }
    }
}
