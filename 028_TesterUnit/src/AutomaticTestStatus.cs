/*
 * The tester's status panel (hosted by the program's Tester page): the test counter, the main
 * progress over all tests, the progress within the running test, and the passed / skipped /
 * failed counts. Every method may be called from any thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TesterUnit
{
    /// <summary>
    /// Each public method runs its work through OnUi on the control's dispatcher, so the tester's
    /// worker threads may call any of them directly.
    /// </summary>
    public class AutomaticTestStatus : UserControl
    {
        private Label LABEL_ExecutingTest, LABEL_Passed, LABEL_Skipped, LABEL_Failed;
        private ProgressBar PROGRESS_Main, PROGRESS_Sub;
        /// <summary>
        /// Only SetCountTestRun reads this, for the "of N" text. It is written inside OnUi, so
        /// reads and writes both stay on the UI thread.
        /// </summary>
        private int m_TotalTestsToRun;

        public AutomaticTestStatus()
        {
            StackPanel main = new StackPanel();
            LABEL_ExecutingTest = new Label();
            PROGRESS_Main = new ProgressBar { Height = 16, Minimum = 0, Maximum = 100 };
            PROGRESS_Sub = new ProgressBar { Height = 10, Minimum = 0, Maximum = 100, Visibility = Visibility.Hidden };
            StackPanel counts = new StackPanel { Orientation = Orientation.Horizontal };
            LABEL_Passed = new Label { Content = "0 Passed" };
            LABEL_Skipped = new Label { Content = "0 Skipped" };
            LABEL_Failed = new Label { Content = "0 Failed" };
            counts.Children.Add(LABEL_Passed);
            counts.Children.Add(LABEL_Skipped);
            counts.Children.Add(LABEL_Failed);
            main.Children.Add(LABEL_ExecutingTest);
            main.Children.Add(PROGRESS_Main);
            main.Children.Add(PROGRESS_Sub);
            main.Children.Add(counts);
            Content = main;
        }

        private void OnUi(Action action)
        {
            // On the UI thread the action runs inline. On any other thread, Dispatcher.Invoke
            // blocks the caller until the action has run, which is why the getters can return
            // values assigned inside their lambdas.
            if (Dispatcher.CheckAccess()) action(); else Dispatcher.Invoke(action);
        }

        public void SetTotalTestsToRun(int totalTestsToRun)
        {
            // Maximum is at least 1, so a run of zero tests still gives a valid bar. With 5 tests,
            // each ProgressMainIncrease fills one fifth of the bar.
            OnUi(() => { m_TotalTestsToRun = totalTestsToRun; PROGRESS_Main.Maximum = Math.Max(1, totalTestsToRun); });
        }

        public void ProgressMainReset() { OnUi(() => PROGRESS_Main.Value = 0); }
        /// <summary>
        /// The value is not capped here; the ProgressBar coerces a value above Maximum down to
        /// Maximum.
        /// </summary>
        public void ProgressMainIncrease() { OnUi(() => PROGRESS_Main.Value += 1); }

        /// <summary>
        /// Resetting also shows the sub bar, which starts out hidden.
        /// </summary>
        public void ProgressSubReset() { OnUi(() => { PROGRESS_Sub.Value = 0; PROGRESS_Sub.Visibility = Visibility.Visible; }); }
        /// <summary>Adds a share in percent (e.g. one parameter line of a download).</summary>
        public void ProgressSubIncrease(double percent) { OnUi(() => PROGRESS_Sub.Value = Math.Min(100, PROGRESS_Sub.Value + percent)); }

        public void SetNumberOfPassed(string text) { OnUi(() => LABEL_Passed.Content = text); }
        public void SetNumberOfSkipped(string text) { OnUi(() => LABEL_Skipped.Content = text); }
        public void SetNumberOfFailed(string text) { OnUi(() => LABEL_Failed.Content = text); }

        /// <summary>The leading number of the failed count ("3 Failed" gives 3).</summary>
        public int GetNumberOfFailed()
        {
            string text = "";
            OnUi(() => text = LABEL_Failed.Content as string ?? "");
            int count;
            // Splitting on a space takes the leading token, so "3 Failed" gives "3" and then 3. An
            // empty label or a non-numeric token leaves count at 0.
            int.TryParse(text.Split(' ')[0], out count);
            return count;
        }

        public void SetCountTestRun(string testNumber)
        {
            // testNumber is shown exactly as given. The total is the last value passed to
            // SetTotalTestsToRun, for example "Executing test 2 of 7".
            OnUi(() => LABEL_ExecutingTest.Content = "Executing test " + testNumber + " of " + m_TotalTestsToRun);
        }

        public void SetExecutingTestVisibility(Visibility visibility) { OnUi(() => LABEL_ExecutingTest.Visibility = visibility); }
        public void SetProgressMainVisibility(Visibility visibility) { OnUi(() => PROGRESS_Main.Visibility = visibility); }
        public void SetProgressSubVisibility(Visibility visibility) { OnUi(() => PROGRESS_Sub.Visibility = visibility); }
    }
}
