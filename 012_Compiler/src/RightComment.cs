namespace Compiler
{
    /// <summary>
    /// Found a "comment end" token
    /// </summary>
    internal class RightComment : Token
    {
        public RightComment(string value) : base(value)
        {
        }
    }
}
