/*
 * Carries one message text in a public field for receive events.
 */
using System;

namespace Communication
{
    public class MsgReceivEventArgs : EventArgs
    {
        public string message;
    }              
}
