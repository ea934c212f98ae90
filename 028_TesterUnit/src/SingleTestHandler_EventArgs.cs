/*
 * Holds the result of a finished test: the test's data, its report result type and a free-text
 * description. All three are fixed at construction and exposed through read-only properties.
 */
using System;

namespace TesterUnit
{
    public class SingleTestHandler_EventArgs : EventArgs
    {
        private TestData m_TestData;
        private TestsDocxReportHandler.TestResultTypes m_TestResult;
        private string m_Description;

        /// <summary>
        /// Stores the arguments as given, with no null checks.
        /// </summary>
        public SingleTestHandler_EventArgs(TestData testData, TestsDocxReportHandler.TestResultTypes testResult, string description)
        {
            m_TestData = testData;
            m_TestResult = testResult;
            m_Description = description;
        }

        #region public TestData TestData

        public TestData TestData
        {
            get { return m_TestData; }
        }

        #endregion

        #region public TestsDocxReportHandler.TestResultTypes TestResult

        public TestsDocxReportHandler.TestResultTypes TestResult
        {
            get { return m_TestResult; }
        }

        #endregion

        #region public string Description

        public string Description
        {
            get { return m_Description; }
        }

        #endregion

    }
}
