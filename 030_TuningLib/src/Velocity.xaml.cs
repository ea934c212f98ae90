/*
 * Hosts the velocity tuning tool as one user control that owns five pages (control parameters,
 * motion, filters, scheduling and a terminal) and shows one at a time in BORDER_Main, as chosen
 * through MoreData. Tool-level calls such as connect, disconnect, exit and change checks, axis
 * change, close, apply, cancel and offline are passed on to the pages, each through its own
 * Dispatcher where the code uses one, and the answers are combined with m_IsCanExitTool. Page
 * events are rewired: a download request from the control page starts the motion page's download,
 * and a finished download on the motion or filters page resumes the control page through Continue.
 * Stop-recording requests and motion-page errors are raised again as this control's own events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Communication;
using GeneralServicesForTools;
using GeneralServices;
using System.Windows.Threading;


namespace TuningLib
{
    /// <summary>
    /// Interaction logic for Velocity.xaml
    /// </summary>
    public partial class Velocity : UserControl, SubToolInterface
    {
        #region Events

        /// <summary>
        /// UploadEndedEvent is raised on cancel, DownloadEndedEvent on apply and offline,
        /// ErrorEvent on a motion-page error, and StopRecordingEvent when the control page asks to
        /// stop recording.
        /// </summary>
        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;
        public event SimpleEvent StopRecordingEvent;
        #endregion



        #region Constructor

        /// <summary>
        /// All pages are created once here and reused; MoreData only swaps which one is shown.
        /// </summary>
        public Velocity()
        {
            InitializeComponent();

            // Is can exit tool
            m_IsCanExitTool = true;

            // Fill CynevexPage
            m_VelocityControl = new VelocityControl();
            m_VelocityControl.DownloadMotionEvent += DownloadMotionEventHandler;
            m_VelocityControl.DownloadDisplayEvent += DownloadDisplayEventHandler;
            m_VelocityControl.StopRecordingEvent += StopRecordingEventHandler;

            m_Velocity_Motion = new Velocity_Motion();
            m_Velocity_Motion.DownloadEndedEvent += DownloadMotionEndedEventHandler;
            // The control page is told that the motion download failed before the error goes out
            // to this control's listeners.
            m_Velocity_Motion.ErrorEvent += (sender, e) => { m_VelocityControl.MotionDownloadFailed(); ErrorEventHandler(sender, e); };

            m_Velocity_Filters = new Velocity_Filters();
            // The filters page shares the motion handler; the cyclic page continues only a run
            // that asked for a download (LoopControlView.Continue).
            m_Velocity_Filters.DownloadEndedEvent += DownloadMotionEndedEventHandler;

            m_Scheduling = new TuneSchedulingLib.Scheduling();

            // Gives the control page the motion page's own combo box object, so both pages read
            // the same command-type selection.
            m_VelocityControl.CBOX_VelocityCommandType = m_Velocity_Motion.CBOX_VelocityCommandType;

            m_TerminalControl = new TerminalControls.TerminalControl();
        }

        #endregion


        #region Action Events Implementation


        /// <summary>
        /// Function overrides GeneralServices.SubToolInterface.Connect method.
        /// </summary>
        public void Connect()
        {
            // With no connection at the current index nothing is connected; the other pages
            // connect when Axis is set instead.
            CommHandler CH = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);

            // Check if we have no connection
            if (CH == null)
            {
                return;
            }

            // Invoke is synchronous, so the terminal has finished connecting when Connect returns.
            m_TerminalControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { m_TerminalControl.Connect(); });
        }


        /// <summary>
        /// Function overrides GeneralServices.SubToolInterface.Disconnect method.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            // All five pages are disconnected with false, whatever isCommunicationError says.
            m_VelocityControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { m_VelocityControl.Disconnect(false); });
            m_Velocity_Motion.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { m_Velocity_Motion.Disconnect(false); });
            m_Velocity_Filters.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { m_Velocity_Filters.Disconnect(false); });
            m_Scheduling.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { m_Scheduling.Disconnect(false); });
            m_TerminalControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { m_TerminalControl.Disconnect(false); });

            // After a disconnect the tool-level flag no longer blocks leaving.
            m_IsCanExitTool = true;
        }

        /// <summary>
        /// Is can exit tool?
        /// </summary>
        public bool IsCanExitPage()
        {
            // Check if can exit tool
            var isCanExitPage = m_IsCanExitTool;
            // The result is true only if the tool flag and all four pages allow leaving; any false
            // wins. The terminal is not asked. Because Invoke blocks, the captured local is final
            // before it is returned.
            m_VelocityControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { isCanExitPage &= m_VelocityControl.IsCanExitPage(); });
            m_Velocity_Motion.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { isCanExitPage &= m_Velocity_Motion.IsCanExitPage(); });
            m_Velocity_Filters.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { isCanExitPage &= m_Velocity_Filters.IsCanExitPage(); });
            m_Scheduling.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { isCanExitPage &= m_Scheduling.IsCanExitPage(); });

            return isCanExitPage;
        }


        /// <summary>
        /// Function overrides GeneralServices.SubToolInterface.IsDataChanged method.
        /// </summary>
        /// <returns>true if data changed, else otherwise.</returns>
        public bool IsDataChanged()
        {
            // Check if can exit tool
            var isCanExitPage = !m_IsCanExitTool;
            // Starts true when m_IsCanExitTool is false, and any page reporting changed data makes
            // it true; the terminal is not asked.
            m_VelocityControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { isCanExitPage |= m_VelocityControl.IsDataChanged(); });
            m_Velocity_Motion.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { isCanExitPage |= m_Velocity_Motion.IsDataChanged(); });
            m_Velocity_Filters.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { isCanExitPage |= m_Velocity_Filters.IsDataChanged(); });
            m_Scheduling.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { isCanExitPage |= m_Scheduling.IsDataChanged(); });
            
            return isCanExitPage;
        }

        /// <summary>
        /// Overrides SubToolInterface.Close()
        /// </summary>
        public void Close()
        {
            // Called directly, without Dispatcher.Invoke, and leaves the terminal page open.
            m_Velocity_Motion.Close();
            m_VelocityControl.Close();
            m_Velocity_Filters.Close();
            m_Scheduling.Close();
        }

        /// <summary>
        /// This function returns true or false if PAGE or TOOK is allowed for connection. Dual PAGES or TOOLS are NOT alowed
        /// </summary>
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


        #region Event Handlers
        /// <summary>
        /// Error Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // If has Error Event, Invoke it.
            if (ErrorEvent != null)
            {
                ErrorEvent(sender, e);
            }
        }

        /// <summary>
        /// First link of the download chain: the motion page's DownloadEndedEvent then reaches
        /// DownloadMotionEndedEventHandler, which resumes the control page.
        /// </summary>
        private void DownloadMotionEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_Velocity_Motion.DownloadData();
        }

        /// <summary>
        /// Display download requests are accepted and ignored.
        /// </summary>
        private void DownloadDisplayEventHandler(object sender, SimpleEvent_EventArgs e)
        {
        }

        private void StopRecordingEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Raised again with this control as sender and fresh arguments; the original sender
            // and arguments are not passed on.
            if(StopRecordingEvent != null)
                StopRecordingEvent(this, new SimpleEvent_EventArgs());
        }

        /// <summary>
        /// Shared by the motion and filters pages, so a finished download on either resumes the
        /// control page.
        /// </summary>
        private void DownloadMotionEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_VelocityControl.Continue();
        }

        private void DownloadDisplayEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_VelocityControl.Continue();
        }

        #endregion

        #region Button Handlers
        /// <summary>
        /// The flag is reset and listeners hear of the upload before any page discards its changes;
        /// the pages then cancel in the order motion, control, filters, scheduling.
        /// </summary>
        public void BTN_CancelChanges_Click()
        {
            {
                m_IsCanExitTool = true;
                if (UploadEndedEvent != null)
                {
                    UploadEndedEvent(this, new SimpleEvent_EventArgs());
                }

                m_Velocity_Motion.BTN_CancelChanges_Click();
                m_VelocityControl.BTN_CancelChanges_Click();
                m_Velocity_Filters.BTN_CancelChanges_Click();
                m_Scheduling.BTN_CancelChanges_Click();
            }
        }
        public void BTN_ApplyChanges_Click()
        {
            {
                // Listeners hear the download ended before the pages apply; the filters page takes
                // no part in offline.
                m_IsCanExitTool = true;
                if (DownloadEndedEvent != null)
                {
                    DownloadEndedEvent(this, new SimpleEvent_EventArgs());
                }

                // Pages apply in the same order as for cancel: motion, control, filters,
                // scheduling.
                m_Velocity_Motion.BTN_ApplyChanges_Click();
                m_VelocityControl.BTN_ApplyChanges_Click();
                m_Velocity_Filters.BTN_ApplyChanges_Click();
                m_Scheduling.BTN_ApplyChanges_Click();
            }
        }
        /// <summary>
        /// Same pattern as apply, for three pages.
        /// </summary>
        public void BTN_OffLine_Click()
        {
            {
                m_IsCanExitTool = true;
                if (DownloadEndedEvent != null)
                {
                    DownloadEndedEvent(this, new SimpleEvent_EventArgs());
                }

                m_Velocity_Motion.BTN_OffLine_Click();
                m_VelocityControl.BTN_OffLine_Click();
                m_Scheduling.BTN_OffLine_Click();
            }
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
                // A null or empty axis is ignored, so the previous axis stays and no page
                // reconnects.
                if (value != null && value != "")
                {
                    m_Axis = value;

                    // Each page gets the axis and then reconnects, so every accepted axis change
                    // reconnects four pages. The terminal is not told of the axis.
                    m_Velocity_Motion.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { m_Velocity_Motion.Axis = value; m_Velocity_Motion.Connect(); });
                    m_VelocityControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { m_VelocityControl.Axis = value; m_VelocityControl.Connect(); });
                    m_Velocity_Filters.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { m_Velocity_Filters.Axis = value; m_Velocity_Filters.Connect(); });
                    m_Scheduling.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { m_Scheduling.Axis = value; m_Scheduling.Connect(); });
                }
            }
        }

        public int MoreData
        {
            get
            {
                return (int)m_TabToShow;
            }
            set
            {
                // The int is cast straight to TuningTabsType; a value with no case leaves the
                // border empty.
                m_TabToShow = (TuningTabsType)value;
                // Removing the shown page first lets the same page instance be added again on a
                // later switch, since a WPF element can sit in only one parent panel at a time.
                BORDER_Main.Children.Clear();
                switch (m_TabToShow)
                {
                    
                    case TuningTabsType.ControlParameters:
                        BORDER_Main.Children.Add(m_VelocityControl);
                        break;
                    case TuningTabsType.Motions:
                        BORDER_Main.Children.Add(m_Velocity_Motion);
                        break;
                    case TuningTabsType.Filters:
                        BORDER_Main.Children.Add(m_Velocity_Filters);
                        break;
                    case TuningTabsType.Scheduling:
                        BORDER_Main.Children.Add(m_Scheduling);
                        break;
                    case TuningTabsType.Terminal:
                        BORDER_Main.Children.Add(m_TerminalControl);
                        break;

                    default:
                        break;
                }

                // Focus moves to the border after each switch, whichever page or none is shown.
                BORDER_Main.Focus();
            }
        }

        /// <summary>
        /// Passes a recording-start notice from the tool host on to the control page only.
        /// </summary>
        public void RecStartGivenEventHandler()
        {
            m_VelocityControl.RecStartGivenEventHandler();
        }

        #endregion

        #region Members

        private TuningTabsType m_TabToShow;
        /// <summary>
        /// Set true at construction, on disconnect and by each button handler; while false it makes
        /// IsCanExitPage false and IsDataChanged true.
        /// </summary>
        private bool m_IsCanExitTool;

        private VelocityControl m_VelocityControl;
        private Velocity_Motion m_Velocity_Motion;
        private Velocity_Filters m_Velocity_Filters;
        private TuneSchedulingLib.Scheduling m_Scheduling;
        private TerminalControls.TerminalControl m_TerminalControl;

        private string m_Axis;

        #endregion

    }
}
