/*
 * Hosts the current-loop tuning page: a tab strip of four buttons switches a frame between one
 * shared TuningLib.Current view, shown in three value modes, and a terminal control. Connect,
 * disconnect, close, axis and exit checks are passed on to the graph viewer, status strip, Current
 * view and terminal through synchronous Dispatcher.Invoke calls, which run the work on each
 * control's own thread. Apply and cancel disable the editing controls while online, and the
 * Current view's download, upload and error events enable them again. In offline mode the editing
 * controls stay enabled without a connection.
 */
namespace DalvaTro
{
	/// <summary>
	/// Interaction logic for CurrentControl.xaml
	/// </summary>
	public partial class Tuning_CurrentControl : System.Windows.Controls.Page, GeneralServices.CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface, GeneralServicesForTools.TuningPageInterface
	{
        /// <summary>
        /// Raised by the Next button with the name of the tool to switch to.
        /// </summary>
        public event GeneralServicesForTools.SimpleEvent InternalToolChangedEvent;

        /// <summary>
        /// Shown in FRAME_Main when the Terminal tab is chosen; it gets the same connect,
        /// disconnect and axis calls as the other views.
        /// </summary>
        private TerminalControls.TerminalControl m_Terminal;
        /// <summary>
        /// One instance serves the other three tabs; only its MoreData mode changes between them,
        /// so the same object and its state back all three.
        /// </summary>
        private TuningLib.Current m_Current;

		public Tuning_CurrentControl()
		{
			InitializeComponent();

            TAB_Buttons.ButtonClickedEvent += TAB_Buttons_Clicked;
            DRECORD_GraphicViewerControl.GraphParent = "Current_Tunning";
            DRECORD_GraphicViewerControl.RecStartGivenEvent += RecStartGivenEventHandler;
            
            // Created before the initial tab click at the end of the constructor, because the tab
            // handler dereferences m_Current and m_Terminal.
            m_Current = new TuningLib.Current();
            m_Current.DownloadEndedEvent += DownloadEndedEventHandler;
            m_Current.UploadEndedEvent += UploadEndedEventHandler;
            m_Current.ErrorEvent += ErrorEventHandler;

            m_Terminal = new TerminalControls.TerminalControl();

            // Button texts come from the shared text table, and TAB_Buttons_Clicked compares the
            // click message against the same lookups, so these four calls and the handler's
            // branches must stay in step.
            TAB_Buttons.AddButton(GeneralServicesForTools.TabLikeButtonText.Instance.GetDataDescriptionByCode(2));
            TAB_Buttons.AddButton(GeneralServicesForTools.TabLikeButtonText.Instance.GetDataDescriptionByCode(3));
            TAB_Buttons.AddButton(GeneralServicesForTools.TabLikeButtonText.Instance.GetDataDescriptionByCode((int)GeneralServicesForTools.TabLikeButtonText.ECODES.CurrentFilters));
            TAB_Buttons.AddButton(GeneralServicesForTools.TabLikeButtonText.Instance.GetDataDescriptionByCode((int)GeneralServicesForTools.TabLikeButtonText.ECODES.Terminal));
			string settingsToolString;
			try { settingsToolString = GeneralServicesForTools.TabLikeButtonText.Instance.GetDataDescriptionByCode(2);}
			catch                                                                    { settingsToolString =  GeneralServicesForTools.TabLikeButtonText.Instance.GetDataDescriptionByCode(2);}

            // Selects the code 2 button at start; that text is the one the tab handler maps to the
            // enhanced values mode.
            TAB_Buttons.ClickButton(settingsToolString);

            // Editing starts disabled until Connect or the offline handling enables it.
            EnableConnectedControl(false);
		}

        /// <summary>
        /// Disables editing, runs the offline load through readTXT, then connects the graph viewer.
        /// If no handler exists for CurrentConnectionIndex it returns there, leaving the status
        /// strip, Current view and terminal unconnected and the controls as readTXT set them:
        /// enabled offline, disabled online. Otherwise it connects the remaining three and enables
        /// editing.
        /// </summary>
        public void Connect()
		{
            EnableConnectedControl(false);

            readTXT();
            
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new System.Action(() =>
                {
                    DRECORD_GraphicViewerControl.Connect();
                }));

            Communication.CommHandler handler = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
            if (handler == null) 
                return;

            STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
            {
                STATUS_VerySmallControl.Connect();
            }));

            m_Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new System.Action(() =>
                {
                    m_Current.Connect();
                }));

            m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new System.Action(() =>
                {
                    m_Terminal.Connect();
                }));

            EnableConnectedControl(true);
		}

		/// <summary>
		/// Disconnects the status strip, graph viewer, Current view and terminal in that order,
		/// each receiving false whatever isCommunicationError is. Afterwards editing stays enabled
		/// only in offline mode.
		/// </summary>
		public void Disconnect(bool isCommunicationError = false)
		{
            STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
           new System.Action(() =>
           {
               STATUS_VerySmallControl.Disconnect(false);
           }));

            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
            {
                DRECORD_GraphicViewerControl.Disconnect(false);
            }));

            m_Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
            {
                m_Current.Disconnect(false);
            }));

            m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
            {
                m_Terminal.Disconnect(false);
            }));

		    if (GeneralServicesForTools.Log4NetWrapper.Instance.OffLine)
		    {
                EnableConnectedControl(true);
		    }
		    else
		    {
		        EnableConnectedControl(false);
		    }
		}

		/// <summary>
		/// The graph viewer is asked first, and its refusal ends the check without a prompt. A
		/// refusal from the Current view becomes a Yes/No dialog, where No keeps the page and Yes
		/// overrides it. Only when exit is allowed is the status strip disconnected before
		/// returning true.
		/// </summary>
		public bool IsCanExitPage()
		{
		    bool isCanExitPage = true;
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,

            new System.Action(() =>
            {
                isCanExitPage = DRECORD_GraphicViewerControl.IsCanExitPage();
            }));
		    if (!isCanExitPage)
		        return false;

            m_Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,

            new System.Action(() =>
            {
                isCanExitPage = m_Current.IsCanExitPage();
            }));
            if (!isCanExitPage)
            {
                bool yesNo = (SelneNia.ModalDialogHandler.Instance.ShowModalWindow(GeneralServicesForTools.MessBoxShowData.Instance.GetHeaderDescriptionByCode(25),
                     GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(11), SelneNia.EDialogTheme.INFO, "Yes", "No", false));
                if (!yesNo)
                    return false;
                else
                    isCanExitPage = true;
            }

            STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
               new System.Action(() =>
               {
                   STATUS_VerySmallControl.Disconnect(false);
               }));

		    return isCanExitPage;
		}

        /// <summary>
        /// Both views are always queried and their results ORed, e.g. false from the graph viewer
        /// and true from the Current view gives true.
        /// </summary>
        public bool IsDataChanged()
        {
            bool isCanExitPage = false;
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,

            new System.Action(() =>
            {
                isCanExitPage |= DRECORD_GraphicViewerControl.IsDataChanged();
            }));
            m_Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,

            new System.Action(() =>
            {
                isCanExitPage |= m_Current.IsDataChanged();
            }));
            return isCanExitPage;
        }

        public void Close()
        {
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
            {
                DRECORD_GraphicViewerControl.Close();
            }));

            m_Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
            {
                m_Current.Close();
            }));
		}

        public bool IsAllowedConnected() { return true; }
        public bool DoShowCommunicationCombo() { return true; }
        public bool DoShowGeneralButtons() { return true; }
        public bool DoShowAxisCombo() { return true; }
        /// <summary>
        /// Only the empty string is ignored; null is passed on to the views. Cancel-changes runs
        /// after Axis is set, so it works with the new axis.
        /// </summary>
        public void AxisChanged(string axis)
        {
            if (axis == "")
                return;

            m_Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
            {
                m_Current.Axis = axis;
                m_Current.BTN_CancelChanges_Click();
            }));

            STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
            {
                STATUS_VerySmallControl.Axis = axis;
            }));
            m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
            {
                m_Terminal.Axis = axis;
            }));
        }
        public void ViewChanged(string newView) { }
        public bool CynevexWindoDoHandleCommunicationError() { return true; }

        /// <summary>
        /// Switches the Current view and this page's apply and cancel buttons together; the
        /// terminal and graph viewer are not touched.
        /// </summary>
        private void EnableConnectedControl(bool isEnabled)
        {
            m_Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
            {
                m_Current.IsEnabled = isEnabled;
            }));
            BTN_CancelChanges.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
            {
                BTN_CancelChanges.IsEnabled = isEnabled;
            }));
            BTN_ApplyChanges.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
            {
                BTN_ApplyChanges.IsEnabled = isEnabled;
            }));
        }

        /// <summary>
        /// Online, the controls stay disabled until the Current view raises DownloadEnded,
        /// UploadEnded or Error, whose handlers enable them again; offline they remain enabled.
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
            m_Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
            {
                m_Current.BTN_CancelChanges_Click();
            }));
        }

        /// <summary>
        /// Same enable handling as cancel, then runs the Current view's apply action.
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
            m_Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
            {
                m_Current.BTN_ApplyChanges_Click();
            }));
        }

        private void BTN_Prev_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void BTN_Next_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only language types 0 and 1 raise the event, each with its own tool name; any other
            // value, or having no subscriber, does nothing.
            if (SelneNia.MainMenu.LanguageType == 0)
                if (InternalToolChangedEvent != null)
                    InternalToolChangedEvent(this, new GeneralServicesForTools.SimpleEvent_EventArgs("Velocity Control"));
            if (SelneNia.MainMenu.LanguageType == 1)
                if (InternalToolChangedEvent != null)
                    InternalToolChangedEvent(this, new GeneralServicesForTools.SimpleEvent_EventArgs("速度环"));
        }

        /// <summary>
        /// Error, download end and upload end all re-enable editing, ending the disabled state set
        /// by apply, cancel or readTXT.
        /// </summary>
        private void ErrorEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }

        /// <summary>
        /// Re-enables editing in the same way as the other end handlers.
        /// </summary>
        private void SaveEndedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }

		private void UploadEndedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
			EnableConnectedControl(true);
        }

		private void DownloadEndedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
			EnableConnectedControl(true);
        }

		/// <summary>
		/// Passes the graph viewer's record-start notification on to the Current view on its
		/// dispatcher.
		/// </summary>
		private void RecStartGivenEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            m_Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
            {
                m_Current.RecStartGivenEventHandler();
            }));
        }

        /// <summary>
        /// Maps the clicked text to a view: code 2 text sets the enhanced mode, code 3 the basic
        /// mode and CurrentFilters the velocity mode, all three showing m_Current, while Terminal
        /// shows m_Terminal. Code 2 is matched with Contains, so any message containing that text
        /// takes the first branch; the others need an exact match.
        /// </summary>
        private void TAB_Buttons_Clicked(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            m_Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
            {
                if (e.Message.Contains(GeneralServicesForTools.TabLikeButtonText.Instance.GetDataDescriptionByCode(2)))
                {
                    m_Current.MoreData = TuningLib.Current.SHOW_VALUES.ENHANCED_CURRENT_VALUES;
                    FRAME_Main.Navigate(m_Current);
                }

                else if (e.Message == GeneralServicesForTools.TabLikeButtonText.Instance.GetDataDescriptionByCode(3))
                {
                    m_Current.MoreData = TuningLib.Current.SHOW_VALUES.BASIC_CURRENT_VALUES;
                    FRAME_Main.Navigate(m_Current);
                }

                else if (e.Message == GeneralServicesForTools.TabLikeButtonText.Instance.GetDataDescriptionByCode((int)GeneralServicesForTools.TabLikeButtonText.ECODES.CurrentFilters))
                {
                    m_Current.MoreData = TuningLib.Current.SHOW_VALUES.VELOCITY_CURRENT_VALUES;
                    FRAME_Main.Navigate(m_Current);
                }

                else if (e.Message == GeneralServicesForTools.TabLikeButtonText.Instance.GetDataDescriptionByCode((int)GeneralServicesForTools.TabLikeButtonText.ECODES.Terminal))
                {
                    m_Current.MoreData = TuningLib.Current.SHOW_VALUES.TERMINAL;
                    FRAME_Main.Navigate(m_Terminal);
                }
            }));
            // The message is stored as Current_SubTool and saved on every click, including texts
            // that matched no branch.
            GeneralServicesForTools.SettingsHandler.Instance.SetSettingsData("Current_SubTool", e.Message);
		    GeneralServicesForTools.SettingsHandler.Instance.Save();
        }

		private void AllMotorsOffEndedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
		{
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
			new System.Action(() =>
			{
				this.IsEnabled = true;
			}));
		}

		private void AllMotorsOffErrorEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
		{
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
			new System.Action(() =>
			{
				this.IsEnabled = true;
			}));
		}

		/// <summary>
		/// Pressed disables the whole page; the Ended and Error handlers above enable it again.
		/// </summary>
		private void AllMotorsOffPressedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
		{
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
			new System.Action(() =>
			{
				this.IsEnabled = false;
			}));
		}

		/// <summary>
		/// Sets the enabled state from the offline flag, then runs the Current view's offline
		/// action; Connect calls this first, so that state is in place before any control connects.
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
			m_Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
			{
				m_Current.BTN_OffLine_Click();
			}));
        }
    }
}
