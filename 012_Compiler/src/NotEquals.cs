/*
 * Comparison token named "NE", which EqualityBase turns into ACompare[7].
 */
namespace Compiler
{
    internal class NotEquals : EqualityBase
    {
        public NotEquals(string entry)
            : base(entry)
        {
        }

        public override string Name
        {
            get
            {
                return "NE";
            }
        }
    }

}
