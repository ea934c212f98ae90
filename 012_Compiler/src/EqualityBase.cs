/*
 * Compiles comparison operators at precedence 2, below the arithmetic operators at 3 and above the
 * OperatorBase default of 1. The two operands are popped from the expression stack, emitted as
 * pushes left then right, and followed by one ACompare instruction chosen by the subclass Name. An
 * EmptyNumber then stands in for the comparison result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Compiler
{
    internal abstract class EqualityBase : OperatorBase
    {
        public EqualityBase(string entry) : base(entry)
        {
        }

        public override int Precedence
        {
            get 
            {
                return 2;
            }
        }

        public void HandleToken_Equality(GeneralServicesForTools.ControllerMessagesDataContainer controllerMessagesDataContainer, ref string lowLevelCode, ref Stack<Token> stack)
        {
            Token thisToken = this;
            
            // A Not token first writes AMath[30], ahead of the operand pushes.
            if (thisToken is Not)
            {
                lowLevelCode = lowLevelCode + "AMath[30]\r";
            }

            // Comparisons need two stacked operands; with fewer, the token's index goes into the
            // exception.
            if (stack.Count < 2)
            {
                throw new LowLevelExpressionBuilder_EquetionHaveOnlyOneParam_Exception(thisToken.TokenIndex);
            }
            
            NumberBase rightNumber = (NumberBase)stack.Pop();

            NumberBase leftNumber = (NumberBase)stack.Pop();

            // Left is emitted first because it was pushed first: for "A<B" B is on top, so
            // rightNumber is B and A's push comes before B's.
            lowLevelCode = leftNumber.AddNumberToLowLevel(controllerMessagesDataContainer, lowLevelCode);
            lowLevelCode = rightNumber.AddNumberToLowLevel(controllerMessagesDataContainer, lowLevelCode);

            string equalityOperator = "";
            // A Name outside these eight cases leaves the suffix empty and emits a bare ACompare.
            switch (((OperatorBase)thisToken).Name)
            {
                case "EQ":
                    equalityOperator = "[2]";
                    break;
                case "GT":
                    equalityOperator = "[3]";
                    break;
                case "GE":
                    equalityOperator = "[4]";
                    break;
                case "LT":
                    equalityOperator = "[5]";
                    break;
                case "LE":
                    equalityOperator = "[6]";
                    break;
                case "NE":
                    equalityOperator = "[7]";
                    break;
                case "Z":
                    equalityOperator = "[8]";
                    break;
                case "NZ":
                    equalityOperator = "[9]";
                    break;
            }

            lowLevelCode = lowLevelCode + "ACompare" + equalityOperator + "\r";
            // The result exists only in the generated code; this placeholder lets an enclosing
            // operator pop it, and popping it emits nothing.
            stack.Push(new EmptyNumber());
        }
    }
}
