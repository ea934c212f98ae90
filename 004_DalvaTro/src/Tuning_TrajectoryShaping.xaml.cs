/*
 * Tuning page that pairs a trajectory shaping editor with a terminal, swapped inside FRAME_Main by
 * two tab buttons. Around them sit a small status control, a recording graph viewer and the
 * TUNING_Display. The constructor builds the children, subscribes to the editor's download, upload
 * and error events, and loads offline data through readTXT. It then adds the tabs and selects the
 * shaping tab. Connect, Disconnect, Close and the exit checks fan out to the children. Apply,
 * Cancel and the offline load disable the editing controls, and those editor events turn them back
 * on. Throughout, the offline flag from Log4NetWrapper keeps the controls enabled without a
 * connection.
 */
namespace DalvaTro {
    using System;
    using StatusesLibrary;
    using DataRecordingLibrary;
    
    
    /// <summary>
    /// Tuning_TrajectoryShaping
    /// </summary>
    public partial class Tuning_TrajectoryShaping : System.Windows.Controls.Page, GeneralServices.CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface, GeneralServicesForTools.TuningPageInterface {
        
		//
		//-------------------------------
        public event GeneralServicesForTools.SimpleEvent InternalToolChangedEvent;
        //-------------------------------
		//
        private TerminalControls.TerminalControl m_Terminal;

        /// <summary>
        /// Created once; its event subscriptions in the constructor last for the page's lifetime
        /// and are never removed here.
        /// </summary>
        private TuningLib.TrajectoryShaping m_TrajectoryShaping;

        /// <summary>
        /// Tuning_TrajectoryShaping Constructor
        /// </summary>
        public Tuning_TrajectoryShaping() {
            // InitializeComponent must come first because TAB_Buttons, the buttons and the child
            // controls used below come from the XAML.
            this.InitializeComponent();

			// Insert code required on object creation below this point.
            //
            //============================
            this.TAB_Buttons.ButtonClickedEvent += TAB_Buttons_Clicked;
			// The editor and the terminal are both created before ClickButton at the end of the
			// constructor. TAB_Buttons_Clicked dereferences them.
			this.m_TrajectoryShaping = new TuningLib.TrajectoryShaping();
            //
            this.m_TrajectoryShaping.DownloadEndedEvent += DownloadEndedEventHandler;
            // These editor events, with ErrorEvent below, are what re-enable the controls that
            // Apply, Cancel and readTXT disable when online.
            this.m_TrajectoryShaping.UploadEndedEvent += UploadEndedEventHandler;
            this.m_TrajectoryShaping.ErrorEvent += ErrorEventHandler;
            //
            this.m_Terminal = new TerminalControls.TerminalControl();
            //
            //============================
            //
            EnableConnectedControl(false);
            // Runs the editor's offline load once, at construction, after the editor exists.
            readTXT();
            //
            this.DRECORD_GraphicViewerControl.GraphParent = "Trajectory_Shaping_Tunning";
            // The Display's check box starts and stops the predefined recording (RecordingDataSetEvent /
            // StopRecordingEvent, wired in the XAML); no command value here to scale a template's
            // trigger value by, so it is taken as is (100 %).
            TUNING_Display.BaseToolName = "TrajectoryShaping";
            TUNING_Display.TriggerValueSource = new System.Windows.Controls.TextBox { Text = "100" };
            TUNING_Display.Initiate();
            //
            this.TAB_Buttons.AddButton(GeneralServicesForTools.TabLikeButtonText.Instance.GetDataDescriptionByCode((int)GeneralServicesForTools.TabLikeButtonText.ECODES.TrajectoryShapingTab));
            this.TAB_Buttons.AddButton(GeneralServicesForTools.TabLikeButtonText.Instance.GetDataDescriptionByCode((int)GeneralServicesForTools.TabLikeButtonText.ECODES.TerminalTab));

            string buttonStr;
            try
            {
                buttonStr = GeneralServicesForTools.TabLikeButtonText.Instance.GetDataDescriptionByCode((int)GeneralServicesForTools.TabLikeButtonText.ECODES.TrajectoryShapingTab);
            }
            catch
            {
                buttonStr = GeneralServicesForTools.TabLikeButtonText.Instance.GetDataDescriptionByCode((int)GeneralServicesForTools.TabLikeButtonText.ECODES.TrajectoryShapingTab);
            }

            // Selects the trajectory shaping tab by its label at start.
            this.TAB_Buttons.ClickButton(buttonStr);
            
        }
        #region CynevexPageInterface

        /// <summary>
        /// The graph viewer is connected even when no connection exists. The status control, editor
        /// and terminal connect only when a current connection is found.
        /// </summary>
        public void Connect()
        {
            // Sets the starting state of the controls: enabled only in offline mode until the
            // children are connected.
            if (GeneralServicesForTools.Log4NetWrapper.Instance.OffLine) { EnableConnectedControl(true); }
			else { EnableConnectedControl(false); }

            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                new Action(() => {
                                                    this.DRECORD_GraphicViewerControl.Connect();
                                                }));

            Communication.CommHandler selectedComm = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);

            // With no current connection the method stops here. The controls keep the
            // offline-dependent state set above, and the final EnableConnectedControl(true) is
            // skipped.
            if (selectedComm == null) { return; }

            //============================
            this.STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                            new Action(() => {
                                                                STATUS_VerySmallControl.Connect();
                                                            }));

            //============================
            this.m_TrajectoryShaping.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                        new Action(() => {
                                                            m_TrajectoryShaping.Connect();
                                                        }));
            //============================
            //============================
            this.m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                new Action(() => {
                                                    m_Terminal.Connect();
                                                }));
			//
			
            //============================
            EnableConnectedControl(true);
			//
        }

        /// <summary>
        /// Disconnects the status control, graph viewer, editor and terminal, in that order.
        /// Afterwards the controls stay enabled only in offline mode.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            this.STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                                        new Action(() => {
                                                                            STATUS_VerySmallControl.Disconnect();
                                                                        }));
			//
            //============================
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                                        new Action(() => {
                                                                            DRECORD_GraphicViewerControl.Disconnect();
                                                                        }));

            //============================
            this.m_TrajectoryShaping.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                        new Action(() => {
                                                            m_TrajectoryShaping.Disconnect();
                                                        }));
            //============================
            //============================
            this.m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                new Action(() => {
                                                    m_Terminal.Disconnect();
                                                }));

			//============================
            if (GeneralServicesForTools.Log4NetWrapper.Instance.OffLine) { EnableConnectedControl(true); }
			else { EnableConnectedControl(false); }
        }

        /// <summary>
        /// The graph viewer can veto exit outright, with no dialog. Unsaved editor changes prompt a
        /// Yes/No dialog instead. The status control is disconnected only on the path that returns
        /// true.
        /// </summary>
        public bool IsCanExitPage() {

            //-----
            bool isCanExitPage = true;

            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                                                                                                                                    {
                                                                                                                                        isCanExitPage = this.DRECORD_GraphicViewerControl.IsCanExitPage();
                                                                                                                                    }));


            // Returning here skips both the editor check and the status control disconnect.
            if (!isCanExitPage) { return false; }

            //-----
            this.m_TrajectoryShaping.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                                                                                                                                    {
                                                                                                                                        isCanExitPage = this.m_TrajectoryShaping.IsCanExitPage();
                                                                                                                                    }));
			
            //-----
            if (!isCanExitPage)
            {
                // A false result keeps the user on the page. A true result overrides the editor's
                // refusal and lets the exit continue.
                bool canDoAction = SelneNia.ModalDialogHandler.Instance.ShowModalWindow(GeneralServicesForTools.MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)GeneralServicesForTools.MessBoxShowData.HeaderEnumCodes.SomeChangesWhereDone),
																				          GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode((int)GeneralServicesForTools.MessBoxShowData.DataEnumCodes.DoYouAcceptToLosData),
																						  SelneNia.EDialogTheme.INFO, 
																						  "Yes",
																						  "No",
																						  false);
                if(!canDoAction) { return false; }
                else { isCanExitPage = true; }
            }
			
            //============================
            this.STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                                    new Action(() => { 
                                                                        STATUS_VerySmallControl.Disconnect();
                                                                    }));
			//
            return isCanExitPage;
        }

        /// <summary>
        /// Combines the graph viewer's and the editor's answers with OR, so either one alone marks
        /// the page as changed. Both are always queried, even when the first already returned true.
        /// </summary>
        public bool IsDataChanged() {
            bool isCanExitPage = false;

            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                                                                                                                                    isCanExitPage |= this.DRECORD_GraphicViewerControl.IsDataChanged();
                                                                                                                                }));

            this.m_TrajectoryShaping.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                                                                                                                                isCanExitPage |= this.m_TrajectoryShaping.IsDataChanged();
                                                                                                                            }));

            return isCanExitPage;
		}


        /// <summary>
        /// Closes the graph viewer, then the editor. The terminal and the status control are not
        /// closed here.
        /// </summary>
        public void Close()
        {
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                                                                                                                                    {
                                                                                                                                        this.DRECORD_GraphicViewerControl.Close();
                                                                                                                                    }));

            this.m_TrajectoryShaping.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                                                                                                                                    {
                                                                                                                                        this.m_TrajectoryShaping.Close();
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
        /// The editor, the status control and the terminal are updated through their dispatchers.
        /// TUNING_Display is assigned directly, on the caller's thread.
        /// </summary>
        public void AxisChanged(string axis)
        {
            this.m_TrajectoryShaping.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                new Action(() =>
                                                    {
                                                        this.m_TrajectoryShaping.Axis = axis;
                                                    }));

            this.STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                new Action(() =>
                                                    {
                                                        this.STATUS_VerySmallControl.Axis = axis;
                                                    }));

            this.m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                new Action(() =>
                                                    {
                                                        this.m_Terminal.Axis = axis;
                                                    }));
            this.TUNING_Display.Axis = axis;
        }

        /// <summary>
        /// This page has a single view, so view changes from the host window are ignored.
        /// </summary>
        public void ViewChanged(string newView) { }


        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        /// <summary>
        /// Toggles the editor and the Apply and Cancel buttons together. Each goes through its own
        /// dispatcher, so event handlers can call this from any thread.
        /// </summary>
        private void EnableConnectedControl(bool isEnabled)
        {
			//============================
            this.m_TrajectoryShaping.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                        new Action(() =>
                                                        {
                                                            this.m_TrajectoryShaping.IsEnabled = isEnabled;
											            }));
            //============================
            this.BTN_CancelChanges.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                        new Action(() =>
                                                        {
                                                            this.BTN_CancelChanges.IsEnabled = isEnabled;
											            }));
            //============================
            this.BTN_ApplyChanges.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                        new Action(() =>
                                                        {
                                                            this.BTN_ApplyChanges.IsEnabled = isEnabled;
											            }));
            //============================
		}

        #endregion

        #region Event Handlers
        /// <summary>
        /// Disables the controls when online before the editor's cancel runs; one of the editor's
        /// ended or error events enables them again. In offline mode they stay enabled.
        /// </summary>
        private void BTN_CancelChanges_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (GeneralServicesForTools.Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);
            }
            else
            {
                EnableConnectedControl(false);
            }
            //============================
            this.m_TrajectoryShaping.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                        new Action(() =>
                                                        {
                                                            this.m_TrajectoryShaping.BTN_CancelChanges_Click();
                                                        }));
        }

        /// <summary>
        /// Same locking pattern as Cancel. When online, the controls stay disabled until the editor
        /// raises DownloadEnded, UploadEnded or Error.
        /// </summary>
        private void BTN_ApplyChanges_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (GeneralServicesForTools.Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);
            }
            else
            {
                EnableConnectedControl(false);
            }

            //============================
            this.m_TrajectoryShaping.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                        new Action(() =>
                                                        {
                                                            this.m_TrajectoryShaping.BTN_ApplyChanges_Click();
                                                        }));
        }

        private void BTN_Prev_Click(object sender, System.Windows.RoutedEventArgs e)
        {
			// The previous tool's name is sent in the UI language: LanguageType 0 sends the
			// English text, 1 sends the localized text. Any other value raises no event.
			if(SelneNia.MainMenu.LanguageType==0)
				{
					if(this.InternalToolChangedEvent!= null)
					{
						this.InternalToolChangedEvent.Invoke(this, new GeneralServicesForTools.SimpleEvent_EventArgs("Automatic Gain"));
					}
				}
				
				if(SelneNia.MainMenu.LanguageType==1)
				{
					if(this.InternalToolChangedEvent!= null)
					{
						this.InternalToolChangedEvent.Invoke(this, new GeneralServicesForTools.SimpleEvent_EventArgs("自动增益"));
					}
				}

            
        }

        /// <summary>
        /// Always sends the English name "Model Forward", whatever LanguageType is set.
        /// </summary>
        private void BTN_Next_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.InternalToolChangedEvent != null) {
				this.InternalToolChangedEvent.Invoke(this, new GeneralServicesForTools.SimpleEvent_EventArgs("Model Forward"));
			}			
		}
		
		//
        private void ErrorEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e) {
            EnableConnectedControl(true);
        }

        private void SaveEndedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e) {
            EnableConnectedControl(true);
        }

        private void UploadEndedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e) {
			EnableConnectedControl(true);
        }

		//
        private void DownloadEndedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
			EnableConnectedControl(true);
		}

        /// <summary>
        /// The shaping tab is matched with Contains and the terminal tab with exact equality. Each
        /// match sets the editor's MoreData (0 for shaping, 5 for terminal) before navigating
        /// FRAME_Main.
        /// </summary>
        private void TAB_Buttons_Clicked(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            this.m_TrajectoryShaping.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                        new Action(() =>
                                                        {
                                                            if (e.Message.Contains(GeneralServicesForTools.TabLikeButtonText.Instance.GetDataDescriptionByCode((int)GeneralServicesForTools.TabLikeButtonText.ECODES.TrajectoryShapingTab))) { this.m_TrajectoryShaping.MoreData = 0; this.FRAME_Main.Navigate(this.m_TrajectoryShaping); }
                                                            else if (e.Message == GeneralServicesForTools.TabLikeButtonText.Instance.GetDataDescriptionByCode((int)GeneralServicesForTools.TabLikeButtonText.ECODES.TerminalTab)) { this.m_TrajectoryShaping.MoreData = 5; this.FRAME_Main.Navigate(this.m_Terminal); }
                                                        }));

            // Save the last sub item user selected
            GeneralServicesForTools.SettingsHandler.Instance.SetSettingsData("Trajectory_Shaping_SubTool", e.Message);
            // The raw tab message is saved under "Trajectory_Shaping_SubTool", even when it
            // matched neither tab.
            GeneralServicesForTools.SettingsHandler.Instance.Save();
        }

        /// <summary>
        /// Forwards the display data, chart data list and chart order from the recording event to
        /// start auto recording. Unlike most calls here, it is made without a dispatcher call.
        /// </summary>
        private void RecordingDataSetEventHandler(object sender, TuningLib.RecordingDataEvent_Args e)
        {
            this.DRECORD_GraphicViewerControl.StartAutoRecording(e.DisplayData,
                                                               e.ChartDataList,
                                                               e.ChartsOrder);
            
        }

        /// <summary>
        /// Ends the auto recording started by RecordingDataSetEventHandler.
        /// </summary>
        private void StopRecordingEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e) {this.DRECORD_GraphicViewerControl.StopAutoRecording();}
        
		// 
        private void AllMotorsOffEndedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                            new Action(() =>
                                                            {
                                                                this.IsEnabled = true;
											                }));
		}

        private void AllMotorsOffErrorEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                    new Action(() =>
                                                        {
                                                            this.IsEnabled = true;
											            }));
        }
        /// <summary>
        /// Disables the whole page while the all-motors-off operation runs; the ended and error
        /// handlers above enable it again.
        /// </summary>
        private void AllMotorsOffPressedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                    new Action(() =>
                                                        {
                                                            this.IsEnabled = false;											
											            }));
            
        }

        /// <summary>
        /// Sets the controls from the offline flag, then runs the editor's offline action on its
        /// dispatcher. Online, the controls stay disabled until an editor ended or error event
        /// arrives.
        /// </summary>
        private void readTXT()
        {
            if (GeneralServicesForTools.Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);
            }
            else
            {
                EnableConnectedControl(false);
            }
            //============================
            this.m_TrajectoryShaping.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                        new Action(() =>
                                                        {
                                                            this.m_TrajectoryShaping.BTN_OffLine_Click();
                                                        }));
        }
        #endregion
    }
}
