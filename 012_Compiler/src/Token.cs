namespace Compiler
{
    /// <summary>
    /// Base of all tokens found in the high level code
    /// </summary>
    public abstract class Token
    {
        public readonly string Entry;
        /// <summary>
        /// Position of this token in the tokenized source, used to report where an expression error
        /// happened.
        /// </summary>
        public int TokenIndex;

        public Token(string entry)
        {
            Entry = entry;
        }
    }
}
