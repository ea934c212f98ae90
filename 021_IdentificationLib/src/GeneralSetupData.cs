namespace IdentificationLib
{
    /// <summary>
    /// General identification setup: excitation bias, analysis periods and points, estimation
    /// and open-loop extraction types, and the excitation amplitude limits. The constructor gives
    /// the values used when a setup file has no GeneralSetup section.
    /// </summary>
    public class GeneralSetupData
    {
        public double BiasToAddToExcitation;
        public int NumberOfPeriodsToAnalyze;
        public int NumberOfPoitsPerPeriod;
        public int EstimationType;
        public int OpenLoopExtractingType;
        public int MaximalExcitationAmplitude;
        public int MinimalExcitationAmplitude;

        public GeneralSetupData()
        {
            BiasToAddToExcitation = 0;
            NumberOfPeriodsToAnalyze = 4;
            NumberOfPoitsPerPeriod = 32;
            EstimationType = 0;
            OpenLoopExtractingType = 0;
            MaximalExcitationAmplitude = 1000;
            MinimalExcitationAmplitude = 1;
        }
    }
}
