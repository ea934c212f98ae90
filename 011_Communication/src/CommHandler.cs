using System;
using System.Linq;
using GeneralServicesForTools;
using SocketServices;

namespace Communication
{
    /// <summary>
    /// Used to handle a connection
    /// 
    /// This class communicates through a SocketServices socket with the Cynevex Communicator process
    /// </summary>    
    public class CommHandler
    {
        /// <summary>
        /// Shared with the caller; the properties below edit this same object.
        /// </summary>
        protected ConnectionData m_ConnectionData;

        protected bool m_IsOpen = false;

        protected SocketClient m_SocketClient;

        /// <summary>
        /// POJO event for passing a received message back to the client of this object
        /// </summary>
        public event SimpleEvent MessageReceivedEvent;

        /// <summary>
        /// POJO event for passing a "socket error" event to the client of this class
        /// </summary>
        public event SimpleEvent SocketErrorEvent;

        /// <summary>
        /// POJO event for passing a "communication is closed" event to the client of this class - done when the Cynevex Communicator closes
        /// </summary>
        public event SimpleEvent CommunicatorClosedEvent;

        public enum CommTypes
        {
            RS_232,
            CAN,
            Unknown
        }

        public CommHandler(ConnectionData connectionData)
        {
            m_ConnectionData = connectionData;
                        
            // The socket client is created at once, so a new handler can send without Open being
            // called first.
            this.OpenSocket();
        }

        /// <summary>
        /// Creates a socket and attaches callback methods
        /// </summary>
        private void OpenSocket()
        {
            m_SocketClient = new SocketClient();
            m_SocketClient.MessageReceiveEvent += new SocketReceiveEvent(SocketCallbackHandler);
            m_SocketClient.ErrorEvent += new SocketReceiveEvent(SocketErrorEventHandler);
            m_SocketClient.CommunicatorClosedEvent += new SimpleEvent(CommunicatorClosedEventHandler);
        }

        /// <summary>
        /// Detaches callback methods from the current socket and closes it
        /// </summary>
        private void ReleaseSocket()
        {
            if (m_SocketClient != null)
            {
                SocketClient oldClient = m_SocketClient;
                m_SocketClient = null;
                oldClient.MessageReceiveEvent -= new SocketReceiveEvent(SocketCallbackHandler);
                oldClient.ErrorEvent -= new SocketReceiveEvent(SocketErrorEventHandler);
                oldClient.CommunicatorClosedEvent -= new SimpleEvent(CommunicatorClosedEventHandler);
                oldClient.Close();
            }
        }

        /// <summary>
        /// Frees the current socket object and creates a new one
        /// </summary>
        public void ResetSocket()
        {
            // Closes the old client, then builds a fresh one with the
            // same handlers attached.
            this.ReleaseSocket();
            this.OpenSocket();
        }

        /// <summary>
        /// Sends "Open" message to Cynevex Communicator
        /// </summary>
        public void Open()
        {
            Log4NetWrapper.Instance.LogDebug("CommHandler", "Open()", "Starting");

            if (m_SocketClient == null)
            {
                this.OpenSocket();
            }

            string message = GetOpenMessage();

            // Marked open when the request is sent (before it, since the open reply can be handled,
            // and the next command sent, before Send returns); no reply is awaited.
            m_IsOpen = true;
            m_SocketClient.Send(message);
        }

        protected string GetOpenMessage()
        {
            // Open, Timeout and Message requests share the form "description;Verb;...>\r", and the
            // communicator process tells links apart by the description text.
            string message = m_ConnectionData.ToString() + ";Open;>\r";
            return message;
        }
        
        /// <summary>
        /// Sends "Timeout" message to Cynevex Communicator
        /// </summary>
        public void TimeoutMessage()
        {
            if (m_SocketClient != null)
            {								
                // The client is replaced before the Timeout request is sent, so any reply still
                // due on the old client is no longer handled here.
                this.ReleaseSocket();
                this.OpenSocket();

                string timeoutRequest = m_ConnectionData.ToString() + ";Timeout;>\r";
                try
                {
                    m_SocketClient.Send(timeoutRequest);
                }
                catch (SocketClient.SocketClient_NotConnected_Exception)
                {
                    // A lost link is reported to listeners as an ordinary received message, not
                    // thrown, so callers waiting on a reply see the disconnect text.
                    MsgReceivEventArgs args = new MsgReceivEventArgs();
                    args.message = Communications.Properties.Communications_Strings.Default.CommunicationWithCynevexCommunicatorDisconnected;
                    if (MessageReceivedEvent != null)
                    {
                        MessageReceivedEvent(this, new SimpleEvent_EventArgs(args.message));
                    }
                }
            }

            m_IsOpen = false;
        }

        /// <summary>
        /// Sends "Close" message to Cynevex Communicator
        /// </summary>
        public void Disconnect()
        {            
            if (m_SocketClient != null)
            {
                // Ended by ">\r" like the other requests, so the Communicator cuts it as its own frame.
                string closeRequest = m_ConnectionData.ToString() + ";Close;>\r";
                try
                {
                    m_SocketClient.Send(closeRequest);
                }
                catch (SocketClient.SocketClient_NotConnected_Exception)
                {
                    MsgReceivEventArgs args = new MsgReceivEventArgs();
                    args.message = Communications.Properties.Communications_Strings.Default.CommunicationWithCynevexCommunicatorDisconnected;
                    if (MessageReceivedEvent != null)
                    {
                        MessageReceivedEvent(this, new SimpleEvent_EventArgs(args.message));
                    }
                }
            }

            m_IsOpen = false;                        
        }

        /// <summary>
        /// Frees the socket
        /// </summary>
        public void Close()
        {
            if (m_SocketClient != null)
            {
                // Close frees the client, while Disconnect only sends the Close request and keeps
                // the client.
                m_SocketClient.Close();
                m_SocketClient = null;
            }

            m_IsOpen = false;
        }

        /// <summary>
        /// Sends the message sent by the caller
        /// </summary>
        virtual public void SendString(string message)
        {
            Log4NetWrapper.Instance.LogDebug("CommHandler", "SendString()", message);

            this.Send(message);
        }
        
        /// <summary>
        /// Sends the message sent by the caller
        /// </summary>
        protected void Send(string message)
        {
            Log4NetWrapper.Instance.LogDebug("CommHandler", "Send()", message==null ? "" : message);

            // Messages are dropped silently until Open, or the IsOpen setter, marks the handler
            // open.
            if (! IsOpen)
            {
                return;
            }

            if (m_SocketClient == null)
            {
                this.OpenSocket();
                // Short pause to let the new client settle before the first send.
                System.Threading.Thread.Sleep(10);
            }

            string messageRequest = m_ConnectionData.ToString() + ";Message;" + message + ">\r";

            try
            {
                m_SocketClient.Send(messageRequest);
            }
            catch (SocketClient.SocketClient_NotConnected_Exception)
            {
                // Unlike Timeout and Disconnect, a lost link during a normal send reaches the
                // caller as an exception.
                throw new Exception(Communications.Properties.Communications_Strings.Default.CommunicationWithCynevexCommunicatorDisconnected);
            }
        }

        /// <summary>
        /// Callback method for trapping errors on the socket
        /// </summary>
        private void SocketErrorEventHandler(object sender, SocketReceiveEventArgs e)
        {
            if (SocketErrorEvent != null)
            {
                SocketErrorEvent(this, new SimpleEvent_EventArgs());
            }
        }

        /// <summary>
        /// Callback method for any message originating from the socket
        /// </summary>
        protected void SocketCallbackHandler(object sender, SocketReceiveEventArgs e)
        {            
            // Exceptions thrown by listeners are swallowed so that they never reach the socket
            // client.
            try
            {
                Log4NetWrapper.Instance.LogDebug("CommHandler", "SocketCallbackHandler()", e.Message);

                if (MessageReceivedEvent == null)
                {
                    return;
                }
                                
                MsgReceivEventArgs args = new MsgReceivEventArgs();
                args.message = e.Message;

                if (MessageReceivedEvent != null)
                {
                    MessageReceivedEvent(this, new SimpleEvent_EventArgs(args.message));
                }
            }
            catch
            {
            }
        }

        #region Properties

        public bool IsOpen
        {
            get { return m_IsOpen; }
            set { m_IsOpen = value; }
        }

        public CommTypes CommType
        {
            get { return m_ConnectionData.m_CommType; }
            set { m_ConnectionData.m_CommType = value; }
        }

        public ConnectionData ConnectionData
        {
            get { return m_ConnectionData; }
            set { m_ConnectionData = value; }
        }

        #endregion

        #region External event handlers

        /// <summary>
        /// Handles a notification of "communicator closed"
        /// </summary>
        private void CommunicatorClosedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // The communicator process is gone; the next Open or Send builds a new client.
            m_SocketClient = null;
            IsOpen = false;

            if (CommunicatorClosedEvent != null)
            {
                CommunicatorClosedEvent(sender, e);
            }
        }

        #endregion
    }
}
