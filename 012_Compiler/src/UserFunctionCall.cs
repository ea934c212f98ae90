namespace Compiler
{
    /// <summary>
    /// Repersent the user function "()" call
    /// </summary>
    internal class UserFunctionCall : Token
    {
        /// <summary>
        /// Marks a call of a function defined in the script, not a built-in one.
        /// </summary>
        public UserFunctionCall(string value)
            : base(value)
        {
        }
    }
}
