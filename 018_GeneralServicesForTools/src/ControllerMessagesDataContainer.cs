/*
 * Shares the loaded controller command tables across the process through one instance, created on
 * the first read of Instance. The public collections are replaced as a whole by
 * ControllerMessagesDataHandler.InitCommandsList, so references held from before a reload keep the
 * old tables.
 */
using System.Collections.Generic;

namespace GeneralServicesForTools
{
    /// <summary>
    /// The loaded controller command table, filled by ControllerMessagesDataHandler.InitCommandsList.
    /// </summary>
    public class ControllerMessagesDataContainer
    {
        private static ControllerMessagesDataContainer m_Instance;

        public static ControllerMessagesDataContainer Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new ControllerMessagesDataContainer();
                }
                return m_Instance;
            }
        }

        public Dictionary<string, ControllerMessagesData> MnemonicToData = new Dictionary<string, ControllerMessagesData>();
        public Dictionary<int, ControllerMessagesData> CanCodeToData = new Dictionary<int, ControllerMessagesData>();
        public List<string> AllMessagesMnemonic = new List<string>();
        public List<ControllerMessagesData> ControllerMessagesList = new List<ControllerMessagesData>();
        public List<MessageCategory> CategoriesList = new List<MessageCategory>();

        public ControllerMessagesData GetDataFromMnemonic(string mnemonic)
        {
            ControllerMessagesData data;
            // The query is upper-cased, so lookups ignore case for the upper-cased keys. "" finds
            // the code-0 placeholder, the mixed-case "All" key cannot be reached here, an unknown
            // mnemonic gives null, and a null mnemonic throws.
            return MnemonicToData.TryGetValue(mnemonic.ToUpper(), out data) ? data : null;
        }
    }
}
