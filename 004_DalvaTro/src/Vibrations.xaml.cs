/*
 * Hosts two vibration-recording panels, a management panel, a terminal and a chart list, and
 * routes their events to one another. When a panel finishes uploading, the page takes the "Vel[3]"
 * source, removes its mean, zero-pads it to 8192 points, runs a forward FFT and scales it to a
 * single-sided amplitude spectrum, with a frequency axis built from the "Recording Time" step. The
 * spectrum either starts a new "Vibrations" entry in LoadedGraphsData or is appended as another
 * line to its first chart. The chart list is then rebuilt, the entry is saved to an .afr file, and
 * the peak frequency is written back into the panel that sent the data. Connect, disconnect, axis
 * and exit requests are passed to the child controls through their dispatchers, and files loaded
 * from the management panel replace the same shared entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;


using GeneralServices;
using GeneralServicesForTools;
using Communication;
using SelneNia;
using Charter;
using VibrationLib;
using static DataRecordingLibrary.DataUploading;

using ZedGraph;
using System.Windows.Threading;
using SynoFen;
using MathNet.Numerics.IntegralTransforms;
using System.IO;
using System.Numerics;

namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for Vibrations.xaml
    /// </summary>
    public partial class Vibrations : Page, CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface
    {
        /// <summary>
        /// Counts spectra added to the current result file: reset to 0 when a new file is started
        /// and incremented for each further upload into the same file. It picks the line colour and
        /// the "_n" suffix of the line title.
        /// </summary>
        private int m_ResultFileVectorsCounter;

        /// <summary>
        /// Red shades for vibration-suppression spectra, indexed by the result-file counter modulo
        /// the list length.
        /// </summary>
        public static List<String> m_OptionalColors_VibrationSuppression = new List<String>() { "#FFFF0000"/*Red*/, "#B0171F"/*Indian Red*/, "#FFB6C1"/*Light Pink*/, "#FF6347"/*Tomato*/,"#FF4040"/*Brown 1*/,
                                                                "#CD2626"/*Brown 3*/, "#CD3278"/*Violet red 3*/, "#FF1493"/*Deep pink*/, "#CD2990"/*Maroon 3*/, "#8B0000"/*Dark red*/};

        /// <summary>
        /// Blue shades for notch-filter spectra, indexed the same way as the red list.
        /// </summary>
        public static List<String> m_OptionalColors_TuningOfNotchFilter = new List<String>() {"#0000FF"/*Blue*/, "#00008B"/*Dark blue*/, "#4876FF"/*Royal blue*/, "#6495ED"/*Cornflower blue*/, "#1E90FF"/*Dodger blue*/,
                                                                "#104E8B"/*Dodger Blue4*/, "#63B8FF"/*Steel Blue 1*/, "#00BFFF"/*Deep sky blue*/, "#00F5FF"/*Cyan 1*/, "#00CED1"/*Dark turquoise*/};

        /// <summary>
        /// Each FFT bin is divided by this count, not by the actual number of samples in the
        /// source, so the amplitude scale matches the data only when 8000 samples were recorded.
        /// </summary>
        private const int SAMPLING_POINTS_NUMBER = 8000;/*Part of formulate*/

        /// <summary>
        /// Length of the FFT buffer; samples after the recorded data are zero padding. It also sets
        /// the bin spacing, which is the sampling frequency divided by 8192.
        /// </summary>
        private const int NEAREST_2_POW_TO_SAMPLING_POINTS_NUMBER = 8192;

        /// <summary>
        /// Both recording panels share the same handlers, so every handler tells them apart by
        /// comparing the sender with each panel.
        /// </summary>
        public Vibrations()
        {
            InitializeComponent();

            m_ResultFileVectorsCounter = 0;
            // The page stays disabled until Connect finds a live connection and enables it.
            this.IsEnabled = false;

            /*Tab-Like Buttons --TAB_Buttons*/
            this.TAB_Buttons.ButtonClickedEvent += new SimpleEvent(TAB_Buttons_Clicked);
            // The captions come from TabLikeButtonText, and TAB_Buttons_Clicked matches them
            // against fixed English and Chinese strings, so the two must stay in step.
            this.TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.VIBRATIONS_TAB_BUTTONS_FIRST));
            this.TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.VIBRATIONS_TAB_BUTTONS_SECOND));
            this.TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.VIBRATIONS_TAB_BUTTONS_THIRD));
            // Selecting the first tab at startup shows the two recording panels and hides the
            // management and terminal views.
            TAB_Buttons.ClickButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.VIBRATIONS_TAB_BUTTONS_FIRST));

            /*AutomaticVibrationSuppression --VIBR_AutomaticVibrationSuppression*/
            this.VIBR_AutomaticVibrationSuppression.UploadingEndedEvent += new DataSourceEvent(UploadingEndedEventHandler);
            this.VIBR_AutomaticVibrationSuppression.UploadingStartedEvent += new SimpleEvent(UploadingStartedEventHandler);
            this.VIBR_AutomaticVibrationSuppression.ButtonPressedEvent += new SimpleEvent(ButtonPressedEventHandler);
            this.VIBR_AutomaticVibrationSuppression.WorkEndedEvent += new SimpleEvent(WorkEndedEventHandler);
            // Errors go to the same handler as a finished run, so an error also ends the work and
            // saves any loaded "Vibrations" data.
            this.VIBR_AutomaticVibrationSuppression.ErrorEvent += new SimpleEvent(WorkEndedEventHandler);

            /*AutomaticTuningOfNotchFilter  --VIBR_AutomaticTuningOfNotchFilter*/
            this.VIBR_AutomaticTuningOfNotchFilter.UploadingEndedEvent += new DataSourceEvent(UploadingEndedEventHandler);
            this.VIBR_AutomaticTuningOfNotchFilter.UploadingStartedEvent += new SimpleEvent(UploadingStartedEventHandler);
            this.VIBR_AutomaticTuningOfNotchFilter.ButtonPressedEvent += new SimpleEvent(ButtonPressedEventHandler);
            this.VIBR_AutomaticTuningOfNotchFilter.WorkEndedEvent += new SimpleEvent(WorkEndedEventHandler);
            this.VIBR_AutomaticTuningOfNotchFilter.ErrorEvent += new SimpleEvent(WorkEndedEventHandler);

            /*Management     --VIBR_Management*/
            this.VIBR_Management.GraphParent = "Vibrations";
            this.VIBR_Management.LoadGraphFromFileEvent += new SimpleEvent(LoadGraphFromFileEventHandler);
            this.VIBR_Management.LoadGraphEvent += new SimpleEvent(LoadGraphEventHandler);
            this.VIBR_Management.AddVerticalMarkersEvent +=new SimpleEvent(AddVerticalMarkersEventHandler);

            /*Charts     --VIBR_Management*/
            this.CTRLS_ProgressBar.Visibility = Visibility.Collapsed;
            this.LABEL_Status.Visibility = Visibility.Collapsed;
            this.CHART_List.GraphParent = "Vibrations";
            // Delta-marker moves on a spectrum chart are fed back into the panels as frequencies.
            this.CHART_List.CurrentMarkerDataEvent += new MarkersDeltaChangedEvent(CurrentMarkerDataEventReceiver);
        }

        #region CynevexPageCommunicationInterface

        /// <summary>
        /// Does nothing, and leaves the page disabled, when the current connection index has no
        /// handler. Otherwise it connects each child synchronously on its own dispatcher and
        /// enables the page last.
        /// </summary>
        public void Connect()
        {
            int currentConnectionIndex = ConnHandlerList.Instance.CurrentConnectionIndex;
            CommHandler currConnectionCommHandler = ConnHandlerList.Instance.GetConnection(currentConnectionIndex);

            if (currConnectionCommHandler == null)
            {
                return;
            }

            this.VIBR_AutomaticVibrationSuppression.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    this.VIBR_AutomaticVibrationSuppression.Connect();
                });

            this.VIBR_AutomaticTuningOfNotchFilter.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    this.VIBR_AutomaticTuningOfNotchFilter.Connect();
                });
            
            this.Terminal_Box.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    this.Terminal_Box.Connect();
                });

            this.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    this.IsEnabled = true;
                });
        }

        /// <summary>
        /// Disconnects the three children and disables the page, so Connect must run again before
        /// the page is usable.
        /// </summary>
        public void Disconnect(bool isCommunicationError=false)
        {
            this.VIBR_AutomaticVibrationSuppression.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    this.VIBR_AutomaticVibrationSuppression.Disconnect();
                });
            this.VIBR_AutomaticTuningOfNotchFilter.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    this.VIBR_AutomaticTuningOfNotchFilter.Disconnect();
                });

            this.Terminal_Box.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    this.Terminal_Box.Disconnect();
                });

            this.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    this.IsEnabled = false;
                });
        }

        /// <summary>
        /// Combines both panels' answers. If either panel reports unsaved uploads, the user is
        /// asked to confirm leaving.
        /// </summary>
        public bool IsCanExitPage()
        {
            bool is_can_exit_page = true;
            bool modalDialogAnswer;

            this.VIBR_AutomaticVibrationSuppression.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    is_can_exit_page &= this.VIBR_AutomaticVibrationSuppression.IsCanExitPage();
                });

            this.VIBR_AutomaticTuningOfNotchFilter.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    is_can_exit_page &= this.VIBR_AutomaticTuningOfNotchFilter.IsCanExitPage();
                });

            // Answering No keeps the page open with its connections intact. Answering Yes, or
            // having nothing unsaved, goes on to disconnect.
            if (!is_can_exit_page)
            {
                modalDialogAnswer = ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.CONSENT_CHECK),
                                    MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.UPLOAD_DATA_NOT_SAVED_CONFIRMATION),
                                    EDialogTheme.INFO, "Yes", "No", false);

                if (modalDialogAnswer == false)
                {
                    return false;
                }
                else
                {
                    is_can_exit_page = true;
                }
            }

            // The children are disconnected before the result is returned, so a true result always
            // leaves them disconnected.
            this.VIBR_AutomaticVibrationSuppression.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    this.VIBR_AutomaticVibrationSuppression.Disconnect();
                });
            this.VIBR_AutomaticTuningOfNotchFilter.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    this.VIBR_AutomaticTuningOfNotchFilter.Disconnect();
                });
            this.Terminal_Box.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    this.Terminal_Box.Disconnect();
                });

            return is_can_exit_page;
        }

        /// <summary>
        /// Always false; unsaved uploads are checked by the panels in IsCanExitPage instead.
        /// </summary>
        public bool IsDataChanged()
        {
            return false;
        }

        public void Close()
        {
        }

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
            return true;
        }

        /// <summary>
        /// Pushes the selected axis to the terminal and to both panels so later commands use the
        /// same axis.
        /// </summary>
        public void AxisChanged(string axis)
        {
            this.Terminal_Box.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    this.Terminal_Box.Axis = axis;
                });

            this.VIBR_AutomaticVibrationSuppression.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    this.VIBR_AutomaticVibrationSuppression.Axis = axis;
                });

            this.VIBR_AutomaticTuningOfNotchFilter.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    this.VIBR_AutomaticTuningOfNotchFilter.Axis = axis;
                });
        }

        public void ViewChanged(string newView)
        {
        }

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }
        #endregion

        private void LoadGraphFromFileEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // The event message carries the path of the file to load.
            LoadGraphFile(e.Message);
        }

        private void LoadGraphEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Rebuilds the charts horizontally from whatever LoadedGraphsData holds for this page
            // and marks them connected.
            this.CHART_List.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(
                    delegate()
                    {
                        this.CHART_List.ChartsOrder = ChartListPropertiesHandler.ChartsOrder.Horizontal;
                        this.CHART_List.InitiateCharts();
                        this.CHART_List.SetChartConnected();
                    }));
        }

        private void AddVerticalMarkersEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this. CHART_List.SetVerticalMarkers(0);
        }
        /// <summary>
        /// Load data from .afr file
        /// </summary>
        /// <param name="filePath"></param>
        private void LoadGraphFile(String filePath)
        {
            // A null or empty path is ignored and leaves the loaded data unchanged.
            if (filePath == null || filePath == "")
            {
                return;
            }
            /********************/
            List<ChartDataSource> sourceList = null;
            List<ChartData> chartsData = null;
            // These defaults stay in effect for any value that ReadFile does not overwrite through
            // its ref parameters.
            UploadedDataHeader header = ChartListPropertiesHandler.GetDefailtHeader();
            ChartListPropertiesHandler.ChartsOrder chartOrder = ChartListPropertiesHandler.ChartsOrder.Horizontal;
            /********************/
            GraphAboutData graphAboutData = new GraphAboutData();
            GraphFileHandler graphFileHandler = new GraphFileHandler();
            graphFileHandler.ReadFile(filePath, ref header, ref chartsData, ref sourceList, ref chartOrder, ref graphAboutData);

            String graphParent = "Vibrations";
            // Creates the entry first so the indexer assignments below have a target.
            if (!LoadedGraphsData.Instance.IsContains(graphParent))
            {
                LoadedGraphsData.Instance.Add(graphParent, new LoadedGraphsData.GraphData());
            }

            foreach (ChartData chartData in chartsData)
            {
                // File-loaded charts get their properties disabled, as freshly recorded spectra
                // do.
                chartData.IsPropertiesEnabled = false;
            }

            // All four parts of the entry are overwritten, so spectra recorded earlier in this
            // session are replaced by the file's contents.
            LoadedGraphsData.Instance[graphParent].UploadedDataHeader = header;
            LoadedGraphsData.Instance[graphParent].DataSourceList = sourceList;
            LoadedGraphsData.Instance[graphParent].ChartDataList = chartsData;
            LoadedGraphsData.Instance[graphParent].GraphAboutData = graphAboutData;
            this.CHART_List.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    // Uses the order stored in the file and, unlike LoadGraphEventHandler, does
                    // not call SetChartConnected.
                    this.CHART_List.ChartsOrder = chartOrder;
                    this.CHART_List.InitiateCharts();
            }));

            this.VIBR_Management.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    // Refreshes the management table so it lists what was just loaded.
                    this.VIBR_Management.LoadTable();
                }));
        }

        private void UploadingStartedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Only the text changes here; the label becomes visible in ButtonPressedEventHandler.
            this.LABEL_Status.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate { LABEL_Status.Content = "Uploading...."; });
        }

        /// <summary>
        /// Senders that are plain Buttons skip the progress bar and status label. Only the two
        /// panels start the bar, with 20000 for vibration suppression and 1000 for the notch
        /// filter.
        /// </summary>
        private void ButtonPressedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (!(sender is Button))
            {
                this.CTRLS_ProgressBar.Dispatcher.Invoke(DispatcherPriority.Normal,
                    (Action)delegate()
                    {
                        this.CTRLS_ProgressBar.Visibility = Visibility.Visible;
                        if (sender == this.VIBR_AutomaticVibrationSuppression)
                        {
                            CTRLS_ProgressBar.Start(20000);
                        }
                        else if (sender == this.VIBR_AutomaticTuningOfNotchFilter)
                        {
                            CTRLS_ProgressBar.Start(1000);
                        }
                    });

                this.LABEL_Status.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate { LABEL_Status.Visibility = Visibility.Visible; });
                this.LABEL_Status.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate { LABEL_Status.Content = "Recording...."; });
            }

            // Working buttons on both panels are enabled whichever panel fired. EndWork disables
            // them again.
            this.VIBR_AutomaticVibrationSuppression.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    this.VIBR_AutomaticVibrationSuppression.SetWorkingButtonsEnabled(true);
                });

            this.VIBR_AutomaticTuningOfNotchFilter.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    this.VIBR_AutomaticTuningOfNotchFilter.SetWorkingButtonsEnabled(true);
                });
        }

        /// <summary>
        /// Reverses ButtonPressedEventHandler: hides the progress bar and status label and disables
        /// the working buttons on both panels.
        /// </summary>
        private void EndWork()
        {
            this.CTRLS_ProgressBar.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    this.CTRLS_ProgressBar.Visibility = Visibility.Collapsed;
                });
            this.LABEL_Status.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    this.LABEL_Status.Visibility = Visibility.Collapsed;
                });

            this.VIBR_AutomaticVibrationSuppression.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    this.VIBR_AutomaticVibrationSuppression.SetWorkingButtonsEnabled(false);
                });

            this.VIBR_AutomaticTuningOfNotchFilter.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    this.VIBR_AutomaticTuningOfNotchFilter.SetWorkingButtonsEnabled(false);
                });
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Ends the work without saving. It is used on the failure paths inside
            // UploadingEndedEventHandler.
            EndWork();
        }

        private void WorkEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            EndWork();

            // Runs on the management panel's dispatcher, so the directory lookup, Save and table
            // refresh all happen on that thread.
            this.VIBR_Management.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)delegate()
                {
                    // Saves only when the page already has an entry in LoadedGraphsData; otherwise
                    // nothing is written.
                    if (LoadedGraphsData.Instance.IsContains(this.VIBR_Management.GraphParent))
                    {
                        Boolean isFirstTime = false;
                        string fileName = this.VIBR_Management.FileName;
                        // A new file is named Vibration_ plus the current time in
                        // MM_dd_yyyy_HH_mm_ss form. isFirstTime tells Save that this file is new.
                        if (this.VIBR_Management.FileName == String.Empty || this.VIBR_Management.IsUseNewResultFile == true)
                        {
                            fileName = GetVibratikonFilesDirectory();
                            fileName += "\\Vibration_" + DateTime.Now.ToString("MM_dd_yyyy_HH_mm_ss") + ".afr";
                            isFirstTime = true;
                        }

                        this.VIBR_Management.Save(fileName, isFirstTime);
                        // Reloads the table so the saved file and its lines appear.
                        this.VIBR_Management.LoadTable();
                    }
                });
        }

        /// <summary>
        /// A settings lookup that throws falls back to Personal\DalvaTro\VibrationOutput, creating
        /// each folder level if it does not exist. The configured path is returned as is.
        /// </summary>
        private String GetVibratikonFilesDirectory()
        {
            // An empty start value is only placeholder state: every path through the method
            // assigns directoryPath before it is returned.
            String directoryPath = "";
            try
            {
                directoryPath = SettingsHandler.Instance.GetSettingsData("VibrationOutput_FileDirectory");
            }
            catch
            {
                directoryPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                directoryPath += "\\DalvaTro";
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
                directoryPath += "\\VibrationOutput";
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
            }
            return directoryPath;
        }

        /// <summary>
        /// Turns an uploaded recording into one spectrum line, stores and shows it, saves it, and
        /// writes the peak frequency to the sending panel. Any exception raised along the way is
        /// reported in a dialog, and the work then ends without saving.
        /// </summary>
        private void UploadingEndedEventHandler(object sender, DataSourceEvent_EventArgs e)
        {
            ChartDataSource currChartDataSource, recordingTimeDataSource;
            Complex[] dataList;
            List<double> freqVect;
            ChartData chartData;
            ChartDataSource chartDataSource, XChartDataSource;
            List<ChartData> chartDatasList;
            try
            {
                currChartDataSource = null;
                recordingTimeDataSource = null;

                // Matching uses substrings, so a title such as "Vel[3] filtered" also matches.
                // When several titles match, the last one wins.
                foreach (ChartDataSource tmpChartDataSource in e.DataSourceList)
                {
                    if (tmpChartDataSource.Title.Contains("Vel[3]"))
                    {
                        currChartDataSource = tmpChartDataSource;
                    }
                    if (tmpChartDataSource.Title.Contains("Recording Time"))
                    {
                        recordingTimeDataSource = tmpChartDataSource;
                    }
                }

                // Without a velocity source there is nothing to transform: the user is told, the
                // work ends without a save, and the handler returns.
                if (currChartDataSource == null)
                {
                    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.CONSENT_CHECK),
                                                                "Vel[3]" + MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.DATA_RECORDING_NO_VEL_VECTOR),
                                                                EDialogTheme.INFO, "", "", false);

                    this.ErrorEventHandler(sender, new SimpleEvent_EventArgs());
                    return;
                }

                // BuildYDataSource swaps the local reference for a new source holding the
                // 4097-point amplitude spectrum and returns the full 8192-bin complex buffer. The
                // uploaded source in e.DataSourceList is only read.
                BuildYDataSource(ref currChartDataSource, out dataList);
                // Needs the "Recording Time" source. If none was found, the null dereference
                // inside GetFrequencyVector lands in the catch below.
                freqVect = GetFrequencyVector(recordingTimeDataSource, dataList);

                /***********Create Vibratikon data******/
                chartData = new ChartData();
                chartData.ChartLines = new List<ChartDataSource>();

                // CurrentMarkerDataEventReceiver looks for "Vibration suppression" and "Notch
                // filter" in the chart title, so these suffixes drive marker feedback.
                chartData.ChartTitle = "Single-Sided Amplitude Spectrum of vel[3] from ";
                if (sender == this.VIBR_AutomaticVibrationSuppression)
                {
                    chartData.ChartTitle += "Vibration suppression";
                }
                else if (sender == this.VIBR_AutomaticTuningOfNotchFilter)
                {
                    chartData.ChartTitle += "Notch filter";
                }

                chartData.GridLines_IsVisible = true;
                chartData.GridLinesColor = Color.FromRgb(111, 111, 111);

                // A new source is built from the spectrum so that its colour, title and X axis can
                // be set here.
                chartDataSource = new ChartDataSource(currChartDataSource);

                // For example, three uploads into the same result file give counters 0, 1 and 2,
                // line titles "FFT", "FFT_1" and "FFT_2", and colours at positions 0, 1 and 2 of
                // the sender's list.
                this.VIBR_Management.Dispatcher.Invoke(DispatcherPriority.Normal,
                    (Action)delegate()
                    {
                        if (this.VIBR_Management.FileName == String.Empty || this.VIBR_Management.IsUseNewResultFile == true)
                        {
                            m_ResultFileVectorsCounter = 0;
                        }
                        else
                        {
                            m_ResultFileVectorsCounter++;
                        }
                    });

                if (sender == this.VIBR_AutomaticVibrationSuppression)
                {
                    // Each colour list holds 10 entries, so the colours repeat after the tenth
                    // line.
                    chartDataSource.Color = (Color)ColorConverter.ConvertFromString(m_OptionalColors_VibrationSuppression[m_ResultFileVectorsCounter % m_OptionalColors_VibrationSuppression.Count]);
                }
                else if (sender == this.VIBR_AutomaticTuningOfNotchFilter)
                {
                    chartDataSource.Color = (Color)ColorConverter.ConvertFromString(m_OptionalColors_TuningOfNotchFilter[m_ResultFileVectorsCounter % m_OptionalColors_TuningOfNotchFilter.Count]);
                }

                // Only the first line of a file is titled plain "FFT"; later lines carry the
                // counter as a suffix.
                if (m_ResultFileVectorsCounter == 0)
                {
                    chartDataSource.Title = "FFT";
                }
                else
                {
                    chartDataSource.Title = "FFT" + "_" + m_ResultFileVectorsCounter.ToString();
                }

                chartData.ChartLines.Add(chartDataSource);

                // The X source holds the frequency of each bin and is attached to the line as its
                // own X axis.
                XChartDataSource = new ChartDataSource();
                XChartDataSource.Title = "Frequency [Hz]";
                XChartDataSource.Data = freqVect;
                chartDataSource.XAxisDataSource = XChartDataSource;
                chartData.IsPropertiesEnabled = false;
                /* grid */
                chartData.GridLines_IsVisible = true;
                /***********************************/
                String graphParent = "Vibrations";
                // A new result file discards the stored entry, so the check below then builds a
                // fresh one.
                this.VIBR_Management.Dispatcher.Invoke(DispatcherPriority.Normal,
                    (Action)delegate()
                    {
                        if (this.VIBR_Management.IsUseNewResultFile == true)
                        {
                            LoadedGraphsData.Instance.Remove(graphParent);
                        }
                    });

                // A new entry gets this single chart, an empty header and about data, and a source
                // list that starts with the frequency axis.
                if (!LoadedGraphsData.Instance.IsContains(graphParent))
                {
                    chartData.ChartXAxis = XChartDataSource;

                    LoadedGraphsData.Instance.Add(graphParent, new LoadedGraphsData.GraphData());

                    /*header*/
                    LoadedGraphsData.Instance[graphParent].UploadedDataHeader = new UploadedDataHeader();

                    /*chart data list*/
                    chartDatasList = new List<ChartData>();
                    chartDatasList.Add(chartData);
                    LoadedGraphsData.Instance[graphParent].ChartDataList = chartDatasList;

                    /*graphAboutData*/
                    LoadedGraphsData.Instance[graphParent].GraphAboutData = new GraphAboutData();

                    /*Data source list*/
                    LoadedGraphsData.Instance[graphParent].DataSourceList = new List<ChartDataSource>();
                    LoadedGraphsData.Instance[graphParent].DataSourceList.Add(XChartDataSource);
                }
                else
                {
                    // An existing entry gets the line appended to its first chart. The frequency
                    // source reaches the chart only through the line's XAxisDataSource.
                    foreach (ChartDataSource chartDataSourceTmp in chartData.ChartLines)
                    {
                        LoadedGraphsData.Instance[graphParent].ChartDataList[0].ChartLines.Add(chartDataSourceTmp);
                    }
                }


                // In both branches the spectrum line itself is added to the entry's source list.
                foreach (ChartDataSource chartDataSourceTmp in chartData.ChartLines)
                {
                    LoadedGraphsData.Instance[graphParent].DataSourceList.Add(chartDataSourceTmp);
                }

                // Rebuilds every chart from the updated entry so the new line is drawn.
                this.CHART_List.Dispatcher.Invoke(DispatcherPriority.Normal,
                    (Action)delegate()
                    {
                        this.CHART_List.ChartsOrder = ChartListPropertiesHandler.ChartsOrder.Horizontal;
                        this.CHART_List.InitiateCharts();
                        this.CHART_List.SetChartConnected();
                    });

                /*Find max freq for resonance frequency*/
                double maxValueFrequency = GetMaxValueFrequency(currChartDataSource, freqVect);

                // The entry is saved before the peak check, so a spectrum whose peak is at 0 Hz is
                // still written to file.
                this.WorkEndedEventHandler(sender, new SimpleEvent_EventArgs());

                // Zero means the largest value sits in the first bin, whose frequency is 0. The
                // user is told, the work is ended again, and the panel value is left unchanged.
                if (maxValueFrequency == 0)
                {
                    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.CONSENT_CHECK),
                                                                MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.DATA_RECORDING_MAX_FREQ_IS_ZERO),
                                                                EDialogTheme.INFO, "", "", false);
                    this.ErrorEventHandler(sender, new SimpleEvent_EventArgs());
                    return;
                }

                // The peak frequency goes into the property of the panel that produced the data.
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    (Action)delegate()
                    {
                        if (sender == this.VIBR_AutomaticVibrationSuppression)
                        {
                            this.VIBR_AutomaticVibrationSuppression.FFVibrationResonanceFrequency = maxValueFrequency;
                        }
                        else if (sender == this.VIBR_AutomaticTuningOfNotchFilter)
                        {
                            this.VIBR_AutomaticTuningOfNotchFilter.CurrentCommandFilterFrequency = maxValueFrequency;
                        }
                    });
            }
            catch (Exception E1)
            {
                // Shows the exception message under a fixed text, then ends the work without
                // saving.
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.CONSENT_CHECK),
                                                            MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.DATA_RECORDING_EXCEPTION) + "\r\n " + E1.Message,
                                                            EDialogTheme.INFO, "", "", false);

                this.ErrorEventHandler(sender, new SimpleEvent_EventArgs());
            }
        }

        /// <summary>
        /// Just some cleaning of data an calculations...
        /// </summary>
        /// <param name="currRefDataSource">Filterd</param>
        /// <param name="dataList">Filterd FFT</param>
        private void BuildYDataSource(ref ChartDataSource currRefDataSource, out Complex[] dataList)
        {
            // The mean is removed below so the constant offset does not swamp bin 0 and win the
            // peak search. With no samples, the mean is 0/0, but it is never used, because the
            // buffer then stays all zeros.
            double average = 0;
            for (int i = 0; i < currRefDataSource.Data.Count; ++i)
            {
                average += currRefDataSource.Data[i];
            }

            average = (double)average / (double)(currRefDataSource.Data.Count);

            // Fresh Complex arrays are already zero, so the second loop only makes the padding
            // explicit.
            dataList = new Complex[NEAREST_2_POW_TO_SAMPLING_POINTS_NUMBER];

            for (int i = 0; i < currRefDataSource.Data.Count; ++i)/*From 0 to 7999*/
            {
                double valDouble = currRefDataSource.Data[i] - average;
                Complex valComplex = new Complex(valDouble, 0);
                dataList[i] = valComplex;
            }
            for (int i = currRefDataSource.Data.Count; i < NEAREST_2_POW_TO_SAMPLING_POINTS_NUMBER; ++i)/*From 8000 to 8191*/
            {
                Complex valComplex = new Complex(0, 0);
                dataList[i] = valComplex;
            }

            // Transforms the buffer in place with the library's default Fourier options.
            Fourier.Forward(dataList);

            // calculate the absolute values of the complex numbers
            ChartDataSource abs = new ChartDataSource();
            abs.Title = "";
            abs.Data = new List<double>();
            // Each bin is divided by 8000 and doubled. For example, a bin of magnitude 400 becomes
            // 400 / 8000 × 2 = 0.1.
            for (int i = 0; i < dataList.Length; ++i)
            {
                Complex temp = dataList[i];
                temp = Complex.Divide(temp, new Complex(SAMPLING_POINTS_NUMBER, 0));
                abs.Data.Add(Complex.Abs(temp) * 2);
            }

            // Keeps bins 0 to N/2, which is 8192 / 2 + 1 = 4097 values. The doubling above applies
            // to every kept bin, bin 0 and bin 4096 included.
            abs.Data = abs.Data.GetRange(0, abs.Data.Count / 2 + 1);
            // Only the caller's reference changes; the object originally passed in keeps its own
            // data.
            currRefDataSource = abs;
        }

        private List<double> GetFrequencyVector(ChartDataSource recordingTimeDataSource, Complex[] dataList)
        {
            // The sample period is read from the first two time samples, so the time source needs
            // at least two values and even spacing.
            double T = recordingTimeDataSource.Data[1] - recordingTimeDataSource.Data[0];
            double samplingFrequency = 1 / T;

            List<double> freqs = new List<double>();

            double frequency = 0;
            // Gives dataList.Length / 2 entries starting at 0 Hz, one bin spacing apart. For
            // example, T = 0.000125 s gives fs = 8000 Hz and a step of 8000 / 8192 = 0.9765625 Hz,
            // so the last of the 4096 entries is about 3999.02 Hz.
            for (int i = 0; i < (dataList.Length / 2); ++i)
            {
                freqs.Add(frequency);
                frequency += samplingFrequency / dataList.Length;
            }
            return freqs;
        }

        private double GetMaxValueFrequency(ChartDataSource currRefDataSource, List<double> freqVect)
        {
            // Returns -1 for a missing or empty spectrum, which the caller's zero check does not
            // catch.
            if (currRefDataSource == null || currRefDataSource.Data.Count == 0)
            {
                return -1;
            }
            double retVal;
            double maxVal = currRefDataSource.Data.Max();
            // IndexOf finds the first occurrence, so ties resolve to the lowest frequency.
            int indexOfTheMaxVal = currRefDataSource.Data.IndexOf(maxVal);

            // The spectrum has 4097 points but the frequency vector has 4096, so a maximum at
            // index 4096 also returns -1.
            if (indexOfTheMaxVal < 0 || indexOfTheMaxVal >= freqVect.Count)
            {
                return -1;
            }

            retVal = freqVect[indexOfTheMaxVal];

            return retVal;
        }

        private void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {
            // Switches on the clicked caption, so each language needs its own set of literals. A
            // caption that matches none of them leaves visibility unchanged.
            if (TabLikeButtonText.Instance.TabLikeButtonTextIsEnglish)
            {
                switch (e.Message)
                {
                    // The first tab shows both recording panels side by side and hides the
                    // management and terminal views.
                    case ("Vibration Suppression"):
                        {
                            VIBR_Management.Visibility = Visibility.Collapsed;
                            VIBR_AutomaticVibrationSuppression.Visibility = Visibility.Visible;
                            VIBR_AutomaticTuningOfNotchFilter.Visibility = Visibility.Visible;
                            BRDR_Terminal.Visibility = Visibility.Collapsed;
                            break;
                        }
                    case ("Management"):
                        {
                            VIBR_Management.Visibility = Visibility.Visible;
                            VIBR_AutomaticVibrationSuppression.Visibility = Visibility.Collapsed;
                            VIBR_AutomaticTuningOfNotchFilter.Visibility = Visibility.Collapsed;
                            BRDR_Terminal.Visibility = Visibility.Collapsed;
                            break;
                        }
                    case ("Terminal"):
                        {
                            VIBR_Management.Visibility = Visibility.Collapsed;
                            VIBR_AutomaticVibrationSuppression.Visibility = Visibility.Collapsed;
                            VIBR_AutomaticTuningOfNotchFilter.Visibility = Visibility.Collapsed;
                            BRDR_Terminal.Visibility = Visibility.Visible;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
            else if (!TabLikeButtonText.Instance.TabLikeButtonTextIsEnglish)
            {
                // The Chinese captions give the same three layouts as the English branch.
                switch (e.Message)
                {
                    case ("振动抑制"):
                        {
                            VIBR_Management.Visibility = Visibility.Collapsed;
                            VIBR_AutomaticVibrationSuppression.Visibility = Visibility.Visible;
                            VIBR_AutomaticTuningOfNotchFilter.Visibility = Visibility.Visible;
                            BRDR_Terminal.Visibility = Visibility.Collapsed;
                            break;
                        }
                    case ("管理"):
                        {
                            VIBR_Management.Visibility = Visibility.Visible;
                            VIBR_AutomaticVibrationSuppression.Visibility = Visibility.Collapsed;
                            VIBR_AutomaticTuningOfNotchFilter.Visibility = Visibility.Collapsed;
                            BRDR_Terminal.Visibility = Visibility.Collapsed;
                            break;
                        }
                    case ("终端"):
                        {
                            VIBR_Management.Visibility = Visibility.Collapsed;
                            VIBR_AutomaticVibrationSuppression.Visibility = Visibility.Collapsed;
                            VIBR_AutomaticTuningOfNotchFilter.Visibility = Visibility.Collapsed;
                            BRDR_Terminal.Visibility = Visibility.Visible;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }

        }

        /// <summary>
        /// Only delta markers on a ZedGraphWrapper are used. The absolute X of the major marker
        /// becomes the new frequency of the panel whose name is in the chart title.
        /// </summary>
        private void CurrentMarkerDataEventReceiver(object sender, MarkersDeltaChanged_EventArgs e)
        {
            ZedGraphWrapper graph = sender as ZedGraphWrapper;
            if (graph == null || graph.GraphMarkerData.MarkersType != GraphMarkersType.DELTA)
            {
                return;
            }
            if (e == null)
            {
                return;
            }
            // Relies on the title suffixes set in UploadingEndedEventHandler. Charts with neither
            // suffix are ignored.
            if (graph.GraphTitle.Contains("Vibration suppression"))
            {
                this.VIBR_AutomaticVibrationSuppression.FFVibrationResonanceFrequency = Math.Abs(e.MajorLocation.X);
            }
            else if (graph.GraphTitle.Contains("Notch filter"))
            {
                this.VIBR_AutomaticTuningOfNotchFilter.CurrentCommandFilterFrequency = Math.Abs(e.MajorLocation.X);
            }
        }
    }
}
