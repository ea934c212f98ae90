/*
 * Keeps the list of parameters a controller records, shown in the combo box CBOX_ParametersList,
 * and keeps it in step with the controller's ARecParam slots. Connect reads every slot, and each
 * numeric reply is turned into a list entry. DownloadDataToController writes the list back one
 * command at a time, sending the next command only after the previous reply arrives. The list's
 * text colour is its state: RoyalBlue means edited but not written, Red means the controller
 * reported an error, and Black means in step. Every reply reaches this control through the single
 * callback it registers with DalvaTroCommunicator.
 */
using IxveDor;
using GeneralServices;
using GeneralServicesForTools;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace DataRecordingLibrary
{
    /// <summary>
    /// Interaction logic for DataRecording_ParametersList.xaml
    /// </summary>
    public partial class DataRecording_ParametersList : UserControl, CynevexPageCommunicationInterface
    {
        /// <summary>
        /// Id returned by DalvaTroCommunicator.Register and passed with every Send this control
        /// makes.
        /// </summary>
        private ulong m_CommunicatorId;
        /// <summary>
        /// False until the first Connect, so the parameter selector is initialised only once per
        /// connection.
        /// </summary>
        private bool m_IsConnected;
        /// <summary>
        /// Set when a write reply contains "ERR". Later write replies are ignored until
        /// StartSendingDataToController clears it.
        /// </summary>
        private bool m_IsErrorOccured;
        /// <summary>
        /// Write commands built by StartSendingDataToController, one for each slot. They are sent
        /// in order from m_CurrentCommandIndex.
        /// </summary>
        private List<string> m_CommandsList;
        /// <summary>
        /// Index of the command awaiting a reply. It advances only after a reply without an error.
        /// </summary>
        private int m_CurrentCommandIndex;

        public DataRecording_ParametersList()
        {
            InitializeComponent();
            // Registers the callback before anything is sent, so replies to both reads and writes
            // can reach DalvaTroCommunicatorEvent.
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
            m_IsConnected = false;
        }

        public event SimpleEvent ErrorEvent;
        public event SimpleEvent DataDownloadEndedEvent;

        public void Connect()
        {
           
            // A Disconnect sets the flag back to false, so the next Connect initialises the
            // selector again.
            if (false == m_IsConnected)
            {
                m_IsConnected = true;
                DATAREC_ParameterSelection.Init();
            }
            // Runs on every Connect, so any local edits are replaced by the controller's current
            // slots.
            UploadData(); 
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            // Black marks the list as not pending, so IsCanExit does not block after a disconnect.
            m_IsConnected = false;
            CBOX_ParametersList.Foreground = Brushes.Black;
        }


        private void BTN_Add_Click(object sender, RoutedEventArgs e)
        {
            // The list can never hold more entries than the controller has recording slots. For
            // example, with 8 slots the ninth Add shows a dialog and adds nothing.
            if (CBOX_ParametersList.Items.Count >= ControllerIdentityContainer.Instance.MaxNumberOfVectorsForRecording)
            {
                string message_1 = "You may add up to " + ControllerIdentityContainer.Instance.MaxNumberOfVectorsForRecording.ToString() + " vectors";
                SelneNia.ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(34),
                                              message_1, SelneNia.EDialogTheme.INFO);
                return;
            }


            // With nothing chosen in the selector, the click does nothing.
            if (null == DATAREC_ParameterSelection.ParameterData)
            {
                return;
            }
            ParameterData m = new ParameterData();
            m.ParameterFullData = DATAREC_ParameterSelection.ParameterData;
            m.ParameterAxis = DATAREC_ParameterSelection.AxisLetter;
            m.ParameterIndex = 0;
            // A negative ArrayIndex means no element was chosen, and the entry keeps index 0.
            if (DATAREC_ParameterSelection.ArrayIndex >= 0)
            {
                // An element index is accepted only for an array parameter within its bounds. For
                // example, with MaxArrayIndex 3, index 3 is accepted and index 4 shows the dialog
                // for code 103.
                if (ControllerMessagesData.BoolData.False == m.ParameterFullData.IsArray || DATAREC_ParameterSelection.ArrayIndex > m.ParameterFullData.MaxArrayIndex)
                {
                    SelneNia.ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(34),
                                                  MessBoxShowData.Instance.GetDataDescriptionByCode(103), SelneNia.EDialogTheme.INFO);
                    return;
                }
                m.ParameterIndex = DATAREC_ParameterSelection.ArrayIndex;
            }

            CBOX_ParametersList.Items.Add(m);
            // Blue marks the list as edited and not yet written, so IsCanExit returns false until
            // a write finishes.
            CBOX_ParametersList.Foreground = Brushes.RoyalBlue;
        }

        private void BTN_Remove_Click(object sender, RoutedEventArgs e)
        {
            if (-1 == CBOX_ParametersList.SelectedIndex)
            {
                return;
            }
            // Removing an entry also counts as an edit and turns the list blue.
            CBOX_ParametersList.Items.RemoveAt(CBOX_ParametersList.SelectedIndex);
            CBOX_ParametersList.Foreground = Brushes.RoyalBlue;
        }

        private void CBOX_ParametersList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CBOX_ParametersList.SelectedIndex < 0)
            {
                return;
            }
            // Loads the selected entry back into the selector, so it can be edited and saved with
            // Update.
            ParameterData m = (ParameterData)CBOX_ParametersList.SelectedItem;
            DATAREC_ParameterSelection.ParameterData = m.ParameterFullData;
            DATAREC_ParameterSelection.AxisLetter = m.ParameterAxis;
            // For a non-array entry with index 0 the selector's current array index stays as it
            // is.
            if (m.ParameterIndex > 0 || ControllerMessagesData.BoolData.False != m.ParameterFullData.IsArray)
            {
                DATAREC_ParameterSelection.ArrayIndex = m.ParameterIndex;
            }
        }

        private void BTN_Update_Click(object sender, RoutedEventArgs e)
        {
            if (CBOX_ParametersList.SelectedIndex < 0)
            {
                return;
            }
            // The index is saved before the item is replaced, so the same slot can be selected
            // again afterwards.
            int selectedIndex = CBOX_ParametersList.SelectedIndex;
            ParameterData m = new ParameterData();
            m.ParameterFullData = DATAREC_ParameterSelection.ParameterData;
            m.ParameterAxis = DATAREC_ParameterSelection.AxisLetter;
            // If no element index is chosen, ParameterIndex is not assigned, unlike in Add.
            if (DATAREC_ParameterSelection.ArrayIndex >= 0)
            {
                if (ControllerMessagesData.BoolData.False == m.ParameterFullData.IsArray || DATAREC_ParameterSelection.ArrayIndex > m.ParameterFullData.MaxArrayIndex)
                {
                    SelneNia.ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(34),
                                                  MessBoxShowData.Instance.GetDataDescriptionByCode(103), SelneNia.EDialogTheme.INFO);
                    return;
                }
                m.ParameterIndex = DATAREC_ParameterSelection.ArrayIndex;
            }
            // Replaces the entry in place, so its slot position and the order of the other entries
            // stay the same.
            CBOX_ParametersList.Items[selectedIndex] = m;
            CBOX_ParametersList.Foreground = Brushes.RoyalBlue;
            // Selects the replaced slot again, so the selection stays on the updated entry.
            CBOX_ParametersList.SelectedIndex = selectedIndex;
        }

        public void SetForgroundToBlack()
        {
            CBOX_ParametersList.Foreground = Brushes.Black;
        }

        public void WriteDataToFile(ref StreamWriter fileWriter)
        {
            // Writes a count line, a heading, and then one ToString line per entry. For example,
            // two entries give "Number Of Parameters:, 2", "Parameters List:" and two entry lines.
            List<ParameterData> parametersList = ParametersDataList;
            fileWriter.WriteLine("Number Of Parameters:, " + parametersList.Count.ToString()); 
            fileWriter.WriteLine("Parameters List:");
            foreach (ParameterData p in parametersList)
            {
                fileWriter.WriteLine(p.ToString());
            }
        }

        public List<ParameterData> ParametersDataList
        {
            get
            {
                List<ParameterData> parametersData = new List<ParameterData>();
                // Dispatcher.Invoke runs synchronously on the UI thread, so the copy is complete
                // before it is returned. This lets communicator callbacks read the list.
                CBOX_ParametersList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                             delegate()
                             {
                                 foreach (ParameterData p in CBOX_ParametersList.Items)
                                 {
                                     parametersData.Add(p);
                                 }
                             }));

                return parametersData;
            }
            set
            {

                List<ParameterData> parameters = value;
                CBOX_ParametersList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                             delegate()
                             {
                                 // The setter replaces the whole contents in the order given, on
                                 // the UI thread.
                                 CBOX_ParametersList.Items.Clear();
                                 foreach (ParameterData p in parameters)
                                 {
                                     CBOX_ParametersList.Items.Add(p);
                                 }
                             }));
            }
        }

        /// <summary>
        /// Clear empties both the selector and the list, but leaves the text colour as it is.
        /// </summary>
        public void Clear()
        {
            DATAREC_ParameterSelection.Clear();
            CBOX_ParametersList.Items.Clear();
        }

        public void SetListRed()
        {
            // Red blocks IsCanExit until a successful write reply or a Disconnect turns the list
            // black again.
            CBOX_ParametersList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate()
                            {
                                CBOX_ParametersList.Foreground = Brushes.Red;
                            }));
        }

        public bool IsCanExit
        {
            get
            {
                bool isCanExit = true;
                CBOX_ParametersList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate()
                            {
                                // Exit is allowed only when the list is neither blue (unwritten
                                // edits) nor red (controller error).
                                bool isBlue = ((CBOX_ParametersList.Foreground != Brushes.RoyalBlue) && (CBOX_ParametersList.Foreground != Brushes.Red));
                                isCanExit &= isBlue;
                            }));
                return isCanExit;
            }
        }

        #region Model Handling
        private void UploadData()
        {
            // Without a current connection, the list is left as it is and nothing is queried.
            Communication.CommHandler connectionHandler = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
            if (null == connectionHandler)
            {
                return;
            }
            CBOX_ParametersList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate()
                            {
                                // The list is emptied before any query is sent, so replies build
                                // it from scratch.
                                CBOX_ParametersList.Items.Clear();
                                CBOX_ParametersList.Foreground = Brushes.Black;
                            }));
            // Slots are numbered from 1. For example, with 4 slots the queries are ARecParam[1] to
            // ARecParam[4], and each uses a 3500 timeout.
            for (int i = 1; i <= ControllerIdentityContainer.Instance.MaxNumberOfVectorsForRecording; i++)
            {
                DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "ARecParam[" + i.ToString() + "]\r", connectionHandler, 3500);
            }
        }


        private void HandleUploadedMessage(DalvaTroCommunicatorEventArgs e)
        {
            char[] trimChars = { '>', '\r' };
            // Strips '>' and '\r' from both ends. For example, "57\r>" becomes "57".
            string answerFromMachineTrimmed = e.MessageFromController.Trim(trimChars);
            double answerDoubleValue;
            double.TryParse(answerFromMachineTrimmed, out answerDoubleValue);
            int answerIntValue;
            int.TryParse(answerFromMachineTrimmed, out answerIntValue);
            // A reply of 0 or a non-numeric reply leaves answerIntValue at 0 and adds nothing, so
            // empty slots do not appear in the list.
            if (0 == answerIntValue)
            {
                return;
            }
            ParameterData pd = ParameterCanDescriptionHandler.ParameterDataFromCanDescription(answerIntValue);
            // Adds to a copy and writes the whole copy back, because the list is only changed on
            // the UI thread. Entries appear in the order replies arrive.
            List<ParameterData> currentParameters = ParametersDataList;
            currentParameters.Add(pd);
            ParametersDataList = currentParameters;           
        }
        #endregion

        #region DownloadData
        public void DownloadDataToController()
        {   
            StartSendingDataToController(); 
        }

        private void StartSendingDataToController()
        {
            // Resets the write sequence, so an earlier error or partial write does not affect this
            // one.
            m_IsErrorOccured = false;
            m_CurrentCommandIndex = 0;
            m_CommandsList = new List<string>();
            List<ParameterData> parameters = ParametersDataList;

            int numberOfParameters = parameters.Count;
            // With an empty list, ErrorEvent is raised, nothing is sent, and the colour stays as
            // it is.
            if (numberOfParameters == 0)
            {
                if (null != ErrorEvent)
                {
                    ErrorEvent(this, new SimpleEvent_EventArgs(DataRecordingLibrary.Properties.DataRecordingLibrary_Strings.Default.NoParametersSelected));
                }
                return;
            }

            // One command is built for every slot, not just for each entry. For example, with 4
            // slots and 2 entries: ARecParam[1]=d1, ARecParam[2]=d2, ARecParam[3]=0,
            // ARecParam[4]=0.
            for (int i = 0; i < ControllerIdentityContainer.Instance.MaxNumberOfVectorsForRecording; i++)
            {
                ParameterData pd = null;
                if (i >= parameters.Count)
                {
                    pd = null;
                }
                else
                {
                    pd = parameters[i];
                }
                int canDescription;
                if (pd == null)
                {
                    // 0 is written to unused slots, which is the same value the upload skips as
                    // empty.
                    canDescription = 0;
                }
                else
                {
                    canDescription = ParameterCanDescriptionHandler.CanDescriptionFromParameterData(pd);
                }
                string cmd = "ARecParam[" + (i + 1).ToString() + "]=" + canDescription.ToString() + "\r";
                m_CommandsList.Add(cmd);
            }
            // Sends only the first command. Each later command is sent from
            // HandleReplayForDownload.
            SendMessageToController();
        }

        private void DownloadingEnded()
        {
            if (null != DataDownloadEndedEvent)
            {
                DataDownloadEndedEvent.Invoke(this, new SimpleEvent_EventArgs("General Data"));
            }
            CBOX_ParametersList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                         delegate()
                         {
                             CBOX_ParametersList.Foreground = Brushes.Black;
                         }));
        }

        private void SendMessageToController()
        {
            // Past the last command, the write is complete.
            if (m_CurrentCommandIndex >= m_CommandsList.Count)
            {
                DownloadingEnded();
                return;
            }
            Communication.CommHandler connectionHandler = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
            // Without a connection, nothing is sent and the sequence stops without raising an
            // event.
            if (null == connectionHandler)
            {
                return;
            }
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, m_CommandsList[m_CurrentCommandIndex], connectionHandler, 3500);
        }

        private void HandleReplayForDownload(DalvaTroCommunicatorEventArgs e)
        {
            if (m_IsErrorOccured)
            {
                return;
            }

            // Any reply containing "ERR" stops the sequence at the current command.
            if (e.MessageFromController.Contains("ERR"))
            {
                m_IsErrorOccured = true;
                HandlerErrorFromController(e);
                return;
            }

            CBOX_ParametersList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                         delegate()
                         {
                             CBOX_ParametersList.Foreground = Brushes.Black;
                         }));
            // Moves to the next command only after a good reply, so the commands reach the
            // controller strictly in order.
            m_CurrentCommandIndex++;
            SendMessageToController();
        }

        private void HandlerErrorFromController(DalvaTroCommunicatorEventArgs e)
        {
            // Turns the list red so that IsCanExit blocks. The sent command and the reply are
            // passed to ErrorEvent, separated by "///".
            CBOX_ParametersList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                          delegate()
                          {
                              CBOX_ParametersList.Foreground = Brushes.Red;
                          }));
            if (null != ErrorEvent)
            {
                ErrorEvent(this, new SimpleEvent_EventArgs(e.MessageSend + "///" + e.MessageFromController));
            }
        } 
        #endregion

        #region DalvaTroCommunicatorEvent
        private void ReceivedMessagHandler(DalvaTroCommunicatorEventArgs e)
        {
            // Reads and writes are told apart by the command sent. "ARecParam[3]\r" has no '=' and
            // is an upload reply, while "ARecParam[3]=0\r" is a reply to a write.
            if (!e.MessageSend.Contains("="))
            {
                HandleUploadedMessage(e);
                return;
            }
            HandleReplayForDownload(e);
        }

        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    ReceivedMessagHandler(e);
                    break;
                // A timeout only raises ErrorEvent. It does not advance the write sequence or
                // change the list colour.
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    if (null != ErrorEvent)
                    {
                        ErrorEvent(this, new SimpleEvent_EventArgs("Timeout"));
                    }
                    break;
            }
        }
        #endregion

        public void SetRecordingData(RcordingDataContainer data)
        {
            CBOX_ParametersList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    CBOX_ParametersList.Items.Clear();
                }));

            // Each value is converted back into an entry on the UI thread, in the container's
            // order, replacing the current list.
            foreach (int canDescription in data.RecordingParameters)
            {
                CBOX_ParametersList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                  delegate()
                  {
                      ParameterData p = ParameterCanDescriptionHandler.ParameterDataFromCanDescription(canDescription);
                      CBOX_ParametersList.Items.Add(p);
                  }));
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
             if (CBOX_ParametersList.Items.Count >= ControllerIdentityContainer.Instance.MaxNumberOfVectorsForRecording)
            {
                string message_1 = "You may add up to " + ControllerIdentityContainer.Instance.MaxNumberOfVectorsForRecording.ToString() + " vectors";
                SelneNia.ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(34),
                                              message_1, SelneNia.EDialogTheme.INFO);
                return;
            }


            if (null == DATAREC_ParameterSelection.ParameterData)
            {
                return;
            }
            ParameterData m = new ParameterData();
            m.ParameterFullData = DATAREC_ParameterSelection.ParameterData;
            m.ParameterAxis = DATAREC_ParameterSelection.AxisLetter;
            m.ParameterIndex = 0;
            if (DATAREC_ParameterSelection.ArrayIndex >= 0)
            {
                if (ControllerMessagesData.BoolData.False == m.ParameterFullData.IsArray || DATAREC_ParameterSelection.ArrayIndex > m.ParameterFullData.MaxArrayIndex)
                {
                    SelneNia.ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(34),
                                                  MessBoxShowData.Instance.GetDataDescriptionByCode(103), SelneNia.EDialogTheme.INFO);
                    return;
                }
                m.ParameterIndex = DATAREC_ParameterSelection.ArrayIndex;
            }
             // Runs the same checks as Add, but adds the entry only when its name is "PosRef" and
             // its axis is "A". Otherwise nothing is added and no message is shown.
             if (m.ParameterName == "PosRef" && m.ParameterAxis=="A")
             {
                 CBOX_ParametersList.Items.Add(m);
                 CBOX_ParametersList.Foreground = Brushes.RoyalBlue;
             }
        }
   
    }
}
