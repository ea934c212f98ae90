/*
 * Translates controller error codes into names and user text, and pulls the code out of reply
 * strings. The one instance is created on first access to Instance; its constructor copies the
 * static table into a code map and a name map. Lookups then differ in how they fail: an unknown
 * name throws KeyNotFoundException, an unknown code throws FormatException, and a reply with no
 * readable number gives -1.
 */
using System;
using System.Collections.Generic;

namespace GeneralServices
{
    /// <summary>
    /// The controller's error table: each error code with its name and the text shown to the
    /// user. A controller error reply reads "ERR n>"; the suite's own errors read
    /// "PC Suite: ERR n".
    /// </summary>
    public class ControllerErrorInterpreter
    {
        /// <summary>
        /// Created on the first read of Instance and returned on every later read.
        /// </summary>
        private static ControllerErrorInterpreter m_Instance;

        public static ControllerErrorInterpreter Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new ControllerErrorInterpreter();
                }
                return m_Instance;
            }
        }

        private class ErrorData
        {
            public int Code;
            public string Name;
            public string Description;

            public ErrorData(int code, string name, string description)
            {
                Code = code;
                Name = name;
                Description = description;
            }
        }

        /// <summary>
        /// Holds codes 0 to 27 and 115. A repeated code or name would make Dictionary.Add throw in
        /// the constructor, so the first access to Instance would fail.
        /// </summary>
        private static readonly ErrorData[] ErrorsTable =
        {
            new ErrorData(0, "NO_ERROR", "No error"),
            new ErrorData(1, "MESSAGE_TOO_LONG", "The message is too long"),
            new ErrorData(2, "ILLEGAL_AXIS", "The axis letter is not valid for this controller"),
            new ErrorData(3, "MNEMONIC_TOO_LONG", "The command name is too long"),
            new ErrorData(4, "NON_LEGIT_CHAR", "The command name holds a character that is not allowed"),
            new ErrorData(5, "CLOSING_BRACKET_EXPECTED", "A closing bracket ']' is missing after the index"),
            new ErrorData(6, "INDEX_INVALID", "The index is not valid"),
            new ErrorData(7, "INDEX_VALUE_OUT_OF_RANGE", "The index is out of range"),
            new ErrorData(8, "ASSIGNED_VALUE_INVALID", "The assigned value is not valid"),
            new ErrorData(9, "INVALID_CHARACTER_AFTER_CLOSING_BRACKET", "A character that is not allowed follows the closing bracket"),
            new ErrorData(10, "ASSIGNED_VALUE_OUT_OF_32BIT", "The assigned value does not fit in 32 bits"),
            new ErrorData(11, "MNEMONIC_TOO_SHORT", "The command name is missing or too short"),
            new ErrorData(12, "VALUE_OUT_OF_RANGE", "The value is out of the parameter's range"),
            new ErrorData(13, "UNKNOWN_MNEMONIC", "Unknown command"),
            new ErrorData(14, "NOT_IMPLEMENTED", "The command is not implemented in this controller"),
            new ErrorData(15, "READ_ONLY", "The parameter is read only"),
            new ErrorData(16, "NOT_ALLOWED_IN_MOTION", "The command is not allowed while the motor moves"),
            new ErrorData(17, "NOT_ALLOWED_MOTOR_ON", "The command is not allowed while the motor is on"),
            new ErrorData(18, "MOTOR_IS_OFF", "The command needs the motor to be on"),
            new ErrorData(19, "COMMAND_NOT_ARRAY", "The command takes no index"),
            new ErrorData(20, "ARRAY_INDEX_MISSING", "The command needs an index"),
            new ErrorData(21, "ASSIGNMENT_NOT_ALLOWED", "The command takes no value"),
            new ErrorData(22, "FLASH_WRITE_FAILED", "Saving to the flash failed"),
            new ErrorData(23, "RECORDING_ACTIVE", "Data recording is active"),
            new ErrorData(24, "FEATURE_NOT_SUPPORTED", "The feature is not supported by this controller"),
            new ErrorData(25, "AXIS_NOT_PRESENT", "The axis is not present in this controller"),
            new ErrorData(26, "MOTOR_FAULT", "The motor is in fault; clear the fault first"),
            new ErrorData(27, "USER_PROGRAM_RUNNING", "Not allowed while the user program runs"),
            new ErrorData(115, "WRONG_PASSWORD", "Wrong password"),
        };

        /// <summary>
        /// Filled once in the constructor and never changed afterwards.
        /// </summary>
        private readonly Dictionary<int, ErrorData> m_CodeToError = new Dictionary<int, ErrorData>();
        private readonly Dictionary<string, ErrorData> m_NameToError = new Dictionary<string, ErrorData>();

        private ControllerErrorInterpreter()
        {
            foreach (ErrorData error in ErrorsTable)
            {
                m_CodeToError.Add(error.Code, error);
                m_NameToError.Add(error.Name, error);
            }
        }

        /// <summary>
        /// The code of a named error; an unknown name throws KeyNotFoundException.
        /// </summary>
        public int GetErrorCodeByName(string errorName)
        {
            // The match is exact and case-sensitive: "unknown_mnemonic" is not found, but
            // "UNKNOWN_MNEMONIC" gives 13.
            return m_NameToError[errorName].Code;
        }

        /// <summary>
        /// The text of an error code; a code that is not in the table throws FormatException,
        /// and the callers then show the controller's reply as it came.
        /// </summary>
        public string GetErrorDescriptionByCode(int errorCode)
        {
            ErrorData error;
            if (!m_CodeToError.TryGetValue(errorCode, out error))
            {
                throw new FormatException("Unknown controller error code " + errorCode);
            }
            return error.Description;
        }

        /// <summary>
        /// The number after "ERR" in a reply such as "ERR 13>" or "PC Suite: ERR 13"; -1 when the
        /// reply holds no error number.
        /// </summary>
        public int GetErrorCodeFromErrorString(string errorString)
        {
            // A null reply gives -1. Only the first "ERR" in the string is used.
            int index = errorString == null ? -1 : errorString.IndexOf("ERR");
            if (index < 0)
            {
                return -1;
            }
            string digits = "";
            // Skips the spaces after "ERR" and collects digits until the first non-digit. "ERR
            // 13>" gives "13", then 13.
            foreach (char c in errorString.Substring(index + 3).TrimStart())
            {
                if (!char.IsDigit(c))
                    break;
                digits += c;
            }
            int code;
            // No digits, as in "ERR>", or a digit run too long for an int makes TryParse fail and
            // return -1. A minus sign is not a digit, so negative codes are not read.
            return Int32.TryParse(digits, out code) ? code : -1;
        }
    }
}
