/*
 * Delegate for mouse callbacks that identify the chart by its name and x-axis title and pass the
 * Windows Forms mouse arguments.
 */
namespace SynoFen
{
    public delegate void ZedGraphWrapperMouseEventHandler(string chartName, string xAxisTitle, System.Windows.Forms.MouseEventArgs e);
}
