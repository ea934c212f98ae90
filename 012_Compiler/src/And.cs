/*
 * A token class for the logical "&&" operator; all its behavior except Name comes from
 * LogicalBase.
 */
namespace Compiler
{
    /// <summary>
    /// Repersent the "&&" logical token
    /// </summary>
    internal class And : LogicalBase
    {
        #region Constructors

        public And(string entry)
            : base(entry)
        {
        }

        #endregion

        #region Functions

        /// <summary>
        /// Name returns a fixed code string for this token kind.
        /// </summary>
        public override string Name
        {
            get { return "28"; }
        }

        #endregion
    }
}
