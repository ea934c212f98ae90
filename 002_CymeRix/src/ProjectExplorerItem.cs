namespace CymeRix
{
    /// <summary>
    /// One file of a user-program project (a .pup script or .puh header): its name and folder.
    /// The project explorer shows it by its name.
    /// </summary>
    public class ProjectExplorerItem
    {
        public string FileName;
        public string FileDirectory;

        public override string ToString()
        {
            return FileName;
        }
    }
}
