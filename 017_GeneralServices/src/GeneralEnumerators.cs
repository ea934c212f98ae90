/*
 * Declares the message factor handling modes and the tuning tab kinds.
 */
namespace GeneralServices
{
    public enum MessageHandlingInstructionsFactorTypes
    {
        None,
        DivideByFactor,
        DuplicateByFactor
    }

    public enum TuningTabsType
    {
        ControlParameters,
        Motions,
        Filters,
        Display,
        Scheduling,
        Terminal
    }
}
