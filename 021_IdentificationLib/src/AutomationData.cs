namespace IdentificationLib
{
    /// <summary>
    /// Automation settings of an identification run: amplitude retries by result quality,
    /// automatic excitation amplitude and automatic frequency grid. The constructor gives the
    /// values used when a setup file has no AutomationData section (all automations off).
    /// </summary>
    public class AutomationData
    {
        public bool AutomaticExcitationAmplitudeByResultsQuality;
        public double NoiseQualityUpperThreshold;
        public double HarmonicQualityUpperThreshold;
        public double AmplitudeAdditionInEachTrial;
        public double NumberOfAdditionalTrials;
        public bool IsRecordTheLastResultEvenIfItsStillBad;
        public bool IsStopIdentificationAndAlarmAboutFailure;

        public bool AutomaticExcitationAmplitude;
        public double LowFrequency;
        public double LowRequiredOutputAmplitude;
        public double HighFrequency;
        public double HighRequiredOutputAmplitude;
        public double MaximalAllowedAmplitudeChange;

        public bool AutomaticFrequencyGrid;
        public int AdditionalCycle;
        public double MaximalGainChange;
        public double MaximalPhaseChange;

        public AutomationData()
        {
            AutomaticExcitationAmplitudeByResultsQuality = false;
            NoiseQualityUpperThreshold = 10;
            HarmonicQualityUpperThreshold = 10;
            AmplitudeAdditionInEachTrial = 10;
            NumberOfAdditionalTrials = 2;
            IsRecordTheLastResultEvenIfItsStillBad = true;
            IsStopIdentificationAndAlarmAboutFailure = false;

            AutomaticExcitationAmplitude = false;
            LowFrequency = 10;
            LowRequiredOutputAmplitude = 100;
            HighFrequency = 1000;
            HighRequiredOutputAmplitude = 10;
            MaximalAllowedAmplitudeChange = 100;

            AutomaticFrequencyGrid = false;
            AdditionalCycle = 2;
            MaximalGainChange = 3;
            MaximalPhaseChange = 30;
        }
    }
}
