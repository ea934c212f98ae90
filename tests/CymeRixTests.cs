/*
 * Checks the user-program IDE's flow without its WPF controls. A project is created, edited and
 * reopened; its files are compiled the way the IDE does and written to a .cup; and that file is
 * downloaded and run. CreateProject writes the main source, and CompileProject reads the project
 * back, compiles its files and writes the .cup. The download test then builds commands from that
 * .cup, sends them with CommandListSender, and starts the program with SendOneMessage. Each test
 * instance works in its own temporary directory, which Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CanCommunicator;
using Communication;
using Compiler;
using CymeRix;
using GeneralServicesForTools;
using GeneralServicesWithCommunication;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 002 user-program IDE under Mono (its controls are WPF): the project file, compiling the
    /// project's files as the IDE hands them to ProjectCompiler, and downloading and running the
    /// compiled program on the controller stand-in through the queue.
    /// </summary>
    [Collection("Controller")]
    public class CymeRixTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own GUID-named
        /// directory.
        /// </summary>
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "CymeRixTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The recursive delete removes the project folder, its sources and any .cup.
            if (Directory.Exists(m_Dir))
                Directory.Delete(m_Dir, true);
        }

        private static ControllerMessagesDataContainer LoadTable()
        {
            var container = new ControllerMessagesDataContainer();
            new ControllerMessagesDataHandler().InitCommandsList(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PcSuiteData", "ControllerMessagesList.xml"), container);
            return container;
        }

        /// <summary>A new project whose main file holds the given source; returns its .puj path.</summary>
        private string CreateProject(string name, string mainSource)
        {
            string projectPath = ProjectFileHandler.CreateProject(m_Dir, name);
            // Overwrites the main .pup that CreateProject placed beside the project file with the
            // given source.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(projectPath), name + ".pup"), mainSource);
            return projectPath;
        }

        /// <summary>Compiles the project as the IDE's compile thread does and writes its .cup.</summary>
        private static string CompileProject(string projectPath)
        {
            ProjectData project = ProjectFileHandler.ReadProjectData(projectPath);
            string directory = Path.GetDirectoryName(project.ProjectPath);
            // Each item's directory and name are joined in project order, so the compiled list
            // follows the project file.
            List<string> files = project.ProjectFilesList.Select(item => Path.Combine(item.FileDirectory, item.FileName)).ToList();
            var map = new Dictionary<int, LocationInHighCode>();
            string compiled = new ProjectCompiler().Compile(project.ProjectName, directory, files, LoadTable(), ref map);
            string cupPath = Path.Combine(directory, project.ProjectName + ".cup");
            // This line is reached only when Compile returns; a compile error throws first and
            // leaves no .cup, which the error test checks.
            File.WriteAllText(cupPath, compiled);
            return cupPath;
        }

        [Fact]
        public void Project_CreateAddRenameRemoveSave_OpensAgainWithItsFiles()
        {
            string projectPath = ProjectFileHandler.CreateProject(m_Dir, "Demo");
            ProjectData project = ProjectFileHandler.ReadProjectData(projectPath);
            Assert.Equal("Demo", project.ProjectName);
            Assert.Equal(new[] { "Demo.pup" }, project.ProjectFilesList.Select(i => i.FileName));
            string folder = project.ProjectFilesList[0].FileDirectory;
            Assert.True(File.Exists(Path.Combine(folder, "Demo.pup")));

            // Adds Lib.puh and Old.pup after Demo.pup, then renames index 1 to Motion.puh and
            // removes index 2. The saved list should therefore be Demo.pup followed by Motion.puh.
            foreach (string name in new[] { "Lib.puh", "Old.pup" })
                project.ProjectFilesList.Add(new ProjectExplorerItem { FileName = name, FileDirectory = folder });
            project.ProjectFilesList[1].FileName = "Motion.puh";
            project.ProjectFilesList.RemoveAt(2);
            ProjectFileHandler.WriteProjectData(project);

            ProjectData reopened = ProjectFileHandler.ReadProjectData(projectPath);
            Assert.Equal("Demo", reopened.ProjectName);
            Assert.Equal(projectPath, reopened.ProjectPath);
            Assert.Equal(new[] { "Demo.pup", "Motion.puh" }, reopened.ProjectFilesList.Select(i => i.FileName));
            Assert.All(reopened.ProjectFilesList, i => Assert.Equal(folder, i.FileDirectory));
            // An item's ToString gives its file name.
            Assert.Equal("Motion.puh", reopened.ProjectFilesList[1].ToString());
        }

        [Fact]
        public void Compile_OpenProject_WritesItsCupFile()
        {
            string cupPath = CompileProject(CreateProject("Demo", "ASP=100\r\nAMO=1\r\n"));

            string cup = File.ReadAllText(cupPath);
            Assert.StartsWith("% ", cup);
            Assert.EndsWith("ASP=100\rAMO=1\r", cup);
        }

        [Fact]
        public void Compile_ErrorInProjectFile_LandsOnItsFileAndLine()
        {
            string projectPath = CreateProject("Demo", "AMO=1\r\nASP=100\r\nAXYZ=1\r\n");

            var e = Assert.ThrowsAny<ProjectCompiler_Exception>(() => CompileProject(projectPath));

            Assert.Equal("Demo.pup", Path.GetFileName(e.FilePath));
            Assert.Equal(3, e.FileLine);
            Assert.Contains("AXYZ", e.ErrorDescription);
            Assert.False(File.Exists(Path.ChangeExtension(projectPath, ".cup")));
        }

        [Fact]
        public void DownloadAndRun_CompiledProgram_ReachesTheControllerThroughTheQueue()
        {
            // Connects the shared controller link; the Controller collection keeps these tests
            // from running in parallel with other tests that use it.
            CommHandler commHandler = CommunicationTestHelper.Connect();
            string cupPath = CompileProject(CreateProject("Demo", "ASP=100\r\nAMO=1\r\n"));

            // Only the two ends of the list are checked: the download start command first and the
            // closing command last.
            List<string> commands = UserProgramCommands.GetDownloadCommands(cupPath, commHandler);
            Assert.Equal("ADownloadUProg\r", commands[0]);
            Assert.Equal("@#Firmware:#123\r", commands[commands.Count - 1]);
            bool isSent = false;
            string error = null;
            var done = new ManualResetEvent(false);
            var sender = new CommandListSender();
            // Either event releases the wait. On error isSent stays false, and the error text
            // becomes the assertion message.
            sender.SendEndedEvent += (s, e) => { isSent = true; done.Set(); };
            sender.ErrorEvent += (s, e) => { error = e.Message; done.Set(); };
            sender.Send(commands, true);
            Assert.True(done.WaitOne(60000), "download did not end");
            Assert.True(isSent, error);
            // TrimEnd drops the final '\r' so the split has no trailing empty entry; the lines
            // received must equal the .cup lines.
            Assert.Equal(File.ReadAllText(cupPath).TrimEnd('\r').Split('\r'), UserProgramStandIn.Program);

            var run = new SendOneMessage();
            string reply = null;
            var ran = new ManualResetEvent(false);
            run.ServiceEndedEvent += (s, e) => { reply = e.MessageFromController; ran.Set(); };
            run.ErrorEvent += (s, e) => { reply = e.Message; ran.Set(); };
            // Axis "A" with "ProgRun[1], -1" must reach the controller recorded as
            // "APROGRUN[1]=-1", and entry 1 must then be running.
            run.SendMessage("A", "ProgRun[1], -1");
            Assert.True(ran.WaitOne(10000), "no reply to ProgRun");
            Assert.StartsWith("OK", reply);
            Assert.Equal(1, UserProgramStandIn.RunningEntry);
            Assert.Contains("APROGRUN[1]=-1", ControllerStandIn.Instance.ReceivedCommands);
        }
    }
}
