/*
 * Event arguments that carry a list of excitation table rows and a graph file path; the
 * parameterless constructor leaves the list null and the path at its default of null.
 */
using System;
using System.Collections.Generic;

namespace IdentificationLib
{
    public class IdentificationConclusion_EventArgs : EventArgs
    {
        public List<ExcitationTableData> ExcitationTableDataList;
        public string GraphFile;
        public IdentificationConclusion_EventArgs()
        {
            ExcitationTableDataList = null;
        }
        public IdentificationConclusion_EventArgs(List<ExcitationTableData> excitationTableDataList, string graphFile)
        {
            ExcitationTableDataList = excitationTableDataList;
            GraphFile = graphFile;
        }
    }
}
