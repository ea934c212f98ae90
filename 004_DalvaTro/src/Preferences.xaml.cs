/*
 * A WPF page for viewing and editing application preferences held by the SettingsHandler
 * singleton: the statuses read period, statuses embedded in tools, info LED update rate, recording
 * data directory, maximum number of recording files, and wait time between auto recordings. The
 * constructor reads each stored value, using a default when its tag is missing, and then turns
 * each value into a combo box index. Each selection handler turns the chosen index back into a
 * value, writes it with SetSettingsData and, for a valid selection, calls Save. The To-index and
 * From-index helpers form paired lookup tables, so their value lists must match the item order of
 * the combo boxes in the markup.
 */
using System;
using System.Linq;
using System.Security.Cryptography;



// Tool libraries
using GeneralServicesForTools;
using GeneralServices;

// Wpf libraries
using System.Windows;
using System.Windows.Controls;


namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for Preferences.xaml
    /// </summary>
    public partial class Preferences : System.Windows.Controls.Page, CynevexPageBaseInterface
    {
        public Preferences()
        {
            // Get old settings from the file
            double oldStatusesReadPeriodSec;
            // Each setting is read in its own try block, so a missing tag only resets that one
            // value to its default and does not stop the other reads.
            try
            {
                // A stored value that is not one of the combo's choices is handled later by
                // FromUpdateRateToComboIndex, which maps it to index 0.
                oldStatusesReadPeriodSec = SettingsHandler.Instance.GetDoubleSettingsData("StatusesCollectPeriodSec");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
                oldStatusesReadPeriodSec = 0.00;
            }

            double oldStatusesEmbeddedInTools;
            try
            {
                oldStatusesEmbeddedInTools = SettingsHandler.Instance.GetDoubleSettingsData("StatusesEmbeddedInTools");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
                oldStatusesEmbeddedInTools = 0.00; 
            }

            double oldInfoLedUpdateRate   = 0.00;
            try
            {
                oldInfoLedUpdateRate = SettingsHandler.Instance.GetDoubleSettingsData("Info_UpdateInfoLedsRate");   
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
			{
                oldInfoLedUpdateRate = 0.00;
			}

            // An empty directory leaves the text box blank until the user picks a folder with the
            // browse button.
            string recordingDataDirectory;
            try
            {
                recordingDataDirectory = SettingsHandler.Instance.GetSettingsData("RecordingData_FileDirectory");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
                recordingDataDirectory = "";
            }

            Int64 oldRecordingDataNumberOfFiles;
            try
            {
                oldRecordingDataNumberOfFiles = SettingsHandler.Instance.GetInt64SettingsData("RecordingData_NumberOfFiles");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
                // This default is not one of the values the combo offers, so
                // FromRecordingDataNumberOfFilesToComboIndex falls through to index 0. For
                // example, a missing tag gives 100000000, which matches none of 100, 200, 500 or 0
                // and shows the first item.
                oldRecordingDataNumberOfFiles = 100000000;
            }

            double oldWaitTimeBetweenAutoRecordings;
            try
            {
                oldWaitTimeBetweenAutoRecordings = SettingsHandler.Instance.GetDoubleSettingsData("WaitTimeBetweenAutoRecordings");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
                oldWaitTimeBetweenAutoRecordings = 0.00;
            }

            // The combo boxes and text box exist only after InitializeComponent, so all settings
            // are read into locals first and applied below.
            InitializeComponent();

            // Set the combobox index according to the stored settings
            CBOX_ReadPeriod.SelectedIndex                  = FromUpdateRateToComboIndex(oldStatusesReadPeriodSec);
            // If the SelectionChanged handlers are attached in the markup, these assignments raise
            // them, which writes the mapped value back to settings and saves it.
            CBOX_StatusesEmbeddedInTools.SelectedIndex     = FromUpdateRateToComboIndex(oldStatusesEmbeddedInTools);
            CBOX_InfoLedUpdateRate.SelectedIndex           = FromUpdateRateToComboIndex(oldInfoLedUpdateRate);
            TBOX_RecordedDataDefaultDirectory.Text         = recordingDataDirectory;
            CBOX_MaxNumberOfRecordingFiles.SelectedIndex   = FromRecordingDataNumberOfFilesToComboIndex(oldRecordingDataNumberOfFiles);
            CBOX_WaitTimeBetweenAutoRecordings.SelectedIndex = FromWaitTimeBetweenAutoRecordingsToComboIndex(oldWaitTimeBetweenAutoRecordings);
        }

        /// <summary>
        /// From here down to CynevexWindoDoHandleCommunicationError, the interface members return
        /// fixed answers. The page can always be left, reports no pending changes because each
        /// choice is written as it is made, and hides the communication, general button and axis
        /// controls.
        /// </summary>
        public bool IsCanExitPage()
        {
            return true;
        }

        public bool IsDataChanged()
        {
            return false;
        }

        public void Close()
        {
            // do nothing
        }

        public bool IsAllowedConnected()
        {
            return true;
        }

        public bool DoShowCommunicationCombo()
        {
            return false;
        }

        public bool DoShowGeneralButtons()
        {
            return false;
        }

        public bool DoShowAxisCombo()
        {
            return false;
        }

        public void AxisChanged(string axis)
        {
            // do nothing
        }

        public void ViewChanged(string newView)
        {
            // do nothing
        }

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        /// <summary>
        /// Uses exact double equality. This works because values saved through ToString of these
        /// same literals parse back to identical doubles. The index order 0, 0.25, 0.5, 1, 2, 5 is
        /// the reverse of FromComboIndexToUpdateRate and is shared by all three update rate combos.
        /// </summary>
        private int FromUpdateRateToComboIndex(double updateRate)
        {
            if (updateRate == 0.00)
            {
                return 0;
            }
            else if (updateRate == 0.25)
            {
                return 1;
            }
            else if (updateRate == 0.5)
            {
                return 2;
            }
            else if (updateRate == 1.00)
            {
                return 3;
            }
            else if (updateRate == 2.00)
            {
                return 4;
            }
            else if (updateRate == 5.00)
            {
                return 5;
            }

            // default
            return 0;
        }
        /// <summary>
        /// A value of 0 stands for no limit and maps to index 3. Any unlisted count, including the
        /// 100000000 default, maps to index 0.
        /// </summary>
        private int FromRecordingDataNumberOfFilesToComboIndex(Int64 recordingDataNumberOfFiles)
        {
            if (recordingDataNumberOfFiles == 100)
            {
                return 0;
            }
            else if (recordingDataNumberOfFiles == 200)
            {
                return 1;
            }
            else if (recordingDataNumberOfFiles == 500)
            {
                return 2;
            }
            else if (recordingDataNumberOfFiles == 0)
            {
                return 3;
            }

            // default
            return 0;
        }

        /// <summary>
        /// Eight choices: 0, 0.1, 0.25, 0.5, 1, 2, 5 and 10 map to indices 0 to 7. Any other value
        /// selects index 0.
        /// </summary>
        private int FromWaitTimeBetweenAutoRecordingsToComboIndex(double waitTimeBetweenAutoRecordings)
        {
            if (waitTimeBetweenAutoRecordings == 0.00)
            {
                return 0;
            }
            else if (waitTimeBetweenAutoRecordings == 0.10)
            {
                return 1;
            }
            else if (waitTimeBetweenAutoRecordings == 0.25)
            {
                return 2;
            }
            else if (waitTimeBetweenAutoRecordings == 0.50)
            {
                return 3;
            }
            else if (waitTimeBetweenAutoRecordings == 1.00)
            {
                return 4;
            }
            else if (waitTimeBetweenAutoRecordings == 2.00)
            {
                return 5;
            }
            else if (waitTimeBetweenAutoRecordings == 5.00)
            {
                return 6;
            }
            else if (waitTimeBetweenAutoRecordings == 10.00)
            {
                return 7;
            }

            // default
            return 0;
        }

        /// <summary>
        /// An index outside 0 to 5 returns 0. For example, index 4 gives 2.0, which the handlers
        /// store as the string "2".
        /// </summary>
        private double FromComboIndexToUpdateRate(int comboIndex)
        {
            if (comboIndex == 0)
            {
                return 0.00;
            }
            else if (comboIndex == 1)
            {
                return 0.25;
            }
            else if (comboIndex == 2)
            {
                return 0.5;
            }
            else if (comboIndex == 3)
            {
                return 1.0;
            }
            else if (comboIndex == 4)
            {
                return 2.0;
            }
            else if (comboIndex == 5)
            {
                return 5.0;
            }

            // default
            return 0.00;
        }

        /// <summary>
        /// Reads the combo's SelectedIndex directly instead of taking a parameter. It starts from
        /// 100, so index 0 and any index not listed both yield 100.
        /// </summary>
        private Int64 FromComboIndexTorecordingDataNumberOfFiles()
        {
            Int64 numberOfFiles = 100;

            if (CBOX_MaxNumberOfRecordingFiles.SelectedIndex == 1)
            {
                numberOfFiles = 200;
            }
            else if (CBOX_MaxNumberOfRecordingFiles.SelectedIndex == 2)
            {
                numberOfFiles = 500;
            }
            else if (CBOX_MaxNumberOfRecordingFiles.SelectedIndex == 3)
            {
                numberOfFiles = 0; // No limit
            }

            return numberOfFiles;
        }

        /// <summary>
        /// Like FromComboIndexTorecordingDataNumberOfFiles, it reads the combo itself. An index
        /// above 7 falls through to 0.
        /// </summary>
        private double FromComboIndexToWaitTimeBetweenAutoRecordings()
        {
            if (CBOX_WaitTimeBetweenAutoRecordings.SelectedIndex == 0)
            {
                return 0.00;
            }
            else if (CBOX_WaitTimeBetweenAutoRecordings.SelectedIndex == 1)
            {
                return 0.10;
            }
            else if (CBOX_WaitTimeBetweenAutoRecordings.SelectedIndex == 2)
            {
                return 0.25;
            }
            else if (CBOX_WaitTimeBetweenAutoRecordings.SelectedIndex == 3)
            {
                return 0.50;
            }
            else if (CBOX_WaitTimeBetweenAutoRecordings.SelectedIndex == 4)
            {
                return 1.00;
            }
            else if (CBOX_WaitTimeBetweenAutoRecordings.SelectedIndex == 5)
            {
                return 2.00;
            }
            else if (CBOX_WaitTimeBetweenAutoRecordings.SelectedIndex == 6)
            {
                return 5.00;
            }
            else if (CBOX_WaitTimeBetweenAutoRecordings.SelectedIndex == 7)
            {
                return 10.00;
            }

            // default
            return 0.00;
        }

        private void BTN_BrowseGraphFile_Click(object sender, RoutedEventArgs e)
        {
            // get file from the user
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            try
            {
                // The dialog's starting folder comes from the BROWSE_ReportFileDerectory setting,
                // but the chosen folder is stored under RecordingData_FileDirectory below, so the
                // two keys are independent.
                folderBrowserDialog.SelectedPath = SettingsHandler.Instance.GetSettingsData("BROWSE_ReportFileDerectory");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
                folderBrowserDialog.SelectedPath = "";
            }

            System.Windows.Forms.DialogResult dialogResult = folderBrowserDialog.ShowDialog();

            // Cancelling or closing the dialog leaves both the text box and the stored directory
            // unchanged.
            if (dialogResult != System.Windows.Forms.DialogResult.OK)
            {
                // Nothing to do 
            }
            else
            {
                TBOX_RecordedDataDefaultDirectory.Text = folderBrowserDialog.SelectedPath;
                // The stored path is taken from the text box just assigned, so the shown and saved
                // directory always match after a successful browse.
                SettingsHandler.Instance.SetSettingsData("RecordingData_FileDirectory", TBOX_RecordedDataDefaultDirectory.Text);

                SettingsHandler.Instance.Save();
            }
        }

        private void CBOX_InfoLedUpdateRate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // check if an item was selected
            if (CBOX_InfoLedUpdateRate.SelectedIndex < 0)
            {
                // A negative index means nothing is selected. "0" is written but Save is not
                // called here, so it is persisted only by a later Save.
                SettingsHandler.Instance.SetSettingsData("Info_UpdateInfoLedsRate", "0");
                return;
            }

            // For example, index 1 gives 0.25, written as its ToString form and saved immediately.
            double newUpdateRate = FromComboIndexToUpdateRate(CBOX_InfoLedUpdateRate.SelectedIndex);
            SettingsHandler.Instance.SetSettingsData("Info_UpdateInfoLedsRate", newUpdateRate.ToString());
            SettingsHandler.Instance.Save();
        }

        /// <summary>
        /// Follows the same pattern as the info LED handler, but for the StatusesCollectPeriodSec
        /// key.
        /// </summary>
        private void CBOX_ReadPeriod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // check if an item was selected
            if (CBOX_ReadPeriod.SelectedIndex < 0)
            {
                SettingsHandler.Instance.SetSettingsData("StatusesCollectPeriodSec", "0");
                return;
            }

            double newUpdateRate = FromComboIndexToUpdateRate(CBOX_ReadPeriod.SelectedIndex);
            SettingsHandler.Instance.SetSettingsData("StatusesCollectPeriodSec", newUpdateRate.ToString());
            SettingsHandler.Instance.Save();
        }

        private void CBOX_StatusesEmbeddedInTools_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // check if an item was selected
            if (CBOX_StatusesEmbeddedInTools.SelectedIndex < 0)
            {
                // Unlike the other handlers, this no-selection branch saves the reset value at
                // once.
                SettingsHandler.Instance.SetSettingsData("StatusesEmbeddedInTools", "0");
                SettingsHandler.Instance.Save();
                return;
            }

            double newUpdateRate = FromComboIndexToUpdateRate(CBOX_StatusesEmbeddedInTools.SelectedIndex);
            SettingsHandler.Instance.SetSettingsData("StatusesEmbeddedInTools", newUpdateRate.ToString());
            SettingsHandler.Instance.Save();
        }

        private void CBOX_MaxNumberOfRecordingFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // check if an item was selected
            if (CBOX_MaxNumberOfRecordingFiles.SelectedIndex < 0)
            {
                // With no selection, all three file-count keys get the 100000000 value without a
                // Save. On reload, that value maps back to index 0.
                SettingsHandler.Instance.SetSettingsData("RecordingData_NumberOfFiles", "100000000");
                SettingsHandler.Instance.SetSettingsData("PtpPerformance_NumberOfFiles", "100000000");
                SettingsHandler.Instance.SetSettingsData("Identification_NumberOfFiles", "100000000");
                return;
            }

            // One combo controls three separate file-count settings, and they always receive the
            // same value.
            Int64 newNumberOfFiles = FromComboIndexTorecordingDataNumberOfFiles();
            SettingsHandler.Instance.SetSettingsData("RecordingData_NumberOfFiles",   newNumberOfFiles.ToString());
            SettingsHandler.Instance.SetSettingsData("PtpPerformance_NumberOfFiles",  newNumberOfFiles.ToString());
            SettingsHandler.Instance.SetSettingsData("Identification_NumberOfFiles",  newNumberOfFiles.ToString());
            SettingsHandler.Instance.Save();
        }

        private void CBOX_WaitTimeBetweenAutoRecordings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // check if an item was selected
            if (CBOX_WaitTimeBetweenAutoRecordings.SelectedIndex < 0)
            {
                SettingsHandler.Instance.SetSettingsData("WaitTimeBetweenAutoRecordings", "0.00");
                return;
            }

            // Index 0 gives 0.00, which the handler writes out using its ToString form.
            double newNumberOfFiles = FromComboIndexToWaitTimeBetweenAutoRecordings();
            SettingsHandler.Instance.SetSettingsData("WaitTimeBetweenAutoRecordings", newNumberOfFiles.ToString());
            SettingsHandler.Instance.Save();
        }
        /// <summary>
        /// Does nothing. It is presumably wired from the markup.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
