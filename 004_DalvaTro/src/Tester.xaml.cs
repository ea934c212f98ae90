/*
 * Runs an automatic test sequence on a page. The list view supplies the items, and RunCurrentTest
 * creates a new SingleTestHandler for each runnable item. That handler's end event advances a
 * shared list index and starts the next item, so the run proceeds as a chain of callbacks rather
 * than a loop. StartBtnEvent validates the burn file, resets counters and the status display, then
 * starts at index zero. TestEndedEvent updates counts and list colours, handles the confirm steps
 * that open the report and look up the RS-232 and CAN connections, and jumps to the last item on a
 * critical failure. EndAllTests closes the report, shows the overall verdict and lets the page be
 * left again, while cancelling and page exit both go through CancelBtnEvent, which asks the user
 * first.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using GeneralServices;
using GeneralServicesForTools;
using SelneNia;
using TesterUnit;
using Communication;
using DalvaTro.Properties;

namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for Tester.xaml
    /// </summary>
    public partial class Tester : Page, CynevexPageBaseInterface
    {
        /// <summary>
        /// Backing delegate for CommunicationErrorEvent; it is raised only from
        /// CynevexWindoDoHandleCommunicationError, and holding it in a field lets that method test
        /// for subscribers before invoking.
        /// </summary>
        private SimpleEvent communicationErrorEvent;
        public event SimpleEvent CommunicationErrorEvent
        {
            add { communicationErrorEvent += value; }
            remove { communicationErrorEvent -= value; }
        }

        /// <summary>
        /// Count of all list items, groups and unselected tests included, taken at start;
        /// m_CurrentIndex runs from 0 up to this value, and reaching it means the run is over.
        /// </summary>
        private int m_TotalNumOfTests;
        /// <summary>
        /// Position in the test list of the item being handled; only RunCurrentTest, TestEndedEvent
        /// and CancelBtnEvent move it.
        /// </summary>
        private int m_CurrentIndex;

        /// <summary>
        /// Result tallies reset at each start and shown by the status panel as text such as "3
        /// Passed"; SetTestsTotalStatus is the only place that increments them.
        /// </summary>
        private int m_PassedTestsCounter;
        private int m_SkippedTestsCounter;
        private int m_FaileTestsCounter;

        /// <summary>
        /// False from a successful start until EndAllTests or Close, so it also marks a run in
        /// progress; IsDataChanged reports its inverse.
        /// </summary>
        private bool m_IsCanExitPage = true;

        /// <summary>
        /// Counts only tests actually started in this run; for items [group, A, B] with B
        /// unselected it reaches 1.
        /// </summary>
        private int m_IndexOfCurrentTest;

        /// <summary>
        /// Null until the "Insert Test Data" step is confirmed and the report file opens;
        /// EndAllTests or Close writes the footer and sets it back to null, so the report is
        /// finished at most once.
        /// </summary>
        private TestsDocxReportHandler m_TestsDocxReportHandler;
        private DateTime m_TestStartTime;

        /// <summary>
        /// True only while IsCanExitPage calls CancelBtnEvent, which makes a confirmed cancel end
        /// the run at once instead of running the last list item.
        /// </summary>
        private bool m_IsExiting;

        private SingleTestHandler m_SingleTestHandler;

        /// <summary>
        /// Both connections stay null from start until the "Insert Test Data" step is confirmed, so
        /// tests started before that step get null handlers.
        /// </summary>
        private CommHandler m_CommRs232Handler;
        private CommHandler m_CommCanHandler;

        // Constructor.
        public Tester()
        {
            InitializeComponent();

            // Subscribes to the shared connection list so the communication combo box follows
            // changes in the available connections.
            ConnHandlerList.Instance.ConnectionsListChangesEvent += ConnectionsListChangesEventHandler;

            automaticTestDataHandling.Initiate();

            // The page reacts only to the start and cancel buttons of the running panel;
            // everything after a start is driven by test end events.
            automaticTestRunning.StartEvent += StartBtnEvent;
            automaticTestRunning.CancelEvent += CancelBtnEvent;

            testListView.InitTestsList();
            // Clicking is allowed while idle; HandleConfirm turns it off at "Select Tests" and
            // EndAllTests turns it back on.
            testListView.DoAllowClick = true;
        }

        // Return whether the exit from the page is allowed.
        public bool IsCanExitPage()
        {
            // During a run the user is asked to confirm a stop; with m_IsExiting set, a Yes ends
            // the run through EndAllTests, which sets m_IsCanExitPage back to true, while a No
            // leaves it false so the page stays.
            if (!m_IsCanExitPage)
            {
                m_IsExiting = true;
                CancelBtnEvent(this, new EventArgs());
                m_IsExiting = false;
            }

            // The current single test is halted only when the page may be left; after a No the
            // run goes on.
            if (m_IsCanExitPage)
            {
                Stop();
            }

            return m_IsCanExitPage;
        }

        // Return true if data has been changed and needs to be saved.
        public bool IsDataChanged()
        {
            // A run in progress is reported as changed data.
            return !m_IsCanExitPage;
        }

        // Closing the page.
        public void Close()
        {
            // An open report means the run did not finish through EndAllTests, so it is completed
            // here with the verdict taken from the running panel's text: only "Passed" is written
            // as passed, any other text, empty included, as failed.
            if(null != m_TestsDocxReportHandler)
            {
                m_TestsDocxReportHandler.WriteFooter(automaticTestDataHandling.Technician);
                TestsDocxReportHandler.TestResultTypes authorTestsResult;
                if(automaticTestRunning.GetPassedFailed() == "Passed")
                {
                    authorTestsResult = TestsDocxReportHandler.TestResultTypes.Passed;
                }
                else if(automaticTestRunning.GetPassedFailed() == "Failed")
                {
                    authorTestsResult = TestsDocxReportHandler.TestResultTypes.Failed;
                }
                else
                {
                    authorTestsResult = TestsDocxReportHandler.TestResultTypes.Failed;
                }
                m_TestsDocxReportHandler.AddTestsTotalResult(authorTestsResult);
                // Duration runs from the moment StartBtnEvent passed its checks, not from when the
                // report was opened.
                m_TestsDocxReportHandler.AddDuration(DateTime.Now - m_TestStartTime);
                m_TestsDocxReportHandler.Close();
                m_TestsDocxReportHandler = null;
            }
            // Stop, then SaveData, then allow exit; after Close a new start is needed to run tests
            // again.
            Stop();
            automaticTestDataHandling.SaveData();
            m_IsCanExitPage = true;
        }

        // Return true if connection is allowed (i.e. page has controls over communication and axes).
        public bool IsAllowedConnected()
        {
            return false;
        }

        // Return true if the page display the communication combo box.
        public bool DoShowCommunicationCombo()
        {
            return false;
        }

        // Return true if the page display the general buttons.
        public bool DoShowGeneralButtons()
        {
            return false;
        }

        // Return true if the page display the axis combo box.
        public bool DoShowAxisCombo()
        {
            return false;
        }

        // Do actions when axis changed.
        public void AxisChanged(String axis)
        {
        }

        // Set that view changed.
        public void ViewChanged(string newView)
        {
        }

        // Return true if the Cynevex window needs to handle the communication error (in order to avoid double message boxes).
        public bool CynevexWindoDoHandleCommunicationError()
        {
            // Subscribers get the error notification, and returning false keeps the window from
            // showing a second message for the same error.
            if (null != communicationErrorEvent)
            {
                communicationErrorEvent(this, new SimpleEvent_EventArgs());
            }

            return false;
        }

        // Stop tester.
        public void Stop()
        {
            // Clearing the reference makes a repeated call do nothing.
            if(null != m_SingleTestHandler)
            {
                m_SingleTestHandler.Stop();
                m_SingleTestHandler = null;
            }
        }

        private void StartBtnEvent(object sender, EventArgs e)
        {
            m_IsExiting = false;
            m_IndexOfCurrentTest = 0;

            // Data is saved before the burn file is read, so values just entered are in place for
            // the checks below.
            automaticTestDataHandling.SaveData();

            try
            {
                // Each burn-file problem shows its own message and returns before m_IsCanExitPage
                // is cleared, so a refused start leaves the page as it was; these returns sit
                // inside the outer try, whose catch handles other errors.
                try
                {
                    automaticTestDataHandling.GetBurnFile();
                }
                catch(System.IO.DirectoryNotFoundException)
                {
                    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.ERROR), MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.BURN_FILE_NOT_FOUND), EDialogTheme.INFO, "", "", false);
                    return;
                }
                catch(System.IO.FileNotFoundException)
                {
                    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.ERROR), MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.BURN_FILE_NOT_FOUND), EDialogTheme.INFO, "", "", false);
                    return;
                }
                catch(AutomaticTestDataHandling.AutomaticTestDataHandling_InvalidBurnFilePackage_Exception)
                {
                    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.ERROR), MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.BURN_FILE_INVALID_POINT), EDialogTheme.INFO, "", "", false);
                    return;
                }
                try
                {
                    // Marks every item to run before the item count is read below.
                    testListView.SetDoRunTestForAll();
                }
                catch (Exception ex)
                {
                    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.FAILURE), MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.TEST_RUN_FAILED) + " - " + ex.Message + "\r\n" + MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.PLEASE_CONTACT_SERVICE), EDialogTheme.INFO, "", "", false);
                    return;
                }

                // The loop bound counts all list items, while the progress total below uses
                // GetActualNumberOfTests, so groups and unselected items are walked through but
                // not counted in progress.
                m_TotalNumOfTests = testListView.GetNumberOfTestItems();

                testListView.ResetListItemsColor();

                automaticTestRunning.SetStartBtnEnabled(false);
                automaticTestRunning.SetCancelBtnEnabled(true);

                automaticTestRunning.SetDataForUserRegularFormat();
                automaticTestRunning.SetWarningVisibility(Visibility.Hidden);
                automaticTestRunning.SetTestImageVisibility(Visibility.Hidden);
                automaticTestRunning.SetPassedFailedVisibility(Visibility.Hidden);

                m_CurrentIndex = 0;

                int actualNumberOfTests = testListView.GetActualNumberOfTests();
                int numberOfUserTests = testListView.GetNumberOfUserTests();
                automaticTestStatus.SetTotalTestsToRun(actualNumberOfTests);
                automaticTestStatus.ProgressMainReset();

                // Counters are reset and shown as zero here so a previous run's results do not
                // remain visible.
                m_PassedTestsCounter = 0;
                m_SkippedTestsCounter = 0;
                m_FaileTestsCounter = 0;
                automaticTestStatus.SetNumberOfPassed(m_PassedTestsCounter.ToString() + " Passed"); 
                automaticTestStatus.SetNumberOfSkipped(m_SkippedTestsCounter.ToString() + " Skipped");
                automaticTestStatus.SetNumberOfFailed(m_FaileTestsCounter.ToString() + " Failed"); 

                m_TestStartTime = DateTime.Now;

                // Connections from a previous run are dropped; they are looked up again when
                // "Insert Test Data" is confirmed.
                m_CommRs232Handler = null;
                m_CommCanHandler = null;
                                
                // Set only once the start is past its checks, so a refused or failed start leaves
                // the page free to exit.
                m_IsCanExitPage = false;
                // Only the first runnable item is started here; each next one is started from
                // TestEndedEvent when the current one ends.
                RunCurrentTest();
            }
            catch (Exception ex)
            {
                Log4NetWrapper.Instance.LogError("Tester", "StartBtnEvent", DalvaTro.Properties.DalvaTro_Strings.Default.ErrorOnStart + " - " + ex);
                // Any failure while starting leaves the page free to exit, as a refused start
                // does.
                m_IsCanExitPage = true;
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.FAILURE), MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.INITIALIZE_TESTS_FAILED) + " - " + ex.Message + "\r\n" + MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.PLEASE_CONTACT_SERVICE), EDialogTheme.INFO, "", "", false);
            }
        }

        /// <summary>
        /// Advances from m_CurrentIndex to the next item that is a selected, non-group test and
        /// starts it; null entries, groups and items with DoRunTest false are passed over by
        /// incrementing the index and recursing, so recursion depth grows with the number of such
        /// items in a row. For [group, A, B] with B unselected, index 0 is skipped, A runs at index
        /// 1, and after A ends index 2 is skipped and index 3 ends the run.
        /// </summary>
        private void RunCurrentTest()
        {
            TestData testData = null;
            try
            {
                // Reaching the end here is the normal way a run finishes, after the last item's
                // end event or a skip past the last item.
                if(m_CurrentIndex >= m_TotalNumOfTests)
                {
                    EndAllTests();
                    return;
                }

                testData = testListView.GetTestDataByIndex(m_CurrentIndex);

                if(null == testData)
                {
                    m_CurrentIndex++;
                    RunCurrentTest();   // Recursive call.
                    return;                    
                }

                // Its a group, i.e. we don't need to run it.
                if(testData.IsGroup)
                {
                    m_CurrentIndex++;
                    RunCurrentTest();   // Recursive call.
                    return;
                }

                if(false == testData.DoRunTest)
                {
                    m_CurrentIndex++;
                    RunCurrentTest();   // Recursive call.
                    return;
                }

                // Incremented only for tests that actually start, giving the 1-based number shown
                // as the running count.
                m_IndexOfCurrentTest++;
                automaticTestStatus.SetCountTestRun(m_IndexOfCurrentTest.ToString());

                testListView.SetTestInProgress(m_CurrentIndex);

                // The old handler is unsubscribed before it is replaced, so an end event it raises
                // later cannot advance the run a second time.
                if (null != m_SingleTestHandler)
                {
                    m_SingleTestHandler.TestEndedEvent -= TestEndedEvent;
                }

                // Each handler gets the connections current at this moment, null before "Insert
                // Test Data" is confirmed, and the standard test time from the list view.
                m_SingleTestHandler = new SingleTestHandler(m_CommRs232Handler, m_CommCanHandler, testListView.StandardTestTimeMillisec);
                m_SingleTestHandler.TestEndedEvent += TestEndedEvent;
                m_SingleTestHandler.Start(testData, m_TestsDocxReportHandler, automaticTestDataHandling, automaticTestRunning, automaticTestStatus);
            }
            catch (Exception ex)
            {
                // A start failure is recorded as a failed test through the normal end path, which
                // marks this item and already moves the run on (to its end for a critical test),
                // so the index is left as that path set it.
                TestEndedEvent(this, new SingleTestHandler_EventArgs(testData, TestsDocxReportHandler.TestResultTypes.Failed, ""));

                // The message appears after the end path has already moved the run on.
                ModalDialogHandler.Instance.ShowModalWindow(
                    MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.FAILURE),
                    MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.TEST_RUN_FAILED_ON) + " - " + testData.TestName + " - " + ex.Message + "\r\n" + MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.PLEASE_CONTACT_SERVICE),
                    EDialogTheme.INFO,
                    "", "", false);
            }
        }

        /// <summary>
        /// Used by HandleConfirm to hold the "Insert Test Data" step until the data panel reports
        /// every field filled.
        /// </summary>
        private bool IsAllTestsDataInserted()
        {
            bool allDataInserted = automaticTestDataHandling.IsAllDataInserted();

            return allDataInserted;
        }

        private void CancelBtnEvent(object sender, EventArgs e)
        {
            // Nothing to cancel once the index has passed the last item, such as after
            // EndAllTests.
            if(m_CurrentIndex >= m_TotalNumOfTests)
            {
                return;
            }

            bool currentTestResult = ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.ERROR),
                                                                MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.CONFIRM_STOP_TEST),
                                                                EDialogTheme.INFO, "Yes", "No", false);
            // On No the run continues untouched and the cancel button stays enabled.
            if(false == currentTestResult)
            {
                return;
            }

            automaticTestRunning.SetCancelBtnEnabled(false);
                                    
            TestData testData = testListView.GetTestDataByIndex(m_CurrentIndex);            
                        
            // When leaving the page, the run ends immediately without starting any further item.
            if(m_IsExiting)
            {
                m_CurrentIndex = m_TotalNumOfTests;
                EndAllTests();
            }
            else
            {
                // Otherwise the run jumps to the last list item, so RunCurrentTest starts that
                // item if it is a selected test and its end then finishes the run; for 10 items
                // the index becomes 9.
                m_CurrentIndex = m_TotalNumOfTests - 1;
                // The running test is halted, unsubscribed first so its end does not move the run on.
                if (null != m_SingleTestHandler)
                {
                    m_SingleTestHandler.TestEndedEvent -= TestEndedEvent;
                }
                Stop();
                RunCurrentTest();
            }
        }

        private void InitiateReportFile()
        {
            // One timestamp serves both the file name and the report header.
            DateTime dt = DateTime.Now;
            // Takes one entry of the culture-dependent list of formatted date strings and replaces
            // slashes, colons and spaces with underscores so the text can be part of a file name.
            string dateTime = dt.GetDateTimeFormats()[55];
            dateTime = dateTime.Replace("/", "_");
            dateTime = dateTime.Replace(":", "_");
            dateTime = dateTime.Replace(" ", "_");

            try
            {
                // The name is built from the report directory, the serial number and the
                // timestamp, so runs on the same serial number get separate files as long as their
                // timestamps differ.
                m_TestsDocxReportHandler = new TestsDocxReportHandler(automaticTestDataHandling.ReportFileDirectory + "\\AutomaticTestReport_" + automaticTestDataHandling.SerialNumber + "_" + dateTime + ".RTF");
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                // On a missing directory the message is shown and the report stays null;
                // EndAllTests and Close then skip their report steps because they check for null.
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.ERROR), MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.PATH_NOT_FOUND), EDialogTheme.INFO, "", "", false);
                return;
            }
            
            m_TestsDocxReportHandler.WriteHeader(
                dt.GetDateTimeFormats()[35],
                automaticTestDataHandling.Technician,
                automaticTestDataHandling.BurnFilesPack,
                automaticTestDataHandling.SerialNumber,
                automaticTestDataHandling.DriverBurnInTime
                );
        }

        /// <summary>
        /// Acts on confirmed steps by name: "Insert Test Data", and any name containing "Select
        /// Tests"; other confirmed tests change nothing here.
        /// </summary>
        private void HandleConfirm(TestData testData)
        {
            if(null == testData)
            {
                return;
            }

            if(testData.TestName == "Insert Test Data")
            {
                // If data is missing, the same item is started again on the current handler, and
                // the ArgumentException tells TestEndedEvent to return without counting the result
                // or advancing the index, so the step repeats until all data is in.
                bool allTestsDataInserted = IsAllTestsDataInserted();
                if(false == allTestsDataInserted)
                {
                    TestData testDataToRun = testListView.GetTestDataByIndex(m_CurrentIndex);
                    m_SingleTestHandler.Start(testDataToRun, m_TestsDocxReportHandler, automaticTestDataHandling, automaticTestRunning, automaticTestStatus);

                    throw new ArgumentException();
                }

                IxveDor.DalvaTroCommunicatorConnect dalvaTroCommunicatorConnect = new IxveDor.DalvaTroCommunicatorConnect();

                // The connections are found by the descriptions chosen in the data panel; from
                // here on each new SingleTestHandler receives them.
                m_CommRs232Handler = ConnHandlerList.Instance.FindConnectionInList(automaticTestDataHandling.GetRs232CommDescription());
                m_CommCanHandler = ConnHandlerList.Instance.FindConnectionInList(automaticTestDataHandling.GetCanCommDescription());

                // The report is opened only after the data is complete, so its header carries the
                // technician, burn file pack, serial number and burn-in time entered.
                InitiateReportFile();
            }
            else if (testData.TestName.Contains("Select Tests")) 
            {
                // The total shown is refreshed after the user's choice, SetDoRunTestForAll is
                // applied to the items, and clicking is turned off so the choice cannot change
                // during the run.
                int actualNumberOfTests = testListView.GetActualNumberOfTests();
                automaticTestStatus.SetTotalTestsToRun(actualNumberOfTests);
                testListView.SetDoRunTestForAll();
                testListView.DoAllowClick = false;
            }
        }

        private void EndAllTests()
        {
            try
            {
                automaticTestRunning.TestManageBtnsVisibility(Visibility.Hidden);
                automaticTestRunning.SetControlsVisibility(Visibility.Hidden);
                automaticTestRunning.SetStartBtnEnabled(true);
                automaticTestStatus.SetProgressMainVisibility(Visibility.Hidden);
                automaticTestStatus.SetExecutingTestVisibility(Visibility.Hidden);
                automaticTestStatus.SetProgressSubVisibility(Visibility.Hidden);
                automaticTestRunning.SetDataForUserVisibility(Visibility.Visible);
                automaticTestRunning.SetPassedFailedVisibility(Visibility.Visible);

                TestsDocxReportHandler.TestResultTypes authorTestsResult;
                // The verdict comes from the status panel's failed count: any failure makes the
                // whole run Failed, and skipped tests do not. For 5 passed, 1 skipped and 0 failed
                // the result is Passed.
                int countFailed = automaticTestStatus.GetNumberOfFailed();
                if(countFailed > 0)
                {
                    authorTestsResult = TestsDocxReportHandler.TestResultTypes.Failed;
                    automaticTestRunning.SetFailed();
                }
                else
                {
                    authorTestsResult = TestsDocxReportHandler.TestResultTypes.Passed;
                    automaticTestRunning.SetPassed();
                }

                // The report exists only when "Insert Test Data" was confirmed and the file
                // opened.
                if(null != m_TestsDocxReportHandler)
                {
                    m_TestsDocxReportHandler.WriteFooter(automaticTestDataHandling.Technician);                    
                    m_TestsDocxReportHandler.AddTestsTotalResult(authorTestsResult);
                    m_TestsDocxReportHandler.AddDuration(DateTime.Now - m_TestStartTime);
                    m_TestsDocxReportHandler.Close();
                    m_TestsDocxReportHandler = null;
                }

                automaticTestDataHandling.SaveData();
                // Exit is allowed again only after the data was saved.
                m_IsCanExitPage = true;

                testListView.DoAllowClick = true;
            }
            catch (Exception ex)
            {
                // If any step above throws, this message is shown and the remaining steps of the
                // sequence are not done.
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.FAILURE), MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.END_AUTOMATIC_TEST_FAILED) + " - " + ex.Message + "\r\n" + MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.PLEASE_CONTACT_SERVICE), EDialogTheme.INFO, "", "", false);
            }
        }

        /// <summary>
        /// Confirmed counts as passed; Skipped is counted but the list item keeps its colour; any
        /// other result changes nothing. It marks the item at m_CurrentIndex, so it must run before
        /// the index moves.
        /// </summary>
        private void SetTestsTotalStatus(TestsDocxReportHandler.TestResultTypes testResult)
        {
            if(testResult == TestsDocxReportHandler.TestResultTypes.Passed || testResult == TestsDocxReportHandler.TestResultTypes.Confirmed)
            {
                testListView.SetTestPassed(m_CurrentIndex);
                m_PassedTestsCounter++;
                return;
            }
            if(testResult == TestsDocxReportHandler.TestResultTypes.Failed)
            {
                testListView.SetTestFailed(m_CurrentIndex);
                m_FaileTestsCounter++;
                return;
            }
            if (testResult == TestsDocxReportHandler.TestResultTypes.Skipped)
            {
                m_SkippedTestsCounter++;             
            }   
        }

        private void TestEndedEvent(object sender, SingleTestHandler_EventArgs e)
        {
            try
            {
                // An end event arriving after the index passed the last item only finishes the
                // run.
                if(m_CurrentIndex >= m_TotalNumOfTests)
                {
                    EndAllTests();
                    return;
                }

                // Confirm steps run their extra actions before the result is counted, and can stop
                // the counting by making the step repeat.
                if(e.TestResult == TestsDocxReportHandler.TestResultTypes.Confirmed)
                {
                    try
                    {
                        HandleConfirm(e.TestData);
                    }
                    catch (ArgumentException)
                    {
                        //Expected from HandleConfirm() to abort this test and rerun again on completion
                        return;
                    }
                }

                SetTestsTotalStatus(e.TestResult);
                automaticTestStatus.SetNumberOfPassed(m_PassedTestsCounter.ToString() + " Passed");
                automaticTestStatus.SetNumberOfSkipped(m_SkippedTestsCounter.ToString() + " Skipped");
                automaticTestStatus.SetNumberOfFailed(m_FaileTestsCounter.ToString() + " Failed");


                // A failed critical test jumps to the last item: for 10 items the index becomes 9,
                // so RunCurrentTest starts only that last item, if selected, before the run ends;
                // the forced time-out on the communicator comes after that start.
                if (e.TestData.IsCritical && (e.TestResult == TestsDocxReportHandler.TestResultTypes.Failed))
                {
                    m_CurrentIndex = m_TotalNumOfTests - 1;

                    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.ERROR),
                        MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.CRITICAL_TEST) + e.TestData.TestName + MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.TEST_FAILED_AND_STOP_TESTS) + "\r\n" + e.Description,
                        EDialogTheme.INFO,
                        "", "", false);
                   
                   RunCurrentTest();

                    IxveDor.DalvaTroCommunicator.Instance.ForceTimeOut();
                }
                else
                {
                    // Normal path: locks the data panel, advances main progress by one and moves
                    // to the next item.
                    automaticTestRunning.SetDataForUserIsReadOnly(true);
                    automaticTestStatus.SetProgressSubVisibility(Visibility.Hidden);
                    automaticTestStatus.ProgressMainIncrease();

                    m_CurrentIndex++;
                    RunCurrentTest();
                }
            }
            catch(Exception ex)
            {
                // Any error while handling an end is logged and the run is finished, not left
                // waiting for another end event.
                Log4NetWrapper.Instance.LogError("Tester", "TestEndedEvent()", e.TestData.TestName + " - " + ex.Message);
                EndAllTests();
            }
        }

        private void ConnectionsListChangesEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Dispatcher.Invoke runs the update on the thread that owns the data panel and blocks
            // the caller until it is done, since WPF controls may only be touched from their own
            // thread.
            automaticTestDataHandling.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    automaticTestDataHandling.SetCommunicationComboBox();
                }));
        }
    }
}
