/*
 * Thrown by Orgenize for a null or empty file list, with no origin path and index 0.
 */
namespace Compiler
{
    public class DependencyOrgenizer_FilesListInvalid_Exception : DependencyOrgenizer_Exception
    {
        public DependencyOrgenizer_FilesListInvalid_Exception()
        {
            this.OrigionFilePath = "";
            this.ErrorDescription = "Project files list is not valid";
            this.OrigionFileIndex = 0;
        }
    }
}
