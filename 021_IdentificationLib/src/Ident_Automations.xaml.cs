/*
 * Hosts the identification automation settings panel, converting between its check boxes, radio
 * buttons and text boxes and an AutomationData object. Callers fill the panel with
 * SetAutomationData and read it back with GetAutomationData, which yields null if any field read
 * fails. Both methods make sure at least one failure-handling radio button is checked. The save
 * and load buttons only raise events, and subscribers do the actual work.
 */
namespace IdentificationLib
{
    using System.Windows;
    using System.Windows.Controls;
    using DataRecordingLibrary;
using UIDataControlsInteractionWithController;

    public partial class Ident_Automations : System.Windows.Controls.UserControl
    {
        #region Events

        /// <summary>
        /// Raised by the save button; the control only signals, and the subscriber decides what is
        /// written and where.
        /// </summary>
        public event GeneralServicesForTools.SimpleEvent SaveSetupDataEvent;
        /// <summary>
        /// Raised by the load button; SetAutomationData is the shown way to put loaded values back
        /// into the panel.
        /// </summary>
        public event GeneralServicesForTools.SimpleEvent LoadSetupDataEvent;

        #endregion

        #region Public members

        public Ident_Automations()
        {
            // InitializeComponent creates the named controls, so the default radio selection below
            // must come after it.
            this.InitializeComponent();

            // Record-last-result starts selected, the same default both data methods fall back to
            // when neither policy is chosen.
            RADIO_RecordTheLastResultEvenIfItsStillBad.IsChecked = true;
            RADIO_StopIdentificationAndAlarmAboutFailure.IsChecked = false;
        }


        #endregion

        private void BTN_SaveSetupAndExcitationTable_Click(object sender, RoutedEventArgs e)
        {
            // Raising an event with no subscribers would throw NullReferenceException, so the
            // click is ignored when nothing listens.
            if (SaveSetupDataEvent != null)
            {
                SaveSetupDataEvent(this, new GeneralServicesForTools.SimpleEvent_EventArgs());
            }
        }

        private void BTN_LoadSetupAndExcitationTable_Click(object sender, RoutedEventArgs e)
        {
            if (LoadSetupDataEvent != null)
            {
                LoadSetupDataEvent(this, new GeneralServicesForTools.SimpleEvent_EventArgs());
            }
        }

        /// <summary>
        /// Check boxes count as on only when IsChecked is exactly true, so a cleared or
        /// indeterminate (null) state maps to false.
        /// </summary>
        public AutomationData GetAutomationData()
        {
            AutomationData automationData = new AutomationData();

            // All reads share one try block, so any exception discards the partly filled object
            // and null is returned; callers must test for null.
            try
            {
                automationData.AutomaticExcitationAmplitudeByResultsQuality = CHECK_AutomaticExcitationAmplitudeByResultsQuality.IsChecked == true;
                automationData.NoiseQualityUpperThreshold = Services.GetDoubleNumber(TBOX_NoiseQualityUpperThreshold.Text, "Noise quality upper threshold", true);
                automationData.HarmonicQualityUpperThreshold = Services.GetDoubleNumber(TBOX_HarmonicQualityUpperThreshold.Text, "Harmonic quality upper threshold", true);
                automationData.AmplitudeAdditionInEachTrial = Services.GetDoubleNumber(TBOX_AmplitudeAdditionInEachTrial.Text, "Amplitude additionIn each trial", true);
                automationData.NumberOfAdditionalTrials = Services.GetDoubleNumber(TBOX_NumberOfAdditionalTrials.Text, "Number of additional trials", true);

                automationData.IsRecordTheLastResultEvenIfItsStillBad = RADIO_RecordTheLastResultEvenIfItsStillBad.IsChecked == true;
                automationData.IsStopIdentificationAndAlarmAboutFailure = RADIO_StopIdentificationAndAlarmAboutFailure.IsChecked == true;

                // Example: with both radios cleared, the first is checked in the UI and the result
                // has record-last-result true and stop-and-alarm false.
                if (!automationData.IsRecordTheLastResultEvenIfItsStillBad && !automationData.IsStopIdentificationAndAlarmAboutFailure)
                {// If neither is chosen, then choose default
                    RADIO_RecordTheLastResultEvenIfItsStillBad.IsChecked = true;
                    automationData.IsRecordTheLastResultEvenIfItsStillBad = true;
                }

                automationData.AutomaticExcitationAmplitude = CHECK_AutomaticExcitationAmplitude.IsChecked == true;
                automationData.LowFrequency = Services.GetDoubleNumber(TBOX_LowFrequency.Text, "Low frequency", true);
                automationData.LowRequiredOutputAmplitude = Services.GetDoubleNumber(TBOX_LowRequiredOutputAmplitude.Text, "Required output amplitude for low frequency", true);
                automationData.HighFrequency = Services.GetDoubleNumber(TBOX_HighFrequency.Text, "High frequency", true);
                automationData.HighRequiredOutputAmplitude = Services.GetDoubleNumber(TBOX_HighRequiredOutputAmplitude.Text, "Required output amplitude for high frequency", true);
                automationData.MaximalAllowedAmplitudeChange = Services.GetDoubleNumber(TBOX_MaximalAllowedAmplitudeChange.Text, "Maximal allowed amplitude change", true);

                automationData.AutomaticFrequencyGrid = CHECK_AutomaticFrequencyGrid.IsChecked == true;
                // AdditionalCycle is the only field read as an integer; the other numeric fields
                // use the double reader.
                automationData.AdditionalCycle = Services.GetIntNumber(TBOX_AdditionalCycle.Text, "Additional cycle", true);
                automationData.MaximalGainChange = Services.GetDoubleNumber(TBOX_MaximalGainChange.Text, "Maximal gain change", true);
                automationData.MaximalPhaseChange = Services.GetDoubleNumber(TBOX_MaximalPhaseChange.Text, "Maximal phase changee", true);
            }
            catch
            {
                return null;
            }

            return automationData;
        }

        /// <summary>
        /// The argument must not be null, since its properties are read without a check; numbers
        /// are shown with default ToString formatting.
        /// </summary>
        public void SetAutomationData(AutomationData automationData)
        {
            CHECK_AutomaticExcitationAmplitudeByResultsQuality.IsChecked = automationData.AutomaticExcitationAmplitudeByResultsQuality;
            TBOX_NoiseQualityUpperThreshold.Text = automationData.NoiseQualityUpperThreshold.ToString();
            TBOX_HarmonicQualityUpperThreshold.Text = automationData.HarmonicQualityUpperThreshold.ToString();
            TBOX_AmplitudeAdditionInEachTrial.Text = automationData.AmplitudeAdditionInEachTrial.ToString();
            TBOX_NumberOfAdditionalTrials.Text = automationData.NumberOfAdditionalTrials.ToString();

            RADIO_RecordTheLastResultEvenIfItsStillBad.IsChecked = automationData.IsRecordTheLastResultEvenIfItsStillBad;
            RADIO_StopIdentificationAndAlarmAboutFailure.IsChecked = automationData.IsStopIdentificationAndAlarmAboutFailure;

            // Mirrors the default in GetAutomationData, so the panel is not left with both radios
            // cleared.
            if (RADIO_RecordTheLastResultEvenIfItsStillBad.IsChecked != true && RADIO_StopIdentificationAndAlarmAboutFailure.IsChecked != true)
            {// If neither is chosen, then choose the first one as default
                RADIO_RecordTheLastResultEvenIfItsStillBad.IsChecked = true;
            }

            CHECK_AutomaticExcitationAmplitude.IsChecked = automationData.AutomaticExcitationAmplitude;
            TBOX_LowFrequency.Text = automationData.LowFrequency.ToString();
            TBOX_LowRequiredOutputAmplitude.Text = automationData.LowRequiredOutputAmplitude.ToString();
            TBOX_HighFrequency.Text = automationData.HighFrequency.ToString();
            TBOX_HighRequiredOutputAmplitude.Text = automationData.HighRequiredOutputAmplitude.ToString();
            TBOX_MaximalAllowedAmplitudeChange.Text = automationData.MaximalAllowedAmplitudeChange.ToString();

            CHECK_AutomaticFrequencyGrid.IsChecked = automationData.AutomaticFrequencyGrid;
            TBOX_AdditionalCycle.Text = automationData.AdditionalCycle.ToString();
            TBOX_MaximalGainChange.Text = automationData.MaximalGainChange.ToString();
            TBOX_MaximalPhaseChange.Text = automationData.MaximalPhaseChange.ToString();
        }
    }
}
