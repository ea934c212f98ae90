/*
 * Emits low-level text when a source line ends, working on the caller's operand stack and
 * flow-control stack by reference. A Parameter on top of the operand stack is popped and its name
 * is written as a line. Otherwise, inside an If or While, a pending Number becomes an
 * "APushConstant" line. The first line end of that construct's header also adds a jump with the
 * "000end" placeholder. Emitted lines end in "\r" only.
 */
using System.Collections.Generic;

namespace Compiler
{
    class EndOfLine : Token
    {
        public EndOfLine(string value)
            : base(value)
        {
        }

        public void HandleToken_EndOfLine(ref string lowLevelCode, ref Stack<Token> stack, ref Stack<FlowControlBase> flowControlStack)
        {
            Token t = this;
            // The Parameter branch takes precedence, so the flow-control stack is not touched on
            // such a line.
            if ((stack.Count > 0) && (stack.Peek() is Parameter))
            {
                t = stack.Pop();
                lowLevelCode = lowLevelCode + ((Parameter)t).ParameterName + "\r";
            }
            else if (flowControlStack.Count > 0)
            {
                t = flowControlStack.Peek();
                if ((t is If) || (t is While))
                {
                    // A Number left on the stack is the value of the header's condition, so it is
                    // pushed before the jump.
                    if ((stack.Count>0) && (stack.Peek() is Number))
                    {
                        Number n=stack.Pop() as Number;
                        lowLevelCode = lowLevelCode + "APushConstant, " + n.Value + "\r";
                    }
                }

                if ((t is If) || (t is While))
                {
                    if (((FlowControlBase)t).FlowControlHeaderFound == false)
                    {
                        // Only emitted once per construct, because FlowControlHeaderFound is set
                        // right after; later line ends inside the body add no jump.
                        lowLevelCode = lowLevelCode + "AJump[8], " +"000end" + "\r";
                    }
                }
                ((FlowControlBase)t).FlowControlHeaderFound = true;
            }
        }

    }
}
