/*
 * Opens a non-blocking TCP connection to port 399 on this machine's first IPv4 address, and Init
 * blocks until the connect callback signals. After connecting, the client keeps one asynchronous
 * receive posted, and the next one is posted only after the previous chunk has been handled.
 * Received bytes are ASCII-decoded and split on ">\r" with ReceivedMessageHandling, and any
 * leftover fragment waits in m_PartialReceivedMessage. Send puts the current counter and a
 * semicolon in front of each message. Replies carrying a matching or zero counter advance it and
 * are raised through MessageReceiveEvent. A connection reset raises CommunicatorClosedEvent, and
 * Close nulls m_Socket, so pending callbacks return early.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Threading;
using GeneralServicesForTools;

namespace SocketServices
{
    public class SocketClient
    {
        public event SocketReceiveEvent MessageReceiveEvent;
        public event SocketReceiveEvent ErrorEvent;

        public event SimpleEvent CommunicatorClosedEvent;


        Socket m_Socket;
        /// <summary>
        /// Receive buffer that every BeginReceive fills; OnReceivedData decodes it before posting
        /// the next receive.
        /// </summary>
        private byte[] m_byBuff = new byte[100000];
        /// <summary>
        /// Sequence number prefixed by Send. It is advanced once for each accepted reply that
        /// carries a "number;" prefix, not when sending.
        /// </summary>
        int m_MessageCounter;
        /// <summary>
        /// Init waits on this; OnConnect sets it at its end after either connect outcome.
        /// </summary>
        private ManualResetEvent m_ConnectDoneEvent;
        /// <summary>
        /// Text after the last complete "&gt;\r", carried into the next chunk.
        /// </summary>
        private string m_PartialReceivedMessage;
        #region & Exceptions

        public class SocketClient_FailedToConnect_Exception : Exception { }
        public class SocketClient_FailedToSetCallback_Exception : Exception { }
        public class SocketClient_FailedToReceive_Exception : Exception { }
        /// <summary>
        /// Raised by Send in place of any failure of the synchronous send.
        /// </summary>
        public class SocketClient_FailedToSend_Exception : Exception { }
        /// <summary>
        /// Raised by Send when reconnecting through Init still leaves the socket unconnected.
        /// </summary>
        public class SocketClient_NotConnected_Exception : Exception { }
        #endregion

        public SocketClient()
        {
            m_MessageCounter = 0;
            m_PartialReceivedMessage = "";
            Init();

        }

        private void Init()
        {
            Log4NetWrapper.Instance.LogDebug("SocketClient", "Init()", "");
            m_Socket = new Socket(AddressFamily.InterNetwork,
                    SocketType.Stream, ProtocolType.Tcp);
            // The endpoint is built from this host's own name, so the client connects to a
            // listener on the same machine.
            IPHostEntry he = Dns.GetHostEntry(Dns.GetHostName());
            IPAddress serverIP = null;

            foreach (IPAddress addr in he.AddressList)
            {

                if (addr.AddressFamily == AddressFamily.InterNetwork)
                {
                    serverIP = addr;
                    break;
                }
            }



            // Port 399 is the port SocketMultiClientListner binds on every interface.
            IPEndPoint serverEndPoint = new IPEndPoint(serverIP, 399);
            m_Socket.Blocking = false;
            AsyncCallback onConnectHandler = new AsyncCallback(OnConnect);
            m_ConnectDoneEvent = new ManualResetEvent(false);

            m_Socket.BeginConnect(serverEndPoint, onConnectHandler, m_Socket);
            Log4NetWrapper.Instance.LogDebug("SocketClient", "Init()", "Waiting to connect");
            // Blocks the calling thread, the constructor or Send, until OnConnect signals that the
            // connect attempt has finished.
            m_ConnectDoneEvent.WaitOne();
            Log4NetWrapper.Instance.LogDebug("SocketClient", "Init()", "Ended");
        }

        /// <summary>
        /// Connect completion: on success it posts the first receive; otherwise it raises
        /// ErrorEvent with user id -1. Either way it then releases Init's wait.
        /// </summary>
        public void OnConnect(IAsyncResult ar)
        {
            Log4NetWrapper.Instance.LogDebug("SocketClient", "OnConnect()", "");
            // Once Close has nulled m_Socket, a late completion does nothing.
            if (m_Socket == null)
                return;
            Socket sock = (Socket)ar.AsyncState;

            try
            {
                // The outcome is read from the socket's Connected flag.
                if (sock.Connected)
                {
                    SetupRecieveCallback(sock);
                }
                else
                {
                    if (this.ErrorEvent != null)
                        this.ErrorEvent(this, new SocketReceiveEventArgs(SocketServices.Properties.SocketServices_Strings.Default.FailedToConnect, -1));
                }
            }
            catch (Exception)
            {
                this.ErrorEvent(this, new SocketReceiveEventArgs(SocketServices.Properties.SocketServices_Strings.Default.FailedToConnect, -1));
            }
            m_ConnectDoneEvent.Set();
        }

        /// <summary>
        /// Posts one asynchronous receive into the shared buffer, with OnReceivedData as the
        /// completion and the socket as its state.
        /// </summary>
        public void SetupRecieveCallback(Socket sock)
        {
            Log4NetWrapper.Instance.LogDebug("SocketClient", "SetupRecieveCallback()", "");
            try
            {
                if (m_Socket == null)
                    return;
                AsyncCallback recieveData = new AsyncCallback(OnReceivedData);
                sock.BeginReceive(m_byBuff, 0, m_byBuff.Length, SocketFlags.None,
                    recieveData, sock);
            }
            catch (SocketException e)
            {
                // 10054 is the Windows socket error for a connection reset by the peer. It is
                // reported as the communicator closing, and the socket is shut down; other errors
                // are ignored and no receive is posted.
                if (e.ErrorCode == 10054)
                {
                    Log4NetWrapper.Instance.LogDebug("SocketClient", "SetupRecieveCallback()", "Communicator closed");
                    if (this.CommunicatorClosedEvent != null)
                    {
                        this.CommunicatorClosedEvent(this, new SimpleEvent_EventArgs("Communicator is closed"));
                    }

                    sock.Shutdown(SocketShutdown.Both);
                    sock.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Extracts every complete message available. The first pass feeds the new chunk, and later
        /// passes feed "" so that further messages already buffered are also drained. Example with
        /// counter 3 and chunk "3;ok&gt;\r4;go&gt;\r": the first pass raises "ok&gt;\r" and sets
        /// the counter to 4. The second pass raises "go&gt;\r" and sets it to 5. The terminator
        /// stays on the raised text.
        /// </summary>
        private void HandleReceivedMessage(string message)
        {
            string originalMessage = message;
            try
            {
                ReceivedMessageHandling receivedMessageHandling = new ReceivedMessageHandling();
                // Keeps looping while new text remains or the buffer still holds a whole message.
                while (message != "" || m_PartialReceivedMessage.Contains(">\r"))
                {
                    message = receivedMessageHandling.GetMessageToSend(message, ">\r", ref m_PartialReceivedMessage);

                    if (message.Length == 0)
                        break;
                    int pos = message.IndexOf(";");
                    if (pos >= 0)
                    {
                        string messageCounter = message.Substring(0, pos);
                        int intMessageCounter;
                        // A non-numeric prefix parses to 0, which is accepted like an explicit 0
                        // and still advances the counter.
                        int.TryParse(messageCounter, out intMessageCounter);
                        // A mismatched counter ends processing of this chunk. Any unprocessed text
                        // stays in m_PartialReceivedMessage for the next receive.
                        if (intMessageCounter != m_MessageCounter && intMessageCounter != 0)
                        {
                            Log4NetWrapper.Instance.LogDebug("SocketClient", "OnReceivedData()", "The received message is not the replay to the send!");
                            return;
                        }
                        // Text without a semicolon skips this block, so it is raised unchanged and
                        // the counter is not advanced.
                        m_MessageCounter++;
                        message = message.Substring(pos + 1);
                    }
                    try
                    {
                        // Handler exceptions are swallowed so the remaining buffered messages are
                        // still delivered.
                        if (MessageReceiveEvent != null)
                            MessageReceiveEvent(this, new SocketReceiveEventArgs(message, -1));
                    }
                    catch
                    { }
                    // Cleared so the next pass consumes only what is already buffered.
                    message = "";
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Client \r\noriginalMessage=" + originalMessage + "\r\nmessage=" + message +
                    "\r\nm_PartialReceivedMessage=" + m_PartialReceivedMessage + "\r\n" + ex);
            }
        }

        /// <summary>
        /// Receive completion: it ends the read, decodes the bytes as ASCII, passes them to
        /// HandleReceivedMessage, and then posts the next receive. Zero bytes means the peer
        /// closed, so the socket is shut down and nothing is re-posted.
        /// </summary>
        public void OnReceivedData(IAsyncResult ar)
        {
            Log4NetWrapper.Instance.LogDebug("SocketClient", "OnReceivedData()", "");
            if (m_Socket == null)
            {
                Log4NetWrapper.Instance.LogDebug("SocketClient", "OnReceivedData()", "Socket is null");
                return;
            }
            // Without a usable result or state, it simply posts a fresh receive on m_Socket.
            if (ar == null)
            {
                SetupRecieveCallback(m_Socket);
                return;
            }
            Socket sock = (Socket)ar.AsyncState;
            if (sock == null)
            {
                SetupRecieveCallback(m_Socket);
                return;
            }
            int nBytesRec = 0;
            try
            {
                nBytesRec = sock.EndReceive(ar);
            }
            catch (ObjectDisposedException)
            {
                // The socket was already closed, for example by Close, so the callback stops
                // quietly.
                return;
            }
            catch (SocketException e)
            {
                // A reset connection is handled as in SetupRecieveCallback; every socket error
                // ends this callback without re-posting.
                if (e.ErrorCode == 10054)
                {
                    Log4NetWrapper.Instance.LogDebug("SocketClient", "OnReceivedData()", "Communicator closed");
                    if (this.CommunicatorClosedEvent != null)
                    {
                        this.CommunicatorClosedEvent(this, new SimpleEvent_EventArgs("Communicator is closed"));
                    }
                    sock.Shutdown(SocketShutdown.Both);
                    sock.Close();
                }
                return;
            }
            catch (Exception exc)
            {
                Log4NetWrapper.Instance.LogDebug("SocketClient", "OnReceivedData()", exc.Message);
                if (exc.Message.Contains(SocketServices.Properties.SocketServices_Strings.Default.ExistingConnectionForciblyClosed))
                {
                    return;
                }
                return;
            }
            if (nBytesRec > 0)
            {
                string message = "";
                try
                {
                    // Only the first nBytesRec bytes belong to this read; the rest of the buffer
                    // is stale.
                    message = Encoding.ASCII.GetString(m_byBuff, 0, nBytesRec);
                }
                catch (Exception exc)
                {
                    if (ErrorEvent != null)
                        ErrorEvent(this, new SocketReceiveEventArgs(exc.Message, -1));
                }
                Log4NetWrapper.Instance.LogDebug("SocketClient", "OnReceivedData()", message ?? "");
                HandleReceivedMessage(message);
                // The next receive is posted only after handling, so the shared buffer is not
                // overwritten while this chunk is still being decoded.
                SetupRecieveCallback(sock);
            }
            else
            {
                Log4NetWrapper.Instance.LogDebug("SocketClient", "OnReceivedData()", "Message is empty");
                sock.Shutdown(SocketShutdown.Both);
                sock.Close();
            }
            Log4NetWrapper.Instance.LogDebug("SocketClient", "OnReceivedData()", "End");

        }
        /// <summary>
        /// Reconnects through Init if the socket has dropped, then sends synchronously. For
        /// example, with counter 2 the text "GET&gt;\r" goes out as "2;GET&gt;\r".
        /// </summary>
        public void Send(string message)
        {
            Log4NetWrapper.Instance.LogDebug("SocketClient", "Send()", message);
            // After Close, sending is a no-op.
            if (m_Socket == null)
                return;
            if (!m_Socket.Connected)
            {
                // Init creates a new socket and waits for its connect before the check below.
                Init();
                if (!m_Socket.Connected)
                    throw new SocketClient_NotConnected_Exception();
            }
            try
            {
                message = m_MessageCounter.ToString() + ";" + message;
                byte[] byData = System.Text.Encoding.ASCII.GetBytes(message);
                m_Socket.Send(byData, byData.Length, SocketFlags.None);
            }
            catch (Exception)
            {
                throw new SocketClient_FailedToSend_Exception();
            }
            Log4NetWrapper.Instance.LogDebug("SocketClient", "Send()", "End");
        }

        /// <summary>
        /// Shuts down and closes a connected socket, then nulls m_Socket so later Send calls and
        /// pending callbacks return early.
        /// </summary>
        public void Close()
        {
            if (m_Socket != null)
            {
                if (m_Socket.Connected)
                {
                    // The socket may already have been closed by a receive callback, so disposal
                    // errors are ignored.
                    try
                    {
                        m_Socket.Shutdown(SocketShutdown.Both);
                    }
                    catch (System.ObjectDisposedException)
                    {
                    }
                    m_Socket.Close();
                }
                m_Socket = null;
            }
        }
    }
}
