/*
 * Hosts two sub-views in FRAME_Main: a commutation tuning view and a terminal. Tab-like buttons
 * switch between them, and a graphic recording viewer and a tuning display sit beside them. The
 * host calls Connect, Disconnect, Close, AxisChanged and the exit and change checks through the
 * page interfaces, and the page passes each call to its child controls through their dispatchers.
 * The one shared state is whether the commutation view and the Apply and Cancel buttons are
 * enabled. Online, an operation disables them, and they come back when m_Commutation raises a
 * download-ended, upload-ended or error event; in offline mode they stay enabled.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GeneralServices;
using Communication;
using GeneralServicesForTools;
using SelneNia;
using TuningLib;
using System.Windows.Threading;

namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for Tuning_Commutation.xaml
    /// </summary>
    public partial class Tuning_Commutation : Page, CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface
    {
        #region private members
        /// <summary>
        /// Created in the constructor and shown in FRAME_Main when the terminal tab is clicked; it
        /// receives Connect, Disconnect and Axis but is not asked about exit, changes or Close.
        /// </summary>
        TerminalControls.TerminalControl m_Terminal;
        /// <summary>
        /// The commutation tuning view; its download, upload and error events are what re-enable
        /// the page's controls after an online operation.
        /// </summary>
        Commutation m_Commutation;
        #endregion

        #region public methods

        /// <summary>
        /// ctor
        /// </summary>
        public Tuning_Commutation()
        {
            // Must run before anything below, because BTN_Next, TAB_Buttons, TUNING_Display and
            // the other named controls come from the XAML.
            this.InitializeComponent();

            // Prev and Next are hidden for good on this page; their click handlers are empty.
            this.BTN_Next.Visibility = Visibility.Hidden;
            this.BTN_Prev.Visibility = Visibility.Hidden;

            // Subscribed before ClickButton further down, so the selection made at construction
            // reaches TAB_Buttons_Clicked like a user click.
            TAB_Buttons.ButtonClickedEvent += new SimpleEvent(TAB_Buttons_Clicked);

            DRECORD_GraphicViewerControl.GraphParent = "Commutation_Tunning";
            // The Display's check box starts and stops the predefined recording (RecordingDataSetEvent /
            // StopRecordingEvent, wired in the XAML); no command value here to scale a template's
            // trigger value by, so it is taken as is (100 %).
            TUNING_Display.BaseToolName = "Commutation";
            // The TextBox is made in code and is not part of the page's XAML layout.
            TUNING_Display.TriggerValueSource = new TextBox { Text = "100" };
            TUNING_Display.Initiate();

            // Each of the three events subscribed below ends in EnableConnectedControl(true).
            m_Commutation = new Commutation();
            m_Commutation.DownloadEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            m_Commutation.UploadEndedEvent += new SimpleEvent(UploadEndedEventHandler);
            m_Commutation.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            m_Terminal = new TerminalControls.TerminalControl();

            // The commutation button is added first and the terminal button second; the same text
            // lookups are the keys TAB_Buttons_Clicked compares e.Message against.
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Commutation_button_switch));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.The_terminal));

            string selectedButton;
            try
            {
                selectedButton = TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Commutation_button_switch);
            }
            catch
            {
                selectedButton = TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Commutation_button_switch);
            }
            // Starts on the commutation tab, using the same text as the first AddButton call.
            TAB_Buttons.ClickButton(selectedButton);

            // The page starts disconnected, with the commutation view and the Apply and Cancel
            // buttons disabled until Connect or an offline path enables them.
            EnableConnectedControl(false);
        }

        /// <summary>
        /// readTXT runs first and sets the enabled state from offline mode. The graph viewer
        /// connects even with no connection. Without a connection handler for the current index,
        /// the method returns early, and the commutation view and terminal stay unconnected with
        /// readTXT's enabled state. Otherwise both connect and the controls are enabled.
        /// </summary>
        public void Connect()
        {
            readTXT();

            // Dispatcher.Invoke is synchronous: the lambda runs on the control's thread and
            // Connect waits for it, so the steps keep their order even when called from another
            // thread.
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                                            {
                                                                                                                DRECORD_GraphicViewerControl.Connect();
                                                                                                            }));

            // A null result means no connection is open at CurrentConnectionIndex.
            CommHandler comHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);

            if (comHandler == null)
            {
                return;
            }

            m_Commutation.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                                            {
                                                                                                                m_Commutation.Connect();
                                                                                                            }));
            m_Terminal.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                                            {
                                                                                                                m_Terminal.Connect();
                                                                                                            }));

            // Reached only after both children are connected, so online editing is enabled only
            // with a live handler.
            EnableConnectedControl(true);
        }

        /// <summary>
        /// Disconnects the graph viewer, commutation view and terminal in that order, then sets the
        /// enabled state. In offline mode the controls stay enabled so the page can still be edited
        /// without a device.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                                            {
                                                                                                                DRECORD_GraphicViewerControl.Disconnect();
                                                                                                            }));

            m_Commutation.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                                            {
                                                                                                                m_Commutation.Disconnect();
                                                                                                            }));

            m_Terminal.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                                            {
                                                                                                                m_Terminal.Disconnect();
                                                                                                            }));

            if(Log4NetWrapper.Instance.OffLine == true)
            {
                EnableConnectedControl(true);
            }
            else
            {
                EnableConnectedControl(false);
            }
        }

        /// <summary>
        /// The graph viewer is asked first. If it refuses, the method returns false without asking
        /// the commutation view or showing a dialog.
        /// </summary>
        public bool IsCanExitPage()
        {
            bool isCanExitPage = true;
            
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                                            {
                                                                                                                isCanExitPage = DRECORD_GraphicViewerControl.IsCanExitPage();
                                                                                                            }));

            if (isCanExitPage == false)
            {
                return false;
            }

            // Reuses the same flag, so from here it holds only the commutation view's answer.
            m_Commutation.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                                            {
                                                                                                                isCanExitPage = m_Commutation.IsCanExitPage();
                                                                                                            }));

            // The commutation view refuses to exit, so the user chooses: Yes discards its changes
            // and allows the exit, and No keeps the page.
            if (isCanExitPage == false)
            {
                bool doExit = ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.Change)
                                                                            , MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.Quit_without_saving)
                                                                            , EDialogTheme.INFO
                                                                            , "Yes"
                                                                            , "No"
                                                                            , false
                                                                            );

                if (doExit == false)
                {
                    return false;
                }

                // Overrides the commutation view's refusal once the user agrees to leave without
                // saving.
                isCanExitPage = true;
            }

            return isCanExitPage;
        }

        /// <summary>
        /// ORs the change flags of the graph viewer and the commutation view, starting from false.
        /// It returns true if either one reports changes; the terminal is not asked.
        /// </summary>
        public bool IsDataChanged()
        {
            bool isCanExitPage = false;
            
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                                            {
                                                                                                                isCanExitPage |= DRECORD_GraphicViewerControl.IsDataChanged();
                                                                                                            }));


            m_Commutation.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                                            {
                                                                                                                isCanExitPage |= m_Commutation.IsDataChanged();
                                                                                                            }));

            return isCanExitPage;
        }

        /// <summary>
        /// Closes the graph viewer, then the commutation view; m_Terminal is not closed here.
        /// </summary>
        public void Close()
        {
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                                            {
                                                                                                                DRECORD_GraphicViewerControl.Close();
                                                                                                            }));

            m_Commutation.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                                             {
                                                                                                                 m_Commutation.Close();
                                                                                                             }));
        }

        /// <summary>
        /// The page allows connecting and asks the host to show the communication combo, the
        /// general buttons and the axis combo.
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
        /// Sends the chosen axis string to the commutation view, the terminal and the tuning
        /// display. TUNING_Display is set directly, without a dispatcher call.
        /// </summary>
        public void AxisChanged(string axis)
        {
            m_Commutation.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                                            {
                                                                                                                m_Commutation.Axis = axis;
                                                                                                            }));
            m_Terminal.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                                            {
                                                                                                                m_Terminal.Axis = axis;
                                                                                                              }));
            TUNING_Display.Axis = axis;
        }

        /// <summary>
        /// Changes of view are ignored by this page.
        /// </summary>
        public void ViewChanged(string newView)
        {
        }

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }
        #endregion
        
        #region private methods

        /// <summary>
        /// Sets IsEnabled on the commutation view and the Apply and Cancel buttons together. Each
        /// goes through that control's own synchronous Dispatcher.Invoke, so callers on any thread
        /// can use it.
        /// </summary>
        void EnableConnectedControl(bool isEnabled)
        {
            m_Commutation.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                    {
                                                                                        m_Commutation.IsEnabled = isEnabled;
                                                                                    }
                                                                                    ));

            BTN_CancelChanges.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                    {
                                                                                        BTN_CancelChanges.IsEnabled = isEnabled;
                                                                                    }
                                                                                    ));

            BTN_ApplyChanges.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                  {
                                                                                      BTN_ApplyChanges.IsEnabled = isEnabled;
                                                                                  }
                                                                                  ));

        }

        /// <summary>
        /// Online, the controls are disabled before the commutation view starts its cancel. They
        /// come back only when m_Commutation raises an ended or error event. Offline, they stay
        /// enabled.
        /// </summary>
        private void BTN_CancelChanges_Click(object sender, RoutedEventArgs e)
        {
            if (Log4NetWrapper.Instance.OffLine == true)
            {
                EnableConnectedControl(true);
            }
            else
            {
                EnableConnectedControl(false);
            }
            m_Commutation.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                    {
                                                                                        m_Commutation.BTN_CancelChanges_Click();
                                                                                    }
                                                                                    ));
        }

        /// <summary>
        /// Follows the same pattern as Cancel: disable when online, keep enabled when offline, then
        /// hand the apply to the commutation view.
        /// </summary>
        private void BTN_ApplyChanges_Click(object sender, RoutedEventArgs e)
        {
            if (Log4NetWrapper.Instance.OffLine == true)
            {
                EnableConnectedControl(true);
            }
            else
            {
                EnableConnectedControl(false);
            }
            m_Commutation.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                    {
                                                                                        m_Commutation.BTN_ApplyChanges_Click();
                                                                                    }
                                                                                    ));
        }

        private void BTN_Prev_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BTN_Next_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Error, upload-ended and download-ended from m_Commutation, all subscribed in the
        /// constructor, end the disabled state that Apply, Cancel or readTXT set while online.
        /// </summary>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }

        /// <summary>
        /// Re-enables the controls the same way as the other ended handlers.
        /// </summary>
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
        /// The commutation tab is matched with Contains and the terminal tab with exact equality.
        /// For either match, MoreData is set on m_Commutation before the frame navigates. A message
        /// that matches neither leaves the frame as it was.
        /// </summary>
        private void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {
            m_Commutation.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                {
                                                                                    if (e.Message.Contains(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Commutation_button_switch)) == true)
                                                                                    {
                                                                                        m_Commutation.MoreData = 0;
                                                                                        FRAME_Main.Navigate(m_Commutation);
                                                                                    }
                                                                                    else if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.The_terminal))
                                                                                    {
                                                                                        m_Commutation.MoreData = 5;
                                                                                        FRAME_Main.Navigate(m_Terminal);
                                                                                    }

                                                                                }));
            // Runs for every click, matched or not. The clicked tab's text is stored under
            // "Commutation_SubTool" and the settings are saved right away.
            SettingsHandler.Instance.SetSettingsData("Commutation_SubTool", e.Message);
            SettingsHandler.Instance.Save();
        }

        /// <summary>
        /// The recording and stop handlers follow the Display's check box, the all-motors-off ones
        /// the page's All Motors Off button (both wired in the XAML).
        /// </summary>
        private void RecordingDataSetEventHandler(object sender, RecordingDataEvent_Args e)
        {
            // Starts the viewer's auto-recording with the display data, chart list and chart order
            // carried by the Display's event.
            DRECORD_GraphicViewerControl.StartAutoRecording(e.DisplayData, e.ChartDataList, e.ChartsOrder);
        }

        private void StopRecordingEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            DRECORD_GraphicViewerControl.StopAutoRecording();
        }

        /// <summary>
        /// Turns the whole page back on once all-motors-off ends; the error handler below does the
        /// same.
        /// </summary>
        private void AllMotorsOffEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                      {
                                                                          this.IsEnabled = true;
                                                                      }
                                                                      ));
        }

        private void AllMotorsOffErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                      {
                                                                          this.IsEnabled = true;
                                                                      }
                                                                      ));
        }

        /// <summary>
        /// Disables the whole page while all-motors-off runs, not just the controls
        /// EnableConnectedControl handles.
        /// </summary>
        private void AllMotorsOffPressedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                      {
                                                                          this.IsEnabled = false;
                                                                      }
                                                                      ));
        }

        /// <summary>
        /// Called at the start of Connect. It sets the enabled state from offline mode, then runs
        /// the commutation view's offline handler synchronously on that view's thread.
        /// </summary>
        private void readTXT()
        {

            if(Log4NetWrapper.Instance.OffLine == true)
            {
                EnableConnectedControl(true);
            }
            else
            {
                EnableConnectedControl(false);
            }
            m_Commutation.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                                                {
                                                                                    m_Commutation.BTN_OffLine_Click();
                                                                                }
                                                                                ));
        }
        #endregion
    }
}
