/*
 * Serves message-box headers and body texts by integer code from two tables loaded once through
 * CynevexXmlHandler. Instance creates one shared object on first use, after which every lookup is
 * a dictionary read and the file is not read again. The enums name the codes, and several names
 * share one value, so any of them finds the same text.
 */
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
            /// <summary>
            /// Aliases share a value: ERROR, Err_ErrorTop, EUiMessBoxCodes_Error and
            /// MSG_ErrorOccurred_HeaderDescriptionCode are all 3 and fetch the same header.
            /// </summary>
            Information = 2,
            EUiMessBoxCodes_Information = 2,
            ERROR = 3,
            Err_ErrorTop = 3,
            EUiMessBoxCodes_Error = 3,
            MSG_ErrorOccurred_HeaderDescriptionCode = 3,
            FAILURE = 6,
            Question = 7,
            WARNING = 12,
            SomeChangesWhereDone = 22,
            Change = 22,
            mbCheckChanges = 22,
            CONSENT_CHECK = 23,
            TestIdeHeader = 28,
        }

        /// <summary>Codes of the message-box body texts.</summary>
        public enum DataEnumCodes
        {
            /// <summary>
            /// These codes index the body-text table, which is separate from the headers, so Error
            /// = 2 here and Information = 2 above name different texts.
            /// </summary>
            Error = 2,
            QUESTION_SAVE_CHANGES = 3,
            FOR_CONFIRM_CLICK_OK = 4,
            TestIde_AllTestsPassed = 5,
            DataRecording_DownloadingInProgressQuestion = 6,
            DataRecording_ErrorOnWriteToFile = 7,
            DataRecording_ProcessInProgressButQuestion = 8,
            GraphicViewerControl_WrongTemplateFile = 9,
            Err_NoFilesFound = 10,
            DoYouAcceptToLosData = 11,
            BeforeExitDataChanged = 11,
            Quit_without_saving = 11,
            unSaved = 11,
            EUiMessBoxCodes_Confirmation_LeavePageWithoutSaving = 11,
            EUiMessBoxCodes_Confirmation_LoadPtpPerformanceTestList = 13,
            UPLOAD_DATA_NOT_SAVED_CONFIRMATION = 19,
            EUiMessBoxCodes_EmptyTestFullName = 20,
            EUiMessBoxCodes_LoadPtpPerformanceTestDuplicateName = 21,
            EUiMessBoxCodes_NoPtpPerformanceTestList = 22,
            EUiMessBoxCodes_UpdatePtpPerformanceTestName = 24,
            MSG_ControllerIsNotConnected_DataDescriptionCode = 25,
            MSG_DoYouWantToContinue_DataDescriptionCode = 26,
            MSG_ProjectFileIsNotFound_DataDescriptionCode = 34,
            MSG_ProjectIsNotCompiled_DataDescriptionCode = 36,
            MSG_FileNotFound_DataDescriptionCode = 37,
            MSG_EndOfSendingFile_DataDescriptionCode = 38,
            Err_MasterSlaveFirstVal = 113,
            BURN_FILE_NOT_FOUND = 166,
            BURN_FILE_INVALID_POINT = 167,
            TEST_RUN_FAILED = 168,
            TEST_RUN_FAILED_ON = 169,
            PLEASE_CONTACT_SERVICE = 170,
            INITIALIZE_TESTS_FAILED = 171,
            CONFIRM_STOP_TEST = 172,
            PATH_NOT_FOUND = 173,
            END_AUTOMATIC_TEST_FAILED = 174,
            CRITICAL_TEST = 181,
            TEST_FAILED_AND_STOP_TESTS = 182,
            DATA_RECORDING_NO_VEL_VECTOR = 191,
            DATA_RECORDING_MAX_FREQ_IS_ZERO = 192,
            DATA_RECORDING_EXCEPTION = 193,
        }

        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        private static MessBoxShowData m_Instance;

        /// <summary>
        /// If loading throws, m_Instance stays null and the next access tries the file again.
        /// </summary>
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

        /// <summary>
        /// Headers are read before body texts from one handler, so a bad header entry throws before
        /// the body texts are read.
        /// </summary>
        public MessBoxShowData(string textsFilePath)
        {
            CynevexXmlHandler xmlHandler = new CynevexXmlHandler(textsFilePath);
            m_Headers = ReadTexts(xmlHandler, "MessBoxShowData/Headers/Text");
            m_Data = ReadTexts(xmlHandler, "MessBoxShowData/Data/Text");
        }

        /// <summary>
        /// Each node needs a Code attribute that parses as an int; TryParse allows surrounding
        /// spaces and a sign, so " 12" is code 12. A repeated code keeps its last text. Each
        /// two-character backslash-n sequence becomes a real line break, so Line1\nLine2 shows as
        /// two lines.
        /// </summary>
        internal static Dictionary<int, string> ReadTexts(CynevexXmlHandler xmlHandler, string xmlPath)
        {
            Dictionary<int, string> texts = new Dictionary<int, string>();
            foreach (XmlNode node in xmlHandler.GetXmlNodeByName(xmlPath))
            {
                int code;
                XmlAttribute codeAttribute = node.Attributes["Code"];
                // A missing attribute and unparseable text fail the same way, aborting the whole
                // load.
                if (codeAttribute == null || !Int32.TryParse(codeAttribute.Value, out code))
                {
                    throw new MessBoxShowData_InvalidDataInFile_Exception();
                }
                texts[code] = node.InnerText.Replace("\\n", "\n");
            }
            return texts;
        }

        /// <summary>
        /// There is no fallback text: a code missing from the headers table throws, so
        /// (int)HeaderEnumCodes.WARNING needs an entry with Code 12.
        /// </summary>
        public string GetHeaderDescriptionByCode(int code)
        {
            string text;
            if (!m_Headers.TryGetValue(code, out text))
            {
                throw new MessBoxShowData_NoMessageDataFound_Exception();
            }
            return text;
        }

        /// <summary>
        /// Same lookup on the body-text table.
        /// </summary>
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
    /// Thrown by both lookups for an unknown code.
    /// </summary>
    public class MessBoxShowData_NoMessageDataFound_Exception : Exception
    {
        public MessBoxShowData_NoMessageDataFound_Exception()
            : base()
        {
        }
    }

    /// <summary>
    /// Thrown while loading; through Instance it surfaces from the property getter.
    /// </summary>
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
