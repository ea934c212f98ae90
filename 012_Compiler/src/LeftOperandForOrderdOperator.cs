/*
 * Number token that wraps another token used as the left operand of an ordered operator.
 * HandleToken_Number emits the wrapped number's push and leaves an EmptyNumber for it on the
 * stack.
 */
using System.Collections;
using System.Collections.Generic;

using GeneralServicesForTools;

namespace Compiler
{
    /// <summary>
    /// The left operand when the operator has operand order - e.g: NOT
    /// </summary>
    internal class LeftOperandForOrderdOperator : NumberBase
    {
        /// <summary>
        /// This constructor sets only ParameterName; InternalToken stays unset, and
        /// HandleToken_Number needs InternalToken.
        /// </summary>
        public LeftOperandForOrderdOperator(string value)
            : base(value)
        {
            ParameterName = value;
        }

        public LeftOperandForOrderdOperator(Token value)
            : base(value.Entry)
        {
            InternalToken = value;
        }

        /// <summary>
        /// The actural left parameter
        /// </summary>
        public Token InternalToken { get; set; }

        public string ParameterName { get; set; }

        public override int Value
        {
            get
            {
                return 0;
            }
        }

        public void HandleToken_Number(ControllerMessagesDataContainer controllerMessagesDataContainer, int fileLine, ref string lowLevelCode, ref Stack<Token> stack)
        {
            // The wrapped token must be a number; a bracket or operator fails with its type name
            // and the line.
            NumberBase leftOperand = InternalToken as NumberBase;
            if (leftOperand == null)
            {
                throw new LowLevelExpressionBuilder_TokenOfUnExpectedTypeFound_Exception(fileLine, InternalToken.GetType().Name, "NumberBase");
            }
                
            lowLevelCode = leftOperand.AddNumberToLowLevel(controllerMessagesDataContainer, lowLevelCode);
            stack.Push(new EmptyNumber());
        }
    }
}
