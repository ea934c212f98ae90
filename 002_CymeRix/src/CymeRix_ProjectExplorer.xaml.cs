/*
 * A WPF user control that shows an open project as a tree and keeps a ProjectData object, the tree
 * and the files on disk in step. OpenProject loads the data through ProjectFileHandler and builds
 * one root node with a child node per listed file. The add, remove and rename handlers change the
 * file on disk, ProjectFilesList and the root's children together, then write the project back.
 * Remove and rename act on the index stored by the right-click handler, which points into both the
 * root's children and ProjectFilesList, so the two must stay in the same order. Other parts of the
 * program learn of file creation, file opening and project opening through the three events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Forms;
using System.Windows.Input;
using GeneralServicesForTools;

namespace CymeRix
{
    /// <summary>
    /// Project state as read and written by ProjectFileHandler; the order of ProjectFilesList is
    /// expected to match the order of the tree root's children.
    /// </summary>
    public class ProjectData
    {
        public string ProjectName;
        /// <summary>
        /// Full path of the project file itself, not its folder; callers take the text before the
        /// last backslash to get the folder.
        /// </summary>
        public string ProjectPath;
        public List<ProjectExplorerItem> ProjectFilesList;
    }

    /// <summary>
    /// Interaction logic for CymeRix_ProjectExplorer.xaml
    /// </summary>
    public partial class CymeRix_ProjectExplorer : System.Windows.Controls.UserControl
    {
        public event SimpleEvent CreateFileEvent;
        public event SimpleEvent OpenFileEvent;
        public event SimpleEvent ProjectOpenedEvent;

        /// <summary>
        /// Position among the root's children of the file last right-clicked, or -1 when none is
        /// chosen; remove and rename do nothing while it is negative.
        /// </summary>
        private int m_ClickedTreeViewItem;
        /// <summary>
        /// Null while no project is open, and the tree then holds only the placeholder string.
        /// </summary>
        private ProjectData m_ProjectData;
        /// <summary>
        /// Set when AddFileToProject adds a file without saving, so CloseProject knows to offer a
        /// save; SaveProject clears it.
        /// </summary>
        private bool m_IsProjectChanged;

        public CymeRix_ProjectExplorer()
        {
            InitializeComponent();
            // The placeholder string sits at Items[0]; TVIEW_ProjectFiles_Add compares against
            // this same text to detect that no project is open.
            TVIEW_ProjectFiles.Items.Add("No project");
            m_ProjectData = null;
            m_ClickedTreeViewItem = -1;
            m_IsProjectChanged = false;
        }

        /// <summary>
        /// Splits at the last backslash, e.g. "C:\a\b.txt" gives fileName "b.txt" and fileDirectory
        /// "C:\a". With no backslash, both outputs receive the whole input. Forward slashes are not
        /// treated as separators.
        /// </summary>
        private void GetFileNameAndDirectory(string filePath, ref string fileName, ref string fileDirectory)
        {
            int pos = filePath.LastIndexOf('\\');
            if (pos < 0)
            {
                fileName = filePath;
                fileDirectory = filePath;
                return;
            }
            fileName = filePath.Substring(pos + 1);
            fileDirectory = filePath.Substring(0, pos);
        }
        /// <summary>
        /// Raises CreateFileEvent with the project's folder; e.g. ProjectPath "C:\p\x.puj" sends
        /// "C:\p", and a path with no backslash sends an empty string.
        /// </summary>
        private void TVIEW_ProjectFiles_Create(object sender, RoutedEventArgs e)
        {
            if (m_ProjectData == null)
                return;
            int projectPathPos = m_ProjectData.ProjectPath.LastIndexOf('\\');
            string projectPath = "";
            if (projectPathPos >= 0)
            {
                projectPath = m_ProjectData.ProjectPath.Substring(0, projectPathPos);
            }
            if (CreateFileEvent != null)
            {
                CreateFileEvent(this, new SimpleEvent_EventArgs(projectPath));
            }
        }

        /// <summary>
        /// References a file the user picks where it already is, without copying it. The new entry
        /// is appended to both ProjectFilesList and the root's children, so it gets the same index
        /// in each.
        /// </summary>
        private void TVIEW_ProjectFiles_Add(object sender, RoutedEventArgs e)
        {
            if ((TVIEW_ProjectFiles.Items[0] as String) == "No project")
                return;
            //Add File Dialog
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Filter = "File|*.*";
            DialogResult result = openFileDialog.ShowDialog(); 

            if (result != System.Windows.Forms.DialogResult.OK)
                return;
            
            string fileName = "";
            string fileDirectory = "";
            GetFileNameAndDirectory(openFileDialog.FileName, ref fileName, ref fileDirectory);
            //Add new file to project files
            ProjectExplorerItem newFileItem = new ProjectExplorerItem();
            newFileItem.FileName = fileName;
            newFileItem.FileDirectory = fileDirectory;
            m_ProjectData.ProjectFilesList.Add(newFileItem);

            //Create new tree view item
            TreeViewItem newTreeItem = new TreeViewItem();
            newTreeItem.DataContext = newFileItem;
            newTreeItem.Header = fileName;
            //Add item to tree view
            TreeViewItem projectRoot = (TVIEW_ProjectFiles.Items[0] as TreeViewItem);
            if (projectRoot == null)
                return;
            projectRoot.Items.Add(newTreeItem);

            //Save to file
            SaveProject();
        }

        /// <summary>
        /// Deletes the right-clicked file from disk after the user confirms, then removes the same
        /// index from the tree and from ProjectFilesList.
        /// </summary>
        private void TVIEW_ProjectFiles_Remove(object sender, RoutedEventArgs e)
        {
            if (m_ClickedTreeViewItem < 0)
                return;

            TreeViewItem projectRoot = (TreeViewItem)TVIEW_ProjectFiles.Items[0];
            TreeViewItem clikedTreViewItem = (TreeViewItem)projectRoot.Items[m_ClickedTreeViewItem];
            ProjectExplorerItem fileExplorerItem = (ProjectExplorerItem)clikedTreViewItem.DataContext;
            bool result = SelneNia.ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(0),
                   MessBoxShowData.Instance.GetDataDescriptionByCode(0) + fileExplorerItem.FileName + "?", SelneNia.EDialogTheme.ERROR, "Yes", "No", false);
            if (!result)
                return;
            // If the file is already gone from disk, the entry is still removed from the project.
            if (File.Exists(fileExplorerItem.FileDirectory + "\\" + fileExplorerItem.FileName))
            {
                File.Delete(fileExplorerItem.FileDirectory + "\\" + fileExplorerItem.FileName);
            }
            //Remove item from tree
            projectRoot.Items.RemoveAt(m_ClickedTreeViewItem);
            //Remove item from file
            m_ProjectData.ProjectFilesList.RemoveAt(m_ClickedTreeViewItem);
            // Cleared so that a second Remove without a new right-click does nothing instead of
            // hitting whichever item now has that index.
            m_ClickedTreeViewItem = -1;

            //Save to file
            SaveProject();
        }

        private void TVIEW_ProjectFiles_Rename(object sender, RoutedEventArgs e)
        {
            if (m_ClickedTreeViewItem < 0)
                return;

            //Open dialog to type in a new name
            TreeViewItem projectRoot = (TreeViewItem)TVIEW_ProjectFiles.Items[0];
            TreeViewItem clikedTreViewItem = (TreeViewItem)projectRoot.Items[m_ClickedTreeViewItem];
            ProjectExplorerItem fileExplorerItem = (ProjectExplorerItem)clikedTreViewItem.DataContext;

            RenameDialog renameDialog = new RenameDialog();
            renameDialog.TBOX_Name.Text = fileExplorerItem.FileName;
            renameDialog.ShowDialog();
            if (!renameDialog.IsOk)
                return;
            // An unchanged name needs no rename, and a file that already has the new name is not
            // overwritten.
            if (renameDialog.TBOX_Name.Text == fileExplorerItem.FileName)
                return;
            if (File.Exists(fileExplorerItem.FileDirectory + "\\" + renameDialog.TBOX_Name.Text))
            {
                System.Windows.MessageBox.Show("The file " + fileExplorerItem.FileDirectory + "\\" + renameDialog.TBOX_Name.Text + " already exists", "Warning");
                return;
            }
            //Rename file
            File.Copy(fileExplorerItem.FileDirectory + "\\" + fileExplorerItem.FileName, fileExplorerItem.FileDirectory + "\\" + renameDialog.TBOX_Name.Text);
            File.Delete(fileExplorerItem.FileDirectory + "\\" + fileExplorerItem.FileName);

            //Update data
            fileExplorerItem.FileName = renameDialog.TBOX_Name.Text;
            clikedTreViewItem.Header = renameDialog.TBOX_Name.Text;

            //Save to file
            SaveProject();
        }

        //Get the clicked item
        private void TVIEW_ProjectFiles_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The source is the tree item the press landed on. Only direct children of the root
            // yield an index of zero or more.
            TreeViewItem clickedTVItem = e.Source as TreeViewItem;
            if (clickedTVItem == null)
            {
                // When the click is not on a tree item, the event is marked handled and the index
                // from the previous right-click is kept, unless that item was removed or its
                // project closed or replaced since.
                e.Handled = true;
                return;
            }

            TreeViewItem projectRoot = (TreeViewItem)TVIEW_ProjectFiles.Items[0];
            // IndexOf gives -1 for the root node itself, which turns off remove and rename;
            // right-clicking the third file gives 2.
            m_ClickedTreeViewItem = projectRoot.Items.IndexOf(clickedTVItem);
        }

        //GIVE THE FULL FILE PATH!!!!
        public void AddFileToProject(string filePath)
        {
            // Creates an empty file at the given path, or truncates an existing one after the user
            // agrees, since File.Create empties a file that already exists. OpenFileEvent is
            // raised even when no project is open, in which case the file is created but not
            // listed.
            if (filePath == null || filePath == "")
                return;

            if (!File.Exists(filePath))
            {
                FileStream fs = File.Create(filePath);
                fs.Close();
            }
            else
            {
                MessageBoxResult result = System.Windows.MessageBox.Show("The file " + filePath + " already exists\r\nWould you like to overwrite it?", "Warning", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    FileStream fs = File.Create(filePath);
                    fs.Close();
                }
                else
                {
                    return;
                }
            }

            if (m_ProjectData != null)
            {
                ProjectExplorerItem newExplorerItem = new ProjectExplorerItem();
                GetFileNameAndDirectory(filePath, ref newExplorerItem.FileName, ref newExplorerItem.FileDirectory);
                m_ProjectData.ProjectFilesList.Add(newExplorerItem);

                TreeViewItem newTreeItem = new TreeViewItem();
                newTreeItem.DataContext = newExplorerItem;
                newTreeItem.Header = newExplorerItem.FileName;
                TreeViewItem projectRoot = (TVIEW_ProjectFiles.Items[0] as TreeViewItem);
                if(projectRoot==null)
                    return;
                projectRoot.Items.Add(newTreeItem);
                // Not written to disk here; the change is kept until SaveProject, or until
                // CloseProject offers to save it.
                m_IsProjectChanged = true;
            }

            if (OpenFileEvent != null)
            {
                OpenFileEvent(this, new SimpleEvent_EventArgs(filePath));
            }
        }

        ///OPEN FILES METHODS
        public void OpenProject(string projectFilePath)
        {
            // Replaces any currently open project without the save prompt that CloseProject gives,
            // and any stored right-click index is cleared because the tree is rebuilt.
            m_ProjectData = ProjectFileHandler.ReadProjectData(projectFilePath);

            TVIEW_ProjectFiles.Items.Clear();
            m_ClickedTreeViewItem = -1;
            //Add the root node
            ProjectExplorerItem rootItem = new ProjectExplorerItem();
            // The root node also carries a ProjectExplorerItem, with the project name as FileName
            // and the project file path as FileDirectory.
            rootItem.FileName = m_ProjectData.ProjectName;
            rootItem.FileDirectory = m_ProjectData.ProjectPath;
            TreeViewItem newTreeItem = new TreeViewItem();
            newTreeItem.DataContext = rootItem;
            newTreeItem.Header = rootItem.FileName;
            TVIEW_ProjectFiles.Items.Add(newTreeItem);

            //Add all items
            foreach (ProjectExplorerItem item in m_ProjectData.ProjectFilesList)
            {
                TreeViewItem newTreeViewItem = new TreeViewItem();
                newTreeViewItem.DataContext = item;
                // Here the header is the item object, whereas add and rename set a string header,
                // so the text shown for these nodes depends on how ProjectExplorerItem is
                // rendered.
                newTreeViewItem.Header = item;
                TreeViewItem projectRoot = (TVIEW_ProjectFiles.Items[0] as TreeViewItem);
                if (projectRoot == null)
                    return;
                projectRoot.Items.Add(newTreeViewItem);
            }
            // Expands the root so the file list is visible right after opening.
            newTreeItem.ExpandSubtree();
            if (ProjectOpenedEvent != null)
            {
                ProjectOpenedEvent(this, new SimpleEvent_EventArgs());
            }
        }

        /// <summary>
        /// Offers to write the project only when an unsaved add is pending, then returns the
        /// control to its no-project state.
        /// </summary>
        public void CloseProject()
        {
            if (m_ProjectData == null)
                return;

            if (m_IsProjectChanged)
            {
                bool result = SelneNia.ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(0),
                  MessBoxShowData.Instance.GetDataDescriptionByCode(1), SelneNia.EDialogTheme.ERROR, "Yes", "No", false);

                if (result)
                    ProjectFileHandler.WriteProjectData(m_ProjectData);
            }
            
            m_ProjectData = null;
            TVIEW_ProjectFiles.Items.Clear();
            m_ClickedTreeViewItem = -1;
            // Restores the placeholder that TVIEW_ProjectFiles_Add checks for.
            TVIEW_ProjectFiles.Items.Add("No project");
        }

        public void SaveProject()
        {
            // Writes whatever m_ProjectData holds at this moment; the add, remove and rename
            // handlers call this after each change.
            ProjectFileHandler.WriteProjectData(m_ProjectData);
            m_IsProjectChanged = false;
        }

        /// <summary>
        /// Makes a folder named after the new project beside the chosen file, copies every project
        /// file into it, renames the .pup file after the project, then saves and reopens the
        /// project from its new path.
        /// </summary>
        public void SaveAsProject()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.Filter = "Script File (*.puj)|*.puj|All Files|*.*";
            DialogResult result = saveFileDialog.ShowDialog();

            if (result != System.Windows.Forms.DialogResult.OK)
                return;

            string oldProjectName = m_ProjectData.ProjectName;
            string projectFolderPath = "";

            int pos = saveFileDialog.FileName.LastIndexOf('\\');
            if (pos < 0)
            {
                m_ProjectData.ProjectName = Path.GetFileNameWithoutExtension(saveFileDialog.FileName);
                m_ProjectData.ProjectPath = ".";
                projectFolderPath = ".";
            }
            else
            {
                // The extracted name keeps its leading backslash. For "C:\w\new.puj", pos is 4,
                // fileName is "\new.puj", ProjectName becomes "new", the folder becomes
                // "C:\w\new", and ProjectPath becomes "C:\w\new\new.puj".
                string fileName = saveFileDialog.FileName.Substring(pos);
                m_ProjectData.ProjectName = Path.GetFileNameWithoutExtension(fileName);
                projectFolderPath = saveFileDialog.FileName.Substring(0, pos);
                projectFolderPath = projectFolderPath + "\\" + m_ProjectData.ProjectName;
                //Create folder
                if (!Directory.Exists(projectFolderPath))
                {
                    Directory.CreateDirectory(projectFolderPath);
                }
                m_ProjectData.ProjectPath = projectFolderPath + fileName;
            }
            
            foreach (ProjectExplorerItem item in m_ProjectData.ProjectFilesList)
            {
                string oldFilePath = item.FileDirectory+ "\\" + item.FileName;
                string newFileName = item.FileName;
                // Matched with Contains, so with old project "demo" the file "demo.pup" becomes
                // "new.pup", and any other name containing "demo.pup" is renamed the same way.
                if(item.FileName.Contains(oldProjectName + ".pup"))
                {
                   newFileName = m_ProjectData.ProjectName + ".pup";
                }
               
                item.FileName = newFileName;
                // Every file is moved into the new folder whatever its old directory was; the
                // originals are left in place.
                item.FileDirectory = projectFolderPath;
                string newFilePath = item.FileDirectory + "\\" + newFileName;
                // A file already in the target folder (a second Save As to the same name) is
                // overwritten, or kept where it is when it is that same file.
                if (oldFilePath != newFilePath)
                {
                    File.Copy(oldFilePath, newFilePath, true);
                }
            }

            m_IsProjectChanged = false;
            SaveProject();
            // Reopening rebuilds the tree from the file just written, so the headers and root
            // match the new name and paths.
            OpenProject(m_ProjectData.ProjectPath);
        }

        /// <summary>
        /// Raises OpenFileEvent for the selected node's file. A node without a ProjectExplorerItem
        /// as its DataContext is ignored.
        /// </summary>
        private void TVIEW_ProjectFiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (TVIEW_ProjectFiles.SelectedItem == null)
                return;

            TreeViewItem selectedTVItem = TVIEW_ProjectFiles.SelectedItem as TreeViewItem;
            if (selectedTVItem == null)
                return;

            ProjectExplorerItem item = selectedTVItem.DataContext as ProjectExplorerItem;
            if (item == null)
                return;

            if (OpenFileEvent != null)
            {
                // The opened path is the item's FileDirectory plus its name; as in compiling, an
                // item whose directory no longer exists is looked up in the project file's folder.
                // The root node also carries a ProjectExplorerItem (its FileDirectory is the project
                // file), so double-clicking it sends the project folder plus the project name.
                int projectPathPos = GetProjectData.ProjectPath.LastIndexOf('\\');
                string projectPath = ".";
                if (projectPathPos >= 0)
                {
                    projectPath = GetProjectData.ProjectPath.Substring(0, projectPathPos);
                }
                // E.g. with ProjectPath "C:\p\x.puj" and an item whose FileDirectory "D:\old" is
                // missing, the path sent is "C:\p\" plus the item's name.
                if (Directory.Exists(item.FileDirectory))
                {
                    projectPath = item.FileDirectory;
                }
                OpenFileEvent(this, new SimpleEvent_EventArgs(projectPath + "\\" + item.FileName));
            }
        }

        /// <summary>
        /// Returns the live object rather than a copy, so changes made by callers affect this
        /// control's state; it is null while no project is open.
        /// </summary>
        public ProjectData GetProjectData { get { return m_ProjectData; } }
    }
}
