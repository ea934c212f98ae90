/*
 * Sends the lines of a parameters file to a controller one at a time and waits for each reply
 * before sending the next. Start registers with the shared DalvaTroCommunicator, connects if the
 * handler is closed, reads the file and sends the first line. Each reply then comes back through
 * DalvaTroCommunicatorEvent, which reports progress and sends the following line. m_FileDataIndex
 * is the cursor these methods share: an ERR reply moves it to the end so sending stops. A timeout
 * or a lost connection raises ErrorEvent without moving it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Communication;
using GeneralServicesForTools;
using Tester.Properties;
using IxveDor;
using ParametersHandling;

namespace TesterUnit
{    
    public class RunDownloadParametersTest
    {
        public event SimpleEvent ItemEndedEvent;

        public event SimpleEvent ErrorEvent;

        public event SimpleEvent DownloadEndedEvent;

        private CommHandler m_CommHandler;
        private int m_TimeToWaitForMessage;
        /// <summary>
        /// Percent of the progress bar that one acknowledged line is worth, as 100 divided by the
        /// line count, so a file of 4 lines gives 25 per reply and the 4 replies add up to 100.
        /// </summary>
        private double m_ProgressBarDelta;

        private List<string> m_FileDataList;
        private int m_FileDataIndex;
        /// <summary>
        /// Filled in by Register through ref and passed with each Send.
        /// </summary>
        private ulong m_CommunicatorId = 0;

        public void Start(CommHandler commHandler, int timeToWaitForMessage)
        {
            string filePath = @"PcSuiteData\ParametersForTest.par";

            Log4NetWrapper.Instance.LogInfo("RunDownloadParametersTest", "Start()", filePath);
            DalvaTroCommunicator.Instance.CommunicationNotOpentEvent += new SimpleEvent(CommunicationNotOpentEventHandler);
            DalvaTroCommunicator.Instance.DisconnectedEvent += new SimpleEvent(CommunicationDisconnectedEventHandler);
            DalvaTroCommunicator.Instance.Register(new IxveDor.DalvaTroCommunicatorEvent(DalvaTroCommunicatorEvent), ref m_CommunicatorId);
            
            m_CommHandler = commHandler;
            m_TimeToWaitForMessage = timeToWaitForMessage;
            // A failed connect raises ErrorEvent and returns before the file is read.
            if (!m_CommHandler.IsOpen)
            {
                bool isOk = DalvaTroCommunicator.Instance.Connect(m_CommHandler, false);
                if (!isOk)
                {
                    if (ErrorEvent != null)
                    {
                        ErrorEvent(this, new SimpleEvent_EventArgs());
                    }
                    return;
                }
            }

            InitParameterHandler(commHandler, filePath, timeToWaitForMessage);
        }

        private void InitParameterHandler(CommHandler commHandler, string filePath, int timeToWaitForMessage)
        {
            // Any exception while reading is reported as an invalid parameters file, and no line
            // is sent.
            try
            {
                ReadParametersFile(filePath);
            }
            catch
            {
                if (ErrorEvent != null)
                {
                    ErrorEvent(this, new SimpleEvent_EventArgs(Strings.Default.ParametersFileNotValid));
                }
                return;
            }

            m_FileDataIndex = 0;
            SendNextParameter();
        }

        private void ReadParametersFile(string filePath)
        {
            ParametersFileReader fileReader = new ParametersFileReader();
            m_FileDataList = fileReader.ReadAllParameters(filePath);

            // After this ErrorEvent, InitParameterHandler still continues, but SendNextParameter
            // sends nothing because index 0 is not below a count of 0.
            if (m_FileDataList.Count == 0)
            {
                if (ErrorEvent != null)
                {
                    ErrorEvent(this, new SimpleEvent_EventArgs(Strings.Default.ParametersFileNotValid));
                }
                return;
            }

            m_ProgressBarDelta = 100.0 / m_FileDataList.Count;
        }

        private void SendNextParameter()
        {
            // Past the last line nothing is sent, which ends the chain of replies both after the
            // final line and after an ERR reply.
            if (m_FileDataIndex >= m_FileDataList.Count)
            {
                return;
            }

            // Each line goes out terminated by a carriage return.
            string messageToCtrl = m_FileDataList[m_FileDataIndex] + "\r";
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, messageToCtrl, m_CommHandler, m_TimeToWaitForMessage);
        }

        private void HandleErrorEvent(string message)
        {
            if (ErrorEvent != null)
            {
                ErrorEvent(this, new SimpleEvent_EventArgs(message));
            }             
        }

        private void MsgReceivEvent(string message)
        {
            // Trim strips these characters only from the ends, so a reply such as "OK\r>" becomes
            // "OK".
            char[] charsToTrim = { '>', '\r' };
            message = message.Trim(charsToTrim);
            if (message.ToUpper().Contains("ERR"))
            {
                Log4NetWrapper.Instance.LogError("RunDownloadParametersTest", "MsgReceivEvent()", message);
                HandleErrorEvent(Strings.Default.ErrorMessageReceived);
                // With the cursor at the end, any later call to SendNextParameter sends nothing,
                // so the download stops at the failed line.
                m_FileDataIndex = (m_FileDataList.Count);
                return;
            }

            if (ItemEndedEvent != null)
            {
                ItemEndedEvent(this, new SimpleEvent_EventArgs(m_ProgressBarDelta.ToString()));
            }

            m_FileDataIndex++;
            SendNextParameter();
        }

        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    // MsgReceivEvent runs first, so ItemEndedEvent fires and the next line is sent
                    // before the end check below.
                    MsgReceivEvent(e.MessageFromController);
                    // The download counts as ended when the message just answered contains the
                    // last file line; a shorter line that the last line contains would not match,
                    // but an earlier line that contains the last one would match too soon.
                    // An ERR reply has already ended the test through ErrorEvent.
                    if (!e.MessageFromController.ToUpper().Contains("ERR") && e.MessageSend.Contains(m_FileDataList[m_FileDataList.Count - 1]))
                    {
                        if (this.DownloadEndedEvent != null)
                        {
                            DownloadEndedEvent(this, new SimpleEvent_EventArgs());
                        }
                    }
                    break;

                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    // The communicator's message text is passed on as the error, and the cursor
                    // does not move, so no further line is sent.
                    HandleErrorEvent(e.MessageFromController);
                    break;               
            }
        }

        private void CommunicationNotOpentEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            HandleErrorEvent("Communication not open");
        }

        private void CommunicationDisconnectedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            HandleErrorEvent("Communication disconnected");
        }
    }
}
