/*
 * Runs a record-then-apply cycle for one controller filter. Start parses the sampling time, marks
 * the control as working and starts a new ObtainingDataForFFT, whose events are relayed with this
 * control as sender. Any uploading-ended, work-ended or error event clears the working flag, which
 * is what IsCanExitPage reports. ApplyFilter parses frequency, depth and width, lets the subclass
 * add its filter definition, appends Calcfilters and sends the list with CommandListSender.
 * SetControls must run before the boxes and buttons are used, since their fields stay null until
 * then.
 */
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
    /// The base of AutomaticVibrationSuppression and AutomaticTuningOfNotchFilter: records the controller's
    /// response to an injected excitation (ObtainingDataForFFT) and raises its events with the control as
    /// sender, so the host computes the spectrum and sets the filter frequency it finds; "Apply filter" writes
    /// the control's filter (AddFilterCommands) and Calcfilters to the controller.
    /// </summary>
    public abstract class AutomaticFilterTuning : UserControl
    {
        public event DataUploading.DataSourceEvent UploadingEndedEvent;
        public event SimpleEvent UploadingStartedEvent;
        public event SimpleEvent ButtonPressedEvent;
        public event SimpleEvent WorkEndedEvent;
        public event SimpleEvent ErrorEvent;

        private TextBox m_SamplingTime;
        private TextBox m_FilterFrequency;
        private TextBox m_FilterDepth;
        private TextBox m_FilterWidth;
        private Button m_Start;
        private Button m_Stop;
        private Button m_ApplyFilter;
        private string m_FrequencyCaption;

        private ObtainingDataForFFT m_ObtainingDataForFFT;
        private bool m_IsWorking;
        /// <summary>
        /// Commands are prefixed with the axis, so before the host sets one, Calcfilters goes out
        /// as "ACalcfilters\r".
        /// </summary>
        private string m_Axis = "A";

        /// <summary>
        /// Called by the control once its markup is loaded, with its boxes and buttons.
        /// </summary>
        protected void SetControls(TextBox samplingTime, TextBox filterFrequency, TextBox filterDepth, TextBox filterWidth,
            Button start, Button stop, Button applyFilter, string frequencyCaption)
        {
            m_SamplingTime = samplingTime;
            m_FilterFrequency = filterFrequency;
            m_FilterDepth = filterDepth;
            m_FilterWidth = filterWidth;
            m_Start = start;
            m_Stop = stop;
            m_ApplyFilter = applyFilter;
            m_FrequencyCaption = frequencyCaption;
        }

        /// <summary>
        /// Adds the commands that switch on and define the control's filter on axis.
        /// </summary>
        protected abstract void AddFilterCommands(List<string> commandList, string axis, double frequency, double depth, double width);

        public string Axis
        {
            get { return m_Axis; }
            set { m_Axis = value; }
        }

        public double FilterFrequency
        {
            // Unlike Start and ApplyFilter, nothing here catches a parsing exception, so it
            // reaches the caller.
            get { return Services.GetDoubleNumber(m_FilterFrequency.Text, m_FrequencyCaption, false); }
            // Two decimals in the current culture, e.g. 123.456 is shown as 123.46.
            set { m_FilterFrequency.Text = value.ToString("F02"); }
        }

        public void Connect()
        {
            IsEnabled = true;
            // After Disconnect m_IsWorking is false, so Start and Apply come back enabled and Stop
            // disabled.
            SetWorkingButtonsEnabled(m_IsWorking);
        }

        public void Disconnect()
        {
            // Only a running recording is stopped; the flag is cleared and the control disabled in
            // either case.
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
            m_Start.IsEnabled = !isWorking;
            m_ApplyFilter.IsEnabled = !isWorking;
            m_Stop.IsEnabled = isWorking;
        }

        private void Start()
        {
            double samplingTime;
            try
            {
                samplingTime = Services.GetDoubleNumber(m_SamplingTime.Text, "Sampling time", true);
            }
            catch
            {
                // A bad sampling time returns before anything changes: no flag, no
                // ButtonPressedEvent, no recorder.
                return;
            }

            // Set before ButtonPressedEvent so its handlers already see IsCanExitPage return
            // false.
            m_IsWorking = true;
            if (ButtonPressedEvent != null)
            {
                ButtonPressedEvent(this, new SimpleEvent_EventArgs());
            }

            // A fresh recorder per run; Stop and Disconnect act on the latest one only.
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
                // A throw from Start becomes an ErrorEvent, which also clears m_IsWorking.
                ErrorEventHandler(this, new SimpleEvent_EventArgs());
            }
        }

        private void Stop()
        {
            if (m_ObtainingDataForFFT != null)
            {
                // Before the first Start this does nothing; the flag is not cleared here but by
                // the recorder's ending or error event.
                m_ObtainingDataForFFT.Stop();
            }
        }

        private void ApplyFilter()
        {
            double frequency, depth, width;
            try
            {
                // All three values are parsed before any command is built, so one bad box sends
                // nothing.
                frequency = Services.GetDoubleNumber(m_FilterFrequency.Text, m_FrequencyCaption, true);
                depth = Services.GetDoubleNumber(m_FilterDepth.Text, "Filter depth", true);
                width = Services.GetDoubleNumber(m_FilterWidth.Text, "Filter width", true);
            }
            catch
            {
                return;
            }

            List<string> commandList = new List<string>();
            // E.g. the notch subclass with axis A, frequency 150.25, depth 20.4 and width 30 adds
            // AVelFiltDef[7]=15025, AVelFiltDef[8]=20 and AVelFiltDef[9]=3000.
            AddFilterCommands(commandList, m_Axis, frequency, depth, width);
            // Calcfilters goes last, after every definition, with the same axis prefix and
            // carriage return as the subclass entries.
            commandList.Add(m_Axis + "Calcfilters" + "\r");

            CommandListSender commandListSender = new CommandListSender();
            // No event of this class reports how the send ended.
            commandListSender.Send(commandList, true);
        }

        protected void BTN_Start_Click(object sender, RoutedEventArgs e)
        {
            Start();
        }

        protected void BTN_Stop_Click(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        protected void BTN_ApplyFilter_Click(object sender, RoutedEventArgs e)
        {
            ApplyFilter();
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
            // Apart from Connect, this class never calls SetWorkingButtonsEnabled, so the buttons
            // keep their state until it is called from outside.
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
            // An error ends the run too, so the page can be left again.
            m_IsWorking = false;
            if (ErrorEvent != null)
            {
                ErrorEvent(this, e);
            }
        }
    }
}
