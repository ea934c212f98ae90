/*
 * Pulls parts out of controller message strings made of a name, an optional "[index]", an optional
 * "=value" and a closing "\r". IsArray and HaveData only test whether "[" or "=" occurs anywhere,
 * while the Extract methods find the first occurrence of each marker, take the text between
 * markers, and throw one of the nested exception types when a required marker is missing. The
 * class holds no fields, so each call depends only on its argument.
 */
using System;
using System.Linq;

namespace Communication
{
    public class MessageToControllerParsser
    {
        /// <summary>
        /// Returns if the message string is of type "A[0]=2.356"
        /// </summary>
        public bool IsArray(string message)
        {
            if ((message == null) || (message == ""))
            {
                return false;
            }

            // Any "[" counts, even one after "=", so "A=x[1" is reported as an array.
            int index = message.IndexOf("[");
            if (index < 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns if the message string is of type "A=2.356"
        /// </summary>
        public bool HaveData(string message)
        {
            if ((message == null) || (message == ""))
            {
                return false;
            }

            int index = message.IndexOf("=");
            if (index < 0)
            {
                return false;
            }

            return true;
        }

        
        /// <summary>
        /// Extracts the data value from a message string
        /// </summary>
        public int ExtractDataFromMessage(string message)
        {
            if ((message == null) || (message == ""))
            {
                // Null or empty input gives 0 instead of throwing, the same result as "A=0\r".
                return 0;
            }
            int result = 0;

            int start = message.IndexOf("=");
            if (start < 0)
            {
                throw new CommHandler_DataNotFound_Exception();
            }

            int end = message.IndexOf("\r");
            if (end < 0)
            {
                throw new CommHandler_MsgEndNotFound_Exception();
            }

            // Example "A=12\r": start is 1, end is 4, so Substring(2, 2) gives "12".
            string sDataNumber = message.Substring(start + 1, end - start - 1);
            // Parsed as an integer; "2.356" or any text that does not parse throws rather than
            // giving 0.
            if (!int.TryParse(sDataNumber,out result))
            {
                throw new CommHandler_DataNotFound_Exception();
            }
            return result;
        }

        public int ExtractArrayIndexFromMessage(string message)
        {
            if ((message == null) || (message == ""))
            {
                return 0;
            }
            int result = 0;

            int start = message.IndexOf("[");
            if (start < 0)
            {
                throw new CommHandler_ArrayNotFound_Exception();
            }

            int end = message.IndexOf("]");
            if (end < 0)
            {
                throw new CommHandler_ArrayNotFound_Exception();
            }

            string sDataNumber = message.Substring(start + 1, end - start - 1);
            // Example "TO[3]=5\r": start 2, end 4, Substring(3, 1) gives "3"; text that does not
            // parse gives 0, the same as "[0]".
            int.TryParse(sDataNumber, out result);
            return result;
        }

        /// <summary>
        /// extracts the name of the message, for example "TO" from the string "TO[0]...."
        /// </summary>
        public string ExtractMessageNameFromMessage(string message)
        {
            if (message == null)
            {
                return "";
            }
            if (message == "")
            {
                return "";
            }
            if (message == "\r")
            {
                return "";
            }
            string result = "";

            // The name ends at the first "[", else at the first "=", else at the first "\r".
            int start = message.IndexOf("[");
            if (start < 0)
            {
                start = message.IndexOf("=");
                if (start < 0)
                {
                    start = message.IndexOf("\r");
                    if (start < 0)
                    {
                        throw new CommHandler_InvalidMessageString_Exception();
                    }
                }
            }

            if (start < 0)
            {
                throw new CommHandler_InvalidMessageString_Exception();
            }

            // Copying starts at index 1, so the first character is dropped: "xTO[0]=5\r" has start
            // 3 and gives "TO".
            result = message.Substring(1, start - 1);
            return result;
        } //ExtractMessageNameFromMessage()

        #region Exceptions

        /// <summary>
        /// Thrown by ExtractMessageNameFromMessage when the message has none of "[", "=" or "\r".
        /// </summary>
        public class CommHandler_InvalidMessageString_Exception : Exception
        {
            public CommHandler_InvalidMessageString_Exception()
            {
            }
        }
        /// <summary>
        /// Thrown when either "[" or "]" is missing.
        /// </summary>
        public class CommHandler_ArrayNotFound_Exception : Exception
        {
            public CommHandler_ArrayNotFound_Exception()
            {
            }
        }
        /// <summary>
        /// Thrown when "=" is missing or the value is not an integer.
        /// </summary>
        public class CommHandler_DataNotFound_Exception : Exception
        {
            public CommHandler_DataNotFound_Exception()
            {
            }
        }
        /// <summary>
        /// Thrown when the message has no "\r" to end the value.
        /// </summary>
        public class CommHandler_MsgEndNotFound_Exception : Exception
        {
            public CommHandler_MsgEndNotFound_Exception()
            {
            }
        }
        #endregion
    }
}
