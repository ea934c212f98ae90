using System;
using System.Collections;
using System.Collections.Generic;

using GeneralServicesForTools;

namespace Compiler
{
    /// <summary>
    /// Found assignment end - entry is "="
    /// </summary>
    internal class AssignmentEnd : Token
    {
        public AssignmentEnd(string value)
            : base(value)
        {

        }

        /// <summary>
        /// Emits the store for a pending assignment and clears the assigned parameter afterwards,
        /// so a second "=" without a new target does nothing.
        /// </summary>
        public void HandleToken_Assignment(ControllerMessagesDataContainer controllerMessagesDataContainer, int fileLine, ref string lowLevelCode,
            ref Token assignedParameter, ref Stack<Token> stack)
        {
            // Can be more commands without even setting any assigned parameter (not a problem). In such case ignore them (return)
            // 
            if (assignedParameter == null)
            {
                return;
            }

            // Replace the original entry with defined entry if found one (and insert it for duplications - replace the entry once)
            //
            LowLevelHandleDefines lowLevelHandleDefines = new LowLevelHandleDefines();

            // A non-parameter target, such as a number, is reported as a token of unexpected type
            // at this file line.
            Parameter parameter = null;
            try
            {
                parameter = (Parameter)assignedParameter;
            }
            catch (InvalidCastException)
            {
                throw new LowLevelExpressionBuilder_TokenOfUnExpectedTypeFound_Exception(fileLine,
                    assignedParameter.GetType().Name, "Parameter");
            }

            lowLevelHandleDefines.ReplaceParameterWithCanDescritpion(controllerMessagesDataContainer, ref parameter);

            // If the stack is empty, this is a simple assignment like "A=2;"
            // If the top item of the stack is EmptyNumber, this is "A=-2;"
            //
            if ((stack.Count == 0) || (stack.Count > 0 && stack.Peek() is EmptyNumber))
            {
                assignedParameter = parameter;
                lowLevelCode = lowLevelCode + "APopParam, " + assignedParameter.Entry + "\r";

                // The placeholder is removed so it does not leak into the next expression.
                if (stack.Count > 0)
                {
                    stack.Pop();
                }

            }
            else
            {
                // Pop the right operand
                //
                Token rightNumber = stack.Pop();
                // A parameter on the right is copied through the machine stack: its value is
                // pushed (for "-X" then multiplied by -1), then popped into the target.
                if (rightNumber is Parameter)
                {
                    lowLevelCode = ((Parameter)rightNumber).AddNumberToLowLevel(controllerMessagesDataContainer, lowLevelCode);
                    
                    lowLevelCode = lowLevelCode + "APopParam, " + parameter.Entry + "\r";
                }
                else
                {
                    // Any other token is written as a direct "name=value" line, using the
                    // parameter name rather than its resolved entry.
                    Token rightEntry = rightNumber;

                    // Assign the right entry to the left parameter
                    //
                    lowLevelCode = lowLevelCode + parameter.ParameterName + "=" + rightEntry.Entry + "\r";
                }
            }

            assignedParameter = null;
        }
    }
}
