/*
 * Stand-in for the Extended WPF Toolkit's DecimalUpDown, which no package registry here serves:
 * a numeric up-down whose Value is a nullable decimal, shown and edited as Text, stepped by
 * Increment.
 */
using System.Globalization;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    public class DecimalUpDown : UpDownBase<decimal?>
    {
        public decimal Increment { get; set; } = 1;

        protected override bool TryParse(string text, out decimal? value)
        {
            decimal parsed;
            bool isParsed = decimal.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out parsed);
            value = isParsed ? parsed : (decimal?)null;
            return isParsed;
        }

        protected override string Format(decimal? value)
        {
            return value.HasValue ? value.Value.ToString(CultureInfo.CurrentCulture) : "";
        }

        protected override decimal? Increase(decimal? value)
        {
            return (value ?? 0) + Increment;
        }

        protected override decimal? Decrease(decimal? value)
        {
            return (value ?? 0) - Increment;
        }
    }
}
