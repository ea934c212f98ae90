/*
 * Shows controller state on three LEDs in a WPF control by polling the controller through the
 * shared communicator. A timer tick starts a polling cycle that sends each query in the message
 * list for each axis letter, one at a time. Each reply handler sends the next query, so only one
 * request is outstanding at once. Replies are folded into per-query flags, and the yellow and red
 * LEDs are set once the last axis of a query has answered. A cycle ends by restarting the timer,
 * whose interval comes from a setting; a reset process pauses polling until its end event starts a
 * new cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using System.Timers;
using GeneralServicesForTools;
using static GeneralServicesForTools.CynevexXmlHandler;
using Communication;
using GeneralServices;
using IxveDor;

namespace SelneNia
{
    public partial class InfoLeds : UserControl, CynevexPageCommunicationInterface
    {
        #region private properties
        /// <summary>
        /// Filled in by Register in the constructor and passed as the sender id on each Send.
        /// </summary>
        private ulong			 m_CommunicatorId			 = 0;
        /// <summary>
        /// Query suffixes sent for every axis; their order here is the order within a cycle.
        /// </summary>
        private List<string>	 m_MessagesList				 = null;
        private List<string>	 m_AxisList					 = null;
        /// <summary>
        /// Cursor pair of the polling cycle: the axis index runs through all axes before the
        /// message index moves to the next query.
        /// </summary>
        private int				 m_MessagesListIndex		 = 0;
        private int				 m_AxisListIndex			 = 0;
        /// <summary>
        /// Set while a reset is in progress, so a timer tick that still arrives starts no cycle.
        /// </summary>
        private bool			 m_IndResetProcess			 = false;
        private Timer			 m_Timer					 = null;
        /// <summary>
        /// OR of all axis replies in the current cycle, so one nonzero axis turns the LED on.
        /// </summary>
        private bool			 m_IsMotorOn				 = false;
        private bool			 m_IsConFlt					 = false;
        #endregion private properties

        #region constructor
        public InfoLeds()
        {
            InitializeComponent();

            m_MessagesList = new List<string>();
            m_MessagesList.Add("MotorOn");
            m_MessagesList.Add("ConFlt");

            DalvaTroCommunicator.Instance.InResetProcessEvent += new SimpleEvent( InResetProcessEventHandler );
            DalvaTroCommunicator.Instance.ResetProcessEndedEvent += new SimpleEvent( ResetProcessEndedEventHandler );

            DalvaTroCommunicator.Instance.Register( DalvaTroCommunicatorEvent, ref m_CommunicatorId );

            // The timer's AutoReset is on by default, so DataRequestingTimer stops it first.
            // Elapsed runs on a pool thread, which is why every LED change goes through
            // Dispatcher.Invoke.
            m_Timer = new System.Timers.Timer( );
            m_Timer.Elapsed += new ElapsedEventHandler( DataRequestingTimer );

            // Sets the interval and LED visibility from the setting before the first tick.
            GetIsUpdateInfoLeds();

            m_Timer.Start();
        }
        #endregion constructor

        #region public methods
        public void Connect()
        {
            int			  currentConnIndex = ConnHandlerList.Instance.CurrentConnectionIndex;
            CommHandler	  conn			   = ConnHandlerList.Instance.GetConnection( currentConnIndex );
            if ( conn == null )
            {
                return;
            }

            LED_Green.Dispatcher.Invoke(DispatcherPriority.Normal, new Action( () => { BrushConverter bc = new BrushConverter(); LED_Green.Background = (Brush)bc.ConvertFromString( Properties.Settings.Default.CLR_GreenLedOn ); ; } ) );

            m_AxisList						   = new List<string>( );
            // Axis letters are 'A' plus the index, so three axes give A, B and C.
            byte		aAxisAsciiCode		   = Convert.ToByte( 'A' );
            for ( int axisIndex = 0; axisIndex < ControllerIdentityContainer.Instance.NumberOfAxes; axisIndex++ )
            {
                Char	axisAsciiChar		   = Convert.ToChar( aAxisAsciiCode + axisIndex );
                m_AxisList.Add( axisAsciiChar.ToString( ) );
            }

            m_IsMotorOn							= false;
            m_IsConFlt							= false;
            m_MessagesListIndex					= 0;
            m_AxisListIndex						= 0;

            // When polling is enabled, a cycle starts at once instead of waiting for a tick; the
            // timer is stopped so a tick cannot start a second cycle alongside it.
            bool actionStarted					= GetIsUpdateInfoLeds();
            if ( actionStarted )
            {
                m_Timer.Stop();
                SendMessage();
            }
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            LED_Green.Dispatcher.Invoke(DispatcherPriority.Normal, new Action( () => { BrushConverter bc = new BrushConverter( ); LED_Green.Background = (Brush)bc.ConvertFromString( Properties.Settings.Default.CLR_GreenLedOff ); } ) );
            LED_Yellow.Dispatcher.Invoke(DispatcherPriority.Normal, new Action( () => { BrushConverter bc = new BrushConverter( ); LED_Yellow.Background = (Brush)bc.ConvertFromString( Properties.Settings.Default.CLR_YellowLedOff ); } ) );
            LED_Red.Dispatcher.Invoke(DispatcherPriority.Normal, new Action( () => { BrushConverter bc = new BrushConverter( ); LED_Red.Background = (Brush)bc.ConvertFromString( Properties.Settings.Default.CLR_RedLedOff ); } ) );

            // Only Connect or the end of a reset process starts a cycle again.
            m_Timer.Stop();
        }

        public void InResetProcessEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Stops polling and sets the flag so HandleTimerEvent stays idle during the reset.
            m_Timer.Stop();
            m_IndResetProcess = true;
        }

        public void ResetProcessEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IndResetProcess = false;
            // Starts a fresh cycle right away, because the timer stayed stopped during the reset.
            HandleTimerEvent();
        }
        #endregion public methods

        #region Communicator methods
        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch ( e.TheEventType )
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    MessageReceived( e.MessageSend, e.MessageFromController );
                    break;
                // A request that gets no reply within its timeout is handled as a lost connection.
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    Disconnect();
                    break;
            }
        }
        #endregion Communicator methods

        #region private methods
        /// <summary>
        /// Sends the query at the current cursor. When the axis index has passed the last axis, it
        /// moves to the next query and back to axis A. When all queries are done, it rereads the
        /// setting and restarts the timer. With two axes a cycle sends AMotorOn, BMotorOn, AConFlt
        /// and BConFlt.
        /// </summary>
        private void SendMessage()
        {
            if ( m_AxisList == null )
            {
                return;
            }
            if ( m_MessagesList == null )
            {
                return;
            }

            if ( m_AxisListIndex >= m_AxisList.Count )
            {
                m_MessagesListIndex++;
                if ( m_MessagesListIndex >= m_MessagesList.Count )
                {
                    GetIsUpdateInfoLeds();
                    m_Timer.Start();
                    return;
                }
                m_AxisListIndex = 0;
            }

            int			  currentConnIndex = ConnHandlerList.Instance.CurrentConnectionIndex;
            CommHandler	  conn			   = ConnHandlerList.Instance.GetConnection( currentConnIndex );
            if( conn == null )
            {
                m_Timer.Start();
                return;
            }

            // The text is axis letter plus query plus a carriage return, such as AMotorOn followed
            // by a carriage return, with a 3000 ms reply timeout.
            DalvaTroCommunicator.Instance.Send( m_CommunicatorId, m_AxisList[m_AxisListIndex] + m_MessagesList[m_MessagesListIndex]+"\r", conn, 3.0 * 1000.0 );
        }

        private void MessageReceived(string messageToController, string messageFromController)
        {
            // Trim strips carriage returns and '>' from both ends only, so a reply of 1 followed
            // by a carriage return and '>' becomes 1.
            char[] charsToTrim							 = new char[] {'\r', '>'};
            messageFromController						 = messageFromController.Trim( charsToTrim );

            int messageValue;
            if ( ! int.TryParse( messageFromController, out messageValue ) )
            {
                m_Timer.Start();
                return;
            }

            // The axis index only advances on a reply that parses as an integer; any other reply
            // ends the chain here without sending again and restarts the timer for the next poll.
            m_AxisListIndex++;

            // The query is identified from the text that was sent, not from the cursor.
            if ( messageToController.Contains( "MotorOn" ) )
            {
                m_IsMotorOn								 = m_IsMotorOn || ( messageValue != 0 );
                // The LED changes only after the last axis has answered, so it shows the combined
                // state of all axes.
                if ( m_AxisListIndex >= m_AxisList.Count )
                {
                    SetMotorOnLed();
                }
            }
            else if ( messageToController.Contains( "ConFlt" ) )
            {
                m_IsConFlt								 = m_IsConFlt || ( messageValue != 0 );
                if ( m_AxisListIndex >= m_AxisList.Count )
                {
                    SetConFltLet();
                }
            }

            // Continues the chain; SendMessage handles the step to the next query or the end of
            // the cycle.
            SendMessage();
        }

        private void SetConFltLet()
        {
            if ( m_IsConFlt )
            {
                LED_Red.Dispatcher.Invoke(DispatcherPriority.Normal, new Action( () => { BrushConverter bc = new BrushConverter( ); LED_Red.Background = (Brush)bc.ConvertFromString( Properties.Settings.Default.CLR_RedLedOn ); } ) );
            }
            else
            {
                LED_Red.Dispatcher.Invoke(DispatcherPriority.Normal, new Action( () => { BrushConverter bc = new BrushConverter( ); LED_Red.Background = (Brush)bc.ConvertFromString( Properties.Settings.Default.CLR_RedLedOff ); } ) );
            }
        }

        private void SetMotorOnLed()
        {
            if ( m_IsMotorOn )
            {
                LED_Yellow.Dispatcher.Invoke(DispatcherPriority.Normal, new Action( () => { BrushConverter bc = new BrushConverter( ); LED_Yellow.Background = (Brush)bc.ConvertFromString( Properties.Settings.Default.CLR_YellowLedOn ); } ) );
            }
            else
            {
                LED_Yellow.Dispatcher.Invoke(DispatcherPriority.Normal, new Action( () => { BrushConverter bc = new BrushConverter( ); LED_Yellow.Background = (Brush)bc.ConvertFromString( Properties.Settings.Default.CLR_YellowLedOff ); } ) );
            }
        }

        /// <summary>
        /// Only yellow and red are hidden; the green LED keeps showing the connection state.
        /// </summary>
        private void SetLedsVisibility(Visibility visibility)
        {
            LED_Yellow.Dispatcher.Invoke(DispatcherPriority.Normal, new Action( () => { LED_Yellow.Visibility = visibility; } ) );
            LED_Red.Dispatcher.Invoke(DispatcherPriority.Normal, new Action( () => { LED_Red.Visibility = visibility; } ) );
        }

        private bool GetIsUpdateInfoLeds()
        {
            double updateRate = 0;
            try
            {
                // The rate is read in seconds.
                updateRate = SettingsHandler.Instance.GetDoubleSettingsData( "Info_UpdateInfoLedsRate" );
            }
            catch( CynevexXmlHandler_TagNotFound_Exception )
            {
                updateRate = 0;
            }

            // A missing tag or a zero rate disables polling. For example, a rate of 2.5 gives a
            // 2500 ms interval.
            if ( updateRate == 0 )
            {
                SetLedsVisibility( Visibility.Hidden );
                m_Timer.Interval = 500; //setting a really short length so we won't have to wait for no reason.
            }
            else
            {
                SetLedsVisibility( Visibility.Visible );
                m_Timer.Interval = updateRate * 1000;
            }

            // Callers use the result to decide whether to poll. It is also reread at each cycle
            // end, so a changed rate applies from the next cycle.
            return ( updateRate != 0 );
        }

        private void DataRequestingTimer( object sender, ElapsedEventArgs e )
        {
            // Stopped so no tick arrives while the cycle's requests are in flight; the cycle
            // restarts the timer when it ends.
            m_Timer.Stop();
            HandleTimerEvent();
        }

        private void HandleTimerEvent()
        {
            // Returns without restarting the timer; ResetProcessEndedEventHandler resumes polling.
            if ( m_IndResetProcess )
            {
                return;
            }

            // While polling is disabled, the timer keeps ticking at 500 ms, so turning the setting
            // on takes effect quickly.
            if ( ! GetIsUpdateInfoLeds() )
            {
                m_Timer.Start();
                return;
            }

            int			  currentConnIndex = ConnHandlerList.Instance.CurrentConnectionIndex;
            CommHandler	  conn			   = ConnHandlerList.Instance.GetConnection( currentConnIndex );
            if( conn == null )
            {
                m_Timer.Start();
                return;
            }

            // Flags start false each cycle because replies are only ORed into them.
            m_IsMotorOn                         = false;
            m_IsConFlt							= false;
            m_MessagesListIndex                 = 0;
            m_AxisListIndex                     = 0;

            SendMessage();
        }

        #endregion private methods
    }
}
