/*
 * Two-operand operator token at precedence 3, the same level as Modulus; OperatorBase emits both
 * operand pushes, then AMath[18], and leaves an EmptyNumber result.
 */
namespace Compiler
{
    /// <summary>
    /// &amp;
    /// </summary>
    internal class BitwiseAnd : OperatorBase
    {
        public BitwiseAnd(string value)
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
                return "18";
            }
        }
    }
}
