using System;

using System.Windows;
using System.Windows.Controls;
using GeneralServices;
using GeneralServicesForTools;

namespace DalvaTro
{
	/// <summary>
	/// Interaction logic for UserProgramIDE.xaml
	/// </summary>
	public partial class UserProgramIDE : Page, CynevexPageCommunicationInterface, CynevexPageBaseInterface
	{
		public UserProgramIDE()
		{
			InitializeComponent();

			// These handlers let the editor control stop and restart the status panel's
			// communication on its own.
			IDE_Control.StopStatuses += StopStatusesHandler;
			IDE_Control.StartStatuses += StartStatusesHandler;
		}

		public void Connect()
		{
			Communication.CommHandler l_Comm = Communication.ConnHandlerList.Instance.GetConnection(
																Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
			if (l_Comm == null)
			{
				return;
			}

			IDE_Control.Connect();
			// The terminal and status panels are always reached through their own dispatchers, so
			// Connect can be called from a non-UI thread.
			Terminal_Box.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() => { Terminal_Box.Connect(); }));
			IDE_Status.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() => { IDE_Status.Connect(); }));
		}

		/// <summary>
		/// This method should be implemented in any page that support working with controller, 
		/// that method will be called by CynevexWindow class when trying to close connection.
		/// In this method all the connection closing code that relevant to main page should be implemented
		/// </summary>
		public void Disconnect(bool isCommunicationError = false)
		{
			IDE_Control.Disconnect();
			// Close also only disconnects the terminal, with the same false argument.
			Terminal_Box.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() => { Terminal_Box.Disconnect(false); }));
			IDE_Status.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() => { IDE_Status.Disconnect(false); }));
		}

		/// <summary>
		/// This method called when trying to change page,
		/// if implemented empty the default will apply (pageChanging function is empty)
		/// </summary>
		/// <returns></returns>
		public bool IsCanExitPage()
		{
			// The status panel's answer is ignored, so leaving the page is never blocked.
			IDE_Status.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() => { IDE_Status.IsCanExitPage(); }));
			return true;
		}

		public bool IsDataChanged()
		{
			return false;
		}

		/// <summary>
		/// This method should be implemented in any page that support working with controller, 
		/// that method will be called by CynevexWindow class when trying to close the window,
		/// in thie method, the communication object should be released
		/// </summary>
		public void Close()
		{
			IDE_Control.Close();
			Terminal_Box.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() => { Terminal_Box.Disconnect(false); }));
			IDE_Status.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() => { IDE_Status.Close(); }));
		}

		/// <summary>
		/// This method used to query if page can be opened while not connected to controller
		/// </summary>
		/// <returns></returns>
		public bool IsAllowedConnected()
		{
			return true;
		}

		/// <summary>
		/// This method query for when necessity to show the communication box at top right of the canvas
		/// </summary>
		/// <returns>true when nesn, false oterwise</returns>
		public bool DoShowCommunicationCombo()
		{
			return true;
		}

		/// <summary>
		/// This method query for when necessity to show the general buttons (new,open,saveas,save) at top left of the canvas
		/// </summary>
		/// <returns>true when nesn, false oterwise</returns>
		public bool DoShowGeneralButtons()
		{
			return true;
		}

		/// <summary>
		/// This method query for presense of the axis combobox when relevant
		/// </summary>
		/// <returns>true when nesn, false oterwise</returns>
		public bool DoShowAxisCombo()
		{
			return false;
		}

		public void AxisChanged(string axis)
		{ }

		public void ViewChanged(string newView)
		{ }

		public bool CynevexWindoDoHandleCommunicationError()
		{
			// Returning true makes this page take part in communication-error handling.
			return true; // Relevant for pages that are working while line is OFF
		}

		private void StopStatusesHandler(object sender, SimpleEvent_EventArgs e)
		{
			IDE_Status.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
			{
				IDE_Status.Disconnect(false);
			}));
		}

		private void StartStatusesHandler(object sender, SimpleEvent_EventArgs e)
		{
			IDE_Status.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
			{
				IDE_Status.Connect();
			}));
		}

		/// <summary>
		/// Nothing in this class subscribes the three motor-off handlers. They enable or disable
		/// the whole page, blocking a page change while the command is in progress.
		/// </summary>
		private void AllMotorsOffEndedEventHandler(object sender, SimpleEvent_EventArgs e)
		{
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
			{
				this.IsEnabled = true; // Enables user to change controller page
			}));
		}

		private void AllMotorsOffErrorEventHandler(object sender, SimpleEvent_EventArgs e)
		{
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
			{
				this.IsEnabled = true; // Enables user to change controller page
			}));
		}

		private void AllMotorsOffPressedEventHandler(object sender, SimpleEvent_EventArgs e)
		{
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)(() =>
			{
				this.IsEnabled = false; // Disables user to change controller page
			}));
		}
	}
}
