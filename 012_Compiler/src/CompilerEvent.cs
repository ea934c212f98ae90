/*
 * Delegate for events carrying one text message; both handlers' ProgressReportEvent use it.
 */
namespace Compiler
{
    public delegate void CompilerEvent(string message);
}
