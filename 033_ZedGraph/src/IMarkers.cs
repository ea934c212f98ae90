/*
 * Pairs two LineMarker objects, a major and a minor, that share one orientation and one GraphPane,
 * and passes mouse, zoom, clear, reset and redraw calls on to both. Mouse up and down go to the
 * major marker first, and reach the minor marker only if the major did not handle them. After a
 * mouse move that either marker handles, the two markers' locations, their curve cross points and
 * the signed distance between them are gathered and sent out through MarkersDeltaChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZedGraph
{
    #region Event-related delegates, event args

    /// <summary>
    /// Event delegate for Markers Delta changes
    /// <param name="sender">The <see cref="Markers"/> object of the markers that changed, or the chart that relays it.</param>
    /// <param name="args">A <see cref="MarkersDeltaChanged_EventArgs"/> object that contains the
    /// event data of the marker Markers Delta changed.
    /// </param>
    /// </summary>
    public delegate void MarkersDeltaChangedEvent( object sender, MarkersDeltaChanged_EventArgs args );


    #endregion

    public class MarkersDeltaChanged_EventArgs : EventArgs
    {
        /// <summary>
        /// Stores the given values as they are; the lists are kept by reference.
        /// </summary>
        public MarkersDeltaChanged_EventArgs(Location majorLocation, Location minorLocation, List<double> majorMarkerCurvsCrossPoints, List<double> minorMarkerCurvsCrossPoints, double deltaBetweenMarkers)
        { MajorLocation = majorLocation; MinorLocation = minorLocation; MajorMarkerCurvsCrossPoints = majorMarkerCurvsCrossPoints; MinorMarkerCurvsCrossPoints = minorMarkerCurvsCrossPoints; DeltaBetweenMarkers = deltaBetweenMarkers; }
        public Location MajorLocation { get; set; }
        public Location MinorLocation { get; set; }
        public List<double> MajorMarkerCurvsCrossPoints { get; set; }
        public List<double> MinorMarkerCurvsCrossPoints { get; set; }
        public double DeltaBetweenMarkers { get; set; }
    }

public class Markers
{
    public event MarkersDeltaChangedEvent MarkersDeltaChanged;

    protected LineMarker m_MajorMarker;
    protected LineMarker m_MinorMarker;

    public Markers( GraphPane pane, GraphMarkersType selectedMarker ) 
    {
        MarkersType = selectedMarker;

        // Any type other than ShowVertical gives horizontal markers.
        bool isVert = (selectedMarker == GraphMarkersType.ShowVertical);
        // The first argument is true for the major marker and false for the minor one.
        m_MajorMarker = new LineMarker( true, isVert, pane );
        m_MinorMarker = new LineMarker( false, isVert, pane );
    }
    /// <summary>
    /// Works like the first constructor, but hands each marker its own starting coordinates.
    /// </summary>
    public Markers(GraphPane pane, GraphMarkersType selectedMarker, double xMajor, double yMajor, double xMinor, double yMinor)
    {
        MarkersType = selectedMarker;
        m_MajorMarker = new LineMarker(true, (selectedMarker == GraphMarkersType.ShowVertical), pane, xMajor, yMajor);
        bool isVert = (MarkersType == GraphMarkersType.ShowVertical);
        m_MinorMarker = new LineMarker(false, isVert, pane, xMinor, yMinor);
    }
   
    public bool Marker_MouseUpEvent(ZedGraphControl sender, MouseEventArgs e)
    {
        bool retVal = false;

        // A release handled by the major marker never reaches the minor marker, so one event moves
        // at most one marker.
        retVal = m_MajorMarker.Marker_MouseUpEvent(sender, e);
        if(retVal)
            return true;

        retVal = m_MinorMarker.Marker_MouseUpEvent(sender, e);

        return retVal;
    }

    public bool Marker_MouseDownEvent(ZedGraphControl sender, MouseEventArgs e)
    {
        bool retVal = false;
        // Same order as mouse up, so the major marker wins when the two overlap under the cursor.
        retVal = m_MajorMarker.Marker_MouseDownEvent(sender, e);
        if (retVal)
            return true;
        retVal = m_MinorMarker.Marker_MouseDownEvent(sender, e);
        return retVal;
    }

    public bool Marker_MouseMoveEvent(ZedGraphControl sender, MouseEventArgs e, ref bool isMouseOver)
    {
        bool retVal = false;
       
        // Only the major marker can set isMouseOver to true at this point.
        retVal = m_MajorMarker.Marker_MouseMoveEvent(sender, e, ref isMouseOver);
        if (!retVal)
        {
            //this flag is not to override the ref up above
            bool isMouseOverMinor = false;
            retVal = m_MinorMarker.Marker_MouseMoveEvent(sender, e, ref isMouseOverMinor);
            // The OR keeps a true from the major marker; the minor's result can add to it but
            // never clear it.
            isMouseOver |= isMouseOverMinor;
        }

        // The delta event fires only when a marker handled the move, not on every mouse move.
        if (retVal)
            UpdateDeltaChanged();

        return retVal;
    }
    #region Events

    private MarkersDeltaChanged_EventArgs SetMarkersDeltaChanged_EventArgs()
    {
        List<double> majorCrossPoints = m_MajorMarker.GetCurvsCrossPoints();
        List<double> minorCrossPoints = m_MinorMarker.GetCurvsCrossPoints();
        double deltaBetweenMarkers = 0;

        // Both markers get their orientation from the same MarkersType, so the major marker's
        // orientation decides the axis. For example, a vertical major at X=2 and a minor at X=5
        // give 3, and a minor at X=1 gives -1.
        if(m_MajorMarker.IsVertical)
            deltaBetweenMarkers = m_MinorMarker.Location.X - m_MajorMarker.Location.X;
        else
            deltaBetweenMarkers = m_MinorMarker.Location.Y - m_MajorMarker.Location.Y;

        MarkersDeltaChanged_EventArgs eventArgs = new MarkersDeltaChanged_EventArgs(m_MajorMarker.Location, m_MinorMarker.Location,
            majorCrossPoints, minorCrossPoints, deltaBetweenMarkers);

        return eventArgs;
    }

    public void ZoomEventHandler(ZedGraphControl sender, ZoomState oldState, ZoomState newState)
    {
        m_MajorMarker.ZoomEventHandler(sender, oldState, newState);
        m_MinorMarker.ZoomEventHandler(sender, oldState, newState);
    }

    #endregion

    #region Markers Functions
    public void Clear()
    {
        m_MajorMarker.ClearLine();
        m_MinorMarker.ClearLine();
    }

    public void UpdateDeltaChanged()
    {
        // With no subscribers, the cross points are never computed.
        if(MarkersDeltaChanged != null)
            MarkersDeltaChanged(this, SetMarkersDeltaChanged_EventArgs());
    }

    public void ResetPosition()
    {
        m_MajorMarker.ResetPosition();
        m_MinorMarker.ResetPosition();
    }

    public bool IsMouseOver(MouseEventArgs e)
    {
        bool isOverMarker = false;
        // Both markers are always tested, so this returns true when the point is over either one.
        isOverMarker = m_MajorMarker.IsPointOnMarker(e.X, e.Y);
        isOverMarker |= m_MinorMarker.IsPointOnMarker(e.X, e.Y);
        return isOverMarker;
    }

    public void Redraw()
    {
        m_MajorMarker.Redraw();
        m_MinorMarker.Redraw();
    }
    #endregion

    #region Properties
    /// <summary>
    /// These setters move the markers but raise no delta event; call UpdateDeltaChanged afterwards
    /// to report the change.
    /// </summary>
    public double MajorX { get { return m_MajorMarker.X; } set { m_MajorMarker.X = value; } }
    public double MajorY { get { return m_MajorMarker.Y; } set { m_MajorMarker.Y = value; } }
    public double MinorX { get { return m_MinorMarker.X; } set { m_MinorMarker.X = value; } }
    public double MinorY { get { return m_MinorMarker.Y; } set { m_MinorMarker.Y = value; } }

    /// <summary>
    /// Both constructors read this value; setting it later does not change the orientation of
    /// markers that already exist.
    /// </summary>
    public GraphMarkersType MarkersType { get;  set; }
    #endregion

}

}
