/*
 * Hosts four tuning sub-views (control parameters, motions, terminal and scheduling) and shows one
 * at a time inside BORDER_Main, as chosen through MoreData. Host lifecycle calls such as connect,
 * disconnect, exit checks, close and the apply, cancel and offline buttons are passed on to the
 * sub-views. Most of these calls run synchronously on each sub-view's own dispatcher. Setting Axis
 * connects the motion, control and scheduling views. The constructor links PositionControl
 * download requests to Position_Motion and to the services object, and links motion completion or
 * failure back to PositionControl. The shared m_IsCanExitTool flag feeds both exit checks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GeneralServicesForTools;
using GeneralServices;
using UIDataControlsInteractionWithController;
using System.Windows.Threading;
using TerminalControls;
using TuneSchedulingLib;


namespace TuningLib
{
    /// <summary>
    /// Interaction logic for Position.xaml
    /// </summary>
    public partial class Position : UserControl , SubToolInterface, CynevexPageCommunicationInterface, CynevexPageBaseInterface
    {

        /// <summary>
        /// Cancel raises UploadEndedEvent, apply and offline raise DownloadEndedEvent, and
        /// ErrorEvent passes on errors from the services object and the motion view.
        /// </summary>
        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;


        TuningTabsType m_TabToShow;

        /// <summary>
        /// Starts true and is set back to true by Disconnect and by each button handler.
        /// IsCanExitPage ANDs it in, and IsDataChanged ORs in its negation.
        /// </summary>
        bool m_IsCanExitTool;
        PositionControl m_PositionControl;
        Position_Motion m_Position_Motion;
        Scheduling m_Scheduling;
        TerminalControl m_TerminalControl;
        /// <summary>
        /// Holds the last non-empty axis given to the Axis setter.
        /// </summary>
        string m_Axis;

        TuningGeneralServices m_TuningGeneralServices;

        /// <summary>
        /// All sub-views are created here and kept for the life of the control, so MoreData only
        /// swaps which one is shown and each view keeps its state.
        /// </summary>
        public Position()
        {
            this.InitializeComponent();

            m_IsCanExitTool = true;
            m_PositionControl = new PositionControl( );
                     m_PositionControl.DownloadMotionEvent += new SimpleEvent(DownloadMotionEventHandler);
                     m_PositionControl.DownloadDisplayEvent += new SimpleEvent(DownloadDisplayEventHandler);
            m_Position_Motion = new Position_Motion( );
            m_Position_Motion.DownloadEndedEvent += new SimpleEvent(DownloadMotionEndedEventHandler);
            // On a motion error the control view is told that its motion download failed before
            // the error is passed on to this control's listeners.
            m_Position_Motion.ErrorEvent += (sender, e) => { m_PositionControl.MotionDownloadFailed(); ErrorEventHandler(sender, e); };
            m_Scheduling = new Scheduling(    );
            // The control view is given the motion view's position command type combo, so both
            // refer to the same object.
            m_PositionControl.CBOX_PositionCommandType = m_Position_Motion.CBOX_PositionCommandType;

            m_TerminalControl = new TerminalControl();


            m_TuningGeneralServices = new TuningGeneralServices();
            m_TuningGeneralServices.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            m_TuningGeneralServices.ServiceEndedEvent +=new IxveDor.DalvaTroCommunicatorEvent(ServiceEndedEvent);

        }

        /// <summary>
        /// Only the terminal is connected here. The other views connect when Axis is set.
        /// </summary>
        public void Connect()
        {
                 Communication.CommHandler comHandler = 
                     Communication.ConnHandlerList.Instance.GetConnection(
                     Communication.ConnHandlerList.Instance.CurrentConnectionIndex);

                 // If there is no connection at the current index, the terminal is left
                 // unconnected.
                 if (comHandler == null)
                 {
                       return;
                 }
            // Dispatcher.Invoke blocks until the terminal's Connect has run on its dispatcher
            // thread.
            m_TerminalControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        m_TerminalControl.Connect()));

        }
        /// <summary>
        /// Every sub-view, including the terminal, gets Disconnect(false), one after another,
        /// before the exit flag is reset.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            m_PositionControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        m_PositionControl.Disconnect(false)));

            m_Position_Motion.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        m_Position_Motion.Disconnect(false)));

            m_Scheduling.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        m_Scheduling.Disconnect(false)));

            m_TerminalControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        m_TerminalControl.Disconnect(false)));


            m_IsCanExitTool = true;

        }


        /// <summary>
        /// The lambdas update the captured local, which works because Invoke runs them before
        /// returning. For example, if the flag is true and Scheduling returns false, the result is
        /// false. The terminal is not consulted.
        /// </summary>
        public bool IsCanExitPage()
        {
            bool isCanExitPage = m_IsCanExitTool;

            m_PositionControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        isCanExitPage &= m_PositionControl.IsCanExitPage()));

            m_Position_Motion.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        isCanExitPage &= m_Position_Motion.IsCanExitPage()));

            m_Scheduling.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        isCanExitPage &= m_Scheduling.IsCanExitPage()));


            return isCanExitPage;
        }

        /// <summary>
        /// The result is true if this control's flag is false or any of the three consulted views
        /// reports changed data. The terminal is not asked.
        /// </summary>
        public bool IsDataChanged()
        {
            bool isCanExitPage = ! m_IsCanExitTool;

            m_PositionControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        isCanExitPage  |=  m_PositionControl.IsDataChanged()));

            m_Position_Motion.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        isCanExitPage |= m_Position_Motion.IsDataChanged()));

            m_Scheduling.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        isCanExitPage |= m_Scheduling.IsDataChanged()));


            return isCanExitPage;

        }

        /// <summary>
        /// Closes the three views that hold tuning data. The terminal is not closed here.
        /// </summary>
        public void Close()
        {
            m_Position_Motion.Close();
            m_PositionControl.Close();
            m_Scheduling.Close();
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
        /// Tells the host not to show its axis combo. The axis reaches this control through the
        /// Axis property instead.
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
            switch(newView )
            { 
                default:
                    break;
            }
        }
        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
       }


        /// <summary>
        /// Re-raises with the original sender, so listeners see which component failed.
        /// </summary>
        void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (this.ErrorEvent != null)
                this.ErrorEvent(sender, e);
        }

        void ServiceEndedEvent(object sender, IxveDor.DalvaTroCommunicatorEventArgs e)
        {

        }


        /// <summary>
        /// The control view asks for a motion download, and the motion view performs it. Its
        /// DownloadEndedEvent then resumes the control view.
        /// </summary>
        void DownloadMotionEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_Position_Motion.DownloadData();
        }

        void DownloadDisplayEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Requests the position reference for the current Axis through the services object.
            m_TuningGeneralServices.GetPosRef(Axis);
        }

        void DownloadMotionEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_PositionControl.Continue();
        }

        void DownloadDisplayEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_PositionControl.Continue();
        }



        #region Buttons Events

        /// <summary>
        /// Listeners are notified before the sub-views undo their changes. The sub-views are then
        /// called in this order: motion, control, scheduling.
        /// </summary>
        public void BTN_CancelChanges_Click()
        {
            m_IsCanExitTool = true;
            if (UploadEndedEvent != null)
                UploadEndedEvent(this, new SimpleEvent_EventArgs());

            m_Position_Motion.BTN_CancelChanges_Click();
            m_PositionControl.BTN_CancelChanges_Click();
            m_Scheduling.BTN_CancelChanges_Click();

        }

        /// <summary>
        /// DownloadEndedEvent is raised before the sub-views apply their changes.
        /// </summary>
        public void BTN_ApplyChanges_Click()
        {
            m_IsCanExitTool = true;

            if ( DownloadEndedEvent  != null )
                DownloadEndedEvent(this, new SimpleEvent_EventArgs());

            m_Position_Motion.BTN_ApplyChanges_Click();
            m_PositionControl.BTN_ApplyChanges_Click();
            m_Scheduling.BTN_ApplyChanges_Click();

        }

        /// <summary>
        /// Raises the same DownloadEndedEvent as apply, then switches each sub-view to offline in
        /// the same order.
        /// </summary>
        public void BTN_OffLine_Click()
        {
            m_IsCanExitTool = true;

            if ( DownloadEndedEvent  != null )
                DownloadEndedEvent(this, new SimpleEvent_EventArgs());

            m_Position_Motion.BTN_OffLine_Click();
            m_PositionControl.BTN_OffLine_Click();
            m_Scheduling.BTN_OffLine_Click();

        }

        #endregion

        #region properties

        public string Axis
        {
            set
            {
                // A null or empty value is ignored, so the previous axis and the views'
                // connections stay as they were.
                if (value == null || value == "")
                    return;

                m_Axis = value;

                // Each view is given the axis before its Connect runs, so it connects for the new
                // axis. The terminal is not given an axis.
                m_Position_Motion.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>{
                    m_Position_Motion.Axis = value;
                    m_Position_Motion.Connect();}
                    ));
                m_PositionControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>{
                    m_PositionControl.Axis = value;
                    m_PositionControl.Connect(); }));
                m_Scheduling.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>{ 
                    m_Scheduling.Axis = value;
                    m_Scheduling.Connect();} ));
            
            }
            get
            {
                return m_Axis;
            }
        }
        /// <summary>
        /// A recording start in the host's graph viewer starts the control view's run.
        /// </summary>
        public void RecStartGivenEventHandler()
        {
            m_PositionControl.RecStartGivenEventHandler();
        }

        /// <summary>
        /// The integer is cast to TuningTabsType. The border is cleared and exactly one view is
        /// added. For example, setting Motions shows m_Position_Motion. A value matching no case
        /// leaves the border empty but is still stored and returned by the getter.
        /// </summary>
        public int MoreData
        {
            set 
            {
                m_TabToShow = (TuningTabsType)value;

                BORDER_Main.Children.Clear();
                switch (m_TabToShow)
                {
                    case TuningTabsType.ControlParameters:
                        BORDER_Main.Children.Add(m_PositionControl);
                        break;

                    case TuningTabsType.Motions:
                        BORDER_Main.Children.Add(m_Position_Motion);
                        break;

                    case TuningTabsType.Terminal:
                        BORDER_Main.Children.Add(m_TerminalControl);
                        break;
                    case TuningTabsType.Scheduling:
                        BORDER_Main.Children.Add(m_Scheduling);
                        break;
                    default:
                        break;
                }
            }
            get
            {
                return (int)m_TabToShow;
            }
        }
        #endregion









    }
}
