/*
 * Loads a parameters file as a list of name=value lines. Blank lines are skipped, all tabs and
 * spaces are removed, and lines that start with // are dropped. Any other line without = throws
 * ParametersFileReader_InvalidLine_Exception.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ParametersHandling
{
    public class ParametersFileReader
    {
        public class ParametersFileReader_InvalidLine_Exception : Exception
        {

        }

        public List<string> ReadAllParameters(string filePath)
        {
            StreamReader fileReader = new StreamReader(filePath);
            List<string> parametersFromFile = new List<string>();
            string line = fileReader.ReadLine();
            while (line != null)
            {
                // Empty lines, and lines made only of spaces and tabs, are skipped here.
                if (line.Trim(' ', '\t') == string.Empty)
                {
                    line = fileReader.ReadLine();
                    continue;
                }

                //delete tabs and spaces:
                string[] denominatorsOfSeparetors = new string[] { "\t", " " };
                foreach (string denominatorOfSeparator in denominatorsOfSeparetors)
                {
                    // Spaces and tabs are removed everywhere in the line, so "Kp = 10 // x"
                    // becomes "Kp=10//x" and is kept whole, trailing comment included.
                    line = line.Replace(denominatorOfSeparator, string.Empty);
                }

                int isLineIsCommentIndex = line.IndexOf("//");
                // Only a // at the start counts as a comment, and the check runs after stripping,
                // so indented comments are skipped too.
                if (isLineIsCommentIndex == 0)
                {
                    //This line is comment. Move to the next one.
                    line = fileReader.ReadLine();
                    continue;
                }

                int indexOfMissingEqualSignIndex = line.IndexOf("=");

                if (indexOfMissingEqualSignIndex < 0)
                {
                    //file format is not legal. the user probably changed it
                    fileReader.Close();
                    throw new ParametersFileReader_InvalidLine_Exception();
                }

                // Lines are stored as read, without being split into name and value.
                parametersFromFile.Add(line);
                line = fileReader.ReadLine();
            }

            fileReader.Close();

            return parametersFromFile;
        }
    }
}
