using System;
using System.Linq;
using IxveDor;
using UIDataControlsInteractionWithController;
using Communication;
using System.Windows.Controls;
using GeneralServicesForTools;

namespace GeneralServicesWithCommunication
{
    /// <summary>
    /// Wraps single commands to the controller. Replies from the controller are split into error
    /// replies and ordinary results.
    /// </summary>
    public class SendOneMessage
    {
        #region Events...
        public event SimpleEvent ErrorEvent;
        public event DalvaTroCommunicatorEvent ServiceEndedEvent;
        public event SimpleEvent BeforeErrorHandlingEvent;
        public event SimpleEvent AfterErrorHandlingEvent;
        #endregion Events...

        private ulong m_CommunicatorId;

        public SendOneMessage()
        {
            // Registers once per instance, so every reply routed to this communicator id comes
            // back through DalvaTroCommunicatorEvent.
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, out m_CommunicatorId);
        }

        private void MessageReceived(DalvaTroCommunicatorEventArgs e)
        {
            // A reply counts as an error if "ERR" appears anywhere in it, not only at the start.
            if (e.MessageFromController.Contains("ERR"))
            {
                if (BeforeErrorHandlingEvent != null)
                {
                    BeforeErrorHandlingEvent(this, new SimpleEvent_EventArgs());
                }
                // The before and after events bracket the shared error handler, so listeners run
                // their setup and cleanup around it.
                Services services = new Services();
                services.HandlerErrorFromController(e, null); // handle the message error

                if (AfterErrorHandlingEvent != null)
                {
                    AfterErrorHandlingEvent(this, new SimpleEvent_EventArgs());
                }

                if (ErrorEvent != null)
                {
                    ErrorEvent(this, new SimpleEvent_EventArgs(e.MessageFromController));
                }
                // Error replies never raise ServiceEndedEvent; listeners get either ErrorEvent or
                // ServiceEndedEvent for a reply.
                return;
            }
            if (ServiceEndedEvent != null)
            {
                ServiceEndedEvent(this, e);
            }
        }

        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                // Send notifications are ignored; only replies carry data here.
                case DalvaTroCommunicatorEventArgs.EventType.Send:
                    break;
                case DalvaTroCommunicatorEventArgs.EventType.Receive:
                    MessageReceived(e);
                    break;
            }
        }

        /// <summary>
        /// Send a command message to the controller
        /// </summary>
        /// <param name="axis">Axis prefix of the command</param>
        /// <param name="message">The command message</param>
        public void SendMessage(string axis, string message)
        {
            CommHandler CurrentDevice = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (CurrentDevice == null)
            {
                // With no current connection the command is dropped silently and no event is
                // raised.
                return;
            }
            // Each command is the axis prefix plus the message, ended by a carriage return.
            string RelevantMessage = axis + message + "\r";
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, RelevantMessage, CurrentDevice, 3500);

        }

        public void SetMessageValue(string axis, string message, int value)
        {
            CommHandler currentDevice = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (currentDevice == null)
            {
                return;
            }
            // Builds an assignment such as axis "A", message "SP", value 100 giving "ASP=100\r".
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + message+"=" + value +  "\r", currentDevice, 3500);
        }

    }
}
