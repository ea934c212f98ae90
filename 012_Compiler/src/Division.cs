/*
 * An operator token for "/" that gives the base operator logic a precedence of 4 and a fixed Name
 * code.
 */
namespace Compiler
{
    using Compiler.Properties;

    /// <summary>
    /// Repersent the token of the char "/"
    /// </summary>
    internal class Division : OperatorBase
    {
        public override int Precedence
        {
            get { return 4; }
        }

        public Division(string value)
            : base(value)
        {
        }

        public override string Name
        {
            get { return "4"; }
        }
    }
}
