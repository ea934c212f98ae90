/*
 * Code-behind for a page that pairs a parameter download control, a parameter upload control and a
 * terminal box. The controls are enabled when a connection exists and disabled on disconnect.
 * While one handler runs an operation, its start and end events lock out the other handler and the
 * terminal, and toggle the Info_UpdateInfoLedsRate setting. Disconnect, Close and IsCanExitPage
 * share one check: if either handler reports it can't exit, the user is asked before the page is
 * closed. A button also lets the user pick an offline parameter file while not online.
 */
namespace DalvaTro
{
	using System;
	using System.Linq;
    using System.IO;

	using GeneralServicesForTools;
	using GeneralServices;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Threading;

	using DalvaTro;
    using DalvaTro.Properties;

    using Communication;
    using SelneNia;
	using GeneralServicesForTools;
    using TerminalControls;

    /// <summary>
    /// Interaction logic for Parameters.xaml
    /// </summary>
	public partial class Parameters : Page, CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface
	{

        #region Internal Events
        public enum HandlingType
        {
            Upload = 0,
            Download = 1
        }
        #endregion Internal Events


        #region Private members
        /// <summary>
        /// Set for the duration of Disconnect. Close checks it, so closing from inside Disconnect
        /// doesn't start a second Disconnect and the two don't call each other in a loop.
        /// </summary>
        private bool m_IsDisconnecting;
        #endregion Private members

        #region C'TOR
        public Parameters()
		{
			this.InitializeComponent();

			// All three controls stay disabled until Connect finds a live connection.
			this.DownloadHandler.IsEnabled = false;
			// Both handlers share the same start and end callbacks, which tell them apart by the
			// sender's type.
			this.DownloadHandler.StartParametersHandlingEvent += new SimpleEvent(this.StartParametersHandling);
			this.DownloadHandler.EndParametersHandlingEvent += new SimpleEvent(this.EndParametersHandling);

			this.UploadHandler.IsEnabled = false;
			this.UploadHandler.StartParametersHandlingEvent += new SimpleEvent(this.StartParametersHandling);
			this.UploadHandler.EndParametersHandlingEvent += new SimpleEvent(this.EndParametersHandling);

            this.Terminal_Box.IsEnabled = false;

            m_IsDisconnecting = false;
        }
        #endregion C'TOR

		#region CynevexPageCommunicationInterface Methods
        public void Connect()
		{
			// Any exception from the connection lookup or from the controls' Connect calls is
			// swallowed, leaving the controls in whatever state they had reached.
			try
			{
				// Cleared so that a later Close runs Disconnect again.
				m_IsDisconnecting = false;

				int port = ConnHandlerList.Instance.CurrentConnectionIndex;
				CommHandler connection = ConnHandlerList.Instance.GetConnection(port);
				if (connection == null)
				{
					// If we are not connected, but the buttons are enabled, disable
					// the buttons, since this means that they did not get indication that they were disconnected 
					if (this.DownloadHandler.IsEnabled)
					{
						Disconnect();
					}
				}
				else
				{
					this.DownloadHandler.IsEnabled = true;
					// Each Connect runs through its control's Dispatcher at Background priority,
					// so it executes on that control's UI thread; Invoke blocks until it is done.
					this.DownloadHandler.Dispatcher.Invoke(DispatcherPriority.Background, new System.Action(this.DownloadHandler.Connect));

					this.UploadHandler.IsEnabled = true;
					this.Terminal_Box.Dispatcher.Invoke(DispatcherPriority.Background, new Action(
						delegate()
						{
							this.Terminal_Box.Connect();
                            this.Terminal_Box.IsEnabled = true;
						}));
					this.UploadHandler.Dispatcher.Invoke(DispatcherPriority.Background, new System.Action(this.UploadHandler.Connect));
				}
			}
			catch (Exception)
			{
			}
		}

        public void Disconnect(bool isCommunicationError = false)
		{
            m_IsDisconnecting = true;
			// False when either handler still has an open operation.
			bool isCanExitPage = this.UploadHandler.IsCanExitPage() && this.DownloadHandler.IsCanExitPage();
			if (!isCanExitPage)
			{
				// On a communication error no question is asked and the page is closed straight
				// away.
				if (!isCommunicationError)
				{
					// Header code 51 and text code 159 are the same prompt that IsCanExitPage
					// shows.
					bool IsYesPressed = ModalDialogHandler.Instance.ShowModalWindow(
                        MessBoxShowData.Instance.GetHeaderDescriptionByCode(51),
                        MessBoxShowData.Instance.GetDataDescriptionByCode(159), EDialogTheme.INFO);
					if (!IsYesPressed)
					{
						// User doesn't want to realy exit
						m_IsDisconnecting = false;
						return;
					}
				}
				// User realy wants to exit - close opened unit iterfaces
				this.Close();
			}

            // Each step runs synchronously on its control's dispatcher at Normal priority, in this
            // order: upload disconnect, then disabling download, upload and terminal.
            this.UploadHandler.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				delegate
				{
					this.UploadHandler.Disconnect(isCommunicationError);
				}));
            this.DownloadHandler.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				delegate
				{
					this.DownloadHandler.IsEnabled = false;
				}));
            this.UploadHandler.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				delegate
				{
					this.UploadHandler.IsEnabled = false;
				}));
			this.Terminal_Box.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				delegate
				{
					this.Terminal_Box.Disconnect(isCommunicationError);
                    this.Terminal_Box.IsEnabled = false;
				}));
		}

		/// <summary>
		/// Checks whether the page can be left. If a parameters operation is still open the user
		/// is asked, and on confirmation the page is closed
		/// </summary>
		public bool IsCanExitPage()
		{
			// Unlike Disconnect, this always asks when work is open, and on No it returns false
			// without closing.
			bool isCanExitPage = this.UploadHandler.IsCanExitPage() && this.DownloadHandler.IsCanExitPage();
			if (isCanExitPage)
			{
				return true;
			}
			bool IsYesPressed = ModalDialogHandler.Instance.ShowModalWindow(
				MessBoxShowData.Instance.GetHeaderDescriptionByCode(51),
				MessBoxShowData.Instance.GetDataDescriptionByCode(159), EDialogTheme.INFO);
			if (IsYesPressed)
			{
				isCanExitPage = true;
				// User realy wants to exit - close opened unit iterfaces
				this.Close();
			}


			return isCanExitPage;
		}

		public bool IsDataChanged()
		{
			// Reuses the exit check: a handler that can't exit is taken to hold changed data.
			bool isDataChanged = !this.UploadHandler.IsCanExitPage() || !this.DownloadHandler.IsCanExitPage();
			return isDataChanged;
		}

		public void Close()
		{
			this.UploadHandler.Close();
			this.DownloadHandler.Close();

            // Called on its own, Close ends with a full Disconnect. Called from Disconnect, the
            // flag is already set and this step is skipped.
            if (!m_IsDisconnecting)
            {
                Disconnect();
            }
        }
        #endregion CynevexPageCommunicationInterface Methods


        #region CynevexPageBaseInterface Methods
        /// <summary>
        /// The page works while connected and shows the communication combo, the general buttons
        /// and the axis combo, all as fixed answers.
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
			// The axis is set on the terminal through its dispatcher, so the change happens on the
			// terminal's UI thread.
			this.Terminal_Box.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				delegate
				{
					this.Terminal_Box.Axis = axis;
				}));
		}

		public void ViewChanged(string newView)
		{
			
		}

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        #endregion CynevexPageBaseInterface Methods


        #region Component Events

        /// <summary>
        /// Runs when a handler starts an operation. It disables the terminal, stores the setting as
        /// the string "False", and disables the other handler, so only one transfer runs at a time.
        /// A sender of any other type only affects the terminal and the setting.
        /// </summary>
        private void StartParametersHandling(object sender, SimpleEvent_EventArgs e)
        {
            this.Terminal_Box.IsEnabled = false;
            SettingsHandler.Instance.SetSettingsData("Info_UpdateInfoLedsRate", false.ToString());
            if (sender.GetType() == typeof(ParametersHandling.ParametersDownload))
            {
                this.UploadHandler.IsEnabled = false;
            }
            else if (sender.GetType() == typeof(ParametersHandling.ParametersUpload))
            {
                this.DownloadHandler.IsEnabled = false;
            }
        }

        /// <summary>
        /// Mirror of StartParametersHandling: it restores the setting to "True" and re-enables the
        /// other handler and the terminal through their dispatchers.
        /// </summary>
        private void EndParametersHandling(object sender, SimpleEvent_EventArgs e)
        {
            SettingsHandler.Instance.SetSettingsData("Info_UpdateInfoLedsRate", true.ToString());
            if (sender.GetType() == typeof(ParametersHandling.ParametersDownload))
            {
                this.UploadHandler.Dispatcher.Invoke(DispatcherPriority.Background, new Action(
                    delegate
                    {
                        this.UploadHandler.IsEnabled = true;
                    }));
            }
            else if (sender.GetType() == typeof(ParametersHandling.ParametersUpload))
            {
                this.DownloadHandler.Dispatcher.Invoke(DispatcherPriority.Background, new Action(
                    delegate
                    {
                        this.DownloadHandler.IsEnabled = true;
                    }));
            }

            this.Terminal_Box.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate
                    {
                        this.Terminal_Box.IsEnabled = true;
                    }));
        }
        #endregion Component Events

        #region called from external code
        /// <summary>
        /// Together with the two handlers below, keeps the page disabled from an all-motors-off
        /// press until its end or error event.
        /// </summary>
        private void AllMotorsOffEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    this.IsEnabled = true;
                }));
            
        }
        private void AllMotorsOffErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    this.IsEnabled = true;
                }));
            
        }
        private void AllMotorsOffPressedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    this.IsEnabled = false;
                }));

        }
        #endregion

        /// <summary>
        /// Loads an offline parameter file, but only while not online; when OnLine is true a
        /// message box is shown and nothing else happens.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (Log4NetWrapper.Instance.OnLine == true)
            {
                System.Windows.Forms.MessageBox.Show("请先断开连接再加载离线参数");
                return;
            }
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();

            ofd.Filter = "文本文档(*.par)|*.par|文本文档(*.txt)|*.txt";
            try
            {
                // A failure to read the current directory is ignored, and the dialog opens at its
                // default location.
                ofd.InitialDirectory = System.IO.Directory.GetCurrentDirectory();
            }
            catch (Exception)
            {
                
            }
            ofd.ShowDialog();
            // FileName stays empty when the dialog is cancelled, so the offline state only changes
            // after a file is chosen.
            if (ofd.FileName != "")
            {
                // Stores the path, switches the logger wrapper into offline mode, then shows the
                // path in the text box.
                Log4NetWrapper.Instance.OffLine_File = ofd.FileName;
                Log4NetWrapper.Instance.OffLine = true;
                TB_OffLineFile.Text = Log4NetWrapper.Instance.OffLine_File;
            }

        } 
	}
}
