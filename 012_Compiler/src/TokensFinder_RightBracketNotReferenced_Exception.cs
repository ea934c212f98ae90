/*
 * Raised when a ')' finds no '(' on the stack; the index is that ')' token's position.
 */
namespace Compiler
{
    public class TokensFinder_RightBracketNotReferenced_Exception : TokensFinder_Exception
    {
        public TokensFinder_RightBracketNotReferenced_Exception(int exceptionFileIndex) : base(exceptionFileIndex)
        {
            this.ErrorDescription = "Right bracket found but nothing that it references to";
        }
    }
}
