using GeneralServicesForTools;

namespace DataRecordingLibrary
{
    /// <summary>
    /// A parameter chosen for recording: the controller message, the axis letter and the array index.
    /// </summary>
    public class ParameterData
    {
        public ControllerMessagesData ParameterFullData { get; set; }

        public string ParameterAxis { get; set; }

        public int ParameterIndex { get; set; }

        public string ParameterName
        {
            get { return ParameterFullData == null ? "" : ParameterFullData.Mnemonic; }
        }

        /// <summary>
        /// The parameter as the controller is asked for it, e.g. "APX" or "AXY[2]".
        /// </summary>
        public override string ToString()
        {
            string text = ParameterAxis + ParameterName;
            if (ParameterFullData != null && ParameterFullData.IsArray == ControllerMessagesData.BoolData.True && ParameterIndex > 0)
            {
                text += "[" + ParameterIndex + "]";
            }
            return text;
        }
    }
}
