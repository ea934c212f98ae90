/*
 * A WPF user control that reports a test run's progress on two bars: a main bar advanced once per
 * test and a sub bar for the motions inside the current test. The caller sets up the main bar with
 * the test count, and sets up the sub bar again for each test. It then advances the bars and
 * counters as the work proceeds. The running passed and failed totals live only in their label
 * texts, which the boolean SetPassedFailed parses and rewrites.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PtpPerformanceLib
{
    public partial class PerformTests_TestProgress : UserControl
    {
        /// <summary>
        /// Percentage added per step, so that n steps fill the ProgressBar's default 0 to 100
        /// range.
        /// </summary>
        double m_MainProgressBarStep = 0;
        double m_SubProgressBarStep = 0;
        int m_TestsCounter = 0;
        int m_MotionCounter = 0;

        //End of Class members region


        public PerformTests_TestProgress()
        {
            InitializeComponent();
        }

        public void ProgressVisibility(Visibility visibility)
        {
            // The result label is the inverse of the progress widgets: it shows only when Hidden
            // is passed, and any other value, including Collapsed, hides it.
            LABLE_PassedFailed.Visibility = visibility == Visibility.Hidden ? Visibility.Visible : Visibility.Hidden;
            LABLE_ExecutingTest_Header.Visibility = visibility;
            LABLE_ExecutingTest.Visibility = visibility;
            LABLE_CountTestRun.Visibility = visibility;
            LABLE_Slash.Visibility = visibility;
            LABLE_TotalTestsToRun.Visibility = visibility;
            progressMain.Visibility = visibility;
            LABLE_ExecutingMotion_Header.Visibility = visibility;
            LABLE_ExecutingMotion.Visibility = visibility;
            LABLE_Motion_CountTestRun.Visibility = visibility;
            LABLE_Motion_Slash.Visibility = visibility;
            LABLE_Motion_TotalTestsToRun.Visibility = visibility;
            progressSub.Visibility = visibility;
			// Every call resets the motion label, whatever visibility was passed.
			LABLE_ExecutingMotion.Content = "Start position";
        }

        public void SetPassedFailed(string value)
        {
            LABLE_PassedFailed.Content = value;

            // Any other text is shown but keeps the colours from the last Passed or Failed call.
            if (value == "Passed")
            {
                LABLE_PassedFailed.Background = Brushes.Green;
                LABLE_PassedFailed.Foreground = Brushes.Black;
            }
            else if (value == "Failed")
            {
                LABLE_PassedFailed.Background = Brushes.Red;
                LABLE_PassedFailed.Foreground = Brushes.Black;
            }
        }

        public void InitMainProgressBar(int numberOfTests)
        {
            // For example, 4 tests give 25 per step. Zero tests give Infinity, because this is
            // double division and does not throw.
            m_MainProgressBarStep = 100.0 / numberOfTests;
            progressMain.Value = 0;
            LABLE_TotalTestsToRun.Content = numberOfTests.ToString();
            // The test counter starts at 1 because it is the number of the test now running. The
            // motion counter starts at 0 and rises only through IncreaseMotionCounter.
            m_TestsCounter = 1;
            LABLE_CountTestRun.Content = m_TestsCounter.ToString();
            LABLE_NumberOfPassed.Content = "0 Passed";
            LABLE_NumberOfFailed.Content = "0 Failed";
        }

        public void ProgressMainProgressBar()
        {
            progressMain.Value += m_MainProgressBarStep;
            m_TestsCounter++;
            LABLE_CountTestRun.Content = m_TestsCounter.ToString();
        }

        public void InitSubProgressBar(int numberOfMotions)
        {
            m_SubProgressBarStep = 100.0 / numberOfMotions;
            progressSub.Value = 0;
            LABLE_Motion_TotalTestsToRun.Content = numberOfMotions.ToString();
            m_MotionCounter = 0;
            LABLE_Motion_CountTestRun.Content = m_MotionCounter.ToString();
        }

        public void IncreaseMotionCounter()
        {
            m_MotionCounter++;
            LABLE_Motion_CountTestRun.Content = m_MotionCounter.ToString();
        }

        public void ProgressSubProgressBar()
        {
            progressSub.Value += m_SubProgressBarStep;
        }

        public void SetCurrentTestName(string name)
        {
            LABLE_ExecutingTest.Content = name;
        }

        public void SetCurrentMotionName(string name)
        {
            LABLE_ExecutingMotion.Content = name;
        }

        public void SetPassedFailed(bool isPassed)
        {
            string labelCont = "";
            string labelliest = "";

            if (isPassed)
            {
                // The totals are parsed back from text such as "3 Passed", so InitMainProgressBar
                // must run first. Without the suffix, IndexOf returns -1 and Substring throws.
                labelCont = (string)LABLE_NumberOfPassed.Content;
                labelliest = " Passed";
            }
            else
            {
                labelCont = (string)LABLE_NumberOfFailed.Content;
                labelliest = " Failed";
            }

            int index = labelCont.IndexOf(labelliest, 0);
            // For "3 Passed", index is 1, which leaves "3"; the count becomes 4 and is written
            // back as "4 Passed".
            labelCont = labelCont.Substring(0, index);
            int labelContInt = 0;
            // If parsing fails, the value stays 0, so the count restarts at 1.
            Int32.TryParse(labelCont, out labelContInt);
            labelContInt++;

            if (isPassed)
                LABLE_NumberOfPassed.Content = labelContInt.ToString() + labelliest;
            else
                LABLE_NumberOfFailed.Content = labelContInt.ToString() + labelliest;
        }

    }
}
