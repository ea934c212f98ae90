namespace Compiler
{
    /// <summary>
    /// Found return
    /// </summary>
    internal class Return : Token
    {
        public Return(string value)
            :base(value)
        {
        }
    }
}
