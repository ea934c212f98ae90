using System;
using Communication;
using GeneralServices;
using GeneralServicesForTools;
using IxveDor;
using StatusesLibrary;

namespace TerminalControls
{
    /// <summary>
    /// The terminal's work without its view: a typed line, or a terminal button's command, goes
    /// through the command queue for the terminal's axis on the current connection, and each reply
    /// comes back as the text to show (the value, OK, or the controller's error text).
    /// </summary>
    public class TerminalCommandSender
    {
        public const string RESET_COMMAND = "Reset";

        /// <summary>The text to show for a reply (e.Message).</summary>
        public event SimpleEvent ReplyShownEvent;
        public event SimpleEvent ResetRequested;
        public event SimpleEvent ResetAnswered;

        public string Axis = "A";
        public double Timeout = 3500;

        private ulong m_CommunicatorId;
        private bool m_IsRegistered;
        private CommHandler m_CommHandler;

        public bool IsConnected
        {
            get { return m_CommHandler != null; }
        }

        /// <summary>Takes the current connection; false when there is none.</summary>
        public bool Connect()
        {
            m_CommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (m_CommHandler == null)
                return false;
            if (!m_IsRegistered)
            {
                DalvaTroCommunicator.Instance.Register(new DalvaTroCommunicatorEvent(DalvaTroCommunicatorEventHandler), ref m_CommunicatorId);
                m_IsRegistered = true;
            }
            return true;
        }

        public void Disconnect()
        {
            m_CommHandler = null;
            if (m_IsRegistered)
            {
                DalvaTroCommunicator.Instance.UnRegister(m_CommunicatorId);
                m_IsRegistered = false;
            }
        }

        /// <summary>
        /// Sends a typed line (a command without its axis letter, e.g. "SP" or "SP=100") for the
        /// terminal's axis. Returns the command sent, or null when nothing was sent.
        /// </summary>
        public string SendLine(string typedLine)
        {
            return SendCommand(Axis, typedLine);
        }

        /// <summary>Sends one command for the given axis (the terminal's axis when null).</summary>
        public string SendCommand(string axis, string command)
        {
            command = command == null ? "" : command.Trim();
            if (command == "" || m_CommHandler == null)
                return null;
            string fullCommand = (string.IsNullOrEmpty(axis) ? Axis : axis) + command;
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, fullCommand + "\r", m_CommHandler, Timeout);
            return fullCommand;
        }

        /// <summary>Resets the controller: ResetRequested first, ResetAnswered when it replied.</summary>
        public string Reset()
        {
            if (m_CommHandler == null)
                return null;
            if (ResetRequested != null)
                ResetRequested(this, new SimpleEvent_EventArgs());
            return SendCommand(Axis, RESET_COMMAND);
        }

        /// <summary>Reads the controller's error log and shows one line per logged error.</summary>
        public void ReadErrorLog()
        {
            if (m_CommHandler == null)
                return;
            ErrorLogReader errorLogReader = new ErrorLogReader();
            errorLogReader.ErrorLogReadyEvent += delegate(object sender, SimpleEvent_EventArgs e) { Show(e.Message == "" ? "No errors logged" : e.Message.TrimEnd('\r', '\n')); };
            errorLogReader.ErrorEvent += delegate(object sender, SimpleEvent_EventArgs e) { Show(GetReplyText(e.Message)); };
            errorLogReader.Start(m_CommHandler, (int)Timeout);
        }

        /// <summary>
        /// The text shown for a reply: "Timeout", the reply without its prompt, or for an error
        /// reply ("ERR 13>", "PC Suite: ERR 13") the reply with the controller's error text.
        /// </summary>
        public static string GetReplyText(DalvaTroCommunicatorEventArgs e)
        {
            if (e.TheEventType == DalvaTroCommunicatorEventArgs.EventType.Timeout)
                return "Timeout";
            return GetReplyText(e.MessageFromController);
        }

        private static string GetReplyText(string reply)
        {
            reply = (reply ?? "").Trim('\r', '\n', '>', ' ');
            int errorCode = ControllerErrorInterpreter.Instance.GetErrorCodeFromErrorString(reply);
            if (errorCode < 0)
                return reply;
            try
            {
                return reply + ": " + ControllerErrorInterpreter.Instance.GetErrorDescriptionByCode(errorCode);
            }
            catch (FormatException)
            {
                return reply;
            }
        }

        private void DalvaTroCommunicatorEventHandler(object sender, DalvaTroCommunicatorEventArgs e)
        {
            Show(GetReplyText(e));
            string sent = (e.MessageSend ?? "").Trim('\r');
            if (sent.Length > 1 && sent.Substring(1) == RESET_COMMAND && ResetAnswered != null)
                ResetAnswered(this, new SimpleEvent_EventArgs());
        }

        private void Show(string text)
        {
            if (ReplyShownEvent != null)
                ReplyShownEvent(this, new SimpleEvent_EventArgs(text));
        }
    }
}
