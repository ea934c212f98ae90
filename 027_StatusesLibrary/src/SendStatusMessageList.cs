/*
 * Polls a controller with a list of status commands, one at a time, each prefixed by an axis
 * string. Each reply is written into the TextBox mapped to that command. Start resets the index
 * and sends the first command. Each reply comes back through DalvaTroCommunicatorEvent to
 * MessageReceived. There an error ends the chain; otherwise the reply is formatted, shown,
 * reported through StatusUpdatedEvent, and the next command is sent. Once the index passes the
 * list end, UploadEndedEvent fires. Some configuration replies are not shown but stored in one
 * MessageHandlerFunInputs object, which the per-command handlers read. Values stored by earlier
 * replies, or by earlier runs, shape later displays.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using IxveDor;
using SelneNia;
using Communication;
using GeneralServices;
using GeneralServicesForTools;
using StatusesLibrary.Messages;

namespace StatusesLibrary
{
    public class SendStatusMessageList
    {
        public event SimpleEvent ErrorEvent;
        public event SimpleEvent StatusUpdatedEvent;
        public event SimpleEvent UploadEndedEvent;

        private List<string> m_CommandsList;
        /// <summary>
        /// Keys are bare command names. They are matched against the sent command after the
        /// trailing prompt and CR are trimmed and its first character is removed.
        /// </summary>
        private Dictionary<string, Control> m_CommandStringToTextBox;
        /// <summary>
        /// Points at the command whose reply is awaited. It advances only after a successful reply.
        /// </summary>
        private int m_CommandIndex;
        private ulong m_CommunicatorId;
        private string m_Axis;

        /// <summary>
        /// Created once in the constructor and never reset by Start, so stored values persist
        /// across runs.
        /// </summary>
        private MessageHandlerFunInputs m_MessageHandlerFunInputs;
        public SendStatusMessageList()
        {
            // Replies for sends made with m_CommunicatorId arrive in DalvaTroCommunicatorEvent.
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
            m_MessageHandlerFunInputs = new MessageHandlerFunInputs();
        }

        public void Start(List<string> commandsList, Dictionary<string, Control> commandStringToTextBox, string axis)
        {
            m_CommandsList = commandsList;
            m_CommandStringToTextBox = commandStringToTextBox;
            m_Axis = axis;
            m_CommandIndex = 0;

            // Only the first command is sent here. Every later one is sent from MessageReceived
            // after the previous reply.
            SendNextMessage();
        }

        /// <summary>
        /// send the next message from the list, or fire the finish event if there ara no messages
        /// </summary>
        private void SendNextMessage()
        {
            // An empty list raises UploadEndedEvent at once, with nothing sent.
            if (m_CommandIndex >= m_CommandsList.Count)
            {
                if (UploadEndedEvent != null)
                    UploadEndedEvent(this, new SimpleEvent_EventArgs());
                return;
            }

            var currConnection = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            // With no current connection nothing is sent and no end event is raised, so the chain
            // stops here.
            if(currConnection == null)
                return;

            // Example: axis "A" and command "MO" send "AMO\r".
            var command = m_Axis + m_CommandsList[m_CommandIndex] + "\r";
            Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count, "SendCurrentMessage()", "Send message " + m_CommandsList[m_CommandIndex]);
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, command, currConnection, 4000);
        }

        /// <summary>
        /// build the data of the error to display to the user
        /// </summary>
        /// <param name="messageFromController"></param>
        /// <param name="messageToController"></param>
        /// <returns></returns>
        private string HandleErrorMessage(string messageFromController, string messageToController)
        {
            Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count, "HandleErrorMessage()", "Received message " + messageFromController + " for message " + messageToController);
            try
            {
                //if there is no error quit
                if (messageFromController == null)
                    return "";

                // Non-error replies are returned unchanged. MessageReceived only calls this for
                // replies containing "ERR".
                if(messageFromController.ToUpper().Contains("ERR")==false)
                    return messageFromController;

                //remove the prompt and carriage return
                var charsToTrim = new[] { '>', '\r' };
                messageFromController = messageFromController.Trim(charsToTrim);
                messageToController = messageToController.Trim(charsToTrim);
                // Drops the axis character. Example: "AMO\r" becomes "MO".
                messageToController = messageToController.Substring(1);

                var errorCode = ControllerErrorInterpreter.Instance.GetErrorCodeFromErrorString(messageFromController);

                // For these codes, if the command has a box, the box shows "***" in the configured
                // red. Null is returned so no dialog appears. Without a box, the code falls
                // through to the dialog text.
                if (7 == errorCode ||
                    13 == errorCode ||
                    14 == errorCode ||
                    20 == errorCode ||
                    24 == errorCode ||
                    25 == errorCode)
                {
                    // Upper-cases the key here, unlike the exact match in MessageReceived.
                    if (m_CommandStringToTextBox.ContainsKey(messageToController.ToUpper()))
                    {
                        var textBox = m_CommandStringToTextBox[messageToController.ToUpper()];
                        (textBox as TextBox).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                            {
                                (textBox as TextBox).Text = "***";
                                var bc = new BrushConverter();
                                (textBox as TextBox).Foreground = (Brush)bc.ConvertFromString(SelneNia.Properties.Settings.Default.CLR_RedLedOn);
                            }));
                        return null;
                    }
                }
                var errDescription = "";
                try
                {
                    // A FormatException leaves the description null, so only the raw reply is
                    // shown.
                    errDescription = ControllerErrorInterpreter.Instance.GetErrorDescriptionByCode(errorCode);
                }
                catch (System.FormatException)
                {
                    errDescription = null;
                }
                if (errDescription == null)
                {
                    errDescription = "\r\n" + messageFromController + "\r\n";
                }
                else
                {
                    errDescription = messageFromController + "\r\n" + errDescription + "\r\n";
                }
                // The text ends with the bare command so the user sees which request failed.
                errDescription += messageToController;
                Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count, "HandleErrorMessage()", "errDescription = " + errDescription);
                return errDescription;
            }
            catch (System.Exception)
            {
                // Any other failure returns null, so MessageReceived shows no dialog but still
                // raises ErrorEvent.
                return null;
            }
        }

        /// <summary>
        /// A message arrived from the controller
        /// </summary>
        /// <param name="messageFromController"></param>
        /// <param name="messageToController"></param>
        private void MessageReceived(string messageFromController, string messageToController)
        {
            try
            {
                //check if there is an error
                if (messageFromController.ToUpper().Contains("ERR"))
                {
                    Log4NetWrapper.Instance.LogError("StatusHandler " + m_CommandsList.Count, "MessageReceived()", "ERROR " + messageFromController + " for message " + messageToController);
                    // A null result means either the box was already marked or building the text
                    // failed. Either way no dialog is shown.
                    var errDescription = HandleErrorMessage(messageFromController, messageToController);
                    if (errDescription != null)
                    {
                        SelneNia.ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(44), errDescription, EDialogTheme.ERROR);
                    }
                    // Returns without advancing the index or sending the next command. An error
                    // reply ends the chain, and UploadEndedEvent is not raised.
                    if (ErrorEvent != null)
                        ErrorEvent(this, new SimpleEvent_EventArgs());
                    return;
                }
                Log4NetWrapper.Instance.LogDebug("StatusHandler " + m_CommandsList.Count, "MessageReceived()", "Received message " + messageFromController + " for message " + messageToController);

                //remove the prompt and carriage return
                var charsToTrim = new[] { '>', '\r' };
                messageToController = messageToController.Trim(charsToTrim);
                messageFromController = messageFromController.Trim(charsToTrim);
                // After trimming, the first character of the sent text is the axis. Removing it
                // leaves the key used for lookup and formatting.
                messageToController = messageToController.Substring(1);

                // Handlers leave this unchanged for normal values. They set it to Brushes.Red or
                // Brushes.Yellow to flag a state.
                Brush forground = Brushes.DarkBlue;
                // Configuration commands return "" here, so their boxes, if mapped, are cleared.
                messageFromController = GetDisplayMessageFromReceivedMessage(messageFromController, messageToController, ref forground);

                if (m_CommandStringToTextBox.ContainsKey(messageToController))
                {
                    var currTextBox = m_CommandStringToTextBox[messageToController];
                    (currTextBox as TextBox).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                    {
                        (currTextBox as TextBox).Foreground = Brushes.DarkBlue;
                        // Handlers signal with the shared Brushes instances, so a reference
                        // comparison works. These are swapped for the configured LED colours.
                        if (forground == Brushes.Red)
                        {
                            var bc = new BrushConverter();
                            forground = (Brush)bc.ConvertFromString(SelneNia.Properties.Settings.Default.CLR_RedLedOn);
                        }
                        else if (forground == Brushes.Yellow)
                        {
                            var bc = new BrushConverter();
                            forground = (Brush)bc.ConvertFromString(SelneNia.Properties.Settings.Default.CLR_YellowLedOn);
                        }

                        (currTextBox as TextBox).Foreground = forground;
                        (currTextBox as TextBox).Text = messageFromController;
                    }));
                }

                // The event carries the display text, not the raw reply.
                if (StatusUpdatedEvent != null)
                    StatusUpdatedEvent(this, new SimpleEvent_EventArgs(messageFromController));

                m_CommandIndex++;
                // Recursion happens only through the reply callback, so each send waits for the
                // previous reply.
                SendNextMessage();
            }
            catch (System.Exception exc)
            {
                // An exception shows a dialog and does not advance, so the chain stops.
                SelneNia.ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(44), MessBoxShowData.Instance.GetDataDescriptionByCode(177) + "\r\n" + (exc.Message + "\r\n" + exc.Source), EDialogTheme.ERROR);
            }
        }

        /// <summary>
        /// When numbers are returned, they are separated by commas
        /// </summary>
        /// <param name="receivedMessage"></param>
        /// <param name="handledCommand"></param>
        /// <param name="forground"></param>
        /// <returns></returns>
        private string GetDisplayMessageFromReceivedMessage(string receivedMessage, string handledCommand,ref Brush forground)
        {
            try
            {
                var returnedData = receivedMessage;
                var strOperationMode = "OperationMode".ToUpper();
                double currNumber;
                // currNumber is 0 when the reply is not a number. That 0 is what gets stored for
                // configuration commands.
                double.TryParse(receivedMessage, out currNumber);
                handledCommand = handledCommand.ToUpper();

                // These configuration replies are stored in the shared inputs for later handlers,
                // and "" is returned instead of display text.
                if (handledCommand == "PeakCL".ToUpper())
                {
                    m_MessageHandlerFunInputs.PeakCL = currNumber;
                    return "";
                }
                
                if(handledCommand == "MinVBus".ToUpper())
                {
                    m_MessageHandlerFunInputs.MinVBus = currNumber;
                    return "";
                }

                if (handledCommand == "EncRes".ToUpper())
                {
                    m_MessageHandlerFunInputs.EncRes = currNumber;
                    return "";
                }

                if (handledCommand == "PolePrs".ToUpper())
                {
                    m_MessageHandlerFunInputs.PolePrs = currNumber;
                    return "";
                }

                if (handledCommand == "Time".ToUpper())
                {
                    m_MessageHandlerFunInputs.Time = currNumber;
                    return "";
                }

                if (handledCommand == "AutoGMinLen".ToUpper())
                {
                    m_MessageHandlerFunInputs.AutoGMinLen = currNumber;
                    return "";
                }

                if (handledCommand == "MaxPwrTemp".ToUpper())
                {
                    m_MessageHandlerFunInputs.MaxPwrTemp = currNumber;
                    return "";
                }

                if (handledCommand == "MaxVBus".ToUpper())
                {
                    // The MaxVBus reply is stored in the MaxVBusAbs field.
                    m_MessageHandlerFunInputs.MaxVBusAbs = currNumber;
                    return "";
                }

                if (handledCommand == strOperationMode)
                {
                    m_MessageHandlerFunInputs.OperationMode = currNumber;
                    return "";
                }

                var messageClassFactory = new MessageClassFactory();
                var handler = messageClassFactory.GetMessage(handledCommand.ToUpper());
                // Commands without a handler are shown as whole numbers with group separators.
                // Example: "1234567" becomes "1,234,567" where the culture groups with commas. A
                // reply such as "3.5" fails int parsing and shows "0".
                if(null == handler)
                {
                    var parsedCurrent = 0;
                    int.TryParse(receivedMessage, out parsedCurrent);
                    returnedData = parsedCurrent.ToString("N0");

                }
                else
                {
                    var isNumeric = double.TryParse(receivedMessage, out double current);
                    // A non-numeric reply shows empty text and never reaches the handler.
                    if (!isNumeric)
                        return "";

                    // returnedData starts as the raw reply, so a handler that does not set the
                    // text leaves the reply shown as received.
                    handler.HandleMessage(receivedMessage, m_MessageHandlerFunInputs, ref returnedData, ref forground);
                }
                return returnedData;
            }
            catch (System.Exception exc)
            {
                SelneNia.ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(44),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(178) + "\r\n" + exc.Message + "\r\n" + exc.Source, EDialogTheme.ERROR);
                // After the dialog, "" is returned and MessageReceived still advances to the next
                // command.
                return "";
            }
        }

        /// <summary>
        /// When the message arrives
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            // Only replies are handled; timeouts and any other types are ignored.
            switch(e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    break;
                // A timeout is dropped with no event raised. The awaited command never advances,
                // so the chain stops without UploadEndedEvent.
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    return;
                default:
                    return;
            }

            // MessageSend is the full sent text, including the axis and CR, and is trimmed in
            // MessageReceived.
            MessageReceived(e.MessageFromController, e.MessageSend);
        }
    }
}
