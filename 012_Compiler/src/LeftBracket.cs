/*
 * Token marking an opening bracket; it carries only its text.
 */
namespace Compiler
{
    /// <summary>
    /// (
    /// </summary>
    internal class LeftBracket : Token
    {
        public LeftBracket(string value) : base(value)
        {
        }
    }
}
