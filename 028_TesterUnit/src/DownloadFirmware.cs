/*
 * Drives a firmware download as a reply-driven state machine over the shared
 * DalvaTroCommunicator. The caller loads the file lines and the expected version with
 * ReadFileData, then calls StartDownload, which sends the download command. Each controller reply
 * reaches MsgReceivEventHandlerFunc through the registered callback and is judged against
 * m_DownloadFwStage; depending on the stage, the handler sends the password, the next file line or
 * the version request. An unexpected reply, a timeout or a closed link goes through HandleError,
 * which resets the stage and raises ErrorEvent. A matching version ends the download with
 * ProcessStopedEvent.
 */
using System;
using System.Linq;

using System.IO.Ports;
using System.IO;

using Communication;
using System.Threading;
using GeneralServicesForTools;
using IxveDor;

namespace TesterUnit
{
    public class DownloadFirmware
    {
        /// <summary>
        /// Prefix that Send adds to the password and file lines. It is set only for CAN links, and
        /// only after the download command has been sent, so that first command always goes out
        /// without it.
        /// </summary>
        private string m_FrimwareModeIndicator = "";
        #region enum DownloadFwStage

        /// <summary>
        /// Marks which reply the state machine is waiting for. While the stage is None, incoming
        /// replies are ignored.
        /// </summary>
        public enum DownloadFwStage
        {
            None,
            DownloadCommand,
            Password,
            FileLine,
            VersionRequest
        }

        #endregion

        #region public event SimpleEvent ProcessStopedEvent

        /// <summary>
        /// Raised only on successful completion and carries the trimmed version reply. Stopping
        /// through an error or through Stop never raises it.
        /// </summary>
        public event SimpleEvent ProcessStopedEvent;

        #endregion

        #region public event SimpleEvent StartSendFileEvent

        /// <summary>
        /// Raised once, when the password is accepted and before the first file line is sent.
        /// </summary>
        public event SimpleEvent StartSendFileEvent;

        #endregion

        #region public event SimpleEvent LineSendEvent

        /// <summary>
        /// Raised after each file line is sent, so subscribers can count progress against
        /// GetNumOfFileLines.
        /// </summary>
        public event SimpleEvent LineSendEvent;

        #endregion

        #region public event SimpleEvent PasswordSendEvent

        public event SimpleEvent PasswordSendEvent;

        #endregion

        #region public event SimpleEvent ErrorEvent

        public event SimpleEvent ErrorEvent;

        #endregion

        private CommHandler m_CommHandler;

        #region private int m_WaitForReplayTimeout

        /// <summary>
        /// Reply timeout used by Send. It holds the regular action time, except for the password
        /// reply, when it is 10000 ms; SendFileLine restores the regular value.
        /// </summary>
        private int m_WaitForReplayTimeout;

        #endregion

        #region private string[] m_FileLines

        private string[] m_FileLines;

        #endregion

        #region private DownloadFwStage m_DownloadFwStage

        private DownloadFwStage m_DownloadFwStage;

        #endregion

        #region int m_FileCurrentLineIndex

        /// <summary>
        /// Index of the next line to send; StartDownload resets it to 0.
        /// </summary>
        private int m_FileCurrentLineIndex;

        #endregion

        #region private string m_Password

        private string m_Password;

        #endregion

        #region private string m_FirmwareVersion

        private string m_FirmwareVersion;

        #endregion

        #region public void StartDownload(CommHandler commHandler, string password, int timeToWaitForRegularAction)

        private int m_TimeToWaitForRegularAction;

        /// <summary>
        /// Requires ReadFileData to have run first, because SendFileLine reads m_FileLines and the
        /// version check reads m_FirmwareVersion. The stage is set before sending, so the first
        /// reply is matched against DownloadCommand.
        /// </summary>
        public void StartDownload(CommHandler commHandler, string password, int timeToWaitForRegularAction)
        {
            m_CommHandler = commHandler;
            m_Password = password;
            m_TimeToWaitForRegularAction = timeToWaitForRegularAction;
            m_WaitForReplayTimeout = m_TimeToWaitForRegularAction;
            DalvaTroCommunicator.Instance.CommunicationNotOpentEvent += new SimpleEvent(CommunicationNotOpentEventHandler);
            DalvaTroCommunicator.Instance.Register(new DalvaTroCommunicatorEvent(DalvaTroCommunicatorEvent), ref m_CommunicatorId);
            m_DownloadFwStage = DownloadFwStage.DownloadCommand;
            m_FileCurrentLineIndex = 0;
            // A download before this one on a CAN link left the prefix set.
            m_FrimwareModeIndicator = "";
            Send("AdownloadFW\r");
            if (m_CommHandler.CommType == CommHandler.CommTypes.CAN)
            {
                m_FrimwareModeIndicator = "@#Firmware:";
            }
        }

        #endregion

        #region public void ReadVersionFile(string filePath)

        public void ReadVersionFile(string filePath)
        {
            // The version file has the hex file's name with a .ver extension. Its first line is a
            // number in thousandths, so "1234" becomes "1.234", formatted with three decimals. A
            // first line that does not parse gives 0.000.
            filePath = filePath.Replace(".hex", ".ver");
            StreamReader sr = new StreamReader(filePath);
            double value = 0;
            double.TryParse(sr.ReadLine(), out value);
            sr.Close();
            value = value / 1000;
            m_FirmwareVersion = value.ToString("F03");
        }

        #endregion

        #region public void ReadFileData(string filePath)

        public void ReadFileData(string filePath)
        {
            StreamReader sr = new StreamReader(filePath);
            // Reads the whole file into a buffer sized by the stream length, then splits it on
            // CRLF and drops empty entries. As a result, blank lines are never sent, and a file
            // with bare LF endings becomes a single line.
            char[] fileDataInBuffer = new char[sr.BaseStream.Length];
            sr.Read(fileDataInBuffer, 0, (int)sr.BaseStream.Length);
            sr.Close();
            string fileData = new string(fileDataInBuffer);
            string[] separator = { "\r\n" };
            m_FileLines = fileData.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            ReadVersionFile(filePath);
        }

        #endregion

        #region public int GetNumOfFileLines()

        public int GetNumOfFileLines()
        {
            return m_FileLines.Length;
        }

        #endregion

        #region private void Send(string sendStr)

        private ulong m_CommunicatorId;

        private void Send(string sendStr)
        {
            sendStr = m_FrimwareModeIndicator + sendStr;
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, sendStr, m_CommHandler, m_WaitForReplayTimeout);
        }

        #endregion

        #region private void HandleError(string caller, string errorMessage)

        /// <summary>
        /// Resets first, so further replies are ignored, and then reports the caller and the
        /// message through ErrorEvent.
        /// </summary>
        private void HandleError(string caller, string errorMessage)
        {
            StopProcess(true);
            if (ErrorEvent != null)
            {
                ErrorEvent(this, new SimpleEvent_EventArgs(caller + " - " + errorMessage));
            }
        }

        #endregion

        #region private void StopProcess()

        /// <summary>
        /// Setting the stage to None makes MsgReceivEventHandlerFunc drop late replies. Clearing
        /// m_FileLines means ReadFileData must run again before the next download.
        /// </summary>
        private void StopProcess(bool isFromError = false, string firmwareVersion = "")
        {
            m_DownloadFwStage = DownloadFwStage.None;
            m_FileLines = null;
            if (!isFromError && ProcessStopedEvent != null)
            {
                ProcessStopedEvent(this, new SimpleEvent_EventArgs(firmwareVersion));
            }
        }

        #endregion

        #region public void SendRequestForVersion(bool doSleep = true)

        /// <summary>
        /// Pauses 3 s by default before the request. The request goes out directly rather than
        /// through Send, so it never carries the CAN prefix and always uses a 3000 ms reply
        /// timeout.
        /// </summary>
        public void SendRequestForVersion(bool doSleep = true)
        {
            if (doSleep)
            {
                System.Threading.Thread.Sleep(3000);
            }
            m_DownloadFwStage = DownloadFwStage.VersionRequest;
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "AIDENTITY[4]\r\n", m_CommHandler, 3000);
        }

        #endregion

        #region private void SendFileLine()

        private void SendFileLine()
        {
            // Once past the last line, the download is done and the version is requested. If the
            // file had no lines, this happens right after the password is accepted.
            if (m_FileCurrentLineIndex >= m_FileLines.Length)
            {
                SendRequestForVersion();
                return;
            }
            // The post-increment moves the index on, so the next OK reply sends the following
            // line.
            string fileLine = m_FileLines[m_FileCurrentLineIndex++];
            m_WaitForReplayTimeout = m_TimeToWaitForRegularAction;
            m_DownloadFwStage = DownloadFwStage.FileLine;
            Send(fileLine + "\r\n");
            if (LineSendEvent != null)
            {
                LineSendEvent(this, new SimpleEvent_EventArgs(""));
            }
        }

        #endregion

        #region private void MsgReceivEventHandlerFunc(string receivedMessage)

        private void MsgReceivEventHandlerFunc(string receivedMessage)
        {
            switch (m_DownloadFwStage)
            {
                case DownloadFwStage.DownloadCommand:
                    {
                        // Only a reply containing "PASSWORD:>", in any letter case, moves on;
                        // anything else aborts the download.
                        if (receivedMessage.ToUpper().Contains("PASSWORD:>"))
                        {
                            SendPassword();
                        }
                        else
                        {
                            HandleError("DownloadCommand reply", receivedMessage);
                        }
                        break;
                    }
                case DownloadFwStage.Password:
                    {
                        if (receivedMessage.ToUpper().Contains("OK"))
                        {
                            if (StartSendFileEvent != null)
                            {
                                StartSendFileEvent(this, new SimpleEvent_EventArgs("Password OK"));
                            }
                            SendFileLine();
                        }
                        else
                        {
                            HandleError("Password reply", receivedMessage);
                        }
                        break;
                    }
                case DownloadFwStage.FileLine:
                    {
                        if (receivedMessage.ToUpper().Contains("OK"))
                        {
                            SendFileLine();
                        }
                        else
                        {
                            HandleError("FileLine reply", receivedMessage);
                        }
                        break;
                    }
                case DownloadFwStage.VersionRequest:
                    {
                        char[] delim = { '\r', '>' };
                        receivedMessage = receivedMessage.Trim(delim);
                        // A reply that contains 999 anywhere is treated as a failure.
                        if (receivedMessage.ToUpper().Contains("999"))
                        {
                            HandleError("VersionRequest reply", receivedMessage);
                        }
                        else
                        {
                            double version = 0;
                            double.TryParse(receivedMessage, out version);
                            if (version != 999)
                            {
                                version /= 1000;
                                // The reported version, with the version file's three
                                // decimals, must equal the expected text. Reply "1234" gives
                                // "1.234" and reply "1200" gives "1.200".
                                if (m_FirmwareVersion != version.ToString("F03"))
                                {
                                    HandleError("VersionRequest reply", version.ToString());
                                }
                                else
                                {
                                    StopProcess(false, receivedMessage);
                                }
                            }
                            else
                            {
                                StopProcess(false, receivedMessage);
                            }
                        }
                        break;
                    }
                // Replies that arrive after a stop or an error are dropped.
                case DownloadFwStage.None:
                    {
                        break;
                    }
                default:
                    {
                        HandleError("Unknown reply", receivedMessage);
                        break;
                    }
            }
        }

        #endregion

        #region private void SendPassword()

        private void SendPassword()
        {
            if (PasswordSendEvent != null)
            {
                PasswordSendEvent(this, new SimpleEvent_EventArgs(""));
            }
            // The password reply gets a fixed 10000 ms timeout.
            m_WaitForReplayTimeout = 10000;
            m_DownloadFwStage = DownloadFwStage.Password;
            Send(m_Password + "\r");
        }

        #endregion

        #region public void Stop()

        /// <summary>
        /// Aborts silently: resets the stage and the lines without raising ProcessStopedEvent or
        /// ErrorEvent.
        /// </summary>
        public void Stop()
        {
            StopProcess(true);
        }

        #endregion
        /// <summary>
        /// The expected version read from the .ver file, with three decimals; it is null until
        /// ReadFileData has run.
        /// </summary>
        public string FirmwareVersion
        {
            get { return m_FirmwareVersion; }
        }

        /// <summary>
        /// A controller message advances the state machine. A reply timeout aborts the download
        /// through HandleError.
        /// </summary>
        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    MsgReceivEventHandlerFunc(e.MessageFromController);
                    break;
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    HandleError("MessageReceivedTimeout", "Timeout");
                    break;
            }
        }

        /// <summary>
        /// A link that is not open aborts a download under way with an error; one that has ended
        /// or stopped has nothing to report.
        /// </summary>
        private void CommunicationNotOpentEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (m_DownloadFwStage != DownloadFwStage.None)
            {
                HandleError("DownloadFirmware", "Communication not open");
            }
        }
    }
}
