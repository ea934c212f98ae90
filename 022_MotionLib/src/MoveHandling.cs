/*
 * Runs one axis through a motion sequence over the controller link and reports progress through
 * events. Start sends a MotionMode command, and each reply reaches MessageReceived through the
 * callback registered in the constructor. MessageReceived then sends MotorOn=1 and then Begin,
 * choosing the step by which command the reply answers. Any reply containing "ERR" stops the chain
 * and raises the error events around the shared error handler. GetMotionStat queries state on its
 * own, and its reply is raised as MotiondStatEvent.
 */
using System;
using System.Windows.Controls;
using IxveDor;
using Communication;

using UIDataControlsInteractionWithController;
using GeneralServicesForTools;

namespace MotionLib
{


    public class MoveHandling
    {
        public event SimpleEvent ErrorEvent;
        public event SimpleEvent MotiondEndedEvent;
        public event SimpleEvent MotiondStatEvent;
        public event SimpleEvent BeforeErrorHandlingEvent;
        public event SimpleEvent AfterErrorHandlingEvent;

        private ulong m_CommunicatorId;
        private string m_Axis;
       

        public MoveHandling()
        {

            // Registration fills m_CommunicatorId, which tags every later Send so that replies
            // come back to this instance's handler.
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
        }
        public void Start(string axis,int motionMode)
        {
            // The reply handler matches the chained commands against this field, so a second Start
            // replaces the axis of any sequence still running.
            m_Axis = axis;
            CommHandler communication = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (communication == null)
            {
                
                // With no current connection nothing is sent and no event fires.
                return;
            }

            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, m_Axis + "MotionMode=" + motionMode.ToString() + "\r", communication, 3500);
        }
        void MessageReceived(DalvaTroCommunicatorEventArgs e)
        {
            // This is checked before any matching, so an error reply to any command, MotionStat
            // included, ends handling here.
            if (e.MessageFromController.Contains("ERR"))
            {
                if (BeforeErrorHandlingEvent != null)
                    BeforeErrorHandlingEvent(this, new SimpleEvent_EventArgs());

                // In a local function: its call names WPF's Control, which Mono can load only when
                // an error reply arrives, so the other replies are handled under Mono too.
                void HandleErrorFromController()
                {
                Services s = new Services();
                s.HandlerErrorFromController(e, (Control)null);
                }
                HandleErrorFromController();

                if (AfterErrorHandlingEvent != null)
                    AfterErrorHandlingEvent(this, new SimpleEvent_EventArgs());

                if (ErrorEvent != null)
                    ErrorEvent(this, new SimpleEvent_EventArgs());

                return;
            }
            // The connection is looked up again for each reply, so the next command goes on
            // whichever connection is current at that moment.
            CommHandler communication = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if(communication==null)
            {
                return;
            }
            // MotionStat replies are matched for any axis; the other replies are matched to the
            // axis last passed to Start.
            if (e.MessageSend.Contains("MotionStat"))
            {
                // Remove characters that shows end of message
                char[] trimCharacters = { '>', '\r' };
                // Example: a reply of "3\r>" is passed on as "3".
                string motionState = e.MessageFromController.Trim(trimCharacters);
                if (MotiondStatEvent != null)
                    MotiondStatEvent(this, new SimpleEvent_EventArgs(motionState));
            }
            else if (e.MessageSend.Contains(m_Axis + "MotionMode="))
            {
                DalvaTroCommunicator.Instance.Send(m_CommunicatorId, m_Axis + "MotorOn=1\r", communication, 3500);
            }
            else if (e.MessageSend == m_Axis + "MotorOn=1\r")
            {
                DalvaTroCommunicator.Instance.Send(m_CommunicatorId, m_Axis + "Begin\r", communication, 3500);
            }
            else if (e.MessageSend == m_Axis + "Begin\r")
            {
                // Raised when the reply to Begin arrives, the last step of the chain started by
                // Start.
                if (MotiondEndedEvent != null)
                    MotiondEndedEvent(this, new SimpleEvent_EventArgs());
            }
        }
        void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    // Only received messages are handled; every other event type is ignored.
                    MessageReceived(e);
                    break;
                default:
                    break;
            }
        }
        public void GetMotionStat(string axis)
        {
            CommHandler communication = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (communication == null)
            {

                return;
            }

            // This uses the axis argument and not m_Axis, so polling status leaves the axis of a
            // running Start sequence unchanged.
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "MotionStat\r", communication, 3500);
        }
    }
}
