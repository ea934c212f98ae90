/*
 * Shared base for logical operator tokens; it adds nothing to OperatorBase.
 */
using GeneralServicesForTools;

namespace Compiler
{
    internal abstract class LogicalBase : OperatorBase
    {
        public LogicalBase(string entry)
            : base(entry)
        {
        }
    }
}
