/*
 * Runs a repeated point-to-point motion test on one controller axis and grades each forward move
 * by its measured duration. StartRunningMotion sends a setup command list, and when it completes a
 * forward move starts. The end of the forward move triggers a query for its sample count, and the
 * reply records the time and starts the return move. The end of the return move waits, counts a
 * repetition and starts the next forward move. Once the repetition count is reached the motor is
 * switched off, and the reply to that raises MotionRunningEndedEvent with Passed or Failed and all
 * recorded times. Pause, Resume, Stop and Abort act through shared flags that each step checks
 * before going on.
 */
namespace PtpPerformanceLib
{
    #region Includes

    using GeneralServicesForTools;
    using GeneralServicesWithCommunication;
    using MotionLib;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using IxveDor;

    #endregion

    public class MotionRunner
    {
        #region constants

        /// <summary>
        /// With zero accepted failures, one forward move that is too slow, or whose sample reply
        /// cannot be parsed, marks the whole run as failed.
        /// </summary>
        private const int NUMBER_OF_ACCEPTED_FAILES = 0;
        #endregion constants
        #region events
        public event SimpleEvent ErrorEvent;
        public event MotionEndedEvent MotionRunningEndedEvent;
        public event SimpleEvent PausedEvent;
        public event SimpleEvent StopEvent;
        #endregion events
        #region members

        private CommandListSender m_CommandListSender;
        private MotionGeneralServices m_MotionGeneralServices;
        private MotionData m_MotionData;
        /// <summary>
        /// Equals RelativeDistanceToMove during a forward move and its negation during a return
        /// move; the handlers compare against it to tell which leg just ended.
        /// </summary>
        private int m_ActualDistanceToMove;
        /// <summary>
        /// Counts completed forward-and-return pairs; it is incremented only after a return move.
        /// </summary>
        private int m_RepetitionCoutner;
        /// <summary>
        /// Set once the run has actually halted at the end of a move, as opposed to
        /// m_IsPauseRequested, which Pause sets at once.
        /// </summary>
        private bool m_IsPaused;
        private bool m_IsPauseRequested;
        private bool m_IsStoped;
        private MotionExcute m_MotionExcute;
        private int m_FailedMotionsCounter;
        private bool m_IsMotionPassed;
        /// <summary>
        /// Durations in milliseconds of forward moves whose sample reply parsed, in run order,
        /// including those over the limit.
        /// </summary>
        private List<double> m_MotionsTimeList;
        #endregion members

        #region public functions
        /// <summary>
        /// Resets all run state and creates fresh service objects, so a new run carries no counters
        /// or times from an earlier one. The setup list switches the motor off before changing
        /// acceleration, deceleration, jerk and speed, and switches it back on last. The motion
        /// itself starts only from SendEndedEventHandler.
        /// </summary>
        public void StartRunningMotion(MotionData motionData)
        {
            m_MotionData = motionData;
            m_IsMotionPassed = true;
            m_FailedMotionsCounter = 0;
            m_IsPaused = false;
            m_IsPauseRequested = false;
            m_IsStoped = false;

            m_MotionGeneralServices = new MotionGeneralServices();
            m_MotionGeneralServices.ErrorEvent += ErrorEventHandler;
            m_MotionGeneralServices.ServiceEndedEvent += ServiceEndedEvent;
            m_CommandListSender = new CommandListSender();
            m_CommandListSender.ErrorEvent += ErrorEventHandler;
            m_CommandListSender.SendEndedEvent += SendEndedEventHandler;
            m_MotionsTimeList = new List<double>();
            m_RepetitionCoutner = 0;

            var commands = new List<string>
                {
                    m_MotionData.Axis + "InTargetTol=" + m_MotionData.TargetTolerance + "\r",
                    m_MotionData.Axis + "InTargetTime=" + m_MotionData.TargetTime + "\r",
                    m_MotionData.Axis + "MotorOn=0" + "\r",
                    m_MotionData.Axis + "Accel=" + m_MotionData.Acceleration + "\r",
                    m_MotionData.Axis + "Decel=" + m_MotionData.Deceleration +  "\r",
                    m_MotionData.Axis + "Jerk=" + m_MotionData.Jerk + "\r",
                    m_MotionData.Axis + "Speed=" + m_MotionData.Velocity + "\r",
                    m_MotionData.Axis + "MotionMode=1" + "\r",
                    m_MotionData.Axis + "MotorOn=1" + "\r"
                };

            m_CommandListSender.Send(commands, true);
        }
        #endregion public functions

        #region event functions
        /// <summary>
        /// Errors from the command sender, the general services and every move are re-raised with
        /// this runner as sender.
        /// </summary>
        private void ErrorEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            if (ErrorEvent != null)
            {
                ErrorEvent(this, e);
            }
        }

        private void StopedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (StopEvent != null)
            {
                StopEvent(this, e);
            }
        }


        private void MotionEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Checked before the direction test. A pause after a return move counts that
            // repetition; after a forward move, Resume reads its timing and starts the return move.
            if (m_IsPauseRequested)
            {
                if (m_ActualDistanceToMove != m_MotionData.RelativeDistanceToMove)
                {
                    ++m_RepetitionCoutner;
                }
                m_IsPaused = true;
                if (PausedEvent != null)
                {
                    PausedEvent(this, new SimpleEvent_EventArgs());
                }
                return;
            }

            if (m_ActualDistanceToMove == m_MotionData.RelativeDistanceToMove)
            {
                // Forward move ended: the reply to this query arrives in ServiceEndedEvent, which
                // records the time and starts the return move.
                m_MotionGeneralServices.GetMotionSamples_2(m_MotionData.Axis);
            }
            else
            {
                // Return move ended, so one repetition is complete.
                Thread.Sleep(m_MotionData.WaitTimeBetweenRepetitions);
                ++m_RepetitionCoutner;
                ExcuteNextMotion();
            }

        }

        private void MotionTimeoutEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Abort sets the stopped flag first, so any reply still pending is ignored by
            // ServiceEndedEvent.
            Abort();
            SelneNia.ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(43), e.Message, SelneNia.EDialogTheme.ERROR);
            if (ErrorEvent != null)
            {
                ErrorEvent(this, e);
            }
        }

        /// <summary>
        /// Checks run in order: a finished run switches the motor off even if a stop or pause is
        /// pending, then stop, then pause. Example: with NumberOfRepetitions 3, the counter reaches
        /// 3 after the third return move, and MotorOff is sent instead of a fourth forward move.
        /// </summary>
        private void ExcuteNextMotion()
        {
            if (m_RepetitionCoutner >= m_MotionData.NumberOfRepetitions)
            {
                m_MotionGeneralServices.MotorOff(m_MotionData.Axis);
                return;
            }

            if (m_IsStoped)
            {
                if (StopEvent != null)
                {
                    StopEvent(this, new SimpleEvent_EventArgs());
                }
                return;
            }

            if (m_IsPauseRequested)
            {
                m_IsPaused = true;
                if (PausedEvent != null)
                {
                    PausedEvent(this, new SimpleEvent_EventArgs());
                }
                return;
            }

            m_ActualDistanceToMove = m_MotionData.RelativeDistanceToMove;
            ExecuteMotion(m_ActualDistanceToMove);
        }

        /// <summary>
        /// Starts the first forward move without checking the repetition count, so at least one
        /// forward-and-return pair runs.
        /// </summary>
        void SendEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_ActualDistanceToMove = m_MotionData.RelativeDistanceToMove;
            ExecuteMotion(m_ActualDistanceToMove);
        }

        /// <summary>
        /// Converts a sample count to milliseconds using the controller loop rate: at 1000 samples
        /// per second, 250 samples give 250 ms. A time equal to MaximalAllowedMotionTime still
        /// passes, and the time is recorded before the check.
        /// </summary>
        private bool IsPassed(double samples)
        {
            var time = (1d / ControllerIdentityContainer.Instance.CurrentLoopSampleRate) * 1000 * samples;
            m_MotionsTimeList.Add(time);
            if (time > m_MotionData.MaximalAllowedMotionTime)
            {
                return false;
            }
            return true;
        }

        private void ServiceEndedEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            // Drops replies while paused or stopped; Resume clears the paused flag before
            // re-sending the sample query, so that reply is processed.
            if (m_IsPaused || m_IsStoped)
            {
                return;
            }

            if (e.MessageSend.Contains("MotionSamples[2]"))
            {
                string str = e.MessageFromController.Trim('\r', '>');
                int samples;
                // If parsing fails, no time is recorded and the move counts as failed.
                var passed = int.TryParse(str, out samples) && IsPassed(samples);
                if (!passed)
                {
                    ++m_FailedMotionsCounter;
                }
                if (m_FailedMotionsCounter > NUMBER_OF_ACCEPTED_FAILES)
                {
                    m_IsMotionPassed = false;
                }
                // The return move goes back by the same distance whether or not the forward move
                // passed.
                m_ActualDistanceToMove = m_MotionData.RelativeDistanceToMove * -1;
                ExecuteMotion(m_ActualDistanceToMove);
            }
            else if (e.MessageSend.Contains("MotorOn=0"))
            {

                // The run ends on the reply to a message containing "MotorOn=0"; the result
                // reflects every forward move of the run, not just the last.
                if (MotionRunningEndedEvent != null)
                {
                    string result = "Passed";
                    if (!m_IsMotionPassed)
                    {
                        result = "Failed";
                    }
                    MotionRunningEndedEvent(this, new MotionEndedEvent_Args(m_MotionData, result, m_MotionsTimeList));
                }
            }
        }

        /// <summary>
        /// Each move gets a new MotionExcute wired to this runner's handlers; m_MotionExcute keeps
        /// only the latest one, which is the one Stop and Abort act on.
        /// </summary>
        private void ExecuteMotion(int actualDistanceToMove)
        {
            m_MotionExcute = new MotionExcute();
            m_MotionExcute.ErrorEvent += ErrorEventHandler;
            m_MotionExcute.MotionEndedEvent += MotionEndedEventHandler;
            m_MotionExcute.TimeoutEvent += MotionTimeoutEventHandler;
            m_MotionExcute.StopedEvent += StopedEventHandler;
            m_MotionExcute.Start(m_MotionData.Axis, actualDistanceToMove, 60000d);
        }
        #endregion event functions

        #region control functions
        /// <summary>
        /// Only records the request; the current move finishes before the run halts. Clearing
        /// m_IsPaused means a Resume before the halt just withdraws the request.
        /// </summary>
        public void Pause()
        {
            m_IsPauseRequested = true;
            m_IsPaused = false;
        }

        /// <summary>
        /// Stop and Abort both set the stopped flag, which makes ServiceEndedEvent drop replies and
        /// ExcuteNextMotion raise StopEvent instead of moving. They differ only in calling Stop or
        /// Abort on the current move.
        /// </summary>
        public void Stop()
        {
            m_IsStoped = true;
            if (m_CommandListSender != null)
            {
                m_CommandListSender.Stop();
            }

            if (m_MotionExcute != null)
            {
                m_MotionExcute.Stop();
            }
        }

        public void Abort()
        {
            m_IsStoped = true;
            if (m_CommandListSender != null)
            {
                m_CommandListSender.Stop();
            }

            if (m_MotionExcute != null)
            {
                m_MotionExcute.Abort();
            }
        }

        public void Resume()
        {
            m_IsPauseRequested = false;
            if (m_IsPaused)
            {
                // Cleared first, so the reply to the sample query is not dropped.
                m_IsPaused = false;
                // A pause after a forward move left its timing unread, so the sample query is
                // repeated. After a return move the repetition was already counted, so the next
                // forward move starts.
                if (m_ActualDistanceToMove == m_MotionData.RelativeDistanceToMove)
                {
                    m_MotionGeneralServices.GetMotionSamples_2(m_MotionData.Axis);
                }
                else
                {
                    ExcuteNextMotion();
                }
            }

            // Also covers a Resume that arrives before a requested pause took effect: the request
            // is withdrawn and the run goes on.
            m_IsPaused = false;
        }
        #endregion control functions
    }
}
