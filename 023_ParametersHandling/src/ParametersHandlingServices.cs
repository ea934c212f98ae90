/*
 * Drives one run of sending parameter messages through this instance's communicator registration.
 * StartHandling looks up the current connection, resets the caller's flags, index and progress,
 * and records the start time. SendNextParameter shows each message as the status and sends it.
 * Replies reach the private communicator handler, which forwards them to the callback stored by
 * the last SendNextParameter. HandleError either skips an error that matches the one the user
 * chose to continue on, or adds its text to the status. EndHandling hides the status view and
 * shows a summary with the time elapsed since StartHandling, so StartHandling must run first.
 */
using System;
using System.Linq;

namespace ParametersHandling
{
    public class ParametersHandlingServices
    {
        /// <summary>
        /// Filled by Register in the constructor and passed with every Send made by this instance.
        /// </summary>
        private ulong m_CommunicatorId;

        /// <summary>
        /// Set by StartHandling and read by EndHandling to work out the elapsed seconds. It keeps
        /// its default value if EndHandling runs without an earlier StartHandling.
        /// </summary>
        private DateTime m_StartTime;

        /// <summary>
        /// Holds only the callback given to the most recent SendNextParameter call. Each call
        /// replaces it rather than adding to it, so a single listener receives the replies.
        /// </summary>
        public event IxveDor.DalvaTroCommunicatorEvent MessageReceivedEvent;

        public ParametersHandlingServices()
        {
            // Registers the private handler so that received messages can be forwarded through
            // MessageReceivedEvent.
            IxveDor.DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
        }

        public void StartHandling(ParametersHandlingStatus parametersHandlingStatus, ref ParametersHandleSummary parametersHandleSummary,
            ref Communication.CommHandler commHandler, ref bool isCanExitPage, ref bool isCancelPressed, ref bool continueOnSimilarErrors,
            ref int currentParameterIndex, ref double progressBarValue)
        {
            // The connection is chosen by the list's current index and written back to the caller
            // through the ref parameter, so later Send calls use it.
            commHandler = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);

            // With no connection, a dialog is shown and the method returns before any flag, index,
            // progress value or start time is reset. The caller therefore has to check commHandler
            // for null before sending.
            if (commHandler == null)
            {
                SelneNia.ModalDialogHandler.Instance.ShowModalWindow(
                    GeneralServicesForTools.MessBoxShowData.Instance.GetHeaderDescriptionByCode(42),
                    GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(161),
                    SelneNia.EDialogTheme.INFO, "", "", false);

                return;
            }

            // Status control updates go through its Dispatcher, so they run on the UI thread even
            // when this method is called from another thread.
            parametersHandlingStatus.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => parametersHandlingStatus.ErrorButtonsVisibility(
                       System.Windows.Visibility.Hidden)));


            parametersHandlingStatus.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => parametersHandlingStatus.SetProgressBarValue(0)));
            parametersHandlingStatus.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => parametersHandlingStatus.Visibility = System.Windows.Visibility.Visible));


            // Resets the per-run flags. The page cannot be left until EndHandling sets
            // isCanExitPage back to true, and any earlier choice to continue on similar errors is
            // dropped.
            isCanExitPage = false;
            isCancelPressed = false;
            continueOnSimilarErrors = false;

            parametersHandlingStatus.Visibility = System.Windows.Visibility.Visible;

            parametersHandlingStatus.ErrorButtonsVisibility(System.Windows.Visibility.Hidden);

            // Only resets the index and progress. The caller advances them, and HandleError also
            // increments the index when it skips an error.
            currentParameterIndex = 0;
            progressBarValue = 0;

            m_StartTime = DateTime.Now;
        }

        public void EndHandling(ParametersHandlingStatus parametersHandlingStatus, ParametersHandleSummary parametersHandleSummary, bool isCancelPressed,
            string handlingType, string saveDescription, ref bool isCanExitPage)
        {
            // The end time is taken before any dialog is shown, so time the user spends reading
            // the dialog is not counted.
            DateTime endTime = DateTime.Now;

            parametersHandlingStatus.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => parametersHandlingStatus.Visibility = System.Windows.Visibility.Hidden));
            parametersHandlingStatus.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => parametersHandlingStatus.SetProgressBarValue(0)));

            // A null summary skips the dialog, but page exit is still re-enabled and ParUpload is
            // still cleared.
            if (parametersHandleSummary != null)
            {
                string modalDialogMessage = parametersHandleSummary.GetSummaryDescription(handlingType, isCancelPressed, GeneralServicesForTools.Log4NetWrapper.Instance.ParUpload);

                // The summary returns the literal "Err" to signal failure. In that case an error
                // dialog shows the communicator's FailMessage and sets UploadErr instead of
                // showing the timing report.
                if (modalDialogMessage == "Err")
                {
                    SelneNia.ModalDialogHandler.Instance.ShowModalWindow(
                        GeneralServicesForTools.MessBoxShowData.Instance.GetHeaderDescriptionByCode(8),
                        GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(209) + "\r\n" + IxveDor.DalvaTroCommunicator.Instance.FailMessage,
                        SelneNia.EDialogTheme.INFO, "", "", false);
                    GeneralServicesForTools.Log4NetWrapper.Instance.UploadErr = true;
                }
                else
                {
                    // For example, a run that started 12.5 seconds before endTime shows "12.5000
                    // secs", because F04 formats four decimal places.
                    TimeSpan ts = endTime - m_StartTime;

                    SelneNia.ModalDialogHandler.Instance.ShowModalWindow(
                    GeneralServicesForTools.MessBoxShowData.Instance.GetHeaderDescriptionByCode(42),
                    modalDialogMessage + saveDescription + "\r\n" + GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(160) + ts.TotalSeconds.ToString("F04") + " secs",
                    SelneNia.EDialogTheme.INFO, "", "", false);
                    GeneralServicesForTools.Log4NetWrapper.Instance.UploadErr = false;
                }
            }
            // Runs on every path: null summary, failure and success.
            isCanExitPage = true;
            GeneralServicesForTools.Log4NetWrapper.Instance.ParUpload = false;
        }

        public void SendNextParameter(ParametersHandlingStatus parametersHandlingStatus, string message, Communication.CommHandler commHandler,
            IxveDor.DalvaTroCommunicatorEvent MsgReceivEvent,
            GeneralServicesForTools.SimpleEvent HandleErrorEvent)
        {
            // Replaces any earlier callback, so replies to this send go to MsgReceivEvent.
            MessageReceivedEvent = MsgReceivEvent;
            parametersHandlingStatus.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => parametersHandlingStatus.Status = message + "..."));

            parametersHandlingStatus.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => parametersHandlingStatus.ErrorButtonsVisibility(
                System.Windows.Visibility.Hidden)));


            // The appended carriage return ends the command; Save, SaveErrTab and CalcFilter
            // append one too.
            IxveDor.DalvaTroCommunicator.Instance.Send(m_CommunicatorId, message + "\r", commHandler,
 3500);
        }

        /// <summary>
        /// Records which kind of error the user chose to continue on: a controller reply that
        /// contains an ERR code, or any other error text.
        /// </summary>
        public enum ErrorType
        {
            ParameterHandler,
            Controller
        }

        public void HandleError(string incommingErrorMessage, string nextMessage, ParametersHandlingStatus parametersHandlingStatus,
            Communication.CommHandler commHandler,
            IxveDor.DalvaTroCommunicatorEvent MsgReceivEvent,
            GeneralServicesForTools.SimpleEvent HandleErrorEvent,
            ref ParametersHandleSummary parametersHandleSummary, ref bool continueOnSimilarErrors, ref ErrorType continueOnErrorType, ref int continueOnErrorNumber,
            ref int currentParameterIndex)
        {
            // Every call counts the error, including errors that are skipped further down.
            parametersHandleSummary.NumberOfErrors++;

            parametersHandlingStatus.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => parametersHandlingStatus.ErrorButtonsVisibility(
                System.Windows.Visibility.Visible)));
            
            // Any message containing "ERR " counts as a controller error. Everything else is a
            // handler error and is shown as received.
            bool isErrFromController = incommingErrorMessage.Contains("ERR ");

            string errorMessage = string.Empty;

            if (isErrFromController)
            {
                int indexOfErrorMessageHeader = incommingErrorMessage.IndexOf("ERR ");
                int lengthOfErrorMessageHeader = "ERR ".Length;
                // Takes everything after the first "ERR ", so "ERR 17" gives "17". If that text is
                // not an integer, TryParse leaves errorValueAsInt at 0 and no description is
                // looked up, but the raw text still appears in the message.
                string errorValueAsString = incommingErrorMessage.Substring(lengthOfErrorMessageHeader + indexOfErrorMessageHeader);
                int errorValueAsInt;

                bool isErrorCodeValid = int.TryParse(errorValueAsString, out errorValueAsInt);

                // Until the user chooses to continue on similar errors, each error stores its type
                // and number as the one to match later.
                if (continueOnSimilarErrors == false)
                {
                    continueOnErrorType = ErrorType.Controller;
                    continueOnErrorNumber = errorValueAsInt;
                }
                else
                {
                    // An empty nextMessage means nothing is left to send, so the error is reported
                    // even when it matches.
                    if (nextMessage != string.Empty)
                    {
                        if (continueOnErrorType == ErrorType.Controller)
                        {
                            // For example, when continuing on controller error 17, a reply of "ERR
                            // 17" hides the buttons, advances the index and sends nextMessage. A
                            // reply of "ERR 18" falls through and is reported.
                            if (continueOnErrorNumber == errorValueAsInt)
                            {
                                parametersHandlingStatus.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => parametersHandlingStatus.ErrorButtonsVisibility(
                                    System.Windows.Visibility.Hidden)));
                                currentParameterIndex++;
                                SendNextParameter(parametersHandlingStatus, nextMessage, commHandler, MsgReceivEvent, HandleErrorEvent);
                                return;
                            }
                        }

                    }
                }

                errorMessage = "\r\nError number " + errorValueAsString + " received\r\n";
                //get the error descrition according to the error code:
                string errorDescription = string.Empty;
                if (isErrorCodeValid)
                {
                    errorDescription = GeneralServices.ControllerErrorInterpreter.Instance.GetErrorDescriptionByCode(errorValueAsInt);
                }
                errorMessage += errorDescription;
            }
            else
            {
                // Handler errors match on type alone; no number is stored for them.
                if (continueOnSimilarErrors == false)
                {
                    continueOnErrorType = ErrorType.ParameterHandler;
                }
                else
                {
                    if (nextMessage != string.Empty)
                    {
                        // Once the user continues on handler errors, every handler error is
                        // skipped, whatever its text.
                        if (continueOnErrorType == ErrorType.ParameterHandler)
                        {
                            parametersHandlingStatus.ErrorButtonsVisibility(
                                System.Windows.Visibility.Hidden);
                            currentParameterIndex++;
                            SendNextParameter(parametersHandlingStatus, nextMessage, commHandler, MsgReceivEvent, HandleErrorEvent);
                            return;
                        }
                    }

                }
                errorMessage = "\r\n" + incommingErrorMessage;
            }
            // The error text is appended to the status set by SendNextParameter, so it appears
            // after the message and its "...".
            parametersHandlingStatus.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                parametersHandlingStatus.Status += errorMessage;
                parametersHandlingStatus.ErrorButtonsVisibility(System.Windows.Visibility.Visible);
            }));
        }

        /// <summary>
        /// Forwards only MessageReceived events to the current callback and ignores other event types.
        /// The null check covers replies that arrive before any SendNextParameter call.
        /// </summary>
        private void DalvaTroCommunicatorEvent(object sender, IxveDor.DalvaTroCommunicatorEventArgs e)
        {
            GeneralServicesForTools.Log4NetWrapper.Instance.LogDebug("TerminalControl", "DalvaTroCommunicatorEvent", "");
            switch (e.TheEventType)
            {
                case IxveDor.DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    if (MessageReceivedEvent != null)
                        MessageReceivedEvent(sender, e);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sends a fixed command on the given connection under this instance's registration. A
        /// received reply goes to the callback stored by the last SendNextParameter.
        /// </summary>
        public void Save(Communication.CommHandler commHandler)
        {
            IxveDor.DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "ASave\r", commHandler,
                5000);
        }

        public void SaveErrTab(Communication.CommHandler commHandler)
        {
            IxveDor.DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "ASaveErrTab\r", commHandler,
                10000);
        }

        public void CalcFilter(Communication.CommHandler commHandler)
        {
            IxveDor.DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "ACalcFilters\r", commHandler,
                2000);
        }
    }
}
