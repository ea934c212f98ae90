using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GeneralServicesForTools;
using DataRecordingLibrary;

namespace VibrationLib
{
    /// <summary>
    /// Automatic vibration suppression: records the controller's response to an injected excitation
    /// (ObtainingDataForFFT) and hands the recorded data to the host, which computes the spectrum
    /// and sets the feed-forward vibration suppression (position filter 1) frequency it finds; "Apply filter" writes that filter to the controller.
    /// Events are raised with this control as sender. The work is AutomaticFilterTuning's.
    /// </summary>
    public partial class AutomaticVibrationSuppression : UserControl
    {
        private readonly AutomaticFilterTuning m_Tuning;

        public AutomaticVibrationSuppression()
        {
            InitializeComponent();
            m_Tuning = new AutomaticFilterTuning(this, TBOX_SamplingTime, TBOX_FilterFrequency, TBOX_FilterDepth, TBOX_FilterWidth,
                BTN_Start, BTN_Stop, BTN_ApplyFilter, "Vibration resonance frequency [Hz]", AddFilterCommands);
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

        public double FFVibrationResonanceFrequency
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
        /// Switches position filter 1 on and defines it (PosFiltDef[1..4]) from the frequency, depth and width.
        /// </summary>
        private static void AddFilterCommands(List<string> commandList, string axis, double frequency, double depth, double width)
        {
            commandList.Add(axis + "PosFiltOn[1]=1" + "\r");
            commandList.Add(axis + "PosFiltDef[1]=8" + "\r");
            commandList.Add(axis + "PosFiltDef[2]=" + (int)(frequency * 100) + "\r");
            commandList.Add(axis + "PosFiltDef[3]=" + (int)(depth + 0.5) + "\r");
            commandList.Add(axis + "PosFiltDef[4]=" + (int)(width * 100) + "\r");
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
