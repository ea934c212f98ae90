/*
 * Protections page of the Configuration page: velocity, acceleration, current, bus voltage and
 * temperature limits.
 */
namespace ConfigurationLib
{
    public class Config_Safe : ConfigParametersPage
    {
        public Config_Safe()
            : base(new string[] { "MaxVel", "MaxAcc", "PeakCL", "MinVBus", "MaxVBus", "MaxPwrTemp" },
                   new string[] { "Maximal velocity", "Maximal acceleration", "Peak current limit", "Minimal bus voltage", "Maximal bus voltage", "Maximal power stage temperature" })
        {
        }
    }
}
