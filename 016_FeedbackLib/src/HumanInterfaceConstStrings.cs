/*
 * Controller command names used by the lock page. The auxiliary lock page sends "AuxLockEn" and
 * "AuxLockSrc"; the main-position lock uses the same names without the "Aux" prefix.
 */
namespace FeedbackLib
{
    public static class HumanInterfaceConstStrings
    {
        public const string CMD_LOCK_EN = "LockEn";
        public const string CMD_LOCK_SRC = "LockSrc";
    }
}
