/*
 * Shows the recording trigger and moves it between the screen and the controller through
 * DalvaTroCommunicator. Connect sends all five reads at once; each reply comes back through the
 * registered callback, is matched by the command text it answers and is applied on the UI thread.
 * DownloadDataToController builds five write commands and sends them as a chain: each accepted
 * reply advances m_CurrentCommandIndex and sends the next one, and the chain ends with
 * DataDownloadEndedEvent or stops at the first reply containing "ERR". m_IsConnected gates both
 * directions, and m_IsDataChanged tracks unsent edits.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GeneralServicesForTools;
using IxveDor;
using Communication;

namespace DataRecordingLibrary
{
    /// <summary>
    /// The trigger page of the recording settings: reads the trigger (ARecTrigSrc/Typ/Mask/Val/Pos)
    /// from the controller on Connect and writes it back, one command after another, on
    /// DownloadDataToController; the end is reported with the message "Trigger".
    /// </summary>
    public partial class DataRecording_Trigger : UserControl
    {
        public event SimpleEvent ErrorEvent;
        public event SimpleEvent DataDownloadEndedEvent;

        /// <summary>
        /// Read order on Connect; the write list in DownloadDataToController uses the same five
        /// names in the same order.
        /// </summary>
        private static readonly string[] m_TriggerCommands = { "ARecTrigSrc", "ARecTrigTyp", "ARecTrigMask", "ARecTrigVal", "ARecTrigPos" };

        private ulong m_CommunicatorId;
        private bool m_IsConnected;
        private bool m_IsErrorOccured;
        private bool m_IsDataChanged;
        private List<string> m_CommandsList;
        /// <summary>
        /// Position in m_CommandsList of the write now awaiting its reply.
        /// </summary>
        private int m_CurrentCommandIndex;

        public DataRecording_Trigger()
        {
            InitializeComponent();
            // The id filled in here is passed with every Send, so replies to this page's messages
            // reach DalvaTroCommunicatorEvent.
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
        }

        public void Connect()
        {
            // Set before the connection check, so replies are accepted even if no connection was
            // found and nothing was sent.
            m_IsConnected = true;
            DATAREC_TriggerSource.Init();
            CommHandler comm = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (comm == null)
            {
                return;
            }
            foreach (string command in m_TriggerCommands)
            {
                // The reads are not chained; their replies can arrive in any order, because each
                // is matched by the command it answers.
                DalvaTroCommunicator.Instance.Send(m_CommunicatorId, command + "\r", comm, 3500);
            }
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            m_IsConnected = false;
            // Once disconnected, ReceivedMessageHandler drops every further reply.
            m_IsDataChanged = false;
        }

        public void Clear()
        {
            DATAREC_TriggerSource.Clear();
            // Only the screen is reset here; m_IsDataChanged keeps its value.
            CBOX_TriggerType.SelectedIndex = -1;
            TBOX_TriggerMask.Text = "";
            TBOX_TriggerValue.Text = "";
            TBOX_TriggerPosition.Text = "";
        }

        public bool IsCanExit
        {
            get { return !m_IsDataChanged; }
        }

        public void SetRecordingData(RcordingDataContainer data)
        {
            SetTriggerSource(data.TriggerSource);
            CBOX_TriggerType.SelectedIndex = data.TriggerType;
            TBOX_TriggerMask.Text = data.TriggerMask.ToString();
            TBOX_TriggerValue.Text = data.TriggerValue.ToString();
            TBOX_TriggerPosition.Text = data.TriggerPosition.ToString();
        }

        /// <summary>
        /// Writes the trigger settings to the controller; the values that don't parse are sent as 0.
        /// </summary>
        public void DownloadDataToController()
        {
            if (m_IsConnected == false)
            {
                return;
            }

            // Stays null when no source parameter is chosen, and is then passed to the CAN
            // description conversion as is.
            ParameterData source = null;
            if (DATAREC_TriggerSource.ParameterData != null)
            {
                source = new ParameterData();
                source.ParameterFullData = DATAREC_TriggerSource.ParameterData;
                source.ParameterAxis = DATAREC_TriggerSource.AxisLetter;
                // A negative array index, e.g. -1 for no selection, is sent as 0.
                source.ParameterIndex = Math.Max(DATAREC_TriggerSource.ArrayIndex, 0);
            }

            int mask, value, position;
            // A box that does not parse leaves its value 0, e.g. mask text "abc" is sent as
            // "ARecTrigMask=0\r".
            int.TryParse(TBOX_TriggerMask.Text, out mask);
            int.TryParse(TBOX_TriggerValue.Text, out value);
            int.TryParse(TBOX_TriggerPosition.Text, out position);

            m_IsErrorOccured = false;
            // The error flag and index are reset here, so a chain stopped by "ERR" can be started
            // again.
            m_CurrentCommandIndex = 0;
            m_CommandsList = new List<string>();
            m_CommandsList.Add("ARecTrigSrc=" + ParameterCanDescriptionHandler.CanDescriptionFromParameterData(source) + "\r");
            // No selected type (index -1) is written as 0.
            m_CommandsList.Add("ARecTrigTyp=" + Math.Max(CBOX_TriggerType.SelectedIndex, 0) + "\r");
            m_CommandsList.Add("ARecTrigMask=" + mask + "\r");
            m_CommandsList.Add("ARecTrigVal=" + value + "\r");
            m_CommandsList.Add("ARecTrigPos=" + position + "\r");
            SendMessageToController();
        }

        private void SendMessageToController()
        {
            // Past the last command the download counts as done: edits are cleared and the end is
            // reported with the text "Trigger".
            if (m_CurrentCommandIndex >= m_CommandsList.Count)
            {
                m_IsDataChanged = false;
                if (DataDownloadEndedEvent != null)
                {
                    DataDownloadEndedEvent(this, new SimpleEvent_EventArgs("Trigger"));
                }
                return;
            }

            CommHandler comm = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (comm == null)
            {
                // With no connection the chain stops here without any event.
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, m_CommandsList[m_CurrentCommandIndex], comm, 3500);
        }

        private void SetTriggerSource(int canDescription)
        {
            ParameterData source = ParameterCanDescriptionHandler.ParameterDataFromCanDescription(canDescription);
            if (source == null)
            {
                return;
            }
            DATAREC_TriggerSource.ParameterData = source.ParameterFullData;
            DATAREC_TriggerSource.AxisLetter = source.ParameterAxis;
            DATAREC_TriggerSource.ArrayIndex = source.ParameterIndex;
        }

        private void HandleUploadedMessage(string messageSend, string reply)
        {
            int number;
            // A reply that is not a whole number gives 0, so the box shows "0".
            int.TryParse(reply, out number);

            if (messageSend.Contains("ARecTrigSrc"))
            {
                SetTriggerSource(number);
            }
            else if (messageSend.Contains("ARecTrigTyp"))
            {
                // Setting the index fires CBOX_TriggerType_SelectionChanged, which marks the data
                // changed while connected; the reset below clears that again.
                CBOX_TriggerType.SelectedIndex = number;
            }
            else if (messageSend.Contains("ARecTrigMask"))
            {
                TBOX_TriggerMask.Text = number.ToString();
            }
            else if (messageSend.Contains("ARecTrigVal"))
            {
                TBOX_TriggerValue.Text = number.ToString();
            }
            else if (messageSend.Contains("ARecTrigPos"))
            {
                TBOX_TriggerPosition.Text = number.ToString();
            }
            m_IsDataChanged = false;
        }

        private void ReceivedMessageHandler(DalvaTroCommunicatorEventArgs e)
        {
            if (m_IsConnected == false)
            {
                return;
            }

            // A read is answered with the value, a write ("=") with the prompt only.
            if (e.MessageSend.Contains("=") == false)
            {
                // Only leading and trailing '>' and '\r' are trimmed, e.g. ">12\r" gives "12".
                string reply = e.MessageFromController.Trim(new char[] { '>', '\r' });
                // The reply arrives through the communicator callback, so the controls are updated
                // through Dispatcher.Invoke.
                Dispatcher.Invoke(new Action(delegate { HandleUploadedMessage(e.MessageSend, reply); }));
                return;
            }

            // After an "ERR" reply the rest of the chain is ignored until the next download resets
            // the flag.
            if (m_IsErrorOccured)
            {
                return;
            }

            if (e.MessageFromController.Contains("ERR"))
            {
                m_IsErrorOccured = true;
                if (ErrorEvent != null)
                {
                    // The error text joins the sent command and the reply with "///".
                    ErrorEvent(this, new SimpleEvent_EventArgs(e.MessageSend + "///" + e.MessageFromController));
                }
                return;
            }

            m_CurrentCommandIndex++;
            // Each accepted write sends the next command, so the five writes reach the controller
            // one at a time and in order.
            SendMessageToController();
        }

        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    ReceivedMessageHandler(e);
                    break;

                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    if (ErrorEvent != null)
                    {
                        ErrorEvent(this, new SimpleEvent_EventArgs("Timeout"));
                    }
                    break;
            }
        }

        private void CBOX_TriggerType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A change made while disconnected, e.g. from SetRecordingData or Clear, does not
            // count as an edit.
            m_IsDataChanged = m_IsConnected;
        }

        private void TBOX_KeyUp(object sender, KeyEventArgs e)
        {
            // Unlike the combo, a key press counts as an edit even while disconnected; Tab and
            // left Shift are ignored so moving focus does not mark a box.
            if (e.Key != Key.Tab && e.Key != Key.LeftShift)
            {
                m_IsDataChanged = true;
                ((TextBox)sender).Foreground = Brushes.RoyalBlue;
            }
        }
    }
}
