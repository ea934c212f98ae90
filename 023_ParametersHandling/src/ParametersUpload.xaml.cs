/*
 * Reads every writable, flash-saved parameter from the connected controller and writes the values
 * into a parameters file. An upload click validates the target file, resets the shared run state
 * through ParametersHandlingServices.StartHandling, and builds the full list of parameter names
 * for all axes. It then sends only the first name. Each controller reply comes back through
 * MsgReceivEvent, which stores the value, advances m_CurrentParameterIndex and sends the next
 * name, so the upload is a chain of callbacks rather than a loop. Errors stop the chain until the
 * status control's Skip, Skip-similar or Cancel event resumes or ends it, and EndUpload closes the
 * run exactly once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using GeneralServices;
using GeneralServicesForTools;
using IxveDor;
using Communication;
using System.Xml;
using System.IO;
using SelneNia;
using ParametersHandling.Properties;

using System.Windows.Forms;
using System.Windows.Threading;


namespace ParametersHandling
{
    /// <summary>
    /// Interaction logic for ParametersUpload.xaml
    /// </summary>
    public partial class ParametersUpload : System.Windows.Controls.UserControl,
                                            CynevexPageBaseInterface,
        CynevexPageCommunicationInterface
    {
        /// <summary>
        /// Raised with "Upload" only after the parameter list has been built, just before the first
        /// parameter is sent.
        /// </summary>
        public event SimpleEvent StartParametersHandlingEvent;
        /// <summary>
        /// Raised from EndUpload, so it fires once per run whether the run finished, was cancelled
        /// or was closed.
        /// </summary>
        public event SimpleEvent EndParametersHandlingEvent;

        /// <summary>
        /// Position in m_ParametersToHandleList of the parameter whose reply is awaited. It is
        /// passed by reference to StartHandling and to the shared error handler. It advances on a
        /// good reply or a skip, and never on an error reply.
        /// </summary>
        private int m_CurrentParameterIndex;
        /// <summary>
        /// Progress percentage added per successful reply: 100 divided by the list length, so 400
        /// parameters give 0.25 each.
        /// </summary>
        private double m_ProgressBarDelta;
        private double m_ProgressBarValue;
        /// <summary>
        /// Counts for the run's result; replaced with a new instance each time an upload starts and
        /// handed to EndHandling at the end.
        /// </summary>
        private ParametersHandleSummary m_ParametersHandleSummary;

        /// <summary>
        /// Set by the skip-similar button. It is shared by reference, together with the next two
        /// fields, with ParametersHandlingServices.HandleError, which receives all three on every
        /// error.
        /// </summary>
        private bool m_ContinueOnSimilarErrors;
        private ParametersHandlingServices.ErrorType m_ContinueOnErrorType;
        private int m_ContinueOnErrorNumber;

        /// <summary>
        /// Passed by reference to StartHandling, then given to every send and error call for the
        /// rest of the run.
        /// </summary>
        private CommHandler m_CommHandler;
        private bool m_IsCancelPressed;
        /// <summary>
        /// Guards EndUpload against running twice, because the end of the list, both cancel paths
        /// and Close can all reach it in the same run.
        /// </summary>
        private bool m_IsEndUploading;
        /// <summary>
        /// Reported by IsCanExitPage and, negated, by IsDataChanged; StartHandling and EndHandling
        /// receive it by reference, and Disconnect forces it back to true.
        /// </summary>
        private bool m_IsCanExitPage;
        private ParametersFileWriter m_ParametersFileWriter;
        private List<string> m_ParametersToHandleList;

        private ParametersHandlingServices m_ParametersHandlingServices;

        /// <summary>
        /// True from an upload click until EndUpload; Close checks it to end a run that is still
        /// going.
        /// </summary>
        private bool m_IsExecuting;

        public ParametersUpload()
        {
            InitializeComponent();

            m_IsCanExitPage = true;
            m_IsExecuting = false;
            m_IsEndUploading = false;

            m_ParametersHandlingServices = new ParametersHandlingServices();

            // Hides the error buttons and the status panel, and routes the panel's cancel, skip
            // and skip-similar events to this page. Those handlers are what resume or stop the
            // send chain after an error.
            parametersHandlingStatus.Dispatcher.Invoke(DispatcherPriority.Normal, 
                              (Action)delegate() 
                              { 
                                parametersHandlingStatus.ErrorButtonsVisibility(Visibility.Hidden);
                                parametersHandlingStatus.Visibility = Visibility.Hidden;
                                parametersHandlingStatus.HandlingCahceledEvent += new SimpleEvent(Cancel);
                                parametersHandlingStatus.HandlingSkipAndContinuedEvent += new SimpleEvent(SkipAndContinued);
                                parametersHandlingStatus.HandlingContinuedAndSkipSimillarEvent += new SimpleEvent(ContinuedAndSkipSimillar);
                            });

            // Restores the last saved target path; a missing settings tag just leaves the box
            // empty.
            try
            {
                TBOX_ParametersSaveFile.Text = SettingsHandler.Instance.GetSettingsData("UploadParameters_FilePath");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
            }

        }

        #region CynevexPageBaseInterface Members

        /// <summary>
        /// Returns early when there is no current connection or the axis combo already holds axes,
        /// so repeated calls do not reconnect it. The combo is hidden, but its axis list decides
        /// how many axes are uploaded.
        /// </summary>
        public void Connect()
        {
            int index;
            CommHandler handler;

            try
            {
                index = ConnHandlerList.Instance.CurrentConnectionIndex;
                handler = ConnHandlerList.Instance.GetConnection(index);
                if (handler == null)
                    return;

                if (CBOX_SelectAxis.GetAxisList().Count > 0)
                    return;

                CBOX_SelectAxis.Dispatcher.Invoke(DispatcherPriority.Normal,
                                          (Action)delegate()
                                          {
                                              CBOX_SelectAxis.Connect();
                                          });

                TBOX_ControllerType.Dispatcher.Invoke(DispatcherPriority.Normal,
                                          (Action)delegate()
                                          {
                                              // Fills the controller type label that
                                              // ReadParametersFile later writes into the file
                                              // header.
                                              TBOX_ControllerType.Content = ProductsContainer.Instance.ProductIdToName[ControllerIdentityContainer.Instance.ProductType];

                                          });

                // The firmware version is kept as an integer in thousandths; for example, 1234 is
                // shown as 1.234.
                double version = ControllerIdentityContainer.Instance.FirmwareVersion / 1000.0;
                TBOX_FirmwareVersion.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() 
                { 
                    TBOX_FirmwareVersion.Content = version.ToString();
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Disconnects the axis combo, clears both labels that feed the file header, and lets the
        /// page be left again.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            CBOX_SelectAxis.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                CBOX_SelectAxis.Disconnect(isCommunicationError);
            });

            TBOX_ControllerType.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                TBOX_ControllerType.Content = "";
            });

            TBOX_FirmwareVersion.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                TBOX_FirmwareVersion.Content = "";
            });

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

        /// <summary>
        /// Saves the target path only when it is non-empty, then ends any run still executing so
        /// the file writer is closed.
        /// </summary>
        public void Close()
        {
             TBOX_ParametersSaveFile.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
             {
                 if (TBOX_ParametersSaveFile.Text != "")
                 {
                     SettingsHandler.Instance.SetSettingsData("UploadParameters_FilePath", TBOX_ParametersSaveFile.Text);
                 }

             });

            if (m_IsExecuting)
            {
                Log4NetWrapper.Instance.LogDebug("ParametersUpload", "Close", "Calling EndUpload");
                EndUpload();
            }
        }

        #endregion

        #region CynevexPageCommunicationInterface

        public bool IsAllowedConnected() { return true; }

        

        public bool DoShowCommunicationCombo() { return true; }

        public bool DoShowGeneralButtons() { return true; }

        public bool DoShowAxisCombo() { return false; }

        public void AxisChanged(String axis) { }

        public void ViewChanged(String newView) { }

        public bool CynevexWindoDoHandleCommunicationError() { return true; }


        #endregion

        /// <summary>
        /// The overwrite prompt is turned off here because IsFileValid asks about overwriting when
        /// the upload starts. The chosen directory is stored under its own settings key.
        /// </summary>
        private void BTN_Browse_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Parameters file|*.par";
            try
            {
                saveFileDialog.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory + "DefaultParameter";
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
            }
            saveFileDialog.OverwritePrompt = false;
            DialogResult result = saveFileDialog.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
                return;

            string path = Path.GetDirectoryName(saveFileDialog.FileName);
            SettingsHandler.Instance.SetSettingsData("ParametersUpload_Browse_StartDirectory", path);
         
            TBOX_ParametersSaveFile.Text = saveFileDialog.FileName;

        }

        /// <summary>
        /// The order of steps matters. StartHandling resets the shared counters and flags by
        /// reference, a new summary replaces the old one, the list is built, and the start event is
        /// raised. The buttons are then locked, and a single send starts the callback chain.
        /// </summary>
        private void BTN_HandleParameters_Click(object sender, RoutedEventArgs e)
        {
            bool isOk = IsFileValid(TBOX_ParametersSaveFile.Text);
            Log4NetWrapper.Instance.ParUpload = true;
            // Remembered so that EndUpload can delete this file when the upload error flag is set.
            Log4NetWrapper.Instance.path = TBOX_ParametersSaveFile.Text;
            if (!isOk)
                return;

            m_IsExecuting = true;
            m_IsEndUploading = false;
            m_ProgressBarUpdatingCounter = 0;
            m_ParametersHandlingServices.StartHandling(parametersHandlingStatus, ref m_ParametersHandleSummary, ref m_CommHandler, ref m_IsCanExitPage, ref m_IsCancelPressed, ref m_ContinueOnSimilarErrors, ref m_CurrentParameterIndex, ref m_ProgressBarValue);
            if (m_CommHandler == null)
            {
                m_IsExecuting = false;
                return;
            }
            m_ParametersHandleSummary = new ParametersHandleSummary();
            try
            {
                  ReadParametersFile();
            }
            catch (XmlException)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(42),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(162),
                     EDialogTheme.INFO, "", "", false);

                return;
            }
            catch (IOException)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(42),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(163),
                     EDialogTheme.INFO, "", "", false);

                return;
            }

            if (StartParametersHandlingEvent != null)
                StartParametersHandlingEvent(this, new SimpleEvent_EventArgs("Upload"));

            // Disables Upload, Browse and the path box, and enables Cancel for the length of the
            // run.
            EnableControls(false);

            SendNextParameter();
        }

        /// <summary>
        /// Accepts a path only if it is non-empty and its directory exists. If the file already
        /// exists, it returns the user's Yes/No answer to overwriting it.
        /// </summary>
        private bool IsFileValid(String filePath)
        {
            if (filePath == "")
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(42),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(157),
                     EDialogTheme.INFO, "", "", false);
                return false;
            }

            string dir = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(dir))
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(42),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(152),
                     EDialogTheme.INFO, "", "", false);
                return false;
            }

            if (File.Exists(filePath))
            {
                bool isOk = ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(42),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(164),
                     EDialogTheme.INFO, "Yes",
                     "No", false);

                return isOk;
            }

            return true;
        }

        /// <summary>
        /// Builds the same list as ReadParametersFile, except that the GENDATA and MapTable
        /// mnemonics are left out.
        /// </summary>
        private void ReadSimpParametersFile()
        {
            m_ParametersFileWriter = new ParametersFileWriter(TBOX_ParametersSaveFile.Text, TBOX_ControllerType.Content.ToString(), TBOX_FirmwareVersion.Content.ToString());
            List<ControllerMessagesData> messagesList = ControllerMessagesDataContainer.Instance.ControllerMessagesList;
            m_ParametersToHandleList = new List<string>();
            int axisCount = 0;
            CBOX_SelectAxis.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                axisCount = CBOX_SelectAxis.GetAxisList().Count;
            });

            // Axes are named by letter from A, so axisIndex 0 is A and 1 is B.
            for (byte axisIndex = 0; axisIndex < axisCount; axisIndex++)
            {
                foreach (ControllerMessagesData data in messagesList)
                {
                    if (data.IsParameter == ControllerMessagesData.BoolData.True && data.IsSaveToFlash == ControllerMessagesData.BoolData.True &&
                        data.ReadOnly != ControllerMessagesData.BoolData.True && data.Mnemonic != "GENDATA" && data.Mnemonic != "MapTable")
                    {
                        // Entries whose axis relation is ambiguous are listed only once, under
                        // axis A.
                        if (axisIndex > 0 && data.IsAxisRelated == ControllerMessagesData.BoolData.NA)
                            continue;

                        byte axisChar = (byte)(Convert.ToByte('A') + axisIndex);
                        char axis = Convert.ToChar(axisChar);
                        if (data.IsArray == ControllerMessagesData.BoolData.True)
                        {
                            // Array parameters are expanded with 1-based indices, so MaxArrayIndex
                            // 3 gives [1], [2] and [3].
                            for (int index = 0; index < data.MaxArrayIndex; index++)
                                m_ParametersToHandleList.Add(axis + data.Mnemonic + "[" + (index + 1).ToString() + "]");
                        }
                        else
                            m_ParametersToHandleList.Add(axis + data.Mnemonic);
                    }
                }

            }

            // With nothing to read, the error goes to the shared handler and the progress step is
            // left unset.
            if (m_ParametersToHandleList.Count == 0)
            {
                HandleError(ParametersHandling_Strings.Default.NoParametersToHandle);
                return;
            }

            m_ParametersHandleSummary.NumberOfParameters = m_ParametersToHandleList.Count;
            m_ProgressBarDelta = (double)100 / (m_ParametersToHandleList.Count);
            
        }
        int Num = 0;
        /// <summary>
        /// Creates the file writer from the path box and the type and firmware labels that Connect
        /// fills. It then lists each writable, flash-saved parameter once per axis.
        /// </summary>
        private void ReadParametersFile()
        {
            m_ParametersFileWriter = new ParametersFileWriter(TBOX_ParametersSaveFile.Text, TBOX_ControllerType.Content.ToString(), TBOX_FirmwareVersion.Content.ToString());
            List<ControllerMessagesData> messagesList = ControllerMessagesDataContainer.Instance.ControllerMessagesList;
            m_ParametersToHandleList = new List<string>();
            int axisCount = 0;
            // The axis count is read on the combo's dispatcher thread and copied out through the
            // captured local.
            CBOX_SelectAxis.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                axisCount = CBOX_SelectAxis.GetAxisList().Count;
            });

            for (byte axisIndex = 0; axisIndex < axisCount; axisIndex++)
            {
                foreach (ControllerMessagesData data in messagesList)
                {
                    // Keeps an entry only when it is a parameter, is saved to flash and is not
                    // read-only.
                    if (data.IsParameter == ControllerMessagesData.BoolData.True && data.IsSaveToFlash == ControllerMessagesData.BoolData.True &&
                        data.ReadOnly != ControllerMessagesData.BoolData.True)
                    {
                        Num++;
                        if (axisIndex > 0 && data.IsAxisRelated == ControllerMessagesData.BoolData.NA)
                            continue;

                        // Prefixes the mnemonic with the axis letter. For a mnemonic KP with
                        // MaxArrayIndex 2 on the second axis, this adds BKP[1] and BKP[2].
                        byte axisChar = (byte)(Convert.ToByte('A') + axisIndex);
                        char axis = Convert.ToChar(axisChar);
                        if (data.IsArray == ControllerMessagesData.BoolData.True)
                        {
                            for (int index = 0; index < data.MaxArrayIndex; index++)
                                m_ParametersToHandleList.Add(axis + data.Mnemonic + "[" + (index + 1).ToString() + "]");
                        }
                        else
                            m_ParametersToHandleList.Add(axis + data.Mnemonic);
                    }
                }

            }

            if (m_ParametersToHandleList.Count == 0)
            {
                HandleError(ParametersHandling_Strings.Default.NoParametersToHandle);
                return;
            }

            // The summary total and the progress step are both taken from the final list length.
            m_ParametersHandleSummary.NumberOfParameters = m_ParametersToHandleList.Count;
            m_ProgressBarDelta = (double)100 / (m_ParametersToHandleList.Count);
        }

        /// <summary>
        /// Runs at most once per run. It hands the summary and the cancel flag to EndHandling,
        /// raises the end event and unlocks the controls. It then closes the file writer and
        /// deletes the output file when the upload error flag is set.
        /// </summary>
        private void EndUpload()
        {
            if (m_IsEndUploading)
                return;

            m_IsEndUploading = true;
            Log4NetWrapper.Instance.LogDebug("ParametersUpload", "EndUpload", "Starting");
            m_IsExecuting = false;
            m_ParametersHandlingServices.EndHandling(parametersHandlingStatus, m_ParametersHandleSummary, m_IsCancelPressed,
                "uploaded", "", ref m_IsCanExitPage);

            if (EndParametersHandlingEvent != null)
                EndParametersHandlingEvent(this, new SimpleEvent_EventArgs("Upload"));

            EnableControls(true);

            // The writer is null only when no list was ever built on this page.
            if (m_ParametersFileWriter != null)
            {
                m_ParametersFileWriter.Close();
                try
                {
                    if(Log4NetWrapper.Instance.UploadErr == true)
                        File.Delete(Log4NetWrapper.Instance.path);
                }

                catch(Exception ex)
                {
                    string message = ex.Message;
                }
            }
                
        }

        /// <summary>
        /// Each call sends exactly one parameter name and registers the reply and error callbacks.
        /// The next send happens only from those callbacks or from a skip. Once the index passes
        /// the end of the list, the run is finished.
        /// </summary>
        private void SendNextParameter()
        {
            if (m_IsCancelPressed || m_IsEndUploading)
                return;

            if (m_CurrentParameterIndex >= m_ParametersToHandleList.Count)
            {
                Log4NetWrapper.Instance.LogDebug("ParametersUpload", "SendNextParameter", "Calling EndUpload");
                EndUpload();
                return;
            }

            m_ParametersHandlingServices.SendNextParameter(parametersHandlingStatus, m_ParametersToHandleList[m_CurrentParameterIndex],
                m_CommHandler, MsgReceivEvent, HandleErrorEvent);
        }

        private int m_ProgressBarUpdatingCounter;

        /// <summary>
        /// Strips the controller's prompt and carriage-return characters from the reply. Any reply
        /// containing ERR, in any case, is treated as an error and does not advance the index.
        /// </summary>
        private void MsgReceivEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            char[] charsToTrim = { '>', '\r' };
            string msg = e.MessageFromController.Trim(charsToTrim);


            if (msg.ToUpper().Contains("ERR"))
            {
                HandleError(msg);
                return;
            }

            m_ProgressBarValue += m_ProgressBarDelta;
            m_ProgressBarUpdatingCounter++;
            // The UI is refreshed only every tenth reply to limit dispatcher calls; with a step of
            // 0.25, each refresh moves the bar by 2.5.
            if (m_ProgressBarUpdatingCounter == 10)
            {
                parametersHandlingStatus.Dispatcher.Invoke(DispatcherPriority.Normal,
                                      (Action)delegate()
                                      {
                                          parametersHandlingStatus.SetProgressBarValue(m_ProgressBarValue);
                                      });
                m_ProgressBarUpdatingCounter = 0;
            }

            // The reply must be plain integer text; anything else goes to the error path.
            int paramValue;
            if (!int.TryParse(msg, out paramValue))
            {
                HandleError(msg);
                return;
            }
            // The value is stored under the current name before the index moves on, and then the
            // next parameter is requested.
            m_ParametersFileWriter.AddParameter(m_ParametersToHandleList[m_CurrentParameterIndex], paramValue);
            m_ParametersHandleSummary.NumberOfSuccess++;

            m_CurrentParameterIndex++;
            SendNextParameter();
        }

        /// <summary>
        /// Trims the same prompt characters as MsgReceivEvent before sending the message to the
        /// common error path.
        /// </summary>
        private void HandleErrorEvent(object sender, SimpleEvent_EventArgs e)
        {
            char[] charsToTrim = { '>', '\r' };
            string msg = e.Message.Trim(charsToTrim);

            HandleError(msg);

        }

        /// <summary>
        /// Looks up the name after the current index, or an empty string when the current index is
        /// the last one or beyond. With five names, index 3 gives the fifth name and index 4 gives
        /// an empty name. The index is passed by reference so the shared handler can move it.
        /// </summary>
        private void HandleError(string message)
        {
            string paramName = "";
            if (m_CurrentParameterIndex + 1 <= m_ParametersToHandleList.Count - 1)
            {
                paramName = m_ParametersToHandleList[m_CurrentParameterIndex + 1];
            }

            m_ParametersHandlingServices.HandleError(message, paramName, parametersHandlingStatus, m_CommHandler, MsgReceivEvent, HandleErrorEvent, ref m_ParametersHandleSummary, ref m_ContinueOnSimilarErrors, ref m_ContinueOnErrorType, ref m_ContinueOnErrorNumber, ref m_CurrentParameterIndex);
        }

        /// <summary>
        /// Raised by the status panel's cancel button; setting the flag first stops any further
        /// sends.
        /// </summary>
        private void Cancel(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCancelPressed = true;
            Log4NetWrapper.Instance.LogDebug("ParametersUpload", "Cancel", "Calling EndUpload");
            EndUpload();
        }

        /// <summary>
        /// Skips the parameter that failed and restarts the send chain from the next one.
        /// </summary>
        private void SkipAndContinued(object sender, SimpleEvent_EventArgs e)
        {
            m_CurrentParameterIndex++;
            SendNextParameter();
        }

        /// <summary>
        /// Same as a skip, but first sets the flag that the shared error handler receives on later
        /// errors.
        /// </summary>
        private void ContinuedAndSkipSimillar(object sender, SimpleEvent_EventArgs e)
        {
            m_ContinueOnSimilarErrors = true;

            m_CurrentParameterIndex++;
            SendNextParameter();
        }



        /// <summary>
        /// Asks for confirmation first; answering No leaves the run going.
        /// </summary>
        private void BTN_Cancel_Click(object sender, RoutedEventArgs e)
        {
            bool isOk = ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(51),
                MessBoxShowData.Instance.GetDataDescriptionByCode(159),
                 EDialogTheme.INFO, "Yes",
                 "No", false);
            if (!isOk)
                return;
            m_IsCancelPressed = true;

            Log4NetWrapper.Instance.LogDebug("ParametersUpload", "BTN_Cancel_Click", "Calling EndUpload");
            EndUpload();
        }

        /// <summary>
        /// Cancel is always set opposite to the other three controls, so only one of the two modes
        /// can be acted on.
        /// </summary>
        private void EnableControls(bool isEnabled)
        {
            BTN_HandleParameters.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                BTN_HandleParameters.IsEnabled = isEnabled;
            });

            BTN_BrowseUpload.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                BTN_BrowseUpload.IsEnabled = isEnabled;
            });

            TBOX_ParametersSaveFile.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                TBOX_ParametersSaveFile.IsEnabled = isEnabled;
            });

            BTN_Cancel.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                BTN_Cancel.IsEnabled = !isEnabled;
            });
        }

        public class ParametersUpload_FileEmpty_Exception : Exception
        {
            public ParametersUpload_FileEmpty_Exception() { }
        }

        /// <summary>
        /// Follows the same sequence as the normal upload, but builds its list with
        /// ReadSimpParametersFile.
        /// </summary>
        private void BTN_HandleSimpParameters_Click(object sender, RoutedEventArgs e)
        {
            bool isOk = IsFileValid(TBOX_ParametersSaveFile.Text);
            Log4NetWrapper.Instance.ParUpload = true;
            Log4NetWrapper.Instance.path = TBOX_ParametersSaveFile.Text;
            if (!isOk)
                return;

            m_IsExecuting = true;
            m_IsEndUploading = false;
            m_ProgressBarUpdatingCounter = 0;
            m_ParametersHandlingServices.StartHandling(parametersHandlingStatus, ref m_ParametersHandleSummary, ref m_CommHandler, ref m_IsCanExitPage, ref m_IsCancelPressed, ref m_ContinueOnSimilarErrors, ref m_CurrentParameterIndex, ref m_ProgressBarValue);
            if (m_CommHandler == null)
            {
                m_IsExecuting = false;
                return;
            }
            m_ParametersHandleSummary = new ParametersHandleSummary();
            try
            {
                

                ReadSimpParametersFile();
            }
            catch (XmlException)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(42),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(162),
                     EDialogTheme.INFO, "", "", false);

                return;
            }
            catch (IOException)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(42),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(163),
                     EDialogTheme.INFO, "", "", false);

                return;
            }

            if (StartParametersHandlingEvent != null)
                StartParametersHandlingEvent(this, new SimpleEvent_EventArgs("Upload"));

            EnableControls(false);

            SendNextParameter();
        }
    }
}
