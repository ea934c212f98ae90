/*
 * A WPF window that unlocks a motion controller with a 1 to 4 digit password, or changes that
 * password. The old and new text boxes are bound to the "InputPWD" and "SetPWD" commands, and OK
 * sends both through a DataControlsDownloader. When the download ends or fails, its handler starts
 * ErrTimer on the window's dispatcher. The timer's single tick then chooses the message from the
 * shared err115 flag, the CanExitPage flag and the boxes' colours. LB_PassWord's visibility marks
 * unlock mode; BTN_ChangePW switches the window to change mode.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.IO;

using GeneralServicesForTools;
using MotionLib;
using Communication;
using UIDataControlsInteractionWithController;
using System.Windows.Threading;

namespace DalvaTro
{
    /// <summary>
    /// PassWord.xaml 的交互逻辑
    /// </summary>
    public partial class PassWord : Window
    {

        /// <summary>
        /// Raised after the matching internal handler has updated this window's state, with the
        /// same sender and arguments.
        /// </summary>
        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;

        /// <summary>
        /// Used as a one-shot judge: OK sets a 0.1 s interval, a transfer handler starts it, and
        /// each path through its tick stops it again.
        /// </summary>
        DispatcherTimer ErrTimer = new DispatcherTimer();

        /// <summary>
        /// Both stay null until Connect finds a connection, and the upload, download and clear
        /// calls all receive this same pair.
        /// </summary>
        private List<string> m_CommandsList;
        private Dictionary<string, System.Windows.Controls.Control> m_CommandStringToControl;
        /// <summary>
        /// Only ever assigned true in this class, so the exit and data-changed queries below report
        /// fixed answers.
        /// </summary>
        bool m_IsCanExitTool;
        /// <summary>
        /// Set by OK once input passes the local checks. Cleared by a transfer error or an err115
        /// tick, so a later tick shows no success message.
        /// </summary>
        bool CanExitPage;

        //界面关联
        string Password = "";
        /// <summary>
        /// The last old/new pair that the timer reported as changed successfully. OK compares the
        /// boxes with it to decide whether to recolour them.
        /// </summary>
        string OldPassword = "";
        string NewPassword = "";
        DataControlsUploader m_DataControlsUploader;
        MotionGeneralServices m_MotionGeneralServices;

        /// <summary>
        /// The uploader is created once and kept for the window's lifetime, while downloads get a
        /// fresh downloader per call.
        /// </summary>
        public PassWord()
        {
            InitializeComponent();

            m_IsCanExitTool = true;
            m_DataControlsUploader = new DataControlsUploader();
            m_DataControlsUploader.UploadingEndedEvent += UploadEndedEventHandler;
            m_DataControlsUploader.ErrorEvent += ErrorEventHandler;
            m_MotionGeneralServices = new MotionGeneralServices();
            Connect();
        }

        //下来框 特定方式连接 特定逻辑下才执行此功能
        public void Connect()
        {
            // If there is no current connection, no command list is built, and StartUploadingData
            // later returns without doing anything.
            CommHandler conn = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (conn == null)
            {
                return;
            }
            InitCommandList();
        }

        //下来框 某种方式断开连接时 特定方式才执行该功能
        public void Disconnect(bool isCommunicationError = false)
        {
            // Clears the controls bound to the command map, then marks the page as exitable and
            // disconnects the uploader.
            DataControlsClear dcc = new DataControlsClear();
            dcc.StartClear(m_CommandsList, m_CommandStringToControl);

            m_IsCanExitTool = true;
            m_DataControlsUploader.Disconnect();
        }

        public bool IsCanExitPage()
        {
            return m_IsCanExitTool;
        }

        /// <summary>
        /// This is the inverse of IsCanExitPage.
        /// </summary>
        public bool IsDataChanged()
        {
            return !m_IsCanExitTool;
        }

        /// <summary>
        /// Hides Window.Close and closes every open window whose title is "PassWord", not only this
        /// instance.
        /// </summary>
        public new void Close()
        {
            foreach (Window win in Application.Current.Windows)
            {
                if ((win.Title != "") && (win.Title == "PassWord"))
                {
                    win.Close();
                }
            }
        }

        //在选择设备时的判断
        public bool IsAllowedConnected()
        {
            // Fixed answers: connecting is allowed, and the communication combo and general
            // buttons are shown. Only the axis combo is hidden.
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

        /// <summary>
        /// Used as the axis for uploads and downloads, and "A" is substituted when it is null or
        /// empty.
        /// </summary>
        public string Axis { get; set; }

        public int MoreData { get; set; }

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

        private void InitCommandList()
        {
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, System.Windows.Controls.Control>();
            UIDataControlsInteractionWithController.Services services = new Services();
            // The command name is the key, and the text box is the control whose text is sent or
            // filled for that command.
            services.AddToMessagesList("InputPWD", TBOX_OldPassWord, false, ref m_CommandsList, ref m_CommandStringToControl);
            services.AddToMessagesList("SetPWD", TBOX_NewPassWord, false, ref m_CommandsList, ref m_CommandStringToControl);
        }

        /// <summary>
        /// Forwards the uploader's completion after marking the page exitable. The repeated
        /// assignment has no further effect.
        /// </summary>
        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCanExitTool = true;
            m_IsCanExitTool = true;
            if (UploadEndedEvent != null)
            {
                UploadEndedEvent(sender, e);
            }
        }

        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCanExitTool = true;
            // Every reply is in, so the timer can now judge the OK click (CanExitPage is set by OK,
            // which also hooks the timer's Tick).
            if (CanExitPage)
                Dispatcher.BeginInvoke(new Action(ErrTimer.Start));
            if (DownloadEndedEvent != null)
            {
                DownloadEndedEvent(sender, e);
            }
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCanExitTool = true;
            // A failed transfer is never reported as a success; the timer still judges the OK
            // click, so an error 115 reply shows the wrong-password message and clears its flag.
            if (CanExitPage)
            {
                CanExitPage = false;
                Dispatcher.BeginInvoke(new Action(ErrTimer.Start));
            }
            if (ErrorEvent != null)
            {
                ErrorEvent(sender, e);
            }
        }

        //发送请求 读取当前控制器上的参数
        private void StartUploadingData()
        {
            // Guards against a window that never found a connection in Connect.
            if ((m_CommandsList == null) || (m_CommandStringToControl == null))
            {
                return;
            }
            string axis = this.Axis;
            if ((axis == null) || (axis == ""))
            {
                axis = "A";
            }
            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, axis);
        }

        //发送密码 修改密码
        private void StartDownloading()
        {
            // A new downloader is built and subscribed on every call, so each OK click gets its
            // own end and error notifications.
            DataControlsDownloader dataControlsDownloader = new DataControlsDownloader();
            dataControlsDownloader.DownloadingEndedEvent += DownloadEndedEventHandler;
            dataControlsDownloader.ErrorEvent += ErrorEventHandler;
            string axis = this.Axis;
            if ((axis == null) || (axis == ""))
            {
                axis = "A";
            }
            dataControlsDownloader.StartDownloading(m_CommandsList, m_CommandStringToControl, axis);
        }

        /// <summary>
        /// Asks the uploader for the controller's current values of both commands, which discards
        /// unsent edits.
        /// </summary>
        public void BTN_CancelChanges_Click()
        {
            StartUploadingData();
        }

        public void BTN_ApplyChanges_Click()
        {
            //数据下载
            StartDownloading();
        }

        public void BTN_OffLine_Click()
        {
        }

        //定时器，对得到的数据进行查询和处理
        private void ErrTimer_Tick(object sender, EventArgs e)
        {
            //判断输入的密码、计算的校验码是否正确
            if (GeneralServicesForTools.Log4NetWrapper.Instance.err115)
            {
                // A rejected password also ends the OK attempt, so a later stray tick cannot turn
                // it into a success.
                CanExitPage = false;
                //密码错误
                this.LB_Message.Foreground = System.Windows.Media.Brushes.Red;
                this.LB_Message.Content = "密码错误，请重新输入";
                this.LB_Message.Visibility = Visibility.Visible;
                // The flag is shared through the logger instance, and resetting it stops the next
                // attempt from being judged by this old reply.
                GeneralServicesForTools.Log4NetWrapper.Instance.err115 = false;

                ErrTimer.Stop();
            }
            else
            {
                if (this.TBOX_NewPassWord.Visibility == Visibility.Visible)
                {
                    // Success is reported only if no error message is showing and neither box is
                    // red. Any TextChanged failure before the timer judges the click blocks the
                    // green message.
                    if (CanExitPage
                    && (this.TBOX_OldPassWord.Foreground != System.Windows.Media.Brushes.Red)
                    && (this.TBOX_NewPassWord.Foreground != System.Windows.Media.Brushes.Red)
                    && (this.LB_Message.Visibility != Visibility.Visible)
                    && this.TBOX_OldPassWord.Text != ""
                    && this.TBOX_NewPassWord.Text != "")
                    {
                        // Remembered so that a repeat OK with the same pair can be detected in
                        // BTN_OK_Click.
                        OldPassword = TBOX_OldPassWord.Text;
                        NewPassword = TBOX_NewPassWord.Text;
                        LB_Message.Foreground = System.Windows.Media.Brushes.Green;
                        LB_Message.Content = "密码修改成功";
                        LB_Message.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    if (CanExitPage)
                    {
                        if (this.TBOX_OldPassWord.Foreground != System.Windows.Media.Brushes.Red)
                        {
                            // Remembered as the accepted password. A later unlock OK with
                            // different text, for example "5678" after "1234", is rejected locally
                            // without a download.
                            Password = TBOX_OldPassWord.Text;
                            LB_Message.Foreground = System.Windows.Media.Brushes.Green;
                            LB_Message.Content = "密码正确,请重新将参数保存到Flash中";
                            LB_Message.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            LB_Message.Foreground = System.Windows.Media.Brushes.Red;
                            LB_Message.Content = "密码错误，请重新输入";
                            LB_Message.Visibility = Visibility.Visible;
                        }
                    }
                }
                // Stopping here as well makes each started timer tick at most once on this branch.
                ErrTimer.Stop();
            }
        }

        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            this.LB_Message.Visibility = Visibility.Hidden;
            // In unlock mode, an empty entry or a mismatch is flagged here only once a password has
            // been accepted; before that the controller's answer (err115) alone decides.
            if (this.TBOX_NewPassWord.Visibility == Visibility.Hidden)
            {
                //输入密码
                if (((TBOX_OldPassWord.Text == "") ||
                   (Password != TBOX_OldPassWord.Text))
                  && (Password != ""))
                {
                    // Example: Password is "1234" and the box holds "5678", so the condition is
                    // true, the message is shown and nothing is sent. With Password still empty,
                    // the same input passes through to the download.
                    this.LB_Message.Visibility = Visibility.Visible;
                    this.LB_Message.Foreground = System.Windows.Media.Brushes.Red;
                    // The unlock path returns here, so neither the timer nor the download below
                    // runs after this message.
                    this.LB_Message.Content = "密码错误，请重新输入";
                    return;
                }
            }
            else
            {
                //设置密码
                if ((TBOX_OldPassWord.Text == "") || (TBOX_NewPassWord.Text == ""))
                {
                    // Change mode needs both boxes filled; the message is shown and nothing is
                    // sent.
                    this.LB_Message.Visibility = Visibility.Visible;
                    this.LB_Message.Foreground = System.Windows.Media.Brushes.Red;
                    this.LB_Message.Content = "密码不能为空，请重新输入";
                    return;
                }
                else
                {
                    // Both boxes become RoyalBlue whenever either is not Black or either text
                    // differs from the last successful pair. This recolouring also replaces a red
                    // set by TextChanged.
                    if ((this.TBOX_OldPassWord.Foreground != System.Windows.Media.Brushes.Black)
                      || (this.TBOX_NewPassWord.Foreground != System.Windows.Media.Brushes.Black)
                      || (OldPassword != TBOX_OldPassWord.Text)
                      || (NewPassword != TBOX_NewPassWord.Text))
                    {
                        TBOX_OldPassWord.Foreground = System.Windows.Media.Brushes.RoyalBlue;
                        TBOX_NewPassWord.Foreground = System.Windows.Media.Brushes.RoyalBlue;
                    }
                }
            }
            LB_Message.Visibility = Visibility.Hidden;
            CanExitPage = true;
            // The timer is started by the download's end or error handler, so the result is
            // chosen only after the device reply, which can set err115, has arrived.
            ErrTimer.Interval = TimeSpan.FromSeconds(0.1);
            // Removing before adding keeps exactly one Tick subscription however many times OK is
            // clicked.
            ErrTimer.Tick -= ErrTimer_Tick;
            ErrTimer.Tick += new EventHandler(ErrTimer_Tick);

            // LB_PassWord visible means unlock mode, which sends the entered password straight
            // away.
            if (this.LB_PassWord.Visibility == Visibility.Visible)
            {
                StartDownloading();
            }
            else
            {
                // Change mode re-applies the change-mode layout (also showing the old password
                // box) before sending both commands.
                if (this.LB_OldPassWord.Visibility == Visibility.Visible)
                {
                    this.LB_PassWord.Visibility = Visibility.Hidden;
                    this.LB_OldPassWord.Visibility = Visibility.Visible;
                    this.LB_NewPassWord.Visibility = Visibility.Visible;
                    this.TBOX_OldPassWord.Visibility = Visibility.Visible;
                    this.TBOX_NewPassWord.Visibility = Visibility.Visible;

                    StartDownloading();
                }
            }
        }

        private void TBOX_OldPassWord_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TBOX_OldPassWord.Text == "")
            {
                return;
            }
            try
            {
                // Convert.ToInt16 throws on non-digits or on values beyond short's range, which
                // lands in the catch. For example, "12345" parses but fails the 9999 check,
                // "00001" fails the length check, and "abc" throws.
                int password = Convert.ToInt16(TBOX_OldPassWord.Text);
                if ((password < 0) || (password > 9999) || (TBOX_OldPassWord.Text.Length > 4))
                {
                    this.TBOX_OldPassWord.Foreground = System.Windows.Media.Brushes.Red;
                    this.LB_Message.Visibility = Visibility.Visible;
                    this.LB_Message.Foreground = System.Windows.Media.Brushes.Red;
                    this.LB_Message.Content = "请输入1至4位纯数字密码";
                }
                else
                {
                    this.TBOX_OldPassWord.Foreground = System.Windows.Media.Brushes.RoyalBlue;
                    this.LB_Message.Visibility = Visibility.Hidden;
                }
            }
            catch
            {
                this.TBOX_OldPassWord.Foreground = System.Windows.Media.Brushes.Red;
                this.LB_Message.Visibility = Visibility.Visible;
                this.LB_Message.Foreground = System.Windows.Media.Brushes.Red;
                this.LB_Message.Content = "请输入1至4位纯数字密码";
            }
        }

        private void BTN_ChangePW_Click(object sender, RoutedEventArgs e)
        {
            this.LB_Message.Visibility = Visibility.Hidden;
            // Clearing both boxes fires their TextChanged handlers, which return early on empty
            // text and leave the colours as they were.
            TBOX_OldPassWord.Text = "";
            TBOX_NewPassWord.Text = "";
            if (this.LB_PassWord.Visibility == Visibility.Visible)
            {
                this.LB_PassWord.Visibility = Visibility.Hidden;
                this.LB_OldPassWord.Visibility = Visibility.Visible;
                this.LB_NewPassWord.Visibility = Visibility.Visible;
                this.TBOX_NewPassWord.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Does the same title-based close as Close, so every "PassWord" window is closed.
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e) //取消
        {
            foreach (Window win in Application.Current.Windows)
            {
                if ((win.Title != "") && (win.Title == "PassWord"))
                {
                    win.Close();
                }
            }
        }

        private void TBOX_NewPassWord_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TBOX_NewPassWord.Text == "")
            {
                return;
            }
            try
            {
                // Uses the same 0 to 9999, at most 4 character rule as the old password box, with
                // the same colours and message.
                int password = Convert.ToInt16(TBOX_NewPassWord.Text);
                if ((password < 0) || (password > 9999) || (TBOX_NewPassWord.Text.Length > 4))
                {
                    this.TBOX_NewPassWord.Foreground = System.Windows.Media.Brushes.Red;
                    this.LB_Message.Visibility = Visibility.Visible;
                    this.LB_Message.Foreground = System.Windows.Media.Brushes.Red;
                    this.LB_Message.Content = "请输入1至4位纯数字密码";
                }
                else
                {
                    this.TBOX_NewPassWord.Foreground = System.Windows.Media.Brushes.RoyalBlue;
                    this.LB_Message.Visibility = Visibility.Hidden;
                }
            }
            catch
            {
                this.TBOX_NewPassWord.Foreground = System.Windows.Media.Brushes.Red;
                this.LB_Message.Visibility = Visibility.Visible;
                this.LB_Message.Foreground = System.Windows.Media.Brushes.Red;
                this.LB_Message.Content = "请输入1至4位纯数字密码";
            }
        }
    }
}
