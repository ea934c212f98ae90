using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using GeneralServicesForTools;

namespace Compiler
{
    /// <summary>
    /// Base of the number tokens
    /// </summary>
    internal abstract class NumberBase : Token
    {
        public NumberBase(string value) : base(value)
        {
        }

        public abstract int Value { get; }

        /// <summary>
        /// Pre Handling of a number involves the comma found flag and inserting the value to the low level code
        /// </summary>
        public void PreHandle(FileDependencyData fileDependencyData, ref bool commaFound, ref string lowLevelCode, ref Stack<Token> stack)
        {
            Token thisToken = this;

            if (thisToken is Parameter)
            {
                // Replace the parameter name if found in the text file definitions
                // (this is different from parameter definitions)
                //
                ((Parameter)thisToken).SetTrueValueToParameter(fileDependencyData, ref thisToken);
            }

            // For "A, B" the pending A is popped and written as "A, B"; if nothing is pending, the
            // comma is simply dropped.
            if (commaFound)
            {
                if (stack.Count > 0)
                {
                    Token leftNumber = stack.Pop();
                    lowLevelCode = lowLevelCode + leftNumber.Entry + ", " + thisToken.Entry + "\r";
                }
                else
                {
                    stack.Push(thisToken);
                }

                commaFound = false;
            }
            else
            {
                stack.Push(thisToken);
            }
        }

        /// <summary>
        /// Appends push code for this number and returns the extended code; an EmptyNumber adds
        /// nothing because its value is already on the machine stack.
        /// </summary>
        public string AddNumberToLowLevel(ControllerMessagesDataContainer controllerMessagesDataContainer, string lowLevelCode)
        {
            NumberBase token = this;

            string number = "";
            if ((token != null) && !(token is EmptyNumber))
            {
                // A NegativeParameter is a Parameter too, so it is tested first
                if (token is NegativeParameter)
                { 
                    // If its a negative number just reverse it and add the -1 math operator
                    // to mulitply the reseult with -1
                    //
                    char[] trim = { '-' };
                    // For "-X" the leading minus is trimmed, X is pushed, and then multiplied by
                    // -1.
                    Parameter parameter = new Parameter(token.Entry.Trim(trim)) { TokenIndex = token.TokenIndex };
                    new LowLevelHandleDefines().ReplaceParameterWithCanDescritpion(controllerMessagesDataContainer, ref parameter);
                    lowLevelCode = lowLevelCode + "APushParam, " + parameter.Entry + "\r";
                    lowLevelCode += "AMath[30]\r"; // Thats multiply it with -1

                    return lowLevelCode;
                }

                // If this is parameter, replace its literal name
                //
                if ((token is Parameter) || (token is NegativeParameter))
                {
                    LowLevelHandleDefines lowLevelHandleDefines = new LowLevelHandleDefines();
                    Parameter parameter = (Parameter)token;

                    lowLevelHandleDefines.ReplaceParameterWithCanDescritpion(controllerMessagesDataContainer, ref parameter);

                    token = parameter;
                }

                number = "APushConstant";
                if ( token is Parameter )
                {
                    number = "APushParam";
                }
                

                lowLevelCode = lowLevelCode + number + ", " + token.Entry + "\r";
            }

            return lowLevelCode;
        }
    }
}
