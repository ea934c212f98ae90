/*
 * Two EqualityBase subclasses that differ only in the Name they report: Larger returns "GT" and
 * Equals returns "EQ".
 */
namespace Compiler
{
    class Larger : EqualityBase
    {
        public Larger(string entry)
            : base(entry)
        {
        }

        public override string Name
        {
            get { return "GT"; }
        }
    }

    class Equals : EqualityBase
    {
        public Equals(string entry)
            : base(entry)
        {
        }

        public override string Name
        {
            get { return "EQ"; }
        }
    }
}
