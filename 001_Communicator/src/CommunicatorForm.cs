/*
 * Relays requests from clients of a local multi-client socket to serial or CAN controller
 * connections, and sends the controller replies back to the client that asked.
 * SocketReceiveMessage queues each request, and SendNextQueueMessage hands out one at a time, only
 * while m_CanHandleNextMessage is true. HandleMessageToCommunication parses the request, closes
 * that gate, and dispatches to open, write or close. Replies come in through
 * MsgReceivEventHandler, which puts the latest request counter in front and sends them to
 * m_CurrentUserId; a reply containing '>' reopens the gate and pulls the next request. Open
 * connections live in m_ConnDataDescToCommunicator, so later Message and Close requests can find
 * them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using GeneralServicesForTools;
using SocketServices;

using Communication;
using Communicator;
using Communicator.Properties;

namespace Communicator
{
    public partial class CommunicatorForm : Form
    {
        /// <summary>
        /// Keep message info
        /// </summary>
        public class SocketMessageData
        {
            /// <summary>
            /// Raw description text from the second request field; every use parses it again with
            /// ConnectionData.FromDescriptionString.
            /// </summary>
            public string m_ConnectionDataDescription;
            public SocketMessageTypes m_SocketMessageTypes;
            /// <summary>
            /// Everything after the third ';' is kept whole, so the payload may itself contain ';'.
            /// </summary>
            public string m_SocketMessageData;

            /// <summary>
            /// Joins the three fields with " - ", e.g. "desc - Message - abc", for display.
            /// </summary>
            public override string ToString()
            {
                return m_ConnectionDataDescription + " - " + m_SocketMessageTypes + " - " + m_SocketMessageData;
            }
        }
        
        /// <summary>
        /// 定义四个状态，为状态机切换
        /// </summary>
        public enum SocketMessageTypes: int
        {
            /// <summary>
            /// ParssSocketMessage matches these by name with Enum.Parse, which also accepts numeric
            /// text: "2" maps to Message, and an undefined number such as "9" parses but matches no
            /// case in the dispatch switch.
            /// </summary>
            Open = 0,
            Close,
            Message,
            Timeout
        }

        //current userId
        int m_CurrentUserId = -1;
        //Listbox counter
        int listNum;
        /// <summary>
        /// Created in the constructor and stays null if that threw; every Send call on it sits
        /// inside a try whose catch handles the failure.
        /// </summary>
        private SocketMultiClientListner m_SocketMultiClientListner;
        /// <summary>
        /// The request being served; MsgReceivEventHandler drops replies while this is null unless
        /// they contain "error", and Timeout closes the connection it names.
        /// </summary>
        private SocketMessageData m_CurrentMessage;
        //a Queue that is used to catch many requests and handle them one by one
        private Queue<SocketReceiveEventArgs> m_MessagesQueue;
        //key: conectoionDataDescString; value: Communication connection instance
        private Dictionary<string, BaseCommunicator> m_ConnDataDescToCommunicator;
        /// <summary>
        /// Filled from the first request field, and 0 when that field is not a number; every reply
        /// sent back carries the value from the most recently parsed request.
        /// </summary>
        private int m_MessageCounter;
        /// <summary>
        /// Start time for the send-to-reply interval written to the log; set by Message and Close
        /// handling.
        /// </summary>
        private DateTime m_SendMessageTime;
        //used to pop the next meesage from the Queue (m_MessagesQueue)
        private bool m_CanHandleNextMessage;
        /// <summary>
        /// Set only by TestMsgReceivEventHandler and polled by the self-test loop in
        /// btnTestCommunication_Click.
        /// </summary>
        private bool m_TestReplayReceived;
        private string m_TestReplay;
        delegate void SetTextCallback(string text);
        /// <summary>
        /// Counts RS-232 open failures whose message matches the first fixed text; the second such
        /// failure resets it and closes the form.
        /// </summary>
        private int Com_ConNum;

        /// <summary>
        /// 构造函数，socket监听初始化
        /// </summary>
        public CommunicatorForm()
        {
            InitializeComponent();
            m_CanHandleNextMessage = true;
            m_MessagesQueue = new Queue<SocketReceiveEventArgs>();
            // If the listener cannot be created, only a message box appears; the form keeps
            // running with m_SocketMultiClientListner null.
            try
            {
                // 开启socket监听
                m_SocketMultiClientListner = new SocketMultiClientListner(SocketReceiveMessage);
            }
            catch (Exception e)
            {
                MessageBox.Show(Communicator_Strings.Default.ErrorSocketConstruction + " - " + e.Message);
            }
            m_ConnDataDescToCommunicator = new Dictionary<string, BaseCommunicator>();
            this.checkActivateCommLog.Checked = false;
            // The handler is called directly because setting an unchecked box to false raises no
            // CheckedChanged; this hides the log controls and empties the list at start.
            this.checkActivateCommLog_CheckedChanged(this, new EventArgs());
        }
        
        /// <summary>
        /// Abandons the current request: reopens the gate and drops all queued requests before
        /// closing, so the SendNextQueueMessage inside CloseCommunicator finds an empty queue.
        /// </summary>
        private void Timeout()
        {
            if (this.m_CurrentMessage != null)
            {
                this.WritToTextBox("Timeout for connection " + this.m_CurrentMessage.m_ConnectionDataDescription);
            }
            this.m_CanHandleNextMessage = true;
            this.m_MessagesQueue.Clear();
            this.CloseCommunicator(this.m_CurrentMessage);
        }

        private void SocketReceiveMessage(object sender, SocketReceiveEventArgs e)
        {
            if (e == null)
                return;

            if (e.Message == null || e.Message == "")
                return;

            // Any text containing "Timeout" anywhere bypasses parsing and the queue, and aborts
            // the current request at once.
            if (e.Message.Contains("Timeout"))
            {
                this.Timeout();
                return;
            }

            // While a request is in flight the gate is closed, so this one waits until a '>'
            // reply, a Close or a Timeout reopens it.
            this.m_MessagesQueue.Enqueue(e);
            this.SendNextQueueMessage();
            
        }

        /// <summary>
        /// Serves at most one request per call, so controller traffic stays strictly one request at
        /// a time; any exception is swallowed.
        /// </summary>
        private void SendNextQueueMessage()
        {
            try
            {
                if (this.m_MessagesQueue == null || this.m_MessagesQueue.Count == 0)
                    return;

                if (!this.m_CanHandleNextMessage)
                    return;

                SocketReceiveEventArgs messageData = this.m_MessagesQueue.Dequeue();
                this.HandleMessageToCommunication(messageData);
            }
            catch
            { 
            }
        }
        
        /// <summary>
        /// 解析socket消息，判断指令格式是否标准
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private SocketMessageData ParssSocketMessage(string message)
        {
            // 返回null表示指令格式不标准，不做解析处理
            if (message == null || message == "")
                return null;

            // Expects "counter;description;type;payload". For example, "7;desc;Message;abc\r"
            // gives counter 7, description "desc", type Message and payload "abc\r"; text with
            // fewer than three ';' returns null.
            SocketMessageData socketMessageData = new SocketMessageData();
            
            int indexOfSeparator = message.IndexOf(";");

            if (indexOfSeparator < 0)
                return null;

            string counterStr = message.Substring(0, indexOfSeparator);

            // Writes the counter field directly, even when a later step rejects the message; text
            // that is not a number leaves 0.
            Int32.TryParse(counterStr, out m_MessageCounter);

            message = message.Substring(indexOfSeparator + 1);

            indexOfSeparator = message.IndexOf(";");
            if (indexOfSeparator < 0)
                return null;

            socketMessageData.m_ConnectionDataDescription = message.Substring(0, indexOfSeparator);

            message = message.Substring(indexOfSeparator + 1);
            indexOfSeparator = message.IndexOf(";");
            if (indexOfSeparator < 0)
                return null;

            string typeStr = message.Substring(0, indexOfSeparator);
            try
            {
                // The type text must exactly match a member name or a number; otherwise the error
                // is logged and null is returned.
                socketMessageData.m_SocketMessageTypes = (SocketMessageTypes)Enum.Parse(typeof(SocketMessageTypes), typeStr);
            }
            catch (Exception e)
            {
                WritToTextBox(Communicator_Strings.Default.InvalidMessageFromController + " - " + message + " - " + e.Message);
                return null;
            }
            message = message.Substring(indexOfSeparator + 1);
            socketMessageData.m_SocketMessageData = message;

            return socketMessageData;
        }
        /// <summary>
        /// 对PC传来的参数进行匹配 判断对应哪一种通讯方式
        /// </summary>
        /// <param name="socketMessageData"></param>
        private void OpenCommunicator(SocketMessageData socketMessageData)
        {
            //test open time
            DateTime timeDebugStart;
            DateTime timeDebugEnd;
            TimeSpan timeSendToReceive;
     
            // A separator line in the log, so each open attempt stands out.
            this.WritToTextBox(new string('-', 100));
            // communication class
            BaseCommunicator newCommunicator = null;
            ConnectionData messageConnectionData = null;
            try
            {
                timeDebugStart = DateTime.Now;
                
                this.WritToTextBox(Communicator_Strings.Default.OpenNewConnection + socketMessageData.m_ConnectionDataDescription);
                // make conncection data: class ConnectionData
                messageConnectionData = ConnectionData.FromDescriptionString(socketMessageData.m_ConnectionDataDescription);
                // If an equal connection is already open, the method answers the client directly
                // with "0;OpenEnded>\r" and reopens the gate itself, because no controller reply
                // will come to do it.
                if (m_ConnDataDescToCommunicator.ContainsKey(messageConnectionData.GetImportantDataDescription()))
                {
                    this.m_CanHandleNextMessage = true;
                    this.m_SocketMultiClientListner.Send("0;OpenEnded>\r", m_CurrentUserId);
                    return;
                }

                if (messageConnectionData == null)
                {
                    WritToTextBox(Communicator_Strings.Default.FailedInitCommunicator + socketMessageData.m_ConnectionDataDescription, true);
                    return;
                }
                // CommTypes [RS-232 、CAN] 
                try
                {
                    // Only Rs232 and Can build a communicator; any other type leaves it null for
                    // the check below. Both subscribe MsgReceivEventHandler so controller replies
                    // reach the socket client. A failure here, like a failed open below, goes back
                    // to the client as the reply, which reopens the gate for the next request.
                    switch (messageConnectionData.m_CommType)
                    {
                        case CommHandler.CommTypes.RS_232:
                            newCommunicator = new Rs232Communicator();
                            ((Rs232Communicator)newCommunicator).MsgReceivedEvent += MsgReceivEventHandler;
                            break;

                        case CommHandler.CommTypes.CAN:
                            newCommunicator = new CanCommunicator.CanCommunicator_Manager();
                            ((CanCommunicator.CanCommunicator_Manager)newCommunicator).MsgReceivedEvent += MsgReceivEventHandler;
                            break;
                    }
                }
                catch (Exception e1)
                {
                    WritToTextBox(Communicator_Strings.Default.FailedInitCommunicator +
                                                         socketMessageData.m_ConnectionDataDescription +
                                                         " - " + e1.Message, true);   
                    if (m_ConnDataDescToCommunicator.ContainsKey(messageConnectionData.GetImportantDataDescription()))
                    {
                        m_ConnDataDescToCommunicator.Remove(messageConnectionData.GetImportantDataDescription());
                    }
                    return;

                }

                if (newCommunicator == null)
                {
                    WritToTextBox(Communicator_Strings.Default.FailedInitCommunicator + socketMessageData.m_ConnectionDataDescription, true);
                    if (m_ConnDataDescToCommunicator.ContainsKey(messageConnectionData.GetImportantDataDescription()))
                    {
                        m_ConnDataDescToCommunicator.Remove(messageConnectionData.GetImportantDataDescription());
                    }
                    return;
                }
                
                // Add would throw on a duplicate key, but the ContainsKey check above has already
                // returned for an existing connection. It comes before Open, whose open reply lets
                // the client send at once; a failed Open removes it again below.
                this.m_ConnDataDescToCommunicator.Add(messageConnectionData.GetImportantDataDescription(), newCommunicator);                

                // open communication method  [RS-232 、CAN] 
                newCommunicator.Open(messageConnectionData);

                timeDebugEnd = DateTime.Now;
                // Elapsed open time for the log, printed with two decimals, e.g. "12.50".
                timeSendToReceive = timeDebugEnd - timeDebugStart;
                WritToTextBox("Open time =  " + timeSendToReceive.TotalMilliseconds.ToString("F02") + " millisec");
            }
            catch (Rs232Communicator.Rs232Communicator_Open_Exception e)
            {
                // Splits the exception text on the closing curly double quote and compares the
                // part after the first quote, when there is one, with two fixed texts. The first
                // text raises Com_ConNum and closes the form on its second occurrence; the second
                // text resets the count.
                char[] c ={'”'};
                string[] messageParts = e.Message.Split(c);
                if (messageParts.Length > 1 && messageParts[1]=="的访问被拒绝。")
                {
                    Com_ConNum++;
                    if (Com_ConNum>1)
                    {
                        Com_ConNum = 0;
                        this.Close();
                    }
                }
                else if (messageParts.Length > 1 && messageParts[1] == "不存在。")
                {
                    Com_ConNum = 0;
                }
                if (newCommunicator != null)
                {
                    newCommunicator.Close();
                }
                if (this.m_ConnDataDescToCommunicator.ContainsKey(messageConnectionData.GetImportantDataDescription()))
                {
                    this.m_ConnDataDescToCommunicator.Remove(messageConnectionData.GetImportantDataDescription());
                }
                // Passing true sends the error to the client as a reply through
                // MsgReceivEventHandler, instead of only writing it to the log; the failed link is
                // gone by then, as the reply lets the next request in.
                WritToTextBox(Communicator_Strings.Default.FailedOpenRS232Exception + e.Message, true);
            }
            catch (Exception e)
            {
                // Any other failure during the open is reported to the client the same way, and
                // the partly built communicator is closed.
                if (newCommunicator != null)
                {
                    newCommunicator.Close();
                }
                if (this.m_ConnDataDescToCommunicator.ContainsKey(messageConnectionData.GetImportantDataDescription()))
                {
                    this.m_ConnDataDescToCommunicator.Remove(messageConnectionData.GetImportantDataDescription());
                }
                WritToTextBox(Communicator_Strings.Default.FailedOpenPort + " - " + e.Message, true);
            }
            
        }

        private void SendToCommunication(SocketMessageData socketMessageData)
        {
            try
            {
                this.WritToTextBox(new string('-', 100));
                // The time is printed in the log line with milliseconds, and the reply handler
                // later subtracts it to show the round-trip time.
                m_SendMessageTime = DateTime.Now;
                this.WritToTextBox(m_SendMessageTime.ToString("dd/MM/yyyy HH:mm:ss.fff") + " - " + Communicator_Strings.Default.SentMessageToController +
                                 socketMessageData.m_ConnectionDataDescription + " Message: \"" + socketMessageData.m_SocketMessageData + "\"");

                // The lookup uses GetImportantDataDescription of the parsed description, the same
                // key OpenCommunicator stored, not the raw description text.
                ConnectionData messageConnectionData = ConnectionData.FromDescriptionString(socketMessageData.m_ConnectionDataDescription);
                if (!m_ConnDataDescToCommunicator.ContainsKey(messageConnectionData.GetImportantDataDescription()))
                {
                    // Writing to a connection that is not open is reported to the client as a
                    // reply.
                    WritToTextBox(Communicator_Strings.Default.CommunicationNotOpen, true);
                    return;
                }
                
                BaseCommunicator currCommunicator = m_ConnDataDescToCommunicator[messageConnectionData.GetImportantDataDescription()];
                // Write only sends; the answer arrives later through MsgReceivedEvent, and the
                // gate stays closed until a reply containing '>' arrives.
                currCommunicator.Write(socketMessageData.m_SocketMessageData);
            }
            catch (CanCommunicator.CanBusWrapper.CanBusWrapper_SendFailed_Exception)
            {
                // A failed CAN send is reported to the client with the payload that could not be
                // sent.
                WritToTextBox(Communicator_Strings.Default.FailedToSnedMessage + socketMessageData.m_SocketMessageData, true);
            }
            catch (Exception e)
            {
                WritToTextBox(Communicator_Strings.Default.ExceptionSendMessage + e.Message, true);
            }
        }


        /// <summary>
        /// 关闭通信连接
        /// </summary>
        /// <param name="socketMessageData"></param>
        private void CloseCommunicator(SocketMessageData socketMessageData)
        {
            try
            {
                // The current request is cleared first, so later output from this connection is
                // dropped unless it contains "error".
                m_CurrentMessage = null;
                m_SendMessageTime = DateTime.Now;
                this.WritToTextBox(Communicator_Strings.Default.ClosingController + socketMessageData.m_ConnectionDataDescription);

                ConnectionData messageConnectionData = ConnectionData.FromDescriptionString(socketMessageData.m_ConnectionDataDescription);
                // The gate reopens before the key check, so closing an unknown connection does not
                // block the queue.
                this.m_CanHandleNextMessage = true;

                if (!this.m_ConnDataDescToCommunicator.ContainsKey(messageConnectionData.GetImportantDataDescription()))
                {
                    this.WritToTextBox(Communicator_Strings.Default.CommunicationNotOpen, true);
                    return;
                }

                BaseCommunicator currCommunicator = this.m_ConnDataDescToCommunicator[messageConnectionData.GetImportantDataDescription()];
                // Closes the communicator and forgets it; the next queued request is then
                // dispatched at once, so a queued Open of the same link opens it anew.
                currCommunicator.Close();

                // Close can bus
                this.m_ConnDataDescToCommunicator.Remove(messageConnectionData.GetImportantDataDescription());
                this.SendNextQueueMessage();

                // Trying to auto resume can bus old mode (Auto/Manual).
                if (currCommunicator is CanCommunicator.CanCommunicator_Manager)
                {
                    ((CanCommunicator.CanCommunicator_Manager)currCommunicator).ResetContinuousReplay();
                }

            }
            catch (Exception e)
            {
                // Errors during close, including a bad description, go back to the client as a
                // reply.
                this.WritToTextBox(Communicator_Strings.Default.ExceptionClosingConnector + e.Message, true);
            }
        }
        
        /// <summary>
        /// Parses one dequeued request and dispatches it. The gate closes only after a successful
        /// parse, so a malformed request is skipped and leaves the gate open. A skipped request
        /// does not pull the next one, so the rest of the queue waits for the next incoming
        /// request.
        /// </summary>
        private void HandleMessageToCommunication(SocketReceiveEventArgs messageData)
        {
            try
            {
                try
                {
                    if (messageData == null)
                        return;

                    string messageStr = messageData.Message;
                    if (messageStr == "")
                        return;
                    // m_CurrentMessage parse protocol data
                    m_CurrentMessage = ParssSocketMessage(messageStr);
                    // if not in protocol form return

                    if (m_CurrentMessage == null)
                        return;
                    this.m_CanHandleNextMessage = false;
                    // Replies go to the client of the most recently dispatched request.
                    m_CurrentUserId = messageData.UserId;

                    switch (m_CurrentMessage.m_SocketMessageTypes)
                    {
                        // 打开通信口  connection initiation 
                        case SocketMessageTypes.Open:
                            OpenCommunicator(m_CurrentMessage);
                            break;
                        // 发送消息
                        case SocketMessageTypes.Message:
                            SendToCommunication(m_CurrentMessage);
                            break;
                        case SocketMessageTypes.Close:
                            CloseCommunicator(m_CurrentMessage);
                            break;
                        case SocketMessageTypes.Timeout:
                            // A Timeout request sent in the normal format pauses 100 ms on the
                            // calling thread before aborting.
                            Thread.Sleep(100);
                            Timeout();
                            break;
                    }

                }
                catch (Exception e)
                {
                    // Dispatch failures go back to the client with sendTextOnSocket.
                    this.WritToTextBox(Communicator_Strings.Default.FailedInitCommunicator + e.Message, true);
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Receive the message from the serial communication and send to the PC by socket.
        /// Checking if less like to happen errors on the send: add the index of the send to the beginning.
        /// Pre: currentMessage is not null
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MsgReceivEventHandler(object sender, MsgReceivEventArgs e)
        {
            try
            {
                // With no current request, only text containing "error", in any case, gets
                // through; other controller output is dropped.
                if (m_CurrentMessage == null)
                {
                    if (!e.message.ToLower().Contains("error"))
                        return;
                }

                DateTime currentTime = DateTime.Now;
                TimeSpan timeSendToReceive = currentTime - this.m_SendMessageTime;
                
                string newMessageString = e.message;
                if (newMessageString == "")
                    return;
                this.WritToTextBox(currentTime.ToString("dd/MM/yyyy HH:mm:ss.fff") + " - " + newMessageString);
                this.WritToTextBox(Communicator_Strings.Default.TimeFromSendToReceive + timeSendToReceive.TotalMilliseconds.ToString("F02") + " millisec");
                // Lines whose prefix before the first ": " contains "Bytes from controller" are
                // only logged. Otherwise the prefix is removed unless the text contains a fixed
                // marker. For example, "X: 12>" with counter 7 becomes "7;12>".
                int indexOfCharPC = newMessageString.IndexOf(": ");
                if (indexOfCharPC >= 0)
                {
                    string prefix = newMessageString.Substring(0, indexOfCharPC);
                    if (prefix.Contains("Bytes from controller"))
                        return;
                    if (!newMessageString.Contains("PC Suite:"))
                        newMessageString = newMessageString.Substring(indexOfCharPC + ": ".Length);
                }
                // add the message counter to the beginning
                newMessageString = m_MessageCounter.ToString() + ";" + newMessageString;
                m_SocketMultiClientListner.Send(newMessageString, m_CurrentUserId);

                // The check uses the original message, so a '>' in a stripped prefix also counts;
                // it ends the request and pulls the next queued one.
                if (e.message.IndexOf(">") >= 0)
                {
                    m_CanHandleNextMessage = true;
                    SendNextQueueMessage();
                }
            }
            catch (Exception ex)
            {
                WritToTextBox(Communicator_Strings.Default.ExceptionReceiveMessage + ex.Message);
            }
        }

        private void CommunicatorForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closes every open communicator and then the listener, so ports and CAN channels are
            // freed when the form closes.
            foreach (BaseCommunicator currCommunicator in m_ConnDataDescToCommunicator.Values)
            {
                if (currCommunicator != null)
                {
                    currCommunicator.Close();
                }
            }
            
            if (this.m_SocketMultiClientListner != null)
                this.m_SocketMultiClientListner.Close();
        }
        //将log活动信息显示在listBox
        //主程序界面
        private void AddTextToList(string text)
        {
            // When the log is not activated, nothing is added to the list; log4net still gets the
            // text in WritToTextBox.
            if (this.checkActivateCommLog.Checked)
            {
                // List controls may only be touched on the thread that made them, so calls from
                // other threads go through the synchronous Invoke and re-enter on the UI thread.
                if (this.listLog.InvokeRequired)
                {
                    SetTextCallback d = new SetTextCallback(AddTextToList);
                    this.Invoke(d, new object[] { text });
                }
                else
                {
                    this.listLog.Items.Add(text);
                    this.listLog.SelectedIndex = this.listLog.Items.Count - 1;
                    // Once the count passes 10000, the next add clears the list and the count
                    // restarts at 0, which keeps memory bounded; label4 shows the running count.
                    if (listNum > 10000)
                    {
                        this.listLog.Items.Clear();
                        listNum = 0;
                    }
                    else
                    {
                        listNum += 1;
                        label4.Text = Convert.ToString(listNum);
                    }
                }
            }
        }

        private void WritToTextBox(string text, bool sendTextOnSocket = false)
        {
            // With true, the text is treated as a controller reply: it is not added to the list
            // here, but is forwarded to the client with the counter prefix. It is only forwarded
            // if a request is current or the text contains "error". It ends in ">\r" like a
            // controller reply, so the client passes it on and the next request is served.
            if (sendTextOnSocket)
            {
                MsgReceivEventArgs msgReceivEventArgs = new MsgReceivEventArgs();
                msgReceivEventArgs.message = text + ">\r";

                this.MsgReceivEventHandler(this, msgReceivEventArgs);
                return;
            }

            AddTextToList(text);
            // Every log line goes to log4net, whether or not the on-screen log is active.
            Log4NetWrapper.Instance.LogDebug("Communicator", "WritToTextBox", text);
        }

        private void CommunicatorForm_Load(object sender, EventArgs e)
        {
            this.checkShowCommData.Checked = false;
            // Sets the self-test combo to its second entry and starts with the log controls
            // hidden.
            this.comboTestComType.SelectedIndex = 1;
            this.listLog.Hide();
            this.btnClearHistory.Hide();
            this.btnSaveAs.Hide();
        }

        private void checkShowCommData_CheckedChanged(object sender, EventArgs e)
        {
            // Shows or hides the list and its two buttons together, following the box.
            if (!this.checkShowCommData.Checked)
            {
                this.listLog.Hide();
                this.btnClearHistory.Hide();
                this.btnSaveAs.Hide();
            }
            else
            {
                this.listLog.Show();
                this.btnClearHistory.Show();
                this.btnSaveAs.Show();
            }
        }

        private void btnTestCommunication_Click(object sender, EventArgs e)
        {
            // The self-test builds its own connection with fixed settings; it is never put in
            // m_ConnDataDescToCommunicator and never touches the socket.
            ConnectionData messageConnectionData = new ConnectionData(0);
            BaseCommunicator newCommunicator = null;
            
            try
            {
                // The combo index is compared with the numeric CommTypes values, so the combo item
                // order must match the enum order.
                switch (this.comboTestComType.SelectedIndex)
                {
                    case (int)CommHandler.CommTypes.RS_232:
                        messageConnectionData.m_CommType = CommHandler.CommTypes.RS_232;
                        string[] portNames = SerialPort.GetPortNames();
                        // Takes the first port name the system reports; with no ports this throws,
                        // and the general catch below shows the error.
                        messageConnectionData.m_Rs232_PortName = portNames[0];
                        messageConnectionData.m_Rs232_BaudRate = 115200;
                        messageConnectionData.m_Rs232_Parity = Parity.None;
                        messageConnectionData.m_Rs232_DataBits = 8;
                        messageConnectionData.m_Rs232_StopBit = StopBits.One;

                        newCommunicator = new Rs232Communicator();

                        ((Rs232Communicator)newCommunicator).MsgReceivedEvent += TestMsgReceivEventHandler;
                        break;

                    case (int)CommHandler.CommTypes.CAN:
                        messageConnectionData.m_CommType = CommHandler.CommTypes.CAN;
                        messageConnectionData.m_CAN_Channel = 0;
                        messageConnectionData.m_CAN_BaudRate = 1000000;
                        messageConnectionData.m_CAN_SendAddress = 0x40;
                        messageConnectionData.m_CAN_ReceiveAddress = 0x41;

                        newCommunicator = new CanCommunicator.CanCommunicator_Manager();

                        ((CanCommunicator.CanCommunicator_Manager)newCommunicator).MsgReceivedEvent += TestMsgReceivEventHandler;
                        break;
                }

                // If the combo index matched neither case, newCommunicator is still null here, and
                // the resulting exception is shown by the general catch.
                newCommunicator.Open(messageConnectionData);
                MessageBox.Show(Communicator_Strings.Default.ConnectionInitiationFinished);

                newCommunicator.Write("@#Continuous:AAbout\r");
                // Total wait of 20 × 50 = 1000 ms, polled every 50 ms, so at most 20 sleeps before
                // giving up.
                const int MAX_TEST_TIMEOUT_IN_MILISEC = 20 * 50;
                const int WAIT_TIME_TEST = 50;
                this.m_TestReplayReceived = false;
                int i;
                for (i = 0; i < MAX_TEST_TIMEOUT_IN_MILISEC && !m_TestReplayReceived; i += WAIT_TIME_TEST)
                {
                    Thread.Sleep(WAIT_TIME_TEST);
                }

                // A short extra pause after the loop, before the handler is removed.
                Thread.Sleep(50);

                switch (this.comboTestComType.SelectedIndex)
                {
                    // The test handler is removed before Close, so later output from the port does
                    // not change m_TestReplay.
                    case (int)CommHandler.CommTypes.RS_232:
                        ((Rs232Communicator)newCommunicator).MsgReceivedEvent -= TestMsgReceivEventHandler;
                        break;

                    case (int)CommHandler.CommTypes.CAN:
                        ((CanCommunicator.CanCommunicator_Manager)newCommunicator).MsgReceivedEvent -= TestMsgReceivEventHandler;
                        break;
                }

                if (newCommunicator != null)
                {
                    newCommunicator.Close();
                }

                if (i >= MAX_TEST_TIMEOUT_IN_MILISEC)
                {
                    MessageBox.Show(Communicator_Strings.Default.NoReplyReceived);
                    return;
                }

                // Checked in order: no reply, then any "ERR" in any case, then a missing '>'
                // prompt; only a reply that passes all three counts as success.
                if (this.m_TestReplay == null)
                {
                    MessageBox.Show(Communicator_Strings.Default.NullReplyReceived);
                    return;
                }
                if (this.m_TestReplay.ToUpper().Contains("ERR"))
                {
                    MessageBox.Show("PC Suite: " + this.m_TestReplay);
                    return;
                }
                if (!this.m_TestReplay.Contains(">"))
                {
                    MessageBox.Show(Communicator_Strings.Default.InvalidMessageReceived + this.m_TestReplay);
                    return;
                }

                MessageBox.Show("Test succeded");
            }
            catch (Rs232Communicator.Rs232Communicator_Open_Exception e1)
            {
                MessageBox.Show(Communicator_Strings.Default.FailedOpenRS232PortException + e1.Message);
                if (newCommunicator != null)
                {
                    newCommunicator.Close();
                }
            }
            catch (Exception e1)
            {
                MessageBox.Show(Communicator_Strings.Default.FailedOpenPort + " - " + e1.Message);
                if (newCommunicator != null)
                {
                    newCommunicator.Close();
                }
            }
        }

        private void TestMsgReceivEventHandler(object sender, MsgReceivEventArgs e)
        {
            // Runs from the communicator's receive event while the button handler sleeps in its
            // poll loop.
            this.m_TestReplayReceived = true;
            this.m_TestReplay = e.message;
        }

        private void btnClearHistory_Click(object sender, EventArgs e)
        {
            this.listLog.Items.Clear();
            listNum = 0;
        }

        private void btnSaveAs_Click(object sender, EventArgs e)
        {
            // The list can be saved as a plain text file, one list item per line.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Parameters file|*.txt";
            try
            {
                // If the settings tag is missing, the error is ignored and the dialog opens in its
                // default folder.
                saveFileDialog.InitialDirectory = SettingsHandler.Instance.GetSettingsData("CommunicatorForm_SaveAsShortcut_StartDirectory");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception) { }
            // With no overwrite prompt, StreamWriter replaces any existing file of that name
            // without asking.
            saveFileDialog.OverwritePrompt = false;

            DialogResult res = saveFileDialog.ShowDialog();
            if (res != DialogResult.OK)
            {
                return;
            }

            string dir = System.IO.Path.GetDirectoryName(saveFileDialog.FileName);
            // Remembers the chosen folder, so the next save starts there.
            SettingsHandler.Instance.SetSettingsData("CommunicatorForm_SaveAsShortcut_StartDirectory", dir);

            string filePath = saveFileDialog.FileName;

            System.IO.StreamWriter sw = new System.IO.StreamWriter(filePath); //new file
            // Every list item is written as a string, one per line.
            foreach (string item in this.listLog.Items)
            {
                sw.WriteLine(item);
            }
            sw.Close();
        }

        private void checkActivateCommLog_CheckedChanged(object sender, EventArgs e)
        {
            // Re-runs the show handler, so the list follows the state of the show box once the log
            // is activated.
            if (this.checkActivateCommLog.Checked)
            {
                this.checkShowCommData.Show();
                this.label2.Show();
                this.checkShowCommData_CheckedChanged(sender, e);
            }
            else
            {
                this.checkShowCommData.Hide();
                this.label2.Hide();
                this.listLog.Hide();
                this.btnClearHistory.Hide();
                this.btnSaveAs.Hide();
                // Turning the log off also discards what the list holds.
                this.listLog.Items.Clear();
            }

        }

        private void CommunicatorForm_SizeChanged(object send, EventArgs e)
        {
            // Minimizing hides the window and leaves only the tray icon; the form also starts
            // minimized and out of the taskbar.
            if (this.WindowState == FormWindowState.Minimized) //最小化窗体
            {
                this.Hide();
                notifyIcon1.Visible = true;
                this.ShowInTaskbar = false;
            }
        }

        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A double-click on the tray icon restores the window only when it is minimized.
            if (this.WindowState == FormWindowState.Minimized) //最小化窗体
            {
                this.Show();
                this.WindowState = FormWindowState.Normal; //还原窗体
                this.Activate();
                notifyIcon1.Visible = true;
                this.ShowInTaskbar = true;
            }
        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // The tray menu's first item restores the window in any state.
            this.Show();
            this.WindowState = FormWindowState.Normal; //还原窗体
            this.Activate();
            notifyIcon1.Visible = true;
            this.ShowInTaskbar = true;
        }

        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, which releases all connections and the listener.
            this.Close();
        }
        /// <summary>
        /// 点击隐藏listbox的记数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void label4_Click(object sender, EventArgs e)
        {
            // Toggles the list count between black and the background color, showing or hiding it.
            if (this.label4.ForeColor== Color.Black)
            {
                this.label4.ForeColor = SystemColors.Control;
            }
            else
            {
                this.label4.ForeColor = Color.Black;
            }
        }
        private void button1_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs at the timer's 10 ms interval and reads the first line of a fixed text file. A line
        /// of "0" aborts the current request and closes every communicator and the listener. The
        /// form itself stays open, and any read error is ignored.
        /// </summary>
        private void CloseTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                StreamReader reader = new StreamReader("E:\\test.txt");
                string firstLine = reader.ReadLine();
                reader.Close();

                if (firstLine == "0")
                {
                    this.m_CanHandleNextMessage = true;
                    this.m_MessagesQueue.Clear();
                    CloseCommunicator(m_CurrentMessage);

                    // 关闭通信连接
                    foreach (BaseCommunicator currCommunicator in m_ConnDataDescToCommunicator.Values)
                    {
                        if (currCommunicator != null)
                        {
                            currCommunicator.Close();
                        }
                    }

                    // 关闭socket
                    if (this.m_SocketMultiClientListner != null)
                        this.m_SocketMultiClientListner.Close();
                }
            }
            catch
            {
            }
        }

        private void CloseIfProcessNotRunning()
        {
            try
            {
                System.Diagnostics.Process[] process = System.Diagnostics.Process.GetProcessesByName("PellaFen");
                if (process.Length > 0)
                {
                    return;
                }

                notifyIcon1.Dispose();
                this.Close();
            }
            catch (Exception)
            {
            }
        }
        private void button1_Click_1(object sender, EventArgs e)
        {
            
            StreamReader reader = new StreamReader("E:\\test.txt");
            string firstLine = reader.ReadLine();
            reader.Close();
            reader.Dispose();

            if (firstLine == "0")
            {
                this.Close();
            }
        }

    }
} //namespace
