namespace Compiler
{
    /// <summary>
    /// Repersent the "," char
    /// </summary>
    internal class Comma : Token
    {
        /// <summary>
        /// Separates function arguments.
        /// </summary>
        public Comma(string value)
            : base(value)
        {
        }
    }
}
