/*
 * Delegate for zoom-stack update callbacks that identify the chart by its name and x-axis title.
 */
namespace SynoFen
{
    public delegate void ZoomStackUpdateEventHandler(string chartName, string xAxisTitle, ZoomStackUpdateEvent_EventArgs e);
}
