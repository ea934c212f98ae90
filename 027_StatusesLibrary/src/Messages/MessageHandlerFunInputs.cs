/*
 * The controller values that reply formatters need besides the reply itself (limits, resolution,
 * mode), read by the status pollers through their service commands and handed to
 * MessageHandler.HandleMessage.
 */
namespace StatusesLibrary.Messages
{
    /// <summary>
    /// A plain holder with no checks. Built with the parameterless constructor, every property
    /// starts at 0, and some formatters read 0 as "not read yet". ComtAng shows raw counts while
    /// EncRes or PolePrs is 0, and PwrTemp skips its red check while MaxPwrTemp is 0.
    /// </summary>
    public class MessageHandlerFunInputs
    {
        public double PeakCL { get; set; }
        public double MinVBus { get; set; }
        public double EncRes { get; set; }
        public double PolePrs { get; set; }
        public double Time { get; set; }
        public double AutoGMinLen { get; set; }
        public double MaxPwrTemp { get; set; }
        /// <summary>
        /// VBus tests the upper limit only when this value is above 0.
        /// </summary>
        public double MaxVBusAbs { get; set; }
        public double OperationMode { get; set; }
        public double AutoGStatus_41 { get; set; }
        /// <summary>
        /// 1 = HFI.
        /// </summary>
        public int AutoGModeType { get; set; }
        public int MotorType { get; set; }

        public MessageHandlerFunInputs()
        {
        }

        /// <summary>
        /// The arguments come in the same order as the properties above and are stored as given,
        /// with no checking.
        /// </summary>
        public MessageHandlerFunInputs(double peakCL, double minVBus, double encRes, double polePrs, double time, double autoGMinLen,
            double maxPwrTemp, double maxVBusAbs, double operationMode, double autoGStatus_41, int autoGModeType, int motorType)
        {
            PeakCL = peakCL;
            MinVBus = minVBus;
            EncRes = encRes;
            PolePrs = polePrs;
            Time = time;
            AutoGMinLen = autoGMinLen;
            MaxPwrTemp = maxPwrTemp;
            MaxVBusAbs = maxVBusAbs;
            OperationMode = operationMode;
            AutoGStatus_41 = autoGStatus_41;
            AutoGModeType = autoGModeType;
            MotorType = motorType;
        }
    }
}
