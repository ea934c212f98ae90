/*
 * Scans source text for the characters -, >, <, / and % and inserts an "@" before the left operand
 * when that operand is a single token and the right operand has more than one.
 * MarkOperatorLeftNumber walks the string, skipping comments with IsInComment and CRLF pairs with
 * IsEmptyRow. GetRightHendPartData finds where the right operand ends by tokenising with
 * TokenFactory. GetLeftHendPartData finds where the left operand starts by scanning back for stop
 * characters. IsExpression counts the tokens of each part. The only state carried between
 * iterations is the index and the multi-line comment flag.
 */
namespace Compiler
{
    using System.Linq;

    public class HandleOperatorWithOrderedOperands
    {
        /// <summary>
        /// Walks left from the operator and sets the start to one past the first stop character
        /// that counts. A '(' ends the walk; any other stop character ends it only if no ')' has
        /// been passed. A '-' at index 0, or one right after '(', is taken as a sign and skipped.
        /// If nothing counts, the ref value keeps what the caller set, which is 0 in
        /// MarkOperatorLeftNumber. Example: in "x=a%b", the walk from '%' at 3 stops at '=' at 1
        /// and sets 2, so the left part is "a".
        /// </summary>
        private void GetLeftHendPartData(string input, int operatorIndex, ref int rightHandPartEndIndex)
        {
            char[] stopChars = new char[] { '=', '>', '<', '!', '&', '|', '^', '+', '-', '(', ')' };
            bool isFoundRightBracket = false;
            for (int i = operatorIndex - 1; i >= 0; i--)
            {
                if (input[i] == ')')
                {
                    isFoundRightBracket = true;
                }

                int tempStopCharFoundIndex = stopChars.ToList().IndexOf(input[i]);
                if (tempStopCharFoundIndex >= 0)
                {
                    if (input[i] != '-' || i != 0)
                    {
                        if (input[i] != '-' || i <= 0 || input[i - 1] != '(') // if we not have parenthesis before the minus sign this is a negative number, not a subtraction minus sign.
                        {
                            if (input[i] == '(')
                            {
                                rightHandPartEndIndex = i + 1;
                                return;
                            }
                            else
                            {
                                if (!isFoundRightBracket)
                                {
                                    rightHandPartEndIndex = i + 1;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tokenises forward from just after the operator. The end is set to one before the scan
        /// position of the first token that ends the operand: an equality, logical or right bracket
        /// token, or an operator whose Precedence is below 4. Operators with Precedence 4 or more
        /// stay in the operand. If nothing ends the operand, the end is the last character of the
        /// input.
        /// </summary>
        private void GetRightHendPartData(string input, int operatorIndex, ref int rightHandPartEndIndex)
        {
            int i = operatorIndex + 1;
            TokenFactory tokenFactory = new TokenFactory();
            bool isInboolebBrackets = false;
            while (i < input.Length)
            {
                int lastIndex = i;
                Token token = tokenFactory.GetNextToken(ref i, input);
                if (!isInboolebBrackets)
                {
                    if ((token is EqualityBase) || (token is LogicalBase) ||
                        (token is OperatorBase) || (token is RightBracket))
                    {
                        bool isStopCharFounde = true;
                        if (token is OperatorBase) // == 1 + 4 * 3
                        {
                            OperatorBase tempOperator = token as OperatorBase;
                            if (tempOperator.Precedence >= 4)
                            {
                                isStopCharFounde = false;
                            }
                        }

                        if (isStopCharFounde)
                        {
                            rightHandPartEndIndex = lastIndex - 1;
                            return;
                        }
                    }
                }

                // After a LeftBracket, only a RightBracket ends the scan, and the end is then that
                // bracket's own start, so the bracket is included.
                if (token is LeftBracket)
                {
                    isInboolebBrackets = true;
                }

                if (token is RightBracket)
                {
                    if (isInboolebBrackets)
                    {
                        rightHandPartEndIndex = lastIndex;
                        return;
                    }
                }
            }

            rightHandPartEndIndex = input.Length - 1;
        }

        /// <summary>
        /// Counts the non-null tokens from TokenFactory and reports an expression when there is
        /// more than one. Example: three tokens give true, one gives false.
        /// </summary>
        private bool IsExpression(string input)
        {
            TokenFactory tokenFactory = new TokenFactory();
            int i = 0;
            int tokensCount = 0;
            while (i < input.Length)
            {
                Token token = tokenFactory.GetNextToken(ref i, input);
                if (token != null)
                {
                    // A NegativeNumber and the two tokens read right after it add only one to the
                    // count.
                    if (token is NegativeNumber)
                    {
                        // move locaition in the input string. 
                        token = tokenFactory.GetNextToken(ref i, input);
                        // move locaition in the input string. 
                        token = tokenFactory.GetNextToken(ref i, input);
                    }

                    tokensCount++;
                }
            }

            if (tokensCount > 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches when the index sits on either character of a CRLF pair and advances it by two.
        /// It reads the character before the index, so the index must be at least 1.
        /// </summary>
        private bool IsEmptyRow(string input, ref int currentIndex)
        {
            if ((input[currentIndex] == '\n' && input[currentIndex - 1] == '\r') ||
                (input[currentIndex] == '\r' && input[currentIndex + 1] == '\n'))
            {
                currentIndex = currentIndex + "\r\n".Length;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true and moves the index forward when the index is inside a comment. A '/' next
        /// to another '/' skips to just after the next CRLF, or to the end of the input.
        /// </summary>
        private bool IsInComment(string input, ref int currentIndex, ref bool isInMultiLineComment)
        {
            if (input[currentIndex] == '/' &&
                (input[currentIndex - 1] == '/' || (currentIndex + 1 < input.Length && input[currentIndex + 1] == '/')))
            {
                int lineEndIndex = input.IndexOf("\r\n", currentIndex);
                currentIndex = lineEndIndex >= 0 ? lineEndIndex + "\r\n".Length : input.Length;
                return true;
            }

            if ((input[currentIndex] == '*' && input[currentIndex - 1] == '/') ||
                    (input[currentIndex] == '/' && input[currentIndex + 1] == '*'))
            {
                int lineEndIndex = input.IndexOf("\r\n", currentIndex);
                int commentStart = input[currentIndex] == '*' ? currentIndex + 1 : currentIndex + 2;
                int closeIndex = input.IndexOf("*/", commentStart);
                if (closeIndex >= 0 && (lineEndIndex < 0 || closeIndex < lineEndIndex))
                {
                    currentIndex = closeIndex + 1;
                    return true;
                }

                isInMultiLineComment = true;
                currentIndex = lineEndIndex >= 0 ? lineEndIndex : input.Length;
                return true;
            }

            // While the flag is set, every character counts as comment until a '*' followed by '/'
            // clears it, which leaves the index on that '/'.
            if (isInMultiLineComment)
            {
                if (input[currentIndex] == '*' && input[currentIndex + 1] == '/')
                {
                    isInMultiLineComment = false;
                    currentIndex = currentIndex + 1;
                }

                return true;
            }

            return false;
        }


        public string MarkOperatorLeftNumber(string input)
        {
            char[] operators = new char[] { '-', '>', '<', '/', '%' };
            bool isInMultiLineComment = false;
            for (int i = 1; i < input.Length; i++)
            {
                bool isInComment = this.IsInComment(input, ref i, ref isInMultiLineComment);
                if (!isInComment)
                {
                    bool isEmptyRow = this.IsEmptyRow(input, ref i);
                    if (!isEmptyRow)
                    {
                        int hasOperatorIndex = operators.ToList().IndexOf(input[i]);
                        if (hasOperatorIndex >= 0)
                        {
                            if (input[i] != '-' || input[i - 1] != '(') // if we not have parenthesis before the minus sign this is a negative number, not a subtraction minus sign.
                            {
                                int operatorIndex = i;
                                int rightHandPartEndIndex = 0;
                                int leftHandPartIndex = 0;
                                this.GetRightHendPartData(input, operatorIndex, ref rightHandPartEndIndex);
                                // The right part runs from just after the operator through
                                // rightHandPartEndIndex inclusive.
                                string rightHandPart = input.Substring(operatorIndex + 1, rightHandPartEndIndex - operatorIndex);
                                bool isRightExpotession = this.IsExpression(rightHandPart);
                                this.GetLeftHendPartData(input, operatorIndex, ref leftHandPartIndex);
                                // The left part runs from its start up to, but not including, the
                                // operator.
                                string leftHandPart = input.Substring(leftHandPartIndex, operatorIndex - leftHandPartIndex);
                                bool isLeftExpotession = this.IsExpression(leftHandPart);
                                // A left part that contains '#' is never marked.
                                if (!leftHandPart.Contains("#"))
                                {
                                    if (isRightExpotession && (!isLeftExpotession))
                                    {
                                        // The insertion shifts every later character right by one,
                                        // while i below is set from the index measured before the
                                        // insert.
                                        input = input.Insert(leftHandPartIndex, "@");
                                    }
                                }

                                // Scanning resumes after the right part, so operators inside it
                                // are not examined on their own.
                                i = rightHandPartEndIndex;
                            }
                        }
                    }
                }
            }

            return input;
        }
    }
}
