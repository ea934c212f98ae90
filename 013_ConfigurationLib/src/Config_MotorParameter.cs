/*
 * Motor parameters page of the Configuration page: motor type, pole pairs and encoder.
 */
namespace ConfigurationLib
{
    public class Config_MotorParameter : ConfigParametersPage
    {
        public Config_MotorParameter()
            : base(new string[] { "MotorType", "PolePrs", "EncRes", "EncDir" },
                   new string[] { "Motor type", "Pole pairs", "Encoder resolution", "Encoder direction" })
        {
        }
    }
}
