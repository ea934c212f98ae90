/*
 * Hosts three child views (digital output, digital input and IO function parameters) behind a
 * two-button tab bar, and forwards the page calls for disconnect, exit checks, data-changed
 * checks, close and the apply, cancel and offline buttons to them. Each forwarded call runs
 * synchronously on the child's own Dispatcher. All three children report upload end, download end
 * and errors through the same three handlers. The IO function view is treated apart from the
 * others: its upload end reconnects the input and output views on the current axis, and its
 * download end makes both apply their changes. Only the other views' end events reset
 * m_IsCanExitTool and are raised again to the host.
 */
#region "usings"

using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using SelneNia;
using GeneralServices;
using GeneralServicesForTools;

#endregion

namespace ConfigurationLib
{
    /// <summary>
    /// Interaction logic for Config_IO_Digital.xaml
    /// </summary>
    public partial class Config_IO_Digital : UserControl, CynevexPageCommunicationInterface, CynevexPageBaseInterface, SubToolInterface
    {
        /// <summary>
        /// Last non-empty axis passed to the Axis setter; it stays null until the first such
        /// assignment, and the upload handler copies it into the input and output views.
        /// </summary>
        private string m_Axis;
        /// <summary>
        /// Shared exit flag: set true by the constructor, Disconnect, errors and the end events of
        /// the input and output views, ANDed with the children's answers in IsCanExitPage, and read
        /// negated by IsDataChanged.
        /// </summary>
        private bool m_IsCanExitTool;
        /// <summary>
        /// 上传下载相关的三个事件
        /// </summary>
        public event SimpleEvent UploadEndedEvent;
        /// <summary>
        /// The upload and download events are raised again only when the sender is not a
        /// Config_IOFunction, while ErrorEvent is raised again for any child; in each case the
        /// sender becomes this control and the event args are new.
        /// </summary>
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;

        public Config_IO_Digital()
        {
            InitializeComponent();
            // The three children share one set of handlers, which tell them apart by testing the
            // sender's type.
            this.CONF_DigitalOutput.UploadEndedEvent+=(UserControlsUploadEndedEventHandle);
            this.CONF_DigitalOutput.DownloadEndedEvent += (DownloadEndedEventHandler);
            this.CONF_DigitalOutput.ErrorEvent+=ErrorEventHandler;

            this.CONF_DigitalInput.UploadEndedEvent += (UserControlsUploadEndedEventHandle);
            this.CONF_DigitalInput.DownloadEndedEvent += (DownloadEndedEventHandler);
            this.CONF_DigitalInput.ErrorEvent += ErrorEventHandler;

            this.CONF_Config_IOFunction.UploadEndedEvent += (UserControlsUploadEndedEventHandle);
            this.CONF_Config_IOFunction.DownloadEndedEvent += (DownloadEndedEventHandler);
            this.CONF_Config_IOFunction.ErrorEvent += ErrorEventHandler;

            m_IsCanExitTool = true;
            
            TAB_Buttons.ButtonClickedEvent += TAB_Buttons_Clicked;
            // TAB_Buttons_Clicked compares e.Message with fixed English and Chinese strings, so a
            // click only changes the visible views when its message matches one of those strings.
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.TabButtonCode_IO));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.TabButtonCode_IOParam));
            #region 点击数字IO
            string s;
            // If the Digital IO text lookup throws, the interpolation-table text is clicked
            // instead. In that case the handler's switch does not match, so the views keep their
            // XAML visibility.
            try
            {
                s = TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.TabButtonCode_IO);
            }
            catch
            {
                s = TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.TabButtonCode_InterpolationTable);
            }
            // The handler was subscribed just above, before this click, so any ButtonClickedEvent
            // that ClickButton raises already reaches it and picks the starting views.
            TAB_Buttons.ClickButton(s);
            #endregion
        }

        #region interface
        /// <summary>
        /// 连接上位机跟伺服，这个函数连接的是ComHandler里面已经存储的一个连接起来的ComHandler
        /// </summary>
        /// 
        public void Connect()
        {


            Communication.CommHandler NewHandler = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
        }

        /// <summary>
        /// 断开跟伺服的连接
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {



            // Each child is disconnected with false on its own Dispatcher, in the order output,
            // input, function. Invoke waits for each call to finish before the next one starts.
            this.CONF_DigitalOutput.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.CONF_DigitalOutput.Disconnect(false);
            }

                ));

            this.CONF_DigitalInput.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.CONF_DigitalInput.Disconnect(false);
            }

                ));
            this.CONF_Config_IOFunction.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.CONF_Config_IOFunction.Disconnect(false);
            }

                ));

            m_IsCanExitTool = true;
        }

        /// <summary>
        /// 检查是否离开这个页面，比如刚刚修改了值，但还没有下载就离开的话，需要提示用户
        /// </summary>
        /// <returns></returns>
        public bool IsCanExitPage()
        {
            // The flag is reset first, so a false answer from an earlier check does not carry
            // over. The &= operator does not short-circuit, so all three children are asked even
            // after one has answered false.
            m_IsCanExitTool = true;


            // Example: output true, input false, function true gives true & false & true, so the
            // method returns false.
            this.CONF_DigitalOutput.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // This ANDs into the field rather than a local. The field is set to true at the
                // start of each call, so it holds the answer from the latest check.
                m_IsCanExitTool &= this.CONF_DigitalOutput.IsCanExitPage();
            }

                ));

            this.CONF_DigitalInput.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                m_IsCanExitTool &= this.CONF_DigitalInput.IsCanExitPage();
            }

                ));
            this.CONF_Config_IOFunction.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                m_IsCanExitTool &= this.CONF_Config_IOFunction.IsCanExitPage();
            }

                ));
            return m_IsCanExitTool;
        }

        /// <summary>
        /// 判断数据是否有修改，这样的话关闭窗口就知道询问用户要不要先下载一下
        /// </summary>
        /// <returns></returns>
        public bool IsDataChanged()
        {
            // Starts from the negated exit flag, so a false result from the latest IsCanExitPage
            // makes this return true even if no child reports changed data. Like &=, |= asks all
            // three children.
            bool isDataChanged = !m_IsCanExitTool;
            this.CONF_DigitalOutput.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                isDataChanged |= this.CONF_DigitalOutput.IsDataChanged();
            }

                ));

            this.CONF_DigitalInput.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                isDataChanged |= this.CONF_DigitalInput.IsDataChanged();
            }

                ));
            this.CONF_Config_IOFunction.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                isDataChanged |= this.CONF_Config_IOFunction.IsDataChanged();
            }

                ));
            return isDataChanged;
        }

        /// <summary>
        /// 统一的Close函数，关闭连接等等
        /// </summary>
        public void Close()
        {

            // Children are closed one after another on their Dispatchers, output first, then
            // input, then function.
            this.CONF_DigitalOutput.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.CONF_DigitalOutput.Close();
            }

                ));


            this.CONF_DigitalInput.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.CONF_DigitalInput.Close();
            }

                ));
            this.CONF_Config_IOFunction.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.CONF_Config_IOFunction.Close();
            }

                ));

        }

        /// <summary>
        /// 未使用
        /// </summary>
        /// <returns></returns>
        public bool IsAllowedConnected()
        {

            return true;
        }
        /// <summary>
        /// 未使用
        /// </summary>
        /// <returns></returns>
        public bool DoShowCommunicationCombo()
        {
            return true;
        }
        /// <summary>
        /// 未使用
        /// </summary>
        /// <returns></returns>
        public bool DoShowGeneralButtons()
        {
            return true;
        }
        /// <summary>
        /// 未使用
        /// </summary>
        /// <returns></returns>
        public bool DoShowAxisCombo()
        {
            // Of these constant answers, only the axis combo query returns false.
            return false;
        }

        /// <summary>
        /// 未使用
        /// </summary>
        /// <param name="axis"></param>
        public void AxisChanged(string axis)
        {

        }
        /// <summary>
        /// 未使用
        /// </summary>
        /// <param name="newView"></param>
        public void ViewChanged(string newView)
        {
        }

        #endregion

        #region interface implimentation
        /// <summary>
        /// 这个函数在这里一直是true的
        /// </summary>
        /// <returns></returns>
        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        #endregion

        #region SimpleEvent handle

        /// <summary>
        /// 每个User Control抛出的消息的处理，主要是顶层要知道每个User Control是否已经处理完了相应的任务，
        /// 便于决定是否可以给伺服发送新的指令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControlsUploadEndedEventHandle(object sender, SimpleEvent_EventArgs e)
        {
            // An upload end from the IO function view does not touch the exit flag and is not
            // passed to the host. It only pushes the current Axis into the input and output views
            // and connects them, so they read their data again after the function parameters have
            // loaded.
            if (sender is Config_IOFunction)
            {
                this.CONF_DigitalInput.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // Axis returns m_Axis here, which is still null if the Axis setter has never
                    // received a non-empty value.
                    this.CONF_DigitalInput.Axis = this.Axis;
                    this.CONF_DigitalInput.Connect();

                }));
                
                
                //数字输出中的param再检查一次，要指定当前轴
                this.CONF_DigitalOutput.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.CONF_DigitalOutput.Axis = this.Axis;
                    this.CONF_DigitalOutput.Connect();
                }

                    ));
            }
            else
            {
                // This resets the exit flag to true after any view finishes uploading. Disconnect,
                // errors and each new IsCanExitPage check also set the flag again.
                m_IsCanExitTool = true; //外部的Tab按键根据此判断来给用户退出再进入这个Tab的答案
                // The null check skips raising the event when the host has no subscribers.
                if (UploadEndedEvent != null)
                {
                    UploadEndedEvent(this, new SimpleEvent_EventArgs());
                }
            }
        }

        /// <summary>
        /// 每个User Control抛出的下载结束消息的处理，主要是顶层要知道每个User Control是否已经处理完了相应的任务，
        /// 便于决定是否可以给伺服发送新的指令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // A download end from the IO function view makes the input and output views run their
            // own apply. Any download-end events those views raise come back through this handler
            // in the else branch, which then resets the flag and tells the host.
            if (sender is Config_IOFunction)
            {

                this.CONF_DigitalInput.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.CONF_DigitalInput.BTN_ApplyChanges_Click();
                }));
                this.CONF_DigitalOutput.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.CONF_DigitalOutput.BTN_ApplyChanges_Click();
                }));
                
            }
            else
            {
                m_IsCanExitTool = true; //外部的Tab按键根据此判断来给用户退出再进入这个Tab的答案
                if (DownloadEndedEvent != null)
                {
                    DownloadEndedEvent(this, new SimpleEvent_EventArgs());
                }
            }
        }

        /// <summary>
        /// 每个User Control抛出的错误消息事件的处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Any child's error resets the exit flag, so a failed operation does not block leaving
            // the page.
            m_IsCanExitTool = true;
            if (ErrorEvent != null)
            {
                ErrorEvent(this, new SimpleEvent_EventArgs());
            }
        }
        #endregion

        #region attributes
        /// <summary>
        /// 轴
        /// </summary>
        public string Axis
        {
            get { return m_Axis; }
            set
            {
                // A null or empty axis is ignored: the previous axis stays and nothing reconnects.
                // Assigning the same non-empty axis again still connects all three children again.
                if (value == null || value == "")
                {
                    return;
                }
                m_Axis = value;

                // Each child receives the axis before its Connect call, and the children are
                // updated in the order output, input, function.
                this.CONF_DigitalOutput.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.CONF_DigitalOutput.Axis = value;
                    this.CONF_DigitalOutput.Connect();
                }

                    ));
                this.CONF_DigitalInput.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.CONF_DigitalInput.Axis = value;
                    this.CONF_DigitalInput.Connect();
                }

                    ));
                this.CONF_Config_IOFunction.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.CONF_Config_IOFunction.Axis = value;
                    this.CONF_Config_IOFunction.Connect();
                }

                    ));
            }
        }
        public int MoreData { set; get; }
        #endregion

        #region Buttons

        /// <summary>
        /// 目前确定，这是仅有的按键能访问的接口，若需要相关接口还可以扩展
        /// </summary>
        public void BTN_CancelChanges_Click()
        {
            // Cancel, apply and offline are forwarded only to the IO function view. The input and
            // output views are reached through the event handlers above, for example through its
            // download-end event after an apply.
            this.CONF_Config_IOFunction.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.CONF_Config_IOFunction.BTN_CancelChanges_Click();
            }

                ));
        }
        /// <summary>
        /// 目前确定，这仅有的按键能访问的接口，若需要相关接口还可以扩展
        /// </summary>
        public void BTN_ApplyChanges_Click()
        {


            this.CONF_Config_IOFunction.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.CONF_Config_IOFunction.BTN_ApplyChanges_Click();
            }

                ));
        }
        /// <summary>
        /// 目前确定，这仅有的按键能访问的接口.保存到伺服中去
        /// </summary>
        public void BTN_OffLine_Click()
        {

            this.CONF_Config_IOFunction.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.CONF_Config_IOFunction.BTN_OffLine_Click();
            }

           ));
        }
        private void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {
            #region English
            // LanguageType 0 selects the English tab texts and 1 the Chinese ones. Any other
            // value, or an unknown message, leaves the visibility unchanged.
            if (MainMenu.LanguageType == 0)
            {
                //switch控制，切换界面
                switch (e.Message)
                {
                    //控制切换界面
                    case "Digital IO":
                        // The Digital IO tab shows the output and input views together and hides
                        // the function view. The parameter tab does the reverse.
                        CONF_DigitalOutput.Visibility = Visibility.Visible;
                        CONF_Config_IOFunction.Visibility = Visibility.Collapsed;
                        CONF_DigitalInput.Visibility = Visibility.Visible;
                        break;
                    case "IO Function_Parameter":
                        CONF_DigitalOutput.Visibility = Visibility.Collapsed;
                        CONF_DigitalInput.Visibility = Visibility.Collapsed;
                        CONF_Config_IOFunction.Visibility = Visibility.Visible;
                        break;
                    default:
                        break;
                }

            }
            #endregion
            #region Chinese
            if (MainMenu.LanguageType == 1)
            {
                //switch控制，切换界面
                switch (e.Message)
                {
                    //控制切换界面
                    case "数字IO":
                        // Same switch as the English branch, keyed on the Chinese tab texts.
                        CONF_DigitalOutput.Visibility = Visibility.Visible;
                        CONF_Config_IOFunction.Visibility = Visibility.Collapsed;
                        CONF_DigitalInput.Visibility = Visibility.Visible;
                        break;
                    case "IO功能参数设置":
                        CONF_Config_IOFunction.Visibility = Visibility.Visible;
                        CONF_DigitalInput.Visibility = Visibility.Collapsed;
                        CONF_DigitalOutput.Visibility = Visibility.Collapsed;
                        break;

                }

            }
            #endregion
        }

        #endregion
    }
}
