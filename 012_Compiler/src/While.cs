using GeneralServicesForTools;

namespace Compiler
{
    /// <summary>
    /// Handle the while flow control command
    /// </summary>
    internal class While : LoopBase
    {
        public While(string value)
            :base(value)
        { 
        }
    }
}
