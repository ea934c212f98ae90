/*
 * Accepts TCP clients on port 399 on every interface and wraps each in a SocketServerClient. A
 * client's position in m_ClientSocketList serves as its user id. Each completed receive is decoded
 * as ASCII and split on ">\r" using that client's own fragment buffer. The terminator is stripped,
 * and the text is raised through the constructor's callback with the client's index. The text
 * "Close" or a zero-byte read instead closes that client and leaves a null slot, so other indexes
 * keep their meaning for Send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace SocketServices
{
    public class SocketMultiClientListner
    {
        /// <summary>
        /// Holds the single callback passed to the constructor.
        /// </summary>
        event SocketReceiveEvent m_SocketReceiveEvent;
        /// <summary>
        /// Slots are nulled rather than removed, so each index stays valid as a user id.
        /// </summary>
        private List<SocketServerClient> m_ClientSocketList;
        private Socket m_Listener;


        public SocketMultiClientListner(SocketReceiveEvent receiveCallback)
        {
            m_SocketReceiveEvent += receiveCallback;
            m_ClientSocketList = new List<SocketServerClient>();
            Init();

        }

        private void Init()
        {
            try
            {
                
                m_Listener = new Socket(AddressFamily.InterNetwork,
                    SocketType.Stream, ProtocolType.Tcp);

                IPEndPoint serverEndPoint = new IPEndPoint(IPAddress.Any , 399);

                m_Listener.Bind(serverEndPoint);

                // Up to 10 pending connections may queue before being accepted.
                m_Listener.Listen(10);

                // Starts the first accept; each OnConnectRequest posts the next one.
                m_Listener.BeginAccept(new AsyncCallback(OnConnectRequest), m_Listener);

            }
            catch (Exception ex)
            {
                MessageBox.Show(SocketServices.Properties.SocketServices_Strings.Default.ErrorOccuredOn + "Init - " + ex.Message);
            }

        }

        public void Close()
        {
            try
            {
                if (m_Listener != null)
                {
                    // Cleared first: closing calls the pending accept back, which must see it closed.
                    Socket listener = m_Listener;
                    m_Listener = null;
                    listener.Close();
                }
                // Closes every remaining client; the null slots and the list itself are kept.
                if (m_ClientSocketList != null)

                     for (int ind = 0; ind < m_ClientSocketList.Count; ind++ )
                    {
                    SocketServerClient client = m_ClientSocketList[ind];
                        if (client != null)
                            client.Close();
                        client = null; 
                    }
                
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Wraps the accepted socket and appends it, so its index becomes its user id. It starts
        /// that client's receive and then posts the next accept.
        /// </summary>
        private void OnConnectRequest(IAsyncResult ar)
        {
            try
            {
                // After Close has nulled the listener, no further accept is posted.
                if (m_Listener == null)
                    return;

                Socket sock = (Socket)ar.AsyncState;
                SocketServerClient sockClient = new SocketServerClient(sock.EndAccept(ar));
                m_ClientSocketList.Add(sockClient);
                sockClient.SetupRecieveCallback(new AsyncCallback(OnReceivedData));
                sock.BeginAccept(new AsyncCallback(OnConnectRequest), sock);
            }
            catch (Exception ex)
            {
                MessageBox.Show(SocketServices.Properties.SocketServices_Strings.Default.ErrorOccuredOn + "OnConnectRequest - " + ex.Message);
            }
        }

        /// <summary>
        /// Per-client framing. The fragment buffer is copied from the client and written back after
        /// each extraction, so it survives the early return on "Close". Example: chunk
        /// "hi&gt;\rClo" raises "hi" and keeps "Clo"; the next chunk "se&gt;\r" completes "Close",
        /// which closes the client.
        /// </summary>
        private void HandleReceivedMessage(string message, SocketServerClient client, int index)
        {
            string originalMessage = message;
            string partialReceivedMessage = client.PartialReceivedMessage;
            try
            {
                ReceivedMessageHandling receivedMessageHandling = new ReceivedMessageHandling();
                while (message != "" || partialReceivedMessage.Contains(">\r"))
                {
                    message = receivedMessageHandling.GetMessageToSend(message, ">\r", ref partialReceivedMessage);
                    client.PartialReceivedMessage = partialReceivedMessage;
                    
                    if (message.Length == 0)
                        break;
                    // Unlike SocketClient, the terminator is removed before the text is raised.
                    message = message.Substring(0, message.Length - ">\r".Length);
                    if (message == "Close")
                    {
                        client.Close();
                        if (m_ClientSocketList != null && index >= 0 && index < m_ClientSocketList.Count)
                        {
                            // Leaves a null slot so the indexes of later clients do not shift.
                            m_ClientSocketList[index] = null;
                        }
                        return;
                    }
                    try
                    {
                        if (m_SocketReceiveEvent != null)
                            m_SocketReceiveEvent(this, new SocketReceiveEventArgs(message, index));
                    }
                    catch
                    { }
                    message = "";
                }
                // The next receive is posted only after the whole chunk is handled; the "Close"
                // path returns without posting one.
                client.SetupRecieveCallback(new AsyncCallback(OnReceivedData));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Listner \r\noriginalMessage=" + originalMessage + "\r\nmessage=" + message +
                    "\r\nm_PartialReceivedMessage=" + partialReceivedMessage + "\r\n" + ex);
            }
        }

        /// <summary>
        /// Receive completion for any client. The client is recovered from the async state, and its
        /// index is found by reference in the list. An empty read is treated like "Close".
        /// </summary>
        private void OnReceivedData(IAsyncResult ar)
        {
            try
            {
                // Once the list is empty, completions are ignored.
                if (m_ClientSocketList.Count == 0)
                    return;
                if (ar == null || ar.AsyncState == null)
                    return;
                SocketServerClient client = (SocketServerClient)ar.AsyncState;
                if (client == null)
                    return;
                byte[] data = client.GetRecievedData(ar);
                if (data == null)
                    return;
                try
                {
                    // The index is looked up on each call because the wrapper itself does not
                    // store its user id.
                    int clientIndex = m_ClientSocketList.FindIndex(currClient => currClient == client);
                    if (clientIndex < 0 || clientIndex >= m_ClientSocketList.Count)
                        return;
                    // An empty array comes from a zero-byte read or from a failed EndReceive in
                    // GetRecievedData.
                    if (data.Length == 0)
                    {
                        client.Close();
                        if (m_ClientSocketList != null && clientIndex >= 0 && clientIndex < m_ClientSocketList.Count)
                        {
                            m_ClientSocketList[clientIndex] = null;
                        }
                        return;
                    }
                    string message = Encoding.ASCII.GetString(data);
                    HandleReceivedMessage(message, client, clientIndex);

                }
                catch { }
            }
            catch (Exception ex)
            {
                Type t = ex.GetType();
                MessageBox.Show(SocketServices.Properties.SocketServices_Strings.Default.ErrorOccuredOn + "OnReceivedData - " + ex.Message + "\r\n" + t.Name + "\r\n" + ex);
            }
        }

        /// <summary>
        /// Sends raw ASCII text to the client at the given index. No counter or terminator is
        /// added. The call is ignored after Close, or when the index is out of range or its slot is
        /// null.
        /// </summary>
        public void Send(string message, int userId)
        {
            if (m_Listener == null)
                return;
            if (userId < 0 || userId >= m_ClientSocketList.Count || m_ClientSocketList[userId] == null)
                return;
            SocketServerClient client = m_ClientSocketList[userId];
            client.Sock.Send(Encoding.ASCII.GetBytes(message));
        }
    }

}
