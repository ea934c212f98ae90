/*
 * Plain data record bundling a message text with an id, a timeout value and a comm handler; the
 * constructor only copies its four arguments into public fields.
 */
namespace IxveDor
{
    using Communication;

    public class DalvaTroCommunicatorCurrentMessage
    {
        public ulong Id;
        public string Message;
        public double Timeout;
        public CommHandler TheCommHandler;

        public DalvaTroCommunicatorCurrentMessage(ulong id, string message, double timeout, CommHandler commHandler)
        {
            this.Id = id;
            this.Message = message;
            this.Timeout = timeout;
            this.TheCommHandler = commHandler;
        }
    }
}
