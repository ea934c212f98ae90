/*
 * Runs a list of performance tests in order on one TestRunner, forwarding its events with this
 * object as sender. When the runner reports a test ended, the index moves on and RunNextTest
 * starts the next test, until the list is done or a stop is seen. Pause, Stop, Abort and Resume
 * set local flags and pass the request on to the runner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GeneralServicesForTools;
using IxveDor;

namespace PtpPerformanceLib
{
    public class TestListRunner
    {
        public event SimpleEvent StopedEvent;
        public event SimpleEvent PausedEvent;
        public event StartRuningTestEvent StartRunningTestEvent;
        public event SimpleEvent TestRunningEndedEvent;
        public event SimpleEvent StartRunningMotionEvent;
        public event MotionEndedEvent MotionRunningEndedEvent;
        public event SimpleEvent TestListRunningEndedEvent;
        public event SimpleEvent ErrorEvent;

        /// <summary>
        /// Index of the test being run; it reaches the list count after the last
        /// TestRunningEndedEvent.
        /// </summary>
        private int m_TestIndex;
        private List<PtpPerformanceTestData> m_PtpPerformanceTestDataList;
        private TestRunner m_TestRunner;
        private bool m_IsStoped;
        private bool m_IsPaused;

        public void StartRunningTestList(List<PtpPerformanceTestData> ptpPerformanceTestDataList)
        {
            // For a null or empty list, the ended event is raised at once and no runner is
            // created.
            if (ptpPerformanceTestDataList == null || ptpPerformanceTestDataList.Count == 0)
            {
                if (TestListRunningEndedEvent != null)
                {
                    TestListRunningEndedEvent(this, new SimpleEvent_EventArgs());
                }
                return;
            }

            m_IsStoped = false;
            m_IsPaused = false;
            // A new runner and subscription on each call, so events from an earlier list's runner
            // reach no handler of this one.
            m_TestRunner = new TestRunner();
            m_TestRunner.TestRunningEndedEvent += new SimpleEvent(TestRunningEndedEventHandler);
            m_TestRunner.StartRunningMotionEvent += new SimpleEvent(StartRunningMotionEventHandler);
            m_TestRunner.MotionRunningEndedEvent += new MotionEndedEvent(MotionRunningEndedEventHandler);
            m_TestRunner.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            m_TestRunner.StopedEvent += new SimpleEvent(StopedEventHandler);

            m_PtpPerformanceTestDataList = ptpPerformanceTestDataList;
            m_TestIndex = 0;
            RunNextTest();
        }

        private void RunNextTest()
        {
            // Raising PausedEvent does not halt here; unless a stop is set, the next test is still
            // started below.
            if (m_IsPaused && PausedEvent != null)
            {
                PausedEvent(this, new SimpleEvent_EventArgs());
            }

            if (m_IsStoped)
            {
                if (StopedEvent != null)
                {
                    StopedEvent(this, new SimpleEvent_EventArgs());
                }
                return;
            }

            // For example, with two tests, the second test's ended event raises the index to 2 and
            // the list-ended event follows.
            if (m_TestIndex >= m_PtpPerformanceTestDataList.Count)
            {
                if (TestListRunningEndedEvent != null)
                {
                    TestListRunningEndedEvent(this, new SimpleEvent_EventArgs());
                }
                return;
            }

            PtpPerformanceTestData ptpPerformanceTestData = m_PtpPerformanceTestDataList[m_TestIndex];
            if (StartRunningTestEvent != null)
            {
                // Listeners get the test and its zero-based index before the runner starts it.
                StartRunningTestEvent(this,new StartRuningTestEvent_Args(ptpPerformanceTestData,m_TestIndex));
            }
            m_TestRunner.StartRunningTest(ptpPerformanceTestData);
        }

        private void StopedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (StopedEvent != null)
            {
                StopedEvent(this, e);
            }
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (ErrorEvent != null)
            {
                ErrorEvent(this, e);
            }
        }

        
        private void StartRunningMotionEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (StartRunningMotionEvent != null)
            {
                StartRunningMotionEvent(this, e);
            }
        }

        private void MotionRunningEndedEventHandler(object sender, MotionEndedEvent_Args e)
        {
            if (MotionRunningEndedEvent != null)
            {
                MotionRunningEndedEvent(this, e);
            }
        }

        /// <summary>
        /// TestRunningEndedEvent is forwarded before the index moves on, so listeners still see the
        /// finished test's place.
        /// </summary>
        private void TestRunningEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (TestRunningEndedEvent != null)
            {
                TestRunningEndedEvent(this, e);
            }
            m_TestIndex ++;
            RunNextTest();
        }

        public void Pause()
        {
            m_IsPaused = true;
            m_TestRunner.Pause();
        }

        public void Stop()
        {
            // The flag is what keeps RunNextTest from starting another test; the runner's own stop
            // is forwarded by StopedEventHandler.
            m_IsStoped = true;
            m_TestRunner.Stop();
        }

        public void Abort()
        {
            // Sets the same flag as Stop, so the list ends the same way; only the runner call
            // differs.
            m_IsStoped = true;
            m_TestRunner.Abort();
        }
        
        public void Resume()
        {
            m_IsPaused = false;
            m_TestRunner.Resume();
        }
    }
}
