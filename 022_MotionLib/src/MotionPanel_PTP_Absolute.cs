/*
 * Runs an absolute point-to-point move as a chain of requests, where each send happens only after
 * the previous reply. Start stores the axis, builds eight parameter assignments, registers with
 * the communicator and queries MotorOn. If that reply is 1, Jerk is dropped from the list.
 * MotionStat is then queried and must be 0, otherwise a modal error dialog ends the chain. The
 * parameters are then sent one per reply in list order. Once all have been answered, a
 * MoveHandling object is started with state 1, or 2 if the move is repetitive. Any reply
 * containing "ERR" stops the chain and raises ErrorEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Communication;
using GeneralServicesForTools;
using IxveDor;
using SelneNia;
using UIDataControlsInteractionWithController;

namespace MotionLib
{
    internal class MotionPanel_PTP_Absolute
    {
        public event SimpleEvent ErrorEvent;

        #region Private Data Members

        private ulong m_CommunicatorId;
        /// <summary>
        /// Send order equals list order. Position 4 must be the Jerk entry, because the MotorOn
        /// reply removes index 4.
        /// </summary>
        private List<string> m_MessagesList;
        /// <summary>
        /// Set to 0 by the MotionStat reply and incremented by each later reply, so it points at
        /// the next entry to send.
        /// </summary>
        private int m_MessagesIndex;
        private string m_Axis;
        private CommHandler m_CommHandler;
        private bool m_IsRepetitive;

        #endregion
        public void Start(int acceleration, int deceleration, int emergencyDeceleration, int speed, int jerk, int absoluteTarget, int repetitiveWaitTime, bool isRepetitive, string axis)
        {
            m_Axis = axis;
            m_IsRepetitive = isRepetitive;
            m_MessagesList = new List<string>();
            m_MessagesList.Add(axis + "Accel=" + acceleration + "\r");
            m_MessagesList.Add(axis + "Decel=" + deceleration + "\r");
            m_MessagesList.Add(axis + "EmrgDec=" + emergencyDeceleration + "\r");
            m_MessagesList.Add(axis + "Speed=" + speed + "\r");
            m_MessagesList.Add(axis + "Jerk=" + jerk + "\r");
            // RelTrgt is zeroed before AbsTrgt is written, and both are sent before RptWait.
            m_MessagesList.Add(axis + "RelTrgt=0" + "\r");
            m_MessagesList.Add(axis + "AbsTrgt=" + absoluteTarget + "\r");
            m_MessagesList.Add(axis + "RptWait=" + repetitiveWaitTime + "\r");

            // Registration happens before the connection check, so with no connection the instance
            // is registered but nothing is sent.
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);

            CommHandler txtCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (txtCommHandler == null)
            {
                return;
            }
            m_CommHandler = txtCommHandler;

            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, axis + "MotorOn" + "\r", m_CommHandler, 3500);
        }
        private void MessageReceived(DalvaTroCommunicatorEventArgs e)
        {
            if (e.MessageFromController.Contains("ERR"))
            {
                Services services = new Services();
                services.HandlerErrorFromController(e, null);
                if (ErrorEvent != null)
                {
                    ErrorEvent(this, new SimpleEvent_EventArgs());
                }
                return;
            }
            // Strips '>' and '\r' from both ends only: "1\r>" becomes "1".
            string receivedMessage = e.MessageFromController.Trim(new char[] { '>', '\r' });

            if (e.MessageSend.Contains("MotorOn"))
            {
                int motorOnState;
                // If parsing fails, the value stays 0, so an unreadable reply keeps Jerk in the
                // list.
                int.TryParse(receivedMessage, out motorOnState);
                if (motorOnState == 1)
                {
                    // Removing Jerk shrinks the list from 8 to 7 entries and shifts RptWait to
                    // index 6.
                    m_MessagesList.RemoveAt(4);
                }
                DalvaTroCommunicator.Instance.Send(m_CommunicatorId, m_Axis + "MotionStat" + "\r", m_CommHandler, 3500);
                return;
            }
            else
            {
                if (e.MessageSend.Contains("MotionStat"))
                {
                    int motionStat;
                    int.TryParse(receivedMessage, out motionStat);
                    if (motionStat != 0)
                    {
                        ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(40), MessBoxShowData.Instance.GetDataDescriptionByCode(147), EDialogTheme.ERROR, "", "", false);
                        return;
                    }
                    m_MessagesIndex = 0;
                }
                else
                {
                    // Every other reply, meaning a reply to a parameter assignment, advances to
                    // the next entry.
                    m_MessagesIndex++;
                }
            }
            SendNextCommand();
        }
        private void SendNextCommand()
        {
            // Reached after the reply to the last entry: with 7 entries, index 7 ends the chain.
            if (m_MessagesIndex >= m_MessagesList.Count)
            {
                MoveHandling moveHandling = new MoveHandling();
                moveHandling.MotiondEndedEvent += new SimpleEvent(MoveHandlingEndedEventHandler);
                moveHandling.ErrorEvent += new SimpleEvent(ErrorEventHandler);
                int sendState = 1;
                if (m_IsRepetitive)
                {
                    sendState = 2;
                }
                moveHandling.Start(m_Axis, sendState);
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
        /// Passes MoveHandling errors on as this panel's ErrorEvent, with the same args.
        /// </summary>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (ErrorEvent != null)
            {
                ErrorEvent(this, e);
            }
        }
        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:

                    MessageReceived(e);
                    break;

                // A timeout ends the chain silently, with no dialog and no event.
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    break;

                default:
                    break;
            }
        }
    }
}
