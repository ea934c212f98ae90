/*
 * Reads a table of values from a controller by sending one query per cell through the shared
 * DalvaTroCommunicator singleton and collecting the replies. The constructor registers a callback
 * and builds every query for the given number of rows. Start clears the collected data and sends
 * the first query, and each reply reaching DalvaTroCommunicatorEvent is stored and triggers the
 * next query. Replies are grouped into rows of one entry per column name and exposed through
 * TableData. An error reply or a timeout stops the sequence and raises ErrorEvent with the failing
 * row and column, while answering every query raises UploadEndedEvent.
 */
using System;
using System.Collections.Generic;
using IxveDor;
using Communication;
using GeneralServices;
using GeneralServicesForTools;
using SelneNia;


namespace BraroFen
{
    public class TableDataUploader
    {
        /// <summary>
        /// Raised once every query has been answered, and raised at once when rowCount is zero or
        /// there are no column names.
        /// </summary>
        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent ErrorEvent;

        /// <summary>
        /// messagesList holds one name per column in column order; rowCount sets how many rows are
        /// queried.
        /// </summary>
        public TableDataUploader(List<string> messagesList, int rowCount)
        {
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
            m_OriginalMessagesList = messagesList;
            InitMessageList(messagesList, rowCount);
        }

        /// <summary>
        /// Builds the queries in row-major order as "A&lt;name&gt;\r", with a 1-based "[row]" after
        /// the name only when rowCount is greater than 1. Example: names "X" and "Y" with rowCount
        /// 2 give "AX[1]\r", "AY[1]\r", "AX[2]\r", "AY[2]\r".
        /// </summary>
        private void InitMessageList(List<string> messagesList, int rowCount)
        {
            m_MessagesList = new List<string>();

            for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                for (int messageIndex = 0; messageIndex < messagesList.Count; messageIndex++ )
                {
                    string message = "A" + messagesList[messageIndex];

                    if (rowCount > 1)
                    {
                        message = message + "[" + (rowIndex + 1).ToString() + "]";
                    }

                    message = message + "\r";
                    m_MessagesList.Add(message);
                }
            }
        }

        /// <summary>
        /// Each call starts a new table from the first query, while the query list built by the
        /// constructor is kept, so Start can be run again on the same instance.
        /// </summary>
        public void Start()
        {
            m_TableData = new List<List<string>>();
            m_TableRow = null;
            m_MessagesIndex = 0;
            SendNextMessage();
        }

        private void SendNextMessage()
        {
            // All queries have been answered, so TableData now holds rowCount complete rows.
            if (m_MessagesIndex >= m_MessagesList.Count)
            {
                if (UploadEndedEvent != null)
                {
                    UploadEndedEvent(this, new SimpleEvent_EventArgs());
                }

                return;
            }

            CommHandler commHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);

            if (commHandler == null)
            {
                // With no current connection the read stops, and the caller gets ErrorEvent with no
                // cell in it.
                if (ErrorEvent != null)
                {
                    ErrorEvent(this, new SimpleEvent_EventArgs("Communication not open"));
                }
                return;
            }

            // The reply comes back through DalvaTroCommunicatorEvent, which stores it and calls
            // this method again for the next query.
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, m_MessagesList[m_MessagesIndex], commHandler);
        }

        /// <summary>
        /// Shows an error dialog and skips it for "Timeout". Text containing "PC Suite ERROR:" is
        /// shown as it is. Otherwise the dialog shows the raw reply, the trimmed query with "
        /// returned error", and the description looked up from the error code. If the lookup throws
        /// FormatException, the dialog shows only the raw reply.
        /// </summary>
        private void ShowErrorMessage(string messageSend, string errorMessage)
        {
            if (errorMessage == "Timeout")
            {
                return;
            }

            string errorDescription = errorMessage;

            if (!errorMessage.Contains("PC Suite ERROR:"))
            {
                int errorCode = ControllerErrorInterpreter.Instance.GetErrorCodeFromErrorString(errorMessage);

                char[] charsToTrim = { '>', '\r' };
                messageSend = messageSend.Trim(charsToTrim);

                errorDescription = messageSend + " returned error\r\n";

                try
                {
                    errorDescription += ControllerErrorInterpreter.Instance.GetErrorDescriptionByCode(errorCode);
                }
                catch (FormatException)
                {
                    errorDescription = null;
                }

                if (errorDescription == null)
                {
                    errorDescription = "\r\n" + errorMessage + "\r\n";
                }
                else
                {
                    errorDescription = errorMessage + "\r\n" + errorDescription;
                }
            }

            ModalDialogHandler.Instance.ShowModalWindow
            (
                MessBoxShowData.Instance.GetHeaderDescriptionByCode(50),
                errorDescription,
                EDialogTheme.ERROR
            );
        }

        /// <summary>
        /// On error the index is not advanced, so no more queries go out and any partly filled row
        /// is left out of TableData.
        /// </summary>
        private void MessageReceived(DalvaTroCommunicatorEventArgs e)
        {
            // A timeout takes the error path too, as "Timeout" (no dialog, but ErrorEvent).
            bool isTimeout = e.TheEventType == DalvaTroCommunicatorEventArgs.EventType.Timeout;
            if (isTimeout || e.MessageFromController.Contains("ERR"))
            {
                ShowErrorMessage(e.MessageSend, isTimeout ? "Timeout" : e.MessageFromController);

                int rowIndex = GetIndexFromMessage(e.MessageSend);

                int currentMessageIndex = 0;

                // The column is the first name, in list order, whose text occurs in the sent
                // query; it is 0 when no name matches.
                for (int i = 0; i < m_OriginalMessagesList.Count; i++)
                {
                    if (e.MessageSend.Contains(m_OriginalMessagesList[i]))
                    {
                        currentMessageIndex = i;
                        break;
                    }
                }

                // Example: "AY[2]\r" failing with "Y" at column 1 gives "1, 1".
                string error = rowIndex.ToString() + ", " + currentMessageIndex.ToString();

                if (ErrorEvent != null)
                {
                    ErrorEvent(this, new SimpleEvent_EventArgs(error));
                }

                return;
            }

            if (m_TableRow == null)
            {
                m_TableRow = new List<string>();
            }

            char[] charsToTrim2 = { '\r', '>' };
            // Any '\r' and '>' at either end of the reply are removed, and the remaining text is
            // stored as the cell value without parsing.
            string receivedValue = e.MessageFromController.Trim(charsToTrim2);

            m_TableRow.Add(receivedValue);

            // A row closes after the reply to the last column's query, so every row gets one
            // entry per column.
            if ((m_MessagesIndex + 1) % m_OriginalMessagesList.Count == 0)
            {
                m_TableData.Add(m_TableRow);
                m_TableRow = null;
            }

            m_MessagesIndex++;

            SendNextMessage();
        }

        /// <summary>
        /// Returns the 0-based row taken from "[n]", or -1 when the brackets are missing or not
        /// numeric; "AX[12]\r" gives 11.
        /// </summary>
        private int GetIndexFromMessage(string sendMessage)
        {
            int elementStartStringIndex = sendMessage.IndexOf("[");

            if (elementStartStringIndex < 0)
            {
                return -1;
            }

            int elementStopStringIndex = sendMessage.IndexOf("]");

            if (elementStopStringIndex < 0)
            {
                return -1;
            }

            elementStartStringIndex++;

            string elementStr = sendMessage.Substring(elementStartStringIndex, elementStopStringIndex - elementStartStringIndex);

            int elementIndex;
            bool conversionSucceeded = int.TryParse(elementStr, out elementIndex);

            if (!conversionSucceeded)
            {
                return -1;
            }

            return (elementIndex - 1);
        }

        /// <summary>
        /// Only MessageReceived and Timeout events are passed on; every other event type is
        /// ignored.
        /// </summary>
        private void DalvaTroCommunicatorEvent(
            object sender,
            DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    MessageReceived(e);
                    break;
            }
        }

        /// <summary>
        /// Null until Start is called, then filled row by row during the upload, so it is complete
        /// only after UploadEndedEvent.
        /// </summary>
        public List<List<string>> TableData
        {
            get
            {
                return m_TableData;
            }
        }

        public List<List<string>> TableDataAbsTrgt
        {
            get
            {
                return m_TableDataAbsTrgt;
            }
        }

        /// <summary>
        /// Column names, used to build the queries, to size each row and to map a failed query back
        /// to its column.
        /// </summary>
        private List<string> m_OriginalMessagesList;
        private List<string> m_MessagesList;
        private int m_MessagesIndex;
        /// <summary>
        /// Filled in by Register and passed with each Send to identify this instance.
        /// </summary>
        ulong m_CommunicatorId;

        List<List<string>> m_TableData;
        /// <summary>
        /// The row being filled from replies; it is null between rows so that the next reply starts
        /// a new list.
        /// </summary>
        List<string> m_TableRow;

        List<List<string>> m_TableDataAbsTrgt;
        List<string> m_TableRowAbsTrgt;
    }
}
