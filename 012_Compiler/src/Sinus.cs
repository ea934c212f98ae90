/*
 * Function token whose Name is "10"; its value goes to FunctionBase.
 */
namespace Compiler
{
    class Sinus : FunctionBase
    {
        public Sinus(string value) : base(value) { }
        public override string Name
        {
            get { return "10"; }
        }
    }
}
