/*
 * Token subclass that only forwards its value to the Token constructor.
 */
namespace Compiler
{
    class Else : Token
    {
        public Else(string value)
            : base(value)
        {
        }
    }
}
