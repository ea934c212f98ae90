/*
 * A WPF page holding two sub-views, an EventControl and a TerminalControl, which FRAME_Main
 * switches between through tab buttons. It also hosts a graphic viewer and a status control. Host
 * calls such as Connect, Disconnect, AxisChanged, IsCanExitPage, IsDataChanged and Close are
 * passed on to these child controls, each through its own Dispatcher.Invoke, so they run on the
 * control's thread and in the order written. The event control and the Apply and Cancel buttons
 * are enabled or disabled from the offline flag and from the event control's end and error events.
 * The chosen tab is saved in settings and reopened the next time the page is built.
 */
using FeedbackLib;
using GeneralServices;
using GeneralServicesForTools;
using StatusesLibrary;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SelneNia;
using Communication;
using TerminalControls;
using DataRecordingLibrary;
using BraroFen;

namespace DalvaTro
{
    /// <summary>
    /// Логика взаимодействия для Event.xaml
    /// </summary>
    public partial class Event : Page, CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface
    {

        /// <summary>
        /// Terminal sub-view, shown when the Terminal tab is clicked. It is built once and reused
        /// on every navigation.
        /// </summary>
        private TerminalControl m_Terminal;
        /// <summary>
        /// Event sub-view, shown by the tab with text code 35. Its download-end, upload-end and
        /// error events re-enable the edit controls.
        /// </summary>
        private EventControl m_Event;


        #region Events
        public Event()
        {
            InitializeComponent();

            // The click handler is attached before ClickButton below, and both sub-views are
            // created before ClickButton too, because the handler navigates to them.
            TAB_Buttons.ButtonClickedEvent += new SimpleEvent(TAB_Buttons_Clicked);

            DRECORD_GraphicViewerControl.GraphParent = "Event_Tunning";


            m_Event = new EventControl();
            m_Event.DownloadEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            m_Event.UploadEndedEvent += new SimpleEvent(UploadEndedEventHandler);

            m_Event.ErrorEvent += new SimpleEvent(ErrorEventHandler);


            m_Terminal = new TerminalControl();

            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(35));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Terminal));
            string subToolToClick;
            try
            {
                // Restores the tab saved by TAB_Buttons_Clicked. If the setting cannot be read, it
                // falls back to the fixed tab text below.
                subToolToClick = SettingsHandler.Instance.GetSettingsData("Event_SubTool");
            }
            catch
            {
                subToolToClick = "Main Position Event";
            }


            TAB_Buttons.ClickButton(subToolToClick);
            // When offline the edit controls start enabled; otherwise they stay disabled until
            // Connect succeeds.
            if (Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);
            }
            else
            {
                EnableConnectedControl(false);
            }
        }

        #endregion

        #region Public methods
        public void Connect()
        {
            //Comments: handle disconnected control
            if (Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);
            }
            else
            {
                EnableConnectedControl(false);
            }

            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
          delegate
          {
              // The graphic viewer connects even when there is no current connection.
              DRECORD_GraphicViewerControl.Connect();

          }
          ));

            CommHandler currComm = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            // With no current connection, the status, event and terminal controls are not
            // connected, and the enabled state is left as set from the offline flag.
            if (currComm == null)
            {
                return;
            }

            STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate
            {
                STATUS_VerySmallControl.Connect();
            }
            ));

            m_Event.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
        delegate
        {
            m_Event.Connect();
        }
        ));

            m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
        delegate
        {
            m_Terminal.Connect();
        }
        ));

            // Controls are enabled only after all three child controls have connected.
            EnableConnectedControl(true);
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
           delegate
           {
               STATUS_VerySmallControl.Disconnect(false);

           }
           ));
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
          delegate
          {
              DRECORD_GraphicViewerControl.Disconnect(false);

          }
          ));
            m_Event.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
        delegate
        {
            m_Event.Disconnect(false);
        }
        ));

            m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
        delegate
        {
            m_Terminal.Disconnect(false);
        }
        ));
            // After disconnecting, the enabled state is set as in the constructor: enabled
            // offline, disabled online.
            if (Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);
            }
            else
            {
                EnableConnectedControl(false);
            }
        }

        public bool IsCanExitPage()
        {
            bool isCanExitPage = true;
            // Invoke is synchronous, so the captured local holds the viewer's answer before the
            // check below.
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
         delegate
         {
             isCanExitPage = DRECORD_GraphicViewerControl.IsCanExitPage();
         }
         ));
            // If canExit = false we can not exit from the page 
            if (isCanExitPage == false)
            {
                // The graphic viewer can block leaving the page; in that case the event control
                // and the dialog are never consulted.
                return false;
            }

            m_Event.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
        delegate
        {
            isCanExitPage = m_Event.IsCanExitPage();
        }
        ));
            // If canExit = true we can exit from the page 
            if (isCanExitPage == true)
            {
                // When leaving is allowed, the status control is disconnected before returning.
                STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate
                    {
                        STATUS_VerySmallControl.Disconnect(false);
                    }
                    ));
                return true;
            }

            // Else we get input data from user to do our decision 
            bool res = ModalDialogHandler.Instance.ShowModalWindow(
                MessBoxShowData.Instance.GetHeaderDescriptionByCode(13),
                MessBoxShowData.Instance.GetDataDescriptionByCode(11),
                EDialogTheme.INFO,
                "Yes", "No");
            // if result = false, we cancel exit from page 
            if (res == false)
            {
                return false;
            }
            // If result = true we can exit from the page 
            isCanExitPage = true;
            STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate
            {
                STATUS_VerySmallControl.Disconnect(false);
            }
            ));
            return isCanExitPage;
        }

        public bool IsDataChanged()
        {
            bool isCanExitPage = false;
            // Both controls are always queried, and the result is true if either reports changes.
            // Because |= does not short-circuit, the event control is asked even after the viewer
            // returns true.
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
         delegate
         {
             isCanExitPage |= DRECORD_GraphicViewerControl.IsDataChanged();

         }
         ));

            m_Event.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
        delegate
        {
            isCanExitPage |= m_Event.IsDataChanged();
        }
        ));

            return isCanExitPage;
        }

        /// <summary>
        /// Only the graphic viewer and the event control are closed here; the terminal and the
        /// status control are not.
        /// </summary>
        public void Close()
        {
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
           delegate
           {
               DRECORD_GraphicViewerControl.Close();

           }
           ));
            m_Event.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
        delegate
        {
            m_Event.Close();
        }
        ));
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
        #endregion

        public bool DoShowAxisCombo()
        {
            return true;
        }


        public void AxisChanged(string axis)
        {

            // The new axis goes to the status, event and terminal controls; the graphic viewer is
            // not told.
            STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate
            {
                STATUS_VerySmallControl.Axis = axis;
            }
            ));

            m_Event.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
        delegate
        {
            m_Event.Axis = axis;
        }
        ));

            m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
        delegate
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
        #region Private methods
        /// <summary>
        /// Each control's state is set through its own dispatcher, so this can be called from event
        /// handlers or other threads.
        /// </summary>
        private void EnableConnectedControl(bool isEnabled)
        {
            m_Event.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
        delegate
        {
            m_Event.IsEnabled = isEnabled;
        }
        ));

            BTN_CancelChanges.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
        delegate
        {
            BTN_CancelChanges.IsEnabled = isEnabled;
        }
        ));

            BTN_ApplyChanges.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
        delegate
        {
            BTN_ApplyChanges.IsEnabled = isEnabled;
        }
        ));


        }
        #endregion

        #region Private methods
        private void BTN_CancelChanges_Click(object sender, RoutedEventArgs e)
        {
            // Online, this disables the controls before the event control handles the click. They
            // stay disabled until a download-end, upload-end or error event, or a later Connect,
            // enables them again.
            if (Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);
            }
            else
            {
                EnableConnectedControl(false);
            }

            m_Event.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate
            {
                m_Event.BTN_CancelChanges_Click();
            }
            ));
        }

        private void BTN_ApplyChanges_Click(object sender, RoutedEventArgs e)
        {
            // Same gating as Cancel: offline keeps the controls enabled, online disables them
            // until an end or error event arrives.
            if (Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);
            }
            else
            {
                EnableConnectedControl(false);
            }

            m_Event.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate
            {
                m_Event.BTN_ApplyChanges_Click();
            }
            ));

        }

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

        private void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {

            m_Event.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            delegate
            {
                // The event tab is matched by substring, but the Terminal tab needs an exact
                // match, so a message containing the code-35 text always opens the event view.
                if (e.Message.Contains(TabLikeButtonText.Instance.GetDataDescriptionByCode(35)))
                {
                    FRAME_Main.Navigate(m_Event);
                }
                else if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Terminal))
                {
                    FRAME_Main.Navigate(m_Terminal);
                }
            }
            ));
            // The clicked tab text is saved and written out on every click. The constructor reads
            // it back and clicks the tab with that text.
            SettingsHandler.Instance.SetSettingsData("Event_SubTool", e.Message);
            SettingsHandler.Instance.Save();
        }



        #endregion
    }
}
