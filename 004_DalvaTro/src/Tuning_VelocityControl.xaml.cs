/*
 * Hosts a velocity tuning page. One Velocity view serves four tabs, told apart by its MoreData
 * value, and a terminal serves the fifth; both are shown in FRAME_Main next to a recorder graph
 * and a small status control. The page forwards connect, disconnect, close, axis changes and exit
 * checks to these child controls, each through that control's Dispatcher.Invoke, so every call
 * runs synchronously on the control's UI thread. When online, apply and cancel disable the
 * velocity view and both buttons until the velocity view raises its download-ended, upload-ended
 * or error event. The previous and next buttons raise InternalToolChangedEvent with the name of
 * the neighbouring tuning tool.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GeneralServices;
using GeneralServicesForTools;
using SelneNia;
using TerminalControls;
using Communication;
using TuningLib;
using StatusesLibrary;

namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for Tuning_VelocityControl.xaml
    /// </summary>
    public partial class Tuning_VelocityControl : Page, CynevexPageCommunicationInterface, TuningPageInterface, GeneralServices.CynevexPageBaseInterface
    {
        /// <summary>
        /// Created once in the constructor and shown in FRAME_Main only when the Terminal tab is
        /// chosen.
        /// </summary>
        private TerminalControl m_Terminal;
        /// <summary>
        /// Shared by the other four tabs; before navigating, TAB_Buttons_Clicked sets MoreData to
        /// pick which part of the view applies.
        /// </summary>
        private Velocity m_Velocity;

        /// <summary>
        /// Raised by BTN_Prev_Click and BTN_Next_Click with the localized name of the tool to
        /// switch to.
        /// </summary>
        public event SimpleEvent InternalToolChangedEvent;

        public Tuning_VelocityControl()
        {
            InitializeComponent();
            // Subscribed before the buttons are added and clicked below, so the initial
            // ClickButton already reaches TAB_Buttons_Clicked and fills the frame.
            TAB_Buttons.ButtonClickedEvent += new SimpleEvent(TAB_Buttons_Clicked);

            DRECORD_GraphicViewerControl.GraphParent = "Velocity_Tunning";
            DRECORD_GraphicViewerControl.RecStartGivenEvent += new SimpleEvent(RecStartGivenEventHandler);

            // The ended and error events subscribed here are what re-enable the controls after
            // apply or cancel disabled them.
            m_Velocity = new Velocity();
            m_Velocity.DownloadEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            m_Velocity.UploadEndedEvent += new SimpleEvent(UploadEndedEventHandler);
            m_Velocity.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            m_Terminal = new TerminalControl();

            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(7));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(8));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.VelocityFilters));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(10));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Terminal));
            
            string varToClick;
            try
            {
                // If reading the saved sub-tool throws, the catch falls back to the text of the
                // first tab, code 7.
                varToClick = SettingsHandler.Instance.GetSettingsData("Velocity_SubTool");
            }
            catch
            {
                varToClick = TabLikeButtonText.Instance.GetDataDescriptionByCode(7);
            }

            // Clicking the saved tab, or the first one, here navigates the frame to it and stores it
            // as the saved sub-tool.
            TAB_Buttons.ClickButton(varToClick);

            // Controls start disabled and stay so until Connect, or an offline path, enables them.
            EnableConnectedControl(false);
        }

        /// <summary>
        /// Always ends with the controls enabled when a connection exists; with no current
        /// connection it returns early, after readTXT and the graph have run but before the status,
        /// velocity and terminal controls connect.
        /// </summary>
        public void Connect()
        {
            // In offline mode the controls are usable without a device, so they are enabled here;
            // online they stay disabled until the children have connected.
            if (Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);
            }
            else
            {
                EnableConnectedControl(false);
            }
            // Runs the velocity view's offline handler on every connect, which repeats the
            // enable/disable choice above before doing so.
            readTXT();

            // Invoke blocks until the delegate has run, so the graph is connected before the
            // connection lookup below.
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    DRECORD_GraphicViewerControl.Connect();
                }
                ));
            CommHandler ch = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            // A null connection leaves the status, velocity and terminal controls unconnected, and
            // the enabled state is whatever the offline flag chose above.
            if (ch == null)
                return;

            
            STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    STATUS_VerySmallControl.Connect();
                }
                ));
            m_Velocity.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    m_Velocity.Connect();
                }
                ));
            m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    m_Terminal.Connect();
                }
                ));

            // Reached only after all four children have connected.
            EnableConnectedControl(true);
        }

        /// <summary>
        /// The isCommunicationError argument is not passed on; every child is told
        /// Disconnect(false).
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    STATUS_VerySmallControl.Disconnect(false);
                }
                ));
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    DRECORD_GraphicViewerControl.Disconnect(false);
                }
                ));
            m_Velocity.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    m_Velocity.Disconnect(false);
                }
                ));
            m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    m_Terminal.Disconnect(false);
                }
                ));

            // After disconnecting, the controls stay usable only in offline mode.
            if (Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);

            }
            else
            {
                EnableConnectedControl(false);
            }
        }

        /// <summary>
        /// Asks the graph first and gives up at once if it refuses. Only if the velocity view
        /// refuses does it ask the user, through a modal dialog; declining keeps the page open.
        /// When the result is true, the status control is disconnected as a side effect.
        /// </summary>
        public bool IsCanExitPage()
        {
            bool isCanExitPage = true;

            
            // Invoke is synchronous, so the captured local holds the graph's answer when it is
            // tested on the next statement.
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    isCanExitPage = DRECORD_GraphicViewerControl.IsCanExitPage();
                }
                ));

            if (!isCanExitPage)
            {
                return false;
            }

            
            m_Velocity.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    isCanExitPage = m_Velocity.IsCanExitPage();
                }
                ));

            if (!isCanExitPage)
            {
                bool ret = ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(29),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(11), EDialogTheme.INFO, showCheckBox: false);

                // A false dialog result keeps the page; otherwise the velocity view's refusal is
                // overridden and leaving goes ahead.
                if (!ret)
                {
                    return false;
                }

                isCanExitPage = true;
            }

            // Reached only when leaving is allowed, so the status control keeps running whenever
            // the page stays open.
            STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    STATUS_VerySmallControl.Disconnect(false);
                }
                ));

            return isCanExitPage;
        }

        /// <summary>
        /// ORs the changed flags of the graph and the velocity view; for example, graph false and
        /// velocity true gives true. The local's name is kept from the exit check, but here it
        /// holds "data changed".
        /// </summary>
        public bool IsDataChanged()
        {
            bool isCanExitPage = false;

            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    isCanExitPage |= DRECORD_GraphicViewerControl.IsDataChanged();
                }
                ));
            m_Velocity.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    isCanExitPage |= m_Velocity.IsDataChanged();
                }
                ));

            return isCanExitPage;
        }

        /// <summary>
        /// Closes only the graph and the velocity view; the terminal and status control get no
        /// Close call here.
        /// </summary>
        public void Close()
        {
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    DRECORD_GraphicViewerControl.Close();
                }
                ));
            m_Velocity.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    m_Velocity.Close();
                }
                ));
        }

        /// <summary>
        /// Constant answers to the host window: connection is allowed, the communication combo,
        /// general buttons and axis combo are shown, and the page handles communication errors
        /// itself.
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
            return true;
        }

        /// <summary>
        /// Pushes the new axis to the velocity, status and terminal controls, in that order; the
        /// graph is not told.
        /// </summary>
        public void AxisChanged(string axis)
        {
            m_Velocity.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    m_Velocity.Axis = axis;
                }
                ));
            STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    STATUS_VerySmallControl.Axis = axis;
                }
                ));
            m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    m_Terminal.Axis = axis;
                }
                ));
        }

        public void ViewChanged(string newView)
        {
            
        }

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        #region Private Methods
        /// <summary>
        /// The single place that sets the enabled state of the velocity view and the apply and
        /// cancel buttons. Each control is set through its own dispatcher, so callers on any thread
        /// can use it.
        /// </summary>
        private void EnableConnectedControl(bool isEnabled)
        {
            m_Velocity.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    m_Velocity.IsEnabled = isEnabled;
                }
                ));

            BTN_CancelChanges.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    BTN_CancelChanges.IsEnabled = isEnabled;
                }
                ));
            BTN_ApplyChanges.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    BTN_ApplyChanges.IsEnabled = isEnabled;
                }
                ));
        }
        #endregion

        /// <summary>
        /// Disables the controls first when online, so no second apply or cancel can start before
        /// the velocity view raises an ended or error event.
        /// </summary>
        private void BTN_CancelChanges_Click(object sender, RoutedEventArgs e)
        {
            if (Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);

            }
            else
            {
                EnableConnectedControl(false);
            }

            m_Velocity.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                new Action(
                                delegate()
                                {
                                    m_Velocity.BTN_CancelChanges_Click();
                                }
                                ));
        }

        /// <summary>
        /// Same guard as cancel: when online, controls stay disabled until
        /// DownloadEndedEventHandler, UploadEndedEventHandler or ErrorEventHandler runs.
        /// </summary>
        private void BTN_ApplyChanges_Click(object sender, RoutedEventArgs e)
        {
            if (Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);

            }
            else
            {
                EnableConnectedControl(false);
            }

            m_Velocity.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    m_Velocity.BTN_ApplyChanges_Click();
                }
                ));

        }

        private void BTN_Prev_Click(object sender, RoutedEventArgs e)
        {
            // Language 0 sends the English tool name and language 1 the Chinese one; any other
            // LanguageType value raises nothing.
            if (MainMenu.LanguageType == 0)
            {
                if (InternalToolChangedEvent != null)
                {
                    InternalToolChangedEvent(this, new SimpleEvent_EventArgs(
                            "Current Control"));
                }

            }

            if (MainMenu.LanguageType == 1)
            {
                if (InternalToolChangedEvent != null)
                {
                    InternalToolChangedEvent(this, new SimpleEvent_EventArgs(
                            "电流环"));
                }
            }
        }

        /// <summary>
        /// Mirrors BTN_Prev_Click but names the position tool as the next one.
        /// </summary>
        private void BTN_Next_Click(object sender, RoutedEventArgs e)
        {
            if (MainMenu.LanguageType == 0)
            {
                if (InternalToolChangedEvent != null)
                {
                    InternalToolChangedEvent(this, new SimpleEvent_EventArgs(
                            "Position Control"));
                }

            }

            if (MainMenu.LanguageType == 1)
            {
                if (InternalToolChangedEvent != null)
                {
                    InternalToolChangedEvent(this, new SimpleEvent_EventArgs(
                            "位置环"));
                }
            }
        }

        /// <summary>
        /// Re-enables the controls after a failed operation, so the user is not left locked out
        /// following an error.
        /// </summary>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }

        private void SaveEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }
        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }

        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }

        /// <summary>
        /// Forwards the recorder's start signal from the graph to the velocity view on the view's
        /// dispatcher.
        /// </summary>
        private void RecStartGivenEventHandler(object sender, SimpleEvent_EventArgs e)
        {

            m_Velocity.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    m_Velocity.RecStartGivenEventHandler();
                }
                ));
        }

        /// <summary>
        /// Maps the clicked tab text to a view. For example, the text for code 8 sets MoreData to 1
        /// and shows the velocity view, while the Terminal text sets MoreData to 5 and shows the
        /// terminal instead.
        /// </summary>
        private void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {
            m_Velocity.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    // Only this first tab is matched with Contains, so any message containing the
                    // code-7 text is caught here before the exact-equality tests below.
                    if (e.Message.Contains(TabLikeButtonText.Instance.GetDataDescriptionByCode(7)))
                    {
                        m_Velocity.MoreData = 0;
                        FRAME_Main.Navigate(m_Velocity);
                    }
                    else
                        if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode(8))
                        {
                            m_Velocity.MoreData = 1;
                            FRAME_Main.Navigate(m_Velocity);
                        }
                        else if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.VelocityFilters))
                        {
                            m_Velocity.MoreData = 2;
                            FRAME_Main.Navigate(m_Velocity);
                        }
                        else if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode(10))
                        {
                            m_Velocity.MoreData = 4;
                            FRAME_Main.Navigate(m_Velocity);
                        }
                        else if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Terminal))
                        {
                            m_Velocity.MoreData = 5;
                            FRAME_Main.Navigate(m_Terminal);
                        }

                }
                ));
            // Saved after every click, even when the message matched no tab, so the constructor
            // restores that text on the next start.
            SettingsHandler.Instance.SetSettingsData("Velocity_SubTool", e.Message);
            SettingsHandler.Instance.Save();
        }

        /// <summary>
        /// Together with the pressed handler below, this toggles the whole page: pressing disables
        /// it, and the ended or error event enables it again.
        /// </summary>
        private void AllMotorsOffEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    IsEnabled = true;
                }
                ));
        }

        private void AllMotorsOffErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    IsEnabled = true;
                }
                ));
        }

        private void AllMotorsOffPressedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            //To avoid more than one AllMotorsOff presses in parallel.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    IsEnabled = false;
                }
                ));
        }

        /// <summary>
        /// Sets the controls by the offline flag, then runs the velocity view's offline handler on
        /// that view's dispatcher. Connect calls this before any child connects.
        /// </summary>
        private void readTXT()
        {
            if (Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);

            }
            else
            {
                EnableConnectedControl(false);
            }

            m_Velocity.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                new Action(
                                delegate()
                                {
                                    m_Velocity.BTN_OffLine_Click();
                                }
                                ));
        }

    }
}
