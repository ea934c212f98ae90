using System;
using System.Collections.Generic;
using System.Linq;
using GeneralServicesForTools;
using MotionLib;

namespace PtpPerformanceLib
{
    /// <summary>
    /// Start Runing Test Event Args.
    /// </summary>
    public class StartRuningTestEvent_Args
    {
        /// <summary>
        /// The data of the test..
        /// </summary>
        public PtpPerformanceTestData StartingTestData;
        /// <summary>
        /// The start data index in the List.
        /// </summary>
        public int TestIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="StartRuningTestEvent_Args"/> class.
        /// Creates new StartRuningTestEvent_Args.
        /// </summary>
        public StartRuningTestEvent_Args(PtpPerformanceTestData startingTestData, int testIndex)
        {
            StartingTestData = startingTestData;
            TestIndex = testIndex;
        }
    }

    /// <summary>
    /// Performance Ended Event Args .
    /// </summary>
    public class MotionEndedEvent_Args
    {
        /// <summary>
        /// The ended Performance.
        /// </summary>
        public MotionData EndedMotion;
        /// <summary>
        /// String descrebe Motion Ending Status.
        /// </summary>
        public string MotionEndingStatus;
        /// <summary>
        /// List of motions time read back.
        /// </summary>
        public List<double> MotionsTimeList;

        /// <summary>
        /// Initializes a new instance of the <see cref="MotionEndedEvent_Args"/> class.
        /// Creates new MotionEndedEvent_Args.
        /// </summary>
        public MotionEndedEvent_Args(MotionData endedMotion, string motionEndingStatus, List<double> motionsTimeList)
        {
            EndedMotion = endedMotion;
            MotionEndingStatus = motionEndingStatus;
            MotionsTimeList = motionsTimeList; 
        }
    }

    /// <summary>
    /// Run a list of test.
    /// Runs Satrt, Stop, Abort and Resume operations.
    /// </summary>
    public class MotionListRunner
    {
        /// <summary>
        /// Error Event.
        /// </summary>
        public event SimpleEvent ErrorEvent;
        /// <summary>
        /// Paused Event.
        /// </summary>
        public event SimpleEvent PausedEvent;
        /// <summary>
        /// Stop Event.
        /// </summary>
        public event SimpleEvent StopEvent;
        /// <summary>
        /// Start Runing Motion Event.
        /// </summary>
        public event SimpleEvent StartRunningMotionEvent;
        /// <summary>
        /// Event : A test has ended.
        /// </summary>
        public event MotionEndedEvent MotionRunningEndedEvent;

        /// <summary>
        /// Event : A test list has ended.
        /// </summary>
        public event SimpleEvent MotionListRunningEndedEvent;

        /// <summary>
        /// Index of the current test.
        /// </summary>
        private int m_MotionIndex;
        /// <summary>
        /// Data on the test to run
        /// </summary>
        private List<MotionData> m_TestAxisDataList;
        /// <summary>
        /// The class that runs the current test.
        /// </summary>
        private MotionRunner m_MotionRunner;
        /// <summary>
        /// is the motion runner is paused.
        /// </summary>
        private bool m_IsPaused;
        /// <summary>
        /// is the motion runner is stoped.
        /// </summary>
        private bool m_IsStoped;

        /// <summary>
        /// Starts running a list of tests.
        /// </summary>
        /// <param name="testAxisDataList">Data on the test to run.</param>
        public void StartRunningTestList(List<MotionData> testAxisDataList)
        {
            // A null or empty list ends at once. The runner is not built, so Pause, Stop, Abort
            // and Resume called after this use a null runner.
            if (testAxisDataList == null || testAxisDataList.Count == 0)
            {
                if (MotionListRunningEndedEvent != null)
                {
                    MotionListRunningEndedEvent(this, new SimpleEvent_EventArgs());
                }
                return;
            }

            // A run starts with both flags cleared, so a stop or pause from an earlier list does
            // not carry over.
            m_IsPaused = false;
            m_IsStoped = false;
            // A new runner is made for each list, so handlers added to an earlier runner are never
            // detached from it.
            m_MotionRunner = new MotionRunner();
            m_MotionRunner.MotionRunningEndedEvent += MotionRunningEndedEventHandler;
            m_MotionRunner.ErrorEvent += ErrorEventHandler;
            m_MotionRunner.PausedEvent += PausedEventHandler;
            m_MotionRunner.StopEvent += StopEventHandler;

            // Set Test Positions List.
            m_TestAxisDataList = testAxisDataList;

            // Start with the first Position.
            m_MotionIndex = 0;
            // Later motions start from MotionRunningEndedEventHandler, so the list runs one motion
            // at a time, each starting only after the one before it ends.
            RunNextMotion();
        }

        /// <summary>
        /// Runs the next motion on the list.
        /// </summary>
        private void RunNextMotion()
        {
            // check flag.
            if (m_IsPaused && PausedEvent != null)
            {
                // It does not return, so the next motion still starts unless the stopped flag is
                // set too.
                PausedEvent(this, new SimpleEvent_EventArgs());
            }
            
            // check flag.
            if (m_IsStoped)
            {
                if (StopEvent != null)
                {
                    // With the stopped flag set, StopEvent is raised and the list ends with no
                    // list-ended event.
                    StopEvent(this, new SimpleEvent_EventArgs()); 
                }
                return;
            }
            
            // any more motions to run?
            if (m_MotionIndex >= m_TestAxisDataList.Count)
            {
                // End the list.
                if (MotionListRunningEndedEvent != null)
                {
                    // The list-ended event is raised only when every motion has run. A stopped
                    // list never raises it.
                    MotionListRunningEndedEvent(this, new SimpleEvent_EventArgs());
                }
                return;
            }

            // Get the next motion data.
            MotionData currentMotion = m_TestAxisDataList[m_MotionIndex];

            // raise motion running start event.
            if (StartRunningMotionEvent != null)
            {
                // The motion name goes in the event arguments so listeners can show which motion
                // is starting.
                StartRunningMotionEvent(this, new SimpleEvent_EventArgs(currentMotion.Name));
            }
            
            // Start a motion.
            m_MotionRunner.StartRunningMotion(currentMotion);
        }

        /// <summary>
        /// Error Event Handler.
        /// </summary>
        /// <param name="sender">object that raised the event.</param>
        /// <param name="e">reason for raising the event.</param>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Forword event.
            if (ErrorEvent != null)
            {
                ErrorEvent(this, e);
            }
        }

        /// <summary>
        /// Paused Event Handler.
        /// </summary>
        /// <param name="sender">object that raised the event.</param>
        /// <param name="e">reason for raising the event.</param>
        void PausedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // The flag set here is read in RunNextMotion when the current motion ends.
            m_IsPaused = true;
            if (PausedEvent != null)
            {
                PausedEvent(this, new SimpleEvent_EventArgs()); 
            }
        }

        /// <summary>
        /// Stop Event Handler.
        /// </summary>
        /// <param name="sender">object that raised the event.</param>
        /// <param name="e">reason for raising the event.</param>
        void StopEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (StopEvent != null)
            {
                StopEvent(this, e);
            }
        }

        /// <summary>
        /// Perfomance Running Ended Event Handler.
        /// </summary>
        /// <param name="sender">object that raised the event.</param>
        /// <param name="e">reason for raising the event.</param>
        void MotionRunningEndedEventHandler(object sender, MotionEndedEvent_Args e)
        {
            // Forword event.
            if (MotionRunningEndedEvent != null)
            {
                // Listeners get the result before the next motion starts, because RunNextMotion is
                // called after this.
                MotionRunningEndedEvent(this, e);
            }
            // Next motion index;
            m_MotionIndex++;
            // m_MotionIndex is always one past the motion that just ended, so a motion ending with
            // an index of 2 runs motion 3 next.
            RunNextMotion();
        }

        /// <summary>
        /// Pause the current motion.
        /// </summary>
        public void Pause()
        {
            m_IsPaused = true;
            m_MotionRunner.Pause();
        }

        /// <summary>
        /// Stops running a list of tests.
        /// </summary>
        public void Stop()
        {
            // The flag is set before the runner is stopped, so a motion that ends during the stop
            // still sees it and no next motion starts.
            m_IsStoped = true;
            m_MotionRunner.Stop();
        }

        /// <summary>
        /// Aborts running a list of tests.
        /// </summary>
        public void Abort()
        {
            // Abort sets the same flag as Stop, so the list ends after this motion either way.
            m_IsStoped = true;
            m_MotionRunner.Abort();
        }

        /// <summary>
        /// Resumes running a list of tests.
        /// </summary>
        public void Resume()
        {
            m_IsPaused = false;
            m_MotionRunner.Resume(); 
        }
    }
}
