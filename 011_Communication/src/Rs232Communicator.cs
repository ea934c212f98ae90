using System;
using System.IO.Ports;
using GeneralServicesForTools;

namespace Communication
{
/// <summary>
/// a class for sending and receiving messages using RS232
/// </summary>
    public class Rs232Communicator : BaseCommunicator
    {
        private ConnectionData m_ConnectionData;

        private SerialPort m_Port;

        public event MsgReceivEventHandler MsgReceivedEvent;

        /// <summary>
        /// in case of a string is received in two or more parts, this variable will hold the first part until it completes
        /// </summary>
        private string m_UnFinishedMessage = "";

        public Rs232Communicator()
        {
            try
            {
                m_Port = new SerialPort(); // m_Port = [SerialPort]

                m_UnFinishedMessage = ""; // m_UnFinishedMessage = ""
            }
            catch (Exception error) 
            {
                System.Windows.Forms.MessageBox.Show(error.Message + "\r\n" + error.StackTrace);
            }
        }

        public override void Open(ConnectionData connData)
        {
            try
            {
                this.m_ConnectionData = connData; // Local m_ConnectionData = Parameter connData

                m_Port.PortName = m_ConnectionData.m_Rs232_PortName; // m_Port.PortName = Local m_ConnectionData.m_Rs232_PortName
                m_Port.BaudRate = m_ConnectionData.m_Rs232_BaudRate; // m_Port.Baudrate = Local m_ConnectionData.m_Rs232_BaudRate
                m_Port.Parity = m_ConnectionData.m_Rs232_Parity; // m_Port.Parity = Local m_ConnectionData.m_Rs232_Parity
                m_Port.DataBits = m_ConnectionData.m_Rs232_DataBits; // m_Port.DataBits = Local m_ConnectionData.m_Rs232_DataBits
                m_Port.StopBits = m_ConnectionData.m_Rs232_StopBit; // m_Port.StopBits = Local m_ConnectionData.m_Rs232_StopBits

                // The handler is attached after Open succeeds, so a failed open leaves no
                // subscription; calling Open twice adds the handler twice.
                m_Port.Open();

                m_Port.DataReceived += new SerialDataReceivedEventHandler(DataReceivedEventHandler); // For event DataReceived, if raised call DataReceivedEventHandler

                MsgReceivEventArgs args = new MsgReceivEventArgs(); // args = new MsgReceivEventArgs
                // Tells the listener that the port opened; every failure becomes
                // Rs232Communicator_Open_Exception carrying the original text.
                args.message = "OpenEnded>\r"; //  args.message = message, sent to Cynevex
                if (MsgReceivedEvent != null)
                {
                    MsgReceivedEvent(this, args);
                }
            }
            catch (Exception error) 
            {
                throw new Rs232Communicator_Open_Exception(error.Message);
            }
        }

        public override void Close()
        {
            Log4NetWrapper.Instance.LogDebug("Rs232Communicator", "Closing", "");

            try
            {
                if ((m_Port != null) && (m_Port.IsOpen))
                {
                    m_Port.Close();
                }
                {
                    m_Port.Dispose();

                    m_Port = new SerialPort();
                }
            }
            catch (Exception error)
            {
                System.Windows.Forms.MessageBox.Show(error.Message + "\r\n" + error.StackTrace);
            }
        }

        // The Form is calling it. call later the Write method of the SerialPort with that message
        public override void Write(string message)
        {
            Log4NetWrapper.Instance.LogDebug("Rs232Communicator", "Write", message);

            // "AboutEnded" and "InitiationEnded" are control words handled here and never go to
            // the port.
            if (message == "AboutEnded")
            {
                return;
            }

            if (message == "InitiationEnded")
            {
                MsgReceivEventArgs args1 = new MsgReceivEventArgs(); // args1 = new MsgReceivEventArgs
                // Acknowledges "InitiationEnded" with "OK>\r" without touching the port.
                args1.message = "OK>\r"; // ok, sented to Cynevex
                if (MsgReceivedEvent != null)
                {
                    MsgReceivedEvent(this, args1); // raise MsgReceivedEvent with Parameter "this" and args1
                }
                return;
            }

            try
            {
                // Writes to a closed port are dropped without error.
                if (m_Port.IsOpen)
                {
                    m_Port.Write(message);
                }
            }
            catch (System.Exception) 
            {
                throw new Rs232Communicator_Write_Exception();
            }
        }

        // called from DataReceivedEventHandler 
        // read the information sent, but in case of one message is divided into two or more messages, each one ending with ">"
        // it still needs to combine all of them back to one whole message
        // then, invoke another event handler, to notify the Form that a message has arrived
        private void HandleReceivedMessage(string message)
        {
            Log4NetWrapper.Instance.LogDebug("Rs232Communicator", "Write", message);

            try
            {
                if ((message == null) || (message == ""))
                {
                    return;
                }

                // With no ">" the text is only a fragment; it is held until a piece containing ">"
                // arrives.
                if (message.IndexOf(">") < 0)
                {
                    m_UnFinishedMessage += message;
                    return;
                }


                if (m_UnFinishedMessage != "")
                {
                    // The held fragment goes in front so the message comes out in arrival order.
                    message = m_UnFinishedMessage + message;
                    m_UnFinishedMessage = "";
                }

                int lastSeperator = message.LastIndexOf('>');
                m_UnFinishedMessage = message.Substring(lastSeperator + 1);
                message = message.Substring(0, lastSeperator + 1);

                char[] seperators = { '>' };
                // Example: "A=1>B=2>C" gives "A=1" and "B=2", each raised as a message; the
                // tail "C" after the last ">" is held until the rest arrives.
                string[] tokens = message.Split(seperators); // tokens is each one of the messages to Cynevex
                foreach (string str in tokens)
                {
                    // Empty pieces come from a trailing ">" or from ">>" and are skipped.
                    if (str != "")
                    {
                        MsgReceivEventArgs args2 = new MsgReceivEventArgs(); // args2 = new MsgReceivEventArgs
                        args2.message = "Text from controller: " + str + ">\r"; // args2.message = message, to send to Cynevex
                        if (MsgReceivedEvent != null)
                        {
                            MsgReceivedEvent(this, args2); // raise MsgReceivedEvent, Parameter_1 = this, Parameter_2 = args2
                        }
                    }
                }
            }
            catch (Exception error)
            {
                System.Windows.Forms.MessageBox.Show(error.Message + "\r\n" + error.StackTrace);
            }
        }

        // This method gets invoked once we get some data
        private void DataReceivedEventHandler(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                if (m_Port == null)
                {
                    return;
                }
                if (! m_Port.IsOpen)
                {
                    return;
                }

                if (m_Port.BytesToRead == 0)
                {
                    return;
                }

                Log4NetWrapper.Instance.LogDebug("Rs232Communicator", "WaitToReceive", "Checking received data");
                // The buffer is sized from BytesToRead at this moment; bytes that arrive later
                // wait for the next DataReceived event.
                byte[] buffer = new byte[m_Port.BytesToRead]; // buffer sized to the bytes waiting in the port
                int read = 0;
                try
                {
                    read = m_Port.Read(buffer, 0, buffer.Length); // serialPort.read the info sent
                }
                catch (ArgumentException)
                {
                    return;
                }
                // Bytes are read as ASCII, so values above 127 become "?".
                string str = System.Text.Encoding.ASCII.GetString(buffer, 0, read);

                HandleReceivedMessage(str); // method above
            }
            catch (Exception error)
            {
                MsgReceivEventArgs args3 = new MsgReceivEventArgs(); //  new MsgReceivEventArgs
                // Read errors are passed on as a message, not thrown, because this runs on the
                // serial port's event thread.
                args3.message = "Connector: Error during reading - " + error.Message; // args3.message =  "Connector: Error during reading - " + error.Message
                if (MsgReceivedEvent != null)
                {
                    MsgReceivedEvent(this, args3);
                }

                return;
            }
        }

        public override bool IsOpen()
        {
            try
            {
                return m_Port.IsOpen;
            }
            catch (Exception error)
            {
                System.Windows.Forms.MessageBox.Show(error.Message + "\r\n" + error.StackTrace);
                return false;
            }
        }

        public class Rs232Communicator_Open_Exception:Exception
        {
            public Rs232Communicator_Open_Exception()
            {
            }
            public Rs232Communicator_Open_Exception(string message): base(message)
            {
            }
        }
        public class Rs232Communicator_Read_Exception:Exception
        {
            public Rs232Communicator_Read_Exception()
            {
            }
        }
        public class Rs232Communicator_Write_Exception:Exception
        {
            public Rs232Communicator_Write_Exception()
            {
            }
        }
    }
}
