/*
 * Runs a test in two phases: a MoveToAllStartPositions runner first moves to the start positions,
 * and when it reports its end a MotionListRunner is created to run the motion list. Events from
 * whichever runner exists are forwarded with this object as sender, and Pause, Stop, Abort and
 * Resume are passed on to it. Flags record the pause and end reports from the runners along with
 * the caller's own pause and stop requests. Resume reads these flags in a fixed order to decide
 * whether to continue a runner, start the motion phase, restart the whole test or report the end.
 */
using GeneralServicesForTools;
using System.IO;

namespace PtpPerformanceLib
{
    public class TestRunner
    {
        public event SimpleEvent ErrorEvent;
        public event SimpleEvent StopedEvent;

        public event SimpleEvent StartRunningMotionEvent;
        public event MotionEndedEvent MotionRunningEndedEvent;
        public event SimpleEvent TestRunningEndedEvent;

        /// <summary>
        /// Kept so that the motion phase, and a restart from Resume, use the same data that was
        /// passed to StartRunningTest.
        /// </summary>
        private PtpPerformanceTestData m_PtpPerformanceTestData;

        private MotionListRunner m_MotionListRunner;
        private MoveToAllStartPositions m_MoveToAllStartPositions;
        private bool m_IsMotionPaused;
        private bool m_IsStartPositionPaused;

        /// <summary>
        /// Set by Stop and Abort and reset only by StartRunningTest; while it is true, the end of
        /// the start-position phase does not begin the motion phase.
        /// </summary>
        private bool m_IsStoped;
        private bool m_IsPaused;
        private bool m_IsMotionListEnded;
        /// <summary>
        /// Set when the start-position runner reports its end, even when a stop or pause holds the
        /// motion phase back.
        /// </summary>
        private bool m_IsStartPositionEnded;


        public void StartRunningTest(PtpPerformanceTestData ptpPerformanceTestData)
        {
            //Reset Memebers:
            m_MoveToAllStartPositions = null;
            // Both runners are dropped and every flag is cleared, so a new run, including one
            // restarted from Resume, carries no state from the previous run.
            m_MotionListRunner = null;

            m_IsMotionPaused = false;
            m_IsStartPositionPaused = false;
            m_IsStoped = false;
            m_IsPaused = false;
            m_IsMotionListEnded = false;
            m_IsStartPositionEnded = false;
            //Reset Memebers:

            this.m_PtpPerformanceTestData = ptpPerformanceTestData;

            m_MoveToAllStartPositions = new MoveToAllStartPositions();
            m_MoveToAllStartPositions.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            m_MoveToAllStartPositions.MoveToAllStartPositionEndedEvent += new SimpleEvent(MoveToAllStartPositionEndedEventHandler);
            m_MoveToAllStartPositions.PausedEvent += new SimpleEvent(StartPositionPausedEventHandler);
            m_MoveToAllStartPositions.StopedEvent += new SimpleEvent(StopedEventHandler);

            m_MoveToAllStartPositions.Start(ptpPerformanceTestData.m_StartPositionDataList);
        }

        //--------------------------------------------------------------------------------------
        private void StartRunningMotionEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (this.StartRunningMotionEvent != null)
                StartRunningMotionEvent(this, e);
        }

        //--------------------------------------------------------------------------------------
        private void MotionRunningEndedEventHandler(object sender, MotionEndedEvent_Args e)
        {
            if (MotionRunningEndedEvent != null)
                MotionRunningEndedEvent(this, e);
        }

        //--------------------------------------------------------------------------------------
        private void MotionListRunningEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Recorded so that a later Resume, with no motion pause reported, raises
            // TestRunningEndedEvent again instead of resuming the runner.
            m_IsMotionListEnded = true;
            if (TestRunningEndedEvent != null)
                TestRunningEndedEvent(this, e);
        }

        //--------------------------------------------------------------------------------------
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (ErrorEvent != null)
                ErrorEvent(this, e);
        }

        //--------------------------------------------------------------------------------------
        private void StartPositionPausedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsStartPositionPaused = true;
        }

        //--------------------------------------------------------------------------------------
        private void StopedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (StopedEvent != null)
                StopedEvent(this, e);
        }

        //--------------------------------------------------------------------------------------
        private void MotionPausedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsMotionPaused = true;
        }

        //--------------------------------------------------------------------------------------
        private void MoveToAllStartPositionEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsStartPositionEnded = true;
            // During a requested pause or stop, the start-position runner is kept and the motion
            // phase is not started; Resume later calls this handler again to start it, but it
            // returns here once more if a stop was requested.
            if (m_IsStoped || m_IsPaused)
                return;

            m_MoveToAllStartPositions = null;//Clean

            m_MotionListRunner = new MotionListRunner();
            m_MotionListRunner.StartRunningMotionEvent += new SimpleEvent(StartRunningMotionEventHandler);
            m_MotionListRunner.MotionRunningEndedEvent += new MotionEndedEvent(MotionRunningEndedEventHandler);
            m_MotionListRunner.MotionListRunningEndedEvent += new SimpleEvent(MotionListRunningEndedEventHandler);
            m_MotionListRunner.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            m_MotionListRunner.PausedEvent += new SimpleEvent(MotionPausedEventHandler);
            m_MotionListRunner.StopEvent += new SimpleEvent(StopedEventHandler);
            m_MotionListRunner.StartRunningTestList(m_PtpPerformanceTestData.m_MotionDataList);
        }

        public void Pause()
        {
            // The flag is set before the runners are told, so an end report that arrives during
            // the pause does not start the motion phase.
            m_IsPaused = true;
            if (m_MoveToAllStartPositions != null)
                m_MoveToAllStartPositions.Pause();

            if (m_MotionListRunner != null)
                m_MotionListRunner.Pause();
        }

        public void Stop()
        {
            // While paused, StopedEvent is raised here directly, before the runners are told to
            // stop.
            if ((m_IsPaused == true) && (StopedEvent != null))
            {
                SimpleEvent_EventArgs eventArgs = new SimpleEvent_EventArgs();
                StopedEvent(this, eventArgs);
            }
            m_IsStoped = true;

            if (m_MoveToAllStartPositions != null)
                m_MoveToAllStartPositions.Stop();

            if (m_MotionListRunner != null)
                m_MotionListRunner.Stop();
        }

        public void Abort()
        {
            if ((m_IsPaused == true) && (StopedEvent != null))
            {
                SimpleEvent_EventArgs eventArgs = new SimpleEvent_EventArgs();
                StopedEvent(this, eventArgs);
            }
            m_IsStoped = true;

            if (m_MoveToAllStartPositions != null)
                m_MoveToAllStartPositions.Abort();

            if (m_MotionListRunner != null)
                m_MotionListRunner.Abort();
        }

        public void Resume()
        {
            m_IsPaused = false;
            // Checks run in order: the start-position phase, a reported motion pause, a motion
            // list still running, a full restart, the motion phase held back by a pause, and
            // finally an already finished test. For example, if the start-position runner reported
            // its end during a pause without reporting a pause, m_IsStartPositionEnded is true and
            // m_MotionListRunner is null, so the fifth check starts the motion phase.
            if (m_IsStartPositionPaused == true || (m_MoveToAllStartPositions != null && m_IsStartPositionEnded == false))
            {
                // A start-position runner that has not ended goes on where its pause held it, or,
                // with its step still running, only has its pause cleared.
                m_MoveToAllStartPositions.Resume();
            }
            else if (m_IsMotionPaused == true)
            {
                m_MotionListRunner.Resume();
            }
            else if (m_MotionListRunner != null && m_IsMotionListEnded == false)
            {
                // The motion runner has not yet reported being paused, so it is continued.
                m_MotionListRunner.Resume();
            }
            else if (m_MoveToAllStartPositions == null && m_MotionListRunner == null)
            {
                // Reached when no runner exists, which means the test is started
                // from the beginning with the data stored by the last StartRunningTest.
                StartRunningTest(m_PtpPerformanceTestData);
            }
            else if (m_MotionListRunner == null)
            {
                // Because m_IsPaused is now false, the end handler goes on to build and start the
                // motion runner.
                MoveToAllStartPositionEndedEventHandler(this, new SimpleEvent_EventArgs());
            }
            else if (TestRunningEndedEvent != null)
            {
                // Reached when the motion runner exists and has already ended, so the end of the
                // test is reported again.
                TestRunningEndedEvent(this, new SimpleEvent_EventArgs());
            }

            // Both pause reports are cleared after the branch so that the next Resume decides from
            // new reports only.
            m_IsMotionPaused = false;
            m_IsStartPositionPaused = false;
        }


    }
}
