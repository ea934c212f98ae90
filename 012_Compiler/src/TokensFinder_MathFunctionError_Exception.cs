/*
 * Wraps an unexpected error while reading a function call, putting the function text and the inner
 * message in the description.
 */
namespace Compiler
{
    public class TokensFinder_MathFunctionError_Exception : TokensFinder_Exception
    {
        public TokensFinder_MathFunctionError_Exception(int exceptionFileIndex, string mathFunction, string exceptionMessage) : base(exceptionFileIndex)
        {
            this.ErrorDescription = "Function " + mathFunction + " exception: " + exceptionMessage;
        }
    }
}
