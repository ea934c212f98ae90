/*
 * A WPF page for viewing and editing an axis's homing settings on the controller. On connect it
 * pairs eleven controller command names with its boxes and combos, and uploads their values. Apply
 * downloads them, Cancel uploads them again, and the offline button loads them from a text file
 * through a key map in par.txt. The field m_IsCanExitTool is shared by every handler and tracks
 * unsaved edits. Edit handlers set it false, and connect, disconnect, upload end, download end and
 * offline load set it true. Setting Axis calls Connect, which builds the command list before any
 * upload, download or clear uses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GeneralServicesForTools;
using System.Windows.Threading;
using System.Globalization;
using GeneralServices;
using StatusesLibrary;
using UIDataControlsInteractionWithController;
using System.IO;
using SelneNia;

namespace MotionLib
{
    /// <summary>
    /// Interaction logic for Homing.xaml
    /// </summary>
    public partial class Homing : UserControl, SubToolInterface, CynevexPageCommunicationInterface
    {
        /// <summary>
        /// Raised once an upload has ended and the homing mode combo has been corrected.
        /// DownloadEndedEvent and ErrorEvent likewise pass on download ends and errors from the
        /// uploader, the downloader and the motion services.
        /// </summary>
        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;


        #region Members
        /// <summary>
        /// Offline slots shared by readPar and writeTB. Each index first holds the slot name from
        /// the key map, then the value read for it. The array is never cleared between loads:
        /// readPar rewrites only as many slots as the map section has lines.
        /// </summary>
        string[] TB=new string[50];
        private TuningTabsType m_TabToShow;
        /// <summary>
        /// m_CommandsList and m_CommandStringToControl are rebuilt by InitCommandList on every
        /// Connect. The same pair goes to the uploader, each new downloader and the clearer.
        /// </summary>
        private List<string> m_CommandsList;
        private Dictionary<string, Control> m_CommandStringToControl;
        /// <summary>
        /// True while the page holds no unsaved edit. IsDataChanged returns its negation, and
        /// IsCanExitPage returns it as is.
        /// </summary>
        private bool m_IsCanExitTool;

        /// <summary>
        /// The status keys POS and HOMINGSTAT, upper-cased. The list and the map use the same
        /// strings, so each polled status finds its box.
        /// </summary>
        private List<string> m_StatusesCommandsList;
        private Dictionary<string, Control> m_StatusesCommandStringToTextBox;
        private StatusHandler m_StatusHandler;

        private DataControlsUploader m_DataControlsUploader;

        private MotionGeneralServices m_MotionGeneralServices;
        /// <summary>
        /// The last non-empty axis set through Axis. It is null until the first set, and in that
        /// case uploads and downloads use "A".
        /// </summary>
        private string m_Axis;

        #endregion Members

        /// <summary>
        /// Items are added in order, so each item's index equals its leading number: "17 - ..."
        /// sits at index 17. This lets SelectedIndex stand for the mode number everywhere below.
        /// </summary>
        public Homing()
        {
            this.InitializeComponent();
            // LanguageType 0 fills English text and 1 fills Chinese text. Any other value leaves
            // both combos with the items they have after InitializeComponent.
            if (MainMenu.LanguageType == 0)
            {
                // Index 0 of the home switch combo is the unknown entry, so indexes 1 to 3 are the
                // three listed uses.
                CBOX_HomeSwitchPd.Items.Clear();
                CBOX_HomeSwitchPd.Items.Add("Unkown");
                CBOX_HomeSwitchPd.Items.Add("1 - Homing In Normall");
                CBOX_HomeSwitchPd.Items.Add("2 - Homing In IO Position Control");
                CBOX_HomeSwitchPd.Items.Add("3 - WithOut Homing");
                //Home Mode
                CBOX_HomingMode.Items.Clear();
                // Thirty-nine entries, 0 to 38. UploadEndedEventHandler's range check and the
                // cases in ComboBox_SelectionChanged rely on this range.
                CBOX_HomingMode.Items.Add("0 - Homing Parameter Clear");
                CBOX_HomingMode.Items.Add("1 - Homing on first index mark after disengaging form negative limit");
                CBOX_HomingMode.Items.Add("2 - Homing on first index mark after disengaging form positive limit");
                CBOX_HomingMode.Items.Add("3 - Homing on first index mark after disengaging form home switch(home switch at positive travel)");
                CBOX_HomingMode.Items.Add("4 - Reserved");
                CBOX_HomingMode.Items.Add("5 - Homing on first index mark after disengaging form home switch(home switch at negative travel)");
                CBOX_HomingMode.Items.Add("6 - Reserved");
                CBOX_HomingMode.Items.Add("7 - Homing on first index mark after disengaging form home switch;initial positive motion");
                CBOX_HomingMode.Items.Add("8 - Reserved");
                CBOX_HomingMode.Items.Add("9 - Reserved");
                CBOX_HomingMode.Items.Add("10 - Reserved");
                CBOX_HomingMode.Items.Add("11 - Homing on first index mark after disengaging positive side of home switch;initial negative motion");
                CBOX_HomingMode.Items.Add("12 - Reserved");
                CBOX_HomingMode.Items.Add("13 - Reserved");
                CBOX_HomingMode.Items.Add("14 - Reserved");
                CBOX_HomingMode.Items.Add("15 - Reserved");
                CBOX_HomingMode.Items.Add("16 - Reserved");
                CBOX_HomingMode.Items.Add("17 - Homing on falling edge of negative limit");
                CBOX_HomingMode.Items.Add("18 - Homing on falling edge of positive limit");
                CBOX_HomingMode.Items.Add("19 - Reserved");
                CBOX_HomingMode.Items.Add("20 - Reserved");
                CBOX_HomingMode.Items.Add("21 - Reserved");
                CBOX_HomingMode.Items.Add("22 - Reserved");
                CBOX_HomingMode.Items.Add("23 - Reserved");
                CBOX_HomingMode.Items.Add("24 - Reserved");
                CBOX_HomingMode.Items.Add("25 - Reserved");
                CBOX_HomingMode.Items.Add("26 - Reserved");
                CBOX_HomingMode.Items.Add("27 - Reserved");
                CBOX_HomingMode.Items.Add("28 - Reserved");
                CBOX_HomingMode.Items.Add("29 - Reserved");
                CBOX_HomingMode.Items.Add("30 - Reserved");
                CBOX_HomingMode.Items.Add("31 - Reserved");
                CBOX_HomingMode.Items.Add("32 - Reserved");
                CBOX_HomingMode.Items.Add("33 - Homing on index mark moving negative");
                CBOX_HomingMode.Items.Add("34 - Homing on index mark moving positive");
                CBOX_HomingMode.Items.Add("35 - Declare present position as home");
                CBOX_HomingMode.Items.Add("36 - Homing on first index mark after collisioned negative wall");
                CBOX_HomingMode.Items.Add("37 - Homing on first index mark after collisioned positive wall");
                CBOX_HomingMode.Items.Add("38 - The middle of the two walls is marked as home");
            }
            if (MainMenu.LanguageType == 1)
            {
                CBOX_HomeSwitchPd.Items.Clear();
                CBOX_HomeSwitchPd.Items.Add("未知");
                CBOX_HomeSwitchPd.Items.Add("1 - Homing一般应用");
                CBOX_HomeSwitchPd.Items.Add("2 - Homing在内部点位控制中的应用");
                CBOX_HomeSwitchPd.Items.Add("3 - 无Homing应用");
                //Home Mode
                CBOX_HomingMode.Items.Clear();
                CBOX_HomingMode.Items.Add("0 - Homing参数清零");
                CBOX_HomingMode.Items.Add("1 - 离开负限位后，第一个Index标记为零");
                CBOX_HomingMode.Items.Add("2 - 离开正限位后，第一个Index标记为零");
                CBOX_HomingMode.Items.Add("3 - 离开回零开关后，第一个Index标记为零（正行程回零开关）");
                CBOX_HomingMode.Items.Add("4 - 保留");
                CBOX_HomingMode.Items.Add("5 - 离开回零开关后，第一个Index标记为零（负行程回零开关）");
                CBOX_HomingMode.Items.Add("6 - 保留");
                CBOX_HomingMode.Items.Add("7 - 离开回零开关的负边沿后，第一个Index标记为零，初始正向移动");
                CBOX_HomingMode.Items.Add("8 - 保留");
                CBOX_HomingMode.Items.Add("9 - 保留");
                CBOX_HomingMode.Items.Add("10 - 保留");
                CBOX_HomingMode.Items.Add("11 - 离开回零开关的正边沿后，第一个Index标记为零，初始负向移动");
                CBOX_HomingMode.Items.Add("12 - 保留");
                CBOX_HomingMode.Items.Add("13 - 保留");
                CBOX_HomingMode.Items.Add("14 - 保留");
                CBOX_HomingMode.Items.Add("15 - 保留");
                CBOX_HomingMode.Items.Add("16 - 保留");
                CBOX_HomingMode.Items.Add("17 - 负限位下降沿");
                CBOX_HomingMode.Items.Add("18 - 正限位下降沿");
                CBOX_HomingMode.Items.Add("19 - 保留");
                CBOX_HomingMode.Items.Add("20 - 保留");
                CBOX_HomingMode.Items.Add("21 - 保留");
                CBOX_HomingMode.Items.Add("22 - 保留");
                CBOX_HomingMode.Items.Add("23 - 保留");
                CBOX_HomingMode.Items.Add("24 - 保留");
                CBOX_HomingMode.Items.Add("25 - 保留");
                CBOX_HomingMode.Items.Add("26 - 保留");
                CBOX_HomingMode.Items.Add("27 - 保留");
                CBOX_HomingMode.Items.Add("28 - 保留");
                CBOX_HomingMode.Items.Add("29 - 保留");
                CBOX_HomingMode.Items.Add("30 - 保留");
                CBOX_HomingMode.Items.Add("31 - 保留");
                CBOX_HomingMode.Items.Add("32 - 保留");
                CBOX_HomingMode.Items.Add("33 - 初始负方向运行至Index信号点(偏移位置)");
                CBOX_HomingMode.Items.Add("34 - 初始正方向运行至Index信号点(偏移位置)");
                CBOX_HomingMode.Items.Add("35 - 声明当前位置为零位");
                CBOX_HomingMode.Items.Add("36 - 反向碰撞，第一个Index标记为零");
                CBOX_HomingMode.Items.Add("37 - 正向碰撞，第一个Index标记为零");
                CBOX_HomingMode.Items.Add("38 - 两侧碰撞，中间为零");
            }
            // A newly built page has nothing to save.
            m_IsCanExitTool = true;
   
            // These services start the motor on, motor off and homing commands for the buttons.
            // Their errors go to the same forwarder as the uploader's.
            m_MotionGeneralServices = new MotionGeneralServices();
            m_MotionGeneralServices.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            m_MotionGeneralServices.ServiceEndedEvent += new IxveDor.DalvaTroCommunicatorEvent(ServiceEndedEvent);

            m_StatusesCommandStringToTextBox = new Dictionary<string, Control>();
            ErrorMappingTest test = new ErrorMappingTest();
            m_StatusesCommandStringToTextBox.Add("Pos".ToUpper(), TBOX_POS);
            m_StatusesCommandStringToTextBox.Add("HomingStat".ToUpper(), TBOX_HomingStat);
            m_StatusesCommandsList = new List<string>();
            m_StatusesCommandsList.Add("Pos".ToUpper());
            m_StatusesCommandsList.Add("HomingStat".ToUpper());
            // The last argument is also the settings key read by GetStatusWaitPeriod, so polling
            // and the clearing of the position box go by the same setting.
            m_StatusHandler = new StatusHandler(m_StatusesCommandsList, m_StatusesCommandStringToTextBox, null, null, "StatusesEmbeddedInTools");
            m_StatusHandler.StatusUpdatedEvent += new SimpleEvent(StatusUpdatedEventHandler);

            m_DataControlsUploader = new DataControlsUploader();
            // Only uploads end here. Downloads use a new downloader per Apply, which is wired in
            // StartDownloading.
            m_DataControlsUploader.UploadingEndedEvent += new SimpleEvent(UploadEndedEventHandler);
            m_DataControlsUploader.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            // Only the timeout box gets this object as its DataContext. The factors are passed as
            // given.
            MessageHandlingInstructions setting = new MessageHandlingInstructions(16, MessageHandlingInstructionsFactorTypes.DuplicateByFactor,
                                                                                  16, MessageHandlingInstructionsFactorTypes.DivideByFactor,
                                                                                  "");

            #region  data binding
            TBOX_HomingTimeOutTime.DataContext = setting;

            #endregion
        }

        #region Status
        /// <summary>
        /// Runs each time the status handler reports an update, which can happen off the UI thread,
        /// so the work is sent through the box's dispatcher.
        /// </summary>
        private void StatusUpdatedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            SetHomingContent();
        }
        private void SetHomingContent()
        {
            // The period is read on the calling thread before the Invoke, and the delegate
            // captures it.
            double waitPeriod = GetStatusWaitPeriod();
            int num = 0;
            // Dispatcher.Invoke runs the delegate on the thread that owns TBOX_POS and blocks the
            // caller until it has run.
            TBOX_POS.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                                                        delegate
                                                                        {
                                                                            // A period of 0 clears the position text. A failed
                                                                            // settings read also gives 0.
                                                                            if (waitPeriod == 0)
                                                                                TBOX_POS.Text = "";
                                                                            else
                                                                            {
                                                                                CultureInfo iv = new CultureInfo("en-US");
                                                                                int.TryParse(TBOX_POS.Text, NumberStyles.AllowThousands, iv, out num);
                                                                            }
                                                                        }
                                                                     )
                                             );
        }
        /// <summary>
        /// Returns the stored period. If the settings read throws for any reason it returns 0, so a
        /// missing or bad setting is handled the same as a stored 0.
        /// </summary>
        private double GetStatusWaitPeriod()
        {
            try
            {

                return SettingsHandler.Instance.GetDoubleSettingsData("StatusesEmbeddedInTools");
            }
            catch
            {
                return 0;
            }


        }
        #endregion  Status


        #region Connections Handling

        /// <summary>
        /// Returns at once when there is no connection at the current index; the command list and
        /// the controls then stay as they were. Otherwise it starts status polling, rebuilds the
        /// command list and uploads.
        /// </summary>
        public void Connect()
        {
            Communication.CommHandler commHandler = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
            if (commHandler == null)
                return;

            m_StatusHandler.Connect();

            // Must come before StartUploadingData, which hands the lists built here to the
            // uploader.
            InitCommandList();
            StartUploadingData();
            // A fresh connect counts as clean. The upload end handler sets the flag again when the
            // values arrive.
            m_IsCanExitTool = true;
        }
        /// <summary>
        /// Empties the mapped controls with the list from the last Connect, then stops status
        /// polling and the uploader.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            DataControlsClear clear = new DataControlsClear();
            clear.StartClear(m_CommandsList,m_CommandStringToControl);

            m_IsCanExitTool = true;

            m_StatusHandler.Disconnect(false);
            m_DataControlsUploader.Disconnect();
        }

        /// <summary>
        /// Stops status polling on every call as a side effect, even when it returns false and the
        /// page stays open.
        /// </summary>
        public bool IsCanExitPage()
        {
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


        /// <summary>
        /// AxisChanged and ViewChanged do nothing here, so the axis changes only through the Axis
        /// property.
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
        #endregion Connections Handling

        /// <summary>
        /// Loads box values from the offline file chosen elsewhere, using the "#[Homing]" section
        /// of par.txt as its key map, then shows them through writeTB.
        /// </summary>
        private void readPar()
        {

            // With no offline path set, or while online, there is nothing to load, and the boxes
            // keep their values.
            if ((Log4NetWrapper.Instance.OffLine_File == "") || Log4NetWrapper.Instance.OnLine == true)
            {
                return;
            }
            // tmp keeps each raw map line, and keys holds each map key at the same index as its
            // slot in TB.
            string[] tmp = new string[50];
            string[] keys = new string[50];
            string str;
            int x;
            // readPar ends here when the file has no "#[Homing]" line. It also ends here when the
            // offline file has more than 50 bad lines. In both cases both readers are closed,
            // and the text boxes are left as they were.
            int error = 0;
            string temp1 = "";
            string temp3 = "";
            string temp4 = "";

            
            // The par.txt file is the key map. In its "#[Homing]" section, each line is
            // "slot=key". The slot text is kept in TB, and the key in keys, at the same index. The
            // offline file is a list of "key=value" lines, and a value lands in TB at the index
            // whose key matches.
            string path = System.Windows.Forms.Application.StartupPath + "\\PcSuiteData\\par.txt";
            // StartupPath comes from Windows Forms even though this is a WPF control. Both readers
            // sit in one using statement, so each return inside the block, early ones included,
            // disposes them.
            using (StreamReader file = new StreamReader(path), file1 = new StreamReader(Log4NetWrapper.Instance.OffLine_File))
            {

            #region read par

            // Skips lines until one equals the header exactly. The match is case sensitive and
            // must cover the whole line, so leading spaces or trailing text miss it.
            while (true)
            {
                string temp = file.ReadLine();
                if (temp == "#[Homing]") break;
                if (temp == null) return;
            }
            // x restarts for the section scan. When the scan ends, x equals the number of map
            // lines.
            x = 0;
            // Read the section until a line with "#", which starts the next section, or the end of
            // the file. Each line must hold an "=". If one does not, temp2[1] throws, and nothing
            // here catches it. There is no bound on x, so more than 50 lines in the section would
            // run past the end of tmp, keys and TB.
            while (true)
            {
                // A "#" anywhere in the line ends the section, not only a "#" at its start.
                // temp2[0] is the text before the first "=", and temp2[1] the text between the
                // first and second "=".
                tmp[x] = file.ReadLine();
                str = tmp[x];
                if ((str == null) || str.Contains("#")) break;
                string[] temp2 = str.Split('=');
                TB[x] = temp2[0];
                keys[x] = temp2[1];
                x++;
            }
            #endregion

            #region resd 文件
            // x is the scan index into keys. It goes back to 0 after each match, so every key
            // lookup starts from the front. The inner scan always ends, because the Contains check
            // above it has already shown the key is present. If the same key appears twice in the
            // map, the first slot always wins.
            x = 0;
            // Example: the map lines "a=K1" then "b=K2" give keys[0]="K1" and keys[1]="K2". The
            // offline line "K2=7" scans x through 0 and 1, then sets TB[1]="7". The line "K1=3"
            // then sets TB[0]="3". A line "K9=5" has no matching key and is skipped.
            while (true)
            {
                temp1 = file1.ReadLine();
                if (temp1 == null) break;
                // Empty lines are skipped and are not counted as errors.
                if (temp1 == "")
                {
                    continue;
                }
                try
                {
                    // A line without "=" throws at temp2[1] and goes to the catch. For a line with
                    // two "=", the value stops at the second one.
                    string[] temp2 = temp1.Split('=');
                    temp3 = temp2[0];
                    temp4 = temp2[1];
                    // keys.Contains is a LINQ scan over all 50 slots. The null entries in unused
                    // slots never match, because Split never yields null.
                    if (keys.Contains(temp3))
                    {
                        while (true)
                        {
                            if (keys[x] == temp3)
                            {
                                TB[x] = temp4;
                                x = 0;
                                break;
                            }
                            else x++;
                        }
                    }

                }
                catch
                {
                    if (error > 50)
                    {
                        MessageBox.Show("文件选择有误，请重新选择");
                        Log4NetWrapper.Instance.OffLine_File="";
                        return;
                    }
                    else error++;
                }
            }
            x = 0;
            // Walks from slot 0 to the first null. Any slot whose text holds "_" becomes "***".
            // This covers a slot name that got no value as well as a value that itself holds "_".
            while (true)
            {
                if (TB[x] == null) break;
                if (TB[x].Contains("_")) TB[x] = "***";
                x++;
            }


            #region 写入tb
            // Boxes are filled by slot position, so the order of lines in the map section decides
            // which box gets which value.
            writeTB();
            #endregion
            #endregion
            m_IsCanExitTool = true;
            }
        }

        /// <summary>
        /// Slot 0 is the acceleration, 1 and 2 are the two speeds, 3 is the offset, and 4 to 6 are
        /// the wall current, time and max distance. Slot 7 is the home switch index. The homing
        /// mode, emergency decel and timeout controls are not set here.
        /// </summary>
        private void writeTB()
        {
            int x = 0;

            //Vel
            TBOX_HomingAcc.Text = TB[x++];
            TBOX_HomingSppedOne.Text = TB[x++];
            TBOX_HomingSpeedTwo.Text = TB[x++];
            TBOX_HomingPositionOffSet.Text = TB[x++];
            TBOX_HomeWallCurr.Text = TB[x++];
            TBOX_HomeWallTime.Text = TB[x++];
            TBOX_HomeWallMaxDis.Text = TB[x++];
            // The swap of "***" for "-1" runs after the boxes are filled. The boxes still show
            // "***", while slot 7 is read as -1, which leaves the home switch combo with no
            // selection.
            for (int i = 0; i < 50; i++)
            {
                if (TB[i] == "***") TB[i] = "-1";
            }

            // x is 7 here. Convert.ToInt16 of a null string gives 0, so a map with no eighth line
            // selects the unknown entry.
            CBOX_HomeSwitchPd.SelectedIndex = Convert.ToInt16(TB[x++]);
            
            // Setting Text above raises each box's TextChanged, so the flag is set last to leave
            // the page clean after the load.
            m_IsCanExitTool = true;
        }

        /// <summary>
        /// A new list and map on each call, so repeated connects do not stack entries. Each call
        /// pairs a controller command name with its control, and this order is the order the
        /// uploader and downloader get.
        /// </summary>
        private void InitCommandList()
        {

            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();
            Services Test = new Services();
            Test.AddToMessagesList("HomingMethod", CBOX_HomingMode, false, ref m_CommandsList, ref m_CommandStringToControl);//Homing
            Test.AddToMessagesList("HomeSwitchPd", CBOX_HomeSwitchPd, false, ref m_CommandsList, ref m_CommandStringToControl);
            Test.AddToMessagesList("HomingAcc", TBOX_HomingAcc, false, ref m_CommandsList, ref m_CommandStringToControl);
            Test.AddToMessagesList("HomingSpeed[1]", TBOX_HomingSppedOne, false, ref m_CommandsList, ref m_CommandStringToControl);
            Test.AddToMessagesList("HomingSpeed[2]", TBOX_HomingSpeedTwo, false, ref m_CommandsList, ref m_CommandStringToControl);
            Test.AddToMessagesList("HomeOffSet", TBOX_HomingPositionOffSet, false, ref m_CommandsList, ref m_CommandStringToControl);
            Test.AddToMessagesList("HomeWallCurr", TBOX_HomeWallCurr, false, ref m_CommandsList, ref m_CommandStringToControl);
            Test.AddToMessagesList("HomeWallTime", TBOX_HomeWallTime, false, ref m_CommandsList, ref m_CommandStringToControl);
            Test.AddToMessagesList("HomeWallMax", TBOX_HomeWallMaxDis, false, ref m_CommandsList, ref m_CommandStringToControl);

            Test.AddToMessagesList("HomeEmrgDec", TBOX_EmrgDec, false, ref m_CommandsList, ref m_CommandStringToControl);
            Test.AddToMessagesList("HomeStepTime", TBOX_HomingTimeOutTime, false, ref m_CommandsList, ref m_CommandStringToControl);

        }
        /// <summary>
        /// Invoke is synchronous, so the combo is corrected before the flag is set and
        /// UploadEndedEvent is raised. In-range values keep whatever selection the uploader gave.
        /// </summary>
        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            CBOX_HomingMode.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                                                        delegate
                                                                        {   
                                                                            // The uploader leaves the raw drive value in Tag as
                                                                            // a boxed double. Any other type in Tag would throw
                                                                            // on this cast. A method outside 0..38 falls back to
                                                                            // index 1, and it is drawn black so it does not show
                                                                            // as an unsaved edit.
                                                                            if (CBOX_HomingMode.Tag != null)
                                                                            {
                                                                                double value = (double)CBOX_HomingMode.Tag;
                                                                                // The combo has 39 items, 0..38. So any value
                                                                                // above 38 does not match an item and takes the
                                                                                // fallback.
                                                                                if (value < 0 || value > 38)
                                                                                { 
                                                                                    CBOX_HomingMode.SelectedIndex = 1;
                                                                                    CBOX_HomingMode.Foreground = Brushes.Black;
                                                                                }
                                                                            }
                                                                        }
                                                                     )
                                             );
            m_IsCanExitTool = true;
            if (UploadEndedEvent != null)
                UploadEndedEvent(sender, e);
        }
        /// <summary>
        /// A finished download marks the page clean, because the controller now holds what the
        /// boxes show.
        /// </summary>
        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCanExitTool = true;
            if (DownloadEndedEvent != null)
                DownloadEndedEvent(sender, e);
        }
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (ErrorEvent != null)
                ErrorEvent(sender, e);
        }
        private void ServiceEndedEvent(object sender, IxveDor.DalvaTroCommunicatorEventArgs e)
        {
        }
        /// <summary>
        /// With no axis set yet, the upload targets "A".
        /// </summary>
        private void StartUploadingData()
        {
            string axis = Axis;
            if (axis == null || axis == "") axis = "A";
            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, axis);
        }
        /// <summary>
        /// Each Apply creates its own downloader and wires its end and error events. It uses the
        /// list and map from the last Connect, with the same "A" default as uploads.
        /// </summary>
        private void StartDownloading()
        {
            DataControlsDownloader downloader = new DataControlsDownloader();
            downloader.DownloadingEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            downloader.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            string axis = Axis;
            if (axis == null || axis == "") axis = "A";
            downloader.StartDownloading(m_CommandsList, m_CommandStringToControl, axis);
        }
        #region General Buttons Handlers

        /// <summary>
        /// Cancel reads the controller values again over any edits on screen. Apply sends the
        /// mapped values, and OffLine loads them from file.
        /// </summary>
        public void BTN_CancelChanges_Click()
        {
            StartUploadingData();
        }
        public void BTN_ApplyChanges_Click()
        {
            StartDownloading();
         
        }
        public void BTN_OffLine_Click()
        {
            readPar();
        }
        #endregion  General Buttons Handlers

        #region eventHandle

        /// <summary>
        /// The motor and homing buttons pass Axis as is, without the "A" default that uploads and
        /// downloads apply.
        /// </summary>
        private void BTN_MotorOn_Click(object sender, RoutedEventArgs e)
        {
            m_MotionGeneralServices.MotorOn(Axis);
        }

        private void BTN_MotorOff_Click(object sender, RoutedEventArgs e)
        {
            m_MotionGeneralServices.MotorOff(Axis);
        }

        private void BTN_HomingOn_Click(object sender, RoutedEventArgs e)
        {
            m_MotionGeneralServices.HomingOn(Axis);
        }

        #endregion eventHandle

        #region Properties

        /// <summary>
        /// Null or empty values are ignored and the old axis stays. Any other value, even the
        /// current one, calls Connect, which rebuilds the command list and uploads again.
        /// </summary>
        public string Axis
        {
            get
            {
                return m_Axis;
            }
            set
            {
                if (value == null || value == "")
                    return;
                m_Axis = value;
                Connect();
            }
        }

        /// <summary>
        /// The int is cast to TuningTabsType with no range check. The getter casts it back, so any
        /// int comes out unchanged.
        /// </summary>
        public int MoreData
        {
            set
            {
                m_TabToShow = (TuningTabsType)value;
            }
            get
            {
                return ((int)m_TabToShow);
            }

        }

        #endregion  Properties

        #region TextBox Event Handlers

        /// <summary>
        /// Tab and LeftShift are ignored, so moving focus does not count as an edit, and read-only
        /// boxes are skipped. Any other key turns the control blue and marks the page unsaved.
        /// </summary>
        private void TextBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Tab || e.Key == System.Windows.Input.Key.LeftShift)
                return;
            Control control = sender as Control;
            if (control == null)
                return;
            if (control is TextBox && ((TextBox)control).IsReadOnly)
                return;
            control.Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;
        }

        /// <summary>
        /// Colors the sending combo by its Text and sets the exit flag; "Not supported" or empty
        /// text counts as clean. The visibility and image steps below always read CBOX_HomingMode,
        /// whichever combo raised the event.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Control control = sender as Control;
            if (control == null)
                return;
            if (((ComboBox)control).Text == "Not supported" || ((ComboBox)control).Text == "")
            {
                control.Foreground = Brushes.Black;
                m_IsCanExitTool = true;
            }
            else
            {
                control.Foreground = Brushes.RoyalBlue;
                m_IsCanExitTool = false;
            }
            // The wall settings apply to modes 36, 37 and 38, and the max distance only to 36 and
            // 37. Hidden keeps each element's layout space, so the page does not reflow.
            if (CBOX_HomingMode.SelectedIndex == 36 || CBOX_HomingMode.SelectedIndex == 37 || CBOX_HomingMode.SelectedIndex == 38)
            {
                LB_HomeWallCurr.Visibility = System.Windows.Visibility.Visible;
                LB_HomeWallTime.Visibility = System.Windows.Visibility.Visible;
                LB1.Visibility = System.Windows.Visibility.Visible;
                LB2.Visibility = System.Windows.Visibility.Visible;
                TBOX_HomeWallCurr.Visibility = System.Windows.Visibility.Visible;
                TBOX_HomeWallTime.Visibility = System.Windows.Visibility.Visible;

                if (CBOX_HomingMode.SelectedIndex != 38)
                {
                    LB_HomeWallMaxDis.Visibility = System.Windows.Visibility.Visible;
                    LB3.Visibility = System.Windows.Visibility.Visible;
                    TBOX_HomeWallMaxDis.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    LB_HomeWallMaxDis.Visibility = System.Windows.Visibility.Hidden;
                    LB3.Visibility = System.Windows.Visibility.Hidden;
                    TBOX_HomeWallMaxDis.Visibility = System.Windows.Visibility.Hidden;
                }

            }

            else
            {
                LB_HomeWallCurr.Visibility = System.Windows.Visibility.Hidden;
                LB_HomeWallTime.Visibility = System.Windows.Visibility.Hidden;
                LB_HomeWallMaxDis.Visibility = System.Windows.Visibility.Hidden;
                LB1.Visibility = System.Windows.Visibility.Hidden;
                LB2.Visibility = System.Windows.Visibility.Hidden;
                LB3.Visibility = System.Windows.Visibility.Hidden;
                TBOX_HomeWallCurr.Visibility = System.Windows.Visibility.Hidden;
                TBOX_HomeWallTime.Visibility = System.Windows.Visibility.Hidden;
                TBOX_HomeWallMaxDis.Visibility = System.Windows.Visibility.Hidden;
            }
            // With language 1, the two general messages are also shown or hidden by mode.
            // Otherwise they are left as they are.
            if (MainMenu.LanguageType == 1)
            {
                // Each listed mode loads its own PNG through a siteoforigin pack URI, which
                // resolves against the application's launch location. Navigate(null) empties the
                // frame. Modes 4, 6 and 8 to 10 do nothing. Modes with no case (12 to 16, 19 to
                // 32) and index -1 also leave the image as it was.
                switch (CBOX_HomingMode.SelectedIndex)
                {
                    // Mode 0 keeps the previous image and shows only the first message.
                    case 0:
                        TBOX_GeneralMessage1.Visibility = System.Windows.Visibility.Visible;
                        TBOX_GeneralMessage2.Visibility = System.Windows.Visibility.Hidden;
                        FRAME_Main.Navigate(null);
                        break;
                    case 1:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode1.PNG", UriKind.Absolute));
                        TBOX_GeneralMessage1.Visibility = System.Windows.Visibility.Visible;
                        TBOX_GeneralMessage2.Visibility = System.Windows.Visibility.Visible;
                        FRAME_Main.Navigate(null);
                        break;
                    case 2:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode2.PNG", UriKind.Absolute));
                        TBOX_GeneralMessage1.Visibility = System.Windows.Visibility.Visible;
                        TBOX_GeneralMessage2.Visibility = System.Windows.Visibility.Visible;
                        FRAME_Main.Navigate(null);
                        break;
                    case 3:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode3.PNG", UriKind.Absolute));
                        TBOX_GeneralMessage1.Visibility = System.Windows.Visibility.Visible;
                        TBOX_GeneralMessage2.Visibility = System.Windows.Visibility.Visible;
                        FRAME_Main.Navigate(null);
                        break;
                    case 4:
                        break;
                    case 5:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode5.PNG", UriKind.Absolute));
                        TBOX_GeneralMessage1.Visibility = System.Windows.Visibility.Visible;
                        TBOX_GeneralMessage2.Visibility = System.Windows.Visibility.Visible;
                        FRAME_Main.Navigate(null);
                        break;
                    case 6:
                        break;
                    // Modes 7, 11, 17 and 18 do not touch the messages, so they stay as the
                    // previous selection left them.
                    case 7:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode7.PNG", UriKind.Absolute));
                        FRAME_Main.Navigate(null);
                        break;
                    case 8:
                        break;
                    case 9:
                        break;
                    case 10:
                        break;
                    case 11:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode11.PNG", UriKind.Absolute));
                        FRAME_Main.Navigate(null);
                        break;
                    case 17:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode17.PNG", UriKind.Absolute));
                        FRAME_Main.Navigate(null);
                        break;
                    case 18:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode18.PNG", UriKind.Absolute));
                        FRAME_Main.Navigate(null);
                        break;
                    case 33:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode33.PNG", UriKind.Absolute));
                        TBOX_GeneralMessage1.Visibility = System.Windows.Visibility.Visible;
                        TBOX_GeneralMessage2.Visibility = System.Windows.Visibility.Visible;
                        FRAME_Main.Navigate(null);
                        break;
                    case 34:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode34.PNG", UriKind.Absolute));
                        TBOX_GeneralMessage1.Visibility = System.Windows.Visibility.Visible;
                        TBOX_GeneralMessage2.Visibility = System.Windows.Visibility.Visible;
                        FRAME_Main.Navigate(null);
                        break;
                    // Modes 35 to 38 show the first message and hide the second.
                    case 35:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode35.PNG", UriKind.Absolute));
                        TBOX_GeneralMessage1.Visibility = System.Windows.Visibility.Visible;
                        TBOX_GeneralMessage2.Visibility = System.Windows.Visibility.Hidden;
                        FRAME_Main.Navigate(null);
                        break;
                    case 36:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode36.PNG", UriKind.Absolute));
                        TBOX_GeneralMessage1.Visibility = System.Windows.Visibility.Visible;
                        TBOX_GeneralMessage2.Visibility = System.Windows.Visibility.Hidden;
                        FRAME_Main.Navigate(null);
                        break;
                    case 37:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode37.PNG", UriKind.Absolute));
                        TBOX_GeneralMessage1.Visibility = System.Windows.Visibility.Visible;
                        TBOX_GeneralMessage2.Visibility = System.Windows.Visibility.Hidden;
                        FRAME_Main.Navigate(null);
                        break;
                    case 38:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode38.PNG", UriKind.Absolute));
                        TBOX_GeneralMessage1.Visibility = System.Windows.Visibility.Visible;
                        TBOX_GeneralMessage2.Visibility = System.Windows.Visibility.Hidden;
                        FRAME_Main.Navigate(null);
                        break;
                }
            }
            else
            {
                // The same mode-to-image table, without any message changes.
                switch (CBOX_HomingMode.SelectedIndex)
                {
                    case 0:
                        FRAME_Main.Navigate(null);
                        break;
                    case 1:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode1.PNG", UriKind.Absolute));
                        FRAME_Main.Navigate(null);
                        break;
                    case 2:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode2.PNG", UriKind.Absolute));
                        FRAME_Main.Navigate(null);
                        break;
                    case 3:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode3.PNG", UriKind.Absolute));
                        FRAME_Main.Navigate(null);
                        break;
                    case 4:
                        break;
                    case 5:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode5.PNG", UriKind.Absolute));
                        FRAME_Main.Navigate(null);
                        break;
                    case 6:
                        break;
                    case 7:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode7.PNG", UriKind.Absolute));
                        FRAME_Main.Navigate(null);
                        break;
                    case 8:
                        break;
                    case 9:
                        break;
                    case 10:
                        break;
                    case 11:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode11.PNG", UriKind.Absolute));
                        FRAME_Main.Navigate(null);
                        break;
                    case 17:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode17.PNG", UriKind.Absolute));
                        FRAME_Main.Navigate(null);
                        break;
                    case 18:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode18.PNG", UriKind.Absolute));
                        FRAME_Main.Navigate(null);
                        break;
                    case 33:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode33.PNG", UriKind.Absolute));
                        FRAME_Main.Navigate(null);
                        break;
                    case 34:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode34.PNG", UriKind.Absolute));
                        FRAME_Main.Navigate(null);
                        break;
                    case 35:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode35.PNG", UriKind.Absolute));
                        FRAME_Main.Navigate(null);
                        break;
                    case 36:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode36.PNG", UriKind.Absolute));
                        FRAME_Main.Navigate(null);
                        break;
                    case 37:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode37.PNG", UriKind.Absolute));
                        FRAME_Main.Navigate(null);
                        break;
                    case 38:
                        HomingType.Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Png/HomingMode38.PNG", UriKind.Absolute));
                        FRAME_Main.Navigate(null);
                        break;

                }
            }
        }

        /// <summary>
        /// Any text except "Not supported" turns the box blue and marks the page unsaved, and this
        /// includes text set by code, such as by writeTB. Exactly "Not supported" restores black
        /// and clean. The sender is cast to TextBox.
        /// </summary>
        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            Control control = sender as Control;
            if (control == null)
                return;
            if (((TextBox)control).Text != "Not supported")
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
        #endregion TextBox Event Handlers
    }
}
