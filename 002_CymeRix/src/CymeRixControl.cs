/*
 * Hosts an IDE for user programs: it links a file explorer, a text editor and an online/offline
 * panel, compiles a project or a single file into a .cup file, and downloads or runs the program
 * on the current controller connection. Explorer events swap the working-area frame, which shows
 * the create-item page, with the editor. Editor modify and save events add or remove an asterisk
 * on the loaded-file label and clear the compiled flag. A project compile runs on its own thread
 * and reports lines to the lower list through its dispatcher; double-clicking an error line there
 * reopens that file at that line. A download checks the compiled flag, raises StopStatuses and
 * sends a command list, and StartStatuses is raised again when sending ends or fails while the
 * download flag is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GeneralServicesForTools;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;
using System.Xml.Serialization;
using System.Threading;

namespace CymeRix
{
    /// <summary>
    /// Interaction logic for CymeRixControl.xaml
    /// </summary>
    public partial class CymeRixControl : UserControl
    {
        /// <summary>
        /// The extensions carry no leading dot; OpenProject adds "*." when it builds the dialog
        /// filter, giving "*.puj".
        /// </summary>
        public const string PROJECT_FILE_EXTENTION = "puj"; //file extention for CYMERIX projects(USER PROGRAM)
        public const string SCRIPT_FILE_EXTENTION = "pup";  //file extention for CYMERIX files(USER PROGRAMS)
        public const string HEADER_FILE_EXTENTION = "puh";  //file extention for CYMERIX files(USER PROGRAM HEADERS)

        /// <summary>
        /// Starts true, so a download with no edits asks no question. FileModifiedEventHandler sets
        /// it false, and only a project compile that reaches its size report sets it true again;
        /// CompileFile leaves it alone.
        /// </summary>
        bool m_IsProjectCompiled = true;

        /// <summary>
        /// A new sender is created for each download; its ErrorEvent and SendEndedEvent handlers
        /// close the download state.
        /// </summary>
        GeneralServicesWithCommunication.CommandListSender m_CommandListSender;
        /// <summary>
        /// Set when a download begins and cleared by SendEndedEventHandler or ErrorEventHandler.
        /// ErrorEventHandler restarts statuses only while it is set, so an error from the Run
        /// command alone raises nothing.
        /// </summary>
        bool m_IsInDownloadProcess;
        public bool DownloadOverFlag;

        /// <summary>
        /// Raised just before a download starts sending.
        /// </summary>
        public event SimpleEvent StopStatuses;

        /// <summary>
        /// Raised when a download ends or fails, pairing each StopStatuses.
        /// </summary>
        public event SimpleEvent StartStatuses;

        /// <summary>
        /// Subscribes to the explorer, editor and online/offline panel first, so their events reach
        /// this control from the start.
        /// </summary>
        public CymeRixControl()
        {
            InitializeComponent();
            IDE_FileExplorer.CreateFileEvent += new SimpleEvent(CreatedFileEvent);
            IDE_FileExplorer.OpenFileEvent += new SimpleEvent(OpenFileEvent);
            IDE_FileExplorer.ProjectOpenedEvent += new SimpleEvent(ProjectOpenedEvent);
            IDE_Editor.FileLoadedEvent += new SimpleEvent(FileLoadedEvent);
            IDE_Editor.Visibility = System.Windows.Visibility.Visible;
            IDE_Editor.FileModifiedEvent += new SimpleEvent(FileModifiedEventHandler);
            IDE_Editor.FileSavedEvent += new SimpleEvent(FileSavedEventHandler);
            CTRL_WorkWithOfflineAboutFile.ProductNotFoundEvent += new SimpleEvent(ProductNotFoundEventHandler);
            CTRL_WorkWithOfflineAboutFile.NoVersionFoundForProductFoundEvent += new SimpleEvent(NoVersionFoundForProductFoundEventHandler);
            CTRL_WorkWithOfflineAboutFile.NoDataFoundForProductVersionEvent += new SimpleEvent(NoDataFoundForProductVersionEventHandler);
            CTRL_WorkWithOfflineAboutFile.WorkConnectSetEvent += new SimpleEvent(WorkConnectSetEventHandler);
            CTRL_WorkWithOfflineAboutFile.WorkOfflineSetEvent += new SimpleEvent(WorkOfflineSetEventHandler);
            CTRL_WorkWithOfflineAboutFile.AboutFileDataReceivedEvent += new SimpleEvent(AboutFileDataReceivedEventHandler);

            // Starting in connected mode makes Connect and Disconnect also switch the Compile
            // menu.
            CTRL_WorkWithOfflineAboutFile.WorkConnected = true;

            // Value 0 gives English headers with shortcut hints and 1 gives Chinese headers; any
            // other value keeps the headers from the markup. The leading underscore marks the WPF
            // access key.
            if (SelneNia.MainMenu.LanguageType == 0)
            {
                Menu_File.Header = "_File";
                Menu_New.Header = "_New";
                Menu_Open.Header = "_Open";
                Menu_Close.Header = "_Close";
                Menu_Save.Header = "_Save   Ctrl+S";
                Menu_Save1.Header = "_Save As...   Ctrl+Shift+S";

                Menu_Edit.Header = "_Edit";
                Menu_Cut.Header = "_Cut   Ctrl+X";
                Menu_Copy.Header = "_Copy   Ctrl+C";
                Menu_Paste.Header = "_Paste   Ctrl+V";
                Menu_Undo.Header = "_Undo   Ctrl+Z";
                Menu_Redo.Header = "_Redo   Ctrl+Y";
                Menu_Find.Header = "_Find   Ctrl+F";

                Menu_Project.Header = "_Project";
                Menu_New1.Header = "_New";
                Menu_Open1.Header = "_Open";
                Menu_Close1.Header = "_Close";
                Menu_Save11.Header = "_Save";
                Menu_Save21.Header = "_Save As...   Ctrl+Shift+S";
                Menu_Openlow.Header = "_Open low level code";

                MENU_Compile.Header = "_Compile";

                Menu_Controller.Header = "_Controller";
                MENU_Controller_Download.Header = "_Download";
                MENU_Controller_Run.Header = "_Run";
            }
            else if (SelneNia.MainMenu.LanguageType == 1)
            {
                Menu_File.Header = "_文件";
                Menu_New.Header = "_新建";
                Menu_Open.Header = "_打开";
                Menu_Close.Header = "_关闭";
                Menu_Save.Header = "_保存";
                Menu_Save1.Header = "_另存为";

                Menu_Edit.Header = "_编辑";
                Menu_Cut.Header = "_剪切";
                Menu_Copy.Header = "_复制";
                Menu_Paste.Header = "_粘贴";
                Menu_Undo.Header = "_取消";
                Menu_Redo.Header = "_重置";
                Menu_Find.Header = "_查找";

                Menu_Project.Header = "_工程";
                Menu_New1.Header = "_新建";
                Menu_Open1.Header = "_打开";
                Menu_Close1.Header = "_关闭";
                Menu_Save11.Header = "_保存";
                Menu_Save21.Header = "_另存为";
                Menu_Openlow.Header = "_打开低级代码";

                MENU_Compile.Header = "_编译";

                Menu_Controller.Header = "_驱动器";
                MENU_Controller_Download.Header = "_下载";
                MENU_Controller_Run.Header = "_运行";
            }
        }

        /// <summary>
        /// With no handler at the current connection index the menus are left as they are. Compile
        /// is enabled only in connected mode; Download and Run are enabled in either mode.
        /// </summary>
        public void Connect()
        {
            int currIndx = Communication.ConnHandlerList.Instance.CurrentConnectionIndex;
            Communication.CommHandler currCommHandler = Communication.ConnHandlerList.Instance.GetConnection(currIndx);
            if (currCommHandler == null)
            {
                return;
            }

            if (CTRL_WorkWithOfflineAboutFile.WorkConnected)
            {
                MENU_Compile.IsEnabled = true;
            }
            MENU_Controller_Download.IsEnabled = true;
            MENU_Controller_Run.IsEnabled = true;
        }

        /// <summary>
        /// Unlike Connect, there is no connection lookup here. In offline mode Compile keeps its
        /// state, while Download and Run are always disabled.
        /// </summary>
        public void Disconnect()
        {
            if (CTRL_WorkWithOfflineAboutFile.WorkConnected)
            {
                MENU_Compile.IsEnabled = false;
            }
            MENU_Controller_Download.IsEnabled = false;
            MENU_Controller_Run.IsEnabled = false;
        }

        /// <summary>
        /// Fills the shared ControllerMessagesDataContainer.Instance from the given file.
        /// WorkConnectSetEventHandler hands that same instance to the panel, and both compilers
        /// read it from there.
        /// </summary>
        public void Init(string controllerCommandsListFlie)
        {
            ControllerMessagesDataHandler ctrlMsgDataHandler = new ControllerMessagesDataHandler();
            ctrlMsgDataHandler.InitCommandsList(controllerCommandsListFlie, ControllerMessagesDataContainer.Instance);
        }

        /// <summary>
        /// The dialog starts in the "IDE\" folder under the application base directory.
        /// RestoreDirectory puts the process's current directory back after the dialog closes.
        /// </summary>
        private void OpenProject()
        {
            System.Windows.Forms.OpenFileDialog openDialg = new System.Windows.Forms.OpenFileDialog();
            openDialg.RestoreDirectory = true;
            openDialg.Filter = "Project file|*." + PROJECT_FILE_EXTENTION;
            openDialg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory + "IDE\\";
            System.Windows.Forms.DialogResult dlgRes = openDialg.ShowDialog();
            if (dlgRes != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            string projectPath = openDialg.FileName;
            // Guards against a path that is gone by the time the dialog returns; the user sees the
            // project-not-found message and nothing else changes.
            if (!File.Exists(projectPath))
            {
                SelneNia.ModalDialogHandler.Instance.ShowModalWindow(
                    MessBoxShowData.Instance.GetHeaderDescriptionByCode(SelneNia.EModalWinodwCodes.MSG_ErrorOccurred_HeaderDescriptionCode),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(SelneNia.EModalWinodwCodes.MSG_ProjectFileIsNotFound_DataDescriptionCode),
                    SelneNia.EDialogTheme.INFO, "", "", false);
                return;
            }

            // The old project and file are closed, and the label is cleared, before the new
            // project opens, so no state from the old project carries over.
            FRAME_WorkingErea.Visibility = Visibility.Hidden;
            IDE_Editor.Visibility = Visibility.Visible;
            IDE_FileExplorer.CloseProject();
            IDE_Editor.Menu_File_Close_Click(this, new RoutedEventArgs());
            IDE_Editor.LoadedFilePath = "";
            LABLE_LoadedFile.Content = "";

            IDE_FileExplorer.OpenProject(projectPath);
        }

        /// <summary>
        /// Doubles each underscore, because a WPF label treats one underscore as an access-key
        /// marker and hides it. After each insert the search resumes two characters on, past both
        /// underscores. For "a_b_c": j=1 gives "a__b_c", i=3; j=4 gives "a__b__c", i=6; no further
        /// match, so the loop stops.
        /// </summary>
        private void FileLoadedEvent(object sender, SimpleEvent_EventArgs e)
        {
            string loadedFileName = e.Message;
            int i = 0;
            for (int j = loadedFileName.IndexOf("_", i); j >= 0 && i < loadedFileName.Length; i = j + 2, j = loadedFileName.IndexOf("_", i))
            {
                loadedFileName = loadedFileName.Insert(j, "_");
            }
            LABLE_LoadedFile.Content = loadedFileName;
        }

        /// <summary>
        /// Closes only the project; whatever file the editor holds stays open.
        /// </summary>
        public void Close()
        {
            IDE_FileExplorer.CloseProject();
        }

        /// <summary>
        /// The editor alone decides whether the IDE may exit.
        /// </summary>
        public bool IsCanExit()
        {
            return IDE_Editor.IsCanExit();
        }

        public void Clear()
        {
            IDE_Editor.Clear();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void AddItemToLowerEreaList(string message)
        {
            if (message.Contains("@CompilerError: "))
            {
                string tempMessage = message;
                int index = tempMessage.IndexOf("@CompilerError: ");
                message = tempMessage.Substring(0, index);
                message += tempMessage.Substring(index + "@CompilerError: ".Length);

                SelneNia.ModalDialogHandler.Instance.ShowModalWindow(
                    MessBoxShowData.Instance.GetHeaderDescriptionByCode(SelneNia.EModalWinodwCodes.MSG_ErrorOccurred_HeaderDescriptionCode),
                    message, SelneNia.EDialogTheme.INFO, "", "", false);
            }

            LBOX_LowerErea.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate()
                {
                    LBOX_LowerErea.Items.Add(message);
                    // Selecting the newest item and scrolling to it keeps the latest output in
                    // view.
                    LBOX_LowerErea.SelectedIndex = LBOX_LowerErea.Items.Count - 1;
                    LBOX_LowerErea.ScrollIntoView(LBOX_LowerErea.SelectedItem);
                }
                ));
        }

        /// <summary>
        /// Any edit marks the project as not compiled. The Contains check adds the asterisk once,
        /// so repeated edits give "main.pup*" and never "main.pup**".
        /// </summary>
        private void FileModifiedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsProjectCompiled = false;
            LBOX_LowerErea.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(delegate
                {
                    string fileName = (string)LABLE_LoadedFile.Content;
                    if (!fileName.Contains("*"))
                    {
                        fileName += "*";
                    }
                    LABLE_LoadedFile.Content = fileName;
                }));
        }

        /// <summary>
        /// Remove(index) cuts from the first asterisk to the end: "main.pup*" becomes "main.pup".
        /// Saving does not mark the project as compiled.
        /// </summary>
        private void FileSavedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            LBOX_LowerErea.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(delegate
                {
                    string fileName = (string)LABLE_LoadedFile.Content;
                    int modifiedIndx = fileName.IndexOf("*");
                    if (modifiedIndx >= 0)
                    {
                        fileName = fileName.Remove(modifiedIndx);
                    }
                    LABLE_LoadedFile.Content = fileName;
                }));
        }

        /// <summary>
        /// The panel gets the shared command container before the connection check, so it is set
        /// even when Compile stays disabled.
        /// </summary>
        private void WorkConnectSetEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            CTRL_WorkWithOfflineAboutFile.CurrentControllerMessagesDataContainer = ControllerMessagesDataContainer.Instance;
            int currIndx = Communication.ConnHandlerList.Instance.CurrentConnectionIndex;
            Communication.CommHandler currCommHandler = Communication.ConnHandlerList.Instance.GetConnection(currIndx);
            if (currCommHandler == null)
            {
                MENU_Compile.IsEnabled = false;
                return;
            }

            MENU_Compile.IsEnabled = true;
        }

        private void WorkOfflineSetEventHandler(object sender, SimpleEvent_EventArgs e)
        {

        }

        /// <summary>
        /// Arriving about-file data enables Compile, whatever the connection state.
        /// </summary>
        private void AboutFileDataReceivedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            MENU_Compile.IsEnabled = true;
        }

        /// <summary>
        /// Each of the three lookup failures (product, version, data) disables Compile.
        /// </summary>
        private void ProductNotFoundEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            MENU_Compile.IsEnabled = false;
        }

        private void NoVersionFoundForProductFoundEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            MENU_Compile.IsEnabled = false;
        }

        private void NoDataFoundForProductVersionEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            MENU_Compile.IsEnabled = false;
        }

        /// <summary>
        /// The canvas fills the control, and the grid is 50 units shorter than the control.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            CANVAS_Main.Width = this.ActualWidth;
            CANVAS_Main.Height = this.ActualHeight;
            GRID_Main.Width = this.ActualWidth;
            GRID_Main.Height = this.ActualHeight - 50;
        }

        /// <summary>
        /// With no project open nothing happens at all.
        /// </summary>
        private void Menu_Compile_Click(object sender, RoutedEventArgs e)
        {
            if (IDE_FileExplorer.GetProjectData == null)
            {
                return;
            }

            // The open file is saved first, so the compiler reads what the editor shows; the
            // project file is saved next.
            if (IDE_Editor.LoadedFilePath != null && IDE_Editor.LoadedFilePath != "")
            {
                IDE_Editor.Menu_File_Save_Click(this, new RoutedEventArgs());
            }
            IDE_FileExplorer.SaveProject();

            // Marks from an earlier error are removed before a new compile.
            IDE_Editor.ClearAllMarkedLines();
            if (IDE_FileExplorer.GetProjectData == null)
            {
                CompileFile();
                return;
            }

            CompileProject();
        }

        /// <summary>
        /// The list is cleared here on the UI thread; the compile itself runs on a new thread so
        /// the window stays responsive, and its messages reach the list through
        /// AddItemToLowerEreaList.
        /// </summary>
        private void CompileProject()
        {
            LBOX_LowerErea.Items.Clear();
            
            Thread compilingThread = new Thread(new ThreadStart(RunCompilingThread));
            compilingThread.Start();
        }

        private void RunCompilingThread()
        {
            Compiler.ProjectCompiler projectCompiler = new Compiler.ProjectCompiler();
            projectCompiler.ProgressReportEvent += new Compiler.CompilerEvent(AddItemToLowerEreaList);

            AddItemToLowerEreaList("Compiling project: " + IDE_FileExplorer.GetProjectData.ProjectName);

            // The output folder is the project path up to its last backslash, or "." if there is
            // none: "C:\P\demo.puj" gives "C:\P".
            int lastIndexOfBackslash = IDE_FileExplorer.GetProjectData.ProjectPath.LastIndexOf("\\");
            String directory = @".";
            if (lastIndexOfBackslash >= 0)
            {
                directory = IDE_FileExplorer.GetProjectData.ProjectPath.Substring(0, lastIndexOfBackslash);
            }

            Dictionary<int, Compiler.LocationInHighCode> strLnInHghCodeData = new Dictionary<int, Compiler.LocationInHighCode>();
            String compiledData = "";
            try
            {
                List<String> filesList = new List<string>();
                // Each file is looked for in its own FileDirectory, or in the project file's
                // folder when that directory does not exist.
                foreach (ProjectExplorerItem projElement in IDE_FileExplorer.GetProjectData.ProjectFilesList)
                {
                    String projDir = System.IO.Path.GetDirectoryName(IDE_FileExplorer.GetProjectData.ProjectPath);
                    String fileDirectory = projElement.FileDirectory;
                    if (!Directory.Exists(projElement.FileDirectory))
                    {
                        fileDirectory = projDir;
                    }
                    filesList.Add(fileDirectory + "\\" + projElement.FileName);
                }

                // Send priority runs this ahead of the Normal-priority messages already queued.
                LBOX_LowerErea.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(
                                                delegate()
                                                {
                                                    LBOX_LowerErea.Visibility = System.Windows.Visibility.Visible;
                                                }));

                compiledData = projectCompiler.Compile(IDE_FileExplorer.GetProjectData.ProjectName, directory, filesList,
                                                CTRL_WorkWithOfflineAboutFile.CurrentControllerMessagesDataContainer, ref strLnInHghCodeData);

                // Size counts characters of the output, divided by 1000 at most once: 2500 shows
                // "2.5 KB", 999 shows "999 Bytes".
                double size = compiledData.Length;
                String measure = "Bytes";
                if (size >= 1000)
                {
                    size /= 1000;
                    measure = "KB";
                }

                AddItemToLowerEreaList("\r\nCompilation output size: " + size + " " + measure + "...");
                m_IsProjectCompiled = true;
            }
            catch (Compiler.ProjectCompiler_Exception exep)
            {
                String fileName = System.IO.Path.GetFileName(exep.FilePath);
                AddItemToLowerEreaList("\r\nError ocured in file " + fileName + " line " + exep.FileLine + ": " + exep.ErrorDescription);
                return;
            }

            // The output is written as <ProjectName>.cup beside the project file, replacing any
            // earlier one; GetFileToDownload and the low-level code menu read this same path.
            String upFileName = directory + "\\" + IDE_FileExplorer.GetProjectData.ProjectName + ".cup";
            StreamWriter upFileStream = new StreamWriter(upFileName);
            upFileStream.Write(compiledData);
            upFileStream.Close();

            AddItemToLowerEreaList("\r\nCompilation ended successfully ");
        }

        /// <summary>
        /// Compiles the editor's file on the UI thread, without the project's file list.
        /// </summary>
        private void CompileFile()
        {
            LBOX_LowerErea.Items.Clear();
            LBOX_LowerErea.Visibility = System.Windows.Visibility.Visible;
            Dictionary<int, Compiler.LocationInHighCode> strLnInHghCodeData = new Dictionary<int, Compiler.LocationInHighCode>();
            string fileName = IDE_Editor.LoadedFilePath;
            if (fileName == null || fileName == "")
            {
                // An unsaved file with text must be saved before it can be compiled. An empty
                // unsaved editor, or a cancelled Save As, is not compiled at all.
                if (IDE_Editor.EditorText != "")
                {
                    IDE_Editor.Menu_File_SaveAs_Click(this, new RoutedEventArgs());
                    fileName = IDE_Editor.LoadedFilePath;
                    if (fileName == null || fileName == "")
                    {
                        return;
                    }
                    // The label is refreshed through FileLoadedEvent so the new name gets its
                    // underscores doubled.
                    FileLoadedEvent(this, new SimpleEvent_EventArgs(System.IO.Path.GetFileName(fileName)));
                }
                else
                {
                    return;
                }
            }
            Compiler.FileCompiler fileCompiler = new Compiler.FileCompiler();
            String compiledData = fileCompiler.Compile(CTRL_WorkWithOfflineAboutFile.CurrentControllerMessagesDataContainer,
                                                fileName, ref strLnInHghCodeData);

            // The extension is swapped for ".cup": "C:\w\main.pup" becomes "C:\w\main.cup".
            string currExtention = System.IO.Path.GetExtension(fileName);
            String newFileName = fileName.Replace(currExtention, ".cup");
            StreamWriter upFileStream = new StreamWriter(newFileName);
            upFileStream.Write(compiledData);
            upFileStream.Close();

            AddItemToLowerEreaList("\r\nCompilation ended successfully");
        }

        /// <summary>
        /// The file-creation page gets the project's folder as its starting path, or "" when no
        /// project is open.
        /// </summary>
        private void Menu_File_New_Click(object sender, RoutedEventArgs e)
        {
            IDE_Editor.CloseFile();
            String directory = "";
            if (IDE_FileExplorer.GetProjectData != null)
            {
                int lastIndxBackslash = IDE_FileExplorer.GetProjectData.ProjectPath.LastIndexOf("\\");
                if (lastIndxBackslash >= 0)
                {
                    directory = IDE_FileExplorer.GetProjectData.ProjectPath.Substring(0, lastIndxBackslash);
                }
            }
            CreatedFileEvent(this, new SimpleEvent_EventArgs(directory));
        }

        private void Menu_File_Open_Click(object sender, RoutedEventArgs e)
        {
            IDE_Editor.Menu_File_Open_Click(sender, e);
        }

        public void Menu_File_Close_Click(object sender, RoutedEventArgs e)
        {
            IDE_Editor.Menu_File_Close_Click(sender, e);
            LABLE_LoadedFile.Content = "";
        }

        private void Menu_File_Save_Click(object sender, RoutedEventArgs e)
        {
            IDE_Editor.Menu_File_Save_Click(sender, e);
        }

        private void Menu_File_SaveAs_Click(object sender, RoutedEventArgs e)
        {
            IDE_Editor.Menu_File_SaveAs_Click(sender, e);
        }

        /// <summary>
        /// e.Message carries the new project's path; Navigate(null) clears the creation page out of
        /// the frame.
        /// </summary>
        private void ProjectItemCreatedEvent(object sender, SimpleEvent_EventArgs e)
        {
            FRAME_WorkingErea.Navigate(null);
            IDE_FileExplorer.OpenProject(e.Message);
        }

        /// <summary>
        /// Shared by both creation pages: cancelling clears the frame and shows the editor again.
        /// </summary>
        private void ProjectItemCancelEvent(object sender, SimpleEvent_EventArgs e)
        {
            FRAME_WorkingErea.Navigate(null);
            IDE_Editor.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// e.Message carries the new file's path, which is added to the open project.
        /// </summary>
        private void ProjectFileCreatedEvent(object sender, SimpleEvent_EventArgs e)
        {
            FRAME_WorkingErea.Navigate(null);
            IDE_FileExplorer.AddFileToProject(e.Message);
        }

        private void Menu_Edit_Cut_Click(object sender, RoutedEventArgs e)
        {
            IDE_Editor.Menu_Edit_Cut_Click(sender, e);
        }

        private void Menu_Edit_Copy_Click(object sender, RoutedEventArgs e)
        {
            IDE_Editor.Menu_Edit_Copy_Click(sender, e);
        }

        private void Menu_Edit_Paste_Click(object sender, RoutedEventArgs e)
        {
            IDE_Editor.Menu_Edit_Past_Click(sender, e);
        }

        private void Menu_Edit_Undo_Click(object sender, RoutedEventArgs e)
        {
            IDE_Editor.Menu_Edit_Undo_Click(sender, e);
        }

        private void Menu_Edit_Redo_Click(object sender, RoutedEventArgs e)
        {
            IDE_Editor.Menu_Edit_Redo_Click(sender, e);
        }

        private void Menu_Edit_Find_Click(object sender, RoutedEventArgs e)
        {
            IDE_Editor.Menu_Edit_Find_Click(sender, e);
        }

        /// <summary>
        /// Shows the creation page in project mode and hides the editor; a created project opens
        /// through ProjectItemCreatedEvent.
        /// </summary>
        private void Menu_Project_New_Click(object sender, RoutedEventArgs e)
        {
            CreateProjectItem projectItemCreator = new CreateProjectItem();
            projectItemCreator.IsProject = true;
            projectItemCreator.InitialPath = "";
            projectItemCreator.ProjectItemCreatedEvent += new SimpleEvent(ProjectItemCreatedEvent);
            projectItemCreator.ProjectItemCancelEvent += new SimpleEvent(ProjectItemCancelEvent);
            FRAME_WorkingErea.MinWidth = 500;
            FRAME_WorkingErea.MinHeight = 200;
            FRAME_WorkingErea.Navigate(projectItemCreator);
            FRAME_WorkingErea.Visibility = System.Windows.Visibility.Visible;
            IDE_Editor.Visibility = System.Windows.Visibility.Hidden;
        }

        private void Menu_Project_Open_Click(object sender, RoutedEventArgs e)
        {
            OpenProject();
        }

        /// <summary>
        /// If the editor declines to close its file, the project stays open. Otherwise the frame
        /// replaces the editor and the project is closed.
        /// </summary>
        private void Menu_Project_Close_Click(object sender, RoutedEventArgs e)
        {
            bool isEditorFileClosed = IDE_Editor.CloseFile();
            if (!isEditorFileClosed)
            {
                return;
            }

            FRAME_WorkingErea.Visibility = Visibility.Visible;
            IDE_Editor.Visibility = Visibility.Hidden;
            LABLE_LoadedFile.Content = "";

            IDE_FileExplorer.CloseProject();
        }

        private void Menu_Project_Save_Click(object sender, RoutedEventArgs e)
        {
            IDE_FileExplorer.SaveProject();
        }

        private void Menu_Project_SaveAs_Click(object sender, RoutedEventArgs e)
        {
            IDE_FileExplorer.SaveAsProject();
        }

        /// <summary>
        /// Opens &lt;ProjectName&gt;.cup from the project folder, the file RunCompilingThread
        /// writes. The editor gets no project data, and a missing file does nothing.
        /// </summary>
        private void Menu_Project_OpenLowLevelCode_Click(object sender, RoutedEventArgs e)
        {
            if (IDE_FileExplorer.GetProjectData == null)
            {
                return;
            }

            string filePath = IDE_FileExplorer.GetProjectData.ProjectPath;
            int indxLastBackslash = filePath.LastIndexOf("\\");
            if (indxLastBackslash >= 0)
            {
                filePath = filePath.Substring(0, indxLastBackslash);
            }
            filePath = filePath + "\\" + IDE_FileExplorer.GetProjectData.ProjectName + ".cup";
            if (!File.Exists(filePath))
            {
                return;
            }

            IDE_Editor.LoadFile(filePath, null);
        }

        /// <summary>
        /// Same page as a new project but in file mode; e.Message is the folder it starts in, and a
        /// created file joins the project through ProjectFileCreatedEvent.
        /// </summary>
        private void CreatedFileEvent(object sender, SimpleEvent_EventArgs e)
        {
            CreateProjectItem fileCreator = new CreateProjectItem();
            fileCreator.IsProject = false;
            fileCreator.InitialPath = e.Message;
            fileCreator.ProjectItemCreatedEvent += new SimpleEvent(ProjectFileCreatedEvent);
            fileCreator.ProjectItemCancelEvent += new SimpleEvent(ProjectItemCancelEvent);
            FRAME_WorkingErea.MinWidth = 500;
            FRAME_WorkingErea.MinHeight = 200;
            FRAME_WorkingErea.Navigate(fileCreator);
            FRAME_WorkingErea.Visibility = System.Windows.Visibility.Visible;
            IDE_Editor.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// The editor gets the project data along with the path, then replaces the frame.
        /// </summary>
        private void OpenFileEvent(object sender, SimpleEvent_EventArgs e)
        {
            IDE_Editor.LoadFile(e.Message, IDE_FileExplorer.GetProjectData);
            FRAME_WorkingErea.Visibility = System.Windows.Visibility.Hidden;
            IDE_Editor.Visibility = System.Windows.Visibility.Visible;
        }

        private void ProjectOpenedEvent(object sender, SimpleEvent_EventArgs e)
        {
            FRAME_WorkingErea.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// The editor and menu follow the main border's actual size.
        /// </summary>
        private void BRDR_MainErea_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            IDE_Editor.Width = BRDR_MainErea.ActualWidth;
            IDE_Editor.Height = BRDR_MainErea.ActualHeight;
            MENU_MainMenu.Width = BRDR_MainErea.ActualWidth;
        }

        private void BRDR_LowerErea_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            LBOX_LowerErea.Width = BRDR_LowerErea.ActualWidth;
            LBOX_LowerErea.Height = BRDR_LowerErea.ActualHeight;
        }

        private void LBOX_LowerErea_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            string currItem = (string)LBOX_LowerErea.SelectedItem;
            if (currItem == null || !currItem.ToLower().Contains("error"))
            {
                return;
            }
            int filePathStartIndx = currItem.IndexOf("\r\nError ocured in file ");
            if (filePathStartIndx < 0)
            {
                return;
            }
            // The "error" check above only filters lines; this marker is what actually locates the
            // file name.
            currItem = currItem.Substring(filePathStartIndx + "\r\nError ocured in file ".Length);
            int filePathEndIndx = currItem.IndexOf(" line ");
            if (filePathEndIndx < 0)
            {
                return;
            }
            string projFilePath = currItem.Substring(0, filePathEndIndx);
            // The path is rebuilt from the open project's folder; once the project is closed the
            // error line stays in the list but leads nowhere.
            if (IDE_FileExplorer.GetProjectData == null)
            {
                return;
            }
            int indxLastBackslash = IDE_FileExplorer.GetProjectData.ProjectPath.LastIndexOf("\\");
            string dir = @".";
            if (indxLastBackslash >= 0)
            {
                dir = IDE_FileExplorer.GetProjectData.ProjectPath.Substring(0, indxLastBackslash);
            }
            projFilePath = dir + "\\" + projFilePath;
            currItem = currItem.Substring(filePathEndIndx + " line ".Length);
            int indx = currItem.IndexOf(": ");
            if (indx < 0)
            {
                return;
            }
            string lineNumbeStr = currItem.Substring(0, indx);
            int lineNumber = 0;
            // A line part that is not a number leaves 0, so MarkLine receives -1.
            Int32.TryParse(lineNumbeStr, out lineNumber);
            IDE_Editor.LoadFile(projFilePath, IDE_FileExplorer.GetProjectData);
            IDE_Editor.MarkLine(lineNumber - 1);
        }

        private void Menu_Controller_Download_Click(object sender, RoutedEventArgs e)
        {
            // The dialog returns true for "Yes"; answering "No" cancels before anything else
            // changes.
            if (m_IsProjectCompiled == false)
            {
                bool isDownloadConfirmed = SelneNia.ModalDialogHandler.Instance.ShowModalWindow(
                    MessBoxShowData.Instance.GetHeaderDescriptionByCode(SelneNia.EModalWinodwCodes.MSG_ErrorOccurred_HeaderDescriptionCode),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(SelneNia.EModalWinodwCodes.MSG_ProjectIsNotCompiled_DataDescriptionCode),
                    SelneNia.EDialogTheme.INFO, "Yes", "No", false);
                if (!isDownloadConfirmed)
                {
                    return;
                }
            }
            
            // Set before StopStatuses, so every ErrorEventHandler call below finds it set and
            // restarts the statuses.
            m_IsInDownloadProcess = true;

            if (StopStatuses != null)
            {
                StopStatuses(this, new SimpleEvent_EventArgs());
            }

            Communication.CommHandler currCommHandler = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
            if (currCommHandler == null)
            {
                SelneNia.ModalDialogHandler.Instance.ShowModalWindow(
                    MessBoxShowData.Instance.GetHeaderDescriptionByCode(SelneNia.EModalWinodwCodes.MSG_ErrorOccurred_HeaderDescriptionCode),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(SelneNia.EModalWinodwCodes.MSG_ControllerIsNotConnected_DataDescriptionCode),
                    SelneNia.EDialogTheme.INFO, "", "", false);
                // Nothing is sent: the statuses paused above are restarted.
                ErrorEventHandler(this, new SimpleEvent_EventArgs());
                return;
            }

            String fileName = GetFileToDownload();
            if (fileName == null)
            {
                // Nothing is sent: the statuses paused above are restarted.
                ErrorEventHandler(this, new SimpleEvent_EventArgs());
                return;
            }

            // The command list is built from the chosen .cup file and the connection found above.
            // Events from the new sender finish the download state.
            List<string> UPCmdList = UserProgramCommands.GetDownloadCommands(fileName, currCommHandler);
            m_CommandListSender = new GeneralServicesWithCommunication.CommandListSender();
            m_CommandListSender.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            m_CommandListSender.SendEndedEvent += new SimpleEvent(SendEndedEventHandler);
            m_CommandListSender.Send(UPCmdList, true);
        }

        /// <summary>
        /// Returns null when nothing should be sent. With no project the user picks a file; with a
        /// project the file is &lt;ProjectName&gt;.cup beside the project file.
        /// </summary>
        private String GetFileToDownload()
        {
            ProjectData projData = IDE_FileExplorer.GetProjectData;
            String fileToDownload = "";
            if (projData == null)
            {
                //open file dialog
                System.Windows.Forms.OpenFileDialog openDialg = new System.Windows.Forms.OpenFileDialog();
                openDialg.Filter = "Compiled User Program file|*.cup";
                try
                {
                    // A missing settings entry throws; the exception is ignored and the dialog
                    // keeps its default folder.
                    openDialg.InitialDirectory = GeneralServicesForTools.SettingsHandler.Instance.GetSettingsData(
                        "IDE_CompiledUserProgram_StartDirectory");
                }
                catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
                {
                }
                System.Windows.Forms.DialogResult dlgRes = openDialg.ShowDialog();
                if (dlgRes != System.Windows.Forms.DialogResult.OK)
                {
                    return null;
                }

                String dirToOpen = System.IO.Path.GetDirectoryName(openDialg.FileName);
                // The chosen folder is stored so the next dialog opens there.
                GeneralServicesForTools.SettingsHandler.Instance.SetSettingsData(
                    "IDE_CompiledUserProgram_StartDirectory", dirToOpen);

                fileToDownload = openDialg.FileName;
            }
            else
            {
                //get from project dir
                String projDir = System.IO.Path.GetDirectoryName(projData.ProjectPath);
                fileToDownload = projDir + "\\" + projData.ProjectName + ".cup";
                // A missing output file shows a message and returns null, so the download stops.
                if (!File.Exists(fileToDownload))
                {
                    SelneNia.ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(SelneNia.EModalWinodwCodes.MSG_ErrorOccurred_HeaderDescriptionCode),
                                                                                MessBoxShowData.Instance.GetDataDescriptionByCode(SelneNia.EModalWinodwCodes.MSG_FileNotFound_DataDescriptionCode) + fileToDownload + MessBoxShowData.Instance.GetDataDescriptionByCode(SelneNia.EModalWinodwCodes.MSG_DoYouWantToContinue_DataDescriptionCode),
                                                                                SelneNia.EDialogTheme.INFO, "", "", false);
                    return null;
                }
            }

            return fileToDownload;
        }

        /// <summary>
        /// A normal end clears the flag before StartStatuses, so a later error does not restart the
        /// statuses a second time.
        /// </summary>
        void SendEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsInDownloadProcess = false;
            if (StartStatuses != null)
            {
                StartStatuses(this, new SimpleEvent_EventArgs());
            }

            SelneNia.ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(SelneNia.EModalWinodwCodes.MSG_ErrorOccurred_HeaderDescriptionCode),
                                                                            MessBoxShowData.Instance.GetDataDescriptionByCode(SelneNia.EModalWinodwCodes.MSG_EndOfSendingFile_DataDescriptionCode),
                                                                            SelneNia.EDialogTheme.INFO, "", "", false);
        }

        /// <summary>
        /// Sends one message on the current connection. The download flag and the statuses are left
        /// alone, so its errors restart nothing.
        /// </summary>
        private void Menu_Controller_Run_Click(object sender, RoutedEventArgs e)
        {
            Communication.CommHandler currCommHandler = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
            if (currCommHandler == null)
            {
                SelneNia.ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(SelneNia.EModalWinodwCodes.MSG_ErrorOccurred_HeaderDescriptionCode),
                                                                                MessBoxShowData.Instance.GetDataDescriptionByCode(SelneNia.EModalWinodwCodes.MSG_ControllerIsNotConnected_DataDescriptionCode),
                                                                            SelneNia.EDialogTheme.INFO, "", "", false);
                return;
            }

            GeneralServicesWithCommunication.SendOneMessage runUPCommand = new GeneralServicesWithCommunication.SendOneMessage();
            runUPCommand.ServiceEndedEvent += new IxveDor.DalvaTroCommunicatorEvent(ServiceEndedEventHandler);
            runUPCommand.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            runUPCommand.SendMessage("A", "ProgRun[1], -1");            
        }

        void ServiceEndedEventHandler(object sender, IxveDor.DalvaTroCommunicatorEventArgs e)
        {
        }

        /// <summary>
        /// Shared by the download sender, the Run command and the early exits of a download.
        /// Clearing the flag first means statuses restart at most once per download.
        /// </summary>
        void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (m_IsInDownloadProcess)
            {
                m_IsInDownloadProcess = false;
                if (StartStatuses != null)
                {
                    StartStatuses(this, new SimpleEvent_EventArgs());
                }
            }
        }
    }
}
