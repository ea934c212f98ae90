/*
 * One draggable marker line across a GraphPane: a vertical line at an X value or a horizontal line
 * at a Y value. The major marker is drawn solid red, the minor one dashed blue.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ZedGraph
{
    public class LineMarker : DraggableMarker
    {
        /// <summary>
        /// How near (pixels) the mouse must be to the line to grab it.
        /// </summary>
        private const float GrabDistance = 4;

        private LineObj m_Line;
        private bool m_IsMajor;
        private double m_X;
        private double m_Y;

        public LineMarker(bool isMajor, bool isVertical, GraphPane pane)
            : base(pane)
        {
            m_IsMajor = isMajor;
            IsVertical = isVertical;
            ResetPosition();
        }

        public LineMarker(bool isMajor, bool isVertical, GraphPane pane, double x, double y)
            : base(pane)
        {
            m_IsMajor = isMajor;
            IsVertical = isVertical;
            m_X = x;
            m_Y = y;
            Redraw();
        }

        public bool IsVertical { get; private set; }

        public double X { get { return m_X; } set { m_X = value; Redraw(); } }
        public double Y { get { return m_Y; } set { m_Y = value; Redraw(); } }

        /// <summary>
        /// The marker's place in scale units (X for a vertical marker, Y for a horizontal one).
        /// </summary>
        public Location Location
        {
            get { return new Location(m_X, m_Y, CoordType.AxisXYScale); }
        }

        /// <summary>
        /// Puts the major marker at one third and the minor marker at two thirds of the visible
        /// range.
        /// </summary>
        public void ResetPosition()
        {
            double fraction = m_IsMajor ? 1.0 / 3.0 : 2.0 / 3.0;
            Scale xScale = m_Pane.XAxis.Scale;
            Scale yScale = m_Pane.YAxis.Scale;
            m_X = xScale.Min + (xScale.Max - xScale.Min) * fraction;
            m_Y = yScale.Min + (yScale.Max - yScale.Min) * fraction;
            Redraw();
        }

        public void ClearLine()
        {
            if (m_Line != null)
                m_Pane.GraphObjList.Remove(m_Line);
            m_Line = null;
        }

        public void Redraw()
        {
            ClearLine();
            if (IsVertical)
            {
                m_Line = new LineObj(m_X, 0, m_X, 1);
                m_Line.Location.CoordinateFrame = CoordType.XScaleYChartFraction;
            }
            else
            {
                m_Line = new LineObj(0, m_Y, 1, m_Y);
                m_Line.Location.CoordinateFrame = CoordType.XChartFractionYScale;
            }
            m_Line.Line.Color = m_IsMajor ? Color.Red : Color.Blue;
            m_Line.Line.Width = 1.5f;
            if (!m_IsMajor)
                m_Line.Line.Style = System.Drawing.Drawing2D.DashStyle.Dash;
            m_Line.IsClippedToChartRect = true;
            m_Line.ZOrder = ZOrder.A_InFront;
            m_Pane.GraphObjList.Add(m_Line);
        }

        /// <summary>
        /// For a vertical marker, the Y of each curve at the marker's X; for a horizontal one, the
        /// first X where each curve crosses the marker's Y (curves that never cross it are left
        /// out).
        /// </summary>
        public List<double> GetCurvsCrossPoints()
        {
            List<double> crossPoints = new List<double>();
            foreach (CurveItem curve in m_Pane.CurveList)
            {
                IPointList points = curve.Points;
                if (IsVertical)
                {
                    PointPairList list = points as PointPairList;
                    if (list != null && list.Count > 0)
                        crossPoints.Add(list.InterpolateX(m_X));
                    continue;
                }
                for (int i = 1; i < points.Count; i++)
                {
                    PointPair p1 = points[i - 1], p2 = points[i];
                    if ((p1.Y - m_Y) * (p2.Y - m_Y) <= 0 && p1.Y != p2.Y)
                    {
                        crossPoints.Add(p1.X + (m_Y - p1.Y) * (p2.X - p1.X) / (p2.Y - p1.Y));
                        break;
                    }
                }
            }
            return crossPoints;
        }

        public override bool IsPointOnMarker(int x, int y)
        {
            RectangleF chart = m_Pane.Chart.Rect;
            if (!chart.Contains(x, y))
                return false;
            PointF pixel = m_Pane.GeneralTransform(m_X, m_Y, CoordType.AxisXYScale);
            if (IsVertical)
                return Math.Abs(pixel.X - x) <= GrabDistance;
            return Math.Abs(pixel.Y - y) <= GrabDistance;
        }

        protected override void MoveTo(double x, double y)
        {
            if (IsVertical)
                m_X = ClampToScale(x, m_Pane.XAxis.Scale);
            else
                m_Y = ClampToScale(y, m_Pane.YAxis.Scale);
            Redraw();
        }

        /// <summary>
        /// A marker that the zoom left outside the visible range goes back to its default place.
        /// </summary>
        public void ZoomEventHandler(ZedGraphControl sender, ZoomState oldState, ZoomState newState)
        {
            Scale scale = IsVertical ? m_Pane.XAxis.Scale : m_Pane.YAxis.Scale;
            double value = IsVertical ? m_X : m_Y;
            if (value < scale.Min || value > scale.Max)
                ResetPosition();
        }
    }
}
