/*
 * Polls a controller by sending each listed command, prefixed with Axis, and sending the next only
 * after the previous reply arrives through the communicator event, so one request is in flight at
 * a time. Each reply goes to its mapped TextBox or Led on that control's dispatcher. After the
 * last command a timer waits the configured refresh time and then restarts the list. Start begins
 * a cycle and Stop ends it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using GeneralServicesForTools;
using SelneNia;
using IxveDor;
using System.Timers;
using Communication;
using System.Windows.Media;
using GeneralServices;
using System.Windows.Threading;
using System.Globalization;

namespace StatusesLibrary
{
    public class SimpleStatusHandler 
    {
        /// <summary>
        /// Initial timer interval in milliseconds; StartTimer overwrites it before every start.
        /// </summary>
        private const double REFRESH_FQ = 1000;
        private const double DEFAULT_REFRESH_TIME = 1;
        private const int NUMBER_NOT_VALID = -1;
        private const string MSG_NEW_LINE = "\r\n";
        private const char GET_COMMAND_FOR_CONTROLLER = '>';
        private const char CARRIAGE_RETURN = '\r';
        private const string ERROR_PREFIX = "ERR";
        private const string LIMIT_ERROR_SIGN = "***";
        private const string CULTURE_INFO = "en-US";
        private const string LED_STATUS_OFF = "0";
        private const string LED_STATUS_ON = "1";

        /// <summary>
        /// Prepended to every command; MessageReceived drops one leading character of the echoed
        /// command, so keys match only when this is one character.
        /// </summary>
        public string Axis { get; set; }

        private List<string> m_CommandsList;
        /// <summary>
        /// Looked up with the upper-cased command, so keys must be upper-case to match.
        /// </summary>
        private Dictionary<string, Control> m_CommandStringToControl;
        /// <summary>
        /// Index of the command whose reply is awaited; reset to 0 at each cycle start.
        /// </summary>
        private int m_CommandsIndex;
        private ulong m_CommunicatorId;
        private Timer m_Timer;
        private string m_SearchUpdateRateText;
        /// <summary>
        /// When true, SendNextCommand sends nothing, which ends the reply-driven chain.
        /// </summary>
        private bool m_IsStoped;
        

        /// <summary>
        /// Registers for communicator events at once; the timer is created but not started, so
        /// nothing is sent before Start.
        /// </summary>
        public SimpleStatusHandler(string searchUpdateRateText)
        {
            m_SearchUpdateRateText = searchUpdateRateText;

            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
            m_IsStoped = false;
            m_Timer = new Timer(REFRESH_FQ);
            m_Timer.Elapsed += TimerCallback;
        }

        /// <summary>
        /// Sends only the first command; every later send is triggered by the previous reply, and
        /// an empty list goes straight to the refresh wait.
        /// </summary>
        public void Start(List<string> commandsList, Dictionary<string, Control> commandStringToControl)
        {
            m_CommandsList = commandsList;
            m_CommandStringToControl = commandStringToControl;
            m_IsStoped = false;

            m_CommandsIndex = 0;
            SendNextCommand();
        }

        /// <summary>
        /// A reply already in flight is still shown, but the following SendNextCommand returns at
        /// once.
        /// </summary>
        public void Stop()
        {
            m_IsStoped = true;
            m_Timer.Stop();
        }

        /// <summary>
        /// The timer is stopped first so it fires once per wait; then the list restarts from its
        /// first command.
        /// </summary>
        private void TimerCallback(object source, ElapsedEventArgs e)
        {
            m_Timer.Stop();
            m_CommandsIndex = 0;
            SendNextCommand();
        }

        /// <summary>
        /// Reads the refresh time in seconds from settings and starts the wait; e.g. a setting of
        /// 2.5 gives 2500 ms.
        /// </summary>
        private void StartTimer()
        {
            double refreshTimeSec;
            try
            {
                refreshTimeSec = SettingsHandler.Instance.GetDoubleSettingsData(m_SearchUpdateRateText);
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
                refreshTimeSec = DEFAULT_REFRESH_TIME;
            }

            // Timer rejects a zero interval, so 0 also falls back to the default.
            if (refreshTimeSec == 0)
            {
                refreshTimeSec = DEFAULT_REFRESH_TIME;
            }

            m_Timer.Interval = refreshTimeSec * 1000;
            m_Timer.Start();
        }

        private void SendNextCommand()
        {
            if(m_IsStoped == true)
            {
                return;
            }

            // Past the last command the cycle is complete, so the refresh wait starts instead of a
            // send.
            if(m_CommandsIndex >= m_CommandsList.Count)
            {
                StartTimer();
                return;
            }

            CommHandler commHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            
            // Without a connection nothing is sent and no timer is started, so polling stays idle
            // until Start is called again.
            if(commHandler == null)
            {
                return;
            }

            // The reply arrives later through DalvaTroCommunicatorEvent, which continues the
            // chain.
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, Axis + m_CommandsList[m_CommandsIndex] + "\r", commHandler, 3500);
        }

        /// <summary>
        /// Builds a text from the reply, the looked-up description if any and the command (its axis
        /// already removed by the caller), joined by CR LF. Any exception leaves errorCode at -1 and
        /// errDescription null, so the caller treats the reply as a normal value.
        /// </summary>
        private void GetErrorMessageAndCode(string messageFromController, string messageToController, out int errorCode, out string errDescription)
        {
            errorCode = NUMBER_NOT_VALID;
            errDescription = null;

            try
            {
                errorCode = ControllerErrorInterpreter.Instance.GetErrorCodeFromErrorString(messageFromController);

                try
                {
                    errDescription = ControllerErrorInterpreter.Instance.GetErrorDescriptionByCode(errorCode);
                }
                catch (FormatException)
                {
                    errDescription = null;
                }

                // When no description is found, the reply alone is wrapped in line breaks.
                if (errDescription == null)
                {
                    errDescription = MSG_NEW_LINE + messageFromController + MSG_NEW_LINE;
                }
                else
                {
                    errDescription = messageFromController + MSG_NEW_LINE + errDescription + MSG_NEW_LINE;
                }

                errDescription = errDescription + messageToController;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Routes one reply to its mapped control and then sends the next command; commands without
        /// a mapped control still advance the index.
        /// </summary>
        private void MessageReceived(DalvaTroCommunicatorEventArgs e)
        {
            char[] trimArgs = { GET_COMMAND_FOR_CONTROLLER, CARRIAGE_RETURN };

            //handle the message
            string messageFromController = e.MessageFromController.Trim(trimArgs);
            string messageToController = e.MessageSend.Trim(trimArgs);

            //remove the first charachter since it's the address (TX or T)
            messageToController = messageToController.Substring(1);

            int errorCode = NUMBER_NOT_VALID;
            string errDescription = null;

            if (messageFromController.Contains(ERROR_PREFIX))
            {
                GetErrorMessageAndCode(messageFromController, messageToController, out errorCode, out errDescription);
            }

            TextBox myTextBox = null;
            Led myLed = null;

            if(m_CommandStringToControl.ContainsKey(messageToController.ToUpper()))
            {
                Control theControl = m_CommandStringToControl[messageToController.ToUpper()];

                if(theControl is TextBox)
                {
                    myTextBox = theControl as TextBox;
                }
                else if (theControl is Led)
                {
                    myLed = theControl as Led;
                }
            }

            if(errDescription != null) // it's an error message
            {
                if(myTextBox != null)
                {
                    //we want to display "***" for certain errors only !
                    if((errorCode == 7) || (errorCode == 13) || (errorCode == 14) || (errorCode == 20) || (errorCode == 24) || (errorCode == 25)) 
                    {
                        // Other error codes leave the text box unchanged. Dispatcher.Invoke blocks
                        // until the UI thread has updated the control, so the next command is sent
                        // only afterwards.
                        myTextBox.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                        {
                            myTextBox.Text = LIMIT_ERROR_SIGN;

                            BrushConverter b = new BrushConverter();
                            // The red comes from a colour string in the controls' settings,
                            // converted by BrushConverter.
                            myTextBox.Foreground = (Brush)b.ConvertFromString(SelneNia.Properties.Settings.Default.CLR_RedLedOn);
                        });
                    }
                }
                else if (myLed != null)
                {
                    // An LED turns red for any error code.
                    myLed.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate 
                    { 
                        myLed.LedColor = Brushes.Red;
                        myLed.InvalidateVisual();
                    });
                }
                
                // Error replies advance the index too, so a failing command does not stall the
                // cycle.
                m_CommandsIndex++;
                SendNextCommand();

                return;
            }

            if(myTextBox != null)
            {
                myTextBox.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate 
                {
                    int result;

                    // A reply that is not an integer, such as 12.5, displays as 0.
                    int.TryParse(messageFromController, out result);

                    CultureInfo cultureInfo = new CultureInfo(CULTURE_INFO);
                    myTextBox.Text = result.ToString(cultureInfo);
                    // Dark blue replaces any red left by an earlier limit error.
                    myTextBox.Foreground = Brushes.DarkBlue;
                });
            }
            else if (myLed != null)
            {
                myLed.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate 
                { 
                    // Replies other than 0 or 1 keep the current colour.
                    if(messageFromController == LED_STATUS_OFF)
                    {
                        myLed.LedColor = Brushes.White;
                    }
                    else if(messageFromController == LED_STATUS_ON)
                    {
                        myLed.LedColor = Brushes.Green;
                    }

                    myLed.InvalidateVisual();
                });

            }

            m_CommandsIndex++;
            SendNextCommand();
        }

        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                // A timeout advances the index as an error reply does, so polling goes on.
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    MessageReceived(e);
                    break;

                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    m_CommandsIndex++;
                    SendNextCommand();
                    break;

                default:
                    break;
            }

        }

    }
}
