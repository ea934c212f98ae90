/*
 * Reads the controller's identity by sending a fixed list of twenty queries, one at a time,
 * through the shared DalvaTroCommunicator and storing each parsed reply in the
 * ControllerIdentityContainer singleton. Refresh builds the list and sends the first query. Each
 * reply reaches CyneToEvent; MessageReceived stores the value, advances the index and sends the
 * next query, so only one query is outstanding. The reply to AIdentity[21], the last query, raises
 * WorkEndedEvent, while a timeout raises ErrorEvent and stops the sequence.
 */
namespace IxveDor
{
    using Communication;
    using GeneralServicesForTools;
    using System;
    using System.Collections.Generic;

    public class GetControllerIdentity
    {
        /// <summary>
        /// The upper bound on the reported number of axes.
        /// </summary>
        private const int MAX_NUMBER_OF_AXES = 20;
        /// <summary>
        /// Filled in by Register and passed with every Send so the shared queue routes replies back
        /// to this instance.
        /// </summary>
        private ulong m_CommunicatorId;
        private List<string> m_ParametersList;
        /// <summary>
        /// Position of the query awaiting a reply; advanced only when a reply arrives, so a timeout
        /// leaves the sequence stopped.
        /// </summary>
        private int m_ParametersIndex;
        private CommHandler m_CommHandler;

        public event SimpleEvent ErrorEvent;

        public event SimpleEvent WorkEndedEvent;

        public GetControllerIdentity()
        {
            // Registers with the shared queue, which routes replies for this id back to
            // CyneToEvent.
            DalvaTroCommunicator.Instance.Register(new DalvaTroCommunicatorEvent(this.CyneToEvent), ref this.m_CommunicatorId);
        }

        /// <summary>
        /// Rebuilding the list and resetting the index means a second call restarts the whole
        /// sequence on the given handler.
        /// </summary>
        public void Refresh(CommHandler commHandler)
        {
            this.m_CommHandler = commHandler;
            this.m_ParametersList = new List<string>();
            for (int i = 1; i <= 17; i++)
            {
                this.m_ParametersList.Add("AIdentity[" + i + "]\r");
            }
            // Queries 18 and 19 are not sent; ACloseAll sits between AIdentity[17] and
            // AIdentity[20] in the send order.
            this.m_ParametersList.Add("ACloseAll\r");
            this.m_ParametersList.Add("AIdentity[20]\r");
            this.m_ParametersList.Add("AIdentity[21]\r");
            this.m_ParametersIndex = 0;
            this.SendNextParameter();
        }

        private void SendNextParameter()
        {
            // Past the end of the list nothing is sent, which ends the sequence after the
            // AIdentity[21] reply.
            if (this.m_ParametersIndex < this.m_ParametersList.Count)
            {
                // 3500 is the timeout value handed to the queue for each query.
                DalvaTroCommunicator.Instance.Send(this.m_CommunicatorId, this.m_ParametersList[this.m_ParametersIndex], this.m_CommHandler, 3500.0);
            }
        }

        /// <summary>
        /// Extracts the number between the first "[" and the next "]": "AIdentity[16]\r" gives 16,
        /// while text without brackets or with a non-numeric index gives -1, which matches no case.
        /// </summary>
        private int GetMessageIndex(string message)
        {
            int index = message.IndexOf("[");
            if (index < 0)
            {
                return -1;
            }
            message = message.Substring(index + 1);
            index = message.IndexOf("]");
            if (index < 0)
            {
                return -1;
            }
            message = message.Substring(0, index);
            if (!int.TryParse(message, out index))
            {
                return -1;
            }
            return index;
        }

        private void MessageReceived(DalvaTroCommunicatorEventArgs e)
        {
            int messageIndex;
            // ACloseAll has no bracketed index, so it is given 22 to reach its own case.
            if (e.MessageSend == "ACloseAll\r")
            {
                messageIndex = 22;
            }
            else
            {
                // Dispatch uses the command text carried in the event, not m_ParametersIndex, so
                // each reply is parsed by the query it answers.
                messageIndex = this.GetMessageIndex(e.MessageSend);
            }
            // Only '>' and '\r' are trimmed from both ends: "1500\r>" becomes "1500".
            string answer = e.MessageFromController.Trim(new char[] { '>', '\r' });
            int value;
            switch (messageIndex)
            {
                case 1:
                    // The BOOT marker and everything after it are cut off: "12BOOT" parses as 12.
                    if (answer.Contains("BOOT"))
                    {
                        answer = answer.Substring(0, answer.IndexOf("BOOT"));
                    }
                    // In cases 1 to 17, a reply that does not parse is stored as 0, since TryParse
                    // sets its out value to 0 on failure.
                    int.TryParse(answer, out value);
                    ControllerIdentityContainer.Instance.ProductType = value;
                    break;

                case 2:
                    int.TryParse(answer, out value);
                    ControllerIdentityContainer.Instance.SerialNumber = value;
                    break;

                case 3:
                    int.TryParse(answer, out value);
                    ControllerIdentityContainer.Instance.HardwareVersion = value;
                    break;

                case 4:
                    if (answer.Contains("BOOT"))
                    {
                        answer = answer.Substring(0, answer.IndexOf("BOOT"));
                    }
                    int.TryParse(answer, out value);
                    ControllerIdentityContainer.Instance.FirmwareVersion = value;
                    // A reported 999 is stored as 0.
                    if (ControllerIdentityContainer.Instance.FirmwareVersion == 999)
                    {
                        ControllerIdentityContainer.Instance.FirmwareVersion = 0;
                    }
                    break;

                case 5:
                    int.TryParse(answer, out value);
                    ControllerIdentityContainer.Instance.FPGAVersion = value;
                    break;

                case 6:
                    int.TryParse(answer, out value);
                    ControllerIdentityContainer.Instance.ManufacturingDate = value;
                    break;

                case 7:
                    int.TryParse(answer, out value);
                    ControllerIdentityContainer.Instance.TesterCode = value;
                    break;

                case 8:
                    int.TryParse(answer, out value);
                    ControllerIdentityContainer.Instance.CustomerCode = value;
                    break;

                case 9:
                    int.TryParse(answer, out value);
                    ControllerIdentityContainer.Instance.MaxContCurrent = value;
                    break;

                case 10:
                    int.TryParse(answer, out value);
                    ControllerIdentityContainer.Instance.MaxPeakCurrent = value;
                    break;

                case 11:
                    int.TryParse(answer, out value);
                    ControllerIdentityContainer.Instance.MinimalBusVoltage = value;
                    break;

                case 12:
                    int.TryParse(answer, out value);
                    ControllerIdentityContainer.Instance.MaximalBusVoltage = value;
                    break;

                case 13:
                    int.TryParse(answer, out value);
                    ControllerIdentityContainer.Instance.CurrentLoopSampleRate = value;
                    break;

                case 14:
                    int.TryParse(answer, out value);
                    ControllerIdentityContainer.Instance.MaxDataRecordingPoints = value;
                    break;

                case 15:
                    int.TryParse(answer, out value);
                    // Capped at 8: a reply of 11 is stored as 8.
                    if (value > 8)
                    {
                        value = 8;
                    }
                    ControllerIdentityContainer.Instance.MaxNumberOfVectorsForRecording = value;
                    break;

                case 16:
                    int.TryParse(answer, out value);
                    // Capped the same way, so a reply of 25 axes is stored as 20.
                    if (value > MAX_NUMBER_OF_AXES)
                    {
                        value = MAX_NUMBER_OF_AXES;
                    }
                    ControllerIdentityContainer.Instance.NumberOfAxes = value;
                    break;

                case 17:
                    int.TryParse(answer, out value);
                    ControllerIdentityContainer.Instance.BootFirmwareVersion = value;
                    break;

                case 20:
                    // Cases 20 to 22 store -1 when the reply does not parse, which separates a
                    // missing value from zero; Connect skips its message-count check when
                    // NumberOfMessages is -1.
                    if (!int.TryParse(answer, out value))
                    {
                        value = -1;
                    }
                    ControllerIdentityContainer.Instance.PWMMax = value;
                    break;

                case 21:
                    if (!int.TryParse(answer, out value))
                    {
                        value = -1;
                    }
                    ControllerIdentityContainer.Instance.NumberOfMessages = value;
                    // Raised before the index advances; since AIdentity[21] is last, the following
                    // SendNextParameter call sends nothing.
                    if (this.WorkEndedEvent != null)
                    {
                        this.WorkEndedEvent(this, new SimpleEvent_EventArgs());
                    }
                    break;

                case 22:
                    if (!int.TryParse(answer, out value))
                    {
                        value = -1;
                    }
                    ControllerIdentityContainer.Instance.CloseAll = value;
                    break;
            }
            // Runs for every reply, unknown indexes included, so an unrecognised reply still moves
            // the sequence on.
            this.m_ParametersIndex++;
            this.SendNextParameter();
        }

        private void CyneToEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    this.MessageReceived(e);
                    return;

                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    // On timeout the index is not advanced and no further query is sent; the
                    // caller learns of it only through ErrorEvent with the text "Timeout".
                    if (this.ErrorEvent != null)
                    {
                        this.ErrorEvent(this, new SimpleEvent_EventArgs("Timeout"));
                    }
                    return;
            }
        }
    }
}
