/*
 * Hosts four child panels (statuses, modes, configuration and a terminal) and shows one at a time
 * inside BORDER_Main, chosen by the tab number written to MoreData. Connect, Disconnect, Close and
 * the Axis setter fan out to the children through each child's Dispatcher.Invoke, so callers on
 * any thread reach them synchronously. Configuration and modes are chained: when configuration
 * ends an upload or download, the matching step is started on modes. Only the modes completion is
 * raised to this control's subscribers, while errors from either child are forwarded unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using GeneralServices;
using GeneralServicesForTools;

using System.Windows.Threading;

namespace TuningLib
{
	/// <summary>
	/// Interaction logic for Inertia.xaml
	/// </summary>
	public partial class Inertia : UserControl, SubToolInterface
	{
		public event SimpleEvent UploadEndedEvent;
		public event SimpleEvent DownloadEndedEvent;
		public event SimpleEvent ErrorEvent;

		/// <summary>
		/// Holds the last value cast from MoreData without a range check; a value outside the four
		/// handled cases leaves the border empty.
		/// </summary>
		TuningTabsType m_TabToShow;
		/// <summary>
		/// Set true here and in Disconnect; IsDataChanged reports its negation and IsCanExitPage
		/// uses it as the starting value.
		/// </summary>
		bool m_IsCanExitTool;
		Inertia_Statuses m_Inertia_Statuses;
		Inertia_Configuration m_Inertia_Configuration;
		Inertia_Modes m_Inertia_Modes;
		TerminalControls.TerminalControl m_TerminalControl;
		string m_Axis;

		// Public:
		// Constructor:
		public Inertia()
		{
			InitializeComponent();

			m_IsCanExitTool = true;
			m_Inertia_Statuses = new Inertia_Statuses();
			m_Inertia_Modes = new Inertia_Modes();
			m_Inertia_Configuration = new Inertia_Configuration();
			// Both children share the same handlers, which tell them apart by comparing the
			// sender.
			m_Inertia_Configuration.UploadEndedEvent += new SimpleEvent(UploadEndedEventHandler);
			m_Inertia_Configuration.DownloadEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
			m_Inertia_Configuration.ErrorEvent += ErrorEventHandler;
			m_Inertia_Modes.UploadEndedEvent += new SimpleEvent(UploadEndedEventHandler);
			m_Inertia_Modes.DownloadEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
			m_Inertia_Modes.ErrorEvent += ErrorEventHandler;
			m_TerminalControl = new TerminalControls.TerminalControl();
		}

		public void Connect()
		{
			// With no connection at the current index, none of the children are connected.
			Communication.CommHandler comm = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
			if (comm == null)
			{
				return;
			}

			this.m_TerminalControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { m_TerminalControl.Connect(); }));
			this.m_Inertia_Statuses.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { m_Inertia_Statuses.Connect(); }));
			this.m_Inertia_Modes.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { m_Inertia_Modes.Connect(); }));
			this.m_Inertia_Configuration.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { m_Inertia_Configuration.Connect(); }));
			// Unlike the calls above, this runs directly on the calling thread rather than through
			// a Dispatcher.
			m_Inertia_Configuration.BTN_CancelChanges_Click();
		}

		public void Disconnect(bool isCommunicationError = false)
		{
			this.m_TerminalControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { m_TerminalControl.Disconnect(false); }));
			this.m_Inertia_Statuses.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { m_Inertia_Statuses.Disconnect(false); }));
			this.m_Inertia_Modes.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { m_Inertia_Modes.Disconnect(false); }));
			this.m_Inertia_Configuration.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { m_Inertia_Configuration.Disconnect(false); }));

			m_IsCanExitTool = true;
		}

		public bool IsCanExitPage()
		{
			bool isCanExitPage = m_IsCanExitTool;
			// Checking exit also disconnects the statuses panel as a side effect.
			this.m_Inertia_Statuses.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { m_Inertia_Statuses.Disconnect(false); }));
			// Results are combined with &=, so any false wins; for example, true, true and false
			// give false.
			this.m_Inertia_Modes.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { isCanExitPage &= m_Inertia_Modes.IsCanExitPage(); }));
			this.m_Inertia_Configuration.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { isCanExitPage &= m_Inertia_Configuration.IsCanExitPage(); }));
			return isCanExitPage;
		}

		public bool IsDataChanged()
		{
			return !m_IsCanExitTool;
		}

		public void Close()
		{
			this.m_Inertia_Statuses.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { m_Inertia_Statuses.Close(); }));
			this.m_Inertia_Modes.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { }));
			this.m_Inertia_Configuration.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { m_Inertia_Configuration.Disconnect(false); }));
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
			return false; // Axis doesn't required at this page.
		}

		public void AxisChanged(string axis)
		{
			// Not used for this page.
		}

		public void ViewChanged(string newView)
		{
			// Not used for this page.
		}

		public bool CynevexWindoDoHandleCommunicationError()
		{
			return true;
		}

		private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
		{
			// An upload ending on configuration triggers modes' cancel step. Only the modes upload
			// ending reaches outside subscribers, so the outer event fires once per chained pair.
			if (sender == m_Inertia_Configuration)
			{
				m_Inertia_Modes.BTN_CancelChanges_Click();
			}
			else if (sender == m_Inertia_Modes)
			{
				if (UploadEndedEvent != null)
				{
					UploadEndedEvent(sender, e);
				}
			}
		}

		private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
		{
			// Same chain as uploads: configuration finishing a download starts modes' apply step,
			// and only the modes completion is raised outward.
			if (sender == m_Inertia_Configuration)
			{
				m_Inertia_Modes.BTN_ApplyChanges_Click();
			}
			else if (sender == m_Inertia_Modes)
			{
				if (DownloadEndedEvent != null)
				{
					DownloadEndedEvent(sender, e);
				}
			}
		}

		/// <summary>
		/// Errors from either child pass straight through with the original sender.
		/// </summary>
		private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
		{
			if (ErrorEvent != null)
			{
				ErrorEvent(sender, e);
			}
		}

		public void BTN_CancelChanges_Click()
		{
			// Only configuration is invoked; modes follows through UploadEndedEventHandler when
			// configuration reports completion.
			m_Inertia_Configuration.BTN_CancelChanges_Click();
		}

		public void BTN_ApplyChanges_Click()
		{
			// Modes is applied afterwards through DownloadEndedEventHandler.
			m_Inertia_Configuration.BTN_ApplyChanges_Click();
		}

		public void BTN_OffLine_Click()
		{
			return;
		}

		public string Axis
		{
			get
			{
				return m_Axis;
			}
			set
			{
				// Null or empty input is ignored, keeping the previous axis and leaving the
				// children untouched.
				if ((value == null) || (value == ""))
				{
					return;
				}

				m_Axis = value;
				// Each child receives the axis and then reconnects, in the order configuration,
				// modes, statuses.
				m_Inertia_Configuration.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { m_Inertia_Configuration.Axis = value; m_Inertia_Configuration.Connect(); }));
				m_Inertia_Modes.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { m_Inertia_Modes.Axis = value; m_Inertia_Modes.Connect(); }));
				m_Inertia_Statuses.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { m_Inertia_Statuses.Axis = value; m_Inertia_Statuses.Connect(); }));
			}
		}

		public int MoreData
		{
			get
			{
				return (int)m_TabToShow;
			}

			set
			{
				m_TabToShow = (TuningTabsType)(value);

				// Clearing first keeps a single child in the border and detaches the previous one,
				// so a panel can be added again on a later switch without already having a parent.
				BORDER_Main.Children.Clear();
				switch (m_TabToShow)
				{
					case TuningTabsType.ControlParameters:
						BORDER_Main.Children.Add(m_Inertia_Statuses);
						break;

					case TuningTabsType.Motions:
						BORDER_Main.Children.Add(m_Inertia_Modes);
						break;

					case TuningTabsType.Filters:
						BORDER_Main.Children.Add(m_Inertia_Configuration);
						break;

					case TuningTabsType.Terminal:
						BORDER_Main.Children.Add(m_TerminalControl);
						break;

					default:
						break;
				}
			}
		}
	}
}
