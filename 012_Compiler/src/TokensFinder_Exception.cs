/*
 * Base exception for tokenizing errors. Subclasses set ErrorDescription, and FileCompiler copies
 * it and the file index into a ProjectCompiler_Exception.
 */
namespace Compiler
{
    using System;

    public class TokensFinder_Exception : Exception
    {
        public TokensFinder_Exception(int exceptionFileIndex)
        {
            this.ExceptionFileIndex = exceptionFileIndex;
        }

        public int ExceptionFileIndex { get; set; }

        public string ErrorDescription { get; set; }
    }
}
