/*
 * Equality token with Name "GE"; its entry goes to EqualityBase.
 */
namespace Compiler
{
    class LargerEquals : EqualityBase
    {
        public override string Name
        {
            get { return "GE"; }
        }
        public LargerEquals(string entry) : base(entry) {}
    }
}
