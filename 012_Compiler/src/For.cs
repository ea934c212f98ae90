/*
 * A loop token for the "for" statement that holds its three header parts as text, along with a
 * semicolon counter.
 */
namespace Compiler
{
    using Compiler.Properties;

    /// <summary>
    /// Repersent the for loop flow control
    /// </summary>
    internal class For : LoopBase
    {
        public int SemiColonCounter { get; set; }

        public string VariableDefenision { get; set; }

        public string BooleanExpression { get; set; }

        public string VariableIncreasing { get; set; }

        public For(string value)
            : base(value)
        {
            // The counter starts at zero for each new token.
            this.SemiColonCounter = 0;
        }
    }
}
