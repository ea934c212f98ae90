/*
 * Raised when a function argument is not a NumberBase token; the index is the function's position,
 * not the argument's.
 */
namespace Compiler
{
    public class TokensFinder_MathFunctionParameterIsInvalid_Exception : TokensFinder_Exception
    {
        public TokensFinder_MathFunctionParameterIsInvalid_Exception(int exceptionFileIndex, string mathFunction) : base(exceptionFileIndex)
        {
            this.ErrorDescription = "Function " + mathFunction + " parameter is invalid";
        }
    }
}
