/*
 * Moves values between WPF controls and a controller through DalvaTroCommunicator. Services checks
 * each message against the known mnemonics in ControllerMessagesDataContainer and adds it, with
 * its control, to a command list and a command-to-control dictionary; controls it rejects are
 * marked "Not supported". It also parses user input strings and turns controller error replies
 * into modal dialogs. DataControlsUploader takes that list and dictionary and sends one command at
 * a time; each reply writes its value into the matching control and then triggers the next send,
 * until UploadingEndedEvent or ErrorEvent is raised. DataControlsClear blanks the same controls,
 * and Disconnect halts an upload between replies.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using IxveDor;
using GeneralServices;
using GeneralServicesForTools;
using SelneNia;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;
using Communication;
using System;
using System.Threading;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;

namespace UIDataControlsInteractionWithController
{
    #region Services

    /// <summary>
    /// Stateless helpers: the static parsers below can be called directly, while the list and error
    /// methods need an instance.
    /// </summary>
    public class Services
    {
        // Controller communication error handling
        public string HandlerErrorFromController(DalvaTroCommunicatorEventArgs e, Control control)
        {
            string errorDescription;

            // A null control is allowed; the uploader passes null, so only the message part runs.
            if (control != null)
            {
                // Invoke runs the brush change on the thread that owns the control and blocks
                // until it has been done.
                control.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    control.Foreground = Brushes.Red;
                }));
            }

            // The result is null for a timeout and otherwise a text to show; callers may ignore
            // it, because the dialog is raised inside ShowErrorMessage.
            errorDescription = ShowErrorMessage(e.MessageSend, e.MessageFromController);
            return errorDescription;
        }

        // Show error message
        private string ShowErrorMessage(string messageSend, string errorMessage)
        {
            // A "Timeout" reply gives null and no dialog.
            if (errorMessage == "Timeout")
            {
                return null;
            }

            string errorDescription = errorMessage;

            // Texts that already carry "PC Suite ERROR:" are returned unchanged, with no dialog.
            if (!errorMessage.Contains("PC Suite ERROR:"))
            {

                int errorCode = ControllerErrorInterpreter.Instance.GetErrorCodeFromErrorString(errorMessage);


                // Error 115 only sets the logger's flag and returns the raw reply, with no dialog.
                if (errorCode == 115)
                {
                    Log4NetWrapper.Instance.err115 = true;
                    return errorDescription;
                }

                // Trim strips '>' and '\r' from both ends only, so a sent "Speed\r" becomes
                // "Speed".
                messageSend = messageSend.Trim(new char[] { '>', '\r' });
                errorDescription = messageSend + " returned error\r\n";
                try
                {
                    errorDescription += ControllerErrorInterpreter.Instance.GetErrorDescriptionByCode(errorCode);
                }
                catch (FormatException)
                {
                    // A lookup that throws FormatException falls back to the bare reply shown
                    // between line breaks.
                    errorDescription = null;
                }

                if (errorDescription == null)
                {
                    errorDescription = "\r\n" + errorMessage + "\r\n";
                }
                else
                {
                    // Final layout: the raw reply, a line break, "<command> returned error", a
                    // line break, then the code's description.
                    errorDescription = errorMessage + "\r\n" + errorDescription;
                }
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(21), errorDescription, EDialogTheme.ERROR);
            }
            
            return errorDescription;
        }

        #region Work with string On UI From XpSlaveLib

        // Get integer from the input string
        public static int GetIntNumber(string text, string name, bool throwException = true)
        {
            // An empty string gives 0 with no dialog; TryParse uses the current culture.
            if (text == "")
                return 0;

            int number;
            bool isInt = Int32.TryParse(text, out number);

            if (!isInt){

                // Message about incorrect input data
                ModalDialogHandler.Instance.ShowModalWindow(
                   MessBoxShowData.Instance.GetHeaderDescriptionByCode(8),
                   MessBoxShowData.Instance.GetDataDescriptionByCode(203) + "\"" + name + "\"" + MessBoxShowData.Instance.GetDataDescriptionByCode(204), EDialogTheme.ERROR);
                // With throwException false the caller gets 0 after the dialog and cannot tell it
                // from a real 0.
                if (throwException)
                    throw new InvalidCastException();
            }

            return number;
        }

        /// <summary>
        /// Parses like GetIntNumber and then scales the result by 16.
        /// </summary>
        public static int GetIntNumberMultiTwo(string text, string name, bool throwException = true)
        { 
            if (text == "")
                return 0;

            int number;
            bool isInt = Int32.TryParse(text, out number);

            if (!isInt)
            {

                // Message about incorrect input data
                ModalDialogHandler.Instance.ShowModalWindow(
                   MessBoxShowData.Instance.GetHeaderDescriptionByCode(8),
                   MessBoxShowData.Instance.GetDataDescriptionByCode(203) + "\"" + name + "\"" + MessBoxShowData.Instance.GetDataDescriptionByCode(204), EDialogTheme.ERROR);
                if (throwException)
                    throw new InvalidCastException();
            }

            // For example, "3" returns 48. An empty string returns 0, and a failed parse with
            // throwException false also returns 0.
            return (number * 16);
        }
        // Get double number from the input string
        public static double GetDoubleNumber(string text, string name, bool throwException = true)
        {
            if (text == "")
                return 0;

            double number;
            // Double.TryParse here uses the current culture, while replies from the controller are
            // parsed with the invariant culture in DataControlsUploader.
            bool isDouble = Double.TryParse(text, out number);

            if (!isDouble)
            {
                // Message about incorrect input data
                ModalDialogHandler.Instance.ShowModalWindow(
                   MessBoxShowData.Instance.GetHeaderDescriptionByCode(8),
                   MessBoxShowData.Instance.GetDataDescriptionByCode(203) + "\"" + name + "\"" + MessBoxShowData.Instance.GetDataDescriptionByCode(204), EDialogTheme.ERROR);
                if (throwException)
                    throw new InvalidCastException();
            }

            return number;
        }

        // Get boolean from the input string
        public static bool GetBool(string text, string name)
        {
            if (text == "")
                return false;

            bool isBool;

            bool isOk = Boolean.TryParse(text, out isBool);

            if (!isOk)
            {
                // Message about incorrect input data
                ModalDialogHandler.Instance.ShowModalWindow(
                   MessBoxShowData.Instance.GetHeaderDescriptionByCode(8),
                   MessBoxShowData.Instance.GetDataDescriptionByCode(203) + "\"" + name + "\"" + MessBoxShowData.Instance.GetDataDescriptionByCode(204), EDialogTheme.ERROR);
                throw new InvalidCastException();
            }
            return isBool;
        }
        #endregion

        // Добавляет сообщение message и элемент control в списки на выгрузку
        public void AddToMessagesList(string message, Control control, bool isToUpper, ref List<string> commandsList, ref Dictionary<string, Control> commandStringToControl)
        {
            // If the mnemonic table is missing or empty, nothing is registered and the control is
            // not marked as unsupported.
            if (ControllerMessagesDataContainer.Instance == null)
                return;
            if (ControllerMessagesDataContainer.Instance.AllMessagesMnemonic == null ||
                ControllerMessagesDataContainer.Instance.AllMessagesMnemonic.Count == 0)
                return;

            // The mnemonic is the text before the first '['; "HomingDef[14]" is looked up as
            // "HOMINGDEF".
            int indexOfOpenSquareBracket = message.IndexOf("[");
            string messageMnemonic = message;
            if (indexOfOpenSquareBracket >= 0)
                messageMnemonic = message.Substring(0, indexOfOpenSquareBracket);

            if (ControllerMessagesDataContainer.Instance.AllMessagesMnemonic.Contains(messageMnemonic.ToUpper()))
            {
                if (message.Contains("["))
                {
                    // проверка верного задания индекса массива в сообщении
                    int arrayIndex = GetIndexFromMessage(message);
                    // A negative index means there is no ']', the text inside the brackets is not
                    // an integer, or the index itself is negative, as in "X[-2]".
                    if (arrayIndex < 0)
                    {
                        HandleNotSupportedControl(control, message);
                        return;
                    }

                    // The indexer assumes MnemonicToData has an entry for every mnemonic in
                    // AllMessagesMnemonic. A missing key throws KeyNotFoundException.
                    ControllerMessagesData messageData = ControllerMessagesDataContainer.Instance.MnemonicToData[messageMnemonic.ToUpper()];
                    // Only an explicit False is rejected; any other IsArray value lets indexed
                    // access through.
                    if (messageData.IsArray == ControllerMessagesData.BoolData.False)
                    {
                        HandleNotSupportedControl(control, message);
                        return;
                    }

                    // The upper bound is inclusive: with MaxArrayIndex 18, "[18]" is accepted and
                    // "[19]" is rejected.
                    if (messageData.MaxArrayIndex < arrayIndex)
                    {
                        HandleNotSupportedControl(control, message);
                        return;
                    }
                }

                // Upper-casing happens after validation. The stored string is the key that the
                // uploader later rebuilds from the sent message, so both must use the same case.
                if (isToUpper)
                    message = message.ToUpper();

                commandsList.Add(message);
                // Dictionary.Add throws ArgumentException for a message already registered, and
                // that entry has by then been appended to commandsList.
                commandStringToControl.Add(message, control);
            }
            else
            {
                HandleNotSupportedControl(control, message);
            }
        }

        private int GetIndexFromMessage(string message)
        {
            // Uses the first '[' and the first ']'; "A[3]" yields "3" and so 3.
            int indexOfOpenSquareBracket = message.IndexOf("[");
            int indexOfCloseSquareBracket = message.IndexOf("]");
            if (indexOfOpenSquareBracket < 0 || indexOfCloseSquareBracket < 0)
                return -1;

            string indexStr = message.Substring(indexOfOpenSquareBracket + 1, indexOfCloseSquareBracket - indexOfOpenSquareBracket - 1);
            int index;
            bool isInt = int.TryParse(indexStr, out index);
            if (!isInt)
                return -1;

            return index;
        }

        // Обрабатывает элемент управления не поддерживаемый контроллером 
        private void HandleNotSupportedControl(Control control, string messageMnemonic)
        {
            // A text box becomes read-only and shows "Not supported" at font size 12. A combo box
            // keeps a single "Not supported" item, selected. Other control types only get the
            // tooltip change.
            if (control is TextBox)
            {
                ((TextBox)control).IsReadOnly = true;
                ((TextBox)control).Text = "Not supported";
                control.FontSize = 12;
            }
            else if (control is ComboBox)
            {
                ((ComboBox)control).Items.Clear();
                ((ComboBox)control).Items.Add("Not supported");
                ((ComboBox)control).SelectedIndex = 0;
            }
            // A null tooltip concatenates as empty, so the result is "msg; ". HandleToolTip in the
            // uploader later parses this "name; rest" form.
            control.ToolTip = messageMnemonic + "; " + control.ToolTip;
        }
    }

    #endregion

    #region DataControlsUploader

    /// <summary>
    /// Uploads a list of commands for one axis, one at a time, and fills the mapped controls from
    /// the replies. The state fields below are shared between the send path and the reply handler.
    /// </summary>
    public class DataControlsUploader
    {
        /// <summary>
        /// Raised when a reply's command has no control. It is caught inside HandleUploadedMessage
        /// and turned into ErrorEvent carrying the command text.
        /// </summary>
        public class DataControlsUploader_NoControlForCommand_Exception : Exception
        {
            public DataControlsUploader_NoControlForCommand_Exception(string message)
                : base(message)
            { }
        }
        //Events

        // OnUploadingEndedEvent
        public event SimpleEvent UploadingEndedEvent;

        // OnErrorEvent
        public event SimpleEvent ErrorEvent;

        /// <summary>
        /// Keys are command strings without the axis prefix or carriage return. Null means plain
        /// writes with no controls to fill.
        /// </summary>
        Dictionary<string, Control> m_CommandStringToControl;
        /// <summary>
        /// Set by Register in the constructor and passed on every Send.
        /// </summary>
        ulong m_CommunicatorId;

        List<string> m_CommandsList;
        /// <summary>
        /// Position in m_CommandsList; -1 marks a finished or stopped upload, and
        /// SendCommandToController does nothing then.
        /// </summary>
        int m_CurrentCommandIndex;

        /// <summary>
        /// Prefix put in front of every command sent.
        /// </summary>
        string m_Axis;

        /// <summary>
        /// True from construction until StartUploadingData, and again after Disconnect; while true
        /// nothing is sent.
        /// </summary>
        bool m_IsDisconnected;


        // Конструктор
        public DataControlsUploader()
        {
            // Registers DalvaTroCommunicatorEvent as the reply handler. The instance starts
            // disconnected, so no command goes out before StartUploadingData.
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
            m_IsDisconnected = true;
        }

        public void StartUploadingData(List<string> commandsList, Dictionary<string, Control> commandStringToControl, string axis)
        {
            // An empty or null list returns without raising any event and leaves earlier state as
            // it was.
            if (commandsList == null || commandsList.Count == 0)
                return;

            m_IsDisconnected = false;
            // The list and dictionary are kept by reference, so changes the caller makes during
            // the upload are seen here.
            m_CommandsList = commandsList;
            m_CommandStringToControl = commandStringToControl;
            m_Axis = axis;

            m_CurrentCommandIndex = 0;
            // Only the first command is sent here; each later one is sent from the handler of the
            // previous reply.
            SendCommandToController();
        }

        /// <summary>
        /// Writes HomingDef[14], [16], [17] and [18] of the axis with the given texts, one after the
        /// other; UploadingEndedEvent follows the last reply, ErrorEvent an error reply.
        /// </summary>
        public void HomingDef(string axis, string v14, string v16, string v17, string v18)
        {
            // The texts are appended unchanged, so a null value sends "HomingDef[14]=". The null
            // dictionary selects the no-control path in HandleUploadedMessage.
            StartUploadingData(new List<string> { "HomingDef[14]=" + v14, "HomingDef[16]=" + v16, "HomingDef[17]=" + v17, "HomingDef[18]=" + v18 }, null, axis);
        }

        private void HandleUploadedMessage(DalvaTroCommunicatorEventArgs e)
        {
            try
            {
                // Any exception in this method, including one raised inside the next
                // SendCommandToController, ends in the catch below as ErrorEvent.
                Log4NetWrapper.Instance.LogDebug("DataControlsUploader", "HandleUploadedMessage()", "Received message: " + e.MessageFromController);
                // проверка на ошибку
                if (e.MessageFromController.Contains("ERR"))
                {
                    // A reply containing "ERR" anywhere shows the error dialog and raises
                    // ErrorEvent. It sends nothing more and leaves the index unchanged, so the
                    // upload stops there.
                    Log4NetWrapper.Instance.LogDebug("DataControlsUploader", "HandleUploadedMessage()", "Error received");
                    new Services().HandlerErrorFromController(e, null);

                    // сигнализируем об окончании выгрузки в случае, если были ошибки в выгрузке
                    if (ErrorEvent != null)
                    {
                        ErrorEvent(this, new SimpleEvent_EventArgs());
                    }

                    return;
                }

                // Plain writes (HomingDef) have no controls to fill: just go on to the next one.
                if (m_CommandStringToControl == null)
                {
                    m_CurrentCommandIndex++;
                    SendCommandToController();
                    return;
                }

                // The key is MessageSend without its first and last characters. A sent "A" +
                // "Speed" + "\r" gives "Speed", which matches only a one-character axis prefix.
                string sendMessage = e.MessageSend.Substring(1);
                sendMessage = sendMessage.Substring(0, sendMessage.Length - 1);
                if (!m_CommandStringToControl.ContainsKey(sendMessage))
                {
                    Log4NetWrapper.Instance.LogError("DataControlsUploader", "HandleUploadedMessage()", "Message " + sendMessage + " is not found in controls list");
                    // Caught below, so the chain stops with ErrorEvent carrying this command.
                    throw new DataControlsUploader_NoControlForCommand_Exception(sendMessage);
                }

                Control control = m_CommandStringToControl[sendMessage];
                Type controlType = control.GetType();

                // Invoke is synchronous, so the control is filled before the next command is sent.
                control.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // Parsed with the invariant culture, allowing exponents and thousands
                    // separators: "1,234.5" gives 1234.5. A reply that fails to parse leaves value
                    // at 0.
                    string messageFromController = e.MessageFromController.Trim(new char[] { '>', '\r' });
                    double value;
                    double.TryParse(messageFromController, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);

                    // The first fill labels the control with its command. Later fills reconcile
                    // only string tooltips, through HandleToolTip.
                    if (control.ToolTip == null)
                    {
                        control.ToolTip = sendMessage;
                    }
                    else
                    {
                        string toolTipStr = control.ToolTip as string;
                        if (toolTipStr != null)
                        {
                            HandleToolTip(toolTipStr, sendMessage, ref control);
                        }
                    }

                    // Controls are matched by exact class name, so a subclass of these types is
                    // left unchanged, though the upload still moves on.
                    if (controlType.Name == "TextBox")
                    {
                        string format = "";
                        if (((TextBox)control).DataContext is MessageHandlingInstructions)
                        {
                            MessageHandlingInstructions msgInstructions = ((TextBox)control).DataContext as MessageHandlingInstructions;
                            format = msgInstructions.Format;
                            // DuplicateByFactor multiplies by UploadFactor, and DivideByFactor
                            // divides unless the factor is 0. A reply of 2500 with divide factor
                            // 1000 and Format "0.00" shows "2.50" (in a culture that uses '.' as
                            // decimal separator).
                            if (msgInstructions.UploadFactorInstructions == MessageHandlingInstructionsFactorTypes.DuplicateByFactor)
                            {
                                value *= msgInstructions.UploadFactor;
                            }
                            else if (msgInstructions.UploadFactorInstructions == MessageHandlingInstructionsFactorTypes.DivideByFactor)
                            {
                                if (msgInstructions.UploadFactor != 0)
                                    value /= msgInstructions.UploadFactor;
                            }
                        }
                        ((TextBox)control).Text = value.ToString(format);
                        // Black resets any red set earlier by HandlerErrorFromController.
                        control.Foreground = Brushes.Black;
                    }
                    else if (controlType.Name == "DecimalUpDown")
                    {
                        string format = "";
                        if (((DecimalUpDown)control).DataContext is MessageHandlingInstructions)
                        {
                            MessageHandlingInstructions msgInstructions = ((DecimalUpDown)control).DataContext as MessageHandlingInstructions;
                            format = msgInstructions.Format;
                            if (msgInstructions.UploadFactorInstructions == MessageHandlingInstructionsFactorTypes.DuplicateByFactor)
                            {
                                value *= msgInstructions.UploadFactor;
                            }
                            else if (msgInstructions.UploadFactorInstructions == MessageHandlingInstructionsFactorTypes.DivideByFactor)
                            {
                                if (msgInstructions.UploadFactor != 0)
                                    value /= msgInstructions.UploadFactor;
                            }
                        }
                        ((DecimalUpDown)control).Text = value.ToString(format);
                        control.Foreground = Brushes.Black;
                    }
                    else if (controlType.Name == "ComboBox")
                    {
                        // Tag keeps the unclamped reply value, while SelectedIndex is derived from
                        // the clamped copy.
                        control.Tag = value;

                        if (value < -1)
                            value = -1;
                        // The DataContext is replaced by the string "Uploader", overwriting
                        // whatever it held.
                        control.DataContext = "Uploader";

                        // A one-item combo box, such as one marked "Not supported", always selects
                        // item 0. Out-of-range values deselect; other values truncate, so 2.7
                        // selects index 2.
                        if (((ComboBox)control).Items.Count == 1)
                        {
                            ((ComboBox)control).SelectedIndex = 0;
                        }
                        else if (value >= ((ComboBox)control).Items.Count || value < 0)
                        {
                            ((ComboBox)control).SelectedIndex = -1;
                        }
                        else
                        {
                            ((ComboBox)control).SelectedIndex = (int)value;
                        }
                        control.Foreground = Brushes.Black;
                    }
                    else if (controlType.Name == "CheckBox")
                    {
                        // Any nonzero value checks the box; 0 or an unparsable reply unchecks it.
                        if (value == 0)
                            ((CheckBox)control).IsChecked = false;
                        else
                            ((CheckBox)control).IsChecked = true;

                        control.Foreground = Brushes.Black;
                        control.Background = Brushes.White;
                    }
                }));

                Log4NetWrapper.Instance.LogDebug("DataControlsUploader", "HandleUploadedMessage()", "Sending next message");
                // Advancing after the UI update keeps the replies in step with the list order.
                m_CurrentCommandIndex++;
                SendCommandToController();
            }
            catch (Exception ex)
            {
                // The exception message travels in the event args; the index is not reset, so no
                // further command is sent.
                if (ErrorEvent != null)
                {
                    ErrorEvent(this, new SimpleEvent_EventArgs(ex.Message));
                }
            }
        }

        /// <summary>
        /// Compares the command and the current tooltip by their text before '['. With the same
        /// base name, as in "HomingDef[16]" against "HomingDef[14]; note", the tooltip stays as it
        /// is.
        /// </summary>
        private void HandleToolTip(string toolTipStr, string sendMessage, ref Control control)
        {
            string toolTipArrayBracket;
            string toolTipNoBracket;
            GetStrArrayBracket(sendMessage, out toolTipNoBracket, out toolTipArrayBracket);

            string tipArrayBracket;
            string tipNoBracket;
            GetStrArrayBracket(toolTipStr, out tipNoBracket, out tipArrayBracket);

            // With different base names, the text up to the first ';' and the one character after
            // it is dropped and the command is put in front. "Accel; note" with "Speed" becomes
            // "Speed; note".
            if (toolTipNoBracket != tipNoBracket && !toolTipStr.Contains(sendMessage + "; "))
            {
                // убираем в tooltip сообщения до ';'
                int indexOfTheFirstAppearanceOfDiv = toolTipStr.IndexOf(";");
                if (indexOfTheFirstAppearanceOfDiv >= 0)
                {
                    toolTipStr = toolTipStr.Substring(indexOfTheFirstAppearanceOfDiv + 2);
                }
                control.ToolTip = toolTipNoBracket + toolTipArrayBracket + "; " + toolTipStr;
            }
            else if (toolTipNoBracket == tipNoBracket)
            {
                control.ToolTip = toolTipStr;
            }
        }

        /// <summary>
        /// Splits at the first '[': "A[3]x" gives "A" and "[3]x", and a string with no '[' gives
        /// itself and "".
        /// </summary>
        private void GetStrArrayBracket(string originalString, out string strNoBracket, out string strBracket)
        {
            strNoBracket = originalString;
            strBracket = "";

            int indexOfOpenBracket = strNoBracket.IndexOf("[");
            if (indexOfOpenBracket < 0)
                return;

            strNoBracket = originalString.Substring(0, indexOfOpenBracket);
            strBracket = originalString.Substring(indexOfOpenBracket);

        }
        // Выполняет отправку очередного сообщения контроллеру на выгрузку
        private void SendCommandToController()
        {
            Log4NetWrapper.Instance.LogDebug("DataControlsUploader", "SendCommandToController()", "Sending next message");
            // Guard order: disconnected, then stopped (-1), then end of list; only a live upload
            // in range reaches the send.
            if (m_IsDisconnected)
            {
                Log4NetWrapper.Instance.LogDebug("DataControlsUploader", "SendCommandToController()", "Disconnected");
                return;
            }
            // Проверка на то, что процедура выгрузки закончилась
            if (m_CurrentCommandIndex < 0){
                Log4NetWrapper.Instance.LogDebug("DataControlsUploader", "SendCommandToController()", "m_CurrentCommandIndex less then zero");                  
                return;
            }
            // After the last reply the list is released, the index is set to -1 and
            // UploadingEndedEvent is raised exactly once.
            if (m_CurrentCommandIndex >= m_CommandsList.Count)
            {
                Log4NetWrapper.Instance.LogDebug("DataControlsUploader", "SendCommandToController()", 
                    "Messages list ended: m_CurrentCommandIndex=" + m_CurrentCommandIndex.ToString() + ";" +
                    " m_CommandsList.Count=" + m_CommandsList.Count.ToString());
                m_CommandsList = null;
                m_CurrentCommandIndex = -1;

                if (UploadingEndedEvent != null)
                {
                    UploadingEndedEvent(this, new SimpleEvent_EventArgs());
                }

                return;
            }

            // With no current connection the method returns without sending and without raising an
            // event.
            CommHandler commHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (commHandler == null)
                return;

            // The text sent is axis prefix + command + "\r". Its reply or timeout comes back
            // through DalvaTroCommunicatorEvent.
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, 
                m_Axis + m_CommandsList[m_CurrentCommandIndex] + "\r", 
                commHandler, 3500);
        }

        // Обработчик событий общения с контроллером
        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            // Event types other than a received message or a timeout are ignored.
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    {
                        HandleUploadedMessage(e);
                        break;
                    }
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    {
                        // A timeout raises ErrorEvent without advancing, so the upload stops.
                        if (ErrorEvent != null)
                        {
                            ErrorEvent(this, new SimpleEvent_EventArgs());
                        }
                        break;
                    }
            }
        }

        public void Disconnect()
        {
            // A reply already on its way is still written into its control, but the following
            // SendCommandToController returns at the disconnected check and UploadingEndedEvent is
            // not raised.
            m_IsDisconnected = true;
            m_CurrentCommandIndex = -1;
        }
    }
    #endregion

    #region DataControlsClear
    /// <summary>
    /// Blanks the controls mapped to a command list, without contacting the controller.
    /// </summary>
    public class DataControlsClear
    {
        public void StartClear(List<string> commandsList, Dictionary<string, Control> commandStringToControl)
        {
            // A null list does nothing. Commands missing from the dictionary are skipped.
            if (commandsList == null)
                return;

            foreach (string command in commandsList)
            {
                if (commandStringToControl.ContainsKey(command))
                {
                    Control control = commandStringToControl[command];
                    Type controlType = control.GetType();

                    // Only exact TextBox and ComboBox types are cleared, each through its own
                    // Dispatcher; other controls keep their values.
                    if (controlType.Name == "TextBox")
                    {
                        control.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            ((TextBox)control).Text = "";
                        }));
                    }
                    else if (controlType.Name == "ComboBox")
                    {
                        control.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            ((ComboBox)control).SelectedIndex = -1;
                        }));
                    }
                }
            }
        }
    }
    #endregion

}
