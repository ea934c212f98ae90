/*
 * Token subclass that only forwards its value to the Token constructor.
 */
namespace Compiler
{
    class BuildInFunction : Token
    {
        public BuildInFunction(string value)
            : base(value)
        {
        }
    }
}
