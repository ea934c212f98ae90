namespace Compiler
{
    internal abstract class FlowControlBase : Token
    {
        public FlowControlBase(string value) : base(value)
        {
            FlowControlHeaderFound = false;
            BlockStart = -1;
        }

        public bool FlowControlHeaderFound { get; set; }

        /// <summary>
        /// Offset in the text where the block opened (-1 until then); its end patches only the
        /// placeholders from here on.
        /// </summary>
        public int BlockStart { get; set; }
    }
}
