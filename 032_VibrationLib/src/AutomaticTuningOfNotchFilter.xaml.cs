using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GeneralServicesForTools;
using DataRecordingLibrary;

namespace VibrationLib
{
    /// <summary>
    /// Automatic tuning of notch filter: records the controller's response to an injected excitation
    /// (ObtainingDataForFFT) and hands the recorded data to the host, which computes the spectrum
    /// and sets the current command notch filter (velocity filter 2) frequency it finds; "Apply filter" writes that filter to the controller.
    /// Events are raised with this control as sender. The work is AutomaticFilterTuning's.
    /// </summary>
    public partial class AutomaticTuningOfNotchFilter : UserControl
    {
        private readonly AutomaticFilterTuning m_Tuning;

        public AutomaticTuningOfNotchFilter()
        {
            InitializeComponent();
            m_Tuning = new AutomaticFilterTuning(this, TBOX_SamplingTime, TBOX_FilterFrequency, TBOX_FilterDepth, TBOX_FilterWidth,
                BTN_Start, BTN_Stop, BTN_ApplyFilter, "Current command filter frequency [Hz]", AddFilterCommands);
        }

        public event DataUploading.DataSourceEvent UploadingEndedEvent
        {
            add { m_Tuning.UploadingEndedEvent += value; }
            remove { m_Tuning.UploadingEndedEvent -= value; }
        }

        public event SimpleEvent UploadingStartedEvent
        {
            add { m_Tuning.UploadingStartedEvent += value; }
            remove { m_Tuning.UploadingStartedEvent -= value; }
        }

        public event SimpleEvent ButtonPressedEvent
        {
            add { m_Tuning.ButtonPressedEvent += value; }
            remove { m_Tuning.ButtonPressedEvent -= value; }
        }

        public event SimpleEvent WorkEndedEvent
        {
            add { m_Tuning.WorkEndedEvent += value; }
            remove { m_Tuning.WorkEndedEvent -= value; }
        }

        public event SimpleEvent ErrorEvent
        {
            add { m_Tuning.ErrorEvent += value; }
            remove { m_Tuning.ErrorEvent -= value; }
        }

        public string Axis
        {
            get { return m_Tuning.Axis; }
            set { m_Tuning.Axis = value; }
        }

        public double CurrentCommandFilterFrequency
        {
            get { return m_Tuning.FilterFrequency; }
            set { m_Tuning.FilterFrequency = value; }
        }

        public void Connect()
        {
            m_Tuning.Connect();
        }

        public void Disconnect()
        {
            m_Tuning.Disconnect();
        }

        public bool IsCanExitPage()
        {
            return m_Tuning.IsCanExitPage();
        }

        /// <summary>
        /// true while a recording runs: only Stop is enabled.
        /// </summary>
        public void SetWorkingButtonsEnabled(bool isWorking)
        {
            m_Tuning.SetWorkingButtonsEnabled(isWorking);
        }

        /// <summary>
        /// Switches velocity filter 2 on and defines it (VelFiltDef[6..9]) from the frequency, depth and width.
        /// </summary>
        private static void AddFilterCommands(List<string> commandList, string axis, double frequency, double depth, double width)
        {
            commandList.Add(axis + "VelFiltOn[2]=1" + "\r");
            commandList.Add(axis + "VelFiltDef[6]=8" + "\r");
            commandList.Add(axis + "VelFiltDef[7]=" + (int)(frequency * 100) + "\r");
            commandList.Add(axis + "VelFiltDef[8]=" + (int)(depth + 0.5) + "\r");
            commandList.Add(axis + "VelFiltDef[9]=" + (int)(width * 100) + "\r");
        }

        private void BTN_Start_Click(object sender, RoutedEventArgs e)
        {
            m_Tuning.Start();
        }

        private void BTN_Stop_Click(object sender, RoutedEventArgs e)
        {
            m_Tuning.Stop();
        }

        private void BTN_ApplyFilter_Click(object sender, RoutedEventArgs e)
        {
            m_Tuning.ApplyFilter();
        }
    }
}
