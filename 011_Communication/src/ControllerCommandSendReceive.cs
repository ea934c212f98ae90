using System;
using System.Timers;
using GeneralServicesForTools;

namespace Communication
{
    public class ControllerCommandSendReceive
    {
        // the amount of time allowed to pass before the reply message is considered "timeout"
        private int m_WaitForReplayTimeout;

        #region Events
        public SimpleEvent ReceivedMessageEvent;
        public SimpleEvent TimeoutOccuredEvent;
        #endregion

        private CommHandler m_CommHandler;

        private System.Timers.Timer m_WaitForReplayTimer;

        public ControllerCommandSendReceive()
        {
        }

        /// <summary>
        /// Public method to send a command and register for a SimpleEvent command to receive a callback
        /// </summary>
        public void SendAndReceive(CommHandler commHandler, string command, int waitForReplayTimeout)
        {
            if (commHandler == null)
            {
                return;
            }

            // end any wait still pending from a previous command
            Stop();

            // save this here for use once the message is received asynchronously
            m_CommHandler = commHandler;

            // Attach a CommHandler_OnMessageReceived callback
            m_CommHandler.MessageReceivedEvent += new SimpleEvent(this.MsgReceivEventHandler);
            
            // send the message
            m_CommHandler.SendString(command);

            // set the timer that will generate a timeout if no reply is received
            m_WaitForReplayTimeout = waitForReplayTimeout;
            // A new timer is made on every call; the previous one is released here.
            if (m_WaitForReplayTimer != null)
            {
                m_WaitForReplayTimer.Elapsed -= TimeoutHandler;
                m_WaitForReplayTimer.Dispose();
            }
            m_WaitForReplayTimer = new System.Timers.Timer();
            m_WaitForReplayTimer.Interval = m_WaitForReplayTimeout;
            m_WaitForReplayTimer.Elapsed += new ElapsedEventHandler(TimeoutHandler);
            // Starts the wait only after the send has returned; a reply raised during SendString
            // can arrive before the timer exists.
            m_WaitForReplayTimer.Enabled = true;
        }

        // invoked after waiting a resonable amount o' time and no reply message was received from the controller
        private void TimeoutHandler(object sender, EventArgs e)
        {
            // "freeze" the timer
            if (m_WaitForReplayTimer != null)
            {
                m_WaitForReplayTimer.Stop();
            }
            // message the class that instanciated this one (directly or indirectly) that we timed out
            if (TimeoutOccuredEvent != null)
            {
                TimeoutOccuredEvent(this, new SimpleEvent_EventArgs("Timeout"));
            }
            // remove myself as a client of the MessageReceievd event
            if (m_CommHandler != null)
            {
                // After a timeout the handler unsubscribes, so a late reply is not also reported.
                m_CommHandler.MessageReceivedEvent -= MsgReceivEventHandler;
                m_CommHandler = null;
            }
        }

        // a respose to a command was receieved - send it back up the pipe
        private void MsgReceivEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // "freeze" the timer
            if (m_WaitForReplayTimer != null)
            {
                m_WaitForReplayTimer.Stop();
            }

            // pass the reply up
            if (ReceivedMessageEvent != null)
            {
                // The first message of any kind counts as the reply, including a disconnect notice
                // raised by the handler.
                ReceivedMessageEvent(this, new SimpleEvent_EventArgs(e.Message));
            }

            // remove myself as a client of the MessageReceievd event
            if (m_CommHandler != null)
            {
                m_CommHandler.MessageReceivedEvent -= MsgReceivEventHandler;
                m_CommHandler = null;
            }
        }

        public void Stop()
        {
            // "freeze" the timer
            if (m_WaitForReplayTimer != null)
            {
                m_WaitForReplayTimer.Stop();
            }

            // remove myself as a client of the MessageReceievd event
            if (m_CommHandler != null)
            {
                m_CommHandler.MessageReceivedEvent -= MsgReceivEventHandler;
                m_CommHandler = null;
            }
        }
    }
}
