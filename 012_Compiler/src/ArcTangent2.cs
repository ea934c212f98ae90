/*
 * A token class for the "atn2" function, which takes two operands; it overrides OperandsCount and
 * Name and leaves everything else to FunctionBase.
 */
namespace Compiler
{
    using Compiler.Properties;

    /// <summary>
    /// Repersent the "atn2" mathematic function
    /// </summary>
    internal class ArcTangent2 : FunctionBase
    {
        /// <summary>
        /// This returns two, while the other function tokens shown here keep the inherited count.
        /// </summary>
        public override int OperandsCount
        {
            get
            {
                return 2;
            }
        }

        #region Constructors

        public ArcTangent2(string value)
            : base(value)
        {
        }

        #endregion

        #region Functions

        public override string Name
        {
            get { return "27"; }
        }

        #endregion
    }
}
