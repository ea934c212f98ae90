/*
 * Token with no behaviour of its own; GetPostFix passes it straight to output.
 */
namespace Compiler
{
    internal class LoopBreak : Token
    {
        public LoopBreak(string entry) : base(entry)
        {
        }
    }
}
