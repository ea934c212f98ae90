/*
 * Orders a project's source files so each file comes before the files that include it. Orgenize
 * checks its inputs, creates one FileDependencyData per listed path, keyed by the exact path
 * string, and then reads every file to link its record to the records of the files it #includes.
 * It then reorders the list by insertion. Each include target must exist on disk and be one of the
 * listed paths. Two files that contain each other raise a recursive include exception.
 */
namespace Compiler
{
    using System.Collections.Generic;
    using System;
    using System.IO;

    public class DependencyOrgenizer
    {
        /// <summary>
        /// A null or empty list, or a null, empty or missing directory, throws before any file is
        /// read. A path listed twice makes Dictionary.Add throw an ArgumentException.
        /// </summary>
        public List<Compiler.FileDependencyData> Orgenize(string projectDirectory, List<string> applicationFilesList)
        {
            if (applicationFilesList == null)
            {
                throw new DependencyOrgenizer_FilesListInvalid_Exception();
            }

            if (applicationFilesList.Count == 0)
            {
                throw new DependencyOrgenizer_FilesListInvalid_Exception();
            }

            if (projectDirectory == null)
            {
                throw new DependencyOrgenizer_ProjectDirectoryNotValid_Exception("");
            }

            if (projectDirectory == "")
            {
                throw new DependencyOrgenizer_ProjectDirectoryNotValid_Exception("");
            }

            if (!System.IO.Directory.Exists(projectDirectory))
            {
                throw new DependencyOrgenizer_ProjectDirectoryNotValid_Exception(projectDirectory);
            }

            Dictionary<string, FileDependencyData> filePathToDependencyData = new Dictionary<string, FileDependencyData>();
            List<FileDependencyData> output_OrderedFileDataList = new List<FileDependencyData>();

            FileDependencyData currentFile;
            foreach (var file in applicationFilesList)
            {
                currentFile = new FileDependencyData();
                currentFile.FilePath = file;
                output_OrderedFileDataList.Add(currentFile);
                // The list and the dictionary hold the same record objects, so dependency links
                // added later point at the records that get reordered.
                filePathToDependencyData.Add(currentFile.FilePath, currentFile);
            }

            // Every record must exist before any file is scanned, because an include may name a
            // file that comes later in the list.
            foreach (FileDependencyData file in output_OrderedFileDataList)
            {
                this.GetIncludedFiles(file, projectDirectory, filePathToDependencyData);
            }

            this.ArrangeInDependencyOrder(ref output_OrderedFileDataList);
            return output_OrderedFileDataList;
        }

        /// <summary>
        /// Fills FilesThisFileDependsOn from every #include in the file that no "//" before it on
        /// its line comments out. The include path is matched as an exact string key, so it must
        /// be written exactly as it appears in the project file list.
        /// </summary>
        private void GetIncludedFiles(FileDependencyData currentFile, string projectDirectory, Dictionary<string, FileDependencyData> filePathToDependencyData)
        {
            System.IO.StreamReader streamReader = new System.IO.StreamReader(currentFile.FilePath);
            string currentFileData = streamReader.ReadToEnd();
            streamReader.Close();

            // The list is reset before the empty check, so an empty file ends with an empty
            // dependency list and not a stale one.
            currentFile.FilesThisFileDependsOn = new List<FileDependencyData>();
            if (currentFileData == "")
            {
                return;
            }

            // Each match sets i to its index, and the step then adds the length of "#include", so
            // the next search starts past that directive. Example: a match at 10 sets i to 10, and
            // the next search starts at 18.
            for (int i = 0; i < currentFileData.Length; i = i + "#include".Length)
            {
                int index = currentFileData.IndexOf("#include", i);
                if (index < 0)
                {
                    return;
                }

                i = index;
                if (DefineHandlersServices.IsDefineCommentedOut(currentFileData, i))
                {
                    continue;
                }

                string includeFile = this.GetIncludeFileFromExpression(currentFileData, i);
                // A relative path such as "lib.h" becomes Path.Combine(projectDirectory, "lib.h"),
                // and that joined string is the key looked up below.
                if (!Path.IsPathRooted(includeFile))
                {
                    includeFile = Path.Combine(projectDirectory, includeFile);
                }

                if (!System.IO.File.Exists(includeFile))
                {
                    throw new DependencyOrgenizer_IncludeFilePathNotFound_Exception(includeFile, currentFile.FilePath, i);
                }

                // A file that exists on disk but is not in the project list fails with the same
                // exception as a missing file.
                if (!filePathToDependencyData.ContainsKey(includeFile))
                {
                    throw new DependencyOrgenizer_IncludeFilePathNotFound_Exception(includeFile, currentFile.FilePath, i);
                }

                FileDependencyData dependencyFile = filePathToDependencyData[includeFile];
                // Including the same file twice adds the same record twice.
                currentFile.FilesThisFileDependsOn.Add(dependencyFile);
            }
        }

        /// <summary>
        /// The path is the text after "#include" up to the first "\r\n", or up to the end of the
        /// data if there is none. Spaces and tabs are trimmed from both ends, then double quotes.
        /// Example: '#include  "a.h"' followed by CRLF gives a.h. Other delimiters such as angle
        /// brackets are kept.
        /// </summary>
        private string GetIncludeFileFromExpression(string fileData, int startIndex)
        {
            int startOfIncludeIndex = fileData.IndexOf("#include", startIndex);
            string theRest = fileData.Substring(startOfIncludeIndex + "#include".Length);
            int endOfIncludeIndex = theRest.IndexOf("\r\n");
            if (endOfIncludeIndex >= 0)
            {
                theRest = theRest.Substring(0, endOfIncludeIndex);
            }

            theRest = theRest.Trim(new char[] { ' ', '\t' });
            theRest = theRest.Trim(new char[] { '\"' });
            return theRest;
        }

        /// <summary>
        /// Builds a new list by insertion. Each record is appended and then compared backwards with
        /// every earlier entry, and the new record moves in front of each entry that contains it
        /// according to IsContaining. Example: for [A, B] where A includes B, B is appended at 1, A
        /// at 0 contains B, so B moves to 0, giving [B, A].
        /// </summary>
        private void ArrangeInDependencyOrder(ref List<FileDependencyData> orderedList)
        {
            // Arange the list in a way taht every file is before any files that dependant on it. Check that there are no reccursive dependencies.
            List<FileDependencyData> newOrderedList = new List<FileDependencyData>();
            foreach (FileDependencyData newlyAddedFile in orderedList)
            {
                newOrderedList.Add(newlyAddedFile);
                int newlyAddedFileIndex = newOrderedList.Count - 1;
                for (int j = newlyAddedFileIndex - 1; j >= 0; j--)
                {
                    FileDependencyData enumeratedFile = (FileDependencyData)newOrderedList[j];
                    bool isDependentOnNewlyAddedFile = false;
                    try
                    {
                        isDependentOnNewlyAddedFile = enumeratedFile.IsContaining(newlyAddedFile, "");
                    }
                    catch (FileDependencyData_RecursiveContaining_Exception)
                    {
                        // Base on FileDependencyData.IsContaining logic, here the reccursive chanted file is the newly added file.
                        throw new DependencyOrgenizer_RecursiveInclude_Exception(newlyAddedFile.FilePath, enumeratedFile.FilePath, 0);
                    }

                    if (isDependentOnNewlyAddedFile)
                    {
                        // If the new record also contains the earlier one, the two contain each
                        // other, which no order can satisfy.
                        bool hasRecursiveDependency = newlyAddedFile.IsContaining(enumeratedFile, "");
                        if (hasRecursiveDependency)
                        {
                            throw new DependencyOrgenizer_RecursiveInclude_Exception(enumeratedFile.FilePath, newlyAddedFile.FilePath, 0);
                        }

                        this.MoveItemInOrderedList(newlyAddedFileIndex, j, ref newOrderedList);
                        // Later comparisons at lower j must move the record from where it now
                        // sits.
                        newlyAddedFileIndex = j;
                    }
                }
            }

            // The list is passed by ref, so the caller's variable now refers to the reordered
            // list.
            orderedList = newOrderedList;
        }

        /// <summary>
        /// Removes the item and reinserts it, so the entries between the two positions shift by
        /// one. Example: [A, B, C] moved from 2 to 0 gives [C, A, B].
        /// </summary>
        private void MoveItemInOrderedList(int fromIndex, int toIndex, ref List<FileDependencyData> newOrderedList)
        {
            FileDependencyData root = newOrderedList[fromIndex];
            newOrderedList.RemoveAt(fromIndex);
            newOrderedList.Insert(toIndex, root);
        }
    }
}
