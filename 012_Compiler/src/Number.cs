/*
 * Numeric token whose integer Value is parsed from its text: as hexadecimal when the text starts
 * with 0x in any case, otherwise as a decimal int.
 */
namespace Compiler
{
    using System;

    internal class Number : NumberBase
    {
        public Number(double value) : this(value.ToString())
        {
        }

        public Number(string value) : base(value)
        {
        }

        public override int Value
        {
            get
            {
                // Example: "0x1F" gives 31 because Convert.ToInt32 with base 16 accepts the 0x
                // prefix; "12" gives 12.
                if (this.Entry.IndexOf("0x", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return Convert.ToInt32(this.Entry, 16);
                }

                return int.Parse(this.Entry);
            }
        }
    }
}
