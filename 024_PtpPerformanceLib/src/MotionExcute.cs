using System.Collections.Generic;
using System.Threading;
using MotionLib;
using GeneralServicesForTools;
using GeneralServicesWithCommunication;

namespace PtpPerformanceLib
{
    /// <summary>
    /// Class to perform a single axis test.
    /// </summary>
    internal class MotionExcute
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
        /// Event : Operation has been aborted by the user.
        /// </summary>
        public event SimpleEvent StopedEvent;

        /// <summary>
        /// Axis Letter.
        /// </summary>
        public string m_Axis;

        /// <summary>
        /// Size of the motion back and forward.
        /// </summary>
        public int m_RelativeDistanceToMove;

        /// <summary>
        /// Size of the actual motion back and forward.
        /// </summary>
        public int m_ActualRelativeDistanceToMove;

        /// <summary>
        /// Class that sends separate commands to the controller.
        /// </summary>
        CommandListSender m_CommandListSender;

        /// <summary>
        /// Class that checks if the assumed endpoint has been reached.
        /// </summary>
        WaitForMotionToEnd m_WaitForMotionToEnd;

        /// <summary>
        /// Check that the movement ended without error.
        /// </summary>
        IsMotionEndedWithoutError m_IsMotionEndedWithoutError;

        /// <summary>
        /// Maximum time to complete the motion.
        /// </summary>
        private double m_MaximalMotinTime;

        /// <summary>
        /// Start the motion.
        /// </summary>
        /// <param name="axis"> The Axis Letter.</param>
        /// <param name="relativeDistanceToMove">Size of the motion back and forward.</param>
        /// <param name="maximalMotinTime">Maximum time to complete the motion</param>
        public void Start(string axis, int relativeDistanceToMove, double maximalMotinTime)
        {
            // Start stores the axis, distance and time limit before sending, because the later
            // stages use them from these fields.
            m_Axis = axis;

            m_RelativeDistanceToMove = relativeDistanceToMove;
            m_MaximalMotinTime = maximalMotinTime;

            // Clear the stages of any previous run.
            m_WaitForMotionToEnd = null;
            m_IsMotionEndedWithoutError = null;

            // Build the send class.
            m_CommandListSender = new CommandListSender();
            // Set Error event handler.
            m_CommandListSender.ErrorEvent += ErrorEventHandler;
            // Set Ended event handler.
            m_CommandListSender.SendEndedEvent += SendEndedEventHandler;

            // Set default.
            m_ActualRelativeDistanceToMove = m_RelativeDistanceToMove;

            // Build the command list.
            List<string> commandList = new List<string>();
            // Each command is the axis letter followed by the command text and ends with a
            // carriage return. For axis A and distance 1000 this is "ARelTrgt=1000\r".
            commandList.Add(m_Axis + "RelTrgt=" + m_RelativeDistanceToMove + "\r");
            // Begin is sent after RelTrgt so the motion uses the target just set.
            commandList.Add(m_Axis + "Begin\r");

            // Send the command list.
            m_CommandListSender.Send(commandList, true);
        }

        /// <summary>
        /// Error Event Handler.
        /// </summary>
        /// <param name="sender">object that raised the event.</param>
        /// <param name="e">reason for raising the event.</param>
        void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Send error event.
            if (ErrorEvent != null)
            {
                // Errors from every stage come here: sending, waiting for the target, and the
                // error check.
                ErrorEvent(this, e);
            }
        }

        /// <summary>
        /// Sending Ended Event Handler.
        /// </summary>
        /// <param name="sender">object that raised the event.</param>
        /// <param name="e">reason for raising the event.</param>
        void SendEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Build the send class.
            m_WaitForMotionToEnd = new WaitForMotionToEnd();
            // Set Error event handler.
            m_WaitForMotionToEnd.ErrorEvent += ErrorEventHandler;
            // Set Ended event handler.
            m_WaitForMotionToEnd.MotionEndedEvent += MotionEndedEventHandler;
            // Set Timeout event handler.
            m_WaitForMotionToEnd.TimeoutEvent += MotionTimeoutEventHandler;

            // Wait for motion to end.
            m_WaitForMotionToEnd.Start(m_Axis, m_MaximalMotinTime);
        }

        /// <summary>
        /// Motion Ended Event Handler.
        /// </summary>
        /// <param name="sender">object that raised the event.</param>
        /// <param name="e">reason for raising the event.</param>
        void MotionEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Build the send class.
            m_IsMotionEndedWithoutError = new IsMotionEndedWithoutError();
            // Set Error event handler.
            m_IsMotionEndedWithoutError.ErrorOnDataRequestEvent += ErrorEventHandler;
            // Set Ended with error event handler.
            m_IsMotionEndedWithoutError.EndedWithErrorEvent += ErrorEventHandler;
            // Set Ended with no error event handler.
            m_IsMotionEndedWithoutError.EndedWithNoErrorEvent += EndedWithNoErrorEventHandler;
            // Set Stoped event handler.
            m_IsMotionEndedWithoutError.StopedEvent += StopedEventHandler;

            // Wait for motion to end.
            m_IsMotionEndedWithoutError.Start(m_Axis);
        }

        /// <summary>
        /// Motion Timeout Event Handler.
        /// </summary>
        /// <param name="sender">object that raised the event.</param>
        /// <param name="e">reason for raising the event.</param>
        void MotionTimeoutEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Send timeout event.
            if (TimeoutEvent != null)
            {
                TimeoutEvent(this, e);
            }
        }

        /// <summary>
        /// Ended With No Error Event Handler.
        /// </summary>
        /// <param name="sender">object that raised the event.</param>
        /// <param name="e">reason for raising the event.</param>
        void EndedWithNoErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Send Motion ended event.
            if (MotionEndedEvent != null)
            {
                // Motion-ended is raised only after the error check passes, not when the target is
                // first reached.
                MotionEndedEvent(this, new SimpleEvent_EventArgs());
            }
        }

        /// <summary>
        /// Stoped Event Handler.
        /// </summary>
        /// <param name="sender">object that raised the event.</param>
        /// <param name="e">reason for raising the event.</param>
        void StopedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (StopedEvent != null)
            {
                StopedEvent(this, e);
            }
        }

        /// <summary>
        /// Cancel Motion.
        /// </summary>
        public void Abort()
        {
            StopMotion("Aborted");
        }

        /// <summary>
        /// Cancel Motion.
        /// </summary>
        public void Stop()
        {
            StopMotion("Stopped");
        }

        /// <summary>
        /// Cancel Motion.
        /// </summary>
        private void StopMotion(string stopMode)
        {
            // Stop sending, so no later command is sent and no wait for the motion starts.
            if (m_CommandListSender != null)
            {
                m_CommandListSender.Stop();
            }

            // Stop checking the movement status if it is in progress.
            if (m_WaitForMotionToEnd != null)
            {
                // Stop checking the movement status.
                m_WaitForMotionToEnd.Stop();

                // Send Stoped event.
                if (StopedEvent != null)
                {
                    // The stop mode text, "Aborted" or "Stopped", goes in the event so listeners
                    // can tell the two apart.
                    StopedEvent(this, new SimpleEvent_EventArgs(stopMode));
                }
            }

            // Stop checking the movement status if it is in progress.
            if (m_IsMotionEndedWithoutError != null)
            {
                // Stop checking the movement status.
                m_IsMotionEndedWithoutError.Stop();
            }

            // Nothing was running, so report the stop right away.
            if (m_WaitForMotionToEnd == null && m_IsMotionEndedWithoutError == null && StopedEvent != null)
            {
                // If no stage has started yet, the stop is reported at once with empty arguments.
                // Without it, listeners would get no stopped event at all.
                StopedEvent(this, new SimpleEvent_EventArgs());
            }
        }
    }
}
