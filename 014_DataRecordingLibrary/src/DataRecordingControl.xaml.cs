/*
 * Hosts a WPF panel whose buttons and check boxes only raise the SimpleEvent events below, so the
 * owning page does the recording itself and calls back through Status, SetProgressBarValue,
 * RecordingEnded and ProcessEnded to update the panel. The control stays disabled until Connect,
 * which starts a one-second timer that can raise the start-and-graph event once on its own. That
 * automatic start is coordinated through flags on the shared Log4NetWrapper.Instance: F_Com,
 * Rec_Num and Re_Com. Stop, ForceTrigger and ProcessEnded set F_Com to true, which makes the next
 * tick stop the timer.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using GeneralServicesForTools;
using GeneralServices;

namespace DataRecordingLibrary
{
    /// <summary>
    /// Interaction logic for DataRecordingControl.xaml
    /// </summary>
    public partial class DataRecordingControl : UserControl, CynevexPageCommunicationInterface
    {

        #region Private Fields

        /// <summary>
        /// Drives the automatic start; a DispatcherTimer ticks on the UI thread, so its handler can
        /// change controls directly.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer1 = new System.Windows.Threading.DispatcherTimer();
        private int aaa = 0;
        #endregion

        #region Events
        /// <summary>
        /// bunu harici tara pass ediyoruz..   dunya bu sayfayla konusurken su eventleri kullan diyoruz..
        /// yani dunyayi bu sayfayla konusturacagimiz event larimiz..
        /// </summary>
        public event SimpleEvent StartRecordingAndShowGraphPressedEvent;
        public event SimpleEvent StartRecordingPressedEvent;
        public event SimpleEvent UploadRecordingPressedEvent;
        public event SimpleEvent StopPressedEvent;
        public event SimpleEvent ForceTriggerPressedEvent;
        public event SimpleEvent FreezAxesChangedEvent;
        
        #endregion

        #region Constructor
        public DataRecordingControl()
        {
            InitializeComponent();
            // Keeps every child control inert until the owner calls Connect.
            this.IsEnabled = false;


        }
        #endregion

        #region Private Methods
        public void Connect()
        {
            this.IsEnabled = true;
            SetButtonsIsReady(true);
            SetStatusVisibility(Visibility.Hidden);
            timer1.Interval = TimeSpan.FromSeconds(1);
            timer1.Tick += timer1_Tick;
            timer1.Start();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // F_Com is shared state: the start-and-graph button sets it false, while Stop,
            // ForceTrigger and ProcessEnded set it true, so once any of those runs the next tick
            // stops the timer.
            if (Log4NetWrapper.Instance.F_Com == false)
            {
                // Rec_Num limits automatic starts: starting from 0, the first tick raises it to 1
                // and starts a recording, and the next tick finds 1 and stops the timer, so with
                // the count at 1 or more no automatic start happens.
                if (Log4NetWrapper.Instance.Rec_Num < 1)
                {
                    Log4NetWrapper.Instance.Rec_Num = Log4NetWrapper.Instance.Rec_Num + 1;
                    StartRecording();
                    // The opposite of the start-and-graph button click, which sets Re_Com to true.
                    Log4NetWrapper.Instance.Re_Com = false;
                }
                else
                {
                    timer1.Stop();
                }

            }
            else
            {
                timer1.Stop();
            }
        }
        /// <summary>
        /// Same panel reset and event as the start-and-graph button click, but F_Com and Re_Com are
        /// left to the tick handler.
        /// </summary>
        private void StartRecording()
        {
            SetStatusVisibility(Visibility.Visible);
            SetButtonsIsReady(false);
            progressBar.Value = 0;
            if (StartRecordingAndShowGraphPressedEvent != null)
                StartRecordingAndShowGraphPressedEvent(this, new SimpleEvent_EventArgs());
        }
        public void Disconnect(bool isCommunicationError = false)
        {
            // Stopping the timer before disabling the panel means no later tick can raise a start
            // event while disconnected.
            timer1.Stop();
            this.IsEnabled = false;
        }
        public void SetButtonsIsReady(bool isEnable)
        {
            BTN_StartRecordingAndShowGraph.IsEnabled = isEnable;
            BTN_StartRecording.IsEnabled = isEnable;
            BTN_Upload.IsEnabled = isEnable;
            // Force trigger is enabled exactly when the start and upload buttons are disabled, so
            // it is only usable while a recording is in progress.
            BTN_ForceTrigger.IsEnabled = !isEnable;
        }
        public void SetStatusVisibility(Visibility visibility)
        {
            progressBar.Visibility = visibility;
            LABLE_Status.Visibility = visibility;
            TBOX_Status.Visibility = visibility;
        }
        /// <summary>
        /// Unlike SetStatusVisibility, this leaves the progress bar as it is.
        /// </summary>
        public void SetStatusDescriptionVisibility(Visibility visibility)
        {
            LABLE_Status.Visibility = visibility;
            TBOX_Status.Visibility = visibility;
        }
        public string Status
        {
            set { TBOX_Status.Content = value; }
        }
        public double SetProgressBarValue
        {
            set { progressBar.Value = value; }
        }
        /// <summary>
        /// Hides only the progress bar and keeps the start and upload buttons disabled; the status
        /// text stays visible and force trigger keeps its state until ProcessEnded restores the
        /// ready layout.
        /// </summary>
        public void RecordingEnded()
        {
            progressBar.Visibility = Visibility.Hidden;
            BTN_StartRecordingAndShowGraph.IsEnabled = false;
            BTN_StartRecording.IsEnabled = false;
            BTN_Upload.IsEnabled = false;
        }
        public void ProcessEnded()
        {
            SetStatusVisibility(Visibility.Hidden);
            SetButtonsIsReady(true);
            // Setting F_Com here makes a still-running timer stop on its next tick instead of
            // starting another recording.
            Log4NetWrapper.Instance.F_Com = true;
        }
        #endregion

        #region Button Events
        private void BTN_StartRecording_Click(object sender, RoutedEventArgs e)
        {
            SetStatusVisibility(Visibility.Visible);
            SetButtonsIsReady(false);
            progressBar.Value = 0;
            if (StartRecordingPressedEvent != null)
                StartRecordingPressedEvent(this, new SimpleEvent_EventArgs());
        }
        private void BTN_Upload_Click(object sender, RoutedEventArgs e)
        {
            if (UploadRecordingPressedEvent != null)
            {
                UploadRecordingPressedEvent(this, new SimpleEvent_EventArgs());
            }
        }
        private void BTN_Stop_Click(object sender, RoutedEventArgs e)
        {
            if (StopPressedEvent != null)
                StopPressedEvent(this, new SimpleEvent_EventArgs());
            // F_Com is changed after the event is raised, so handlers still see the old value; a
            // running timer then stops on its next tick.
            Log4NetWrapper.Instance.F_Com = true;
        }
        private void BTN_ForceTrigger_Click(object sender, RoutedEventArgs e)
        {
            if (ForceTriggerPressedEvent != null)
                ForceTriggerPressedEvent(this, new SimpleEvent_EventArgs());
            // Same effect on the timer as Stop: the next tick ends automatic starting.
            Log4NetWrapper.Instance.F_Com = true;
        }
      
        private void BTN_StartRecordingAndShowGraph_Click(object sender, RoutedEventArgs e)
        {
            SetStatusVisibility(Visibility.Visible);
            SetButtonsIsReady(false);
            progressBar.Value = 0;
            if (StartRecordingAndShowGraphPressedEvent != null)
                StartRecordingAndShowGraphPressedEvent(this, new SimpleEvent_EventArgs());

            // With F_Com false, a running timer can still start one recording while Rec_Num is
            // below 1; Re_Com is set true here and set false again by the timer's own start.
            Log4NetWrapper.Instance.F_Com = false;
            Log4NetWrapper.Instance.Re_Com = true;
        }
        #endregion

        /// <summary>
        /// auto recording status
        /// </summary>
        public bool IsAutoRecording
        {
            // IsChecked is a nullable bool, so an indeterminate (null) check box reads as false.
            get { return CHECK_AutoRecording.IsChecked == true; }
            set { CHECK_AutoRecording.IsChecked = value; }
        }


        /// <summary>
        /// freeze axes status
        /// </summary>
        public bool IsFreezeAxes
        {
            get { return CHECK_FreezeAxes.IsChecked == true; }
            set { CHECK_FreezeAxes.IsChecked = value; }
        }

        private void CHECK_FreezeAxes_Checked(object sender, RoutedEventArgs e)
        {
            if (FreezAxesChangedEvent != null)
                FreezAxesChangedEvent(this, new SimpleEvent_EventArgs(true.ToString()));
        }

        private void CHECK_FreezeAxes_Unchecked(object sender, RoutedEventArgs e)
        {
            if (FreezAxesChangedEvent != null)
                FreezAxesChangedEvent(this, new SimpleEvent_EventArgs(false.ToString()));
        }

        private int m_ClickCount = 0;


        /// <summary>
        /// m_ClickCount picks which shared string gets filled: 0 fills str2, 1 fills str3, and 2 or
        /// more fills str4 every time after that. m_ClickCount only goes up, so each of the first
        /// two branches runs once per control.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (m_ClickCount == 0)
                {
                    Log4NetWrapper.Instance.str2 = ",20000,20000,20000,20000,20000,20000,20000,20000,20000,20000,20000,20000,20000,20000,20000,20000,20000,20000,20000,20000,20000";
                }
            else if (m_ClickCount == 1)
                {
                    Log4NetWrapper.Instance.str3 = ",30000,30000,30000,30000,30000,30000,30000,30000,30000,30000,30000,30000,30000,30000,30000,30000,30000,30000,30000,30000,30000";
                }
            else if (m_ClickCount >= 2)
                {
                    Log4NetWrapper.Instance.str4 = ",40000,40000,40000,40000,40000,40000,40000,40000,40000,40000,40000,40000,40000,40000,40000,40000,40000,40000,40000,40000,40000";
                }
            m_ClickCount++;
        }
    }
}
