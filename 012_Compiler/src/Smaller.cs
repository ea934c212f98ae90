/*
 * EqualityBase comparison token whose Name is the fixed text "LT".
 */
namespace Compiler
{
    internal class Smaller : EqualityBase
    {
        private string _strName = "LT";

        public Smaller(string entry) : base(entry)
        {
        }

        public override string Name
        {
            get { return _strName; }
        }
    }
}
