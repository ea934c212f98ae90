/*
 * Scans source text for each "#definevar" line, skipping any that follow a "//" on the same line.
 * Each define's name-to-value mapping goes into fileDependencyData.DefinesNameToValue, and the
 * GenData slots it uses are marked in genDataOcupiedItems. A plain name takes the value as
 * written, while a name with [n] expands into n entries mapped to consecutive AGenData slots
 * starting at the value's index. Errors throw FilePreProcessor_Exception subclasses carrying the
 * define's character offset, and progress text goes to ProgressReportEvent when a handler is
 * attached.
 */
using System;
using System.Linq;

namespace Compiler
{
    /// <summary>
    /// Each exception below only sets ErrorDescription; the handler passes the define's character
    /// offset as the int.
    /// </summary>
    public class DefineVarHandler_DefineVarValueNotGenData_Exception : FilePreProcessor_Exception
    {
        public DefineVarHandler_DefineVarValueNotGenData_Exception(int exceptionFileLine) : base(exceptionFileLine)
        { ErrorDescription = "Invalid definevar expression. The defined value should be a GenData item"; }
    }
    public class DefineVarHandler_ArrayIndexRightBracketNotFound_Exception : FilePreProcessor_Exception
    {
        public DefineVarHandler_ArrayIndexRightBracketNotFound_Exception(int exceptionFileLine) : base(exceptionFileLine)
        { ErrorDescription = "Invalid definevar expression. Array right bracke was not found"; }
    }
    public class DefineVarHandler_InvalidArrayIndex_Exception : FilePreProcessor_Exception
    {
        public DefineVarHandler_InvalidArrayIndex_Exception(int exceptionFileLine) : base(exceptionFileLine)
        { ErrorDescription = "Invalid definevar expression. Array index is not valid"; }
    }
    public class DefineVarHandler_NoArrayIndexForGenData_Exception : FilePreProcessor_Exception
    {
        public DefineVarHandler_NoArrayIndexForGenData_Exception(int exceptionFileLine) : base(exceptionFileLine)
        { ErrorDescription = "Invalid definevar expression. No array index was defined for GenData"; }
    }
    public class DefineVarHandler_GenDataIndexOcupied_Exception : FilePreProcessor_Exception
    {
        public DefineVarHandler_GenDataIndexOcupied_Exception(int exceptionFileLine) : base(exceptionFileLine)
        { ErrorDescription = "Invalid definevar expression. The GenData array index is already in use"; }
    }

    public class DefineVarHandler
    {
        public event CompilerEvent ProgressReportEvent;
        /// <summary>
        /// Both ref arguments accumulate across defines, so a name added twice or a slot claimed
        /// twice throws, including claims made by an earlier call with the same array.
        /// </summary>
        public void HandleDefineVars(string fileData, ref FileDependencyData fileDependencyData, ref bool[] genDataOcupiedItems)
        {
            ReportProgress("Handler definevar...");
            int index = 0;
            while (index < fileData.Length)
            {
                int defineIndexStart = fileData.IndexOf("#definevar", index);
                if (defineIndexStart < 0)
                {
                    break;
                }
                bool isCommentedOut = DefineHandlersServices.IsDefineCommentedOut(fileData, defineIndexStart);
                if (isCommentedOut)
                {
                    // A commented-out define resumes the scan at its line break; with no later
                    // break the scan ends.
                    index = fileData.IndexOf("\r\n", defineIndexStart);
                    if (index < 0)
                    {
                        index = fileData.Length;
                    }
                }
                else
                {
                    // Only "\r\n" ends the define line; without one the line runs to the end of
                    // the text.
                    int indexLineEnd = fileData.IndexOf("\r\n", defineIndexStart);
                    if (indexLineEnd < 0)
                    {
                        indexLineEnd = fileData.Length;
                    }
                    string defineLine = fileData.Substring(defineIndexStart, indexLineEnd - defineIndexStart);
                    DefineData defineData = DefineHandlersServices.ParseDefineLine(defineLine, defineIndexStart, "#definevar");
                    ReportProgress("Defines found: " + defineData.DefineName + "/" + defineData.DefineValue + "...");
                    // The value only has to contain "GenData" somewhere, e.g. "AGenData[4]"
                    // passes.
                    if (!defineData.DefineValue.Contains("GenData"))
                    {
                        throw (new DefineVarHandler_DefineVarValueNotGenData_Exception(defineIndexStart));
                    }
                    // GetArrayIndex returns -1 when there is no "[", so a bracketless name means
                    // one variable while a bracketed name gives an element count.
                    int defineNameArrayIndex    = GetArrayIndex(defineData.DefineName , defineIndexStart);
                    int defineValueArrayIndex   = GetArrayIndex(defineData.DefineValue, defineIndexStart);
                    if (defineValueArrayIndex < 0)
                    {
                        throw (new DefineVarHandler_NoArrayIndexForGenData_Exception(defineIndexStart));
                    }
                    // Single variable: "#definevar X AGenData[4]" claims slot 4 and maps X to
                    // "AGenData[4]".
                    if (defineNameArrayIndex < 0)
                    {
                        if (genDataOcupiedItems[defineValueArrayIndex])
                        {
                            throw (new DefineVarHandler_GenDataIndexOcupied_Exception(defineIndexStart));
                        }
                        genDataOcupiedItems[defineValueArrayIndex] = true;
                        // Dictionary.Add rejects a repeated name with ArgumentException, which is
                        // turned into the define-name error.
                        try
                        {
                            fileDependencyData.DefinesNameToValue.Add(defineData.DefineName, defineData.DefineValue);
                        }
                        catch (System.ArgumentException)
                        {
                            throw (new DefinesHandler_DefineNameAlreadyExist_Exception(defineIndexStart));
                        }
                    }
                    else
                    {
                        // Array: "#definevar V[3] AGenData[10]" maps V[1], V[2] and V[3] to
                        // AGenData[10], [11] and [12] and claims slots 10 to 12. Names are 1-based
                        // and slots are consecutive, and a count of 0 adds nothing.
                        int    denfineNameBracketIndex = defineData.DefineName.IndexOf("[");
                        string definName               = defineData.DefineName.Substring(0, denfineNameBracketIndex);

                        for (int i = 0; i < defineNameArrayIndex; i++)
                        {
                            // Any slot in the run that is already taken, by this define or an
                            // earlier one, throws.
                            if (genDataOcupiedItems[defineValueArrayIndex + i])
                            {
                                throw (new DefineVarHandler_GenDataIndexOcupied_Exception(defineIndexStart));
                            }
                            genDataOcupiedItems[defineValueArrayIndex + i] = true;

                            DefineData actualDefineData = new DefineData();
                            actualDefineData.DefineName  = definName + "[" + (i+1).ToString() + "]";
                            // Generated values are written with the "AGenData" prefix whatever
                            // prefix the define's value had.
                            actualDefineData.DefineValue = "AGenData[" + (defineValueArrayIndex + i).ToString() + "]";
                            try
                            {
                                fileDependencyData.DefinesNameToValue.Add(actualDefineData.DefineName, actualDefineData.DefineValue);
                            }
                            catch (System.ArgumentException)
                            {
                                throw (new DefinesHandler_DefineNameAlreadyExist_Exception(defineIndexStart));
                            }
                        }
                    }
                    // Resume at this line's end so the next search starts after the parsed define.
                    index = indexLineEnd;
                }
            }
            ReportProgress("Finished to handler definevar...");
        }
        /// <summary>
        /// Reads the integer between the first "[" and the first "]": "V[3]" gives 3 and "X" gives
        /// -1, while "V[3" throws the missing-bracket error and "V[a]" throws the invalid-index
        /// error.
        /// </summary>
        private int GetArrayIndex(string str, int lineIndex)
        {
            int indexLeftbracket = str.IndexOf("[");
            if (indexLeftbracket < 0)
            {
                return -1;
            }
            int indexRightbracket = str.IndexOf("]");
            if (indexRightbracket < 0)
            {
                throw(new DefineVarHandler_ArrayIndexRightBracketNotFound_Exception(lineIndex));
            }
            string indexStr = str.Substring(indexLeftbracket + 1, indexRightbracket - (indexLeftbracket + 1));
            int    index    = 0;
            bool   isOk     = int.TryParse(indexStr, out index);
            if (!isOk)
            {
                throw(new DefineVarHandler_InvalidArrayIndex_Exception(lineIndex));
            }
            return index;
        }
        /// <summary>
        /// Raises the event only when a handler is attached, since invoking a null event would
        /// throw.
        /// </summary>
        private void ReportProgress(string message)
        {
            if (ProgressReportEvent != null)
            {
                ProgressReportEvent(message);
            }
        }
    }
}
