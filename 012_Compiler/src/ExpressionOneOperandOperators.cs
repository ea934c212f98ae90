/*
 * Math function tokens: Power consumes two operands and emits AMath[8], while ABS keeps the
 * one-operand default and emits AMath[23].
 */
using GeneralServicesForTools;

namespace Compiler
{
    /// <summary>
    ///  Found the Pow function
    /// </summary>
    internal class Power : FunctionBase
    {
        public Power(string value) : base(value)
        {
        }

        public override string Name
        {
            get 
            { 
                return "8"; 
            }
        }

        /// <summary>
        /// FunctionBase pops and emits each operand in turn, so the top of the stack, the second
        /// argument, is pushed to the low-level code first.
        /// </summary>
        public override int OperandsCount
        {
            get
            {
                return 2;
            }
        }

    }
     
    /// <summary>
    /// Found the Abs function
    /// </summary>
    internal class ABS : FunctionBase
    {
        public ABS(string value)
            : base(value)
        {
        }

        public override string Name
        {
            get
            {
                return "23";
            }
        }
    }
}
