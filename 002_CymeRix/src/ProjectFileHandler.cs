using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace CymeRix
{
    /// <summary>
    /// Reads and writes the project file (.puj): the project's name, its path and the list of its
    /// .pup/.puh files, as XML.
    /// </summary>
    public static class ProjectFileHandler
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(ProjectData));

        /// <summary>The project in the given .puj file; ProjectPath is where it was read from.</summary>
        public static ProjectData ReadProjectData(string projectFilePath)
        {
            ProjectData projectData;
            using (StreamReader reader = new StreamReader(projectFilePath))
            {
                projectData = (ProjectData)Serializer.Deserialize(reader);
            }
            projectData.ProjectPath = projectFilePath;
            if (projectData.ProjectFilesList == null)
                projectData.ProjectFilesList = new List<ProjectExplorerItem>();
            return projectData;
        }

        /// <summary>Writes the project to its ProjectPath.</summary>
        public static void WriteProjectData(ProjectData projectData)
        {
            if (projectData == null)
                return;
            using (StreamWriter writer = new StreamWriter(projectData.ProjectPath))
            {
                Serializer.Serialize(writer, projectData);
            }
        }

        /// <summary>
        /// Creates a new project in its own folder (directory\name): the project file name.puj and
        /// an empty main script name.pup listed in it. Returns the project file's path.
        /// </summary>
        public static string CreateProject(string directory, string projectName)
        {
            string projectFolder = Path.Combine(directory, projectName);
            Directory.CreateDirectory(projectFolder);

            ProjectExplorerItem mainFile = new ProjectExplorerItem();
            mainFile.FileName = projectName + "." + CymeRixControl.SCRIPT_FILE_EXTENTION;
            mainFile.FileDirectory = projectFolder;
            string mainFilePath = Path.Combine(projectFolder, mainFile.FileName);
            if (!File.Exists(mainFilePath))
                File.Create(mainFilePath).Close();

            ProjectData projectData = new ProjectData();
            projectData.ProjectName = projectName;
            projectData.ProjectPath = Path.Combine(projectFolder, projectName + "." + CymeRixControl.PROJECT_FILE_EXTENTION);
            projectData.ProjectFilesList = new List<ProjectExplorerItem>();
            projectData.ProjectFilesList.Add(mainFile);
            WriteProjectData(projectData);
            return projectData.ProjectPath;
        }
    }
}
