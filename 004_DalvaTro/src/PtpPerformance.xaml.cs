/*
 * Shows two sub-pages, test definition and test execution, behind two tab buttons in FRAME_Main.
 * The selected tab is stored under "PtpPerformance_SelectedTab" on exit and on Close, and restored
 * when the page is built. Connection and Close reach only PerformTests, and only DefineTests can
 * block leaving the page. Disconnect does nothing.
 */
using System;
using Communication;
using GeneralServices;
using GeneralServicesForTools;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PtpPerformanceLib;


namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for ptpPerformance.xaml
    /// </summary>
    public partial class PtpPerformance : Page, CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface
    {               
        DefineTests m_DefineTests;
        PerformTests m_PerformTests;

        #region C'Tor

        public PtpPerformance()
        {
            InitializeComponent();

            // Registered before the buttons are added and clicked, so the first ClickButton call
            // below can navigate the frame.
            TAB_Buttons.ButtonClickedEvent += new SimpleEvent(TAB_Buttons_Clicked);

            // build buttons            
            TAB_Buttons.AddButton("Define Tests");
            TAB_Buttons.AddButton("Perform Tests");

            // Both sub-pages are created before ClickButton, because the click handler navigates
            // straight to them.
            m_DefineTests = new DefineTests();
            m_PerformTests = new PerformTests();

            string selectedTab = "Define Tests";
            // If the setting cannot be read, "Define Tests" stays selected. A stored value
            // matching neither caption leaves the frame empty.
            try { selectedTab = SettingsHandler.Instance.GetSettingsData("PtpPerformance_SelectedTab"); }
            catch { }

            TAB_Buttons.ClickButton(selectedTab);
        }
        #endregion

        public void Connect()
        {
            // demand connection
            int i_connectionId = ConnHandlerList.Instance.CurrentConnectionIndex;
            CommHandler s_connection = ConnHandlerList.Instance.GetConnection(i_connectionId);

            // Without a connection for the current index, PerformTests is not connected.
            if (s_connection == null) return;

            this.m_PerformTests.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.m_PerformTests.Connect()));
        }

        public void Disconnect(bool isCommunicationError = false)
        {

        }

        public bool IsCanExitPage()
        {
            /// Check: Can exit all pages?
            bool isCanExitPage = true;

            // Only DefineTests can block exit; PerformTests is not asked.
            this.m_DefineTests.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => isCanExitPage &= this.m_DefineTests.IsCanExitPage()));

            // The tab is stored on every exit check, even when exit is refused. No Save call
            // follows here.
            SettingsHandler.Instance.SetSettingsData("PtpPerformance_SelectedTab", TAB_Buttons.SelectedText);

            return isCanExitPage;
        }

        public bool IsDataChanged()
        {
            return false;
        }

        public void Close()
        {
            this.m_PerformTests.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => this.m_PerformTests.Close()));
            SettingsHandler.Instance.SetSettingsData("PtpPerformance_SelectedTab", TAB_Buttons.SelectedText);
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
            return false;
        }

        public void AxisChanged(string axis)
        {
            return;
        }

        public void ViewChanged(string newView)
        {
            return;
        }

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        #region change sub tool view methods

        private void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {
            if (e.Message == "Define Tests")
            {
                FRAME_Main.Navigate(m_DefineTests);
            }
            else if (e.Message == "Perform Tests")
            {
                // InitTestsList runs each time this tab is chosen, before navigation, so the list
                // reflects the state at that moment.
                m_PerformTests.InitTestsList();
                FRAME_Main.Navigate(m_PerformTests);
            }             
        }       

        #endregion // change sub tool view methods

    }
}
