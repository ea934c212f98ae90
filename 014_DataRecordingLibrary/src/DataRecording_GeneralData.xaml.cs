/*
 * Shows and edits the recording period and gap held by a controller, and chains the writing of
 * them with the embedded parameters list. Connect sends two query commands, and replies come back
 * through DalvaTroCommunicatorEvent. They are routed by whether the sent command contained '=':
 * query replies are converted from sample counts into the period and gap boxes, while set replies
 * advance a command list one entry at a time. When that list is exhausted, the parameters list
 * downloads its own data, and its end or error events are forwarded as this control's events. Text
 * colour tracks state: royal blue means edited, black means written, red means rejected, and
 * IsCanExit reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GeneralServices;
using GeneralServicesForTools;
using IxveDor;
using Communication;

namespace DataRecordingLibrary
{
    /// <summary>
    /// Interaction logic for DataRecording_GeneralData.xaml
    /// </summary>
    public partial class DataRecording_GeneralData : UserControl, CynevexPageCommunicationInterface
    {
        /// <summary>
        /// Raised for a command the controller rejected (carrying the sent and received text), for
        /// a communicator timeout, or for an error forwarded from the parameters list.
        /// </summary>
        public event SimpleEvent ErrorEvent;
        /// <summary>
        /// Raised only after the parameters list finishes its own download, which itself starts
        /// only after both recording commands were accepted.
        /// </summary>
        public event SimpleEvent DataDownloadEndedEvent;

        /// <summary>
        /// Filled by the communicator's Register call and passed with every Send, so that replies
        /// and timeouts are routed back to this page.
        /// </summary>
        private ulong m_CommunicatorId;
        /// <summary>
        /// Set once a set reply contains ERR. It stops the download chain, and later set replies
        /// are ignored until the next download resets it.
        /// </summary>
        private bool m_IsErrorOccured;
        /// <summary>
        /// Gates query replies and the hand-off to the parameters list; Connect sets it true and
        /// Disconnect sets it false.
        /// </summary>
        private bool m_IsConnected;
        /// <summary>
        /// The set commands built by StartSendingDataToController and the index of the one awaiting
        /// a reply; each accepted reply moves the index forward by one.
        /// </summary>
        private List<string> m_CommandsList;
        private int m_CurrentCommandIndex;

        public DataRecording_GeneralData()
        {
            InitializeComponent();

            // Registers this page with the shared communicator; replies and timeouts for commands
            // sent with m_CommunicatorId come back through DalvaTroCommunicatorEvent.
            DalvaTroCommunicator.Instance.Register(new DalvaTroCommunicatorEvent(DalvaTroCommunicatorEvent),
                ref m_CommunicatorId);
            m_IsErrorOccured = false;
            m_IsConnected = false;
            m_CurrentCommandIndex = 0;

            // The parameters list's end and error events feed this control's own events, so
            // callers only need to subscribe here.
            DATAREC_ParametersList.DataDownloadEndedEvent += new SimpleEvent(DownloadListEnded);
            DATAREC_ParametersList.ErrorEvent += new SimpleEvent(DownloadListError);
        }

        public void Connect()
        {
            // The flag is set before the queries go out so that their replies are not dropped by
            // the connection check in HandleUploadedMessage.
            m_IsConnected = true;
            // Dispatcher.Invoke runs the delegate synchronously on the control's thread, so
            // Connect can be called from another thread; the same pattern guards every control
            // access below.
            DATAREC_ParametersList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, 
                (Action)delegate()
                {
                    DATAREC_ParametersList.Connect();
                });
            UploadData();
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            // Clearing the flag first means replies to queries still in flight are ignored, and a
            // running download will not hand off to the parameters list.
            m_IsConnected = false;
            DATAREC_ParametersList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                (Action)delegate()
                {
                    DATAREC_ParametersList.Disconnect(isCommunicationError);
                });
            // Resets all text to black, which also removes any edited or rejected marks that
            // IsCanExit would otherwise see.
            SetAllControlsToBlack();
        }

        //////////////// Upload Data 

        private void UploadData()
        {
            // With no current connection nothing is sent, and the boxes keep their previous
            // contents.
            CommHandler comm = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (comm == null)
            {
                return;
            }

            // Length is queried before gap, because the gap reply handler converts the period box
            // using the raw length stored by the length reply.
            DalvaTroCommunicator.Instance.Send(
                this.m_CommunicatorId, "ARecLength\r", comm, 3500);

            DalvaTroCommunicator.Instance.Send(
                this.m_CommunicatorId, "ARecGap\r", comm, 3500);
        }

        private void HandleUploadedMessage(DalvaTroCommunicatorEventArgs e)
        {
            if (m_IsConnected == false)
            {
                return;
            }

            // Replies carry prompt and carriage-return characters, which are trimmed from both
            // ends before parsing; a reply that does not parse leaves number at 0.
            char[] charsToTrim = { '>', '\r' };
            string receivedMsg = e.MessageFromController.Trim(charsToTrim);

            double number = 0;
            double.TryParse(receivedMsg, out number);

            if (e.MessageSend.Contains("ARecLength"))
            {
                TBOX_RecordingPeriod.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                (Action)delegate()
                {
                    // The raw count from the controller is shown first and kept in DataContext, so
                    // the gap handler can convert it even after the text has been replaced.
                    TBOX_RecordingPeriod.Text = number.ToString("F03");
                    TBOX_RecordingPeriod.DataContext = number;
                    TBOX_RecordingPeriod.Foreground = System.Windows.Media.Brushes.Black; 
                });
            }
            else if (e.MessageSend.Contains("ARecGap"))
            {
                double timeGap = 0;
                TBOX_RecordingGap.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                (Action)delegate()
                {
                    // Converts the returned gap count to the displayed value. For example, with
                    // CurrentLoopSampleRate 10000 and a reply of 5, the result is 5 / 10000 * 1000
                    // = 0.500.
                    timeGap = number / ControllerIdentityContainer.Instance.CurrentLoopSampleRate * 1000.0; // time Gap                    
                    TBOX_RecordingGap.Text = timeGap.ToString("F03");
                    TBOX_RecordingGap.Foreground = System.Windows.Media.Brushes.Black; 
                });

                // timeGap is read here after the first Invoke has returned; this works because
                // Invoke does not return until its delegate has run.
                Double recordingLen = 0;
                TBOX_RecordingPeriod.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                (Action)delegate()
                {
                    
                    // If no length reply has been handled yet, the current text of the box is
                    // parsed instead.
                    if (TBOX_RecordingPeriod.DataContext != null)
                    {
                        recordingLen = (double)TBOX_RecordingPeriod.DataContext; // recording length
                    }
                    else
                    {                        
                        double.TryParse(TBOX_RecordingPeriod.Text, out recordingLen);
                    }
                    // Turns the raw length count into a period. For example, a count of 200000
                    // with a time gap of 0.5 gives 200000 / 1000 * 0.5 = 100.000.
                    recordingLen = recordingLen / 1000.0 * timeGap;
                    TBOX_RecordingPeriod.Text = recordingLen.ToString("F03");
                });
            }
        }

        //////////////// Download Data 

        public void DownloadDataToController()
        {
            // While disconnected, the request is dropped and neither an end nor an error event is
            // raised.
            if (m_IsConnected == false)
            {
                return;
            }

            StartSendingDataToController();
        }

        private void StartSendingDataToController()
        {
            // Resets the chain so that an earlier error or partial run does not block this one.
            m_IsErrorOccured = false;
            m_CurrentCommandIndex = 0;
            m_CommandsList = new List<string>();
            List<ParameterData> parametersDataList = new List<ParameterData>();

            DATAREC_ParametersList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,             
                (Action)delegate()
                {
                    parametersDataList = DATAREC_ParametersList.ParametersDataList;
                });

            double period = 0;
            TBOX_RecordingPeriod.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                (Action)delegate()
                {
                    // Text that does not parse leaves period and gap at 0, because TryParse sets
                    // its output to zero on failure.
                    double.TryParse(TBOX_RecordingPeriod.Text, out period);
                });

            double gap = 0;
            TBOX_RecordingGap.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                (Action)delegate()
                {
                    double.TryParse(TBOX_RecordingGap.Text, out gap);
                });

            // Converts the displayed gap into a whole sample count, rounding half up for positive
            // values. For example, 0.5 at rate 10000 gives 0.5 / 1000 * 10000 + 0.5 = 5.5, which
            // truncates to 5. gap stays a double but holds a whole number, so ToString writes it
            // without decimals.
            gap = (int)(gap / 1000.0 * ControllerIdentityContainer.Instance.CurrentLoopSampleRate + 0.5);

            // With a zero gap, the period is sent truncated as it is, which also avoids dividing
            // by zero below.
            int recordingLen = (int)(period);
            if (gap != 0)
            {
                // Computes the number of gap intervals in the period. For example, period 100 with
                // gap 5 at rate 10000 gives 100 / (5 / 10000) + 0.5 = 200000.5, sent as 200000,
                // which the upload path turns back into 100.000.
                recordingLen = (int)(period / (gap / ControllerIdentityContainer.Instance.CurrentLoopSampleRate) + 0.5);
            }
            // Commands are sent in this order, length then gap, and reply handling matches each
            // reply to its command by the sent text.
            string msg = "ARecLength=" + recordingLen.ToString() + "\r";
            m_CommandsList.Add(msg);

            msg = "ARecGap=" + gap.ToString() + "\r";
            m_CommandsList.Add(msg);
           
            SendMessageToController();
        }

        /// <summary>
        /// Performs the same conversion as StartSendingDataToController, but reads from the
        /// RecordingPriod and RecordingGap properties, so a box that fails to parse enters the
        /// arithmetic as -1.
        /// </summary>
        public int GetRecordingLength()
        {
            double gap = (int)(RecordingGap / 1000.0 * ControllerIdentityContainer.Instance.CurrentLoopSampleRate + 0.5);

            int recordingLen = (int)(RecordingPriod);
            if (gap != 0)
            {
                recordingLen = (int)(RecordingPriod / (gap / ControllerIdentityContainer.Instance.CurrentLoopSampleRate) + 0.5);
            }
            return recordingLen;
        }

        /// <summary>
        /// Returns the gap as a whole sample count, rounded the same way as in the download.
        /// </summary>
        public int GetRecordingGap()
        {
            int gap = (int)(RecordingGap / 1000.0 * ControllerIdentityContainer.Instance.CurrentLoopSampleRate + 0.5);
            return gap;
        }

        /// <summary>
        /// Called once both recording commands were accepted. It starts the parameters list's own
        /// download, whose end event later raises DataDownloadEndedEvent.
        /// </summary>
        private void DownloadingEnded()
        {
            if (m_IsConnected == false)
                return;

            DATAREC_ParametersList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                (Action)delegate()
                {
                    DATAREC_ParametersList.DownloadDataToController();
                });
        }

        //////////////// Listener For Data That Sended

        private void DownloadListError(object sender, SimpleEvent_EventArgs e)
        {
            // Forwards the list's sender and arguments unchanged.
            if (ErrorEvent != null)
            {
                ErrorEvent(sender, e);
            }
        }

        // on DataRecording_ParametersList Download Ended
        private void DownloadListEnded(object sender, SimpleEvent_EventArgs e)
        {
            if (this.DataDownloadEndedEvent != null)
            {
                // The argument names the part that finished, here the general data.
                this.DataDownloadEndedEvent(this, new SimpleEvent_EventArgs("General Data"));
            }
            SetAllControlsToBlack();
        }

        private void SendMessageToController()
        {
            // Once past the last command, the chain moves on to the parameters list instead of
            // sending.
            if (m_CurrentCommandIndex >= m_CommandsList.Count)
            {
                DownloadingEnded();
                return;
            }

            // If no connection is current, the chain simply stops and no end or error event
            // follows.
            CommHandler comm = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (comm == null)
            {
                return;
            }

            DalvaTroCommunicator.Instance.Send(
                this.m_CommunicatorId, m_CommandsList[m_CurrentCommandIndex], comm, 3500);
        }

        private void HandleReplayForDownload(DalvaTroCommunicatorEventArgs e)
        {
            // After an error has been flagged, further set replies are ignored so that the chain
            // does not resume.
            if (m_IsErrorOccured == true)
                return;
            // A reply containing ERR stops the chain before the index advances, leaving the
            // rejected command as the current one.
            if (e.MessageFromController.Contains("ERR") == true)
            {
                m_IsErrorOccured = true;
                HandlerErrorFromController(e);
                return;
            }

            // Matches on a substring of the sent command; a successful write turns the box back to
            // black, removing the edited mark set on key up.
            if (e.MessageSend.Contains("RecLength"))
            {
                TBOX_RecordingPeriod.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    (Action)delegate()
                    {
                        TBOX_RecordingPeriod.Foreground = System.Windows.Media.Brushes.Black;
                    });
            }
            else if (e.MessageSend.Contains("RecGap"))
            {
                TBOX_RecordingGap.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    (Action)delegate()
                    {
                        TBOX_RecordingGap.Foreground = System.Windows.Media.Brushes.Black;
                    });
            }

            // Advancing and then sending again keeps the commands strictly sequential: each one
            // goes out only after the previous one's reply arrives.
            m_CurrentCommandIndex++;
            SendMessageToController();
        }

        private void HandlerErrorFromController(DalvaTroCommunicatorEventArgs e)
        { 
            // Only the box for the rejected command turns red, while a rejected RecParam command
            // marks the whole parameters list.
            if (e.MessageSend.Contains("RecLength"))
            {
                TBOX_RecordingPeriod.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    (Action)delegate()
                    {
                        TBOX_RecordingPeriod.Foreground = System.Windows.Media.Brushes.Red;
                    });
            }
            else if (e.MessageSend.Contains("RecGap"))
            {
                TBOX_RecordingGap.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    (Action)delegate()
                    {
                        TBOX_RecordingGap.Foreground = System.Windows.Media.Brushes.Red;
                    });
            }
            else if (e.MessageSend.Contains("RecParam"))
            {
                DATAREC_ParametersList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    (Action)delegate()
                    {
                        DATAREC_ParametersList.SetListRed();
                    });
            }

            // Call the Error Event
            if (ErrorEvent != null)
            {
                // The message joins the sent command and the controller reply with ///, so
                // handlers can show both.
                ErrorEvent(this, new SimpleEvent_EventArgs(e.MessageSend + "///" + e.MessageFromController));
            }
        }
        
        ////////////////
        
        private void ReceivedMessagHandler(DalvaTroCommunicatorEventArgs e)
        {
            // A command without '=' is a query from UploadData, and one with '=' is a set from the
            // download chain.
            if (e.MessageSend.Contains("=") == false)
            {
                HandleUploadedMessage(e);
            }
            else
            {
                HandleReplayForDownload(e);
            }
        }

        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    ReceivedMessagHandler(e); break;

                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    // A timeout only raises the error; the download index does not advance, so the
                    // chain stops at the command that timed out.
                    if (this.ErrorEvent != null)
                    {
                        this.ErrorEvent(this, new SimpleEvent_EventArgs("Timeout"));
                    }
                    break;
            }
        }

        //////////////// Get,Set Parameters

        #region Public Methods & Properties

        public double RecordingPriod
        {
            // Returns -1 when the box text does not parse, which callers cannot tell apart from a
            // typed -1.
            get 
            {
                double number = 0;
                bool ret = false;
                TBOX_RecordingPeriod.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    (Action)delegate()
                    {
                        ret = double.TryParse(TBOX_RecordingPeriod.Text, out number);
                    });

                if (ret == false)
                {
                    return -1;
                }

                return number;  
            }
            set 
            {
                // The setter writes the text without a Dispatcher call, so it has to run on the
                // control's thread.
                TBOX_RecordingPeriod.Text = value.ToString();
            }
        }

        public double RecordingGap
        {
            get 
            {
                double number = 0;
                bool ret = false;
                TBOX_RecordingGap.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    (Action)delegate()
                    {
                        ret = double.TryParse(TBOX_RecordingGap.Text, out number);
                    });

                if (ret == false)
                {
                    return -1;
                }

                return number;  
            }
            set
            {
                TBOX_RecordingGap.Text = value.ToString();
            }
        }

        /// <summary>
        /// Uses the same whole-sample conversion as GetRecordingGap, but returns -1 when the text
        /// does not parse instead of converting the -1.
        /// </summary>
        public int ControllerRecordingGap
        {
            get 
            {
                double number = 0;
                bool ret = false;
                TBOX_RecordingGap.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    (Action)delegate()
                    {
                        ret = double.TryParse(TBOX_RecordingGap.Text, out number);
                    });

                if (ret == false)
                {
                    return -1;
                }
                int gap = (int)(number / 1000.0 * ControllerIdentityContainer.Instance.CurrentLoopSampleRate + 0.5);  
                return gap;
            }
        }

        public List<ParameterData> ParametersDataList
        {
            get
            {
                List<ParameterData> parametersDataList = null;
                DATAREC_ParametersList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    (Action)delegate()
                    {
                        parametersDataList = DATAREC_ParametersList.ParametersDataList;
                    });

                return parametersDataList;
            }
        }

        private void SetAllControlsToBlack()
        {
            TBOX_RecordingPeriod.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                (Action)delegate()
                {
                    TBOX_RecordingPeriod.Foreground = System.Windows.Media.Brushes.Black;
                });

            TBOX_RecordingGap.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                (Action)delegate()
                {
                    TBOX_RecordingGap.Foreground = System.Windows.Media.Brushes.Black;
                });

            DATAREC_ParametersList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                (Action)delegate()
                {
                    DATAREC_ParametersList.SetForgroundToBlack();
                });
        }

        /// <summary>
        /// Appends a blank line and two label,value rows, then lets the parameters list write its
        /// own rows to the same writer.
        /// </summary>
        public void WriteDataToFile(ref System.IO.StreamWriter fileWriter)
        {
            fileWriter.WriteLine("");
            fileWriter.WriteLine("Recording Period:," + RecordingPriod.ToString());
            fileWriter.WriteLine("Recording Gap:," + RecordingGap.ToString());

            // A ref parameter cannot be used inside an anonymous method, so the writer passes
            // through a local and is copied back afterwards.
            System.IO.StreamWriter listFileWriter = fileWriter;
            DATAREC_ParametersList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                (Action)delegate()
                {
                    DATAREC_ParametersList.WriteDataToFile(ref listFileWriter);
                });
            fileWriter = listFileWriter;
        }

        #endregion

        ////////////////

        private void TBOX_RecordingPeriod_KeyUp(object sender, KeyEventArgs e)
        {
            // Any key other than Tab and left Shift marks the box as edited but not yet written;
            // IsCanExit reports false while it stays royal blue.
            if (e.Key != Key.Tab && e.Key != Key.LeftShift)
            {
                TBOX_RecordingPeriod.Foreground = System.Windows.Media.Brushes.RoyalBlue;
            }
        }

        private void TBOX_RecordingGap_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Tab && e.Key != Key.LeftShift)
            {
                TBOX_RecordingGap.Foreground = System.Windows.Media.Brushes.RoyalBlue;
            }
        }

        /// <summary>
        /// Writes the text without a Dispatcher call, so Clear has to run on the control's thread.
        /// </summary>
        public void Clear()
        {
            DATAREC_ParametersList.Clear();
            TBOX_RecordingPeriod.Text = "";
            TBOX_RecordingGap.Text = "";
        }

        public bool IsCanExit
        {
            get
            {
                // Exit is allowed only if the parameters list allows it and neither box is royal
                // blue (edited) or red (rejected).
                bool isCanExit = true;
                DATAREC_ParametersList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    (Action)delegate()
                    {
                        isCanExit = isCanExit && DATAREC_ParametersList.IsCanExit;
                    });

                TBOX_RecordingPeriod.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    (Action)delegate()
                    {
                        bool canbeWrite = ((TBOX_RecordingPeriod.Foreground != Brushes.RoyalBlue) &&
                        (TBOX_RecordingPeriod.Foreground != Brushes.Red));

                        isCanExit = isCanExit && canbeWrite;
                    });

                TBOX_RecordingGap.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    (Action)delegate()
                    {
                        bool canbeWrite = ((TBOX_RecordingGap.Foreground != Brushes.RoyalBlue) &&
                        (TBOX_RecordingGap.Foreground != Brushes.Red));
                        isCanExit = isCanExit && canbeWrite;
                    });

                return isCanExit;
            }
        }

        /// <summary>
        /// Colours are left as they are, so loaded values are not marked as edited.
        /// </summary>
        public void SetRecordingData(RcordingDataContainer data)
        {
            TBOX_RecordingPeriod.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                (Action)delegate()
                {
                    TBOX_RecordingPeriod.Text = data.Period.ToString();
                });

            TBOX_RecordingGap.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                (Action)delegate()
                {
                    TBOX_RecordingGap.Text = data.Gap.ToString();
                });

            DATAREC_ParametersList.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                (Action)delegate()
                {
                    DATAREC_ParametersList.SetRecordingData(data);
                });
        }
    }
}
