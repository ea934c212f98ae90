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
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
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
                HandleControllerError(e); // handle the message error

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
                // Timeouts are ignored; only replies carry data here.
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    break;
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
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
