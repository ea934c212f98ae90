using GeneralServicesForTools;
using GeneralServicesWithCommunication;
using IxveDor;

namespace TuningLib
{
    /// <summary>
    /// Single tuning commands of the commutation, current-test and position pages, sent over the
    /// current connection. Replies come back through ServiceEndedEvent, ERR replies through
    /// ErrorEvent (as SendOneMessage raises them).
    /// </summary>
    public class TuningGeneralServices
    {
        public event SimpleEvent ErrorEvent;
        public event DalvaTroCommunicatorEvent ServiceEndedEvent;

        private SendOneMessage m_SendOneMessage;

        public TuningGeneralServices()
        {
            m_SendOneMessage = new SendOneMessage();
            m_SendOneMessage.ErrorEvent += (sender, e) => { if (ErrorEvent != null) ErrorEvent(this, e); };
            m_SendOneMessage.ServiceEndedEvent += (sender, e) => { if (ServiceEndedEvent != null) ServiceEndedEvent(this, e); };
        }

        /// <summary>
        /// Requests the commutation search (ComtMode[1]=1282, as the commutation page's Perform).
        /// </summary>
        public void CommutBegin(string axis)
        {
            m_SendOneMessage.SetMessageValue(axis, "ComtMode[1]", 1282);
        }

        /// <summary>
        /// Starts the current injection of the current test (InjectType=1).
        /// </summary>
        public void InjectType(string axis)
        {
            m_SendOneMessage.SetMessageValue(axis, "InjectType", 1);
        }

        /// <summary>
        /// Reads the commutation state (ComtMode[4]); the reply comes through ServiceEndedEvent.
        /// </summary>
        public void GetComtMode4(string axis)
        {
            m_SendOneMessage.SendMessage(axis, "ComtMode[4]");
        }

        /// <summary>
        /// Switches the commutation current test on (ComtMode[5]=1) or off (ComtMode[5]=0).
        /// </summary>
        public void GetComtMode5(string axis, bool isOn)
        {
            m_SendOneMessage.SetMessageValue(axis, "ComtMode[5]", isOn ? 1 : 0);
        }

        /// <summary>
        /// Reads the position reference (PosRef); the reply comes through ServiceEndedEvent.
        /// </summary>
        public void GetPosRef(string axis)
        {
            m_SendOneMessage.SendMessage(axis, "PosRef");
        }
    }
}
