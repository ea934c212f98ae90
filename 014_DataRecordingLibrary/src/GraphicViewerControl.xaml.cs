/*
 * Hosts a two-tab recording page with a collection page and a chart viewer, and drives one
 * controller recording as a chain of events. A start button sets the mode flags and downloads the
 * recording parameters. When the download ends, a start command is sent, and its reply starts a
 * watcher that waits for the recording to end; the data is then either uploaded or the process is
 * ended. An upload writes a graph file using template or default charts, loads it into the viewer
 * and, in auto recording, schedules the next cycle. The flags m_IsCanExitPage and m_IsErrorOcured
 * are shared by the handlers: while either is true, gated handlers return without acting, and
 * EndProcess sets both. Work that arrives on timer or communication threads reaches the UI
 * elements through their dispatchers.
 */
using GeneralServices;
using GeneralServicesForTools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Charter;
using SelneNia;
using Communication;
using System.IO;
using IxveDor;

namespace DataRecordingLibrary
{
    /// <summary>
    /// Interaction logic for GraphicViewerControl.xaml
    /// </summary>
    public partial class GraphicViewerControl : UserControl, CynevexPageCommunicationInterface
    {
        #region Definitions

        /// <summary>
        /// Collects the time taken by each stage into one text line, which is logged after a
        /// recording's file has been written and loaded. A new instance is made at each start of
        /// recording or uploading, so earlier entries are dropped.
        /// </summary>
        public class RecordingSummary
        {
            #region Properties

            public string Description { get; set; }

            #endregion

            #region Constructors

            public RecordingSummary()
            {
                Description = "";
            }

            #endregion

            #region Methods

            /// <summary>
            /// Appends one entry with a trailing separator, so Add("Recording time", "1500.000ms")
            /// on an empty summary gives "Recording time=1500.000ms; ". Nothing is deduplicated, so
            /// a repeated description appears twice.
            /// </summary>
            public void Add(string description, string timeDiff)
            {
                this.Description += description + "=" + timeDiff + "; ";
            }

            #endregion
        }

        #endregion

        #region Fields

        /// <summary>
        /// Chart viewer page shown in the second tab. It loads each written recording file by path,
        /// and EndProcess or the end of a non-auto cycle re-enables its handling.
        /// </summary>
        private ChartHandler m_ChartHandler;
        /// <summary>
        /// Collection page shown in the first tab. It holds the recording settings, downloads the
        /// parameters to the controller and reports the recording length and gap. Its ErrorEvent
        /// and DataDownloadEndedEvent feed this control.
        /// </summary>
        private DataRecording m_DataRecording;
        /// <summary>
        /// Watcher created by StartCheckingRecording once the start command is acknowledged. It is
        /// null whenever no recording end is being awaited, and each teardown path stops it and
        /// clears it.
        /// </summary>
        private WaitForRecordingToEnd m_WaitForRecordingToEnd;
        /// <summary>
        /// Uploader created by StartUploading. It is cleared after a normal upload end, or by Stop
        /// when no watcher exists.
        /// </summary>
        private DataUploading m_DataUploading;

        /// <summary>
        /// Id written back by the communicator registration in the constructor and passed with
        /// every command this control sends.
        /// </summary>
        private ulong m_CommunicatorId;

        /// <summary>
        /// Set by EndProcess and cleared by each start. Together with m_IsCanExitPage it gates the
        /// event handlers, so once a process ends, late events from the controller or the helpers
        /// are ignored until the next start.
        /// </summary>
        private bool m_IsErrorOcured;
        /// <summary>
        /// False only while a download, recording or upload started from this control is in
        /// progress. When true, it also makes the gated handlers return at once.
        /// </summary>
        private bool m_IsCanExitPage;
        private bool m_IsUploadData; // start a recording or upload the data
        /// <summary>
        /// Set only by the upload button. It forces a non-auto file path and keeps PostHandling
        /// from scheduling another auto recording.
        /// </summary>
        private bool m_IsUploadDataOnly;

        /// <summary>
        /// Timing log for the current cycle. StartRecording and StartUploading create it, and
        /// several handlers write to it before their gate check.
        /// </summary>
        private RecordingSummary m_TimeSummary;
        /// <summary>
        /// Start of the stage being timed. It is reset before the start command, before the
        /// transfer and at the start of PostHandling, so each summary entry measures one stage.
        /// </summary>
        private DateTime m_StartTime;
        /// <summary>
        /// Start of the whole cycle, used for the total time entry at the end of PostHandling.
        /// </summary>
        private DateTime m_StartTotalTime;

        /// <summary>
        /// Drives a falling progress bar during an upload. It is created in StartUploading and
        /// stopped and cleared in UploadingEndedEventHandler. Its callback runs on a thread-pool
        /// thread, so it updates the bar through the control's dispatcher.
        /// </summary>
        private System.Timers.Timer  m_UploadingProgressBarTimer;
        /// <summary>
        /// Current bar value. It starts at 100 and falls by m_UploadingProgressBarSteps on each
        /// tick.
        /// </summary>
        private double m_UploadingProgressBarValue;
        /// <summary>
        /// Amount subtracted on each tick, derived from the recording length in StartUploading.
        /// </summary>
        private double m_UploadingProgressBarSteps;

        private string m_GraphParent;

        /// <summary>
        /// Set when the user agrees to leave during a process; EndProcess then calls Close after
        /// its teardown.
        /// </summary>
        private bool m_IsExiting;

        /// <summary>
        /// Charts given to the public StartAutoRecording; when non-empty they replace the template
        /// charts in the written file. Manual starts, Stop and the end of a non-auto cycle clear
        /// it. The parameterless auto restart keeps it, so the same charts are used in every auto
        /// cycle.
        /// </summary>
        private List<ChartData> m_ExternalChartDataList;
        /// <summary>
        /// Chart order that goes with m_ExternalChartDataList and is used only when that list is
        /// used.
        /// </summary>
        private ChartListPropertiesHandler.ChartsOrder m_ExternalChartsOrder;

        /// <summary>
        /// True from the moment the start command is sent until the recording ends or the process
        /// is ended. StopAutoRecording uses it to choose between sending a stop command and calling
        /// EndProcess directly.
        /// </summary>
        private bool m_IsRecording;

        /// <summary>
        /// Path of the first file written in an auto recording series. Later auto cycles get this
        /// same path back from GetRecordingFilePath until Stop or a non-auto write clears it.
        /// </summary>
        private string m_AutoRecordingFile;
        /// <summary>
        /// Waits between auto recordings when a non-zero wait time is configured. Its Elapsed
        /// handler runs on a thread-pool thread and starts the next cycle.
        /// </summary>
        private System.Timers.Timer m_AutoRecordingTimer;

        #endregion

        #region Events

        /// <summary>
        /// Raised when the controller acknowledges the start command, just before the wait for the
        /// recording to end begins.
        /// </summary>
        public event SimpleEvent RecStartGivenEvent;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the tab labels for the current language, wires the collection page, recording
        /// control and communicator events to this control's handlers, and prepares the auto
        /// recording timer. A failure is shown in a message box, and any wiring after the failing
        /// step is left undone.
        /// </summary>
        public GraphicViewerControl()
        {
            // Initialize the XML region
            this.InitializeComponent();

            m_ExternalChartDataList = null;
            m_AutoRecordingFile = null;

            try
            {
                m_IsCanExitPage = true;

                this.IsConnected = false;
                m_IsExiting = false;
                m_IsRecording = false;

                // Language 0 gives English labels and 1 gives Chinese ones. TAB_Buttons_Clicked,
                // PostHandling and SetTabAcordingToSettings compare against these exact texts, so
                // a label change must be made in every one of them. Any other language value adds
                // no tabs.
                if (MainMenu.LanguageType == 0)
                {
                    TAB_Buttons.AddButton("Data Collection");
                    TAB_Buttons.AddButton("Data View");
                }

                if (MainMenu.LanguageType == 1)
                {
                    TAB_Buttons.AddButton("数据采集");
                    TAB_Buttons.AddButton("数据视图");
                }

                TAB_Buttons.ButtonClickedEvent += new SimpleEvent(TAB_Buttons_Clicked);


                m_ChartHandler = new ChartHandler();
                m_DataRecording = new DataRecording();

                // Errors from the collection page end the process through EndProcess.
                m_DataRecording.ErrorEvent += new SimpleEvent(ErrorEventHandler);

                // The end of the parameter download is what triggers sending the start command.
                m_DataRecording.DataDownloadEndedEvent += new SimpleEvent(DataDownloadEndedEventHandler);

                // Each button on the recording control maps to one handler below. The three start
                // buttons differ only in the mode flags they set before starting.
                DATAREC_RecordingControl.StartRecordingAndShowGraphPressedEvent += new SimpleEvent(StartRecordingAndShowGraphPressedEventHandler);
                DATAREC_RecordingControl.StartRecordingPressedEvent += new SimpleEvent(StartRecordingPressedEventHandler);
                DATAREC_RecordingControl.UploadRecordingPressedEvent += new SimpleEvent(UploadRecordingPressedEventHandler);
                DATAREC_RecordingControl.StopPressedEvent += new SimpleEvent(StopPressedEventEventHandler);
                DATAREC_RecordingControl.ForceTriggerPressedEvent += new SimpleEvent(ForceTriggerPressedEventHandler);
                DATAREC_RecordingControl.FreezAxesChangedEvent += new SimpleEvent(FreezAxesChangedEventHandler);


                // Registering routes every reply and timeout from the communicator to
                // DalvaTroCommunicatorEvent, and fills m_CommunicatorId for the later sends.
                DalvaTroCommunicator.Instance.Register(new IxveDor.DalvaTroCommunicatorEvent(DalvaTroCommunicatorEvent), ref m_CommunicatorId);

                // Interval is not set here; PostHandling sets it before each start.
                m_AutoRecordingTimer = new System.Timers.Timer();
                m_AutoRecordingTimer.Elapsed += AutoRecordingTime;

            }
            catch (Exception error)
            {
                MessageBox.Show(DataRecordingLibrary.Properties.DataRecordingLibrary_Strings.Default.ErrorGraphicViewerConstructor + " - " + error.Message);
            }
        }

        #endregion

        #region UserControl Handling

        /// <summary>
        /// Connect to the recording device
        /// </summary>
        public void Connect()
        {
            int currentConnection;
            CommHandler comm;

            // The collection page is connected on its own dispatcher on every call, even when no
            // connection is selected. Invoke returns only after the delegate has run.
            m_DataRecording.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {

                    m_DataRecording.Connect();

                }));

            currentConnection = ConnHandlerList.Instance.CurrentConnectionIndex;
            comm = ConnHandlerList.Instance.GetConnection(currentConnection);

            // With no current connection, the control stays marked as disconnected and the
            // recording control is not connected.
            if (comm == null)
            {
                return;
            }

            // The recording control is connected only once per connected period; repeated Connect
            // calls reach only the collection page.
            if (this.IsConnected == false)
            {
                DATAREC_RecordingControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate
                    {

                        DATAREC_RecordingControl.Connect();

                    }));

                this.IsConnected = true;
            }
        }

        /// <summary>
        /// Tears down in this order: the collection page is disconnected and closed, the recording
        /// control is disconnected and its status hidden, any watcher is stopped, and then the
        /// flags and the auto timer are reset. Setting m_IsCanExitPage to true makes the gated
        /// handlers ignore events still arriving; m_IsErrorOcured is left as it was.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            m_DataRecording.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {

                    m_DataRecording.Disconnect(isCommunicationError);
                    m_DataRecording.Close();

                }));

            DATAREC_RecordingControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {

                    DATAREC_RecordingControl.Disconnect(isCommunicationError);
                    DATAREC_RecordingControl.SetStatusVisibility(Visibility.Hidden);
                }));

            if (m_WaitForRecordingToEnd != null)
            {
                m_WaitForRecordingToEnd.Stop();
                m_WaitForRecordingToEnd = null;
            }

            m_IsRecording = false;

            // Clearing IsConnected also stops any further auto cycle, since StartAutoRecording
            // returns while disconnected.
            this.IsConnected = false;
            this.m_IsCanExitPage = true;

            m_AutoRecordingTimer.Stop();
        }

        /// <summary>
        /// Returns whether the page may be left. During a process the user is asked; agreeing marks
        /// the control as exiting and runs the Stop handler, leaving Close to EndProcess. Otherwise
        /// the collection page is asked whether it can exit, and if it cannot, the user is asked
        /// before the process is ended and the control is closed.
        /// </summary>
        public bool IsCanExitPage()
        {
            if (m_IsCanExitPage == false)
            {
                // currently recording or acquiring data
                bool result = ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.ERROR),
                                                         MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.DataRecording_ProcessInProgressButQuestion),
                                                         EDialogTheme.INFO, "Yes", "No", false);

                if (result == false)
                {
                    return false;
                }

                // Must be set before stopping, so that the EndProcess run by the stop reply also
                // closes the control.
                m_IsExiting = true;

                StopPressedEventEventHandler(this, new SimpleEvent_EventArgs());

                return true;
            }

            // Read on the page's dispatcher into a local. This works because Invoke returns only
            // after the delegate has run.
            bool dataRecordingIsCanExit = true;
            m_DataRecording.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {

                    dataRecordingIsCanExit = m_DataRecording.IsCanExit;

                }));


            if (dataRecordingIsCanExit == false)
            {
                // the data downloading and the recording has not started yet
                bool result = ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.ERROR),
                                                        MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.DataRecording_DownloadingInProgressQuestion),
                                                        EDialogTheme.INFO, "Yes", "No", false);

                if (result == false)
                {
                    return false;
                }

                // EndProcess re-enables the page and resets the recording control before Close
                // saves the tab setting.
                EndProcess();

                this.Close();

                m_IsCanExitPage = true;
            }

            // Both paths that reach this line either find the flag true or set it true.
            return m_IsCanExitPage;
        }

        /// <summary>
        /// If user is asked to decide what to do because something change that is haven't been saved
        /// </summary>
        /// <returns></returns>
        public bool IsDataChanged()
        {
            // True when a process is in progress or the collection page reports that it cannot
            // exit; either condition alone is enough.
            bool isDataChanged = !m_IsCanExitPage;
            m_DataRecording.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    isDataChanged |= !m_DataRecording.IsCanExit;
                }));

            return isDataChanged;
        }

        /// <summary>
        /// Stops the auto timer, closes both pages on their dispatchers and saves the selected tab
        /// text under a key built from GraphParent. For GraphParent "Tuning" the key is
        /// "Tuning_GraphicsTab", and a null GraphParent gives "_GraphicsTab".
        /// </summary>
        public void Close()
        {
            m_AutoRecordingTimer.Stop();

            m_DataRecording.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    m_DataRecording.Close();
                }));

            m_ChartHandler.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {

                    m_ChartHandler.Close();

                }));

            string tabSettingName = this.GraphParent + "_GraphicsTab";
            SettingsHandler.Instance.SetSettingsData(tabSettingName, this.TAB_Buttons.SelectedText);
            SettingsHandler.Instance.Save();
        }

        /// <summary>
        /// Answers to the hosting page: connecting is always allowed, the communication combo and
        /// general buttons are shown, and the axis combo is hidden.
        /// </summary>
        public bool IsAllowedConnected()
        {
            return true;
        }

        public bool DoShowCommunicationCombo()
        {
            return true;
        }

        public bool DoShowGeneralButtons()
        {
            return true;
        }

        public bool DoShowAxisCombo()
        {
            return false;
        }

        public void AxisChanged(string axis)
        {
            // Unrelated
        }

        public void ViewChanged(string newView)
        {
            // Unrelated
        }

        /// <summary>
        /// For communication error handling
        /// </summary>
        /// <returns></returns>
        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Get the path to the recording output file directory
        /// </summary>
        /// <returns></returns>
        private string GetRecordingFilesDirectory()
        {
            // Get the directory to save the files
            String outputDir = "";
            // A configured directory is returned as read, without being checked or created. Only a
            // setting read that throws leads to the default folder.
            try
            {
                outputDir = SettingsHandler.Instance.GetSettingsData("RecordingData_FileDirectory");
            }
            catch
            {
                // The default is a DalvaTro folder under the process's current directory, holding
                // RecordingOutput. Each level is created if absent, and a failure to create one
                // propagates to the caller.
                outputDir = System.IO.Directory.GetCurrentDirectory();
                outputDir += "\\DalvaTro";

                // The file directory doesn't exist - create it
                if (System.IO.Directory.Exists(outputDir) == false)
                {
                    System.IO.Directory.CreateDirectory(outputDir);
                }

                outputDir += "\\RecordingOutput";

                // The file directory doesn't exist - create it
                if (System.IO.Directory.Exists(outputDir) == false)
                {
                    System.IO.Directory.CreateDirectory(outputDir);
                }
            }

            return outputDir;
        }

        /// <summary>
        /// Get the path to the recording output file
        /// </summary>
        private string GetRecordingFilePath(DateTime currTime, string recordingFilesDirectory, bool isAutoRecording)
        {
            // The name holds month, day, year and 24-hour time to the second, so two recordings
            // written in the same second get the same name.
            String recordingFilePath = recordingFilesDirectory + "\\RecordingData_" + currTime.ToString("MM_dd_yyyy_HH_mm_ss") + ".agf";

            // Only auto recordings that are not upload-only share a path: the first one stores the
            // generated path, and every later one returns the stored path instead of a new name.
            if (m_IsUploadDataOnly == false && isAutoRecording != false)
            {
                if (m_AutoRecordingFile == null)
                {
                    m_AutoRecordingFile = recordingFilePath;
                }
                else
                {
                    recordingFilePath = m_AutoRecordingFile;
                }
            }
            else
            {
                // A manual or upload-only write ends any auto series, so the next auto recording
                // starts with a new file name.
                m_AutoRecordingFile = null;
            }

            return recordingFilePath;
        }

        /// <summary>
        /// Set the template file for the charts
        /// Write the recording data to file
        /// 
        /// To write the recording file the following is needed:
        ///     1) Calculations or not
        ///     2) Time Gap
        ///     3) Number of points - uploadedDataHeader.NumberOfRecords
        ///     4) Number of columns (without the time) - uploadedDataHeader.NumberOfColumns
        ///     5) Logged parameters - get from the data downloading - getter + function that return the parameters array
        ///     6) The data -  uploadedDataHeader.Data
        ///     7) Trigger Mode
        ///     8) Sample time
        ///     9) Pre time
        ///     10) Recording length
        ///     11) ControllerType          
        ///     12) ControllerFwVersion
        /// 
        /// </summary>
        public void WrtieGraphicFile(List<ChartDataSource> recordedDataSourceList, UploadedDataHeader uploadedDataHeader, out string recordingFilePath, out bool isAutoRecording)
        {
            // Assigned before any step that can throw.
            recordingFilePath = "";

            bool isTemplateFile;
            bool isTemplateVisible;
            List<ChartDataSource> chartDataSourceList;
            List<ChartData> chartDataList;
            ChartListPropertiesHandler.ChartsOrder chartsOrder;
            GraphAboutData graphAboutData;

            List<ChartData> newChartDataList;

            // Get the template file data
            try
            {
                // The steps run in a fixed order: template data from the collection page, recorded
                // parameters, charts from the template or the default, the optional external
                // override, directory, auto flag, path, header fields and the write. Each wrapped
                // step rethrows as GraphicViewerControl_Exception, with its own message, a line
                // break and the inner message.
                m_DataRecording.GetTemplatFileData(out isTemplateFile, out isTemplateVisible, out chartDataSourceList, out chartDataList, out chartsOrder, out graphAboutData);
            }
            catch (Exception error)
            {
                throw new GraphicViewerControl_Exception(DataRecordingLibrary.Properties.DataRecordingLibrary_Strings.Default.ExceptionOnGetTemplatFileData + "\r\n" + error.Message);
            }

            // Get the parameters list that was recorded in order to create a template that fit this recording
            List<ParameterData> recordedParameters = m_DataRecording.GetRecordingParametersList();


            // Starts from the template's chart list. SetTemplateToChartList replaces it with a
            // default or template-built list, or leaves it unchanged when either recorded list is
            // null.
            newChartDataList = chartDataList;
            // Calculate the chars based on the template
            try
            {
                SetTemplateToChartList(isTemplateFile, isTemplateVisible, recordedDataSourceList, recordedParameters, ref newChartDataList);
            }
            catch (Exception error)
            {
                throw new GraphicViewerControl_Exception(DataRecordingLibrary.Properties.DataRecordingLibrary_Strings.Default.ExceptionOnSetTemplateToChartList + "\r\n" + error.Message);
            }

            // Charts and order given to StartAutoRecording are used instead of the template ones,
            // when they hold any; a tuning page without its display template gives none.
            if (m_ExternalChartDataList != null && m_ExternalChartDataList.Count > 0)
            {
                // Only the chart list and order are replaced; the header data, directory and path
                // still come from the template and the settings.
                newChartDataList = m_ExternalChartDataList;
                chartsOrder = m_ExternalChartsOrder;
            }

            string recordingFilesDirectory = GetRecordingFilesDirectory();

            // Indicate if its auto recording or not
            isAutoRecording = false;
            // Read into a local on the recording control's dispatcher and then copied out, because
            // C# does not let an anonymous delegate capture an out parameter.
            bool temp = false;
            DATAREC_RecordingControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    temp = DATAREC_RecordingControl.IsAutoRecording;

                }));
            isAutoRecording = temp;


            // Get the path for the recording file
            DateTime currTime = DateTime.Now;

            try
            {
                // The same currTime gives both the file name and the header's recording time.
                recordingFilePath = this.GetRecordingFilePath(currTime, recordingFilesDirectory, isAutoRecording);
            }
            catch (Exception error)
            {
                throw new GraphicViewerControl_Exception(DataRecordingLibrary.Properties.DataRecordingLibrary_Strings.Default.ExcetpionOnGetRecordingFilePath + "\r\n" + error.Message);
            }

            // Without a template, the header gets a fixed comment and empty user, client and
            // project names, replacing whatever the template data held.
            if (isTemplateFile == false)
            {
                // If started from the start button it means this is not a template file and hase to wrirte a header
                graphAboutData.GraphComment = "New file from data recording";
                graphAboutData.UserName = "";
                graphAboutData.ClientName = "";
                graphAboutData.ProjectName = "";
            }

            // set the constroller data for the header file
            if (ControllerIdentityContainer.Instance != null)
            {
                // The product id is looked up in the product name table. The firmware number is
                // divided by 1000 and printed with three decimals, so 12345 becomes "12.345". With
                // no controller identity instance, these header fields keep the values from the
                // template data.
                graphAboutData.ControllerType = ProductsContainer.Instance.ProductIdToName[ControllerIdentityContainer.Instance.ProductType];
                double firmwareVersion = ((double)ControllerIdentityContainer.Instance.FirmwareVersion / 1000);
                graphAboutData.ControllerFwVersion = firmwareVersion.ToString("F03");
            }

            // set the time of recording
            graphAboutData.RecordingTime = currTime.ToString("MMMM dd, yyyy HH:mm:ss");

            // Write the file from the list the we got above
            try
            {
                // The header, chart list, data sources, order and about data all go to the writer
                // in one call; the file it writes is what the viewer later loads by path.
                GraphFileHandler writer = new GraphFileHandler();
                writer.WriteFile(recordingFilePath, uploadedDataHeader, newChartDataList, recordedDataSourceList, chartsOrder, graphAboutData, true);
            }
            catch (Exception error)
            {
                throw new GraphicViewerControl_Exception(DataRecordingLibrary.Properties.DataRecordingLibrary_Strings.Default.ExceptionOnWriteFile + "\r\n" + error.Message);
            }
        }

        /// <summary>
        /// Set the template file to the chart list
        /// </summary>
        /// <param name="isUseTemplate"></param>
        /// <param name="isShowTemplateLine"></param>
        /// <param name="recordedDataSourceList"></param>
        /// <param name="recordedParameters"></param>
        /// <param name="newChartDataList"></param>
        private void SetTemplateToChartList(bool isUseTemplate, bool isShowTemplateLine, List<ChartDataSource> recordedDataSourceList, List<ParameterData> recordedParameters, ref List<ChartData> newChartDataList)
        { 
            // If either recorded list is null, the incoming list is left untouched and the
            // template's own charts are written.
            if (recordedDataSourceList == null)
            {
                return;
            }

            if (recordedParameters == null)
            {
                return;
            }

            // If the "Default" template was checked, set all the recorded data to be display.
            if (isUseTemplate == false)
            {
                // Default mode writes exactly one chart, built from the recorded parameters.
                newChartDataList = new List<ChartData>();

                DefaultChartCreator defaultChartCreator = new DefaultChartCreator();

                newChartDataList.Add(defaultChartCreator.GetDefaultChart(recordedParameters));

                return;
            }

            bool isTemplateSucceed = false;
            TemplateFileHandler templateHandler = new TemplateFileHandler();
            // The handler may change both lists through ref and reports success in
            // isTemplateSucceed. In-place changes to the data source list reach the caller, but a
            // replaced list does not, because this method receives that list by value.
            templateHandler.CreateChartListAcordingToTemplate(isShowTemplateLine, ref recordedDataSourceList, ref newChartDataList, ref isTemplateSucceed);

            if (isTemplateSucceed == false)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.ERROR),
                                                        MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.GraphicViewerControl_WrongTemplateFile),
                                                        EDialogTheme.INFO, "", "", false);

                // If template didn't succeeded the deafult template will be shown!
                // The Default option in the template file chooser will be checked.
                m_DataRecording.SetIsUseTemplateFile(false);


                // On a bad template the user is told, the collection page is switched to default
                // mode for later recordings, and this recording falls back to the single default
                // chart.
                newChartDataList = new List<ChartData>();

                DefaultChartCreator defaultChartCreator = new DefaultChartCreator();

                newChartDataList.Add(defaultChartCreator.GetDefaultChart(recordedParameters));
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// A change request of the tab of the page.
        /// Change the sub-page accordingly
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {
            // Navigates the frame to one of the two pages by comparing the clicked label with the
            // current language's texts; any other label leaves the frame as it is.
            if (MainMenu.LanguageType == 0)
            {
                if (e.Message == "Data Collection")
                {
                    FRAME_Main.Navigate(m_DataRecording);
                }
                else if (e.Message == "Data View")
                {
                    FRAME_Main.Navigate(m_ChartHandler);
                }
            }

            if (MainMenu.LanguageType == 1)
            {
                if (e.Message == "数据采集")
                {
                    FRAME_Main.Navigate(m_DataRecording);
                }
                else if (e.Message == "数据视图")
                {
                    FRAME_Main.Navigate(m_ChartHandler);
                }
            }
        }

        /// <summary>
        /// If an error occured - clean-up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Every error source ends here, including the collection page, uploader, watcher,
            // controller error replies and communication timeouts.
            EndProcess();
        }

        /// <summary>
        /// The number of points that are left to be saved
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NumberOfPointsSavedReceivedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // The gate drops updates that arrive after the process has ended or before one has
            // started.
            if (m_IsErrorOcured == true || m_IsCanExitPage == true)
            {
                return;
            }

            double left;
            // A message that cannot be parsed gives 0, and 0 is then shown as the progress value.
            double.TryParse(e.Message, out left);

            DATAREC_RecordingControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    DATAREC_RecordingControl.SetProgressBarValue = left;

                }));

        }

        /// <summary>
        /// The state of the controller
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StateReceivedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // While a recording is awaited, each controller state text is shown as the status
            // line.
            if (m_IsErrorOcured == true || m_IsCanExitPage == true)
            {
                return;
            }

            DATAREC_RecordingControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {

                    // show the state on the progress bar
                    DATAREC_RecordingControl.Status = e.Message;
                }));

        }

        /// <summary>
        /// StartRecordingAndShowGraph was pressed
        /// Recordind will start and when the controller end to record, the data will be read and be shown in a graph
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartRecordingAndShowGraphPressedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Record-and-show mode: after the recording ends, the data is uploaded, written to
            // file and charted. Clearing the external charts makes this manual recording use the
            // template or default charts.
            m_IsCanExitPage = false;
            m_IsErrorOcured = false;
            m_IsUploadData = true;
            m_IsUploadDataOnly = false;
            m_ExternalChartDataList = null;

            DATAREC_RecordingControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    DATAREC_RecordingControl.SetStatusVisibility(System.Windows.Visibility.Visible);
                    DATAREC_RecordingControl.SetButtonsIsReady(false);
                }));

            StartRecording();
        }

        /// <summary>
        /// StartRecording was pressed
        /// Recordind will start 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartRecordingPressedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Record-only mode: when the recording ends, EndProcess runs and nothing is uploaded.
            m_IsCanExitPage = false;
            m_IsErrorOcured = false;
            m_IsUploadData = false;
            m_IsUploadDataOnly = false;
            m_ExternalChartDataList = null;


            DATAREC_RecordingControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    DATAREC_RecordingControl.SetStatusVisibility(System.Windows.Visibility.Visible);
                    DATAREC_RecordingControl.SetButtonsIsReady(false);
                }));

            StartRecording();
        }

        /// <summary>
        /// UploadRecording was pressed
        /// Uploading will start 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UploadRecordingPressedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Upload-only mode: no recording is started, the upload begins at once, and the file
            // always gets a fresh non-auto path.
            m_IsCanExitPage = false;
            m_IsErrorOcured = false;
            m_IsUploadData = true;
            m_IsUploadDataOnly = true;
            m_ExternalChartDataList = null;

            DATAREC_RecordingControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    DATAREC_RecordingControl.SetStatusVisibility(System.Windows.Visibility.Visible);
                    DATAREC_RecordingControl.SetButtonsIsReady(false);
                }));


            StartUploading();
        }

        /// <summary>
        /// Stop was pressed
        /// 1) Stop the recording data objects
        /// 2) Send the ARecStop message to the conroller
        /// 3) Restore buttons state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StopPressedEventEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Stopping the auto timer and clearing the auto file and external charts ends any auto
            // series, whatever is in progress.
            m_AutoRecordingTimer.Stop();
            m_AutoRecordingFile = null;
            m_ExternalChartDataList = null;

            // Without a connection nothing is stopped and the buttons are not restored.
            CommHandler comm = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (comm == null)
            {
                return;
            }

            // Stop the waiting for a recording to end
            // or end the data uploading
            if (m_WaitForRecordingToEnd != null)
            {
                // Only one helper is stopped: a watcher takes precedence, and the uploader is
                // stopped only when no watcher exists.
                m_WaitForRecordingToEnd.Stop();
                m_WaitForRecordingToEnd = null;
            }
            else if (m_DataUploading != null)
            {
                m_DataUploading.Stop();
                m_DataUploading = null;
            }

            // After a 100 ms pause the stop command is sent. Its reply is handled by
            // HandleReceivedMessage, which ends the process if the gate is still open.
            System.Threading.Thread.Sleep(100);

            // Send the ARecStop message to stop the recording
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "ARecStop\r", comm, 3500);

            // Restore the GUI to before-recording state
            DATAREC_RecordingControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {

                    DATAREC_RecordingControl.SetStatusVisibility(System.Windows.Visibility.Hidden);
                    DATAREC_RecordingControl.SetButtonsIsReady(true);

                }));
        }

        /// <summary>
        /// When the freez axes checkbox is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FreezAxesChangedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            bool isFreezAxes;
            // A message that cannot be parsed gives false, which unfreezes the axes.
            bool.TryParse(e.Message, out isFreezAxes);

            m_ChartHandler.IsFreezAxes = isFreezAxes;
        }

        /// <summary>
        /// When Force Trigger event was given
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ForceTriggerPressedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            CommHandler comm = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (comm == null)
            {
                return;
            }

            // The reply to this command reaches HandleReceivedMessage like any other. There it
            // does nothing unless it reports an error or Re_Com is false.
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "ARecTrigForce\r", comm, 3500);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// If an error happen the controller check box should reset
        /// </summary>
        private void EndProcess()
        {
            // Common teardown for errors, normal ends, stop replies and unloading. Setting
            // m_IsErrorOcured here closes the gate until a start method clears it again, and this
            // also happens after a successful cycle.
            m_AutoRecordingTimer.Stop();

            m_IsErrorOcured = true;
            this.m_IsCanExitPage = true;

            CommHandler comm = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            // The collection page is re-enabled only while a connection still exists.
            if (comm != null)
            {
                m_DataRecording.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate
                    {

                        m_DataRecording.IsEnabled = true;

                    }));
            }

            DATAREC_RecordingControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {

                    DATAREC_RecordingControl.ProcessEnded();

                }));

            // So at the end of the recording the visibility status and the is enable
            // flags of all the textboxes and check box will return to normal
            if (m_WaitForRecordingToEnd != null)
            {
                m_WaitForRecordingToEnd.Stop();
                m_WaitForRecordingToEnd = null;
            }

            m_IsRecording = false;

            // Allowed the chart to be handled
            m_ChartHandler.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {

                    m_ChartHandler.EnableHandling(true);

                }));

            // When the user chose to leave during a process, the control is closed here, after the
            // teardown.
            if (m_IsExiting)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Start recording by sending the recording parameter and starting the recording
        /// </summary>
        private void StartRecording()
        {
            // The start paths clear both flags before calling, so this gate blocks only calls made
            // after an EndProcess.
            if (m_IsErrorOcured == true || m_IsCanExitPage == true)
            {
                return;
            }

            // A fresh summary and both timers are set here, so the download stage is timed from
            // this point.
            m_TimeSummary = new RecordingSummary();
            m_StartTime = DateTime.Now;
            m_StartTotalTime = m_StartTime;

            DATAREC_RecordingControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {

                    DATAREC_RecordingControl.Status = "Downloading recording parameters to the controller";
                }));

            m_DataRecording.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {

                    // The download runs on the collection page's dispatcher. Its end is reported
                    // through DataDownloadEndedEvent, which sends the start command.
                    m_DataRecording.StartDownloading();

                }));
        }

        /// <summary>
        /// Has no gate check of its own. It is called by the upload button and by
        /// RecordingEndedEventHandler after that handler's gate check.
        /// </summary>
        private void StartUploading()
        {
            m_TimeSummary = new RecordingSummary();
            m_StartTime = DateTime.Now;
            m_StartTotalTime = m_StartTime;

            // restore the value of the progress bar
            double recordingLength = 0;
            m_DataRecording.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    recordingLength = m_DataRecording.RecordingLength;
                }));

            m_UploadingProgressBarValue = 100;
            // Step is 100 / RecordingLength * 10 per half-second tick. For a length of 50 the step
            // is 20, so the bar shows 80, 60, 40, 20 and 0 over five ticks. A length of 0 makes
            // the step infinite, and the bar stays at 100.
            m_UploadingProgressBarSteps = ((double)100 / recordingLength) * 10;

            DATAREC_RecordingControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {

                    DATAREC_RecordingControl.SetStatusVisibility(Visibility.Visible);
                    DATAREC_RecordingControl.SetProgressBarValue = m_UploadingProgressBarValue;
                }));


            // A new timer is made for each upload. When the upload ends the field is cleared,
            // which stops the callback from starting it again.
            m_UploadingProgressBarTimer = new System.Timers.Timer();
            m_UploadingProgressBarTimer.Elapsed += TimerCallback;
            // System.Timers.Timer takes milliseconds, so half a second is given as 0.5 * 1000.
            m_UploadingProgressBarTimer.Interval = 0.5 * 1000;
            m_UploadingProgressBarTimer.Start();


            DATAREC_RecordingControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {

                    // show the state on the progress bar
                    DATAREC_RecordingControl.SetStatusDescriptionVisibility(Visibility.Visible);
                    DATAREC_RecordingControl.Status = DataRecordingLibrary.Properties.DataRecordingLibrary_Strings.Default.UploadingMightTakeSomeTime;

                }));

            // A new uploader is made for each upload. Its errors end the process, and its
            // completion carries the uploaded data sources and header.
            m_DataUploading = new DataUploading();

            m_DataUploading.ErrorEvent += new SimpleEvent(this.ErrorEventHandler);
            m_DataUploading.UploadingEndedEvent += new DataUploading.DataSourceEvent(this.UploadingEndedEventHandler);

            // The recording gap is read from the collection page and handed to the uploader.
            int timeGap = 0;
            m_DataRecording.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    timeGap = m_DataRecording.RecordingGap;
                }));

            // Reset after the setup, so the Uploading time entry covers only the transfer.
            m_StartTime = DateTime.Now;

            m_DataUploading.Start(timeGap);
        }

        /// <summary>
        /// Start checking for a recording to end
        /// </summary>
        private void StartCheckingRecording()
        {
            // Runs when the controller acknowledges the start command. The gate keeps a late
            // acknowledgement from starting a watcher after the process has ended.
            if (m_IsErrorOcured == true || m_IsCanExitPage == true)
            {
                return;
            }

            // Listeners are told the recording has started before the watcher exists.
            if (RecStartGivenEvent != null)
            {
                RecStartGivenEvent(this, new SimpleEvent_EventArgs());
            }

            m_WaitForRecordingToEnd = new WaitForRecordingToEnd();

            m_WaitForRecordingToEnd.ErrorEvent += new SimpleEvent(this.ErrorEventHandler);
            m_WaitForRecordingToEnd.NumberOfPointsSavedReceivedEvent += new SimpleEvent(this.NumberOfPointsSavedReceivedEventHandler);
            m_WaitForRecordingToEnd.StateReceivedEvent += new SimpleEvent(this.StateReceivedEventHandler);
            m_WaitForRecordingToEnd.RecordingEndedEvent += new SimpleEvent(this.RecordingEndedEventHandler);

            // The watcher reports saved point counts, controller states and the end of the
            // recording through the handlers wired above.
            m_WaitForRecordingToEnd.Start();
        }

        /// <summary>
        /// When the didwnloading is ended then start the recording
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataDownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // The download time is logged before the gate check, so it is recorded even when the
            // process has already been ended.
            TimeSpan time = DateTime.Now - m_StartTime;
            m_TimeSummary.Add("Downloading recording parameters", time.TotalMilliseconds.ToString("F03") + "ms");

            if (m_IsErrorOcured == true || m_IsCanExitPage == true)
            {
                return;
            }

            CommHandler commHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);

            if (commHandler == null)
            {
                return;
            }

            // The recording counts as running from the moment the command is sent, and m_StartTime
            // is reset so the Recording time entry starts here.
            m_IsRecording = true;

            // Send the Start recording message
            m_StartTime = DateTime.Now;

            // The command text depends on Log4NetWrapper.Instance.Re_Com: "ARecStart\r" when it is
            // true, "ARecStat\r" otherwise. While Re_Com is false, HandleReceivedMessage treats
            // any non-error reply as the start acknowledgement and then sets Re_Com to true.
            if (Log4NetWrapper.Instance.Re_Com)
            {
                DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "ARecStart\r", commHandler, 3500);
            }
            else
            {
                DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "ARecStat\r", commHandler, 3500);
            }
        }

        private void UploadingEndedEventHandler(object sender, DataUploading.DataSourceEvent_EventArgs e)
        {
            // The bar timer is stopped first, so no further ticks update the bar once the upload
            // is over.
            m_UploadingProgressBarTimer.Stop();
            m_UploadingProgressBarTimer = null;

            TimeSpan time = DateTime.Now - m_StartTime;
            m_TimeSummary.Add("Uploading time", time.TotalMilliseconds.ToString("F03") + "ms");

            // If Stop or an error closed the gate during the upload, the uploaded data is dropped
            // and no file is written.
            if (m_IsErrorOcured == true || m_IsCanExitPage == true)
            {
                return;
            }

            // EndProcess runs before the file is written, so the recording control and pages are
            // idle while writing. It also closes the gate, which the auto restart in PostHandling
            // opens again.
            EndProcess();

            DateTime writingStart = DateTime.Now;
            // The logged writing time also covers loading the chart and scheduling any next auto
            // recording.
            PostHandling(e.DataSourceList, e.UploadedDataHeader);
            TimeSpan writingTime = DateTime.Now - writingStart;

            Log4NetWrapper.Instance.LogDebug("GraphicViewerControl", "UploadingEndedEventHandler()", "Writing time=" + writingTime.TotalMilliseconds.ToString());

            // Cleared only on this normal path; Stop clears it for a stopped upload.
            m_DataUploading = null;
        }

        private void TimerCallback(object source, System.Timers.ElapsedEventArgs e)
        {
            // Each tick lowers the value before checking it. Once the value leaves the range 0 to
            // 100 it stays out, and the bar keeps the last value shown.
            m_UploadingProgressBarValue -= m_UploadingProgressBarSteps;

            if (m_UploadingProgressBarValue < 0 || m_UploadingProgressBarValue > 100)
            {
                if (m_UploadingProgressBarTimer != null)
                {
                    m_UploadingProgressBarTimer.Start();
                }

                return;
            }

            DATAREC_RecordingControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {

                    DATAREC_RecordingControl.SetProgressBarValue = m_UploadingProgressBarValue;

                }));

            // The timer is started again only while the field still refers to it;
            // UploadingEndedEventHandler clears the field.
            if (m_UploadingProgressBarTimer != null)
            {
                m_UploadingProgressBarTimer.Start();
            }
        }

        /// <summary>
        /// When the recording ends
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RecordingEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // The recording stage time is logged before the gate check, like the download time.
            TimeSpan time = DateTime.Now - m_StartTime;
            m_TimeSummary.Add("Recording time", time.TotalMilliseconds.ToString("F03") + "ms");

            if (m_IsErrorOcured == true || m_IsCanExitPage == true)
            {
                return;
            }

            // The recording control is told the recording ended and shows the upload message even
            // in record-only mode, where EndProcess follows at once.
            DATAREC_RecordingControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {

                    // Show the progress bar
                    DATAREC_RecordingControl.RecordingEnded();
                    DATAREC_RecordingControl.Status = DataRecordingLibrary.Properties.DataRecordingLibrary_Strings.Default.UploadingMightTakeSomeTime;

                }));

            // So at the end of the recording the visibility status and the is enable
            // flags of all the textboxes and check box will return to normal
            if (m_WaitForRecordingToEnd != null)
            {
                m_WaitForRecordingToEnd.Stop();
                m_WaitForRecordingToEnd = null;
            }

            m_IsRecording = false;

            // Modes that upload, namely record-and-show and auto, go on to StartUploading;
            // record-only ends the process here.
            if (m_IsUploadData)
            {
                // if user pressed start recording then it should start the uploading
                StartUploading();
            }
            else
            {
                EndProcess();
            }
        }

        /// <summary>
        /// Builds the dialog text from the controller reply and the command that caused it, shows
        /// the dialog, and then ends the process.
        /// </summary>
        private void HandleError(string errorMessage, string sentMessage)
        {
            // Trimming removes '>' and carriage-return characters only at both ends, so "ERR
            // 12\r>" becomes "ERR 12".
            char[] charsToTrim = { '>', '\r' };
            errorMessage = errorMessage.Trim(charsToTrim);

            // A prefix names the failed command for start and stop; other commands get no prefix.
            String intro = "";
            if (sentMessage.Contains("ARecStart"))
            {
                intro = "Start recording command failed\r\n";
            }
            else if (sentMessage.Contains("ARecStop"))
            {
                intro = "Stop recording command failed\r\n";
            }

            int errCode = ControllerErrorInterpreter.Instance.GetErrorCodeFromErrorString(errorMessage);

            try
            {
                intro += ControllerErrorInterpreter.Instance.GetErrorDescriptionByCode(errCode);
            }
            catch (FormatException)
            {
                // When the description lookup throws FormatException, the prefix is dropped as
                // well, and only the trimmed reply is shown, between line breaks.
                intro = null;
            }

            if (intro == null)
            {
                intro = "\r\n" + errorMessage + "\r\n";
            }
            else
            {
                // With a description, the dialog shows the reply first, then the prefix and the
                // description.
                intro = errorMessage + "\r\n" + intro;
            }

            ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.ERROR),
                                                         intro,
                                                         EDialogTheme.INFO, "", "", false);

            // Send an error event through the library back to the GUI
            ErrorEventHandler(this, new SimpleEvent_EventArgs());
        }

        private void HandleReceivedMessage(DalvaTroCommunicatorEventArgs e)
        {
            // Any reply containing "ERR " ends the process through HandleError, whatever command
            // was sent.
            if (e.MessageFromController.Contains("ERR "))
            {
                // do not continue
                HandleError(e.MessageFromController, e.MessageSend);
                return;
            }

            // A reply to the start command starts the watcher. While Re_Com is false, every
            // non-error reply counts as that acknowledgement, including replies to other commands,
            // and the flag is then set to true.
            if (e.MessageSend.Contains("ARecStart\r") || Log4NetWrapper.Instance.Re_Com == false)
            {
                StartCheckingRecording();

                Log4NetWrapper.Instance.Re_Com = true;
            }
            else if (e.MessageSend.Contains("ARecStop\r"))
            {
                // A stop reply finishes the teardown; replies to other commands, such as force
                // trigger, are ignored once Re_Com is true.
                m_IsRecording = false;
                EndProcess();
            }
        }

        /// <summary>
        /// For any communication event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            // Replies and timeouts that arrive after EndProcess or Disconnect, or before any
            // start, are dropped.
            if (m_IsErrorOcured == true || m_IsCanExitPage == true)
            {
                return; // ignoe all messages from now on
            }

            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    HandleReceivedMessage(e);
                    break;

                // A timeout on any sent command is treated as an error and ends the process; other
                // event types are ignored.
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    ErrorEventHandler(this, new SimpleEvent_EventArgs());
                    break;
            }
        }

        /// <summary>
        /// Change the size of the inner pages
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only the widths follow the control; the heights are left to the pages.
            m_DataRecording.Width = this.ActualWidth;
            m_ChartHandler.Width = this.ActualWidth;
        }

        /// <summary>
        /// After the data has been uploaded - write it to file and show it in a graph
        /// </summary>
        /// <param name="recordedDataSourceList"></param>
        /// <param name="uploadedDataHeader"></param>
        private void PostHandling(List<ChartDataSource> recordedDataSourceList, UploadedDataHeader uploadedDataHeader)
        {
            // m_StartTime marks the start of file handling for the Handle file time entry, while
            // prevTime times each step.
            m_StartTime = DateTime.Now;

            TimeSpan time;

            DateTime currTime = DateTime.Now;
            DateTime prevTime = DateTime.Now;

            prevTime = DateTime.Now;

            try
            {
                string recordingFilePath = "";
                bool isAutoRecording;

                // Write a new graphic file according to recorded data, and get a the file path
                try
                {
                    // Any failure while writing, wrapped or not, shows the write error dialog and
                    // returns. No chart is then loaded and no next auto recording is scheduled.
                    WrtieGraphicFile(recordedDataSourceList, uploadedDataHeader, out recordingFilePath, out isAutoRecording);
                }
                catch (Exception error)
                {
                    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.ERROR),
                                                        MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.DataRecording_ErrorOnWriteToFile) + "\r\n" + error.Message,
                                                        EDialogTheme.INFO, "", "", false);
                    return;
                }

                currTime = DateTime.Now;
                time = currTime - prevTime;
                m_TimeSummary.Add("Write to file time", time.TotalMilliseconds.ToString("F03") + "ms");

                prevTime = DateTime.Now;

                // Switch to the "Data View" tab
                TAB_Buttons.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                {
                    // Selects the viewer tab by its label for the current language before the file
                    // is loaded into it.
                    if (MainMenu.LanguageType == 0)
                    {
                        TAB_Buttons.ClickButton("Data View");
                    }

                    if (MainMenu.LanguageType == 1)
                    {
                        TAB_Buttons.ClickButton("数据视图");
                    }

                }));



                // Load the recorded file which was written
                m_ChartHandler.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate
                    {
                        // The viewer loads the file just written, by its path, on the viewer's own
                        // dispatcher.
                        m_ChartHandler.LoadChart(recordingFilePath);
                    }));

                currTime = DateTime.Now;
                time = currTime - prevTime;
                m_TimeSummary.Add("Chart loading time", time.TotalMilliseconds.ToString("F03") + "ms");
                prevTime = DateTime.Now;

                // This entry is taken right after prevTime is reset, so it covers only the span
                // between those two reads.
                currTime = DateTime.Now;
                time = currTime - prevTime;
                m_TimeSummary.Add("Time to end of WriteToFile", time.TotalMilliseconds.ToString("F03") + "ms");

                DateTime handleEnd = DateTime.Now;

                // Handle file time runs from the start of PostHandling, and Total recording time
                // runs from StartRecording or StartUploading.
                TimeSpan handleTime = handleEnd - m_StartTime;
                m_TimeSummary.Add("Handle file time", handleTime.TotalMilliseconds.ToString("F03") + "ms");

                handleTime = handleEnd - m_StartTotalTime;
                m_TimeSummary.Add("Total recording time", handleTime.TotalMilliseconds.ToString("F03") + "ms");

                // The whole summary is logged as one info line.
                Log4NetWrapper.Instance.LogInfo("GraphicViewerControl", "WriteToFile", m_TimeSummary.Description);

                // Another cycle follows only for an auto recording that is not upload-only, while
                // still connected.
                if (m_IsUploadDataOnly == false && isAutoRecording != false && this.IsConnected == true)
                {
                    // Auto recording
                    double timeBetweenAutoRecordings;
                    try
                    {
                        // The setting is in seconds and Interval in milliseconds, so 2.5 waits
                        // 2500 ms. A missing tag means no wait; other read errors reach the outer
                        // catch.
                        timeBetweenAutoRecordings = SettingsHandler.Instance.GetDoubleSettingsData("WaitTimeBetweenAutoRecordings");
                    }
                    catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
                    {
                        timeBetweenAutoRecordings = 0;
                    }

                    // With a zero wait, the next cycle starts at once on this thread. The
                    // parameterless StartAutoRecording keeps the external charts for it.
                    if (timeBetweenAutoRecordings != 0)
                    {
                        m_AutoRecordingTimer.Interval = timeBetweenAutoRecordings * 1000;
                        m_AutoRecordingTimer.Start();
                    }
                    else
                    {
                        StartAutoRecording();
                    }

                }
                else
                {
                    // Ending a non-auto cycle drops the external charts and re-enables the viewer.
                    m_ExternalChartDataList = null;

                    m_ChartHandler.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate
                    {
                        // enable the chart handling
                        m_ChartHandler.EnableHandling(true);
                    }));
                }
            }
            catch (Exception error)
            {
                // Errors after the write, such as in loading the chart or scheduling the next
                // cycle, show the same write error dialog.
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.ERROR),
                                                        MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.DataRecording_ErrorOnWriteToFile) + "\r\n" + error.Message,
                                                        EDialogTheme.INFO, "", "", false);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting it also passes the value to the viewer and reselects the start tab; Close builds
        /// its settings key from it.
        /// </summary>
        public string GraphParent
        {
            get { return m_GraphParent; }
            set
            {
                m_GraphParent = value;
                m_ChartHandler.GraphParent = value;
                SetTabAcordingToSettings();
            }
        }

        /// <summary>
        /// Set by Connect only when a connection exists, and cleared by Disconnect. Auto recording
        /// cycles run only while it is true.
        /// </summary>
        public bool IsConnected { get; set; }

        #endregion

        #region XAML event handlers

        /// <summary>
        /// When the page is unloaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloading ends any process and saves the tab setting; messages still arriving are
            // then dropped by the gate.
            EndProcess();

            this.Close();
        }

        /// <summary>
        /// When the user control is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Each load returns the page to the collection tab.
            this.SetTabAcordingToSettings();
        }

        #endregion

        #region My Regions

        /// <summary>
        /// Asks the viewer to reload its chart on its own dispatcher.
        /// </summary>
        public void LoadChart()
        {
            m_ChartHandler.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    m_ChartHandler.ReLoadChart();
                }));
        }

        #endregion

        #region Auto recording

        #region Private Methods

        /// <summary>
        /// Selects the collection tab for language 0 or 1; for any other language the label is
        /// empty. Failures are shown in a message box.
        /// </summary>
        private void SetTabAcordingToSettings()
        {
            try
            {
                string tabName = "";
                if (MainMenu.LanguageType == 0)
                {
                    tabName = "Data Collection";
                }
                else if (MainMenu.LanguageType == 1)
                {
                    tabName = "数据采集";
                }

                TAB_Buttons.IsEnabled = true;
                TAB_Buttons.ClickButton(tabName);
            }
            catch (Exception error)
            {
                MessageBox.Show(DataRecordingLibrary.Properties.DataRecordingLibrary_Strings.Default.ErrorGraphicViewerLoad + " - " + error.Message);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Fires on a thread-pool thread after the configured wait. StartAutoRecording stops the
        /// timer, so it fires once per cycle.
        /// </summary>
        private void AutoRecordingTime(object sender, System.Timers.ElapsedEventArgs e)
        {
            StartAutoRecording();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Starts the next auto cycle with the current settings and any kept external charts. It
        /// does nothing once disconnected, which ends an auto series after Disconnect.
        /// </summary>
        private void StartAutoRecording()
        {
            if (this.IsConnected == false)
            {
                return;
            }

            // Stopped first, because a System.Timers.Timer resets by default and would fire again
            // during the new recording.
            m_AutoRecordingTimer.Stop();

            // Uses the same mode flags as the record-and-show button, so each auto cycle uploads
            // its data and writes a file.
            m_IsCanExitPage = false;
            m_IsErrorOcured = false;
            m_IsUploadData = true;
            m_IsUploadDataOnly = false;

            DATAREC_RecordingControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    DATAREC_RecordingControl.SetStatusVisibility(System.Windows.Visibility.Visible);
                    DATAREC_RecordingControl.SetButtonsIsReady(false);

                }));

            StartRecording();
        }

        /// <summary>
        /// Entry point for starting auto recording from outside. The given charts and order are
        /// kept for the written files, and the given settings, when not null, are applied to the
        /// collection page. The recording control is switched to auto mode, which later makes
        /// WrtieGraphicFile reuse one file path and PostHandling schedule the next cycle.
        /// </summary>
        public void StartAutoRecording(RcordingDataContainer data, List<ChartData> chartDataList, ChartListPropertiesHandler.ChartsOrder chartsOrder)
        {
            // A null or empty list means the template or default charts are used instead.
            m_ExternalChartDataList = chartDataList;
            m_ExternalChartsOrder = chartsOrder;

            m_DataRecording.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    // A null data container leaves the collection page's current settings in use.
                    if (data != null)
                    {
                        m_DataRecording.SetRecordingData(data);
                    }
                    

                }));

            m_IsCanExitPage = false;
            m_IsErrorOcured = false;
            m_IsUploadData = true;
            m_IsUploadDataOnly = false;

            DATAREC_RecordingControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    // This is the auto flag that WrtieGraphicFile reads to decide the file path
                    // and whether another cycle follows.
                    DATAREC_RecordingControl.IsAutoRecording = true;
                    DATAREC_RecordingControl.SetStatusVisibility(System.Windows.Visibility.Visible);
                    DATAREC_RecordingControl.SetButtonsIsReady(false);

                }));

            // Runs the same download, start and wait chain as the buttons.
            StartRecording();
        }

        /// <summary>
        /// Turns auto mode off and then stops: a running recording gets the stop command, otherwise
        /// the process is ended directly.
        /// </summary>
        public void StopAutoRecording()
        {

            DATAREC_RecordingControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    DATAREC_RecordingControl.IsAutoRecording = false;
                }));

            if (m_IsRecording)
            {
                StopPressedEventEventHandler(this, new SimpleEvent_EventArgs());
            }
            else
            {
                // Taken during an upload or during the wait between cycles. EndProcess stops the
                // auto timer and closes the gate, so an upload still running ends without a file
                // being written.
                EndProcess();
            }
        }

        #endregion
        #endregion
    }
}
