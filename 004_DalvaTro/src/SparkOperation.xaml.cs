/*
 * Hosts a WPF page in which the ignition and injection operation sub-pages, a terminal, two status
 * controls and a data recording graph viewer are arranged in one of two layouts. The chosen layout
 * is persisted in settings under "SparkOperation" and reapplied on every Connect and view change.
 * Connect, Disconnect, exit checks and Apply/Cancel fan out to the child controls through each
 * child's Dispatcher.Invoke, which runs the call synchronously on that control's thread.
 * Completion and error events from both operation sub-pages re-enable the connected-only controls.
 * When the page exits, the last selected tab is saved so the next layout pass can reselect it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Communication;          // Comm'ation handler
using GeneralServices;        // PAGE handler interface
using GeneralServicesForTools;
using TerminalControls;
using SelneNia;
using SparkLib;
using StatusesLibrary;
using DataRecordingLibrary;

namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for Spark_SparkOperation.xaml
    /// </summary>
    public partial class Spark_SparkOperation : Page, SparkInterface, CynevexPageCommunicationInterface, CynevexPageBaseInterface
    {
        /// <summary>
        /// Holds the two layout names; index 0 and index 1 are compared with the saved setting
        /// string, so their order and exact text select the layout.
        /// </summary>
        private System.Collections.Generic.List<string> m_ViewNameList;
        /// <summary>
        /// True only while Connect runs SetControlsAcordingToView. This stops that pass from
        /// connecting status and graph controls, because Connect connects them itself right after.
        /// </summary>
        private bool m_IsStartUp;

        /// <summary>
        /// Shown in FRAME_Sub below the ignition page in layout 0, or in FRAME_Main through the
        /// "Terminal" tab in layout 1.
        /// </summary>
        private TerminalControl m_Terminal;

        /// <summary>
        /// Created once and reused on every navigation, so its state survives switches between tabs
        /// and layouts.
        /// </summary>
        private IgnitionOperation m_IgnitionOperation;

        private InjectionOperation m_InjectionOperation;

        public Spark_SparkOperation()
        {
            this.InitializeComponent();

            this.DRECORD_GraphicViewerControl.GraphParent = "Spark_SparkOperation";

            this.m_ViewNameList = new System.Collections.Generic.List<string>();
            this.m_ViewNameList.Add("View: Spark Operation with Statuses");
            this.m_ViewNameList.Add("View: Spark Operation with Statuses and Data Recording");

            // Sets the initial three tabs. SetControlsAcordingToView later rebuilds this list for
            // each layout, and layout 0 has no "Terminal" tab.
            this.TAB_Buttons.ClearButtons();
            this.TAB_Buttons.AddButton("Ignition Operation");
            this.TAB_Buttons.AddButton("Injection Operation");
            this.TAB_Buttons.AddButton("Terminal");

            this.TAB_Buttons.ButtonClickedEvent += new SimpleEvent(this.TAB_Buttons_Clicked);

            // Only one axis is added, and both status controls take it from the combo text after
            // it is added.
            this.CBOX_SelectAxis.AddAxis("Axis A");
            this.STATUS_SmallControl.Axis = this.CBOX_SelectAxis.Text;
            this.STATUS_VerySmallControl.Axis = this.CBOX_SelectAxis.Text;

            m_Terminal = new TerminalControl();

            m_IgnitionOperation = new IgnitionOperation();
            m_InjectionOperation = new InjectionOperation();

            // Both operation pages share these handlers. Each download, upload or error event
            // re-enables the connected-only controls.
            m_IgnitionOperation.DownloadEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            m_IgnitionOperation.UploadEndedEvent += new SimpleEvent(UploadEndedEventHandler);
            m_IgnitionOperation.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            m_InjectionOperation.DownloadEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            m_InjectionOperation.UploadEndedEvent += new SimpleEvent(UploadEndedEventHandler);
            m_InjectionOperation.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            // Offline, the controls are usable without a device. Online, they stay disabled until
            // Connect succeeds.
            if (Log4NetWrapper.Instance.OffLine)
            {
                this.EnableConnectedControl(true);
            }
            else
            {
                this.EnableConnectedControl(false);
            }
        }

        #region SparkInterface

        public event SimpleEvent InternalToolChangedEvent;

        //Called 
        //on page entering, after all is loaded
        //OR when "Connect" button is pressed. If in offline mode, 
        //the button will be disabled
        public void Connect()
        {
            // If there is no current connection, Connect returns early and leaves the enabled
            // state and child connections unchanged.
            int connInd = Communication.ConnHandlerList.Instance.CurrentConnectionIndex;
            CommHandler connection = Communication.ConnHandlerList.Instance.GetConnection(connInd);
            if (connection == null)
                return;

            //This condition says if this is the first time this Connect() function is called after 
            //this page is constructed. It is used to avoid double live data activation calls done
            //in the child controls, because a call is done in each of below two functions
            this.m_IsStartUp = true;

            // Applies the saved layout with m_IsStartUp set, so that pass does not connect status
            // or graph controls. The branches below then connect exactly the ones that layout
            // shows.
            this.SetControlsAcordingToView(SettingsHandler.Instance.GetSettingsData("SparkOperation"));
            this.m_IsStartUp = false;
            this.Focus();
            // If the saved value matches neither layout name, no status or graph control is
            // connected here. The terminal and both operation pages are still connected.
            string currentView = SettingsHandler.Instance.GetSettingsData("SparkOperation");

            if (currentView == this.m_ViewNameList[0])
            {
                this.STATUS_SmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.STATUS_SmallControl.Connect(); }));
            }
            else if (currentView == this.m_ViewNameList[1])
            {
                this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.DRECORD_GraphicViewerControl.Connect(); }));
                this.STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.STATUS_VerySmallControl.Connect(); }));
            }

            // These three children are connected in every layout, including the terminal when it
            // is not visible.
            this.m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.m_Terminal.Connect(); }));
            this.m_IgnitionOperation.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.m_IgnitionOperation.Connect(); }));
            this.m_InjectionOperation.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.m_InjectionOperation.Connect(); }));
               
            // Enabling happens only after all child Connect calls return, because
            // Dispatcher.Invoke is synchronous.
            this.EnableConnectedControl(true);
        }

        //Disconnect is called at every change of the left side Comm'nt/Offline ComboBox (i.e. changing Comm'ant module type or
        //entering/getting off of Offline mode)
        public void Disconnect(bool isCommunicationError = false)
        {
            // Disconnects every child whatever the current layout, including hidden ones.
            this.STATUS_SmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.STATUS_SmallControl.Disconnect(false); }));
            this.STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.STATUS_VerySmallControl.Disconnect(false); }));
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.DRECORD_GraphicViewerControl.Disconnect(false); }));
            this.m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.m_Terminal.Disconnect(false); }));
            this.m_IgnitionOperation.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.m_IgnitionOperation.Disconnect(false); }));
            this.m_InjectionOperation.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.m_InjectionOperation.Disconnect(false); }));

            // Repeats the constructor rule: controls stay enabled offline and are disabled online
            // until the next Connect.
            if (Log4NetWrapper.Instance.OffLine)
            {
                this.EnableConnectedControl(true);
            }
            else
            {
                this.EnableConnectedControl(false);
            }

        }

        //This function is called before exiting of this page 
        //to check from "this" page if it is OK to exit (like if there are any changes 
        //in the page which are not	executed yet - etc).
        public bool IsCanExitPage()
        {
            // If the graph viewer refuses to exit, the page stays open at once, without asking the
            // user.
            bool isCanExit = true;
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { isCanExit = this.DRECORD_GraphicViewerControl.IsCanExitPage(); }));

            if (isCanExit == false)
                return false;

            // The result of the graph viewer check is overwritten here, and the injection result
            // is ANDed in. So the dialog appears if either operation page refuses.
            this.m_IgnitionOperation.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { isCanExit = this.m_IgnitionOperation.IsCanExitPage(); }));
            this.m_InjectionOperation.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { isCanExit &= this.m_InjectionOperation.IsCanExitPage(); }));

            if (isCanExit == false)
            {
                // Asks the user through a modal dialog titled with the page name and showing
                // message code 11. A false result keeps the page open; otherwise the exit goes
                // ahead anyway.
                bool result = SelneNia.ModalDialogHandler.Instance.ShowModalWindow((string)this.LABLE_PageName.Content, MessBoxShowData.Instance.GetDataDescriptionByCode(11), EDialogTheme.INFO);
                if (result == false)
                    return false;
                isCanExit = true;
            }

            // Side effects start here: once this point is reached the status controls are
            // disconnected and Close runs, so a true result has already shut them down.
            this.STATUS_SmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.STATUS_SmallControl.Disconnect(false); }));
            this.STATUS_VerySmallControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.STATUS_VerySmallControl.Disconnect(false); }));

            this.Close();

            return isCanExit;
        }

        //Checks the changes in the page and returns true, 
        ///if the changes are done and not applyed or canceled yet.
        public bool IsDataChanged()
        {
            // Despite its name, this flag collects "changed" results: it is true if any of the
            // graph viewer, ignition or injection pages reports pending changes. The terminal and
            // status controls are not asked.
            bool isCanExit = false;

            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { isCanExit |= this.DRECORD_GraphicViewerControl.IsDataChanged(); }));

            this.m_IgnitionOperation.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { isCanExit |= this.m_IgnitionOperation.IsDataChanged(); }));
            this.m_InjectionOperation.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { isCanExit |= this.m_InjectionOperation.IsDataChanged(); }));

            return isCanExit;
        }

        //Do any additional work before shuting down this module (page closing) when main application exits
        public void Close()
        {
            // Closes the graph viewer, then stores the selected tab text under the key that
            // SetControlsAcordingToView reads back. An empty selection leaves the earlier stored
            // value as it is.
            this.DRECORD_GraphicViewerControl.Close();

            // Save last selected tab
            if (this.TAB_Buttons.SelectedText != "")
            {
                SettingsHandler.Instance.SetSettingsData("Spark_SparkOperation_SelectedTab", this.TAB_Buttons.SelectedText);
            }
        }

        //Optional. Virtual bool function to notify if this module 
        //will perform any communiation. This will help the main
        //application to determine everything is ready for Connect() function.
        public bool IsAllowedConnected()
        {
            return true;
        }

        //Optional. Virtual bool function to notify if this module wants to show the 
        //Communication combo box
        public bool DoShowCommunicationCombo()
        {
            return true;
        }

        //Optional. Virtual bool function to notify if this module wants to show the 
        //Connect/Disconnect buttons, Close, Help and (also "Get Out of Offline" button 
        //to make to hide the communication part of the toolbar)
        public bool DoShowGeneralButtons()
        {
            return true;
        }

        /// <summary>
        /// Returns false because the page fixes its single axis in the constructor, and AxisChanged
        /// ignores any axis passed in.
        /// </summary>
        public bool DoShowAxisCombo()
        {
            return false;
        }

        public void AxisChanged(string axis)
        {
        }

        /// <summary>
        /// Saves the new layout at once, then rebuilds the layout. Because m_IsStartUp is false
        /// outside Connect, the rebuild itself connects the status and graph controls for the new
        /// layout.
        /// </summary>
        public void ViewChanged(string newView)
        {
            SettingsHandler.Instance.SetSettingsData("SparkOperation", newView);
            SettingsHandler.Instance.Save();
            this.SetControlsAcordingToView(newView);
        }

        // It should not be taken as error when there is not device connected because Spark PC Suite 
        // will work without the device 
        public bool CynevexWindoDoHandleCommunicationError()
        {
            // Returns true, because the page must keep working when no device is connected.
            return true;
        }

        #endregion

        /// <summary>
        /// Only the main frame and the Apply/Cancel buttons follow isEnabled; the tab buttons are
        /// set enabled whatever the argument.
        /// </summary>
        private void EnableConnectedControl(bool isEnabled)
        {
            this.FRAME_Main.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.FRAME_Main.IsEnabled = isEnabled; }));
            this.BTN_CancelChanges.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.BTN_CancelChanges.IsEnabled = isEnabled; }));
            this.BTN_ApplyChanges.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.BTN_ApplyChanges.IsEnabled = isEnabled; }));
            this.TAB_Buttons.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.TAB_Buttons.IsEnabled = true; }));
        }

        private void SetControlsAcordingToView(string viewType)
        {
            // The whole rebuild runs on the page's dispatcher, so it may be called from Connect on
            // another thread.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                // Layout 0 hides and disconnects the graph viewer and the very small status
                // control, shows the small status control, puts the terminal in FRAME_Sub and
                // offers only two tabs.
                if (viewType == this.m_ViewNameList[0])
                {
                    this.DRECORD_GraphicViewerControl.Visibility = Visibility.Hidden;
                    this.DRECORD_GraphicViewerControl.Disconnect(false);
                    this.STATUS_VerySmallControl.Visibility = Visibility.Hidden;
                    this.STATUS_VerySmallControl.Disconnect(false);
                    this.STATUS_SmallControl.Visibility = Visibility.Visible;
                    // Connects only if the control is not already connected and this is not
                    // Connect's startup pass. This avoids a second live data activation.
                    if (this.STATUS_SmallControl.IsConnected == false && this.m_IsStartUp == false)
                    {
                        this.STATUS_SmallControl.Connect();
                    }

                    this.FRAME_Main.Navigate(this.m_IgnitionOperation);
                    this.FRAME_Sub.Visibility = Visibility.Visible;
                    this.FRAME_Sub.Navigate(this.m_Terminal);

                    this.TAB_Buttons.ClearButtons();
                    this.TAB_Buttons.AddButton("Ignition Operation");
                    this.TAB_Buttons.AddButton("Injection Operation");
                }
                else if (viewType == this.m_ViewNameList[1])
                {
                    // Layout 1 swaps to the very small status control, hides FRAME_Sub and moves
                    // the terminal to a third tab. The chart is loaded before the graph viewer is
                    // shown and connected.
                    this.STATUS_SmallControl.Visibility = Visibility.Hidden;
                    this.STATUS_SmallControl.Disconnect(false);
                    this.STATUS_VerySmallControl.Visibility = Visibility.Visible;
                    if (this.STATUS_VerySmallControl.IsConnected == false && this.m_IsStartUp == false)
                    {
                        this.STATUS_VerySmallControl.Connect();
                    }
                    this.TAB_Buttons.Visibility = Visibility.Visible;
                    this.FRAME_Main.Navigate(this.m_IgnitionOperation);
                    this.FRAME_Sub.Visibility = Visibility.Hidden;

                    this.TAB_Buttons.ClearButtons();
                    this.TAB_Buttons.AddButton("Ignition Operation");
                    this.TAB_Buttons.AddButton("Injection Operation");
                    this.TAB_Buttons.AddButton("Terminal");
                    this.DRECORD_GraphicViewerControl.LoadChart();
                    this.DRECORD_GraphicViewerControl.Visibility = Visibility.Visible;
                    if (this.DRECORD_GraphicViewerControl.IsConnected == false && this.m_IsStartUp == false)
                    {
                        this.DRECORD_GraphicViewerControl.Connect();
                    }
                }
                // Restores the last tab after either layout, and also when the view name matches
                // neither layout. If reading the setting throws, the page falls back to "Ignition
                // Operation".
                string selectedTab = "";
                try
                {
                    selectedTab = SettingsHandler.Instance.GetSettingsData("Spark_SparkOperation_SelectedTab");
                }
                catch
                {
                    selectedTab = "Ignition Operation";
                }
                this.TAB_Buttons.ClickButton(selectedTab);
            }));
        }

        /// <summary>
        /// Navigates FRAME_Main to the page named by the clicked tab text. The messages are
        /// mutually exclusive, so at most one navigation happens; the early return after the
        /// injection tab skips the last check.
        /// </summary>
        private void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {
            if (e.Message == "Ignition Operation")
            {
                this.FRAME_Main.Navigate(this.m_IgnitionOperation);
            }
            if (e.Message == "Injection Operation")
            {
                this.FRAME_Main.Navigate(this.m_InjectionOperation);
                return;
            }
            if (e.Message == "Terminal")
            {
                // Reachable only while a "Terminal" tab exists, which means layout 1 or the
                // constructor's initial tab list.
                this.FRAME_Main.Navigate(this.m_Terminal);
            }
        }

        private void BTN_Prev_Click(object sender, RoutedEventArgs e)
        {
            // The null check skips raising the event when nothing is subscribed. Otherwise the
            // event carries "Factors" so the host can switch tools.
            if (this.InternalToolChangedEvent != null)
            {
                this.InternalToolChangedEvent(this, new SimpleEvent_EventArgs("Factors"));
            }
        }

        public void BTN_CancelChanges_Click(object sender, RoutedEventArgs e)
        {
            // Cancel goes to both operation pages, ignition first, whichever tab is visible.
            this.m_IgnitionOperation.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.m_IgnitionOperation.BTN_CancelChanges_Click(); }));
            this.m_InjectionOperation.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.m_InjectionOperation.BTN_CancelChanges_Click(); }));
        }

        public void BTN_ApplyChanges_Click(object sender, RoutedEventArgs e)
        {
            // Apply likewise reaches both operation pages in the same order, not only the one
            // shown.
            this.m_IgnitionOperation.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.m_IgnitionOperation.BTN_ApplyChanges_Click(); }));
            this.m_InjectionOperation.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.m_InjectionOperation.BTN_ApplyChanges_Click(); }));
        }

        private void ErrorEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            // An error from either operation page still re-enables the controls, so the user is
            // not locked out after a failed transfer.
            this.EnableConnectedControl(true);
        }

        private void SaveEndedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            this.EnableConnectedControl(true);
        }

        private void UploadEndedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            // The end of an upload from either operation page re-enables the controls.
            this.EnableConnectedControl(true);
        }

        private void DownloadEndedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            // The end of a download from either operation page re-enables the controls.
            this.EnableConnectedControl(true);
        }
    }
}
