/*
 * Panel for the general test data (machine name, machine serial number, tester and comment), which
 * reloads these values from settings when built and writes them back in Close. The constructor
 * fills the tester list from a text file in the user's documents folder before it restores the
 * saved tester index.
 */
using System.Windows;
using System.Windows.Controls;
using GeneralServicesForTools;
using System;
using System.IO;

namespace PtpPerformanceLib
{
	public partial class PerformTests_GeneralData : UserControl
    {
        public PerformTests_GeneralData()
        {
            this.InitializeComponent();
            
            InitTesterList();
            // Must follow InitTesterList, since the saved index selects an entry of the list that
            // call fills.
            GetDataFromSettings();
        }

        private void GetDataFromSettings()
        {
            // Each value is read in its own try, so a missing or unreadable entry leaves only that
            // control unchanged.
            try
            {
                TBOX_MachineName.Text = SettingsHandler.Instance.GetSettingsData("PtpPerformance_GeneralData_MachingeName");
            }
            catch
            {
            }
            try
            {
                TBOX_MachineSN.Text = SettingsHandler.Instance.GetSettingsData("PtpPerformance_GeneralData_MachineSN");
            }
            catch
            {
            }
            try
            {
                int index = SettingsHandler.Instance.GetInt32SettingsData("PtpPerformance_GeneralData_TesterName");
                CBOX_TesterName.SelectedIndex = index;
            }
            catch
            {
                // Falls back to the first tester when the stored index cannot be read or applied,
                // and leaves nothing selected when the list is empty.
                if (CBOX_TesterName.Items.Count > 0)
                {
                    CBOX_TesterName.SelectedIndex = 0;
                }
            }
            try
            {
                TBOX_Comment.Text = SettingsHandler.Instance.GetSettingsData("PtpPerformance_GeneralData_Comment");
            }
            catch
            {
            }
        }

        /// <summary>
        /// The text fields are written only when non-empty, so clearing a field keeps its earlier
        /// stored value. The tester index is always written, and is -1 when nothing is selected.
        /// </summary>
        public void Close()
        {
            if (TBOX_MachineName.Text != "")
            {
                // The key string must be identical to the one used in GetDataFromSettings, or the
                // value will not load back.
                SettingsHandler.Instance.SetSettingsData("PtpPerformance_GeneralData_MachingeName", TBOX_MachineName.Text);
            }

            if (TBOX_MachineSN.Text != "")
            {
                SettingsHandler.Instance.SetSettingsData("PtpPerformance_GeneralData_MachineSN", TBOX_MachineSN.Text);
            }

            SettingsHandler.Instance.SetSettingsData("PtpPerformance_GeneralData_TesterName", CBOX_TesterName.SelectedIndex.ToString());

            if (TBOX_Comment.Text != "")
            {
                SettingsHandler.Instance.SetSettingsData("PtpPerformance_GeneralData_Comment", TBOX_Comment.Text);
            }
        }

        private void InitTesterList()
        {
            // Builds Personal\DalvaTro\PtpPerformance, creating each folder if missing, then looks
            // for TestersList.txt there.
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            dir += "\\DalvaTro";
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            dir += "\\PtpPerformance";
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            dir += "\\TestersList.txt";
            if (!File.Exists(dir))
            {
                
                // Without the file the combo box stays empty.
                return;
            }

            // Each line of the file, empty lines included, becomes one tester entry in file order.
            using (StreamReader stream = new StreamReader(dir))
            {
                string line = stream.ReadLine();
                while (line != null)
                {
                    CBOX_TesterName.Items.Add(line);
                    line = stream.ReadLine();
                }
            }
        }
    }
}
