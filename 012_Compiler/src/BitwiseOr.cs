/*
 * Operator token at precedence 3; OperatorBase pushes the left then the right operand to the
 * low-level code and emits AMath[19].
 */
namespace Compiler
{
    /// <summary>
    /// |
    /// </summary>
    internal class BitwiseOr : OperatorBase
    {
        public BitwiseOr(string value)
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
                return "19";
            }
        }
    }
}
