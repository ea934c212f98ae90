/*
 * FlowControlBase token that GetPostFix sends straight to output and also creates for else if.
 */
namespace Compiler
{
    internal class If : FlowControlBase
    {
        public If(string value) : base(value)
        {
        }
    }
}
