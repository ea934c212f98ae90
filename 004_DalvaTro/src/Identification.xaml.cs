using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Markup;

using GeneralServices;
using GeneralServicesForTools;
using SelneNia;


namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for Identification.xaml
    /// </summary>
	public partial class Identification : Page, CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface
    {
        #region Variables
        IdentificationLib.Ident_Identification m_Ident_Identification;
        IdentificationLib.Ident_Setup m_Ident_Setup;
        IdentificationLib.Ident_ExcitationTable m_Ident_ExcitationTable;
        IdentificationLib.Ident_Automations m_Ident_Automations;
        IdentificationLib.Ident_Auto_Design m_Ident_Auto_Design;
        IdentificationLib.Ident_Management m_Ident_Management;

        TerminalControls.TerminalControl m_Terminal;

        IdentificationLib.RunIdentification m_RunIdentification;
        
        private bool m_IsAppend;
        private int m_FileReUsesCounter;

        private bool m_IsInIdentification;

        private string m_Axis;
        #endregion

        #region Initializations
        public Identification()
        {
            InitializeComponent();
            m_IsAppend = false;
            m_IsInIdentification = false;

            // indentification
            m_Ident_Identification = new IdentificationLib.Ident_Identification();
            // m_Axis is still null at this point. The real axis arrives later through AxisChanged.
            m_Ident_Identification.Axis = m_Axis;
            m_Ident_Identification.ExecuteIdentificationEvent += new SimpleEvent(ExecuteIdentificationEventHandler);
            m_Ident_Identification.PauseContinueButtonPressedEvent += new SimpleEvent(PauseContinueButtonPressedEventHandler);
            m_Ident_Identification.StopButtonPressedEvent += new SimpleEvent(StopButtonPressedEventHandler);
            m_Ident_Identification.NewResultFileCheckedEvent += new SimpleEvent(NewResultFileCheckedEventHandler);

            // setup
            m_Ident_Setup = new IdentificationLib.Ident_Setup();
            m_Ident_Setup.SaveSetupDataEvent += new SimpleEvent(SaveSetupDataEventHandler);
            m_Ident_Setup.LoadSetupDataEvent += new SimpleEvent(LoadSetupDataEventHandler);

            // excitation table
            m_Ident_ExcitationTable = new IdentificationLib.Ident_ExcitationTable();
            m_Ident_ExcitationTable.SaveSetupDataEvent += new SimpleEvent(SaveSetupDataEventHandler);
            m_Ident_ExcitationTable.LoadSetupDataEvent += new SimpleEvent(LoadSetupDataEventHandler);

            // automations
            m_Ident_Automations = new IdentificationLib.Ident_Automations();
            m_Ident_Automations.SaveSetupDataEvent += new SimpleEvent(SaveSetupDataEventHandler);
            m_Ident_Automations.LoadSetupDataEvent += new SimpleEvent(LoadSetupDataEventHandler);

            // auto design
            m_Ident_Auto_Design = new IdentificationLib.Ident_Auto_Design();
            
            // management
            m_Ident_Management = new IdentificationLib.Ident_Management();
            m_Ident_Management.LoadGraphFromFileEvent += new SimpleEvent(LoadGraphFromFileEventHandler);
            m_Ident_Management.LoadGraphEvent += new SimpleEvent(LoadGraphEventHandler);
            m_Ident_Management.AddVerticalMarkersEvent +=new SimpleEvent(AddVerticalMarkersEventHandler);

            // terminal
            m_Terminal = new TerminalControls.TerminalControl();

            TAB_Buttons.ButtonClickedEvent += new SimpleEvent(TAB_Buttons_Clicked);
            // The order of these calls sets the tab order. The same captions are matched again in
            // TAB_Buttons_Clicked.
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(24));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(25));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(26));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(27));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(28));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(23));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Terminal));

            // start with identification frame
            TAB_Buttons.ClickButton(TabLikeButtonText.Instance.GetDataDescriptionByCode(24));

            // Charts
            Charter.ChartData chartData = new Charter.ChartData();
            CHART_List.CurrentMarkerDataEvent += new ZedGraph.MarkersDeltaChangedEvent(CurrentMarkerDataEventReceiver);

            chartData.IsPropertiesEnabled = false;
            CHART_List.InitChartContainer(chartData);

            // Two chart containers are created, both with their properties disabled.
            chartData = new Charter.ChartData();
            chartData.IsPropertiesEnabled = false;
            CHART_List.InitChartContainer(chartData);
            CHART_List.GraphParent = "Identification";

            // The page stays disabled until Connect is called.
            this.IsEnabled = false;

            // run identification
            m_RunIdentification = new IdentificationLib.RunIdentification();
            m_RunIdentification.StoppedEvent += new SimpleEvent(StoppedEventHandler);
            m_RunIdentification.IdentificationEndedEvent += new IdentificationLib.IdentificationConclusionEvent(IdentificationEndedEventHandler);
            m_RunIdentification.StartOneFrequencyHandlingEvent += new SimpleEvent(StartOneFrequencyHandlingEventHandler);
            m_RunIdentification.OneFrequencyHandledEvent += new SimpleEvent(OneFrequencyHandledEventHandler);
            m_RunIdentification.CycleHandledEvent += new SimpleEvent(CycleHandledEventHandler);
            m_RunIdentification.StartNewCycleEvent += new SimpleEvent(StartNewCycleEventHandler);
            
            // The stop button is enabled only while a run is active.
            m_Ident_Identification.EnableStopButton(false);

            // Load default setup file
            LoadDefaultFile();
        }
        #endregion

        #region Interface Methods
        /// <summary>
        /// Enable the identification tab (called when program starts communication)
        /// </summary>
        public void Connect()
        {
            int currentConnIdx = Communication.ConnHandlerList.Instance.CurrentConnectionIndex;
            Communication.CommHandler cmnHndlr = Communication.ConnHandlerList.Instance.GetConnection(currentConnIdx);

            // With no current connection, the page stays disabled.
            if (cmnHndlr == null)
            {
                return;
            }

            this.Focus();

            this.m_Ident_Identification.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action
            (
                delegate()
                {
                    m_Ident_Identification.Connect();
                }
            ));

            this.m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action
            (
                delegate()
                {
                    m_Terminal.Connect();
                }
            ));
            this.IsEnabled = true;
        }

        /// <summary>
        /// Disable the page (called when program stops communication)
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            this.m_Ident_Identification.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action
            (
                delegate()
                {
                    m_Ident_Identification.Disconnect(false);
                }
            ));
            this.m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action
            (
                delegate()
                {
                    m_Terminal.Disconnect(false);
                }
            ));

            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action
            (
                delegate()
                {
                    this.IsEnabled = false;
                }
            ));
           
        }

        /// <summary>
        /// Checks is the exit page is allowed
        /// </summary>
        /// <returns>Is the exit page allowed</returns>
        public bool IsCanExitPage()
        {
            // check if identification is running 
            if (m_IsInIdentification)
            {
                // Confirming the quit stops the run, and the page may then be left.
                bool confirmQuit = ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16),
                                                                        MessBoxShowData.Instance.GetDataDescriptionByCode(60),
                                                                        EDialogTheme.ERROR, "Yes", "No", false);
                if (confirmQuit)
                {
                    m_RunIdentification.StopIdentification();
                    return true;
                }
                else
                {   // not quit
                    return false;
                }
            }
            else
            {
                // Leaving the page when no run is active disconnects the identification and
                // terminal pages.
                this.m_Ident_Identification.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action
                (
                    delegate()
                    {
                        m_Ident_Identification.Disconnect(false);
                    }
                ));
                this.m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action
                (
                    delegate()
                    {
                        m_Terminal.Disconnect(false);
                    }
                ));

                return true;
            }
        }

        /// <summary>
        /// Checks is the need to save the graph data 
        /// </summary>
        /// <returns>true - need to save data</returns>
        public bool IsDataChanged()
        {
            return false;
        }

        /// <summary>
        /// Close all resources, save on file setting and exit application. Called when main form is closed
        /// </summary>
        public void Close()
        {
            this.m_Ident_Identification.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action
            (
                delegate()
                {
                    m_Ident_Identification.Disconnect(false);
                }
            ));
            this.m_Terminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action
            (
                delegate()
                {
                    m_Terminal.Disconnect(false);
                }
            ));

            // The default file is saved on close, so the settings are reloaded on the next start.
            SaveDefaultFile();
        }

        /// <summary>
        /// Check if communication is allowed
        /// </summary>
        /// <returns>true - allowed to communicate</returns>
        public bool IsAllowedConnected()
        {
            return true;
        }

        /// <summary>
        /// Check if to show communication combo + refresh button
        /// </summary>
        /// <returns>true - show combo and button</returns>
        public bool DoShowCommunicationCombo()
        {
            return true;
        }

        /// <summary>
        /// Check if to hide the general buttons from main form when this page is active
        /// </summary>
        /// <returns>true - show buttons, false - hide buttons</returns>
        public bool DoShowGeneralButtons()
        {
            return true;
        }

        /// <summary>
        /// Check if to show axis combo
        /// </summary>
        /// <returns>true - show axis combo</returns>
        public bool DoShowAxisCombo()
        {
            return true;
        }

        /// <summary>
        /// Called when the axis is changed
        /// </summary>
        /// <param name="axis"></param>
        public void AxisChanged(string axis)
        {
            // The axis is passed to every page that uses it. Auto design then reconnects so that
            // it picks up the new axis.
            m_Ident_Identification.Axis = axis;
            m_Ident_Management.Axis = axis;
            m_Ident_Auto_Design.Axis = axis;
            this.m_Ident_Auto_Design.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action
            (
                delegate()
                {
                    m_Ident_Auto_Design.Connect();
                }
            ));
            m_Axis = axis;
        }

        /// <summary>
        /// Called when the group is changed - Cascade/Serial
        /// </summary>
        /// <param name="newView"></param>
        public void ViewChanged(string newView)
        {
            // no need
        }

        /// <summary>
        /// Called when the identification page wants to get what to do when communication error from other panel
        /// </summary>
        /// <returns>true - do handle but continue. false - do not handle the error after one time</returns>
        public bool CynevexWindoDoHandleCommunicationError()
        {
            // The identification page has to handle communication error from identification page
            return true;
        }
        #endregion

        #region File Handling
        /// <summary>
        /// Load setup default file without over writing dialog
        /// </summary>
        private void LoadDefaultFile()
        {
            string fullFileName = SettingsHandler.Instance.GetSettingsData("ApplicationData_Path");
            // The path setting is concatenated directly with the file name, so it must end with a
            // directory separator.
            fullFileName += "IdentificationDefaultData.ais";

            // check if file exist
            if (!System.IO.File.Exists(fullFileName))
            {
                return;
            }

            IdentificationLib.GeneralSetupData setupData;
            IdentificationLib.ProtectionsData protectionsData;
            List<IdentificationLib.ExcitationTableData> excitationTableData;
            IdentificationLib.AutomationData automationData;
            IdentificationLib.ReadWriteAisFile readWriteAisFile = new IdentificationLib.ReadWriteAisFile();
            readWriteAisFile.Read(fullFileName, out setupData, out protectionsData, out excitationTableData, out automationData);

            m_Ident_Setup.SetSetupData(setupData);
            m_Ident_Setup.SetProtectionsData(protectionsData);
            m_Ident_ExcitationTable.SetExcitationTableData(excitationTableData);
            m_Ident_Automations.SetAutomationData(automationData);
        }

        /// <summary>
        /// Save setup default file without over writing dialog
        /// </summary>
        private void SaveDefaultFile()
        {
            // file name
            string fullFileName = SettingsHandler.Instance.GetSettingsData("ApplicationData_Path");
            fullFileName += "IdentificationDefaultData.ais";

            // get data
            IdentificationLib.GeneralSetupData setupData = m_Ident_Setup.GetSetupData();
            IdentificationLib.ProtectionsData protectionsData = m_Ident_Setup.GetProtectionsData();
            IdentificationLib.AutomationData automationData = m_Ident_Automations.GetAutomationData();
            List<IdentificationLib.ExcitationTableData> excitationTableData = null;

            // An invalid excitation table silently skips saving the default file, so the file on
            // disk keeps its previous content.
            try
            {
                excitationTableData = m_Ident_ExcitationTable.GetExcitationTableData();
            }
            catch (IdentificationLib.Ident_ExcitationTable_InvalidTableValue)
            {
                return;
            }

            IdentificationLib.ReadWriteAisFile readWriteAisFile = new IdentificationLib.ReadWriteAisFile();
            readWriteAisFile.Write(fullFileName, setupData, protectionsData, excitationTableData, automationData);
        }

        #endregion

        #region Events Handlers
        /// <summary>
        /// Handles the tab buttons union events
        /// </summary>
        /// <param name="sender">Button pressed</param>
        /// <param name="e">String describe the button</param>
        private void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {
            // if in identification, don't allow to chage tab
            if (m_IsInIdentification)
            {
                return;
            }

            // save setup file
            if ((FRAM_Main.Content == m_Ident_Setup) || (FRAM_Main.Content == m_Ident_ExcitationTable))
            {
                SaveDefaultFile();
            }

            // The tab captions differ by language, so each switch matches the caption text of one
            // language only. A caption that matches neither switch leaves the frame unchanged.
            if (TabLikeButtonText.Instance.TabLikeButtonTextIsEnglish)
            {
                switch (e.Message)
                {
                    case "Identification":
                        FRAM_Main.Navigate(m_Ident_Identification);
                        break;
                    case "Setup":
                        FRAM_Main.Navigate(m_Ident_Setup);
                        break;
                    case "Excit. table":
                        FRAM_Main.Navigate(m_Ident_ExcitationTable);
                        break;
                    case "Auto-iden":
                        FRAM_Main.Navigate(m_Ident_Automations);
                        break;
                    case "Auto-Design":
                        FRAM_Main.Navigate(m_Ident_Auto_Design);
                        break;
                    case "Management":
                        {
                            FRAM_Main.Navigate(m_Ident_Management);
                        } 
                        break;
                    case "Terminal":
                        {
                            FRAM_Main.Navigate(m_Terminal);
                        }
                        break;
                }
            }

            if (!TabLikeButtonText.Instance.TabLikeButtonTextIsEnglish)
            {
                switch ((string)e.Message)
                {
                    case "辨识":
                        FRAM_Main.Navigate(m_Ident_Identification);
                        break;
                    case "设置":
                        FRAM_Main.Navigate(m_Ident_Setup);
                        break;
                    case "激励表":
                        FRAM_Main.Navigate(m_Ident_ExcitationTable);
                        break;
                    case "优化设置":
                        FRAM_Main.Navigate(m_Ident_Automations);
                        break;
                    case "自动辨识":
                        FRAM_Main.Navigate(m_Ident_Auto_Design);
                        break;
                    case "管理":
                        {
                            FRAM_Main.Navigate(m_Ident_Management);
                        }
                        break;
                    case "终端":
                        {
                            FRAM_Main.Navigate(m_Terminal);
                        }
                        break;
                }

            }
        }

        #region Management Events
        /// <summary>
        /// Called when the management ask to save file
        /// </summary>
        /// <param name="sender">The manag</param>
        /// <param name="e"></param>
        private void ManagementSaveFileEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // currently not supported
        }
        #endregion
        #region Terminal Events
        /// <summary>
        /// Called when communication handle all turn off the motor data. When finished the "all motors off"
        /// button is enabled
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AllMotorsOffEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // communication handle turn off the motors - enable "all motors off" button to enable sending another "all motors off"
            Action a = delegate
            {
                this.IsEnabled = true;
            };
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, a);
        }

        /// <summary>
        /// Called when error has occured when communication handle all turn off the motor data. When finished the 
        /// "all motors off" button is enabled
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AllMotorsOffErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            Action a = delegate
            {
                this.IsEnabled = true;
            };
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, a);
        }

        /// <summary>
        /// Called when "all motors off" button has been preessed. The AllMotorsOff button is disabled
        /// to prevent multiple clicked before the process is done
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AllMotorsOffPressedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // communication handle turn off the motors - disable "all motors off" button to prevent another send of the command
            Action a = delegate
            {
                this.IsEnabled = false;
            };
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, a);
        }

        #endregion
        #region Setup and Excitation Table events
        /// <summary>
        /// Handle the setup setting file save button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveSetupDataEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // open dialog box for file save
            System.Windows.Forms.SaveFileDialog dlg = new SaveFileDialog();

            dlg.Filter = "Calveza Identification Setup file|*.ais";
            try
            {
                // The dialog opens in the IDEN folder under the application base directory.
                dlg.InitialDirectory = System.AppDomain.CurrentDomain.BaseDirectory
                                       + "IDEN\\";
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
                // do nothing
            }

            DialogResult result = dlg.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // set default setup directory
            string directoryName = System.IO.Path.GetDirectoryName(dlg.FileName);
            // The chosen directory is stored as the setup start directory.
            SettingsHandler.Instance.SetSettingsData("IdentificationSetup_StartDirectory", directoryName);

            string fileName = dlg.FileName;

            IdentificationLib.GeneralSetupData setupData = m_Ident_Setup.GetSetupData();
            IdentificationLib.ProtectionsData protectionsData = m_Ident_Setup.GetProtectionsData();
            IdentificationLib.AutomationData automationData = m_Ident_Automations.GetAutomationData();
            List<IdentificationLib.ExcitationTableData> excitationTableData = null;

            try
            {
                excitationTableData = m_Ident_ExcitationTable.GetExcitationTableData();
            }
            catch (IdentificationLib.Ident_ExcitationTable_InvalidTableValue exception)
            {
                // show dialog with the massage
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16),
                                                            exception.Message,
                                                            EDialogTheme.ERROR, "", "", false);
                return;
            }

            IdentificationLib.ReadWriteAisFile readWriteAisFile = new IdentificationLib.ReadWriteAisFile();
            readWriteAisFile.Write(fileName, setupData, protectionsData, excitationTableData, automationData);

        }


        /// <summary>
        /// Handle the setup setting file load button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoadSetupDataEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // open dialog box for file load
            System.Windows.Forms.OpenFileDialog dlg = new OpenFileDialog();

            dlg.Filter = "Calveza Identification Setup file|*.ais";
            try
            {
                dlg.InitialDirectory = System.AppDomain.CurrentDomain.BaseDirectory
                                       + "IDEN\\";
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
                // do nothing
            }

            DialogResult result = dlg.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            string fileName = dlg.FileName;

            IdentificationLib.GeneralSetupData setupData;
            IdentificationLib.ProtectionsData protectionsData;
            List<IdentificationLib.ExcitationTableData> excitationTableData;
            IdentificationLib.AutomationData automationData;

            IdentificationLib.ReadWriteAisFile readWriteAisFile = new IdentificationLib.ReadWriteAisFile();
            // All four data groups from the file replace the current values on the pages.
            readWriteAisFile.Read(fileName, out setupData, out protectionsData, out excitationTableData, out automationData);

            m_Ident_Setup.SetSetupData(setupData);
            m_Ident_Setup.SetProtectionsData(protectionsData);
            m_Ident_ExcitationTable.SetExcitationTableData(excitationTableData);
            m_Ident_Automations.SetAutomationData(automationData);

        }
        #endregion

        #region Identification Handler Events
        /// <summary>
        /// Start building identification (C#)
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="e">not used</param>
        private void ExecuteIdentificationEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // clear chart
            ClearFile();

            // Set before validation so that TAB_Buttons_Clicked and IsCanExitPage treat the page
            // as busy. Every early return below must clear it again, either directly or through
            // EndRun.
            m_IsInIdentification = true;

            // get motor identification data
            IdentificationLib.GeneralSetupData setupData = m_Ident_Setup.GetSetupData();

            // get protections data
            IdentificationLib.ProtectionsData protectionsData = m_Ident_Setup.GetProtectionsData();

            // get automation data
            IdentificationLib.AutomationData automationData = m_Ident_Automations.GetAutomationData();

            // get excitation table
            List<IdentificationLib.ExcitationTableData> excitationTableData = null;

            try
            {
                excitationTableData = m_Ident_ExcitationTable.GetExcitationTableData();
            }
            catch (IdentificationLib.Ident_ExcitationTable_InvalidTableValue exception)
            {
                // show dialog with the massage
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16),
                                                            exception.Message,
                                                            EDialogTheme.ERROR, "", "", false);
                // The table failed validation before any run state was changed, so only the flag
                // and the status display are reset.
                m_IsInIdentification = false;
                m_Ident_Identification.ClearRun();
                return;
            }

            // check excitation table
            if (excitationTableData == null || excitationTableData.Count == 0)
            {
                EndRun();
                return;
            }

            // Fewer than 2 periods to analyze, or no setup data at all, is rejected.
            if (setupData == null || setupData.NumberOfPeriodsToAnalyze < 2)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16),
                                                        MessBoxShowData.Instance.GetDataDescriptionByCode(61),
                                                        EDialogTheme.ERROR, "", "", false);
                EndRun();
                return;
            }

            // At least 25 points per period are required.
            if (setupData.NumberOfPoitsPerPeriod < 25)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16),
                                                        MessBoxShowData.Instance.GetDataDescriptionByCode(62),
                                                        EDialogTheme.ERROR, "", "", false);
                EndRun();
                return;
            }

            // Handle same graph
            // if the checkbox wasn't checked before and right now it is
            if (m_Ident_Identification.IsAppendToOldARFFile && !m_IsAppend)
            {
                m_IsAppend = true;

                if (m_Ident_Management.GraphFileName == "")
                {
                    // reset old counter values
                    m_FileReUsesCounter = 0;
                }
                else
                {
                    // set new counter value
                    try
                    {
                        m_FileReUsesCounter = GetLastIdentificationNumberFromFile();
                    }
                    catch (Exception exception)
                    {
                        ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16),
                                                                    exception.Message,
                                                                    EDialogTheme.ERROR, "", "", false);
                        m_IsAppend = false;
                        EndRun();
                        return;
                    }

                    // Verifiy counter
                    if (m_FileReUsesCounter > 5)
                    {
                        ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16),
                                                                    MessBoxShowData.Instance.GetDataDescriptionByCode(63),
                                                                    EDialogTheme.ERROR, "", "", false);
                        m_IsInIdentification = false;
                        return;
                    }
                }
            }
            // Checkbox not checked
            else if (!m_Ident_Identification.IsAppendToOldARFFile)
            {
                m_IsAppend = false;
                m_FileReUsesCounter = 0;
            }
            // Keep using same graph
            // Checkbox checked and not the first click
            else
            {
                // Each further appended run adds one to the counter. If the run ends with an
                // error, IdentificationEndedEventHandler takes the increment back.
                m_FileReUsesCounter++;

                if (m_FileReUsesCounter > 5)
                {
                    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16),
                                                                MessBoxShowData.Instance.GetDataDescriptionByCode(63),
                                                                EDialogTheme.ERROR, "", "", false);
                    m_IsInIdentification = false;
                    return;
                }
            }

            
            // All the UI updates and the start call run on the page dispatcher. Invoke is
            // synchronous, so this handler returns only after Start has been called.
            Action a = delegate
            {
                // set the steps number of the progress bar
                m_Ident_Identification.SetProgressBarStepsNumber(excitationTableData.Count);
                m_Ident_Identification.ShowStatusBar();

                // handle automations
                if (automationData.AutomaticFrequencyGrid)
                {
                    m_Ident_Identification.TotalNumberOfCycles = automationData.AdditionalCycle + 1;
                }
                else
                { // if automatic frequency grid is not check it means one cycle
                    m_Ident_Identification.TotalNumberOfCycles = 1;
                }

                // disable frames
                EnableTabs(false);

                // set amplitude data
                m_Ident_Identification.MaxAmplitude = setupData.MaximalExcitationAmplitude.ToString();
                m_Ident_Identification.MinAmplitude = setupData.MinimalExcitationAmplitude.ToString();

                // enable/disable buttons
                m_Ident_Identification.EnableBegineButton(false);
                m_Ident_Identification.EnableStopButton(true);

                // run identification
                m_RunIdentification.Start(m_Axis, setupData, protectionsData,
                                          excitationTableData, automationData,
                                          m_Ident_Identification.IsAppendToOldARFFile, m_Ident_Management.GraphFileName,
                                          m_FileReUsesCounter);

            };

            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, a);
        }

        /// <summary>
        /// Called when the pause continue button is pressed (toggle)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PauseContinueButtonPressedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            m_RunIdentification.PauseContinueIdentification();
        }

        /// <summary>
        /// Called when the identification is stopped/
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StopButtonPressedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            m_RunIdentification.StopIdentification();
        }

        /// <summary>
        /// Called when checkbox was clicked (Keep previous data)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewResultFileCheckedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            // Toggling the checkbox forces the next run to recount the groups from the file.
            m_IsAppend = false;
            m_FileReUsesCounter = 0;
        }

        /// <summary>
        /// Stopped event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StoppedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            // set is in identification to false
            m_IsInIdentification = false;
            
            // Restores the idle state of the buttons and tabs after a stop.
            Action a = delegate
            {
                // enable tabs
                EnableTabs(true);
                // enable/disable buttons
                m_Ident_Identification.EnableBegineButton(true);
                m_Ident_Identification.EnableStopButton(false);
                m_Ident_Identification.ClearRun();
            };

            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, a);
        }

        /// <summary>
        /// Conclusion event handler - continue identification process
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IdentificationEndedEventHandler(object sender, IdentificationLib.IdentificationConclusion_EventArgs e)
        {
            // set is in idnetification to false
            m_IsInIdentification = false;

            // A run that fails does not use up an append slot, so the next attempt reuses the same
            // number.
            if (m_RunIdentification.IsEndedWithError)
            {
                m_FileReUsesCounter--;
            }
            
            // handle
            Action a = delegate
            {
                // enable tabs
                EnableTabs(true);
                // enable/disable buttons
                m_Ident_Identification.EnableBegineButton(true);
                m_Ident_Identification.EnableStopButton(false);

                // update the graph file name
                if (!m_Ident_Identification.IsAppendToOldARFFile || m_Ident_Management.GraphFileName == "")
                {
                    m_Ident_Management.GraphFileName = e.GraphFile;
                }

                // clear status bar
                m_Ident_Identification.ClearRun();

                // update the table with the excitation table data
                m_Ident_ExcitationTable.SetExcitationTableData(e.ExcitationTableDataList);
                // load file
                LoadGraphFile(m_Ident_Management.GraphFileName);
            };

            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, a);
        }

        /// <summary>
        /// Start one frequency handling event handler - update status with the current state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartOneFrequencyHandlingEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // The message is expected as "frequency|amplitude". With no '|' in it, splittedStr[1]
            // throws inside the dispatcher call.
            char[] delimiterChars = { '|' };
            string[] splittedStr = e.Message.Split(delimiterChars);

             this.m_Ident_Identification.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action
            (
                delegate()
                {
                    m_Ident_Identification.ExcitationFrequency = splittedStr[0];
                    m_Ident_Identification.ExcitationAmplitude = splittedStr[1];
                }
            ));
        }

        /// <summary>
        /// One frequency handling event handler - update progress bar status
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OneFrequencyHandledEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_Ident_Identification.MoveProgressBarOn();
        }

        /// <summary>
        /// Cycle handled event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CycleHandledEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_Ident_Identification.ShowStatusBar();
            
        }

        /// <summary>
        /// New cycle event handler - set new progress bar steps number
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartNewCycleEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            int excitationTableSize;
            // If the message does not parse, the steps number becomes 0.
            int.TryParse(e.Message, out excitationTableSize);
            m_Ident_Identification.SetProgressBarStepsNumber(excitationTableSize);
            m_Ident_Identification.StartCycle();
        }

        /// <summary>
        /// Error run event hadler (from identification handler)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ErrorHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_Ident_Identification.ClearRun();
        }
        #endregion

        #region Management Events
        /// <summary>
        /// Load graph from file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoadGraphFromFileEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            LoadGraphFile(e.Message);
        }

        /// <summary>
        /// Load grpah
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoadGraphEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.CHART_List.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action
            (
                delegate()
                {
                    // The management load shows the charts ordered OneOutOfFour.
                    CHART_List.ChartsOrder = Charter.ChartListPropertiesHandler.ChartsOrder.Matrix;
                    CHART_List.InitiateCharts();
                    CHART_List.SetChartConnected();
                }
            ));
        }

        /// <summary>
        /// Add graph vertical markers
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddVerticalMarkersEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Vertical markers are set on the chart with index 0.
            CHART_List.SetVerticalMarkers(0);
        }

        /// <summary>
        /// Current markers data event receiver
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentMarkerDataEventReceiver(object sender, ZedGraph.MarkersDeltaChanged_EventArgs e)
        {
            m_Ident_Auto_Design.CurrentMarkerDataChanged(sender, e);
        }

      
        #endregion
        #endregion

        #region Methods
        /// <summary>
        /// Enable/Disable all the tabs in the page (except the main tab)
        /// </summary>
        /// <param name="isEnabled">Enable/Disable</param>
        private void EnableTabs(bool isEnabled)
        {
            // The identification, automation, auto-design and terminal pages are not disabled
            // here.
            m_Ident_ExcitationTable.IsEnabled = isEnabled;
            m_Ident_ExcitationTable.EnableTable(isEnabled);
            
            this.m_Ident_Setup.IsEnabled = isEnabled;
            this.m_Ident_Management.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Used to end identification - when error has occured
        /// </summary>
        private void EndRun()
        {
            // set is in identification to false
            m_IsInIdentification = false;

            // handle
            Action a = delegate
            {
                EnableTabs(true);
                // enable/disable buttons
                m_Ident_Identification.EnableBegineButton(true);
                m_Ident_Identification.EnableStopButton(false);
                m_Ident_Identification.ClearRun();
            };

            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, a);
        }

        /// <summary>
        /// Return the new file identification biggest number
        /// For example in the file there are 4 ibnfo groups Gain_1-4
        /// this method return 4
        /// </summary>
        /// <returns></returns>
        private int GetLastIdentificationNumberFromFile()
        {
            // Stays 0 when the first search (Gain_1) fails, or when the file text is one character
            // or shorter and the loop never runs.
            int counter = 0;

            // Reads the whole graph file into memory. An exception from the reader escapes to the
            // caller, which is ExecuteIdentificationEventHandler.
            System.IO.StreamReader readFile = new System.IO.StreamReader(m_Ident_Management.GraphFileName);
            string fileDataString = readFile.ReadToEnd();
            readFile.Close();

            // Scans Gain_1, Gain_2, ... and stops at the first missing index, so the result is the
            // count of consecutive groups from 1. For example, a file holding Gain_1 to Gain_4
            // returns 4, because the search for Gain_5 fails. IndexOf matches substrings, so
            // Gain_1 is also found inside Gain_10. If every index up to the string length is
            // present, the loop ends without a break and the result stays 0.
            for (int i = 1; i < fileDataString.Length; i++)
            {
                int index = fileDataString.IndexOf("Gain_" + i);

                if (index < 0)
                {
                    counter = i - 1;
                    break;
                }
            }

            return counter;
        }

        /// <summary>
        /// Load a graph file
        /// </summary>
        /// <param name="filePath">File name whole path to load</param>
        private void LoadGraphFile(string filePath)
        {
            // A null or empty path means there is no graph to show, so nothing is loaded.
            if (filePath == null || filePath == "")
            {
                return;
            }

            List<Charter.ChartDataSource> DataSourceList = null;
            List<Charter.ChartData> ChartDataList = null;
            Charter.UploadedDataHeader uploadedDataHeader = null;
            Charter.ChartListPropertiesHandler.ChartsOrder chartOrder = Charter.ChartListPropertiesHandler.ChartsOrder.Matrix;
            Charter.GraphAboutData aboutData = new Charter.GraphAboutData();
            Charter.GraphFileHandler fileHandler = new Charter.GraphFileHandler();
            // The file handler fills the lists by ref. The foreach below assumes ChartDataList was
            // set, so it fails on null.
            fileHandler.ReadFile(filePath, ref uploadedDataHeader, ref ChartDataList, ref DataSourceList, ref chartOrder, ref aboutData);

            // save data in the central location
            string graphParent = "Identification";
            // All graph data for this page is kept under the "Identification" key, matching
            // CHART_List.GraphParent set in the constructor.
            if (!Charter.LoadedGraphsData.Instance.IsContains(graphParent))
            {
                Charter.LoadedGraphsData.Instance.Add(graphParent, new Charter.LoadedGraphsData.GraphData());
            }


            foreach (Charter.ChartData chData in ChartDataList)
            {
                chData.IsPropertiesEnabled = false;
            }
            
            Charter.LoadedGraphsData.Instance[graphParent].UploadedDataHeader = uploadedDataHeader;
            Charter.LoadedGraphsData.Instance[graphParent].DataSourceList = DataSourceList;
            Charter.LoadedGraphsData.Instance[graphParent].ChartDataList = ChartDataList;
            Charter.LoadedGraphsData.Instance[graphParent].GraphAboutData = aboutData;

            this.CHART_List.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action
            (
                delegate()
                {
                    CHART_List.ChartsOrder = chartOrder;
                    CHART_List.InitiateCharts();
                    CHART_List.SetChartConnected();
                }
            ));

            // Load the table
            this.m_Ident_Management.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Input,
            new Action
            (
                delegate()
                {
                    m_Ident_Management.LoadTable();
                }
            ));
        }

        /// <summary>
        /// Clear graph and table
        /// </summary>
        public void ClearFile()
        {
            // clear graph data
            this.CHART_List.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action
            (
                delegate()
                {
                    CHART_List.ClearCharts();
                }
            ));

            // clear management file name
            this.m_Ident_Management.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action
            (
                delegate()
                {
                    m_Ident_Management.ClearFile();
                }
            ));
        }
        #endregion

    }
}
