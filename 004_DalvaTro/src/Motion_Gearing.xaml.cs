/*
 * A WPF page that shows a gearing page and a terminal page, together with status panels and a
 * data-recording graph. The constructor builds both child pages and reads a saved view setting,
 * which decides the layout. A view containing " with Statuses and Data Recording" shows the
 * very-small status panel, the graph and tab buttons that swap gearing and terminal in one frame;
 * any other view shows the small status panel with gearing and terminal side by side. The
 * interface members pass Connect, Disconnect, exit and axis calls to the child controls through
 * each control's Dispatcher.Invoke, which runs them one after another. The shared m_IsStartUp flag
 * stops layout changes from connecting controls until Connect has found a live connection.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DalvaTro;
using Communication;
using MotionLib;
using TerminalControls;
using DataRecordingLibrary;
using GeneralServices;
using GeneralServicesForTools;
using StatusesLibrary;
using SelneNia;
using System.Windows.Threading;

namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for Motion_Gearing.xaml
    /// </summary>
    public partial class Motion_Gearing : Page, CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface
    {
        /// <summary>
        /// Terminal page: it is shown in FRAME_Sub in the plain view, or in FRAME_Main when its tab
        /// is clicked in the data-recording view.
        /// </summary>
        private TerminalControl m_Terminal;
        /// <summary>
        /// Gearing page: EnableConnectedControl toggles its IsEnabled, and it can veto leaving the
        /// page.
        /// </summary>
        private Gearing m_Gearing;
        /// <summary>
        /// Stays true until Connect finds a connection. While it is true, SetControlsAcordingToView
        /// only changes visibility and frames and connects nothing.
        /// </summary>
        private bool m_IsStartUp;

        public Motion_Gearing()
        {
            m_IsStartUp = true;
            InitializeComponent();

            DRECORD_GraphicViewerControl.GraphParent = "Gearing";
            TAB_Buttons.ButtonClickedEvent += new SimpleEvent(TAB_Buttons_Clicked);

            // Both pages must exist before SetControlsAcordingToView runs, because that method
            // navigates the frames to them.
            m_Gearing = new Gearing();
            m_Terminal = new TerminalControl();

            // Default view, used when the setting can't be read. The catch sets the same value
            // again.
            String viewType = "View: Gearing with Statuses";
            try
            {
                viewType = SettingsHandler.Instance.GetSettingsData("Motion_Gearing");
            }
            catch
            {
                viewType = "View: Gearing with Statuses";
            }
            // m_IsStartUp is still true here, so this call lays out the controls without
            // connecting them.
            SetControlsAcordingToView(viewType);


            // The tab captions come from TabLikeButtonText, and TAB_Buttons_Clicked compares
            // against the same captions, so the two must match.
            TAB_Buttons.ClearButtons();
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Gearing));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Terminal));
            string curText = "";
            try
            {
                curText = TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Gearing);
            }
            catch
            {
                curText = TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Gearing);
            }
            TAB_Buttons.ClickButton(curText);

            // In offline mode the gearing page is usable without a connection. Otherwise it stays
            // disabled until Connect or one of the end and error handlers enables it.
            if (Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);
            }
            else
            {
                EnableConnectedControl(false);
            }
        }

        #region CynevexPageCommunicationInterface Members

        public void Connect()
        {
            // The graph and the gearing page are connected before the connection check below, so
            // they are connected even when that check returns early.
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                this.DRECORD_GraphicViewerControl.Connect();
            }));

            this.m_Gearing.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                this.m_Gearing.Connect();
            }));

            // With no connection at the current index, the method returns here. The status
            // controls and the terminal stay unconnected, m_IsStartUp stays true and the gearing
            // page keeps its enabled state.
            int curIndex = ConnHandlerList.Instance.CurrentConnectionIndex;
            CommHandler curConn = ConnHandlerList.Instance.GetConnection(curIndex);
            if (curConn == null)
                return;
            // From now on, a view change connects any control it makes visible.
            m_IsStartUp = false;
            this.Focus();

            String viewType = "View: Gearing with Statuses";
            try
            {
                viewType = SettingsHandler.Instance.GetSettingsData("Motion_Gearing");
            }
            catch
            {
                viewType = "View: Gearing with Statuses";
            }
            // The view read just above chooses which status control is connected. A view
            // containing " with Statuses and Data Recording" connects the very-small panel; a view
            // such as "View: Gearing with Statuses" connects the small one.
            if (viewType.Contains(" with Statuses and Data Recording"))
            {
                this.STATUS_VerySmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    STATUS_VerySmallControl.Connect();
                }));
            }
            else
            {
                this.STATUS_SmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    STATUS_SmallControl.Connect();
                }));
            }
            
           
            this.m_Terminal.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                m_Terminal.Connect();
            }));
            
            // The gearing page is enabled only after every child control has been connected.
            EnableConnectedControl(true);
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            // Both status controls are disconnected, whichever one is visible, and every child
            // gets Disconnect(false).
            this.STATUS_SmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                STATUS_SmallControl.Disconnect(false);
            }));

            this.STATUS_VerySmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                STATUS_VerySmallControl.Disconnect(false);
            }));

            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                this.DRECORD_GraphicViewerControl.Disconnect(false);
            }));
            
            this.m_Terminal.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                m_Terminal.Disconnect(false);
            }));

            this.m_Gearing.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                this.m_Gearing.Disconnect(false);
            }));


            // Same rule as in the constructor: offline keeps the gearing page usable after
            // disconnecting.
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
        /// The graph can block leaving the page outright. A refusal from the gearing page instead
        /// asks the user in a Yes/No dialog, and a false result keeps the page open. The status
        /// controls are disconnected only once leaving is allowed.
        /// </summary>
        public bool IsCanExitPage()
        {
            bool isCanExitPage = true;
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                isCanExitPage = DRECORD_GraphicViewerControl.IsCanExitPage();
            }));
            if (!isCanExitPage)
            {
                return false;
            }

            this.m_Gearing.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                isCanExitPage = m_Gearing.IsCanExitPage();
            }));
            if (!isCanExitPage)
            {
                if (SelneNia.ModalDialogHandler.Instance.ShowModalWindow(
                    MessBoxShowData.Instance.GetHeaderDescriptionByCode(39),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(11),
                    SelneNia.EDialogTheme.INFO,
                    "Yes",
                    "No",
                    false) == false)
                {
                    return false;
                }
                isCanExitPage = true;
            }

            this.STATUS_SmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                STATUS_SmallControl.Disconnect(false);
            }));

            this.STATUS_VerySmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                STATUS_VerySmallControl.Disconnect(false);
            }));

            return isCanExitPage;
        }

        public bool IsDataChanged()
        {
            // Despite its name, this variable gathers whether the graph or the gearing page
            // reports changed data, combined with OR. Example: graph false and gearing true gives
            // true.
            Boolean isCanExitPage = false;
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                isCanExitPage |= DRECORD_GraphicViewerControl.IsDataChanged();
            }));

            this.m_Gearing.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                isCanExitPage |= m_Gearing.IsDataChanged();
            }));

            return isCanExitPage;
        }

        public void Close()
        {
            // Only the graph and the gearing page are closed here. The terminal and the status
            // controls are not.
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                DRECORD_GraphicViewerControl.Close();
            }));

            this.m_Gearing.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                this.m_Gearing.Close();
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

        public void AxisChanged(string axis)
        {
            // The axis goes to both status controls, including the hidden one, so a later view
            // change shows the current axis.
            this.STATUS_SmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                STATUS_SmallControl.Axis = axis;
            }));

            this.STATUS_VerySmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                STATUS_VerySmallControl.Axis = axis;
            }));

            this.m_Gearing.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                m_Gearing.Axis = axis;
            }));
        }

        public void ViewChanged(String newView)
        {
            // The view is saved before the layout changes, so the constructor and Connect read the
            // same view next time.
            SettingsHandler.Instance.SetSettingsData("Motion_Gearing", newView);
            SettingsHandler.Instance.Save();
            SetControlsAcordingToView(newView);
        }

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Only the gearing page is enabled or disabled. The terminal and the status panels are
        /// left as they are.
        /// </summary>
        private void EnableConnectedControl(bool isEnabled)
        {
            this.m_Gearing.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                m_Gearing.IsEnabled = isEnabled;
            }));
        }

        /// <summary>
        /// The error, upload-ended and download-ended handlers all enable the gearing page again.
        /// </summary>
        private void ErrorEventHandler(Object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }

        private void UploadEndedEventHandler(Object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }

        private void DownloadEndedEventHandler(Object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }

        private void TAB_Buttons_Clicked(Object sender, SimpleEvent_EventArgs e)
        {
            // The Terminal caption is matched with Contains and the Gearing caption with exact
            // equality. Any other message navigates nowhere, but it is still saved as
            // Gearing_SubTool.
            FRAME_Main.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                if (e.Message.Contains(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Terminal)))
                {
                    FRAME_Main.Navigate(m_Terminal);
                }
                else if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Gearing))
                {
                    FRAME_Main.Navigate(m_Gearing);
                }
                // This saved caption is read back when the data-recording view is laid out, to
                // click the last chosen tab again.
                SettingsHandler.Instance.SetSettingsData("Gearing_SubTool", e.Message);
                SettingsHandler.Instance.Save();
            }));
        }

        private void SetControlsAcordingToView(String viewType)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                // Data-recording layout: the very-small status panel and the graph are shown, and
                // tabs switch FRAME_Main between the two pages.
                if (viewType.Contains(" with Statuses and Data Recording"))
                {
                    // The small panel is hidden and disconnected so that only one status control
                    // is live at a time.
                    STATUS_SmallControl.Visibility = Visibility.Hidden;
                    STATUS_SmallControl.Disconnect(false);
                    DRECORD_GraphicViewerControl.Visibility = Visibility.Visible;
                    // A control is connected only after start-up and only when it is not already
                    // connected. This avoids a second Connect when switching back to a view.
                    if (!DRECORD_GraphicViewerControl.IsConnected && !m_IsStartUp)
                    {
                        DRECORD_GraphicViewerControl.Connect();
                    }

                    STATUS_VerySmallControl.Visibility = Visibility.Visible;
                    if (!STATUS_VerySmallControl.IsConnected && !m_IsStartUp)
                    {
                        STATUS_VerySmallControl.Connect();
                    }

                    TAB_Buttons.Visibility = Visibility.Visible;
                    string curText = "";
                    try
                    {
                        // The tab last chosen is restored. If the setting can't be read, the
                        // fallback is "Gearing".
                        curText = SettingsHandler.Instance.GetSettingsData("Gearing_SubTool");
                    }
                    catch
                    {
                        curText = "Gearing";
                    }
                    TAB_Buttons.ClickButton(curText);
                    // The sub-frame is hidden and emptied by navigating to a null Uri. In this
                    // view the terminal is reached through its tab in FRAME_Main.
                    FRAME_Sub.Visibility = Visibility.Hidden;
                    FRAME_Sub.Navigate((Uri)null);
                    DRECORD_GraphicViewerControl.LoadChart();
                }
                else
                {
                    // Plain layout: the graph and the very-small panel are hidden and
                    // disconnected, and the small panel is shown.
                    DRECORD_GraphicViewerControl.Visibility = Visibility.Hidden;
                    DRECORD_GraphicViewerControl.Disconnect(false);
                    STATUS_VerySmallControl.Visibility = Visibility.Hidden;
                    STATUS_VerySmallControl.Disconnect(false);
                    STATUS_SmallControl.Visibility = Visibility.Visible;
                    if (!STATUS_SmallControl.IsConnected && !m_IsStartUp)
                    {
                        STATUS_SmallControl.Connect();
                    }

                    TAB_Buttons.Visibility = Visibility.Hidden;

                    // Gearing and terminal are shown at the same time, one in each frame, so the
                    // tab buttons are hidden.
                    FRAME_Main.Navigate(m_Gearing);
                    FRAME_Sub.Visibility = Visibility.Visible;
                    FRAME_Sub.Navigate(m_Terminal);
                }
            }));
        }

        /// <summary>
        /// The All Motors Off handlers: pressing disables the whole page, and the ended and error
        /// handlers enable it again.
        /// </summary>
        private void AllMotorsOffEndedEventHandler(Object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                this.IsEnabled = true;
            }));
        }

        private void AllMotorsOffErrorEventHandler(Object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                this.IsEnabled = true;
            }));
        }

        private void AllMotorsOffPressedEventHandler(Object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                this.IsEnabled = false;
            }));
        }
    }
}
