using System.Windows.Controls;
using GeneralServicesForTools;
using GeneralServices;
using System.Windows.Threading;

namespace TuningLib
{
    /// <summary>
    /// Interaction logic for Current.xaml
    /// </summary>
    public partial class Current : UserControl, SubToolInterface
    {
        /// <summary>
        /// The MoreData values of the host's current tabs (TuningTabsType numbers): enhanced = the
        /// loop's control view, basic = its motion view, velocity = its filters view.
        /// </summary>
        public static class SHOW_VALUES
        {
            public const int ENHANCED_CURRENT_VALUES = (int)TuningTabsType.ControlParameters;
            public const int BASIC_CURRENT_VALUES = (int)TuningTabsType.Motions;
            public const int VELOCITY_CURRENT_VALUES = (int)TuningTabsType.Filters;
            public const int TERMINAL = (int)TuningTabsType.Terminal;
        }

        #region Private members

        private TuningTabsType m_TabToShow;
        private bool m_IsCanExitTool;
        private CurrentControl m_CurrentControl;
        private Current_Motion m_Current_Motion;
        private Current_Filters m_Current_Filters;
        private TerminalControls.TerminalControl m_TerminalControl;
        private string m_Axis;

        #endregion

        /// <summary>
        /// class constructor. created all page items
        /// </summary>
        public Current()
        {
            //initiate window components
            InitializeComponent();

            //create a local handle only for IsCanExitPage()
            m_IsCanExitTool = true;

            //create current control handle
            m_CurrentControl = new CurrentControl();
            m_CurrentControl.DownloadMotionEvent += DownloadMotionEventHandler;
            m_CurrentControl.DownloadDisplayEvent += DownloadDisplayEventHandler;

            //create current motion control handle
            m_Current_Motion = new Current_Motion();
            // The motion view and the filters view report a finished download through the same
            // handler, which lets the current view continue.
            m_Current_Motion.DownloadEndedEvent += DownloadMotionEndedEventHandler;
            m_Current_Motion.ErrorEvent += (sender, e) => { m_CurrentControl.MotionDownloadFailed(); ErrorEventHandler(sender, e); };

            //create current filters control handle
            m_Current_Filters = new Current_Filters();
            m_Current_Filters.DownloadEndedEvent += DownloadMotionEndedEventHandler;


            //connect between current and current_motion
            m_CurrentControl.CBOX_CurrentCommandType = m_Current_Motion.CBOX_CurrentCommandType;

            //create the terminal control handle
            m_TerminalControl = new TerminalControls.TerminalControl();
        }

        #region Events

        //events handle
        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;

        #endregion

        #region public Methods

        public void Connect()
        {
            //check if connection exist - otherwise return
            Communication.CommHandler communication_handler = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
            // Without an active connection nothing connects. Only the terminal connects here; the
            // tuning views connect through the Axis setter.
            if (communication_handler == null)
                return;

            m_TerminalControl.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(
                delegate { m_TerminalControl.Connect(); }));


        }

        /// <summary>
        /// Each view's Disconnect is called with false here.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            m_CurrentControl.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(
                delegate { m_CurrentControl.Disconnect(false); }));

            m_Current_Motion.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(
                delegate { m_Current_Motion.Disconnect(false); }));

            m_Current_Filters.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(
               delegate { m_Current_Filters.Disconnect(false); }));

            m_TerminalControl.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(
                delegate { m_TerminalControl.Disconnect(false); }));

            // After a disconnect there are no pending changes left to protect, so leaving the page
            // is allowed again.
            m_IsCanExitTool = true;
        }

        /// <summary>
        /// Exit is allowed only when this page's own flag and every one of the three tuning views
        /// agree, since the results are ANDed together. The terminal is not asked.
        /// Dispatcher.Invoke is synchronous, so the local variable is fully updated by the time it
        /// is returned.
        /// </summary>
        public bool IsCanExitPage()
        {
            bool isCanExitPage = m_IsCanExitTool;
            m_CurrentControl.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(
                delegate { isCanExitPage &= m_CurrentControl.IsCanExitPage(); }));

            m_Current_Motion.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(
                delegate { isCanExitPage &= m_Current_Motion.IsCanExitPage(); }));

            m_Current_Filters.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(
                delegate { isCanExitPage &= m_Current_Filters.IsCanExitPage(); }));

            return isCanExitPage;

        }

        /// <summary>
        /// This is the reverse of IsCanExitPage: a cleared page flag or any view reporting a change
        /// makes the result true. The three views are ORed together, and the terminal is not asked.
        /// </summary>
        public bool IsDataChanged()
        {
            bool isCanExitPage = !m_IsCanExitTool;
            m_CurrentControl.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(
                delegate { isCanExitPage |= m_CurrentControl.IsDataChanged(); }));

            m_Current_Motion.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(
                delegate { isCanExitPage |= m_Current_Motion.IsDataChanged(); }));

            m_Current_Filters.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(
                delegate { isCanExitPage |= m_Current_Filters.IsDataChanged(); }));

            return isCanExitPage;
        }

        public void Close()
        {
            m_Current_Motion.Close();
            m_CurrentControl.Close();
            m_Current_Filters.Close();
        }

        #endregion

        #region SubToolInterface implementation

        /// <summary>
        /// fixed return of true. determines that connect is allowed when tool is selected
        /// </summary>
        /// <returns>fixed return as True</returns>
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
        /// returns if to show the axis combobox in the communication panel on the left side
        /// </summary>
        /// <returns>true to show axis</returns>
        public bool DoShowAxisCombo()
        {
            // The axis combo is hidden because the axis reaches this page through the Axis
            // property instead.
            return false;
        }

        /// <summary>
        /// implementation of the SubToolInterface. AxisChanged
        /// </summary>
        /// <param name="axis"> The changed axis</param>
        public void AxisChanged(string axis)
        {

        }

        /// <summary>
        /// implementation of the SubToolInterface. ViewChanged
        /// </summary>
        /// <param name="newView">The new view to activate</param>
        public void ViewChanged(string newView)
        {

        }

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// event handler when error occurs in any of the subscreens under the tab
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event argument</param>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (ErrorEvent != null)
                ErrorEvent(sender, e);
        }
        /// <summary>
        /// event handler that is called from the current control when the user presses upload motion
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event argument</param>
        private void DownloadMotionEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // A download request from the current view is passed on to the motion view. When that
            // download ends, DownloadMotionEndedEventHandler resumes the current view.
            m_Current_Motion.DownloadData();
        }
        /// <summary>
        /// event handler that is called from the current control when the user presses upload display
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event argument</param>
        private void DownloadDisplayEventHandler(object sender, SimpleEvent_EventArgs e)
        {
        }

        /// <summary>
        /// event handler that is called from the motion and filters controls when the download finishes
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event argument</param>
        private void DownloadMotionEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Continue lets the current view resume its sequence once the motion or filters
            // download has finished, if its run asked for the download.
            m_CurrentControl.Continue();
        }
        /// <summary>
        /// event handler that is called when the download display finish
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event argument</param>
        private void DownloadDisplayEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_CurrentControl.Continue();
        }

        #endregion

        #region General buttons Event Handlers called from cynevex

        /// <summary>
        /// Cancel Change button click event handler (SubToolInterface)
        /// </summary>
        public void BTN_CancelChanges_Click()
        {
            // The page flag is reset and listeners are notified before the views discard their own
            // changes.
            m_IsCanExitTool = true;
            if (UploadEndedEvent != null)
                UploadEndedEvent(this, new SimpleEvent_EventArgs());

            m_Current_Motion.BTN_CancelChanges_Click();
            m_CurrentControl.BTN_CancelChanges_Click();
            m_Current_Filters.BTN_CancelChanges_Click();
        }
        /// <summary>
        /// Apply Change button click event handler (SubToolInterface)
        /// </summary>
        public void BTN_ApplyChanges_Click()
        {
            // The page flag is reset and DownloadEndedEvent is raised before the motion, current
            // and filters views apply their changes.
            m_IsCanExitTool = true;
            if (DownloadEndedEvent != null)
                DownloadEndedEvent(this, new SimpleEvent_EventArgs());

            m_Current_Motion.BTN_ApplyChanges_Click();
            m_CurrentControl.BTN_ApplyChanges_Click();
            m_Current_Filters.BTN_ApplyChanges_Click();
        }
        /// <summary>
        /// Off-line Change button click event handler (SubToolInterface)
        /// </summary>
        public void BTN_OffLine_Click()
        {
            // The off-line action follows the same order as apply: first the flag, then the event,
            // then the views.
            m_IsCanExitTool = true;
            if (DownloadEndedEvent != null)
                DownloadEndedEvent(this, new SimpleEvent_EventArgs());

            m_Current_Motion.BTN_OffLine_Click();
            m_CurrentControl.BTN_OffLine_Click();

        }

        #endregion

        #region Public Properties

        public string Axis
        {
            get { return m_Axis; }
            // A null or empty axis is ignored, so the previous axis stays in place and no view
            // reconnects.
            set
            {
                if ((value != null) && (value != ""))
                {
                    m_Axis = value;

                    //axis has been changed -> set it and reconnect
                    m_CurrentControl.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(
                     delegate
                     {
                         m_CurrentControl.Axis = value;
                         m_CurrentControl.Connect();
                     }));

                    m_Current_Motion.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(
                     delegate
                     {
                         m_Current_Motion.Axis = value;
                         m_Current_Motion.Connect();
                     }));

                    m_Current_Filters.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(
                     delegate
                     {
                         m_Current_Filters.Axis = value;
                         m_Current_Filters.Connect();
                     }));

                }
            }
        }

        /// <summary>
        /// The next tab to be shown from SubToolInterface
        /// </summary>
        public int MoreData
        {
            // The canvas is cleared first because a WPF element can only have one parent.
            // Re-adding a view that is still a child would throw, and clearing keeps exactly one
            // view visible at a time.
            set
            {
                //set the tab to show
                m_TabToShow = (TuningTabsType)value;

                BORDER_Main.Children.Clear();

                //show sub page according to value selection
                switch (m_TabToShow)
                {
                    case TuningTabsType.ControlParameters:
                        BORDER_Main.Children.Add(m_CurrentControl);
                        break;

                    case TuningTabsType.Motions:
                        BORDER_Main.Children.Add(m_Current_Motion);
                        break;

                    case TuningTabsType.Filters:
                        BORDER_Main.Children.Add(m_Current_Filters);
                        break;

                    // Display has no view here, so the canvas stays empty. The same
                    // happens for any value that matches no case, because the int is cast without
                    // checking it.
                    case TuningTabsType.Display:
                        break;

                    case TuningTabsType.Terminal:
                        BORDER_Main.Children.Add(m_TerminalControl);
                        break;
                }
            }
            // This returns the last tab that was set, as the integer value of TuningTabsType.
            get
            {
                return (int)this.m_TabToShow;
            }


        }
        /// <summary>
        /// Next tab on demand
        /// </summary>
        public void RecStartGivenEventHandler()
        {
            m_CurrentControl.RecStartGivenEventHandler();
        }


        #endregion
    }
}
