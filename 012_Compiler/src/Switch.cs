/*
 * FlowControlBase subclass that only forwards its value to the base constructor.
 */
namespace Compiler
{
    class Switch : FlowControlBase
    {
        public Switch(string value)
            : base(value)
        {
        }
    }
}
