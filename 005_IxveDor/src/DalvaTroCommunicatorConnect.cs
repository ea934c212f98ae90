/*
 * Runs the connect handshake with a controller over a comm handler and blocks the caller until it
 * ends. Connect subscribes to the handler's messages and opens the link. HandleConnect then acts
 * as a reply-driven state machine keyed on m_CurrentMessage: it sends AIdentity[1], checks the
 * controller type, optionally sets the CAN delay, hands off to GetControllerIdentity and, for a
 * full connect, to ControllerAboutHendler. Every ending path stores a failure text or leaves it
 * empty and sets m_ConnectEnded, which Connect waits on for up to ten seconds. Connect then checks
 * the about file and message count, retrying the whole attempt once on some failures.
 */
namespace IxveDor
{
    using Communication;
    using GeneralServicesForTools;
    using System;
    using System.IO;
    using System.Threading;
    using System.Timers;

    public class DalvaTroCommunicatorConnect
    {
        private CommHandler m_CommHandler;
        /// <summary>
        /// Handshake state: empty before anything is sent, then the last command sent or the phase
        /// name "Identity" or "About"; HandleConnect uses it to decide what an incoming message
        /// answers.
        /// </summary>
        private string m_CurrentMessage;
        /// <summary>
        /// Empty means no failure so far; any non-empty text makes Connect return false and is
        /// exposed through FailMessage.
        /// </summary>
        private string m_FailMessage;
        /// <summary>
        /// Three-second reply timer restarted by Send and after Open; its callback ends the attempt
        /// unless the About phase is running.
        /// </summary>
        private System.Timers.Timer m_Timer;
        private bool m_FullConnectProcess;
        /// <summary>
        /// Set by whichever handler ends the handshake, on success or failure; Connect blocks on
        /// it.
        /// </summary>
        private AutoResetEvent m_ConnectEnded;
        /// <summary>
        /// Retry guard: 0 on a first attempt and 1 inside the single recursive retry, so a failed
        /// retry does not retry again; reset to 0 before Connect returns.
        /// </summary>
        private int m_ConnectiongCounter;

        public bool Connect(bool fullConnectProcess, CommHandler commHandler = null)
        {
            this.m_FullConnectProcess = fullConnectProcess;
            // With no handler given, the one at the list's current index is used; if there is
            // none, Connect fails at once and leaves the failure message untouched.
            if (commHandler == null)
            {
                int currentConnectionIndex = ConnHandlerList.Instance.CurrentConnectionIndex;
                this.m_CommHandler = ConnHandlerList.Instance.GetConnection(currentConnectionIndex);
                if (this.m_CommHandler == null)
                {
                    return false;
                }
            }
            else
            {
                this.m_CommHandler = commHandler;
            }
            // Subscribed on every call, retries included; both outcomes of the wait below
            // unsubscribe again.
            this.m_CommHandler.MessageReceivedEvent += new SimpleEvent(this.MsgReceivEventHandler);
            this.m_Timer = new System.Timers.Timer();
            this.m_Timer.Elapsed += new ElapsedEventHandler(this.Timeout);
            this.m_ConnectEnded = new AutoResetEvent(false);
            ControllerMessagesDataHandler messagesDataHandler = new ControllerMessagesDataHandler();
            // Uses whatever identity the container holds before this handshake refreshes it.
            messagesDataHandler.InitCommandsList(this.GetControllerMessagesListFile(), ControllerMessagesDataContainer.Instance);
            this.m_FailMessage = "";
            this.m_CurrentMessage = "";
            // "Open" matches no reply branch, so HandleConnect takes the empty-state branch: it
            // opens the link or, if it is already open, sends AIdentity[1] straight away.
            this.HandleConnect("Open");
            // Ten-second ceiling for the whole handshake; the three-second timer covers only
            // single replies, and the identity and about phases end through their own events.
            if (!this.m_ConnectEnded.WaitOne(10000))
            {
                this.m_CommHandler.MessageReceivedEvent -= new SimpleEvent(this.MsgReceivEventHandler);
                this.m_FailMessage = "Timeout on connect";
                DalvaTroCommunicator.Instance.ClearQueue();
                this.m_CommHandler.TimeoutMessage();
                bool retryResult = false;
                // Example: the first attempt times out, so the counter goes from 0 to 1 and the
                // nested call runs; if that also times out it sees 1, skips retrying, and both
                // levels reset the counter to 0.
                if (this.m_ConnectiongCounter < 1)
                {
                    this.m_ConnectEnded.Reset();
                    this.m_ConnectiongCounter++;
                    retryResult = this.Connect(fullConnectProcess, commHandler);
                }
                this.m_ConnectiongCounter = 0;
                return retryResult;
            }
            this.m_CommHandler.MessageReceivedEvent -= new SimpleEvent(this.MsgReceivEventHandler);
            // Failures reported during the handshake return false without a retry, unlike the
            // timeout above and the checks below.
            if (this.m_FailMessage != "")
            {
                this.m_CommHandler.TimeoutMessage();
                return false;
            }
            if (this.m_FullConnectProcess)
            {
                // Only a full connect has run the about phase, so only then is the about file
                // checked.
                if (!this.IsAboutFileValid())
                {
                    bool retryResult = false;
                    if (this.m_ConnectiongCounter < 1)
                    {
                        this.m_ConnectEnded.Reset();
                        this.m_ConnectiongCounter++;
                        retryResult = this.Connect(fullConnectProcess, commHandler);
                    }
                    this.m_ConnectiongCounter = 0;
                    return retryResult;
                }
            }
            // Reloaded now that the container holds this controller's product type and firmware
            // version, so the product-specific list can be picked.
            messagesDataHandler.InitCommandsList(this.GetControllerMessagesListFile(), ControllerMessagesDataContainer.Instance);
            // Example: on a full connect the controller reports 120 messages but the list holds
            // 118 mnemonics, so the attempt fails and is retried once; a reported -1 (unparsed
            // reply) skips the check.
            if (((ControllerMessagesDataContainer.Instance != null) && (ControllerMessagesDataContainer.Instance.AllMessagesMnemonic != null)) && ((ControllerIdentityContainer.Instance.NumberOfMessages != -1) && (this.m_FullConnectProcess && (ControllerIdentityContainer.Instance.NumberOfMessages != ControllerMessagesDataContainer.Instance.AllMessagesMnemonic.Count))))
            {
                this.m_FailMessage = global::CyneTo.Properties.CyneTo_Strings.Default.AboutFileDontMatchControllerData;
                DalvaTroCommunicator.Instance.ClearQueue();
                this.m_CommHandler.TimeoutMessage();
                bool retryResult = false;
                if (this.m_ConnectiongCounter < 1)
                {
                    this.m_ConnectEnded.Reset();
                    this.m_ConnectiongCounter++;
                    retryResult = this.Connect(fullConnectProcess, commHandler);
                }
                this.m_ConnectiongCounter = 0;
                return retryResult;
            }
            this.m_ConnectiongCounter = 0;
            return true;
        }

        /// <summary>
        /// Returns false with a failure message set when the product type has no name mapping,
        /// because the indexer throws, or when CynevexXmlHandler cannot load the file; the path is
        /// relative, so it resolves against the current working directory.
        /// </summary>
        private bool IsAboutFileValid()
        {
            string file = "";
            try
            {
                file = Path.Combine(ProductsContainer.Instance.ProductIdToName[ControllerIdentityContainer.Instance.ProductType], ControllerIdentityContainer.Instance.FirmwareVersion.ToString(), "ControllerMessagesList.xml");
            }
            catch
            {
                this.m_FailMessage = global::CyneTo.Properties.CyneTo_Strings.Default.InvalidIdentityData;
                DalvaTroCommunicator.Instance.ClearQueue();
                this.m_CommHandler.TimeoutMessage();
                return false;
            }
            try
            {
                new CynevexXmlHandler(file);
            }
            catch
            {
                // After a file that fails to load is deleted, GetControllerMessagesListFile falls
                // back to the default list until the file exists again.
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
                this.m_FailMessage = global::CyneTo.Properties.CyneTo_Strings.Default.AboutFileCorrupetd;
                DalvaTroCommunicator.Instance.ClearQueue();
                this.m_CommHandler.TimeoutMessage();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Receives every handshake message and also GetControllerIdentity's WorkEndedEvent; any
        /// arrival stops the timer. While nothing has been sent, only a message containing
        /// "OpenEnded" advances the handshake; anything else, an "OpenError" included, ends the
        /// attempt with that text as the failure.
        /// </summary>
        private void MsgReceivEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.m_Timer.Stop();
            if ((this.m_CurrentMessage == "") && !e.Message.Contains("OpenEnded"))
            {
                this.m_FailMessage = e.Message;
                this.m_ConnectEnded.Set();
            }
            else
            {
                this.HandleConnect(e.Message);
            }
        }

        /// <summary>
        /// Recording the command before sending lets HandleConnect match the reply to it.
        /// </summary>
        private void Send(string message)
        {
            this.m_CurrentMessage = message;
            this.m_CommHandler.SendString(this.m_CurrentMessage);
            this.m_Timer.Interval = 3000.0;
            this.m_Timer.Start();
        }

        /// <summary>
        /// Validates the reply to AIdentity[1]; each rejection sets the failure and the signal
        /// before throwing, so HandleConnect stops without sending more. A reply containing BOOT is
        /// accepted on a partial connect and skips the type check.
        /// </summary>
        private void HandleConnectIdentity(string message)
        {
            if (message.ToUpper().Contains("ERR"))
            {
                this.m_FailMessage = global::CyneTo.Properties.CyneTo_Strings.Default.CommunicatorReturnedError + " - " + message;
                this.m_ConnectEnded.Set();
                throw new Exception();
            }
            if (message.Contains("BOOT"))
            {
                if (this.m_FullConnectProcess)
                {
                    this.m_FailMessage = global::CyneTo.Properties.CyneTo_Strings.Default.BootState;
                    this.m_ConnectEnded.Set();
                    throw new Exception();
                }
            }
            else
            {
                // Example: "7\r>" trims to "7", which must equal the controller type configured
                // for this connection.
                message = message.Trim(new char[] { '\r', '>', '\0' });
                int controllerType = 0;
                if (!int.TryParse(message, out controllerType))
                {
                    this.m_CommHandler.Disconnect();
                    this.m_FailMessage = global::CyneTo.Properties.CyneTo_Strings.Default.FailedGetControllerType;
                    this.m_ConnectEnded.Set();
                    throw new Exception();
                }
                if (controllerType != this.m_CommHandler.ConnectionData.m_ControllerType)
                {
                    this.m_CommHandler.Close();
                    this.m_FailMessage = global::CyneTo.Properties.CyneTo_Strings.Default.ConnectingInvalidControllerType;
                    this.m_ConnectEnded.Set();
                    throw new Exception();
                }
            }
        }

        /// <summary>
        /// Branch order matters: the exact AIdentity[1] test must precede the Contains("Identity")
        /// test, because that command text also contains "Identity".
        /// </summary>
        private void HandleConnect(string message)
        {
            try
            {
                if (message.Contains("OpenEnded"))
                {
                    this.Send("AIdentity[1]\r");
                }
                else if (message.Contains("OpenError"))
                {
                    this.m_CommHandler.Disconnect();
                    this.m_FailMessage = global::CyneTo.Properties.CyneTo_Strings.Default.OpenConnectionFailed;
                    this.m_ConnectEnded.Set();
                }
                else if (this.m_CurrentMessage == "")
                {
                    if (!this.m_CommHandler.IsOpen)
                    {
                        // One retry if the socket client reports not connected; a second failure
                        // reaches the outer catch.
                        try
                        {
                            this.m_CommHandler.Open();
                        }
                        catch (SocketServices.SocketClient.SocketClient_NotConnected_Exception)
                        {
                            this.m_CommHandler.Open();
                        }
                        // The result of Open arrives as a message; if none comes within three
                        // seconds, Timeout fails the attempt.
                        this.m_Timer.Interval = 3000.0;
                        this.m_Timer.Start();
                    }
                    else
                    {
                        this.Send("AIdentity[1]\r");
                    }
                }
                else if (this.m_CurrentMessage == "AIdentity[1]\r")
                {
                    try
                    {
                        this.HandleConnectIdentity(message);
                    }
                    catch
                    {
                        // HandleConnectIdentity has already set the failure and signalled, so
                        // nothing more is done.
                        return;
                    }
                    if (this.m_CommHandler.CommType == CommHandler.CommTypes.CAN)
                    {
                        this.Send("ACANDelay=" + this.m_CommHandler.ConnectionData.m_CAN_Delay.ToString() + "\r");
                    }
                    else
                    {
                        // Unsubscribing keeps raw replies to the identity queries out of this
                        // state machine; the phase ends via WorkEndedEvent or
                        // IdentityErrorHandler.
                        this.m_CommHandler.MessageReceivedEvent -= new SimpleEvent(this.MsgReceivEventHandler);
                        this.StartIdentity();
                    }
                }
                else if (this.m_CurrentMessage.Contains("CANDelay"))
                {
                    this.m_CommHandler.MessageReceivedEvent -= new SimpleEvent(this.MsgReceivEventHandler);
                    this.StartIdentity();
                }
                else if (this.m_CurrentMessage.Contains("Identity"))
                {
                    // Reached through WorkEndedEvent once the identity is read: a partial connect
                    // ends successfully here, and a full one goes on to the about phase.
                    if (!this.m_FullConnectProcess)
                    {
                        this.m_ConnectEnded.Set();
                        return;
                    }
                    this.StartAbout();
                }
            }
            catch (Exception exception)
            {
                // Any other exception, such as Open failing twice, closes the link and ends the
                // attempt.
                this.m_CommHandler.Close();
                this.m_FailMessage = global::CyneTo.Properties.CyneTo_Strings.Default.FailedOpen + " - " + exception.Message;
                this.m_ConnectEnded.Set();
            }
        }

        private void IdentityErrorHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.m_CommHandler.Close();
            this.m_FailMessage = global::CyneTo.Properties.CyneTo_Strings.Default.IdentityFailed + "\r\n" + e.Message;
            this.m_ConnectEnded.Set();
        }

        private void StartIdentity()
        {
            // This phase name routes WorkEndedEvent into the "Identity" branch of HandleConnect.
            this.m_CurrentMessage = "Identity";
            GetControllerIdentity identity = new GetControllerIdentity();
            identity.WorkEndedEvent += new SimpleEvent(this.MsgReceivEventHandler);
            identity.ErrorEvent += new SimpleEvent(this.IdentityErrorHandler);
            identity.Refresh(this.m_CommHandler);
        }

        public void StartAbout()
        {
            // While this phase is set, the reply timer is ignored; the about handler's own events
            // end the phase.
            this.m_CurrentMessage = "About";
            ControllerAboutHendler hendler = new ControllerAboutHendler();
            hendler.ErrorEvent += new SimpleEvent(this.AboutErrorEventHandler);
            hendler.AboutEndedEvent += new SimpleEvent(this.AboutEndedEventHandler);
            hendler.Start(this.m_CommHandler);
        }

        public void Timeout(object sender, ElapsedEventArgs e)
        {
            this.m_Timer.Stop();
            if (this.m_CurrentMessage != "About")
            {
                this.m_FailMessage = "Timeout\r\n" + this.m_CurrentMessage;
                this.m_ConnectEnded.Set();
            }
        }

        public void AboutErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.m_CommHandler.Close();
            this.m_FailMessage = global::CyneTo.Properties.CyneTo_Strings.Default.AboutFailed + "\r\n" + e.Message;
            this.m_ConnectEnded.Set();
        }

        public void AboutEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.m_ConnectEnded.Set();
        }

        public string FailMessage
        {
            get
            {
                return this.m_FailMessage;
            }
        }

        /// <summary>
        /// Example: a product type mapped to name P with firmware 5 gives
        /// P\5\ControllerMessagesList.xml relative to the working directory, and an unmapped type
        /// uses "Unknown" as the folder. If that file is missing, the path under the application
        /// base directory's PcSuiteData folder is returned without checking that it exists.
        /// </summary>
        private string GetControllerMessagesListFile()
        {
            string path = "";
            string productName = "";
            if (!ProductsContainer.Instance.ProductIdToName.ContainsKey(ControllerIdentityContainer.Instance.ProductType))
            {
                productName = "Unknown";
            }
            else
            {
                productName = ProductsContainer.Instance.ProductIdToName[ControllerIdentityContainer.Instance.ProductType];
            }
            string filePath = Path.Combine(productName, ControllerIdentityContainer.Instance.FirmwareVersion.ToString(), "ControllerMessagesList.xml");
            if (!File.Exists(filePath))
            {
                path = Path.Combine("PcSuiteData", "ControllerMessagesList.xml");
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
                filePath = path;
            }
            return filePath;
        }
    }
}
