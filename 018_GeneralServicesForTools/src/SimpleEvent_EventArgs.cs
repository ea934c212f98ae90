/*
 * Event data carrying one read-only message, fixed at construction; the parameterless constructor
 * sets it to an empty string.
 */
using System;

namespace GeneralServicesForTools
{
    public class SimpleEvent_EventArgs : EventArgs
    {
        public SimpleEvent_EventArgs()
        {
            m_Message = "";
        }

        public SimpleEvent_EventArgs(string message)
        {
            m_Message = message;
        }

        private string m_Message;

        public string Message { get { return m_Message; } }
    }
}
