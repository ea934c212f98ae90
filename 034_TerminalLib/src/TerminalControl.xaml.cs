/*
 * A WPF view over a TerminalCommandSender that this control owns, which holds the axis and the
 * connection. The constructor subscribes to the sender's replies and re-raises its reset events
 * with this control as sender. Connect and Disconnect switch the input box on and off. Enter and
 * the terminal button methods send a command, and each command actually sent is echoed as ">
 * command". Replies are queued onto the UI dispatcher and appended below the echoes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GeneralServicesForTools;

namespace TerminalControls
{
    /// <summary>
    /// The terminal: the user types a controller command (without the axis letter) and presses
    /// Enter; it goes to the controller for the terminal's axis and the reply, or the controller's
    /// error text, is shown below the command. The terminal buttons' commands are shown the same way.
    /// </summary>
    public partial class TerminalControl : UserControl
    {
        public event SimpleEvent ResetRequested;
        public event SimpleEvent ResetAnswered;

        private TerminalCommandSender m_Sender = new TerminalCommandSender();

        public TerminalControl()
        {
            InitializeComponent();
            m_Sender.ReplyShownEvent += ReplyShownEventHandler;
            // Forwards the same event args, so listeners get the sender's reset signals under this
            // control's name.
            m_Sender.ResetRequested += delegate(object sender, SimpleEvent_EventArgs e) { if (ResetRequested != null) ResetRequested(this, e); };
            m_Sender.ResetAnswered += delegate(object sender, SimpleEvent_EventArgs e) { if (ResetAnswered != null) ResetAnswered(this, e); };
        }

        public string Axis
        {
            get { return m_Sender.Axis; }
            // A null or empty axis falls back to "A", so every sent command keeps an axis prefix.
            set { m_Sender.Axis = string.IsNullOrEmpty(value) ? "A" : value; }
        }

        public double ControlWidth
        {
            get { return Width; }
            set { Width = value; }
        }

        public void Connect()
        {
            // Input stays disabled when there is no current connection, because Connect returns
            // false.
            TBOX_Input.IsEnabled = m_Sender.Connect();
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            m_Sender.Disconnect();
            TBOX_Input.IsEnabled = false;
        }

        public void Refresh()
        {
            UpdateLayout();
        }

        public void ScrolToEnd()
        {
            TBOX_Output.ScrollToEnd();
        }

        #region Terminal buttons
        public void SaveToFlashPressedEvent()
        {
            // A null axis makes SendCommand use the terminal's Axis. When not connected it returns
            // null, so nothing is echoed.
            Echo(m_Sender.SendCommand(null, "Save"));
        }

        public void LoadFromFlashPressedEvent()
        {
            Echo(m_Sender.SendCommand(null, "Load"));
        }

        public void ResetPressedEvent()
        {
            Echo(m_Sender.Reset());
        }

        public void ErrorLogEvent()
        {
            // ReadErrorLog returns nothing, so the echo is built here. For example, Axis "A" shows
            // "> AErrLog", but only while connected.
            Echo(m_Sender.IsConnected ? Axis + "ErrLog" : null);
            m_Sender.ReadErrorLog();
        }

        /// <summary>
        /// A non-empty axis overrides the terminal's own. For example, axis "B" sends "BBegin".
        /// </summary>
        public void BeginMotionEvent(string axis)
        {
            Echo(m_Sender.SendCommand(axis, "Begin"));
        }

        public void StopMotionEvent(string axis)
        {
            Echo(m_Sender.SendCommand(axis, "Stop"));
        }

        public void StopRepetitiveEvent(string axis)
        {
            Echo(m_Sender.SendCommand(axis, "StopRep"));
        }

        public void DisableDriveEvent(string axis)
        {
            Echo(m_Sender.SendCommand(axis, "MotorOn=0"));
        }

        public void EnableDriveEvent(string axis)
        {
            Echo(m_Sender.SendCommand(axis, "MotorOn=1"));
        }
        #endregion

        private void TBOX_Input_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
                return;
            // SendLine trims the line. A blank line returns null and is not echoed, but the box is
            // still cleared.
            Echo(m_Sender.SendLine(TBOX_Input.Text));
            TBOX_Input.Clear();
            e.Handled = true;
        }

        private void Echo(string command)
        {
            if (command != null)
                Append("> " + command);
        }

        private void ReplyShownEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // BeginInvoke queues the append on the UI dispatcher without waiting, so TBOX_Output
            // is only touched on its own thread.
            Dispatcher.BeginInvoke(new Action(() => Append(e.Message)));
        }

        private void Append(string text)
        {
            // Each entry ends with CRLF, and the view scrolls so the newest line stays visible.
            TBOX_Output.AppendText(text + "\r\n");
            TBOX_Output.ScrollToEnd();
        }
    }
}
