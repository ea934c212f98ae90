namespace Compiler
{
    /// <summary>
    /// Found the ElseIf command
    /// </summary>
    internal class ElseIf : Token
    {
        public ElseIf(string value)
            :base(value)
        {
        }
    }
}
