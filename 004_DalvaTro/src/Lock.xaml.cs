/*
 * Hosts a main lock sub-page, an auxiliary lock sub-page and a terminal in FRAME_Main, switched by
 * tab buttons, alongside a graph viewer and a small status control. The chosen tab's text is saved
 * in settings and restored on the next construction. Connect, Disconnect, Close, exit checks and
 * axis changes from the host are passed on to each child through that child's own dispatcher.
 * Apply, cancel and save-to-flash disable the editing controls while online, and any ended or
 * error event re-enables them; in offline mode they stay enabled. A status handler polls seven
 * upper-cased command names and routes each value to its mapped child control; it is created in
 * the constructor and restarted on each successful Connect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TerminalControls;
using GeneralServicesForTools;
using GeneralServices;
using StatusesLibrary;
using System.Windows.Threading;
using SelneNia;
using FeedbackLib;
using UIDataControlsInteractionWithController;
using System.Xaml;

namespace DalvaTro 
{
    /// <summary>
    /// Interaction logic for Lock.xaml
    /// </summary>
    public partial class Lock : Page, CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface, CynevexGeneralButtonsInterface
    {
        TerminalControl m_Terminal;
        LockControl m_Lock;
        AuxLockControl m_AuxLock;
        /// <summary>
        /// Upper-cased command names to poll; holds the same seven names as the keys of
        /// m_CommandStringToControl.
        /// </summary>
        List<string> m_CommandsList;
        /// <summary>
        /// Maps each polled command name to the child control that shows its value.
        /// </summary>
        Dictionary<string, Control> m_CommandStringToControl;
        SimpleStatusHandler m_SimpleStatusHandler;

        public Lock()
        {
            this.InitializeComponent();

            TAB_Buttons.ButtonClickedEvent += TAB_Buttons_Clicked;
            DRECORD_GraphicViewerControl.GraphParent = "Lock_Tunning";

            m_Lock = new LockControl();
            // Both lock controls share the same handlers, so an ended or error event from either
            // one re-enables the controls of both.
            m_Lock.DownloadEndedEvent += DownloadEndedEventHandler;
            m_Lock.UploadEndedEvent += UploadEndedEventHandler;
            m_Lock.ErrorEvent += ErrorEventHandler;

            m_AuxLock = new AuxLockControl();
            m_AuxLock.DownloadEndedEvent += DownloadEndedEventHandler;
            m_AuxLock.UploadEndedEvent += UploadEndedEventHandler;
            m_AuxLock.ErrorEvent += ErrorEventHandler;

            m_Terminal = new TerminalControl();

            // TAB_Buttons_Clicked matches against these same three text codes, so the two places
            // must use the same codes.
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(33));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(34));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Terminal));

            string value;
            // Any exception while reading the saved tab falls back to a fixed tab text.
            try
            { value = GeneralServicesForTools.SettingsHandler.Instance.GetSettingsData("Lock_SubTool"); }
            catch
            { value = "Main Position Lock"; }
            TAB_Buttons.ClickButton(value);

            // Must run after m_Lock and m_AuxLock exist, because it reads their status controls.
            // It must also run before Connect, Disconnect, Close or AxisChanged, which all use
            // m_SimpleStatusHandler.
            StartStatusesReading();

            // In offline mode editing is allowed without a connection. Online, the controls start
            // disabled until Connect succeeds.
            if (Log4NetWrapper.Instance.OffLine)
                EnableConnectedControl(true);
            else
                EnableConnectedControl(false);

        }
        #region CynevexPageCommunicationInterface
        public void Connect()
        {
            if (Log4NetWrapper.Instance.OffLine)
                EnableConnectedControl(true);
            else
                EnableConnectedControl(false);

            // Dispatcher.Invoke runs each child call synchronously on that child's thread, so the
            // children connect one after another in this order.
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                DRECORD_GraphicViewerControl.Connect();
            }));

            Communication.CommHandler WantedConnection = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
            // With no current connection, only the graph has been connected. The status control,
            // lock pages and terminal are skipped, and polling is not restarted.
            if (WantedConnection == null)
                return;

            this.STATUS_VerySmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                STATUS_VerySmallControl.Connect();
            }));

            this.m_Lock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                m_Lock.Connect();
            }));

            this.m_AuxLock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                m_AuxLock.Connect();
            }));


            this.m_Terminal.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                m_Terminal.Connect();
            }));

            EnableConnectedControl(true);

            // Stopping and then starting restarts polling on every connect, using the command list
            // and map built in StartStatusesReading.
            m_SimpleStatusHandler.Stop();
            m_SimpleStatusHandler.Start(m_CommandsList, m_CommandStringToControl);

        }

        public void Disconnect(bool isCommunicationError = false)
        {
            // Polling is stopped before any child is disconnected.
            m_SimpleStatusHandler.Stop();

            STATUS_VerySmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                STATUS_VerySmallControl.Disconnect(false);
            }));

            DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                DRECORD_GraphicViewerControl.Disconnect(false);
            }));

            this.m_Lock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                m_Lock.Disconnect(false);
            }));

            this.m_AuxLock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                m_AuxLock.Disconnect(false);
            }));

            this.m_Terminal.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                m_Terminal.Disconnect(false);
            }));

            if (Log4NetWrapper.Instance.OffLine)
                EnableConnectedControl(true);
            else
                EnableConnectedControl(false);

        }

        /// <summary>
        /// A veto from the graph viewer is final. Unsaved state in either lock page can be
        /// overridden by answering Yes. Every path that reaches the final return yields true.
        /// </summary>
        public bool IsCanExitPage()
        {
            bool isCanExitPage = true;

            //Graph
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                isCanExitPage = DRECORD_GraphicViewerControl.IsCanExitPage();
            }));
            //if not OK, will be cancelled all operation
            if (!isCanExitPage)
                return false;

            //Lock
            this.m_Lock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                isCanExitPage = m_Lock.IsCanExitPage();
            }));
            this.m_AuxLock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                // The &= makes a false result from either lock page trigger the question below.
                isCanExitPage &= m_AuxLock.IsCanExitPage();
            }));
            //if not OK, ask user
            if (!isCanExitPage)
            {
                bool answer = ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(54),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(11), default(EDialogTheme), "Yes", "No", false);
                if (!answer)
                    return false;
                else
                    isCanExitPage = true;
            }

            // Runs only when exit is allowed, disconnecting the status control before the page is
            // left.
            STATUS_VerySmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                STATUS_VerySmallControl.Disconnect(false);
            }));

            return isCanExitPage;
        }

        public bool IsDataChanged()
        {
            // Collects the OR of the three IsDataChanged results. It is true if the graph or
            // either lock page reports a change.
            bool isCanExitPage = false;
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                isCanExitPage |= DRECORD_GraphicViewerControl.IsDataChanged();
            }));
            //Lock
            this.m_Lock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                isCanExitPage |= m_Lock.IsDataChanged();
            }));
            this.m_AuxLock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                isCanExitPage |= m_AuxLock.IsDataChanged();
            }));

            return isCanExitPage;
        }

        public void Close()
        {
            // Polling stops before the children are closed.
            m_SimpleStatusHandler.Stop();

            DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                DRECORD_GraphicViewerControl.Close();
            }));
            //Lock
            this.m_Lock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                m_Lock.Close();
            }));
            this.m_AuxLock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                m_AuxLock.Close();
            }));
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
        /// The new axis goes to both lock pages on their dispatchers, and directly to the poller
        /// and the status control.
        /// </summary>
        public void AxisChanged(string axis)
        {
            m_Lock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                m_Lock.Axis = axis;
            }));
            m_AuxLock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                m_AuxLock.Axis = axis;
            }));
            m_SimpleStatusHandler.Axis = axis;
            STATUS_VerySmallControl.Axis = axis;
        }
        public void ViewChanged(string newView)
        {
        }
        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }
        public void SaveToFlashStarted()
        {
            STATUS_VerySmallControl.SaveToFlashStarted();
        }
        public void SaveToFlashEnded()
        {
            STATUS_VerySmallControl.SaveToFlashEnded();
        }

        #endregion

        #region private
        /// <summary>
        /// Toggles only the two lock pages and the page's Apply and Cancel buttons. The terminal
        /// and the save-to-flash button are left as they are.
        /// </summary>
        private void EnableConnectedControl(bool isEnabled)
        {
            m_Lock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                m_Lock.IsEnabled = isEnabled;
            }));

            m_AuxLock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                m_AuxLock.IsEnabled = isEnabled;
            }));

            BTN_CancelChanges.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                BTN_CancelChanges.IsEnabled = isEnabled;
            }));

            BTN_ApplyChanges.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                BTN_ApplyChanges.IsEnabled = isEnabled;
            }));

        }

        /// <summary>
        /// Online, the controls are disabled before the click is forwarded. They are re-enabled by
        /// one of the ended or error handlers.
        /// </summary>
        private void BTN_CancelChanges_Click(object sender, RoutedEventArgs e)
        {
            if (Log4NetWrapper.Instance.OffLine)
                EnableConnectedControl(true);
            else
                EnableConnectedControl(false);

            m_Lock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                m_Lock.BTN_CancelChanges_Click();
            }));
            m_AuxLock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                m_AuxLock.BTN_CancelChanges_Click();
            }));

        }

        /// <summary>
        /// Same pattern as cancel: disable while online, then forward the click to the main lock
        /// page first and the auxiliary page second.
        /// </summary>
        private void BTN_ApplyChanges_Click(object sender, RoutedEventArgs e)
        {
            if (Log4NetWrapper.Instance.OffLine)
                EnableConnectedControl(true);
            else
                EnableConnectedControl(false);

            m_Lock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                m_Lock.BTN_ApplyChanges_Click();
            }));
            m_AuxLock.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                m_AuxLock.BTN_ApplyChanges_Click();
            }));
        }

        /// <summary>
        /// If any child has unsaved edits, the user must confirm with OK. Cancel returns before the
        /// controls are disabled.
        /// </summary>
        private void BTN_SaveToFlash_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsDataChanged())
            {
                bool answer;
                answer = ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(54),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(32), default(EDialogTheme), "OK", "Cancel", false);
                if (!answer)
                    return;
            }

            if (Log4NetWrapper.Instance.OffLine)
                EnableConnectedControl(true);
            else
                EnableConnectedControl(false);

            // A new saver is created on each click. Its SaveEnded or Error event is what
            // re-enables the controls.
            DataControlsSaver dataControlsSaver = new DataControlsSaver();
            dataControlsSaver.ErrorEvent += ErrorEventHandler;
            dataControlsSaver.SaveEndedEvent += SaveEndedEventHandler;
            dataControlsSaver.Save();

        }

        /// <summary>
        /// Fills the command-to-control map and the poll list with identical upper-cased names.
        /// EventOn is shown on the main lock page.
        /// </summary>
        private void StartStatusesReading()
        {
            m_CommandStringToControl = new Dictionary<string, Control>();
            //Aux
            m_CommandStringToControl.Add("AuxLockCntr".ToUpper(), m_AuxLock.LockCounter);
            m_CommandStringToControl.Add("AuxLockVal".ToUpper(), m_AuxLock.LockPosition);
            m_CommandStringToControl.Add("AuxLockEn".ToUpper(), m_AuxLock.EanbleLockStatus);
            //main
            m_CommandStringToControl.Add("LockCntr".ToUpper(), m_Lock.LockCounter);
            m_CommandStringToControl.Add("LockVal".ToUpper(), m_Lock.LockPosition);
            m_CommandStringToControl.Add("LockEn".ToUpper(), m_Lock.EanbleLockStatus);
            //event on
            m_CommandStringToControl.Add("EventOn".ToUpper(), m_Lock.EventOnStatus);

            m_CommandsList = new List<string>();
            //Aux
            m_CommandsList.Add("AuxLockCntr".ToUpper());
            m_CommandsList.Add("AuxLockVal".ToUpper());
            m_CommandsList.Add("AuxLockEn".ToUpper());
            //main
            m_CommandsList.Add("LockCntr".ToUpper());
            m_CommandsList.Add("LockVal".ToUpper());
            m_CommandsList.Add("LockEn".ToUpper());
            //event on
            m_CommandsList.Add("EventOn".ToUpper());

            // The handler is only constructed here; Connect starts it.
            m_SimpleStatusHandler = new SimpleStatusHandler("StatusesEmbeddedInTools");

        }

        /// <summary>
        /// Raised by either lock page or by the saver. Like the other three handlers below, it
        /// re-enables the controls whatever the outcome.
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
        /// The two lock tabs are matched with Contains, while the terminal tab needs exact
        /// equality. Text that matches none of them navigates nowhere but is still saved.
        /// </summary>
        private void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                if (e.Message.Contains(TabLikeButtonText.Instance.GetDataDescriptionByCode(33)))
                    this.FRAME_Main.Navigate(this.m_Lock);
                if (e.Message.Contains(TabLikeButtonText.Instance.GetDataDescriptionByCode(34)))
                    this.FRAME_Main.Navigate(this.m_AuxLock);
                else if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Terminal))
                    this.FRAME_Main.Navigate(this.m_Terminal);
            }));
            // The raw tab text is stored and later passed to ClickButton by the constructor when
            // the page is next created.
            GeneralServicesForTools.SettingsHandler.Instance.SetSettingsData("Lock_SubTool", e.Message);
            GeneralServicesForTools.SettingsHandler.Instance.Save();

        }
        #endregion

    }//Lock
}//DalvaTro
