/*
 * Delegate for callbacks that identify the chart by its name and x-axis title and pass simple
 * event arguments.
 */
namespace SynoFen
{
    public delegate void ZedGraphWrapperSimpleEventHandler(string chartName, string xAxisTitle, GeneralServicesForTools.SimpleEvent_EventArgs e);
}
