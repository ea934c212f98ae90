/*
 * Math function token with one operand; FunctionBase pops it, emits its push and then AMath[24].
 */
using GeneralServicesForTools;

namespace Compiler
{
    /// <summary>
    ///  Found the Logarithm function
    /// </summary>
    internal class Logarithm : FunctionBase
    {
        public Logarithm(string value) : base(value)
        {
        }

        public override string Name
        {
            get 
            { 
                return "24"; 
            }
        }
    }
}
