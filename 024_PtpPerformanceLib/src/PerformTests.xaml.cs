/*
 * Page that runs the saved test list and shows its progress. InitTestsList loads the list from the
 * settings path into both the field and the list box, and the Start button hands that list to the
 * TestListRunner. The runner's events are moved onto the UI thread through OnPage; they size and
 * advance the main bar per test and the sub bar per motion, and add one result line per motion.
 * The run buttons stay disabled until Connect. A normal end and a stop both hide the progress and
 * call TestEnded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GeneralServicesForTools;

namespace PtpPerformanceLib
{
    /// <summary>
    /// The "perform tests" page: shows the saved test list, runs it through TestListRunner from
    /// the Start/Pause/Resume/Stop/Abort buttons, and shows the progress and the passed/failed
    /// result of each motion.
    /// </summary>
    public partial class PerformTests : UserControl
    {
        private TestListRunner m_TestListRunner;
        private List<PtpPerformanceTestData> m_TestsList;
        /// <summary>
        /// True from StartRunning until the runner reports its end or a stop; Close uses it to stop
        /// a run that is still in progress.
        /// </summary>
        private bool m_IsRunning;

        public PerformTests()
        {
            InitializeComponent();

            m_TestsList = new List<PtpPerformanceTestData>();
            m_TestListRunner = new TestListRunner();
            m_TestListRunner.StartRunningTestEvent += StartRunningTestEventHandler;
            m_TestListRunner.StartRunningMotionEvent += StartRunningMotionEventHandler;
            m_TestListRunner.MotionRunningEndedEvent += MotionRunningEndedEventHandler;
            m_TestListRunner.TestRunningEndedEvent += TestRunningEndedEventHandler;
            // The list-ended and stopped events share one handler, so both clear m_IsRunning and
            // reset the page the same way.
            m_TestListRunner.TestListRunningEndedEvent += RunningStopedEventHandler;
            m_TestListRunner.StopedEvent += RunningStopedEventHandler;
            m_TestListRunner.ErrorEvent += ErrorEventHandler;

            // Each button only forwards to the runner; pause, resume, stop and abort are handled
            // there.
            PTPPERF_TestRunning.BTN_Start_ClickEvent += (s, e) => StartRunning();
            PTPPERF_TestRunning.BTN_Pause_ClickEvent += (s, e) => m_TestListRunner.Pause();
            PTPPERF_TestRunning.BTN_Resume_ClickEvent += (s, e) => m_TestListRunner.Resume();
            PTPPERF_TestRunning.BTN_Stop_ClickEvent += (s, e) => m_TestListRunner.Stop();
            PTPPERF_TestRunning.BTN_Abort_ClickEvent += (s, e) => m_TestListRunner.Abort();

            PTPPERF_TestProgress.ProgressVisibility(Visibility.Hidden);
            PTPPERF_TestRunning.EnableControls(false);
        }

        /// <summary>
        /// Reloads the list saved by the define page (ApplicationData_Path\PtpPerformanceTestList.xml).
        /// </summary>
        public void InitTestsList()
        {
            // The list is rebuilt on every call, so a reload drops earlier entries; null entries
            // from the file are skipped.
            m_TestsList = new List<PtpPerformanceTestData>();
            LBOX_Tests.Items.Clear();
            // Any exception while reading is swallowed, and the page keeps whatever entries were
            // added before it.
            try
            {
                string path = SettingsHandler.Instance.GetSettingsData("ApplicationData_Path") + "\\" + "PtpPerformanceTestList" + ".xml";
                List<PtpPerformanceTestData> list = TestListFileHandler.ReadListFromFile(path);
                if (list != null)
                {
                    foreach (PtpPerformanceTestData testData in list)
                    {
                        if (testData != null)
                        {
                            m_TestsList.Add(testData);
                            // The list box gets the same object, so each row shows that test's own
                            // text.
                            LBOX_Tests.Items.Add(testData);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        public void Connect()
        {
            PTPPERF_TestRunning.EnableControls(true);
        }

        public void Close()
        {
            PTPPERF_GeneralData.Close();
            // Stop is sent only while a run is active.
            if (m_IsRunning)
            {
                m_TestListRunner.Stop();
            }
        }

        private void StartRunning()
        {
            LBOX_Results.Items.Clear();
            PTPPERF_TestProgress.ProgressVisibility(Visibility.Visible);
            PTPPERF_TestProgress.InitMainProgressBar(m_TestsList.Count);
            m_IsRunning = true;
            // The runner gets the page's list object. A later InitTestsList assigns a new list to
            // the field and leaves that object unchanged.
            m_TestListRunner.StartRunningTestList(m_TestsList);
        }

        private void OnPage(Action action)
        {
            // Dispatcher.Invoke runs the action on the UI thread and waits for it, so a runner
            // event raised on another thread blocks until the page has updated.
            Dispatcher.Invoke(DispatcherPriority.Normal, action);
        }

        private void StartRunningTestEventHandler(object sender, StartRuningTestEvent_Args e)
        {
            OnPage(() =>
            {
                PTPPERF_TestProgress.SetCurrentTestName(e.StartingTestData.m_Name);
                // A test with no motion list sizes the sub bar to 0.
                int motions = e.StartingTestData.m_MotionDataList == null ? 0 : e.StartingTestData.m_MotionDataList.Count;
                PTPPERF_TestProgress.InitSubProgressBar(motions);
            });
        }

        private void StartRunningMotionEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            OnPage(() =>
            {
                PTPPERF_TestProgress.SetCurrentMotionName(e.Message);
                PTPPERF_TestProgress.IncreaseMotionCounter();
            });
        }

        private void MotionRunningEndedEventHandler(object sender, MotionEndedEvent_Args e)
        {
            OnPage(() =>
            {
                PTPPERF_TestProgress.ProgressSubProgressBar();
                PTPPERF_TestProgress.SetPassedFailed(e.MotionEndingStatus == "Passed");
                PTPPERF_TestProgress.SetPassedFailed(e.MotionEndingStatus);
                // Example: a motion named Move1 that passed with times 120 and 118 adds "Move1:
                // Passed (120, 118 ms)".
                LBOX_Results.Items.Add(e.EndedMotion.Name + ": " + e.MotionEndingStatus + " (" + string.Join(", ", e.MotionsTimeList) + " ms)");
            });
        }

        private void TestRunningEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            OnPage(() => PTPPERF_TestProgress.ProgressMainProgressBar());
        }

        private void RunningStopedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // The flag is cleared on the calling thread, before the UI update runs.
            m_IsRunning = false;
            OnPage(() =>
            {
                PTPPERF_TestProgress.ProgressVisibility(Visibility.Hidden);
                PTPPERF_TestRunning.TestEnded();
            });
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // An error only adds a line to the results; the progress display stays as it is.
            OnPage(() => LBOX_Results.Items.Add("Error: " + e.Message));
        }
    }
}
