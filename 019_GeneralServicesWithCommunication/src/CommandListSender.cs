/*
 * Sends a list of command strings to the current controller connection one at a time, sending each
 * only after the reply to the one before it. Send registers with the shared communicator, resets
 * the index and sends the first command. Each accepted reply raises ReplyReceivedEvent and sends
 * the next command, and SendEndedEvent fires once the list runs out. A reply containing "ERR"
 * raises ErrorEvent and ends the run, and Stop makes later replies and sends do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveDor;
using Communication;
using UIDataControlsInteractionWithController;
using GeneralServicesForTools;

namespace GeneralServicesWithCommunication
{
    public class CommandListSender
    {
        #region Events...
        public event SimpleEvent ErrorEvent;
        public event SimpleEvent SendEndedEvent;
        public event DalvaTroCommunicatorEvent ReplyReceivedEvent;
        #endregion Events...

        private ulong m_CommunicatorId;
        private List<string> m_CommandsList;
        private int m_CommandsIndex;
        private bool m_IsStopped;
        private bool m_IsHandleErrorMessages;

        public void Send (List<string> commandsList, bool isHandleErrorMessages=true)
        {
            m_IsStopped = false;
            m_IsHandleErrorMessages = isHandleErrorMessages;
            // The communicator writes the id into m_CommunicatorId by ref, and SendNextCommand
            // passes it with every send.
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
            m_CommandsList = commandsList;
            m_CommandsIndex = 0;
            SendNextCommand();
        }

        private void SendNextCommand()
        {
            if (m_IsStopped)
            {
                return;
            }
            // An empty list raises SendEndedEvent at once. With three commands, indexes 0, 1 and 2
            // are sent, and after the third reply the index is 3, so the run ends.
            if (m_CommandsIndex >= m_CommandsList.Count)
            {
                if (SendEndedEvent != null)
                {
                    SendEndedEvent(this,new SimpleEvent_EventArgs());
                }
               return;
            }

            CommHandler CurrentDevice = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            // With no current connection the run stops silently, and neither SendEndedEvent nor
            // ErrorEvent is raised.
            if (CurrentDevice == null)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, m_CommandsList[m_CommandsIndex], CurrentDevice, 3500);
        }

        private void MessageReceived(DalvaTroCommunicatorEventArgs e)
        {
            if (m_IsStopped)
            {
                return;
            }
            // This is a case-sensitive substring test. When isHandleErrorMessages is false, error
            // replies are handled like any other reply and the run moves on.
            if (e.MessageFromController.Contains("ERR") && m_IsHandleErrorMessages)
            {
                 string ans = HandleControllerError(e); // handle the message error

                if (ErrorEvent != null)
                {
                    ErrorEvent(this, new SimpleEvent_EventArgs(ans));
                }
                return;
            }
            if (ReplyReceivedEvent != null)
            {
                ReplyReceivedEvent(this, e);
            }
            // The index only moves on after a reply that is not treated as an error.
            m_CommandsIndex++;
            SendNextCommand();
        }

        /// <summary>
        /// Hands an error reply to the shared error handler. Kept out of MessageReceived because the
        /// handler's signature names a WPF control, which Mono cannot load, so replies without an
        /// error still get through there.
        /// </summary>
        private string HandleControllerError(DalvaTroCommunicatorEventArgs e)
        {
            Services services = new Services();
            return services.HandlerErrorFromController(e, null);
        }

        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                // A timeout neither resends nor advances, so no further command goes out.
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    break;
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    MessageReceived(e);
                    break;
            }
        }

        public void Stop()
        {
            // Nothing is unregistered here, and a later Send clears the flag and starts again at
            // index 0.
            m_IsStopped = true;
        }
    }
}
