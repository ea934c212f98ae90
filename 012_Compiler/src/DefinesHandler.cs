/*
 * Collects #define name-value pairs from a file's text into the DefinesNameToValue map of the
 * FileDependencyData it is given. HandleDefines jumps from one "#define" match to the next. It
 * skips matches that DefineHandlersServices reports as commented out, and it skips "#definevar"
 * lines. Each remaining line goes to DefineHandlersServices.ParseDefineLine. Lines are delimited
 * by "\r\n", and progress messages go to ProgressReportEvent only when it has subscribers.
 */
using System;

namespace Compiler
{
    public class DefineData
    {
        public string DefineName;
        public string DefineValue;
    }


    /// <summary>
    /// Carries a fixed description; the constructor argument is passed through as the error
    /// position.
    /// </summary>
    public class DefinesHandler_InvalidDefineExpression_Exception : FilePreProcessor_Exception
    {
        public DefinesHandler_InvalidDefineExpression_Exception(int exceptionFileLine)
            : base(exceptionFileLine)
        {
            this.ErrorDescription = "The define expression is invalid";
        }
    }

    public class DefinesHandler_DefineNameAlreadyExist_Exception : FilePreProcessor_Exception
    {
        public DefinesHandler_DefineNameAlreadyExist_Exception(int exceptionFileLine)
            : base(exceptionFileLine)
        {
            this.ErrorDescription = "The define name already exist";
        }
    }

    public class DefinesHandler
    {
        public event CompilerEvent ProgressReportEvent;

        /// <summary>
        /// A name defined twice throws DefinesHandler_DefineNameAlreadyExist_Exception and stops
        /// the scan, while pairs added before it stay in the map.
        /// </summary>
        public void HandleDefines(string fileData, ref FileDependencyData fileDependencyData)
        {

            ReportProgress("Handle defines...");
            int idx = 0;
            while (idx < fileData.Length)
            {
                // Searching from idx finds the next match anywhere in the text, not only at the
                // start of a line, which is why each match is checked for being commented out.
                int definePos = fileData.IndexOf("#define", idx);
                if (definePos < 0)
                    break;
                bool isDefineCommentedOut = DefineHandlersServices.IsDefineCommentedOut(fileData, definePos);
                if (isDefineCommentedOut) 
                {
                    // Resuming at the line break that ends the commented line means the next
                    // search starts on the following line; with no later line break, the commented
                    // line is the last one and the scan ends.
                    idx = fileData.IndexOf("\r\n", definePos);
                    if (idx < 0)
                        break;
                    continue;
                }
                int endOfDefine = fileData.IndexOf("\r\n", definePos);
                // A final define with no trailing "\r\n" runs to the end of the text.
                if (endOfDefine < 0)
                    endOfDefine = fileData.Length;
                string define = fileData.Substring(definePos, endOfDefine - definePos);
                
                // Filter out #definevar
                int definevarPos = define.IndexOf("#definevar");
                // Every "#definevar" line also matches "#define", so it has to be caught here
                // before it would be parsed as an ordinary define.
                if (definevarPos >= 0)
                {
                    idx = endOfDefine;
                    continue;
                }



                DefineData currDefineData = DefineHandlersServices.ParseDefineLine(define, definePos, "#define");
                ReportProgress("Defines found: " + currDefineData.DefineName + "/" + currDefineData.DefineValue + "...");
                // Dictionary.Add throws ArgumentException on a duplicate key, and that is turned
                // into the defines exception carrying the match's character offset.
                try { fileDependencyData.DefinesNameToValue.Add(currDefineData.DefineName, currDefineData.DefineValue); }
                catch (ArgumentException) { throw new DefinesHandler_DefineNameAlreadyExist_Exception(definePos); }
                idx = endOfDefine;
            }

            ReportProgress("Finished to handle defines...");

        }


        private void ReportProgress(string message)
        {
            if (ProgressReportEvent != null) ProgressReportEvent(message);
        }


    }
}
