namespace Compiler
{
    /// <summary>
    /// Repersent a Parameter in the program that represent a mnimonic consy value - no
    /// will need to be exchange to value - x -> 10
    /// </summary>
    internal class NegativeParameter : Parameter
    {
        /// <summary>
        /// Always 0, as for Parameter; the sign is carried by the type, not by this value.
        /// </summary>
        public override int Value
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="NegativeParameter"/> class.
        /// </summary>
        /// <param name="value">The token's entry string.</param>
        public NegativeParameter(string value)
            : base(value)
        {
        }
    }
}
