/*
 * Button that switches all motors off. A click first checks for a current connection, then starts
 * a MotorsOff run, and relays that run's completion and error events to this control's own
 * listeners.
 */
using System.Windows;
using System.Windows.Controls;

using Communication;
using GeneralServices;
using GeneralServicesForTools;


namespace SelneNia
{
	/// <summary>
	/// Interaction logic for MotorOff.xaml
	/// </summary>
	public partial class MotorOff : UserControl
	{
        // Events
        public event SimpleEvent PressedEvent;
        public event SimpleEvent ErrorEvent;
        public event SimpleEvent AllMotorsOffEndedEvent;

		public MotorOff()
		{
			this.InitializeComponent();
		}

		private void AllMotorsOffEndedEventHandler(object sender, SimpleEvent_EventArgs e)
		{
			if(AllMotorsOffEndedEvent != null)
				AllMotorsOffEndedEvent(sender, e);
		}
		
		private void AllMotorsOffErrorEventHandler(object sender, SimpleEvent_EventArgs e)
		{
			if (ErrorEvent != null)
				ErrorEvent(sender, e);
		}

		public void LABEL_Main_Click(object sender, RoutedEventArgs e)
		{
			CommHandler  testCommHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
			// Without a connection the click does nothing, and PressedEvent is not raised.
			if(testCommHandler == null)
				return;
			if (PressedEvent != null)
				PressedEvent(this, new SimpleEvent_EventArgs());
			MotorsOff motorsOff = new MotorsOff();
			// Handlers are attached before Start, so an event raised during Start is still
			// relayed. The relayed events keep the original sender.
			motorsOff.AllMotorsOffEndedEvent += new SimpleEvent(AllMotorsOffEndedEventHandler);
			motorsOff.ErrorEvent += new SimpleEvent(AllMotorsOffErrorEventHandler);
			Log4NetWrapper.Instance.MotorON = false;
			motorsOff.Start();
		}

		public void Enable(bool isEnabled)
		{
			BTN_Main.IsEnabled = isEnabled;
		}
	}
}
