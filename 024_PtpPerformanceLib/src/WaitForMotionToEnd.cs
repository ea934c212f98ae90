using System;
using System.Timers;
using MotionLib;
using GeneralServicesForTools;
using IxveDor;

namespace PtpPerformanceLib
{
    /// <summary>
    /// Class for checking that an axis has reached its assumed endpoint.
    /// </summary>
    internal class WaitForMotionToEnd
    {
         /// <summary>
        /// Event : An error occurred.
        /// </summary>
        public event SimpleEvent ErrorEvent;

        /// <summary>
        /// Event : The motion has ended.
        /// </summary>
        public event SimpleEvent MotionEndedEvent;

        /// <summary>
        /// Event : Operation has been aborted due to timeout.
        /// </summary>
        public event SimpleEvent TimeoutEvent;

        /// <summary>
        /// Class to carry out the actual check.
        /// </summary>
        Timer m_WaitForNextRequest;

        /// <summary>
        /// Raises the timeout when the motion has not ended within the maximal motion time.
        /// </summary>
        Timer m_MotionTimeout;

        /// <summary>
        /// General services Class.
        /// </summary>
        MotionGeneralServices m_MotionGeneralServices;

        /// <summary>
        /// Axis Letter.
        /// </summary>
        private string m_Axis;

        /// <summary>
        /// is Stoped.
        /// </summary>
        private bool m_IsStoped;


        /// <summary>
        /// Activation of the class.
        /// </summary>
        /// <param name="axis">Axis Letter.</param>
        /// <param name="maximalMotionTime">Maximum time to complete the motion.</param>
        public void Start(string axis, double maximalMotionTime)
        {
            // Start resets the stopped flag, so an instance can be started again after Stop.
            m_Axis = axis;
            m_IsStoped = false;
            // Build timer.
            m_WaitForNextRequest = new Timer();
            // A new in-target query is sent 50 ms after each reply that is not 4. The timer is
            // restarted after each reply, so the queries never overlap.
            m_WaitForNextRequest.Interval = 50;
            m_WaitForNextRequest.Elapsed += TimerHandle;
            m_MotionTimeout = new Timer(maximalMotionTime) { AutoReset = false };
            m_MotionTimeout.Elapsed += TimeoutHandle;

            // Build general services class.
            m_MotionGeneralServices = new MotionGeneralServices();
            // Set events handlers.
            m_MotionGeneralServices.ErrorEvent += ErrorEventHandler;
            // Replies come back through ServiceEndedEvent, which either ends the wait or starts
            // the timer for the next query.
            m_MotionGeneralServices.ServiceEndedEvent += ServiceEndedEvent;

            // start Checking if the motion has ended.
            m_MotionTimeout.Start();
            m_MotionGeneralServices.GetInTargetStat(m_Axis);
        }

        /// <summary>
        /// Handles timeout.
        /// Raised when the timer reaches the specified time.
        /// </summary>
        /// <param name="sender">object that raised the event.</param>
        /// <param name="e">reason for raising the event.</param>
        private void TimeoutHandle(object sender, System.EventArgs e)
        {
            // Stop checking; a reply still on its way is dropped.
            Stop();
            if (TimeoutEvent != null)
            {
                // Send Timeout event.
                TimeoutEvent(this, new SimpleEvent_EventArgs(PtpPerformanceLib.Properties.PtpPerformanceLib_Strings.Default.TimeoutOnMotion));
            }
        }

        /// <summary>
        /// Handles the recurring check.
        /// Raised when the timer reaches the time between checks.
        /// </summary>
        /// <param name="sender">object that raised the event.</param>
        /// <param name="e">reason for raising the event.</param>
        private void TimerHandle(object sender, System.EventArgs e)
        {
            // stop the timer.
            m_WaitForNextRequest.Stop();
            // Check again.
             m_MotionGeneralServices.GetInTargetStat(m_Axis);
        }
        

        /// <summary>
        /// Error Event Handler.
        /// </summary>
        /// <param name="sender">object that raised the event.</param>
        /// <param name="e">reason for raising the event.</param>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // stop the timer.
            m_WaitForNextRequest.Stop();
            m_MotionTimeout.Stop();
            // Send error event.
            if (ErrorEvent != null)
            {
                ErrorEvent(this, e);
            }
        }


        /// <summary>
        /// Service Ended Event Handler.
        /// </summary>
        /// <param name="sender">object that raised the event.</param>
        /// <param name="e">reason for raising the event.</param>
        private void ServiceEndedEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            // is Stoped.
            if (m_IsStoped)
            {
                // A reply that arrives after Stop is dropped, so no motion-ended event follows a
                // stop.
                return;
            }

            // The response the redy promt after the answer.
            char[] trimReturn = { '\r', '>' };
            // The reply ends with a carriage return and the controller prompt. Both are trimmed
            // off before the number is parsed.
            string messageFromController = e.MessageFromController.Trim(trimReturn);
            // Convert the return on the prompt to number.
            int messageFromControllerInt;
            // A reply that does not parse becomes 0, so it counts as not in target and the query
            // is sent again.
            int.TryParse(messageFromController, out messageFromControllerInt);

            // Compare to the in target stat.
            if (messageFromControllerInt != 4)
            {
                // start the timer.
                m_WaitForNextRequest.Start();
            }
            else
            {
                // stop the timer.
                m_WaitForNextRequest.Stop();
                m_MotionTimeout.Stop();
                // Send Motion ended event.
                if (MotionEndedEvent != null)
                {
                    // The timer is already stopped before this event, so no more queries go out
                    // after the motion has ended.
                    MotionEndedEvent(this, new SimpleEvent_EventArgs());
                }
            }
        }

        /// <summary>
        /// Stop Checking if the axis has reached its assumed endpoint.
        /// </summary>
        public void Stop()
        {
            // is Stoped.
            m_IsStoped = true;
            // stop the timer.
            m_WaitForNextRequest.Stop();
            m_MotionTimeout.Stop();
        }
    }
}
