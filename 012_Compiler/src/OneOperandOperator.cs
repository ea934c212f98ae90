/*
 * Marker base; OperatorBase treats its subclasses as single-operand operators.
 */
namespace Compiler
{
    internal abstract class OneOperandOperator : OperatorBase
    {
        public OneOperandOperator(string value) : base(value)
        {
        }
    }

}
