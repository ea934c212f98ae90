/*
 * Sends one-line text commands to a motion controller over the current connection and turns the
 * controller's replies into events. The constructor registers with the DalvaTroCommunicator
 * singleton, and replies come back through DalvaTroCommunicatorEvent, which passes only received
 * messages on to MessageReceived. A reply containing "ERR" raises BeforeErrorHandlingEvent, goes
 * to Services.HandlerErrorFromController, and then raises AfterErrorHandlingEvent and ErrorEvent.
 * Any other reply raises ServiceEndedEvent. Each command method looks up the current connection
 * when it is called, builds the text as axis prefix, keyword, optional "=value" and a carriage
 * return, and sends it under this instance's id. The class does not record which command a reply
 * answers, so subscribers must read that from the event args.
 */
using System;
using System.Linq;
using Communication;
using IxveDor;
using GeneralServicesForTools;
using UIDataControlsInteractionWithController;

namespace MotionLib
{
    public class MotionGeneralServices
    {
        /// <summary>
        /// Raised last on the error path, after both error-handling events; it is the only one of
        /// the error events whose args carry the controller's reply text.
        /// </summary>
        public event SimpleEvent ErrorEvent;
        /// <summary>
        /// Raised for every reply that does not contain "ERR". It passes the communicator's own
        /// args unchanged, so a handler can match the reply to the command that was sent.
        /// </summary>
        public event DalvaTroCommunicatorEvent ServiceEndedEvent;
        /// <summary>
        /// Raised just before the reply is passed to Services, with empty args; a subscriber can
        /// use this and AfterErrorHandlingEvent to bracket that handling.
        /// </summary>
        public event SimpleEvent BeforeErrorHandlingEvent;
        public event SimpleEvent AfterErrorHandlingEvent;
        /// <summary>
        /// Stays at its default until Register fills it through the ref argument in the
        /// constructor. Every command is sent under this id, which is how replies are routed back
        /// to this instance.
        /// </summary>
        ulong m_CommunicatorId;

        public MotionGeneralServices()
        {
            // Registration yields the id that every Send below passes, so replies to this
            // instance's commands come back through DalvaTroCommunicatorEvent.
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
        }
        /// <summary>
        /// The only place where replies are classified. The test is a substring match, so a reply
        /// with "ERR" anywhere in it takes the error path, not only a reply that starts with it.
        /// </summary>
        private void MessageReceived(DalvaTroCommunicatorEventArgs e)
        {
            // string.Contains(string) is ordinal and case-sensitive, so a lowercase "err" in a
            // reply counts as a normal reply and raises ServiceEndedEvent.
            if (e.MessageFromController.Contains("ERR"))
            {
                // Each event is checked for null before it is raised, so a missing subscriber is
                // skipped rather than throwing.
                if (BeforeErrorHandlingEvent != null)
                {
                    BeforeErrorHandlingEvent(this, new SimpleEvent_EventArgs());
                }
                // A new Services object is built for each error, so no error state is kept between
                // replies on this side.
                // In a local function: its call names WPF's Control, which Mono can load only when
                // an error reply arrives, so the other replies are handled under Mono too.
                void HandleErrorFromController()
                {
                Services services = new Services();
                services.HandlerErrorFromController(e, null);
                }
                HandleErrorFromController();
                // Runs only after HandlerErrorFromController returns. If that call throws, neither
                // AfterErrorHandlingEvent nor ErrorEvent is raised for this reply.
                if (AfterErrorHandlingEvent != null)
                {
                    AfterErrorHandlingEvent(this, new SimpleEvent_EventArgs());
                }

                // Unlike the two bracketing events, ErrorEvent is built with the raw reply string,
                // so a subscriber can show or parse the controller's error text.
                if (ErrorEvent != null)
                {
                    ErrorEvent(this, new SimpleEvent_EventArgs(e.MessageFromController));
                }
            }
            else
            {
                // Non-error replies are not parsed here; the subscriber gets the full args and
                // must interpret the value itself.
                if (ServiceEndedEvent != null)
                {
                    ServiceEndedEvent(this, e);
                }
            }
        }
        /// <summary>
        /// Callback given to Register, invoked by the communicator for this instance's traffic.
        /// </summary>
        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:

                    MessageReceived(e);
                    break;

                // A timeout raises no event at all, so a caller waiting for ServiceEndedEvent or
                // ErrorEvent after a send gets no signal that the command went unanswered.
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    break;

                default:
                    break;
            }
        }
        #region Commands 
        /// <summary>
        /// Every command method follows this pattern. It reads CurrentConnectionIndex at call time,
        /// so switching connections affects the next command. If there is no connection it returns
        /// silently, and no event fires. Otherwise it concatenates axis, keyword and "\r": axis "A"
        /// gives "AStop\r". The same value 3500 is passed to every Send.
        /// </summary>
        public void Stop(string axis)
        {         
            // The connection is not cached, so each call uses whatever connection is current at
            // that moment.
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "Stop" + "\r", txtCommHandler, 3500);
        }
        /// <summary>
        /// Sends the "StopRep" keyword, which is distinct from Stop: axis "A" gives "AStopRep\r".
        /// </summary>
        public void StopRepetitive(string axis)
        {         
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "StopRep" + "\r", txtCommHandler, 3500);
        }
        public void StopECAM(string axis)
        {         
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "StopECAM" + "\r", txtCommHandler, 3500);
        }
        /// <summary>
        /// Writes MotorOn=1. MotorOff writes 0 to the same name, and GetMotorOn sends the bare name
        /// with no "=", which is the form whose integer reply the panel class parses.
        /// </summary>
        public void MotorOn(string axis)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "MotorOn=1" + "\r", txtCommHandler, 3500);
        }
        public void MotorOff(string axis)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "MotorOn=0" + "\r", txtCommHandler, 3500);
        }
        public void HomingOn(string axis)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "HomingOn=1" + "\r", txtCommHandler, 3500);
        }
        /// <summary>
        /// Paired with PosErrTestOff, which writes 0 to the same PosErrTestOn name.
        /// </summary>
        public void PosErrTestOn(string axis)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "PosErrTestOn=1" + "\r", txtCommHandler, 3500);
        }
        public void PosErrTestOff(string axis)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "PosErrTestOn=0" + "\r", txtCommHandler, 3500);
        }
        public void Abort(string axis)
        {         
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "Abort" + "\r", txtCommHandler, 3500);
        }
        /// <summary>
        /// Sends only the name, with no assignment, so the reply holds the value. SetRelTrgt at the
        /// bottom of the region writes to the same name.
        /// </summary>
        public void GetRelativeTarget(string axis)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "RelTrgt" + "\r", txtCommHandler, 3500);
        }
        /// <summary>
        /// Read form of AbsTrgt; SetAbsTrgt writes to it. The method name is spelled differently
        /// from the keyword it sends.
        /// </summary>
        public void GetAbsolutTarget(string axis)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "AbsTrgt" + "\r", txtCommHandler, 3500);
        }
        /// <summary>
        /// Same keyword as MotorOn and MotorOff, but without "=value", so this reads the state
        /// instead of setting it.
        /// </summary>
        public void GetMotorOn(string axis)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "MotorOn" + "\r", txtCommHandler, 3500);
        }
        public void GetAccDeccelFact(string axis)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "AccDeccelFact" + "\r", txtCommHandler, 3500);
        }
        public void GetMaxAcc(string axis)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "MaxAcc" + "\r", txtCommHandler, 3500);
        }
        public void GetMaxVel(string axis)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "MaxVel" + "\r", txtCommHandler, 3500);
        }
        public void GetECAMTableNum(string axis)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "ECAMTableNum" + "\r", txtCommHandler, 3500);
        }
        /// <summary>
        /// The int is concatenated in its decimal text form: axis "A" and number 3 give
        /// "AECAMTableNum=3\r". No range check is made here; any value is sent as given.
        /// </summary>
        public void SetECAMTableNum(string axis,int number)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId,axis+ "ECAMTableNum="+number+ "\r", txtCommHandler, 3500);
        }
        /// <summary>
        /// Writes InjectPoint with the caller's integer unchanged. SetInjectType below follows the
        /// same form.
        /// </summary>
        public void SetInjectPoint(string axis, int point)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "InjectPoint=" + point + "\r", txtCommHandler, 3500);
        }
        public void SetInjectType(string axis, int type)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "InjectType=" + type + "\r", txtCommHandler, 3500);
        }
        /// <summary>
        /// Writes RelTrgt. The absolute panel sends "RelTrgt=0" before setting AbsTrgt.
        /// </summary>
        public void SetRelTrgt(string axis, int number)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "RelTrgt=" + number + "\r", txtCommHandler, 3500);
        }
        public void SetAbsTrgt(string axis, int number)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "AbsTrgt=" + number + "\r", txtCommHandler, 3500);
        }
        /// <summary>
        /// Queries MotionStat. The absolute panel requires this reply to be 0 before it sends its
        /// motion parameters.
        /// </summary>
        public void GetMotionStat(string axis)
        {         
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "MotionStat" + "\r", txtCommHandler, 3500);
        }
        public void GetMotionReason(string axis)
        {         
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "MotionReason" + "\r", txtCommHandler, 3500);
        }
        public void GetMotionMode(string axis)
        {         
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "MotionMode" + "\r", txtCommHandler, 3500);
        }
        /// <summary>
        /// Setter counterpart of GetMotionMode; the mode integer is sent unchanged.
        /// </summary>
        public void SetMotionMode(string axis,int mode)
        {         
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "MotionMode="+mode + "\r", txtCommHandler, 3500);
        }
        public void Begin(string axis)
        {         
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "Begin" + "\r", txtCommHandler, 3500);
        }
        public void GetInTargetStat(string axis)
        {         
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "InTargetStat" + "\r", txtCommHandler, 3500);
        }
        /// <summary>
        /// The index is part of the literal keyword, so this always asks for element 2: axis "A"
        /// gives "AMotionSamples[2]\r".
        /// </summary>
        public void GetMotionSamples_2(string axis)
        {         
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "MotionSamples[2]" + "\r", txtCommHandler, 3500);
        }
        public void GetConFlt(string axis)
        {         
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "ConFlt" + "\r", txtCommHandler, 3500);
        }
        /// <summary>
        /// Takes no axis argument and always sends the fixed text "ARecStop\r".
        /// </summary>
        public void RecStop()
        {         
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "ARecStop" + "\r", txtCommHandler, 3500);
        }
        public void SetCurrLimMode(string axis, int type)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "CurrLimMode=" + type + "\r", txtCommHandler, 3500);
        }
        public void ClearBatErr(string axis)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "ClearBatErr=1" + "\r", txtCommHandler, 3500);
        }
        /// <summary>
        /// Sends a fixed assignment with a constant value; the caller can supply only the axis.
        /// </summary>
        public void ComtMode5(string axis)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "ComtMode[5]=6969" + "\r", txtCommHandler, 3500);
        }
        /// <summary>
        /// Sends two commands in a row under the same id: Kp goes to CurrGain and Ki to CurrKi,
        /// both as strings with no validation. The method does not look at the first reply before
        /// sending the second, so each reply raises its own event.
        /// </summary>
        public void Write_KpAndKi(string axis, string Kp, string Ki)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "CurrGain=" + Kp + "\r", txtCommHandler, 3500);
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "CurrKi=" + Ki + "\r", txtCommHandler, 3500);
        }
        /// <summary>
        /// Sends the bare ClearErr keyword with no value. ClearBatErr above uses "=1" instead.
        /// </summary>
        public void ClearErr(string axis)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "ClearErr" + "\r", txtCommHandler, 3500);
        }
        /// <summary>
        /// Sel is written to RelSwitchAbs unchanged.
        /// </summary>
        public void RelToAbs_Switch(string axis,int Sel)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "RelSwitchAbs=" + Sel + "\r", txtCommHandler, 3500);
        }
        /// <summary>
        /// The string is inserted verbatim after "ModRev=", so the caller must supply text the
        /// controller accepts.
        /// </summary>
        public void EncoderModulusRange(string axis, string str)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "ModRev="+str  + "\r", txtCommHandler, 3500);
        }
        /// <summary>
        /// Sel is written to ModMode as given.
        /// </summary>
        public void AbsModeSwitch(string axis, int Sel)
        {
            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "ModMode=" + Sel + "\r", txtCommHandler, 3500);
        }
        #endregion
    }
}
