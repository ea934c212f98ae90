/*
 * Moves each listed axis to its start position, one axis at a time, through a chain of events. For
 * each axis, MoveToNextStartPosition sends MotorOff; the services' ServiceEndedEvent starts an
 * absolute point-to-point move; the move's start-ended event starts a wait of up to 60000 for
 * motion end; and a final error check either advances to the next axis or reports an error. Pause,
 * Stop and Abort only set flags or stop the helper that is running, and the chain checks the flags
 * before each axis. Errors and timeouts from every helper are forwarded as ErrorEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveDor;
using GeneralServicesForTools;

namespace PtpPerformanceLib
{
    class MoveToAllStartPositions
    {
        public event SimpleEvent ErrorEvent;

        public event SimpleEvent PausedEvent;

        public event SimpleEvent StopedEvent;

        public event SimpleEvent MoveToAllStartPositionEndedEvent;

        /// <summary>
        /// m_StartPositionIndex selects the axis every handler works on, and it reaches Count once
        /// the last axis has passed its error check.
        /// </summary>
        private List<StartPositionData> m_StartPositionDataList;
        private int m_StartPositionIndex;
        private MotionLib.MotionGeneralServices m_MotionGeneralServices;
        private bool m_IsPaused;
        private bool m_IsStoped;
        private bool m_IsAbort;
        /// <summary>
        /// Set only when MoveToNextStartPosition actually returned because of a pause, so Resume
        /// knows whether it must restart the chain itself.
        /// </summary>
        private bool m_IsHeldByPause;
        /// <summary>
        /// These two are non-null only while their step runs for the current axis; Stop and Abort
        /// use that to decide which helper to stop.
        /// </summary>
        private WaitForMotionToEnd m_WaitForMotionToEnd;
        private IsMotionEndedWithoutError m_IsMotionEndedWithoutError;
        
        public void Start(List<StartPositionData> startPositionDataList)
        {
            // Cleared so that Stop does not find helpers left over from an earlier run of this
            // object.
            m_WaitForMotionToEnd = null;
            m_IsMotionEndedWithoutError = null;
        
            m_StartPositionDataList = startPositionDataList;
            m_StartPositionIndex = 0;
            m_IsPaused = false;
            m_IsStoped = false;
            m_IsAbort = false;
            m_IsHeldByPause = false;
            // A new services object is made and subscribed on each Start, so its ended events
            // drive this run's chain.
            m_MotionGeneralServices = new MotionLib.MotionGeneralServices();
            m_MotionGeneralServices.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            m_MotionGeneralServices.ServiceEndedEvent += new DalvaTroCommunicatorEvent(ServiceEndedEvent);
            MoveToNextStartPosition();
        }

        /// <summary>
        /// Checks are made in order: stop first, then pause, then end of list, so a stop requested
        /// while paused still raises StopedEvent.
        /// </summary>
        private void MoveToNextStartPosition()
        {
            if (m_IsStoped)
            {
                if (StopedEvent != null)
                {
                    string message = "Stopped";
                    if (m_IsAbort)
                    {
                        message = "Aborted";
                    }
                    StopedEvent(this, new SimpleEvent_EventArgs(message));
                }
                return;
            }

            // The current axis has already finished here, so a pause holds the chain between axes
            // and never mid-motion.
            if (m_IsPaused)
            {
                m_IsHeldByPause = true;
                if (PausedEvent != null)
                {
                    PausedEvent(this, new SimpleEvent_EventArgs());
                }
                return;
            }

            // For example, with three entries, the chain arrives here after the third error check
            // has raised index to 3.
            if (m_StartPositionIndex >= m_StartPositionDataList.Count)
            {
                if (m_IsStoped)
                {
                    string message = "Stopped";
                    if (m_IsAbort)
                    {
                        message = "Aborted";
                    }

                    if (StopedEvent != null)
                    {
                        StopedEvent(this, new SimpleEvent_EventArgs(message));
                    }
                    return;
                }

                // Blocks the calling thread for 100 ms before MoveToAllStartPositionEndedEvent is
                // raised.
                System.Threading.Thread.Sleep(100);
                if (MoveToAllStartPositionEndedEvent != null)
                {
                    MoveToAllStartPositionEndedEvent(this, new SimpleEvent_EventArgs());
                }
                return;
            }

            // Nothing is awaited here; the chain carries on in ServiceEndedEvent when the services
            // object reports that the request has ended.
            m_MotionGeneralServices.MotorOff(m_StartPositionDataList[m_StartPositionIndex].Axis);
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (ErrorEvent != null)
            {
                ErrorEvent(this, e);
            }
        }

        private void StopedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (StopedEvent != null)
            {
                StopedEvent(this, new SimpleEvent_EventArgs());
            }
        }

        /// <summary>
        /// The wait is started with 60000 for the current axis; running out of it is an error.
        /// </summary>
        private void AbsMotionStartEndedHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Each axis gets a new wait object with its own handlers, which ties its events to the
            // current index.
            m_WaitForMotionToEnd = new WaitForMotionToEnd();
            m_WaitForMotionToEnd.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            // A timeout is forwarded as a plain ErrorEvent, so listeners cannot tell it apart from
            // other errors, and the chain stops at this axis.
            m_WaitForMotionToEnd.TimeoutEvent += new SimpleEvent(ErrorEventHandler);
            m_WaitForMotionToEnd.MotionEndedEvent += new SimpleEvent(MotionEndedEventHandler);
            m_WaitForMotionToEnd.Start(m_StartPositionDataList[m_StartPositionIndex].Axis, 60000d);
        }

        private void MotionEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsMotionEndedWithoutError = new IsMotionEndedWithoutError();
            m_IsMotionEndedWithoutError.ErrorOnDataRequestEvent += new SimpleEvent(ErrorEventHandler);
            m_IsMotionEndedWithoutError.EndedWithErrorEvent += new SimpleEvent(ErrorEventHandler);
            m_IsMotionEndedWithoutError.EndedWithNoErrorEvent += new SimpleEvent(EndedWithNoErrorEventHandler);
            m_IsMotionEndedWithoutError.StopedEvent += new SimpleEvent(StopedEventHandler);
            m_IsMotionEndedWithoutError.Start(m_StartPositionDataList[m_StartPositionIndex].Axis);
        }

        /// <summary>
        /// Only this success path advances the index; error paths leave it on the failing axis,
        /// where Abort can still address it.
        /// </summary>
        private void EndedWithNoErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_WaitForMotionToEnd = null;
            m_IsMotionEndedWithoutError = null;
            m_StartPositionIndex++;
            MoveToNextStartPosition();
        }

        /// <summary>
        /// Any ended message that contains "Stop" is reported as a stop, with "Aborted" when Abort
        /// set the flag; every other ended message starts the move for the current axis unless a
        /// stop is pending.
        /// </summary>
        private void ServiceEndedEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            if (e.MessageSend.Contains("Stop"))
            {
                string message = "Stopped";
                if (m_IsAbort)
                {
                    message = "Aborted";
                }

                if (StopedEvent != null)
                {
                    StopedEvent(this, new SimpleEvent_EventArgs(message));
                }
                return;
            }

            // A stop requested before the move starts ends the chain silently here, without
            // raising StopedEvent.
            if (m_IsStoped)
            {
                return;
            }

            StartPositionData startPositionData = m_StartPositionDataList[m_StartPositionIndex];
            MotionLib.Move_Ptp_Absolute move_Ptp_Absolute = new MotionLib.Move_Ptp_Absolute();
            move_Ptp_Absolute.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            move_Ptp_Absolute.StartMotionEndedEvent += new SimpleEvent(AbsMotionStartEndedHandler);

            // One repetition moves the axis once to StartPosition; the subscribed handler then
            // waits for that motion to end.
            int repetitions = 1;
            move_Ptp_Absolute.Start(startPositionData.Axis, startPositionData.StartPosition, repetitions, startPositionData.Acceleration, startPositionData.Deceleration, startPositionData.Deceleration, startPositionData.Speed, 
                                    startPositionData.Jerk, 0);
        }

        /// <summary>
        /// Only sets the flag; the axis that is running completes all its steps before
        /// MoveToNextStartPosition sees it.
        /// </summary>
        public void Pause()
        {
            m_IsPaused = true;
        }

        /// <summary>
        /// Stop raises StopedEvent here; during the error check of an axis it is raised again
        /// when the check reports the stop.
        /// </summary>
        public void Stop()
        {
            m_IsStoped = true;
            if (m_WaitForMotionToEnd != null)
            {
                m_WaitForMotionToEnd.Stop();
                if (StopedEvent != null)
                {
                    StopedEvent(this, new SimpleEvent_EventArgs("Stopped"));
                }
            }
            if (m_IsMotionEndedWithoutError != null)
            {
                m_IsMotionEndedWithoutError.Stop();
            }
            if (m_WaitForMotionToEnd == null && m_IsMotionEndedWithoutError == null)
            {
                if (StopedEvent != null)
                {
                    StopedEvent(this, new SimpleEvent_EventArgs());
                }
            }
        }

        public void Abort()
        {
            m_IsAbort = true;
            m_IsStoped = true;
            // The bounds check keeps Stop from indexing past the list when Abort is called after
            // the last axis, where the index equals Count.
            if (m_StartPositionIndex < m_StartPositionDataList.Count && m_StartPositionIndex >= 0)
            {
                m_MotionGeneralServices.Stop(m_StartPositionDataList[m_StartPositionIndex].Axis);
            }
            
            // Abort raises no StopedEvent itself; it comes from the services' Stop message or from
            // a helper's stop.
            if (m_WaitForMotionToEnd != null)
            {
                m_WaitForMotionToEnd.Stop();
            }

            if (m_IsMotionEndedWithoutError != null)
            {
                m_IsMotionEndedWithoutError.Stop();
            }
        }

        /// <summary>
        /// The chain goes on from here only where the pause has held it. While a step is still
        /// running, the pause is only cleared and the step goes on by itself.
        /// </summary>
        public void Resume()
        {
            m_IsPaused = false;
            if (m_IsHeldByPause)
            {
                m_IsHeldByPause = false;
                MoveToNextStartPosition();
            }
        }
    }
}
