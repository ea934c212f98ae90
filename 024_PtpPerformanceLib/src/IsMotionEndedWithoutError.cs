using GeneralServicesForTools;
using IxveDor;
using MotionLib;

namespace PtpPerformanceLib
{
    /// <summary>
    /// After a motion has ended, reads the axis's motion end reason (MotionReason; 0 means the
    /// motion ended normally) and reports whether it ended with or without error.
    /// </summary>
    internal class IsMotionEndedWithoutError
    {
        /// <summary>
        /// Event : The end reason could not be read.
        /// </summary>
        public event SimpleEvent ErrorOnDataRequestEvent;
        /// <summary>
        /// Event : The motion ended for another reason than a normal end; Message holds the reason.
        /// </summary>
        public event SimpleEvent EndedWithErrorEvent;
        /// <summary>
        /// Event : The motion ended normally.
        /// </summary>
        public event SimpleEvent EndedWithNoErrorEvent;
        /// <summary>
        /// Event : The check was stopped while its request was still waiting for the reply.
        /// </summary>
        public event SimpleEvent StopedEvent;

        private MotionGeneralServices m_MotionGeneralServices;
        private bool m_IsStoped;
        private bool m_IsWaiting;

        public void Start(string axis)
        {
            m_IsStoped = false;
            m_IsWaiting = true;
            m_MotionGeneralServices = new MotionGeneralServices();
            m_MotionGeneralServices.ErrorEvent += ErrorEventHandler;
            m_MotionGeneralServices.ServiceEndedEvent += ServiceEndedEvent;
            m_MotionGeneralServices.GetMotionReason(axis);
        }

        public void Stop()
        {
            m_IsStoped = true;
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsWaiting = false;
            if (!m_IsStoped && ErrorOnDataRequestEvent != null)
            {
                ErrorOnDataRequestEvent(this, e);
            }
        }

        private void ServiceEndedEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            if (!m_IsWaiting)
            {
                return;
            }
            m_IsWaiting = false;
            if (m_IsStoped)
            {
                if (StopedEvent != null)
                {
                    StopedEvent(this, new SimpleEvent_EventArgs("Stopped"));
                }
                return;
            }

            string reply = e.MessageFromController.Trim('\r', '>');
            int reason;
            if (!int.TryParse(reply, out reason))
            {
                if (ErrorOnDataRequestEvent != null)
                {
                    ErrorOnDataRequestEvent(this, new SimpleEvent_EventArgs(reply));
                }
            }
            else if (reason == 0)
            {
                if (EndedWithNoErrorEvent != null)
                {
                    EndedWithNoErrorEvent(this, new SimpleEvent_EventArgs());
                }
            }
            else if (EndedWithErrorEvent != null)
            {
                EndedWithErrorEvent(this, new SimpleEvent_EventArgs("Motion end reason " + reason));
            }
        }
    }
}
