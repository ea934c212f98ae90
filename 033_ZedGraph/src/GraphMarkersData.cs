/*
 * The marker and rider kinds a chart can show, and the plain data that keeps a chart's markers and
 * riders (in a graph file, or while its chart is built again).
 */
using System.Collections.Generic;

namespace ZedGraph
{
    /// <summary>
    /// None shows no markers. LinesToZero gives horizontal markers; the others give vertical ones.
    /// </summary>
    public enum GraphMarkersType { None, ShowVertical, Vertical, AmplitudeTimeMarker, DELTA, LinesToZero }

    /// <summary>
    /// ShowIndipendant: each rider is dragged alone; ShowConnected: a drag moves all riders.
    /// </summary>
    public enum GraphRidersType { None, ShowIndipendant, ShowConnected }

    public class MarkerData
    {
        public GraphMarkersType MarkersType;
        public double MajorX;
        public double MajorY;
        public double MinorX;
        public double MinorY;
    }

    public class RidersData
    {
        public GraphRidersType RiderType;
        public List<double> RidersXPosition;
    }
}
