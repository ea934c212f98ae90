/*
 * Raised when the token after a function name is not a left bracket; the index is the function's
 * position.
 */
namespace Compiler
{
    public class TokensFinder_MathFunctionLeftBracketNotFound_Exception : TokensFinder_Exception
    {
        public TokensFinder_MathFunctionLeftBracketNotFound_Exception(int exceptionFileIndex, string mathFunction) : base(exceptionFileIndex)
        {
            this.ErrorDescription = "Function " + mathFunction + " left bracket is missing";
        }
    }
}
