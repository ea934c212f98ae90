/*
 * Holds what is known about one source file: its path, resolved include paths, records of the
 * files it depends on, its defines, information lines and events. The constructor creates every
 * collection empty, so callers can add without null checks. IsContaining walks the dependency
 * records depth first and reports whether any of them, at any depth, has the given path. It throws
 * FileDependencyData_RecursiveContaining_Exception when the walk reaches the starting file again.
 */
using System;
using System.Collections.Generic;

namespace Compiler
{
    public class FileDependencyData_RecursiveContaining_Exception : Exception
    {
        public FileDependencyData_RecursiveContaining_Exception()
        {
        }
    }

    public class FileDependencyData
    {
        public FileDependencyData()
        {
            IncludeFilesList = new List<string>();
            FilesThisFileDependsOn = new List<FileDependencyData>();
            DefinesNameToValue = new Dictionary<string, string>();
            InformationList = new List<string>();
            EventsList = new List<EventData>();
        }

        public string FilePath { get; set; }
        public List<string> IncludeFilesList { get; set; }
        public List<FileDependencyData> FilesThisFileDependsOn { get; set; }
        public Dictionary<string, string> DefinesNameToValue { get; set; }
        public List<string> InformationList { get; set; }
        public List<EventData> EventsList { get; set; }

        /// <summary>
        /// Example: A depends on B, and B on C; A.IsContaining(C) fixes originalItemName to A's
        /// path, finds B is not C, then B's own list yields C and returns true.
        /// </summary>
        public bool IsContaining(FileDependencyData item,string originalItemName="")
        {
            // On the first call originalItemName is still empty. On nested calls it is the
            // starting file's path, so meeting it again means the dependencies form a cycle
            // through that file.
            if (this.FilePath == originalItemName) throw new FileDependencyData_RecursiveContaining_Exception();
            if (originalItemName == "") originalItemName = this.FilePath;
            foreach (FileDependencyData containingItem in this.FilesThisFileDependsOn)
            {
                if (containingItem.FilePath == item.FilePath) return true;
                if (containingItem.IsContaining(item, originalItemName)) return true;
            }
            return false;
        }

    }
}
