namespace Compiler
{
    /// <summary>
    /// Found white space token
    /// </summary>
    internal class WhiteSpace : Token
    {
        public WhiteSpace(string value)
            : base(value)
        {
        }
    }
}
