/*
 * Writes the parameters of a .par file into the connected controller and saves them to its
 * flash. A download click checks the file, reads its name=value lines with ParametersFileReader,
 * asks for confirmation, resets the run state through ParametersHandlingServices.StartHandling
 * and sends the first line. Each reply comes back through MsgReceivEvent, which sends the next
 * line; after the last one the save commands (ASave, ASaveErrTab, ACalcFilters) are chained the
 * same way, and EndDownload closes the run with the summary. Errors go to the shared handler and
 * the status panel's Skip, Skip-similar or Cancel events, as on the upload page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;

using GeneralServices;
using GeneralServicesForTools;
using IxveDor;
using Communication;
using SelneNia;
using ParametersHandling.Properties;

namespace ParametersHandling
{
    /// <summary>
    /// Interaction logic for ParametersDownload.xaml
    /// </summary>
    public partial class ParametersDownload : System.Windows.Controls.UserControl,
                                              CynevexPageBaseInterface,
                                              CynevexPageCommunicationInterface
    {
        /// <summary>
        /// Raised with the message "Download" when a run starts and when it ends.
        /// </summary>
        public event SimpleEvent StartParametersHandlingEvent;
        public event SimpleEvent EndParametersHandlingEvent;

        /// <summary>
        /// Which command the awaited reply belongs to: a parameter line, or one of the save
        /// commands sent after the last line.
        /// </summary>
        private enum DownloadStep { Parameters, Save, SaveErrTab, CalcFilter }

        /// <summary>
        /// Tells MsgReceivEvent how to read the next reply. It is set to Parameters at the start of
        /// a run and moved through the save steps after the last line.
        /// </summary>
        private DownloadStep m_Step;
        /// <summary>
        /// Index of the line awaiting a reply. It is passed by ref to StartHandling and
        /// HandleError, which may move it.
        /// </summary>
        private int m_CurrentParameterIndex;
        /// <summary>
        /// Progress per successful line, as 100 divided by the line count. With 8 lines each
        /// success adds 12.5; with 3 lines it adds about 33.33.
        /// </summary>
        private double m_ProgressBarDelta;
        private double m_ProgressBarValue;
        private ParametersHandleSummary m_ParametersHandleSummary;
        /// <summary>
        /// Skip-similar state, handed by ref to HandleError; the Skip-similar choice sets this
        /// flag.
        /// </summary>
        private bool m_ContinueOnSimilarErrors;
        private ParametersHandlingServices.ErrorType m_ContinueOnErrorType;
        private int m_ContinueOnErrorNumber;
        private CommHandler m_CommHandler;
        private bool m_IsCancelPressed;
        /// <summary>
        /// Set by the first EndDownload. It blocks a second summary, and it stops SendNextParameter
        /// so that late replies send nothing more.
        /// </summary>
        private bool m_IsEndDownloading;
        /// <summary>
        /// Passed by ref to StartHandling and EndHandling, which decide whether the page can be
        /// left during and after a run.
        /// </summary>
        private bool m_IsCanExitPage;
        /// <summary>
        /// True only between the start of a run and EndDownload; Close reads it to end a run still
        /// in progress.
        /// </summary>
        private bool m_IsExecuting;
        private List<string> m_ParametersToHandleList;
        private ParametersHandlingServices m_ParametersHandlingServices;

        public ParametersDownload()
        {
            InitializeComponent();

            m_IsCanExitPage = true;
            m_IsExecuting = false;
            m_IsEndDownloading = false;

            m_ParametersHandlingServices = new ParametersHandlingServices();

            // The status panel stays hidden until a run; its Cancel, Skip and Skip-similar events
            // drive the run from there.
            parametersHandlingStatus.ErrorButtonsVisibility(Visibility.Hidden);
            parametersHandlingStatus.Visibility = Visibility.Hidden;
            parametersHandlingStatus.HandlingCahceledEvent += new SimpleEvent(Cancel);
            parametersHandlingStatus.HandlingSkipAndContinuedEvent += new SimpleEvent(SkipAndContinued);
            parametersHandlingStatus.HandlingContinuedAndSkipSimillarEvent += new SimpleEvent(ContinuedAndSkipSimillar);

            // Restores the last used path; a missing settings tag leaves the box as designed.
            try
            {
                TBOX_ParametersLoadFile.Text = SettingsHandler.Instance.GetSettingsData("DownloadParameters_FilePath");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
            }
        }

        #region CynevexPageBaseInterface Members

        public void Connect()
        {
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            // Does not stop a running download; it only lets the page be left.
            m_IsCanExitPage = true;
        }

        public bool IsCanExitPage()
        {
            return m_IsCanExitPage;
        }

        public bool IsDataChanged()
        {
            return !m_IsCanExitPage;
        }

        public void Close()
        {
            // Reads the box through its dispatcher. An empty path is not stored, so the previous
            // saved path survives.
            TBOX_ParametersLoadFile.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                if (TBOX_ParametersLoadFile.Text != "")
                {
                    SettingsHandler.Instance.SetSettingsData("DownloadParameters_FilePath", TBOX_ParametersLoadFile.Text);
                }
            });

            // Closing mid-run marks it cancelled and ends it with the not-saved description.
            if (m_IsExecuting)
            {
                m_IsCancelPressed = true;
                EndDownload(ParametersHandling_Strings.Default.ParametersNotSavedToControllerFlash);
            }
        }

        public bool IsAllowedConnected() { return true; }

        public bool DoShowCommunicationCombo() { return true; }

        public bool DoShowGeneralButtons() { return true; }

        public bool DoShowAxisCombo() { return false; }

        public void AxisChanged(String axis) { }

        public void ViewChanged(String newView) { }

        public bool CynevexWindoDoHandleCommunicationError() { return true; }

        #endregion

        private void BTN_Browse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Parameters file|*.par";
            try
            {
                // A missing start-folder setting leaves the dialog's default folder.
                openFileDialog.InitialDirectory = SettingsHandler.Instance.GetSettingsData("ParametersDownload_Browse_StartDirectory");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
            }
            if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            // Remembers the chosen file's folder for the next browse; cancelling the dialog
            // changes nothing.
            SettingsHandler.Instance.SetSettingsData("ParametersDownload_Browse_StartDirectory", Path.GetDirectoryName(openFileDialog.FileName));
            TBOX_ParametersLoadFile.Text = openFileDialog.FileName;
        }

        private void ShowMessage(string message)
        {
            ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(42),
                message, EDialogTheme.INFO, "", "", false);
        }

        /// <summary>
        /// Reads the file before anything is sent, so a bad line or an empty file stops the run
        /// with a message and the controller is left untouched.
        /// </summary>
        private void BTN_HandleParameters_Click(object sender, RoutedEventArgs e)
        {
            string filePath = TBOX_ParametersLoadFile.Text;
            if (filePath == "")
            {
                ShowMessage(ParametersHandling_Strings.Default.EnterFilePath);
                return;
            }
            if (!File.Exists(filePath))
            {
                ShowMessage(ParametersHandling_Strings.Default.SelectedFileDoesntExist);
                return;
            }

            List<string> parametersList;
            try
            {
                parametersList = new ParametersFileReader().ReadAllParameters(filePath);
            }
            catch (ParametersFileReader.ParametersFileReader_InvalidLine_Exception)
            {
                ShowMessage(ParametersHandling_Strings.Default.LineNotValidFoundInParametersFile);
                return;
            }
            catch (IOException)
            {
                ShowMessage(ParametersHandling_Strings.Default.FileInUse);
                return;
            }

            if (parametersList.Count == 0)
            {
                ShowMessage(ParametersHandling_Strings.Default.ParametersFileEmpty);
                return;
            }

            // The resource holds the text "\r\n" as literal characters; the Replace turns it into
            // a real line break before the question is shown.
            bool isOk = ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(42),
                ParametersHandling_Strings.Default.ConfirmSaveToFlash.Replace("\\r\\n", "\r\n"),
                EDialogTheme.INFO, "Yes", "No", false);
            if (!isOk)
                return;

            // Cleared so that a value still null after StartHandling, which fills it by ref, means
            // no connection and the run does not start.
            m_CommHandler = null;
            m_ParametersHandlingServices.StartHandling(parametersHandlingStatus, ref m_ParametersHandleSummary, ref m_CommHandler, ref m_IsCanExitPage, ref m_IsCancelPressed, ref m_ContinueOnSimilarErrors, ref m_CurrentParameterIndex, ref m_ProgressBarValue);
            if (m_CommHandler == null)
                return;

            m_IsExecuting = true;
            m_IsEndDownloading = false;
            m_Step = DownloadStep.Parameters;
            m_ParametersToHandleList = parametersList;
            // A fresh summary holds this run's counts, starting from the total number of lines.
            m_ParametersHandleSummary = new ParametersHandleSummary();
            m_ParametersHandleSummary.NumberOfParameters = parametersList.Count;
            m_ProgressBarDelta = (double)100 / parametersList.Count;

            if (StartParametersHandlingEvent != null)
                StartParametersHandlingEvent(this, new SimpleEvent_EventArgs("Download"));

            EnableControls(false);

            // Only the first line is sent here; each reply in MsgReceivEvent sends the next.
            SendNextParameter();
        }

        /// <summary>
        /// Sends the line at the current index; past the end of the list it starts the save.
        /// </summary>
        private void SendNextParameter()
        {
            // After a cancel or the end of a run, a reply that still arrives sends nothing
            // further.
            if (m_IsCancelPressed || m_IsEndDownloading)
                return;

            // Once the index passes the last line, the save chain starts. For example, with 5
            // lines, the success at index 4 moves the index to 5 and ASave is sent.
            if (m_CurrentParameterIndex >= m_ParametersToHandleList.Count)
            {
                m_Step = DownloadStep.Save;
                parametersHandlingStatus.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                {
                    parametersHandlingStatus.Status = "ASave...";
                });
                m_ParametersHandlingServices.Save(m_CommHandler);
                return;
            }

            // Both reply handlers are passed along, so the reply or the error returns to this
            // page.
            m_ParametersHandlingServices.SendNextParameter(parametersHandlingStatus, m_ParametersToHandleList[m_CurrentParameterIndex],
                m_CommHandler, MsgReceivEvent, HandleErrorEvent);
        }

        private void MsgReceivEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            // Strips the prompt '>' and carriage returns from both ends. Any reply containing
            // "ERR", in any case, counts as an error.
            char[] charsToTrim = { '>', '\r' };
            string msg = e.MessageFromController.Trim(charsToTrim);
            bool isError = msg.ToUpper().Contains("ERR");

            switch (m_Step)
            {
                // Breaks out to the parameter-line handling below the switch; the save steps
                // return inside it.
                case DownloadStep.Parameters:
                    break;
                case DownloadStep.Save:
                    if (isError)
                    {
                        SaveFailed(msg);
                        return;
                    }
                    // Each save step moves on only after a reply without an error: Save, then
                    // SaveErrTab, then CalcFilter. An error at any step ends the run as not saved.
                    m_Step = DownloadStep.SaveErrTab;
                    m_ParametersHandlingServices.SaveErrTab(m_CommHandler);
                    return;
                case DownloadStep.SaveErrTab:
                    if (isError)
                    {
                        SaveFailed(msg);
                        return;
                    }
                    m_Step = DownloadStep.CalcFilter;
                    m_ParametersHandlingServices.CalcFilter(m_CommHandler);
                    return;
                case DownloadStep.CalcFilter:
                    if (isError)
                    {
                        SaveFailed(msg);
                        return;
                    }
                    EndDownload(ParametersHandling_Strings.Default.ParametersSavedToControllerFlash);
                    return;
            }

            // A failing line is not counted or advanced here. Moving on is left to HandleError and
            // the status panel's Skip events.
            if (isError)
            {
                HandleError(msg);
                return;
            }

            // Progress grows only on successes, so skipped lines leave the bar short of 100 at the
            // end.
            m_ProgressBarValue += m_ProgressBarDelta;
            parametersHandlingStatus.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                parametersHandlingStatus.SetProgressBarValue(m_ProgressBarValue);
            });

            m_ParametersHandleSummary.NumberOfSuccess++;
            // The index moves only after a success, and the next send happens from inside this
            // reply handler.
            m_CurrentParameterIndex++;
            SendNextParameter();
        }

        private void SaveFailed(string message)
        {
            ShowMessage(ParametersHandling_Strings.Default.SaveOperationFailed + "\r\n" + message);
            EndDownload(ParametersHandling_Strings.Default.ParametersNotSavedToControllerFlash);
        }

        private void HandleErrorEvent(object sender, SimpleEvent_EventArgs e)
        {
            char[] charsToTrim = { '>', '\r' };
            HandleError(e.Message.Trim(charsToTrim));
        }

        private void HandleError(string message)
        {
            string nextMessage = "";
            // The line after the failing one, or empty when it is the last. With 5 lines and index
            // 4, 5 ≤ 4 fails and nextMessage stays "".
            if (m_CurrentParameterIndex + 1 <= m_ParametersToHandleList.Count - 1)
            {
                nextMessage = m_ParametersToHandleList[m_CurrentParameterIndex + 1];
            }

            // Passes both reply handlers and, by ref, the summary, the skip-similar state and the
            // index, which it may change.
            m_ParametersHandlingServices.HandleError(message, nextMessage, parametersHandlingStatus, m_CommHandler, MsgReceivEvent, HandleErrorEvent, ref m_ParametersHandleSummary, ref m_ContinueOnSimilarErrors, ref m_ContinueOnErrorType, ref m_ContinueOnErrorNumber, ref m_CurrentParameterIndex);
        }

        /// <summary>
        /// Runs once per run: shows the summary with the save result, raises the end event and
        /// unlocks the controls.
        /// </summary>
        private void EndDownload(string saveDescription)
        {
            // Cancel, Close and the last save reply can all reach this method; the flag lets only
            // the first one through.
            if (m_IsEndDownloading)
                return;

            m_IsEndDownloading = true;
            m_IsExecuting = false;
            // Gets the cancel flag, so the summary can show a cancelled run; it also sets
            // m_IsCanExitPage by ref.
            m_ParametersHandlingServices.EndHandling(parametersHandlingStatus, m_ParametersHandleSummary, m_IsCancelPressed,
                "downloaded", saveDescription, ref m_IsCanExitPage);

            if (EndParametersHandlingEvent != null)
                EndParametersHandlingEvent(this, new SimpleEvent_EventArgs("Download"));

            EnableControls(true);
        }

        /// <summary>
        /// Comes from the status panel and ends at once, without the confirmation that
        /// BTN_Cancel_Click asks for.
        /// </summary>
        private void Cancel(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCancelPressed = true;
            EndDownload(ParametersHandling_Strings.Default.ParametersNotSavedToControllerFlash);
        }

        private void SkipAndContinued(object sender, SimpleEvent_EventArgs e)
        {
            // Skips the failing line and sends the next one; a skipped line is not counted as a
            // success.
            m_CurrentParameterIndex++;
            SendNextParameter();
        }

        private void ContinuedAndSkipSimillar(object sender, SimpleEvent_EventArgs e)
        {
            // Also sets the skip-similar flag, which HandleError receives by ref for later errors.
            m_ContinueOnSimilarErrors = true;
            m_CurrentParameterIndex++;
            SendNextParameter();
        }

        private void BTN_Cancel_Click(object sender, RoutedEventArgs e)
        {
            bool isOk = ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(51),
                ParametersHandling_Strings.Default.AreYouSureYouWishToCancel,
                EDialogTheme.INFO, "Yes", "No", false);
            if (!isOk)
                return;
            m_IsCancelPressed = true;
            EndDownload(ParametersHandling_Strings.Default.ParametersNotSavedToControllerFlash);
        }

        private void EnableControls(bool isEnabled)
        {
            // Runs through the page's dispatcher so it can be called from the reply handlers.
            // Cancel is enabled exactly when the other controls are disabled.
            Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                BTN_HandleParameters.IsEnabled = isEnabled;
                BTN_BrowseDownload.IsEnabled = isEnabled;
                TBOX_ParametersLoadFile.IsEnabled = isEnabled;
                BTN_Cancel.IsEnabled = !isEnabled;
            });
        }
    }
}
