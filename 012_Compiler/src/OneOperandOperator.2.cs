/*
 * OperatorBase subclass whose Name returns an empty string, with no other members.
 */
namespace Compiler
{
    class OneOperandOperator : OperatorBase
    {
        public OneOperandOperator(string value)
            : base(value)
        {
        }
        public override string Name
        {
            get { return ""; }
        }
    }
}
