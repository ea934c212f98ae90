/*
 * Token subclass that only forwards its entry text to the Token constructor.
 */
namespace Compiler
{
    class LoopContinue : Token
    {
        public LoopContinue(string entry)
            : base(entry)
        {
        }
    }
}
