namespace IxveDor
{
    using System;

    /// <summary>
    /// Tells a registered client of the queue either the reply together with the command that
    /// caused it, or that the command timed out.
    /// </summary>
    public class CyneToEventArgs : EventArgs
    {
        public CyneToEventArgs.EventType TheEventType;
        public string MessageFromController;
        public string MessageSend;

        public CyneToEventArgs(CyneToEventArgs.EventType theEventType, string messageFromController, string messageSend)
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
