/*
 * Function token whose Name is the fixed text "12".
 */
namespace Compiler
{
    internal class Tangent : FunctionBase
    {
        public Tangent(string value) : base(value)
        {
        }

        public override string Name
        {
            get { return "12"; }
        }
    }
}
