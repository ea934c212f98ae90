/*
 * Each button's click handler passes one of the nine events below to the shared Raise helper. That
 * helper gives the event a new, empty SimpleEvent_EventArgs with this control as sender. The
 * control keeps no state and sends nothing to the controller itself, so adding a button takes a
 * new event, a click handler and a subscriber on the page.
 */
using System.Windows;
using System.Windows.Controls;
using GeneralServicesForTools;

namespace TerminalControls
{
    /// <summary>
    /// The terminal page's command buttons; each raises its pressed event, and the page hands it on
    /// to its TerminalControl.
    /// </summary>
    public partial class TerminalButtons : UserControl
    {
        public event SimpleEvent SaveToFlashPressedEvent;
        public event SimpleEvent LoadFromFlashPressedEvent;
        public event SimpleEvent ResetPressedEvent;
        public event SimpleEvent ErrorLogEvent;
        public event SimpleEvent BeginMotionEvent;
        public event SimpleEvent StopMotionEvent;
        public event SimpleEvent StopRepetitiveEvent;
        public event SimpleEvent DisableDriveEvent;
        public event SimpleEvent EnableDriveEvent;

        public TerminalButtons()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing when no one has subscribed, so a button with no listener is simply inert.
        /// </summary>
        private void Raise(SimpleEvent pressedEvent)
        {
            if (pressedEvent != null)
                pressedEvent(this, new SimpleEvent_EventArgs());
        }

        /// <summary>
        /// The handlers ignore the WPF sender and arguments; listeners only learn which button was
        /// pressed.
        /// </summary>
        private void BTN_SaveToFlash_Click(object sender, RoutedEventArgs e) { Raise(SaveToFlashPressedEvent); }
        private void BTN_LoadFromFlash_Click(object sender, RoutedEventArgs e) { Raise(LoadFromFlashPressedEvent); }
        private void BTN_Reset_Click(object sender, RoutedEventArgs e) { Raise(ResetPressedEvent); }
        private void BTN_ErrorLog_Click(object sender, RoutedEventArgs e) { Raise(ErrorLogEvent); }
        private void BTN_BeginMotion_Click(object sender, RoutedEventArgs e) { Raise(BeginMotionEvent); }
        private void BTN_StopMotion_Click(object sender, RoutedEventArgs e) { Raise(StopMotionEvent); }
        private void BTN_StopRepetitive_Click(object sender, RoutedEventArgs e) { Raise(StopRepetitiveEvent); }
        private void BTN_DisableDrive_Click(object sender, RoutedEventArgs e) { Raise(DisableDriveEvent); }
        private void BTN_EnableDrive_Click(object sender, RoutedEventArgs e) { Raise(EnableDriveEvent); }
    }
}
