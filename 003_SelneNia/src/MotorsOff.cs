/*
 * Switches off the motor of every axis on the current controller connection by sending one command
 * per axis, strictly one at a time. The constructor registers with the communicator and builds the
 * command list, and Start resets the position and sends the first command. Each reply without
 * "ERR" advances the index and sends the next command, and after the last one
 * AllMotorsOffEndedEvent fires. An error reply or a timeout stops the sequence and raises
 * ErrorEvent, and error replies are also shown in a modal dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Communication;
using IxveDor;
using GeneralServices;
using GeneralServicesForTools;

namespace SelneNia
{
    public class MotorsOff
    {
        #region PublicEvents

        public event SimpleEvent ErrorEvent;
        public event SimpleEvent AllMotorsOffEndedEvent;

        #endregion //PublicEvents

        #region PrivateMembers

        /// <summary>
        /// Filled by Register through ref and passed with every Send.
        /// </summary>
        private ulong m_CommunicatorId;
        private List<string> m_MessagesList;
        /// <summary>
        /// Index of the command awaiting a reply; it advances only on a reply without "ERR".
        /// </summary>
        private int m_MessagesIndex;

        #endregion //PrivateMembers

        #region Init

        public MotorsOff()
        {
            CommHandler comm = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (comm == null)
            {
                // Without a connection, nothing is registered and no command list is built.
                return;
            }

            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
            InitCommandsList();
        }

        private void InitCommandsList()
        {
            m_MessagesList = new List<string>();

            // Letters count up from 'A', one per axis, so three axes give "AMotorOn=0\r",
            // "BMotorOn=0\r" and "CMotorOn=0\r", and zero axes give an empty list.
            char axisLetter = 'A';
            for (int j = 0; j < ControllerIdentityContainer.Instance.NumberOfAxes; j++)
            {
                string msg = axisLetter + "MotorOn=0" + "\r";
                m_MessagesList.Add(msg);
                axisLetter = (char)(axisLetter + 1);
            }
        }

        #endregion //Init

        #region Public

        public void Start()
        {
            CommHandler comm = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (comm == null)
            {
                return;
            }

            // Resetting to 0 lets a later Start resend every command.
            m_MessagesIndex = 0;
            SendNexMessage();
        }

        #endregion //Public

        #region Private

        private void SendNexMessage()
        {
            // Past the last command, or at once for an empty list, completion is reported instead
            // of sending.
            if (m_MessagesIndex >= m_MessagesList.Count)
            {
                if (AllMotorsOffEndedEvent != null)
                {
                    AllMotorsOffEndedEvent(this, new SimpleEvent_EventArgs());
                }

                return;
            }

            CommHandler comm = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (comm == null)
            {
                // A lost connection ends the sequence silently, and neither event is raised.
                return;
            }

            // Only one command is outstanding at a time; the next is sent from MessageReceived.
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, m_MessagesList[m_MessagesIndex], comm, 3500);
        }

        #endregion //Private

        #region DalvaTroCommunicator

        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    MessageReceived(e);
                    break;
                // A timeout raises ErrorEvent with the text "Timeout" and does not advance, so the
                // sequence stops.
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    if (ErrorEvent != null)
                    {
                        ErrorEvent(this, new SimpleEvent_EventArgs("Timeout"));
                    }
                    break;
            }
        }

        private void MessageReceived(DalvaTroCommunicatorEventArgs e)
        {
            if (e.MessageFromController.Contains("ERR"))
            {
                ShowErrorMessage(e.MessageSend, e.MessageFromController);

                if (ErrorEvent != null)
                {
                    ErrorEvent(this, new SimpleEvent_EventArgs());
                }

                return;
            }

            // Advancing before the send makes the reply to the last command reach the completion
            // branch.
            m_MessagesIndex++;
            SendNexMessage();
        }

        private void ShowErrorMessage(string messageSend, string errorMessage)
        {
            if (errorMessage == "Timeout")
            {
                return;
            }

            string descriptionText = errorMessage;
            // Replies already carrying "PC Suite ERROR:" are shown as they are; other replies get
            // the command and a decoded description.
            if (errorMessage.Contains("PC Suite ERROR:") == false)
            {
                int errCode = ControllerErrorInterpreter.Instance.GetErrorCodeFromErrorString(errorMessage);
                // Strips '>' and '\r' from both ends, so "AMotorOn=0\r" becomes "AMotorOn=0".
                messageSend = messageSend.Trim(new char[] { '>', '\r' });
                descriptionText = messageSend + " returned error" + "\r\n";

                try
                {
                    descriptionText += ControllerErrorInterpreter.Instance.GetErrorDescriptionByCode(errCode);
                }
                catch (FormatException)
                {
                    descriptionText = null;
                }
                
                // If the description lookup threw, only the raw reply is shown, framed by line
                // breaks. Otherwise the raw reply comes first, then "<command> returned error" and
                // the description.
                if (descriptionText == null)
                {
                    descriptionText = "\r\n" + errorMessage + "\r\n";
                }
                else
                {                    
                    descriptionText = errorMessage + "\r\n" + descriptionText;
                }
            }

            ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetDataDescriptionByCode(12),
                                                                        descriptionText, EDialogTheme.ERROR, "", "", false);
        }

        #endregion //DalvaTroCommunicator
    }
}
