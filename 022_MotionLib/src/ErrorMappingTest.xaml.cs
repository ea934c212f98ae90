/*
 * Hosts a parameter page for position-error mapping tests. Five parameter boxes are read from and
 * written to the controller, and a status feed shows whether the test is running. Connect starts
 * the status handler, builds the command-to-box map and uploads the values for the current axis.
 * Apply downloads the boxes and Cancel uploads again, while the offline button fills the boxes
 * from a parameter template and a chosen offline file instead. m_IsCanExitTool tracks unsaved
 * edits: typing clears it, and finished uploads or downloads, disconnects and offline loads set it
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;



using GeneralServices;
using GeneralServicesForTools;
using Communication;
using IxveDor;
using UIDataControlsInteractionWithController;
using StatusesLibrary;

namespace MotionLib
{
    /// <summary>
    /// Interaction logic for ErrorMappingTest.xaml
    /// </summary>
    public partial class ErrorMappingTest : UserControl, SubToolInterface
    {
        /// <summary>
        /// Forwarded from the uploader, the downloader and the services, so the hosting window sees
        /// completion and errors.
        /// </summary>
        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;

        /// <summary>
        /// Set and read only through MoreData, as an int cast to and from TuningTabsType.
        /// </summary>
        private TuningTabsType m_TabToShow;

        /// <summary>
        /// Rebuilt by InitCommandList on each Connect. The list fixes the order of the parameter
        /// commands and the map ties each command to its text box; upload, download and clear all
        /// share both.
        /// </summary>
        private List<String> m_CommandsList;
        private Dictionary<String, System.Windows.Controls.Control> m_CommandStringToControl;

        /// <summary>
        /// True when the boxes hold no unsaved edits.
        /// </summary>
        private bool m_IsCanExitTool;

        private List<String> m_StatusesCommandsList;
        private Dictionary<String, System.Windows.Controls.Control> m_StatusesCommandStringToTextBox;


        private DataControlsUploader m_DataControlsUploader;
        private MotionGeneralServices m_MotionGeneralServices;
        /// <summary>
        /// Parameter values by position, up to 50, filled by readPar and shown by writeTB.
        /// </summary>
        string[] TB = new string[50];
        private String m_Axis;

        private StatusHandler m_StatusHandler;

        private List<String> m_ErrorMappingTestCommandsList;
        private Dictionary<String, System.Windows.Controls.Control> m_ErrorMappingTestCommandStringToTextBox;
        public ErrorMappingTest()
        {
            InitializeComponent();


            m_IsCanExitTool = true;

            m_MotionGeneralServices = new MotionGeneralServices();
            m_MotionGeneralServices.ErrorEvent += ErrorEventHandler;
            m_MotionGeneralServices.ServiceEndedEvent += ServiceEndedEvent;

            //test part
            m_ErrorMappingTestCommandStringToTextBox = new Dictionary<string, System.Windows.Controls.Control>();
            // Keys are upper-cased, and the list below uses the same upper-cased strings, so each
            // listed command finds its box.
            m_ErrorMappingTestCommandStringToTextBox.Add("PosErrTestOn".ToUpper(), this.TBOX_PosErrTest);
            m_ErrorMappingTestCommandStringToTextBox.Add("Pos".ToUpper(), this.TBOX_POS);

            m_ErrorMappingTestCommandsList = new List<string>();
            m_ErrorMappingTestCommandsList.Add("PosErrTestOn".ToUpper());
            m_ErrorMappingTestCommandsList.Add("Pos".ToUpper());
            string settingGroupName = "StatusesEmbeddedInTools";

            // Watches the two status commands under the StatusesEmbeddedInTools settings group;
            // each update calls SetPosErrTestContent.
            m_StatusHandler = new StatusHandler(this.m_ErrorMappingTestCommandsList,
                                                this.m_ErrorMappingTestCommandStringToTextBox,
                                                null,
                                                null,
                                                settingGroupName);
            m_StatusHandler.StatusUpdatedEvent += StatusUpdatedEventHandler;


            // One uploader is reused for every upload, and its end and error events are forwarded.
            m_DataControlsUploader = new DataControlsUploader();
            m_DataControlsUploader.UploadingEndedEvent += UploadEndedEventHandler;
            m_DataControlsUploader.ErrorEvent += ErrorEventHandler;
        }
        private void StatusUpdatedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.SetPosErrTestContent();
        }

        private void SetPosErrTestContent()
        {
            // GetStatusWaitPeriod yields 0 when the setting can't be read, so a missing setting
            // clears the test box just as a zero period does.
            double receivedWaitPeriod = GetStatusWaitPeriod();

            int TestForRun = 0;

            // Invoke runs the text access on the box's dispatcher thread and waits for it,
            // whatever thread raised the status update.
            TBOX_PosErrTest.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    if (receivedWaitPeriod == 0)
                    {
                        this.TBOX_PosErrTest.Text = "";
                        return;
                    }

                    System.Globalization.CultureInfo testProvider = new System.Globalization.CultureInfo("en-US");
                    Int32.TryParse(this.TBOX_PosErrTest.Text, System.Globalization.NumberStyles.AllowThousands, testProvider, out TestForRun);
                }));
        }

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

        public void Connect()
        {
            // Without an active connection nothing starts and the command lists stay as they were.
            CommHandler current = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (current == null)
            {
                return;
            }
            m_StatusHandler.Connect();

            // The command list is rebuilt before uploading because the upload reads m_CommandsList
            // and m_CommandStringToControl.
            InitCommandList();
            StartUploadingData();
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            // Clears the boxes listed by the last Connect, then marks the page clean and stops the
            // status handler and the uploader.
            DataControlsClear dataControlsClear = new DataControlsClear();
            dataControlsClear.StartClear(this.m_CommandsList, this.m_CommandStringToControl);

            this.m_IsCanExitTool = true;
            this.m_StatusHandler.Disconnect(false);
            this.m_DataControlsUploader.Disconnect();
        }
        public bool IsCanExitPage()
        {
            // Leaving the page also stops the status handler, whatever flag is returned.
            this.m_StatusHandler.Disconnect(false);
            return this.m_IsCanExitTool;
        }
        public bool IsDataChanged()
        {
            // Unsaved edits exist exactly when exiting is not allowed.
            return m_IsCanExitTool == false;
        }
        public void Close()
        {
            this.m_StatusHandler.Disconnect(false);
        }
        /// <summary>
        /// These members return fixed answers to the host: connections are allowed, the
        /// communication combo and general buttons are shown, the axis combo is hidden, and
        /// communication errors are handled here.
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
        public void AxisChanged(String axis)
        {
            ;
        }
        public void ViewChanged(String newView)
        {
            ;
        }
        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }
        private void readPar()
        {

            string[] TBline = new string[50];
            string[] TBname = new string[50];
            string data;
            int A;
            int n = 0;
            string temp = "";
            string temp1 = "";
            string temp2 = "";

            // Works only offline with an offline file chosen; otherwise it returns without
            // touching the boxes.
            if (Log4NetWrapper.Instance.OffLine_File == "" || Log4NetWrapper.Instance.OnLine)
                return;
            // The template sits in PcSuiteData under the application's startup folder. The using
            // blocks close both files on every return path.
            string parFilePath = System.Windows.Forms.Application.StartupPath + @"\PcSuiteData\par.txt";
            using (StreamReader sr = new StreamReader(parFilePath))
            using (StreamReader srr = new StreamReader(Log4NetWrapper.Instance.OffLine_File))
            {

            // Skips ahead to the #[ErrorMappingTest] section marker; a template without that
            // marker leaves everything unchanged.
            while (true)
            {
                string line = sr.ReadLine();
                if (line == "#[ErrorMappingTest]") break;
                if (line == null) return;
            }
            // Each template line, until the end of the file or the next line containing #, has the
            // form default=name. The default goes to TB[A] and the name to TBname[A], so
            // 10=PosCount sets TB[0] to 10 and TBname[0] to PosCount.
            for (A = 0; ; )
            {
                TBline[A] = sr.ReadLine();
                data = TBline[A];
                if (data == null || data.Contains("#")) break;
                string[] TbN = data.Split('=');
                TB[A] = TbN[0];
                TBname[A] = TbN[1];
                A++;
            }

            // Each offline-file line of the form name=value overwrites the default at the position
            // of that name in the template; blank lines are skipped and unknown names are ignored.
            // Continuing the example, PosCount=25 sets TB[0] to 25.
            for (A = 0; ; )
            {
                temp = srr.ReadLine();
                if (temp == null) break;
                if ((temp == "")) continue;

                try
                {
                    string[] TBTemp = temp.Split('=');
                    temp1 = TBTemp[0];
                    temp2 = TBTemp[1];

                    if (TBname.Contains(temp1))
                    {
                        // Searches from position 0, which is the loop's starting value and the
                        // value A is reset to after each match.
                        for (; ; )
                        {
                            if (TBname[A] == temp1)
                            {
                                TB[A] = temp2;
                                A = 0;
                                break;
                            }
                            A++;
                        }
                    }
                }
                catch
                {
                    // A line without = throws when its second part is read. Such lines are
                    // counted; because n is tested before it is incremented, the 52nd one shows a
                    // message, clears the offline file selection and stops without filling the
                    // boxes.
                    if (n > 50)
                    {
                        System.Windows.MessageBox.Show("文件选择有误，请重新选择");
                        Log4NetWrapper.Instance.OffLine_File = "";
                        return;
                    }
                    n++;
                }
            }
            // Values containing an underscore are shown as ***; the scan stops at the first empty
            // slot.
            for (A = 0; ; A++)
            {
                if (TB[A] == null) break;
                if (TB[A].Contains("_"))
                {
                    TB[A] = "***";
                }
            }
            writeTB();
            m_IsCanExitTool = true;
            }
        }

        private void writeTB()
        {
            int n = 0;
            // Positions 0 to 4 of TB go to the five boxes, so the template section has to list
            // these parameters in this order.
            this.TBOX_PosCount.Text = TB[n++];//正转停留时间的次数
            this.TBOX_ReturnCount.Text = TB[n++];//反转停留时间的次数
            this.TBOX_PosDelayTime.Text = TB[n++];//正转停留时间
            this.TBOX_RelTrgtOne.Text = TB[n++];//正转目标位置
            this.TBOX_RelTrgtTwo.Text = TB[n++];//反转目标位置
            // Set after the box texts change, so loaded offline values count as unedited.
            m_IsCanExitTool = true;
        }
        
        /// <summary>
        /// Registers the five parameters with their boxes, in the order used for upload, download
        /// and clearing.
        /// </summary>
        private void InitCommandList()
        {
            this.m_CommandsList = new List<String>();
            this.m_CommandStringToControl = new Dictionary<string, Control>();

            Services services = new Services();

            services.AddToMessagesList("PosCount", this.TBOX_PosCount, false, ref this.m_CommandsList, ref this.m_CommandStringToControl);
            services.AddToMessagesList("ReturnCount", this.TBOX_ReturnCount, false, ref this.m_CommandsList, ref this.m_CommandStringToControl);
            services.AddToMessagesList("PosDelayTime", this.TBOX_PosDelayTime, false, ref this.m_CommandsList, ref this.m_CommandStringToControl);
            services.AddToMessagesList("RelTrgtOne", this.TBOX_RelTrgtOne, false, ref this.m_CommandsList, ref this.m_CommandStringToControl);
            services.AddToMessagesList("RelTrgtTwo", this.TBOX_RelTrgtTwo, false, ref this.m_CommandsList, ref this.m_CommandStringToControl);
            
        }
        /// <summary>
        /// A finished upload means the boxes match the controller, so the page is marked clean
        /// before the event is forwarded.
        /// </summary>
        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCanExitTool = true;

            if (UploadEndedEvent != null)
            {
                UploadEndedEvent(sender, e);
            }
        }
        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // A finished download likewise marks the page clean before forwarding.
            m_IsCanExitTool = true;
            if (DownloadEndedEvent != null)
            {
                DownloadEndedEvent(sender, e);
            }
        }
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (ErrorEvent != null)
            {
                ErrorEvent(sender, e);
            }
        }
        private void ServiceEndedEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            ;
        }

        private void StartUploadingData()
        {
            String axis = this.Axis;

            // Falls back to axis A when no axis has been set.
            if (axis == null || axis == "")
            {
                axis = "A";
            }


            m_DataControlsUploader.StartUploadingData(this.m_CommandsList, this.m_CommandStringToControl,axis);
        }
        private void StartDownloading()
        {
            // Creates a new downloader for each Apply and forwards its events; the page becomes
            // clean only when its end event arrives.
            DataControlsDownloader dataControlsDownloader = new DataControlsDownloader();
            dataControlsDownloader.DownloadingEndedEvent += DownloadEndedEventHandler;
            dataControlsDownloader.ErrorEvent += ErrorEventHandler;

            String axis = this.Axis;

            if (axis == null || axis == "")
            {
                axis = "A";
            }


            dataControlsDownloader.StartDownloading(m_CommandsList, m_CommandStringToControl,axis);
        }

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
        public String Axis
        {
            get
            {
                return this.m_Axis;
            }
            set
            {
                // Null or empty values are ignored, so the axis is never cleared and no reconnect
                // happens.
                if (value == null || value == "")
                {
                    return;
                }
                this.m_Axis = value;
                Connect();//每次改变时更新轴
            }
        }
        public int MoreData
        {
            get
            {
                return (int)this.m_TabToShow;
            }
            set
            {
                this.m_TabToShow = (TuningTabsType)value;
            }
        }

        void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Tab and left Shift are navigation keys, not edits.
            if (e.Key == Key.Tab || e.Key == Key.LeftShift)
            {
                return;
            }

            Control senderAsControl = sender as Control;

            if (senderAsControl == null)
            {
                return;
            }


            // Keystrokes in read-only boxes don't mark the page as edited.
            if ((senderAsControl is TextBox) && (((TextBox)senderAsControl).IsReadOnly))
            {
                return;
            }

            // Blue text marks an edited box, and the page then counts as having unsaved changes.
            senderAsControl.Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;

        }

        private void BTN_AutoTestOn_Click(object sender, RoutedEventArgs e)
        {
            // The button's caption doubles as its state. When it doesn't show the off caption, the
            // test is started and the caption switches; otherwise the test is stopped and the
            // caption switches back.
            if (this.BTN_AutoTestOn.Content != "自动测试关")
            {
                m_MotionGeneralServices.PosErrTestOn(this.Axis);
                this.BTN_AutoTestOn.Content = "自动测试关";
            }
            else
            {
                m_MotionGeneralServices.PosErrTestOff(this.Axis);
                this.BTN_AutoTestOn.Content = "自动测试开";
            }
        }

        private void TBOX_PosErrTest_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The status handler fills TBOX_PosErrTest under POSERRTESTON. A value of 1 shows the
            // off caption and any other value shows the on caption, which keeps the button in step
            // with the controller.
            if (this.TBOX_PosErrTest.Text == "1")
            {
                this.BTN_AutoTestOn.Content = "自动测试关";
            }
            else
            {
                this.BTN_AutoTestOn.Content = "自动测试开";
            }
        }

        void TextChanged(object sender, TextChangedEventArgs e)
        {
            Control senderAsControl = sender as Control;
            if (senderAsControl == null)
            {
                return;
            }

            // The text Not supported is shown in black and doesn't count as an edit; any other
            // change turns the box blue and marks the page as edited.
            if (((TextBox)senderAsControl).Text != "Not supported")
            {
                senderAsControl.Foreground = Brushes.RoyalBlue;
                m_IsCanExitTool = false;
            }
            else
            {
                senderAsControl.Foreground = Brushes.Black;
                m_IsCanExitTool = true;
            }

        }

        private void BTN_MotorOn_Click(object sender, RoutedEventArgs e)
        {
            m_MotionGeneralServices.MotorOn(this.Axis);
        }

        private void BTN_MotorOff_Click(object sender, RoutedEventArgs e)
        {
            // Stops the test and resets its caption before turning the motor off.
            m_MotionGeneralServices.PosErrTestOff(this.Axis);

            this.BTN_AutoTestOn.Content = "自动测试开";
            m_MotionGeneralServices.MotorOff(this.Axis);
        }
    }
}
