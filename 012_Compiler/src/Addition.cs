/*
 * Operator token with precedence 3 and the Name "1"; its value string goes to OperatorBase.
 */
namespace Compiler
{
    class Addition : OperatorBase
    {
        public override int Precedence
        {
            get 
            { 
                return 3;
            }
        }
        public Addition(string value) : base(value) {}
        public override string Name
        {
            get {return "1";}
        }
    }
}
