/*
 * Saves the gain, phase and quality results of an identification sweep to a result file. Write
 * flattens the excitation and output lists into parallel lists and picks either a new timestamped
 * file or a path given for reuse. It writes one entry through WriteToAFRFile and raises
 * ARFFilEvent with the path used. With no output data nothing is written, and StopEvent is raised
 * instead.
 */
namespace IdentificationLib
{
    using GeneralServicesForTools;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.CompilerServices;

    public class WriteToIdentificationFile
    {
        private SimpleEvent m_ARFFilEvent;
        private SimpleEvent m_StopEvent;

        public event SimpleEvent ARFFilEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_ARFFilEvent = (SimpleEvent) Delegate.Combine(this.m_ARFFilEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_ARFFilEvent = (SimpleEvent) Delegate.Remove(this.m_ARFFilEvent, value);
            }
        }

        public event SimpleEvent StopEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_StopEvent = (SimpleEvent) Delegate.Combine(this.m_StopEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_StopEvent = (SimpleEvent) Delegate.Remove(this.m_StopEvent, value);
            }
        }

        /// <summary>
        /// All five lists stay null when the output list is null or empty; otherwise all are
        /// created. Entries pair by index up to the shorter list, so 5 outputs and 3 excitation
        /// items give 3 entries. The excitation list must be non-null whenever outputs exist.
        /// </summary>
        private void BuildDataLists(List<ExcitationTableData> masterExcitationTableDataList, List<IdentificationOutputData> masterIdentificationOutputDataList, out List<double> gain, out List<double> phase, out List<double> harmonicsQuality, out List<double> noiseQuality, out List<double> frequency)
        {
            gain = null;
            phase = null;
            frequency = null;
            harmonicsQuality = null;
            noiseQuality = null;
            if ((masterIdentificationOutputDataList != null) && (masterIdentificationOutputDataList.Count != 0))
            {
                gain = new List<double>();
                phase = new List<double>();
                frequency = new List<double>();
                harmonicsQuality = new List<double>();
                noiseQuality = new List<double>();
                for (int i = 0; (i < masterIdentificationOutputDataList.Count) && (i < masterExcitationTableDataList.Count); i++)
                {
                    IdentificationOutputData data = masterIdentificationOutputDataList[i];
                    gain.Add(data.Gain);
                    phase.Add(data.Phase);
                    harmonicsQuality.Add(data.HarmonicsQuality);
                    noiseQuality.Add(data.NoiseQuality);
                    frequency.Add(masterExcitationTableDataList[i].Frequency);
                }
            }
        }

        /// <summary>
        /// A new name uses the current local time to the second with the .afr extension, so two
        /// calls in the same second give the same path. The directory lookup runs even when
        /// reusing, so its fallback folders may be created then too.
        /// </summary>
        private string GetFilePath(bool isAppendToOldARFFile, string filePathForReUse)
        {
            string identificationFilesDirectory = this.GetIdentificationFilesDirectory();
            string path = "";
            if (!isAppendToOldARFFile)
            {
                DateTime now = DateTime.Now;
                path = Path.Combine(identificationFilesDirectory, "IdentificationData_" + now.ToString("MM_dd_yyyy_HH_mm_ss") + ".afr");
                return path;
            }
            return filePathForReUse;
        }

        private string GetIdentificationFilesDirectory()
        {
            string settingsData = "";
            try
            {
                // If the settings lookup throws, a two-level folder under the user's personal
                // documents folder is used, and each level is created if missing. A successful
                // lookup is returned without checking that the folder exists.
                settingsData = SettingsHandler.Instance.GetSettingsData("IdentificationOutput_FileDirectory");
            }
            catch
            {
                settingsData = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                settingsData = Path.Combine(settingsData, "DalvaTro");
                if (!Directory.Exists(settingsData))
                {
                    Directory.CreateDirectory(settingsData);
                }
                settingsData = Path.Combine(settingsData, "IdentificationOutput");
                if (!Directory.Exists(settingsData))
                {
                    Directory.CreateDirectory(settingsData);
                }
            }
            return settingsData;
        }

        public void Write(List<ExcitationTableData> masterExcitationTableDataList, List<IdentificationOutputData> masterIdentificationOutputDataList, bool isAppendToOldARFFile, string filePathForReUse, int fileReUsesCounter)
        {
            List<double> noiseQuality;
            List<double> harmonicsQuality;
            List<double> gain;
            List<double> phase;
            List<double> frequency;
            this.BuildDataLists(masterExcitationTableDataList, masterIdentificationOutputDataList, out gain, out phase, out harmonicsQuality, out noiseQuality, out frequency);
            // BuildDataLists sets all lists or none, so this tests only for a null or empty output
            // list.
            if ((gain == null) && (phase == null) && (frequency == null))
            {
                if (this.m_StopEvent != null)
                {
                    this.m_StopEvent(this, new SimpleEvent_EventArgs());
                }
            }
            else
            {
                // Appending needs both the request and a non-empty path. An append request with a
                // null or empty path falls back to a new file.
                bool flag = isAppendToOldARFFile && ((filePathForReUse != null) && (filePathForReUse != ""));
                string filePath = this.GetFilePath(flag, filePathForReUse);
                WriteToAFRFile file = new WriteToAFRFile();
                // This condition equals !flag, since flag already implies the append request. A
                // new file is initialised before its first line; a reused one is not.
                if (!isAppendToOldARFFile || !flag)
                {
                    file.InitiatAfrFile(filePath);
                }
                file.AddLine(filePath, gain, phase, harmonicsQuality, noiseQuality, frequency, fileReUsesCounter);
                if (this.m_ARFFilEvent != null)
                {
                    // The path reported here is the value a later append call needs as
                    // filePathForReUse.
                    this.m_ARFFilEvent(this, new SimpleEvent_EventArgs(filePath));
                }
            }
        }
    }
}
