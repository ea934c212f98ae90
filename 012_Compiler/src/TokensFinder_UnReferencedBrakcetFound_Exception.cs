/*
 * Raised when input ends with a bracket still on the stack; the index is that bracket's position.
 */
namespace Compiler
{
    public class TokensFinder_UnReferencedBrakcetFound_Exception : TokensFinder_Exception
    {
        public TokensFinder_UnReferencedBrakcetFound_Exception(int exceptionFileIndex) : base(exceptionFileIndex)
        {
            this.ErrorDescription = "A bracket found but nothing that it references to";
        }
    }
}
