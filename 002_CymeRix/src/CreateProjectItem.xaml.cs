using System.IO;
using System.Windows;
using System.Windows.Controls;
using GeneralServicesForTools;

namespace CymeRix
{
    /// <summary>
    /// Asks for the name and folder of a new project (IsProject) or a new project file. For a
    /// project it creates the project (ProjectFileHandler.CreateProject) and ProjectItemCreatedEvent
    /// carries the .puj path; for a file the event carries the new file's full path (a name
    /// without an extension gets .pup), which the explorer creates and adds.
    /// </summary>
    public partial class CreateProjectItem : Page
    {
        public event SimpleEvent ProjectItemCreatedEvent;
        public event SimpleEvent ProjectItemCancelEvent;

        public bool IsProject;
        public string InitialPath = "";

        public CreateProjectItem()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            LABLE_Title.Content = IsProject ? "New project" : "New file";
            TBOX_Location.Text = InitialPath;
        }

        private void BTN_Browse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderDialog.SelectedPath = TBOX_Location.Text;
            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                TBOX_Location.Text = folderDialog.SelectedPath;
        }

        private void BTN_Create_Click(object sender, RoutedEventArgs e)
        {
            string name = TBOX_Name.Text.Trim();
            string location = TBOX_Location.Text.Trim();
            if (name == "" || location == "")
                return;

            string createdPath;
            if (IsProject)
            {
                createdPath = ProjectFileHandler.CreateProject(location, name);
            }
            else
            {
                if (Path.GetExtension(name) == "")
                    name += "." + CymeRixControl.SCRIPT_FILE_EXTENTION;
                createdPath = Path.Combine(location, name);
            }

            if (ProjectItemCreatedEvent != null)
                ProjectItemCreatedEvent(this, new SimpleEvent_EventArgs(createdPath));
        }

        private void BTN_Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (ProjectItemCancelEvent != null)
                ProjectItemCancelEvent(this, new SimpleEvent_EventArgs());
        }
    }
}
