/*
 * Turns an event-table range and its cell texts into controller command strings and hands them to
 * a CommandListSender, which sends them and reports back through events. Start checks the range
 * against the table, builds the list and starts the send. The sender's ErrorEvent and
 * SendEndedEvent are passed on as this object's ErrorEvent and DownloadingEndedEvent, so callers
 * learn the outcome only through those two events.
 */
using System.Windows;
using System.Collections.Generic;

using GeneralServicesWithCommunication;
using SelneNia;
using UIDataControlsInteractionWithController;
using GeneralServicesForTools;


namespace FeedbackLib
{
    public class EventTableDownloader
    {
        private CommandListSender m_CommandListSender = null;

        public event SimpleEvent ErrorEvent = null;
        public event SimpleEvent DownloadingEndedEvent = null;

        public EventTableDownloader()
        {
            m_CommandListSender = new CommandListSender();
            m_CommandListSender.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            m_CommandListSender.SendEndedEvent += new SimpleEvent(SendEndedEventHandler);
        }

        public void Start( string axis, string eventTableStart, string eventTableEnd, List<List<string>> tableText)
        {
            int startIndex = 0;
            int lastIndex = 0;
            try
            {
                // If either index fails to convert, Start raises ErrorEvent and returns with
                // nothing sent.
                startIndex = Services.GetIntNumber(eventTableStart, "Tabel start index", true);
                lastIndex = Services.GetIntNumber(eventTableEnd, "Tabel end index", true);
            }
            catch
            {
                if (ErrorEvent != null)
                    ErrorEvent(this, new SimpleEvent_EventArgs());
                return;
            }

            if (startIndex != lastIndex)
            {
                int spaceNeeded = lastIndex - startIndex + 1;
                // The table must hold one row more than the range: start 10 and end 14 need 5
                // rows, so tableText.Count must be 6 or more. When start equals end, or end is
                // below start, this check passes and no data rows are sent.
                int availableSpace = (tableText.Count - 1);

                if (availableSpace < spaceNeeded)
                {
                    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(55),
                                                                MessBoxShowData.Instance.GetDataDescriptionByCode(124),
                                                                EDialogTheme.INFO,
                                                                "",
                                                                "",
                                                                false);
                    if (ErrorEvent != null)
                        ErrorEvent(this, new SimpleEvent_EventArgs());
                    return;
                }
            }


            List<string> commandList = new List<string>();
            commandList.Add(axis + "ETStart=" + eventTableStart + "\r");
            commandList.Add(axis + "ETEnd=" + eventTableEnd + "\r");
            // ETStart and ETEnd always go first, using the caller's original strings, and data
            // rows follow only for positive, unequal indices. Row k of tableText becomes
            // AGenData[start+k], so with start 10 the first row is sent as AGenData[10]. Only
            // column 0 of each row is read.
            if (startIndex > 0 && lastIndex > 0 && startIndex != lastIndex)
            {
                for (int i = startIndex; i <= lastIndex; i++)
                {
                    string cellValue = tableText[i - startIndex][0];
                    commandList.Add("AGenData[" + i.ToString() + "]=" + cellValue + "\r");
                }
            }
            m_CommandListSender.Send(commandList, true);
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (ErrorEvent != null)
                ErrorEvent(this, new SimpleEvent_EventArgs());
        }

        private void SendEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (DownloadingEndedEvent != null)
                DownloadingEndedEvent(this, new SimpleEvent_EventArgs());
        }

    } //End of public class EventTableDownloader
}
