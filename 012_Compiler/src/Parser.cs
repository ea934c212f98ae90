/*
 * Turns high-level source text into a queue of tokens. Parse rewrites the text first: it brackets
 * each unary minus with its operand, brackets the right side of each assignment, passes the text
 * through HandleOperatorWithOrderedOperands.MarkOperatorLeftNumber, and strips spaces and tabs.
 * TokensFinder.GetPostFix then turns that text into the queue, which CompileToLowLevelCode passes
 * to LowLevelExpressionBuilder.ProcessPostfix. Progress messages from both stages reach callers
 * through a single event.
 */
namespace Compiler
{
    using System.Collections.Generic;
    using System.Linq;
    using Compiler.Properties;
    using GeneralServicesForTools;

    /// <summary>
    /// Handle the high level code to the parser
    /// </summary>
    public class Parser
    {
        #region Events

        /// <summary>
        /// Messages from TokensFinder are relayed through this event by ReportProgress, so a
        /// subscriber must be attached before Parse is called.
        /// </summary>
        public event CompilerEvent ProgressReportEvent;

        #endregion

        #region Public Methods

        /// <summary>
        /// This function gets a high level input and returns the tokenss after parsing
        /// </summary>
        /// <param name="input">High level input</param>
        public Queue<Token> Parse(string input)
        {
            if (this.ProgressReportEvent != null)
            {
                this.ProgressReportEvent("Start parssing...");
            }

            string formattedInput = this.FormatExpression(input);
            TokensFinder tokensFinder = new TokensFinder();
            tokensFinder.ProgressReportEvent += this.ReportProgress;
            Queue<Token> postFix = tokensFinder.GetPostFix(formattedInput);

            return postFix;
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// This function gets a high level string and change it to a better string for parsing
        /// </summary>
        /// <param name="input">High level input</param>
        private string FormatExpression(string input)
        {
            if (this.ProgressReportEvent != null)
            {
                this.ProgressReportEvent("Formating the code for parssing...");
            }

            string toret = input;
            // Negatives are bracketed while blanks are still in the text, because GetPrevChar
            // skips spaces and tabs to find the real preceding character.
            toret = this.AddBracketsToAllNegativeNumber(toret);
            toret = this.AddBracketsToAssignment(toret);
            HandleOperatorWithOrderedOperands mark = new HandleOperatorWithOrderedOperands();
            toret = mark.MarkOperatorLeftNumber(toret);
            // Only spaces and tabs are removed, so line breaks stay in the text that the token
            // finder receives.
            toret = toret.Replace(" ", string.Empty);
            toret = toret.Replace("\t", string.Empty);

            return toret;
        }

        /// <summary>
        /// Wraps the operand whose '-' is at startIndex in brackets, and moves startIndex past the
        /// new ')'. The operand is the run of digits, letters and '_' after the '-'. For example,
        /// "a=-5+b" with startIndex 2 becomes "a=(-5)+b", with startIndex set to 6.
        /// </summary>
        private void AddBracketsToNegativeNumber(ref string input, ref int startIndex)
        {
            input = input.Insert(startIndex, "(");
            // The loop starts two places past startIndex to skip the new '(' and the '-', and it
            // runs up to i == Length so that it can reach the end of the text.
            for (int i = startIndex + 2; i <= input.Length; i++)
            {
                // This guard prevents reading input[i] when i == Length.
                char insertedChar = i < input.Length ? input[i] : '\0';
                if (insertedChar >= '0' && insertedChar <= '9')
                {
                    continue;
                }
                else if (insertedChar >= 'a' && insertedChar <= 'z')
                {
                    continue;
                }
                else if (insertedChar >= 'A' && insertedChar <= 'Z')
                {
                    continue;
                }
                else if (insertedChar == '_')
                {
                    continue;
                }

                // When the run reaches the end of the input, the ")" is added at the end.
                input = input.Insert(i, ")");
                startIndex = i + 1;
                break;
            }
        }

        /// <summary>
        /// Brackets every '-' that acts as a sign rather than a subtraction. For example, "5--3"
        /// leaves the first '-' (after '5') as it is and becomes "5-(-3)".
        /// </summary>
        private string AddBracketsToAllNegativeNumber(string toret)
        {
            char[] negativeNumberPrecede = new char[] { '(', '=', '+', '-', '*', '&', '^', '%', '!', '/', '|', '>', '<', '~' };

            int startIndex = 0;
            while (startIndex <= toret.Length)
            {
                int negativeIndexInToret = toret.IndexOf("-", startIndex);
                if (negativeIndexInToret < 0)
                {
                    return toret;
                }

                char prevChar = this.GetPrevChar(toret, negativeIndexInToret - 1);
                int negtivePrecedeCharInList = negativeNumberPrecede.ToList().IndexOf(prevChar);
                // The index-0 test is needed because at that position GetPrevChar returns '\0',
                // which is not in the list.
                if (negativeIndexInToret == 0 || negtivePrecedeCharInList >= 0)
                {
                    this.AddBracketsToNegativeNumber(ref toret, ref negativeIndexInToret);
                    // Goes on from past the new ")".
                    startIndex = negativeIndexInToret;
                }
                else
                {
                    startIndex = negativeIndexInToret + 1;
                }
            }

            return toret;
        }

        /// <summary>
        /// Returns the character at index, or the nearest earlier one that is not a space or tab,
        /// and returns '\0' for a negative index. If only blanks lie before index, it returns the
        /// blank at position 0.
        /// </summary>
        private char GetPrevChar(string toret, int index)
        {
            if (index < 0)
            {
                return '\0';
            }

            char insertedChar = toret[index--];
            while ((insertedChar == ' ' || insertedChar == '\t') && index >= 0)
            {
                insertedChar = toret[index--];
            }

            return insertedChar;
        }

        /// <summary>
        /// Brackets the right side of each plain '=' up to the next ';' or '\r', so "x=a+b;\r\n"
        /// becomes "x=(a+b);\r\n".
        /// </summary>
        private string AddBracketsToAssignment(string toret)
        {
            int startIndex = 0;
            while (startIndex < toret.Length)
            {
                //Find the place we shuld jump
                int indexAssignment = toret.IndexOf("=", startIndex);
                if (indexAssignment < 0)
                {
                    break;
                }

                // "==", "<=", ">=" and "!=" are skipped as comparisons.
                if ((indexAssignment + 1) < toret.Length && toret[indexAssignment + 1] == '=')
                {
                    startIndex = indexAssignment + 2;
                    continue;
                }

                if (indexAssignment > 0 && "<>!".IndexOf(toret[indexAssignment - 1]) >= 0)
                {
                    startIndex = indexAssignment + 1;
                    continue;
                }

                //Yes it is assignement - put ( after it and the end of the line
                toret = toret.Insert(indexAssignment + 1, "(");
                char[] endChar = new char[] { '\r', ';' };
                // The search starts at the '=' itself; the inserted '(' is not a terminator, so
                // the first ';' or '\r' after it is found.
                indexAssignment = toret.IndexOfAny(endChar, indexAssignment);
                if (indexAssignment < 0)
                {
                    // When no terminator remains, the bracket closes at the end of the text.
                    toret += ")";
                    break;
                }
                else
                {
                    toret = toret.Insert(indexAssignment, ")");
                    startIndex = indexAssignment;
                }
            }

            return toret;
        }

        /// <summary>
        /// This function call the progress event with the current message
        /// </summary>
        /// <param name="message">message to show</param>
        private void ReportProgress(string message)
        {
            if (this.ProgressReportEvent != null)
            {
                this.ProgressReportEvent(message);
            }
        }

        #endregion
    }
}
