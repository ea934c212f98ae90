/*
 * Math function token with the default single operand; FunctionBase pops it, emits its push and
 * then AMath[16].
 */
using GeneralServicesForTools;

namespace Compiler
{
    /// <summary>
    ///  Found the ArcTangent function
    /// </summary>
    internal class ArcTangent : FunctionBase
    {
        public ArcTangent(string value) : base(value)
        {
        }

        public override string Name
        {
            get 
            { 
                return "16"; 
            }
        }

    }
}
