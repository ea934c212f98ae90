/*
 * FunctionBase subclass whose Name is the fixed string "26".
 */
namespace Compiler
{
    class Exp : FunctionBase
    {
        public Exp(string value)
            : base(value)
        {
        }

        public override string Name
        {
            get { return "26"; }
        }
    }
}
