/*
 * Exposes the RS-232 port name and baud rate as properties that read and write straight through to
 * the ConnectionData object held by the base CommHandler.
 */
namespace Communication
{
    /// <summary>
    /// Used to handle an RS232 connection
    /// </summary>
    public class CommHandler_RS_232 : CommHandler
    {
        public string PortName
        {
            get { return m_ConnectionData.m_Rs232_PortName; }
            set { m_ConnectionData.m_Rs232_PortName = value; }
        }
        public int BaudRate
        {
            get { return m_ConnectionData.m_Rs232_BaudRate; }
            set { m_ConnectionData.m_Rs232_BaudRate = value; }
        }

        public CommHandler_RS_232(ConnectionData connectionData):base(connectionData)
        {
        }         
    }
}
