/*
 * Token subclass that only forwards its value to the Token constructor.
 */
namespace Compiler
{
    class Default : Token
    {
        public Default(string value)
            : base(value)
        {
        }
    }
}
