/*
 * Polls a controller over the current connection in repeating cycles and shows its replies in WPF
 * text boxes and LEDs. A cycle sends the command list one entry at a time, and each reply or
 * timeout calls StateMachineHandler to send the next. After the last reply the cycle moves through
 * optional phases for digital I/O, the error log, spark LEDs, status-register LEDs and general
 * LEDs. Each phase is started by one pass of the state machine and ended when its helper's
 * completion or error event calls the state machine again. The cycle rests in TimerWait until a
 * System.Timers.Timer restarts it after the configured period. Replies, ticks and helper events
 * can arrive off the UI thread, so every control update goes through the control's Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SelneNia;
using GeneralServices;
using System.Windows.Media;
using System.Timers;
using GeneralServicesForTools;
using StatusesLibrary.Messages;
using Communication;

namespace StatusesLibrary
{
    /// <summary>
    /// The caller starts polling with Connect and stops it with Disconnect or Close. Pause and
    /// Resume hold and restart the cycle without giving up the communicator registration.
    /// </summary>
    public class StatusHandler : CynevexPageCommunicationInterface
    {
        #region Private Data
        /// <summary>
        /// Static, so every StatusHandler instance shares this one lock. Only Connect takes it,
        /// which serializes Connect calls across all instances.
        /// </summary>
        private static object locker = new object();

        /// <summary>
        /// Current phase of the poll cycle. StateMachineHandler reads it on entry to finish the
        /// phase that just ended, may change it, then starts the action of the phase it now holds.
        /// </summary>
        private StatusHandlerStates m_State = StatusHandlerStates.None;
        /// <summary>
        /// Set when a period of 0 ends polling, so the None state keeps the values already read on
        /// screen instead of blanking them. Nothing here sets it back to false.
        /// </summary>
        private bool m_DontClearOnNone = false;

        /// <summary>
        /// Mnemonics sent in order. This is the caller's own list object, so the insertions made in
        /// UpdateCommandList change the caller's list too.
        /// </summary>
        private List<string> m_CommandsList;
        /// <summary>
        /// Maps a mnemonic to the TextBox or Led that shows its reply. MessageReceived looks keys
        /// up by the sent command with the axis letter removed and no case change, so keys must
        /// match the list's text exactly.
        /// </summary>
        private Dictionary<string, Control> m_CommandStringToTextBox;
        /// <summary>
        /// LEDs refreshed by the digital I/O phase; when null that phase is skipped. After each
        /// digital I/O pass it is replaced by the helper's LedsList.
        /// </summary>
        private List<Led> m_LedsList;
        private TextBox TBOX_ErrorLog;
        /// <summary>
        /// Index in m_CommandsList of the command awaiting a reply. Start resets it to 0, and each
        /// handled reply increments it before the next send.
        /// </summary>
        private int m_CommandIndex;
        /// <summary>
        /// True until Connect succeeds and again after Disconnect or Close. While true, replies
        /// stop the cycle, timer ticks only idle at 1 s, and Close returns at once.
        /// </summary>
        private bool m_IsDisconnected;
        /// <summary>
        /// Registration handle that Register fills in through its ref argument. 0 means
        /// unregistered, which AxisSelectionChangedEvent tests before registering again.
        /// </summary>
        private ulong m_CommunicatorId = 0;
        /// <summary>
        /// Settings key whose double value is the update period in seconds. 0 means no periodic
        /// polling.
        /// </summary>
        private string m_SearchUpdateRateText;
        /// <summary>
        /// Its Elapsed event runs on a thread-pool thread, so any control change made from
        /// TimerCallback onward has to be marshalled to the UI thread.
        /// </summary>
        private Timer m_Timer;
        /// <summary>
        /// True for the first cycle after construction or Connect. Any timer tick clears it, which
        /// is how the do-once option knows its single read has finished.
        /// </summary>
        private bool m_IsFirstCommunication;
        private SparkLedsHandler m_SparkLedsHandler;

        private StatusHandler_DigitalIO m_DigitalIOHandler;
        /// <summary>
        /// When the period is 0, this allows one full cycle instead of stopping after the first
        /// reply.
        /// </summary>
        private bool m_DoUpdateOnceIfUpdatePeriod0;

        /// <summary>
        /// General LED descriptors passed to the general LED helper in the GeneralLeds phase; null
        /// skips that phase.
        /// </summary>
        List<GeneralLedsData> m_GeneralLeds;
        /// <summary>
        /// Status-register LED descriptors passed to their helper in the StatRegLeds phase; null
        /// skips that phase.
        /// </summary>
        List<GeneralLedsData> m_StatRegLeds;
        GeneralLedsHandler m_GeneralLedsHandler;
        /// <summary>
        /// Raises the same completion and error events as the general helper and is wired to the
        /// same handlers, so m_State is what tells the two phases apart.
        /// </summary>
        StatRegLedsHandler m_StatRegLedsHandler;

        /// <summary>
        /// Passed unchanged to every message formatter through MessageHandlerFunInputs.
        /// </summary>
        private int m_AutoGModeType = 0;

        #endregion Private Data
        #region Public Events

        /// <summary>
        /// Raised after every handled reply that is not an error, with the trimmed reply text as
        /// its message.
        /// </summary>
        public event SimpleEvent StatusUpdatedEvent;

        #endregion Public Events

        /// <summary>
        /// These service values are filled from replies by GetServiceDataFromReceivedMessage, and
        /// all of them reach the message formatters through MessageHandlerFunInputs.
        /// </summary>
        public double PeakCL { get; set; }
        public double MinVBus { get; set; }
        public double EncRes { get; set; }
        public double PolePrs { get; set; }
        public double Time { get; set; }
        public double AutoGMinLen { get; set; }
        public double MaxPwrTemp { get; set; }
        public double MaxVBusAbs { get; set; }
        public double OperationMode { get; set; }
        /// <summary>
        /// Filled from an AUTOGSTATUS[41] reply, which UpdateCommandList puts at the front of the
        /// list when AUTOGSTATUS[15] or AUTOGON is listed.
        /// </summary>
        public double AutoGStatus_41 { get; set; }
        /// <summary>
        /// The parsed double is cast to int, so a reply of 2.7 stores 2.
        /// </summary>
        public Int32 MotorType { get; set; }

        /// <summary>
        /// Axis letter put in front of each command; null or empty means "A". Replies strip one
        /// leading character from the echoed command, so the axis must be one character for control
        /// lookups to match.
        /// </summary>
        public string Axis { get; set; }

        /// <summary>
        /// Wires up all the helpers but does not poll; polling begins at Connect. Every key of
        /// commandStringToTextBox also gets a tooltip that names its command.
        /// </summary>
        public StatusHandler(List<string> commandsList,
                             Dictionary<string, Control> commandStringToTextBox,
                             List<Led> ledsList,
                             TextBox errorLog,
                             string searchUpdateRateText,
                             List<GeneralLedsData> statRegLeds = null,
                             List<GeneralLedsData> generalLeds = null,
                             SparkLedsHandler sparkLedsHandler = null,
                             Boolean doUpdateOnceIfUpdatePeriod0 = false,
                             int autoGModeType = 0) //1= HFI
        {

            // Communicator reset notifications move the cycle into Pause and then restart it.
            // These subscriptions are made here, before Connect.
            IxveDor.DalvaTroCommunicator.Instance.InResetProcessEvent += new SimpleEvent(InResetProcessEventHandler);
            IxveDor.DalvaTroCommunicator.Instance.ResetProcessEndedEvent += new SimpleEvent(ResetProcessEndedEventHandler);

            m_AutoGModeType = autoGModeType;
            // The handler starts disconnected, so replies stop the cycle and timer ticks only idle
            // until Connect.
            m_IsDisconnected = true;
            m_DoUpdateOnceIfUpdatePeriod0 = doUpdateOnceIfUpdatePeriod0;
            m_LedsList = ledsList;
            TBOX_ErrorLog = errorLog;
            m_SearchUpdateRateText = searchUpdateRateText;
            m_SparkLedsHandler = sparkLedsHandler;
            m_StatRegLeds = statRegLeds;
            m_GeneralLeds = generalLeds;
            if (m_SparkLedsHandler != null)
            {
                // A spark completion and a spark error both re-enter the state machine, which then
                // ends the cycle in TimerWait.
                m_SparkLedsHandler.SparkLedsUpdatedEvent += new SimpleEvent(SparkLedsUpdatedEventHndler);
                m_SparkLedsHandler.SparkErrorEvent += new SimpleEvent(SparkErrorEventHndler);

            }


            // The tooltip loop below reads only the dictionary keys. Commands that
            // UpdateCommandList inserts into the list therefore get no tooltip unless they also
            // have a control.
            UpdateCommandList(commandsList, commandStringToTextBox);
            // UpdateCommandList leaves the index alone, so it is set here.
            m_CommandIndex = 0;

            m_IsFirstCommunication = true;

            m_DigitalIOHandler = new StatusHandler_DigitalIO();
            // On completion the helper's LED list is taken back before the state machine advances.
            m_DigitalIOHandler.DigitalIOHandleEndedEvent += new SimpleEvent(DigitalIOHandleEndedEventHndler);
            m_DigitalIOHandler.ErrorEvent += new SimpleEvent(DigitalIOHandleErrorEventHndler);

            m_GeneralLedsHandler = new GeneralLedsHandler();
            m_GeneralLedsHandler.GeneralLedsHandleEndedEvent += new SimpleEvent(GeneralLedsHandleEndedEventHndler);
            m_GeneralLedsHandler.ErrorEvent += new SimpleEvent(GeneralLedsHandleErrorEventHndler);

            m_StatRegLedsHandler = new StatRegLedsHandler();
            // The status-register helper uses the same two handlers as the general LED helper.
            m_StatRegLedsHandler.GeneralLedsHandleEndedEvent += new SimpleEvent(GeneralLedsHandleEndedEventHndler);
            m_StatRegLedsHandler.ErrorEvent += new SimpleEvent(GeneralLedsHandleErrorEventHndler);


            // Axis is still null here because properties are set after the constructor; it is
            // handed on again before each I/O request.
            m_DigitalIOHandler.Axis = Axis;
            // The helper works on the same LED list object that Clear whitens.
            m_DigitalIOHandler.LedsList = m_LedsList;

            // Given a 1 s interval but not started here. The TimerWait phase, Pause and the reset
            // handlers start it.
            m_Timer = new Timer(1000);
            m_Timer.Elapsed += TimerCallback;

            // Example: key VBUS on a box whose tooltip is "Bus voltage" gives "VBUS; Bus voltage".
            // A tooltip that already contains VBUS in upper case is left alone. The cast below
            // expects any existing tooltip to be a string.
            foreach (string strCmd in commandStringToTextBox.Keys)
            {
                Control textBoxOrLed = commandStringToTextBox[strCmd];
                if (textBoxOrLed.ToolTip == null)
                {
                    textBoxOrLed.ToolTip = strCmd;
                }
                else if (!((string)textBoxOrLed.ToolTip).ToUpper().Contains(strCmd))
                {
                    textBoxOrLed.ToolTip = strCmd + "; " + textBoxOrLed.ToolTip;
                }
            }

            // Touches only OperationMode, so its place in the constructor does not matter to the
            // other fields.
            AddReadingOfOperationMode();

        }

        /// <summary>
        /// If the message container has an OPERATIONMODE mnemonic, the property keeps its default
        /// of 0. If the container or its list is null or lacks it, OperationMode becomes -1, and
        /// the formatters see that value until an OPERATIONMODE reply replaces it.
        /// </summary>
        private void AddReadingOfOperationMode()
        {
            if ((ControllerMessagesDataContainer.Instance != null) &&
                (ControllerMessagesDataContainer.Instance.AllMessagesMnemonic != null) &&
                (ControllerMessagesDataContainer.Instance.AllMessagesMnemonic.Contains("OperationMode".ToUpper())))
                return;

            OperationMode = -1; //mark no nessage received yet
        }

        #region Public Functions
        /// <summary>
        /// Does nothing when there is no current connection or when already connected, so repeated
        /// calls start only one cycle. Otherwise it registers for replies and enters Start, which
        /// sends the first command; replies drive the rest of the cycle.
        /// </summary>
        public void Connect()
        {
            lock (locker)
            {
                Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "Connect", "");

                int currConnId = ConnHandlerList.Instance.CurrentConnectionIndex;
                var conn = ConnHandlerList.Instance.GetConnection(currConnId);

                if (conn == null)
                {
                    return;
                }

                if (!m_IsDisconnected)
                {
                    return;
                }

                // Cleared before registering because DalvaTroCommunicatorEvent stops the cycle on
                // any reply that arrives while the flag is still true.
                m_IsDisconnected = false;

                //register to get the answers of the messages
                IxveDor.DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);

                // Makes a Connect after Disconnect count as a first cycle again for the do-once
                // option.
                m_IsFirstCommunication = true;

                Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "Connect()", "Start sending");
                m_State = StatusHandlerStates.Start;
                StateMachineHandler();
            }
        }

        /// <summary>
        /// Gives up the reply registration and blanks all displays. m_State is set to TimerWait
        /// without running the state machine, and the timer is not stopped, so a pending tick finds
        /// TimerWait while disconnected and keeps idling at 1 s until Connect.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "Disconnect", "");

            //UnRegister from getting the controller answers
            IxveDor.DalvaTroCommunicator.Instance.UnRegister(m_CommunicatorId);
            // 0 marks the handler as unregistered.
            m_CommunicatorId = 0;

            m_IsDisconnected = true;
            m_State = StatusHandlerStates.TimerWait;
            Clear();
        }

        /// <summary>
        /// Besides what Disconnect does, Close stops the timer. It leaves m_State as it was; a
        /// later Connect enters Start anyway.
        /// </summary>
        public void Close()
        {
            // Close does nothing after Disconnect or when the handler never connected. Like
            // Disconnect it gives up the communicator registration, which Connect makes again.
            if (m_IsDisconnected)
            {
                return;
            }

            Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "Close", "");
            IxveDor.DalvaTroCommunicator.Instance.UnRegister(m_CommunicatorId);
            m_CommunicatorId = 0;
            m_IsDisconnected = true;

            if (m_Timer != null)
            {
                m_Timer.Stop();
            }

            Clear();
        }

        #endregion Public Functions


        #region Private Functions





        #region State Machine

        /// <summary>
        /// Runs two passes over m_State. The first switch closes the phase that just finished and
        /// may pick the next state; the second starts that state's action, and the action's reply
        /// or completion event calls this method again. Example with three commands: the replies to
        /// indexes 0 and 1 keep CommandList and send indexes 1 and 2. The reply to index 2 moves on
        /// to DigitalIO, ErrorLog, Spark, a LED phase or TimerWait.
        /// </summary>
        private void StateMachineHandler()
        {
            //Check if any thing to do

            try
            {
                Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "StateMachineHandler()", "Start m_State=" + m_State.ToString());

                switch (m_State)
                {
                    // Polling has stopped. Displays are blanked unless m_DontClearOnNone is set,
                    // and no timer is started, so nothing restarts the cycle on its own.
                    case StatusHandlerStates.None:
                        {
                            if (!m_DontClearOnNone)
                            {
                                Clear();
                            }
                            break;
                        }
                    case StatusHandlerStates.Start:
                        {
                            // Stops the timer so a tick cannot restart the cycle while commands
                            // are in flight. The return skips the second switch, which would
                            // otherwise increment the index and skip command 0.
                            m_Timer.Stop();
                            m_State = StatusHandlerStates.CommandList;
                            m_CommandIndex = 0;
                            SendCurrentMessage();
                            return;
                        }
                    // StateMachine_CommandList may leave the state at CommandList or move it on to
                    // another phase.
                    case StatusHandlerStates.CommandList:
                        {
                            StateMachine_CommandList();
                            break;
                        }
                    // Reached again after the error log read finishes or fails. With a spark
                    // helper the cycle goes to Spark and skips both LED phases; without one,
                    // SetLedsState picks the next LED phase.
                    case StatusHandlerStates.ErrorLog:
                        {
                            if (m_SparkLedsHandler == null)
                            {
                                SetLedsState();
                            }
                            else
                            {
                                m_State = StatusHandlerStates.Spark;
                            }
                            break;
                        }
                    case StatusHandlerStates.DigitalIO:
                        {
                            StateMachine_DigitalIO();
                            break;
                        }
                    // Reached after the status-register helper ends. SetLedsState finds m_State
                    // equal to StatRegLeds and so moves on to GeneralLeds or TimerWait.
                    case StatusHandlerStates.StatRegLeds:
                        {
                            SetLedsState();
                            break;
                        }
                    // The general LED pass and the spark pass are each the last phase of a cycle.
                    case StatusHandlerStates.GeneralLeds:
                        {
                            m_State = StatusHandlerStates.TimerWait;
                            break;
                        }
                    case StatusHandlerStates.Spark:
                        {
                            m_State = StatusHandlerStates.TimerWait;
                            break;
                        }
                    case StatusHandlerStates.TimerWait:
                        break;
                }

                Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "StateMachineHandler()", "End m_State=" + m_State.ToString());


                // Second pass: start the action for the state chosen above.
                switch (m_State)
                {
                    case StatusHandlerStates.None:
                        {
                            if (!m_DontClearOnNone)
                            {
                                Clear();
                            }
                            break;
                        }
                    // Still in CommandList means more commands remain, so the next one is sent.
                    case StatusHandlerStates.CommandList:
                        {
                            m_CommandIndex++;
                            SendCurrentMessage();
                            break;
                        }
                    case StatusHandlerStates.ErrorLog:
                        {
                            // Its completion or error event comes back with m_State still
                            // ErrorLog.
                            GetErrorLog();
                            break;
                        }
                    case StatusHandlerStates.DigitalIO:
                        {
                            m_DigitalIOHandler.Axis = Axis;
                            m_DigitalIOHandler.SendRequestForDigitalIOs();
                            break;
                        }
                    case StatusHandlerStates.StatRegLeds:
                        {
                            m_StatRegLedsHandler.Start(m_StatRegLeds);
                            break;
                        }
                    case StatusHandlerStates.GeneralLeds:
                        {
                            m_GeneralLedsHandler.Start(m_GeneralLeds);
                            break;
                        }
                    case StatusHandlerStates.Spark:
                        {
                            m_SparkLedsHandler.Start();
                            break;
                        }
                    // When disconnected, tick every second without polling. When connected, wait
                    // the configured period, after which TimerCallback restarts from Start.
                    case StatusHandlerStates.TimerWait:
                        {
                            if (m_IsDisconnected)
                            {
                                m_Timer.Interval = 1000;
                                m_Timer.Start();
                            }
                            else
                            {
                                StartTimer();
                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // m_State keeps whatever value it had when the exception was thrown. Nothing
                // further is started from here.
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(44),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(180) +
                    "\r\nState: " + m_State.ToString() + "\r\n" +
                    ex.Message + "\r\n" + MessBoxShowData.Instance.GetDataDescriptionByCode(23),
                    EDialogTheme.INFO, "", "");
            }
        }

        /// <summary>
        /// After each reply in the CommandList phase, decides whether to keep sending, stop polling
        /// or leave the list. Leaving m_State at CommandList lets the second pass send the next
        /// command.
        /// </summary>
        void StateMachine_CommandList()
        {
            if (m_IsDisconnected)
            {
                // The second pass then starts the 1 s idle tick because the handler is
                // disconnected.
                Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "StateMachine_CommandList()", "Not connected");
                m_State = StatusHandlerStates.TimerWait;
                return;
            }


            //Check if there is a list of commands to send
            if (((m_CommandsList.Count <= m_CommandIndex) && (m_LedsList == null) && (m_SparkLedsHandler == null)))
            {
                Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "StateMachine_CommandList()", "End of list and no leds list to send");
                m_State = StatusHandlerStates.TimerWait;
                return;
            }


            // The period is read again on every reply, so a change takes effect within the current
            // cycle. A failed read leaves 0, which is treated as no periodic update.
            double updatePeriod = 0;
            try
            {
                updatePeriod = SettingsHandler.Instance.GetDoubleSettingsData(m_SearchUpdateRateText);
            }
            catch { }

            // A period of 0 without the do-once option stops polling at the first reply and blanks
            // the displays.
            if ((updatePeriod == 0) && (!m_DoUpdateOnceIfUpdatePeriod0)) //don't update if no period_ask only once
            {
                Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "StateMachine_CommandList()", "Period is 0 and we don't need to read once");
                m_State = StatusHandlerStates.None;
                return;
            }

            // Period 0 with the do-once option: the first cycle runs in full, TimerWait waits 1 s
            // because StartTimer turns 0 into 1, and the tick clears m_IsFirstCommunication and
            // restarts the cycle. The first reply of that second cycle lands here, and polling
            // stops with the values kept on screen.
            if ((updatePeriod == 0) && (m_DoUpdateOnceIfUpdatePeriod0) && (!m_IsFirstCommunication))
            {
                m_DontClearOnNone = true;
                Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "StateMachine_CommandList()", "Period is 0 and we need to read once, but this is not the first time we're in");
                m_State = StatusHandlerStates.None;
                return;
            }

            // Compares with Count - 1 because m_CommandIndex still points at the command just
            // answered. Example: with Count 3, index 2 means the last reply is in, while index 0
            // or 1 keeps CommandList. Digital I/O comes first when there are LEDs, then the error
            // log if there is a box for it, then spark or the LED phases.
            if (m_CommandIndex >= m_CommandsList.Count - 1)
            {
                Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "StateMachine_CommandList()", "End of list, send request for leds and get the error log");
                if (m_LedsList != null)
                {
                    m_State = StatusHandlerStates.DigitalIO;
                }
                else if (TBOX_ErrorLog == null)
                {
                    SetStateIfErrorNull();
                }
                else
                {
                    m_State = StatusHandlerStates.ErrorLog;
                }
            }
        }

        /// <summary>
        /// Runs when the digital I/O helper has finished or failed. The next phase is the error log
        /// if there is a box for it, otherwise spark or the LED phases.
        /// </summary>
        void StateMachine_DigitalIO()
        {
            if (TBOX_ErrorLog == null)
            {
                SetStateIfErrorNull();
            }
            else
            {
                m_State = StatusHandlerStates.ErrorLog;
            }
        }


        /// <summary>
        /// Sends the whole command list through a SendStatusMessageList instead of one reply at a
        /// time. Its error event re-enters the state machine, its status event is passed on as
        /// StatusUpdatedEvent, and its end event picks the next phase.
        /// </summary>
        private void StartSendingMessageCommand()
        {
            m_State = StatusHandlerStates.CommandList;
            m_CommandIndex = 0;

            SendStatusMessageList sendStatusMessageList = new SendStatusMessageList();
            sendStatusMessageList.ErrorEvent += new SimpleEvent(MessageListSender_ErrorEventHandler);
            sendStatusMessageList.StatusUpdatedEvent += new SimpleEvent(MessageListSender_StatusUpdatedEventHandler);
            sendStatusMessageList.UploadEndedEvent += new SimpleEvent(MessageListSender_UploadEndedEventHandler);

            //get the current axis
            string currentAxis = "A";
            if (Axis == null || Axis == "")
            {
                currentAxis = "A";
            }
            else
            {
                currentAxis = Axis;
            }
            sendStatusMessageList.Start(m_CommandsList, m_CommandStringToTextBox, currentAxis);
        }

        /// <summary>
        /// With m_State at CommandList, this runs StateMachine_CommandList at the current index.
        /// </summary>
        void MessageListSender_ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            StateMachineHandler();
        }

        void MessageListSender_StatusUpdatedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (StatusUpdatedEvent != null)
                StatusUpdatedEvent(this, e);
        }

        /// <summary>
        /// Mirrors the end-of-list branch of StateMachine_CommandList. Here, though, a period of 0
        /// stops polling whether or not this is the first cycle, and values stay on screen only
        /// with the do-once option.
        /// </summary>
        void MessageListSender_UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            //Check if there is a list of commands to send
            if ((m_LedsList == null) && (m_SparkLedsHandler == null))
            {
                Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "StateMachine_CommandList()", "End of list and no leds list to send");
                m_State = StatusHandlerStates.TimerWait;
                StateMachineHandler();
                return;
            }

            double updatePeriod = SettingsHandler.Instance.GetDoubleSettingsData(m_SearchUpdateRateText);

            if (updatePeriod == 0)
            {
                if (m_DoUpdateOnceIfUpdatePeriod0)
                {
                    m_DontClearOnNone = true;
                }

                Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "StateMachine_CommandList()", "Period is 0 and we need to read once, but this is not the first time we're in");
                m_State = StatusHandlerStates.None;
                StateMachineHandler();
                return;
            }

            Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "StateMachine_CommandList()", "End of list, send request for leds and get the error log");
            if (m_LedsList != null)
            {
                m_State = StatusHandlerStates.DigitalIO;
            }
            else if (TBOX_ErrorLog == null)
            {
                SetStateIfErrorNull();
                return;
            }
            else
            {
                m_State = StatusHandlerStates.ErrorLog;
            }
            StateMachineHandler();
        }

        /// <summary>
        /// Steps through the optional LED phases in order: status-register LEDs, then general LEDs,
        /// then TimerWait. Comparing with the current state is what moves past a phase that just
        /// ended. Example: from StatRegLeds with general LEDs present it picks GeneralLeds; with
        /// none it picks TimerWait.
        /// </summary>
        void SetLedsState()
        {
            if ((m_StatRegLeds != null) && (m_State != StatusHandlerStates.StatRegLeds))
            {
                m_State = StatusHandlerStates.StatRegLeds;
            }
            else if ((m_GeneralLeds != null) && (m_State != StatusHandlerStates.GeneralLeds))
            {
                m_State = StatusHandlerStates.GeneralLeds;
            }
            else
            {
                m_State = StatusHandlerStates.TimerWait;
            }
        }

        /// <summary>
        /// Picks the phase after the error-log slot when there is no error log box: Spark when a
        /// spark helper exists, otherwise the LED phases.
        /// </summary>
        void SetStateIfErrorNull()
        {
            if (m_SparkLedsHandler == null)
            {
                SetLedsState();
            }
            else
            {
                m_State = StatusHandlerStates.Spark;
            }
        }


        #endregion State Machine

        #region Messages Handling

        /// <summary>
        /// Puts service reads at index 0 so they are answered before the commands that follow;
        /// their values reach the formatters. Each insert goes in front of the earlier ones.
        /// Example: [VBUS, MOTORCURR, AUTOGSTATUS[22]] becomes [TIME, MINVBUS, PEAKCL, VBUS,
        /// MOTORCURR, AUTOGSTATUS[22]]. Contains matches exactly, so the list must hold upper-case
        /// mnemonics.
        /// </summary>
        public void UpdateCommandList(List<string> commandsList, Dictionary<string, Control> commandStringToTextBox)
        {
            m_CommandsList = commandsList;
            m_CommandStringToTextBox = commandStringToTextBox;

            if (m_CommandsList.Contains("MotorCurr".ToUpper()) && !m_CommandsList.Contains("PeakCL".ToUpper()))
            {
                m_CommandsList.Insert(0, "PeakCL".ToUpper());
            }

            if (m_CommandsList.Contains("VBus".ToUpper()) && !m_CommandsList.Contains("MinVBus".ToUpper()))
            {
                m_CommandsList.Insert(0, "MinVBus".ToUpper());
            }

            // AUTOGSTATUS[41] is a service read: its reply is stored in AutoGStatus_41 and not
            // shown.
            if (m_CommandsList.Contains("AutoGStatus[15]".ToUpper()) || m_CommandsList.Contains("AutoGOn".ToUpper()))
            {
                m_CommandsList.Insert(0, "AutoGStatus[41]".ToUpper());
            }

            if (m_CommandsList.Contains("AutoGStatus[22]".ToUpper()))
            {
                m_CommandsList.Insert(0, "Time".ToUpper());
            }
        }

        /// <summary>
        /// Sends the command at m_CommandIndex as the axis letter, the mnemonic and a carriage
        /// return; Axis "B" with VBUS gives "BVBUS" plus a carriage return. The reply or timeout
        /// comes back through DalvaTroCommunicatorEvent. With no current connection or an empty
        /// list nothing is sent, and an exception from the send is swallowed.
        /// </summary>
        private void SendCurrentMessage()
        {
            Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "SendCurrentMessage()", "start");
            var conn = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);

            if (conn == null)
            {
                return;
            }

            //get the current axis
            string currentAxis = "A";
            if (Axis == null || Axis == "")
            {
                currentAxis = "A";
            }
            else
            {
                currentAxis = Axis;
            }

            string messageData = "";
            try
            {
                if (m_CommandsList.Count != 0)
                {
                    messageData = currentAxis + m_CommandsList[m_CommandIndex] + "\r";
                    Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "SendCurrentMessage()", "Send message " + m_CommandsList[m_CommandIndex]);
                    IxveDor.DalvaTroCommunicator.Instance.Send(m_CommunicatorId, messageData, conn, 4000);
                }
            }
            catch { }
        }

        #region Timer

        /// <summary>
        /// Stops the timer so each tick is handled once, and marks the first cycle as over on any
        /// tick. TimerWait restarts the list from Start, or keeps ticking every second while
        /// disconnected. Pause keeps ticking every 500 ms until Resume or a reset's end changes the
        /// state. In other states the tick leaves the timer stopped.
        /// </summary>
        private void TimerCallback(Object source, ElapsedEventArgs e)
        {
            m_Timer.Stop();
            m_IsFirstCommunication = false;
            if (m_State == StatusHandlerStates.TimerWait)
            {
                if (m_IsDisconnected)
                {
                    Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "TimerCallback()", "Disconnected");
                    //has been disconnected
                    m_Timer.Interval = 1000;
                    m_Timer.Start();
                }
                else
                {
                    Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "TimerCallback()", "Start sending again");
                    //send the list again from the beginning
                    m_State = StatusHandlerStates.Start;
                    StateMachineHandler();
                }
            }
            else if (m_State == StatusHandlerStates.Pause)
            {
                Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "TimerCallback()", "Pause");
                m_Timer.Interval = 500;
                m_Timer.Start();
            }
        }

        /// <summary>
        /// Stores the reply in the property that matches the command, compared in upper case, and
        /// reports whether the command was a service read. A reply that does not parse as a double
        /// stores 0. The MAXVBUS reply is stored in MaxVBusAbs.
        /// </summary>
        private void GetServiceDataFromReceivedMessage(string receivedMessage, string handledCommand, out bool isServiceDataFound)
        {
            isServiceDataFound = false;

            double recDouble;
            double.TryParse(receivedMessage, out recDouble);
            handledCommand = handledCommand.ToUpper();

            if (handledCommand == ("PeakCL").ToUpper())
            {
                PeakCL = recDouble;
                isServiceDataFound = true;
            }
            else if (handledCommand == ("MinVBus").ToUpper())
            {
                MinVBus = recDouble;
                isServiceDataFound = true;
            }
            else if (handledCommand == ("EncRes").ToUpper())
            {
                EncRes = recDouble;
                isServiceDataFound = true;
            }
            else if (handledCommand == ("PolePrs").ToUpper())
            {
                PolePrs = recDouble;
                isServiceDataFound = true;
            }
            else if (handledCommand == ("Time").ToUpper())
            {
                Time = recDouble;
                isServiceDataFound = true;
            }
            else if (handledCommand == ("AutoGMinLen").ToUpper())
            {
                AutoGMinLen = recDouble;
                isServiceDataFound = true;
            }
            else if (handledCommand == ("MaxPwrTemp").ToUpper())
            {
                MaxPwrTemp = recDouble;
                isServiceDataFound = true;
            }
            else if (handledCommand == ("MaxVBus").ToUpper())
            {
                MaxVBusAbs = recDouble;
                isServiceDataFound = true;
            }
            else if (handledCommand == ("OperationMode").ToUpper())
            {
                OperationMode = recDouble;
                isServiceDataFound = true;
            }
            else if (handledCommand == ("AutoGStatus[41]").ToUpper())
            {
                AutoGStatus_41 = recDouble;
                isServiceDataFound = true;
            }
            else if (handledCommand == ("MotorType").ToUpper())
            {
                MotorType = (int)recDouble;
                isServiceDataFound = true;
            }
        }

        /// <summary>
        /// Get the text to display for a received value
        /// </summary>
        private string GetDisplayMessageFromReceivedMessage(string receivedMessage, string handledCommand, ref Brush forground)
        {
            // A non-numeric reply gives an empty box. A formatter from MessageClassFactory for the
            // command may rewrite the text and set the foreground brush. With no formatter the
            // value is shown as a grouped integer: 123456 becomes 123,456 under a culture that
            // groups with commas, and a non-integer reply such as 3.5 shows 0.
            double recDouble;
            bool isDouble = double.TryParse(receivedMessage, out recDouble);
            if (!isDouble)
            {
                return "";
            }

            try
            {
                string message = receivedMessage;
                MessageClassFactory factory = new MessageClassFactory();
                MessageHandler handler = factory.GetMessage(handledCommand.ToUpper());

                if (handler == null)
                {
                    int rIntM;
                    int.TryParse(receivedMessage, out rIntM);//int to use pozitiv (7fffffff) or negative (80000000) for spCmd
                    message = rIntM.ToString("N0");
                }
                else
                {
                    MessageHandlerFunInputs funInputs = new MessageHandlerFunInputs(this.PeakCL, this.MinVBus,
                        this.EncRes, this.PolePrs, this.Time, this.AutoGMinLen,
                        this.MaxPwrTemp, this.MaxVBusAbs, this.OperationMode, this.AutoGStatus_41,m_AutoGModeType, MotorType);

                    handler.HandleMessage(receivedMessage, funInputs, ref message, ref forground);
                }

                return message;
            }
            catch (Exception ex)
            {
                // A formatter exception shows a dialog and leaves the box blank.
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(44),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(178) + "\r\n" +
                    ex.Message + "\r\n" +
                    ex.Source,
                    EDialogTheme.INFO, "", "");

                return "";
            }
        }

        /// <summary>
        /// General function for displaying messages.
        /// </summary>
        void DalvaTroCommunicatorEvent(object sender, IxveDor.DalvaTroCommunicatorEventArgs e)
        {
            // A reply that arrives after disconnecting stops the cycle through None, which blanks
            // the displays unless m_DontClearOnNone is set.
            if (m_IsDisconnected)
            {
                Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "DalvaTroCommunicatorEvent()", "IsDisconnected = true");
                m_State = StatusHandlerStates.None;
                StateMachineHandler();
                return;
            }

            switch (e.TheEventType)
            {
                // A command that timed out in the list moves the cycle on, as an error reply does.
                case IxveDor.DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    // A timeout in any other phase is ignored here.
                    if (m_State == StatusHandlerStates.CommandList)
                    {
                        StateMachineHandler();
                    }
                    break;

                case IxveDor.DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    MessageReceived(e.MessageFromController, e.MessageSend);
                    break;
            }


        }

        /// <summary>
        /// Turns an error reply into dialog text. It returns "" for a null reply and the reply
        /// itself when it has no ERR. For the listed codes the command's text box shows *** in the
        /// configured red and null is returned, so no dialog appears; any exception also gives
        /// null.
        /// </summary>
        private string HandleErrorMessage(string messageFromController, string messageToController)
        {
            Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "HandleErrorMessage()", "Received message " + messageFromController + " for message " + messageToController);

            try
            {
                if (messageFromController == null)
                {
                    return "";
                }
                else if (!messageFromController.ToUpper().Contains("ERR"))
                {
                    return messageFromController;
                }

                char[] charsToTrim = { '>', '\r' };
                // The trim strips prompt characters and carriage returns, and Substring(1) then
                // drops the axis letter: "AVBUS" with a carriage return becomes VBUS.
                messageFromController = messageFromController.Trim(charsToTrim);
                messageToController = messageToController.Trim(charsToTrim);
                messageToController = messageToController.Substring(1);

                int errCode = ControllerErrorInterpreter.Instance.GetErrorCodeFromErrorString(messageFromController);
                switch (errCode)
                {
                    case 7:
                    case 13:
                    case 14:
                    case 20:
                    case 24:
                    case 25:
                        {
                            // The mnemonic is upper-cased for this lookup, unlike the one in
                            // MessageReceived.
                            if (m_CommandStringToTextBox.ContainsKey(messageToController.ToUpper()))
                            {
                                Control textBoxOrLed = m_CommandStringToTextBox[messageToController.ToUpper()];
                                TextBox textBox = textBoxOrLed as TextBox;

                                if (textBox != null)
                                {
                                    textBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                        new Action(
                                          delegate()
                                          {
                                              textBox.Text = "***";
                                              var bc = new BrushConverter();
                                              textBox.Foreground = (Brush)bc.ConvertFromString(SelneNia.Properties.Settings.Default.CLR_RedLedOn);
                                          }
                                        ));
                                }
                            }

                            return null;
                        }

                }

                string errDescription = "";

                try
                {
                    errDescription = ControllerErrorInterpreter.Instance.GetErrorDescriptionByCode(errCode);
                }
                catch (FormatException)
                {
                    errDescription = null;
                }

                if (errDescription == null)
                {
                    // With no description the text is a line break, the reply and a line break,
                    // followed by the command. With a description it is the reply, the description
                    // and the command on separate lines.
                    errDescription = "\r\n" + messageFromController + "\r\n";
                }
                else
                {
                    errDescription = messageFromController + "\r\n" + errDescription + "\r\n";
                }
                errDescription = errDescription + messageToController;

                Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "HandleErrorMessage()", "errDescription = " + errDescription);
                return errDescription;
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Handles one reply in the CommandList phase; in any other state the reply is dropped
        /// after the timer is stopped. An error reply may show a dialog, a service read updates a
        /// property without touching a control, and any other reply goes to its TextBox or Led.
        /// Each of these paths ends by calling StateMachineHandler, which sends the next command.
        /// </summary>
        private void MessageReceived(string messageFromController, string messageToController)
        {
            try
            {
                m_Timer.Stop();

                if (m_State != StatusHandlerStates.CommandList)
                {
                    return;
                }

                if (messageFromController.ToUpper().Contains("ERR"))
                {
                    Log4NetWrapper.Instance.LogError("StatusHandler " + m_CommandsList.Count.ToString(), "MessageReceived()", "ERROR " + messageFromController + " for message " + messageToController);
                    // The error reply still counts as answered, so the cycle moves on to the next
                    // command.
                    var errDescription = HandleErrorMessage(messageFromController, messageToController);
                    if (errDescription != null)
                    {
                        ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(44),
                            errDescription, EDialogTheme.INFO, "", "");
                    }
                    StateMachineHandler();
                    return;
                }


                Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "MessageReceived()", "Received message " + messageFromController + " for message " + messageToController);


                // Example: "AVBUS" with a carriage return, answered by "24.5" with a carriage
                // return and prompt, gives command VBUS and value 24.5.
                char[] charsToTrim = { '>', '\r' };
                messageToController = messageToController.Trim(charsToTrim);
                messageFromController = messageFromController.Trim(charsToTrim);
                messageToController = messageToController.Substring(1);

                //update all service data needed 
                bool isServiceDataFound;
                GetServiceDataFromReceivedMessage(messageFromController, messageToController, out isServiceDataFound);
                if (isServiceDataFound)
                {
                    if (StatusUpdatedEvent != null)
                    {
                        StatusUpdatedEvent(this, new SimpleEvent_EventArgs(messageFromController));
                    }

                    // Service reads skip the display lookup, so inserted service commands need no
                    // control.
                    StateMachineHandler();
                    return;
                }

                //Check if this message should be displayed on a textbox or a led
                if (m_CommandStringToTextBox.ContainsKey(messageToController))
                {
                    Control textBoxOrLed = m_CommandStringToTextBox[messageToController];
                    TextBox textBox = textBoxOrLed as TextBox;


                    if (textBox != null)
                    {
                        HandleMessageToTextBox(messageFromController, messageToController, textBox);
                    }
                    else
                    {
                        Led led = textBoxOrLed as Led;
                        if (led != null)
                        {
                            HandleMessageToLed(messageFromController, messageToController, led);
                        }
                    }
                }

                // Raised even when the command has no control in the map.
                if (StatusUpdatedEvent != null)
                {
                    StatusUpdatedEvent(this, new SimpleEvent_EventArgs(messageFromController));
                }
                StateMachineHandler();
            }
            catch (Exception ex)
            {
                // On this path StateMachineHandler is not called.
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(44),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(177) + "\r\n" +
                    ex.Message + "\r\n" +
                    ex.Source,
                    EDialogTheme.INFO, "", "");
            }
        }

        /// <summary>
        /// A reply of 1 turns the LED green and 0 turns it white; any other integer leaves it
        /// unchanged. A reply that is not an integer parses as 0 and so also turns the LED white.
        /// </summary>
        private void HandleMessageToLed(string messageFromController, string messageToController, Led led)
        {
            int recInt;

            int.TryParse(messageFromController, out recInt);

            if (recInt == 0)
            {
                led.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(
                      delegate()
                      {
                          led.LedColor = Brushes.White;
                          led.InvalidateVisual();
                      }
                    ));
            }
            else if (recInt == 1)
            {
                led.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(
                      delegate()
                      {
                          led.LedColor = Brushes.Green;
                          led.InvalidateVisual();
                      }
                    ));
            }
        }

        /// <summary>
        /// Formats the reply, then on the UI thread swaps the plain red and yellow brushes a
        /// formatter may return for the configured LED colours. The test compares brush objects, so
        /// only Brushes.Red and Brushes.Yellow themselves are mapped. Any other brush is used as
        /// given, and DarkBlue is the default.
        /// </summary>
        private void HandleMessageToTextBox(string messageFromController, string messageToController, TextBox currTextBox)
        {
            Brush forground = Brushes.DarkBlue;
            messageFromController = GetDisplayMessageFromReceivedMessage(messageFromController, messageToController, ref forground);

            currTextBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
               new Action(
                 delegate()
                 {
                     currTextBox.Foreground = Brushes.DarkBlue;
                     if (forground == Brushes.Red)
                     {
                         var bc = new BrushConverter();
                         forground = (Brush)bc.ConvertFromString(SelneNia.Properties.Settings.Default.CLR_RedLedOn);
                     }
                     else if (forground == Brushes.Yellow)
                     {
                         var bc = new BrushConverter();
                         forground = (Brush)bc.ConvertFromString(SelneNia.Properties.Settings.Default.CLR_YellowLedOn);
                     }

                     currTextBox.Foreground = forground;
                     currTextBox.Text = messageFromController;
                 }
               ));
        }

        #endregion Messages Handling

        #endregion Timer

        /// <summary>
        /// Waits the configured period in seconds before the next cycle; a failed read or 0 becomes
        /// 1 s. Example: 2.5 gives an interval of 2500 ms.
        /// </summary>
        private void StartTimer()
        {
            double repTime;
            try
            {
                repTime = SettingsHandler.Instance.GetDoubleSettingsData(m_SearchUpdateRateText);
            }
            catch
            {
                repTime = 1;
            }

            if (repTime == 0)
            {
                repTime = 1;
            }

            m_Timer.Interval = repTime * 1000;
            m_Timer.Start();
        }

        #region ErrorLog

        /// <summary>
        /// Starts an ErrorLogReader on the current connection. Its ready or error event calls the
        /// state machine, which finds m_State still at ErrorLog and moves on.
        /// </summary>
        private void GetErrorLog()
        {
            var conn = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);

            if (conn == null)
            {
                return;
            }


            //start the uploder for the errors, when this is done call the ErrorLogReady function
            ErrorLogReader errorLogReader = new ErrorLogReader();
            errorLogReader.ErrorLogReadyEvent += new SimpleEvent(ErrorLogReady);
            errorLogReader.ErrorEvent += new SimpleEvent(ErrorLogErrorEvent);

            try
            {
                errorLogReader.Start(conn, 6000);
            }
            catch (Exception ex)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(5),
                            MessBoxShowData.Instance.GetDataDescriptionByCode(179) + " - " + ex.Message + "\r\n" + MessBoxShowData.Instance.GetDataDescriptionByCode(23),
                            EDialogTheme.INFO, "", "");
                return;
            }
        }

        /// <summary>
        /// Shows the log text on the UI thread, then advances past ErrorLog.
        /// </summary>
        private void ErrorLogReady(object sender, SimpleEvent_EventArgs e)
        {
            TBOX_ErrorLog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
            {
                TBOX_ErrorLog.Text = e.Message;
            }));

            StateMachineHandler();
        }

        private void ErrorLogErrorEvent(object sender, SimpleEvent_EventArgs e)
        {
            ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(5),
                            MessBoxShowData.Instance.GetDataDescriptionByCode(179) + " - " + e.Message + "\r\n" + MessBoxShowData.Instance.GetDataDescriptionByCode(23),
                            EDialogTheme.INFO, "", "");
            // A failed read moves on from the ErrorLog case as a finished one does.
            StateMachineHandler();
            return;
        }

        #endregion ErrorLog

        #region DigitalIO

        /// <summary>
        /// Adopts the helper's LedsList as the list that Clear and later cycles use, then advances
        /// past DigitalIO.
        /// </summary>
        private void DigitalIOHandleEndedEventHndler(object sender, SimpleEvent_EventArgs e)
        {
            m_LedsList = m_DigitalIOHandler.LedsList;
            StateMachineHandler();
        }

        /// <summary>
        /// A failed digital I/O read advances in the same way as a finished one.
        /// </summary>
        private void DigitalIOHandleErrorEventHndler(object sender, SimpleEvent_EventArgs e)
        {
            StateMachineHandler();
        }


        #endregion DigitalIO

        #region GeneralLeds

        /// <summary>
        /// Shared by the general and status-register helpers; m_State tells which phase ended.
        /// </summary>
        private void GeneralLedsHandleEndedEventHndler(object sender, SimpleEvent_EventArgs e)
        {
            StateMachineHandler();
        }

        /// <summary>
        /// A helper error advances in the same way as completion, so a failed LED read does not
        /// stall the cycle.
        /// </summary>
        private void GeneralLedsHandleErrorEventHndler(object sender, SimpleEvent_EventArgs e)
        {
            StateMachineHandler();
        }

        #endregion GeneralLeds

        #region SparkLeds

        /// <summary>
        /// Ends the Spark phase; the state machine then moves to TimerWait.
        /// </summary>
        private void SparkLedsUpdatedEventHndler(object sender, SimpleEvent_EventArgs e)
        {
            StateMachineHandler();
        }

        /// <summary>
        /// The error text holds the reply and the sent command, split on ';' or a carriage return,
        /// and HandleErrorMessage gets the first two parts. For the listed error codes the
        /// command's text box shows ***. No dialog is shown, and the cycle then ends as after a
        /// normal spark pass.
        /// </summary>
        private void SparkErrorEventHndler(object sender, SimpleEvent_EventArgs e)
        {
            char[] charsToSplit = { ';', '\r' };
            var messages = e.Message.Split(charsToSplit);
            var errDispMessafe = HandleErrorMessage(messages[0], messages[1]);

            StateMachineHandler();
        }

        #endregion SparkLeds

        private void AxisSelectionChangedEvent(object sender, SimpleEvent_EventArgs e)
        {
            // Registers again only when connected but unregistered. It then re-enters the state
            // machine at its current state, not at Start.
            if (m_CommunicatorId == 0 && !m_IsDisconnected)
            {
                //register to get the answers of the messages
                IxveDor.DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
                Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "AxisSelectionChangedEvent()", "Start sending again");
                //send the list again from the beginning
                StateMachineHandler();
            }
        }

        /// <summary>
        /// Blanks the text boxes and whitens the LEDs mapped to listed commands, whitens the
        /// digital I/O LEDs, empties the error log box and clears the spark, general and
        /// status-register LED data. Each change goes through Dispatcher.Invoke, which waits for
        /// the UI thread, because Clear can be reached from the timer's thread-pool thread.
        /// </summary>
        private void Clear()
        {
            Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count.ToString(), "Clear()", "");

            if (m_CommandsList != null)
            {
                foreach (string strCmd in m_CommandsList)
                {
                    // Listed commands without a control are skipped.
                    if (m_CommandStringToTextBox.ContainsKey(strCmd))
                    {
                        Control textBoxOrLed = m_CommandStringToTextBox[strCmd];
                        TextBox textBox = textBoxOrLed as TextBox;

                        if (textBox != null)
                        {
                            textBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                new Action(
                                  delegate()
                                  {
                                      textBox.Text = "";
                                  }
                                ));
                        }
                        else
                        {
                            Led led = textBoxOrLed as Led;

                            if (led != null)
                            {
                                led.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                    new Action(
                                      delegate()
                                      {
                                          led.LedColor = Brushes.White;
                                          led.InvalidateVisual();
                                      }
                                    ));
                            }
                        }
                    }
                }
            }

            if (m_LedsList != null)
            {
                foreach (Led led in m_LedsList)
                {
                    Led currLed = led;
                    currLed.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(
                          delegate()
                          {
                              currLed.LedColor = Brushes.White;
                              currLed.InvalidateVisual();
                          }
                        ));
                }
            }

            //Clear err log
            if (TBOX_ErrorLog != null)
            {
                TBOX_ErrorLog.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(
                      delegate()
                      {
                          TBOX_ErrorLog.Text = "";
                      }
                    ));
            }

            if (m_SparkLedsHandler != null)
            {
                m_SparkLedsHandler.Clear();
            }

            if (m_GeneralLeds != null)
            {
                foreach (GeneralLedsData generalLed in m_GeneralLeds)
                {
                    generalLed.Clear();
                }
            }

            if (m_StatRegLeds != null)
            {
                foreach (GeneralLedsData statRegLed in m_StatRegLeds)
                {
                    statRegLed.Clear();
                }
            }
        }


        /// <summary>
        /// Holds the cycle: the state becomes Pause and the timer ticks every 500 ms without
        /// polling. MessageReceived drops replies that arrive meanwhile because the state is not
        /// CommandList.
        /// </summary>
        public void Pause()
        {
            m_Timer.Stop();
            m_State = StatusHandlerStates.Pause;
            m_Timer.Interval = 500;
            m_Timer.Start();
        }

        /// <summary>
        /// Restarts the list from index 0 whatever state the handler was in.
        /// </summary>
        public void Resume()
        {
            m_Timer.Stop();
            //send the list again from the beginning
            m_State = StatusHandlerStates.Start;
            StateMachineHandler();
        }
        /// <summary>
        /// A reset pauses polling as Pause does and also stops the general LED helper.
        /// </summary>
        public void InResetProcessEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_Timer.Stop();
            m_State = StatusHandlerStates.Pause;
            m_GeneralLedsHandler.Stop();
            m_Timer.Interval = 500;
            m_Timer.Start();
        }

        /// <summary>
        /// Resumes only from Pause; any other state, such as TimerWait after Disconnect, is left
        /// alone. It blocks the calling thread for one second before restarting from the first
        /// command.
        /// </summary>
        public void ResetProcessEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (m_State != StatusHandlerStates.Pause)
            {
                return;
            }
            m_Timer.Stop();
            System.Threading.Thread.Sleep(1000);
            //send the list again from the beginning
            m_State = StatusHandlerStates.Start;
            StateMachineHandler();
        }



        #endregion Private Functions
    }
}
