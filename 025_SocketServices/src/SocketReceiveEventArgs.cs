/*
 * Event data holding received text and a user id; SocketClient passes -1, the listener passes the
 * client's index.
 */
using System;


namespace SocketServices
{
    public class SocketReceiveEventArgs : EventArgs
    {
        public SocketReceiveEventArgs(string message, int userId)
        {
            Message = message;
            UserId = userId;
        }

        public string Message { get; set; }
        public int UserId { get; set; }
    }
}
