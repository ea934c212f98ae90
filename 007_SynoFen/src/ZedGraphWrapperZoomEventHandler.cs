/*
 * Delegate for zoom callbacks that pass the chart name, the x-axis title and the zoom area as a
 * float rectangle.
 */
using System.Drawing;

namespace SynoFen
{
    public delegate void ZedGraphWrapperZoomEventHandler(string chartName, string xAxisTitle, System.Drawing.RectangleF zoomRect);
}
