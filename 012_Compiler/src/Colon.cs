/*
 * Token marking a colon in the source; it carries only its text.
 */
namespace Compiler
{
    /// <summary>
    /// :
    /// </summary>
    internal class Colon : Token
    {
        public Colon(string value) : base(value)
        {
        }
    }
}
