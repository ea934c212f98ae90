/*
 * Turns a postfix token queue into low-level code text made of "\r"-terminated lines, dispatching
 * each token by type. Operands wait on a token stack, and open if, while, for and function blocks
 * wait on a flow-control stack. Jump targets are absolute character offsets (output length plus
 * initialIndex, six digits). Forward targets are first emitted as placeholders such as "000end",
 * "<n>break" or "<n>0cont" and patched when the closing token arrives. ProcessPostfix recurses for
 * for-loop headers and increments, sharing the function-name table, the location map and the line
 * counter through ref parameters.
 */
using System;
using System.Collections.Generic;
using GeneralServicesForTools;

namespace Compiler
{
    public class LowLevelExpressionBuilder
    {
        public event CompilerEvent ProgressReportEvent;
        /// <summary>
        /// Expands an AdditionOfOne token. It pops the parameter, compiles the three-token postfix
        /// parameter, 1, ADD through a nested ProcessPostfix and appends that code, then appends an
        /// "APopParam, &lt;entry&gt;" line for the parameter. The nested call also records its
        /// three tokens in the location map and advances logLevelCodeLine by three.
        /// </summary>
        private void HandleAddition(FileDependencyData       fileDependencyData,
                                       int                   initialIndex,
                                       ControllerMessagesDataContainer      controllerMessagesDataContainer,
                                       ref string            lowLevelCode,
                                       ref Stack<Token>      stack,
                                       ref Dictionary<string, int> userFunctionNameToIndex,
                                       ref Dictionary<int, LocationInHighCode>  lowLevelCodeLineToHighCodeLocation,
                                       ref int               logLevelCodeLine)
        {
            Queue<Token> queuePostfix = new Queue<Token>();
            Parameter    parameter    = stack.Pop() as Parameter;

            queuePostfix.Enqueue(parameter);
            queuePostfix.Enqueue(new Number(1));
            queuePostfix.Enqueue(new Addition("ADD"));

            lowLevelCode = lowLevelCode + ProcessPostfix(queuePostfix, fileDependencyData, initialIndex, controllerMessagesDataContainer, ref userFunctionNameToIndex, ref lowLevelCodeLineToHighCodeLocation, ref logLevelCodeLine);

            LowLevelHandleDefines lowLevelHandleDefines     = new LowLevelHandleDefines();

            // ReplaceParameterWithCanDescritpion gets the parameter by ref and may replace it, so
            // its entry is read only after the call.
            lowLevelHandleDefines.ReplaceParameterWithCanDescritpion(controllerMessagesDataContainer, ref parameter);
            lowLevelCode = lowLevelCode + "APopParam, " + parameter.Entry + "\r";
        }
        /// <summary>
        /// Closes the innermost open block on an end token and ignores an end token when no block
        /// is open. A function with no return marked gets a trailing "return". Its pending
        /// conditional jump and all unconditional end jumps from BlockStart on are then patched to
        /// the current end.
        /// </summary>
        private void HandleFlowControlEnd(Token token, int initialIndex, ref int loopCounter, ref Stack<FlowControlBase> flowControlStack, ref string lowLevelCode)
        {
            if (flowControlStack.Count > 0)
            {
                token = flowControlStack.Pop();
                if (token is LoopBase)
                {
                    // The back jump is appended before the patches below so that break targets and
                    // the loop's conditional exit land after it; patching first would send a false
                    // condition to the back jump. loopCounter then drops so later tags match the
                    // enclosing loop.
                    lowLevelCode = lowLevelCode + "AJump[1], " + ((LoopBase)token).LoopBodyStart.ToString("000000") + "\r";
                    SearchBreak(loopCounter, initialIndex, ref lowLevelCode);
                    SearchContinue(loopCounter, ((LoopBase)token).LoopBodyStart, ref lowLevelCode);
                    loopCounter = loopCounter - 1;
                }
                else
                {
                    if (token is UserFunction)
                    {
                        if (!((UserFunction)token).ReturnHandled)
                        {
                            lowLevelCode = lowLevelCode + "return\r";
                        }
                    }
                }
                InsertJumpZEnd(initialIndex, ((FlowControlBase)token).BlockStart, ref lowLevelCode);
                InsertJumpEnd(initialIndex, ((FlowControlBase)token).BlockStart, ref lowLevelCode);
            }
        }
        /// <summary>
        /// Opens a block by pushing it, and loops also raise loopCounter. A while loop's body start
        /// is the current absolute position, so everything emitted before its end token is re-run
        /// by the back jump. A for loop consumes and emits its whole header here. For a function,
        /// the next queued token is consumed as its name and registered at output length plus one.
        /// </summary>
        private void HandleFlowControl(Token        token,
                                          FileDependencyData  fileDependencyData,
                                          int                 initialIndex,
                                          ControllerMessagesDataContainer     controllerMessagesDataContainer,
                                          ref int             loopCounter,
                                          ref string          lowLevelCode,
                                          ref Stack<FlowControlBase>  flowControlStack,
                                          ref Dictionary<string, int> userFunctionNameToIndex,
                                          ref Dictionary<int, LocationInHighCode>  lowLevelCodeLineToHighCodeLocation,
                                          ref int                logLevelCodeLine,
                                          ref Queue<Token>       postfix)     
        {
            flowControlStack.Push((FlowControlBase)token);
            // The If of an "else if" already holds the start of the block it continues.
            if (((FlowControlBase)token).BlockStart < 0) { ((FlowControlBase)token).BlockStart = lowLevelCode.Length; }
            // BlockStart is taken before a for header is emitted, so the header's conditional
            // placeholder lies inside the range its end searches. BlockStart stays relative
            // because it only indexes this call's lowLevelCode, while LoopBodyStart is absolute
            // because it is written into jumps.
            if (token is While)
            {
                loopCounter = loopCounter + 1;
                ((LoopBase)token).LoopBodyStart = lowLevelCode.Length + initialIndex;
            }
            else
            {
                if (token is For)
                {
                    loopCounter = loopCounter + 1;
                    HandleForLoopHeader((For)token, fileDependencyData, initialIndex, controllerMessagesDataContainer, ref postfix, ref lowLevelCode, ref userFunctionNameToIndex, ref lowLevelCodeLineToHighCodeLocation, ref logLevelCodeLine);
                }
            }
            // The function start index is bumped by one; calls subtract this one again.
            if (token is UserFunction)
            {
                int index = lowLevelCode.Length;
                index++;
                Token functionName = postfix.Dequeue();
                // The stored position is relative to this call's output, and calls add
                // initialIndex; a repeated function name makes Add throw ArgumentException.
                userFunctionNameToIndex.Add(functionName.Entry, index);
            }
        }
        /// <summary>
        /// Compiles one postfix queue into code text and returns it; the callers here append it.
        /// Each dequeued token in the main loop adds one location-map entry keyed by
        /// logLevelCodeLine and then advances it, so callers sharing the map must not reuse keys. A
        /// block left open throws, and a leftover stack value is emitted as a final line.
        /// </summary>
        public string ProcessPostfix(Queue<Token>       postfix,
                                     FileDependencyData fileDependencyData,
                                     int                initialIndex,
                                     ControllerMessagesDataContainer     controllerMessagesDataContainer,
                                     ref Dictionary<string, int>  userFunctionNameToIndex,
                                     ref Dictionary<int, LocationInHighCode>  lowLevelCodeLineToHighCodeLocation,
                                     ref int                logLevelCodeLine)

        {
            int      counterLines = 0;
            if (ProgressReportEvent != null)
            {
                ProgressReportEvent("Go over the tokens and build low level code...");
            }
            if (userFunctionNameToIndex == null)                
            {
                userFunctionNameToIndex = new Dictionary<string, int>();
            }

            string               lowLevelCode  = ""; 
            Stack<FlowControlBase>     flowControlStack = new Stack<FlowControlBase>();
            Stack<Token>               stack         = new Stack<Token>();
            Token                current     = null;
            Token                assignedTo  = null;
            // Set by a Comma token and handed by ref to later number PreHandle calls.
            bool                 comma       = false;

            // A one-token queue skips the loop: a number is converted straight to code, any other
            // token gives "", and no location entry is recorded.
            if (postfix.Count == 1)
            {
                current = postfix.Dequeue();
                if (current is NumberBase)
                {
                    lowLevelCode = ((NumberBase)current).AddNumberToLowLevel(controllerMessagesDataContainer, lowLevelCode);
                }
                return lowLevelCode;
            }
            int                  loopCounter  = 0;
            // Only operator handlers receive notOperator, by ref, so whatever one sets carries
            // over to the next operator token of this queue.
            bool                 notOperator  = false;
            while (postfix.Count > 0)
            {
                current = postfix.Dequeue();
                if (ProgressReportEvent != null)
                {
                    ProgressReportEvent("Handling token of type " + current.GetType().Name + "...");
                }
                // Type tests run in order and a token takes the first branch it matches. The cases
                // for AdditionOfOne, FlowConrolEnd and Return are tested before the general
                // OperatorBase and FlowControlBase branches.
                if (current is LeftOperandForOrderdOperator)
                {
                    // The wrapped operand gets its define value like any other parameter.
                    Token leftOperand = ((LeftOperandForOrderdOperator)current).InternalToken;
                    if (leftOperand is Parameter)
                    {
                        ((Parameter)leftOperand).SetTrueValueToParameter(fileDependencyData, ref leftOperand);
                        ((LeftOperandForOrderdOperator)current).InternalToken = leftOperand;
                    }
                    ((LeftOperandForOrderdOperator)current).HandleToken_Number(controllerMessagesDataContainer, logLevelCodeLine, ref lowLevelCode, ref stack);
                }
                else
                {
                    if (current is NumberBase)
                    {
                        ((NumberBase)current).PreHandle(fileDependencyData, ref comma, ref lowLevelCode, ref stack);
                    }
                    else
                    {
                        if (current is EqualityBase)
                        {
                            ((EqualityBase)current).HandleToken_Equality(controllerMessagesDataContainer, ref lowLevelCode, ref stack);
                        }
                        else
                        {
                            if (current is AdditionOfOne) 
                            { 
                                HandleAddition(fileDependencyData, initialIndex, controllerMessagesDataContainer, ref lowLevelCode, ref stack, ref userFunctionNameToIndex, ref lowLevelCodeLineToHighCodeLocation, ref logLevelCodeLine); 
                            }
                            else
                            {
                                if (current is OperatorBase)
                                {
                                    ((OperatorBase)current).HandleToken_Operator(controllerMessagesDataContainer, ref lowLevelCode, ref stack, ref notOperator);
                                }
                                else
                                {
                                    if (current is FunctionBase)
                                    {
                                        ((FunctionBase)current).HandleToken_Function(controllerMessagesDataContainer, ref lowLevelCode, ref stack);
                                    }
                                    else
                                    {
                                        if (current is FlowConrolEnd)
                                        {
                                            HandleFlowControlEnd(current, initialIndex, ref loopCounter, ref flowControlStack, ref lowLevelCode);
                                        }
                                        else
                                        {
                                            if (current is Return)
                                            {
                                                // A number right after return is consumed and
                                                // emitted on the same line. Only a function that is
                                                // the innermost open block gets marked, so a return
                                                // nested inside an if still leaves the function's
                                                // end to add its own "return".
                                                lowLevelCode = lowLevelCode + "return";
                                                if (postfix.Peek() is NumberBase)
                                                {
                                                    lowLevelCode = lowLevelCode + " " + postfix.Dequeue().Entry;
                                                }
                                                lowLevelCode = lowLevelCode + "\r";
                                                FlowControlBase flowControlBase = flowControlStack.Peek();
                                                if (flowControlBase is UserFunction)
                                                {
                                                    ((UserFunction)flowControlBase).ReturnHandled = true;
                                                }
                                            }
                                            else
                                            {
                                                if (current is FlowControlBase)
                                                {
                                                    HandleFlowControl(current, fileDependencyData, initialIndex, controllerMessagesDataContainer, ref loopCounter, ref lowLevelCode, ref flowControlStack, ref userFunctionNameToIndex, ref  lowLevelCodeLineToHighCodeLocation, ref logLevelCodeLine, ref postfix);
                                                }
                                                else
                                                {
                                                    if (current is EndOfLine)
                                                    {
                                                        ((EndOfLine)current).HandleToken_EndOfLine(ref lowLevelCode, ref stack, ref flowControlStack);                                                        
                                                        // counterLines counts EndOfLine tokens from 0 and is
                                                        // the source line recorded for every token after
                                                        // this one.
                                                        counterLines++;
                                                    }
                                                    else
                                                    {
                                                        if (current is AssignmentStart)
                                                        {
                                                            // The target is the top operand; it is kept in
                                                            // assignedTo until AssignmentEnd consumes it and
                                                            // resets it to null.
                                                            assignedTo = stack.Pop();
                                                            if ((stack.Count > 0) && (stack.Peek() is EmptyNumber))
                                                            {
                                                                stack.Pop(); // Remove the '0' when assignment, it is not needed
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (current is AssignmentEnd)
                                                            {
                                                                ((AssignmentEnd)current).HandleToken_Assignment(controllerMessagesDataContainer, logLevelCodeLine, ref lowLevelCode, ref assignedTo, ref stack);
                                                                assignedTo = null;
                                                            }
                                                            else
                                                            {
                                                                if (current is Else) 
                                                                {
                                                                    // The temporary 17-character jump makes the last
                                                                    // unpatched conditional placeholder target the start
                                                                    // of the else body. With 40 characters before it,
                                                                    // that target is 57 plus initialIndex. The
                                                                    // same-length "000end" jump that replaces it keeps
                                                                    // the target exact, and the block's end later
                                                                    // patches it so the then-branch skips the else body.
                                                                    // A blockStart of 0 searches the whole output.
                                                                    lowLevelCode = lowLevelCode + "AJump[1], 000000\r";
                                                                    InsertJumpZEnd(initialIndex, 0, ref lowLevelCode);
                                                                    lowLevelCode = lowLevelCode.Substring(0, lowLevelCode.Length - "AJump[1], 000000\r".Length);
                                                                    lowLevelCode = lowLevelCode + "AJump[1], 000end\r";
                                                                    // An "else if" shares the end of the current block,
                                                                    // so the outer If is dropped and the inner one takes
                                                                    // its start and waits for the end.
                                                                    if (postfix.Peek() is If) { ((If)postfix.Peek()).BlockStart = flowControlStack.Pop().BlockStart; }
                                                                }
                                                                else
                                                                {
                                                                    // Break and continue emit placeholders tagged with
                                                                    // the current loop depth, e.g. "AJump[1], 1break" or
                                                                    // "AJump[1], 10cont" inside the outermost loop. That
                                                                    // loop's end patches them to its exit or its body
                                                                    // start, and both tags are six characters like the
                                                                    // digits that replace them.
                                                                    if (current is LoopBreak)
                                                                    {
                                                                        lowLevelCode = lowLevelCode + "AJump[1], " + loopCounter.ToString() + "break\r";
                                                                    }
                                                                    else
                                                                    {
                                                                        if (current is LoopContinue)
                                                                        {
                                                                            lowLevelCode = lowLevelCode + "AJump[1], " + loopCounter.ToString() + "0cont\r";
                                                                        }
                                                                        else
                                                                        {
                                                                            if (current is UserFunctionCall)
                                                                            {
                                                                                // The callee must already be registered in the
                                                                                // shared table, so a function has to be defined
                                                                                // before it is called. A function at relative offset
                                                                                // 120 is stored as 121, and with initialIndex 1000
                                                                                // the call emits "AJump[1], 001120".
                                                                                Parameter functionName = (Parameter)stack.Pop();
                                                                                if (userFunctionNameToIndex.ContainsKey(functionName.Entry))
                                                                                {
                                                                                    int functionIndex = userFunctionNameToIndex[functionName.Entry] - 1;
                                                                                    lowLevelCode = lowLevelCode + "AJump[1], " + (functionIndex + initialIndex).ToString("000000") + "\r";
                                                                                }
                                                                                else
                                                                                {
                                                                                    throw(new LowLevelExpressionBuilder_CallToUnknownFunction_Exception(current.TokenIndex, current.Entry));
                                                                                }
                                                                            }  
                                                                            else
                                                                            {
                                                                                if (current is Comma)
                                                                                {
                                                                                    comma = true;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }                           
                            }
                        }
                    }
                }
                // Every token handled in the loop, whatever its branch, records one location and
                // advances logLevelCodeLine, so the keys count tokens rather than emitted lines; a
                // repeated key makes Add throw.
                LocationInHighCode location = new LocationInHighCode(fileDependencyData.FilePath, counterLines);
                lowLevelCodeLineToHighCodeLocation.Add(logLevelCodeLine, location);
                logLevelCodeLine = logLevelCodeLine + 1;
            }
            // A block still open when the queue runs out had no end token; the innermost one is
            // reported.
            if (flowControlStack.Count > 0)
            {
                FlowControlBase flowControlBase = flowControlStack.Pop();
                throw (new LowLevelExpressionBuilder_FlowControlEndNotFound_Exception(flowControlBase.TokenIndex, flowControlBase.GetType().Name));
            }
            // Only the top leftover is used: a Parameter becomes its own line, and any other value
            // becomes an assignment only if an AssignmentStart was never closed.
            if (stack.Count > 0)
            {
                current = stack.Pop();
                if (current is Parameter)
                {
                    lowLevelCode = lowLevelCode + current.Entry + "\r";
                }
                else
                {
                    if (assignedTo != null)
                    {
                        lowLevelCode = lowLevelCode + assignedTo.Entry + "=" + current.Entry + "\r";
                    }
                }
            }
            return lowLevelCode;
        }
        /// <summary>
        /// Patches the most recent conditional placeholder at or after blockStart, the start of the
        /// block being closed (inner blocks have patched theirs); one before it belongs to an
        /// enclosing block.
        /// </summary>
        private void InsertJumpZEnd(int initialIndex, int blockStart, ref string lowLevelCode)
        {
            // The target is the absolute end of the current output: 200 characters with
            // initialIndex 1000 turns "AJump[8], 000end" into "AJump[8], 001200". The six digits
            // replace the six-character "000end", so no earlier offset shifts.
            int finalIndex = lowLevelCode.Length + initialIndex;
            int indexZEnd  = lowLevelCode.LastIndexOf("AJump[8], 000end\r");
            
            // LastIndexOf returns -1 when there is no placeholder, which is below any blockStart,
            // so nothing is patched.
            if (indexZEnd < blockStart) { return; }

            indexZEnd = indexZEnd + "AJump[8], ".Length;
            lowLevelCode = lowLevelCode.Remove(indexZEnd, "000end".Length);
            lowLevelCode = lowLevelCode.Insert(indexZEnd, finalIndex.ToString("000000"));

        }
        /// <summary>
        /// Patches every unconditional end placeholder from blockStart, the start of the block
        /// being closed, to this one target.
        /// </summary>
        private void InsertJumpEnd(int initialIndex, int blockStart, ref string lowLevelCode)
        {
            int finalIndex = lowLevelCode.Length + initialIndex;

            // Each placeholder is replaced in place at the same length, so searching on from it
            // never revisits it. Every else jump emitted since blockStart gets this one target,
            // which is how all branches of an if/else-if chain reach the common end.
            int indexLastEnd = blockStart;
            while (true)
            {
                int indexEnd  = lowLevelCode.IndexOf("AJump[1], 000end\r", indexLastEnd);
                if (indexEnd < 0) { return; }

                indexEnd = indexEnd + "AJump[1], ".Length;
                lowLevelCode = lowLevelCode.Remove(indexEnd, "000end".Length);
                lowLevelCode = lowLevelCode.Insert(indexEnd, finalIndex.ToString("000000"));
                indexLastEnd = indexEnd;
            }
        }
        /// <summary>
        /// Dequeues tokens up to the next SemiColon or EndOfLine and consumes the separator without
        /// returning it; an empty part gives an empty queue.
        /// </summary>
        private Queue<Token> GetForSubHeaderPart(ref Queue<Token> postfix)
        {
            Queue<Token> queue = new Queue<Token>();
            while (postfix.Count > 0)
            {
                Token token = postfix.Dequeue();
                if (token is SemiColon || token is EndOfLine) { break; }
                queue.Enqueue(token);
            }
            return queue;
        }
        /// <summary>
        /// Splits the rest of the for header into init, condition and increment, compiles each with
        /// a nested ProcessPostfix, and lays the results out in order: init, a jump to the
        /// condition, the increment at LoopBodyStart (the target of the back jump and of continue),
        /// the condition, and the conditional placeholder that the loop's end patches. The first
        /// pass runs init then the condition, and later passes run the increment then the
        /// condition.
        /// </summary>
        private void HandleForLoopHeader(For                 forToken, 
                                            FileDependencyData  fileDependencyData,
                                            int                 initialIndex,
                                            ControllerMessagesDataContainer     controllerMessagesDataContainer,
                                            ref Queue<Token>    postfix,
                                            ref string          lowLevelCode,
                                            ref Dictionary<string, int> userFunctionNameToIndex,
                                            ref Dictionary<int, LocationInHighCode>  lowLevelCodeLineToHighCodeLocation,
                                            ref int             logLevelCodeLine)
        {
            Queue<Token>         queue = GetForSubHeaderPart(ref postfix);
            // An empty part leaves its field unset, and appending a null string adds nothing.
            if (queue.Count > 0)
            {
                forToken.VariableDefenision =  ProcessPostfix(queue, fileDependencyData, initialIndex, controllerMessagesDataContainer, ref userFunctionNameToIndex, ref lowLevelCodeLineToHighCodeLocation, ref logLevelCodeLine);
            }
            queue = GetForSubHeaderPart(ref postfix);
            if (queue.Count > 0)
            {
                forToken.BooleanExpression =  ProcessPostfix(queue, fileDependencyData, initialIndex, controllerMessagesDataContainer, ref userFunctionNameToIndex, ref lowLevelCodeLineToHighCodeLocation, ref logLevelCodeLine);
            }
            queue = GetForSubHeaderPart(ref postfix);
            if (queue.Count > 0)
            {
                forToken.VariableIncreasing =  ProcessPostfix(queue, fileDependencyData, initialIndex, controllerMessagesDataContainer, ref userFunctionNameToIndex, ref lowLevelCodeLineToHighCodeLocation, ref logLevelCodeLine);
            }
            // _vars
            lowLevelCode = lowLevelCode + forToken.VariableDefenision;

            // jump to boolean-expression
            int jumpToBool = 0;
            // With no increment the condition directly follows LoopBodyStart, so no jump is
            // emitted.
            if (forToken.VariableIncreasing != null && forToken.VariableIncreasing != "")
            {
                // Skips this jump (17 chars) and the increment; e.g. 30 chars before plus a
                // 12-char increment gives 59, plus initialIndex to make it absolute.
                jumpToBool       = lowLevelCode.Length + initialIndex + "AJump[1], 000000\r".Length + forToken.VariableIncreasing.Length;
                lowLevelCode     = lowLevelCode + "AJump[1], " + jumpToBool.ToString("000000") + "\r";
            }

            // _loop-body-start
            forToken.LoopBodyStart = lowLevelCode.Length + initialIndex;

            // _loop-variables-increasing
            lowLevelCode = lowLevelCode + forToken.VariableIncreasing;
            // _boolean-expression-start
            lowLevelCode = lowLevelCode + forToken.BooleanExpression;

            // jz004end
            if (forToken.BooleanExpression != null && forToken.BooleanExpression != "")
            {
                lowLevelCode = lowLevelCode + "AJump[8], 000end\r";
            }
        }
        /// <summary>
        /// Patches every break placeholder tagged with this loop depth to the current absolute end,
        /// just after the back jump, repeating LastIndexOf until none remain; "AJump[1], 2break"
        /// becomes "AJump[1], 000345" when the end is 345. Sibling loops at one depth share a tag,
        /// but each loop's end patches its breaks before a later sibling can emit any.
        /// </summary>
        private void SearchBreak(int loopCounter, int initialIndex, ref string lowLevelCode)
        {
            int indexEnd = lowLevelCode.Length + initialIndex;
            int index    = lowLevelCode.LastIndexOf("AJump[1], " + loopCounter + "break\r");

            while (index >= 0)
            {
                index  = index + "AJump[1], ".Length;

                lowLevelCode = lowLevelCode.Remove(index, (loopCounter + "break").Length);
                lowLevelCode = lowLevelCode.Insert(index, indexEnd.ToString("000000"));
                index        = lowLevelCode.LastIndexOf("AJump[1], " + loopCounter + "break\r");
            }
        }
        /// <summary>
        /// Works like SearchBreak for continue tags, but patches them to loopStartIndex, the
        /// absolute LoopBodyStart, which for a for loop is the increment.
        /// </summary>
        private void SearchContinue(int loopCounter, int loopStartIndex, ref string lowLevelCode)
        {
            int index    = lowLevelCode.LastIndexOf("AJump[1], " + loopCounter + "0cont\r");

            while (index >= 0)
            {
                index  = index + "AJump[1], ".Length;

                lowLevelCode = lowLevelCode.Remove(index, (loopCounter + "0cont").Length);
                lowLevelCode = lowLevelCode.Insert(index, loopStartIndex.ToString("000000"));
                index        = lowLevelCode.LastIndexOf("AJump[1], " + loopCounter + "0cont\r");
            }
        }
    }
}
