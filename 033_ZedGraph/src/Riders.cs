/*
 * Gives each curve of a pane its own draggable rider and starts all of them at one x value where
 * every curve lies inside the visible Y range. Mouse events are either passed to each rider in
 * turn, so one rider moves alone, or handled here, so a drag on any rider moves them all to the
 * mouse's x. Zoom events and clearing are forwarded to every rider, and the riders' x positions
 * can be read or restored as a list.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZedGraph
{
    /// <summary>
    /// Thrown when no starting x is found where every curve is visible; the riders are cleared
    /// before it is thrown.
    /// </summary>
    public class Riders_XForAllCurvesNotFound_Exception : Exception
    {
        public Riders_XForAllCurvesNotFound_Exception() : base() { }
    }

    /// <summary>
    /// Класс работает со списком бегунков.
    /// </summary>
    public class Riders
    {
        #region Fields
        GraphPane m_Pane;
        /// <summary>
        /// Holds one rider per curve, in the order of pane.CurveList at construction;
        /// RidersPositions uses the same order.
        /// </summary>
        List<EllipseRider> m_RidersList = null;
        GraphRidersType m_GraphRidersType;
        /// <summary>
        /// True only between a mouse-down on a rider and the next mouse-up in connected mode; while
        /// set, mouse moves drag all riders together.
        /// </summary>
        bool m_IsConnectedMoving = false;
        #endregion

        #region Constr.

        public Riders(GraphPane pane, GraphRidersType selectedRiders)
        {
            m_Pane = pane;
            m_GraphRidersType = selectedRiders;

            Init(pane, selectedRiders);
        }
        #endregion

        #region Private. Служебные методы

        void Init(GraphPane pane, GraphRidersType selectedRiders)
        {
            m_RidersList = new List<EllipseRider>();

            EllipseRider temp;
            foreach (CurveItem curve in pane.CurveList)
            {
                temp = new EllipseRider(curve, pane, selectedRiders);
                m_RidersList.Add(temp);
            }

            // Must run after the riders exist, since the search sets the position of every rider
            // in the list.
            FindRidersXForAllCurvs();
        }

        /// <summary>
        /// Searches outward from the middle of the X scale, trying the right side and then the left
        /// at each step, and stops at the first x where every curve is visible.
        /// </summary>
        void FindRidersXForAllCurvs()
        {
            double range = m_Pane.XAxis.Scale.Max - m_Pane.XAxis.Scale.Min;

            double xInitCenter = m_Pane.XAxis.Scale.Min + (range / 2.0);
                        
            // The step is 1% of the X range; with Min 0 and Max 100 the tries are 50, 50, 51, 49,
            // 52, 48, and so on.
            double increment = range * 0.01;
            double traversedInc = 0;
        
            while (traversedInc < range / 2.0)
            {
                for (int i = 0; i < 2; ++i)
                {
                    double temp = traversedInc;
                    if (i == 1)
                        temp *= -1.0;

                    double x = xInitCenter + temp;

                    // Leaving the X scale on either side ends the search at once, with no rider
                    // positions set.
                    if (x < m_Pane.XAxis.Scale.Min || x > m_Pane.XAxis.Scale.Max)
                    {
                        Clear();
                        throw new Riders_XForAllCurvesNotFound_Exception();
                    }

                    bool isOk = IsXOkForAll(x);
                    if (isOk == true)
                    {
                        foreach (EllipseRider rider in m_RidersList)
                            rider.SetRiderPositionByX(x);

                        return;
                    }
                }

                traversedInc += increment;
            }

            Clear();
            throw new Riders_XForAllCurvesNotFound_Exception();
        }

        bool IsXOkForAll(double x)
        {
            double y;

            foreach (EllipseRider rider in m_RidersList)
            {
                // The y value comes from interpolating the curve's points at x; only the primary Y
                // axis scale is checked.
                y = ((PointPairList)rider.CurveToRide.Points).InterpolateX(x);

                if (y < m_Pane.YAxis.Scale.Min ||
                    y > m_Pane.YAxis.Scale.Max)
                    return false;
            }

            return true;
        }
        #endregion

        #region Public. События. Методы вызываемые при работе "мыши"

        public bool Marker_MouseUpEvent(ZedGraphControl sender, MouseEventArgs e)
        {
            // In independent mode each rider handles the event itself, and the first one that
            // reports handling it stops the loop.
            if (m_GraphRidersType == GraphRidersType.ShowIndipendant)
            {
                bool isHandled = false;

                foreach (EllipseRider rider in m_RidersList)
                {
                    isHandled = rider.Marker_MouseUpEvent(sender, e);

                    if (isHandled == true)
                        return true;
                }

                return isHandled;
            }

            // Ends a connected drag; false is returned so other handlers still see the mouse-up.
            m_IsConnectedMoving = false;
            return false;
        }

        public bool Marker_MouseDownEvent(ZedGraphControl sender, MouseEventArgs e)
        {
            if (m_GraphRidersType == GraphRidersType.ShowIndipendant)
            {
                bool isHandled = false;

                foreach (EllipseRider rider in m_RidersList)
                {
                    isHandled = rider.Marker_MouseDownEvent(sender, e);

                    if (isHandled == true)
                        return true;
                }

                return isHandled;
            }

            // A hit on any one rider is enough to start dragging all of them together.
            bool found = false;
            foreach (EllipseRider rider in m_RidersList)
            {
                found = rider.IsPointOnMarker(e.X, e.Y);

                if (found == true)
                    break;
            }

            m_IsConnectedMoving = found;
            return m_IsConnectedMoving;
        }

        public bool Marker_MouseMoveEvent(ZedGraphControl sender, MouseEventArgs e, ref bool isMouseOver)
        {
            // Without a connected drag, riders handle the move one at a time, and isMouseOver is
            // ORed so it reports whether the mouse was over any rider.
            if (m_IsConnectedMoving == false)
            {
                bool isHandled = false;

                bool isMouseOver2 = false;
                foreach (EllipseRider rider in m_RidersList)
                {
                    isMouseOver2 = false;
                    isHandled = rider.Marker_MouseMoveEvent(sender, e, ref isMouseOver2);

                    isMouseOver = isMouseOver || isMouseOver2;

                    if (isHandled == true)
                        return true;
                }

                return isHandled;
            }

            // Converts the mouse pixel into graph coordinates; only x is used, and each rider
            // finds its own y from its curve.
            PointF p = new PointF(e.X, e.Y);
            double x, y;
            m_Pane.ReverseTransform(p, out x, out y);

            double xRider = x;

            foreach (EllipseRider rider in m_RidersList)
                rider.SetRiderPositionByX(xRider);

            return true;
        }

        public void ZoomEventHandler(ZedGraphControl sender, 
                                        ZoomState oldState, ZoomState newState)
        {
            foreach (EllipseRider rider in m_RidersList)
                rider.ZoomEventHandler(sender, oldState, newState);
        }

        /// <summary>
        /// After this the list is empty, so RidersPositions returns null and mouse events affect no
        /// rider.
        /// </summary>
        public void Clear()
        {
            foreach (EllipseRider rider in m_RidersList)
                rider.Clear();

            m_RidersList.Clear();
        }

        public List<double> RidersPositions
        {
            get
            {
                // Null, not an empty list, signals that there are no riders.
                if (m_RidersList == null || m_RidersList.Count == 0)
                    return null;

                List<double> positionsList = new List<double>();
                foreach (EllipseRider rider in m_RidersList)
                    positionsList.Add(rider.CurrentX);

                return positionsList;
            }

            set
            {
                if (value == null)
                    return;

                // Positions are applied by index up to the shorter of the two lists; with three
                // riders and two values, the third rider stays where it is.
                for (int i = 0; i < m_RidersList.Count && i < value.Count; ++i)
                    m_RidersList[i].SetRiderPositionByX(value[i]);
            }
        }
        #endregion
    }
}
