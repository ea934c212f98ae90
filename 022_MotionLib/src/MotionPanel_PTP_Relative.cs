/*
 * Drives a relative point-to-point move on one axis by talking to a controller one request at a
 * time. Start builds a queue of motion-parameter settings, registers for communicator events and
 * sends a motor-on query. Each controller reply comes back through DalvaTroCommunicatorEvent to
 * MessageReceived, which picks the next request from the text of the message just answered: a
 * motion-status query, then each queued setting in order. After the last setting is acknowledged,
 * a MoveHandling object runs the move, and its error events are raised again from this panel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using UIDataControlsInteractionWithController;
using IxveDor;
using SelneNia;
using Communication;
using GeneralServicesForTools;

namespace MotionLib
{
    public class MotionPanel_PTP_Relative
    {
        public event SimpleEvent ErrorEvent;
        public event SimpleEvent BeforeErrorHandlingEvent;
        public event SimpleEvent AfterErrorHandlingEvent;

        /// <summary>
        /// Filled in by Register and passed with every Send so that replies come back to this
        /// instance.
        /// </summary>
        private ulong m_CommunicatorId;

        // List of messages to send
        private List<string> m_MessagesList;

        // Index of the next message to send
        private int m_MessagesIndex;

        // Axis
        private string m_Axis;

        /// <summary>
        /// Set only when Start finds a current connection, and used for every later send.
        /// </summary>
        private CommHandler m_CommHandler;

        private bool m_IsRepetitive;


        /// <summary>
        /// The caller must subscribe to the error events first, because replies arrive
        /// asynchronously after Start returns. The settings are only queued here, and none of them
        /// is sent until the motor-on and motion-status replies come back.
        /// </summary>
        public void Start(int acceleration, int deceleration, int emergencyDeceleration, int speed, int jerk, int relativeTarget, int repetitiveWaitTime,
            bool isRepetitive, string axis)
        {
            m_Axis = axis;
            m_IsRepetitive = isRepetitive;

            m_MessagesList = new List<string>();

            m_MessagesList.Add(axis + "Accel=" + acceleration.ToString() + "\r");
            m_MessagesList.Add(axis + "Decel=" + deceleration.ToString() + "\r");
            m_MessagesList.Add(axis + "EmrgDec=" + emergencyDeceleration.ToString() + "\r");
            m_MessagesList.Add(axis + "Speed=" + speed.ToString() + "\r");
            m_MessagesList.Add(axis + "Jerk=" + jerk.ToString() + "\r");
            m_MessagesList.Add(axis + "AbsTrgt=0\r");
            m_MessagesList.Add(axis + "RelTrgt=" + relativeTarget.ToString() + "\r");
            m_MessagesList.Add(axis + "RptWait=" + repetitiveWaitTime.ToString() + "\r");

            // Registration happens before the connection check, so it stays in place even when
            // Start returns early.
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);

            CommHandler theCpmmHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (null == theCpmmHandler)
                return;

            m_CommHandler = theCpmmHandler;

            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, (axis + "MotorOn\r"), m_CommHandler, 3500);
        }

        private void MessageReceived(DalvaTroCommunicatorEventArgs e)
        {
            // An error reply raises the before and after events around the shared error handling,
            // then ErrorEvent, and stops the sequence.
            if (e.MessageFromController.Contains("ERR"))
            {
                if (null != BeforeErrorHandlingEvent)
                    BeforeErrorHandlingEvent(this, new SimpleEvent_EventArgs());

                Services services = new Services();
                services.HandlerErrorFromController(e, null);

                if (null != AfterErrorHandlingEvent)
                    AfterErrorHandlingEvent(this, new SimpleEvent_EventArgs());

                if (null != ErrorEvent)
                    ErrorEvent(this, new SimpleEvent_EventArgs());

                return;

            }

            // Strips the prompt and carriage-return characters so the numeric replies can be
            // parsed.
            char[] charsToTrim = { '>', '\r' };
            string result = e.MessageFromController.Trim(charsToTrim);

            if (e.MessageSend.Contains("MotorOn"))
            {
                int isMotorOn;
                // If parsing fails, the value stays 0 and is handled the same as a reply of 0.
                int.TryParse(result, out isMotorOn);

                // When the reply is 1, the fifth queued entry (the Jerk setting) is removed, so
                // seven settings are sent instead of eight.
                if (1 == isMotorOn)
                    m_MessagesList.RemoveAt(4);

                DalvaTroCommunicator.Instance.Send(m_CommunicatorId, (m_Axis + "MotionStat\r"), m_CommHandler, 3500);
                return;
            }
            else if (e.MessageSend.Contains("MotionStat"))
            {
                int motionStat;
                int.TryParse(result, out motionStat);

                // A nonzero status shows an information dialog and ends the sequence without
                // sending any settings.
                if (motionStat != 0)
                {
                    ModalDialogHandler.Instance.ShowModalWindow
                        (MessBoxShowData.Instance.GetHeaderDescriptionByCode(40),
                          MessBoxShowData.Instance.GetDataDescriptionByCode(148),
                          EDialogTheme.INFO, "", "", false);

                    return;
                }

                else
                {
                    // Status 0 starts the settings from the first entry.
                    m_MessagesIndex = 0;

                }
            }
            else
            {
                // A reply to any queued setting moves on to the next entry.
                m_MessagesIndex++;
            }

            SendNextCommand();

        }

        private void SendNextCommand()
        {
            // The index reaches Count only after the reply to the last setting.
            if (m_MessagesIndex >= m_MessagesList.Count)
            {
                MoveHandling theMoveHandling = new MoveHandling();

                theMoveHandling.MotiondEndedEvent += MoveHandlingEndedEventHandler;
                theMoveHandling.ErrorEvent += ErrorEventHandler;
                theMoveHandling.BeforeErrorHandlingEvent += BeforeErrorHandlingEventHandler;
                theMoveHandling.AfterErrorHandlingEvent += AfterErrorHandlingEventHandler;

                int motionNumber = 1;

                // The repetitive flag chooses motion number 2 instead of 1 for the move.
                if (m_IsRepetitive)
                    motionNumber = 2;

                theMoveHandling.Start(m_Axis, motionNumber);
            }
            else
            {
                DalvaTroCommunicator.Instance.Send(m_CommunicatorId, m_MessagesList[m_MessagesIndex], m_CommHandler, 3500);
            }
        }

        private void MoveHandlingEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            
        }

        /// <summary>
        /// Passes the original event args on, while the before and after handlers create new ones.
        /// </summary>
        private void ErrorEventHandler(object service, SimpleEvent_EventArgs e)
        {
            if (null != ErrorEvent)
                ErrorEvent(this, e);
        }

        private void BeforeErrorHandlingEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (null != BeforeErrorHandlingEvent)
                BeforeErrorHandlingEvent(this, new SimpleEvent_EventArgs());
        }

        private void AfterErrorHandlingEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (null != AfterErrorHandlingEvent)
                AfterErrorHandlingEvent(this, new SimpleEvent_EventArgs());
        }


        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            // Only received messages drive the sequence, and all other event types are ignored.
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived: MessageReceived(e);
                    break;
            }
        }
    }
}
