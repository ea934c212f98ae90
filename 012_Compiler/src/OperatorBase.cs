/*
 * Compiles operator tokens from the expression stack into low-level pushes and an AMath
 * instruction carrying the operator's Name. Binary operators pop right then left, emit left then
 * right, and push an EmptyNumber as their result. A OneOperandOperator pops a single value and
 * sets a flag the caller passes by reference, which changes how the next operator reads the stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using GeneralServicesForTools;

namespace Compiler
{ 
    public enum Associativity
    {
	    Left,
	    Right
    }
    internal abstract class OperatorBase : Token
    {
        public OperatorBase(string value) : base(value)
        {
        }

        public abstract string Name { get; }
        
        /// <summary>
        /// Default precedence is 1; comparisons use 2, and the arithmetic and bitwise operators
        /// shown use 3.
        /// </summary>
        public virtual int Precedence
        {
           get 
           {
               return 1;
           }
        }
        
        public virtual Associativity Associativity
        {
            get
            {
                return Associativity.Left;
            }
        }
        
        public void HandleToken_Operator(ControllerMessagesDataContainer controllerMessagesDataContainer, ref string lowLevelCode, ref Stack<Token> stack, ref bool isOneOperandOperatorFound)
        {
            Token thisToken = this;

            if (thisToken is OneOperandOperator)
            {
                // Pop the left operand
                //
                isOneOperandOperatorFound = true;

                // No result placeholder is pushed after a single-operand operator.
                NumberBase number = (NumberBase)stack.Pop();
                lowLevelCode = number.AddNumberToLowLevel(controllerMessagesDataContainer, lowLevelCode);

                lowLevelCode = lowLevelCode + "AMath[" + ((OperatorBase)thisToken).Name + "]\r";

                return;
            }

            // Check if the previous operator was the NOT operator. in that case add the
            // math operator code but do not check the stack count (since it will be zero)
            //
            if (isOneOperandOperatorFound)
            {
                // With the flag set and nothing on the stack, only the AMath instruction is
                // written; with a value present, that one value's push comes first.
                if (stack.Count == 0)
                {
                    lowLevelCode = lowLevelCode + "AMath[" + ((OperatorBase)thisToken).Name + "]\r";
                    return;
                }

                NumberBase number1 = (NumberBase)stack.Pop();
                lowLevelCode = number1.AddNumberToLowLevel(controllerMessagesDataContainer, lowLevelCode);

                lowLevelCode = lowLevelCode + "AMath[" + ((OperatorBase)thisToken).Name + "]\r";
                return;
            }

            // Without the flag, a binary operator needs two stacked operands, or it throws with
            // its token index.
            if (stack.Count < 2)
            {
                throw new LowLevelExpressionBuilder_OperatorHaveOnlyOneParam_Exception(thisToken.TokenIndex);
            }

            NumberBase rightNumber = (NumberBase)stack.Pop();

            NumberBase leftNumber = (NumberBase)stack.Pop();
            

            lowLevelCode = leftNumber.AddNumberToLowLevel(controllerMessagesDataContainer, lowLevelCode);

            lowLevelCode = rightNumber.AddNumberToLowLevel(controllerMessagesDataContainer, lowLevelCode);

            lowLevelCode = lowLevelCode + "AMath[" + ((OperatorBase)thisToken).Name + "]\r";
            // For "2%A" the code gains "APushConstant, 2", then "APushParam, " with A's entry,
            // then "AMath[7]", and one EmptyNumber replaces the two operands.
            stack.Push(new EmptyNumber());
        }
    }
}
