namespace Compiler
{
    internal abstract class FlowControlBase : Token
    {
        public FlowControlBase(string value) : base(value)
        {
            FlowControlHeaderFound = false;
        }

        public bool FlowControlHeaderFound { get; set; }
    }
}
