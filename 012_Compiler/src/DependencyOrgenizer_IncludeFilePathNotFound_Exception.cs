/*
 * Reports an include that Orgenize could not resolve. The including file becomes the origin, the
 * character index of its #include becomes the position, and the missing path goes into the
 * description.
 */
namespace Compiler
{
    using System;

    public class DependencyOrgenizer_IncludeFilePathNotFound_Exception : DependencyOrgenizer_Exception
    {
        public DependencyOrgenizer_IncludeFilePathNotFound_Exception(String includeFile, string foundInFile, int indexInFile)
        {
            this.OrigionFilePath = foundInFile;
            this.ErrorDescription = "Include file not found: " + includeFile;
            this.OrigionFileIndex = indexInFile;
        }
    }
}
