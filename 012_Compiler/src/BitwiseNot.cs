/*
 * A one-operand operator token for unary "~" that supplies a precedence and a fixed Name code.
 */
namespace Compiler
{
    using Compiler.Properties;

    /// <summary>
    /// Repersent the "unary ~" char
    /// </summary>
    internal class BitwiseNot : OneOperandOperator
    {
        /// <summary>
        /// Precedence 4 is the same value that the "*" and "/" tokens return.
        /// </summary>
        public override int Precedence
        {
            get { return 4; }
        }

        public BitwiseNot(string value)
            : base(value)
        {
        }

        public override string Name
        {
            get { return "17"; }
        }
    }
}
