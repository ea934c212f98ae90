/*
 * Hosts five sub-pages (point to point, loop parameters, current filters, velocity filters and a
 * terminal) and two status controls plus a graph viewer, and forwards the page lifecycle calls
 * (Connect, Disconnect, exit checks, Close, axis changes) to them, each through that control's own
 * Dispatcher.Invoke. The saved "Motion_Point_To_Point" setting picks one of two layouts. If it
 * contains " with Statuses and Data Recording", the page shows the tab buttons, the very small
 * status control and the graph viewer. Otherwise it hides the tabs, puts the point-to-point page
 * in FRAME_Main and the terminal in FRAME_Sub, and shows the small status control. m_IsStartUp
 * blocks SetControlsAcordingToView from connecting controls until Connect has found a connection.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GeneralServices;
using System.Runtime.CompilerServices;
using Communication;
using GeneralServicesForTools;
using System.Windows.Input;
using SelneNia;
using TerminalControls;
using MotionLib;
using StatusesLibrary;
using DataRecordingLibrary;
using TuningLib;

namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for Motion_PTP.xaml
    /// </summary>
    public partial class Motion_PTP : Page, CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface
    {
        #region members
        /// <summary>
        /// The sub-pages are created once in the constructor and reused on every tab navigation, so
        /// their contents persist while the user switches tabs.
        /// </summary>
        TerminalControl m_Terminal;
        PTP m_PTP;
        LoopParams m_LoopParams;
        Current_Filters m_Current_Filters;
        Velocity_Filters m_Velocity_Filters;

        /// <summary>
        /// True from construction until Connect finds a non-null connection; Disconnect never sets
        /// it back. While it is true, SetControlsAcordingToView shows and hides controls but does
        /// not call their Connect.
        /// </summary>
        private bool m_IsStartUp;
        #endregion

        #region C'Tor
         public Motion_PTP()
        {
            // Set before SetControlsAcordingToView runs below, so the first layout pass only
            // arranges controls and connects nothing.
            m_IsStartUp = true;
            
            InitializeComponent();

            DRECORD_GraphicViewerControl.GraphParent = "Point_To_Point";

             // register to change of tab buttons
            TAB_Buttons.ButtonClickedEvent += new SimpleEvent(TAB_Buttons_Clicked);
       
            // The sub-pages must exist before SetControlsAcordingToView, whose non-recording
            // branch navigates the frames to m_PTP and m_Terminal.
            m_PTP = new PTP();

            m_Terminal = new TerminalControl();

            m_LoopParams = new LoopParams();

            m_Velocity_Filters = new Velocity_Filters();

            m_Current_Filters = new Current_Filters();

            // Set view type and Control presentation acording to it           
            string viewType = "";
            // If the setting cannot be read, the fallback text lacks " with Statuses and Data
            // Recording", so the non-recording layout is used.
            try { viewType = SettingsHandler.Instance.GetSettingsData("Motion_Point_To_Point"); }
            catch { viewType = "View: PTP with Statuses"; } 

            SetControlsAcordingToView(viewType);

            // build buttons
            this.TAB_Buttons.ClearButtons();
            // Captions come from the code lookup, and TAB_Buttons_Clicked compares against the
            // same codes (60, 70, 71, 73, 5), so both places must use matching codes.
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(60/*"Point To Point"*/));                      
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(70/*"Loop Params"*/));            
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(71/*"Current Filters"*/));            
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(73/*"Velocity Filters"*/));          
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(5/*"Terminal"*/));
            
            // go to PTP
            string selectedSubTab = "";
            // Both the try and the catch do the same lookup. The saved sub-tab is not used here,
            // so construction ends on the point-to-point tab. The saved-tab click in
            // SetControlsAcordingToView ran earlier, before the buttons were rebuilt.
            try { selectedSubTab = TabLikeButtonText.Instance.GetDataDescriptionByCode(60/*"Point To Point"*/); }
            catch { selectedSubTab = TabLikeButtonText.Instance.GetDataDescriptionByCode(60/*"Point To Point"*/); } 
            TAB_Buttons.ClickButton(selectedSubTab);

            // The point-to-point page starts disabled; Connect, the offline path in readTXT or an
            // upload, download or error handler enables it.
            EnableConnectedControl(false);
        }
         #endregion

         public void Connect()
         {         
             // The graph viewer, the point-to-point page and readTXT run before the connection
             // check, so they are set up even when no connection exists for the current index.
             DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.DRECORD_GraphicViewerControl.Connect()));
        
             m_PTP.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.m_PTP.Connect()));

             // Enables the point-to-point page only in offline mode and runs the offline handlers
             // of the point-to-point and loop-parameter pages.
             readTXT();

             // demand connection
             int i_connectionId = ConnHandlerList.Instance.CurrentConnectionIndex;          
             CommHandler s_connection = ConnHandlerList.Instance.GetConnection(i_connectionId);                                  

             // With no connection, m_IsStartUp stays true and the status, filter and terminal
             // controls are left unconnected.
             if (s_connection == null) return;
             
             // Cleared before any later view change, so from now on SetControlsAcordingToView
             // connects the controls it makes visible.
             m_IsStartUp = false;

             // Switch Key
             this.Focus();

             // Set view type and Control presentation acording to it           
             string viewType = "";
             try { viewType = SettingsHandler.Instance.GetSettingsData("Motion_Point_To_Point"); }
             catch { viewType = "View: PTP with Statuses"; } 
             
             // Uses the same substring test as SetControlsAcordingToView, so only the status
             // control visible in the current layout is connected.
             if (viewType.Contains(" with Statuses and Data Recording"))
             {
                 STATUS_VerySmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.STATUS_VerySmallControl.Connect()));                 
             }
             else
             {
                 STATUS_SmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.STATUS_SmallControl.Connect()));                 
             }             

             m_LoopParams.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.m_LoopParams.Connect()));
             m_Velocity_Filters.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.m_Velocity_Filters.Connect()));
             m_Current_Filters.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.m_Current_Filters.Connect()));
             
             m_Terminal.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.m_Terminal.Connect()));

             // Enabled last, after every sub-page has been connected.
             EnableConnectedControl(true);
         }

         public void Disconnect(bool isCommunicationError = false)
        {
            // VarList disconnect
            STATUS_SmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.STATUS_SmallControl.Disconnect(false)));
            // Both status controls are disconnected whichever layout is shown; Disconnect on an
            // already hidden one is simply repeated.
            STATUS_VerySmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.STATUS_VerySmallControl.Disconnect(false)));

            DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.DRECORD_GraphicViewerControl.Disconnect(false)));
            
            m_Terminal.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.m_Terminal.Disconnect(false)));

            m_PTP.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.m_PTP.Disconnect(false)));
            m_Current_Filters.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.m_Current_Filters.Disconnect(false)));
            m_Velocity_Filters.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.m_Velocity_Filters.Disconnect(false)));

            // In offline mode the point-to-point page is left enabled; otherwise it stays disabled
            // until the next Connect.
            if (Log4NetWrapper.Instance.OffLine == true)
            {
                EnableConnectedControl(true);
            }
            else
            {
                EnableConnectedControl(false);
            }
        }

        /// <summary>
        /// The graph viewer can veto exit before anything is touched. Unsaved point-to-point data
        /// asks the user: "No" returns false, and "Yes" resets the flag so the exit can go on. The
        /// status controls are then disconnected before the filter pages are asked, so they stay
        /// disconnected even if a filter page vetoes. The &amp;= steps combine the filter answers;
        /// current true and velocity false gives false.
        /// </summary>
        public bool IsCanExitPage()
        {         
            /// Check: Can exit all pages?
            bool isCanExitPage = true; 

            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => isCanExitPage = this.DRECORD_GraphicViewerControl.IsCanExitPage()));
            if (isCanExitPage == false) return false;

            this.m_PTP.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => isCanExitPage = this.m_PTP.IsCanExitPage()));
            if (isCanExitPage == false)
            {
                bool isOK = ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(18), MessBoxShowData.Instance.GetDataDescriptionByCode(11/*""You have unsaved data, are you sure you want to exit?""*/), EDialogTheme.ERROR, "Yes", "No");
                if (isOK == false) return false;

                isCanExitPage = true;
            }
            
            this.STATUS_SmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.STATUS_SmallControl.Disconnect(false)));
            this.STATUS_VerySmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.STATUS_VerySmallControl.Disconnect(false)));

            m_Current_Filters.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => isCanExitPage &= this.m_Current_Filters.IsCanExitPage()));
            m_Velocity_Filters.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => isCanExitPage &= this.m_Velocity_Filters.IsCanExitPage()));
          
            return isCanExitPage;
        }
        
        /// <summary>
        /// ORs the changed state of the graph viewer, the point-to-point page and both filter
        /// pages, so one changed page is enough to return true. The loop-parameter and terminal
        /// pages are not asked.
        /// </summary>
        public bool IsDataChanged()
        {
            bool isCanExitPage = false;
            
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => isCanExitPage |= this.DRECORD_GraphicViewerControl.IsDataChanged()));
            this.m_PTP.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => isCanExitPage |= this.m_PTP.IsDataChanged()));
            this.m_Current_Filters.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => isCanExitPage |= this.m_Current_Filters.IsDataChanged()));
            this.m_Velocity_Filters.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => isCanExitPage |= this.m_Velocity_Filters.IsDataChanged()));
            return isCanExitPage;
        }

        public void Close()
        {
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.DRECORD_GraphicViewerControl.Close()));

            m_PTP.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.m_PTP.Close()));
            m_Current_Filters.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.m_Current_Filters.Close()));
            m_Velocity_Filters.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.m_Velocity_Filters.Close()));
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
        /// The axis goes to both status controls whichever layout is visible, so switching layouts
        /// later keeps the same axis.
        /// </summary>
        public void AxisChanged(string axis)
        {
            STATUS_SmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.STATUS_SmallControl.Axis = axis));
            STATUS_VerySmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.STATUS_VerySmallControl.Axis = axis));
          
            m_PTP.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.m_PTP.Axis = axis));
            m_Velocity_Filters.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.m_Velocity_Filters.Axis = axis));
            m_Current_Filters.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.m_Current_Filters.Axis = axis));
        }

        #region change view methods

        public void ViewChanged(string newView)
        {
            // Saved before the layout changes, so the next constructor or Connect reads the new
            // view and picks the same status control.
            SettingsHandler.Instance.SetSettingsData("Motion_Point_To_Point", newView);
            SettingsHandler.Instance.Save();
            
            SetControlsAcordingToView(newView);        
        }

        #endregion

       
        
        #region Support methods

        public bool CynevexWindoDoHandleCommunicationError()
        {            
            return true;
        }

        /// <summary>
        /// Only the point-to-point page's IsEnabled changes. Going through its Dispatcher lets the
        /// event handlers below call this from a non-UI thread.
        /// </summary>
        private void EnableConnectedControl(bool isEnabled)
        {
            m_PTP.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => m_PTP.IsEnabled = isEnabled));
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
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
        #endregion // Support methods

        #region change sub tool view methods
        
        /// <summary>
        /// The terminal caption is matched with Contains and the others with equality. A message
        /// that matches none leaves FRAME_Main unchanged, but it is still saved as
        /// "Point_To_Point_SubTool" and restored the next time the recording layout is applied.
        /// </summary>
        private void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {
            FRAME_Main.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                if (e.Message.Contains(TabLikeButtonText.Instance.GetDataDescriptionByCode(5/*"Terminal"*/)))
                {
                    FRAME_Main.Navigate(m_Terminal);
                }
                else if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode(60/*"Point To Point"*/))
                {                
                    FRAME_Main.Navigate(m_PTP);
                }
                else if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode(70/*"Loop Params"*/))
                {      
                    FRAME_Main.Navigate(m_LoopParams);
                }
                else if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode(71/*"Current Filters"*/))
                {                
                    FRAME_Main.Navigate(m_Current_Filters);
                }
                else if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode(73/*"Velocity Filters"*/))
                {                
                    FRAME_Main.Navigate(m_Velocity_Filters);
                }       

                SettingsHandler.Instance.SetSettingsData("Point_To_Point_SubTool", e.Message);
                SettingsHandler.Instance.Save();
            }));       
        }       

        #endregion // change sub tool view methods
        #region change view methods

        /// <summary>
        /// Runs on the page's own dispatcher. Every Connect here needs both a disconnected control
        /// and m_IsStartUp false. Example: on a view change after Connect, a disconnected graph
        /// viewer is connected; during construction it is only made visible.
        /// </summary>
        private void SetControlsAcordingToView(string viewType)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                if (viewType.Contains(" with Statuses and Data Recording"))
                {                                    
                    // Hide the Statuses pane
                    STATUS_SmallControl.Visibility = Visibility.Hidden;
                    // The small status control is disconnected as well as hidden, so only one
                    // status control polls at a time.
                    STATUS_SmallControl.Disconnect(false);

                    DRECORD_GraphicViewerControl.Visibility = Visibility.Visible;

                    if ((DRECORD_GraphicViewerControl.IsConnected == false) && (m_IsStartUp == false))
                    {
                        DRECORD_GraphicViewerControl.Connect();
                    }

                    STATUS_VerySmallControl.Visibility = Visibility.Visible;
                    if ((STATUS_VerySmallControl.IsConnected == false) && (m_IsStartUp == false))
                    {
                        STATUS_VerySmallControl.Connect();
                    }

                    TAB_Buttons.Visibility = Visibility.Visible;

                    #region Go to selected tab
                    string selectedSubTab = "";
                    // If reading fails, the fallback is the literal "Point To Point", not the text
                    // from the caption lookup that the tab handler compares against.
                    try { selectedSubTab = SettingsHandler.Instance.GetSettingsData("Point_To_Point_SubTool"); }
                    catch { selectedSubTab = "Point To Point"; } 
                    
                    TAB_Buttons.ClickButton(selectedSubTab);             
                    #endregion

                    // SB Frame - Close -  Hide - Not Used in this mode //

                    FRAME_Sub.Visibility = Visibility.Hidden;
                    // Navigating to null clears the sub frame, so the terminal appears only in
                    // FRAME_Main through its tab in this layout.
                    FRAME_Sub.Navigate(null);
                    
                    // The chart loads every time this layout is applied, including the first pass
                    // from the constructor.
                    DRECORD_GraphicViewerControl.LoadChart();
                }
                else
                {
                    // VarList control - Close - Hide
                    DRECORD_GraphicViewerControl.Visibility = Visibility.Hidden;
                    // The graph viewer is disconnected as well as hidden in the layout that does
                    // not show it.
                    DRECORD_GraphicViewerControl.Disconnect(false);

                    // Short status control - Close - Hide                    
                    STATUS_VerySmallControl.Visibility = Visibility.Hidden;
                    STATUS_VerySmallControl.Disconnect(false);

                    // Small status control - Open - Show 
                    STATUS_SmallControl.Visibility = Visibility.Visible;
                    if ((STATUS_SmallControl.IsConnected == false) && (m_IsStartUp == false))
                    {
                        STATUS_SmallControl.Connect();
                    }

                    // Hide Tabs buttons and let FRAME_Main have the space
                    TAB_Buttons.Visibility = Visibility.Hidden;

                    // Sub Frame - Open - Show //
                    FRAME_Main.Navigate(m_PTP);

                    FRAME_Sub.Visibility = Visibility.Visible;
                    // The same terminal instance the Terminal tab uses is shown here, beside the
                    // point-to-point page.
                    FRAME_Sub.Navigate(m_Terminal);
                }
                    
                return;
            }));
        }
        #endregion change view methods

        #region AllMotorsOff

        /// <summary>
        /// Re-enables the whole page once the all-motors-off action ends, undoing the disable done
        /// on press.
        /// </summary>
        private void AllMotorsOffEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {            
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => { this.IsEnabled = true; }));
        }

        /// <summary>
        /// An error re-enables the page too, so it does not stay locked after a failed
        /// all-motors-off.
        /// </summary>
        private void AllMotorsOffErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => { this.IsEnabled = true; }));
        }

        private void AllMotorsOffPressedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Disables the whole page, not just the point-to-point sub-page, while all-motors-off
            // runs.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => { this.IsEnabled = false; }));
        }

        #endregion AllMotorsOff

        /// <summary>
        /// The offline check only sets the enabled state. Both offline click handlers run whether
        /// or not offline mode is on.
        /// </summary>
        private void readTXT()
        {  
            if (Log4NetWrapper.Instance.OffLine == true)
                EnableConnectedControl(true);
            else
                EnableConnectedControl(false);

            m_PTP.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.m_PTP.BTN_OffLine_Click()));            
            m_LoopParams.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.m_LoopParams.BTN_OffLine_Click()));                   
        }
    }
}
