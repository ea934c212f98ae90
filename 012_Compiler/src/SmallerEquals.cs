/*
 * Equality token with Name "LE"; its entry goes to EqualityBase.
 */
namespace Compiler
{
    class SmallerEquals : EqualityBase
    {
        public override string Name
        {
            get { return "LE"; }
        }
        public SmallerEquals(string entry) : base(entry) {}
    }
}
