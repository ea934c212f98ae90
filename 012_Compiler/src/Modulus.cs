/*
 * Operator token at precedence 3 that emits AMath[7] after OperatorBase pushes its left and right
 * operands.
 */
using GeneralServicesForTools;

namespace Compiler
{
    internal class Modulus : OperatorBase
    {
        public Modulus(string value)
            : base(value)
        {
        }

        public override int Precedence
        {
            get
            {
                return 3;
            }
        }

        public override string Name
        {
            get
            {
                return "7";
            }
        }
    }
}
