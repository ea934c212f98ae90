/*
 * Number token that ignores its argument and passes 2.718281828459045 as text to NumberBase; Value
 * returns 2.
 */
namespace Compiler
{
    class NaturalLogarithmBase : NumberBase
    {
        public override int Value
        {
            get
            {
                return 2;
            }
        }
        public NaturalLogarithmBase(string value) : base((2.718281828459045).ToString()){}
    }
}
