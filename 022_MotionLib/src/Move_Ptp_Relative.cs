/*
 * Runs a relative point-to-point move as a chain of controller requests, each sent from the reply
 * handler of the one before. Start stores the motion values, subscribes to both helpers and sends
 * the relative target. ServiceEndedEvent then dispatches on the text of the sent message: target
 * set, motion status read, motor-on state read, then the parameter list goes out through
 * CommandListSender. After SendEndedEventHandler sets the motion mode, the chain turns the motor
 * on and sends Begin, after which StartMotionEndedEvent fires. A helper error, or a status showing
 * the axis still moving, raises ErrorEvent and ends the chain.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Threading;

using GeneralServices;
using GeneralServicesForTools;
using GeneralServicesWithCommunication;
using IxveDor;
using SelneNia;

#region Description

/*
 Set the relative distance
 Get the motion status
 if stopped 
   Get the motor on state
   Set Standard parameters
   Set motion mode
   Set motor on
   Start the motion
 else
   Report an error
*/
#endregion

namespace MotionLib
{
    /// <summary>
    /// Starts a relative point-to-point motion
    /// </summary>
    class Move_Ptp_Relative
    {
        #region Variables

        // Error event
        public event SimpleEvent ErrorEvent;

        // Motion ended event
        public event SimpleEvent StartMotionEndedEvent;

        // Data
        private string m_Axis;
        /// <summary>
        /// Values from Start, kept for the later steps of the chain.
        /// </summary>
        private int m_MotionMode;
        private int m_Acceleration;
        private int m_Deceleration;
        private int m_EmergencyDeceleration;
        private int m_Speed;
        private int m_Jerk;
        private int m_RptWait;

        // Motion commands
        List<string> m_MessagesList;

        // Motion and Command list sender
        private MotionGeneralServices m_MotionGeneralServices;
        /// <summary>
        /// Sends the parameter list; its SendEndedEvent continues the chain in
        /// SendEndedEventHandler.
        /// </summary>
        private CommandListSender m_CommandListSender;

        #endregion

        #region Class API

        // 
        // Start service
        // --------------------------------------------------------------------
        public void Start(string axis, int distance, int motionMode, int acceleration, int deceleration, int emergencyDeceleration, 
                         int speed, int jerk, int rptWait)
        {
            m_Axis = axis;
            m_MotionMode = motionMode;
            m_Acceleration = acceleration;
            m_Deceleration = deceleration;
            m_EmergencyDeceleration = emergencyDeceleration;
            m_Speed = speed;
            m_Jerk = jerk;
            m_RptWait = rptWait;

            // New helpers are created on every Start, so handlers attached during an earlier call
            // are not attached to this run.
            m_MotionGeneralServices = new MotionGeneralServices();
            m_MotionGeneralServices.ErrorEvent += ErrorEventHandler;
            m_MotionGeneralServices.ServiceEndedEvent += new DalvaTroCommunicatorEvent(ServiceEndedEvent);

            m_CommandListSender = new CommandListSender();
            m_CommandListSender.ErrorEvent += ErrorEventHandler;
            m_CommandListSender.SendEndedEvent += SendEndedEventHandler;


            // Only the first request is sent here; the others follow from ServiceEndedEvent.
            m_MotionGeneralServices.SetRelTrgt(m_Axis, distance);
        }

        #endregion

        #region Event's handling

        //
        // Error event
        // --------------------------------------------------------------------
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Forwards helper errors with their original args; with no subscriber the error is
            // dropped.
            if (ErrorEvent != null)
            {
                ErrorEvent(this, e);
            }
        }

        //
        // Service ended event
        // --------------------------------------------------------------------
        private void ServiceEndedEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            // The reply is trimmed of carriage returns and '>' characters at both ends, then
            // parsed, so "1\r>" gives i = 1. A reply that is not a number leaves i at 0.
            char[] delimiter = { '\r', '>' };
            string message = e.MessageFromController.Trim(delimiter);
            int i = 0;

            int.TryParse(message, out i);

            // Each branch matches a substring of the message that was sent, so the query
            // "MotorOn\r" and the setting "MotorOn=1" lead to different steps.
            if (e.MessageSend.Contains("RelTrgt="))
            {
                m_MotionGeneralServices.GetMotionStat(m_Axis);
            }
            else if (e.MessageSend.Contains("MotionStat\r"))
            {
                // Any non-zero status counts as still moving: a dialog is shown and ErrorEvent
                // fires with empty args, which stops the chain.
                if (i != 0)
                {
                    // If the motion is not stopped we can not set new motion
                    // However, if the motion is stopped we start the motion here after the setting of all the parameters

                    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(40),
                                        MessBoxShowData.Instance.GetDataDescriptionByCode(148), SelneNia.EDialogTheme.ERROR);

                    if (ErrorEvent != null)
                    {
                        ErrorEvent(this, new SimpleEvent_EventArgs());
                    }

                    return;
                }

                m_MotionGeneralServices.GetMotorOn(m_Axis);
            }
            else if (e.MessageSend.Contains("MotorOn\r"))
            {
                // Set default params
                m_MessagesList = new List<string>();

                m_MessagesList.Add(m_Axis + "Accel=" + m_Acceleration.ToString() + "\r");
                m_MessagesList.Add(m_Axis + "Decel=" + m_Deceleration.ToString() + "\r");
                m_MessagesList.Add(m_Axis + "Speed=" + m_Speed.ToString() + "\r");

                // Jerk is added only when the MotorOn query returned 0.
                if (i == 0)
                {
                    m_MessagesList.Add(m_Axis + "Jerk=" + m_Jerk.ToString() + "\r");
                }

                m_MessagesList.Add(m_Axis + "EmrgDec=" + m_EmergencyDeceleration.ToString() + "\r");
                m_MessagesList.Add(m_Axis + "RptWait=" + m_RptWait.ToString() + "\r");

                m_CommandListSender.Send(m_MessagesList, true);
            }
            else if (e.MessageSend.Contains("MotionMode="))
            {
                // Once the motion mode is acknowledged, the motor is switched on whatever state
                // the earlier query reported.
                m_MotionGeneralServices.MotorOn(m_Axis);
            }
            else if (e.MessageSend.Contains("MotorOn=1"))
            {
                m_MotionGeneralServices.Begin(m_Axis);
            }
            else if (e.MessageSend.Contains("Begin"))
            {
                // Begin was acknowledged, so the move has been started but not necessarily
                // finished.
                if (StartMotionEndedEvent != null)
                {
                    StartMotionEndedEvent(this, new SimpleEvent_EventArgs());
                }
            }
        }

        //
        // Send ended event
        // --------------------------------------------------------------------
        private void SendEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Runs after the whole parameter list has been sent and continues the chain by setting
            // the motion mode.
            m_MotionGeneralServices.SetMotionMode(m_Axis, m_MotionMode);
        }

        #endregion
    }
}
