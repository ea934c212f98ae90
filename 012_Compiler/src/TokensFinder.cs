/*
 * Turns source text into a postfix token queue in one shunting-yard style pass. GetPostFix pulls
 * tokens from TokenFactory one at a time and sends operands, flow-control tokens and punctuation
 * straight to the output queue. Operators, brackets and Switch tokens go on a stack.
 * HandleToken_Operator pops them by precedence and associativity, and HandleToken_RightBracket
 * pops up to the matching bracket. Function arguments are read ahead in HandleToken_Function, and
 * an open assignment is closed with an AssignmentEnd at an outer ')' or a line end. Each token is
 * stamped with its start position so exceptions can report where they happened.
 */
namespace Compiler
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class TokensFinder
    {
        /// <summary>
        /// Backing delegate for ProgressReportEvent; it is null while no handler is attached.
        /// </summary>
        private CompilerEvent progressReportEvent;

        public event CompilerEvent ProgressReportEvent
        {
            // Compare-and-swap retry, so concurrent subscriptions are not lost.
            add
            {
                CompilerEvent oldHandler;
                CompilerEvent newHandler;
                do
                {
                    oldHandler = this.progressReportEvent;
                    newHandler = (CompilerEvent)System.Delegate.Combine(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange<CompilerEvent>(ref this.progressReportEvent, newHandler, oldHandler) != oldHandler);
            }
            // Same retry loop as add, using Delegate.Remove.
            remove
            {
                CompilerEvent oldHandler;
                CompilerEvent newHandler;
                do
                {
                    oldHandler = this.progressReportEvent;
                    newHandler = (CompilerEvent)System.Delegate.Remove(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange<CompilerEvent>(ref this.progressReportEvent, newHandler, oldHandler) != oldHandler);
            }
        }

        /// <summary>
        /// Stack will get:
        /// Left Bracket
        /// Token
        /// </summary>
        private void HandleToken_Function(Token token, TokenFactory tokenFactory, String input, ref int position, ref Queue<Token> output, ref Stack<Token> stack)
        {
            try
            {
                stack.Push(token);
                int lastPosition = position;
                Token tempToken = tokenFactory.GetNextToken(ref position, input);
                // The function name must be followed directly by a LeftBracket.
                if (!(tempToken is LeftBracket))
                {
                    throw new TokensFinder_MathFunctionLeftBracketNotFound_Exception(token.TokenIndex, token.Entry);
                }

                // The bracket keeps the position where it was read, so an unmatched-bracket error
                // points at it.
                tempToken.TokenIndex = lastPosition;
                stack.Push(tempToken);
                Stack<Token> parColect = new Stack<Token>();
                // Reads exactly OperandsCount arguments, and each must be a NumberBase token. A
                // null token from the factory ends up in the general catch below as a
                // MathFunctionError.
                for (int par = 0; par < ((FunctionBase)token).OperandsCount; par++)
                {
                    lastPosition = position;
                    tempToken = tokenFactory.GetNextToken(ref position, input);
                    if (!(tempToken is NumberBase))
                    {
                        throw new TokensFinder_MathFunctionParameterIsInvalid_Exception(token.TokenIndex, token.Entry);
                    }

                    tempToken.TokenIndex = lastPosition;

                    // check if this is the end of the bracket.
                    // if we have 1 parameters we need to get the right bracket. 
                    lastPosition = position;
                    // One more token is read after each argument. If it is ')', position steps
                    // back one character so the main loop reads that ')' and closes the bracket.
                    // Any other token read here, such as a comma, is dropped.
                    Token tempToken2 = tokenFactory.GetNextToken(ref position, input);
                    tempToken2.TokenIndex = lastPosition;
                    if (tempToken2 is RightBracket)
                    {
                        position = position - 1;
                    }

                    parColect.Push(tempToken);
                }

                // Arguments were pushed in reading order, so popping reverses them: for f(a, b)
                // the output gets b, then a.
                while (parColect.Count > 0)
                {
                    output.Enqueue(parColect.Pop());
                }
            }
            catch (TokensFinder_Exception)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new TokensFinder_MathFunctionError_Exception(token.TokenIndex, token.Entry, e.Message);
            }
        }

        /// <summary>
        /// Pops tokens above the nearest LeftBracket into output in stack order. A function token
        /// lying under that bracket stays on the stack until a line end or the end of input.
        /// </summary>
        private void HandleToken_RightBracket(Token token, ref Queue<Token> output, ref Stack<Token> stack)
        {
            while (true)
            {
                // No matching left bracket in stack.
                if (stack.Count == 0)
                {
                    throw new TokensFinder_RightBracketNotReferenced_Exception(token.TokenIndex);
                }

                Token tempToken = stack.Pop();
                if (tempToken is LeftBracket)
                {
                    break;
                    // We do not want to put the left bracket in the output.
                }

                output.Enqueue(tempToken);
            }
        }

        /// <summary>
        /// While the stack top is an OperatorBase, it is popped to output if the incoming operator
        /// is left-associative and the top's precedence is equal or higher, or right-associative
        /// and the top's precedence is strictly higher. The incoming operator is then pushed. A
        /// bracket or other non-operator on top stops the popping. Example: for a - b - c with
        /// left-associative '-', the first '-' is popped when the second arrives, giving a b - c -.
        /// </summary>
        private void HandleToken_Operator(Token token, ref Queue<Token> output, ref Stack<Token> stack)
        {
            if (stack.Count > 0)
            {
                Token o2 = stack.Peek();
                bool bContinue = true;
                while (bContinue)
                {
                    // o2 becomes null below once the stack is empty.
                    if (o2 == null)
                    {
                        break;
                    }

                    if (o2 is OperatorBase == false)
                    {
                        break;
                    }

                    OperatorBase o1 = (OperatorBase)token;
                    OperatorBase o2Operator = (OperatorBase)o2;
                    if (o1.Associativity == Associativity.Left && o2Operator.Precedence >= o1.Precedence)
                    {
                        output.Enqueue(stack.Pop());
                    }
                    else if (o1.Associativity == Associativity.Right && o2Operator.Precedence > o1.Precedence)
                    {
                        output.Enqueue(stack.Pop());
                    }
                    else
                    {
                        bContinue = false;
                    }

                    o2 = stack.Count > 0 ? stack.Peek() : null;
                }
            }

            stack.Push(token);
        }

        public Queue<Token> GetPostFix(string input)
        {
            if (this.progressReportEvent != null)
            {
                this.progressReportEvent("Go over the code and fine tokens...");
            }

            TokenFactory tokenFactory = new TokenFactory();
            Queue<Token> output = new Queue<Token>();
            Stack<Token> stack = new Stack<Token>();

            // we use the flag to know if we are enetring assigment tockens.
            // if we do we need to put assigment end at the end of the operation.
            bool bIsAssignment = false;
            int globalPosition = 0;
            bool isComment = false;
            while (globalPosition < input.Length)
            {
                int lastPosition = globalPosition;
                Token tempToken = tokenFactory.GetNextToken(ref globalPosition, input);
                string lastWord = input.Substring(globalPosition);

                // ignore remarks
                if (isComment)
                {
                    // Inside a comment, every token is discarded until a RightComment, which is
                    // discarded too.
                    if (tempToken is RightComment)
                    {
                        isComment = false;
                    }
                    
                    continue;
                }

                // A null token ends the scan, and whatever is on the stack is flushed after the
                // loop.
                if (tempToken == null)
                {
                    break;
                }

                // TokenIndex is the scan position before this token was read, and the exceptions
                // report it as their file index.
                tempToken.TokenIndex = lastPosition;
                if (this.progressReportEvent != null)
                {
                    this.progressReportEvent("Found token of type " + tempToken.GetType().Name + "...");
                }

                if (tempToken is LeftComment)
                {
                    isComment = true;
                    continue;
                }

                // An else if is emitted as an Else token followed by an If token.
                if (tempToken is ElseIf)
                {
                    output.Enqueue(new Compiler.Else("else"));
                    output.Enqueue(new Compiler.If("if"));
                    continue;
                }

                // The token after the marker is negated by GetNegativeNumber and goes straight to
                // output without touching the stack. A token other than Number or Parameter is
                // emitted unchanged.
                if (tempToken is NegativeNumber)
                {
                    tempToken = tokenFactory.GetNextToken(ref globalPosition, input);
                    // The negated token is placed at its "(-".
                    if (tempToken != null) { tempToken.TokenIndex = lastPosition; }
                    tempToken = GetNegativeNumber(tempToken);
                    // move locaition in the input string. 
                    globalPosition++;
                    output.Enqueue(tempToken);
                    continue;
                }

                // The marker is replaced by a LeftOperandForOrderdOperator that wraps the next
                // token, and the wrapper goes straight to output.
                if (tempToken is LeftOperandForOrderdOperator)
                {
                    tempToken = tokenFactory.GetNextToken(ref globalPosition, input);
                    tempToken = new LeftOperandForOrderdOperator(tempToken);
                    output.Enqueue(tempToken);
                    continue;
                }

                if (tempToken is FunctionBase)
                {
                    this.HandleToken_Function(tempToken, tokenFactory, input, ref globalPosition, ref output, ref stack);
                    continue;
                }

                // AssignmentStart is emitted at once. The flag makes a later outer ')' or an
                // EndOfLine emit the matching AssignmentEnd.
                if (tempToken is AssignmentStart)
                {
                    output.Enqueue(tempToken);
                    bIsAssignment = true;
                    continue;
                }

                // Switch is stacked like '(' but is not a LeftBracket, so a ')' or a line end pops
                // it to output rather than stopping at it.
                if (tempToken is LeftBracket || tempToken is Switch)
                {
                    stack.Push(tempToken);
                    continue;
                }

                if (tempToken is RightBracket)
                {
                    this.HandleToken_RightBracket(tempToken, ref output, ref stack);
                    // The assignment ends only when no '(' remains anywhere on the stack, so in x
                    // = (a + (b)) it ends at the outer ')'.
                    bool isStackContainsLeftBracket = IsStackContainsLeftBracket(stack);
                    if (bIsAssignment && !isStackContainsLeftBracket)
                    {
                        output.Enqueue(new Compiler.AssignmentEnd(""));
                        bIsAssignment = false;
                    }

                    continue;
                }

                if (tempToken is OperatorBase)
                {
                    // OneOperandOperator tokens are pushed without popping anything, so they stay
                    // above the operators already stacked.
                    if (tempToken is OneOperandOperator)
                    {
                        stack.Push(tempToken);
                    }
                    else
                    {
                        this.HandleToken_Operator(tempToken, ref output, ref stack);
                    }

                    continue;
                }

                // A semicolon moves at most one EqualityBase token from the stack top to output
                // before itself; the rest of the stack stays.
                if (tempToken is SemiColon)
                {
                    if (stack.Count != 0 && (stack.Peek() is EqualityBase)) // flowControl=1+5?2:7; --> Equality ==, &&, !=
                    {
                        output.Enqueue(stack.Pop());
                    }

                    output.Enqueue(tempToken);
                    continue;
                }

                if (tempToken is EndOfLine)
                {
                    // At the end of a line, stack items above the nearest '(' are popped. An
                    // unmatched '(' left on top is dropped silently.
                    while (stack.Count > 0 && !(stack.Peek() is LeftBracket)) // if there is smt in the stack and its not left bracket
                    {
                        output.Enqueue(stack.Pop());
                    }

                    {
                        if (stack.Count > 0 && stack.Peek() is LeftBracket)
                        {
                            stack.Pop();
                        }
                    }

                    // The AssignmentEnd comes after the line's flushed operators, so it follows
                    // the whole assignment expression.
                    if (bIsAssignment)
                    {
                        output.Enqueue(new Compiler.AssignmentEnd(""));
                        bIsAssignment = false;
                    }

                    // EndOfLine itself is emitted last, after the flushed operators and any
                    // AssignmentEnd.
                    output.Enqueue(tempToken);
                    continue;
                }

                // Here we can have a If("if"), NumberBase, Comma
                if (tempToken is FlowControlBase || tempToken is FlowConrolEnd ||
                    tempToken is Else || tempToken is LoopBreak || tempToken is LoopContinue ||
                    tempToken is UserFunction || tempToken is Return || tempToken is UserFunctionCall ||
                    tempToken is NumberBase || tempToken is Comma)
                {
                    output.Enqueue(tempToken);
                    continue;
                }
            }

            // Token types not matched in the loop produce no output. When input ends, the
            // remaining stack is emptied into output, and a bracket still stacked throws with that
            // bracket's position.
            while (stack.Count > 0)
            {
                Token tempToken = stack.Pop();
                if ((tempToken is LeftBracket) || (tempToken is RightBracket))
                {
                    throw new TokensFinder_UnReferencedBrakcetFound_Exception(tempToken.TokenIndex);
                }

                output.Enqueue(tempToken);
            }

            return output;
        }

        /// <summary>
        /// Checks the whole stack, not just the top, so a '(' buried under other tokens still
        /// counts.
        /// </summary>
        private bool IsStackContainsLeftBracket(Stack<Token> stack)
        {
            List<Token> suckList = stack.ToList();
            foreach (Token currentStackItem in suckList)
            {
                if (currentStackItem is LeftBracket)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Makes a Number or Parameter token negative, at the token's index. Other tokens and null
        /// are returned unchanged. The check compares type names, so a subclass does not match.
        /// </summary>
        public static Token GetNegativeNumber(Token last)
        {
            if (last != null)
            {
                if (last.GetType().Name == "Number" || last.GetType().Name == "Parameter")
                {
                    if (last.GetType().Name == "Number")
                    {
                        last = new NegativeNumber("-" + last.Entry) { TokenIndex = last.TokenIndex };
                    }
                    else if (last.GetType().Name == "Parameter")
                    {
                        last = new NegativeParameter("-" + last.Entry) { TokenIndex = last.TokenIndex };
                    }
                }
            }

            return last;
        }
    }
}
