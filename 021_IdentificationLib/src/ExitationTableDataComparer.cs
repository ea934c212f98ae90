using System;
using System.Collections.Generic;

namespace IdentificationLib
{
    /// <summary>
    /// This class is used for sorting the excitation table in various cases
    /// </summary>
    public class ExitationTableDataComparer : IComparer<ExcitationTableData>
    {
        /// <summary>
        /// This function compares the frequencies of two ExcitationTableData
        /// </summary>
        public int Compare(ExcitationTableData x, ExcitationTableData y)
        {
            // Orders rows by ascending frequency. Null items are not handled.
            int result = x.Frequency.CompareTo(y.Frequency);
            return result;

        }
    }
}
