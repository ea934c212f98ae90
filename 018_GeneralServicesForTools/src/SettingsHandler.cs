using System;
using System.Globalization;
using System.IO;

namespace GeneralServicesForTools
{
    /// <summary>
    /// The suite's user settings: one element per key under the Settings root of
    /// PcSuiteData\Settings.xml in the program folder. A key that is not in the file throws
    /// CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception on read; a write adds it. Changes
    /// reach the file on Save.
    /// </summary>
    public class SettingsHandler
    {
        private const string RootNode = "Settings/";

        private static SettingsHandler m_Instance;

        public static SettingsHandler Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new SettingsHandler(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PcSuiteData", "Settings.xml"));
                }
                return m_Instance;
            }
        }

        private readonly CynevexXmlHandler m_XmlHandler;

        public SettingsHandler(string settingsFilePath)
        {
            m_XmlHandler = new CynevexXmlHandler(settingsFilePath);
        }

        public string GetSettingsData(string key)
        {
            return m_XmlHandler.ReadTextNode(RootNode + key);
        }

        public void SetSettingsData(string key, string value)
        {
            m_XmlHandler.WriteNodeText(RootNode + key, value, true);
        }

        /// <summary>
        /// In the current culture, as the pages write rates (double.ToString()).
        /// </summary>
        public double GetDoubleSettingsData(string key)
        {
            return Convert.ToDouble(GetSettingsData(key), CultureInfo.CurrentCulture);
        }

        public int GetInt32SettingsData(string key)
        {
            return Convert.ToInt32(GetSettingsData(key), CultureInfo.InvariantCulture);
        }

        public long GetInt64SettingsData(string key)
        {
            return Convert.ToInt64(GetSettingsData(key), CultureInfo.InvariantCulture);
        }

        public void Save()
        {
            m_XmlHandler.SaveXml();
        }
    }
}
