namespace Compiler
{
    /// <summary>
    /// Found the Case command
    /// </summary>
    internal class Case : Token
    {
        public Case(string value)
            : base(value)
        {
        }
    }
}
