/*
 * Wraps a single-frequency identification run and decides, each time that run reports an end,
 * whether to pass the result on, rerun the same frequency with a larger amplitude, or stop with an
 * alarm. Start stores every argument in fields because a retry calls the inner Start again with
 * them. Errors, start notices and ConFlt notices from the inner run are re-raised unchanged with
 * this object as sender. Start must be called before the end handler or ContinueUponConFlt, since
 * those read the stored row and settings.
 */
using System;
using GeneralServicesForTools;
using SelneNia;
using IdentificationLib.Properties;

namespace IdentificationLib
{
    /// <summary>
    /// Runs one excitation frequency through RunIdentification_Frequency and, when
    /// AutomationData.AutomaticExcitationAmplitudeByResultsQuality is set, runs it again with the
    /// amplitude raised by AmplitudeAdditionInEachTrial while the harmonic or noise quality is
    /// above its threshold, up to NumberOfAdditionalTrials more times. A result that is still bad
    /// is then kept (IsRecordTheLastResultEvenIfItsStillBad) or the run stops with an alarm
    /// (ErrorEvent).
    /// </summary>
    public class RunIdentification_FrequencyWithQualityAutomation
    {
        public event SimpleEvent ErrorEvent;
        public event SingleFrequencyRuningEndEvent RunSingleFrequencyHandlingEndedEvent;
        public event SimpleEvent StartOneFrequencyHandlingEvent;
        public event SimpleEvent ShowConFltMessageEvent;

        private RunIdentification_Frequency m_RunIdentification_Frequency;
        private string m_Axis;
        private ExcitationTableData m_CurrentExcitationTableItem;
        private ExcitationTableData m_PreviouseExcitationTableItem;
        private IdentificationOutputData m_PreviouseOutputData;
        private GeneralSetupData m_GeneralSetupData;
        private ProtectionsData m_ProtectionsData;
        private AutomationData m_AutomationData;
        private int m_FrequencyIndex;
        private LogIdentificationForDebug m_LogIdentificationForDebug;
        private int m_TrialsCounter;
        private bool m_IsStopped;

        /// <summary>
        /// The inner runner and its four subscriptions are made once, so one instance is reused by
        /// calling Start for each frequency.
        /// </summary>
        public RunIdentification_FrequencyWithQualityAutomation()
        {
            m_RunIdentification_Frequency = new RunIdentification_Frequency();
            m_RunIdentification_Frequency.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            m_RunIdentification_Frequency.RunSingleFrequencyHandlingEndedEvent += new SingleFrequencyRuningEndEvent(RunSingleFrequencyHandlingEndedEventHandler);
            m_RunIdentification_Frequency.StartOneFrequencyHandlingEvent += new SimpleEvent(StartOneFrequencyHandlingEventHandler);
            m_RunIdentification_Frequency.ShowConFltMessageEvent += new SimpleEvent(ShowConFltMessageEventHandler);
        }

        public void Start(string axis, ExcitationTableData currentExcitationTableItem, ExcitationTableData previouseExcitationTableItem,
            IdentificationOutputData previouseOutputData, GeneralSetupData generalSetupData, ProtectionsData protectionsData,
            AutomationData automationData, bool isAmplitudeCalculationNotNeeded, int frequencyIndex, LogIdentificationForDebug logIdentificationForDebug)
        {
            m_Axis = axis;
            m_CurrentExcitationTableItem = currentExcitationTableItem;
            m_PreviouseExcitationTableItem = previouseExcitationTableItem;
            m_PreviouseOutputData = previouseOutputData;
            m_GeneralSetupData = generalSetupData;
            m_ProtectionsData = protectionsData;
            m_AutomationData = automationData;
            m_FrequencyIndex = frequencyIndex;
            m_LogIdentificationForDebug = logIdentificationForDebug;
            // Resetting the counter here gives each frequency its own retry budget.
            m_TrialsCounter = 0;
            m_IsStopped = false;

            m_RunIdentification_Frequency.Start(axis, currentExcitationTableItem, previouseExcitationTableItem, previouseOutputData,
                generalSetupData, protectionsData, automationData, isAmplitudeCalculationNotNeeded, frequencyIndex, logIdentificationForDebug);
        }

        public void Stop()
        {
            // Set before stopping the inner run, so an end reported after Stop is passed through
            // without a retry.
            m_IsStopped = true;
            m_RunIdentification_Frequency.Stop();
        }

        /// <summary>
        /// The user chose to go on after a controller fault (ConFlt): the current frequency ends
        /// without a result and the cycle goes on with the next one.
        /// </summary>
        public void ContinueUponConFlt()
        {
            // Reports the stored row, which holds any amplitude raised by retries, with a null
            // output.
            RaiseEnded(m_CurrentExcitationTableItem, null);
        }

        private bool IsQualityGood(IdentificationOutputData output)
        {
            // A value equal to its threshold counts as good; with default thresholds 10, harmonic
            // 10 and noise 9.5 pass.
            return output.HarmonicsQuality <= m_AutomationData.HarmonicQualityUpperThreshold
                && output.NoiseQuality <= m_AutomationData.NoiseQualityUpperThreshold;
        }

        private void RunSingleFrequencyHandlingEndedEventHandler(object sender, SingleFrequencyRuningEndEvent_Args e)
        {
            // Ordered checks: stopped, no automation, automation off, no output or good quality
            // all end the frequency at once with whatever the inner run reported.
            if (m_IsStopped || m_AutomationData == null || !m_AutomationData.AutomaticExcitationAmplitudeByResultsQuality
                || e.CurrentOutputData == null || IsQualityGood(e.CurrentOutputData))
            {
                RaiseEnded(e.CurrentExcitationTableItem, e.CurrentOutputData);
                return;
            }

            // NumberOfAdditionalTrials is a double compared with the int counter. With the default
            // 2 and addition 10, amplitude 100 is retried at 110 and 120, so at most three runs.
            if (m_TrialsCounter < m_AutomationData.NumberOfAdditionalTrials)
            {
                m_TrialsCounter++;
                // Changes the row object given to Start, so the raised amplitude stays in that row
                // after this frequency ends.
                m_CurrentExcitationTableItem.Amplitude += m_AutomationData.AmplitudeAdditionInEachTrial;
                // The raised amplitude is taken as it is (clamped to the setup limits only).
                m_RunIdentification_Frequency.Start(m_Axis, m_CurrentExcitationTableItem, m_PreviouseExcitationTableItem, m_PreviouseOutputData,
                    m_GeneralSetupData, m_ProtectionsData, m_AutomationData, true, m_FrequencyIndex, m_LogIdentificationForDebug);
                return;
            }

            // All retries used and quality still bad: either alarm and stop, or fall through to
            // pass on the last result.
            if (m_AutomationData.IsStopIdentificationAndAlarmAboutFailure)
            {
                // The message adds the frequency with two decimals, such as 12.50 Hz for 12.5.
                ShowQualityFailure();
                if (ErrorEvent != null)
                {
                    ErrorEvent(this, new SimpleEvent_EventArgs(IdentificationLib_Strings.Default.IdentificationFailedDueToBadQuality));
                }
                // No end event is raised on this path, so the next frequency is not started from
                // here.
                return;
            }

            // The last, still bad result is passed on as if it were good.
            RaiseEnded(e.CurrentExcitationTableItem, e.CurrentOutputData);
        }

        private void ShowQualityFailure()
        {
            ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16),
                IdentificationLib_Strings.Default.IdentificationFailedDueToBadQuality + "\r\n" + m_CurrentExcitationTableItem.Frequency.ToString("F02") + " Hz",
                EDialogTheme.ERROR);
        }

        private void RaiseEnded(ExcitationTableData item, IdentificationOutputData output)
        {
            // Raised with a null output from ContinueUponConFlt or when the inner run gave none.
            if (RunSingleFrequencyHandlingEndedEvent != null)
            {
                RunSingleFrequencyHandlingEndedEvent(this, new SingleFrequencyRuningEndEvent_Args(item, output));
            }
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (ErrorEvent != null)
            {
                // Inner errors reach subscribers with this object as sender and the same args.
                ErrorEvent(this, e);
            }
        }

        private void StartOneFrequencyHandlingEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (StartOneFrequencyHandlingEvent != null)
            {
                StartOneFrequencyHandlingEvent(this, e);
            }
        }

        private void ShowConFltMessageEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (ShowConFltMessageEvent != null)
            {
                ShowConFltMessageEvent(this, e);
            }
        }
    }
}
