/*
 * Logical OR token whose Name "29" becomes AMath[29] through the OperatorBase handling, at the
 * default precedence of 1.
 */
namespace Compiler
{
    /// <summary>
    /// Found the OR token ||
    /// </summary>
    internal class Or : LogicalBase
    {
        public Or(string entry)
            : base(entry)
        {
        }

        public override string Name
        {
            get
            {
                return "29";
            }
        }
    }
}
