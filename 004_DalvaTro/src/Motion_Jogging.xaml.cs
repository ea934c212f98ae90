/*
 * Hosts a motion jogging page that combines a jogging control, a terminal, status panels and a
 * data-recording chart, and arranges them according to a saved view setting. The constructor
 * builds the child pages and restores the saved view and tab, while the interface methods fan each
 * connect, disconnect, axis, exit and close request out to the child controls through their
 * dispatchers. The m_IsStartUp flag stays true until Connect finds a current connection, and while
 * it is true view changes show controls without connecting them. The jogging control's enabled
 * state follows the connection and the offline flag.
 */
using DataRecordingLibrary;
using Communication;
using StatusesLibrary;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GeneralServices;
using GeneralServicesForTools;
using MotionLib;
using TerminalControls;
using SelneNia;
using log4net;

namespace DalvaTro
{
    /// <summary>
    /// Generic class for any Motion Jogging page.
    /// </summary>
    public partial class Motion_Jogging : Page, CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface
    {
        /// <summary>
        /// Created once in the constructor and reused, so the same terminal instance is shown
        /// either in FRAME_Sub or, through the tabs, in FRAME_Main.
        /// </summary>
        private TerminalControl m_Terminal;
        /// <summary>
        /// Single jogging page instance shared by both views; EnableConnectedControl toggles only
        /// this control, not the whole page.
        /// </summary>
        private Jogging m_Jogging;
        /// <summary>
        /// True until Connect finds a current connection; SetControlsAcordingToView checks it so
        /// that, before then, it only shows controls and does not connect them.
        /// </summary>
        private bool m_IsStartUp;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Motion_Jogging()
        {
            // Must be set before SetControlsAcordingToView runs below, or that call would try to
            // connect the status and recording controls with no connection yet.
            m_IsStartUp = true;
            InitializeComponent();

            // Assigned right after InitializeComponent because the viewer is a XAML-declared
            // element that does not exist before it.
            DRECORD_GraphicViewerControl.GraphParent = "Jogging";

            // Subscribed before any ClickButton call so that restoring the saved tab below
            // navigates FRAME_Main and saves the selection.
            TAB_Buttons.ButtonClickedEvent += TAB_Buttons_Clicked;

            m_Jogging = new Jogging();
            m_Terminal = new TerminalControl();

            string currSetSubTool;
            try
            {
                // A missing setting throws, and the catch falls back to the plain status view; for
                // example the default "View: Jogging with Statuses" lacks " with Statuses and Data
                // Recording", so the page opens in the two-frame layout.
                currSetSubTool = SettingsHandler.Instance.GetSettingsData("Motion_Jogging");
            }
            catch
            {
                currSetSubTool = "View: Jogging with Statuses";
            }
            SetControlsAcordingToView(currSetSubTool);

            // Tabs are rebuilt here after the view has been applied, so any tab click made inside
            // SetControlsAcordingToView is followed by the ClickButton below, which picks the
            // final selection.
            TAB_Buttons.ClearButtons();
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Jogging));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Terminal));

            string selButton;
            try
            {
                // The saved "Jogging_SubTool" value picks the tab; without one the page opens on
                // Jogging.
                selButton = SettingsHandler.Instance.GetSettingsData("Jogging_SubTool");
            }
            catch
            {
                selButton = TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Jogging);
            }
            TAB_Buttons.ClickButton( selButton );

            // The jogging control starts disabled and is enabled only by Connect, readTXT in
            // offline mode, or the upload, download and error handlers.
            EnableConnectedControl(false);
        }

        #region CynevexPageCommunicationInterface login

        public void Connect()
        {
            // Dispatcher.Invoke runs the action synchronously on the control's thread, so the
            // recording viewer and jogging control are connected before readTXT runs.
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        this.DRECORD_GraphicViewerControl.Connect();
                    }
                    )
                    );

            m_Jogging.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        m_Jogging.Connect();
                    }
                    )
                    );

			// Runs before the connection check below, so the offline enable state and the jogging
			// offline action apply even when no connection is available.
			readTXT();

      int connIndex = ConnHandlerList.Instance.CurrentConnectionIndex;
      CommHandler connection;
       connection= ConnHandlerList.Instance.GetConnection(connIndex);
      // With no current connection the method returns early: m_IsStartUp stays true, the status
      // panels and terminal stay unconnected, and the jogging control keeps the state readTXT gave
      // it.
      if (connection == null) {
          return;
      }

            // From here on, SetControlsAcordingToView connects the controls of whichever view is
            // chosen.
            m_IsStartUp = false;

            this.Focus();

            string currSetSubTool;
            try
            {
                currSetSubTool = SettingsHandler.Instance.GetSettingsData("Motion_Jogging");
            }
            catch
            {
                currSetSubTool = "View: Jogging with Statuses";
            }

            // Only the status panel that the current view shows is connected; the Data Recording
            // view uses the very small panel and every other view uses the small one.
            if (currSetSubTool.Contains(" with Statuses and Data Recording"))
            {
                // Send priority places these calls ahead of queued Normal-priority work on that
                // dispatcher.
                this.STATUS_VerySmallControl.Dispatcher.Invoke(
                    DispatcherPriority.Send,
                    (Action)(
                        () =>
                        {
                            this.STATUS_VerySmallControl.Connect();
                        }
                        )
                        );
            }
            else
            {
                this.STATUS_SmallControl.Dispatcher.Invoke(
                    DispatcherPriority.Send,
                    (Action)(
                        () =>
                        {
                            this.STATUS_SmallControl.Connect();
                        }
                        )
                        );
            }

            this.m_Terminal.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        this.m_Terminal.Connect();
                    }
                    )
                    );

            // Reached only when a connection exists, so the jogging control is enabled here
            // regardless of the offline flag.
            EnableConnectedControl(true);
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            // Both status panels are disconnected whatever the current view, because either one
            // may have been connected by an earlier view.
            this.STATUS_SmallControl.Dispatcher.Invoke(
                    DispatcherPriority.Normal,
                    (Action)(
                        () =>
                        {
                            this.STATUS_SmallControl.Disconnect(false);
                        }
                        )
                        );
            this.STATUS_VerySmallControl.Dispatcher.Invoke(
                    DispatcherPriority.Normal,
                    (Action)(
                        () =>
                        {
                            this.STATUS_VerySmallControl.Disconnect(false);
                        }
                        )
                        );

            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        this.DRECORD_GraphicViewerControl.Disconnect(false);
                    }
                    )
                    );

            this.m_Terminal.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        this.m_Terminal.Disconnect(false);
                    }
                    )
                    );

            m_Jogging.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        m_Jogging.Disconnect(false);
                    }
                    )
                    );

			// After disconnecting, the jogging control stays usable only in offline mode;
			// otherwise it is disabled until the next Connect.
			if (Log4NetWrapper.Instance.OffLine)//čtení při offline
            {
                EnableConnectedControl(true);

            }
			else {
                EnableConnectedControl(false);                
            }
			
			 
        }

        /// <summary>
        /// The recording viewer can block the exit outright, with no prompt. A veto from the
        /// jogging control instead asks the user, and the answer "Yes" overrides it.
        /// </summary>
        public bool IsCanExitPage()
        {
            bool isCanExitPage = true;
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        isCanExitPage = this.DRECORD_GraphicViewerControl.IsCanExitPage();
                    }
                    )
                    );

            // Returning here skips the jogging check and the status disconnects, so the page stays
            // fully connected.
            if (!isCanExitPage)
            {
                return false;
            }

            m_Jogging.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        isCanExitPage = m_Jogging.IsCanExitPage();
                    }
                    )
                    );

            if ( !isCanExitPage )
            {
                // ShowModalWindow returns true for the first button, "Yes", which lets the exit
                // continue despite the jogging control's objection.
                Boolean closeAnyway = ModalDialogHandler.Instance.ShowModalWindow(
                        MessBoxShowData.Instance.GetHeaderDescriptionByCode(17),
                        MessBoxShowData.Instance.GetDataDescriptionByCode(11),
                        EDialogTheme.INFO,
                        "Yes",
                        "No",
                        false );
                if ( !closeAnyway )
                {
                    return false;
                }

                // Reached only after the user confirmed, so the page reports that it may be left.
                isCanExitPage = true;
            }

            // The status panels are disconnected only once leaving is confirmed; every earlier
            // return leaves them connected.
            this.STATUS_SmallControl.Dispatcher.Invoke(
                    DispatcherPriority.Normal,
                    (Action)(
                        () =>
                        {
                            this.STATUS_SmallControl.Disconnect(false);
                        }
                        )
                        );
            this.STATUS_VerySmallControl.Dispatcher.Invoke(
                    DispatcherPriority.Normal,
                    (Action)(
                        () =>
                        {
                            this.STATUS_VerySmallControl.Disconnect(false);
                        }
                        )
                        );

            return isCanExitPage;
        }

        /// <summary>
        /// Both children are always queried, and the flag is true if either reports changed data;
        /// for example recording false and jogging true gives true.
        /// </summary>
        public bool IsDataChanged()
        {
            bool isCanExitPage = false;
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        isCanExitPage |= this.DRECORD_GraphicViewerControl.IsDataChanged();
                    }
                    )
                    );

            m_Jogging.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        isCanExitPage |= m_Jogging.IsDataChanged();
                    }
                    )
                    );

            return isCanExitPage;
        }

        /// <summary>
        /// Only the recording viewer and the jogging control are closed here; the status panels and
        /// the terminal are handled by Disconnect and IsCanExitPage.
        /// </summary>
        public void Close()
        {
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        this.DRECORD_GraphicViewerControl.Close();
                    }
                    )
                    );

            m_Jogging.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        m_Jogging.Close();
                    }
                    )
                    );
        }

        /// <summary>Is allowed Connected</summary>
        /// <returns>-</returns>
        ///

        public bool IsAllowedConnected()
        {
            return true;
        }

        /// <summary>Do Show Communication Combo</summary>
        /// <returns>-</returns>
        ///

        public bool DoShowCommunicationCombo()
        {
            return true;
        }

        /// <summary>Do Show General Buttons</summary>
        /// <returns>-</returns>
        ///

        public bool DoShowGeneralButtons()
        {
            return true;
        }

        /// <summary>Do Show Axis Combo</summary>
        /// <returns>-</returns>
        ///

        public bool DoShowAxisCombo()
        {
            return true;
        }

        /// <summary>Axis changed</summary>
        /// <returns>-</returns>
        ///

        public void AxisChanged(string axis)
        {
            // The axis is pushed to both status panels, including the hidden one, so switching
            // views later shows the current axis without another AxisChanged call.
            this.STATUS_SmallControl.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        this.STATUS_SmallControl.Axis = axis;
                    }
                    )
                    );

            this.STATUS_VerySmallControl.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        this.STATUS_VerySmallControl.Axis = axis;
                    }
                    )
                    );

            this.m_Jogging.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        this.m_Jogging.Axis = axis;
                    }
                    )
                    );
        }

        /// <summary>
        /// The view is saved before it is applied, so the constructor restores the same layout the
        /// next time the page is created.
        /// </summary>
        public void ViewChanged(string newView)
        {
            SettingsHandler.Instance.SetSettingsData("Motion_Jogging", newView);
            SettingsHandler.Instance.Save();
            SetControlsAcordingToView(newView);
        }
        #endregion

        #region CynevexTerminalInterface login
        /// <summary>Handle communication error</summary>
        /// <returns>-</returns>
        ///

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Marshals to the jogging control's dispatcher, so the event handlers below can call it
        /// safely from any thread.
        /// </summary>
        private void EnableConnectedControl(bool isEnabled)
        {
            this.m_Jogging.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        this.m_Jogging.IsEnabled = isEnabled;
                    }
                    )
                    );
        }

        /// <summary>
        /// Error, upload end and download end all re-enable the jogging control the same way.
        /// </summary>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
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
        /// Invoked both on user clicks and on the ClickButton calls in the constructor and in
        /// SetControlsAcordingToView.
        /// </summary>
        private void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {
            this.FRAME_Main.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        // The Terminal tab matches when the message contains its text, while
                        // Jogging needs an exact match; any other message navigates nowhere but is
                        // still saved below.
                        if (e.Message.Contains(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Terminal)))  //Terminal
                        {
                            this.FRAME_Main.Navigate(m_Terminal);
                        }
                        else if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Jogging))   //Jogging
                        {
                            this.FRAME_Main.Navigate(m_Jogging);
                        }

                        // Every click is saved as the "Jogging_SubTool" setting, which the
                        // constructor and the Data Recording view read to restore the tab.
                        SettingsHandler.Instance.SetSettingsData("Jogging_SubTool", e.Message);
                            SettingsHandler.Instance.Save();
                    }
                    )
                    );
        }

        /// <summary>
        /// The Data Recording view puts jogging and the terminal behind tabs in FRAME_Main, next to
        /// the chart. Any other view shows jogging in FRAME_Main and the terminal in FRAME_Sub at
        /// once, with tabs hidden. Controls that are hidden are also disconnected.
        /// </summary>
        private void SetControlsAcordingToView(string viewType)
        {
            this.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        if ( viewType.Contains(" with Statuses and Data Recording") )    //if "View: Jogging" was selected => TAB_Buttons.Visibility = Collapsed;
                        {
                            STATUS_SmallControl.Visibility = Visibility.Collapsed;
                            // The hidden small panel is disconnected even during start-up, while
                            // connecting the shown controls waits until m_IsStartUp is false.
                            STATUS_SmallControl.Disconnect( false );

                            DRECORD_GraphicViewerControl.Visibility = Visibility.Visible;
                            if ( ( !DRECORD_GraphicViewerControl.IsConnected ) && ( !m_IsStartUp ) )
                            {
                                DRECORD_GraphicViewerControl.Connect();
                            }
                            
                            STATUS_VerySmallControl.Visibility = Visibility.Visible;
                            if ( (!STATUS_VerySmallControl.IsConnected ) && ( !m_IsStartUp ) )
                            {
                                STATUS_VerySmallControl.Connect();
                            }

                            TAB_Buttons.Visibility = Visibility.Visible;
                            string selButton;
                            try
                            {
                                // If the setting is missing, the fallback text "Jogging" is passed
                                // to ClickButton directly, and TAB_Buttons_Clicked navigates only
                                // when this text equals the Jogging tab's description.
                                selButton = SettingsHandler.Instance.GetSettingsData("Jogging_SubTool");
                            }
                            catch
                            {
                                selButton = "Jogging";
                            }

                            TAB_Buttons.ClickButton(selButton);
                            FRAME_Sub.Visibility = Visibility.Collapsed;
                            // Navigating to a null Uri empties the sub frame, so the terminal
                            // appears only through the Terminal tab in this view.
                            FRAME_Sub.Navigate((Uri)null);

                            // The chart is loaded each time this view is applied, including from
                            // the constructor while m_IsStartUp is still true.
                            DRECORD_GraphicViewerControl.LoadChart();
                        }
                        else
                        {
                            DRECORD_GraphicViewerControl.Visibility = Visibility.Collapsed;
                            DRECORD_GraphicViewerControl.Disconnect( false );

                            STATUS_VerySmallControl.Visibility = Visibility.Collapsed;
                            STATUS_VerySmallControl.Disconnect(false);

                            STATUS_SmallControl.Visibility = Visibility.Visible;
                            if ( ( !STATUS_SmallControl.IsConnected ) && ( !m_IsStartUp ) )
                            {
                                STATUS_SmallControl.Connect();
                            }

                            TAB_Buttons.Visibility = Visibility.Collapsed;
                            // In this view both pages are shown side by side, so no tab selection
                            // is restored.
                            FRAME_Main.Navigate(m_Jogging);

                            FRAME_Sub.Visibility = Visibility.Visible;
                            FRAME_Sub.Navigate(m_Terminal);
                        }
                    }
                    )
                    );
        }

        /// <summary>
        /// The AllMotorsOff handlers toggle the whole page rather than just the jogging control:
        /// the pressed event disables it, and the ended or error events enable it again.
        /// </summary>
        private void AllMotorsOffEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        this.IsEnabled = true;
                    }
                    )
                    );
        }

        private void AllMotorsOffErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        this.IsEnabled = true;
                    }
                    )
                    );
        }

        private void AllMotorsOffPressedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        this.IsEnabled = false;
                    }
                    )
                    );
        }
		#endregion

		/// <summary>
		/// In offline mode, the jogging control is enabled before its offline button action runs;
		/// otherwise that action runs with the control disabled.
		/// </summary>
		private void readTXT()
        {
            if (Log4NetWrapper.Instance.OffLine)//čtení při offline
            {
                EnableConnectedControl(true);
            }
            else {
                EnableConnectedControl(false);
            }

            m_Jogging.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                (Action)(
                    () =>
                    {
                        // Calls the jogging control's offline button handler directly, as if the
                        // button had been pressed, on that control's dispatcher.
                        m_Jogging.BTN_OffLine_Click();
                    }
                    )
                );
        }
    }
}
