/*
 * Flow-control token for a user function, with a ReturnHandled flag that starts out false.
 */
using GeneralServicesForTools;

namespace Compiler
{
    /// <summary>
    /// Handle user function
    /// </summary>
    internal class UserFunction : FlowControlBase
    {
        public UserFunction(string value)
            :base(value)
        {
            ReturnHandled = false;
        }

        public bool ReturnHandled { get; set; }

    }
}
