/*
 * Merges one cycle's excitation rows, with their paired identification outputs, into master lists
 * kept sorted by ExitationTableDataComparer. Each cycle row is placed by binary search. Rows the
 * comparer already finds in the master are skipped, and each new row is inserted together with the
 * output at the same cycle index, so both master lists grow at the same position. Any failure
 * shows an error dialog and is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GeneralServicesForTools;
using SelneNia;
using Communications;
namespace IdentificationLib
{
    public class InsertAdditionalDataToOriginal
    {
        public void InsertExcitationTableData(List<ExcitationTableData> cycleExcitationTableDataList,
                                              List<IdentificationOutputData> cycleIdentificationOutputDataList,
                                              ref List<ExcitationTableData> masterExcitationTableDataList,
                                              ref List<IdentificationOutputData> masterIdentificationOutputDataList)
        {
            try
            {
                ExitationTableDataComparer comparer = new ExitationTableDataComparer();
                for (int i = 0; i < cycleExcitationTableDataList.Count; i++)
                {
                    ExcitationTableData exTableSample = cycleExcitationTableDataList[i];
                    // Needs the master list already sorted by this comparer; BinarySearch returns
                    // a match index, or the bitwise complement of the insertion point when there
                    // is no match.
                    int insertIndex = masterExcitationTableDataList.BinarySearch(exTableSample, comparer);
                    IdentificationOutputData idetificationOutputSample = null;
                    // Cycle rows past the end of the output list have no output and are not
                    // inserted, so both master lists stay index-aligned.
                    if (i < cycleIdentificationOutputDataList.Count)
                    {
                        idetificationOutputSample = cycleIdentificationOutputDataList[i];
                    }
                    if (insertIndex < 0 && idetificationOutputSample != null)
                    {
                        // Example: if the comparer orders the master as 10, 20, 30, a new 25
                        // returns -3, and ~(-3) = 2 places it before 30.
                        masterExcitationTableDataList.Insert(~insertIndex, exTableSample);
                        masterIdentificationOutputDataList.Insert(~insertIndex, idetificationOutputSample);
                    }
                }
            }
            catch (Exception ex)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16),
                               MessBoxShowData.Instance.GetDataDescriptionByCode(131) + "\r\n" +
                               ex.Message + "\r\n" +
                               MessBoxShowData.Instance.GetDataDescriptionByCode(23),
                               EDialogTheme.ERROR, "", "", false);
                // Rethrows after the dialog so the caller still sees the failure.
                throw;
            }
        }
    }
}
