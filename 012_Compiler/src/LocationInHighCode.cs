/*
 * Holds a file path and a line number; the expression builder stores one per processed token,
 * keyed by its line counter.
 */
namespace Compiler
{
    public class LocationInHighCode
    {
        public string HighCodeFile { get; set; }
        public int    HighCodeLine { get; set; }

        public LocationInHighCode(string highCodeFile, int highCodeLine)
        {
            HighCodeFile = highCodeFile;
            HighCodeLine = highCodeLine;
        }
    }
}
