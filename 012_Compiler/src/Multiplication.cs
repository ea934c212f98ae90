/*
 * An operator token for "*" that gives the base operator logic a precedence and a fixed Name code.
 */
namespace Compiler
{
    using Compiler.Properties;

    /// <summary>
    /// Repersent the "*" char
    /// </summary>
    internal class Multiplication : OperatorBase
    {
        #region Members

        /// <summary>
        /// Precedence 4 matches the "/" token, so "*" and "/" bind equally.
        /// </summary>
        public override int Precedence
        {
            get { return 4; }
        }

        #endregion

        #region Contructors

        public Multiplication(string value)
            : base(value)
        {
        }

        #endregion

        #region Functions

        public override string Name
        {
            get { return "3"; }
        }

        #endregion
    }
}
