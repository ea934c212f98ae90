/*
 * Plain data record: a usage flag, a run number, and peak harmonics and noise qualities with their
 * frequencies.
 */
namespace IdentificationLib
{
    public class IdentificationGraphTableData
    {
        public bool IsUsed;
        public int IdentificationNumber;
        public double MaxHarmonicsQuality;
        public double FreqForMaxHarmonicsQuality;
        public double MaxNoiseQuality;
        public double FreqForMaxNoiseQuality;

        public IdentificationGraphTableData()
        {
        }
    }
}
