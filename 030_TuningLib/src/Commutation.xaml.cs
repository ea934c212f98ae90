/*
 * Runs the commutation tuning page: it keeps a set of controller parameters in step with their
 * edit controls, polls live status values, and starts the commutation run. Setting Axis calls
 * Connect, which starts status polling, builds the parameter-to-control map and uploads the
 * current values; the upload-ended handler then turns on selection tracking. Edits colour a
 * control RoyalBlue and clear m_IsCanExitTool, which IsDataChanged reports; upload, download,
 * errors and the offline load set it back. Apply and Perform both download the map, but Perform
 * also sets a flag so the download-ended handler sends the start command afterward. Offline,
 * readPar merges a template section with a chosen parameter file, and writeTB fills the controls
 * in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using UIDataControlsInteractionWithController;
using GeneralServices;
using StatusesLibrary;
using System.Windows.Threading;
using SelneNia;
using GeneralServicesForTools;
using IxveDor;
using Communication;



namespace TuningLib
{
    public partial class Commutation : UserControl, SubToolInterface
    {
        #region Member variebles
        /// <summary>
        /// Raised after the uploader finishes and the combo boxes have been normalised, so the host
        /// sees the page's final state.
        /// </summary>
        public event SimpleEvent UploadEndedEvent; 
        /// <summary>
        /// Raised from DownloadEndedEventHandler before any commutation start command is sent.
        /// </summary>
        public event SimpleEvent DownloadEndedEvent; 
        /// <summary>
        /// Raised for uploader, downloader and service errors and for communicator errors; every
        /// path except the communicator one also sets m_IsCanExitTool back to true.
        /// </summary>
        public event SimpleEvent ErrorEvent;

        GeneralServices.TuningTabsType m_TabToShow;
  
        /// <summary>
        /// Parameter names to upload and download, rebuilt by InitCommandList on each Connect and
        /// paired with m_CommandStringToControl.
        /// </summary>
        List<string> m_CommandsList;
        Dictionary<string, Control> m_CommandStringToControl;
        /// <summary>
        /// True when the page holds no unsent edits; edit handlers clear it, and upload, download,
        /// errors and writeTB set it again, and IsDataChanged returns its negation.
        /// </summary>
        bool m_IsCanExitTool;
        /// <summary>
        /// Filled by Register in the constructor and passed to every Send so replies reach
        /// DalvaTroCommunicatorEvent.
        /// </summary>
        UInt64 m_CommunicatorId;
        /// <summary>
        /// False while an upload is running, so ComboBox_SelectionChanged ignores the selection
        /// changes that the upload itself causes.
        /// </summary>
        bool m_IsInitiated;

        /// <summary>
        /// Live values polled by m_StatusHandler; every entry must also be a key in
        /// m_StatusesCommandStringToTextBox, which names the box that shows it.
        /// </summary>
        List<string> m_StatusesCommandsList;
        Dictionary<string, Control> m_StatusesCommandStringToTextBox;
        List<string> m_SupportDataCommandsList;
        StatusHandler m_StatusHandler;
        DataControlsUploader m_DataControlsUploader;

        /// <summary>
        /// Set only by the Perform button; DownloadEndedEventHandler reads it and clears it so the
        /// start command goes out once per press.
        /// </summary>
        bool m_IsPerformCommutationPressed;

        MotionLib.MotionGeneralServices m_MotionGeneralServices;
        TuningGeneralServices m_TuningGeneralServices;

        #endregion Member variebles

        #region Interface implamentations

        public Commutation()
        {
            InitializeComponent();
            // Item position matches the leading number in each text, so SelectedIndex equals that
            // number; a LanguageType other than 0 or 1 adds no items here.
            if (SelneNia.MainMenu.LanguageType == 0)
            {
                CBOX_CommutationMode.Items.Clear();
                CBOX_CommutationMode.Items.Add("0 - Jump to zero phase");
                CBOX_CommutationMode.Items.Add("1 - Minimal motion");
                CBOX_CommutationMode.Items.Add("2 - Absolute encoder with predefined offset");
                CBOX_CommutationMode.Items.Add("3 - No motion with hall sensor");
                CBOX_CommutationMode.Items.Add("4 - Reserved");
                CBOX_CommutationMode.Items.Add("5 - Jerk Minimal motion");

                TBOX_HallSignals.Items.Clear();
                TBOX_HallSignals.Items.Add("0 - single-ended (or open-collector) Hall signals");
                TBOX_HallSignals.Items.Add("1 - difference Hall signals");

                TBOX_MotorDirPoles.Items.Clear();
                TBOX_MotorDirPoles.Items.Add("0 - half");
                TBOX_MotorDirPoles.Items.Add("1 - one");
            }
            if (SelneNia.MainMenu.LanguageType == 1)
            {
                CBOX_CommutationMode.Items.Clear();
                CBOX_CommutationMode.Items.Add("0 - 跳到零相位");
                CBOX_CommutationMode.Items.Add("1 - 微动模式");
                CBOX_CommutationMode.Items.Add("2 - 绝对式编码器预置角度");
                CBOX_CommutationMode.Items.Add("3 - 增量式编码器（带霍尔）");
                CBOX_CommutationMode.Items.Add("4 - 备用");
                CBOX_CommutationMode.Items.Add("5 - 平滑微动模式");


                TBOX_HallSignals.Items.Clear();
                TBOX_HallSignals.Items.Add("0 - 单端霍尔信号");
                TBOX_HallSignals.Items.Add("1 - 差分霍尔信号");

                TBOX_MotorDirPoles.Items.Clear();
                TBOX_MotorDirPoles.Items.Add("0 - 半个极矩");
                TBOX_MotorDirPoles.Items.Add("1 - 一个极矩");
            }
            // The time box gets this instruction object as its DataContext; the current
            // instruction built next is not attached to any control here.
            MessageHandlingInstructions commutationTime = new MessageHandlingInstructions(10, MessageHandlingInstructionsFactorTypes.DivideByFactor, 10, MessageHandlingInstructionsFactorTypes.DuplicateByFactor, "");
            TBOX_CommutationTime.DataContext = commutationTime;
            MessageHandlingInstructions commutationCurrent = new MessageHandlingInstructions(100, MessageHandlingInstructionsFactorTypes.DuplicateByFactor, 100, MessageHandlingInstructionsFactorTypes.DivideByFactor, "F03");

            m_IsCanExitTool = true;

            // Registers the event handler with the communicator singleton; the returned id tags
            // every later Send from this page.
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);

            // support data list
            m_SupportDataCommandsList = new List<string>();
            m_SupportDataCommandsList.Add("PolePrs".ToUpper());

            // statuses list
            m_StatusesCommandStringToTextBox = new Dictionary<string, Control>();
            // Keys are upper-cased to match the entries of m_StatusesCommandsList; ComtMode[4] is
            // shown here in the read-only box, while InitCommandList binds the same parameter to
            // the editable _1 box.
            m_StatusesCommandStringToTextBox.Add("StatReg".ToUpper(), TBOX_CommutationStatus);
            m_StatusesCommandStringToTextBox.Add("Pos".ToUpper(), TBOX_POS);
            m_StatusesCommandStringToTextBox.Add("EncDir".ToUpper(), TBOX_PosReverse);
            m_StatusesCommandStringToTextBox.Add("ComtMode[4]".ToUpper(), TBOX_AbsoluteEncReadingAt0);
            m_StatusesCommandStringToTextBox.Add("MotorHallStat".ToUpper(), TBOX_MotorHallStat);
            m_StatusesCommandStringToTextBox.Add("HallStatData[1]".ToUpper(), TBOX_ActuallHallState1);
            m_StatusesCommandStringToTextBox.Add("HallStatData[2]".ToUpper(), TBOX_ActuallHallState2);
            m_StatusesCommandStringToTextBox.Add("HallStatData[3]".ToUpper(), TBOX_ActuallHallState3);
            m_StatusesCommandStringToTextBox.Add("HallStatData[4]".ToUpper(), TBOX_ActuallHallState4);
            m_StatusesCommandStringToTextBox.Add("HallStatData[5]".ToUpper(), TBOX_ActuallHallState5);
            m_StatusesCommandStringToTextBox.Add("HallStatData[6]".ToUpper(), TBOX_ActuallHallState6);

            m_StatusesCommandsList = new List<string>();
            m_StatusesCommandsList.Add("StatReg".ToUpper());
            m_StatusesCommandsList.Add("Pos".ToUpper());
            m_StatusesCommandsList.Add("EncDir".ToUpper());
            m_StatusesCommandsList.Add("ComtMode[4]".ToUpper());
            m_StatusesCommandsList.Add("MotorHallStat".ToUpper());
            m_StatusesCommandsList.Add("HallStatData[1]".ToUpper());
            m_StatusesCommandsList.Add("HallStatData[2]".ToUpper());
            m_StatusesCommandsList.Add("HallStatData[3]".ToUpper());
            m_StatusesCommandsList.Add("HallStatData[4]".ToUpper());
            m_StatusesCommandsList.Add("HallStatData[5]".ToUpper());
            m_StatusesCommandsList.Add("HallStatData[6]".ToUpper());

            // Stored before the StatusHandler is built, and the handler is given the same setting
            // key.
            SettingsHandler.Instance.SetSettingsData("Tune_Commutation_StatusItemsUpdate", "0.5");
            m_StatusHandler = new StatusHandler(m_StatusesCommandsList, m_StatusesCommandStringToTextBox,
                 null, null, "Tune_Commutation_StatusItemsUpdate", null, null, null, false, 0);


            m_IsInitiated = false;
            // One uploader lives for the page's lifetime, so its event handlers are attached once
            // here; downloaders are created fresh for each download.
            m_DataControlsUploader = new DataControlsUploader();
            m_DataControlsUploader.UploadingEndedEvent += UploadEndedEventHandler;
            m_DataControlsUploader.ErrorEvent += ErrorEventHandler;

            m_MotionGeneralServices = new MotionLib.MotionGeneralServices();
            m_MotionGeneralServices.ErrorEvent += ErrorEventHandler;
            m_MotionGeneralServices.ServiceEndedEvent += ServiceEndedEvent;


            m_TuningGeneralServices = new TuningGeneralServices();
            m_TuningGeneralServices.ErrorEvent += ErrorEventHandler;
            m_TuningGeneralServices.ServiceEndedEvent += ServiceEndedEvent;


            // Does no motion flags
            m_IsPerformCommutationPressed = false;
        }

        /// <summary>
        /// Shared between readPar and writeTB: entry i holds the display value for the i-th line of
        /// the template section, and the array stays filled between calls.
        /// </summary>
        string[] TB = new string[50];

        /// <summary>
        /// Called every time Axis is set to a non-empty value; with no current connection it does
        /// nothing, so polling and upload never start.
        /// </summary>
        public void Connect()
        {
            CommHandler connHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (connHandler == null)
                return;

            m_StatusHandler.Connect();
            
            // A reconnect must not carry over an unfinished Perform request into the next
            // download.
            m_IsPerformCommutationPressed = false;
            // The map must be rebuilt before the upload because StartUploadingData reads
            // m_CommandsList and m_CommandStringToControl.
            InitCommandList();
            StartUploadingData();
        }

        /// <summary>
        /// Clears the controls listed in the maps built by the last Connect, stops polling and
        /// disconnects the uploader, leaving the page with no pending edits.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            DataControlsClear dataControlsClear = new DataControlsClear();
            dataControlsClear.StartClear(m_CommandsList, m_CommandStringToControl);

            m_IsCanExitTool = true;

            m_IsPerformCommutationPressed = false;
            m_StatusHandler.Disconnect(false);

            m_DataControlsUploader.Disconnect();   
        }

        /// <summary>
        /// Polling stops only when leaving is allowed; with unsent edits the page stays live and
        /// the host is told false.
        /// </summary>
        public bool IsCanExitPage()
        {
            if (m_IsCanExitTool)
                m_StatusHandler.Disconnect(false);
            return m_IsCanExitTool;
        }

        public bool IsDataChanged()
        {
            return !m_IsCanExitTool;
        }

        public void Close()
        {
            m_StatusHandler.Disconnect(false);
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
            return false;
        }
 
        public void AxisChanged(string axis)
        {
        }

        public void ViewChanged(string newView)
        {
        }

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        /// <summary>
        /// Offline only: it returns at once when online or when no offline file is chosen.
        /// </summary>
        private void readPar()
        {
            if (Log4NetWrapper.Instance.OffLine_File == ""||Log4NetWrapper.Instance.OnLine)
            {
                return;
            }

            string[] parLines = new string[50];
            string[] parKeys = new string[50];
            string parLine;
            int errorCounter = 0;
            int IndexNumber = 0;
            string offLineLine = "";
            string offLineKey, offLineValue;
            string path = System.Windows.Forms.Application.StartupPath + "\\PcSuiteData\\par.txt";
            StreamReader parFile = new StreamReader(path);
            StreamReader offLineFile = new StreamReader(Log4NetWrapper.Instance.OffLine_File);

            // Skips the template up to its "#[Commutation]" header; a template without that header
            // ends the method with the controls unchanged.
            while (true)
            {
                string line = parFile.ReadLine();
                if (line == "#[Commutation]")
                    break;
                if (line == null)
                {
                    parFile.Close();
                    offLineFile.Close();
                    return;
                }
            }

            IndexNumber = 0;

            // Reads each "left=right" line of the section into TB (left) and parKeys (right) until the
            // file ends or a line containing "#" starts the next section; entry order here is the
            // order writeTB later uses.
            do
            {
                parLines[IndexNumber] = parFile.ReadLine();
                parLine = parLines[IndexNumber];
                if (parLine == null)
                    break;
                if (parLine.Contains("#"))
                    break;
                String[] substrings = parLine.Split('=');
                TB[IndexNumber] = substrings[0];
                parKeys[IndexNumber] = substrings[1];
                IndexNumber++;
            }
            while (true);

            IndexNumber = 0;

            // For each "key=value" line of the offline file whose key appears in parKeys, the matching
            // TB entry is replaced; for example, a template line "a=b" stores "a" in TB and "b" in
            // parKeys, and a file line "b=7" then turns that TB entry into "7".
            while (true)
            {
                offLineLine = offLineFile.ReadLine();
                if (offLineLine == null)
                    break;
                // Empty lines are skipped; a line without '=' makes substrings[1] throw, and the
                // catch counts it.
                if (offLineLine != "")
                {
                    try
                    {
                        String[] substrings = offLineLine.Split('=');
                        offLineKey = substrings[0];
                        offLineValue = substrings[1];
                        if (parKeys.Contains(offLineKey))
                        {
                            while (true)
                            {
                                if (parKeys[IndexNumber] == offLineKey)
                                {
                                    TB[IndexNumber] = offLineValue;
                                    IndexNumber = 0;
                                    break;//因为是要完全一一对应的，所以当找到那个相同的值就把它改为新值，退出循环，继续往下判断。
                                }
                                IndexNumber++;
                            }
                        }
                    }
                    catch
                    {
                        // More than 51 unparsable lines are taken as the wrong file: the user is
                        // told, the offline file path is cleared, and no control is changed.
                        if (errorCounter > 50)
                        {
                            MessageBox.Show("文件选择有误，请重新选择");
                            Log4NetWrapper.Instance.OffLine_File = ""; 
                            parFile.Close();
                            offLineFile.Close();
                            return;
                        }
                        errorCounter ++;
                    }
                }
            }
            parFile.Close();
            offLineFile.Close();
            // Any value still containing "_" is shown as "***"; the scan stops at the first null
            // entry, just after the last line read from the section.
            IndexNumber = 0;
            while (true)
            {
                if (TB[IndexNumber] == null)
                    break;
                if (TB[IndexNumber].Contains("_"))
                    TB[IndexNumber] = "***";
                IndexNumber++;
            }

            writeTB();
            m_IsCanExitTool = true;
        }
        /// <summary>
        /// Fills the controls from TB in a fixed order, so the template section must list its lines
        /// in exactly this order, with the commutation mode eleventh.
        /// </summary>
        private void writeTB()
        {
            int i = 0;
            TBOX_HallSignals.Text               = TB[i++];
            TBOX_MotorDirPoles.Text             = TB[i++];
            TBOX_CommutationTime.Text           = TB[i++];
            TBOX_CommutationIncrement.Text      = TB[i++];
            TBOX_AbsoluteEncReadingAt0_1.Text   = TB[i++];
            TBOX_CommutationCurrent.Text        = TB[i++];
            TBOX_EndCurrent.Text                = TB[i++];
            TBOX_CommutationGain.Text           = TB[i++];
            TBOX_Ki.Text                        = TB[i++];
            TBOX_CommutatWave.Text              = TB[i++];
            // The mode entry must be a whole number, because it is converted with Convert.ToInt16
            // and used directly as the SelectedIndex.
            CBOX_CommutationMode.SelectedIndex = Convert.ToInt16(TB[i++]);
            // Setting the texts above fires the TextChanged handlers, which clear m_IsCanExitTool,
            // so it is set back after all of them have run.
            m_IsCanExitTool = true;
        }
        // Implementamtion
        private void InitCommandList()
        {
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();

            Services services = new Services();
            services.AddToMessagesList("HSignalType", TBOX_HallSignals, false, ref m_CommandsList, ref m_CommandStringToControl);
            services.AddToMessagesList("MotorDirPoles", TBOX_MotorDirPoles, false, ref m_CommandsList, ref m_CommandStringToControl);
            services.AddToMessagesList("EncDir", CHECK_PosReverse, false, ref m_CommandsList, ref m_CommandStringToControl);

            // ComtMode indices are mapped to separate controls in the order they appear on the
            // page; ComtMode[5] is absent because it serves only as the start-command target on
            // some product types.
            services.AddToMessagesList("ComtMode[1]", CBOX_CommutationMode, false, ref m_CommandsList, ref m_CommandStringToControl);
            services.AddToMessagesList("ComtMode[3]", TBOX_CommutationTime, false, ref m_CommandsList, ref m_CommandStringToControl);
            services.AddToMessagesList("ComtMode[2]", TBOX_CommutationIncrement, false, ref m_CommandsList, ref m_CommandStringToControl);
            services.AddToMessagesList("ComtMode[4]", TBOX_AbsoluteEncReadingAt0_1, false, ref m_CommandsList, ref m_CommandStringToControl);
            services.AddToMessagesList("ComtMode[6]", TBOX_CommutationCurrent, false, ref m_CommandsList, ref m_CommandStringToControl);
            services.AddToMessagesList("ComtMode[7]", TBOX_EndCurrent, false, ref m_CommandsList, ref m_CommandStringToControl);
            services.AddToMessagesList("ComtMode[8]", TBOX_CommutationGain, false, ref m_CommandsList, ref m_CommandStringToControl);
            services.AddToMessagesList("ComtMode[9]", TBOX_Ki, false, ref m_CommandsList, ref m_CommandStringToControl);
            services.AddToMessagesList("ComtMode[11]", TBOX_CommutatWave, false, ref m_CommandsList, ref m_CommandStringToControl);
            services.AddToMessagesList("ComtDelay", TBOX_ComtDelay, false, ref m_CommandsList, ref m_CommandStringToControl);

        }
        /// <summary>
        /// Marshals onto each control's dispatcher, so the handler works even when the uploader
        /// ends on a non-UI thread.
        /// </summary>
        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            CBOX_CommutationMode.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                // An out-of-range selection is shown as index 6; StartDownloading turns 6 back
                // into -1 before the next download.
                if(CBOX_CommutationMode.SelectedIndex<0 || CBOX_CommutationMode.SelectedIndex>6)
                {
                    CBOX_CommutationMode.SelectedIndex = 6;
                }
                CBOX_CommutationMode.Foreground = Brushes.Black;
            }));
            TBOX_HallSignals.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                if (TBOX_HallSignals.SelectedIndex <0 || TBOX_HallSignals.SelectedIndex>1)
                {
                    TBOX_HallSignals.SelectedIndex = -1;
                }
                TBOX_HallSignals.Foreground = Brushes.Black;
            }));
            TBOX_MotorDirPoles.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                if (TBOX_MotorDirPoles.SelectedIndex <0 || TBOX_MotorDirPoles.SelectedIndex>1)
                {
                    TBOX_MotorDirPoles.SelectedIndex = -1;
                }
                TBOX_MotorDirPoles.Foreground = Brushes.Black;
            }));

            // Turns on selection tracking only now, after the upload has set every control, so
            // those programmatic changes are not counted as edits.
            m_IsInitiated = true;
            m_IsCanExitTool = true;

            if (UploadEndedEvent != null)
                UploadEndedEvent(sender, e);

        }

        /// <summary>
        /// Normalises the combo boxes as after an upload, but resets the colour only of those whose
        /// selection was out of range.
        /// </summary>
        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            CBOX_CommutationMode.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                if (CBOX_CommutationMode.SelectedIndex < 0 || CBOX_CommutationMode.SelectedIndex > 6)
                {
                    CBOX_CommutationMode.SelectedIndex = 6;
                    CBOX_CommutationMode.Foreground = Brushes.Black;
                }
            }));
            TBOX_HallSignals.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                if (TBOX_HallSignals.SelectedIndex < 0 || TBOX_HallSignals.SelectedIndex > 1)
                {
                    TBOX_HallSignals.SelectedIndex = -1;
                    TBOX_HallSignals.Foreground = Brushes.Black;
                }
            }));
            TBOX_MotorDirPoles.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                if (TBOX_MotorDirPoles.SelectedIndex < 0 || TBOX_MotorDirPoles.SelectedIndex > 1)
                {
                    TBOX_MotorDirPoles.SelectedIndex = -1;
                    TBOX_MotorDirPoles.Foreground = Brushes.Black;
                }
            }));

            m_IsCanExitTool = true;
  
            if (DownloadEndedEvent != null)
                DownloadEndedEvent(sender, e);

            // Sending the start command only here, after the download has ended, makes the
            // controller run with the parameters just written.
            if (m_IsPerformCommutationPressed)
            {
                m_IsPerformCommutationPressed = false;
                CommHandler commHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
                if (commHandler == null)
                    return;
                string commandToSend = "";
                
                // The target index depends on the product type: 1 writes ComtMode[1], and any
                // other type writes ComtMode[5]; the value is the same in both cases.
                if (ControllerIdentityContainer.Instance.ProductType == 1)
                {
                    commandToSend = Axis + "ComtMode[1]=1282\r";
                }
                else
                {
                    commandToSend = Axis + "ComtMode[5]=1282\r";
                }
                
                DalvaTroCommunicator.Instance.Send(m_CommunicatorId, commandToSend, commHandler, 3500);
            }
        }
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCanExitTool = true;

            if (ErrorEvent != null)
                ErrorEvent(sender, e);
        }
        /// <summary>
        /// Shared by both service objects; only replies to a message containing ComtMode[4] are
        /// used, and their text is trimmed of '\r' and '&gt;' before display, so "12345\r&gt;"
        /// shows as "12345".
        /// </summary>
        private void ServiceEndedEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            if (e.MessageSend.Contains("ComtMode[4]"))
            {
                TBOX_AbsoluteEncReadingAt0.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    TBOX_AbsoluteEncReadingAt0.Text = e.MessageFromController.Trim('\r', '>');
                    TBOX_AbsoluteEncReadingAt0.Foreground = Brushes.Black;
                }));
            }
        }

        private void StartUploadingData()
        {
            // Clearing this first stops the selection changes caused by the upload from marking
            // controls as edited.
            m_IsInitiated = false;

            string controllerAxis = Axis;
            // Single-axis controllers leave Axis empty, so "A" is used instead.
            if (controllerAxis == null || controllerAxis == "")
                controllerAxis = "A"; // one axis controller
            
            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, controllerAxis);
        }

        private void StartDownloading()
        {
            // Index 6 is the out-of-range value shown after an upload; setting it to -1 keeps it
            // from being downloaded as a real mode.
            CBOX_CommutationMode.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                if (CBOX_CommutationMode.SelectedIndex == 6)
                    CBOX_CommutationMode.SelectedIndex = -1;
            }));
            TBOX_HallSignals.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                if (TBOX_HallSignals.SelectedIndex == 3)
                    TBOX_HallSignals.SelectedIndex = -1;
            }));
            TBOX_MotorDirPoles.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                if (TBOX_MotorDirPoles.SelectedIndex == 3)
                    TBOX_MotorDirPoles.SelectedIndex = -1;
            }));
            // A new downloader is made for each call, so handlers attached here belong only to
            // this download.
            DataControlsDownloader dataControlsDownloader = new DataControlsDownloader();
            dataControlsDownloader.DownloadingEndedEvent += DownloadEndedEventHandler;
            dataControlsDownloader.ErrorEvent += ErrorEventHandler;

            string controllerAxis = Axis;
            if (controllerAxis == null || controllerAxis == "")
                controllerAxis = "A"; // one axis controller
            
            dataControlsDownloader.StartDownloading(m_CommandsList, m_CommandStringToControl, controllerAxis);
        }

        public void BTN_CancelChanges_Click()
        {
            StartUploadingData();
        }
        /// <summary>
        /// Clears the Perform flag so a plain apply writes the parameters without sending the start
        /// command.
        /// </summary>
        public void BTN_ApplyChanges_Click()
        {
            m_IsPerformCommutationPressed = false;
            StartDownloading();
        }
        public void BTN_OffLine_Click()
        {
            readPar();
        }

         #region Interface Implementations

         // One axis controllers - leave as empty, in two axis controllers retun the correct command
        string m_Axis;
        /// <summary>
        /// Setting it to null or empty is ignored; any other value, including the current one,
        /// triggers a full Connect and upload.
        /// </summary>
        public string Axis
        {
            set
            {
                if (value == null || value == "")
                    return;
                m_Axis = value;
                Connect();
            }
            get
            {
                return m_Axis;
            }
        }

        /// <summary>
        /// Holds the tab to show as an int, cast to and from TuningTabsType without a range check.
        /// </summary>
        public int MoreData // Data relevant for tabControl, tabItem (commutation)
        {
            get 
            {
                return (int)m_TabToShow;
            }
            set
            {
                // Tab to show
                m_TabToShow = (GeneralServices.TuningTabsType)value;
            }
        }

        #endregion Interface Implementations

 
        #endregion Interface Implementations

        #region Message Hadling

        #region Incoming messages

        private void HandleReceivedMessage(DalvaTroCommunicatorEventArgs e)
        {
        }

        /// <summary>
        /// Arrived messages go to HandleReceivedMessage, which does nothing, so replies to the
        /// start command are not inspected; errors raise ErrorEvent with this page as sender.
        /// </summary>
        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    HandleReceivedMessage(e);
                    break;
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    if(ErrorEvent!=null)
                        ErrorEvent(this, new SimpleEvent_EventArgs());
                    break;
            }
        }

        #endregion Incoming messages

        #region Changing properties

        /// <summary>
        /// Colours the changed combo box and updates the exit flag, then shows the fields that
        /// belong to the current mode.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored until the first upload has ended.
            if (m_IsInitiated == false)
                return;
            Control control = sender as Control;
            if (control == null)
                return;
            // A single-item combo box is not treated as editable, so it is never marked as
            // changed.
            if (control is ComboBox && (control as ComboBox).Items.Count == 1)
                return;

            // "Not supported" or empty text is not an edit, so the control stays black and leaving
            // is allowed.
            if ((control as ComboBox).Text == "Not supported" || (control as ComboBox).Text == "")
            {
                control.Foreground = Brushes.Black;
                m_IsCanExitTool = true;
            }
            else
            {
                control.Foreground = Brushes.RoyalBlue;
                m_IsCanExitTool = false;
            }

            // Mode 0 shows only the time and increment fields, mode 1 shows only the current, gain
            // and Ki fields, and modes 2 and 3 hide all of them; any other mode leaves visibility
            // unchanged.
            if (CBOX_CommutationMode.SelectedIndex == 0)
            {
                Label10.Visibility = Visibility.Visible;
                Label12.Visibility = Visibility.Visible;
                TBOX_CommutationTime.Visibility = Visibility.Visible;
                TBOX_CommutationIncrement.Visibility = Visibility.Visible;
                Label20.Visibility = Visibility.Hidden;
                Label22.Visibility = Visibility.Hidden;
                Label23.Visibility = Visibility.Hidden;
                TBOX_CommutationCurrent.Visibility = Visibility.Hidden;
                TBOX_EndCurrent.Visibility = Visibility.Hidden;
                Label30.Visibility = Visibility.Hidden;
                Label31.Visibility = Visibility.Hidden;
                TBOX_CommutationGain.Visibility = Visibility.Hidden;
                TBOX_Ki.Visibility = Visibility.Hidden;
            }
            else if (CBOX_CommutationMode.SelectedIndex == 1)
            {
                Label10.Visibility = Visibility.Hidden;
                Label12.Visibility = Visibility.Hidden;
                TBOX_CommutationTime.Visibility = Visibility.Hidden;
                TBOX_CommutationIncrement.Visibility = Visibility.Hidden;
                Label20.Visibility = Visibility.Visible;
                Label22.Visibility = Visibility.Visible;
                Label23.Visibility = Visibility.Visible;
                TBOX_CommutationCurrent.Visibility = Visibility.Visible;
                TBOX_EndCurrent.Visibility = Visibility.Visible;
                Label30.Visibility = Visibility.Visible;
                Label31.Visibility = Visibility.Visible;
                TBOX_CommutationGain.Visibility = Visibility.Visible;
                TBOX_Ki.Visibility = Visibility.Visible;
            }
            else if (CBOX_CommutationMode.SelectedIndex == 2)
            {
                Label10.Visibility = Visibility.Hidden;
                Label12.Visibility = Visibility.Hidden;
                TBOX_CommutationTime.Visibility = Visibility.Hidden;
                TBOX_CommutationIncrement.Visibility = Visibility.Hidden;
                Label20.Visibility = Visibility.Hidden;
                Label22.Visibility = Visibility.Hidden;
                Label23.Visibility = Visibility.Hidden;
                TBOX_CommutationCurrent.Visibility = Visibility.Hidden;
                TBOX_EndCurrent.Visibility = Visibility.Hidden;
                Label30.Visibility = Visibility.Hidden;
                Label31.Visibility = Visibility.Hidden;
                TBOX_CommutationGain.Visibility = Visibility.Hidden;
                TBOX_Ki.Visibility = Visibility.Hidden;
            }
            else if (CBOX_CommutationMode.SelectedIndex == 3)
            {
                Label10.Visibility = Visibility.Hidden;
                Label12.Visibility = Visibility.Hidden;
                TBOX_CommutationTime.Visibility = Visibility.Hidden;
                TBOX_CommutationIncrement.Visibility = Visibility.Hidden;
                Label20.Visibility = Visibility.Hidden;
                Label22.Visibility = Visibility.Hidden;
                Label23.Visibility = Visibility.Hidden;
                TBOX_CommutationCurrent.Visibility = Visibility.Hidden;
                TBOX_EndCurrent.Visibility = Visibility.Hidden;
                Label30.Visibility = Visibility.Hidden;
                Label31.Visibility = Visibility.Hidden;
                TBOX_CommutationGain.Visibility = Visibility.Hidden;
                TBOX_Ki.Visibility = Visibility.Hidden;
            }


        }

        /// <summary>
        /// Tab and either Shift key are ignored so that moving focus with the keyboard does not mark a box
        /// as edited; read-only boxes are ignored as well.
        /// </summary>
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.LeftShift || e.Key == Key.RightShift)
                return;
            Control control = sender as Control;
            if (control == null)
                return;
            if (control is TextBox && (control as TextBox).IsReadOnly == true)
                return;

            control.Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;
        }

        #endregion Changing properties

        #region Buttons

        /// <summary>
        /// Downloads every mapped parameter first; the flag makes DownloadEndedEventHandler send
        /// the start command once that download ends.
        /// </summary>
        private void BTN_PerformCommutation_Click(object sender, RoutedEventArgs e)
        {
            // No motion affect. It's part of apply button
            m_IsPerformCommutationPressed = true;
            StartDownloading();
        }

        #endregion Buttons

        /// <summary>
        /// CommutBegin is called before MotorOn, so the commutation step is requested before the
        /// motor is enabled.
        /// </summary>
        private void BTN_MotorOn_Click(object sender, RoutedEventArgs e)
        {

            m_TuningGeneralServices.CommutBegin(Axis);
            m_MotionGeneralServices.MotorOn(Axis);
        }

        /// <summary>
        /// The page's BTN_MotorOn button is wired to this handler, so clicking it calls
        /// GetComtMode5 and not the motor-on sequence.
        /// </summary>
        private void BTN_CurrTestOn_Click(object sender, RoutedEventArgs e)
        {
            m_TuningGeneralServices.GetComtMode5(Axis, true);
        }

        private void BTN_MotorOff_Click(object sender, RoutedEventArgs e)
        {
            m_MotionGeneralServices.MotorOff(Axis);
        }

        /// <summary>
        /// Mirrors the polled EncDir value into the check box: "0" unchecks it, and any other text,
        /// including empty, checks it.
        /// </summary>
        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TBOX_PosReverse.Text == "0")
                CHECK_PosReverse.IsChecked = false;
            else
                CHECK_PosReverse.IsChecked = true;

        }

        /// <summary>
        /// The null check covers the event firing while the XAML is loading, before the _1 box
        /// declared later in the markup has been assigned.
        /// </summary>
        private void CBOX_CommutationMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (TBOX_AbsoluteEncReadingAt0_1 != null)
            {
                // Modes 0 and 1 show the live reading and copy it into the hidden editable box, so
                // a download sends the current reading as the offset; other modes let the user
                // type the offset.
                if (CBOX_CommutationMode.SelectedIndex == 0 || CBOX_CommutationMode.SelectedIndex == 1)
                {
                    TBOX_AbsoluteEncReadingAt0_1.Visibility = Visibility.Hidden;
                    TBOX_AbsoluteEncReadingAt0.Visibility = Visibility.Visible;
                    TBOX_AbsoluteEncReadingAt0_1.Text = TBOX_AbsoluteEncReadingAt0.Text;
                }
                else
                {
                    TBOX_AbsoluteEncReadingAt0.Visibility = Visibility.Hidden;
                    TBOX_AbsoluteEncReadingAt0_1.Visibility = Visibility.Visible;
                }

                // Mode 5 hides every tuning field and both offset boxes and shows only the delay
                // field; all other modes show the tuning fields and hide the delay field.
                if (CBOX_CommutationMode.SelectedIndex == 5)
                {
                    Label12.Visibility = Visibility.Hidden;
                    TBOX_CommutationIncrement.Visibility = Visibility.Hidden;
                    Label20.Visibility = Visibility.Hidden;
                    TBOX_CommutationCurrent.Visibility = Visibility.Hidden;
                    Label23.Visibility = Visibility.Hidden;
                    Label22.Visibility = Visibility.Hidden;
                    TBOX_EndCurrent.Visibility = Visibility.Hidden;
                    label1.Visibility = Visibility.Hidden;
                    Label30.Visibility = Visibility.Hidden;
                    TBOX_CommutationGain.Visibility = Visibility.Hidden;
                    Label31.Visibility = Visibility.Hidden;
                    TBOX_Ki.Visibility = Visibility.Hidden;
                    Label32.Visibility = Visibility.Hidden;
                    TBOX_CommutatWave.Visibility = Visibility.Hidden;
                    Label10.Visibility = Visibility.Hidden;
                    TBOX_CommutationTime.Visibility = Visibility.Hidden;
                    label2.Visibility = Visibility.Hidden;
                    Label33.Visibility = Visibility.Hidden;
                    TBOX_AbsoluteEncReadingAt0.Visibility = Visibility.Hidden;
                    TBOX_AbsoluteEncReadingAt0_1.Visibility = Visibility.Hidden;
                    label3.Visibility = Visibility.Visible;
                    label4.Visibility = Visibility.Visible;
                    TBOX_ComtDelay.Visibility = Visibility.Visible;
                }
                else
                {
                    Label12.Visibility = Visibility.Visible;
                    TBOX_CommutationIncrement.Visibility = Visibility.Visible;
                    Label20.Visibility = Visibility.Visible;
                    TBOX_CommutationCurrent.Visibility = Visibility.Visible;
                    Label23.Visibility = Visibility.Visible;
                    Label22.Visibility = Visibility.Visible;
                    TBOX_EndCurrent.Visibility = Visibility.Visible;
                    label1.Visibility = Visibility.Visible;
                    Label30.Visibility = Visibility.Visible;
                    TBOX_CommutationGain.Visibility = Visibility.Visible;
                    Label31.Visibility = Visibility.Visible;
                    TBOX_Ki.Visibility = Visibility.Visible;
                    Label32.Visibility = Visibility.Visible;
                    TBOX_CommutatWave.Visibility = Visibility.Visible;


                    TBOX_CommutatWave.Visibility = Visibility.Visible;
                    Label10.Visibility = Visibility.Visible;
                    TBOX_CommutationTime.Visibility = Visibility.Visible;
                    label2.Visibility = Visibility.Visible;
                    Label33.Visibility = Visibility.Visible;

                    label3.Visibility = Visibility.Hidden;
                    label4.Visibility = Visibility.Hidden;
                    TBOX_ComtDelay.Visibility = Visibility.Hidden;
                }

            }



            // Unlike ComboBox_SelectionChanged, this marks the mode as edited even during an
            // upload; UploadEndedEventHandler afterwards restores the colour and the exit flag.
            Control control = sender as Control;
            if (control == null)
                return;
            if (control is ComboBox && (control as ComboBox).Items.Count == 1)
                return;

            control.Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;
        }

        /// <summary>
        /// Keeps the editable offset equal to the polled reading while mode 0 or 1 is selected, so
        /// every status update also changes the value that would be downloaded.
        /// </summary>
        private void TBOX_AbsoluteEncReadingAt0_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TBOX_AbsoluteEncReadingAt0_1 != null)
            {
                if (CBOX_CommutationMode.SelectedIndex == 0 || CBOX_CommutationMode.SelectedIndex == 1)
                {
                    TBOX_AbsoluteEncReadingAt0_1.Text = TBOX_AbsoluteEncReadingAt0.Text;
                }
            }
        }

        /// <summary>
        /// Also fires for text set by code, such as uploads or writeTB, so those values turn blue
        /// too; only the text "Not supported" counts as unchanged.
        /// </summary>
        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            Control control = sender as Control;
            if (control == null)
                return;

            if ((control as TextBox).Text != "Not supported")
            {
                control.Foreground = Brushes.RoyalBlue;
                m_IsCanExitTool = false;
            }
            else
            {
                control.Foreground = Brushes.Black;
                m_IsCanExitTool = true;
            }
        }

        /// <summary>
        /// Any change of selection here marks the control as edited, even during an upload, except
        /// for a single-item combo box.
        /// </summary>
        private void TBOX_MotorDirPoles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Control control = sender as Control;
            if (control == null)
                return;
            if (control is ComboBox && (control as ComboBox).Items.Count == 1)
                return;

            control.Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;
        }

        /// <summary>
        /// Does nothing; edits in the offset box are tracked by its TextChanged handler.
        /// </summary>
        private void TBOX_AbsoluteEncReadingAt0_1_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Does nothing, so changing the Hall signal type does not colour the control or clear the
        /// exit flag.
        /// </summary>
        private void TBOX_HallSignals_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Same rule as TextChanged; the box gets its own handler because it is also the target of
        /// the copy from the live reading, which therefore marks it as edited.
        /// </summary>
        private void TBOX_AbsoluteEncReadingAt0_1_TextChanged(object sender, TextChangedEventArgs e)
        {

            Control control = sender as Control;
            if (control == null)
                return;

            if ((control as TextBox).Text != "Not supported")
            {
                control.Foreground = Brushes.RoyalBlue;
                m_IsCanExitTool = false;
            }
            else
            {
                control.Foreground = Brushes.Black;
                m_IsCanExitTool = true;
            }
        }

     
    }

      #endregion Message Hadling


 
}
