/*
 * A token class for the "log10" function; it takes all behavior from FunctionBase and overrides
 * only Name with a fixed code string.
 */
namespace Compiler
{
    using Compiler.Properties;

    /// <summary>
    /// Repersent the "log10" regular function
    /// </summary>
    internal class Logarithm10 : FunctionBase
    {
        #region Constructors

        public Logarithm10(string value)
            : base(value)
        {
        }

        #endregion

        #region Functions

        public override string Name
        {
            get { return "25"; }
        }

        #endregion
    }
}
