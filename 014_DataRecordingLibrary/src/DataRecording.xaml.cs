/*
 * Hosts three pages (general recording data, trigger and template file) inside a frame chosen by
 * tab buttons, and passes connect, disconnect, download and settings calls on to them. A full
 * download is a chain: StartDownloading makes the general page download, its "General Data"
 * completion makes the trigger page download, and the "Trigger" completion either re-enables the
 * control after Apply or is forwarded to subscribers. Errors from both pages are formatted, shown
 * in a modal dialog and then forwarded. Calls into child pages go through each page's
 * Dispatcher.Invoke, so callers on other threads can use the public members. Template-file
 * settings are loaded at construction and saved in Close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Threading;

using GeneralServices;
using SelneNia;
using GeneralServicesForTools;
using Charter;

namespace DataRecordingLibrary
{
    /// <summary>
    /// Interaction logic for DataRecording.xaml
    /// </summary>
    public partial class DataRecording : UserControl, CynevexPageCommunicationInterface
    {
        /// <summary>
        /// Backing delegate for ErrorEvent; null means there are no subscribers, which is why every
        /// raise checks it first.
        /// </summary>
        private SimpleEvent errorEvent = null;
        /// <summary>
        /// Subscription is lock-free: each accessor reads the current delegate, builds the new one,
        /// and stores it only if the field still holds what was read, retrying otherwise so
        /// concurrent subscribers never overwrite each other.
        /// </summary>
        public event SimpleEvent ErrorEvent
        {
            add
            {
                SimpleEvent currentHandlers;

                do
                {
                    // Re-read on every pass, because a failed compare-exchange means another
                    // thread changed the field in between.
                    currentHandlers = errorEvent;
                }
                while (Interlocked.CompareExchange(ref errorEvent, (SimpleEvent)System.Delegate.Combine(currentHandlers, value), currentHandlers) != currentHandlers);
            }

            // Delegate.Remove returns null once the last handler is removed, which puts the field
            // back into its "no subscribers" state.
            remove
            {
                SimpleEvent currentHandlers;

                do
                {
                    currentHandlers = errorEvent;
                }
                while (Interlocked.CompareExchange(ref errorEvent, (SimpleEvent)System.Delegate.Remove(currentHandlers, value), currentHandlers) != currentHandlers);
            }
        }

        /// <summary>
        /// Backing delegate for DataDownloadEndedEvent, raised only when the trigger download ends
        /// outside an Apply cycle.
        /// </summary>
        private SimpleEvent dataDownloadEndedEvent = null;
        public event SimpleEvent DataDownloadEndedEvent
        {
            add
            {
                SimpleEvent currentHandlers;
                do
                {
                    currentHandlers = dataDownloadEndedEvent;
                }
                while (Interlocked.CompareExchange(ref dataDownloadEndedEvent, (SimpleEvent)System.Delegate.Combine(currentHandlers, value), currentHandlers) != currentHandlers);
            }

            remove
            {
                SimpleEvent currentHandlers;
                do
                {
                    currentHandlers = dataDownloadEndedEvent;
                }
                while (Interlocked.CompareExchange(ref dataDownloadEndedEvent, (SimpleEvent)System.Delegate.Remove(currentHandlers, value), currentHandlers) != currentHandlers);
            }
        }

        private DataRecording_GeneralData m_DataRecording_GeneralData;
        private DataRecording_Trigger m_DataRecording_Trigger;
        private TemplateGraphicFileHandler m_TemplateGraphicFileHandler;
        /// <summary>
        /// True from an Apply click until the trigger download ends; it decides whether that
        /// completion re-enables this control or is forwarded to subscribers.
        /// </summary>
        private bool m_IsApplyChanges;

        public DataRecording()
        {
            InitializeComponent();
            m_DataRecording_GeneralData = new DataRecording_GeneralData();
            m_DataRecording_Trigger = new DataRecording_Trigger();
            m_TemplateGraphicFileHandler = new TemplateGraphicFileHandler();

            // Both pages report errors to one handler, so formatting and the dialog happen in one
            // place.
            m_DataRecording_GeneralData.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            m_DataRecording_Trigger.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            // Both pages report download ends to one handler, which tells the source apart by the
            // message text "General Data" or "Trigger".
            m_DataRecording_GeneralData.DataDownloadEndedEvent += new SimpleEvent(DataDownloadEndedEventHandler);
            m_DataRecording_Trigger.DataDownloadEndedEvent += new SimpleEvent(DataDownloadEndedEventHandler);

            // Tab captions also serve as the identifiers TAB_Buttons_Clicked compares against, so
            // these strings must match there exactly; a LanguageType other than 0 or 1 adds no
            // tabs.
            if (SelneNia.MainMenu.LanguageType == 0)
            {
                TAB_Buttons.AddButton("General");
                TAB_Buttons.AddButton("Trigger");
                TAB_Buttons.AddButton("Template File");
            }
            if (SelneNia.MainMenu.LanguageType == 1)
            {
                TAB_Buttons.AddButton("基本设置");
                TAB_Buttons.AddButton("触发");
                TAB_Buttons.AddButton("模板文件");
            }
            // The click handler is attached before the initial ClickButton call below, so that
            // first click can already navigate the frame.
            TAB_Buttons.ButtonClickedEvent += new SimpleEvent(TAB_Buttons_Clicked);
            
            if (SelneNia.MainMenu.LanguageType == 0)
            {
                TAB_Buttons.ClickButton("General");
            }
            if (SelneNia.MainMenu.LanguageType == 1)
            {
                TAB_Buttons.ClickButton("基本设置");
            }

            // Stays disabled until Connect finds a connection; SetGraphFile then restores the
            // template options saved by Close.
            IsEnabled = false;
            m_IsApplyChanges = false;
            SetGraphFile();
        }

        /// <summary>
        /// Disables first; if there is no current connection it returns early and the control stays
        /// disabled, otherwise it connects both pages in order and only then enables the control.
        /// The template page is not connected.
        /// </summary>
        public void Connect()
        {
            IsEnabled = false;
            int tmpCurrentConnectionIndex = Communication.ConnHandlerList.Instance.CurrentConnectionIndex;
            Communication.CommHandler tmpConnHandler = Communication.ConnHandlerList.Instance.GetConnection(tmpCurrentConnectionIndex);
            if (tmpConnHandler == null)
            {
                return;
            }

            m_DataRecording_GeneralData.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate {
                m_DataRecording_GeneralData.Connect();
            }));
            m_DataRecording_Trigger.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate {
                m_DataRecording_Trigger.Connect();
            }));

            IsEnabled = true;
        }

        /// <summary>
        /// Passes the communication-error flag to each page and clears it, then disables the
        /// control; unlike Connect it does not look up a connection first.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            m_DataRecording_GeneralData.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate {
                m_DataRecording_GeneralData.Disconnect(isCommunicationError);
                m_DataRecording_GeneralData.Clear();
            }));
            m_DataRecording_Trigger.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate {
                m_DataRecording_Trigger.Disconnect(isCommunicationError);
                m_DataRecording_Trigger.Clear();
            }));
            IsEnabled = false;
        }

        /// <summary>
        /// Compares the tab message only against the captions of the current language; an unmatched
        /// caption leaves the frame unchanged.
        /// </summary>
        private void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {
            if (SelneNia.MainMenu.LanguageType == 0)
            {
                if (e.Message == "General")
                {
                    FRAME_Main.Navigate(m_DataRecording_GeneralData);
                }
                else if (e.Message == "Trigger")
                {
                    FRAME_Main.Navigate(m_DataRecording_Trigger);
                }
                else if (e.Message == "Template File")
                {
                    FRAME_Main.Navigate(m_TemplateGraphicFileHandler);
                }
            }

            if (SelneNia.MainMenu.LanguageType == 1)
            {
                if (e.Message == "基本设置")
                {
                    FRAME_Main.Navigate(m_DataRecording_GeneralData);
                }
                else if (e.Message == "触发")
                {
                    FRAME_Main.Navigate(m_DataRecording_Trigger);
                }
                else if (e.Message == "模板文件")
                {
                    FRAME_Main.Navigate(m_TemplateGraphicFileHandler);
                }
            }
        }

        /// <summary>
        /// An empty message or "Timeout" is forwarded silently; any other message is shown in a
        /// modal dialog before being forwarded.
        /// </summary>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (e.Message == "")
            {
                if (errorEvent != null)
                {
                    errorEvent(sender, e);
                }

                return;
            }
            
            if (e.Message == "Timeout")
            {
                if (errorEvent != null)
                {
                    errorEvent(sender, e);
                }

                return;
            }

            string displayMessage = e.Message;
            // Text before "///" is taken as a controller name and text after it as an error code
            // or message; without the separator the whole message is shown unchanged.
            int tmpIndex = e.Message.IndexOf("///");
            if (tmpIndex >= 0)
            {
                string stringPartControllerName = e.Message.Substring(0, tmpIndex);
                // Example: "ctrl>///abc" gives the name "ctrl>" and the rest "abc", which is then
                // used for the code lookup.
                string stringPartErrorCodeOrMessage = e.Message.Substring(tmpIndex + "///".Length);

                // Try to get error code
                int errorCode = ControllerErrorInterpreter.Instance.GetErrorCodeFromErrorString(stringPartErrorCodeOrMessage);

                // Trim strips leading and trailing '>' and '\r' characters, so "ctrl>" becomes
                // "ctrl" and the text reads "ctrl returned error".
                stringPartControllerName = stringPartControllerName.Trim(new char[] { '>', '\r' });
                displayMessage = stringPartControllerName + " returned error\r\n";
                // If the description lookup throws FormatException, displayMessage becomes null,
                // and only the raw text surrounded by line breaks is shown.
                try
                {
                    displayMessage += ControllerErrorInterpreter.Instance.GetErrorDescriptionByCode(errorCode);
                }
                catch (FormatException)
                {
                    displayMessage = null;
                }

                if (displayMessage == null)
                {
                    displayMessage = "\r\n" + stringPartErrorCodeOrMessage + "\r\n";
                }
                else
                {
                    // On success the raw text comes first, followed by the controller line and the
                    // description, e.g. "abc\r\nctrl returned error\r\n" plus the description.
                    displayMessage = stringPartErrorCodeOrMessage + "\r\n" + displayMessage;
                }
            }

            SelneNia.ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(34),
                                                                            displayMessage, EDialogTheme.INFO);

            if (errorEvent != null)
            {
                errorEvent(sender, e);
            }
        }

        private void DataDownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // The trigger page is the last link of the download chain, so its completion ends
            // either an Apply cycle or an externally started download.
            if (e.Message == "Trigger")
            {
                if (m_IsApplyChanges)
                {
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate {
                        IsEnabled = true;
                    }));
                    // The flag is reset so a later StartDownloading from outside is reported
                    // through DataDownloadEndedEvent again.
                    m_IsApplyChanges = false;
                }
                else
                {
                    if (dataDownloadEndedEvent != null)
                    {
                        dataDownloadEndedEvent(sender, e);
                    }
                }
            }
            else if (e.Message == "General Data")
            {
                // A finished general-data download starts the trigger download, which keeps the
                // controller writes in the order general, then trigger.
                m_DataRecording_Trigger.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                {
                    m_DataRecording_Trigger.DownloadDataToController();
                }));
            }
        }

        /// <summary>
        /// Only starts the general page; the trigger download follows through
        /// DataDownloadEndedEventHandler.
        /// </summary>
        public void StartDownloading()
        {
            m_DataRecording_GeneralData.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                m_DataRecording_GeneralData.DownloadDataToController();
            }));
        }

        public int RecordingGap
        {
            get
            {
                // Dispatcher.Invoke is synchronous, so the captured local holds the page's value
                // by the time it is returned; 0 is returned only if the page reports 0.
                int tmp = 0;
                m_DataRecording_GeneralData.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                {
                    tmp = m_DataRecording_GeneralData.ControllerRecordingGap;
                }));

                return tmp;
            }
        }

        public int RecordingLength
        {
            get
            {
                int tmp = 0;
                m_DataRecording_GeneralData.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                {
                    tmp = m_DataRecording_GeneralData.GetRecordingLength();
                }));
                return tmp;
            }
        }

        /// <summary>
        /// The control stays disabled until the trigger completion sees m_IsApplyChanges and
        /// re-enables it; the flag also stops that completion from being forwarded.
        /// </summary>
        private void BTN_ApplyChanges_Click(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            m_IsApplyChanges = true;
            StartDownloading();
        }

        /// <summary>
        /// Disconnects both pages before connecting either. Unlike Disconnect it passes no error
        /// flag, does not Clear the pages and does not change IsEnabled.
        /// </summary>
        private void BTN_CancelChanges_Click(object sender, RoutedEventArgs e)
        {
            m_DataRecording_GeneralData.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                m_DataRecording_GeneralData.Disconnect();
            }));
            m_DataRecording_Trigger.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                m_DataRecording_Trigger.Disconnect();
            }));

            m_DataRecording_GeneralData.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                m_DataRecording_GeneralData.Connect();
            }));
            m_DataRecording_Trigger.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                m_DataRecording_Trigger.Connect();
            }));
        }

        /// <summary>
        /// All out parameters get defaults first so the early return is legal; with a null or empty
        /// template path the caller gets isUseTemplate false and null lists.
        /// </summary>
        public void GetTemplatFileData(out bool isUseTemplate, out bool isShowTemplateLine, out List<ChartDataSource> dataSourceList,
                                       out List<ChartData> chartDataList, out ChartListPropertiesHandler.ChartsOrder chartsOrder, 
                                       out GraphAboutData graphAboutData)
        {
            isUseTemplate = false;
            isShowTemplateLine = false;
            dataSourceList = null;
            chartDataList = null;
            chartsOrder = ChartListPropertiesHandler.ChartsOrder.Horizontal;
            graphAboutData = new GraphAboutData();

            string templateFilePath = "";
            m_TemplateGraphicFileHandler.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                templateFilePath = m_TemplateGraphicFileHandler.TemplateFilePath;
            }));

            if ((templateFilePath == null) || (templateFilePath == ""))
            {
                return;
            }

            isUseTemplate = false;
            // A local is used because an anonymous method cannot capture out parameters, so the
            // value is copied out after Invoke returns.
            bool tmp = false;
            m_TemplateGraphicFileHandler.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                tmp = m_TemplateGraphicFileHandler.IsUseGraphFromFile;
            }));
            isUseTemplate = tmp;

            isShowTemplateLine = false;
            tmp = false;
            m_TemplateGraphicFileHandler.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                tmp = m_TemplateGraphicFileHandler.IsShowAlsoDataFromFile;
            }));
            isShowTemplateLine = tmp;

            // Fresh lists are created so ReadFile fills new objects rather than anything the
            // caller passed earlier.
            dataSourceList = new List<ChartDataSource>();
            chartDataList = new List<ChartData>();
            chartsOrder = ChartListPropertiesHandler.ChartsOrder.Horizontal;
            UploadedDataHeader upData = new UploadedDataHeader();
            GraphFileHandler graphFileHandler = new GraphFileHandler();
            // ReadFile fills the lists, order and about-data through ref; the header it reads into
            // upData is not returned to the caller.
            graphFileHandler.ReadFile(templateFilePath, ref upData, ref chartDataList, ref dataSourceList, ref chartsOrder, ref graphAboutData);
        }

        /// <summary>
        /// Returns the page's list reference as read on its dispatcher; it may be null if the page
        /// holds none.
        /// </summary>
        public List<ParameterData> GetRecordingParametersList()
        {
            List<ParameterData> parameterDataList = null;
            m_DataRecording_GeneralData.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                parameterDataList = m_DataRecording_GeneralData.ParametersDataList;
            }));

            return parameterDataList;
        }

        public void SetIsUseTemplateFile(bool isUseTemplate)
        {
            m_TemplateGraphicFileHandler.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                m_TemplateGraphicFileHandler.IsUseGraphFromFile = isUseTemplate;
            }));
        }

        public class DataRecording_TemplateGraphicFileDontExist_Exception : Exception { }

        /// <summary>
        /// Without the template option it replaces chartDataList with a single default chart built
        /// from the recording parameters and leaves chartsOrder and graphAboutData untouched. With
        /// the option it lets TemplateFileHandler fill all three; if that fails it shows a message,
        /// turns the template option off and falls back to the default chart.
        /// </summary>
        public void GetGraphicData(UploadedDataHeader uploadedDataHeader, List<ChartDataSource> dataSourceList,
                                   ref List<ChartData> chartDataList, ref ChartListPropertiesHandler.ChartsOrder chartsOrder,
                                   ref GraphAboutData graphAboutData)
        {
            bool isUseGraphFile = false;
            m_TemplateGraphicFileHandler.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
            {
                isUseGraphFile = m_TemplateGraphicFileHandler.IsUseGraphFromFile;
            }));

            List<ParameterData> parameterDataList = null;
            // The parameter list is read before branching because both default-chart paths need
            // it.
            m_DataRecording_GeneralData.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate {
                parameterDataList = m_DataRecording_GeneralData.ParametersDataList;
            }));

            if (!isUseGraphFile)
            {
                chartDataList = new List<ChartData>();
                DefaultChartCreator defaultChartCreator = new DefaultChartCreator();
                chartDataList.Add(defaultChartCreator.GetDefaultChart(parameterDataList));
                return;
            }

            string filePath = "";
            m_TemplateGraphicFileHandler.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate { 
                filePath = m_TemplateGraphicFileHandler.TemplateFilePath;
            }));

            bool isSuccess = false;
            TemplateFileHandler tmpTemplateFileHandler = new TemplateFileHandler();
            tmpTemplateFileHandler.GetTemplateFileData(filePath, uploadedDataHeader, dataSourceList, ref chartDataList, ref chartsOrder, ref graphAboutData, out isSuccess);
            if (!isSuccess)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(34),
                                                            MessBoxShowData.Instance.GetDataDescriptionByCode(96), EDialogTheme.INFO);

                // Turning the option off means later calls go straight to the default chart
                // instead of failing on the same file again.
                m_TemplateGraphicFileHandler.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate {
                    m_TemplateGraphicFileHandler.IsUseGraphFromFile = false;
                }));

                chartDataList = new List<ChartData>();
                DefaultChartCreator defaultChartCreator = new DefaultChartCreator();
                chartDataList.Add(defaultChartCreator.GetDefaultChart(parameterDataList));
                return;
            }
        }

        /// <summary>
        /// Restores the template options from settings; a missing tag gives "not used" and an empty
        /// path instead of an exception.
        /// </summary>
        private void SetGraphFile()
        {
            if (m_TemplateGraphicFileHandler == null)
            {
                return;
            }

            try
            {
                string tmp = SettingsHandler.Instance.GetSettingsData("DataRecording_IsUseGraphFromFileChecked");
                // The comparison ignores case, so "True" written by bool.ToString in Close is read
                // back as true.
                if (tmp.ToUpper() == "TRUE")
                {
                    m_TemplateGraphicFileHandler.IsUseGraphFromFile = true;
                }
                else
                {
                    m_TemplateGraphicFileHandler.IsUseGraphFromFile = false;
                }
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
                m_TemplateGraphicFileHandler.IsUseGraphFromFile = false;
            }

            try
            {
                m_TemplateGraphicFileHandler.TemplateFilePath = SettingsHandler.Instance.GetSettingsData("DataRecording_GraphicFile");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
                m_TemplateGraphicFileHandler.TemplateFilePath = "";
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Writes both template options and saves; any exception is swallowed so closing continues.
        /// The handler's properties are read directly here, not through its dispatcher.
        /// </summary>
        public void Close()
        {
            try
            {
                bool tmp = m_TemplateGraphicFileHandler.IsUseGraphFromFile;
                SettingsHandler.Instance.SetSettingsData("DataRecording_IsUseGraphFromFileChecked", tmp.ToString());
                SettingsHandler.Instance.SetSettingsData("DataRecording_GraphicFile", m_TemplateGraphicFileHandler.TemplateFilePath);
                SettingsHandler.Instance.Save();
            }
            catch { }
        }

        /// <summary>
        /// Exit is allowed only if both the general and trigger pages allow it; the template page
        /// is not asked.
        /// </summary>
        public bool IsCanExit
        {
            get
            {
                bool isCanExit = true;

                m_DataRecording_GeneralData.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate {
                    // The &= keeps a false from the first page even when the second page returns
                    // true.
                    isCanExit &= m_DataRecording_GeneralData.IsCanExit;
                }));

                m_DataRecording_Trigger.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate {
                    isCanExit &= m_DataRecording_Trigger.IsCanExit;
                }));

                return isCanExit;
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Pushes one container to both pages in turn, then points the template page at the
        /// container's file and switches the template option on, whatever its previous state.
        /// </summary>
        public void SetRecordingData(RcordingDataContainer data)
        {
            m_DataRecording_GeneralData.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate {
                m_DataRecording_GeneralData.SetRecordingData(data);
            }));

            m_DataRecording_Trigger.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate {
                m_DataRecording_Trigger.SetRecordingData(data);
            }));

            m_TemplateGraphicFileHandler.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate {
                m_TemplateGraphicFileHandler.TemplateFilePath = data.TemplateFilePath;
                m_TemplateGraphicFileHandler.IsUseGraphFromFile = true;
            }));
        }
    }

    /// <summary>
    /// Plain holder for one recording setup passed to SetRecordingData; its fields are public and
    /// none of them are checked here.
    /// </summary>
    public class RcordingDataContainer
    {
        public List<int> RecordingParameters;
        public double Period;
        public string PeriodUnits;
        public double Gap;
        public int TriggerSource;
        public int TriggerType;
        public int TriggerMask;
        public int TriggerValue;
        public int TriggerPosition;
        public List<ChartData> ChartDataList;
        public string TemplateFilePath;
    };
}
