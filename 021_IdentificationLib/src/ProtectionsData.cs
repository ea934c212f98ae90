namespace IdentificationLib
{
    /// <summary>
    /// Protections during identification: the allowed range of the measured output (position)
    /// amplitude and the maximal position error sent as MaxPosErr. The constructor gives the values
    /// used when a setup file has no Protections section.
    /// </summary>
    public class ProtectionsData
    {
        public double MinimalOutputAmplitude;
        public double MaximalOutputAmplitude;
        public double MaximalPositionError;

        public ProtectionsData()
        {
            MinimalOutputAmplitude = 0;
            MaximalOutputAmplitude = 1000000;
            MaximalPositionError = 100000;
        }
    }
}
