/*
 * Event data for communicator clients: whether a reply arrived or the wait timed out, the reply
 * text, and the command it answers, which GetControllerIdentity uses to choose how to parse the
 * reply.
 */
namespace IxveDor
{
    using System;

    public class DalvaTroCommunicatorEventArgs : EventArgs
    {
        public DalvaTroCommunicatorEventArgs.EventType TheEventType;
        public string MessageFromController;
        public string MessageSend;

        public DalvaTroCommunicatorEventArgs(DalvaTroCommunicatorEventArgs.EventType theEventType, string messageFromController, string messageSend)
        {
            this.TheEventType = theEventType;
            this.MessageFromController = messageFromController;
            this.MessageSend = messageSend;
        }

        public enum EventType
        {
            MessageReceived,
            Timeout
        }
    }
}
