/*
 * A token class for the "acos" function; it takes all behavior from FunctionBase and overrides
 * only Name with a fixed code string.
 */
namespace Compiler
{
    using Compiler.Properties;

    /// <summary>
    /// Repersent the "acos" regular function
    /// </summary>
    internal class ArcCosinus : FunctionBase
    {
        #region Constructors

        public ArcCosinus(string value)
            : base(value)
        {
        }

        #endregion

        #region Functions

        public override string Name
        {
            get { return "15"; }
        }

        #endregion
    }
}
