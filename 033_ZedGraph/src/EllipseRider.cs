/*
 * A small ellipse that rides one curve: it sits at a chosen X on the curve (Y interpolated from the
 * curve's points) and can be dragged along it.
 */
using System;
using System.Drawing;

namespace ZedGraph
{
    public class EllipseRider : DraggableMarker
    {
        /// <summary>
        /// The ellipse size as a fraction of the visible X and Y ranges.
        /// </summary>
        private const double SizeFraction = 0.02;
        private const float GrabDistance = 6;

        private EllipseObj m_Ellipse;
        private GraphRidersType m_RidersType;

        public EllipseRider(CurveItem curveToRide, GraphPane pane, GraphRidersType ridersType)
            : base(pane)
        {
            CurveToRide = curveToRide;
            m_RidersType = ridersType;
        }

        public CurveItem CurveToRide { get; private set; }

        public double CurrentX { get; private set; }

        public double CurrentY
        {
            get { return ((PointPairList)CurveToRide.Points).InterpolateX(CurrentX); }
        }

        public void SetRiderPositionByX(double x)
        {
            CurrentX = x;
            Clear();
            double width = (m_Pane.XAxis.Scale.Max - m_Pane.XAxis.Scale.Min) * SizeFraction;
            double height = (m_Pane.YAxis.Scale.Max - m_Pane.YAxis.Scale.Min) * SizeFraction * 2;
            // The location is the top-left corner, so the ellipse is centred on the curve point.
            m_Ellipse = new EllipseObj(x - width / 2, CurrentY + height / 2, width, height, CurveToRide.Color, CurveToRide.Color);
            m_Ellipse.IsClippedToChartRect = true;
            m_Ellipse.ZOrder = ZOrder.A_InFront;
            m_Pane.GraphObjList.Add(m_Ellipse);
        }

        public void Clear()
        {
            if (m_Ellipse != null)
                m_Pane.GraphObjList.Remove(m_Ellipse);
            m_Ellipse = null;
        }

        public override bool IsPointOnMarker(int x, int y)
        {
            if (m_Ellipse == null)
                return false;
            PointF pixel = m_Pane.GeneralTransform(CurrentX, CurrentY, CoordType.AxisXYScale);
            return Math.Abs(pixel.X - x) <= GrabDistance && Math.Abs(pixel.Y - y) <= GrabDistance;
        }

        protected override void MoveTo(double x, double y)
        {
            SetRiderPositionByX(ClampToScale(x, m_Pane.XAxis.Scale));
        }

        /// <summary>
        /// Redraws the ellipse in the new scale, so its size stays the same on screen.
        /// </summary>
        public void ZoomEventHandler(ZedGraphControl sender, ZoomState oldState, ZoomState newState)
        {
            if (m_Ellipse != null)
                SetRiderPositionByX(CurrentX);
        }
    }
}
