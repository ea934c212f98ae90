/*
 * A token class for the "asin" function; it takes all behavior from FunctionBase and overrides
 * only Name with a fixed code string.
 */
namespace Compiler
{
    using Compiler.Properties;

    /// <summary>
    /// Repersent the "asin" regular function
    /// </summary>
    internal class ArcSinus : FunctionBase
    {
        #region Constructors

        public ArcSinus(string value)
            : base(value)
        {
        }

        #endregion

        #region Functions

        public override string Name
        {
            get { return "14"; }
        }

        #endregion
    }
}
