using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GeneralServicesForTools;
using ZedGraph;

namespace SynoFen
{
    /// <summary>
    /// A chart of curves over one X axis, with optional marker lines (033 Markers) and curve riders
    /// (033 Riders). Its events name the chart by its title and X axis title.
    /// </summary>
    public class ZedGraphWrapper : ZedGraphControl
    {
        private Markers m_Markers;
        private GraphMarkersType m_MarkersType = GraphMarkersType.None;
        private Riders m_Riders;
        private GraphRidersType m_RidersType = GraphRidersType.None;
        private bool m_IsFreezAxes;
        private int m_HorizontalGridLines;
        private int m_VerticalGridLines;

        /// <summary>
        /// Relayed from the chart's markers; the sender is this chart.
        /// </summary>
        public event MarkersDeltaChangedEvent MarkersDeltaChanged;
        public event CurrentMarkerDataEventHandler CurrentMarkerDataEvent;
        /// <summary>
        /// The "Properties..." item of the chart's context menu.
        /// </summary>
        public event ZedGraphWrapperSimpleEventHandler PropertiesRequestedEvent;
        /// <summary>
        /// A mouse press that no marker or rider took.
        /// </summary>
        public event ZedGraphWrapperMouseEventHandler ChartMouseDownEvent;
        /// <summary>
        /// The visible range after a zoom: X min, Y min, width, height in scale units.
        /// </summary>
        public event ZedGraphWrapperZoomEventHandler ChartZoomEvent;
        public event ZoomStackUpdateEventHandler ZoomStackUpdateEvent;

        public ZedGraphWrapper()
        {
            GraphPane.Title.Text = "";
            GraphPane.XAxis.Title.Text = "";
            GraphPane.YAxis.Title.Text = "";
            MouseDownEvent += OnChartMouseDown;
            MouseMoveEvent += OnChartMouseMove;
            MouseUpEvent += OnChartMouseUp;
            ZoomEvent += OnChartZoom;
            ContextMenuBuilder += OnContextMenuBuilder;
        }

        #region Properties

        public string GraphTitle
        {
            get { return GraphPane.Title.Text; }
            set { GraphPane.Title.Text = value; }
        }

        public string XAxisTitle
        {
            get { return GraphPane.XAxis.Title.Text; }
            set { GraphPane.XAxis.Title.Text = value; }
        }

        public bool IsXLogarithmic
        {
            get { return GraphPane.XAxis.Type == AxisType.Log; }
            set { GraphPane.XAxis.Type = value ? AxisType.Log : AxisType.Linear; }
        }

        /// <summary>
        /// Frozen axes keep their range: no zoom or pan, and Redraw does not rescale them.
        /// </summary>
        public bool IsFreezAxes
        {
            get { return m_IsFreezAxes; }
            set
            {
                m_IsFreezAxes = value;
                IsEnableZoom = !value;
                IsEnableHPan = !value;
                IsEnableVPan = !value;
            }
        }

        public ZoomMode ZoomMode
        {
            set
            {
                IsEnableHZoom = value != ZoomMode.Y;
                IsEnableVZoom = value != ZoomMode.X;
            }
        }

        public Color ChartBackColor
        {
            get { return GraphPane.Chart.Fill.Color; }
            set { GraphPane.Chart.Fill = new Fill(value); }
        }

        /// <summary>
        /// Grid lines of both axes, shown or not, in that colour; about horizontalLines across the
        /// Y range and verticalLines across the X range (0, or a logarithmic axis, leaves the step
        /// to the scale).
        /// </summary>
        public void SetGrid(bool isVisible, int horizontalLines, int verticalLines, Color color)
        {
            m_HorizontalGridLines = horizontalLines;
            m_VerticalGridLines = verticalLines;
            foreach (Axis axis in new Axis[] { GraphPane.XAxis, GraphPane.YAxis })
            {
                axis.MajorGrid.IsVisible = isVisible;
                axis.MajorGrid.Color = color;
            }
        }

        /// <summary>
        /// Shows only this range (scale units); an axis whose max is not above its min keeps
        /// following the curves.
        /// </summary>
        public void SetVisibleRange(double xMin, double xMax, double yMin, double yMax)
        {
            if (xMax > xMin)
            {
                GraphPane.XAxis.Scale.Min = xMin;
                GraphPane.XAxis.Scale.Max = xMax;
            }
            if (yMax > yMin)
            {
                GraphPane.YAxis.Scale.Min = yMin;
                GraphPane.YAxis.Scale.Max = yMax;
            }
        }

        /// <summary>
        /// Setting it shows markers of that kind (at the given places, or at one and two thirds of
        /// the range when all are 0); MarkersType None removes them.
        /// </summary>
        public MarkerData GraphMarkerData
        {
            get
            {
                MarkerData data = new MarkerData() { MarkersType = m_MarkersType };
                if (m_Markers != null)
                {
                    data.MajorX = m_Markers.MajorX;
                    data.MajorY = m_Markers.MajorY;
                    data.MinorX = m_Markers.MinorX;
                    data.MinorY = m_Markers.MinorY;
                }
                return data;
            }
            set
            {
                if (m_Markers != null)
                    m_Markers.Clear();
                m_Markers = null;
                m_MarkersType = value == null ? GraphMarkersType.None : value.MarkersType;
                if (m_MarkersType == GraphMarkersType.None)
                {
                    Invalidate();
                    return;
                }

                RescaleAxes();
                // Markers draws vertical lines only for ShowVertical; every X-based kind is shown so.
                GraphMarkersType orientation = m_MarkersType == GraphMarkersType.LinesToZero ? m_MarkersType : GraphMarkersType.ShowVertical;
                if (value.MajorX == 0 && value.MajorY == 0 && value.MinorX == 0 && value.MinorY == 0)
                    m_Markers = new Markers(GraphPane, orientation);
                else
                    m_Markers = new Markers(GraphPane, orientation, value.MajorX, value.MajorY, value.MinorX, value.MinorY);
                m_Markers.MarkersDeltaChanged += OnMarkersDeltaChanged;
                Invalidate();
            }
        }

        /// <summary>
        /// Setting it puts one rider on each curve (at the given X positions if any); RiderType
        /// None removes them. With no X where all curves are visible no riders are shown.
        /// </summary>
        public RidersData GraphRidersData
        {
            get
            {
                return new RidersData()
                {
                    RiderType = m_RidersType,
                    RidersXPosition = m_Riders == null ? null : m_Riders.RidersPositions
                };
            }
            set
            {
                if (m_Riders != null)
                    m_Riders.Clear();
                m_Riders = null;
                m_RidersType = value == null ? GraphRidersType.None : value.RiderType;
                if (m_RidersType == GraphRidersType.None)
                {
                    Invalidate();
                    return;
                }

                RescaleAxes();
                try
                {
                    m_Riders = new Riders(GraphPane, m_RidersType);
                    m_Riders.RidersPositions = value.RidersXPosition;
                }
                catch (Riders_XForAllCurvesNotFound_Exception)
                {
                    m_Riders = null;
                }
                Invalidate();
            }
        }

        #endregion

        #region Curves

        public void AddCurve(string title, List<double> x, List<double> y, Color color, DashStyle lineStyle = DashStyle.Solid)
        {
            PointPairList points = new PointPairList(x.ToArray(), y.ToArray());
            GraphPane.AddCurve(title, points, color, SymbolType.None).Line.Style = lineStyle;
        }

        public void ClearCurves()
        {
            if (m_Riders != null)
                m_Riders.Clear();
            m_Riders = null;
            m_RidersType = GraphRidersType.None;
            GraphPane.CurveList.Clear();
        }

        public CurveList GetAllCurves()
        {
            return GraphPane.CurveList;
        }

        /// <summary>
        /// Rescales the axes to the curves (unless frozen), redraws the markers and repaints.
        /// </summary>
        public void Redraw()
        {
            RescaleAxes();
            if (m_Markers != null)
                m_Markers.Redraw();
            Invalidate();
        }

        private void RescaleAxes()
        {
            if (m_IsFreezAxes)
                return;
            GraphPane.XAxis.Scale.MajorStepAuto = true;
            GraphPane.YAxis.Scale.MajorStepAuto = true;
            AxisChange();
            // The grid line counts set the steps; a second pass fits the range and labels to them.
            if (SetGridStep(GraphPane.XAxis, m_VerticalGridLines) | SetGridStep(GraphPane.YAxis, m_HorizontalGridLines))
                AxisChange();
        }

        private static bool SetGridStep(Axis axis, int lines)
        {
            if (lines <= 0 || axis.Type == AxisType.Log || axis.Scale.Max <= axis.Scale.Min)
                return false;
            axis.Scale.MajorStep = (axis.Scale.Max - axis.Scale.Min) / lines;
            return true;
        }

        #endregion

        #region Mouse, zoom and menu

        private bool OnChartMouseDown(ZedGraphControl sender, MouseEventArgs e)
        {
            if (m_Markers != null && m_Markers.Marker_MouseDownEvent(sender, e))
                return true;
            if (m_Riders != null && m_Riders.Marker_MouseDownEvent(sender, e))
                return true;
            if (ChartMouseDownEvent != null)
                ChartMouseDownEvent(GraphTitle, XAxisTitle, e);
            return false;
        }

        private bool OnChartMouseMove(ZedGraphControl sender, MouseEventArgs e)
        {
            bool isMouseOver = false;
            bool isHandled = m_Markers != null && m_Markers.Marker_MouseMoveEvent(sender, e, ref isMouseOver);
            if (!isHandled && m_Riders != null)
                isHandled = m_Riders.Marker_MouseMoveEvent(sender, e, ref isMouseOver);
            Cursor = isMouseOver ? Cursors.Hand : Cursors.Default;
            return isHandled;
        }

        private bool OnChartMouseUp(ZedGraphControl sender, MouseEventArgs e)
        {
            if (m_Markers != null && m_Markers.Marker_MouseUpEvent(sender, e))
                return true;
            return m_Riders != null && m_Riders.Marker_MouseUpEvent(sender, e);
        }

        private void OnChartZoom(ZedGraphControl sender, ZoomState oldState, ZoomState newState)
        {
            RescaleAxes();
            if (m_Markers != null)
                m_Markers.ZoomEventHandler(sender, oldState, newState);
            if (m_Riders != null)
                m_Riders.ZoomEventHandler(sender, oldState, newState);

            Scale x = GraphPane.XAxis.Scale, y = GraphPane.YAxis.Scale;
            if (ChartZoomEvent != null)
                ChartZoomEvent(GraphTitle, XAxisTitle, new RectangleF((float)x.Min, (float)y.Min, (float)(x.Max - x.Min), (float)(y.Max - y.Min)));
            if (ZoomStackUpdateEvent != null)
                ZoomStackUpdateEvent(GraphTitle, XAxisTitle, new ZoomStackUpdateEvent_EventArgs(GraphPane.ZoomStack.Count));
        }

        private void OnContextMenuBuilder(ZedGraphControl sender, ContextMenuStrip menuStrip, Point mousePt, ContextMenuObjectState objState)
        {
            ToolStripMenuItem properties = new ToolStripMenuItem("Properties...");
            properties.Click += delegate
            {
                if (PropertiesRequestedEvent != null)
                    PropertiesRequestedEvent(GraphTitle, XAxisTitle, new SimpleEvent_EventArgs());
            };
            menuStrip.Items.Add(properties);
        }

        private void OnMarkersDeltaChanged(object sender, MarkersDeltaChanged_EventArgs args)
        {
            if (MarkersDeltaChanged != null)
                MarkersDeltaChanged(this, args);
            if (CurrentMarkerDataEvent != null)
                CurrentMarkerDataEvent(this, new CurrentMarkerDataEvent_Args(GraphMarkerData, args));
        }

        #endregion
    }
}
