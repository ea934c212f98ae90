/*
 * Position-control tab of the operation-mode page: in-target window and modulo settings.
 */
namespace ConfigurationLib
{
    public class Position_Mode : ConfigParametersPage
    {
        public Position_Mode()
            : base(new string[] { "InTargetTol", "InTargetTime", "ModRevON", "ModRev" },
                   new string[] { "In target tolerance [counts]", "In target time [ms]", "Modulo on", "Modulo revolution [counts]" })
        {
        }
    }
}
