/*
 * Runs one test of the tester's list for the program's Tester page and reports its result:
 * a TBD test is skipped, a user test waits for the user's Confirm or Failed on the run panel, an
 * automatic test runs its script (or function) through AutomatedTestHandling on the RS-232 / CAN
 * connections. The result is written to the report (TestsDocxReportHandler.WriteSingleTestResults)
 * and raised through TestEndedEvent, on the panel's UI thread when started from the page.
 */
using System;
using System.Collections.Generic;
using Communication;
using GeneralServicesForTools;

namespace TesterUnit
{
    public delegate void SingleTestHandlerEvent(object sender, SingleTestHandler_EventArgs e);

    public class SingleTestHandler
    {
        public event SingleTestHandlerEvent TestEndedEvent;

        private CommHandler m_CommRs232Handler;
        private CommHandler m_CommCanHandler;
        private int m_StandardTestTimeMillisec;
        private AutomatedTestHandling m_AutomatedTestHandling;
        private TestData m_TestData;
        private TestsDocxReportHandler m_TestsDocxReportHandler;
        /// <summary>
        /// This is set at each start and checked by EndTest, so only the first end of a test is
        /// reported.
        /// </summary>
        private bool m_IsEnded;
        /// <summary>Runs the TestEndedEvent call (on the page's UI thread when set by Start).</summary>
        private Action<Action> m_RaiseOnUi = action => action();
        /// <summary>
        /// These default to doing nothing, so StartAutomatic can run without the page's panels and
        /// Stop can call m_UserTestEnded without null checks. Start replaces the progress action.
        /// </summary>
        private Action<double> m_ItemEnded = percent => { };
        private Action m_UserTestEnded = () => { };

        /// <summary>
        /// Each automatic test gets a new AutomatedTestHandling built from these two connections
        /// and m_StandardTestTimeMillisec.
        /// </summary>
        public SingleTestHandler(CommHandler commRs232Handler, CommHandler commCanHandler, int standardTestTimeMillisec)
        {
            m_CommRs232Handler = commRs232Handler;
            m_CommCanHandler = commCanHandler;
            m_StandardTestTimeMillisec = standardTestTimeMillisec;
        }

        public void Start(TestData testData, TestsDocxReportHandler testsDocxReportHandler, AutomaticTestDataHandling automaticTestDataHandling,
                          AutomaticTestRunning automaticTestRunning, AutomaticTestStatus automaticTestStatus)
        {
            // BeginInvoke queues TestEndedEvent on the panel's dispatcher without waiting, so its
            // handlers run later on the UI thread rather than inside the caller.
            m_RaiseOnUi = action => automaticTestRunning.Dispatcher.BeginInvoke(action);
            m_ItemEnded = percent => automaticTestStatus.ProgressSubIncrease(percent);
            // The name, instruction, warning and image are shown for every test, including TBD
            // ones.
            automaticTestRunning.SetDataForUser(testData.TestName + "\r\n" + testData.UserInstruction);
            automaticTestRunning.SetWarning(testData.TestWarningText);
            automaticTestRunning.SetTestImage(testData.TestImageFile);

            // A TBD test of User type falls through to the automatic path, where StartAutomatic
            // ends it as Skipped.
            if (!testData.IsTBD && testData.TestTypeDesc == TestData.TestType.User)
            {
                m_TestData = testData;
                m_TestsDocxReportHandler = testsDocxReportHandler;
                m_IsEnded = false;
                // These are declared first so the cleanup lambda can unsubscribe the handlers
                // assigned below. The lambda captures the variables, not their current null
                // values.
                EventHandler confirm = null, failed = null;
                m_UserTestEnded = () =>
                {
                    automaticTestRunning.ConfirmEvent -= confirm;
                    automaticTestRunning.FailedEvent -= failed;
                    automaticTestRunning.TestManageBtnsVisibility(System.Windows.Visibility.Hidden);
                };
                // Cleanup runs before EndTest, so the buttons are hidden and unhooked before the
                // result is written. The m_IsEnded check in EndTest drops any repeated end.
                confirm = (sender, e) => { m_UserTestEnded(); EndTest(TestsDocxReportHandler.TestResultTypes.Confirmed, "", null, null); };
                failed = (sender, e) => { m_UserTestEnded(); EndTest(TestsDocxReportHandler.TestResultTypes.Failed, "", null, null); };
                automaticTestRunning.ConfirmEvent += confirm;
                automaticTestRunning.FailedEvent += failed;
                // The data box becomes writable so the user can type into it during the test.
                automaticTestRunning.SetDataForUserIsReadOnly(false);
                automaticTestRunning.TestManageBtnsVisibility(System.Windows.Visibility.Visible);
                // The method returns without waiting; the result arrives later from the Confirm or
                // Failed handler.
                return;
            }

            automaticTestStatus.ProgressSubReset();
            double burnInTime = 0;
            // An empty or non-numeric burn-in time leaves burnInTime at 0.
            double.TryParse(automaticTestDataHandling.DriverBurnInTime, out burnInTime);
            StartAutomatic(testData, testsDocxReportHandler, automaticTestDataHandling.BootFile, automaticTestDataHandling.FirmwareFile,
                           automaticTestDataHandling.FpgaFile, burnInTime);
        }

        /// <summary>
        /// Runs an automatic (or TBD) test without the page's panels: the same path Start takes.
        /// </summary>
        public void StartAutomatic(TestData testData, TestsDocxReportHandler testsDocxReportHandler, string bootFile, string firmwareFile, string fpgaFile, double burnInTime)
        {
            m_TestData = testData;
            m_TestsDocxReportHandler = testsDocxReportHandler;
            m_IsEnded = false;
            // A TBD test ends at once as Skipped, without using either connection.
            if (testData.IsTBD)
            {
                EndTest(TestsDocxReportHandler.TestResultTypes.Skipped, "", null, null);
                return;
            }

            int testTime = m_StandardTestTimeMillisec;
            // A new handler is created for each test; the handlers subscribed below belong to this
            // new object only.
            m_AutomatedTestHandling = new AutomatedTestHandling(testTime, m_CommRs232Handler, m_CommCanHandler);
            m_AutomatedTestHandling.EndOfTestEventHandler += EndOfTestEventHandler;
            m_AutomatedTestHandling.SingleItemEndedEvent += SingleItemEndedEventHandler;
            // The result comes back through EndOfTestEventHandler and the progress through
            // SingleItemEndedEventHandler.
            m_AutomatedTestHandling.StartTest(testData, bootFile, firmwareFile, fpgaFile, burnInTime);
        }

        public void Stop()
        {
            if (m_AutomatedTestHandling != null)
                m_AutomatedTestHandling.Stop();
            // For a waiting user test, this unhooks its buttons and hides them. It does not call
            // EndTest, so no result is written or raised for that test.
            m_UserTestEnded();
        }

        private void EndOfTestEventHandler(object sender, EndOfTestEventArgs e)
        {
            // IsPassed maps to Passed, anything else to Failed. The description and both lists go
            // to EndTest unchanged.
            EndTest(e.IsPassed ? TestsDocxReportHandler.TestResultTypes.Passed : TestsDocxReportHandler.TestResultTypes.Failed,
                    e.Description, e.TestsMeasuredValues, e.IsTestsMeasuredValuesValid);
        }

        private void SingleItemEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            double percent;
            // The item message carries a percent as text, so "12.5" adds 12.5 to the sub progress.
            // A null event or a non-numeric message is ignored.
            if (e != null && double.TryParse(e.Message, out percent))
                m_ItemEnded(percent);
        }

        /// <summary>
        /// Only the first end of a run counts (a late error after the end is dropped).
        /// </summary>
        private void EndTest(TestsDocxReportHandler.TestResultTypes result, string description, List<string> measuredValues, List<bool> isMeasuredValuesValid)
        {
            if (m_IsEnded)
                return;
            m_IsEnded = true;
            // The report row is written on the calling thread, before the event is queued.
            Log4NetWrapper.Instance.LogInfo("SingleTestHandler", "EndTest()", m_TestData.TestName + " - " + result);
            if (m_TestsDocxReportHandler != null)
                m_TestsDocxReportHandler.WriteSingleTestResults(m_TestData.TestName, result, measuredValues, isMeasuredValuesValid);
            // The arguments are built here, before queuing, so the event carries this test's data
            // even if a following Start replaces m_TestData first.
            SingleTestHandler_EventArgs args = new SingleTestHandler_EventArgs(m_TestData, result, description);
            m_RaiseOnUi(() => { if (TestEndedEvent != null) TestEndedEvent(this, args); });
        }
    }
}
