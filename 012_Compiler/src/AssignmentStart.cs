/*
 * Token type that GetPostFix emits at once and uses to open an assignment span.
 */
namespace Compiler
{
    using System;

    internal class AssignmentStart : Token
    {
        public AssignmentStart(String value) : base(value)
        {
        }
    }
}
