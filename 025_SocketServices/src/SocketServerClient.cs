/*
 * Wraps one accepted server-side socket together with its 1000-byte receive buffer, its fragment
 * carry-over string and a closed flag. SetupRecieveCallback posts a receive whose state is this
 * wrapper, so the listener's completion handler can recover it. GetRecievedData then ends that
 * receive and copies out the received bytes. Close sets the flag before closing, so no further
 * receive is posted.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;


namespace SocketServices
{
    public class SocketServerClient
    {
        private Socket m_sock;
        private bool m_IsClosed;
        private string m_PartialReceivedMessage = "";

        private byte[] m_byBuff = new byte[1000];

        public SocketServerClient(Socket sock)
        {
            m_sock = sock;
        }

        public Socket Sock
        {
            get { return m_sock; }
        }

        public bool IsClosed
        {
            get { return m_IsClosed; }
        }

        public string PartialReceivedMessage
        {
            get { return m_PartialReceivedMessage; }
            // Null is stored as "", so the caller's Contains and concatenation never see null.
            set { m_PartialReceivedMessage = value ?? ""; }
        }

        public void Close()
        {
            m_IsClosed = true;
            m_sock.Close();
        }

        public void SetupRecieveCallback(AsyncCallback callback)
        {
            try
            {
                if (m_IsClosed || !m_sock.Connected)
                    return;
                m_sock.BeginReceive(m_byBuff, 0, m_byBuff.Length,
                    SocketFlags.None, callback, this);
            }
            catch (Exception e)
            {
                // An aborted connection is ignored silently; any other failure is shown in a
                // message box.
                if (e.Message.Contains("An established connection was aborted by the software in your host machine"))
                    return;

                MessageBox.Show(SocketServices.Properties.SocketServices_Strings.Default.ReceiveCallbackSetupFailed + " - " + e.Message);
            }
        }
        public byte[] GetRecievedData(IAsyncResult ar)
        {
            try
            {
                int nBytesRec = 0;
                try
                {
                    nBytesRec = m_sock.EndReceive(ar);
                }
                catch
                { }
                // The bytes are copied out so the buffer can be reused by the next receive.
                byte[] byReturn = new byte[nBytesRec];
                Array.Copy(m_byBuff, byReturn, nBytesRec);
                return byReturn;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return null;
        }
    }

}
