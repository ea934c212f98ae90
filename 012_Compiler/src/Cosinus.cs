/*
 * Function token whose Name is "11"; its value goes to FunctionBase.
 */
namespace Compiler
{
    class Cosinus : FunctionBase
    {
        public Cosinus(string value) : base(value) { }
        public override string Name
        {
            get { return "11"; }
        }
    }
}
