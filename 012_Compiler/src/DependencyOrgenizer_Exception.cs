/*
 * Base exception for dependency ordering errors, carrying an origin path, description text and an
 * index.
 */
namespace Compiler
{
    using System;

    public class DependencyOrgenizer_Exception : Exception
    {
        public string OrigionFilePath { get; set; }

        public string ErrorDescription { get; set; }

        public int OrigionFileIndex { get; set; }
    }
}
