/*
 * Operator token with precedence 3, the same as Addition, and the Name "2"; its value goes to
 * OperatorBase.
 */
namespace Compiler
{
    class Subtraction : OperatorBase
    {
        public override int Precedence
        {
            get
            {
                return 3;
            }
        }
        public Subtraction(string value) : base(value) { }
        public override string Name
        {
            get { return "2"; }
        }
    }
}
