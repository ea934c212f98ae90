namespace GeneralServicesForTools
{
    /// <summary>
    /// A tuning page that can switch the suite to another tool; the page navigator listens to
    /// InternalToolChangedEvent, whose message names the tool to show.
    /// </summary>
    public interface TuningPageInterface
    {
        event SimpleEvent InternalToolChangedEvent;
    }

    /// <summary>
    /// A spark page that can switch the suite to another tool, as TuningPageInterface.
    /// </summary>
    public interface SparkInterface
    {
        event SimpleEvent InternalToolChangedEvent;
    }
}
