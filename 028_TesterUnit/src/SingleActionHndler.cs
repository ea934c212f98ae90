/*
 * Runs one test step at a time on the controller through the shared DalvaTroCommunicator
 * singleton. Start stores the step and its context. RunAction then either sleeps for a Delay step
 * or builds a command string and sends it. Replies arrive later through the registered callback,
 * which hands them to HandleMsgReceivEventHandler; that method judges each reply by step type,
 * using CheckResult for GetValue steps, and raises ActionEndedEvent with the value read and a pass
 * flag. The m_ActionInProcess flag ties Start to the connection-failure handlers, so only a step
 * still waiting for a reply is ended as failed. Reply timeouts raise ErrorEvent instead.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.Threading;
using Communication;
using GeneralServicesForTools;
using IxveDor;

namespace TesterUnit
{
    public class SingleActionHndler
    {
        #region public class SingleActionHndler_EventArgs : EventArgs

        /// <summary>
        /// Payload of ActionEndedEvent: the step that ended, the integer read from the reply, and
        /// whether the step passed. Only GetValue replies fill Value; Delay steps, other step types
        /// and connection failures all pass 0.
        /// </summary>
        public class SingleActionHndler_EventArgs : EventArgs
        {
            public TestSingleAction TestSingleAction { get; set; }

            public int Value { get; set; }

            public bool IsValid { get; set; }

            public SingleActionHndler_EventArgs(TestSingleAction testSingleAction, int value, bool isValid)
            {
                this.TestSingleAction = testSingleAction;
                this.Value = value;
                this.IsValid = isValid;
            }
        }

        #endregion

        #region delegate void ActionEvent(object sender, SingleActionHndler_EventArgs e)

        public delegate void ActionEvent(object sender, SingleActionHndler_EventArgs e);

        #endregion

        #region public event ActionEvent ActionEndedEvent

        /// <summary>
        /// Raised when a step finishes: after a Delay step's wait, when a reply has been judged, or
        /// with IsValid false when the link is not open or drops while a step waits.
        /// </summary>
        public event ActionEvent ActionEndedEvent;

        #endregion

        #region public event SimpleEvent ErrorEvent

        /// <summary>
        /// Raised only on a reply timeout. It carries no step data and does not end the step.
        /// </summary>
        public event SimpleEvent ErrorEvent;

        #endregion

        #region private TestSingleAction m_Action

        private TestSingleAction m_Action;

        #endregion

        #region private string m_ActionParameter

        /// <summary>
        /// When non-empty, replaces CheckTestResult.Value as the expected value in CheckResult.
        /// Text that does not parse as an integer makes the expected value 0, because TryParse
        /// outputs 0 on failure.
        /// </summary>
        private string m_ActionParameter;

        #endregion

        #region private double m_BurnInTime

        /// <summary>
        /// Burn-in time in minutes. Only Delay steps whose Parameter is "BurnInTime" use it.
        /// </summary>
        private double m_BurnInTime;

        #endregion

        #region public SingleActionHndler()

        /// <summary>
        /// Filled by Register in the constructor and passed on every Send.
        /// </summary>
        private ulong m_CommunicatorId;

        /// <summary>
        /// Subscribes to the communicator's not-open and disconnected events and registers the
        /// reply callback. Because these subscriptions are made here, an instance must exist before
        /// Start is called. Through them, the singleton holds references to this instance.
        /// </summary>
        public SingleActionHndler()
        {
			DalvaTroCommunicator.Instance.CommunicationNotOpentEvent +=new SimpleEvent(CommunicationNotOpentEventHandler);
            DalvaTroCommunicator.Instance.DisconnectedEvent +=new SimpleEvent(CommunicationDisconnectedEventHandler);
            DalvaTroCommunicator.Instance.Register(new DalvaTroCommunicatorEvent(DalvaTroCommunicatorEvent), ref m_CommunicatorId);
            m_ActionInProcess = false;
        }

        #endregion

        #region public void Start(TestSingleAction action)

        /// <summary>
        /// Records the step context and sets the in-process flag before RunAction, so that a later
        /// connection failure ends this step as failed. For command steps the call returns once the
        /// command is sent, and the result comes later through ActionEndedEvent. Delay steps block
        /// this call for the whole wait.
        /// </summary>
        public void Start(TestSingleAction action, int timeToWaitForRegularAction, CommHandler commHandler, string actionParameter, double burnInTime)
        {
            Log4NetWrapper.Instance.LogInfo("SingleActionHndler", "Start()", action.ActionType + " - " +
                                                                              action.Command + " - " +
                                                                              action.Parameter + " - " +
                                                                              action.CheckTestResult);
            m_Action = action;
            m_BurnInTime = burnInTime;
            m_ActionParameter = actionParameter;
            m_ActionInProcess = true;
            RunAction(commHandler, timeToWaitForRegularAction);
        }

        #endregion

        #region private void RunAction()

        private void RunAction(CommHandler commHandler, int timeToWaitForRegularAction)
        {
            Log4NetWrapper.Instance.LogInfo("SingleActionHndler", "RunAction()", m_Action.ActionType + " - " +
                                                                                 m_Action.Command + " - " +
                                                                                 m_Action.Parameter + " - " +
                                                                                 m_Action.CheckTestResult);
            if (m_Action.ActionType == TestSingleAction.TestActionType.Delay)
            {
                // Burn-in time is in minutes, so 1.5 becomes 90000 ms. This overwrites Value on
                // the caller's action object, which keeps the computed wait afterwards.
                if (m_Action.Parameter == "BurnInTime")
                {
                    m_Action.Value = (int)(m_BurnInTime * 60000); //minites
                }
                // Blocks the calling thread. The step then ends with IsValid true and value 0, and
                // nothing is sent to the controller.
                Thread.Sleep(m_Action.Value);
                m_ActionInProcess = false;
                ActionEndedEvent(this, new SingleActionHndler_EventArgs(m_Action, 0, true));
                return;
            }

            string commandStr;
            commandStr = m_Action.Command;
            // Only SetValue steps append their value: Command "X" with Value 100 gives "X=100\r".
            // Every other type sends the bare command followed by a carriage return.
            if (m_Action.ActionType == TestSingleAction.TestActionType.SetValue)
            {
                commandStr += "=" + m_Action.Value;
            }
            commandStr += "\r";

            Send(commandStr, commHandler, timeToWaitForRegularAction);
        }

        #endregion

        #region Send()

        private void Send(string commandStr, CommHandler commHandler, int timeToWaitForRegularAction)
        {
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, commandStr, commHandler, timeToWaitForRegularAction);
        }

        #endregion

        #region private bool m_ActionInProcess

        private bool m_ActionInProcess;

        #endregion

        #region private int GetNumericReplay(string reply)

        /// <summary>
        /// Strips carriage returns and '&gt;' from both ends and parses what remains, so
        /// "250\r&gt;" gives 250. A reply that is not a plain integer yields 0.
        /// </summary>
        private int GetNumericReplay(string reply)
        {
            char[] delim = { '\r', '>' };
            reply = reply.Trim(delim);

            int value = 0;
            int.TryParse(reply, out value);

            return value;
        }

        #endregion

        #region private void HandleMsgReceivEventHandler(string messageReceived)

        /// <summary>
        /// Judges a reply by the current step's type. CR, SetValue and ControllerFunction pass when
        /// the reply contains "OK", matched case-sensitively. GetValue is checked numerically by
        /// CheckResult. Function and any other type pass unchecked with value 0.
        /// </summary>
        private void HandleMsgReceivEventHandler(string messageReceived)
        {
            int value = 0;
            bool isValid = true;
            switch (m_Action.ActionType)
            {
                case TestSingleAction.TestActionType.CR:
                    if (!messageReceived.Contains("OK"))
                    {
                        isValid = false;
                    }
                    else
                    {
                        isValid = true;
                    }
                    break;
                case TestSingleAction.TestActionType.SetValue:
                case TestSingleAction.TestActionType.ControllerFunction:
                    if (!messageReceived.Contains("OK"))
                    {
                        isValid = false;
                    }
                    else
                    {
                        isValid = true;
                    }
                    break;
                case TestSingleAction.TestActionType.GetValue:
                    {
                        CheckResult(messageReceived, ref value, ref isValid);
                    }
                    break;
                case TestSingleAction.TestActionType.Function:
                    {
                        break;
                    }
            }
            // Cleared before the event is raised, so a later disconnect or not-open notice does
            // not end the same step a second time.
            m_ActionInProcess = false;
            if (ActionEndedEvent != null)
            {
                ActionEndedEvent(this, new SingleActionHndler_EventArgs(m_Action, value, isValid));
            }
        }

        #endregion

        #region private void CheckResult(string messageReceived, ref int value, ref bool isValid)

        /// <summary>
        /// Sets value to the parsed reply and sets isValid according to the step's check kind.
        /// </summary>
        private void CheckResult(string messageReceived, ref int value, ref bool isValid)
        {
            Log4NetWrapper.Instance.LogInfo("SingleActionHndler", "CheckResult()", messageReceived + " - " +
                                                                                m_Action.ActionType + " - " +
                                                                                m_Action.Command + " - " +
                                                                                m_Action.Parameter + " - " +
                                                                                m_Action.CheckTestResult);
            // The expected value is the step's own CheckTestResult.Value unless Start was given a
            // non-empty actionParameter. For example, "42" makes 42 the target for Value and Mask
            // checks; Range checks ignore it.
            int GetVal = m_Action.CheckTestResult.Value;
            if (m_ActionParameter != "")
            {
                int.TryParse(m_ActionParameter, out GetVal);
            }
            value = GetNumericReplay(messageReceived);
            switch (m_Action.CheckTestResult.ReplayCheck)
            {
                case TestResultCheckData.ReplayCheckType.Value:
                    {
                        if (value != GetVal)
                        {
                            isValid = false;
                        }
                        else
                        {
                            isValid = true;
                        }
                        break;
                    }
                case TestResultCheckData.ReplayCheckType.Range:
                    {
                        // Bounds are inclusive: with MinValue 10 and MaxValue 20, replies of 10
                        // and 20 pass and 21 fails.
                        if (value < m_Action.CheckTestResult.MinValue || value > m_Action.CheckTestResult.MaxValue)
                        {
                            isValid = false;
                        }
                        else
                        {
                            isValid = true;
                        }
                        break;
                    }
                case TestResultCheckData.ReplayCheckType.Mask:
                    {
                        // And keeps only the bits of MaskValue, so reply 0x1F with mask 0x0C gives
                        // 0x0C, which must then equal the expected value. The Or branch sets the
                        // bits of CheckTestResult.Value. With neither mask type, the compared
                        // value stays 0.
                        int valueAfterMask = 0;
                        if (m_Action.CheckTestResult.MaskTypeUsed == TestResultCheckData.MaskType.And)
                        {
                            valueAfterMask = value & m_Action.CheckTestResult.MaskValue;
                        }
                        else if (m_Action.CheckTestResult.MaskTypeUsed == TestResultCheckData.MaskType.Or)
                        {
                            valueAfterMask = value | m_Action.CheckTestResult.Value;
                        }
                        if (valueAfterMask != GetVal)
                        {
                            isValid = false;
                        }
                        else
                        {
                            isValid = true;
                        }
                        break;
                    }
                default:
                    {
                        // Any other check kind accepts the reply.
                        isValid = true;
                        break;
                    }
            }
        }

        #endregion

        #region private void CommunicationNotOpentEventHandler(object sender, SimpleEvent_EventArgs e)

        private void CommunicationNotOpentEventHandler(object sender, SimpleEvent_EventArgs e)
        {
			// Ignored when no step is waiting for a reply, so a failure between steps raises
			// nothing.
			if (!m_ActionInProcess)
			{
				return;
			}
			m_ActionInProcess = false;
            if (ActionEndedEvent != null)
            {
                ActionEndedEvent(this, new SingleActionHndler_EventArgs(m_Action, 0, false));
            }
        }

        #endregion

        #region private void CommunicationDisconnectedEventHandler(object sender, SimpleEvent_EventArgs e)

        /// <summary>
        /// Same rule as the not-open handler: a dropped link fails only a step that is still
        /// waiting for its reply.
        /// </summary>
        private void CommunicationDisconnectedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
			if (!m_ActionInProcess)
			{
				return;
			}
			m_ActionInProcess = false;
            if (ActionEndedEvent != null)
            {
                ActionEndedEvent(this, new SingleActionHndler_EventArgs(m_Action, 0, false));
            }
        }

        #endregion

        /// <summary>
        /// Controller messages go to reply handling. A timeout raises ErrorEvent but leaves
        /// m_ActionInProcess set, so the step is not ended and a later connection failure would
        /// still end it as failed. Other event types are ignored.
        /// </summary>
        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    HandleMsgReceivEventHandler(e.MessageFromController);
                    break;
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    if (ErrorEvent != null)
                    {
                        ErrorEvent(this, new SimpleEvent_EventArgs());
                    }
                    break;
            }
        }
    }
}
