/*
 * Runs one identification cycle over an excitation table, giving each row in turn to a
 * RunIdentification_FrequencyWithQualityAutomation runner and collecting its outputs. RunCycle
 * stores the setup, creates the runner, subscribes to its events and starts row 0. Each
 * end-of-frequency event appends the output, replaces the table row with the one returned,
 * advances the index and starts the next row; CycleEndedEvent fires once the index passes the last
 * row. Errors and start notices are passed on, and a connection fault asks the user whether to
 * continue or to end through StopUponConFltEvent. Stop and PauseContinue act through flags checked
 * before each row starts.
 */
using System;
using System.Collections.Generic;
using Charter;
using SelneNia;
using GeneralServicesForTools;

namespace IdentificationLib
{
    public class RunIdentification_Cycle
    {
        /// <summary>
        /// Holds the caller's own list, so rows replaced after each frequency are also seen by the
        /// caller.
        /// </summary>
        private System.Collections.Generic.List<ExcitationTableData> m_ExcitationTableDataList;
        /// <summary>
        /// One entry per finished row, appended in order, so entry i matches table row i.
        /// </summary>
        private List<IdentificationOutputData> m_IdentificationOutputDataList;
        private string m_Axis;
        private GeneralSetupData m_GeneralSetupData;
        private ProtectionsData m_ProtectionsData;
        private AutomationData m_AutomationData;
        /// <summary>
        /// A nonzero cycle index makes the flag passed to the runner true for every row.
        /// </summary>
        private int m_CycleIndex;
        private LogIdentificationForDebug m_LogIdentificationForDebug;

        private RunIdentification_FrequencyWithQualityAutomation m_RunIdentification_FrequencyWithQualityAutomation;
        private int m_FrequencyIndex;
        private bool m_IsStopped;
        private bool m_IsPaused;
        /// <summary>
        /// True from a row's start until its end event; PauseContinue uses it to decide whether it
        /// must start the next row itself.
        /// </summary>
        private bool m_IsFrequencyRunning;

        #region Events

        public event GeneralServicesForTools.SimpleEvent ErrorEvent;
        public event SimpleEvent OneFrequencyHandledEvent;
        public event GeneralServicesForTools.SimpleEvent StartOneFrequencyHandlingEvent;
        public event GeneralServicesForTools.SimpleEvent StopUponConFltEvent;
        public event GeneralServicesForTools.SimpleEvent CycleEndedEvent;
        #endregion Events

        public void RunCycle(string axis, List<ExcitationTableData> excitationTableDataList, GeneralSetupData generalSetupData
            , ProtectionsData protectionsData, AutomationData automationData, int cycleIndex, LogIdentificationForDebug logIdentificationForDebug)
        {
            m_ExcitationTableDataList = excitationTableDataList;
            m_Axis = axis;
            m_GeneralSetupData = generalSetupData;
            m_ProtectionsData = protectionsData;
            m_AutomationData = automationData;
            m_CycleIndex = cycleIndex;
            m_LogIdentificationForDebug = logIdentificationForDebug;
            m_IsStopped = false;
            m_IsPaused = false;
            m_IsFrequencyRunning = false;

            m_IdentificationOutputDataList = new List<IdentificationOutputData>();

            // A new runner is created for every cycle, and this cycle's handlers are attached to
            // it.
            m_RunIdentification_FrequencyWithQualityAutomation = new RunIdentification_FrequencyWithQualityAutomation();
            m_RunIdentification_FrequencyWithQualityAutomation.ErrorEvent += ErrorEventHandler;
            m_RunIdentification_FrequencyWithQualityAutomation.RunSingleFrequencyHandlingEndedEvent += RunSingleFrequencyHandlingEndedEventHandler;
            m_RunIdentification_FrequencyWithQualityAutomation.StartOneFrequencyHandlingEvent += StartOneFrequencyHandlingEventHandler;
            m_RunIdentification_FrequencyWithQualityAutomation.ShowConFltMessageEvent += ShowConFltMessageEventHandler;

            m_FrequencyIndex = 0;
            RunNextFrequency();
        }
        private void RunNextFrequency()
        {
            // A paused cycle starts no row here; PauseContinue resumes it later.
            if (m_IsStopped || m_IsPaused)
            {
                return;
            }
            // For example, with a 3-row table, the end event after the third row raises the index
            // to 3, and the cycle ends here.
            if (m_FrequencyIndex >= m_ExcitationTableDataList.Count)
            {
                if (this.CycleEndedEvent != null)
                {
                    this.CycleEndedEvent(this, new SimpleEvent_EventArgs());
                }
                return;
            }
            ExcitationTableData currentTableItem = m_ExcitationTableDataList[m_FrequencyIndex];
            ExcitationTableData prevTableItem = null;
            IdentificationOutputData prevOutputData = null;
            if (m_FrequencyIndex > 0)
            {
                prevTableItem = m_ExcitationTableDataList[m_FrequencyIndex - 1];
                // The previous output is passed only when the list already holds it; the first row
                // gets null for both previous values.
                if (m_IdentificationOutputDataList.Count > 0 && m_IdentificationOutputDataList.Count > (m_FrequencyIndex - 1))
                {
                    prevOutputData = m_IdentificationOutputDataList[m_FrequencyIndex - 1];
                }
            }
            m_IsFrequencyRunning = true;
            // The flag is true for the first row of any cycle and for all rows of later cycles.
            // For example, with cycle 0 and row 2, it is false.
            m_RunIdentification_FrequencyWithQualityAutomation.Start(m_Axis, currentTableItem, prevTableItem, prevOutputData, m_GeneralSetupData
                            , m_ProtectionsData, m_AutomationData, m_FrequencyIndex == 0 || m_CycleIndex != 0, m_FrequencyIndex, m_LogIdentificationForDebug);
        }
        public List<ExcitationTableData> ExcitationTableDataList
        {
            get
            {
                return m_ExcitationTableDataList;
            }
        }
        public List<IdentificationOutputData> IdentificationOutputDataList
        {
            get
            {
                return m_IdentificationOutputDataList;
            }
        }

        #region Handlers
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (this.ErrorEvent != null)
            {
                // The inner error's message is dropped; subscribers get empty arguments.
                this.ErrorEvent(this, new SimpleEvent_EventArgs());
            }
        }
        private void RunSingleFrequencyHandlingEndedEventHandler(object sender, SingleFrequencyRuningEndEvent_Args e)
        {
            m_IsFrequencyRunning = false;
            // After Stop, RunNextFrequency returns early, so the cycle end is reported here when
            // the running row finishes.
            if (m_IsStopped && this.CycleEndedEvent != null)
            {
                this.CycleEndedEvent(this, new SimpleEvent_EventArgs());
            }
            if (this.OneFrequencyHandledEvent != null)
            {
                this.OneFrequencyHandledEvent(this, new GeneralServicesForTools.SimpleEvent_EventArgs());
            }
            m_IdentificationOutputDataList.Add(e.CurrentOutputData);
            // The output and updated row are stored before the index advances, so the next row's
            // previous-item lookup finds them.
            m_ExcitationTableDataList[m_FrequencyIndex] = e.CurrentExcitationTableItem;
            m_FrequencyIndex++;
            RunNextFrequency();
        }
        private void StartOneFrequencyHandlingEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (this.StartOneFrequencyHandlingEvent != null)
            {
                this.StartOneFrequencyHandlingEvent(this, e);
            }
        }
        private void ShowConFltMessageEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            bool result = false;
            // Shows the 1-based row number and the table size; for example, row index 2 of 5
            // appears as 3 and 5.
            string messageStr = GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(138) + "\r\n" + e.Message
                + "\r\n" + (m_FrequencyIndex + 1) + GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(139)
                + GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(140) + m_ExcitationTableDataList.Count + GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(141) + "\r\n"
                + GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(142);
            result = SelneNia.ModalDialogHandler.Instance.ShowModalWindow(GeneralServicesForTools.MessBoxShowData.Instance.GetHeaderDescriptionByCode(16)
                , messageStr, EDialogTheme.INFO, "Yes", "No");
            // Yes continues the row through the runner; No leads to a second question.
            if (!result)
            {
                // Yes on the second question sends "ErrorEnd", No sends "End"; the cycle is not
                // stopped here but left to the event's subscriber.
                result = SelneNia.ModalDialogHandler.Instance.ShowModalWindow(GeneralServicesForTools.MessBoxShowData.Instance.GetHeaderDescriptionByCode(16)
                    , (m_FrequencyIndex + 1) + GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(143), EDialogTheme.INFO, "Yes", "No");
                string action = "";
                if(result)
                {
                    action = "ErrorEnd";
                }
                else
                {
                    action = "End";
                }
                if (this.StopUponConFltEvent != null)
                {
                    this.StopUponConFltEvent(this, new SimpleEvent_EventArgs(action));
                }
            }
            else
            {
                m_RunIdentification_FrequencyWithQualityAutomation.ContinueUponConFlt();
            }
        }
        #endregion Handlers

        #region Stop
        public void Stop()
        {
            m_IsStopped = true;
            // The running row is stopped too; its end event then reports the cycle end.
            m_RunIdentification_FrequencyWithQualityAutomation.Stop();
        }
        /// <summary>
        /// Pausing does not stop the row in progress, only the start of the next one. On resume,
        /// the next row starts here only when none is running, because a running row's end handler
        /// starts it instead.
        /// </summary>
        public void PauseContinue()
        {
            if (m_IsPaused)
            {
                m_IsPaused = false;
                if (!m_IsFrequencyRunning)
                {
                    RunNextFrequency();
                }
            }
            else
            {
                m_IsPaused = true;
            }
        }
        #endregion Stop

    }
}
