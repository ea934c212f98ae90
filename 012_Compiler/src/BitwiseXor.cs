/*
 * Operator token at precedence 3 whose Name "20" becomes AMath[20] after OperatorBase has emitted
 * pushes for both popped operands.
 */
namespace Compiler
{
    /// <summary>
    /// ^ 
    /// </summary>
    internal class BitwiseXor : OperatorBase
    {
        public BitwiseXor(string value)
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
                return "20";
            }
        }
    }
}
