/*
 * Splits incoming text into messages ending in a terminator. Each call joins the carried-over
 * fragment with the new text. It returns everything up to and including the first terminator and
 * leaves the rest in the ref buffer. It returns "" when no terminator has arrived yet.
 */
using System;


namespace SocketServices
{
    public class ReceivedMessageHandling
    {

        public string GetMessageToSend(string message,string endOfMessage, ref string partialReceivedMessage)
        {
            string messageToSend = "";
            if (message == "")
            {
                message = partialReceivedMessage;
            }
            else
            {
                message = partialReceivedMessage + message;
            }
            int messageEndPos = message.IndexOf(endOfMessage);
            if (messageEndPos < 0)
            {
                partialReceivedMessage = message;
                return "";
            }
            // Example: with buffer "a>\rb" and terminator ">\r", this returns "a>\r" with the
            // terminator kept, and "b" is left buffered for the next call.
            string partToSend = message.Substring(0, messageEndPos + endOfMessage.Length);
            messageToSend = messageToSend + partToSend;
            partialReceivedMessage = "";
            if (partToSend.Length != message.Length)
            {
                partialReceivedMessage = message.Substring(partToSend.Length);
            }
            return messageToSend;

        }
    }
}
