using ZedGraph;

namespace SynoFen
{
    /// <summary>
    /// The marker move of a chart, with the chart's markers as they stand after it.
    /// </summary>
    public class CurrentMarkerDataEvent_Args : MarkersDeltaChanged_EventArgs
    {
        public CurrentMarkerDataEvent_Args(MarkerData currentMarkerData, MarkersDeltaChanged_EventArgs e)
            : base(e.MajorLocation, e.MinorLocation, e.MajorMarkerCurvsCrossPoints, e.MinorMarkerCurvsCrossPoints, e.DeltaBetweenMarkers)
        {
            CurrentMarkerData = currentMarkerData;
        }

        public MarkerData CurrentMarkerData { get; private set; }
    }

    /// <summary>
    /// How many zoom steps the chart can go back (0 = at full scale).
    /// </summary>
    public class ZoomStackUpdateEvent_EventArgs : System.EventArgs
    {
        public ZoomStackUpdateEvent_EventArgs(int zoomStackDepth)
        {
            ZoomStackDepth = zoomStackDepth;
        }

        public int ZoomStackDepth { get; private set; }
    }
}
