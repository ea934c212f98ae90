/*
 * "IO Function_Parameter" page of the digital I/O tab: the function of each digital input
 * (DInMode[1..8]), as DigitalOutput sets DOutMode[] for the outputs.
 */
namespace ConfigurationLib
{
    public class Config_IOFunction : ConfigParametersPage
    {
        public Config_IOFunction()
            : base(new string[] { "DInMode[1]", "DInMode[2]", "DInMode[3]", "DInMode[4]", "DInMode[5]", "DInMode[6]", "DInMode[7]", "DInMode[8]" },
                   new string[] { "Input 1 mode", "Input 2 mode", "Input 3 mode", "Input 4 mode", "Input 5 mode", "Input 6 mode", "Input 7 mode", "Input 8 mode" })
        {
        }
    }
}
