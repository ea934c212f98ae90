/*
 * Carries a start and end index into general data together with the list of uploaded table values,
 * all set once by the constructor.
 */
using System.Collections.Generic;

namespace FeedbackLib
{
    public class EventTableUploader_EventArgs
    {
        public int GenDataStartIndex;
        public int GenDataEndIndex;
        public List<string> UploadedTableValues;

        public EventTableUploader_EventArgs(int genDataStartIndex, int genDataEndIndex, List<string> uploadedTableValues)
        {
            this.GenDataStartIndex = genDataStartIndex;
            this.GenDataEndIndex = genDataEndIndex;
            this.UploadedTableValues = uploadedTableValues;
        }
    }
}
