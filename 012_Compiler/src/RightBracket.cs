namespace Compiler
{
    /// <summary>
    /// Repersent the "]" char
    /// </summary>
    internal class RightBracket : Token
    {
        public RightBracket(string value)
            : base(value)
        {
        }
    }
}
