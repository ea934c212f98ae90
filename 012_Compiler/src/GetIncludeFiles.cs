/*
 * Reads each project source file and lists the header files it includes, returning one
 * FileDependencyData per source file with FilePath and IncludeFilesList filled in. A line counts
 * as an include only when "#include" is its first non-blank text. The quoted name is resolved
 * against the including file's folder. It must contain "puh", appear in the project header list
 * and exist on disk. Failures raise GetIncludeFiles_Exception subclasses that carry the 1-based
 * line number and the source path; any other error is rewrapped as ProjectCompiler_Exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Compiler
{
    public class GetIncludeFiles_Exception : Exception
    {
        /// <summary>
        /// Path of the source file whose include line failed, with OrigionFileIndex holding that
        /// line's 1-based number.
        /// </summary>
        public string OrigionFilePath { get; set; }
        public string ErrorDescription { get; set; }
        public int OrigionFileIndex { get; set; }

        public GetIncludeFiles_Exception(int exceptionFileIndex, string filePath)
            : base()
        {
            OrigionFilePath = filePath;
            OrigionFileIndex = exceptionFileIndex;
        }
    }
    public class GetIncludeFiles_IncludeFileNotPuh_Exception : GetIncludeFiles_Exception
    {
        public GetIncludeFiles_IncludeFileNotPuh_Exception(int exceptionFileIndex, string filePath)
            : base(exceptionFileIndex, filePath)
        {
            // The message text comes from the project's string resources.
            this.ErrorDescription = Properties.Compiler_Strings.Default.IncludeFileNotPuh;
        }
    }


    public class GetIncludeFiles_IncludeFileNotInProject_Exception : GetIncludeFiles_Exception
    {
        public GetIncludeFiles_IncludeFileNotInProject_Exception(int exceptionFileIndex, string filePath, string includeFile)
            : base(exceptionFileIndex, filePath)
        {
            // The include name is put on its own line ahead of the resource message.
            this.ErrorDescription = includeFile + "\r\n" + Properties.Compiler_Strings.Default.IncludeFileNotInProject;
        }
    }


    public class GetIncludeFiles_IncludeFileDontExist_Exception : GetIncludeFiles_Exception
    {
        public GetIncludeFiles_IncludeFileDontExist_Exception(int exceptionFileIndex, string filePath, string includeFile)
            : base(exceptionFileIndex, filePath)
        {
            this.ErrorDescription = includeFile + "\r\n" + Properties.Compiler_Strings.Default.IncludeFileDontExist;
        }
    }



    public class GetIncludeFiles
    {
        public List<FileDependencyData> Get(List<string> projectPupFiles, List<string> projectPuhFiles, ref bool[] genDataOcupiedItems)
        {
            // Results keep the order of projectPupFiles.
            List<FileDependencyData> orgenizedFiles = new List<FileDependencyData>();
            FileDependencyData fileData;
            foreach (string filePath in projectPupFiles)
            {
                fileData = new FileDependencyData();
                try
                {
                    fileData.FilePath = filePath;
                    fileData.IncludeFilesList = GetPupFileIncludeFiles(filePath, projectPuhFiles);
                    orgenizedFiles.Add(fileData);
                }
                catch (GetIncludeFiles_Exception)
                {
                    // Include errors are rethrown unchanged so the file and line survive. Anything
                    // else, such as a failure to open the file, keeps only its message.
                    throw;
                }
                catch (Exception e)
                {
                    throw new ProjectCompiler_Exception() { ErrorDescription = e.Message };
                }
            }
            return orgenizedFiles;
        }

        private List<string> GetPupFileIncludeFiles(string filePath, List<string> projectPuhFiles)
        {
            // The source file's folder is the base for include names that have no folder part.
            string folder = Path.GetDirectoryName(filePath);
            StreamReader file = new StreamReader(filePath);
            List<string> fileIncludeFilesList=new List<string>();
            int fileLine=0;
            string line;
            line = file.ReadLine();
            while (line != null)
            {
                // Incremented before any check, so fileLine is the 1-based number of the line just
                // read, including skipped ones.
                fileLine++;
                // Cheap filter: lines without the text are skipped before any trimming.
                if (!line.Contains("#include"))
                {
                    line = file.ReadLine();
                    continue;
                }
                RemoveWhiteSpacesFromLineStart(ref line);

                int commandStart = line.IndexOf("#include");
                // Text before the directive disqualifies the line; "// #include x.puh" has the
                // directive at index 3, so it is ignored.
                if (commandStart != 0)
                {
                    line = file.ReadLine();
                    continue;
                }
                string includeFile = GetIncludeFileFromExpression(line);
                // A bare "#include" with nothing after it yields an empty name and is skipped
                // without an error.
                if ((includeFile != null) && (includeFile != ""))
                {
                    // Case-insensitive substring test, so "lib.PUH" passes, as does any name
                    // containing "puh" anywhere.
                    if (!includeFile.ToLower().Contains("puh"))
                        throw new GetIncludeFiles_IncludeFileNotPuh_Exception(fileLine, filePath);
                    string includeFileFolder = Path.GetDirectoryName(includeFile);
                    if (includeFileFolder=="")
                        includeFileFolder = folder;
                    // Example: source "C:\proj\main.pup" with "#include "lib.puh"" gives folder
                    // "C:\proj" and path "C:\proj\lib.puh".
                    string includeFilePath = Path.Combine(includeFileFolder, includeFile);
                    // List.IndexOf compares strings exactly and case-sensitively, so the built
                    // path must match the project list's spelling.
                    int projectFileIndex = projectPuhFiles.IndexOf(includeFilePath);
                    if (projectFileIndex < 0)
                        throw new GetIncludeFiles_IncludeFileNotInProject_Exception(fileLine, filePath,includeFile);
                    // Project membership is checked before existence, so a file missing from both
                    // reports the project error.
                    if (!File.Exists(includeFilePath))
                        throw new GetIncludeFiles_IncludeFileDontExist_Exception(fileLine, filePath, includeFile);
                    fileIncludeFilesList.Add(includeFilePath);
                }

                line = file.ReadLine();
            }
            // The reader is closed only after the last line has been read.
            file.Close();
            return fileIncludeFilesList;
        }

        /// <summary>
        /// Strips only spaces and tabs; a line of nothing but blanks becomes empty.
        /// </summary>
        private void RemoveWhiteSpacesFromLineStart(ref string line)
        {

            int idx = 0;
            for (; (idx < line.Length); idx++)
            {
                if (((line[idx] != ' ') && (line[idx] != '\t')))
                    break;
            }
            line = line.Substring(idx);
        }

        private string GetIncludeFileFromExpression(string line)
        {
            int commandStart = line.IndexOf("#include");
            // Example: "#include  "lib.puh"" leaves "  "lib.puh"", then trimming blanks and quotes
            // gives lib.puh.
            string includeFile=line.Substring(commandStart + "#include".Length);

            // Cuts the name at a "\r\n" if the text contains one.
            int newLineIndex = includeFile.IndexOf("\r\n");
            if (newLineIndex >= 0)
                includeFile = includeFile.Substring(0, newLineIndex);

            char[] trimChars = { ' ', '\t' };
            includeFile = includeFile.Trim(trimChars);

            char[] quoteChars = { '"' };
            // Trim removes every leading and trailing double quote, but not other delimiters such
            // as angle brackets.
            includeFile = includeFile.Trim(quoteChars);

            return includeFile;
        }
    }
}
