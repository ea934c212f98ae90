using System.Collections.Generic;
using System.Windows.Controls;
using GeneralServicesForTools;
using GeneralServicesWithCommunication;
using DataRecordingLibrary;
using UIDataControlsInteractionWithController;

namespace VibrationLib
{
    /// <summary>
    /// What AutomaticVibrationSuppression and AutomaticTuningOfNotchFilter share: records the controller's
    /// response to an injected excitation (ObtainingDataForFFT) and raises its events with the owning control
    /// as sender, so the host computes the spectrum and sets the filter frequency it finds; ApplyFilter writes
    /// the owner's filter (its commands from the owner's builder) and Calcfilters to the controller.
    /// </summary>
    internal class AutomaticFilterTuning
    {
        /// <summary>
        /// Adds the commands that switch on and define the owner's filter on axis.
        /// </summary>
        public delegate void FilterCommandsBuilder(List<string> commandList, string axis, double frequency, double depth, double width);

        public event DataUploading.DataSourceEvent UploadingEndedEvent;
        public event SimpleEvent UploadingStartedEvent;
        public event SimpleEvent ButtonPressedEvent;
        public event SimpleEvent WorkEndedEvent;
        public event SimpleEvent ErrorEvent;

        private readonly UserControl m_Owner;
        private readonly TextBox m_SamplingTime;
        private readonly TextBox m_FilterFrequency;
        private readonly TextBox m_FilterDepth;
        private readonly TextBox m_FilterWidth;
        private readonly Button m_Start;
        private readonly Button m_Stop;
        private readonly Button m_ApplyFilter;
        private readonly string m_FrequencyCaption;
        private readonly FilterCommandsBuilder m_AddFilterCommands;

        private ObtainingDataForFFT m_ObtainingDataForFFT;
        private bool m_IsWorking;
        private string m_Axis = "A";

        public AutomaticFilterTuning(UserControl owner, TextBox samplingTime, TextBox filterFrequency, TextBox filterDepth, TextBox filterWidth,
            Button start, Button stop, Button applyFilter, string frequencyCaption, FilterCommandsBuilder addFilterCommands)
        {
            m_Owner = owner;
            m_SamplingTime = samplingTime;
            m_FilterFrequency = filterFrequency;
            m_FilterDepth = filterDepth;
            m_FilterWidth = filterWidth;
            m_Start = start;
            m_Stop = stop;
            m_ApplyFilter = applyFilter;
            m_FrequencyCaption = frequencyCaption;
            m_AddFilterCommands = addFilterCommands;
        }

        public string Axis
        {
            get { return m_Axis; }
            set { m_Axis = value; }
        }

        public double FilterFrequency
        {
            get { return Services.GetDoubleNumber(m_FilterFrequency.Text, m_FrequencyCaption, false); }
            set { m_FilterFrequency.Text = value.ToString("F02"); }
        }

        public void Connect()
        {
            m_Owner.IsEnabled = true;
            SetWorkingButtonsEnabled(m_IsWorking);
        }

        public void Disconnect()
        {
            if (m_IsWorking && m_ObtainingDataForFFT != null)
            {
                m_ObtainingDataForFFT.Stop();
            }
            m_IsWorking = false;
            m_Owner.IsEnabled = false;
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
            m_Start.IsEnabled = !isWorking;
            m_ApplyFilter.IsEnabled = !isWorking;
            m_Stop.IsEnabled = isWorking;
        }

        public void Start()
        {
            double samplingTime;
            try
            {
                samplingTime = Services.GetDoubleNumber(m_SamplingTime.Text, "Sampling time", true);
            }
            catch
            {
                return;
            }

            m_IsWorking = true;
            if (ButtonPressedEvent != null)
            {
                ButtonPressedEvent(m_Owner, new SimpleEvent_EventArgs());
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

        public void Stop()
        {
            if (m_ObtainingDataForFFT != null)
            {
                m_ObtainingDataForFFT.Stop();
            }
        }

        public void ApplyFilter()
        {
            double frequency, depth, width;
            try
            {
                frequency = Services.GetDoubleNumber(m_FilterFrequency.Text, m_FrequencyCaption, true);
                depth = Services.GetDoubleNumber(m_FilterDepth.Text, "Filter depth", true);
                width = Services.GetDoubleNumber(m_FilterWidth.Text, "Filter width", true);
            }
            catch
            {
                return;
            }

            List<string> commandList = new List<string>();
            m_AddFilterCommands(commandList, m_Axis, frequency, depth, width);
            commandList.Add(m_Axis + "Calcfilters" + "\r");

            CommandListSender commandListSender = new CommandListSender();
            commandListSender.Send(commandList, true);
        }

        private void UploadingStartedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (UploadingStartedEvent != null)
            {
                UploadingStartedEvent(m_Owner, e);
            }
        }

        private void UploadingEndedEventHandler(object sender, DataUploading.DataSourceEvent_EventArgs e)
        {
            m_IsWorking = false;
            if (UploadingEndedEvent != null)
            {
                UploadingEndedEvent(m_Owner, e);
            }
        }

        private void WorkEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsWorking = false;
            if (WorkEndedEvent != null)
            {
                WorkEndedEvent(m_Owner, e);
            }
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsWorking = false;
            if (ErrorEvent != null)
            {
                ErrorEvent(m_Owner, e);
            }
        }
    }
}
