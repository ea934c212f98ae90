/*
 * FlowControlBase subclass that only forwards its value to the base constructor.
 */
namespace Compiler
{
    class FlowConrolEnd : FlowControlBase
    {
        public FlowConrolEnd(string value)
            : base(value)
        {
        }
    }
}
