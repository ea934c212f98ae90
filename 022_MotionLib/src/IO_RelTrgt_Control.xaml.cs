/*
 * A WPF sub-tool page for one axis that edits relative or absolute target settings and a table of
 * trigger-driven moves, then moves them to and from the controller. Connect, or setting Axis,
 * builds the mnemonic-to-control map and starts an upload; the end of that upload is forwarded and
 * then leads to the table step. Apply sends the controls and then the table, and Cancel uploads
 * again. button1_Click sends only the controls painted RoyalBlue, then rebuilds the table for the
 * chosen mode and loads its rows. All handlers share m_IsCanExitTool: edits set it false, and
 * finished uploads, downloads, errors and offline loads set it true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using Communication;
using GeneralServices;
using GeneralServicesForTools;
using StatusesLibrary;
using Microsoft.Win32;
using UIDataControlsInteractionWithController;
using BraroFen;
using SelneNia;
using DataRecordingLibrary;

namespace MotionLib
{
    /// <summary>
    /// Interaction logic for IO_RelTrget_Control.xaml
    /// </summary>
    public partial class IO_RelTrgt_Control : UserControl, SubToolInterface
    {

        #region Enents

        /// <summary>
        /// Raised when the control values finish uploading and again when a table upload finishes;
        /// m_IsCanExitTool is set to true before each raise.
        /// </summary>
        public event SimpleEvent UploadEndedEvent;
        /// <summary>
        /// Raised when the control download ends and again when the table download that follows it
        /// ends.
        /// </summary>
        public event SimpleEvent DownloadEndedEvent;
        /// <summary>
        /// Forwards errors from m_MotionGeneralServices, from both data-control transfer objects
        /// and from the table uploader and downloader.
        /// </summary>
        public event SimpleEvent ErrorEvent;

        #endregion

        #region Private Fields

        /// <summary>
        /// Only stored and read back through MoreData.
        /// </summary>
        private TuningTabsType m_TabToShow;
        /// <summary>
        /// Mnemonics to transfer, rebuilt by InitCommandList or InitCommandListAbs; until one of
        /// those runs, this field and the map below are null.
        /// </summary>
        private List<string> m_CommandsList;
        /// <summary>
        /// Maps each mnemonic to the control that shows its value; the uploader, the downloader and
        /// DataControlsClear all read it together with m_CommandsList.
        /// </summary>
        private Dictionary<string, Control> m_CommandStringToControl;
        /// <summary>
        /// Clean flag: true means no pending edits. Edit handlers clear it, and IsDataChanged
        /// returns its negation.
        /// </summary>
        private bool m_IsCanExitTool;
        /// <summary>
        /// Left empty here and handed to m_StatusHandler at construction, together with the map
        /// below.
        /// </summary>
        private List<string> m_StatusesCommandsList;
        private Dictionary<string, Control> m_StatusesCommandStringToTextBox;
        /// <summary>
        /// Started by Connect; stopped by Disconnect, Close, and IsCanExitPage when the page is
        /// clean.
        /// </summary>
        private StatusHandler m_StatusHandler;
        /// <summary>
        /// One shared instance for every control upload; its UploadingEndedEvent leads into
        /// UploadEndedEventHandler.
        /// </summary>
        private DataControlsUploader m_DataControlsUploader;
        /// <summary>
        /// Set only through Axis, which ignores null and empty values; the transfer methods use "A"
        /// while it is still unset.
        /// </summary>
        private string m_Axis;
        /// <summary>
        /// Table mode picked in button1_Click from CBOX_RelToAbs_Switch: 0 for relative columns, 1
        /// for absolute. The dispatched delegate reads it to build the table.
        /// </summary>
        private int Type;
        /// <summary>
        /// Sends single values straight to the controller from button1_Click.
        /// </summary>
        private MotionGeneralServices m_MotionGeneralServices;
        /// <summary>
        /// Replaced by every Init_Table call, which also swaps it into TABLE_Container, so any
        /// reference held elsewhere goes stale.
        /// </summary>
        private SimpleTable m_SimpleTable;
        /// <summary>
        /// True from Init_Table until TableUploadEndedEvent finishes, so that
        /// TableCellBeginEditEventHandler ignores edits before the first rows arrive.
        /// </summary>
        private bool m_IsFirstUpload;
        /// <summary>
        /// A new uploader is created for every table upload, and its events are hooked each time.
        /// </summary>
        private TableDataUploader m_DataUploader;
        private TableDataDownloader m_DataDownloader;
        /// <summary>
        /// Six mnemonics, three for the rising edge and then three for the falling edge. This list
        /// decides which table data the uploader and downloader exchange.
        /// </summary>
        private List<string> m_TableCommandsList;

        #endregion

        /// <summary>
        /// 50 slots shared by readPar and writeTB. Slot 0 feeds TBOX_EncoderModulusRange, and slot
        /// 1 is the selected index of CBOX_RelToAbs_Switch.
        /// </summary>
        string[] TB = new string[50];

        #region Constructors

        public IO_RelTrgt_Control()
        {
            // The leading digit of each combo item equals its index, and that index is the value
            // sent to the controller. A LanguageType other than 0 or 1 leaves the items untouched
            // here.
            InitializeComponent();
            if (MainMenu.LanguageType == 0)
            {
                CBOX_RelToAbs_Switch.Items.Clear();
                CBOX_RelToAbs_Switch.Items.Add("0 - RelTrgt Control");
                CBOX_RelToAbs_Switch.Items.Add("1 - AbsTrgt Control");

                CBOX_AbsModeSwitch.Items.Clear();
                CBOX_AbsModeSwitch.Items.Add("0 - AbsTrgt Control One");
                CBOX_AbsModeSwitch.Items.Add("1 - AbsTrgt Control Two");
                CBOX_AbsModeSwitch.Items.Add("2 - AbsTrgt Control Three");
            }
            if (MainMenu.LanguageType == 1)
            {
                CBOX_RelToAbs_Switch.Items.Clear();
                CBOX_RelToAbs_Switch.Items.Add("0 - 相对位置控制");
                CBOX_RelToAbs_Switch.Items.Add("1 - 绝对位置控制");

                CBOX_AbsModeSwitch.Items.Clear();
                CBOX_AbsModeSwitch.Items.Add("0 - 绝对位置控制正方向运转");
                CBOX_AbsModeSwitch.Items.Add("1 - 绝对位置控制反方向运转");
                CBOX_AbsModeSwitch.Items.Add("2 - 绝对位置控制正反方向运转");
            }

            // Services are hooked before use so that button1_Click's direct writes report their
            // errors through ErrorEvent.
            m_MotionGeneralServices = new MotionGeneralServices();
            m_MotionGeneralServices.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            m_MotionGeneralServices.ServiceEndedEvent +=
                new IxveDor.DalvaTroCommunicatorEvent(ServiceEndedEvent);

            // The page starts clean, so it can be left before any edit.
            m_IsCanExitTool = true;

            m_StatusesCommandStringToTextBox = new Dictionary<string, Control>();
            m_StatusesCommandsList = new List<string>();
            // The update interval is stored under this key before the StatusHandler is built,
            // because the handler is given the same key name.
            SettingsHandler.Instance.SetSettingsData("Tune_Commutation_StatusItemsUpdate", "0.5");

            // The status lists are still empty at this point and nothing is added to them in this
            // control.
            m_StatusHandler = new StatusHandler(m_StatusesCommandsList, m_StatusesCommandStringToTextBox, null, null,
                                                "Tune_Commutation_StatusItemsUpdate", null, null, null, false,
                                                0);

            m_DataControlsUploader = new DataControlsUploader();
            m_DataControlsUploader.UploadingEndedEvent += new SimpleEvent(UploadEndedEventHandler);
            m_DataControlsUploader.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            // Builds a first table, with absolute columns and no falling-edge columns, so that
            // m_SimpleTable exists before InitCommandList sets its row count. No rows are added
            // here.
            Init_Table(false, 1);
        }

        #endregion

        #region SubToolInterface Private Fields


        /// <summary>
        /// Does nothing while there is no current connection. Otherwise it starts status polling,
        /// rebuilds the relative command list and uploads the control values. The Axis setter calls
        /// this as well.
        /// </summary>
        public void Connect()
        {
            Communication.CommHandler connectionHandler =
                   Communication.ConnHandlerList.Instance.GetConnection(
                       Communication.ConnHandlerList.Instance.CurrentConnectionIndex);

            if (connectionHandler == null)
            {
                return;
            }

            m_StatusHandler.Connect();

            // Always the relative list here, whatever mode the combo shows; button1_Click switches
            // to InitCommandListAbs for absolute mode.
            InitCommandList();

            // Completion comes back through UploadEndedEventHandler, which then starts the table
            // step.
            StartUploadingData();
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            // Clears every control listed in the current map, marks the page clean and stops both
            // status polling and the uploader.
            UIDataControlsInteractionWithController.DataControlsClear cls =
                new UIDataControlsInteractionWithController.DataControlsClear();

            cls.StartClear(m_CommandsList, m_CommandStringToControl);

            m_IsCanExitTool = true;
            m_StatusHandler.Disconnect(false);
            m_DataControlsUploader.Disconnect();
        }

        /// <summary>
        /// Asking has a side effect: when the page is clean, status polling is stopped before true
        /// is returned.
        /// </summary>
        public bool IsCanExitPage()
        {
            if (m_IsCanExitTool)
            {
                m_StatusHandler.Disconnect(false);
            }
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

        /// <summary>
        /// The host's axis combo is hidden; the axis arrives only through the Axis property.
        /// </summary>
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
        /// 读取参数
        /// </summary>
        private void readPar()
        {
            // Runs only offline: an offline file must be chosen and OnLine must be false; in any
            // other state the method returns with nothing changed.
            if (Log4NetWrapper.Instance.OffLine_File == ""
                   || Log4NetWrapper.Instance.OnLine == true)
            {
                return;
            }

            //该子工具参数路径
            string[] SUB_DOC = new String[50];
            string[] SUB_MNEMONIC = new String[50];
            string TP;
            //参数文件路径
            string Par_File_Path;
            //跳出循环标识（选择文件有误）
            int IndexX = 0;

            int WR_INDX = 0;
            string MNEMONIC = "";
            string VALUE = "";

            string KEY = "";

            // par.txt describes which entries belong to which page; the offline file holds the
            // values.
            Par_File_Path = System.Windows.Forms.Application.StartupPath + "\\PcSuiteData\\par.txt";


            // Both readers are opened up front, so each early return below closes them itself.
            System.IO.StreamReader s1 = new System.IO.StreamReader(Par_File_Path);
            System.IO.StreamReader s2 = new System.IO.StreamReader(Log4NetWrapper.Instance.OffLine_File);
            // Skips par.txt up to this page's section header. If the file ends first, both files
            // are closed and the window keeps its current values.
            while (true)
            {
                string sr = s1.ReadLine();
                if (sr == "#[IO_RelTrgt_Control]")
                {
                    break;
                }
                else if (sr == null)
                {
                    s1.Close();
                    s2.Close();
                    return;

                }
            }

            TP = "";
            WR_INDX = 0;
            // Reads section lines until end of file or the next line containing '#'. Each "a=b"
            // line puts "a" into TB and "b" into SUB_MNEMONIC at the same index, so the two arrays
            // stay aligned by position.
            while (true)
            {
                SUB_DOC[WR_INDX] = s1.ReadLine();
                TP = SUB_DOC[WR_INDX];
                if (TP == null || TP.Contains("#") == true)
                {
                    s1.Close();
                    break;
                }
                else
                {
                    string[] mnemonicKey = TP.Split('=');
                    TB[WR_INDX] = mnemonicKey[0];
                    SUB_MNEMONIC[WR_INDX] = mnemonicKey[1];
                }
                WR_INDX++;
            }

            // Reads the offline file as KEY=VALUE lines and skips empty lines. A KEY found in
            // SUB_MNEMONIC writes VALUE into TB at that index, so a repeated key keeps its last
            // value. Keys with no match are ignored.
            WR_INDX = 0;
            while (true)
            {
                MNEMONIC = s2.ReadLine();
                if (MNEMONIC == null)
                {
                    s2.Close();
                    break;
                }
                else if (MNEMONIC == "")
                {

                }
                else
                {
                    // A line without '=' throws on keyValue[1] and lands in the catch. After more
                    // than 50 such lines, the offline file is treated as the wrong file: its path
                    // is cleared and reading stops without updating the window.
                    try
                    {
                        string[] keyValue = MNEMONIC.Split('=');
                        KEY = keyValue[0];
                        VALUE = keyValue[1];
                        if (SUB_MNEMONIC.Contains<string>(KEY))
                        {
                            // A linear search from index 0; the Contains check above guarantees a
                            // match. WR_INDX goes back to 0 after the match so the next key also
                            // searches from the start.
                            while (true)
                            {
                                if (SUB_MNEMONIC[WR_INDX] == KEY)
                                {
                                    TB[WR_INDX] = VALUE;
                                    WR_INDX = 0;
                                    break;
                                }

                                WR_INDX++;
                            }
                        }
                    }
                    catch
                    {
                        if (IndexX > 50)
                        {
                            System.Windows.MessageBox.Show("文件选择有误，请重新选择");
                            Log4NetWrapper.Instance.OffLine_File = "";
                            s2.Close();
                            return;

                        }
                        IndexX++;

                    }

                }

            }

            // Walks TB up to the first null slot and turns any entry containing '_' into "***";
            // writeTB later shows such entries as -1.
            WR_INDX = 0;
            while (true)
            {
                if (TB[WR_INDX] == null)
                {
                    break;
                }
                if (TB[WR_INDX].Contains("_") == true)
                {
                    TB[WR_INDX] = "***";
                }
                WR_INDX++;
            }

            //窗口数据显示
            writeTB();

            // The page counts as clean after loading, because these values came from a file rather
            // than from the user.
            m_IsCanExitTool = true;
        }

        /// <summary>
        /// Slot 0 is copied before the "***" replacement, so a marked modulus shows as "***" in the
        /// text box. Slot 1 shows as -1 after it. Example: slot 1 "***" becomes "-1", and
        /// SelectedIndex -1 clears the combo's selection. A non-numeric slot 1 makes
        /// Convert.ToInt16 throw.
        /// </summary>
        private void writeTB()
        {
            int WR_INDX = 0;
            TBOX_EncoderModulusRange.Text = TB[WR_INDX++];
            for (int BRT = 0; BRT < 50; BRT++)
            {
                if (TB[BRT] == "***")
                {
                    TB[BRT] = "-1";
                }
            }
            CBOX_RelToAbs_Switch.SelectedIndex = System.Convert.ToInt16(TB[WR_INDX++]);

            // Reset after the assignments above, so that change handlers set off by them don't
            // leave the page marked as changed.
            m_IsCanExitTool = true;
        }

        private void InitCommandList()
        {
            // Fresh list and map each time, so a later call replaces any earlier binding rather
            // than adding duplicates to it.
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();

            UIDataControlsInteractionWithController.Services communicationServices =
                new UIDataControlsInteractionWithController.Services();

            communicationServices.AddToMessagesList("RelSwitchAbs", CBOX_RelToAbs_Switch, false, ref m_CommandsList,
                                                    ref m_CommandStringToControl);

            communicationServices.AddToMessagesList("ModRev", TBOX_EncoderModulusRange, false, ref m_CommandsList,
                                                    ref m_CommandStringToControl);

            communicationServices.AddToMessagesList("ModRevON", CHECK_ModRevON, false, ref m_CommandsList,
                                                    ref m_CommandStringToControl);

            communicationServices.AddToMessagesList("ModMode", CBOX_AbsModeSwitch, false, ref m_CommandsList,
                                                    ref m_CommandStringToControl);

            m_TableCommandsList = new List<string>();

            // Table mnemonics are set only when the controller's message data knows RInputTrigger.
            // The lookup is upper-case because both AllMessagesMnemonic and MnemonicToData are
            // queried with the upper-case name.
            if ((ControllerMessagesDataContainer.Instance != null) &&
                (ControllerMessagesDataContainer.Instance.AllMessagesMnemonic != null) &&
                (ControllerMessagesDataContainer.Instance.AllMessagesMnemonic.Contains("RInputTrigger".ToUpper())))
            {
                ControllerMessagesData mmd = ControllerMessagesDataContainer.Instance.MnemonicToData["RInputTrigger".ToUpper()];
                // RInputTrigger's MaxArrayIndex becomes the row count of the table that is current
                // at this moment.
                m_SimpleTable.NumberOfRows = mmd.MaxArrayIndex;

                m_TableCommandsList.Clear();

                m_TableCommandsList.Add("RInputTrigger");
                m_TableCommandsList.Add("RMoveRelTrgt");
                m_TableCommandsList.Add("RMoveRelSpeed");

                m_TableCommandsList.Add("FInputTrigger");
                m_TableCommandsList.Add("FMoveRelTrgt");
                m_TableCommandsList.Add("FMoveRelSpeed");

            }
            else//屏蔽之后配置的table
            {
                // Without that message the table is emptied and m_TableCommandsList stays empty.
                m_SimpleTable.NumberOfRows = 0;
                m_SimpleTable.DeleteAllRow();
            }
        }

        /// <summary>
        /// Runs after the control upload ends and uses Dispatcher.Invoke so that it touches the
        /// combo on its UI thread.
        /// </summary>
        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            CBOX_RelToAbs_Switch.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate
                    {
                        if (CBOX_RelToAbs_Switch.Tag != null)
                        {
                            // The Tag is cast to double, so any other Tag type throws here.
                            // Example: a Tag of 5.0 is outside 0..3, so index 1 is selected and
                            // the text is painted black; a Tag of 2.0 leaves the combo as it is.
                            double cc = (double)CBOX_RelToAbs_Switch.Tag;
                            if (cc < 0 || cc > 3)
                            {
                                CBOX_RelToAbs_Switch.SelectedIndex = 1;
                                CBOX_RelToAbs_Switch.Foreground = System.Windows.Media.Brushes.Black;
                            }
                        }
                        else
                        {

                        }



                    }
                ));

            // Marked clean and forwarded before the table step, so hosts receive UploadEndedEvent
            // once for the controls and once more from TableUploadEndedEvent.
            m_IsCanExitTool = true;
            if(UploadEndedEvent != null)
            {
                UploadEndedEvent(sender, e);
            }

            CBOX_RelToAbs_Switch.Dispatcher.Invoke(
              System.Windows.Threading.DispatcherPriority.Normal,
              new Action(
                  delegate
                  {
                      StartUploading_Table();
                  }
              ));


        }

        /// <summary>
        /// Runs after the control download. It marks the page clean, forwards the event and then
        /// downloads the table on the UI thread, which produces a second DownloadEndedEvent from
        /// TableDownloadEndedEvent.
        /// </summary>
        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCanExitTool = true;
            if(DownloadEndedEvent != null)
            {
                DownloadEndedEvent(sender, e);
            }

            TABLE_Container.Dispatcher.Invoke(
             System.Windows.Threading.DispatcherPriority.Normal,
             new Action(
                 delegate
                 {
                     StartDownloading_Table();
                 }
             ));
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if(ErrorEvent != null)
            {
                ErrorEvent(sender, e);
            }
        }

        private void ServiceEndedEvent(object sender, IxveDor.DalvaTroCommunicatorEventArgs e)
        {

        }

        /// <summary>
        /// Starts uploading all parameters from controller.
        /// </summary>
        private void StartUploadingData()
        {
            // An unset axis falls back to "A"; StartDownloading applies the same rule.
            string axis = this.Axis;
            if ((axis == null) || (axis == ""))
            {
                axis = "A";
            }

            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, axis);
        }
        
        private void StartDownloading()
        {
            
            // A new downloader on every Apply. Its handlers belong to that instance only, so
            // earlier downloaders are not re-triggered.
            DataControlsDownloader dwnl = new DataControlsDownloader();

            dwnl.DownloadingEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            dwnl.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            string axis = this.Axis;
            if ((axis == null) || (axis == ""))
            {
                axis = "A";
            }

            dwnl.StartDownloading(m_CommandsList, m_CommandStringToControl, axis);
        }


        /// <summary>
        /// Cancel discards local edits by uploading the controller values again.
        /// </summary>
        public void BTN_CancelChanges_Click()
        {
            StartUploadingData();
        }

        /// <summary>
        /// Apply downloads the bound controls and, when that ends, the table.
        /// </summary>
        public void BTN_ApplyChanges_Click()
        {
            StartDownloading();
        }


        /// <summary>
        /// Loads the offline parameter file into the window; readPar does nothing while online.
        /// </summary>
        public void BTN_OffLine_Click()
        {
            readPar();
        }

        #endregion

        #region SubToolInterface Properties

        

        public string Axis
        {
            get
            {
                return m_Axis;
            }

            set
            {
                // Null and empty values are ignored. Any other value reconnects and re-uploads,
                // even when the axis has not changed.
                if ((value == null) || (value == ""))
                {
                    return;
                }

                m_Axis = value;
                Connect();
            }
        }

        public int MoreData
        {
            get
            {
                return (int)m_TabToShow;
            }

            set
            {
                // The integer is cast straight to TuningTabsType with no range check.
                m_TabToShow = (TuningTabsType)value;
            }
        }
        #endregion

        #region Event Handlers

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Tab and LeftShift are used for moving focus, so they don't count as edits.
            if ((e.Key == Key.Tab) || (e.Key == Key.LeftShift))
            {
                return;
            }

            Control cntrl = sender as Control;
            if (cntrl == null)
            {
                return;
            }

            // Read-only text boxes can't be edited, so key presses in them don't make the page
            // dirty.
            if ((cntrl is TextBox) && ((cntrl as TextBox).IsReadOnly))
            {
                return;
            }

            // RoyalBlue marks a changed value. button1_Click compares it by reference with
            // Brushes.RoyalBlue, so only this brush counts as changed.
            cntrl.Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Control cntrl = sender as Control;
            if (cntrl == null)
            {
                return;
            }

            // "Not supported" and empty text count as no value: black, and the page is clean
            // again. Any other text counts as a user change.
            if ((cntrl as ComboBox).Text == "Not supported" || (cntrl as ComboBox).Text == "")
            {
                cntrl.Foreground = Brushes.Black;
                m_IsCanExitTool = true;
                return;
            }
            else
            {
                cntrl.Foreground = Brushes.RoyalBlue;
                m_IsCanExitTool = false;
            }

        }

        /// <summary>
        /// The sender is cast to TextBox. Any text other than "Not supported", including an empty
        /// box, marks it as changed.
        /// </summary>
        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            Control cntrl = sender as Control;
            if (cntrl == null)
            {
                return;
            }
            if ((cntrl as TextBox).Text != "Not supported")
            {
                cntrl.Foreground = Brushes.RoyalBlue;
                m_IsCanExitTool = false;
            }
            else
            {
                cntrl.Foreground = Brushes.Black;
                m_IsCanExitTool = true;
            }
        }

        private void CHECK_ModRevON_Click(object sender, RoutedEventArgs e)
        {
            CHECK_ModRevON.Foreground = System.Windows.Media.Brushes.RoyalBlue;
            m_IsCanExitTool = false;
        }

        /// <summary>
        /// Each RoyalBlue control is written to the controller on its own and then painted black.
        /// The command lists and the table are then rebuilt for the selected mode, and the table
        /// rows are loaded.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            bool FInputTrigger;

            if (CBOX_RelToAbs_Switch.Foreground == Brushes.RoyalBlue)
            {
                m_MotionGeneralServices.RelToAbs_Switch(Axis, this.CBOX_RelToAbs_Switch.SelectedIndex);
                CBOX_RelToAbs_Switch.Foreground = Brushes.Black;
            }
            if (TBOX_EncoderModulusRange.Foreground == Brushes.RoyalBlue)
            {
                m_MotionGeneralServices.EncoderModulusRange(Axis, this.TBOX_EncoderModulusRange.Text);
                TBOX_EncoderModulusRange.Foreground = Brushes.Black;
            }
            if (CBOX_AbsModeSwitch.Foreground == Brushes.RoyalBlue)
            {
                m_MotionGeneralServices.AbsModeSwitch(Axis, this.CBOX_AbsModeSwitch.SelectedIndex);
                CBOX_AbsModeSwitch.Foreground = Brushes.Black;
            }
            // Table width follows the column count: six 80-wide columns need 480, and three need
            // 240.
            if (CHK_FInputTrigger.IsChecked == true)
            {
                TABLE_Container.Width = 540;
            }
            else
            {
                TABLE_Container.Width = 270;
            }

            // InitCommandList or InitCommandListAbs sets the row count on the table that is
            // current now. Init_Table then replaces that table, so the new table's rows come only
            // from AddRow in Uploading_Table.
            if (this.CBOX_RelToAbs_Switch.SelectedIndex == 0)
            {
                this.InitCommandList();
                Type = 0;
            }
            else if (this.CBOX_RelToAbs_Switch.SelectedIndex == 1)
            {
                this.InitCommandListAbs();
                Type = 1;
            }
            else
            {
                // Any other index, such as -1 for no selection, builds an empty relative table and
                // skips the upload.
                Init_Table(false, 0);
                this.TABLE_Container.Width = 270;
                return;
            }

            //实现table存表一步一步加载
            this.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate
                    {
                        // Falling-edge columns are added only when the checkbox is ticked.
                        if (CHK_FInputTrigger.IsChecked == true)
                        {
                            FInputTrigger = true;
                        }
                        else
                        {
                            FInputTrigger = false;
                        }
                        Init_Table(FInputTrigger, Type);
                        // CBOX_Num's text is the number of rows to create and upload; text that is
                        // not a number makes Convert.ToInt32 throw.
                        this.Uploading_Table(CBOX_Num.Text);
                    }
                ));
        }

        /// <summary>
        /// Same control bindings as InitCommandList, but the table mnemonics use the absolute
        /// target and speed entries.
        /// </summary>
        private void InitCommandListAbs()
        {
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();

            UIDataControlsInteractionWithController.Services communicationServices =
                new UIDataControlsInteractionWithController.Services();

            communicationServices.AddToMessagesList("RelSwitchAbs", CBOX_RelToAbs_Switch, false, ref m_CommandsList,
                                                    ref m_CommandStringToControl);

            communicationServices.AddToMessagesList("ModRev", TBOX_EncoderModulusRange, false, ref m_CommandsList,
                                                    ref m_CommandStringToControl);

            communicationServices.AddToMessagesList("ModRevON", CHECK_ModRevON, false, ref m_CommandsList,
                                                    ref m_CommandStringToControl);

            communicationServices.AddToMessagesList("ModMode", CBOX_AbsModeSwitch, false, ref m_CommandsList,
                                                    ref m_CommandStringToControl);

            m_TableCommandsList = new List<string>();

            if ((ControllerMessagesDataContainer.Instance != null) &&
                (ControllerMessagesDataContainer.Instance.AllMessagesMnemonic != null) &&
                (ControllerMessagesDataContainer.Instance.AllMessagesMnemonic.Contains("RInputTrigger".ToUpper())))
            {
                ControllerMessagesData mmd = ControllerMessagesDataContainer.Instance.MnemonicToData["RInputTrigger".ToUpper()];
                m_SimpleTable.NumberOfRows = mmd.MaxArrayIndex;

                m_TableCommandsList.Clear();

                m_TableCommandsList.Add("RInputTrigger");
                m_TableCommandsList.Add("RMoveAbsTrgt");
                m_TableCommandsList.Add("RMoveAbsSpeed");

                m_TableCommandsList.Add("FInputTrigger");
                m_TableCommandsList.Add("FMoveAbsTrgt");
                m_TableCommandsList.Add("FMoveAbsSpeed");

            }
            else//屏蔽之后配置的table
            {
                m_SimpleTable.NumberOfRows = 0;
                m_SimpleTable.DeleteAllRow();
            }
        }

        private void CBOX_RelToAbs_Switch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Control cntrl = sender as Control;
            if (cntrl == null)
            {
                return;
            }

            // Same clean/dirty rule as ComboBox_SelectionChanged, followed by the visibility
            // switch for the chosen mode.
            if ((cntrl as ComboBox).Text == "Not supported" || (cntrl as ComboBox).Text == "")
            {
                cntrl.Foreground = Brushes.Black;
                m_IsCanExitTool = true;
            }
            else
            {
                cntrl.Foreground = Brushes.RoyalBlue;
                m_IsCanExitTool = false;
            }
            // Absolute mode shows the absolute-mode selector and hides the modulus controls, and
            // relative mode does the reverse. Any other index leaves visibility as it was. Hidden
            // keeps the controls' layout space.
            if (CBOX_RelToAbs_Switch.SelectedIndex == 1)
            {
                CBOX_AbsModeSwitch.Visibility = System.Windows.Visibility.Visible;
                LB_AbsModeSwitch.Visibility = System.Windows.Visibility.Visible;
                LB_EncoderModulusRange.Visibility = System.Windows.Visibility.Hidden;
                CHECK_ModRevON.Visibility = System.Windows.Visibility.Hidden;
                TBOX_EncoderModulusRange.Visibility = System.Windows.Visibility.Hidden;
                LB_counts.Visibility = System.Windows.Visibility.Hidden;
            }
            else if (CBOX_RelToAbs_Switch.SelectedIndex == 0)
            {
                CBOX_AbsModeSwitch.Visibility = System.Windows.Visibility.Hidden;
                LB_AbsModeSwitch.Visibility = System.Windows.Visibility.Hidden;
                LB_EncoderModulusRange.Visibility = System.Windows.Visibility.Visible;
                CHECK_ModRevON.Visibility = System.Windows.Visibility.Visible;
                TBOX_EncoderModulusRange.Visibility = System.Windows.Visibility.Visible;
                LB_counts.Visibility = System.Windows.Visibility.Visible;
            }

        }

        #endregion

        #region Table Handlers

        /// <summary>
        /// Builds a new table and makes it TABLE_Container's only child. Columns are the rising
        /// trigger, a target (relative for t 0, absolute for t 1, none otherwise) and a speed;
        /// three falling-edge columns follow when FInputTrigger is true. A LanguageType other than
        /// 0 or 1 yields no columns.
        /// </summary>
        private void Init_Table(bool FInputTrigger, int t)
        {
            // Set so that begin-edit events fired while the table is filled are ignored until
            // TableUploadEndedEvent clears the flag.
            m_IsFirstUpload = true; //pay attention

            m_SimpleTable = new SimpleTable();
            m_SimpleTable.SetCellEndEditHandler((TableCellEndEditEventHandler));
            m_SimpleTable.SetCellBeginEditHandler(TableCellBeginEditEventHandler);

            List<SimpleTableColumn> cols = new List<SimpleTableColumn>();

            //各对象赋值
            if (MainMenu.LanguageType == 0)
            {
                //rising
                SimpleTableColumn col = new SimpleTableColumn();
                // ColumnName stays the same in both languages; only ColumnHeader is translated.
                col.ColumnName = "RInputTrigger";
                col.ColumnHeader = "RInputTrigger";
                col.IsCanResize = false;
                cols.Add(col);

                if (t == 0)
                {
                    col = new SimpleTableColumn();
                    col.ColumnName = "RMoveRelTrgt";
                    col.ColumnHeader = "RMoveRelTrgt";
                    col.IsCanResize = false;
                    cols.Add(col);
                }
                else if (t == 1)
                {
                    col = new SimpleTableColumn();
                    col.ColumnName = "RMoveAbsTrgt";
                    col.ColumnHeader = "RMoveAbsTrgt";
                    col.IsCanResize = false;
                    cols.Add(col);
                }

                col = new SimpleTableColumn();
                col.ColumnName = "RMoveRelSpeed";
                col.ColumnHeader = "RMoveRelSpeed";
                col.IsCanResize = false;
                cols.Add(col);

                if (FInputTrigger == true)
                {
                    //falling
                    col = new SimpleTableColumn();
                    col.ColumnName = "FInputTrigger";
                    col.ColumnHeader = "FInputTrigger";
                    col.IsCanResize = false;
                    cols.Add(col);

                    if (t == 0)
                    {
                        col = new SimpleTableColumn();
                        col.ColumnName = "FMoveRelTrgt";
                        col.ColumnHeader = "FMoveRelTrgt";
                        col.IsCanResize = false;
                        cols.Add(col);
                    }
                    else if (t == 1)
                    {
                        col = new SimpleTableColumn();
                        col.ColumnName = "RMoveAbsTrgt";
                        col.ColumnHeader = "RMoveAbsTrgt";
                        col.IsCanResize = false;
                        cols.Add(col);
                    }

                    col = new SimpleTableColumn();
                    col.ColumnName = "FMoveRelSpeed";
                    col.ColumnHeader = "FMoveRelSpeed";
                    col.IsCanResize = false;
                    cols.Add(col);
                }
            }
            else if (MainMenu.LanguageType == 1)
            {

                //rising
                SimpleTableColumn col = new SimpleTableColumn();
                col.ColumnName = "RInputTrigger";
                col.ColumnHeader = "上升沿触发";
                col.IsCanResize = false;
                cols.Add(col);

                if (t == 0)
                {
                    col = new SimpleTableColumn();
                    col.ColumnName = "RMoveRelTrgt";
                    col.ColumnHeader = "相对位置";
                    col.IsCanResize = false;
                    cols.Add(col);
                }
                else if (t == 1)
                {
                    col = new SimpleTableColumn();
                    col.ColumnName = "RMoveAbsTrgt";
                    col.ColumnHeader = "绝对位置";
                    col.IsCanResize = false;
                    cols.Add(col);
                }

                col = new SimpleTableColumn();
                col.ColumnName = "RMoveRelSpeed";
                col.ColumnHeader = "速度";
                col.IsCanResize = false;
                cols.Add(col);

                if (FInputTrigger == true)
                {
                    //falling
                    col = new SimpleTableColumn();
                    col.ColumnName = "FInputTrigger";
                    col.ColumnHeader = "下降沿触发";
                    col.IsCanResize = false;
                    cols.Add(col);

                    if (t == 0)
                    {
                        col = new SimpleTableColumn();
                        col.ColumnName = "RMoveRelTrgt";
                        col.ColumnHeader = "相对位置";
                        col.IsCanResize = false;
                        cols.Add(col);

                    }
                    else if (t == 1)
                    {
                        col = new SimpleTableColumn();
                        col.ColumnName = "RMoveAbsTrgt";
                        col.ColumnHeader = "绝对位置";
                        col.IsCanResize = false;
                        cols.Add(col);

                    }
                    col = new SimpleTableColumn();
                    col.ColumnName = "FMoveRelSpeed";
                    col.ColumnHeader = "速度";
                    col.IsCanResize = false;
                    cols.Add(col);
                }
            }

            m_SimpleTable.ColumnsList = cols;
            m_SimpleTable.IsRowResizable = false;
            m_SimpleTable.IsRowHeaderVisible = false;
            m_SimpleTable.IsMultiSelectAllowed = false;

            // NumberOfColumns reflects ColumnsList as set just above; each column is fixed at 80
            // wide.
            for (int i = 0; i < m_SimpleTable.NumberOfColumns; i++)
            {
                m_SimpleTable.SetColumnWidth(i, 80);
            }

            //staff to table
            m_SimpleTable.IsAllowAddRow(false);
            m_SimpleTable.IsAllowDeleteRow(false);
            m_SimpleTable.SetTableTextAlignment(System.Windows.Forms.DataGridViewContentAlignment.MiddleRight);


            this.TABLE_Container.Child = m_SimpleTable;

        }

        private void StartUploading_Table()
        {
        }

        /// <summary>
        /// The row count is given both to the uploader and to AddRow, so that cells exist before
        /// results arrive. Handlers are hooked before Start so the end and error events can't be
        /// missed.
        /// </summary>
        private void Uploading_Table(string num)
        {
            m_DataUploader = new TableDataUploader(m_TableCommandsList, Convert.ToInt32(num));
            m_SimpleTable.AddRow(Convert.ToInt32(num));

            m_DataUploader.UploadEndedEvent += new SimpleEvent(TableUploadEndedEvent);
            m_DataUploader.ErrorEvent += new SimpleEvent(TableDataHandlingErrorEvent);

            m_DataUploader.Start();
        }

        private void StartDownloading_Table()
        {
            // Filled inside the synchronous Invoke below, so it is set before the loop reads it.
            List<List<String>> tableData = null;

            m_DataDownloader = new TableDataDownloader(m_TableCommandsList);
            m_DataDownloader.DownloadEndedEvent += new SimpleEvent(TableDownloadEndedEvent);
            m_DataDownloader.ErrorEvent += new SimpleEvent(TableDataHandlingErrorEvent);

            this.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate
                    {
                        tableData = m_SimpleTable.GetTableTexts();
                    }
                ));

            // Assumes GetTableTexts returned at least NumberOfRows rows. Each cell is reset to
            // black before sending, so only cells reported by a new error turn red.
            for (int row = 0; row < m_SimpleTable.NumberOfRows; row++)
            {
                List<String> rowData = tableData[row];

                for (int col = 0; col < m_SimpleTable.NumberOfColumns; col++)
                {
                    // Invoke is synchronous, so the delegate sees the current row and col before
                    // the loop moves on.
                    this.Dispatcher.Invoke(
                        System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(
                            delegate
                            {
                                m_SimpleTable.SetCellForeColor(row, col,
                                                            System.Windows.Media.Colors.Black.A,
                                                            System.Windows.Media.Colors.Black.R,
                                                            System.Windows.Media.Colors.Black.G,
                                                            System.Windows.Media.Colors.Black.B);
                            }
                        ));
                }
            }




            // The downloader takes the cell texts in column order, which matches
            // m_TableCommandsList.
            m_DataDownloader.Start(tableData);



        }

        /// <summary>
        /// Parses the text with GetIntNumber and returns the integer's decimal text. Any parse
        /// exception is swallowed and gives "0"; for example, "abc" returns "0".
        /// </summary>
        private string GetValueDuplicatedBy65536(string valueStr)
        {
            int valueInt = 0;
            try
            {
                valueInt = UIDataControlsInteractionWithController.Services.GetIntNumber(valueStr, "Cell data", true);
            }
            catch
            {

            }
            valueStr = valueInt.ToString();

            return valueStr;
        }

        private void TableUploadEndedEvent(object sender, SimpleEvent_EventArgs e)
        {
            // Loops use the uploader's row and column counts, not the table's, and fill one cell
            // per Invoke with editing off and black text.
            List<List<String>> tableDataWithError = m_DataUploader.TableData;

            for (int row = 0; row < tableDataWithError.Count; row++)
            {
                List<String> theRow = tableDataWithError[row];

                for (int col = 0; col < theRow.Count; col++)
                {
                    this.Dispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(
                    delegate
                    {
                        m_SimpleTable.SetCellEditMode(row, col, false);
                        m_SimpleTable.SetTextToCell(row, col, theRow[col]);
                        m_SimpleTable.SetCellForeColor(row, col,
                                                    System.Windows.Media.Colors.Black.A,
                                                    System.Windows.Media.Colors.Black.R,
                                                    System.Windows.Media.Colors.Black.G,
                                                    System.Windows.Media.Colors.Black.B);
                    }
                    ));
                }
            }
            this.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate
                    {
                        // Selecting the first cell after filling moves the current cell to the
                        // top-left cell.
                        m_SimpleTable.SelectCell(0, 0);
                    }
                ));

            m_IsCanExitTool = true;
            //finish
            if (UploadEndedEvent != null)
            {
                UploadEndedEvent(sender, e);
            }
            // Cleared last, after cells are filled and the event is forwarded; from then on
            // begin-edit events mark the page dirty.
            m_IsFirstUpload = false;
        }

        private void TableDownloadEndedEvent(object sender, SimpleEvent_EventArgs e)
        {
            // After the table download, the current cell moves to the first cell, the page is
            // marked clean and the end is forwarded.
            this.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate
                    {
                        m_SimpleTable.SelectCell(0, 0);
                    }
                ));
            m_IsCanExitTool = true;

            if (DownloadEndedEvent != null)
            {
                DownloadEndedEvent(sender, e);
            }
        }

        private void TableDataHandlingErrorEvent(object sender, SimpleEvent_EventArgs e)
        {
            // A message shaped "row,col" colors that cell red; other shapes only reset the
            // selection. A part that fails to parse becomes 0, so "3,1" marks row 3 column 1, and
            // "x,2" marks row 0 column 2.
            char[] sep = new char[1] { ',' };
            string[] strs = e.Message.Split(sep);
            if (strs.Length == 2)
            {
                int rowIndex;
                int colIndex;
                System.Int32.TryParse(strs[0], out rowIndex);
                System.Int32.TryParse(strs[1], out colIndex);
                this.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate
                    {
                        m_SimpleTable.SetCellForeColor(rowIndex, colIndex,
                                                       System.Windows.Media.Colors.Red.A,
                                                       System.Windows.Media.Colors.Red.R,
                                                       System.Windows.Media.Colors.Red.G,
                                                       System.Windows.Media.Colors.Red.B);
                    }
                ));
            }
            this.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate
                    {
                        m_SimpleTable.SelectCell(0, 0);
                    }
                ));
            // Errors also mark the page clean and end the pending transfer for the host through
            // ErrorEvent.
            m_IsCanExitTool = true;

            if (ErrorEvent != null)
            {
                ErrorEvent(sender, e);
            }
        }

        private void TableCellEndEditEventHandler(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            if (m_SimpleTable.IsClearing)
            {
                return;
            }

            // A null tag means the cell was never opened for editing after the first upload, so
            // there is no baseline to compare with.
            if (m_SimpleTable.GetCellTag(e.RowIndex, e.ColumnIndex) == null)
            {
                return;
            }

            // Blue for an edited value, reset to black below when the text matches the baseline
            // that begin-edit stored in the tag.
            m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex,
                                           System.Windows.Media.Colors.Blue.A,
                                           System.Windows.Media.Colors.Blue.R,
                                           System.Windows.Media.Colors.Blue.G,
                                           System.Windows.Media.Colors.Blue.B);

            string cellText = m_SimpleTable.GetTextFromCell(e.RowIndex, e.ColumnIndex);

            string oldText = m_SimpleTable.GetCellTag(e.RowIndex, e.ColumnIndex) as string;

            if (oldText == cellText)
            {
                m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex,
                                           System.Windows.Media.Colors.Black.A,
                                           System.Windows.Media.Colors.Black.R,
                                           System.Windows.Media.Colors.Black.G,
                                           System.Windows.Media.Colors.Black.B);
            }

            int intValue;
            bool valueValid;

            // Only columns 0 and 1 are checked: text that doesn't parse as Int32 turns red,
            // overriding blue or black. Example: "12.5" in column 1 turns red.
            switch (e.ColumnIndex)
            {
                case 0:

                    valueValid = Int32.TryParse(cellText, out intValue);
                    if (!valueValid)
                    {
                        m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex,
                                                       System.Windows.Media.Colors.Red.A,
                                                       System.Windows.Media.Colors.Red.R,
                                                       System.Windows.Media.Colors.Red.G,
                                                       System.Windows.Media.Colors.Red.B);
                    }
                    break;

                case 1:
                    valueValid = Int32.TryParse(cellText, out intValue);
                    if (!(valueValid))
                    {
                        m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex,
                                                   System.Windows.Media.Colors.Red.A,
                                                   System.Windows.Media.Colors.Red.R,
                                                   System.Windows.Media.Colors.Red.G,
                                                   System.Windows.Media.Colors.Red.B);
                    }
                    break;
            }
        }

        /// <summary>
        /// Before the first upload ends, or while the table clears, nothing is recorded.
        /// </summary>
        private void TableCellBeginEditEventHandler(object sender, System.Windows.Forms.DataGridViewCellCancelEventArgs e)
        {
            if (m_SimpleTable.IsClearing)
            {
                return;
            }

            if (m_IsFirstUpload)
            {
                return;
            }

            // Opening a cell for editing already marks the page dirty and paints it gray.
            m_IsCanExitTool = false;

            m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex,
                                           System.Windows.Media.Colors.Gray.A,
                                           System.Windows.Media.Colors.Gray.R,
                                           System.Windows.Media.Colors.Gray.G,
                                           System.Windows.Media.Colors.Gray.B);

            // The current text is stored in the tag as the baseline that
            // TableCellEndEditEventHandler compares with.
            m_SimpleTable.SetCellTag(e.RowIndex, e.ColumnIndex, m_SimpleTable.GetTextFromCell(e.RowIndex, e.ColumnIndex));
        }

        #endregion


    }
}
