/*
 * Reads identification results from the controller by sending five fixed queries one at a time,
 * each only after the previous reply arrives. Start registers a callback with the communicator
 * singleton, makes a fresh output object and sends the first query. DalvaTroCommunicatorEvent
 * routes each reply to MessageReceived, which parses the number, stores it in the field matched by
 * the sent text, advances the index and sends the next query. When every query is answered,
 * OutputReceivedEndedEvent fires. An ERR reply, a timeout or an out-of-range position amplitude
 * raises ErrorEvent instead, and Stop sets a flag that turns later sends and replies into no-ops.
 */
using System;
using System.Collections.Generic;
using IxveDor;
using Communication;
using System.Windows.Controls;
using UIDataControlsInteractionWithController;
using GeneralServicesForTools;

namespace IdentificationLib
{
    public class ReadIdentificationOutput
    {
        /// <summary>
        /// Each reply is matched to its field through the sent text in MessageReceived, not through
        /// its position in this list.
        /// </summary>
        private List<string> m_CommandsList;
        /// <summary>
        /// Index of the query awaiting a reply; reaching the list count means the sequence is
        /// finished.
        /// </summary>
        private int m_CommandsIndex;
        /// <summary>
        /// Filled by Register through ref and passed with every Send, so replies come back to this
        /// instance's callback.
        /// </summary>
        private ulong m_CommunicatorId;
        private bool m_IsStopped;
        /// <summary>
        /// Holds the amplitude bounds checked on the last reply; when null, the check is skipped.
        /// </summary>
        private ProtectionsData m_ProtectionsData;
        private AutomationData m_AutomationData;

        #region Properties
        /// <summary>
        /// Replaced by a new instance on each Start, so values read after OutputReceivedEndedEvent
        /// belong to that run only.
        /// </summary>
        public IdentificationOutputData CycleIdentificationOutputData { get; set; }
        #endregion Properties

        #region Events

        public event GeneralServicesForTools.SimpleEvent ErrorEvent;
        public event GeneralServicesForTools.SimpleEvent OutputReceivedEndedEvent;

        #endregion Events

        public void Start(ProtectionsData protectionsData, AutomationData automationData)
        {
            m_ProtectionsData = protectionsData;
            m_AutomationData = automationData;
            
            m_IsStopped = false;
            // Registers before the first Send so the first reply already has a receiver.
            IxveDor.DalvaTroCommunicator.Instance.Register(this.DalvaTroCommunicatorEvent, ref m_CommunicatorId);
            // Gives each run its own output object.
            CycleIdentificationOutputData = new IdentificationOutputData();

            m_CommandsList = new List<string>();
            m_CommandsList.Add("AIdenResults[5]\r");
            m_CommandsList.Add("AIdenResults[6]\r");
            m_CommandsList.Add("AIdenResults[3]\r");
            m_CommandsList.Add("AIdenResults[4]\r");
            // Index 7 is queried last, so gain, phase and both qualities are already stored if the
            // amplitude check stops the sequence.
            m_CommandsList.Add("AIdenResults[7]\r");

            m_CommandsIndex = 0;
            SendNextCommand();
        }

        private void SendNextCommand()
        {
            if (m_IsStopped)
            {
                return;
            }
            // The completion event fires only here, after the last reply has advanced the index
            // past the end.
            if (m_CommandsIndex >= m_CommandsList.Count)
            {
                if (this.OutputReceivedEndedEvent != null)
                {
                    this.OutputReceivedEndedEvent(this, new SimpleEvent_EventArgs());
                }
                return;
            }

            CommHandler commHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            // With no current connection, the method returns without sending and without raising
            // any event.
            if (commHandler == null)
            {
                return;
            }

            // Replies come back through DalvaTroCommunicatorEvent, which advances the index.
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, m_CommandsList[m_CommandsIndex], commHandler, 3500);
        }
        private void MessageReceived(DalvaTroCommunicatorEventArgs e)
        {
            if (m_IsStopped)
            {
                return;
            }
            // Any reply containing "ERR" ends the sequence: the index is not advanced and nothing
            // more is sent.
            if (e.MessageFromController.Contains("ERR"))
            {
                HandleControllerError(e);

                if (this.ErrorEvent != null)
                {
                    this.ErrorEvent(this, new SimpleEvent_EventArgs(e.MessageFromController));
                }
                return;
            }

            char[] TrimSplit = { '\r', '>' };
            // Strips carriage returns and '>' prompt characters from both ends, leaving only the
            // number text.
            string resultStr = e.MessageFromController.Trim(TrimSplit);

            double resultDouble = 0;
            // A failed parse is swallowed, so the stored value is 0.
            try
            {
                resultDouble = UIDataControlsInteractionWithController.Services.GetDoubleNumber(resultStr, e.MessageSend, true);
            }
            catch
            {
            }

            // Gain and phase arrive scaled by 100; for example, a reply of 1234 is stored as
            // 12.34.
            if (e.MessageSend.Contains("AIdenResults[5]"))
            {
                CycleIdentificationOutputData.Gain = resultDouble / 100.0;
            }
            else if (e.MessageSend.Contains("AIdenResults[6]"))
            {
                CycleIdentificationOutputData.Phase = resultDouble / 100.0;
            }
            else if (e.MessageSend.Contains("AIdenResults[3]"))
            {
                CycleIdentificationOutputData.HarmonicsQuality = resultDouble;
            }
            else if (e.MessageSend.Contains("AIdenResults[4]"))
            {
                CycleIdentificationOutputData.NoiseQuality = resultDouble;
            }
            else if (e.MessageSend.Contains("AIdenResults[7]"))
            {
                CycleIdentificationOutputData.PositionAmplitude = resultDouble;

                if (m_ProtectionsData != null)
                {
                    // For example, with bounds 10 and 100, a reading of 150 shows the dialog,
                    // stops and raises ErrorEvent. The reading itself is still stored.
                    if (resultDouble < m_ProtectionsData.MinimalOutputAmplitude
                        || resultDouble > m_ProtectionsData.MaximalOutputAmplitude)
                    {
                        SelneNia.ModalDialogHandler.Instance.ShowModalWindow(GeneralServicesForTools.MessBoxShowData.Instance.GetHeaderDescriptionByCode(16)
                            , GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(134) + resultDouble +
                                GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(135), SelneNia.EDialogTheme.INFO);

                        // Stopping before the index is advanced makes the SendNextCommand call
                        // below return at once, so OutputReceivedEndedEvent does not fire.
                        Stop();
                        if (this.ErrorEvent != null)
                        {
                            this.ErrorEvent(this, new SimpleEvent_EventArgs());
                        }
                    }
                }
                CycleIdentificationOutputData.PositionAmplitude = resultDouble;
            }
            
            m_CommandsIndex++;

            SendNextCommand();
        }

        /// <summary>
        /// Kept apart so the caller still runs where WPF cannot load (the test host under Mono).
        /// </summary>
        private static void HandleControllerError(DalvaTroCommunicatorEventArgs e)
        {
            new Services().HandlerErrorFromController(e, null);
        }

        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    MessageReceived(e);
                    break;
                // A command left unanswered ends the sequence on ErrorEvent, as an error reply
                // does.
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    // A timeout does not advance the index, so no further query is sent after it.
                    if (!m_IsStopped && this.ErrorEvent != null)
                    {
                        this.ErrorEvent(this, new SimpleEvent_EventArgs("Timeout"));
                    }
                    break;
            }
        }

        public void Stop()
        {
            // Only sets the flag; the checks in SendNextCommand, MessageReceived and the timeout
            // case make later activity do nothing.
            m_IsStopped = true;
        }
    }
}
