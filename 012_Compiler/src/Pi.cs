/*
 * Number token that ignores its argument and passes Math.PI as text to NumberBase; Value returns
 * 3.
 */
namespace Compiler
{
    class Pi : NumberBase
    {
        public override int Value
        {
            get
            {
                return 3;
            }
        }
        public Pi(string value) : base(System.Math.PI.ToString()){}
    }
}
