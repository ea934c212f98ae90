/*
 * Checks that every PUH file holds only directives, comments and blank lines. Each file is read
 * line by line with spaces and tabs removed, and block comments are skipped across lines. What
 * remains must start with #define, #definevar, #information or #event; anything else must begin
 * with "//" or a CR LF pair. The first bad line, or a line starting with #include, stops the check
 * with a ValidatePuhFiles_Exception carrying the file path and the one-based line number.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Compiler
{
    /// <summary>
    /// Internal signal that a line starts with #include; IsPuhFileValid catches it and reports the
    /// line as invalid.
    /// </summary>
    public class ValidatePuhFiles_IncludeDirective_Exception : Exception
    {
        public ValidatePuhFiles_IncludeDirective_Exception()
        {
        }
    }

    public class ValidatePuhFiles_Exception : Exception
    {
        public string OrigionFilePath { get; set; }
        public string ErrorDescription { get; set; }
        public int OrigionFileIndex { get; set; }

        /// <summary>
        /// The description is fixed, so every failure, including an #include, gets the same
        /// message.
        /// </summary>
        public ValidatePuhFiles_Exception(int exceptionFileIndex, string filePath)
        {
            OrigionFilePath = filePath;
            OrigionFileIndex = exceptionFileIndex;
            ErrorDescription = "The line is not valid in a PUH file";
        }
    }

    public class ValidatePuhFiles
    {
        /// <summary>
        /// Files are checked in list order; the first failure ends the whole check.
        /// </summary>
        public void IsPuhFilesListValid(List<string> puhFilesList)
        {
            foreach (string puhFilePath in puhFilesList)
            {
                IsPuhFileValid(puhFilePath);
            }
        }

        private void IsPuhFileValid(string puhFilePath)
        {
            StreamReader reader = new StreamReader(puhFilePath);
            
            bool isInComment = false;
            string line = "";
            int lineIndex = 0;
            while (line != null)
            {
                lineIndex++;

                line = reader.ReadLine();

                if (line == null)
                {
                    reader.Close();
                    return;
                }

                // Whitespace is removed everywhere, not just trimmed, so "#define X 1" is checked
                // as "#defineX1".
                line = line.Replace(" ", "");
                line = line.Replace("\t", "");
                if (line == "")
                {
                    continue;
                }

                if (isInComment)
                {
                    bool isContinue;
                    HandleEndOfComment(ref line, ref isInComment, out isContinue);
                    if (isContinue)
                    {
                        continue;
                    }
                }

                // A line starting with "/*" opens a block comment.
                if (line.StartsWith("/*", StringComparison.Ordinal))
                {
                    bool isContinue;
                    HandleEndOfComment(ref line, ref isInComment, out isContinue);
                    if (isContinue)
                    {
                        continue;
                    }
                }

                bool isValidCommandLine = false;
                try
                {
                    isValidCommandLine = IsValidCompilerDirective(line);
                }
                catch (ValidatePuhFiles_IncludeDirective_Exception)
                {
                    reader.Close();
                    throw new ValidatePuhFiles_Exception(lineIndex, puhFilePath);
                }

                // A line that is not a directive passes only if it starts with "//" after
                // whitespace removal, or with a CR LF pair.
                if (!isValidCommandLine)
                {
                    if (!line.StartsWith("//", StringComparison.Ordinal))
                    {
                        if ((line[0] != '\r') || (line[1] != '\n'))
                        {
                            reader.Close();
                            throw new ValidatePuhFiles_Exception(lineIndex, puhFilePath);
                        }
                    }
                }
            }

            reader.Close();
            return;
        }

        /// <summary>
        /// Each keyword must sit at position 0 of the whitespace-free line; an #include there
        /// raises the signal exception instead of returning.
        /// </summary>
        private bool IsValidCompilerDirective(string line)
        {
            // Check if its an include tag
            //
            int index = line.IndexOf("#include");
            if (index == 0)
            {
                throw new ValidatePuhFiles_IncludeDirective_Exception();
            }

            index = line.IndexOf("#define");
            if (index == 0)
            {
                return true;
            }

            index = line.IndexOf("#definevar");
            if (index == 0)
            {
                return true;
            }

            index = line.IndexOf("#information");
            if (index == 0)
            {
                return true;
            }

            index = line.IndexOf("#event");
            if (index == 0)
            {
                return true;
            }

            return false;
        }

        private void HandleEndOfComment(ref string line, ref bool isInComment, out bool isContinue)
        {
            isContinue = false;
            int endOfCommentIndex = line.IndexOf("*/");
            
            // If no end of comment found
            //
            if (endOfCommentIndex < 0)
            {
                isInComment = true;
                isContinue = true;
                return;
            }

            // The end of the comment was found
            isInComment = false;
            int startIndex = endOfCommentIndex + "*/".Length;
            line = line.Substring(startIndex);
            line = line.Replace(" ", "");
            line = line.Replace("\t", "");

            if (line == "")
            {
                isContinue = true;
            }
        }
    }
       
}
