using System;
using System.Windows;
using System.Windows.Controls;

using SelneNia;

using System.Collections.Generic;

using System.IO;

using CymeRix;

using System.Security.Cryptography;

using System.Threading;

using Communication;

using GeneralServices;


using System.Windows.Forms;

using GeneralServicesForTools;

using Compiler;

using System.Windows.Threading;

namespace DalvaTro
{

	// TestIde Object
	/// <summary>
	/// Interaction logic for TestIDE.xaml
	/// </summary>
	public partial class TestIDE : Page, CynevexPageCommunicationInterface
	{
		Thread m_Thread;

		public class TestIDE_OutputTextCheck_NumOfLineMismatch_Exception : Exception { }

		public TestIDE()
		{
			InitializeComponent();

			// Connect to event relevant to Offline details references (see below)
			CTRL_WorkWithOfflineAboutFile.ProductNotFoundEvent += ProductNotFoundEventHandler;
			CTRL_WorkWithOfflineAboutFile.NoVersionFoundForProductFoundEvent += NoVersionFoundForProductFoundEventHandler;
			CTRL_WorkWithOfflineAboutFile.NoDataFoundForProductVersionEvent += NoDataFoundForProductVersionEventHandler;
			CTRL_WorkWithOfflineAboutFile.WorkConnectSetEvent += WorkConnectSetEventHandler;
			CTRL_WorkWithOfflineAboutFile.WorkOfflineSetEvent += WorkOfflineSetEventHandler;
			CTRL_WorkWithOfflineAboutFile.AboutFileDataReceivedEvent += AboutFileDataReceivedEventHandler;

			// Connection to controller commands should always be available
			CTRL_WorkWithOfflineAboutFile.WorkConnected = true;

			// Offline details references will be updated and set on the first time the page
			// is connected or after clicking the plus button

			// Block canvas untill connected to controller or plus button clicked
			CANVAS_Test.IsEnabled = false;
		}

		/// <summary>
		/// This method should be implemented in any page that support working with controller, 
		/// that method will be called by CynevexWindow class when trying to open connection.
		/// In this method all the connection opening code that relevant to main page should be implemented
		/// </summary>
		public void Connect()
		{
			Communication.CommHandler l_Comm = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
			if (l_Comm == null)
			{
				return;
			}

			// Check for files/messages to update only for first time,
			// we want that page will work offline right after load page or after clicking the plus button
			if (CTRL_WorkWithOfflineAboutFile.WorkConnected)
			{
				CANVAS_Test.IsEnabled = true;
			}

		}

		/// <summary>
		/// This method should be implemented in any page that support working with controller, 
		/// that method will be called by CynevexWindow class when trying to close connection.
		/// In this method all the connection closing code that relevant to main page should be implemented
		/// </summary>
		public void Disconnect(bool isCommunicationError = false)
		{
			if (CTRL_WorkWithOfflineAboutFile.WorkConnected)
			{
				CANVAS_Test.IsEnabled = false;
			}
		}

		/// <summary>
		/// This event handler will open the modal window
		/// </summary>
		/// <param name="e"></param>
		private void BTN_BrowseTestsScriptsFolder_Click(object sender, RoutedEventArgs e)
		{
			FolderBrowserDialog l_FileDialog = new FolderBrowserDialog();
			try
			{
				l_FileDialog.SelectedPath = SettingsHandler.Instance.GetSettingsData("TestIDE_CreateNew_StartDirectory");
			}
			catch (GeneralServicesForTools.CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
			{ }

			DialogResult l_Res = l_FileDialog.ShowDialog();

			if (l_Res != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}

			SettingsHandler.Instance.SetSettingsData("TestIDE_CreateNew_StartDirectory", l_FileDialog.SelectedPath);
			this.TBOX_TestsScriptsFolder.Text = l_FileDialog.SelectedPath;
		}

		private void BTN_Start_Click(object sender, RoutedEventArgs e)
		{
			progressBar.Value = 0.0;
			progressBar.Visibility = Visibility.Visible;
			LABLE_RunningProject.Visibility = Visibility.Visible;
			
			// The test loop runs on its own thread so the UI keeps updating; every control access
			// from it goes through the dispatcher.
			m_Thread = new Thread(RunTest);
			m_Thread.Start();
		}

		/// <summary>
		/// Runs off the UI thread. Each subfolder of the chosen folder is one test project, and the
		/// run stops at the first project that throws.
		/// </summary>
		public void RunTest()
		{
			string testsScriptsFolder = "";
			// The folder text is read through the dispatcher because the text box belongs to the
			// UI thread.
			TBOX_TestsScriptsFolder.Dispatcher.Invoke(DispatcherPriority.Normal, 
				(System.Action)(() => { testsScriptsFolder = TBOX_TestsScriptsFolder.Text; }));

			// An empty or missing folder makes this throw; it is reported and the run ends as not
			// passed, with no project compiled.
			bool allTestsPassed = true;
			string[] testsProjects = new string[0];
			try
			{
				testsProjects = Directory.GetDirectories(testsScriptsFolder);
			}
			catch (Exception e)
			{
				ModalDialogHandler.Instance.ShowModalWindow("Test IDE",
					"Folder:\t\t" + testsScriptsFolder +
					"\r\nException:\t" + e.Message,
					EDialogTheme.INFO);
				allTestsPassed = false;
			}
			// Each project advances the bar by an equal share, for example 4 projects give 25 per
			// step. With no subfolders this is infinity, but the loop body never runs.
			double progressSteps = 100.0 / testsProjects.Length;

			foreach (string testProject in testsProjects)
			{
				progressBar.Dispatcher.Invoke(DispatcherPriority.Normal, ((System.Action)(() =>
				{
					// The bar is advanced before the project compiles, so it shows the project now
					// in progress, not the ones finished.
					progressBar.Value += progressSteps;
				})));
				try
				{
					CompileProject(testProject, CTRL_WorkWithOfflineAboutFile.CurrentControllerMessagesDataContainer);

				}
				catch (Exception e)
				{
					// Any failure has already been reported in a modal window inside
					// CompileProject, so the loop only records it and stops.
					allTestsPassed = false;
					break;
				}
			}

			if (allTestsPassed)
			{
				// This is called directly from the worker thread, not through the dispatcher.
				SelneNia.ModalDialogHandler.Instance.ShowModalWindow(
					MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.TestIdeHeader),
					MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.TestIde_AllTestsPassed),
					SelneNia.EDialogTheme.INFO);
			}

			progressBar.Dispatcher.Invoke(DispatcherPriority.Normal, (System.Action)(() =>
			{
				progressBar.Visibility = Visibility.Hidden;
				LABLE_RunningProject.Visibility = Visibility.Hidden;
			}));
		}

		/// <summary>
		/// The whole compile runs inside a dispatcher call on the UI thread, because the project
		/// explorer and the modal windows need it. Exceptions are carried out of the lambda and
		/// rethrown on the caller's thread.
		/// </summary>
		private void CompileProject(string projectPath, ControllerMessagesDataContainer controllerMessagesDataContainer)
		{
			Exception receivedException = null;
			this.Dispatcher.Invoke(DispatcherPriority.Normal, (System.Action)(() =>
			{
				try
				{
					string projectName = System.IO.Path.GetFileName(projectPath);
					LABLE_RunningProject.Content = projectName;

					string projectFilePath = projectPath + "\\" + projectName + ".puj";
					// A folder without a matching .puj or .cup file is skipped silently and counts
					// as passed.
					if (!File.Exists(projectFilePath))
					{
						return;
					}

					string projectLowLevelFilePath = projectPath + "\\" + projectName + ".cup";
					if (!File.Exists(projectLowLevelFilePath))
					{
						return;
					}

					CymeRix_ProjectExplorer l_ProjectExplorer = new CymeRix_ProjectExplorer();
					l_ProjectExplorer.OpenProject(projectFilePath);

					ProjectData l_ProjectData = l_ProjectExplorer.GetProjectData;

					Dictionary<Int32, LocationInHighCode> l_LocationInCodeChart = new Dictionary<Int32, LocationInHighCode>();

					List<string> commandToAdd = new List<string>();
					for (int i = 0; i < l_ProjectData.ProjectFilesList.Count; i++)
					{
						// A listed file whose directory no longer exists is looked up in the
						// folder that holds the project file instead.
						var fileDir = Path.GetDirectoryName(l_ProjectData.ProjectPath);
						var projectDir = l_ProjectData.ProjectFilesList[i].FileDirectory;
						if (!Directory.Exists(l_ProjectData.ProjectFilesList[i].FileDirectory))
						{
							projectDir = fileDir;
							// In case the file wasn't found we will try to look in the project directory
						}
						commandToAdd.Add(projectDir + "\\" + l_ProjectData.ProjectFilesList[i].FileName);
					}


					System.String l_outputLowLevelCode = "";
					try
					{
						ProjectCompiler l_ProjectCompiler = new ProjectCompiler();
						l_outputLowLevelCode = l_ProjectCompiler.Compile(projectName, projectPath, commandToAdd, controllerMessagesDataContainer, ref l_LocationInCodeChart);
					}
					catch (ProjectCompiler_Exception ex)
					{
						string errorDescription = ex.ErrorDescription;
						// Only the text after the compiler error marker is shown. If the marker is
						// absent, the whole description is kept.
						var errDescriptionIndex = ex.ErrorDescription.IndexOf("@CompilerError: ");
						if (errDescriptionIndex >= 0)
						{
							errorDescription = ex.ErrorDescription.Substring(errDescriptionIndex + "@CompilerError: ".Length);
						}

						ModalDialogHandler.Instance.ShowModalWindow("Test IDE",
							"Project:\t\t" + projectName +
							"\r\nFile:\t\t" + ex.FilePath +
							"\r\nLine:\t\t" + ex.FileLine +
							"\r\nDescritpion:\t" + errorDescription,
							EDialogTheme.INFO);

						// Exception will be handled here - MB of error and file name + line me
						// PROJECT_COMPILING_ERROR # 1
						throw;
					}
					catch (Exception ex)
					{
						ModalDialogHandler.Instance.ShowModalWindow("Test IDE",
							"Project:\t\t" + projectName +
							"\r\nFile:\t\t" + projectName + ".puj" + 
							"\r\nException:\t" + ex.Message,
							EDialogTheme.INFO);

						// Exception will be handled here - MB of error and file name + line me
						// PROJECT_COMPILING_ERROR # 1
						throw;
					}

					CheckLowLevelMatching(projectName, projectFilePath, projectLowLevelFilePath, l_outputLowLevelCode);
				}
				catch (Exception ex)
				{
					// Captured here because an exception thrown inside the dispatcher lambda would
					// not reach RunTest's loop directly.
					receivedException = ex;
				}
			}));

			if (receivedException != null)
			{
				throw receivedException;
			}
		}

		/// <summary>
		/// Header lines are the leading lines that start with '%'. The count includes the first
		/// non-header line, for example 2 header lines give 3. A line with no characters, such as
		/// the one after a trailing '\r', throws IndexOutOfRangeException.
		/// </summary>
		private void SplitHeaderFromLowLevel(string lowLevelCode, out string header, out string cleanLowLevelCode, out int numberOfHeaderLines)
		{
			var delimeter = new char[] {'\r'};
			var lowLevelLines = lowLevelCode.Split(delimeter);
			header = "";
			numberOfHeaderLines = 0;
			foreach(var lowLevelLine in lowLevelLines)
			{
				numberOfHeaderLines++;
				if (lowLevelLine[0] != '%')
				{
					break;
				}

				header += lowLevelLine + '\r';
			}

			// The header was rebuilt with a '\r' after each line, so its length equals the header
			// prefix of the input. The clean code keeps the '\n' that followed the last header
			// '\r' when lines end in CRLF.
			cleanLowLevelCode = lowLevelCode.Substring(header.Length);
		}

		private void CheckLowLevelMatching(string projectName, string projectFilePath, string projectLowLevelFilePath, string lowLevelCode)
		{
			string compiledHeader;
			string compiledCleanLowLevelCode;
			int numberOfCompiledHeaderLines;
			SplitHeaderFromLowLevel(lowLevelCode, out compiledHeader, out compiledCleanLowLevelCode, out numberOfCompiledHeaderLines);

			// The expected file is read in full and its header is removed the same way, so only
			// the code bodies are compared and header differences are ignored. A file saved with
			// CRLF line endings is brought to the compiler's '\r' first, so each of its header
			// lines still starts with '%' and its lines compare with the compiled ones.
			StreamReader sr = new StreamReader(projectLowLevelFilePath);
			string fileLowLevelFile = sr.ReadToEnd().Replace("\r\n", "\r");
			sr.Close();

			string fileHeader;
			int numberOfFileHeaderLines;
			string fileCleanLowLevelCode;
			SplitHeaderFromLowLevel(fileLowLevelFile, out fileHeader, out fileCleanLowLevelCode, out numberOfFileHeaderLines);

			if (compiledCleanLowLevelCode != fileCleanLowLevelCode)
			{
				// The compiled header count is passed so the reported line can be shown relative
				// to the whole compiled output.
				HandleMismatchingLowLevel(projectName, projectFilePath, compiledCleanLowLevelCode, fileCleanLowLevelCode, numberOfCompiledHeaderLines);
			}
		}

		private void HandleMismatchingLowLevel(string projectName, string projectFilePath, 
			string compiledCleanLowLevelCode, string fileCleanLowLevelCode, int numberOfCompiledHeaderLines)
		{
			// Every path through this method ends in an exception, so a mismatch always fails the
			// test.
			int mismatchingLine = 0;
			try
			{
				mismatchingLine = GetMismatchingLine(compiledCleanLowLevelCode, fileCleanLowLevelCode);
			}
			catch (TestIDE_OutputTextCheck_NumOfLineMismatch_Exception ex)
			{
				// The chance that it will be the same tags in different number of lines is low
				// if this exception will be thrown then the chart has commandText's file that are not
				// in the correct order

				SelneNia.ModalDialogHandler.Instance.ShowModalWindow(
					"Test IDE",
					"Project:\t\t" + projectName + 
					"\r\nThe compiled output text don't match the cup files - " +
					"\r\nThe number of lines is diffirent for each",
					EDialogTheme.INFO);
				throw;
			}

			if (mismatchingLine >= 0)
			{
				SelneNia.ModalDialogHandler.Instance.ShowModalWindow(
					"Test IDE",
					"Project:\t\t" + projectName +
					"\r\nFile:\t\t" + projectFilePath +
					"\r\nMismatch line:\t" + (mismatchingLine + numberOfCompiledHeaderLines) +
					"\r\nDescritpion:\t" + "The compiled output text don't match the cup files",
					EDialogTheme.INFO);

				// LowLevelTestFailed_CompiledLineMisMatch
				// #7
			}
			else
			{
				// This branch is taken when the strings differ but every '\r'-separated line
				// matches.
				SelneNia.ModalDialogHandler.Instance.ShowModalWindow(
					"Test IDE",
					"Project:\t\t" + projectName +
					"\r\nThe compiled output text don't match the cup files at unknown line",
					EDialogTheme.INFO);

				// LowLevelTestFailed_CompiledUnknownMisMatch
				// #8
			}

			// A plain exception is enough; the caller only needs to know the test failed.
			throw new Exception();
		}

		private int GetMismatchingLine(string lowLevelCode, string fileLowLevelFile)
		{
			// Splitting on '\r' alone leaves any '\n' at the start of the following line, so both
			// texts must use the same line endings to compare equal.
			var delimeter = new char[] {'\r'};
			var lowLevelLines = lowLevelCode.Split(delimeter);
			var fileLowLevelLines = fileLowLevelFile.Split(delimeter);
			if (lowLevelLines.Length != fileLowLevelLines.Length)
			{
				throw new TestIDE_OutputTextCheck_NumOfLineMismatch_Exception();
			}

			for (int i = 0; i < lowLevelLines.Length; i++)
			{
				string lowLevelLine = lowLevelLines[i];
				string fileLowLevelLine = fileLowLevelLines[i];
				if (lowLevelLine != fileLowLevelLine)
				{
					return i;
				}
			}

			// -1 means no line differed after splitting.
			return -1;
		}

		/// <summary>
		/// This event handler will function only when WorkConnected is set to true,
		/// the User will work in connected mode and will connected to controller, and data references will be loaded onto him
		/// </summary>
		/// <param name="e"></param>
		private void WorkConnectSetEventHandler(object sender, SimpleEvent_EventArgs e)
		{
			// Uses the shared container once connected; CompileProject passes it to the compiler.
			CTRL_WorkWithOfflineAboutFile.CurrentControllerMessagesDataContainer = ControllerMessagesDataContainer.Instance;
		}

		/// <summary>
		/// This event handler will function only when work offline is set to true, (if user control is connected to controller)
		/// or doesn't need to connected to controller before loading data references
		/// </summary>
		/// <param name="e"></param>
		private void WorkOfflineSetEventHandler(object sender, SimpleEvent_EventArgs e)
		{

		}

		/// <summary>
		/// This event handler function when all data references loaded successfuly
		/// </summary>
		/// <param name="e"></param>
		private void AboutFileDataReceivedEventHandler(object sender, SimpleEvent_EventArgs e)
		{
			// Enables the test controls once the data the compiler needs is loaded.
			CANVAS_Test.IsEnabled = true;
		}

		/// <summary>
		/// This event handler function when product file not found
		/// </summary>
		/// <param name="e"></param>	
		private void ProductNotFoundEventHandler(object sender, SimpleEvent_EventArgs e)
		{
			CANVAS_Test.IsEnabled = false;
		}

		/// <summary>
		/// This event handler function when non version found in the product file
		/// </summary>
		/// <param name="e"></param>	
		private void NoVersionFoundForProductFoundEventHandler(object sender, SimpleEvent_EventArgs e)
		{
			CANVAS_Test.IsEnabled = false;
		}

		/// <summary>
		/// This event handler function when non relevant data found in aboutFile section of version file
		/// </summary>
		/// <param name="e"></param>	
		private void NoDataFoundForProductVersionEventHandler(object sender, SimpleEvent_EventArgs e)
		{
			CANVAS_Test.IsEnabled = false;
		}

	}
}
