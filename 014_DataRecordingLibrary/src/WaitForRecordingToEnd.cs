using System;
using System.Linq;
using IxveDor;
using GeneralServicesForTools;
using SelneNia;
using Communication;
using GeneralServices;

namespace DataRecordingLibrary
{
    /// <summary>
    /// This function wait the end of the recording by poling to controller with the commend "ARecStat"
    /// </summary>
    public class WaitForRecordingToEnd
    {
        public event SimpleEvent ErrorEvent;

        /// <summary>
        /// Event that indicate that a state was received from the controller
        /// event args is the description of the state itself
        /// </summary>
        public event SimpleEvent StateReceivedEvent;

        /// <summary>
        /// Event that indicate that the progress of the recording was received from the controller
        /// event args is the number off percentage that was received (Can be 0% - 100%)
        /// </summary>
        public event SimpleEvent NumberOfPointsSavedReceivedEvent;

        /// <summary>
        /// Event that indicate that the recording has been finished
        /// event args is the description of the state itself
        /// </summary>
        public event SimpleEvent RecordingEndedEvent;

        #region Ctor
        /// <summary>
        /// Registers with the communicator before any message is sent, so replies to Start can be
        /// routed back through m_CommunicatorId.
        /// </summary>
        public WaitForRecordingToEnd()
        {            

            // Register to controller
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);           

            m_WaitForNextRequest = new System.Timers.Timer();
            //default timer
            m_WaitForNextRequest.Interval = 50;
            m_WaitForNextRequest.AutoReset = false;
            m_WaitForNextRequest.Elapsed += new System.Timers.ElapsedEventHandler(TimerHandle);
        }
        #endregion

        /// <summary>
        /// Communication handling
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            // Exceptions raised by the handlers, including by subscribers of the events raised
            // from them, are swallowed here so the communicator callback never throws.
            try
            {
                switch (e.TheEventType)
                {
                    case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                        {
                            // All cases are sent here
                            HandleMessageReceived(e);
                        }
                        break;

                    case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                        {
                            // notify the recording view model to abort recording.
                            if (ErrorEvent != null)
                                ErrorEvent(this, new SimpleEvent_EventArgs("Timeout"));                            
                        }
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Start wait for recording to end
        /// </summary>
        public void Start()
        {
            // Polling is a chain of steps. ARecData[1] reads the total point count, then ARecStat
            // is sent, then ARecData[25] gives the progress, and then the timer sends ARecStat
            // again.
            SendMessage("ARecData[1]\r");
        }

        /// <summary>
        /// Send the commends for the controller
        /// </summary>
        /// <param name="message"></param>
        private void SendMessage(string message)
        {
            // If there is no current connection, nothing is sent and no reply arrives, so the
            // chain simply stops without raising any event.
            int index = Communication.ConnHandlerList.Instance.CurrentConnectionIndex;
            CommHandler commHandler = Communication.ConnHandlerList.Instance.GetConnection(index);

            // if not connected return immediately
            if (commHandler == null)
                return;

            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, message, commHandler, 3500);
        }

        /// <summary>
        /// Message handling from controller
        /// </summary>
        /// <param name="message"></param>
        void HandleMessageReceived(DalvaTroCommunicatorEventArgs e)
        {
            // After Stop sets the timer to null, late replies are ignored and do not restart the
            // chain.
            if (m_WaitForNextRequest == null)
            {
                return;
            }            

            // Now check if the controller was send error
            if (e.MessageFromController.Contains("ERR"))
            {                
                // After an error report, processing stops and no further command is sent.
                HandleError(e);
                return;
            }

            //Treat the controller response
            char[] characterToTrim = new char[] { '\r', '>' };
            string resultFromController = e.MessageFromController.Trim(characterToTrim);

            // A reply that does not parse yields 0. For ARecStat, 0 maps to "Invalid recording
            // data".
            int resultAfterTryingToConvert = 0;   // this variable will be used by the "Try" function. It should be initializes, even if it doets needed.

            //If the command sent was for the total numbers of data points.
            if (e.MessageSend.Contains("ARecData[1]\r"))
            {
                // If this reply does not parse, the total becomes 0, and later percentages are
                // reported as 0.
                double.TryParse(resultFromController, out m_TotalNumberOfRecordings);
                
                //Now we need to send "ARecStat", so that we know when the recording is over.
                SendMessage("ARecStat\r");
            }
            //If the "ARecStat" command was sent
            else if (e.MessageSend.Contains("ARecStat\r"))
            {
                int.TryParse(resultFromController, out resultAfterTryingToConvert);
                string stateDescription = GetStateDescription(resultAfterTryingToConvert);

                // alert the UI that the controller state has changed and now: resultAfterTryingToConvert
                if (StateReceivedEvent != null)
                    StateReceivedEvent(this, new SimpleEvent_EventArgs(stateDescription));



                // if the iteration indicates the end of recording therefor the "ARecStat" data point should no longer return a value.

                // first, check if returned iteration is of the end of recording.
                if (resultAfterTryingToConvert == 4)
                {
                    // State 4 must be seen on two consecutive polls before the end is reported.
                    // Any other state resets the count.
                    RecStat_Num++;

                    if (RecStat_Num > 1)//Changed from >0, since after recording end the stat can be only acheived in the second time.
                    {
                        // yes, the recording has end.
                        // alert anyone interested, that the recording has ended
                        if (RecordingEndedEvent != null)
                            RecordingEndedEvent(this, new SimpleEvent_EventArgs(stateDescription));

                        // Returning here sends no further command, so polling stops until Start is
                        // called again.
                        RecStat_Num = 0;
                        //we dont need to go to the next code, since we have finished with this part.
                        return;
                    }
                }
                else
                    RecStat_Num = 0;

                // In every case except the confirmed end, the next step asks for the saved point
                // count.
                SendMessage("ARecData[25]\r");
            }
            // now, he commends if the iteration number received
            else if (e.MessageSend.Contains("ARecData[25]\r"))
            {
                
                
                try
                {
                    int.TryParse(resultFromController, out resultAfterTryingToConvert);
                    double percentageCompleted = 0;

                    //Only if it not zero, calculate the percentage.
                    if (resultAfterTryingToConvert != 0 && m_TotalNumberOfRecordings != 0)
                    {
                        // For example, 250 saved points out of a total of 1000 gives 0.25, which
                        // becomes 25.
                        percentageCompleted = resultAfterTryingToConvert / m_TotalNumberOfRecordings;
                        percentageCompleted *= 100;
                    }

                    // alert anyone interested on that we have received an updated percentage
                    if(NumberOfPointsSavedReceivedEvent!= null)
                        NumberOfPointsSavedReceivedEvent(this, new SimpleEvent_EventArgs(percentageCompleted.ToString()));

                    // The timer fires once, sending ARecStat after 50 ms; the next reply chain
                    // starts it again.
                    m_WaitForNextRequest.Enabled = true;
                    m_WaitForNextRequest.Start();
                }
                catch
                {

                }
                
            }            
        }

        /// <summary>
        /// time event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TimerHandle(object sender, EventArgs e)        
        {
            // This runs on a thread-pool thread, not the UI thread.
            SendMessage("ARecStat\r");
        }

        /// <summary>
        /// Convert state int to sting
        /// </summary>
        /// <param name="stateCode"></param>
        /// <returns></returns>
        private string GetStateDescription(int stateCode)
        {
            string retVal = "";
            /*
            possible state value:
            0 = 'Invalid recording data',
            1 = 'Filling pre-trigger buffer with data',
            2 = 'Waiting for trigger',
            3 = 'Trigger detected, recording data',
            4 = 'Recording data completed',
            5 = 'Recording data was stopped',
            6 = 'Recording data was stopped before trigger'
             */
            switch (stateCode)
            {
                case 0:       
                    retVal = "Invalid recording data";
                    break;
                case 1:    
                    retVal = "Filling pre-trigger buffer with data";
                    break;
                case 2:    
                    retVal = "Waiting for trigger";
                    break;
                case 3:   
                    retVal = "Trigger detected, recording data";
                    break;
                case 4:    
                    retVal = "Recording data completed";
                    break;
                case 5:    
                    retVal = "Recording data was stopped";
                    break;
                case 6:  
                    retVal = "Recording data was stopped before trigger";
                    break;
                default:
                    {
                        retVal = "Unknown state: " + stateCode.ToString();
                        break;
                    }
            }

            return retVal;
        }

        private void HandleError(DalvaTroCommunicatorEventArgs e)
        {
            // The header and the sent command are always kept. The controller's error description
            // is added when the interpreter finds one, and the raw reply always appears in the
            // message.
            char[] characterToTrim = new char[] { '>', '\r' };
            string resultFromController = e.MessageFromController.Trim(characterToTrim);

            string message = resultFromController;

            message = DataRecordingLibrary.Properties.DataRecordingLibrary_Strings.Default.ErrorWhileWatingRecordingEnd +
                "\r\n" + e.MessageSend + "\r\n";

            //Convert the "ERR<index>" to index, and ask the controller error interpreter for the error description.
            int errorIndex = ControllerErrorInterpreter.Instance.GetErrorCodeFromErrorString(resultFromController);
            try
            {
                message += ControllerErrorInterpreter.Instance.GetErrorDescriptionByCode(errorIndex);
            }
            catch (FormatException)
            {
                // If the description lookup throws a FormatException, the message becomes only the
                // raw reply. The header and the sent command are then lost from the message.
                message = null;
            }

            if (message == null)
                message = "\r\n" + resultFromController + "\r\n";
            else
                message = resultFromController + "\r\n" + message;

            //show message box            
            ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(34), message, EDialogTheme.ERROR, "", "", false);

            // notify the recording view model to abort recording.
            if (ErrorEvent != null)
                ErrorEvent(this, new SimpleEvent_EventArgs());
        }

        /// <summary>
        /// Stop wait for recording to end
        /// </summary>
        public void Stop()
        {
            // The timer is stopped before unregistering, and setting it to null makes
            // HandleMessageReceived drop any replies still in flight.
            if (m_WaitForNextRequest != null)
            {
                m_WaitForNextRequest.Stop();
                m_WaitForNextRequest = null;
            }

            DalvaTroCommunicator.Instance.UnRegister(m_CommunicatorId);
        }

        private ulong m_CommunicatorId = 0;

        private double m_TotalNumberOfRecordings = 0;

        /// <summary>
        /// This timer is to handle the Timeout.
        /// </summary>
        private System.Timers.Timer m_WaitForNextRequest;

        private int RecStat_Num;

    }

    


}
