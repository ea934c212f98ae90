/*
 * Sends command text over a CAN bus and relays the replies as message events. Open builds the bus
 * wrapper from the connection data, starts a background reader thread and raises an "OpenEnded>\r"
 * message. Write either splits a firmware line into frames of up to 8 bytes, or parses a byte list
 * and length and sends them in one Send call, keeping the text part of the command. The reader
 * hands that text and the continuous-reply state by ref to CanCommunicator_Receiver every 2 ms
 * until Close clears the open flag. Write relies on the wrapper that Open creates, so Open must
 * come first.
 */
using System;
using System.Threading;
using Communication;

namespace CanCommunicator
{
    /// <summary>
    /// The CAN link inside the Communicator: Write takes "[@#Continuous:]text,b0-b1-...,len" and
    /// sends the bytes as one frame, or "@#Firmware:line" and sends the line's text in 8-byte
    /// frames; a reader thread turns reply frames into text through CanCommunicator_Receiver.
    /// </summary>
    public class CanCommunicator_Manager : BaseCommunicator
    {
        private const string CONTINUOUS_PREFIX = "@#Continuous:";
        private const string FIRMWARE_PREFIX = "@#Firmware:";

        public event MsgReceivEventHandler MsgReceivedEvent;

        private CanBusWrapper m_CanBusWrapper;
        private CanCommunicator_Receiver m_Receiver = new CanCommunicator_Receiver();
        private Thread m_ReadThread;
        /// <summary>
        /// Volatile, so the reader thread sees the false written by Close instead of a cached
        /// value.
        /// </summary>
        private volatile bool m_IsOpen;
        /// <summary>
        /// Passed by ref to the receiver on the reader thread, so the receiver works with the text
        /// of the most recent command.
        /// </summary>
        private string m_LatestMessageSend = "";
        private string m_ContinuousReplay;

        public override void Open(ConnectionData connData)
        {
            m_CanBusWrapper = new CanBusWrapper(connData.m_CAN_Channel, connData.m_CAN_BaudRate, connData.m_CAN_SendAddress, connData.m_CAN_ReceiveAddress);
            // Set before the thread starts; otherwise ReadLoop would find it false and end at
            // once.
            m_IsOpen = true;
            m_ReadThread = new Thread(ReadLoop);
            m_ReadThread.IsBackground = true;
            m_ReadThread.Start();

            // The open reply is raised on the caller's thread, after the reader thread has
            // started.
            MsgReceivEventArgs args = new MsgReceivEventArgs();
            args.message = "OpenEnded>\r";
            if (MsgReceivedEvent != null)
            {
                MsgReceivedEvent(this, args);
            }
        }

        public override void Write(string message)
        {
            if (message.StartsWith(FIRMWARE_PREFIX))
            {
                byte[] line = System.Text.Encoding.ASCII.GetBytes(message.Substring(FIRMWARE_PREFIX.Length));
                // A 20-byte line goes out as frames of 8, 8 and 4 bytes.
                for (int i = 0; i < line.Length; i += 8)
                {
                    byte[] frame = new byte[Math.Min(8, line.Length - i)];
                    Array.Copy(line, i, frame, 0, frame.Length);
                    m_CanBusWrapper.Send(frame, frame.Length);
                }
                return;
            }
            if (message.StartsWith(CONTINUOUS_PREFIX))
            {
                // Once the prefix is removed, the command is parsed like a plain one.
                message = message.Substring(CONTINUOUS_PREFIX.Length);
            }

            // "text,b0-b1-...,len": the text itself may hold a ',', so the fields are cut from the end.
            int lenPos = message.LastIndexOf(',');
            // The search starts just before the last comma. For "AB,1-2-3,3", lenPos is 8,
            // bytesPos is 2, len is 3, the bytes are 1, 2 and 3, and "AB" is stored as the latest
            // message.
            int bytesPos = message.LastIndexOf(',', lenPos - 1);
            int len = int.Parse(message.Substring(lenPos + 1).Trim());
            string[] bytesText = message.Substring(bytesPos + 1, lenPos - bytesPos - 1).Split('-');
            byte[] data = new byte[len];
            // Only the first len entries are read; a list shorter than len throws.
            for (int i = 0; i < len; i++)
            {
                data[i] = byte.Parse(bytesText[i]);
            }
            m_LatestMessageSend = message.Substring(0, bytesPos);
            m_CanBusWrapper.Send(data, len);
        }

        public override void Close()
        {
            m_IsOpen = false;
            if (m_CanBusWrapper != null)
            {
                m_CanBusWrapper.Close();
            }
        }

        public override bool IsOpen()
        {
            return m_IsOpen;
        }

        public void ResetContinuousReplay()
        {
            m_ContinuousReplay = null;
        }

        private void ReadLoop()
        {
            while (m_IsOpen)
            {
                try
                {
                    // A failing read is caught so the loop goes on; m_IsOpen is passed by value,
                    // as it stood at the call.
                    m_Receiver.ReadOnce(m_CanBusWrapper, m_IsOpen, RaiseMsgReceived, ref m_LatestMessageSend, ref m_ContinuousReplay);
                }
                catch (Exception)
                {
                }
                Thread.Sleep(2);
            }
        }

        private void RaiseMsgReceived(object sender, MsgReceivEventArgs e)
        {
            if (MsgReceivedEvent != null)
            {
                // Receiver events are raised again with this manager as the sender.
                MsgReceivedEvent(this, e);
            }
        }
    }
}
