/*
 * Compiles a math function call. The operand count set by the subclass decides how many values are
 * popped, each is emitted as a push, and one AMath instruction carrying the subclass Name follows.
 * An EmptyNumber is left as the function's result, so an outer operator or function can consume
 * it.
 */
using System.Collections;
using System.Collections.Generic;

using GeneralServicesForTools;

namespace Compiler
{
    /// <summary>
    /// Base of the math function tokens
    /// </summary>
    internal abstract class FunctionBase : Token
    {
        public FunctionBase(string value) : base(value)
        {
        }
        
        public abstract string Name { get; }

        public virtual int OperandsCount
        {
            get
            {
                return 1;
            }
        }

        public void HandleToken_Function(ControllerMessagesDataContainer controllerMessagesDataContainer, ref string lowLevelCode, ref Stack<Token> stack)
        {
            // Get the function name, the operands to stop at
            // according to number of parameters in this function
            //
            Token thisToken = this;
           
            for (int i = 0; i < ((FunctionBase)thisToken).OperandsCount; i++)
            {
                // Running out of operands before OperandsCount is reached throws with the token's
                // index and text.
                if (stack.Count == 0)
                {
                    throw new LowLevelExpressionBuilder_MathFunctionParameterNotFound_Exception(thisToken.TokenIndex, thisToken.Entry);
                }

                NumberBase number = (NumberBase)stack.Pop();
                lowLevelCode = number.AddNumberToLowLevel(controllerMessagesDataContainer, lowLevelCode);
            }

            lowLevelCode = lowLevelCode + "AMath[" + ((FunctionBase)thisToken).Name + "]\r";
            stack.Push(new EmptyNumber());
        }        
    }
}
