using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GeneralServicesForTools;
using GeneralServicesWithCommunication;
using DataRecordingLibrary;
using UIDataControlsInteractionWithController;

namespace VibrationLib
{
    /// <summary>
    /// Automatic vibration suppression: records the controller's response to an injected excitation
    /// (ObtainingDataForFFT) and hands the recorded data to the host, which computes the spectrum
    /// and sets the feed-forward vibration suppression (position filter 1) frequency it finds; "Apply filter" writes that filter to the controller.
    /// Events are raised with this control as sender.
    /// </summary>
    public partial class AutomaticVibrationSuppression : UserControl
    {
        public event DataUploading.DataSourceEvent UploadingEndedEvent;
        public event SimpleEvent UploadingStartedEvent;
        public event SimpleEvent ButtonPressedEvent;
        public event SimpleEvent WorkEndedEvent;
        public event SimpleEvent ErrorEvent;

        private ObtainingDataForFFT m_ObtainingDataForFFT;
        private bool m_IsWorking;
        private string m_Axis = "A";

        public AutomaticVibrationSuppression()
        {
            InitializeComponent();
        }

        public string Axis
        {
            get { return m_Axis; }
            set { m_Axis = value; }
        }

        public double FFVibrationResonanceFrequency
        {
            get { return Services.GetDoubleNumber(TBOX_FilterFrequency.Text, "Vibration resonance frequency [Hz]", false); }
            set { TBOX_FilterFrequency.Text = value.ToString("F02"); }
        }

        public void Connect()
        {
            IsEnabled = true;
            SetWorkingButtonsEnabled(m_IsWorking);
        }

        public void Disconnect()
        {
            if (m_IsWorking && m_ObtainingDataForFFT != null)
            {
                m_ObtainingDataForFFT.Stop();
            }
            m_IsWorking = false;
            IsEnabled = false;
        }

        public bool IsCanExitPage()
        {
            return !m_IsWorking;
        }

        /// <summary>
        /// true while a recording runs: only Stop is enabled.
        /// </summary>
        public void SetWorkingButtonsEnabled(bool isWorking)
        {
            BTN_Start.IsEnabled = !isWorking;
            BTN_ApplyFilter.IsEnabled = !isWorking;
            BTN_Stop.IsEnabled = isWorking;
        }

        private void BTN_Start_Click(object sender, RoutedEventArgs e)
        {
            double samplingTime;
            try
            {
                samplingTime = Services.GetDoubleNumber(TBOX_SamplingTime.Text, "Sampling time", true);
            }
            catch
            {
                return;
            }

            m_IsWorking = true;
            if (ButtonPressedEvent != null)
            {
                ButtonPressedEvent(this, new SimpleEvent_EventArgs());
            }

            m_ObtainingDataForFFT = new ObtainingDataForFFT();
            m_ObtainingDataForFFT.UploadingStartedEvent += new SimpleEvent(UploadingStartedEventHandler);
            m_ObtainingDataForFFT.UploadingEndedEvent += new DataUploading.DataSourceEvent(UploadingEndedEventHandler);
            m_ObtainingDataForFFT.WorkEndedEvent += new SimpleEvent(WorkEndedEventHandler);
            m_ObtainingDataForFFT.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            try
            {
                m_ObtainingDataForFFT.Start(samplingTime, m_Axis);
            }
            catch
            {
                ErrorEventHandler(this, new SimpleEvent_EventArgs());
            }
        }

        private void BTN_Stop_Click(object sender, RoutedEventArgs e)
        {
            if (m_ObtainingDataForFFT != null)
            {
                m_ObtainingDataForFFT.Stop();
            }
        }

        private void BTN_ApplyFilter_Click(object sender, RoutedEventArgs e)
        {
            double frequency, depth, width;
            try
            {
                frequency = Services.GetDoubleNumber(TBOX_FilterFrequency.Text, "Vibration resonance frequency [Hz]", true);
                depth = Services.GetDoubleNumber(TBOX_FilterDepth.Text, "Filter depth", true);
                width = Services.GetDoubleNumber(TBOX_FilterWidth.Text, "Filter width", true);
            }
            catch
            {
                return;
            }

            List<string> commandList = new List<string>();
            commandList.Add(m_Axis + "PosFiltOn[1]=1" + "\r");
            commandList.Add(m_Axis + "PosFiltDef[1]=8" + "\r");
            commandList.Add(m_Axis + "PosFiltDef[2]=" + (int)(frequency * 100) + "\r");
            commandList.Add(m_Axis + "PosFiltDef[3]=" + (int)(depth + 0.5) + "\r");
            commandList.Add(m_Axis + "PosFiltDef[4]=" + (int)(width * 100) + "\r");
            commandList.Add(m_Axis + "Calcfilters" + "\r");

            CommandListSender commandListSender = new CommandListSender();
            commandListSender.Send(commandList, true);
        }

        private void UploadingStartedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (UploadingStartedEvent != null)
            {
                UploadingStartedEvent(this, e);
            }
        }

        private void UploadingEndedEventHandler(object sender, DataUploading.DataSourceEvent_EventArgs e)
        {
            m_IsWorking = false;
            if (UploadingEndedEvent != null)
            {
                UploadingEndedEvent(this, e);
            }
        }

        private void WorkEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsWorking = false;
            if (WorkEndedEvent != null)
            {
                WorkEndedEvent(this, e);
            }
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsWorking = false;
            if (ErrorEvent != null)
            {
                ErrorEvent(this, e);
            }
        }
    }
}
