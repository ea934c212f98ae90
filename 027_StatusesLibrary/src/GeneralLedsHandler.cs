using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using IxveDor;
using SelneNia;
using GeneralServices;
using GeneralServicesForTools;
using GeneralServicesWithCommunication;
using UIDataControlsInteractionWithController;

namespace StatusesLibrary
{
    /// <summary>
    /// Sends one status query per LED for the selected axis and updates each LED from its reply, in
    /// list order.
    /// </summary>
    public class GeneralLedsHandler
    {
        public AxisComboBox CBOX_SelectAxis { get; set; }

        public event SimpleEvent GeneralLedsHandleEndedEvent;
        public event SimpleEvent ErrorEvent;

        private List<GeneralLedsData> m_GeneralLeds;
        private int m_GeneralLedsIndex;
        private CommandListSender m_CommandListSender;

        /// <summary>
        /// Initialize the handler
        /// </summary>
        public GeneralLedsHandler()
        {
            m_CommandListSender = new CommandListSender();
            m_CommandListSender.ErrorEvent += ErrorEventHandler;
            m_CommandListSender.ReplyReceivedEvent +=ReplyReceivedEventHandler;
            m_CommandListSender.SendEndedEvent +=SendEndedEventHandler;
        }

        /// <summary>
        /// Send all Leds commands
        /// </summary>
        /// <param name="generalLeds"></param>
        public void Start(List<GeneralLedsData> generalLeds)
        {
            // The list is kept because replies are matched to LEDs by position, so it must not
            // change while a send is running.
            m_GeneralLeds = generalLeds.Where(led => !string.IsNullOrEmpty(led.ControllerCommand)).ToList();
            var commandsList = new List<string>();
            var axisLetter = "A";
            if (CBOX_SelectAxis != null)
            {
                // The combo box belongs to the UI thread, so its selection is read through its
                // dispatcher; with no selection the axis stays "A".
                CBOX_SelectAxis.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if(CBOX_SelectAxis.SelectedIndex < 0)
                    {
                        axisLetter = "A";
                        return;
                    }

                    axisLetter = CBOX_SelectAxis.Text;
                }));
            }
            
            foreach (var led in generalLeds)
            {
                // LEDs with a null or empty command are skipped, so the commands list can be
                // shorter than the LED list.
                if (led.ControllerCommand != null && !(led.ControllerCommand == ""))
                    commandsList.Add(axisLetter + led.ControllerCommand + "\r");
            }
            // The index is reset before sending so the first reply maps to the first LED.
            m_GeneralLedsIndex = 0;
            m_CommandListSender.Send(commandsList, false);
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (ErrorEvent != null)
                ErrorEvent(this, new SimpleEvent_EventArgs());
        }

        /// <summary>
        /// check the command answer and handle the result
        /// When m_CommandListSender.Send return the next action is not triggered here but in 
        /// the event OnCommandSendEnded -- the result of the LAST call to the communicator.
        /// This event is triggered only at the end of the LAST message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReplyReceivedEventHandler(object sender, DalvaTroCommunicatorEventArgs e)
        {
            // Replies past the end of the LED list are ignored rather than indexing out of range.
            if (m_GeneralLedsIndex >= m_GeneralLeds.Count)
                return;

            //get current led
            var currentLed = m_GeneralLeds[m_GeneralLedsIndex++];

            //get the reply message from the controller
            var messageFromController = e.MessageFromController;

            //check if the is an error message
            if (messageFromController.Contains("ERR"))
            {
                // Error code 13 returns without the dialog or ErrorEvent, but the index has
                // already moved on, so the next reply maps to the next LED.
                var iErr = ControllerErrorInterpreter.Instance.GetErrorCodeFromErrorString(messageFromController);
                //Feedback loss not reported as error!
                if(iErr == 13)
                {
                    return;
                }

                var errorHandler = new Services();
                errorHandler.HandlerErrorFromController(e, null);
                if (ErrorEvent != null)
                    ErrorEvent(this, new SimpleEvent_EventArgs());
                return;
            }
            
            //extract the data. 
            var messageData = messageFromController.Trim('>', '\r');
            // If parsing fails, nValue is 0 and the LED is still updated with 0 after the dialog
            // is shown.
            uint nValue;

            var handled = uint.TryParse(messageData, out nValue);

            //error of bad data therr
            if (!handled)
            {
                SelneNia.ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(44), (MessBoxShowData.Instance.GetDataDescriptionByCode(176)+messageData), EDialogTheme.ERROR);
            }
            LedsServices.Handle(currentLed.TheType, nValue, currentLed.TheLed);
        }

        /// <summary>
        /// Pass the event to the caller
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendEndedEventHandler(object sender,SimpleEvent_EventArgs e)
        {
            if(GeneralLedsHandleEndedEvent != null)
                GeneralLedsHandleEndedEvent(this, new SimpleEvent_EventArgs());
        }

        /// <summary>
        /// Stop the process
        /// </summary>
        public void Stop()
        {
            m_CommandListSender.Stop();
        }
    }
}
