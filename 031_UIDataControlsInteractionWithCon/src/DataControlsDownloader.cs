/*
 * Builds one assignment string per marked on-screen control and sends the strings to the
 * controller strictly one at a time. StartDownloading reads each control on its UI dispatcher and
 * applies any download factor from its MessageHandlingInstructions data context. It queues text of
 * the form axis + command + "=" + integer + carriage return. SendCommandToController sends the
 * entry at m_CurrentCommandIndex. The acknowledgement arrives through
 * DalvaTroCommunicatorEvent, and HandleReplayForDownload marks the matching control black
 * and advances the index, which triggers the next send; the list and index are shared by these
 * calls, so one download must end before StartDownloading is called again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

using GeneralServicesForTools;
using GeneralServices;

using IxveDor;

using Communication;

using Xceed.Wpf.Toolkit;

using System.Windows.Threading;

namespace UIDataControlsInteractionWithController
{
    public class DataControlsDownloader
    {
        /// <summary>
        /// Maps each command name to the control holding its value, used both to build the commands
        /// and to find which control to recolour when a reply arrives.
        /// </summary>
        private Dictionary<string, Control> m_CommandStringToControl;
        /// <summary>
        /// Written by Register in the constructor and passed with every Send.
        /// </summary>
        private ulong m_CommunicatorId = 0;
        /// <summary>
        /// The formatted strings actually sent, a subset of the original list since unmarked
        /// controls are skipped; set to null when a download ends.
        /// </summary>
        private List<string> m_CommandsList = null;
        /// <summary>
        /// Every command name passed in, marked or not; replies are matched against this list by
        /// name.
        /// </summary>
        private List<string> m_OriginalCommandsList = null;
        /// <summary>
        /// Position of the command awaiting a reply; -1 means no download is running and makes
        /// SendCommandToController return at once.
        /// </summary>
        private int m_CurrentCommandIndex = -1;
        private string Axis;

        #region Events

        /// <summary>
        /// Raised when every queued command has been acknowledged, or at once for an empty command
        /// list.
        /// </summary>
        public event SimpleEvent DownloadingEndedEvent;
        /// <summary>
        /// Raised for an error reply, a reply timeout, or an exception while reading a control, in
        /// which case it carries the exception message.
        /// </summary>
        public event SimpleEvent ErrorEvent;
        /// <summary>
        /// Raised just before an error reply is handed to Services, and so before ErrorEvent.
        /// </summary>
        public event SimpleEvent BeforeErrorHandlingEvent;

        #endregion

        public DataControlsDownloader()
        {
            //Initiallize the DalvaTroCommunicator instance and also register to the communicator server
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
        }

        public void StartDownloading(List<string> commandsList , Dictionary<string, Control> commandStringToControl, string axis)
        {

            // A null commandsList throws on Count and is caught here, so the call returns silently
            // with no event raised.
            try
            {
                if (commandsList.Count == 0)
                {
                    if (DownloadingEndedEvent != null)
                        DownloadingEndedEvent(this, new SimpleEvent_EventArgs());

                    return;
                }
            }
            catch
            {
                return;
            }

            Axis = axis;
            m_OriginalCommandsList = commandsList;
            m_CommandStringToControl = commandStringToControl;


            #region Prepare the commands list


            m_CommandsList = new List<string>();

            //Pase all the commands of interest
            foreach (string command in m_OriginalCommandsList)
            {
                // Each command has its own try, so a missing dictionary key reports through
                // ErrorEvent and the loop moves on to the next command.
                try
                {
                    //Get the matching control of the command
                    Control control = commandStringToControl[command];

                    //Get the type name
                    Type controlType = control.GetType();

                    //Retrieve the actual control and his value
                    control.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                            delegate()
                            {
                                // The value is read inside a synchronous Dispatcher.Invoke because
                                // the controls belong to their UI thread; a return inside this
                                // delegate only skips the current command.
                                if (controlType.Name == "TextBox")
                                {
                                    // Text boxes are sent only when their foreground is RoyalBlue
                                    // or Red, and ModRev only when RoyalBlue.
                                    if (control.Foreground == Brushes.RoyalBlue || control.Foreground == Brushes.Red)
                                    {
                                        if (command == "ModRev" && control.Foreground != Brushes.RoyalBlue)
                                            return;

                                        double temp;
                                        // A failed parse leaves temp at 0, so unparsable text is
                                        // sent as 0.
                                        double.TryParse(((TextBox)control).Text, out temp);

                                        if (((TextBox)control).DataContext is MessageHandlingInstructions)
                                        {
                                            var tempCurrentData = ((TextBox)control).DataContext as MessageHandlingInstructions;

                                            // Example: text 2.5 with DuplicateByFactor and factor 100 gives
                                            // 250; DivideByFactor is skipped when the factor is 0, leaving
                                            // the value unscaled.
                                            if (tempCurrentData.DownloadFactorInstructions == MessageHandlingInstructionsFactorTypes.DuplicateByFactor)
                                                temp *= tempCurrentData.DownloadFactor;
                                            else if (tempCurrentData.DownloadFactorInstructions == MessageHandlingInstructionsFactorTypes.DivideByFactor && tempCurrentData.DownloadFactor != 0)
                                                temp /= tempCurrentData.DownloadFactor;
                                        }


                                        // The cast truncates toward zero, so 0.85 becomes 0 and
                                        // -1.7 becomes -1; with axis A and command ModRev the
                                        // queued text is AModRev=250 plus a carriage return.
                                        m_CommandsList.Add(axis + command + "=" + ((int)(decimal)temp).ToString() + "\r");
                                    }
                                }
                                else if (controlType.Name == "DecimalUpDown")
                                {
                                    // Up-down controls are sent regardless of colour, with the
                                    // same parse, factor and truncation as text boxes.
                                    double temp;
                                    double.TryParse(((DecimalUpDown)control).Text, out temp);

                                    if (((DecimalUpDown)control).DataContext is MessageHandlingInstructions)
                                    {
                                        var tempCurrentData = ((DecimalUpDown)control).DataContext as MessageHandlingInstructions;

                                        if (tempCurrentData.DownloadFactorInstructions == MessageHandlingInstructionsFactorTypes.DuplicateByFactor)
                                            temp *= tempCurrentData.DownloadFactor;
                                        else if (tempCurrentData.DownloadFactorInstructions == MessageHandlingInstructionsFactorTypes.DivideByFactor && tempCurrentData.DownloadFactor != 0)
                                            temp /= tempCurrentData.DownloadFactor;
                                    }

                                    m_CommandsList.Add(axis + command + "=" + ((int)(decimal)temp).ToString() + "\r");
                                }
                                else if (controlType.Name == "ComboBox")
                                {
                                    if (control.Foreground == Brushes.RoyalBlue || control.Foreground == Brushes.Red)
                                    {
                                        // Combo boxes follow the text box colour rule, with
                                        // OperationMode requiring RoyalBlue.
                                        if (command == "OperationMode" && control.Foreground != Brushes.RoyalBlue)
                                            return;

                                        int currentIndex = ((ComboBox)control).SelectedIndex;

                                        // An int in Tag overrides the selected index; a Tag of any
                                        // other type fails the unboxing cast and falls back to
                                        // SelectedIndex.
                                        if (control.Tag != null)
                                        {
                                            try
                                            {
                                                currentIndex = (int)(control.Tag);
                                            }
                                            catch
                                            {
                                                currentIndex = ((ComboBox)control).SelectedIndex;
                                            }
                                        }
                                       
                                        // When Log4NetWrapper.Instance.Linear is set,
                                        // AccDeccelFact is always sent as 0 whatever is selected.
                                        if (Log4NetWrapper.Instance.Linear && command == "AccDeccelFact")
                                        {
                                            currentIndex = 0;
                                        }
                                        m_CommandsList.Add(axis + command + "=" + currentIndex.ToString() + "\r");
                                    }
                                }
                                else if (controlType.Name == "CheckBox")
                                {
                                    // Check boxes are sent only when marked RoyalBlue (foreground
                                    // or background, as pages mark them either way), as 1 when
                                    // checked and 0 when unchecked or indeterminate.
                                    if (control.Foreground == Brushes.RoyalBlue || control.Background == Brushes.RoyalBlue)
                                    {
                                        int currentTemp = 0;
                                        bool? checkBoxValue = ((CheckBox)control).IsChecked;
                                        if (checkBoxValue == true)
                                            currentTemp = 1;

                                        m_CommandsList.Add(axis + command + "=" + currentTemp.ToString() + "\r");
                                        
                                        //Reset the colors for next reads
                                        control.Background = Brushes.White;
                                    }
                                }
                            }
                        ));

                }
                catch (Exception exp)
                {
                    if (ErrorEvent != null)
                        ErrorEvent(this, new SimpleEvent_EventArgs(exp.Message));
                }
            }
            #endregion

            // If no control was marked, the list is empty and this first send ends the download at
            // once with DownloadingEndedEvent.
            m_CurrentCommandIndex = 0;
            SendCommandToController();
        }

        private void HandleReplayForDownload(DalvaTroCommunicatorEventArgs e)
        {
            foreach (string command in m_OriginalCommandsList)
            {
                // Drops the first character, the axis prefix, then cuts at '='; AModRev=250 plus a
                // carriage return becomes ModRev, which matches only when the axis prefix is one
                // character.
                string SendString = e.MessageSend.Substring(1);

                int Index = SendString.IndexOf("=");
                if (Index >= 0)
                {
                    SendString = SendString.Substring(0, Index);
                }
                if (SendString == command)
                {
                    Control cuurentControl = m_CommandStringToControl[command];
                    // An error reply stops the sequence: the index is not advanced and nothing
                    // more is sent; Services receives the reply and the matching control.
                    if (e.MessageFromController.Contains("ERR"))
                    {
                        if (BeforeErrorHandlingEvent != null)
                            BeforeErrorHandlingEvent(this, new SimpleEvent_EventArgs());

                        Services ServicesHandler = new Services();
                        ServicesHandler.HandlerErrorFromController(e, cuurentControl);


                        if (ErrorEvent != null)
                            ErrorEvent(this, new SimpleEvent_EventArgs());
                        return;
                    }
                    else
                    {
                        // Success turns the control black through its dispatcher, showing the
                        // field as confirmed.
                        cuurentControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                             delegate()
                             {
                                 cuurentControl.Foreground = Brushes.Black;
                             }
                         ));
                    }
                }
            }

            // Advancing and sending here chains the download, since each acknowledgement triggers
            // the next command.
            m_CurrentCommandIndex++;
            SendCommandToController();
        }

        /// <summary>
        /// Send command to controller
        /// </summary>
        private void SendCommandToController()
        {
            //Go upload the next command
            if (m_CurrentCommandIndex < 0)
                return;

            // Past the last command the end event is raised, then the list and index return to the
            // idle state.
            if (m_CurrentCommandIndex >= m_CommandsList.Count)
            {
                if (DownloadingEndedEvent != null)
                    DownloadingEndedEvent(this, new SimpleEvent_EventArgs());

                //Reset for the next time
                m_CommandsList = null;
                m_CurrentCommandIndex = -1;
                return;
            }

            //We need the connection handler for the communication instance
            CommHandler commHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            // Without a current connection nothing is sent and no event is raised, so the download
            // waits at this index.
            if (commHandler == null)
                return;
            // The command goes out with 3500 as the wait limit; if no reply comes, the
            // ErrorTimeOut event raises ErrorEvent.
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId,
                                                    m_CommandsList[m_CurrentCommandIndex],
                                                    commHandler, 3500d);
        }

        /// <summary>
        /// The even of the DalvaTroCommunicator
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    {
                        HandleReplayForDownload(e);
                        break;
                    }
                    
                // A timeout raises ErrorEvent without advancing, so the remaining commands are not
                // sent.
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    {
                        if (ErrorEvent != null)
                            ErrorEvent(this, new SimpleEvent_EventArgs());
                        break;
                    }
                default:
                    break;
            }
        }
    }
}
