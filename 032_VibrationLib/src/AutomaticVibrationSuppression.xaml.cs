using System.Collections.Generic;

namespace VibrationLib
{
    /// <summary>
    /// Automatic vibration suppression: records the controller's response to an injected excitation
    /// (ObtainingDataForFFT) and hands the recorded data to the host, which computes the spectrum
    /// and sets the feed-forward vibration suppression (position filter 1) frequency it finds; "Apply filter" writes that filter to the controller.
    /// The work and the events (raised with this control as sender) are AutomaticFilterTuning's.
    /// </summary>
    public partial class AutomaticVibrationSuppression : AutomaticFilterTuning
    {
        public AutomaticVibrationSuppression()
        {
            InitializeComponent();
            SetControls(TBOX_SamplingTime, TBOX_FilterFrequency, TBOX_FilterDepth, TBOX_FilterWidth,
                BTN_Start, BTN_Stop, BTN_ApplyFilter, "Vibration resonance frequency [Hz]");
        }

        public double FFVibrationResonanceFrequency
        {
            get { return FilterFrequency; }
            set { FilterFrequency = value; }
        }

        /// <summary>
        /// Switches position filter 1 on and defines it (PosFiltDef[1..4]) from the frequency, depth and width.
        /// </summary>
        protected override void AddFilterCommands(List<string> commandList, string axis, double frequency, double depth, double width)
        {
            commandList.Add(axis + "PosFiltOn[1]=1" + "\r");
            commandList.Add(axis + "PosFiltDef[1]=8" + "\r");
            commandList.Add(axis + "PosFiltDef[2]=" + (int)(decimal)(frequency * 100) + "\r");
            commandList.Add(axis + "PosFiltDef[3]=" + (int)(depth + 0.5) + "\r");
            commandList.Add(axis + "PosFiltDef[4]=" + (int)(decimal)(width * 100) + "\r");
        }
    }
}
