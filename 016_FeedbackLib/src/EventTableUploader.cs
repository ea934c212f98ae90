/*
 * Reads a range of table values from a controller in two rounds of commands sent through one
 * CommandListSender. Start sends the axis-prefixed ETStart and ETEnd queries, and their replies,
 * trimmed and parsed as integers, set the index range. When that first batch ends, one AGenData[i]
 * query is sent per index in the range, and each trimmed reply is appended as text. When the
 * second batch ends, UploadingEndedEvent carries the range and the collected values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GeneralServicesWithCommunication;
using GeneralServicesForTools;
using IxveDor;


namespace FeedbackLib
{
    public class EventTableUploader
    {
        private int m_GenDataStartIndex;
        private int m_GenDataEndIndex;
        private CommandListSender m_CommandListSender;
        private List<string> m_UploadedTableValues;
        /// <summary>
        /// Stays true while the ETStart/ETEnd batch is in flight, so SendEndedEventHandler can tell
        /// the first batch's end from the data batch's end.
        /// </summary>
        private bool m_IsUploaindStartEndIndexes;

        public event SimpleEvent ErrorEvent;
        public event EventTableUploaderEvent UploadingEndedEvent;

        public EventTableUploader()
        {
            m_CommandListSender = new CommandListSender();
            m_CommandListSender.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            m_CommandListSender.SendEndedEvent += new SimpleEvent(SendEndedEventHandler);
            m_CommandListSender.ReplyReceivedEvent += new DalvaTroCommunicatorEvent(ReplyReceivedEventHandler);
        }

        public void Start(string axis)
        {
            m_IsUploaindStartEndIndexes = true;
            List<string> commandStringList = new List<string>();
            commandStringList.Add(axis + "ETStart\r");
            commandStringList.Add(axis + "ETEnd\r");
            m_CommandListSender.Send(commandStringList, true);
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (ErrorEvent != null)
            {
                ErrorEvent(this, new SimpleEvent_EventArgs());
            }
        }

        private void ReplyReceivedEventHandler(object sender, DalvaTroCommunicatorEventArgs e)
        { 
            // Trims carriage returns and '>' from both ends of the reply before it is parsed or
            // stored.
            char[] charsToTrim = {'\r','>'};
            string result = e.MessageFromController.Trim(charsToTrim);
            Int32 number;
            // If the reply doesn't parse, number is left at zero, and UploadTableData treats a
            // zero index as the end of the upload.
            Int32.TryParse(result, out number);

            if (e.MessageSend.Contains("ETStart"))
            {
                m_GenDataStartIndex = number;
                return;
            }

            if (e.MessageSend.Contains("ETEnd"))
            {
                m_GenDataEndIndex = number;
                return;
            }

            // These replies come from the AGenData[...] queries, which are sent only after
            // UploadTableData has created the list.
            if (e.MessageSend.Contains("GenData"))
            {
                m_UploadedTableValues.Add(result);
            }
        }

        private void SendEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // At the end of the first batch, the data upload starts instead of completion being
            // reported.
            if (m_IsUploaindStartEndIndexes)
            {
                m_IsUploaindStartEndIndexes = false;
                UploadTableData();
                return;
            }

            if (UploadingEndedEvent != null)
            {
                UploadingEndedEvent(this, new EventTableUploader_EventArgs(m_GenDataStartIndex, m_GenDataEndIndex, m_UploadedTableValues));
            }
        }

        private void UploadTableData()
        {
            // An empty range, or a zero for either index (zero also results from an unparsable
            // reply), ends the upload at once. An empty list is passed then.
            if ((m_GenDataStartIndex == m_GenDataEndIndex)
                || (m_GenDataStartIndex == 0)
                || (m_GenDataEndIndex == 0))
            {
                m_UploadedTableValues = new List<string>();
                if (UploadingEndedEvent != null)
                {
                    UploadingEndedEvent(this, new EventTableUploader_EventArgs(m_GenDataStartIndex, m_GenDataEndIndex, m_UploadedTableValues));
                }
                return;
            }

            List<string> commandStringList = new List<string>();

            // The range is inclusive: a start of 5 and an end of 8 queue four queries, for indexes
            // 5, 6, 7 and 8.
            for (int index = m_GenDataStartIndex; index <= m_GenDataEndIndex; index++)
            {
                commandStringList.Add("AGenData[" + index.ToString() + "]\r");
            }
            
            // A new list for each upload keeps values from an earlier run out of this run's event.
            m_UploadedTableValues = new List<string>();
            m_CommandListSender.Send(commandStringList, true);
        }
    }
}
