/*
 * Hosts four sub-tool pages and a terminal control in one frame, switches among them from a
 * tab-button bar, and passes every call from the host window (connect, disconnect, axis change,
 * exit checks, close) on to each child. Each sub-tool raises download-ended, upload-ended and
 * error events. All of them go to handlers that re-enable the controls, so an action usually
 * disables the controls, the sub-tool works, and its ended or error event turns them back on. The
 * IO_Trgt flag, set by the tab handler, decides which IO target control is refreshed on connect
 * and which one is applied. Every call into a child goes through that child's
 * dispatcher, so these calls may start on a non-UI thread.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GeneralServicesForTools;
using SelneNia;
using GeneralServices;
using MotionLib;
using TerminalControls;

namespace DalvaTro
{
    public partial class Motion_Homing : Page, CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface
    {
        /// <summary>
        /// The sub-tool pages are created once in the constructor and reused for the page's whole
        /// life. The frame navigates to these same instances, so their state survives tab switches.
        /// </summary>
        Homing m_Homing;
        IO_AbsTrgt_Control m_IO_AbsTrgt_Control;
        IO_RelTrgt_Control m_IO_RelTrgt_Control;
        ErrorMappingTest m_ErrorMappingTest;
        TerminalControl m_Terminal;
        /// <summary>
        /// Starts false and becomes true only in the relative IO tab branch; every other tab branch
        /// sets it back to false. readTXT and the apply handler read it to choose which IO target
        /// control they touch.
        /// </summary>
        bool IO_Trgt;



        /// <summary>
        /// Builds the children, wires their events, adds the tabs and selects the first one, then
        /// starts with the controls disabled until Connect decides their state.
        /// </summary>
        public Motion_Homing()
        {
            InitializeComponent();

            // Subscribed before the tabs are added and clicked, so any click event raised during
            // setup already reaches TAB_Buttons_Clicked.
            TAB_Buttons.ButtonClickedEvent += new GeneralServicesForTools.SimpleEvent(TAB_Buttons_Clicked);

            m_Homing = new Homing();
            // All four sub-tools share the same handlers, and the sender is ignored. So one
            // sub-tool finishing a transfer or failing re-enables every control, not only its own.
            m_Homing.DownloadEndedEvent += DownloadEndedEventHandler;
            m_Homing.UploadEndedEvent += UploadEndedEventHandler;
            m_Homing.ErrorEvent += ErrorEventHandler;

            m_IO_AbsTrgt_Control = new IO_AbsTrgt_Control();
            m_IO_AbsTrgt_Control.DownloadEndedEvent += DownloadEndedEventHandler;
            m_IO_AbsTrgt_Control.UploadEndedEvent += UploadEndedEventHandler;
            m_IO_AbsTrgt_Control.ErrorEvent += ErrorEventHandler;

            m_IO_RelTrgt_Control = new IO_RelTrgt_Control();
            m_IO_RelTrgt_Control.DownloadEndedEvent += DownloadEndedEventHandler;
            m_IO_RelTrgt_Control.UploadEndedEvent += UploadEndedEventHandler;
            m_IO_RelTrgt_Control.ErrorEvent += ErrorEventHandler;

            m_ErrorMappingTest = new ErrorMappingTest();
            m_ErrorMappingTest.DownloadEndedEvent += DownloadEndedEventHandler;
            m_ErrorMappingTest.UploadEndedEvent += UploadEndedEventHandler;
            m_ErrorMappingTest.ErrorEvent += ErrorEventHandler;

            // The terminal gets no ended or error handlers, and EnableConnectedControl never sets
            // its IsEnabled, so its enabled state does not follow the connection.
            m_Terminal = new TerminalControl();



            // Tab captions come from the text table, and TAB_Buttons_Clicked compares the clicked
            // message against the same lookups. Captions must therefore stay distinct for the
            // branches to tell the tabs apart.
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.MOTION_HOMING_1));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.MOTION_HOMING_2));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.MOTION_HOMING_3));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.MOTION_HOMING_4));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.TERMINAL_ID));
            string firstTab;
            // If the lookup by enum code throws, the caption stored under code 6 is selected
            // instead.
            try
            {
                firstTab = TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.MOTION_HOMING_1);
            }
            catch
            {
                firstTab = TabLikeButtonText.Instance.GetDataDescriptionByCode(6);
            }
            TAB_Buttons.ClickButton(firstTab);

        

            // This also disables Apply and Cancel until Connect, Disconnect or an ended or error
            // event changes the state.
            EnableConnectedControl(false);
        }

        #region CynevexPageCommunicationInterface

        /// <summary>
        /// Refreshes the sub-tools' data, then connects each child on its own dispatcher and
        /// enables the controls at the end.
        /// </summary>
        public void Connect()
        {
            // Offline mode enables the controls at once. Online they stay disabled here and are
            // enabled only after every child has connected.
            if (Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);
            }
            else
            {
                EnableConnectedControl(false);
            }

            // Runs before the connection check, so the refresh happens even when there is no
            // current connection.
            readTXT();

           // Used only as a presence check; the handler itself is not passed to the children.
           var m_CommunicationHandler = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);

            if (m_CommunicationHandler == null)
            {
                // Returning here leaves the controls as set above: enabled offline, disabled
                // online. No child is connected.
                return;
            }

            //Connect customer tools in GUI thread, since they uses components from PresentationFramework.

            m_Homing.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_Homing.Connect();
            });

            m_IO_AbsTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_IO_AbsTrgt_Control.Connect();
            });

            m_IO_RelTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_IO_RelTrgt_Control.Connect();
            });

            m_ErrorMappingTest.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_ErrorMappingTest.Connect();
            });

            m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_Terminal.Connect();
            });

            

            // Reached only after all five Connect calls have returned, because Dispatcher.Invoke
            // waits for each delegate to finish.
            EnableConnectedControl(true);
        }


        /// <summary>
        /// Every child is disconnected with false, whatever isCommunicationError holds.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            //Connect customer tools in GUI thread, since they uses components from PresentationFramework

            m_Homing.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_Homing.Disconnect(false);
            });

            m_IO_RelTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_IO_RelTrgt_Control.Disconnect(false);
            });

            m_IO_AbsTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_IO_AbsTrgt_Control.Disconnect(false);
            });

            m_ErrorMappingTest.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_ErrorMappingTest.Disconnect(false);
            });

            m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_Terminal.Disconnect(false);
            });

            // Afterwards, offline mode keeps the controls editable. Online they are disabled until
            // the next Connect.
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
        /// ANDs the answers of the four sub-tools; the terminal is not asked. If any of them says
        /// no, a dialog asks the user, and the user can still choose to leave.
        /// </summary>
        public bool IsCanExitPage()
        {
            bool isCanExitPage = true;

           
            if (!isCanExitPage)
                return false;


            m_Homing.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                // The delegate captures the local flag. Invoke is synchronous, so the updated
                // value is visible once it returns.
                isCanExitPage &= m_Homing.IsCanExitPage();
            });

            m_IO_AbsTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                isCanExitPage &= m_IO_AbsTrgt_Control.IsCanExitPage();
            });

            m_IO_RelTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                isCanExitPage &= m_IO_RelTrgt_Control.IsCanExitPage();
            });

            m_ErrorMappingTest.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                isCanExitPage &= m_ErrorMappingTest.IsCanExitPage();
            });

            

            if (!isCanExitPage)
            {
                // Example: if only m_ErrorMappingTest answers false, the flag becomes false and
                // this dialog appears. A false result keeps the user on the page; any other result
                // sets the flag back to true and allows the exit.
                bool changeView = ModalDialogHandler.Instance.ShowModalWindow
                    (MessBoxShowData.Instance.GetHeaderDescriptionByCode(24),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(11),
                    EDialogTheme.INFO, "Yes", "No", false);

                if (!changeView)
                    return false;

                isCanExitPage = true;
            }
            return isCanExitPage;
        }

        public bool IsDataChanged()
        {
            // Despite its name, this local collects whether any sub-tool reports changed data. It
            // starts false and is ORed, so a single true answer makes the method return true.
            bool isCanExitPage = false;

            
            m_Homing.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                isCanExitPage |= m_Homing.IsDataChanged();
            });

            m_IO_AbsTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                isCanExitPage |= m_IO_AbsTrgt_Control.IsDataChanged();
            });

            m_IO_RelTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                isCanExitPage |= m_IO_RelTrgt_Control.IsDataChanged();
            });

            m_ErrorMappingTest.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                isCanExitPage |= m_ErrorMappingTest.IsDataChanged();
            });

           

            return isCanExitPage;
        }

        public void Close()
        {
            // The four sub-tools are closed in turn, each on its own dispatcher; the terminal is
            // not closed here.
            m_Homing.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_Homing.Close();
            });

            m_IO_AbsTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_IO_AbsTrgt_Control.Close();
            });

            m_IO_RelTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_IO_RelTrgt_Control.Close();
            });

            m_ErrorMappingTest.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_ErrorMappingTest.Close();
            });

            
        }

        /// <summary>
        /// These four answers are fixed: the page always allows connection and always shows the
        /// communication combo, the general buttons and the axis combo.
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
        /// Pushes the newly selected axis to all five children, the terminal included, so whichever
        /// tab is shown works on the same axis.
        /// </summary>
        public void AxisChanged(string axis)
        {
            m_Homing.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_Homing.Axis = axis; ;
            });

            m_IO_AbsTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_IO_AbsTrgt_Control.Axis = axis;
            });

            m_IO_RelTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_IO_RelTrgt_Control.Axis = axis;
            });

            m_ErrorMappingTest.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_ErrorMappingTest.Axis = axis;
            });

            m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_Terminal.Axis = axis;
            });
        }

        public void ViewChanged(string newView)
        {
        }

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        #endregion

        #region Logic

        /// <summary>
        /// The one switch for the four sub-tools and both buttons. The tab bar and the terminal are
        /// not touched, so tabs can still be switched while everything else is disabled. Each
        /// change goes through its control's dispatcher, so callers may be on any thread.
        /// </summary>
        private void EnableConnectedControl(bool isEnabled)
        {
            m_Homing.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_Homing.IsEnabled = isEnabled;
            });

            m_IO_AbsTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_IO_AbsTrgt_Control.IsEnabled = isEnabled;
            });

            m_IO_RelTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_IO_RelTrgt_Control.IsEnabled = isEnabled;
            });

            m_ErrorMappingTest.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_ErrorMappingTest.IsEnabled = isEnabled;
            });

            BTN_CancelChanges.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                BTN_CancelChanges.IsEnabled = isEnabled;
            });
            BTN_ApplyChanges.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                BTN_ApplyChanges.IsEnabled = isEnabled;
            });

        }

        /// <summary>
        /// Online, the controls are disabled before the sub-tools cancel. They come back on only
        /// when a sub-tool raises an ended or error event, or on the next Connect. Offline they
        /// stay enabled throughout.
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

            // Cancel goes to all four sub-tools, not only the one that is shown.
            m_Homing.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_Homing.BTN_CancelChanges_Click();
            });

            m_IO_AbsTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_IO_AbsTrgt_Control.BTN_CancelChanges_Click();
            });

            m_IO_RelTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_IO_RelTrgt_Control.BTN_CancelChanges_Click();
            });

            m_ErrorMappingTest.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_ErrorMappingTest.BTN_CancelChanges_Click();
            });
            
        }

        /// <summary>
        /// Uses the same enable pattern as cancel: disabled online until an ended or error event
        /// arrives, enabled offline.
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

            m_Homing.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_Homing.BTN_ApplyChanges_Click();
            });

            // m_IO_RelTrgt_Control is applied only while IO_Trgt is true, that is, after its tab
            // was the last one selected; otherwise m_IO_AbsTrgt_Control is, as in readTXT.
            if (IO_Trgt)
            {
                m_IO_RelTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                {
                    m_IO_RelTrgt_Control.BTN_ApplyChanges_Click();
                });
            }
            else
            {
                m_IO_AbsTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                {
                    m_IO_AbsTrgt_Control.BTN_ApplyChanges_Click();
                });
            }

            // m_Homing and the error-mapping test are applied whatever tab is selected.
            m_ErrorMappingTest.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_ErrorMappingTest.BTN_ApplyChanges_Click();
            });

            
        }

        /// <summary>
        /// All four of these handlers simply re-enable the controls. Because the sender is ignored,
        /// whichever sub-tool finishes first turns everything back on, even if others are still
        /// busy.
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
        /// Matches the clicked caption against each tab's text, sets the target's MoreData code,
        /// navigates the frame to the reused instance and updates IO_Trgt. It then persists the
        /// caption.
        /// </summary>
        void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {
            m_Homing.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                // This branch matches by Contains, while the later ones use equality. A caption
                // that merely contains the first tab's text is therefore caught here before the
                // later checks run.
                if (e.Message.Contains(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.MOTION_HOMING_1)))
                {
                    m_Homing.MoreData = 0;
                    IO_Trgt = false;
                    FRAME_Main.Navigate(m_Homing);
                }

                else if(e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.MOTION_HOMING_2))
                {
                    // The relative IO mode is chosen through MoreData before navigating. Its
                    // cancel routine then runs every time this tab is opened.
                    m_IO_RelTrgt_Control.MoreData = 0;
                    FRAME_Main.Navigate(m_IO_RelTrgt_Control);
                    IO_Trgt = true;
                    m_IO_RelTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                    {
                        m_IO_RelTrgt_Control.BTN_CancelChanges_Click();
                    });

                }

                else if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.MOTION_HOMING_3))
                {
                    // Like the relative branch, this sets the absolute IO mode and runs the
                    // control's cancel routine on each visit, but it leaves IO_Trgt false.
                    m_IO_AbsTrgt_Control.MoreData = 0;
                    FRAME_Main.Navigate(m_IO_AbsTrgt_Control);
                    IO_Trgt = false;
                    m_IO_AbsTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                    {
                        m_IO_AbsTrgt_Control.BTN_CancelChanges_Click();
                    });

                }

                else if(e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.MOTION_HOMING_4))
                {
                    m_ErrorMappingTest.MoreData = 1;
                    IO_Trgt = false;
                    FRAME_Main.Navigate(m_ErrorMappingTest);
                }

               else if(e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.TERMINAL_ID))
               {
                   m_Homing.MoreData = 5;
                   IO_Trgt = false;
                   FRAME_Main.Navigate(m_Terminal); 
               }
            });

            // The caption is stored under the Commutation_SubTool key and saved to disk on every
            // click.
            SettingsHandler.Instance.SetSettingsData("Commutation_SubTool", e.Message); 
            SettingsHandler.Instance.Save();
        }

        /// <summary>
        /// Unlike EnableConnectedControl, these handlers switch the whole page, including the tab
        /// bar and the terminal.
        /// </summary>
        private void AllMotorsOffEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                this.IsEnabled = true;
            });
        }

        private void AllMotorsOffErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                this.IsEnabled = true;
            });
        }

        /// <summary>
        /// Disables the whole page; one of the two handlers above turns it back on.
        /// </summary>
        private void AllMotorsOffPressedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                this.IsEnabled = false;
            });
        }

        /// <summary>
        /// Called by Connect before the connection check. It sets the offline or online enable
        /// state, then runs each sub-tool's offline routine; exactly one of the two IO target
        /// controls takes part.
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

            m_Homing.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                m_Homing.BTN_OffLine_Click();
            });

            // Example: after the relative IO tab was chosen, IO_Trgt is true, so only
            // m_IO_RelTrgt_Control runs below. On any other tab, or before any tab sets the flag,
            // only m_IO_AbsTrgt_Control does.
            if (!IO_Trgt)
            {
                m_IO_AbsTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                {
                    m_IO_AbsTrgt_Control.BTN_OffLine_Click();
                });
            }

            if (IO_Trgt)
            {
                m_IO_RelTrgt_Control.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
                {
                    m_IO_RelTrgt_Control.BTN_OffLine_Click();
                });
            }

            m_ErrorMappingTest.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate()
            {
                    m_ErrorMappingTest.BTN_OffLine_Click();
            });
        }
        #endregion
    }
}
