namespace Compiler
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Compiler.Properties;

    /// <summary>
    /// Thrown if couldent find main file in selection to compile
    /// </summary>
    public class ProjectFilesSelector_MainNotFound_Excetpion : ProjectCompiler_Exception
    { 
    }

    /// <summary>
    /// Thrown if couldent find a puh file of the project
    /// </summary>
    public class ProjectFilesSelector_PuhFileNotFound_Excetpion : ProjectCompiler_Exception
    {
    }

    /// <summary>
    /// This class handle selection of files in project - pup for main files and puh for library files
    /// </summary>
    public class ProjectFilesSelector
    {
        #region Public methods

        /// <summary>
        /// This function does selection of files in project
        /// </summary>
        /// <param name="projectName">Given project name</param>
        /// <param name="projectDirectory">Directory of the project</param>
        /// <param name="projectFilesList">List of projects files</param>
        /// <param name="projectPupFiles">All selected pup files</param>
        /// <param name="projectPuhFiles">All selected puh files</param>
        public void Select(
            string projectName,
            string projectDirectory,
            List<string> projectFilesList,
            out List<string> projectPupFiles,
            out List<string> projectPuhFiles)
        {
            projectPupFiles = null;
            projectPuhFiles = null;
            // The main file must be named after the project, e.g. "Proj" in "C:\P" gives
            // "C:\P\Proj.pup".
            string mainFileName = Path.Combine(projectDirectory, projectName + ".pup");
            // The match is exact and case sensitive, so the list must hold paths built the same
            // way.
            bool mainFound = this.IsMainProjectFileFound(mainFileName, projectFilesList);
            if (!mainFound)
            {
                // FileLine 0 and an empty FilePath, because this error belongs to no source file.
                throw new ProjectFilesSelector_MainNotFound_Excetpion()
                          {
                              ErrorDescription = Compiler_Strings.Default.MainFileNotFound, 
                              FileLine = 0, 
                              FilePath = String.Empty
                          };
            }

            projectPupFiles = new List<string>();
            // Only the main file is returned as .pup; any other .pup in the list is ignored.
            projectPupFiles.Add(mainFileName);
            projectPuhFiles = this.GetPuhFiles(projectDirectory, projectFilesList); 
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// This function finc if main project file is in the files list
        /// </summary>
        /// <param name="mainFileName">File name wanted</param>
        /// <param name="filesList">List of all files in the project</param>
        /// <returns>If it is in the projet and false esle</returns>
        private bool IsMainProjectFileFound(string mainFileName, List<string> filesList)
        {
            // Uses List.IndexOf, an ordinal string comparison.
            int start = filesList.IndexOf(mainFileName);
            if (start < 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This function find all the files with "puh" extention
        /// </summary>
        /// <param name="projectDirectory">The project directory to look for the files</param>
        /// <param name="projectFiles">All project's files</param>
        /// <returns>List of files with puh path</returns>
        private List<string> GetPuhFiles(string projectDirectory,
            List<string> projectFiles)
        {
            List<string> toret = new List<string>();
            foreach (string file in projectFiles)
            {
                string fileExtention = Path.GetExtension(file);
                // Contains, not equality, so any extension holding "puh" matches, in any case.
                if (fileExtention.ToLower().Contains("puh"))
                {
                    //We need to make sure the dependency path is right for us
                    string prettyPath = Path.GetFileName(file);
                    // Each header is looked up in the project directory whatever folder the list
                    // entry names, e.g. "D:\x\lib.puh" becomes "<projectDirectory>\lib.puh".
                    prettyPath = Path.Combine(projectDirectory, prettyPath);
                    // A missing header stops selection at once with the full path in the message.
                    if (!File.Exists(prettyPath))
                    {
                        throw new ProjectFilesSelector_PuhFileNotFound_Excetpion()
                                  {
                                      ErrorDescription = Properties.Compiler_Strings.Default.FaileToFindPuhFile + prettyPath,
                                      FileLine = 0,
                                      FilePath = String.Empty
                                  };
                    }

                    toret.Add(prettyPath);
                }
            }

            return toret; 
        }

        #endregion
    }
}
