/*
 * Runs a tuning page that hosts two views in a frame, an Inertia editor and a terminal, behind a
 * tab bar, plus a graphic recorder, a display panel and two small status panels. Paging,
 * connection, axis and exit calls are forwarded to each child control through its Dispatcher, so
 * they run on that control's thread and block until done. Apply, Cancel and Connect disable the
 * editor and the Apply and Cancel buttons when not in OffLine mode. The children's download,
 * upload or error events turn them back on. A second, unshown Inertia_Statuses control gets the
 * same Apply, Cancel and offline-read calls as the editor.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GeneralServices;
using GeneralServicesForTools;

using System.Windows.Threading;

namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for Tuning_Inertia.xaml
    /// </summary>
    public partial class Tuning_Inertia : System.Windows.Controls.Page, CynevexPageCommunicationInterface, CynevexPageBaseInterface, TuningPageInterface
    {
        #region members
        // Events
        public event SimpleEvent InternalToolChangedEvent;
        
        // Reference to Terminal usercontrol
        private TerminalControls.TerminalControl m_Terminal;

        // Reference to Inertia usercontrol        
        private TuningLib.Inertia m_Inertia;
        
        // Reference to Inertia_Statuses usercontrol        
        private TuningLib.Inertia_Statuses m_Inertia_Statuses;

        #endregion

        #region constructor
        /// <summary>
        /// Builds the child controls and subscribes to their events before anything is enabled or
        /// selected, so completion events raised during the first selection already reach this
        /// page.
        /// </summary>
        public Tuning_Inertia()
        {
            InitializeComponent();

            // Tab control memnu
            TAB_Buttons.ButtonClickedEvent += new SimpleEvent(TAB_Buttons_Clicked);

            // Inertia
            m_Inertia = new TuningLib.Inertia();
            // Download end, upload end and error all lead to EnableConnectedControl(true). They
            // end the disabled period that Apply, Cancel or Connect started in online mode.
            m_Inertia.DownloadEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            m_Inertia.UploadEndedEvent += new SimpleEvent(UploadEndedEventHandler);            
            m_Inertia.ErrorEvent += new SimpleEvent(ErrorEventHandler);         


            // Inertia_Statuses
            m_Inertia_Statuses = new TuningLib.Inertia_Statuses();
            // The status control reports through the same three handlers, so whichever of the two
            // controls finishes first re-enables the shared buttons.
            m_Inertia_Statuses.DownloadEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            m_Inertia_Statuses.UploadEndedEvent += new SimpleEvent(UploadEndedEventHandler);
            m_Inertia_Statuses.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            // Terminal
            m_Terminal = new TerminalControls.TerminalControl();           

            // Disable the controls for a while
            EnableConnectedControl(false);

            // Set read Grahic view data from type:
            DRECORD_GraphicViewerControl.GraphParent = "Inertia_Tunning";
            // The Display's check box starts and stops the predefined recording (RecordingDataSetEvent /
            // StopRecordingEvent, wired in the XAML); no command value here to scale a template's
            // trigger value by, so it is taken as is (100 %).
            TUNING_Display.BaseToolName = "Inertia";
            // The TextBox is never placed in the visual tree; it only carries the fixed trigger
            // text that the Display reads as its source.
            TUNING_Display.TriggerValueSource = new TextBox { Text = "100" };
            // Initiate runs after BaseToolName and TriggerValueSource are set, so those values are
            // in place when the Display sets itself up.
            TUNING_Display.Initiate();

            // Complete the tab control button that were already selected
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(13));
            // The tab order is the Inertia text (description code 13) first and the Terminal text
            // second. TAB_Buttons_Clicked matches these same two strings to pick the view.
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Terminal));

            string RetreivedString;

            try
            {
                RetreivedString = TabLikeButtonText.Instance.GetDataDescriptionByCode(13);
            }
            catch
            {
                RetreivedString = TabLikeButtonText.Instance.GetDataDescriptionByCode(13);
            }

            // Selects the Inertia tab at start-up, so the page first opens on the Inertia editor.
            TAB_Buttons.ClickButton(RetreivedString);
        }
        #endregion

        #region public Implemented methods of the CynevexPageCommunicationInterface and CynevexPageBaseInterface
        /// <summary>
        /// Reads the offline data first, then connects the graphic viewer. Both happen before the
        /// connection check, so they run even with no current channel. Every other child is
        /// connected, and the controls enabled, only when a channel handle exists.
        /// </summary>
        public void Connect()
        {
            // Turns the edit controls off at the start of the connect sequence. The readTXT call
            // just below then re-enables them at once in OffLine mode.
            EnableConnectedControl(false);

            // Read TXT file:
            readTXT();

            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.DRECORD_GraphicViewerControl.Connect();
            }));

            // Get the current communication channel
            Communication.CommHandler hand = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);

            // With no channel the method stops here. The controls keep whatever state readTXT left
            // them in: enabled offline, disabled online.
            if (hand == null)
                return;

            this.STATUS_VerySmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.STATUS_VerySmallControl.Connect();
            }));
            this.TUNING_InertiaSmallStatus.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.TUNING_InertiaSmallStatus.Connect();
            }));

            this.m_Inertia.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.m_Inertia.Connect();
            }));
            
            this.m_Terminal.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.m_Terminal.Connect();
            }));
            
            // Re-enables the controls only after every child has finished connecting. Invoke is
            // synchronous, so each Connect above has returned by this point.
            EnableConnectedControl(true);
        }

        
        /// <summary>
        /// Disconnects the status panels, the graphic viewer, the editor and the terminal in turn.
        /// The edit controls are then left enabled only in OffLine mode, so offline data can still
        /// be edited without a device.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            this.STATUS_VerySmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.STATUS_VerySmallControl.Disconnect(false);
            }));
            this.TUNING_InertiaSmallStatus.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.TUNING_InertiaSmallStatus.Disconnect(false);
            }));
            
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.DRECORD_GraphicViewerControl.Disconnect(false);
            }));
            this.m_Inertia.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                m_Inertia.Disconnect(false);
            }));

            this.m_Terminal.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.m_Terminal.Disconnect(false);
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
        /// Asks the graphic viewer first; its refusal ends the check with no prompt. A refusal from
        /// the Inertia editor instead shows a Yes/No dialog, and Yes overrides it. Whenever the
        /// page may be left, both status panels are disconnected before returning.
        /// </summary>
        public bool IsCanExitPage()
        {
            bool canExit = true;
            
            // Invoke runs the delegate and waits, so canExit holds the viewer's answer when it is
            // tested on the next line.
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                canExit = this.DRECORD_GraphicViewerControl.IsCanExitPage();
            }));

            if (!canExit)
            {
                return false;
            }

            this.m_Inertia.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                canExit = this.m_Inertia.IsCanExitPage();
            }));

            if (!canExit)
            {
                // Returns true when the user picks "Yes". That sets canExit back to true, so the
                // page is left despite the editor's objection.
                bool canChange = SelneNia.ModalDialogHandler.Instance.ShowModalWindow
                    (MessBoxShowData.Instance.GetHeaderDescriptionByCode(26),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(11),
                    SelneNia.EDialogTheme.INFO, "Yes", "No", false);
                if (!canChange)
                {
                    return false;
                }
                else
                {
                    canExit = true;
                }
            }

            this.STATUS_VerySmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.STATUS_VerySmallControl.Disconnect(false);
            }));
            this.TUNING_InertiaSmallStatus.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.TUNING_InertiaSmallStatus.Disconnect(false);
            }));

            return canExit;
        }

        /// <summary>
        /// ORs the two answers, so the result is true if either the graphic viewer or the Inertia
        /// editor reports a change. For example, false | true gives true.
        /// </summary>
        public bool IsDataChanged()
        {
            bool canExit = false;

            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                canExit |= this.DRECORD_GraphicViewerControl.IsDataChanged();
            }));

            this.m_Inertia.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                canExit |= this.m_Inertia.IsDataChanged();
            }));

            return canExit;
        }

        public void Close()
        {
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.DRECORD_GraphicViewerControl.Close();
            }));
            this.m_Inertia.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.m_Inertia.Close();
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
        /// Sends the new axis to the editor, both status panels, the display and the terminal. The
        /// display is set directly rather than through a Dispatcher.
        /// </summary>
        public void AxisChanged(string axis)
        {
            this.m_Inertia.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.m_Inertia.Axis = axis;
            }));
            
            this.STATUS_VerySmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.STATUS_VerySmallControl.Axis = axis;
            }));
            this.TUNING_InertiaSmallStatus.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.TUNING_InertiaSmallStatus.Axis = axis;
            }));
            TUNING_Display.Axis = axis;
            
            this.m_Terminal.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.m_Terminal.Axis = axis;
            }));
        }

        public void ViewChanged(String newView)
        {
        }

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Switches the Inertia editor and the Apply and Cancel buttons together. The toolbar only
        /// allows edits while the editor itself is enabled.
        /// </summary>
        private void EnableConnectedControl(bool isEnabled)
        {
            this.m_Inertia.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.m_Inertia.IsEnabled = isEnabled;
            }));

            this.BTN_CancelChanges.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.BTN_CancelChanges.IsEnabled = isEnabled;
            }));
            
            this.BTN_ApplyChanges.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.BTN_ApplyChanges.IsEnabled = isEnabled;
            }));
        }
        #endregion

        #region EVENТS
        /// <summary>
        /// In online mode the controls are disabled before the cancel is passed on. The children's
        /// DownloadEnded, UploadEnded or Error event re-enables them. Offline there is no such
        /// event to wait for, so they stay enabled.
        /// </summary>
        private void BTN_CancelChanges_Click(object sender, RoutedEventArgs e)
        {
             if (GeneralServicesForTools.Log4NetWrapper.Instance.OffLine)
             {
                                EnableConnectedControl(true);
             }
             else
             {
                            EnableConnectedControl(false);
             }

            // The editor is called before the status control. Both calls are synchronous, so the
            // second one starts only after the first returns.
            this.m_Inertia.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                m_Inertia.BTN_CancelChanges_Click();
            }));
            
            this.m_Inertia_Statuses.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                m_Inertia_Statuses.BTN_CancelChanges_Click();
            }));

        }

        /// <summary>
        /// Uses the same enable pattern as Cancel. The apply is passed first to the editor, then to
        /// the status control, and their completion or error events re-enable the buttons.
        /// </summary>
        private void BTN_ApplyChanges_Click(object sender, RoutedEventArgs e)
        {

             if (GeneralServicesForTools.Log4NetWrapper.Instance.OffLine)
             {
                            EnableConnectedControl(true);
             }
             else
             {
                            EnableConnectedControl(false);
             }

            this.m_Inertia.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                m_Inertia.BTN_ApplyChanges_Click();
            }));
            
            this.m_Inertia_Statuses.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                m_Inertia_Statuses.BTN_ApplyChanges_Click();
            }));

        }

        /// <summary>
        /// Raises the tool name that matches the UI language. LanguageType 0 raises the English
        /// name, 1 the localized one, and any other value raises nothing. The listener must use the
        /// same text that the main menu uses for that tool.
        /// </summary>
        private void BTN_Prev_Click(object sender, RoutedEventArgs e)
        {

            if (SelneNia.MainMenu.LanguageType == 0)
            {
                if (InternalToolChangedEvent != null)
                    InternalToolChangedEvent(this, new SimpleEvent_EventArgs("Position Control"));
            }

            if (SelneNia.MainMenu.LanguageType == 1)
            {
                if (InternalToolChangedEvent != null)
                    InternalToolChangedEvent(this, new SimpleEvent_EventArgs("位置环"));
            }

        }

        /// <summary>
        /// Mirrors BTN_Prev_Click for the next tool, with the same LanguageType rule of 0 or 1 and
        /// nothing otherwise.
        /// </summary>
        private void BTN_Next_Click(object sender, RoutedEventArgs e)
        {

            if (SelneNia.MainMenu.LanguageType == 0)
            {
                if (InternalToolChangedEvent != null)
                    InternalToolChangedEvent(this, new SimpleEvent_EventArgs("Trajectory Shaping"));
            }

            if (SelneNia.MainMenu.LanguageType == 1)
            {
                if (InternalToolChangedEvent != null)
                    InternalToolChangedEvent(this, new SimpleEvent_EventArgs("轨迹整形"));
            }
        }

        /// <summary>
        /// The editor or the status control failed. The controls are re-enabled so that the user
        /// can retry the operation.
        /// </summary>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }

        private void SaveEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }

        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }

        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }

        /// <summary>
        /// Matches the clicked tab's text against the two texts added in the constructor and shows
        /// the matching view in FRAME_Main. The Inertia text is checked with Contains and the
        /// Terminal text with exact equality. The clicked text is saved under "Inertia_SubTool"
        /// even when it matches neither view.
        /// </summary>
        private void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {
            this.m_Inertia.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                // Inertia
                if (e.Message.Contains(TabLikeButtonText.Instance.GetDataDescriptionByCode(13)))
                {
                    // MoreData is set before navigating and differs between the two views (0 for
                    // Inertia, 5 for Terminal). The values go to the editor as they stand.
                    m_Inertia.MoreData = 0;
                    FRAME_Main.Navigate(m_Inertia);
                    // Returning here skips the Terminal test, so a message matching the Inertia
                    // text never also selects the Terminal.
                    return;
                }
                // Terminal
                if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Terminal))
                {
                    m_Inertia.MoreData = 5;
                    FRAME_Main.Navigate(m_Terminal);
                } 
            }));

            // Persists the sub-tool choice right away with Save, so the last selected tab is
            // stored even if the page is never closed cleanly.
            GeneralServicesForTools.SettingsHandler.Instance.SetSettingsData("Inertia_SubTool", e.Message);
            GeneralServicesForTools.SettingsHandler.Instance.Save();
        }

        /// <summary>
        /// The recording and stop handlers follow the Display's check box, the all-motors-off ones
        /// the page's All Motors Off button (both wired in the XAML).
        /// </summary>
        private void RecordingDataSetEventHandler(object sender, TuningLib.RecordingDataEvent_Args e)
        {
            // Forwards the recording set-up from the display straight to the graphic viewer, which
            // starts recording on its own with the given data, chart list and chart order.
            DRECORD_GraphicViewerControl.StartAutoRecording
                (e.DisplayData, e.ChartDataList, e.ChartsOrder);
        }

        private void StopRecordingEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            DRECORD_GraphicViewerControl.StopAutoRecording();
        }

        /// <summary>
        /// Together with the pressed handler, this keeps the whole page disabled from the All
        /// Motors Off press until it ends or fails, so it cannot be edited while the motors are
        /// being switched off.
        /// </summary>
        private void AllMotorsOffEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.IsEnabled = true;
            }));
        }

        private void AllMotorsOffErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.IsEnabled = true;
            }));
        }

        /// <summary>
        /// Disables the entire page, not just the edit controls, for as long as All Motors Off is
        /// running.
        /// </summary>
        private void AllMotorsOffPressedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                this.IsEnabled = false;
            }));
        }

        #endregion

        #region Click events (OffLine)

        /// <summary>
        /// Sets the edit controls for the current mode, then has the status control load its
        /// offline data through its BTN_OffLine_Click. Connect calls this before checking for a
        /// channel, so offline data is loaded even when no channel exists.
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

            this.m_Inertia_Statuses.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                m_Inertia_Statuses.BTN_OffLine_Click();
            }));

        }
        #endregion
    }
}
