/*
 * Digital inputs page of the digital I/O tab: the input port value and the input logic mask.
 */
namespace ConfigurationLib
{
    public class DigitalInput : ConfigParametersPage
    {
        public DigitalInput()
            : base(new string[] { "DInPort", "DInLog" },
                   new string[] { "Digital inputs", "Input logic" })
        {
        }
    }
}
