/*
 * Operator token at precedence 3 whose Name, "ADD", OperatorBase writes into the emitted
 * AMath[...] instruction after popping and pushing its operands.
 */
namespace Compiler
{
    /// <summary>
    /// ++
    /// </summary>
    internal class AdditionOfOne : OperatorBase
    {
        public AdditionOfOne(string value)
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
                return "ADD";
            }
        }
    }
}
