/*
 * Reads the controller's error log: ErrLog[1..64] holds eight entries of eight values, the first
 * of each being the error code. The eight codes are read one after the other on the given link,
 * and ErrorLogReadyEvent gets one line per logged error, in the controller's order:
 * "n: code - description".
 */
using System;
using System.Text;
using Communication;
using GeneralServices;
using GeneralServicesForTools;
using IxveDor;

namespace StatusesLibrary
{
    /// <summary>
    /// Runs one request at a time. Start sends the first request, and each reply that arrives in
    /// the handler sends the next one. The fields below therefore describe a single run, which
    /// Start resets.
    /// </summary>
    public class ErrorLogReader
    {
        /// <summary>
        /// Eight entries of eight values make the 64 slots of ErrLog, but only the first value of
        /// each entry is asked for.
        /// </summary>
        private const int ENTRIES = 8;
        private const int VALUES_PER_ENTRY = 8;

        public event SimpleEvent ErrorLogReadyEvent;
        public event SimpleEvent ErrorEvent;

        /// <summary>
        /// Set by Register in Start. The send uses it, and it is unregistered on both the ready
        /// path and the failure path.
        /// </summary>
        private ulong m_CommunicatorId;
        private CommHandler m_CommHandler;
        private int m_Timeout;
        /// <summary>
        /// Counts the entries answered so far. After its increment it is also the 1-based entry
        /// number written into the log.
        /// </summary>
        private int m_EntryIndex;
        private StringBuilder m_Log;

        public void Start(CommHandler commHandler, int timeoutMs)
        {
            m_CommHandler = commHandler;
            m_Timeout = timeoutMs;
            m_EntryIndex = 0;
            m_Log = new StringBuilder();
            // Registering must come before the first send, since the reply to that send arrives
            // only through this handler.
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
            SendNext();
        }

        private void SendNext()
        {
            // After the eighth reply the reader unregisters first and then hands over the whole
            // log. The log is empty when every code was 0.
            if (m_EntryIndex >= ENTRIES)
            {
                DalvaTroCommunicator.Instance.UnRegister(m_CommunicatorId);
                if (ErrorLogReadyEvent != null)
                    ErrorLogReadyEvent(this, new SimpleEvent_EventArgs(m_Log.ToString()));
                return;
            }

            // Entry n starts at slot n*8+1, so entry 0 reads AErrLog[1], entry 1 reads AErrLog[9]
            // and entry 7 reads AErrLog[57]. The axis letter is always A.
            int slot = m_EntryIndex * VALUES_PER_ENTRY + 1;
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "AErrLog[" + slot + "]\r", m_CommHandler, m_Timeout);
        }

        private void Fail(string message)
        {
            DalvaTroCommunicator.Instance.UnRegister(m_CommunicatorId);
            if (ErrorEvent != null)
                ErrorEvent(this, new SimpleEvent_EventArgs(message));
        }

        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            // A timeout ends the whole read. The sent command is reported without its carriage
            // return, and no partial log is handed out.
            if (e.TheEventType == DalvaTroCommunicatorEventArgs.EventType.Timeout)
            {
                Fail("Timeout: " + e.MessageSend.Trim('\r'));
                return;
            }

            // A reply such as ">12\r" becomes "12". An error reply, or one that is not an integer,
            // stops the read and the reply itself is reported.
            string reply = e.MessageFromController.Trim('>', '\r');
            int code;
            if (reply.Contains("ERR") || !int.TryParse(reply, out code))
            {
                Fail(reply);
                return;
            }

            // The increment comes before the append, so the first entry is logged as "1: ...". An
            // entry with code 0 still advances the count but adds no line.
            m_EntryIndex++;
            if (code != 0)
            {
                string description;
                try
                {
                    description = ControllerErrorInterpreter.Instance.GetErrorDescriptionByCode(code);
                }
                catch (FormatException)
                {
                    // If the lookup throws FormatException the line holds only the number and the
                    // code. For example, code 5 at entry 3 gives "3: 5\r\n".
                    description = null;
                }
                m_Log.Append(m_EntryIndex + ": " + code + (description == null ? "" : " - " + description) + "\r\n");
            }
            // The next request is chained from inside the reply handler. After entry eight this
            // call ends the run.
            SendNext();
        }
    }
}
