/*
 * Turns a textual controller command, such as "APOS[3]=100\r", into the bytes of one CAN frame.
 * ConvertString strips spaces, checks the text with CheckMessageValidity and throws with the
 * returned error code if it fails. It then splits the text in MessageToTokens into axis, mnemonic,
 * optional index and optional value. The mnemonic is mapped to a CAN code through
 * ControllerMessagesDataContainer, and BuildCanMessage packs axis, code, index and value into an
 * 8-byte buffer with the used length. Apart from constants, the class keeps no state between
 * calls.
 */
using System;
using GeneralServices;
using GeneralServicesForTools;
namespace CanMessageHandler
{
    public class FromStringToByte
    {
        #region Constants

        const char ASCII_EQUAL_SIGN = '=';
        const char ASCII_COMMA_SIGN = ',';
        const char ASCII_LEFT_SQ_PARENTH = '[';
        const char ASCII_RIGHT_SQ_PARENTH = ']';
        /// <summary>
        /// Commands are expected to end with this carriage return, and the scans in
        /// CheckMessageValidity and MessageToTokens stop on it.
        /// </summary>
        const char ASCII_END_OF_STR = '\r';
        /// <summary>
        /// Size of the buffer BuildCanMessage fills: 2 header bytes plus at most 2 index bytes and
        /// 4 value bytes.
        /// </summary>
        const int CAN_MESSAGE_MAX_LENGTH = 8;
        #endregion
        #region Interface

        /// <summary>
        /// Spaces are removed first, so "A POS = 5\r" is handled as "APOS=5\r". Validation runs
        /// before tokenizing because MessageToTokens relies on the shape CheckMessageValidity
        /// confirms. The mnemonic is looked up upper-cased, so its case does not matter, and
        /// numberOfAxes bounds the axis letter.
        /// </summary>
        public void ConvertString(int numberOfAxes, string message, ref byte[] canMessageBytes, ref int messageLength)
        {
            message = message.Replace(" ", "");
            short messageValidityRetVal = CheckMessageValidity((short)numberOfAxes, message);
            // Any positive code from validation is carried only in the exception text, as "ERR"
            // followed by the number.
            if (messageValidityRetVal > 0)
            {
                throw new CanMessageHandler_InvalidMessage_Exception("PC Suite: ERR " + messageValidityRetVal.ToString());
            }

            messageLength = 2;
            byte axisCode = 0;
            string mnemonic = "";
            short arrayIndex = -1;
            int assignmentValue = -1;
            bool isArray = false;
            bool isAssignment = false;

            MessageToTokens(message, ref axisCode, ref mnemonic, ref arrayIndex, ref assignmentValue, ref isArray, ref isAssignment);

            // Unknown mnemonics raise error 13 here, after validation, because the validator
            // checks only that the mnemonic is letters of an allowed length.
            if (!ControllerMessagesDataContainer.Instance.MnemonicToData.ContainsKey(mnemonic.ToUpper()))
                throw new CanMessageHandler_UnknownMnemonic_Exception("PC Suite: ERR 13");
            ControllerMessagesData cmd = ControllerMessagesDataContainer.Instance.MnemonicToData[mnemonic.ToUpper()];


            BuildCanMessage(message, axisCode, cmd.CANCode, arrayIndex, assignmentValue, isArray, isAssignment, ref canMessageBytes, ref messageLength);
        }
        #endregion
        #region Implementation

        /// <summary>
        /// Returns the error code of the first problem found, or the NO_ERROR code; the codes are
        /// looked up by name from ControllerErrorInterpreter. Checks run in this order: overall
        /// length, axis letter, mnemonic letters and length, the character after the mnemonic, the
        /// bracketed index, then the assigned value.
        /// </summary>
        private short CheckMessageValidity(short numberOfAxes, string csInputString)
        {
            Log4NetWrapper.Instance.LogDebug("FromStringToByte", "CheckMessageValidity()", csInputString);

            short sCharBeingRead = 0;
            short ilMessageRetVal = 0;
            short sArrayIndexStart = 0;
            int lArrayIndex;
            long lAssigneValue;
            short sMnemonicLength; 
            short sMessageLength; 
            short sEndOfMnemonic = 0;           
            char cMessageAxis = '\0';           
            short sIsMessageAssignment = 0;
            short sIsMessageArray = 0;
            int MAX_STRING_LENGTH = 1024;
            int iNoMessage = 0;

            // A length over 1024 characters is only noted here; it is reported after the error
            // codes have been looked up.
            if (csInputString.Length > MAX_STRING_LENGTH)
                iNoMessage = 1;

            short ROBO_NO_ERROR = (short)ControllerErrorInterpreter.Instance.GetErrorCodeByName("NO_ERROR");
            short ROBO_MESSAGE_TOO_LONG = (short)ControllerErrorInterpreter.Instance.GetErrorCodeByName("MESSAGE_TOO_LONG");
            short ROBO_ILLEGAL_AXIS = (short)ControllerErrorInterpreter.Instance.GetErrorCodeByName("ILLEGAL_AXIS");
            short ROBO_MNEMONIC_TOO_LONG = (short)ControllerErrorInterpreter.Instance.GetErrorCodeByName("MNEMONIC_TOO_LONG");
            short ROBO_MESSAGE_NON_LEGIT_CHAR = (short)ControllerErrorInterpreter.Instance.GetErrorCodeByName("NON_LEGIT_CHAR");
            short ROBO_MNEMONIC_TOO_SHORT = (short)ControllerErrorInterpreter.Instance.GetErrorCodeByName("MNEMONIC_TOO_SHORT");
            short ROBO_CLOSING_BRACKET_EXCPECTED = (short)ControllerErrorInterpreter.Instance.GetErrorCodeByName("CLOSING_BRACKET_EXPECTED");
            short ROBO_INDEX_INVALID = (short)ControllerErrorInterpreter.Instance.GetErrorCodeByName("INDEX_INVALID");
            short ROBO_INDEX_OUT_OF_RANGE = (short)ControllerErrorInterpreter.Instance.GetErrorCodeByName("INDEX_VALUE_OUT_OF_RANGE");
            short ROBO_INVALID_CHAR_AFTER_CLOSING_BRACKET = (short)ControllerErrorInterpreter.Instance.GetErrorCodeByName("INVALID_CHARACTER_AFTER_CLOSING_BRACKET");
            short ROBO_INVALID_ASSIGNED_VALUE = (short)ControllerErrorInterpreter.Instance.GetErrorCodeByName("ASSIGNED_VALUE_INVALID");
            short ROBO_ASSIGNED_VALUE_OUT_OF_32BIT = (short)ControllerErrorInterpreter.Instance.GetErrorCodeByName("ASSIGNED_VALUE_OUT_OF_32BIT");
            short MAX_AXES_NUM = numberOfAxes; 
            // A non-positive axis count is treated as one axis, so only 'A' is accepted.
            if (MAX_AXES_NUM <= 0)
            {
                MAX_AXES_NUM = 1;
            }
            Log4NetWrapper.Instance.LogDebug("FromStringToByte", "CheckMessageValidity()", csInputString + " - MAX_AXES_NUM=" + MAX_AXES_NUM);
            short MAX_LONG_MNEM = 14;
            short MINIMUM_MNEMONIC_LENGTH = 1;
            byte ASCII_A_LUPPERCASE = Convert.ToByte('A');
            byte ASCII_Z_UPPERCASE = Convert.ToByte('Z');
            byte ASCII_A_LOWERCASE = Convert.ToByte('a');
            byte ASCII_Z_LOWERCASE = Convert.ToByte('z');
            short MESSAGE_IS_NOT_ASSIGNMENT = 0;
            short MESSAGE_IS_ASSIGNMENT = 1;
            short MESSAGE_IS_NOT_ARRAY = 0;
            short MESSAGE_IS_ARRAY = 1;

            # region Preparation

            ilMessageRetVal = ROBO_NO_ERROR;
            sMessageLength = (short)csInputString.Length;
            // An empty string is replaced so that the first character read below exists.
            if (sMessageLength == 0)
                csInputString = "ADoNothing";

            if (iNoMessage == 1)
            {
                ilMessageRetVal = ROBO_MESSAGE_TOO_LONG;
                return ilMessageRetVal;
            }
            #endregion

            #region reading and check axis sign

            // The axis is the first character upper-cased minus 'A'. Characters below 'A' wrap to
            // a large char value when cast, so they fail the upper bound as well. Example:
            // numberOfAxes 2 accepts 'A' (0) and 'B' (1), while 'C' gives 2 > 1 and returns
            // ILLEGAL_AXIS.
            char axisLetter = csInputString.ToUpper()[sCharBeingRead];
            cMessageAxis = (char)(axisLetter - ASCII_A_LUPPERCASE);
            if (cMessageAxis < 0 || cMessageAxis > ((Char)(MAX_AXES_NUM - 1)))
            {
                Log4NetWrapper.Instance.LogError("FromStringToByte", "CheckMessageValidity()", csInputString + " - axis byte=" + csInputString[sCharBeingRead]);
                sIsMessageAssignment = MESSAGE_IS_NOT_ASSIGNMENT;
                sIsMessageArray = MESSAGE_IS_NOT_ARRAY;
                ilMessageRetVal = ROBO_ILLEGAL_AXIS;
                return ilMessageRetVal;
            }
            Log4NetWrapper.Instance.LogDebug("FromStringToByte", "CheckMessageValidity()", csInputString + " - message axis=" + cMessageAxis);
            # endregion

            # region Reading the mnemonic

            // The scan starts at index 0, so the axis letter is counted along with the mnemonic
            // letters. It stops at the first non-letter, which the input must contain (the
            // terminating '\r' serves); otherwise indexing past the end throws.
            while ((csInputString[sCharBeingRead] >= ASCII_A_LUPPERCASE) && (csInputString[sCharBeingRead] <= ASCII_Z_UPPERCASE)
                    || (csInputString[sCharBeingRead] >= ASCII_A_LOWERCASE) && (csInputString[sCharBeingRead] <= ASCII_Z_LOWERCASE))
            {
                sCharBeingRead++;
                continue;
            }
            // Because the axis letter is included in the count, this allows the axis plus at most
            // 13 mnemonic letters.
            if (sCharBeingRead > MAX_LONG_MNEM)
            {
                Log4NetWrapper.Instance.LogError("FromStringToByte", "CheckMessageValidity()", csInputString + " - if (sCharBeingRead > MAX_LONG_MNEM) sCharBeingRead=" + sCharBeingRead);
                ilMessageRetVal = ROBO_MNEMONIC_TOO_LONG;
                return ilMessageRetVal;
            }

            # endregion

            # region Checking which type of message it is

            // The first non-letter decides the form of the command. '=' or ',' starts an assigned
            // value, '[' starts an index and '\r' ends a plain query; a digit or any other
            // character gives NON_LEGIT_CHAR.
            switch (csInputString[sCharBeingRead])
            {
                case ASCII_COMMA_SIGN:
                case ASCII_EQUAL_SIGN:
                    {
                        Log4NetWrapper.Instance.LogDebug("FromStringToByte", "CheckMessageValidity()", csInputString + " - message is assignment");
                        sIsMessageAssignment = MESSAGE_IS_ASSIGNMENT;
                        sIsMessageArray = MESSAGE_IS_NOT_ARRAY;
                        sEndOfMnemonic = sCharBeingRead;
                        break;
                    }
                case ASCII_LEFT_SQ_PARENTH:
                    {
                        Log4NetWrapper.Instance.LogDebug("FromStringToByte", "CheckMessageValidity()", csInputString + " - message containes array");
                        sIsMessageArray = MESSAGE_IS_ARRAY;
                        sArrayIndexStart = (short)(sCharBeingRead + 1);
                        break;
                    }
                case ASCII_END_OF_STR:
                    {
                        sIsMessageAssignment = MESSAGE_IS_NOT_ASSIGNMENT;
                        sIsMessageArray = MESSAGE_IS_NOT_ARRAY;
                        break;
                    }
                default:
                    {
                        ilMessageRetVal = ROBO_MESSAGE_NON_LEGIT_CHAR;
                        return ilMessageRetVal;
                    }
            }

            #endregion

            # region Checking mnemonic length
            // Subtracting one removes the axis letter. Example: "APOS\r" stops at index 4, giving
            // a length of 3; a bare "A\r" gives 0 and returns MNEMONIC_TOO_SHORT.
            sMnemonicLength = (short)(sCharBeingRead - 1);
            if (sMnemonicLength < MINIMUM_MNEMONIC_LENGTH)
            {
                Log4NetWrapper.Instance.LogError("FromStringToByte", "CheckMessageValidity()", csInputString + " - if (sMnemonicLength < MINIMUM_MNEMONIC_LENGTH) sMnemonicLength=" + sMnemonicLength);
                ilMessageRetVal = ROBO_MNEMONIC_TOO_SHORT;
                return ilMessageRetVal;
            }

            #endregion
            #region Checking the array
            if (sIsMessageArray == MESSAGE_IS_ARRAY)
            {
                Log4NetWrapper.Instance.LogDebug("FromStringToByte", "CheckMessageValidity()", csInputString + " - message is array");
                // Scans for ']' but stops early on '\r', which means the bracket was never closed.
                while ((csInputString[sCharBeingRead] != ASCII_RIGHT_SQ_PARENTH) && (csInputString[sCharBeingRead] != ASCII_END_OF_STR))
                {
                    sCharBeingRead++;
                    continue;
                }
                if (csInputString[sCharBeingRead] == ASCII_END_OF_STR)
                {
                    Log4NetWrapper.Instance.LogError("FromStringToByte", "CheckMessageValidity()", csInputString + " - closing bracket of array not found");
                    ilMessageRetVal = ROBO_CLOSING_BRACKET_EXCPECTED;
                    return ilMessageRetVal;
                }
                // The index is the text between '[' and ']'. It must parse as Int32 and then fit
                // 0..Int16.MaxValue, because BuildCanMessage sends it as a 16-bit field.
                string arrayIndexText = csInputString.Substring(sArrayIndexStart, sCharBeingRead - sArrayIndexStart);
                bool b = Int32.TryParse(arrayIndexText, out lArrayIndex);
                if (!b)
                {
                    Log4NetWrapper.Instance.LogError("FromStringToByte", "CheckMessageValidity()", csInputString + " - array index is invalid");
                    ilMessageRetVal = ROBO_INDEX_INVALID;
                    return ilMessageRetVal;
                }

                if (lArrayIndex > Int16.MaxValue || lArrayIndex < 0)
                {
                    Log4NetWrapper.Instance.LogError("FromStringToByte", "CheckMessageValidity()", csInputString + " - array index is out of range");
                    ilMessageRetVal = ROBO_INDEX_OUT_OF_RANGE;
                    return ilMessageRetVal;
                }

                // Steps past ']' and checks the next character: '=' or ',' makes an indexed
                // assignment, '\r' an indexed query, and anything else is rejected. Example: in
                // "APOS[3]=100\r" the '=' is recorded at index 7.
                sCharBeingRead++;
                sIsMessageAssignment = MESSAGE_IS_NOT_ASSIGNMENT;
                if ((csInputString[sCharBeingRead] == ASCII_EQUAL_SIGN) || (csInputString[sCharBeingRead] == ASCII_COMMA_SIGN))
                {
                    sIsMessageAssignment = MESSAGE_IS_ASSIGNMENT;
                    sEndOfMnemonic = sCharBeingRead;
                }
                else if (csInputString[sCharBeingRead] != ASCII_END_OF_STR)
                {
                    ilMessageRetVal = ROBO_INVALID_CHAR_AFTER_CLOSING_BRACKET;
                    return ilMessageRetVal;
                }
            }
            #endregion
            #region Cheking assignment
            if (sIsMessageAssignment == MESSAGE_IS_ASSIGNMENT)
            {
                Log4NetWrapper.Instance.LogDebug("FromStringToByte", "CheckMessageValidity()", csInputString + " - message is assignment");
                // The value text runs from just after the separator to the end, so it includes the
                // trailing '\r'. Int64.TryParse's default integer style allows trailing white
                // space, so "100\r" parses as 100. Parsing as Int64 keeps values beyond 32 bits
                // apart from non-numbers, so each gets its own error.
                string assignmentValueText = csInputString.Substring(sEndOfMnemonic + 1, 
                    csInputString.Length - (sEndOfMnemonic+1));
                bool b = Int64.TryParse(assignmentValueText, out lAssigneValue);
                if (!b)
                {
                    Log4NetWrapper.Instance.LogError("FromStringToByte", "CheckMessageValidity()", csInputString + " - assignment value is invalid");
                    ilMessageRetVal = ROBO_INVALID_ASSIGNED_VALUE;
                    return ilMessageRetVal;
                }

                if (lAssigneValue > Int32.MaxValue || lAssigneValue < Int32.MinValue)
                {
                    Log4NetWrapper.Instance.LogError("FromStringToByte", "CheckMessageValidity()", csInputString + " - assignment value is out of range");
                    ilMessageRetVal = ROBO_ASSIGNED_VALUE_OUT_OF_32BIT;
                    return ilMessageRetVal;
                }

            }
            #endregion
            return ilMessageRetVal;
        }


        /// <summary>
        /// Splits a command that has already been validated into its parts. The axis letter is
        /// removed first, so every index below refers to the remaining text. The mnemonic ends at
        /// '[' when one is present, otherwise at '=', then ',', then '\r'.
        /// </summary>
        private void MessageToTokens(string message, ref byte axisCode, ref string mnemonic, ref short arrayIndex, ref int assignmentValue,
            ref bool isArray, ref bool isAssignment)
        {
            axisCode = (byte)(Convert.ToByte(message.ToUpper()[0]) - Convert.ToByte('A'));
            message = message.Substring(1);

            int indexOfArray = message.IndexOf("[");
            int indexOfAssignment = message.IndexOf("=");
            int indexOfCommaAssignment = message.IndexOf(",");
            int indexOfEnding = message.IndexOf("\r");

            int indexOfEndingOfMnemonic = 0;
            if (indexOfArray < 0)
            {
                if (indexOfAssignment < 0 && indexOfCommaAssignment < 0)
                {
                    indexOfEndingOfMnemonic = indexOfEnding;
                }
                else if (indexOfAssignment >= 0)
                {
                    indexOfEndingOfMnemonic = indexOfAssignment;
                }
                else if (indexOfCommaAssignment >= 0)
                {
                    indexOfEndingOfMnemonic = indexOfCommaAssignment;
                }
            }
            else
                indexOfEndingOfMnemonic = indexOfArray;

            // Example: "APOS[3]=100\r" leaves "POS[3]=100\r", where '[' is at 3, so the mnemonic
            // is "POS".
            mnemonic = message.Substring(0, indexOfEndingOfMnemonic);

            if (indexOfArray >= 0)
            {
                isArray = true;
                // The index is the text between '[' and the first ']' after it, parsed as Int16;
                // in the example it is "3".
                string arrayStr = message.Substring(indexOfArray + 1);
                int indexOfArrayEnd = arrayStr.IndexOf("]");
                arrayStr = arrayStr.Substring(0, indexOfArrayEnd);
                bool parseSuccess = Int16.TryParse(arrayStr, out arrayIndex);
                if (!parseSuccess)
                {
                    throw new CanMessageHandler_InvalidIndex_Exception("PC Suite: ERR 6");
                }
            }
            // '=' is checked before ',', so '=' wins if both appear. The value runs up to '\r': in
            // the example '=' is at 6, so the value starts at 7 and has 10 - 7 = 3 characters,
            // "100".
            if (indexOfAssignment >= 0)
            {
                isAssignment = true;
                indexOfAssignment = indexOfAssignment + 1;
                string assignmentValueStr = message.Substring(indexOfAssignment, indexOfEnding - indexOfAssignment);
                bool parseSuccess = Int32.TryParse(assignmentValueStr, out assignmentValue);
                if (!parseSuccess)
                {
                    throw new CanMessageHandler_InvalidAssignmentValue_Exception("PC Suite: ERR 8");
                }
            }
            else if (indexOfCommaAssignment >= 0)
            {
                isAssignment = true;
                indexOfCommaAssignment = indexOfCommaAssignment + 1;
                string assignmentValueStr = message.Substring(indexOfCommaAssignment, indexOfEnding - indexOfCommaAssignment);
                bool parseSuccess = Int32.TryParse(assignmentValueStr, out assignmentValue);
                if (!parseSuccess)
                {
                    throw new CanMessageHandler_InvalidAssignmentValue_Exception("PC Suite: ERR 8");
                }
            }
        }

        /// <summary>
        /// Fills an 8-byte buffer and reports the used length through messageLength. That is 2
        /// header bytes, plus 2 for an index and 4 for a value, giving 2, 4, 6 or 8; bytes past
        /// messageLength stay zero.
        /// </summary>
        private void BuildCanMessage(string message, byte axisCode, int canCode, short arrayIndex, int assignmentValue,
            bool isArray, bool isAssignment, ref byte[] byteMessage, ref int messageLength)
        {
            byteMessage = new byte[CAN_MESSAGE_MAX_LENGTH];
            int i = 0;
            byte[] bArr = null;
            messageLength = 2;

            try
            {
                // Byte 0 holds the axis shifted left by two, with bits 8 and 9 of the CAN code in
                // its low two bits; adding works as a bitwise OR because the parts do not overlap.
                // Byte 1 holds the code's low eight bits, and code bits above 9 are dropped.
                // Example: axis 1 and code 0x123 give byte 0 = 4 + 1 = 5 and byte 1 = 0x23.
                axisCode = (byte)(axisCode << 2);
                byteMessage[0] += (byte)(0xff & axisCode);
                short canCodeTmp = (short)(canCode & 0x300);
                byteMessage[0] += (byte)(canCodeTmp >> 8);
                byte canCodebyte = (byte)(canCode & 0xff);
                byteMessage[1] = canCodebyte;

                i = 2;
                // When present, the index always comes first, at bytes 2-3, so a value lands at
                // bytes 2-5 without an index or 4-7 with one. Both numbers pass through
                // ReversDataBytes before BitConverter.GetBytes splits them into bytes.
                if (isArray)
                {
                    messageLength = messageLength + 2;
                    Int16 iTmp = ReversDataBytes.ReverseBytesInt16(arrayIndex);
                    bArr = BitConverter.GetBytes(iTmp);
                    byteMessage[i++] = bArr[0];
                    byteMessage[i++] = bArr[1];
                }
                if (isAssignment)
                {
                    messageLength = messageLength + 4;
                    Int32 iTmp = ReversDataBytes.ReverseBytesInt32(assignmentValue);
                    bArr = BitConverter.GetBytes(iTmp);
                    byteMessage[i++] = bArr[0];
                    byteMessage[i++] = bArr[1];
                    byteMessage[i++] = bArr[2];
                    byteMessage[i++] = bArr[3];
                }
            }
            catch (System.Exception ex)
            {
                // Any failure while packing is rethrown as CanMessageHandler_Exception carrying
                // the original message text.
                throw new CanMessageHandler_Exception("PC Suite error\r\n" + ex.Message);
            }
        }
        
        #endregion

    }
}
