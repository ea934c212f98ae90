/*
 * Code-behind for a status panel whose buttons forward clicks to a host as events, and whose
 * public methods let the host push progress, status text and button visibility into the controls
 * declared in the XAML. Each click handler raises its event only when a handler is attached, so an
 * unsubscribed button does nothing. The panel keeps no state of its own beyond what its child
 * controls display.
 */
using System.Windows.Controls;
using System.Windows;
using GeneralServicesForTools;

namespace ParametersHandling
{
    /// <summary>
    /// Interaction logic for ParametersHandlingStatus.xaml
    /// </summary>
	public partial class ParametersHandlingStatus : UserControl
	{
        public event SimpleEvent HandlingCahceledEvent;
        public event SimpleEvent HandlingSkipAndContinuedEvent;
        public event SimpleEvent HandlingContinuedAndSkipSimillarEvent;

        public ParametersHandlingStatus()
		{
			this.InitializeComponent();
		}

        private void BTN_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the click is ignored; otherwise this control is passed as sender
            // along with new empty arguments.
            if (HandlingCahceledEvent != null)
            {
                HandlingCahceledEvent(this, new SimpleEvent_EventArgs());
            }
        }

        private void BTN_SkipAndContinue_Click(object sender, RoutedEventArgs e)
        {
            if (HandlingSkipAndContinuedEvent != null)
            {
                HandlingSkipAndContinuedEvent(this, new SimpleEvent_EventArgs());
            }
        }

        private void BTN_ContinueAndSkipSimillar_Click(object sender, RoutedEventArgs e)
        {
            if (HandlingContinuedAndSkipSimillarEvent != null)
            {
                HandlingContinuedAndSkipSimillarEvent(this, new SimpleEvent_EventArgs());
            }
        }

        /// <summary>
        /// Set progress bar value
        /// </summary>
        public void SetProgressBarValue(double value)
        {
            // The XAML sets the range to 0 to 100, so WPF coerces out-of-range values; for
            // example, 150 shows as 100 and -5 as 0.
            PROG_HandleParameters.Value = value;            
        }

        /// <summary>
        /// Set error buttons visibility
        /// </summary>
        public void ErrorButtonsVisibility(Visibility visibility)
        {
            // One argument drives all three buttons, so they always appear or hide together.
            BTN_Cancel.Visibility = visibility;
            BTN_SkipAndContinue.Visibility = visibility;
            BTN_ContinueAndSkipSimillar.Visibility = visibility;
        }

        /// <summary>
        /// Set\Get status
        /// </summary>
        public string Status
        {
            get
            {
                return this.TBOX_Status.Text;
            }
            set
            {
                // The new text replaces the old text instead of being appended, and the read-only
                // box means the user cannot edit it.
                this.TBOX_Status.Text = value;
            }
        }
	}
}
