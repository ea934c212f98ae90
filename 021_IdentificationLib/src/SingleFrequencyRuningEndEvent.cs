using System;

namespace IdentificationLib
{
    /// <summary>
    /// Raised when the handling of one excitation frequency ends, with the (possibly changed)
    /// table item and its output; a null output means the frequency gave no result.
    /// </summary>
    public delegate void SingleFrequencyRuningEndEvent(object sender, SingleFrequencyRuningEndEvent_Args e);

    public class SingleFrequencyRuningEndEvent_Args : EventArgs
    {
        public ExcitationTableData CurrentExcitationTableItem;
        public IdentificationOutputData CurrentOutputData;

        public SingleFrequencyRuningEndEvent_Args(ExcitationTableData currentExcitationTableItem, IdentificationOutputData currentOutputData)
        {
            CurrentExcitationTableItem = currentExcitationTableItem;
            CurrentOutputData = currentOutputData;
        }
    }
}
