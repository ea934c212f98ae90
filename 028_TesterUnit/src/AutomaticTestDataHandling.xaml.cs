/*
 * Implements a WPF user control that gathers the settings for an automatic test run: technician, a
 * three-part serial number, driver burn-in time, burn file package, report directory and the
 * RS-232 and CAN connections. Initiate fills the technician list from Technicians.txt and the
 * connection lists from ConnHandlerList, then ReadData restores the last values kept by
 * SettingsHandler; SaveData writes them back. The string property getters read their control
 * through its Dispatcher, and only the BurnFilesPack and ReportFileDirectory setters write through
 * it; the other setters touch the control directly. IsAllDataInserted checks the fields in a fixed
 * order, and GetBurnFile parses the chosen .pac file into the boot, firmware and FPGA paths
 * exposed by BootFile, FirmwareFile and FpgaFile.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;

using Communication;
using GeneralServicesForTools;
using SelneNia;

namespace TesterUnit
    {
    /// <summary>
    /// Interaction logic for AutomaticTestDataHandling.xaml
    /// </summary>
    public partial class AutomaticTestDataHandling : UserControl
    {
        //------------------------------------------------------------------------------------
        public class AutomaticTestDataHandling_InvalidBurnFilePackage_Exception: Exception { }
        /// <summary>
        /// Full paths filled by GetBurnFile, each built as the package folder plus a backslash plus
        /// the name from the package line; they stay null until a matching line has been parsed,
        /// and the public setters can overwrite them.
        /// </summary>
        private string m_BootFile = null;
        private string m_FirmwareFile = null;
        private string m_FpgaFile = null;
        //------------------------------------------------------------------------------------
        public AutomaticTestDataHandling()
        {
            InitializeComponent();
        }
        //------------------------------------------------------------------------------------
        public void Initiate()
        {
            // The barcode button stays disabled; its click handler has an empty body.
            BTN_SerialNumberBarcode.IsEnabled = false;

            GetTechniciansList();
            SetCommunicationComboBox();
            // ReadData runs after the lists are filled; it restores only the text fields, not the
            // technician or connection selections.
            ReadData();
        }
        //------------------------------------------------------------------------------------
        public void SetCommunicationComboBox()
        {
            // Clearing first keeps repeated calls from adding every connection again.
            CBOX_SelectRs232Connection.Items.Clear();
            CBOX_SelectCanConnection.Items.Clear();

            // The placeholder sits at index 0 of both lists, and the validators compare against
            // this exact text to decide that no connection was chosen.
            CBOX_SelectRs232Connection.Items.Add("Disconnected...");
            CBOX_SelectCanConnection.Items.Add("Disconnected...");

            // Null entries are skipped, and connections of any type other than RS_232 or CAN
            // appear in neither list.
            for (int i = 0; i < ConnHandlerList.Instance.NumOfConnections; i++)
                {
                CommHandler conn = ConnHandlerList.Instance.GetConnection(i);
                if (conn != null)
                    {
                    if (conn.CommType == CommHandler.CommTypes.RS_232)
                        CBOX_SelectRs232Connection.Items.Add(conn.ConnectionData.ToString());
                    else if (conn.CommType == CommHandler.CommTypes.CAN)
                        CBOX_SelectCanConnection.Items.Add(conn.ConnectionData.ToString());
                    }
                }

            // Index 0 is the placeholder, so IsAllDataInserted fails until the user picks a real
            // connection.
            CBOX_SelectRs232Connection.SelectedIndex = 0;
            CBOX_SelectCanConnection.SelectedIndex = 0;
        }
        // ------------------------------------------------------------------
        private void GetFileData(string fileLine, ref string fileType, ref string filePath)
        {
            // On null input fileType and filePath are left as the caller passed them; GetBurnFile
            // passes nulls, so the line is then rejected.
            if (fileLine == null)
                return;

            // Only the first colon splits the line, so a path that itself contains a colon is kept
            // whole in filePath.
            int colonIndex = fileLine.IndexOf(":");
            if (colonIndex < 0)
                {
                fileType = null;
                filePath = null;
                return;
                }

            fileType = fileLine.Substring(0, colonIndex);
            // Skips the colon and one more character, normally a space: "BOOT: boot.bin" gives
            // "BOOT" and "boot.bin". A line ending right after the colon puts the start index past
            // the end, so Substring throws.
            filePath = fileLine.Substring(colonIndex + 2);
        }
        // ------------------------------------------------------------------
        public void GetBurnFile()
        {
            // With no package chosen nothing is parsed, and the three path fields keep whatever
            // they held before.
            if (TBOX_BurnFilesPack.Text == "")
                return;

            // The constructor throws if the path does not exist.
            StreamReader bpStreamReader = new StreamReader(TBOX_BurnFilesPack.Text);
            // Entries in the package are relative to the folder that holds the .pac file.
            string burnPackageFolder = System.IO.Path.GetDirectoryName(TBOX_BurnFilesPack.Text);
            string lineString = bpStreamReader.ReadLine();
            while (lineString != null)
                {
                string fileType = null;
                string filePath = null;

                GetFileData(lineString, ref fileType, ref filePath);
                // Any line without a colon, including a blank line, aborts with the package
                // exception; fields set from earlier lines keep their new values.
                if (fileType == null || filePath == null)
                    throw new AutomaticTestDataHandling_InvalidBurnFilePackage_Exception();

                // Type names match in any case; unknown types are ignored, and if a type repeats,
                // the later line wins.
                if (fileType.ToUpper() == "BOOT")
                    m_BootFile = burnPackageFolder + '\\' + filePath;
                else if (fileType.ToUpper() == "FIRMWARE")
                    m_FirmwareFile = burnPackageFolder + '\\' + filePath;
                else if (fileType.ToUpper() == "FPGA")
                    m_FpgaFile = burnPackageFolder + '\\' + filePath;

                lineString = bpStreamReader.ReadLine();
                }
        }
        //------------------------------------------------------------------------------------
        private void GetTechniciansList()
        {
            // The relative name is resolved against the process's current directory.
            if (!System.IO.File.Exists("Technicians.txt"))   // In case there is no file, just return.
                return;

            System.IO.StreamReader technFileStreamReader = null;
            technFileStreamReader = new System.IO.StreamReader("Technicians.txt");

            string lineString = technFileStreamReader.ReadLine();
            while (lineString != null)
                {
                // Each line of the file becomes one list entry, blank lines included.
                CBOX_Technician.Items.Add(lineString);

                lineString = technFileStreamReader.ReadLine();
                }

            CBOX_Technician.SelectedIndex = 0;
        }

        public string Technician
            {
            get
                {
                string retStr = "";
                // Dispatcher.Invoke is synchronous, so retStr is assigned before the getter
                // returns.
                CBOX_Technician.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    retStr = CBOX_Technician.Text;
                }));

                return retStr;
                }
            set
                {
                // The setter writes the control directly, so it must run on the UI thread.
                CBOX_Technician.Text = value;
                }
            }
        public string BurnFilesPack
            {
            get
                {
                string retStr = "";
                TBOX_BurnFilesPack.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    retStr = TBOX_BurnFilesPack.Text;
                }));

                return retStr;
                }
            set
                {
                // After setting the text, the caret is placed at the end and focus moves on to the
                // next control.
                TBOX_BurnFilesPack.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    TBOX_BurnFilesPack.Text = value;
                    TBOX_BurnFilesPack.Focus();
                    TBOX_BurnFilesPack.SelectionStart = TBOX_BurnFilesPack.Text.Length;
                    TBOX_BurnFilesPack.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }));
                }
            }
        public string SerialNumber
            {
            get
                {
                // Joins the three boxes with hyphens: "AB", "12", "0007" gives "AB-12-0007". Even
                // with all boxes empty the result is "--", never an empty string.
                string retStr = "";

                TBOX_SerialNumber_1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    retStr += TBOX_SerialNumber_1.Text;
                }));
                retStr += "-";

                TBOX_SerialNumber_2.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    retStr += TBOX_SerialNumber_2.Text;
                }));
                retStr += "-";

                TBOX_SerialNumber_3.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    retStr += TBOX_SerialNumber_3.Text;
                }));

                return retStr;
                }
            set
                {
                // Splits on the first two hyphens. With no hyphen nothing changes; with one, only
                // the first box is set. The third box takes the rest, so "A-B-C-D" gives "A", "B"
                // and "C-D".
                string curStr = value;
                int index = curStr.IndexOf("-");
                if (index < 0)
                    return;

                string subStr = curStr.Substring(0, index);
                TBOX_SerialNumber_1.Text = subStr;

                curStr = curStr.Substring(index + 1);
                index = curStr.IndexOf("-");
                if (index < 0)
                    return;

                subStr = curStr.Substring(0, index);
                TBOX_SerialNumber_2.Text = subStr;

                curStr = curStr.Substring(index + 1);
                TBOX_SerialNumber_3.Text = curStr;
                }
            }
        public string BootFile
            {
                // Plain accessors over the fields filled by GetBurnFile.
                get { return m_BootFile; }
                set { m_BootFile = value; }
            }
        public string FirmwareFile
            {
                get { return m_FirmwareFile; }
                set { m_FirmwareFile = value; }
            }
        public string FpgaFile
            {
                get { return m_FpgaFile; }
                set { m_FpgaFile = value; }
            }
        public string ReportFileDirectory
            {
            get
                {
                string retStr = "";
                TBOX_ReportFileDirectory.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    retStr = TBOX_ReportFileDirectory.Text;
                }));

                return retStr;
                }
            set
                {
                // Like BurnFilesPack, but focus stays on the text box after the caret is moved to
                // the end.
                TBOX_ReportFileDirectory.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    TBOX_ReportFileDirectory.Text = value;
                    TBOX_ReportFileDirectory.Focus();
                    TBOX_ReportFileDirectory.SelectionStart = TBOX_ReportFileDirectory.Text.Length;
                }));
                }
            }
        public string DriverBurnInTime
            {
            get
                {
                string retStr = "";
                TBOX_DriverBurnInTime.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    retStr = TBOX_DriverBurnInTime.Text;
                }));

                return retStr;
                }
            set
                {
                // Written directly, so the caller must be on the UI thread.
                TBOX_DriverBurnInTime.Text = value;
                }
            }
        public string Rs232Communication
            {
            get
                {
                string retStr = "";
                CBOX_SelectRs232Connection.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    // Returns the shown text, which is "Disconnected..." while the placeholder is
                    // selected.
                    retStr = CBOX_SelectRs232Connection.Text;
                }));

                return retStr;
                }
            set
                {
                CBOX_SelectRs232Connection.Text = value;
                }
            }
        public string CanCommunication
            {
            get
                {
                string retStr = "";
                CBOX_SelectCanConnection.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    retStr = CBOX_SelectCanConnection.Text;
                }));

                return retStr;
                }
            set
                {
                CBOX_SelectCanConnection.Text = value;
                }
            }
        // ------------------------------------------------------------------
        private void BTN_ReportFileDirectoryBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            // The dialog opens at the folder last saved under this settings key.
            folderBrowserDialog.SelectedPath = SettingsHandler.Instance.GetSettingsData("BROWSE_ReportFileDerectory");

            System.Windows.Forms.DialogResult result = folderBrowserDialog.ShowDialog();

            if (result != System.Windows.Forms.DialogResult.OK)
                return;

            TBOX_ReportFileDirectory.Text = folderBrowserDialog.SelectedPath;
            // The chosen folder is stored and Save persists it at once.
            SettingsHandler.Instance.SetSettingsData("BROWSE_ReportFileDerectory", folderBrowserDialog.SelectedPath);

            SettingsHandler.Instance.Save();
        }
        private void BTN_BurnFilesPackageBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDlg = new System.Windows.Forms.OpenFileDialog();
            // Only files with the .pac extension are listed.
            openFileDlg.Filter = "Burn file package |" + "*.pac";
            try
            {
                // On first use the key does not exist yet; the exception is swallowed and the
                // dialog opens at its default folder.
                openFileDlg.InitialDirectory = SettingsHandler.Instance.GetSettingsData("AutomaticTestDataHandling_BurnFilesPackageBrowse_StartDirectory");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception) { }

            System.Windows.Forms.DialogResult result = openFileDlg.ShowDialog();

            if (result != System.Windows.Forms.DialogResult.OK)
                return;

            String startDir = System.IO.Path.GetDirectoryName(openFileDlg.FileName);
            // The folder is remembered for the next browse but not saved here; it is persisted
            // when Save is next called, for example from SaveData.
            SettingsHandler.Instance.SetSettingsData("AutomaticTestDataHandling_BurnFilesPackageBrowse_StartDirectory", startDir);

            TBOX_BurnFilesPack.Text = openFileDlg.FileName;
        }

        private void BTN_SerialNumberNext_Click(object sender, RoutedEventArgs e)
        {
            UInt32 serialNum = 0;
            // If parsing fails (empty, non-numeric or negative text), serialNum stays 0, so the
            // next number is 1, shown as "0001"; "0041" becomes "0042". D4 pads to at least four
            // digits, so 12345 stays "12345".
            UInt32.TryParse(TBOX_SerialNumber_3.Text, out serialNum);
            serialNum++;
            TBOX_SerialNumber_3.Text = serialNum.ToString("D4");
        }

        private void BTN_SerialNumberBarcode_Click(object sender, RoutedEventArgs e)
        {

        }
        // ------------------------------------------------------------------
        public string GetRs232CommDescription()
        {
            // Gives the same result as the Rs232Communication getter.
            string description = "";
            CBOX_SelectRs232Connection.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                description = CBOX_SelectRs232Connection.Text;
            }));

            return description;
        }
        // ------------------------------------------------------------------
        public string GetCanCommDescription()
        {
            string description = "";
            CBOX_SelectCanConnection.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                description = CBOX_SelectCanConnection.Text;
            }));

            return description;
        }
        // ------------------------------------------------------------------ 
        private bool IsSerialNumberValid()
        {
            // Only checks that each part is non-empty; the content is not checked.
            if (TBOX_SerialNumber_1.Text != "" && TBOX_SerialNumber_2.Text != "" && TBOX_SerialNumber_3.Text != "")
                return true;
            
            // Shows an error dialog whose header and text are looked up by code, then reports
            // failure.
            ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(46), 
                                                        MessBoxShowData.Instance.GetDataDescriptionByCode(184), 
                                                        EDialogTheme.ERROR,"","",false);
            return false;
        }
        // ------------------------------------------------------------------ 
        private bool IsDriverBurnInTimeValid()
        {
            // Any non-empty text passes; the value is not checked as a number here.
            if(TBOX_DriverBurnInTime.Text != "")
                return true;

            ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(46), 
                                                        MessBoxShowData.Instance.GetDataDescriptionByCode(185), 
                                                        EDialogTheme.ERROR,"","",false);
            
            return false;
        }
        // ------------------------------------------------------------------ 
        private bool IsBurnFilesPackValid()
        {
            // Only checks that a path was entered; whether the file exists or parses is not
            // checked until GetBurnFile runs.
            if(TBOX_BurnFilesPack.Text != "")
                return true;

            ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(46), 
                                                        MessBoxShowData.Instance.GetDataDescriptionByCode(186), 
                                                        EDialogTheme.ERROR,"","",false);
            return false;
        }
        // ------------------------------------------------------------------ 
        private bool IsReportFileDirectoryValid()
        {
            if(TBOX_ReportFileDirectory.Text != "")
                return true;

            ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(46), 
                                                        MessBoxShowData.Instance.GetDataDescriptionByCode(187), 
                                                        EDialogTheme.ERROR,"","",false);
            
            return false;
        }
        // ------------------------------------------------------------------ 
        private bool IsSelectRs232ConnectionValid()
        {
            // Anything other than the placeholder text counts as a chosen connection.
            if(CBOX_SelectRs232Connection.Text != "Disconnected...")
                return true;

            ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(46), 
                                                        MessBoxShowData.Instance.GetDataDescriptionByCode(188), 
                                                        EDialogTheme.ERROR,"","",false);
            
            return false;
        }
        // ------------------------------------------------------------------ 
        private bool IsSelectCanConnectionValid()
        {
            if(CBOX_SelectCanConnection.Text != "Disconnected...")
                return true;

            ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(46), 
                                                        MessBoxShowData.Instance.GetDataDescriptionByCode(189), 
                                                        EDialogTheme.ERROR,"","",false);
            
            return false;
        }
        // ------------------------------------------------------------------ 
        public bool IsAllDataInserted()
        {
            // Checks stop at the first failure, so the user sees a single dialog, for the earliest
            // missing field in this order; the technician is not checked.
            bool bRes = IsSerialNumberValid();
            if(!bRes)
                return false;

            bRes = IsDriverBurnInTimeValid();
            if(!bRes)
                return false;

            bRes = IsBurnFilesPackValid();
            if (!bRes)
                return false;

            bRes = IsReportFileDirectoryValid();
            if(!bRes)
                return false;

            bRes = IsSelectRs232ConnectionValid();
            if(!bRes)
                return false;

            bRes = IsSelectCanConnectionValid();
            if(!bRes)
                return false;

            return true;
        }
        // ------------------------------------------------------------------ 
        public void SaveData()
        {
            try
                {
                // Empty fields are skipped so a blank entry does not overwrite a stored value.
                if (this.BurnFilesPack != "")
                    {
                    SettingsHandler.Instance.SetSettingsData("TestData_BurnFilePackage", this.BurnFilesPack);
                    }
                if (this.DriverBurnInTime != "")
                    {
                    SettingsHandler.Instance.SetSettingsData("TestData_DriverBurnInTime", this.DriverBurnInTime);
                    }
                if (this.ReportFileDirectory != "")
                    {
                    SettingsHandler.Instance.SetSettingsData("TestData_ReportFilesDirectory", this.ReportFileDirectory);
                    }
                // The getter always includes two hyphens, so this test always passes and empty
                // boxes are saved as "--".
                if (this.SerialNumber != "")
                    {
                    SettingsHandler.Instance.SetSettingsData("TestData_SerialNumber", this.SerialNumber);
                    }

                SettingsHandler.Instance.Save();
                }
            catch(Exception e)
                {
                    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(5),
                                                                MessBoxShowData.Instance.GetDataDescriptionByCode(190) + " - " + e.Message + "\r\n" + MessBoxShowData.Instance.GetDataDescriptionByCode(23),
                                                                EDialogTheme.ERROR,"","",false);
                }
        }
        // ------------------------------------------------------------------ 
        public void ReadData()
        {
            // Values go through the property setters, so restoring the package path also moves
            // focus, and a stored serial number without hyphens leaves the serial boxes unchanged.
            this.BurnFilesPack = SettingsHandler.Instance.GetSettingsData("TestData_BurnFilePackage");
            this.DriverBurnInTime = SettingsHandler.Instance.GetSettingsData("TestData_DriverBurnInTime");
            this.ReportFileDirectory = SettingsHandler.Instance.GetSettingsData("TestData_ReportFilesDirectory");
            this.SerialNumber = SettingsHandler.Instance.GetSettingsData("TestData_SerialNumber");
        }
        // ------------------------------------------------------------------
        }
    }
