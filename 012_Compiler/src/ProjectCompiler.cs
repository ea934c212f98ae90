using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using GeneralServicesForTools;

namespace Compiler
{
    public class ProjectCompiler_Exception : Exception
    {
        private int m_FileLine;
        private string m_ErrorDescription;

        public string FilePath { get; set; }

        public ProjectCompiler_Exception()
        {
        }

        /// <summary>
        /// Wraps a preprocessor error; FilePath must be set before FileLine, because the FileLine
        /// setter reads that file.
        /// </summary>
        public ProjectCompiler_Exception(string filePath, FilePreProcessor_Exception ex)
        {
            FilePath = filePath;
            FileLine = ex.ExceptionFileIndex;
            ErrorDescription = ex.ErrorDescription;
        }

        public ProjectCompiler_Exception(DependencyOrgenizer_Exception ex)
        {
            FilePath = ex.OrigionFilePath;
            FileLine = ex.OrigionFileIndex;
            ErrorDescription = ex.ErrorDescription;
        }

        /// <summary>
        /// Sets m_FileLine directly, so the stored value is the raw file index and is not converted
        /// to a line.
        /// </summary>
        public ProjectCompiler_Exception(GetIncludeFiles_Exception ex)
        {
            FilePath = ex.OrigionFilePath;
            m_FileLine = ex.OrigionFileIndex;
            ErrorDescription = ex.ErrorDescription;
        }

        public ProjectCompiler_Exception(ValidatePuhFiles_Exception ex)
        {
            FilePath = ex.OrigionFilePath;
            m_FileLine = ex.OrigionFileIndex;
            ErrorDescription = ex.ErrorDescription;
        }

        public string ErrorDescription
        {
            get
            {
                return m_ErrorDescription;
            }

            set
            {
                m_ErrorDescription = "@CompilerError: " + value;
            }
        }

        /// <summary>
        /// Setting an index of 0 gives line 1; any other value is converted to a line count by
        /// reading the file at FilePath.
        /// </summary>
        public int FileLine
        {
            get
            {
                return m_FileLine;
            }

            set
            {
                if (value == 0)
                {
                    m_FileLine = 1;
                    return;
                }

                // Count the lines till we get to the target file index
                //
                StreamReader reader = new StreamReader(FilePath);
                string fileData = reader.ReadToEnd();
                reader.Close();

                int currentIndex = 0;
                int lineIndex = 0;
                // Counts CRLF breaks up to the one that ends the index's line, which gives the line
                // number. For "a\r\nb\r\nc", index 4 gives 2 and index 6, on the last line with no
                // break, gives 3.
                while (currentIndex < value)
                {
                    int newLineStart = fileData.IndexOf("\r\n", currentIndex);
                    if (newLineStart < 0)
                    {
                        // If we are here we reached the end of the file; text after the last break is one more line
                        //
                        if (!fileData.EndsWith("\r\n", StringComparison.Ordinal))
                            lineIndex++;
                        break;
                    }

                    lineIndex++;

                    // Resuming one char after '\r' skips only that character, and the search
                    // restarts at '\n'.
                    currentIndex = newLineStart + 1;
                }

                m_FileLine = lineIndex;
            }
        }
    }

    public class ProjectCompiler
    {
        #region Progress event

        public event CompilerEvent ProgressReportEvent;

        #endregion

        /// <summary>
        /// Compiles all project files in dependency order into one low level string, filling the
        /// map from low level lines to high level locations.
        /// </summary>
        public string Compile(string projectName, string projectDirectory, List<string> projectFilesList, 
            ControllerMessagesDataContainer controllerMessagesDataContainer, ref Dictionary<int, LocationInHighCode> lowLevelCodeLineToHighCodeLocation)
        {
            ReportProgress("Starting to compile project " + projectName + " at directory " + projectDirectory + "...");

            // Check that the project directory is valid
            //
            if (!Directory.Exists(projectDirectory))
            {
                // FileLine is 0 here, so the setter never opens a file, even with an empty
                // FilePath.
                throw new ProjectCompiler_Exception()
                {
                    FilePath = "",
                    FileLine = 0,
                    ErrorDescription = "The project directory was not found: " + projectDirectory
                };
            }

            ReportProgress("Project directory " + projectDirectory + " found...");

            // Find all project files and all puh files
            //
            List<string> xmlProjectFilesList;
            List<string> puhFilesList;
            ProjectFilesSelector projectFilesSelector = new ProjectFilesSelector();
            projectFilesSelector.Select(projectName, projectDirectory, projectFilesList, out xmlProjectFilesList, out puhFilesList);

            ReportProgress("Got project files...");

            // Valid that the PUH files are valid and only hold the correct content
            //
            try
            {
                ValidatePuhFiles validatePuhFiles = new ValidatePuhFiles();
                validatePuhFiles.IsPuhFilesListValid(puhFilesList);
            }
            catch (ValidatePuhFiles_Exception ex)
            {
                throw new ProjectCompiler_Exception(ex);
            }

            ReportProgress("Checked PUH files...");
   
            // Create the genaral data item ocupation list
            //
            bool[] genDataOcupiedItems = new bool[1001];

            // Get all files dependency data
            //
            GetIncludeFiles getIncludeFiles = new GetIncludeFiles();
            List<FileDependencyData> fileOrganizer = null;
            try
            {
                // Include resolution may mark general data items as used.
                fileOrganizer = getIncludeFiles.Get(xmlProjectFilesList, puhFilesList, ref genDataOcupiedItems);
            }
            catch (GetIncludeFiles_Exception ex)
            {
                throw new ProjectCompiler_Exception(ex);
            }

            ReportProgress("Got PUP file include files list...");
           
            // Get all file data and pre-process it
            //
            string lowLevelCode = "";
            FilePreProcessor filePreProcessor = new FilePreProcessor();
            filePreProcessor.ProgressReportEvent += this.ReportProgress;

            // Keep track of already added labels list - a label is distinct
            // from the post label values:
            // The label can be $SomeLabel_cmd, or $SomeLabel_loop or $SomeLabel_function
            // and it may repeat multiple times. The post value is to distinguish them.
            // So if we encounter an already added label (like a command between several projects)
            // We count on the post label fix to make it unique, but we need to put its entry
            // only once -this is what this list is for.
            // The key is the full label entry (with the post fix) while the value is
            // the label index (the entry without the prefix) - to be used
            //
            Dictionary<string, int> lowLevelLabelsAdded = new Dictionary<string, int>();

            int currentLogicalLineNumber = 0;

            FileCompiler fileCompiler = new FileCompiler();

            ReportProgress("Start to go over the project files...");
            foreach (FileDependencyData fileDependencyData in fileOrganizer)
            {
                ReportProgress("Start handling file " + fileDependencyData.FilePath + "...");

                // Read the file
                //
                string fileData = fileCompiler.ReadCurrentFile(fileDependencyData.FilePath);
                // An empty file adds no code and no labels, and it is skipped.
                if (fileData == "")
                {
                    // This may be an empty file
                    // (we checked earlier if it exists), just continue
                    //
                    continue;
                }

                // Pre Process the file data
                //
                FileDependencyData fileDependencyForPreProcessor = fileDependencyData;
                // Preprocessing uses the same occupancy array, so variable slots never collide
                // between files.
                fileData = fileCompiler.PreProcess(fileData, filePreProcessor, ref fileDependencyForPreProcessor, ref genDataOcupiedItems);
               
                // Compile the file
                //
                fileCompiler.CompileToLowLevel(fileData, fileDependencyData, controllerMessagesDataContainer, ref lowLevelCode, 
                    ref lowLevelLabelsAdded, ref lowLevelCodeLineToHighCodeLocation, ref currentLogicalLineNumber);

                ReportProgress("Finished handling file " + fileDependencyData.FilePath + "...");
            }

            // If the low level code was not generated (empty file), return now
            //
            if (lowLevelCode == "")
            {
                this.ReportProgress("The output of the compilation is empty...");
                return lowLevelCode;
            }

            // Prepare the low level file header
            //
            this.ReportProgress("Building low level file header...");

            LowLevelFileHeaderBuileder lowLevelFileHeaderBuileder = new LowLevelFileHeaderBuileder();
            // The header is built last because it wraps the finished code and needs the full file
            // list.
            lowLevelCode = lowLevelFileHeaderBuileder.BuildHeader(lowLevelCode, projectName, fileOrganizer);

            ReportProgress("Compilation finished...");
            return lowLevelCode;
        }

        /// <summary>
        /// Keeps only paths with a .pup extension, case-insensitive.
        /// </summary>
        private List<string> GetProjectFiles(string[] directoryFiles)
        {
            List<string> projectFilesList = new List<string>();

            foreach (string filePath in directoryFiles)
            {
                string extension = Path.GetExtension(filePath);
                if (extension.ToLower() != ".pup")
                {
                    continue;
                }

                projectFilesList.Add(filePath);
            }

            return projectFilesList;
        }

        private void ReportProgress(string message)
        {
            if (ProgressReportEvent != null)
            {
                ProgressReportEvent(message);
            }
        }
    }
}
