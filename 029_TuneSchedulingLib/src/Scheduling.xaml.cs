/*
 * Holds the control-filter scheduling mode for the current connection and shows the sub-page for
 * the chosen mode. The combo's item index is the mode number (0–10), with an extra "Unknown" item
 * at 11. Connect builds the command lists and starts an upload. When the upload ends, the
 * selection is normalised and the sub-page currently in the frame reloads its own values. Apply
 * first downloads the mode, then has the shown sub-page download its parameters. Sub-pages report
 * their upload and download completions through this panel's events, and errors from any source
 * are forwarded the same way.
 */
using Communication;
using GeneralServices;
using GeneralServicesForTools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using UIDataControlsInteractionWithController;
using SelneNia;
using System.Windows.Threading;

namespace TuneSchedulingLib
{
    /// <summary>
    /// Interaction logic for Scheduling.xaml
    /// </summary>
    public partial class Scheduling : UserControl, SubToolInterface
    {
        /// <summary>
        /// Raised only when a sub-page's upload or download ends, never when this panel's own mode
        /// transfer ends; errors from the uploader, the downloader and every sub-page all reach
        /// ErrorEvent.
        /// </summary>
        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;

        /// <summary>
        /// Filled by InitCommandList and read by both StartUploading and StartDownloading; null
        /// until Connect has built it with a live connection.
        /// </summary>
        List<string> m_CommandsList;
        /// <summary>
        /// Maps each mnemonic in m_CommandsList to the control that shows its value; here it holds
        /// only the scheduling-mode combo.
        /// </summary>
        Dictionary<string, Control> m_CommandStringToControl;

        /// <summary>
        /// One uploader is reused for every upload, so its handlers are subscribed once, in the
        /// constructor.
        /// </summary>
        DataControlsUploader m_DataControlsUploader = null;

        /// <summary>
        /// One sub-page per mode 2–10. Modes 9 and 10 use separate instances of the velocity-range
        /// and position-range types, so each smooth mode keeps its own state.
        /// </summary>
        Shceduling_ForOptimalSettlingByTime m_Shceduling_ForOptimalSettlingByTime;
        Scheduling_ForOptimalSettlingByInTarget m_Scheduling_ForOptimalSettlingByInTarget;
        Scheduling_ByVelocityRange m_Scheduling_ByVelocityRange;
        Scheduling_ByPositionRange m_Scheduling_ByPositionRange;
        Scheduling_ForQuietStanding m_Scheduling_ForQuietStanding;
        Scheduling_ByPulseDirectionPulses m_Scheduling_ByPulseDirectionPulses;
        Scheduling_ByTemperatureRange m_Scheduling_ByTemperatureRange;
        Scheduling_ByVelocityRange m_Scheduling_ByVelocityRangeSmooth;
        Scheduling_ByPositionRange m_Scheduling_ByPositionRangeSmooth;
        private bool m_IsCanExitTool;
        
        public Scheduling()
        {
            InitializeComponent();

            // Item order must match the mode numbers, because SelectedIndex is used directly as
            // the mode value in the selection switch and in the range checks.
            if (SelneNia.MainMenu.LanguageType == 0)
            {
                CBOX_ControlFilterSchedulingMode.Items.Clear();
                CBOX_ControlFilterSchedulingMode.Items.Add("0 – None");
                CBOX_ControlFilterSchedulingMode.Items.Add("1 – Manual/DInput");
                CBOX_ControlFilterSchedulingMode.Items.Add("2 – For optimal settling by time");
                CBOX_ControlFilterSchedulingMode.Items.Add("3 – For optimal settling by in-target");
                CBOX_ControlFilterSchedulingMode.Items.Add("4 – By velocity range");
                CBOX_ControlFilterSchedulingMode.Items.Add("5 – By position range");
                CBOX_ControlFilterSchedulingMode.Items.Add("6 – For quiet standing");
                CBOX_ControlFilterSchedulingMode.Items.Add("7 – By Pulse/Direction pulses");
                CBOX_ControlFilterSchedulingMode.Items.Add("8 – By temperature range");
                CBOX_ControlFilterSchedulingMode.Items.Add("9 – By velocity range Smooth");
                CBOX_ControlFilterSchedulingMode.Items.Add("10 – By position range Smooth");

                // Index 11 is shown when the uploaded mode is outside 0–10; StartDownloading
                // changes it back to 0 before anything is written.
                CBOX_ControlFilterSchedulingMode.Items.Add("Unknown");
            }

            // If the language is neither English nor Chinese, the combo is left with no items.
            if (SelneNia.MainMenu.LanguageType == 1)
            {
                CBOX_ControlFilterSchedulingMode.Items.Clear();
                CBOX_ControlFilterSchedulingMode.Items.Add("0 – 无");
                CBOX_ControlFilterSchedulingMode.Items.Add("1 – 手动/数字输入");
                CBOX_ControlFilterSchedulingMode.Items.Add("2 – 通过时间进行最优整定");
                CBOX_ControlFilterSchedulingMode.Items.Add("3 – 通过内部目标进行最优整定");
                CBOX_ControlFilterSchedulingMode.Items.Add("4 – 根据速度范围");
                CBOX_ControlFilterSchedulingMode.Items.Add("5 – 根据位置范围");
                CBOX_ControlFilterSchedulingMode.Items.Add("6 – 根据稳定的持续时间");
                CBOX_ControlFilterSchedulingMode.Items.Add("7 – 根据上位脉冲");
                CBOX_ControlFilterSchedulingMode.Items.Add("8 – 根据温度范围");
                CBOX_ControlFilterSchedulingMode.Items.Add("9 – 根据速度范围平滑切换");
                CBOX_ControlFilterSchedulingMode.Items.Add("10 – 根据位置范围平滑切换");
                CBOX_ControlFilterSchedulingMode.Items.Add("未知");
            }

            // Completion of the mode upload goes to UploadEndedEventHandler, which then reloads
            // the sub-page shown in the frame.
            m_DataControlsUploader = new DataControlsUploader();
            m_DataControlsUploader.UploadingEndedEvent += UploadEndedEventHandler;
            m_DataControlsUploader.ErrorEvent += ErrorEventHandler;

            // Every sub-page's completion events are forwarded through this panel's public events;
            // errors go through ErrorEventHandler.
            m_Shceduling_ForOptimalSettlingByTime = new Shceduling_ForOptimalSettlingByTime();
            m_Shceduling_ForOptimalSettlingByTime.UploadEndedEvent += SubToolUploadEndedEventHandler;
            m_Shceduling_ForOptimalSettlingByTime.DownloadEndedEvent += SubToolDownloadEndedEventHandler;
            m_Shceduling_ForOptimalSettlingByTime.ErrorEvent += ErrorEventHandler;

            m_Scheduling_ForOptimalSettlingByInTarget = new Scheduling_ForOptimalSettlingByInTarget();
            m_Scheduling_ForOptimalSettlingByInTarget.UploadEndedEvent += SubToolUploadEndedEventHandler;
            m_Scheduling_ForOptimalSettlingByInTarget.DownloadEndedEvent += SubToolDownloadEndedEventHandler;
            m_Scheduling_ForOptimalSettlingByInTarget.ErrorEvent += ErrorEventHandler;

            m_Scheduling_ByVelocityRange = new Scheduling_ByVelocityRange();
            m_Scheduling_ByVelocityRange.UploadEndedEvent += SubToolUploadEndedEventHandler;
            m_Scheduling_ByVelocityRange.DownloadEndedEvent += SubToolDownloadEndedEventHandler;
            m_Scheduling_ByVelocityRange.ErrorEvent += ErrorEventHandler;

            m_Scheduling_ByPositionRange = new Scheduling_ByPositionRange();
            m_Scheduling_ByPositionRange.UploadEndedEvent += SubToolUploadEndedEventHandler;
            m_Scheduling_ByPositionRange.DownloadEndedEvent += SubToolDownloadEndedEventHandler;
            m_Scheduling_ByPositionRange.ErrorEvent += ErrorEventHandler;

            m_Scheduling_ForQuietStanding = new Scheduling_ForQuietStanding();
            m_Scheduling_ForQuietStanding.UploadEndedEvent += SubToolUploadEndedEventHandler;
            m_Scheduling_ForQuietStanding.DownloadEndedEvent += SubToolDownloadEndedEventHandler;
            m_Scheduling_ForQuietStanding.ErrorEvent += ErrorEventHandler;

            m_Scheduling_ByPulseDirectionPulses = new Scheduling_ByPulseDirectionPulses();
            m_Scheduling_ByPulseDirectionPulses.UploadEndedEvent += SubToolUploadEndedEventHandler;
            m_Scheduling_ByPulseDirectionPulses.DownloadEndedEvent += SubToolDownloadEndedEventHandler;
            m_Scheduling_ByPulseDirectionPulses.ErrorEvent += ErrorEventHandler;

            m_Scheduling_ByTemperatureRange = new Scheduling_ByTemperatureRange();
            m_Scheduling_ByTemperatureRange.UploadEndedEvent += SubToolUploadEndedEventHandler;
            m_Scheduling_ByTemperatureRange.DownloadEndedEvent += SubToolDownloadEndedEventHandler;
            m_Scheduling_ByTemperatureRange.ErrorEvent += ErrorEventHandler;

            m_Scheduling_ByVelocityRangeSmooth = new Scheduling_ByVelocityRange();
            m_Scheduling_ByVelocityRangeSmooth.UploadEndedEvent += SubToolUploadEndedEventHandler;
            m_Scheduling_ByVelocityRangeSmooth.DownloadEndedEvent += SubToolDownloadEndedEventHandler;
            m_Scheduling_ByVelocityRangeSmooth.ErrorEvent += ErrorEventHandler;

            m_Scheduling_ByPositionRangeSmooth = new Scheduling_ByPositionRange();
            m_Scheduling_ByPositionRangeSmooth.UploadEndedEvent += SubToolUploadEndedEventHandler;
            m_Scheduling_ByPositionRangeSmooth.DownloadEndedEvent += SubToolDownloadEndedEventHandler;
            m_Scheduling_ByPositionRangeSmooth.ErrorEvent += ErrorEventHandler;
        }

        public void Connect()
        {
            // Uses whichever connection is current in the shared connection list.
            Communication.CommHandler l_CommHandler = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
            if (l_CommHandler == null)
            {
                // With no connection, nothing is built or uploaded, and m_CommandsList stays as it
                // was (null on the first call).
                return;
            }

            // Sub-page command lists must exist before any sub-page is asked to upload, which
            // happens as soon as a mode is selected.
            m_Shceduling_ForOptimalSettlingByTime.InitCommandList();
            m_Scheduling_ForOptimalSettlingByInTarget.InitCommandList();
            m_Scheduling_ByVelocityRange.InitCommandList();
            m_Scheduling_ByPositionRange.InitCommandList();
            m_Scheduling_ForQuietStanding.InitCommandList();
            m_Scheduling_ByPulseDirectionPulses.InitCommandList();
            m_Scheduling_ByVelocityRangeSmooth.InitCommandList();
            m_Scheduling_ByPositionRangeSmooth.InitCommandList();
            // The temperature sub-page is prepared through its own Connect instead of
            // InitCommandList.
            m_Scheduling_ByTemperatureRange.Connect(); 
            // Builds this panel's list before the upload, because StartUploading passes
            // m_CommandsList to the uploader.
            InitCommandList();
            BTN_CancelChanges_Click();
        }

        /// <summary>
        /// Intentionally empty: nothing is released on disconnect.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
        }

        public Boolean IsCanExitPage()
        {
            // Whether the page can be left is decided by the sub-page in the frame, if it
            // implements the page interface.
            CynevexPageBaseInterface l_CynevexPageBaseInterface = FRAME_Main.Content as CynevexPageBaseInterface;
            if (l_CynevexPageBaseInterface == null)
            {
                // Modes 0 and 1 show no sub-page, so leaving is always allowed then.
                return true;
            }

            bool l_ReturnValue = l_CynevexPageBaseInterface.IsCanExitPage();

            return l_ReturnValue;
        }

        public Boolean IsDataChanged()
        {
            // Always reports no unsaved changes, whatever has been edited.
            return false;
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

        /// <summary>
        /// The axis combo stays hidden, so the axis is only set through the Axis property.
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

        public void InitCommandList()
        {
            // Rebuilt from scratch on every call, so repeated Connects do not add duplicate
            // entries.
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();
            
            Services l_Services = new Services();

            // The controller metadata for the mnemonic decides whether ScheduleMode is read as a
            // scalar or as an array.
            ControllerMessagesData l_ScheduleMode = ControllerMessagesDataContainer.Instance.MnemonicToData["ScheduleMode".ToUpper()];
            string l_ScheduleModeMnemonic = "ScheduleMode";
            if (l_ScheduleMode.IsArray == ControllerMessagesData.BoolData.True)
            {
                // When ScheduleMode is an array, only element [2] is bound to the combo.
                l_ScheduleModeMnemonic = "ScheduleMode[2]";
            }
            // Binds the chosen mnemonic to the combo so the uploader and downloader can move its
            // value.
            l_Services.AddToMessagesList(l_ScheduleModeMnemonic, CBOX_ControlFilterSchedulingMode, false, ref m_CommandsList, ref m_CommandStringToControl);
        }

        private void StartUploading()
        {
            // A null or empty axis falls back to command letter "A".
            string l_CommandLetter = Axis;
            if (l_CommandLetter == null || l_CommandLetter == "")
            {
                l_CommandLetter = "A";
            }

            // The uploader runs asynchronously and signals completion through
            // UploadEndedEventHandler.
            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, l_CommandLetter);
        }
        
        private void StartDownloading()
        {
           // Invoke runs on the combo's UI thread and waits for it, so the index is corrected
           // before the values are read for download.
           CBOX_ControlFilterSchedulingMode.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(()=>
           {
                // Index 11 ("Unknown") is not a real mode, so "0 – None" is selected and written
                // instead.
                if (CBOX_ControlFilterSchedulingMode.SelectedIndex == 11)
                {
                    CBOX_ControlFilterSchedulingMode.SelectedIndex = 0;
                }
            }));
            
            // A new downloader is created for each download, and its handlers are attached before
            // it starts.
            DataControlsDownloader l_DataControlsDownloader = new DataControlsDownloader();
            l_DataControlsDownloader.DownloadingEndedEvent += DownloadEndedEventHandler;
            l_DataControlsDownloader.ErrorEvent += ErrorEventHandler;

            string l_CommandLetter = Axis;
            if (l_CommandLetter == null || l_CommandLetter == "")
            {
                l_CommandLetter = "A";
            }

            // When the mode download ends, DownloadEndedEventHandler asks the shown sub-page to
            // download its parameters, so the mode is always written first.
            l_DataControlsDownloader.StartDownloading(m_CommandsList, m_CommandStringToControl, l_CommandLetter);
        }

        private void UploadEndedEventHandler(Object sender, SimpleEvent_EventArgs e)
        {
            // Runs on the UI thread because the combo may only be touched there, even when the
            // uploader raises this event from elsewhere.
            CBOX_ControlFilterSchedulingMode.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // An index of −1 (no matching item) or an index above 10 selects "Unknown" (11);
                // for example, −1 becomes 11.
                if ((CBOX_ControlFilterSchedulingMode.SelectedIndex < 0) || (CBOX_ControlFilterSchedulingMode.SelectedIndex > 10))
                {
                    CBOX_ControlFilterSchedulingMode.SelectedIndex = 11;
                }
            }));

            Object l_FrameContent = null;
            // The frame's content is also read through the dispatcher, and the rest of the handler
            // runs on the calling thread.
            CBOX_ControlFilterSchedulingMode.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                l_FrameContent = FRAME_Main.Content; 
            }));

            // With no sub-page (modes 0, 1 or Unknown), the upload ends here and UploadEndedEvent
            // is not raised.
            if (l_FrameContent == null)
            {
                return;
            }

            SubToolInterface l_SubToolInterface = l_FrameContent as SubToolInterface;
            if (l_SubToolInterface == null)
            {
                return;
            }

            // Makes the shown sub-page reload its values from the controller; its completion is
            // reported through SubToolUploadEndedEventHandler.
            l_SubToolInterface.BTN_CancelChanges_Click();
        }

        /// <summary>
        /// Second step of Apply: the mode has been written, and now the shown sub-page writes its
        /// own parameters.
        /// </summary>
        private void DownloadEndedEventHandler(Object sender, SimpleEvent_EventArgs e)
        {
            Object l_FrameContent = null;
            CBOX_ControlFilterSchedulingMode.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                l_FrameContent = FRAME_Main.Content;
            }));

            if (l_FrameContent == null)
            {
                return;
            }

            SubToolInterface l_SubToolInterface = l_FrameContent as SubToolInterface;
            if (l_SubToolInterface == null)
            {
                return;
            }

            // Completion of the sub-page download is reported through
            // SubToolDownloadEndedEventHandler as DownloadEndedEvent.
            l_SubToolInterface.BTN_ApplyChanges_Click();
        }

        /// <summary>
        /// Forwards the original sender, so listeners can tell which part failed.
        /// </summary>
        private void ErrorEventHandler(Object sender, SimpleEvent_EventArgs e)
        {
            if (ErrorEvent != null)
            {
                ErrorEvent(sender, e);
            }
        }

        public int MoreData { get; set; }

        private void CBOX_ControlFilterSchedulingMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Hidden first, so only modes 0 and 1 show the explanatory text.
            TBOX_GeneralMessage.Visibility = Visibility.Hidden;
            Control l_Sender = sender as Control;
            ////////////////////////////////////////////////// ENGLISH /////////////////////////////////////////////////////////////
            if (SelneNia.MainMenu.LanguageType == 0)
            { 
                // Fires on user selection and also when an upload or StartDownloading sets the
                // index. Each mode from 2 up reloads its sub-page before showing it.
                switch (CBOX_ControlFilterSchedulingMode.SelectedIndex)
                {
                    case 0:
                        TBOX_GeneralMessage.Visibility = Visibility.Visible;
                        TBOX_GeneralMessage.Text = "Control filter scheduling is off. Control set number 1 is always used.";
                        // Navigating to null clears any sub-page left from an earlier mode.
                        FRAME_Main.Navigate(null);
                        break;

                    case 1:
                        TBOX_GeneralMessage.Visibility = Visibility.Visible;
                        TBOX_GeneralMessage.Text = "The active control set can be controlled manually (by writing to ScheduleSet), or it can be controlled using one of the digital inputs by proper setting of DInMode[].";
                        FRAME_Main.Navigate(null);
                        break;

                    case 2:
                        // Reloading the sub-page before navigating means it shows controller
                        // values rather than stale edits.
                        m_Shceduling_ForOptimalSettlingByTime.BTN_CancelChanges_Click();
                        FRAME_Main.Navigate(m_Shceduling_ForOptimalSettlingByTime);
                        break;

                    case 3:
                        m_Scheduling_ForOptimalSettlingByInTarget.BTN_CancelChanges_Click();
                        FRAME_Main.Navigate(m_Scheduling_ForOptimalSettlingByInTarget);
                        break;

                    case 4:
                        m_Scheduling_ByVelocityRange.BTN_CancelChanges_Click();
                        FRAME_Main.Navigate(m_Scheduling_ByVelocityRange);
                        break;

                    case 5:
                        m_Scheduling_ByPositionRange.BTN_CancelChanges_Click();
                        FRAME_Main.Navigate(m_Scheduling_ByPositionRange);
                        break;

                    case 6:
                        m_Scheduling_ForQuietStanding.BTN_CancelChanges_Click();
                        FRAME_Main.Navigate(m_Scheduling_ForQuietStanding);
                        break;

                    case 7:
                        m_Scheduling_ByPulseDirectionPulses.BTN_CancelChanges_Click();
                        FRAME_Main.Navigate(m_Scheduling_ByPulseDirectionPulses);
                        break;

                    case 8:
                        m_Scheduling_ByTemperatureRange.BTN_CancelChanges_Click();
                        FRAME_Main.Navigate(m_Scheduling_ByTemperatureRange);
                        break;

                    case 9:
                        m_Scheduling_ByVelocityRangeSmooth.BTN_CancelChanges_Click();
                        FRAME_Main.Navigate(m_Scheduling_ByVelocityRangeSmooth);
                        break;

                    case 10:
                        m_Scheduling_ByPositionRangeSmooth.BTN_CancelChanges_Click();
                        FRAME_Main.Navigate(m_Scheduling_ByPositionRangeSmooth);
                        break;
                }
            }
            // End of ENGLISH
            ////////////////////////////////////////////////// CHINESE /////////////////////////////////////////////////////////////
            else if (SelneNia.MainMenu.LanguageType == 1)
            {
                // Same mode handling as the English branch; only the message texts differ.
                switch (CBOX_ControlFilterSchedulingMode.SelectedIndex)
                {
                    case 0:
                        TBOX_GeneralMessage.Visibility = Visibility.Visible;
                        TBOX_GeneralMessage.Text = "控制滤波器调试关闭.控制设置数字1总是被使用.";
                        FRAME_Main.Navigate(null);
                        break;

                    case 1:
                        TBOX_GeneralMessage.Visibility = Visibility.Visible;
                        TBOX_GeneralMessage.Text = "激活的控制设置能被手动的控制（通过写入调度设置的参数）或者它能被用于控制其中一个数字输入通过合适的DInMode[]的设置.";
                        FRAME_Main.Navigate(null);
                        break;

                    case 2:
                        m_Shceduling_ForOptimalSettlingByTime.BTN_CancelChanges_Click();
                        FRAME_Main.Navigate(m_Shceduling_ForOptimalSettlingByTime);
                        break;

                    case 3:
                        m_Scheduling_ForOptimalSettlingByInTarget.BTN_CancelChanges_Click();
                        FRAME_Main.Navigate(m_Scheduling_ForOptimalSettlingByInTarget);
                        break;

                    case 4:
                        m_Scheduling_ByVelocityRange.BTN_CancelChanges_Click();
                        FRAME_Main.Navigate(m_Scheduling_ByVelocityRange);
                        break;

                    case 5:
                        m_Scheduling_ByPositionRange.BTN_CancelChanges_Click();
                        FRAME_Main.Navigate(m_Scheduling_ByPositionRange);
                        break;

                    case 6:
                        m_Scheduling_ForQuietStanding.BTN_CancelChanges_Click();
                        FRAME_Main.Navigate(m_Scheduling_ForQuietStanding);
                        break;

                    case 7:
                        m_Scheduling_ByPulseDirectionPulses.BTN_CancelChanges_Click();
                        FRAME_Main.Navigate(m_Scheduling_ByPulseDirectionPulses);
                        break;

                    case 8:
                        m_Scheduling_ByTemperatureRange.BTN_CancelChanges_Click();
                        FRAME_Main.Navigate(m_Scheduling_ByTemperatureRange);
                        break;

                    case 9:
                        m_Scheduling_ByVelocityRangeSmooth.BTN_CancelChanges_Click();
                        FRAME_Main.Navigate(m_Scheduling_ByVelocityRangeSmooth);
                        break;

                    case 10:
                        m_Scheduling_ByPositionRangeSmooth.BTN_CancelChanges_Click();
                        FRAME_Main.Navigate(m_Scheduling_ByPositionRangeSmooth);
                        break;
                }
            }
            // End of CHINESE
            if (l_Sender == null)
            {
                return;
            }
            // Colours the combo to show its value was changed in the UI; this also happens when
            // the change came from an upload.
            l_Sender.Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;
        }

        /// <summary>
        /// The cancel button discards edits by uploading the mode again from the controller.
        /// </summary>
        public void BTN_CancelChanges_Click()
        {
            StartUploading();
        }

        /// <summary>
        /// Apply writes the mode, then the shown sub-page's parameters (see StartDownloading).
        /// </summary>
        public void BTN_ApplyChanges_Click()
        {
            StartDownloading();
        }

        public void BTN_OffLine_Click()
        {
        }

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        /// <summary>
        /// The getter returns the sub-pages' axis; the setter passes the axis on to every sub-page.
        /// </summary>
        public string Axis
        {
            get
            {
                return m_Shceduling_ForOptimalSettlingByTime.Axis;
            }
            set
            {
                m_Shceduling_ForOptimalSettlingByTime.Axis = value;
                m_Scheduling_ForOptimalSettlingByInTarget.Axis = value;
                m_Scheduling_ByVelocityRange.Axis = value;
                m_Scheduling_ByPositionRange.Axis = value;
                m_Scheduling_ForQuietStanding.Axis = value;
                m_Scheduling_ByPulseDirectionPulses.Axis = value;
                m_Scheduling_ByTemperatureRange.Axis = value;
                m_Scheduling_ByVelocityRangeSmooth.Axis = value;
                m_Scheduling_ByPositionRangeSmooth.Axis = value;
            }
        }

        /// <summary>
        /// Relays a sub-page's upload completion to this panel's listeners with the sub-page as
        /// sender.
        /// </summary>
        private void SubToolUploadEndedEventHandler(Object sender, SimpleEvent_EventArgs e)
        {
            if (UploadEndedEvent != null)
            {
                UploadEndedEvent(sender, e);
            }
        }

        /// <summary>
        /// Relays a sub-page's download completion to this panel's listeners with the sub-page as
        /// sender.
        /// </summary>
        private void SubToolDownloadEndedEventHandler(Object sender, SimpleEvent_EventArgs e)
        {
            if (DownloadEndedEvent != null)
            {
                DownloadEndedEvent(sender, e);
            }
        }
    }
}
