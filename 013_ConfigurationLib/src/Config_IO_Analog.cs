/*
 * Analog input page (analog I/Os, and the analog tab of the operation-mode page): gain and offset
 * of the analog command input. IntInGain gets the operation-mode combo index (1 current,
 * 2 velocity, 3 position) and shows the gain's unit for that mode.
 */
namespace ConfigurationLib
{
    public class Config_IO_Analog : ConfigParametersPage
    {
        public Config_IO_Analog()
            : base(new string[] { "AInGain", "AInOffset" },
                   new string[] { "Analog input gain", "Analog input offset [mV]" })
        {
        }

        public void IntInGain(int operationMode)
        {
            switch (operationMode)
            {
                case 1: SetTitle(0, "Analog input gain [mA/V]"); break;
                case 2: SetTitle(0, "Analog input gain [counts/sec/V]"); break;
                case 3: SetTitle(0, "Analog input gain [counts/V]"); break;
                default: SetTitle(0, "Analog input gain"); break;
            }
        }
    }
}
