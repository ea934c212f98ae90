/*
 * What LineMarker and EllipseRider share: a left-button drag that starts on the marker, moves it
 * to the scale position under the mouse, and ends on mouse up.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZedGraph
{
    public abstract class DraggableMarker
    {
        protected GraphPane m_Pane;
        private bool m_IsMoving;

        protected DraggableMarker(GraphPane pane)
        {
            m_Pane = pane;
        }

        public abstract bool IsPointOnMarker(int x, int y);

        /// <summary>
        /// Moves the marker to the scale position (x, y) under the mouse.
        /// </summary>
        protected abstract void MoveTo(double x, double y);

        protected static double ClampToScale(double value, Scale scale)
        {
            return Math.Max(scale.Min, Math.Min(scale.Max, value));
        }

        public bool Marker_MouseDownEvent(ZedGraphControl sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || !IsPointOnMarker(e.X, e.Y))
                return false;
            m_IsMoving = true;
            return true;
        }

        public bool Marker_MouseUpEvent(ZedGraphControl sender, MouseEventArgs e)
        {
            if (!m_IsMoving)
                return false;
            m_IsMoving = false;
            return true;
        }

        public bool Marker_MouseMoveEvent(ZedGraphControl sender, MouseEventArgs e, ref bool isMouseOver)
        {
            if (!m_IsMoving)
            {
                isMouseOver = IsPointOnMarker(e.X, e.Y);
                return false;
            }
            isMouseOver = true;
            double x, y;
            m_Pane.ReverseTransform(new PointF(e.X, e.Y), out x, out y);
            MoveTo(x, y);
            sender.Invalidate();
            return true;
        }
    }
}
