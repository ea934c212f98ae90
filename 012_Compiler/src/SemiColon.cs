namespace Compiler
{
    /// <summary>
    /// Repersent the ";" char
    /// </summary>
    class SemiColon:Token
    {
        /// <summary>
        /// Wraps the raw ";" text; the base Token keeps it as the entry.
        /// </summary>
        public SemiColon(string value)
            :base(value)
        {
        }
    }
}
