/*
 * Holds the connected controller's identity values for the whole process. The first read of
 * Instance creates the single object and every later read returns it, so all tools share one set
 * of fields. The fields are plain public ints with no checks; they start at 0 and keep whatever a
 * writer last stored until overwritten.
 */
namespace GeneralServicesForTools
{
    /// <summary>
    /// The identity of the connected controller, filled from its AIdentity[n] and ACloseAll
    /// replies when the suite connects. 0 means not known.
    /// </summary>
    public class ControllerIdentityContainer
    {
        private static ControllerIdentityContainer m_Instance;

        public static ControllerIdentityContainer Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new ControllerIdentityContainer();
                }
                return m_Instance;
            }
        }

        public int ProductType;
        public int SerialNumber;
        public int HardwareVersion;
        public int FirmwareVersion;
        public int FPGAVersion;
        public int ManufacturingDate;
        public int TesterCode;
        public int CustomerCode;
        public int MaxContCurrent;
        public int MaxPeakCurrent;
        public int MinimalBusVoltage;
        public int MaximalBusVoltage;
        public int CurrentLoopSampleRate;
        public int MaxDataRecordingPoints;
        public int MaxNumberOfVectorsForRecording;
        public int NumberOfAxes;
        public int BootFirmwareVersion;
        public int PWMMax;
        public int NumberOfMessages;
        public int CloseAll;
    }
}
