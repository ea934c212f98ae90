/*
 * Writes a plain-text debug trace of identification cycles to a file opened when the logger is
 * created. Log dumps the excitation frequencies and measured outputs for a cycle, LostTimeDiff
 * records a delay in milliseconds, and LogOnError dumps one frequency with its output. All three
 * share one StreamWriter, so Close must be the last call, because writes after it throw. The
 * constructor and Log show an error dialog and rethrow when file I/O fails.
 */
namespace IdentificationLib
{
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.IO;
    using Charter;
    using DataRecordingLibrary;
    using ZedGraph;

    /// <summary>
    /// Helps to write to log file after text in debug is finished
    /// </summary>
    public class LogIdentificationForDebug
    {
        #region Private members

        /// <summary>
        /// Shared by every logging method; it is buffered, so text may stay in memory until the
        /// buffer fills or Close flushes it.
        /// </summary>
        StreamWriter mFileWriter;

        #endregion

        #region Public members

        /// <summary>
        /// C-tor
        /// </summary>
        public LogIdentificationForDebug()
        {
            try
            {
                // The relative path resolves against the process working directory, and an
                // existing file of that name is overwritten, so each run starts a fresh log.
                mFileWriter = new StreamWriter("LogIdentification.txt");
            }
            catch (System.Exception ex)
            {
                SelneNia.ModalDialogHandler.Instance.ShowModalWindow(GeneralServicesForTools.MessBoxShowData.Instance.GetHeaderDescriptionByCode(16), GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(133) + "\r\n" + ex.Message + "\r\n" + GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(23), SelneNia.EDialogTheme.ERROR);

                // The exception is rethrown after the dialog, so the constructor fails and no
                // logger exists without an open writer.
                throw;
            }
        }

        /// <summary>
        /// Closing doc when main window is closing
        /// </summary>
        public void Close()
        {
            // Closing flushes the buffered text and releases the file; after this, any logging
            // call throws ObjectDisposedException.
            mFileWriter.Close();
        }

        /// <summary>
        /// Logging all data after a cycle, this will output all frequencies and output data
        /// If output data doesn't exist for certain frequency we have a null there
        /// </summary>
        /// <param name="cycleNumber"></param>
        /// <param name="masterExcitationTableDataList"></param>
        /// <param name="cycleExcitationTableDataList"></param>
        /// <param name="masterIdentificationOutputDataList"></param>
        /// <param name="cycleIdentificationOutputDataList"></param>
        public void Log(int cycleNumber, List<ExcitationTableData> masterExcitationTableDataList, List<ExcitationTableData> cycleExcitationTableDataList, List<IdentificationOutputData> masterIdentificationOutputDataList, List<IdentificationOutputData> cycleIdentificationOutputDataList)
        {
            if (mFileWriter == null) return;

            try
            {
                mFileWriter.WriteLine("===================================================================");
                mFileWriter.WriteLine("Cycle number " + cycleNumber);

                mFileWriter.WriteLine("");
                mFileWriter.WriteLine("Master frequencies list:");
                // The master excitation list must not be null, because iterating a null list
                // throws and ends up in the catch block below.
                foreach (ExcitationTableData excitationTableData in masterExcitationTableDataList)
                {
                    mFileWriter.WriteLine("\t" + excitationTableData.Frequency + "\t" + excitationTableData.Amplitude);
                }

                // When there is no output at all, the entry ends here, without the cycle
                // frequencies section or the closing separator.
                if (masterIdentificationOutputDataList == null && cycleIdentificationOutputDataList == null)
                {
                    mFileWriter.WriteLine("No output data");
                    return;
                }

                mFileWriter.WriteLine("");
                // Example: if master is null and cycle holds three results, those results are
                // printed once under the master heading with five columns. If both lists are
                // non-null, the cycle list first gets its own three-column section of gain, phase
                // and position amplitude.
                if (masterIdentificationOutputDataList == null)
                {
                    masterIdentificationOutputDataList = cycleIdentificationOutputDataList;
                }
                else if (cycleIdentificationOutputDataList != null)
                {
                    mFileWriter.WriteLine("");
                    mFileWriter.WriteLine("Cycle identification output list:");
                    foreach (IdentificationOutputData identificationOutputData in cycleIdentificationOutputDataList)
                    {
                        mFileWriter.WriteLine("\t" + identificationOutputData.Gain + "\t" + identificationOutputData.Phase + "\t" + identificationOutputData.PositionAmplitude);
                    }
                }

                mFileWriter.WriteLine("Master identification output list:");
                foreach (IdentificationOutputData identificationOutputData in masterIdentificationOutputDataList)
                {
                    // Master entries may be null for frequencies with no result; five None cells
                    // keep the columns aligned with the filled rows.
                    if (identificationOutputData == null)
                    {
                        mFileWriter.WriteLine("\tNone\tNone\tNone\tNone\tNone");
                    }
                    else
                    {
                        mFileWriter.WriteLine("\t" + identificationOutputData.Gain + "\t" + identificationOutputData.Phase + "\t" + identificationOutputData.PositionAmplitude + "\t" + identificationOutputData.HarmonicsQuality + "\t" + identificationOutputData.NoiseQuality);
                    }
                }

                mFileWriter.WriteLine("");
                // Lists are compared by reference: cycle frequencies are printed only for a
                // non-empty list that is a different object from the master list, so passing one
                // list for both logs it once.
                if (cycleExcitationTableDataList != null && cycleExcitationTableDataList.Count > 0 && masterExcitationTableDataList != cycleExcitationTableDataList)
                {
                    mFileWriter.WriteLine("");
                    mFileWriter.WriteLine("Cycle frequencies list:");
                    foreach (ExcitationTableData excitationTableData in cycleExcitationTableDataList)
                    {
                        mFileWriter.WriteLine("\t" + excitationTableData.Frequency + "\t" + excitationTableData.Amplitude);
                    }
                }

                mFileWriter.WriteLine("===================================================================");

                mFileWriter.WriteLine("");
                mFileWriter.WriteLine("");
            }
            catch (System.Exception ex)
            {
                SelneNia.ModalDialogHandler.Instance.ShowModalWindow(GeneralServicesForTools.MessBoxShowData.Instance.GetHeaderDescriptionByCode(16), GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(132) + "\r\n" + ex.Message + "\r\n" + GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(23), SelneNia.EDialogTheme.ERROR);

                // The exception is rethrown after the dialog, so the caller still sees the
                // failure.
                throw;
            }
        }
        /// <summary>
        /// Logging only the time difference between the time when the frequency index is set and the time when 
        /// the data is recieved back
        /// </summary>
        /// <param name="diff"></param>
        public void LostTimeDiff(System.TimeSpan diff)
        {
            // TotalMilliseconds keeps the fraction, so a 1.5 second span is written as "Time:
            // 1500ms". Unlike Log, no dialog is shown on write errors, and exceptions go straight
            // to the caller.
            string TimeDiff = "Time: " + diff.TotalMilliseconds.ToString() + "ms";
            mFileWriter.WriteLine(TimeDiff);
        }



        /// <summary>
        /// The excitationTableData argument must not be null, because its fields are read before
        /// any check.
        /// </summary>
        public void LogOnError(int frequencyIndex, ExcitationTableData excitationTableData, IdentificationOutputData identificationOutputData)
        {
            mFileWriter.WriteLine("");
            mFileWriter.WriteLine("");
            mFileWriter.WriteLine("Frequency index:");
            mFileWriter.WriteLine(frequencyIndex.ToString());
            mFileWriter.WriteLine("");
            mFileWriter.WriteLine("Frequency:");
            mFileWriter.WriteLine("\t" + excitationTableData.Frequency + "\t" + excitationTableData.Amplitude);
            mFileWriter.WriteLine("");

            // When the result is missing, the entry ends after the frequency row.
            if (identificationOutputData == null)
            {
                mFileWriter.WriteLine("No output data");
                return;
            }

            // The output row uses the same five-column layout as the master list in Log, so both
            // read alike.
            mFileWriter.WriteLine("Output:");
            if (identificationOutputData != null)
            {
                mFileWriter.WriteLine("\t" + identificationOutputData.Gain + "\t" + identificationOutputData.Phase + "\t" + identificationOutputData.PositionAmplitude + "\t" + identificationOutputData.HarmonicsQuality + "\t" + identificationOutputData.NoiseQuality);
            }
            else
            {
                mFileWriter.WriteLine("No output received for this frequency yet");
            }
        }

        #endregion

    }
}
