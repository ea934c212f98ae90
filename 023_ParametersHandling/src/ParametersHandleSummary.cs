/*
 * Counts of one parameters run (upload or download), filled by the page and by
 * ParametersHandlingServices.HandleError, and turned into the text EndHandling shows.
 */
namespace ParametersHandling
{
    public class ParametersHandleSummary
    {
        public int NumberOfParameters;
        public int NumberOfSuccess;
        public int NumberOfErrors;

        /// <summary>
        /// Text for the end-of-run dialog, e.g. "5 of 7 parameters uploaded\r\n2 errors\r\n".
        /// Returns "Err" for an upload (parUpload) that did not get a single value back although
        /// it had parameters to read: the link failed, and EndHandling reports it as such.
        /// </summary>
        public string GetSummaryDescription(string handlingType, bool isCancelled, bool parUpload)
        {
            if (parUpload && !isCancelled && NumberOfParameters > 0 && NumberOfSuccess == 0)
                return "Err";

            string description = NumberOfSuccess.ToString() + " of " + NumberOfParameters.ToString() + " parameters " + handlingType + "\r\n";
            description += NumberOfErrors.ToString() + " errors\r\n";
            if (isCancelled)
                description += "The operation was cancelled\r\n";
            return description;
        }
    }
}
