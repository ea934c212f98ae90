/*
 * Hosts a pulse/direction motion page, a terminal page, two status controls of different sizes and
 * a data-recording chart, and arranges them in one of two layouts chosen by the saved
 * "Motion_Pulse_Direction" view. In the layout whose view text contains " with Statuses and Data
 * Recording", the chart and the very small status control are shown, and a tab strip switches
 * FRAME_Main between the pulse/direction page and the terminal. In the other layout, FRAME_Main
 * holds the pulse/direction page, FRAME_Sub holds the terminal and the small status control is
 * shown. Connect, Disconnect, exit checks, change checks, Close and axis changes are passed to the
 * child controls through their Dispatchers. m_IsStartUp stops layout changes from connecting
 * controls until Connect has found a current connection, and the chosen tab is saved under
 * "Pulse_Direction_SubTool".
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SelneNia;
using GeneralServicesForTools;
using Communication;
using UIDataControlsInteractionWithController;
using IxveDor;

namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for Motion_PulseDirection.xaml
    /// </summary>
    public partial class Motion_PulseDirection : Page, GeneralServices.CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface
    {
        /// <summary>
        /// Terminal page created once in the constructor; it is shown in FRAME_Main from the
        /// Terminal tab in the recording layout, or in FRAME_Sub in the other layout.
        /// </summary>
        TerminalControls.TerminalControl m_Terminal;
        /// <summary>
        /// Pulse/direction page created once; its IsEnabled is driven only through
        /// EnableConnectedControl.
        /// </summary>
        MotionLib.PulseDirection m_PulseDirection;
        /// <summary>
        /// True from construction until Connect finds a current connection; while true,
        /// SetControlsAcordingToView only shows and hides controls and connects none of them.
        /// </summary>
        bool m_IsStartUp;
        //============================
        public Motion_PulseDirection()
        {
            // Set before InitializeComponent and the first SetControlsAcordingToView call, so the
            // first layout pass connects nothing.
            m_IsStartUp = true;
            InitializeComponent();
            DRECORD_GraphicViewerControl.GraphParent = "Pulse_Direction"; 

            // Subscribed before the tab buttons are added and clicked below, so any event those
            // ClickButton calls raise reaches TAB_Buttons_Clicked.
            TAB_Buttons.ButtonClickedEvent += new SimpleEvent(TAB_Buttons_Clicked);

            // Both child pages must exist before SetControlsAcordingToView, which navigates the
            // frames to them.
            m_PulseDirection = new MotionLib.PulseDirection();
            m_Terminal = new TerminalControls.TerminalControl();
            string viewType = "";
            try
            {
                // A missing setting throws and falls back to a view text that lacks " with
                // Statuses and Data Recording", so the small-status layout with the terminal in
                // FRAME_Sub is applied.
                viewType = SettingsHandler.Instance.GetSettingsData("Motion_Pulse_Direction");
            }
            catch
            {
                viewType = "View: Pulse/Direction with Statuses";
            }
            SetControlsAcordingToView(viewType);

            // The two tab labels come from TabLikeButtonText; TAB_Buttons_Clicked compares the
            // clicked message against these same labels.
            TAB_Buttons.ClearButtons();
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.PulseDirection));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Terminal));
            try
            {
                // The value read here is never used. The read only checks whether a sub-tool was
                // ever saved, and on failure the Pulse/Direction tab is selected.
                string tmp = SettingsHandler.Instance.GetSettingsData("Pulse_Direction_SubTool");
            }
            catch
            {
                TAB_Buttons.ClickButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.PulseDirection));
            }
            TAB_Buttons.ClickButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.PulseDirection));

            // In offline mode the pulse/direction page is usable without a connection; otherwise
            // it stays disabled until Connect or one of the ended/error handlers enables it.
            if (Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);
            }
            else
            {
                EnableConnectedControl(false);
            }
        }
        //========================
        #region Communication
        public void Connect()
        {
            // The chart and the pulse/direction page are connected before the connection check, so
            // they receive Connect even when there is no current connection.
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                () =>
                {
                    DRECORD_GraphicViewerControl.Connect();
                }
                ));
            m_PulseDirection.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                () =>
                {
                    m_PulseDirection.Connect();
                }
                ));
            // With no current connection this returns early: m_IsStartUp stays true, the status
            // controls and terminal are not connected and the pulse/direction page is not enabled
            // here.
            int connectionIndex = ConnHandlerList.Instance.CurrentConnectionIndex;
            CommHandler connection = ConnHandlerList.Instance.GetConnection(connectionIndex);
            if (connection == null)
            {
                return;
            }
            // From here on, view changes connect the controls they make visible.
            m_IsStartUp = false;
            this.Focus();
            //
            string tmp = "";
            // The view is read again so that only the status control shown in the current layout
            // is connected.
            try
            {
                tmp = SettingsHandler.Instance.GetSettingsData("Motion_Pulse_Direction");
            }
            catch
            {
                tmp = "View: Pulse/Direction with Statuses";
            }
            if (tmp.Contains(" with Statuses and Data Recording"))
            {
                STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
               new Action(
               () =>
               {
                   STATUS_VerySmallControl.Connect();
               }
               ));
            }
            else
            {
                STATUS_SmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                () =>
                {
                    STATUS_SmallControl.Connect();
                }
                ));
            }
            m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
               () =>
               {
                   m_Terminal.Connect();
               }
               ));
            // Enabled only after every child has been asked to connect.
            EnableConnectedControl(true);
        }
        /// <summary>
        /// Every child is disconnected whatever the current layout, and each child's Disconnect is
        /// called with false.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            STATUS_SmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
               new Action(
               () =>
               {
                   STATUS_SmallControl.Disconnect(false);
               }
               ));
            STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
              new Action(
              () =>
              {
                  STATUS_VerySmallControl.Disconnect(false);
              }
              ));
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
             new Action(
             () =>
             {
                 DRECORD_GraphicViewerControl.Disconnect(false);
             }
             ));
            m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
               new Action(
              () =>
              {
                  m_Terminal.Disconnect(false);
              }
              ));
            m_PulseDirection.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
               new Action(
              () =>
              {
                  m_PulseDirection.Disconnect(false);
              }
              ));
            // Same rule as in the constructor: offline mode keeps the pulse/direction page enabled
            // after disconnecting.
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
        /// Checks the chart first and returns false at once, without a prompt, if it refuses; then
        /// asks the pulse/direction page and, if it refuses, lets the user decide.
        /// </summary>
        public bool IsCanExitPage()
        {
            bool isCanExitPage = true;

            #region check Graphic Viewer Control
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
               () =>
               {
                   // Dispatcher.Invoke runs the delegate synchronously, so the captured flag is
                   // set before it is tested below.
                   isCanExitPage = DRECORD_GraphicViewerControl.IsCanExitPage();
               }
               ));
            if (!isCanExitPage)
            {
                return false;
            }
            #endregion
            #region check Pulse Direction
            m_PulseDirection.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
               new Action(
              () =>
              {
                  isCanExitPage = m_PulseDirection.IsCanExitPage();
              }
              ));
            if (!isCanExitPage)
            {
                // The Yes/No dialog decides whether the pulse/direction page's refusal is
                // overridden.
                bool? result = ModalDialogHandler.Instance.ShowModalWindow(GeneralServicesForTools.MessBoxShowData.Instance.GetHeaderDescriptionByCode(19),
                    GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode((int)GeneralServicesForTools.MessBoxShowData.DataEnumCodes.BeforeExitDataChanged),
                    EDialogTheme.INFO,
                    "Yes",
                    "No",
                    false);
                // Only an explicit false keeps the user on the page; true or null both continue to
                // the exit.
                if (result == false)
                {
                    return false;
                }
                isCanExitPage = true;
            }
            #endregion
            // The status controls are disconnected only on the path where leaving is allowed.
            STATUS_SmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
               new Action(
              () =>
              {
                  STATUS_SmallControl.Disconnect(false);
              }
              ));
            STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
              new Action(
             () =>
             {
                 STATUS_VerySmallControl.Disconnect(false);
             }
             ));

            return isCanExitPage;
        }
        public bool IsDataChanged()
        {
            bool isDataChanged = false;
            #region check Graphic Viewer Control
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
               new Action(
              () =>
              {
                  // Results are OR-ed, so a change in either child makes the page report changed
                  // data; for example, chart false and pulse/direction true gives true. Both
                  // children are always queried.
                  isDataChanged |= DRECORD_GraphicViewerControl.IsDataChanged();
              }
              ));
            #endregion
            #region check Pulse Direction
            m_PulseDirection.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
               new Action(
              () =>
              {
                  isDataChanged |= m_PulseDirection.IsDataChanged();
              }
              ));
            #endregion
            return isDataChanged;
        }
        public void Close()
        {
            // Only the chart and the pulse/direction page are closed here; the terminal and status
            // controls are not called.
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
               new Action(
              () =>
              {
                  DRECORD_GraphicViewerControl.Close();
              }
              ));
            m_PulseDirection.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
               new Action(
              () =>
              {
                  m_PulseDirection.Close();
              }
              ));
        }
        /// <summary>
        /// These four queries return constant answers: connection is allowed and the communication
        /// combo, general buttons and axis combo are all shown for this page.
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
        public void AxisChanged(string axis)
        {
            // The axis goes to both status controls, whether visible or hidden, and to the
            // pulse/direction page; the chart and terminal do not receive it.
            STATUS_SmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action(
           () =>
           {
               STATUS_SmallControl.Axis = axis;
           }
           ));
            STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action(
           () =>
           {
               STATUS_VerySmallControl.Axis = axis;
           }
           ));
            m_PulseDirection.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
               new Action(
           () =>
           {
               m_PulseDirection.Axis = axis;
           }
           ));
        }
        public void ViewChanged(string newView)
        {
            // The view is saved before the layout is applied, so the constructor and Connect read
            // this view later.
            SettingsHandler.Instance.SetSettingsData("Motion_Pulse_Direction", newView);
            SettingsHandler.Instance.Save();
            SetControlsAcordingToView(newView);
        }
        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        void EnableConnectedControl(bool isEnabled)
        {
            // Only the pulse/direction page is enabled or disabled; the page itself and the other
            // children keep their state.
            m_PulseDirection.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
               new Action(
              () =>
              {
                  m_PulseDirection.IsEnabled = isEnabled;
              }
              ));
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // The error, upload-ended and download-ended handlers all re-enable the
            // pulse/direction page.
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
        private void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {
            this.FRAME_Main.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                   new Action(
                  () =>
                  {
                      // Terminal is matched with Contains and checked first, pulse/direction with
                      // exact equality; a message matching neither leaves the frame unchanged but
                      // is still saved as the sub-tool.
                      if (e.Message.Contains(GeneralServicesForTools.TabLikeButtonText.Instance.GetDataDescriptionByCode((int)GeneralServicesForTools.TabLikeButtonText.ECODES.Terminal)))
                      {
                          FRAME_Main.Navigate(m_Terminal);
                      }
                      else if (e.Message == GeneralServicesForTools.TabLikeButtonText.Instance.GetDataDescriptionByCode((int)GeneralServicesForTools.TabLikeButtonText.ECODES.PulseDirection))
                      {
                          FRAME_Main.Navigate(m_PulseDirection);
                      }

                      // The saved label is read back in SetControlsAcordingToView to restore the
                      // same tab when the recording layout is applied.
                      SettingsHandler.Instance.SetSettingsData("Pulse_Direction_SubTool", e.Message);
                      SettingsHandler.Instance.Save();
                  }
                  ));
        }


        /// <summary>
        /// Applies one of two layouts by substring test on the view text, showing, hiding and
        /// connecting or disconnecting the controls each layout uses.
        /// </summary>
        void SetControlsAcordingToView(string viewType)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
               () =>
               {
                   if (viewType.Contains(" with Statuses and Data Recording"))
                   {
                       STATUS_SmallControl.Visibility = System.Windows.Visibility.Hidden;
                       // The hidden small status control is disconnected so that only the visible
                       // status control stays connected.
                       STATUS_SmallControl.Disconnect(false);
                       DRECORD_GraphicViewerControl.Visibility = System.Windows.Visibility.Visible;

                       // Connects the chart only when it is not connected yet and startup is over;
                       // during startup Connect handles it.
                       if (!DRECORD_GraphicViewerControl.IsConnected)
                       {
                           if (!m_IsStartUp)
                           {
                               DRECORD_GraphicViewerControl.Connect();
                           }
                       }

                       STATUS_VerySmallControl.Visibility = System.Windows.Visibility.Visible;
                       if (!STATUS_VerySmallControl.IsConnected)
                       {
                           if (!m_IsStartUp)
                           {
                               STATUS_VerySmallControl.Connect();
                           }
                       }
                       TAB_Buttons.Visibility = System.Windows.Visibility.Visible;
                       String tmp = "";
                       try
                       {
                           // Restores the last chosen tab, or clicks "Pulse/Direction" when no
                           // sub-tool was ever saved.
                           tmp = SettingsHandler.Instance.GetSettingsData("Pulse_Direction_SubTool");
                       }
                       catch
                       {
                           tmp = "Pulse/Direction";
                       }
                       TAB_Buttons.ClickButton(tmp);
                       FRAME_Sub.Visibility = System.Windows.Visibility.Hidden;
                       // FRAME_Sub is emptied in this layout, so the terminal is reachable only
                       // through its tab.
                       FRAME_Sub.Navigate(null);

                       // The chart is loaded every time this layout is applied, including during
                       // construction.
                       DRECORD_GraphicViewerControl.LoadChart();
                   }
                   else
                   {
                       DRECORD_GraphicViewerControl.Visibility = System.Windows.Visibility.Hidden;
                       // In the small-status layout the chart and the very small status control
                       // are both hidden and disconnected.
                       DRECORD_GraphicViewerControl.Disconnect(false);

                       STATUS_VerySmallControl.Visibility = System.Windows.Visibility.Hidden;
                       STATUS_VerySmallControl.Disconnect(false);
                       STATUS_SmallControl.Visibility = System.Windows.Visibility.Visible;
                       if (!STATUS_SmallControl.IsConnected)
                       {
                           if (!m_IsStartUp)
                           {
                               STATUS_SmallControl.Connect();
                           }
                       }
                       // The tab strip is hidden because both pages are shown at once, one in each
                       // frame.
                       TAB_Buttons.Visibility = System.Windows.Visibility.Hidden;

                       FRAME_Main.Navigate(m_PulseDirection);
                       FRAME_Sub.Visibility = System.Windows.Visibility.Visible;
                       FRAME_Sub.Navigate(m_Terminal);
                   }
               }
               ));
        }

        private void AllMotorsOffEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Ending or failing the all-motors-off action re-enables the whole page.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
              new Action(
             () =>
             {
                 this.IsEnabled = true;
             }
             ));
        }

        private void AllMotorsOffErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
              new Action(
             () =>
             {
                 this.IsEnabled = true;
             }
             ));
        }

        private void AllMotorsOffPressedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Pressing all-motors-off disables the whole page until the ended or error handler
            // re-enables it.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
              new Action(
             () =>
             {
                 this.IsEnabled = false;
             }
             ));
        }
    }
}
