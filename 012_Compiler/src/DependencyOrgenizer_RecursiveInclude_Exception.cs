/*
 * Reports two files that contain each other. The one origin path and the other path go into the
 * description, and index 0 is passed at both throw sites.
 */
namespace Compiler
{
    using System;

    public class DependencyOrgenizer_RecursiveInclude_Exception : DependencyOrgenizer_Exception
    {
        public DependencyOrgenizer_RecursiveInclude_Exception(String includeFile, string foundInFile, int indexInFile)
        {
            this.OrigionFilePath = foundInFile;
            this.ErrorDescription = "Recursive include: " + includeFile;
            this.OrigionFileIndex = indexInFile;
        }
    }
}
