namespace Compiler
{
    /// <summary>
    /// Used to store place holder for empty number on the stack
    /// </summary>
    internal class EmptyNumber : NumberBase
    {
        public EmptyNumber() : base("")
        {
        }

        public override int Value
        {
            get
            {
                return 0;
            }
        }
    }
}
