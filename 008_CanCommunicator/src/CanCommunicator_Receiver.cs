/*
 * Reads frames from a CAN bus wrapper in a loop and turns each one into a text reply, which it
 * raises through a received-message event. The reader passes each frame's bytes and length to a
 * translator. The translator picks a layout by frame length and marker bytes and decodes error
 * codes and numbers. Replies that span several frames are gathered in a caller-owned string passed
 * by reference, so the caller must pass the same variable on every call for such a reply to
 * complete. The translator sets that string back to null once the closing frame arrives.
 */
using System;
using Communication;
using GeneralServicesForTools;

namespace CanCommunicator
{
    /// <summary>
    /// Has no fields; all reply-assembly state lives in the ref strings the caller passes in.
    /// </summary>
    public class CanCommunicator_Receiver
    {
        //
        //	GENERAL - Translate recieved messages to text
        //
        // --------------------------------------------------------------------------

        // --------------------------------------------------------------------------
        private string TranslateCanMessageToString(byte[] recievedMessage, int messageLength, ref string continuousReplay)
        {
            // Stays empty for any length or marker the switch does not recognise, including
            // lengths 0 and 7 and lengths above 8. It also stays empty for frames that only add to
            // a pending reply, and callers treat empty as nothing to report.
            string message = "";


            // errorCode is Int16, so codes above 32767 show as negative numbers.
            Int16 errorCode;

            int number;

            Char recievedCharConent;

            // The frame length alone selects the layout; within one length, marker bytes decide
            // which reply it is.
            switch (messageLength)
            {
                case 1: //End of transmission character '>'
                    // A lone '>' closes a reply. If numbers were gathered, say "12,34,", the
                    // result is "12,34,>\r" and the buffer is cleared; otherwise it is a plain
                    // acknowledgement.
                    if (Convert.ToChar(recievedMessage[0]) == '>')
                    {
                        Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", " > received");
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
                case 2: //Confirm BOOT entry
                    if (Convert.ToChar(recievedMessage[0]) == '!' && Convert.ToChar(recievedMessage[1]) == '>')
                    {
                        Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", " BOOT OK> received");
                        message = "BOOT OK>\r";
                    }
                    break;
                case 3: //Standard error message
                    // Bytes 0 and 1 hold the code and the third byte is not read; the value goes
                    // through ReverseBytesInt16 before being printed.
                    errorCode = BitConverter.ToInt16(recievedMessage, 0);
                    errorCode = GeneralServices.ReversDataBytes.ReverseBytesInt16(errorCode);
                    message = "ERR " + errorCode.ToString() + ">\r";
                    // Substring drops the trailing ">\r", so for "ERR -5>\r" the log reads "ERR
                    // -5> received".
                    Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", message.Substring(0, message.Length - 2) + "> received");
                    break;
                case 4: //Error in boot
                    if (Convert.ToChar(recievedMessage[0]) == '!')
                    {
                        // The code starts after the '!' marker, at byte 1.
                        errorCode = BitConverter.ToInt16(recievedMessage, 1);
                        errorCode = GeneralServices.ReversDataBytes.ReverseBytesInt16(errorCode);
                        message = "BOOT ERR " + errorCode.ToString() + ">\r";
                        Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", message.Substring(0, message.Length - 2) + "> received");
                    }
                    break;
                case 5:
                    // Byte 4 gives the role of the four-byte number in bytes 0 to 3: '>' ends a
                    // reply, and ',' means more numbers follow.
                    if (Convert.ToChar(recievedMessage[4]) == '>')
                    {
                        number = BitConverter.ToInt32(recievedMessage, 0);
                        number = GeneralServices.ReversDataBytes.ReverseBytesInt32(number);
                        if (continuousReplay != null)
                        {
                            Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", " End of continouse reply received");
                            // With "12,34," gathered and a final number of 56, the result is
                            // "12,34,56>\r".
                            message = continuousReplay + number.ToString() + ">\r";
                            continuousReplay = null;
                        }
                        else
                        {
                            Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", " Simple reply received");
                            message = number.ToString() + ">\r";
                        }
                    }
                    else if (Convert.ToChar(recievedMessage[4]) == ',')
                    {
                        Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", " Part of upload of data recording");
                        number = BitConverter.ToInt32(recievedMessage, 0);
                        number = GeneralServices.ReversDataBytes.ReverseBytesInt32(number);
                        // The number is added to the buffer with a trailing comma while message
                        // stays empty, so nothing is reported until a closing frame arrives.
                        if (continuousReplay == null)
                        {
                            continuousReplay = "";
                        }
                        continuousReplay = continuousReplay + number.ToString() + ",";
                    }
                    break;
                case 6:
                    // A leading '!' means the number sits in bytes 1 to 4. Otherwise, '!>' in the
                    // last two bytes marks a number in bytes 0 to 3 that is tagged as BOOT.
                    if (Convert.ToChar(recievedMessage[0]) == '!') //Data read from boot memory
                    {
                        Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", " Regular reply");
                        number = BitConverter.ToInt32(recievedMessage, 1);
                        number = GeneralServices.ReversDataBytes.ReverseBytesInt32(number);
                        message = number.ToString() + ">\r";
                    }
                    else if (Convert.ToChar(recievedMessage[4]) == '!' && Convert.ToChar(recievedMessage[5]) == '>') //Check sum calc in boot
                    {
                        Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", " BOOT reply");
                        number = BitConverter.ToInt32(recievedMessage, 0);
                        number = GeneralServices.ReversDataBytes.ReverseBytesInt32(number);
                        message = number.ToString() + "BOOT>\r";
                    }
                    break;
                case 8: //About message consists of lines of text 
                    Log4NetWrapper.Instance.LogDebug("CanCommunicator_Receiver", "TranslateCanMessageToString()", " About reply");
                    bool endOfMessage = false;
                    // Scans every byte of the array, not only messageLength of them, and stops at
                    // the first '>'. Appending to a null buffer starts a new string, since C#
                    // concatenation treats null as empty.
                    foreach (byte itemByte in recievedMessage)
                    {
                        recievedCharConent = Convert.ToChar(itemByte);
                        if (recievedCharConent == '>')
                        {
                            endOfMessage = true;
                            break;
                        }
                        else
                        {
                            continuousReplay = continuousReplay + recievedCharConent;
                        }
                    }
                    if (endOfMessage)
                    {
                        message = continuousReplay + ">\r";
                        continuousReplay = null;
                    }
                    else
                    {
                        // Without a '>', the text so far stays in continuousReplay and nothing is
                        // reported, so the next length-8 frame carries on the same line.
                        message = "";
                        break;
                    }
                    break;
                default:
                    break;
            }

            return message;
        }

        private string GetStrFromReceivedMessage(byte[] recievedMessage, int messageLength, MsgReceivEventHandler msgReceivedEvent, ref string latestMessageSend, ref string continuousReplay)
        {
            // A null buffer yields empty text, which the caller treats as nothing to report.
            if (recievedMessage == null)
            {
                return "";
            }

            string message = TranslateCanMessageToString(recievedMessage, messageLength, ref continuousReplay);

            return message;
        }

        public void ReadOnce(CanBusWrapper canBusWrapper, bool isOpen, MsgReceivEventHandler msgReceivedEvent, ref string latestMessageSend, ref string continuousReplay)
        {
            if (canBusWrapper == null)
                return;

            // Each pass reads one frame; only a zero-length read, a disconnect or a receive error
            // leaves the loop.
            while (true)
            {
                if (canBusWrapper == null)
                {
                    return;
                }

                try
                {
                    MsgReceivEventArgs Arg = new MsgReceivEventArgs();
                    byte[] messageFromCanBusIsoMsgBytes = null;
                    int messageFromCanBusIsoMsgBytesLength = 0;

                    try
                    {
                        canBusWrapper.Read(ref messageFromCanBusIsoMsgBytes, ref messageFromCanBusIsoMsgBytesLength);
                    }
                    catch (CanBusWrapper.CanBusWrapper_Disconnected_Exception)
                    {
                        // A disconnect is retried once, and if the retry also fails, subscribers
                        // get a disconnected notice. In both outcomes the loop ends after this
                        // catch.
                        try
                        {
                            canBusWrapper.Read(ref messageFromCanBusIsoMsgBytes, ref messageFromCanBusIsoMsgBytesLength);
                        }
                        catch (CanBusWrapper.CanBusWrapper_Disconnected_Exception)
                        {
                            isOpen = false;
                            Arg.message = "PC Suite: Disconnected";
                            msgReceivedEvent(this, Arg);
                        }
                        break;
                    }

                    // A zero length means nothing is waiting, so this call stops reading.
                    if (messageFromCanBusIsoMsgBytesLength == 0)
                        break;

                    //Add debugg output of byte messages and their content
                    if (continuousReplay == null)
                    {
                        // The raw dump is skipped while a multi-frame reply is being gathered, so
                        // only the opening frame of such a reply is shown as bytes.
                        Arg.message = "Bytes from controller: " + BitConverter.ToString(messageFromCanBusIsoMsgBytes, 0, messageFromCanBusIsoMsgBytesLength);
                        msgReceivedEvent(this, Arg);
                    }

                    Arg.message = GetStrFromReceivedMessage(messageFromCanBusIsoMsgBytes, messageFromCanBusIsoMsgBytesLength, msgReceivedEvent, ref latestMessageSend, ref continuousReplay);
                    // Cleared after every frame, whether or not the frame produced text.
                    latestMessageSend = "";

                    // Frames that only add to a pending reply decode to empty text and are not
                    // reported; reading goes on with the next frame.
                    if (Arg.message == "")
                        continue;

                    Arg.message = "Text from controller: " + Arg.message;
                    msgReceivedEvent(this, Arg);

                }
                catch (CanBusWrapper.CanBusWrapper_ReceiveMessageError_Exception)
                {
                    // A receive error ends the loop without raising any event.
                    break;
                }
            }
        }
    }
}
