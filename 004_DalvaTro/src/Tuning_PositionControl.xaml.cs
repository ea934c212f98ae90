/*
 * Hosts a position-loop tuning page that shows either one shared Position page or a terminal in
 * its frame, picked by a row of tab buttons. Connect, Disconnect, Close, axis changes and exit
 * checks from the host window are passed on to the graph viewer, status strip, Position page and
 * terminal, each through its own Dispatcher.Invoke. Controls are disabled while a download, upload
 * or apply runs. They are enabled again when m_Position reports that the operation ended or
 * failed. In offline mode they stay enabled throughout. The selected sub-tab is saved to settings,
 * and Prev/Next raise InternalToolChangedEvent naming the neighbouring tool in the current
 * language.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


using StatusesLibrary;
using GeneralServices;
using GeneralServicesForTools;
using TuningLib;
using TerminalControls;
using DataRecordingLibrary;
using SelneNia;
using Communication;
using System.IO;

namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for Tuning_PositionControl.xaml
    /// </summary>
    public partial class Tuning_PositionControl : Page, CynevexPageCommunicationInterface, CynevexPageBaseInterface, TuningPageInterface
    {
        /// <summary>
        /// One Position page serves three tabs; TAB_Buttons_Clicked sets its MoreData to choose
        /// what it shows before navigating to it.
        /// </summary>
        private Position m_Position;
        /// <summary>
        /// Shown in FRAME_Main in place of m_Position when the Terminal tab is chosen, and given
        /// the same axis.
        /// </summary>
        private TerminalControl m_Terminal;
        #region Events
        /// <summary>
        /// Raised by the Prev and Next buttons with the display name of the tool to switch to.
        /// </summary>
        public event SimpleEvent InternalToolChangedEvent;
        #endregion

        public Tuning_PositionControl()
        {
            InitializeComponent();

            // Subscribed before any button is added or clicked, so the initial ClickButton below
            // already goes through TAB_Buttons_Clicked.
            TAB_Buttons.ButtonClickedEvent += new SimpleEvent(TAB_Buttons_Clicked);

            DRECORD_GraphicViewerControl.GraphParent = "Position_Tunning";
            DRECORD_GraphicViewerControl.RecStartGivenEvent += new SimpleEvent(RecStartGivenEventHandler);

            m_Position = new Position();

            // These three events are what re-enable the controls that Apply, Cancel and readTXT
            // disable in online mode.
            m_Position.DownloadEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            m_Position.UploadEndedEvent += new SimpleEvent(UploadEndedEventHandler);
            m_Position.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            m_Terminal = new TerminalControl();

            // Tab order is codes 11, 12, 10, then Terminal; TAB_Buttons_Clicked maps the same
            // codes to MoreData 0, 1, 4 and 5.
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(11));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(12));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(10));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Terminal));

            string initialPageToLoad;
            // Both branches choose the code-11 text, so the page always opens on that tab.
            try
            {
                initialPageToLoad = TabLikeButtonText.Instance.GetDataDescriptionByCode(11);
            }
            catch
            {
                initialPageToLoad = TabLikeButtonText.Instance.GetDataDescriptionByCode(11);
            }
            TAB_Buttons.ClickButton(initialPageToLoad);

            // The page starts disabled and only becomes usable through Connect.
            EnableConnectedControl(false);
        }

        #region Public Methods

        /// <summary>
        /// Sets up every child for the current connection; may be called from a non-UI thread
        /// because each child call is marshalled with Dispatcher.Invoke, which blocks until the
        /// action has run.
        /// </summary>
        public void Connect()
        {
            if (Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);
            }
            else
            {
                EnableConnectedControl(false);
            }

            // readTXT repeats the offline check and also starts m_Position's offline handling.
            readTXT();

            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    DRECORD_GraphicViewerControl.Connect();
                }
            ));

            CommHandler currentCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            // With no current connection the status strip, Position page and terminal are not
            // connected, and the controls keep the state set above: enabled offline, disabled
            // online.
            if (currentCommHandler == null)
                return;

            STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    STATUS_VerySmallControl.Connect();
                }
            ));

            m_Position.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    m_Position.Connect();
                }
            ));

            m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    m_Terminal.Connect();
                }
            ));

            // Reached only when a connection exists; enables the controls even if an operation
            // started by readTXT is still running.
            EnableConnectedControl(true);
        }

        /// <summary>
        /// Passes false to every child's Disconnect, whatever isCommunicationError holds, then
        /// disables the page's controls.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    STATUS_VerySmallControl.Disconnect(false);
                }
            ));
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    DRECORD_GraphicViewerControl.Disconnect(false);
                }
            ));
            m_Position.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    m_Position.Disconnect(false);
                }
            ));

            m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    m_Terminal.Disconnect(false);
                }
            ));

            EnableConnectedControl(false);
        }

        /// <summary>
        /// A veto from the graph viewer is final. A veto from m_Position asks the user with a
        /// Yes/No dialog, and Yes overrides it. Every path that returns true first disconnects the
        /// status strip, so calling this has a side effect even if the page then stays open.
        /// </summary>
        public bool IsCanExitPage()
        {
            bool isCanExitPage = true;

            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    isCanExitPage = DRECORD_GraphicViewerControl.IsCanExitPage();
                }
            ));

            if (!isCanExitPage)
                return false;

            m_Position.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    isCanExitPage = m_Position.IsCanExitPage();
                }
            ));

            if (!isCanExitPage)
            {
                bool result = ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(27),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(11), EDialogTheme.INFO, "Yes", "No", false);

                if (!result)
                    return false;

                isCanExitPage = true;
            }

            STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    STATUS_VerySmallControl.Disconnect(false);
                }
            ));

            return isCanExitPage;
        }

        /// <summary>
        /// Returns true when either the graph viewer or m_Position reports changed data. Despite
        /// its name, the local only collects those flags.
        /// </summary>
        public bool IsDataChanged()
        {
            bool isCanExitPage = false;

            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    isCanExitPage |= DRECORD_GraphicViewerControl.IsDataChanged();
                }
            ));

            m_Position.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    isCanExitPage |= m_Position.IsDataChanged();
                }
            ));

            return isCanExitPage;
        }

        /// <summary>
        /// Closes only the graph viewer and m_Position; the status strip and terminal are not
        /// closed here.
        /// </summary>
        public void Close()
        {
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    DRECORD_GraphicViewerControl.Close();
                }
            ));
            m_Position.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    m_Position.Close();
                }
            ));
        }

        /// <summary>
        /// This page answers all four of these host queries with true.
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
        /// The same axis name goes to the Position page, status strip and terminal, so all three
        /// address one axis.
        /// </summary>
        public void AxisChanged(string axis)
        {
            m_Position.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    m_Position.Axis = axis;
                }
            ));
            STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    STATUS_VerySmallControl.Axis = axis;
                }
            ));
            m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    m_Terminal.Axis = axis;
                }
            ));
        }

        public void ViewChanged(string newView)
        {
        }

        /// <summary>
        /// True hands communication-error handling for this page to the host window.
        /// </summary>
        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Covers only the Position page and the Apply/Cancel buttons, not the tabs, graph viewer
        /// or terminal.
        /// </summary>
        private void EnableConnectedControl(bool isEnabled)
        {
            m_Position.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    m_Position.IsEnabled = isEnabled;
                }
            ));
            BTN_CancelChanges.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    BTN_CancelChanges.IsEnabled = isEnabled;
                }
            ));
            BTN_ApplyChanges.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    BTN_ApplyChanges.IsEnabled = isEnabled;
                }
            ));
        }

        /// <summary>
        /// Online, the controls are disabled before the cancel is passed to m_Position. They come
        /// back when m_Position raises DownloadEndedEvent, UploadEndedEvent or ErrorEvent. Offline
        /// they remain enabled.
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

            m_Position.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    m_Position.BTN_CancelChanges_Click();
                }
            ));
        }

        /// <summary>
        /// Same disable-then-forward pattern as Cancel, using m_Position's apply action.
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

            m_Position.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    m_Position.BTN_ApplyChanges_Click();
                }
            ));
        }

        /// <summary>
        /// LanguageType 0 selects the English tool name and 1 the Chinese one. Any other value
        /// raises no event.
        /// </summary>
        private void BTN_Prev_Click(object sender, RoutedEventArgs e)
        {
            if ((SelneNia.MainMenu.LanguageType) == 0)
            {
                if (InternalToolChangedEvent != null)
                    InternalToolChangedEvent(this, new SimpleEvent_EventArgs("Velocity Control"));
            }

            if ((SelneNia.MainMenu.LanguageType) == 1)
            {
                if (InternalToolChangedEvent != null)
                    InternalToolChangedEvent(this, new SimpleEvent_EventArgs("速度环"));
            }
        }

        /// <summary>
        /// Same language selection as BTN_Prev_Click, naming the tool that follows this one.
        /// </summary>
        private void BTN_Next_Click(object sender, RoutedEventArgs e)
        {
            if ((SelneNia.MainMenu.LanguageType) == 0)
            {
                if (InternalToolChangedEvent != null)
                    InternalToolChangedEvent(this, new SimpleEvent_EventArgs("Automatic Gain"));
            }

            if ((SelneNia.MainMenu.LanguageType) == 1)
            {
                if (InternalToolChangedEvent != null)
                    InternalToolChangedEvent(this, new SimpleEvent_EventArgs("自动增益"));

            }
        }

        #region Event Handlers

        /// <summary>
        /// Every end or error from m_Position enables the controls again, so a failed operation
        /// does not leave the page locked.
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

        #endregion

        /// <summary>
        /// Compares the clicked tab text with the localized label for each code. Code 11 matches by
        /// Contains, so any text containing that label counts. The other codes need an exact match.
        /// Text that matches nothing navigates nowhere.
        /// </summary>
        private void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {
            m_Position.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    if (e.Message.Contains(TabLikeButtonText.Instance.GetDataDescriptionByCode(11)))
                    {
                        // MoreData is set before Navigate so the Position page shows the chosen
                        // section as it is displayed.
                        m_Position.MoreData = 0;
                        FRAME_Main.Navigate(m_Position);
                    }
                    else if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode(12))
                    {
                        m_Position.MoreData = 1;
                        FRAME_Main.Navigate(m_Position);
                    }
                    else if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode(10))
                    {
                        m_Position.MoreData = 4;
                        FRAME_Main.Navigate(m_Position);
                    }
                    else if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Terminal))
                    {
                        // MoreData is still changed to 5, but the frame shows the terminal instead
                        // of m_Position.
                        m_Position.MoreData = 5;
                        FRAME_Main.Navigate(m_Terminal);
                    }
                }
            ));

            // Runs for every click, matched or not, and saves the settings immediately under the
            // key Position_SubTool.
            SettingsHandler.Instance.SetSettingsData("Position_SubTool", e.Message);
            SettingsHandler.Instance.Save();
        }

        /// <summary>
        /// A recording start in the graph viewer is passed on to m_Position.
        /// </summary>
        private void RecStartGivenEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_Position.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    m_Position.RecStartGivenEventHandler();
                }
            ));
        }

        /// <summary>
        /// The AllMotorsOff handlers (the page's All Motors Off button) disable the whole page when
        /// pressed and enable it again on end or error.
        /// </summary>
        private void AllMotorsOffEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Re-enables the whole page, not just the controls handled by EnableConnectedControl.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.IsEnabled = true;
                }
            ));
        }

        private void AllMotorsOffErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.IsEnabled = true;
                }
            ));
        }

        private void AllMotorsOffPressedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.IsEnabled = false;
                }
            ));
        }

        /// <summary>
        /// Called from Connect. Applies the same offline/online enable rule as Apply and Cancel,
        /// then starts m_Position's offline action. Online, the controls stay disabled until one of
        /// m_Position's end or error events arrives, or until Connect reaches its final
        /// EnableConnectedControl(true).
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

            m_Position.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    m_Position.BTN_OffLine_Click();
                }
            ));
        }

        #endregion
    }
}
