/*
 * A button control that, once clicked with an active connection, sends one fixed command through
 * the shared communicator singleton and reports the outcome through three events. The constructor
 * registers DalvaTroCommunicatorEvent with the communicator and keeps the returned handle, so the
 * reply to Send comes back to that callback. A reply containing "ERR" opens a modal error dialog
 * and raises ErrorEvent. Any other reply raises ClearErrorCodeEndedEvent, and a timeout raises
 * ErrorEvent with "Timeout" but shows no dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IxveDor;
using System.Windows.Media.Animation;
using GeneralServices;
using Communication;
using GeneralServicesForTools;

namespace SelneNia
{
    /// <summary>
    /// Interaction logic for ClearErrorCodeButton.xaml
    /// </summary>
    public partial class ClearErrorCodeButton : UserControl
    {
        /// <summary>
        /// Handle from the communicator Register call; Send uses it so that replies come back
        /// through DalvaTroCommunicatorEvent.
        /// </summary>
        private ulong m_CommunicatorId;

        public event SimpleEvent PressedEvent;
        public event SimpleEvent ErrorEvent;
        public event SimpleEvent ClearErrorCodeEndedEvent;


        public ClearErrorCodeButton()
        {
            InitializeComponent();

            //********* register to the DalvaTroCommunicator AE instance - DalvaTroCommunicatorEvent
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
        }

        public void LABEL_Main_Click(object sender, RoutedEventArgs e)
        {

            CommHandler theConnection = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            // With no current connection the click does nothing at all, not even PressedEvent.
            if (theConnection == null)
                return;

            // PressedEvent fires before the send, so listeners hear of the press before either end
            // event.
            if (PressedEvent != null)
                PressedEvent(this, new SimpleEvent_EventArgs());

            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "AConflt=0\r", theConnection, 3500);

        }


        public void Enable(bool isEnabled)
        {
            BTN_Main.IsEnabled = isEnabled;
        }

        private void MessageReceived(DalvaTroCommunicatorEventArgs e)
        {
            // Contains is case-sensitive and matches anywhere, so a reply such as "xERRy" also
            // counts as a failure.
            if (e.MessageFromController.Contains("ERR"))
            {
                ShowErrorMessage(e.MessageSend, e.MessageFromController);

                if (ErrorEvent != null)
                    ErrorEvent(this, new SimpleEvent_EventArgs());

                return;
            }
            else
            {

                if (ClearErrorCodeEndedEvent != null)
                    ClearErrorCodeEndedEvent(this, new SimpleEvent_EventArgs());


            }
        }

        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {

                // A reply goes on to the checks; a timeout is reported through ErrorEvent.
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    MessageReceived(e);
                    break;

                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    if (ErrorEvent != null)
                        ErrorEvent(this, new SimpleEvent_EventArgs("Timeout"));
                    break;

            }


        }

        private void ShowErrorMessage(string messageSend, string errorMessage)
        {


            // A literal "Timeout" text gives no dialog; the timeout path raises ErrorEvent without
            // calling this method.
            if (errorMessage == "Timeout")
            {
                return;
            }

            string dialogMsg = errorMessage;

            // Text that already carries "PC Suite ERROR:" is shown unchanged.
            if (!errorMessage.Contains("PC Suite ERROR:"))
            {
                int errCode = GeneralServices.ControllerErrorInterpreter.Instance.GetErrorCodeFromErrorString(errorMessage);

                // For example, a sent ">CMD\r" becomes "CMD", so the dialog reads the reply, a
                // line break, "CMD returned error", a line break and then the code's description.
                messageSend = messageSend.Trim('>', '\r');

                dialogMsg = messageSend + " returned error\r\n";
                try
                {
                    dialogMsg += GeneralServices.ControllerErrorInterpreter.Instance.GetErrorDescriptionByCode(errCode);
                }
                catch (System.FormatException)
                {
                    // When the description lookup throws FormatException, the dialog falls back to
                    // the raw reply between line breaks.
                    dialogMsg = null;
                }

                if (dialogMsg == null)
                {
                    dialogMsg = "\r\n" + errorMessage + "\r\n";
                }
                else dialogMsg = errorMessage + "\r\n" + dialogMsg;
            }


            ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetDataDescriptionByCode(12), dialogMsg, EDialogTheme.ERROR, "","",false);

        }



    }
}
