namespace Compiler
{
    /// <summary>
    /// Repersent a number in the program 
    /// </summary>
    internal class NegativeNumber : NumberBase
    {
        public override int Value
        {
            get
            {
                // Only a leading "0x" in any case counts as hex, e.g. "0x1F" gives 31; an entry
                // such as "-0x1F" falls through to int.Parse.
                if (this.Entry.IndexOf("0x", System.StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return System.Convert.ToInt32(this.Entry, 16);
                }

                // Throws FormatException on fractional text such as "-2.5", and OverflowException
                // outside the Int32 range.
                return int.Parse(this.Entry);
            }
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="NegativeNumber"/> class.
        /// </summary>
        /// <param name="value">The number's value.</param>
        public NegativeNumber(double value)
            : this(value.ToString())
        {
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="NegativeNumber"/> class.
        /// </summary>
        /// <param name="value">The token's entry string.</param>
        public NegativeNumber(string value)
            : base(value)
        {
        }
    }
}
