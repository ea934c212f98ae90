using System.Collections.Generic;

namespace VibrationLib
{
    /// <summary>
    /// Automatic tuning of notch filter: records the controller's response to an injected excitation
    /// (ObtainingDataForFFT) and hands the recorded data to the host, which computes the spectrum
    /// and sets the current command notch filter (velocity filter 2) frequency it finds; "Apply filter" writes that filter to the controller.
    /// The work and the events (raised with this control as sender) are AutomaticFilterTuning's.
    /// </summary>
    public partial class AutomaticTuningOfNotchFilter : AutomaticFilterTuning
    {
        public AutomaticTuningOfNotchFilter()
        {
            InitializeComponent();
            SetControls(TBOX_SamplingTime, TBOX_FilterFrequency, TBOX_FilterDepth, TBOX_FilterWidth,
                BTN_Start, BTN_Stop, BTN_ApplyFilter, "Current command filter frequency [Hz]");
        }

        public double CurrentCommandFilterFrequency
        {
            get { return FilterFrequency; }
            set { FilterFrequency = value; }
        }

        /// <summary>
        /// Switches velocity filter 2 on and defines it (VelFiltDef[6..9]) from the frequency, depth and width.
        /// </summary>
        protected override void AddFilterCommands(List<string> commandList, string axis, double frequency, double depth, double width)
        {
            commandList.Add(axis + "VelFiltOn[2]=1" + "\r");
            commandList.Add(axis + "VelFiltDef[6]=8" + "\r");
            commandList.Add(axis + "VelFiltDef[7]=" + (int)(decimal)(frequency * 100) + "\r");
            commandList.Add(axis + "VelFiltDef[8]=" + (int)(depth + 0.5) + "\r");
            commandList.Add(axis + "VelFiltDef[9]=" + (int)(decimal)(width * 100) + "\r");
        }
    }
}
