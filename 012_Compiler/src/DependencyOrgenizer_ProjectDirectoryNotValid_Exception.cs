/*
 * Reports a null, empty or missing project directory. The path is appended to the description, so
 * the description ends blank for null or empty input.
 */
namespace Compiler
{
    public class DependencyOrgenizer_ProjectDirectoryNotValid_Exception : DependencyOrgenizer_Exception
    {
        public DependencyOrgenizer_ProjectDirectoryNotValid_Exception(string projectDirectory)
        {
            this.OrigionFilePath = "";
            this.ErrorDescription = "Project directory is not valid: " + projectDirectory;
            this.OrigionFileIndex = 0;
        }
    }
}
