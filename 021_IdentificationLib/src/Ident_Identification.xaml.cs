/*
 * A WPF page that drives an identification run. Its Begin, Pause/Continue and Stop buttons and the
 * new-result-file radio button do no work themselves; each raises an event for subscribers. Other
 * code reports progress back through public methods and setters, which update the cycle counter,
 * progress bar and excitation fields; several of them marshal onto the UI thread through the
 * Dispatcher. Begin also starts a 500 ms timer that shows the elapsed whole seconds until ClearRun
 * stops it. A lock and a running flag keep the timer's own restart in Timeout from undoing that
 * stop.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GeneralServices;
using Charter;
using BraroFen;
using GeneralServicesForTools;
using StatusesLibrary;
using IxveDor;

namespace IdentificationLib
{
    /// <summary>
    /// Identification page
    /// </summary>
    public partial class Ident_Identification : UserControl, CynevexPageCommunicationInterface
    {
        /// <summary>
        /// Event to identification service indicating that identyfication execution is desired 
        /// </summary>
        public event SimpleEvent ExecuteIdentificationEvent;

        /// <summary>
        /// Event to identification service indicating that pause/continue button was pressed 
        /// </summary>
        public event SimpleEvent PauseContinueButtonPressedEvent;

        /// <summary>
        /// Event to identification service indicating that stop button was pressed 
        /// </summary>
        public event SimpleEvent StopButtonPressedEvent;

        /// <summary>
        /// Event to identification service indicating that new result file checkbox has been checked 
        /// </summary>
        public event SimpleEvent NewResultFileCheckedEvent;

        public Ident_Identification()
        {
            // The timer is created before InitializeComponent. Its Elapsed handler runs on a
            // thread-pool thread, so Timeout must marshal its UI update through the Dispatcher.
            m_Timer = new System.Timers.Timer();
            m_Timer.Elapsed += new System.Timers.ElapsedEventHandler(Timeout);
            InitializeComponent();
            // Each page creates its own IdentGeneralServices instance and subscribes to its error
            // and service-ended events.
            m_IdentGeneralServices = new IdentGeneralServices();
            m_IdentGeneralServices.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            m_IdentGeneralServices.ServiceEndedEvent += new DalvaTroCommunicatorEvent(this.ServiceEndedEvent);

        }
        #region Implementation of the CynevexPageCommunicationInterface interface

        public void Connect()
        {
            Communication.CommHandler currCommHandler = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
        }

        public void Disconnect(bool isCommunicationError = false)
        {

        }

        /// <summary>
        /// The page can always be left and never reports unsaved data.
        /// </summary>
        public bool IsCanExitPage()
        {
            return true;
        }

        public bool IsDataChanged()
        {
            return false;
        }

        public void Close()
        {
        }

        public bool IsAllowedConnected()
        {
            return true;
        }

        public bool DoShowCommunicationCombo()
        {
            return true;
        }

        public bool DoShowGeneralButtons()
        {
            return true;
        }

        public bool DoShowAxisCombo()
        {
            return false;
        }

        public void AxisChanged(string axis)
        {
        }

        public string Axis 
        {
            get;
            set;
        }

        public bool IsAppendToOldARFFile
        {
            get
            {
                bool? isChecked = RBTN_AppendResultIntoFile.IsChecked;
                // Only an explicit true counts. A null (indeterminate) or false check state both
                // give false.
                return ((isChecked.GetValueOrDefault() && isChecked.HasValue) ? true : false);
            }
        }


        public void ViewChanged(string newView)
        {
        }

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }
        #endregion

        /// <summary>
        /// The start time is recorded before the timer starts, so the first tick about 500 ms later
        /// shows 0 seconds. The running flag is set under the lock before Start, so Timeout will
        /// re-arm the timer.
        /// </summary>
        private void BTN_Begin_Click(object sender, RoutedEventArgs e)
        {
            m_IdentificationStart = DateTime.Now;
            m_Timer.Interval = 500;
            lock (m_TimerLock)
            {
                m_IsTimerRunning = true;
                m_Timer.Start();
            }
            TBOX_Completed.Text = "0";
            if (ExecuteIdentificationEvent != null)
            {
                ExecuteIdentificationEvent(this, new SimpleEvent_EventArgs());
            }
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
        }

        private void ServiceEndedEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
        }

        public void ShowStatusBar()
        {
            // Dispatcher.Invoke is synchronous, so a caller on a worker thread waits until the UI
            // thread has reset the bar.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    progressBar.Visibility = Visibility.Visible;
                    progressBar.Value = 0;
                }));
        }

        public void ClearRun()
        {
            // Clearing the flag under the lock matters because a Timeout already in progress
            // checks this flag before restarting the timer. Calling Stop alone could be undone by
            // that restart.
            lock (m_TimerLock)
            {
                m_IsTimerRunning = false;
                m_Timer.Stop();
            }
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    progressBar.Visibility = Visibility.Collapsed;
                    TBOX_Cycle.Text = "";
                    TBOX_ExcitationFrequency.Text = "";
                    TBOX_ExcitationAmplitude.Text = "";
                }));
        }

        public void SetProgressBarStepsNumber(double stepsNumber)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    // Stored on the UI thread, the same thread on which MoveProgressBarOn reads
                    // it.
                    m_ProgressBarStepsNumber = stepsNumber;
                }));
        }

        public void MoveProgressBarOn()
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    // The division is done in double because the field is double. With 4 steps
                    // each call adds 25; with 3 steps each call adds 33.33 rather than 33.
                    progressBar.Value += 100 / m_ProgressBarStepsNumber;
                }));
        }

        private double m_ProgressBarStepsNumber;

        private void BTN_PauseContinue_Click(object sender, RoutedEventArgs e)
        {
            if (PauseContinueButtonPressedEvent != null)
            {
                PauseContinueButtonPressedEvent(this, new SimpleEvent_EventArgs());
            }
        }

        private void BTN_Stop_Click(object sender, RoutedEventArgs e)
        {
            if (StopButtonPressedEvent != null)
            {
                StopButtonPressedEvent(this, new SimpleEvent_EventArgs());
            }
        }

        private IdentGeneralServices m_IdentGeneralServices;

        public int TotalNumberOfCycles
        {
            // Setting the total also resets the counter, so it must be set before the first
            // StartCycle of a run.
            set
            {
                m_TotalNumberOfCycles = value;
                m_CyclesCounter = 0;
            }
        }

        public void StartCycle()
        {
            // The counter is incremented on the caller's thread; only the display goes through the
            // Dispatcher. For example, the third call with a total of 10 shows "3/10".
            m_CyclesCounter++;
            TBOX_Cycle.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    TBOX_Cycle.Text = m_CyclesCounter.ToString() + "/" + m_TotalNumberOfCycles.ToString();
                }));
        }

        private int m_TotalNumberOfCycles;

        private int m_CyclesCounter;

        private void RBTN_NewResultFile_Checked(object sender, RoutedEventArgs e)
        {
            if (NewResultFileCheckedEvent != null)
            {
                NewResultFileCheckedEvent(this, new SimpleEvent_EventArgs());
            }
        }

        public void EnableBegineButton(bool isEnabled)
        {
            // This sets IsEnabled directly, without the Dispatcher, so callers must already be on
            // the UI thread. The same holds for the excitation setters below.
            BTN_Begin.IsEnabled = isEnabled;
        }

        public void EnableStopButton(bool isEnabled)
        {
            BTN_Stop.IsEnabled = isEnabled;
            // Pause/Continue shares the Stop button's enabled state.
            BTN_PauseContinue.IsEnabled = isEnabled;
        }

        public string ExcitationAmplitude
        {
            set
            {
                TBOX_ExcitationAmplitude.Text = value;
            }
        }

        public string ExcitationFrequency
        {
            set
            {
                TBOX_ExcitationFrequency.Text = value;
            }
        }

        private System.Timers.Timer m_Timer;

        /// <summary>
        /// Guards m_IsTimerRunning together with the timer's Start and Stop calls, which happen on
        /// both the UI thread and the timer thread.
        /// </summary>
        private readonly object m_TimerLock = new object();

        private bool m_IsTimerRunning;

        /// <summary>
        /// The timer is stopped first, so ticks cannot pile up while the synchronous Dispatcher
        /// call waits for the UI thread. The elapsed time is truncated, not rounded: 2.9 s shows
        /// "2". The timer is re-armed only if ClearRun has not cleared the flag in the meantime.
        /// </summary>
        public void Timeout(object sender, System.Timers.ElapsedEventArgs e)
        {
            m_Timer.Stop();
            DateTime identificationStop = DateTime.Now;
            TimeSpan diff = identificationStop - m_IdentificationStart;
            TBOX_Completed.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    TBOX_Completed.Text = ((int)diff.TotalSeconds).ToString();
                }));
            lock (m_TimerLock)
            {
                if (m_IsTimerRunning)
                {
                    m_Timer.Start();
                }
            }
        }

        /// <summary>
        /// Written by the Begin click and read on the timer thread by Timeout.
        /// </summary>
        private DateTime m_IdentificationStart;

        /// <summary>
        /// returns true if begin button was pressed
        /// </summary>
        public bool IsBeginePressed()
        {
            // Whether Begin was pressed is inferred from the button being disabled. The Begin
            // click handler does not disable the button itself, so this depends on
            // EnableBegineButton(false) having been called.
            return !BTN_Begin.IsEnabled;
        }

        public string MaxAmplitude
        {
            set
            {
                // The label text is this fixed prefix plus whatever string the caller passes.
                LABEL_MaxAmplitude.Content = "Maximal amplitude: " + value;
            }

        }

        public string MinAmplitude
        {
            set
            {
                LABEL_MinAmplitude.Content = "Minimal amplitude: " + value;
            }
        }
    }
}
