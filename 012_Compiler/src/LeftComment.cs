namespace Compiler
{
    /// <summary>
    /// Repersent the text of "/*"
    /// </summary>
    internal class LeftComment : Token
    {
        /// <summary>
        /// Opening marker of a block comment.
        /// </summary>
        public LeftComment(string value)
            : base(value)
        {
        }
    }
}
