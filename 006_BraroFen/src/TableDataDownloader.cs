/*
 * Writes a table of values to a controller as a chain of assignment commands, one per cell, sent
 * through the shared DalvaTroCommunicator singleton. The constructor keeps the column names and
 * registers a callback. Start turns the rows into command strings and sends the first one. Each
 * reply or timeout that reaches DalvaTroCommunicatorEvent either sends the next command or ends
 * the chain, so only one command is in flight at a time, tracked by m_MessagesIndex. An error
 * reply raises ErrorEvent naming the failing row and column, and getting past the last command
 * raises DownloadEndedEvent.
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
    public class TableDataDownloader
    {
        /// <summary>
        /// Raised once every command has been answered without error, and raised at once when the
        /// table has no cells.
        /// </summary>
        public event SimpleEvent DownloadEndedEvent;
        /// <summary>
        /// Carries either "Communication not open" or a "row, column" text naming the cell whose
        /// command failed; the row is -1 for single-row tables.
        /// </summary>
        public event SimpleEvent ErrorEvent;

        /// <summary>
        /// messagesList holds one name per table column, in column order; registration here must
        /// happen before Start so that replies reach this instance.
        /// </summary>
        public TableDataDownloader(List<string> messagesList)
        {
            // With a null or empty list the constructor returns before storing the list or
            // registering, so no replies are routed to this instance.
            if ((messagesList == null) || (messagesList.Count == 0))
            {
                if (DownloadEndedEvent != null)
                {
                    DownloadEndedEvent(this, new SimpleEvent_EventArgs());
                }

                return;
            }

            m_OriginalMessagesList = messagesList;
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
        }

        /// <summary>
        /// Builds the commands in row-major order as "A&lt;name&gt;=&lt;int&gt;\r", with a 1-based
        /// "[row]" after the name only when the table has more than one row. A row may not have
        /// more cells than there are column names, because the column index is used to pick from
        /// m_OriginalMessagesList. Example: a single row with column "TempFact" and cell "1.5"
        /// gives "ATempFact=98304\r"; two rows with column "X" and cell "7" in the second row give
        /// "AX[2]=7\r".
        /// </summary>
        private void InitMessageList(List<List<string>> tableData)
        {
            m_MessagesList = new List<string>();

            for (int rowCounter = 0; rowCounter < tableData.Count; rowCounter++)
            {
                List<string> rowList = tableData[rowCounter];

                for (int columnsCounter = 0; columnsCounter < rowList.Count; columnsCounter++)
                {
                    double cellValue;
                    // A cell that does not parse leaves cellValue at 0 and is sent as 0 rather
                    // than skipped.
                    double.TryParse(rowList[columnsCounter], out cellValue);

                    // These six columns are sent scaled by 65536 so that fractional values survive
                    // the integer conversion below; for example 0.25 becomes 16384.
                    if
                    (
                        (m_OriginalMessagesList[columnsCounter] == "IgnitTableA") || 
                        (m_OriginalMessagesList[columnsCounter] == "IgnitTableB") || 
                        (m_OriginalMessagesList[columnsCounter] == "TempFact") || 
                        (m_OriginalMessagesList[columnsCounter] == "IgnitVInFact") || 
                        (m_OriginalMessagesList[columnsCounter] == "VinFact") || 
                        (m_OriginalMessagesList[columnsCounter] == "PressFact")
                    )
                    {
                        cellValue = cellValue * 65536;
                    }

                    string message = "A" + m_OriginalMessagesList[columnsCounter];
                    if (tableData.Count > 1)
                    {
                        message = message + "[" + (rowCounter + 1).ToString() + "]";
                    }

                    // The cast truncates toward zero, so 2.9 is sent as 2.
                    message = message + "=" + (((int)cellValue).ToString()) + "\r";
                    m_MessagesList.Add(message);
                }
            }
        }

        /// <summary>
        /// Rebuilds the command list from tableData and restarts at the first command; the rest are
        /// sent one at a time from the reply handler.
        /// </summary>
        public void Start(List<List<string>> tableData)
        {
            InitMessageList(tableData);
            m_MessagesIndex = 0;
            SendNextMessage();
        }

        private void SendNextMessage()
        {
            // An index past the last command means every command has been acknowledged.
            if (m_MessagesIndex >= m_MessagesList.Count)
            {
                if (DownloadEndedEvent != null)
                {
                    DownloadEndedEvent(this, new SimpleEvent_EventArgs());
                }

                return;
            }

            CommHandler commHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);

            if (commHandler == null)
            {
                // With no current connection the write stops, and the caller gets ErrorEvent with no
                // cell in it.
                if (ErrorEvent != null)
                {
                    ErrorEvent(this, new SimpleEvent_EventArgs("Communication not open"));
                }
                return;
            }

            // The reply to this command comes back through DalvaTroCommunicatorEvent, which
            // advances the index and calls this method again.
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, m_MessagesList[m_MessagesIndex], commHandler);
        }

        /// <summary>
        /// Shows an error dialog, and returns without one for "Timeout". Text that already contains
        /// "PC Suite ERROR:" is shown unchanged. Otherwise the controller's error code is looked
        /// up, and the dialog shows the raw reply, then the sent command with '&gt;' and '\r'
        /// trimmed from both ends plus " returned error", then the description. If the lookup
        /// throws FormatException, the dialog shows only the raw reply between line breaks.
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
        /// On error the index is not advanced and nothing more is sent, so the download stops at
        /// the failing cell.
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
                // command; it stays 0 when no name matches.
                for (int i = 0; i < m_OriginalMessagesList.Count; i++)
                {
                    if (e.MessageSend.Contains(m_OriginalMessagesList[i]))
                    {
                        currentMessageIndex = i;
                        break;
                    }
                }

                // Example: sending "AX[3]=5\r" with "X" at column 2 gives "2, 2".
                string error = rowIndex.ToString() + ", " + currentMessageIndex.ToString();

                if (ErrorEvent != null)
                {
                    ErrorEvent(this, new SimpleEvent_EventArgs(error));
                }

                return;
            }

            m_MessagesIndex++;

            SendNextMessage();
        }

        /// <summary>
        /// Returns the 0-based row from the "[n]" part of a command, or -1 when there are no
        /// brackets or the text between them is not an integer. Example: "AX[12]=4\r" yields "12",
        /// which is returned as 11.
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
        /// Column names in table column order, used both to build the commands and to map a failed
        /// command back to its column.
        /// </summary>
        private List<string> m_OriginalMessagesList;
        private List<string> m_MessagesList;
        private int m_MessagesIndex;
        /// <summary>
        /// Filled in by Register and passed with each Send to identify this instance.
        /// </summary>
        ulong m_CommunicatorId;
    }
}
