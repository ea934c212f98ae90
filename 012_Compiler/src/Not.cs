/*
 * A one-operand operator token for logical "!"; unlike BitwiseNot, it keeps the inherited
 * precedence and overrides only Name.
 */
namespace Compiler
{
    /// <summary>
    /// Repersent the "!" logical token
    /// </summary>
    internal class Not : OneOperandOperator
    {
        #region Constructors

        public Not(string entry)
            : base(entry)
        {
        }

        #endregion

        #region Functions

        public override string Name
        {
            get { return "30"; }
        }

        #endregion
    }
}
