/*
 * Plain result record for one identification frequency, with a copy constructor.
 */
namespace IdentificationLib
{
    public class IdentificationOutputData
    {
        public double Gain;
        public double Phase;
        public double HarmonicsQuality;
        public double NoiseQuality;
        public double PositionAmplitude;

        public IdentificationOutputData()
        {
        }

        /// <summary>
        /// Copies all five fields. They are all doubles, so the new object shares no state with the
        /// source.
        /// </summary>
        public IdentificationOutputData(IdentificationOutputData source)
        {
            this.Gain = source.Gain;
            this.Phase = source.Phase;
            this.HarmonicsQuality = source.HarmonicsQuality;
            this.NoiseQuality = source.NoiseQuality;
            this.PositionAmplitude = source.PositionAmplitude;
        }
    }
}
