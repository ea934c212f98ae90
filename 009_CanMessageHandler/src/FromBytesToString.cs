/*
 * Turns a received reply into the controller's textual reply ending in '>' and '\r'. The reply
 * arrives as decimal byte values joined by '-', then a comma and the byte count. ConvertString
 * first parses this text into a byte array, then picks a decoding by the byte count. Replies that
 * span several frames are built up in m_PendingContinuousReplay. Calls must therefore arrive in
 * frame order on one instance, and the joined text is returned only when a closing frame comes.
 */
using System;
using System.Linq;
using GeneralServicesForTools;
using GeneralServices;
namespace CanMessageHandler
{
    public class FromBytesToString
    {
        #region Interface

        /// <summary>
        /// Returns an empty string for input that cannot be parsed or whose byte count has no
        /// decoding, for example 0 or 7. It also returns an empty string while a multi-frame reply
        /// is still incomplete.
        /// </summary>
        public String ConvertString(string inputMessage)
        {
            byte[] recievedMessage = null;
            int messageLength = 0;
            GetBytesFromString(inputMessage, ref recievedMessage, ref messageLength);
            string continuousReplay = m_PendingContinuousReplay;
            // Continuous-reply state is kept between calls, so multi-frame replies are
            // joined across calls.
            string convertedString = TranslateCanMessageToString(recievedMessage, messageLength, ref continuousReplay);
            m_PendingContinuousReplay = continuousReplay;
            return convertedString;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Text gathered from earlier frames of a reply still in progress, or null when none is
        /// pending; whichever frame ends the reply clears it.
        /// </summary>
        private string m_PendingContinuousReplay = null;

        /// <summary>
        /// Expects input like "1-2-3,3": byte values before the comma and the count after it. On
        /// null or empty input, or with fewer than two non-empty comma parts, messageBytes stays
        /// null and messageLength stays 0. List.Remove drops only the first empty entry, so a
        /// trailing comma as in "1-2,2," still parses.
        /// </summary>
        private void GetBytesFromString(string message, ref byte[] messageBytes, ref int messageLength)
        {
            if (message == null || message == "") return;
            string[] twoParts = message.Split(',');
            System.Collections.Generic.List<string> twoPartsList = twoParts.ToList();
            twoPartsList.Remove("");
            if (twoPartsList.Count < 2) return;

            // If the count is not a number, TryParse leaves messageLength at 0, so an empty array
            // is made and no decoding case matches later.
            int.TryParse(twoPartsList[1], out messageLength);
            messageBytes = new byte[messageLength];

            string[] byteStr = twoPartsList[0].Split('-');
            System.Collections.Generic.List<string> byteStrList = byteStr.ToList();
            byteStrList.Remove("");
            // The array is allocated before this check, so a count mismatch or an unparsable byte
            // leaves the caller an array of the stated length holding zeros or the bytes parsed so
            // far, and the decoder still runs on it.
            if (byteStrList.Count != messageLength) return;
            for (int i = 0; i < messageLength; i++)
            {
                bool gotByte = byte.TryParse(byteStrList[i], out messageBytes[i]);
                if (!gotByte) return;
            }
        }

        /// <summary>
        /// Chooses a decoding by frame length and writes any still-open multi-frame text back
        /// through continuousReplay. Multi-byte numbers are read with BitConverter at a fixed
        /// offset, then passed through ReversDataBytes before being formatted in decimal.
        /// </summary>
        private String TranslateCanMessageToString(byte[] recievedMessage, int messageLength, ref string continuousReplay)
        {
            string message = "";
            Int16 int16Payload;
            Int32 int32Payload;
            switch (messageLength)
            {
                case 1:
                    if (Convert.ToChar(recievedMessage[0]) == '>')
                    {
                        Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", " > received");
                        // A lone '>' closes a pending multi-frame reply, so the gathered text is
                        // returned with the prompt; with nothing pending it is a plain
                        // acknowledgement.
                        if (continuousReplay != null)
                        {
                            message = continuousReplay + ">\r";
                            continuousReplay = null;
                        }
                        else
                        {
                            Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", " OK> received");
                            message = "OK>\r";
                        }
                    }
                    else if (Convert.ToChar(recievedMessage[0]) == '?')
                    {
                        Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", " PASSWORD:> received");
                        message = "PASSWORD:>\r";
                    }
                    break;
                case 2:
                    if (Convert.ToChar(recievedMessage[0]) == '!' && Convert.ToChar(recievedMessage[1]) == '>')
                    {
                        Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", " BOOT OK> received");
                        message = "BOOT OK>\r";
                    }
                    break;
                case 3:
                    {
                        // Only the first two bytes are read as the error number; the third byte is
                        // not examined.
                        int16Payload = System.BitConverter.ToInt16(recievedMessage, 0);
                        int16Payload = ReversDataBytes.ReverseBytesInt16(int16Payload);
                        message = "ERR " + int16Payload.ToString() + ">\r";
                        Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", " " + message.Substring(0, message.Length - 2) + "> received");
                        break;
                    }
                case 4:
                    // Byte 0 marks the frame, and the number is read from bytes 1 and 2.
                    if (Convert.ToChar(recievedMessage[0]) == '!')
                    {
                        int16Payload = System.BitConverter.ToInt16(recievedMessage, 1);
                        int16Payload = ReversDataBytes.ReverseBytesInt16(int16Payload);
                        message = "BOOT ERR " + int16Payload.ToString() + ">\r";
                        Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", " " + message.Substring(0, message.Length - 2) + "> received");
                    }
                    break;
                case 5:
                    // Five-byte frames carry a 32-bit value in bytes 0-3 and a marker in byte 4:
                    // '>' ends the reply, while ',' means more values follow.
                    if (Convert.ToChar(recievedMessage[4]) == '>')
                    {
                        int32Payload = System.BitConverter.ToInt32(recievedMessage, 0);
                        int32Payload = ReversDataBytes.ReverseBytesInt32(int32Payload);
                        if (continuousReplay != null)
                        {
                            Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", " End of continouse reply received");
                            message = continuousReplay + int32Payload.ToString() + ">\r";
                            continuousReplay = null;
                        }
                        else
                        {
                            Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", " Simple reply received");
                            message = int32Payload.ToString() + ">\r";
                        }
                    }
                    else if (Convert.ToChar(recievedMessage[4]) == ',')
                    {
                        // Appends the value and a comma to the pending text and leaves message
                        // empty, so this call returns "". Concatenating onto null yields just the
                        // new text, so the first part needs no special handling.
                        Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", " Part of upload of data recording");
                        int32Payload = System.BitConverter.ToInt32(recievedMessage, 0);
                        int32Payload = ReversDataBytes.ReverseBytesInt32(int32Payload);
                        continuousReplay = continuousReplay + int32Payload.ToString() + ",";
                    }
                    break;
                case 6:
                    // A '!' at byte 0 takes priority; bytes 4 and 5 are checked for the '!>'
                    // ending only when it is absent.
                    if (Convert.ToChar(recievedMessage[0]) == '!')
                    {
                        Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", " Regular reply");
                        int32Payload = System.BitConverter.ToInt32(recievedMessage, 1);
                        int32Payload = ReversDataBytes.ReverseBytesInt32(int32Payload);
                        message = int32Payload.ToString() + ">\r";
                    }
                    else if (Convert.ToChar(recievedMessage[4]) == '!' && Convert.ToChar(recievedMessage[5]) == '>')
                    {
                        Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", " BOOT reply");
                        int32Payload = System.BitConverter.ToInt32(recievedMessage, 0);
                        int32Payload = ReversDataBytes.ReverseBytesInt32(int32Payload);
                        message = int32Payload.ToString() + "BOOT>\r";
                    }
                    break;
                // Eight-byte frames are plain characters, each appended to the pending text until
                // a '>' is met. Any bytes after that '>' in the same frame are dropped.
                case 8:
                    Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", " About reply");
                    bool isEndOfReply = false;
                    foreach (byte b in recievedMessage)
                    {
                        char c = Convert.ToChar(b);

                        if (c == '>')
                        {
                            isEndOfReply = true;
                            break;
                        }
                        else
                            continuousReplay = continuousReplay + c;
                    }
                    if (isEndOfReply)
                    {
                        message = continuousReplay + ">\r";
                        continuousReplay = null;
                        return message;
                    }
                    // No '>' has arrived yet, so the characters stay in continuousReplay for the
                    // next call and nothing is returned.
                    return "";
            }
            return message;
        }
        #endregion

    }
}
