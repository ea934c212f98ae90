namespace Compiler
{
    using Compiler.Properties;

    /// <summary>
    /// Repersent the "sqrt" mathematic function
    /// </summary>
    internal class Sqrt : FunctionBase
    {
        public Sqrt(string value) : base(value)
        {
        }

        public override string Name
        {
            // Emitted opcode for sqrt.
            get { return "9"; }
        }
    }
}
