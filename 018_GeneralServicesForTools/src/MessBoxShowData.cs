using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GeneralServicesForTools
{
    /// <summary>
    /// The texts of the suite's message boxes: headers (codes 0-125) and body texts (codes
    /// 0-209), read from PcSuiteData\MessBoxShowData.xml in the program folder. A code with no
    /// text throws MessBoxShowData_NoMessageDataFound_Exception; a text entry whose code is not a
    /// number makes loading throw MessBoxShowData_InvalidDataInFile_Exception.
    /// </summary>
    public class MessBoxShowData
    {
        /// <summary>Codes of the message-box headers.</summary>
        public enum HeaderEnumCodes
        {
            ERROR = 3,
            FAILURE = 4,
            Question = 9,
            WARNING = 12,
            SomeChangesWhereDone = 20,
            CONSENT_CHECK = 34,
        }

        /// <summary>Codes of the message-box body texts.</summary>
        public enum DataEnumCodes
        {
            DoYouAcceptToLosData = 11,
            Error = 15,
            BeforeExitDataChanged = 11,
            UPLOAD_DATA_NOT_SAVED_CONFIRMATION = 11,
            BURN_FILE_NOT_FOUND = 180,
            BURN_FILE_INVALID_POINT = 181,
            TEST_RUN_FAILED = 182,
            TEST_RUN_FAILED_ON = 183,
            PLEASE_CONTACT_SERVICE = 184,
            INITIALIZE_TESTS_FAILED = 185,
            CONFIRM_STOP_TEST = 186,
            PATH_NOT_FOUND = 187,
            END_AUTOMATIC_TEST_FAILED = 188,
            CRITICAL_TEST = 189,
            TEST_FAILED_AND_STOP_TESTS = 190,
            DATA_RECORDING_NO_VEL_VECTOR = 191,
            DATA_RECORDING_MAX_FREQ_IS_ZERO = 192,
            DATA_RECORDING_EXCEPTION = 193,
        }

        private static MessBoxShowData m_Instance;

        public static MessBoxShowData Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new MessBoxShowData(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PcSuiteData", "MessBoxShowData.xml"));
                }
                return m_Instance;
            }
        }

        private readonly Dictionary<int, string> m_Headers;
        private readonly Dictionary<int, string> m_Data;

        public MessBoxShowData(string textsFilePath)
        {
            CynevexXmlHandler xmlHandler = new CynevexXmlHandler(textsFilePath);
            m_Headers = ReadTexts(xmlHandler, "MessBoxShowData/Headers/Text");
            m_Data = ReadTexts(xmlHandler, "MessBoxShowData/Data/Text");
        }

        internal static Dictionary<int, string> ReadTexts(CynevexXmlHandler xmlHandler, string xmlPath)
        {
            Dictionary<int, string> texts = new Dictionary<int, string>();
            foreach (XmlNode node in xmlHandler.GetXmlNodeByName(xmlPath))
            {
                int code;
                XmlAttribute codeAttribute = node.Attributes["Code"];
                if (codeAttribute == null || !Int32.TryParse(codeAttribute.Value, out code))
                {
                    throw new MessBoxShowData_InvalidDataInFile_Exception();
                }
                texts[code] = node.InnerText.Replace("\\n", "\n");
            }
            return texts;
        }

        public string GetHeaderDescriptionByCode(int code)
        {
            string text;
            if (!m_Headers.TryGetValue(code, out text))
            {
                throw new MessBoxShowData_NoMessageDataFound_Exception();
            }
            return text;
        }

        public string GetDataDescriptionByCode(int code)
        {
            string text;
            if (!m_Data.TryGetValue(code, out text))
            {
                throw new MessBoxShowData_NoMessageDataFound_Exception();
            }
            return text;
        }
    }

    #region ExceptionsClasses

    /// <summary>
    /// Exception types with no message, told apart only by their type.
    /// </summary>
    public class MessBoxShowData_NoMessageDataFound_Exception : Exception
    {
        public MessBoxShowData_NoMessageDataFound_Exception()
            : base()
        {
        }
    }

    public class MessBoxShowData_InvalidDataInFile_Exception : Exception
    {
        public MessBoxShowData_InvalidDataInFile_Exception()
            : base()
        {
        }
    }

    public class MessBoxShowData_NoCommunication_Exception : Exception
    {
        public MessBoxShowData_NoCommunication_Exception()
            : base()
        {
        }
    }

    #endregion
}
