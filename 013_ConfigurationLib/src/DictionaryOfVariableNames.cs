/*
 * Controller variable names that the configuration pages bind to their controls.
 */
namespace ConfigurationLib
{
    public static class DictionaryOfVariableNames
    {
        public const string OperationMode = "OperationMode";
    }
}
