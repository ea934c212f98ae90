/*
 * Sends a list of controller command strings one at a time, sending each next command only after
 * the previous one is answered. Send registers with the DalvaTroCommunicator singleton, resets the
 * index and sends the first entry. Replies arrive through DalvaTroCommunicatorEvent, which
 * advances on a normal reply and raises ErrorEvent on an error reply or a timeout. SendEndedEvent
 * fires once the index passes the last entry. Stop only sets a flag, after which replies and
 * timeouts are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveDor;
using GeneralServicesForTools;
using UIDataControlsInteractionWithController;
using Communication;

namespace IdentificationLib
{
    public class SendPreIdentification
    {
        public event SimpleEvent ErrorEvent;
        public event SimpleEvent SendEndedEvent;

        /// <summary>
        /// Id filled in by Register and passed with every Send call.
        /// </summary>
        private ulong m_CommunicatorId;
        private List<string>  m_PreIdentificationCommandsList;
        private int m_PreIdentificationCommandsIndex;
        /// <summary>
        /// Set by Stop and cleared by Send; checked before each send and on each reply or timeout.
        /// </summary>
        private bool m_IsStopped;

        public void Send(List<string> preIdentificationCommandsList)
        {
            m_IsStopped = false;
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
            m_PreIdentificationCommandsList = preIdentificationCommandsList;

            m_PreIdentificationCommandsIndex = 0;

            SendNextCommand();
        }

        private void SendNextCommand()
        {
            if (m_IsStopped)
            {
                return;
            }

            // An empty list ends at once with SendEndedEvent, and no command is sent.
            if (m_PreIdentificationCommandsIndex >= m_PreIdentificationCommandsList.Count)
            {
                if (SendEndedEvent != null)
                    SendEndedEvent(this, new SimpleEvent_EventArgs());
                return;
            }

            CommHandler communication;
            communication = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);

            // With no current connection nothing is sent and neither event fires, so the sequence
            // halts here without notice.
            if (communication == null)
            {
                return;
            }

            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, m_PreIdentificationCommandsList[m_PreIdentificationCommandsIndex], communication, 3500);
        }

        private void MessageReceived(DalvaTroCommunicatorEventArgs e)
        {
            if (m_IsStopped == true)
            {
                return;
            }
            // Any reply containing ERR stops the sequence: the index is not incremented, so no
            // later command is sent.
            if (e.MessageFromController.Contains("ERR"))
            {
                HandleControllerError(e);

                if (ErrorEvent != null)
                {
                    ErrorEvent(this, new SimpleEvent_EventArgs(e.MessageFromController));
                }
                return;
            }
            
            // The index moves only after a reply, keeping one command in flight at a time.
            m_PreIdentificationCommandsIndex++;
            SendNextCommand();           
        }

        /// <summary>
        /// Kept apart so the caller still runs where WPF cannot load (the test host under Mono).
        /// </summary>
        private static void HandleControllerError(DalvaTroCommunicatorEventArgs e)
        {
            new Services().HandlerErrorFromController(e, null);
        }

        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    // A command left unanswered ends the sequence on ErrorEvent, as an error reply
                    // does.
                    if (!m_IsStopped && ErrorEvent != null)
                    {
                        ErrorEvent(this, new SimpleEvent_EventArgs("Timeout"));
                    }
                    break;
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    MessageReceived(e);
                    break;
            }
        }

        public void Stop()
        {
            m_IsStopped = true;
        }
    }
}
