/*
 * Exception and event types for the automated test handling: one marks a time-out, one a failed
 * test with its message, and the end-of-test event arguments carry the pass mark, a description
 * and the measured values.
 */
using System;

using Communication;
using GeneralServicesForTools;

namespace TesterUnit
{
    public class AutomatedTestHandling_TimeOutException : Exception
    {
    }

    public class AutomatedTestHandling_TestFailed : Exception
    {
        public AutomatedTestHandling_TestFailed(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Result carried at the end of a test; the two lists correspond by index.
    /// </summary>
    public delegate void EndOfTestEvent(object sender, EndOfTestEventArgs e);

    public class EndOfTestEventArgs : EventArgs
    {
        public bool IsPassed { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// TestsMeasuredValues and IsTestsMeasuredValuesValid correspond by index. The constructor
        /// stores the references it is given, so the receiver sees the caller's own lists.
        /// </summary>
        public System.Collections.Generic.List<string> TestsMeasuredValues { get; set; }
        public System.Collections.Generic.List<bool> IsTestsMeasuredValuesValid { get; set; }

        public EndOfTestEventArgs(bool isPassed, string description, System.Collections.Generic.List<string> testsMeasuredValues, System.Collections.Generic.List<bool> isTestsMeasuredValuesValid)
        {
            IsPassed = isPassed;
            Description = description;
            TestsMeasuredValues = testsMeasuredValues;
            IsTestsMeasuredValuesValid = isTestsMeasuredValuesValid;
        }
    };
}
