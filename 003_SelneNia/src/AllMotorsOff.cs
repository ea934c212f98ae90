/*
 * Sends one controller command per axis in strict sequence, and reports completion or the first
 * failure through events. Each command goes out only after the reply to the previous one arrives.
 * The constructor registers a callback with the shared communicator and builds the command list.
 * Start resets the position and sends the first command, and each reply comes back through the
 * callback, which advances the position and sends again. An error reply or a timeout stops the
 * chain and raises ErrorEvent, and error replies also show a dialog.
 */
using GeneralServicesForTools;
using Communication;
using System;
using System.Windows;
using IxveDor;
using System.Collections.Generic;
using GeneralServices;

namespace SelneNia
{
    public class AllMotorsOff
    {
        /// <summary>
        /// Filled in by Register and passed back with every Send.
        /// </summary>
        private ulong m_CommunicatorId;
        private List<string> m_MessagesList;
        /// <summary>
        /// Position of the command awaiting a reply; it is reset only by Start and advanced only on
        /// a successful reply.
        /// </summary>
        private int m_MessagesIndex;
        public event GeneralServicesForTools.SimpleEvent ErrorEvent;
        public event GeneralServicesForTools.SimpleEvent AllMotorsOffEndedEvent;
        public AllMotorsOff()
        {
            // Without a current connection, the object is left unregistered and has no command
            // list.
            CommHandler connH = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if(connH==null){
                return;
            }
            DalvaTroCommunicator.Instance.Register(new DalvaTroCommunicatorEvent(DalvaTroCommunicatorEvent), ref m_CommunicatorId);            
            InitCommandsList();
        }
        private void InitCommandsList(){
            m_MessagesList = new List<string>();
            char axisLetter='A';
            for (int i = 0; i < ControllerIdentityContainer.Instance.NumberOfAxes; i++)
            {
                // Letters run from 'A', one per axis, so with three axes and CloseAll true the
                // list is "ACloseAll=1\r", "BCloseAll=1\r", "CCloseAll=1\r"; when the logger flag
                // is false, each command ends in "=0" instead.
                string messageStr = axisLetter + "CloseAll=1\r";
        
                if (Log4NetWrapper.Instance.CloseAll==false){
                    messageStr = axisLetter + "CloseAll=0\r";
                }
                m_MessagesList.Add(messageStr);
                axisLetter += (char)1;
            }
            return;
        }
        public void Start()
        {
            CommHandler connH = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if(connH==null){
                return;
            }
            // Restarting from zero lets the same instance run the whole sequence again.
            m_MessagesIndex = 0;
            SendNexMessage();
        }
        private void SendNexMessage()
        {
            // Reached after the last successful reply, or at once when there are no axes, and it
            // ends the chain with AllMotorsOffEndedEvent.
            if (m_MessagesIndex >= m_MessagesList.Count)
            {
                if(AllMotorsOffEndedEvent!=null){
                    AllMotorsOffEndedEvent.Invoke(this, new SimpleEvent_EventArgs());
                }
                return;
            }
            CommHandler connH = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if(connH==null){
                return;
            }
            // Only sends; the next step happens when the communicator raises its event for this
            // reply or its timeout.
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId,m_MessagesList[m_MessagesIndex],connH,3500);            
        }
        void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch(e.TheEventType){
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                {
                    // A timeout takes the error path as the reply "Timeout" (ErrorEvent, no dialog).
                    MessageReceived(new DalvaTroCommunicatorEventArgs(e.TheEventType, "Timeout", e.MessageSend));
                    break;
                }
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                {
                    MessageReceived(e);
                    break;
                }
                default:
                {
                    // Other event types are ignored, so the sequence keeps waiting.
                    return;
                }
            }
        }
        private void MessageReceived(DalvaTroCommunicatorEventArgs e)
        {
            bool isError=false;
            // Any response containing "ERR", or a timeout, halts the sequence; later axes are not sent.
            if ((e.MessageFromController.Contains("ERR")==true) || (e.MessageFromController == "Timeout") )
            {
                isError=true;
            }
            if (isError == true)
            {
                ShowErrorMessage(e.MessageSend, e.MessageFromController);
                if(this.ErrorEvent!=null){
                    ErrorEvent.Invoke(this, new SimpleEvent_EventArgs());
                }
                return;
            }
            // A success advances to the next axis, and this re-entry through the callback is what
            // walks the list.
            m_MessagesIndex++;
            SendNexMessage();
        }
        void ShowErrorMessage(string messageSend, string errorMessage)
        {
            if (errorMessage == "Timeout")
            {
                return;
            }
            string descriptionText = errorMessage;
            // Replies that already carry "PC Suite ERROR:" are shown unchanged; any other reply is
            // decoded through the controller's error code.
            if (errorMessage.Contains("PC Suite ERROR:") == false)
            {
                int errorCode = ControllerErrorInterpreter.Instance.GetErrorCodeFromErrorString(errorMessage);
                // Trimming '>' and '\r' from both ends means a sent "ACloseAll=1\r" yields the
                // line "ACloseAll=1 returned error".
                messageSend = messageSend.Trim(new char[] {'>','\r'});
                descriptionText = messageSend + " returned error\r\n";
                try
                {
                    descriptionText += ControllerErrorInterpreter.Instance.GetErrorDescriptionByCode(errorCode);
                }
                catch (FormatException)
                {
                    // A code that cannot be described falls back to the raw reply alone, framed by
                    // line breaks.
                    descriptionText = null;
                }
                if (descriptionText == null)
                {
                    descriptionText = "\r\n" + errorMessage + "\r\n";
                }
                else
                {
                    // On success the raw reply comes first, followed by the command line and the
                    // code's description.
                    descriptionText = errorMessage + "\r\n" + descriptionText;
                }
            }
            ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetDataDescriptionByCode(12),descriptionText, EDialogTheme.ERROR,"","",false);
        }
        
    }
}
