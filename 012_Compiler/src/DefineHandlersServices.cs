/*
 * Text helpers for define handlers. One tells whether "//" comes before a define on its own
 * "\r\n"-delimited line, and the other splits a define line into a name and a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Compiler
{
    public class DefineHandlersServices
    {
        public static bool IsDefineCommentedOut(string fileData, int defineStartIndex)
        {
            // An index of 0 or 1 leaves no room for a two-character "//" before the define.
            if (defineStartIndex <= 1)
            {
                return false;
            }
            int indexPreviousLine = fileData.LastIndexOf("\r\n", defineStartIndex);
            if (indexPreviousLine < 0)
            {
                indexPreviousLine = 0;
            }
            else
            {
                indexPreviousLine = indexPreviousLine + "\r\n".Length;
            }
            string lineBeforDefinement = fileData.Substring(indexPreviousLine, defineStartIndex - indexPreviousLine);
            // Any "//" earlier on the same line counts, e.g. "x; // #define A 1".
            int indexCommentMark       = lineBeforDefinement.IndexOf("//");
            if (indexCommentMark >= 0)
            {
                return true;
            }
            return false;
        }
        public static DefineData ParseDefineLine(string defineLine, int defineLineIndex, string defineDescription)
        {
            defineLine = defineLine.Substring(defineDescription.Length);           
            char[] whiteSpaces = new char[] { ' ', '\t', '\r', '\n' };
            // Runs of whitespace yield empty entries, and the loop drops them until Remove finds
            // none, so " A\t5" after the keyword leaves ["A","5"].
            string[] strArray  = defineLine.Split(whiteSpaces);
            List<string> stringList = strArray.ToList<string>();
            bool hasRemoveElement   = true;
            while (hasRemoveElement == true)
            {
                hasRemoveElement = stringList.Remove("");
            }

            // Anything other than exactly a name and a value throws, tagged with defineLineIndex.
            if (stringList.Count != 2)
            {
                throw (new DefinesHandler_InvalidDefineExpression_Exception(defineLineIndex));
            }

            DefineData defineData = new DefineData();
            defineData.DefineName  = stringList[0];
            defineData.DefineValue = stringList[1];
            return defineData;
        }
    }
}
