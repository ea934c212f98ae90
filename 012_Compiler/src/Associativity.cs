/*
 * Holds two values: Left as 0 and Right as 1.
 */
namespace Compiler
{
    enum Associativity
    {
        Left  = 0,
        Right = 1,
    }
}
