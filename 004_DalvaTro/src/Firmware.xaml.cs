/*
 * A WPF page that flashes controller firmware from an Intel HEX file over a connection picked in
 * its own combo box. The start button checks the inputs, connects through DalvaTroCommunicator and
 * shows the controller's current version. StartDownloading then loads the file into a new
 * DownloadFirmware object, asks for confirmation and runs a motor-state check: a queue of per-axis
 * commands is sent one at a time, each reply advancing the index. When the queue runs out,
 * StartDownloadingFirmware hooks the DownloadFirmware events and starts the transfer; progress,
 * errors and cancel feed StopProcess, which uses m_StopProcessCalled to tell a first stop call
 * from a repeat and resets the UI for the next run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Forms;
using GeneralServices;
using GeneralServicesForTools;
using TesterUnit;
using IxveDor;
using UIDataControlsInteractionWithController;
using SelneNia;
using DalvaTro.Properties;
using Communication;
using Brush = System.Drawing.Brush;
using Color = System.Drawing.Color;
using Pen = System.Drawing.Pen;
using System.Windows.Threading;
using System.Diagnostics;

namespace DalvaTro
{
	/// <summary>
	/// Interaction logic for Firmware.xaml
	/// </summary>
	public partial class Firmware : Page, CynevexPageBaseInterface
	{
		private const string BOOT_OK = "BOOT OK>";
		private ulong m_CommunicatorId;
		/// <summary>
		/// Commands for the motor-state check, sent in order; the next one goes out only after the
		/// reply to the current one arrives.
		/// </summary>
		private List<string> m_MessagesList;
		private int m_MessagesIndex;
		/// <summary>
		/// Percent of the progress bar that each file line is worth, computed as 100 divided by the
		/// file's line count.
		/// </summary>
		private double m_ProgressBarValueDelta;
		private DownloadFirmware m_DownloadFirmware;
		/// <summary>
		/// Set by the first StopProcess call of a run; a later call that finds it set only clears
		/// it and returns, so the UI reset and final dialog run once.
		/// </summary>
		private bool m_StopProcessCalled;
		private bool m_IsErrorOcured;
		private bool m_IsCancled;
		/// <summary>
		/// Counts lines sent since the last progress bar push; the bar is redrawn every tenth line.
		/// </summary>
		private int m_ProgressBarUpdatingCounter;
		private double m_ProgressBarUpdating;
		private DateTime m_StartTime;
		private TimeSpan m_DownloadLength;
		private CommHandler m_CommHandler;

		/// <summary>
		/// Registers for communicator replies and queues read-only queries (no "=0"), so each reply
		/// reports whether that axis's motor is on.
		/// </summary>
		private void CheckIfMotorOn()
		{
			DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);

			InitCommandsListForQuesting(false);
		}
		
		/// <summary>
		/// Builds one command group per axis, lettering axes from 'A' up to NumberOfAxes. For two
		/// axes on a product type other than 6, the list is "AMotorOn\r", "BMotorOn\r"; with
		/// isTurnOff each becomes e.g. "AMotorOn=0\r". The list is rebuilt from scratch and the
		/// index is reset, so a turn-off pass replaces the query pass.
		/// </summary>
		private void InitCommandsListForQuesting(bool isTurnOff)
		{
			m_MessagesList=new List<string>();

			char motorLetter = 'A';
			for (int i = 0; i < ControllerIdentityContainer.Instance.NumberOfAxes; i++)
			{
				if (ControllerIdentityContainer.Instance.ProductType == 6)
				{
					BuildNexusCommand(motorLetter, isTurnOff);
				}
				else
				{
					string command = motorLetter + "MotorOn";
					if (isTurnOff)
						command += "=0";
					command += "\r";
					m_MessagesList.Add(command);
				}
				motorLetter++;
			}

			m_MessagesIndex=0;
			SendNexMessage();
		}

		/// <summary>
		/// Product type 6 gets six indexed commands per axis instead of one, e.g. axis 'B' turning
		/// off yields "BSparkOn[1]=0\r" through "BSparkOn[6]=0\r".
		/// </summary>
		private void BuildNexusCommand(char axis, bool isTurnOff)
		{
			for (int i = 0; i < 6; i++)
			{
				string command = axis + "SparkOn[" + (i + 1) + "]";
				if (isTurnOff)
					command += "=0";
				command += "\r";
				m_MessagesList.Add(command);
			}

		}

		/// <summary>
		/// With zero axes the list is empty, so this goes straight to the firmware download;
		/// otherwise it sends the current command with a 3500 timeout and waits for the reply
		/// event.
		/// </summary>
		private void SendNexMessage()
		{
			if (m_MessagesIndex >= m_MessagesList.Count) //all messages were sent or all sent messages were answered
			{
				StartDownloadingFirmware();
				return;
			}

			DalvaTroCommunicator.Instance.Send(m_CommunicatorId, m_MessagesList[m_MessagesIndex], m_CommHandler, 3500);
		}

		/// <summary>
		/// Timeout events are ignored, so a command that gets no reply stops the sequence from
		/// advancing.
		/// </summary>
		private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
		{
			switch (e.TheEventType)
			{
				case DalvaTroCommunicatorEventArgs.EventType.Timeout:
					break;

				case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
						MessageReceived(e);
					break;
			}
		}

		/// <summary>
		/// Handles each reply in the motor check, then moves to the next command or stops.
		/// </summary>
		private void MessageReceived(DalvaTroCommunicatorEventArgs e)
		{
			// An error reply that contains "13" anywhere continues straight to the download; any
			// other error is reported through Services and the run stops.
			if (e.MessageFromController.Contains("ERR"))
			{
				if (e.MessageFromController.Contains("13"))
				{
					StartDownloadingFirmware();
				}
				else
				{
					Services commandInteractionService = new Services();
					commandInteractionService.HandlerErrorFromController(e, null);
					StopProcess();
				}

				return;
			}
			
			// Only replies to queries (commands without "=") are inspected; replies to "=0"
			// commands simply advance the index.
			if(!e.MessageSend.Contains("="))
			{
				char[] cReturn = { '>', '\r' };
				string sendMessage =e.MessageFromController.Trim(cReturn);
				// A trimmed reply of "1" means that axis's motor is on and must be turned off
				// before flashing.
				if (sendMessage == "1")
				{
				
					// The axis letter is the first character of the command that was sent, e.g.
					// 'B' from "BMotorOn\r".
					char axis = e.MessageSend[0];
					bool doTurnOff = ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(15), MessBoxShowData.Instance.GetDataDescriptionByCode(44)+ " " + axis + " " + MessBoxShowData.Instance.GetDataDescriptionByCode(45), EDialogTheme.INFO, "Yes", "No");
					if (!doTurnOff)
					{
						StopProcess();
					}
					else
					{
						// Yes replaces the queue with turn-off commands for every axis and
						// restarts from index 0; once those are answered the queue ends and the
						// download starts.
						InitCommandsListForQuesting(true);
					}
					return;
				}
			}
			m_MessagesIndex++;

				SendNexMessage();
		}

		/// <summary>
		/// Hides the version fields until a file is loaded and keeps the connection combo in step
		/// with the shared connection list.
		/// </summary>
		public Firmware()
		{
			InitializeComponent();
			VersionDataVisibility(Visibility.Hidden);
			ConnHandlerList.Instance.ConnectionsListChangesEvent += ConnectionsListChangesEventHandler;
			SetCommunicationComboBox();
		}

		/// <summary>
		/// False while a download is running; set in StartDownloading and set back to true in
		/// StopProcess and Close.
		/// </summary>
		private bool m_IsCanLeavPage = true;

		public bool IsCanExitPage()
		{
			return m_IsCanLeavPage;
		}
        
		public bool IsDataChanged()
		{
			return !m_IsCanLeavPage;
		}

		/// <summary>
		/// Lets the page be left and stops any transfer still in progress.
		/// </summary>
		public void Close()
		{
			m_IsCanLeavPage = true;
			if (m_DownloadFirmware != null)
			{
				m_DownloadFirmware.Stop();
			}
		}

		/// <summary>
		/// The page reports false to the host for these options, so the host hides its own
		/// connection combo, buttons and axis combo; this page uses CBOX_SelectConnection instead.
		/// </summary>
		public bool IsAllowedConnected()
		{
			return false;
		}

		public bool DoShowCommunicationCombo()
		{
			return false;
		}

		public bool DoShowGeneralButtons()
		{
			return false;
		}

		public bool DoShowAxisCombo()
		{
			return false;
		}

		public void AxisChanged(string axis)
		{
			
		}

		public void ViewChanged(string newView)
		{
			
		}

		public bool CynevexWindoDoHandleCommunicationError()
		{
			return true;
		}

		/// <summary>
		/// Rebuilds the combo with a "Disconnected..." entry at index 0, so later code subtracts 1
		/// from SelectedIndex to get a connection index. Only connections with ConnectionData are
		/// listed, and the selection always falls back to the placeholder.
		/// </summary>
		public void SetCommunicationComboBox()
		{
			CBOX_SelectConnection.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
			                                        (Action) (() =>
				                                        {
					                                        CBOX_SelectConnection.Items.Clear();
					                                        CBOX_SelectConnection.Items.Add("Disconnected...");
					                                        for (int i = 0; i < ConnHandlerList.Instance.NumOfConnections; i++)
					                                        {
						                                        CommHandler connection = ConnHandlerList.Instance.GetConnection(i);
						                                        if (connection != null && connection.ConnectionData != null)
						                                        {
							                                        CBOX_SelectConnection.Items.Add(connection.ConnectionData.ToString());
						                                        }
					                                        }
					                                        CBOX_SelectConnection.SelectedIndex = 0;
				                                        })
				);
		}

		/// <summary>
		/// Shows or hides the file-version and current-version labels and boxes together.
		/// </summary>
		private void VersionDataVisibility(Visibility visibility)
		{
			LABLE_FrimwareFileVersion.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
			{
				LABLE_FrimwareFileVersion.Visibility = visibility;
			}));
			TBOX_FrimwareFileVersion.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
			{
				TBOX_FrimwareFileVersion.Visibility = visibility;
			}));
			LABLE_CurrentFrimwareVersion.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
			{
				LABLE_CurrentFrimwareVersion.Visibility = visibility;
			}));
			TBOX_CurrentFrimwareVersion.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
			{
				TBOX_CurrentFrimwareVersion.Visibility = visibility;
			}));
		}
		#region widgets events

		/// <summary>
		/// Lets the user pick a .hex file; the chosen file's folder is stored under the
		/// "Firmware_Browse_StartDirectory" setting and the full path goes into the file box.
		/// </summary>
		private void BTN_Browse_Click(object sender, RoutedEventArgs e)
		{

			OpenFileDialog dialogBox = new OpenFileDialog();
			dialogBox.Filter = "Intel HEX file|*.hex";
			try
			{
				dialogBox.InitialDirectory = Directory.GetCurrentDirectory();
			}
			catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
			{
			}
			DialogResult result = dialogBox.ShowDialog();
			if (result != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}

			string startDirectory = Path.GetDirectoryName(dialogBox.FileName);
			SettingsHandler.Instance.SetSettingsData("Firmware_Browse_StartDirectory", startDirectory);
			TBOX_FileToDownload.Text = dialogBox.FileName;
		}

		/// <summary>
		/// Validates the inputs in order (file path, password, connection, file exists), showing a
		/// message and returning at the first failure. On success it swaps the button states,
		/// connects and, if the connection succeeds, continues in StartDownloading.
		/// </summary>
		private void BTN_StartToDownload_Click(object sender, RoutedEventArgs e)
		{
			
			// Per-run state is reset before validation so that leftover cancel or error flags from
			// an earlier run don't pick the final dialog.
			m_IsErrorOcured = false;
			m_IsCancled = false;
			m_ProgressBarUpdatingCounter = 0;
			m_ProgressBarUpdating = 0;
			if (TBOX_FileToDownload.Text == "")
			{
				ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(15), MessBoxShowData.Instance.GetDataDescriptionByCode(46), EDialogTheme.INFO, "", "");
				return;
			}

			if (TBOX_Password.Text == "")
			{
				ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(15), MessBoxShowData.Instance.GetDataDescriptionByCode(47), EDialogTheme.INFO, "", "");
				return;
			}

			if (CBOX_SelectConnection.Text == "Disconnected...")
			{
				ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(15), MessBoxShowData.Instance.GetDataDescriptionByCode(48), EDialogTheme.INFO, "", "");
				return;
			}

			if (!File.Exists(TBOX_FileToDownload.Text))
			{
				ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(15), MessBoxShowData.Instance.GetDataDescriptionByCode(49), EDialogTheme.INFO, "", "");
				return;
			}
			
			BTN_CancelDownload.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
			{
				BTN_CancelDownload.IsEnabled = true;
			}));
			BTN_StartToDownload.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
			{
				BTN_StartToDownload.IsEnabled = false;
			}));
			
			// Subtracts 1 because combo index 0 is the "Disconnected..." placeholder.
			CommHandler commHandler = ConnHandlerList.Instance.GetConnection(CBOX_SelectConnection.SelectedIndex - 1);
            if (commHandler == null)
            {
                	PrepareForNextRun();
                	return;
            }

			bool isConnected = DalvaTroCommunicator.Instance.Connect(commHandler, false);

			if (!isConnected)
			{
				// A failed connect shows the communicator's FailMessage and restores the buttons
				// so the user can retry.
				ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(15), MessBoxShowData.Instance.GetDataDescriptionByCode(50) + "\r\n"+ DalvaTroCommunicator.Instance.FailMessage, EDialogTheme.INFO, "", "");
				BTN_CancelDownload.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
				{
					BTN_CancelDownload.IsEnabled = false;
				}));
				BTN_StartToDownload.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
				{
					BTN_StartToDownload.IsEnabled = true;
				}));
			}
			else
			{
				if (ControllerIdentityContainer.Instance.FirmwareVersion != 0)
				{
					// The version is stored as an integer in thousandths, e.g. 2105 becomes 2.105
					// and is shown as "2.105" with "F03".
					double version = ControllerIdentityContainer.Instance.FirmwareVersion / 1000.0;
					{
						TBOX_CurrentFrimwareVersion.Dispatcher.Invoke(DispatcherPriority.Normal, (Action) (() =>
							TBOX_CurrentFrimwareVersion.Content = version.ToString("F03")));
					}
				}
				else
				{
					TBOX_CurrentFrimwareVersion.Dispatcher.Invoke(DispatcherPriority.Normal, (Action) (() => TBOX_CurrentFrimwareVersion.Content = "Unknown"));
				}

				StartDownloading();
			}

		}

		/// <summary>
		/// Creates a fresh DownloadFirmware each run and reads the HEX file into it; the path is
		/// read through the dispatcher because the text box belongs to the UI thread.
		/// </summary>
		private void InitDownloadingObject()
		{
			m_DownloadFirmware = new DownloadFirmware();
			VersionDataVisibility(Visibility.Visible);
			string fileToDownload = "";
			TBOX_Status.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => fileToDownload = TBOX_FileToDownload.Text));
			try
			{
				m_DownloadFirmware.ReadFileData(fileToDownload);
			}
			catch (FileNotFoundException)
			{
				ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(15), MessBoxShowData.Instance.GetDataDescriptionByCode(51), EDialogTheme.INFO, "", "");
				TBOX_Status.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => TBOX_Status.Text = "Error: " + DalvaTro_Strings.Default.VersionFileNotFound));
				// Clears the guard so this StopProcess call runs fully; "VersionError" makes it
				// count as an error, and it sets m_DownloadFirmware to null, which
				// StartDownloading checks right after.
				m_StopProcessCalled = false;
				StopProcess(this, new SimpleEvent_EventArgs("VersionError"));
				return;
			}
			// For a 400-line file the delta is 100 / 400 = 0.25 percent per line.
			m_ProgressBarValueDelta = 100 / (double)m_DownloadFirmware.GetNumOfFileLines();
			TBOX_Status.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => TBOX_FrimwareFileVersion.Content = m_DownloadFirmware.FirmwareVersion));


		}

		/// <summary>
		/// Loads the file, asks for confirmation, marks the page busy, shows the status widgets and
		/// starts the motor check, which later calls StartDownloadingFirmware.
		/// </summary>
		private void StartDownloading()
		{
			InitDownloadingObject();
            // Null here means the file read failed and StopProcess has already torn down the run.
            if (m_DownloadFirmware == null)
			{
				return;
			}
			bool startDownloadPressed = ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(15), MessBoxShowData.Instance.GetDataDescriptionByCode(52), EDialogTheme.INFO, "Yes", "No");
			if (!startDownloadPressed)
			{
				// A "No" answer only restores the UI; the page was not yet marked busy.
				PrepareForNextRun();
				return;
			}
			m_StopProcessCalled = false;
			m_IsCanLeavPage = false;

			TBOX_Status.Dispatcher.Invoke(DispatcherPriority.Normal,
			                              (Action)(() =>
					                              TBOX_Status.Visibility = Visibility.Visible));
			LABLE_Status.Dispatcher.Invoke(DispatcherPriority.Normal,
										  (Action)(() =>
												 LABLE_Status.Visibility = Visibility.Visible));
			TBOX_Status.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => TBOX_Status.Text = DalvaTro_Strings.Default.SendingStartingCommand));
			
			progressDownload.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => progressDownload.Value = 0));
			int selectedConnctionIndex = 0;
			TBOX_Status.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => selectedConnctionIndex = CBOX_SelectConnection.SelectedIndex - 1));
			// Uses the same combo-index-minus-one mapping as the start button; the handler is kept
			// for StartDownloadingFirmware.
			m_CommHandler = ConnHandlerList.Instance.GetConnection(selectedConnctionIndex);
			if (m_CommHandler == null)
			{
				return;
			}
			CheckIfMotorOn();
		}
		
		/// <summary>
		/// Hooks the handlers onto this run's DownloadFirmware object and starts the transfer with
		/// the password from the text box and a 3000 timeout.
		/// </summary>
		private void StartDownloadingFirmware()
		{
			Thread.Sleep(10);
			// The motor check can end through StopProcess, which sets the object to null, so there
			// may be nothing left to start.
			if (m_DownloadFirmware == null)
			{
				return;
			}
			m_DownloadFirmware.ProcessStopedEvent += StopProcess;
			m_DownloadFirmware.StartSendFileEvent += StartSendFileEventHandler;
			m_DownloadFirmware.LineSendEvent += SendFileLine;
			m_DownloadFirmware.PasswordSendEvent += SendPassword;
			m_DownloadFirmware.ErrorEvent += HandleError;

		   
			string password = "";
			TBOX_Status.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => password = TBOX_Password.Text));
			m_DownloadFirmware.StartDownload(m_CommHandler, password, 3000);
		}

		/// <summary>
		/// Shows the controller's current version the same way as the start button and then starts
		/// the download sequence.
		/// </summary>
		private void IdnetityReceivedEvent(object sender, SimpleEvent_EventArgs e)
		{
			if (ControllerIdentityContainer.Instance.FirmwareVersion != 0)
			{
				double version = ControllerIdentityContainer.Instance.FirmwareVersion / 1000.0;
				{
					TBOX_CurrentFrimwareVersion.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => TBOX_CurrentFrimwareVersion.Content = version.ToString("F03")));
				}
			}
			else
			{
				TBOX_CurrentFrimwareVersion.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => TBOX_CurrentFrimwareVersion.Content = "Unknown"));
			}

			StartDownloading();
		}

		/// <summary>
		/// Records when the file transfer starts; StopProcess measures the download duration from
		/// this time.
		/// </summary>
		private void StartSendFileEventHandler(object sender, SimpleEvent_EventArgs e)
		{
			m_StartTime = DateTime.Now;
			TBOX_Status.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => TBOX_Status.Text = DalvaTro_Strings.Default.DownloadingFirmwareFile));
			
			progressDownload.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(()=>progressDownload.Visibility= Visibility.Visible));
		}

		/// <summary>
		/// Accumulates the percentage for each sent line but redraws the bar only every tenth line;
		/// with a 0.25 delta the bar moves 2.5 percent per redraw.
		/// </summary>
		private void SendFileLine(object sender, SimpleEvent_EventArgs e)
		{
			m_ProgressBarUpdating += m_ProgressBarValueDelta;
			m_ProgressBarUpdatingCounter++;
			if (m_ProgressBarUpdatingCounter == 10)
			{
				progressDownload.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => progressDownload.Value = m_ProgressBarUpdating));
				m_ProgressBarUpdatingCounter = 0;
			}
		}

		private void MessageReceived(object sender, SimpleEvent_EventArgs e)
		{
		}

		/// <summary>
		/// Reads the first space-separated word of the error text as a DownloadFwStage name, e.g.
		/// "Password ..." gives Password. A message with no space, or a first word that is not a
		/// stage name, gives the enum's default value.
		/// </summary>
		private DownloadFirmware.DownloadFwStage FindWorkStage(string errorMessage)
		{
			DownloadFirmware.DownloadFwStage downloadStage = default(DownloadFirmware.DownloadFwStage);
			int firstSpaceLocation = errorMessage.IndexOf(" ");
			if (firstSpaceLocation < 0) return default(DownloadFirmware.DownloadFwStage);
			string firstValueOfSpace = errorMessage.Substring(0, firstSpaceLocation);
			try
			{
				downloadStage = (DownloadFirmware.DownloadFwStage) Enum.Parse(typeof (DownloadFirmware.DownloadFwStage), firstValueOfSpace);
			}
			catch
			{
				return default(DownloadFirmware.DownloadFwStage);
			}


			return downloadStage;
		}

		/// <summary>
		/// Builds an error description that names the stage and, where the controller error
		/// interpreter finds a nonzero code, that code and its description. Otherwise it checks for
		/// timeouts, PC-side errors and version mismatch. It then shows the text and stops the run;
		/// an exception while doing this shows a generic message instead.
		/// </summary>
		private void HandleError(object sender, SimpleEvent_EventArgs e)
		{
			// Set first so that StopProcess skips the success dialog for this run.
			m_IsErrorOcured = true;
			try
			{
				char[] cReturn = {'>', '\r'};
				string errorMessage =e.Message.Trim(cReturn);
				DownloadFirmware.DownloadFwStage downloadStage = FindWorkStage(errorMessage);

				string actionType = "";
				switch (downloadStage)
				{
					case DownloadFirmware.DownloadFwStage.DownloadCommand:
						actionType = "Download command";
						break;
					case DownloadFirmware.DownloadFwStage.Password:
						actionType = "Password request";
						break;
					case DownloadFirmware.DownloadFwStage.FileLine:
						actionType = "Sending firmware line";
						break;
					case DownloadFirmware.DownloadFwStage.VersionRequest:
						actionType = "New firmware version request";
						break;
					default:
						actionType = "Download";
						break;
				}

				var errorDescription = DalvaTro_Strings.Default.ErrorOcuredDuring + actionType + "\r\n";
				int errorCode =ControllerErrorInterpreter.Instance.GetErrorCodeFromErrorString(errorMessage);

				if (errorCode != 0)
				{
					errorDescription += "Error code " + errorCode + "\r\n";
					string errorAnalysis = ControllerErrorInterpreter.Instance.GetErrorDescriptionByCode(errorCode);
					errorDescription += errorAnalysis;
				}
				else
				{
					// A timeout stops the run without an error dialog.
					if (errorMessage.ToUpper().Contains("TIMEOUT")) //timeout happened - ignore
					{
						StopProcess(sender, e);
						return;
					}
                
					if (errorMessage.ToUpper().Contains("ERROR:"))
					{
						// The PC-side text follows a prefix made of the stage name plus the
						// ReplyError string, so that prefix length is cut off.
						string errorText = downloadStage + DalvaTro_Strings.Default.ReplyError; //Download/Password/WriteFirmware/VersionRequest windows error start indicators
						string errorText2 = errorMessage.Substring(errorText.Length);
						errorDescription += "PC Suite: " + errorText2;
					}
					else if(downloadStage == DownloadFirmware.DownloadFwStage.VersionRequest)
					{
						TBOX_FrimwareFileVersion.Dispatcher.Invoke(DispatcherPriority.Normal,
						                                           (Action)(() =>
							                                           {
							                                           		// The controller's reported version is the reply
							                                           		// text after the VersionRequestReply string and " -
							                                           		// ", shown next to the version read from the file.
							                                           		errorDescription += DalvaTro_Strings.Default.ReportedFWVersion + " (" + e.Message.Substring((DalvaTro_Strings.Default.VersionRequestReply + " - ").Length) + ") " + DalvaTro_Strings.Default.ReportedFWDontMatchFileFW + " (" + TBOX_FrimwareFileVersion.Content + ")\r\n" + DalvaTro_Strings.Default.NotifyCynevex;
							                                           }));
					}
				}

				ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(8), errorDescription, EDialogTheme.INFO, "", "");
				StopProcess(sender, e);
			}
			catch (Exception)
			{
				ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(8), MessBoxShowData.Instance.GetDataDescriptionByCode(53), EDialogTheme.INFO, "", "");
			}

		}

		/// <summary>
		/// Shows a notice made of three message-box texts, clears the error flag and asks the
		/// current DownloadFirmware for the controller version; this needs m_DownloadFirmware to
		/// still be set.
		/// </summary>
		private void HandleBootStateEnding()
		{
			ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(8), MessBoxShowData.Instance.GetDataDescriptionByCode(54)+"\r\n"+ MessBoxShowData.Instance.GetDataDescriptionByCode(55)+"\r\n"+ MessBoxShowData.Instance.GetDataDescriptionByCode(56), EDialogTheme.INFO, "", "");
			m_IsErrorOcured = false;
			
			m_DownloadFirmware.SendRequestForVersion(false);
		}

		/// <summary>
		/// Restores the idle UI: Start enabled, Cancel disabled, and the status text, progress bar
		/// and version fields cleared and hidden.
		/// </summary>
		private void PrepareForNextRun()
		{
			BTN_CancelDownload.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => BTN_CancelDownload.IsEnabled = false));
			BTN_StartToDownload.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => BTN_StartToDownload.IsEnabled = true));
			string status = "";
			TBOX_Status.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
			{
				if (!TBOX_Status.Text.Contains("Error") && !TBOX_Status.Text.Contains("Canceled"))
				{
					status = TBOX_Status.Text;
				}
				TBOX_Status.Text = "";
				TBOX_Status.Visibility = Visibility.Hidden;
			}));
			LABLE_Status.Dispatcher.Invoke(DispatcherPriority.Normal,
										  (Action)(() =>
												 LABLE_Status.Visibility = Visibility.Hidden));
			progressDownload.Dispatcher.Invoke(DispatcherPriority.Normal,
											   (Action)(() =>
													   progressDownload.Visibility = Visibility.Hidden));
			TBOX_FrimwareFileVersion.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => TBOX_FrimwareFileVersion.Content = ""));
			VersionDataVisibility(Visibility.Hidden);
		}

		/// <summary>
		/// Ends a run from a DownloadFirmware event, a cancel or a file-read failure. It resets the
		/// UI, stops and drops the DownloadFirmware object, and shows a completion dialog with the
		/// duration in seconds (e.g. "12.34") or a cancel dialog. No dialog appears after an error,
		/// because the error path has already shown one.
		/// </summary>
		private void StopProcess(object sender, SimpleEvent_EventArgs e)
		{
			if (m_StopProcessCalled)
			{
				m_StopProcessCalled = false;
				return;
			}

			DateTime currentTime = DateTime.Now;
			m_DownloadLength = currentTime - m_StartTime;
			// The "VersionError" message passed by InitDownloadingObject marks the run as failed.
			if (e.Message.Contains("VersionError"))
			{				
				m_IsErrorOcured = true;
			}
			m_StopProcessCalled = true;
			m_IsCanLeavPage = true;
			
			PrepareForNextRun();
			if (m_DownloadFirmware != null)
			{
				m_DownloadFirmware.Stop();
				m_DownloadFirmware = null;
			}
			string status = "";
			TBOX_Status.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => status = TBOX_Status.Text));

			if (!m_IsErrorOcured && !m_IsCancled)
			{
				ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(15), MessBoxShowData.Instance.GetDataDescriptionByCode(57)+"\r\n"+ MessBoxShowData.Instance.GetDataDescriptionByCode(58) + m_DownloadLength.TotalSeconds.ToString("F02"), EDialogTheme.INFO, "", "");
			}
			else if (m_IsCancled)
			{
				ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(15), MessBoxShowData.Instance.GetDataDescriptionByCode(59), EDialogTheme.INFO, "", "");
			}
		}

		/// <summary>
		/// Same teardown as the other overload for the motor-check path, without measuring outcome
		/// or showing a final dialog.
		/// </summary>
		private void StopProcess()
		{
			if (m_StopProcessCalled)
			{
				m_StopProcessCalled = false;
				return;
			}
			
			DateTime currentTime = DateTime.Now;
			m_DownloadLength = currentTime - m_StartTime;
			
			m_StopProcessCalled = true;
			m_IsCanLeavPage = true;
			
			PrepareForNextRun();
			if (m_DownloadFirmware != null)
			{
				m_DownloadFirmware.Stop();
				m_DownloadFirmware = null;
			}
			string status = "";
			TBOX_Status.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => status = TBOX_Status.Text));
		}

		/// <summary>
		/// Leaving the page stops any running transfer and lets the page be left.
		/// </summary>
		private void Page_Unloaded(object sender, RoutedEventArgs e)
		{
				Close();
		}

		/// <summary>
		/// Raised at the password stage; the status text shows that the flash is being erased.
		/// </summary>
		private void SendPassword(object sender, SimpleEvent_EventArgs e)
		{
			TBOX_Status.Dispatcher.Invoke(DispatcherPriority.Normal,
			                              (Action) (() => TBOX_Status.Text = "Erasing flash, please wait"));
		}

		/// <summary>
		/// The cancel flag is set before StopProcess so that its final dialog is the cancel
		/// message; the "Canceled" text is then cleared by PrepareForNextRun.
		/// </summary>
		private void BTN_CancelDownload_Click(object sender, RoutedEventArgs e)
		{
			m_IsCancled = true;
			TBOX_Status.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => TBOX_Status.Text = "Canceled"));
			StopProcess(this, new SimpleEvent_EventArgs("Cancel"));
		}

		/// <summary>
		/// Refreshes the combo when connections are added or removed, which also resets the
		/// selection to "Disconnected...".
		/// </summary>
		private void ConnectionsListChangesEventHandler(object sender, SimpleEvent_EventArgs e)
		{
			SetCommunicationComboBox();
		}
		#endregion

        /// <summary>
        /// Shows an error box when the update handoff in KillPCSuite doesn't happen.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (KillPCSuite()==false)
                System.Windows.Forms.MessageBox.Show("更新出错!");
        }

        /// <summary>
        /// Holds the updater process started by KillPCSuite.
        /// </summary>
        private Process m_CommunicatorApp;
        //kill掉PCSuite进程
        private bool KillPCSuite()
        {
            // Searches the running processes for one named "CynevexCommunicator" and kills the
            // first match. It then searches again for a "DalvaTro" process, deletes the product's
            // folder, starts UpdatePackage.exe and kills that process, returning true. It returns
            // false if either process is not found or any exception occurs.
            try
            {
                Process[] myproc = Process.GetProcesses();
                //依次检索进程，如果有PCSuite的进程则kill掉
                foreach (Process item in myproc)
                {
                	
                    Console.WriteLine(item.ProcessName);
                    // Nothing happens unless a CynevexCommunicator process exists. In that case
                    // the method returns false.
                    if (item.ProcessName == "CynevexCommunicator")
                    {
                        item.Kill();
						myproc = Process.GetProcesses();
						//依次检索进程，如果有PCSuite的进程则kill掉
						foreach (Process pro in myproc){
							
							Console.WriteLine(pro.ProcessName);
							if (pro.ProcessName == "DalvaTro") {
								try{
									// The folder name is looked up from the product type and is
									// relative to the current directory; any failure to delete it
									// is ignored.
									Directory.Delete(ProductsContainer.Instance.ProductIdToName[ControllerIdentityContainer.Instance.ProductType],true);
								}catch{
								
								}
								// The updater is expected in the current working directory.
								string fileroot= Directory.GetCurrentDirectory() + "\\UpdatePackage.exe";
								//开启
								m_CommunicatorApp = Process.Start(fileroot);
								//结束进程
								pro.Kill();
								
								return true;
							}
						}
                        
                    }
                }
                return false;
            }
            catch 
            {
                return false;
            }
        }
    }
}
