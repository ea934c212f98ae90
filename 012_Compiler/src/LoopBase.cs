/*
 * Flow-control token for loops, with a settable LoopBodyStart value.
 */
namespace Compiler
{
    internal class LoopBase : FlowControlBase
    {
        public LoopBase(string value)
            :base(value)
        {
        }

        public int LoopBodyStart { get; set; }

    }
}
