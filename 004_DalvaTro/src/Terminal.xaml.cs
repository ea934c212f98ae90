namespace DalvaTro
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Controls;

    using Communication;

    using DataRecordingLibrary;

    using GeneralServices;

    using GeneralServicesForTools;

    using StatusesLibrary;

    using TerminalControls;

    public partial class Terminal : Page, CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface
    {
        /// <summary>
        /// The m_ view Name List.
        /// </summary>
        private List<string> m_ViewNameList;

        /// <summary>
        /// The m_Is Start Up.
        /// </summary>
        private bool m_IsStartUp;

        /// <summary>
        /// The m__ axis.
        /// </summary>
        private string m_Axis;

        /// <summary>
        /// Initializes a new instance of the <see cref="Terminal" /> class.
        /// </summary>
        public Terminal()
        {
            // Stays true until the first Connect that finds a connection; while it is true,
            // applying a view shows panels but never connects them.
            this.m_IsStartUp = true;
            // Named controls exist only after this call, so every setup step that touches them
            // must come after it.
            this.InitializeComponent();

            this.DRECORD_GraphicViewerControl.GraphParent = "Terminal";

            // The buttons stay disabled until Connect finds a live connection, so no command can
            // be sent before then.
            this.TERMINAL_Buttons.IsEnabled = false;

            this.TERMINAL_Buttons.SaveToFlashPressedEvent += this.SaveToFlashPressedEvent;
            this.TERMINAL_Buttons.LoadFromFlashPressedEvent += this.LoadFromFlashPressedEvent;
            this.TERMINAL_Buttons.ResetPressedEvent += this.ResetPressedEvent;
            this.TERMINAL_Buttons.ErrorLogEvent += this.ErrorLogEvent;
            this.TERMINAL_Buttons.BeginMotionEvent += this.BeginMotionEvent;
            this.TERMINAL_Buttons.StopMotionEvent += this.StopMotionEvent;
            this.TERMINAL_Buttons.StopRepetitiveEvent += this.StopRepetitiveEvent;
            this.TERMINAL_Buttons.DisableDriveEvent += this.DisableDriveEvent;
            this.TERMINAL_Buttons.EnableDriveEvent += this.EnableDriveEvent;

            Terminal_Box.ResetRequested += this.ResetRequested;
            Terminal_Box.ResetAnswered += this.ResetAnswered;

            // The order here is a contract: index 0, 1 and 2 are compared against the saved
            // "Terminal" setting throughout this class. The match is an exact string match, so a
            // saved value that matches none of them leaves the layout and panel connections as
            // they are.
            this.m_ViewNameList = new List<string>();
            this.m_ViewNameList.Add("View: Terminal Only");
            this.m_ViewNameList.Add("View: Terminal with Statuses");
            this.m_ViewNameList.Add("View: Terminal with Statuses and Data Recording");
        }

        /// <summary>
        /// Resets the requested.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SimpleEvent_EventArgs" /> instance containing the event data.</param>
        void ResetRequested(object sender, SimpleEvent_EventArgs e)
        {
            // Every panel is disconnected whatever view is active. Dispatcher.Invoke is
            // synchronous, so this handler returns only after each panel has been disconnected on
            // its own thread.
            this.STATUS_SmallControl.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { this.STATUS_SmallControl.Disconnect(false); }));

            this.STATUS_VerySmallControl.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { this.STATUS_VerySmallControl.Disconnect(false); }));

            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { this.DRECORD_GraphicViewerControl.Disconnect(false); }));
        }

        /// <summary>
        /// Resets the answered.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SimpleEvent_EventArgs" /> instance containing the event data.</param>
        void ResetAnswered(object sender, SimpleEvent_EventArgs e)
        {
            // Blocks the thread that raised the reset answer for one second before the panels
            // reconnect. If that thread is the UI thread, the page does not respond during that
            // second.
            Thread.Sleep(1000);

            // Only the statuses view and the recording view reconnect panels here. The
            // terminal-only view, or an unrecognised setting, leaves all panels disconnected after
            // a reset.
            if (SettingsHandler.Instance.GetSettingsData("Terminal") == this.m_ViewNameList[1])
            {
                this.STATUS_SmallControl.Dispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() => { STATUS_SmallControl.Connect(); }));
            }
            else if (SettingsHandler.Instance.GetSettingsData("Terminal") == this.m_ViewNameList[2])
            {
                this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() => { DRECORD_GraphicViewerControl.Connect(); }));

                this.STATUS_VerySmallControl.Dispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() => { STATUS_VerySmallControl.Connect(); }));
            }
        }

        /// <summary>
        /// Handles the Loaded event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Gives the terminal keyboard focus as soon as the page appears, so the user can type
            // commands without clicking first.
            this.Terminal_Box.Focus();
        }



        /// <summary>
        /// Connects this instance.
        /// </summary>
        public void Connect()
        {
            // Uses whichever connection the shared list marks as current, not one kept by this
            // page.
            int connectionIndex = ConnHandlerList.Instance.CurrentConnectionIndex;

            CommHandler commHndlr = ConnHandlerList.Instance.GetConnection(connectionIndex);

            // With no connection, the page is torn down only if the terminal is still enabled. The
            // early return also leaves m_IsStartUp unchanged, so panels stay unconnected by later
            // view changes.
            if (commHndlr == null)
            {
                if (this.Terminal_Box.IsEnabled)
                {
                    this.Disconnect();
                }

                return;
            }

            // This must be cleared before the layout call below, so that the layout call is
            // allowed to connect the panels of the saved view.
            this.m_IsStartUp = false;

            // The layout call may already connect the panels for this view, guarded by
            // IsConnected. The calls at the end of this method connect them again without that
            // guard.
            this.SetControlsAcordingToView(SettingsHandler.Instance.GetSettingsData("Terminal"));

            this.Focus();

            // Each UI change is marshalled through the control's dispatcher, so Connect may be
            // called from a non-UI thread. Invoke blocks until each step has finished, which keeps
            // the steps in order.
            this.TERMINAL_Buttons.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { this.TERMINAL_Buttons.IsEnabled = true; }));

            this.Terminal_Box.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { this.Terminal_Box.Connect(); }));

            // The graph is connected before the very small statuses panel. ResetAnswered uses the
            // same order.
            if (SettingsHandler.Instance.GetSettingsData("Terminal") == this.m_ViewNameList[1])
            {
                this.STATUS_SmallControl.Dispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() => { STATUS_SmallControl.Connect(); }));
            }
            else if (SettingsHandler.Instance.GetSettingsData("Terminal") == this.m_ViewNameList[2])
            {
                this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() => { DRECORD_GraphicViewerControl.Connect(); }));

                this.STATUS_VerySmallControl.Dispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() => { STATUS_VerySmallControl.Connect(); }));
            }
        }

        /// <summary>
        /// Disconnects this instance.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            // The buttons are disabled first, so that no command can be started while the terminal
            // and panels are being disconnected.
            this.TERMINAL_Buttons.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { this.TERMINAL_Buttons.IsEnabled = false; }));

            // Only the terminal receives the communication-error flag. The panels are always
            // disconnected as a normal disconnect.
            this.Terminal_Box.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { this.Terminal_Box.Disconnect(isCommunicationError); }));

            this.STATUS_SmallControl.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { this.STATUS_SmallControl.Disconnect(false); }));

            this.STATUS_VerySmallControl.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { this.STATUS_VerySmallControl.Disconnect(false); }));

            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { this.DRECORD_GraphicViewerControl.Disconnect(false); }));

            // Focus is not taken after a communication error, which leaves focus wherever the
            // error handling put it.
            if (!isCommunicationError)
            {
                this.Focus();
            }
        }

        /// <summary>
        /// Determines whether this instance can exit page.
        /// </summary>
        /// <returns>
        /// true if this instance can exit page.
        /// </returns>
        public bool IsCanExitPage()
        {
            // Defaults to true, but the value is always overwritten by the graph's answer before
            // it is tested.
            bool isCanExit = true;

            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { isCanExit = this.DRECORD_GraphicViewerControl.IsCanExitPage(); }));

            // When the graph refuses the exit, nothing is disconnected, so the page stays fully
            // live.
            if (!isCanExit)
            {
                return false;
            }

            // The panels are disconnected only after the exit has been approved. The terminal
            // itself is left connected.
            this.STATUS_SmallControl.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { this.STATUS_SmallControl.Disconnect(false); }));

            this.STATUS_VerySmallControl.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { this.STATUS_VerySmallControl.Disconnect(false); }));

            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { this.DRECORD_GraphicViewerControl.Disconnect(false); }));

            return true;
        }

        /// <summary>
        /// Determines whether this instance is data changed.
        /// </summary>
        /// <returns>
        /// true if this instance is data changed.
        /// </returns>
        public bool IsDataChanged()
        {
            // Despite its name, this holds the graph's data-changed answer. Only the recording
            // graph is consulted.
            bool isCanExit = false;

            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { isCanExit = this.DRECORD_GraphicViewerControl.IsDataChanged(); }));

            return isCanExit;
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            // Only the recording graph needs closing. The terminal and statuses panels have no
            // close step here.
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { this.DRECORD_GraphicViewerControl.Close(); }));
        }

        /// <summary>
        /// Determines whether [is allowed connected].
        /// </summary>
        /// <returns>
        /// true if [is allowed connected].
        /// </returns>
        public bool IsAllowedConnected()
        {
            return true;
        }

        /// <summary>
        /// Determines whether [do show communication combo].
        /// </summary>
        /// <returns>
        /// true if [do show communication combo].
        /// </returns>
        public bool DoShowCommunicationCombo()
        {
            return true;
        }

        /// <summary>
        /// Determines whether [do show general buttons].
        /// </summary>
        /// <returns>
        /// true if [do show general buttons].
        /// </returns>
        public bool DoShowGeneralButtons()
        {
            return true;
        }

        /// <summary>
        /// Determines whether [do show axis combo].
        /// </summary>
        /// <returns>
        /// true if [do show axis combo].
        /// </returns>
        public bool DoShowAxisCombo()
        {
            return true;
        }

        /// <summary>
        /// Axis the changed.
        /// </summary>
        /// <param name="axis">The axis.</param>
        public void AxisChanged(string axis)
        {
            // Kept so that the motion and drive buttons can pass the current axis to the terminal.
            this.m_Axis = axis;

            this.Terminal_Box.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { this.Terminal_Box.Axis = axis; }));

            this.STATUS_SmallControl.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { this.STATUS_SmallControl.Axis = axis; }));

            this.STATUS_SmallControl.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { this.STATUS_VerySmallControl.Axis = axis; }));
        }


        /// <summary>
        /// Views the changed.
        /// </summary>
        /// <param name="newView">The new view.</param>
        public void ViewChanged(string newView)
        {
            // The view is saved to settings before the layout changes, so ResetAnswered and
            // Connect read the new view even if applying the layout fails.
            SettingsHandler.Instance.SetSettingsData("Terminal", newView);
            SettingsHandler.Instance.Save();

            this.SetControlsAcordingToView(newView);
        }

        /// <summary>
        /// Determines whether the window handles communication errors for this page.
        /// </summary>
        /// <returns>
        ///   <c>true</c>.
        /// </returns>
        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        #region TERMINAL_BUTTONS EVENT HANDLERS
        /// <summary>
        /// Saves to flash pressed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SimpleEvent_EventArgs"/> instance containing the event data.</param>
        private void SaveToFlashPressedEvent(object sender, SimpleEvent_EventArgs e)
        {
            this.Terminal_Box.SaveToFlashPressedEvent();
        }

        /// <summary>
        /// Loads from flash pressed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SimpleEvent_EventArgs"/> instance containing the event data.</param>
        private void LoadFromFlashPressedEvent(object sender, SimpleEvent_EventArgs e)
        {
            this.Terminal_Box.LoadFromFlashPressedEvent();
        }

        /// <summary>
        /// Resets the pressed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SimpleEvent_EventArgs"/> instance containing the event data.</param>
        private void ResetPressedEvent(object sender, SimpleEvent_EventArgs e)
        {
            this.Terminal_Box.ResetPressedEvent();
        }

        /// <summary>
        /// Errors the log event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SimpleEvent_EventArgs"/> instance containing the event data.</param>
        private void ErrorLogEvent(object sender, SimpleEvent_EventArgs e)
        {
            this.Terminal_Box.ErrorLogEvent();
        }

        /// <summary>
        /// Begins the motion event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SimpleEvent_EventArgs"/> instance containing the event data.</param>
        private void BeginMotionEvent(object sender, SimpleEvent_EventArgs e)
        {
            // m_Axis is null until AxisChanged has been called at least once.
            this.Terminal_Box.BeginMotionEvent(this.m_Axis);
        }

        /// <summary>
        /// Stops the motion event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SimpleEvent_EventArgs"/> instance containing the event data.</param>
        private void StopMotionEvent(object sender, SimpleEvent_EventArgs e)
        {
            this.Terminal_Box.StopMotionEvent(this.m_Axis);
        }

        /// <summary>
        /// Stops the repetitive event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SimpleEvent_EventArgs"/> instance containing the event data.</param>
        private void StopRepetitiveEvent(object sender, SimpleEvent_EventArgs e)
        {
            this.Terminal_Box.StopRepetitiveEvent(this.m_Axis);
        }

        /// <summary>
        /// Disables the drive event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SimpleEvent_EventArgs"/> instance containing the event data.</param>
        private void DisableDriveEvent(object sender, SimpleEvent_EventArgs e)
        {
            this.Terminal_Box.DisableDriveEvent(this.m_Axis);
        }

        /// <summary>
        /// Enables the drive event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SimpleEvent_EventArgs"/> instance containing the event data.</param>
        private void EnableDriveEvent(object sender, SimpleEvent_EventArgs e)
        {
            this.Terminal_Box.EnableDriveEvent(this.m_Axis);
        }
        #endregion

        #region PRIVATE
        /// <summary>
        /// Sets the controls acording to view.
        /// </summary>
        /// <param name="viewType">Type of the view.</param>
        private void SetControlsAcordingToView(string viewType)
        {
            // All three layouts end the terminal at the same bottom edge: 80 + 572 = 652, 325 +
            // 327 = 652, and 315 + 337 = 652. Keep that sum when changing a top or a height.
            // ControlWidth must match the border width, which is 1084 or 540.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                if (viewType == this.m_ViewNameList[0])
                {
                    this.Terminal_Box.ControlWidth = 1084;
                    this.BRDR_Terminal.Width = 1084;
                    this.BRDR_Terminal.Height = 572;
                    Canvas.SetTop(this.BRDR_Terminal, 80);

                    this.STATUS_SmallControl.Visibility = System.Windows.Visibility.Collapsed;
                    // Hidden panels are also disconnected, so that only the panels on screen keep
                    // exchanging data with the controller.
                    this.STATUS_SmallControl.Disconnect(false);

                    this.DRECORD_GraphicViewerControl.Visibility = System.Windows.Visibility.Collapsed;
                    this.DRECORD_GraphicViewerControl.Disconnect(false);

                    this.STATUS_VerySmallControl.Visibility = System.Windows.Visibility.Collapsed;
                    this.STATUS_VerySmallControl.Disconnect(false);

                    // The terminal buttons are shown only in the terminal-only view.
                    this.TERMINAL_Buttons.Visibility = System.Windows.Visibility.Visible;
                }
                else if (viewType == this.m_ViewNameList[1])
                {
                    this.Terminal_Box.ControlWidth = 1084;
                    this.BRDR_Terminal.Width = 1084;
                    this.BRDR_Terminal.Height = 327;
                    Canvas.SetTop(this.BRDR_Terminal, 325);

                    this.DRECORD_GraphicViewerControl.Visibility = System.Windows.Visibility.Collapsed;
                    this.DRECORD_GraphicViewerControl.Disconnect(false);

                    this.STATUS_VerySmallControl.Visibility = System.Windows.Visibility.Collapsed;
                    this.STATUS_VerySmallControl.Disconnect(false);

                    this.STATUS_SmallControl.Visibility = System.Windows.Visibility.Visible;
                    // Connecting is skipped while still starting up. It is also skipped when the
                    // panel is already connected, which avoids connecting it twice.
                    if (!this.STATUS_SmallControl.IsConnected && !this.m_IsStartUp)
                    {
                        this.STATUS_SmallControl.Connect();
                    }

                    this.TERMINAL_Buttons.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if (viewType == this.m_ViewNameList[2])
                {
                    // The terminal is narrowed to 540 so the recording view can share the width
                    // with the other panels.
                    this.Terminal_Box.ControlWidth = 540;
                    this.BRDR_Terminal.Width = 540;
                    this.BRDR_Terminal.Height = 337;
                    Canvas.SetTop(this.BRDR_Terminal, 315);

                    this.STATUS_SmallControl.Visibility = System.Windows.Visibility.Collapsed;
                    this.STATUS_SmallControl.Disconnect(false);

                    this.DRECORD_GraphicViewerControl.Visibility = System.Windows.Visibility.Visible;
                    if (!this.DRECORD_GraphicViewerControl.IsConnected && !this.m_IsStartUp)
                    {
                        this.DRECORD_GraphicViewerControl.Connect();
                    }

                    this.STATUS_VerySmallControl.Visibility = System.Windows.Visibility.Visible;
                    if (!this.STATUS_VerySmallControl.IsConnected && !this.m_IsStartUp)
                    {
                        this.STATUS_VerySmallControl.Connect();
                    }

                    this.TERMINAL_Buttons.Visibility = System.Windows.Visibility.Collapsed;
                }
            }));

            // Refreshes and scrolls only after the layout call has returned, so the terminal
            // redraws at its new size with the latest reply visible.
            this.Terminal_Box.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => 
                {
                    this.Terminal_Box.Refresh();
                    this.Terminal_Box.ScrolToEnd();                
                }));
        }
#endregion

        #region COMMUNICATION EVENT HANDLERS
        /// <summary>
        /// Re-enables the whole page once the all-motors-off operation has ended.
        /// </summary>
        private void AllMotorsOffEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                this.IsEnabled = true;
            }));
        }

        /// <summary>
        /// Re-enables the page when all-motors-off fails as well, so the page is not left disabled.
        /// </summary>
        private void AllMotorsOffErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                this.IsEnabled = true;
            }));
        }

        /// <summary>
        /// Disables the whole page while all-motors-off is in progress. Only the ended or error
        /// handler turns it back on.
        /// </summary>
        private void AllMotorsOffPressedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                this.IsEnabled = false;
            }));
        }
        #endregion
    }
}
