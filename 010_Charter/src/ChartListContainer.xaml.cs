using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using SynoFen;
using ZedGraph;

namespace Charter
{
    /// <summary>
    /// Shows the charts of the graph loaded under GraphParent, one chart control each, laid out by
    /// ChartsOrder. Containers made by InitChartContainer are used for the first charts, so their
    /// settings (e.g. no properties page) hold for them.
    /// </summary>
    public partial class ChartListContainer : UserControl
    {
        private readonly List<ChartData> m_ContainerSettings = new List<ChartData>();
        private readonly List<ZedGraphWrapper> m_Charts = new List<ZedGraphWrapper>();
        private bool m_IsFreezAxes;

        public event ChartData_EventHandler GoToChartContainerPropertyEvent;
        public event MarkersDeltaChangedEvent CurrentMarkerDataEvent;

        public ChartListContainer()
        {
            InitializeComponent();
            ChartsOrder = ChartListPropertiesHandler.ChartsOrder.Horizontal;
        }

        public string GraphParent { get; set; }

        public ChartListPropertiesHandler.ChartsOrder ChartsOrder { get; set; }

        /// <summary>
        /// True while the properties page of one of the charts is open.
        /// </summary>
        public bool IsPropertiesMode { get; private set; }

        public bool IsFreezAxes
        {
            set
            {
                m_IsFreezAxes = value;
                foreach (ZedGraphWrapper chart in m_Charts)
                {
                    chart.IsFreezAxes = value;
                }
            }
        }

        /// <summary>
        /// Adds a chart container whose settings are taken from chartData.
        /// </summary>
        public void InitChartContainer(ChartData chartData)
        {
            m_ContainerSettings.Add(chartData);
        }

        private List<ChartData> LoadedCharts
        {
            get
            {
                LoadedGraphsData.GraphData graphData = LoadedGraphsData.Instance[GraphParent];
                return graphData == null ? null : graphData.ChartDataList;
            }
        }

        /// <summary>
        /// Builds the charts again from the loaded graph.
        /// </summary>
        public void InitiateCharts()
        {
            ClearCharts();
            List<ChartData> charts = LoadedCharts;
            if (charts == null)
            {
                return;
            }

            for (int i = 0; i < charts.Count; i++)
            {
                ChartData chartData = charts[i];
                if (i < m_ContainerSettings.Count)
                {
                    chartData.IsPropertiesEnabled = m_ContainerSettings[i].IsPropertiesEnabled;
                }
                m_Charts.Add(CreateChart(chartData));
            }
            LayoutCharts();
        }

        private ZedGraphWrapper CreateChart(ChartData chartData)
        {
            ZedGraphWrapper chart = new ZedGraphWrapper();
            chart.GraphTitle = chartData.ChartTitle;
            chart.XAxisTitle = chartData.ChartXAxis == null ? "" : chartData.ChartXAxis.Title;
            chart.IsXLogarithmic = chartData.IsXLogarithmic;

            if (chartData.ChartLines != null)
            {
                foreach (ChartDataSource line in chartData.ChartLines)
                {
                    if (line.Data == null)
                    {
                        continue;
                    }
                    // A line with an X source of its own (e.g. each identification run's
                    // frequencies) is drawn against it, else against the chart's X axis.
                    ChartDataSource xSource = line.XAxisDataSource != null && line.XAxisDataSource.Data != null ? line.XAxisDataSource : chartData.ChartXAxis;
                    List<double> x = xSource != null && xSource.Data != null ? xSource.Data : IndexVector(line.Data.Count);
                    chart.AddCurve(line.Title, x, line.Data, ToDrawingColor(line.Color), line.LineStyle);
                }
            }

            chart.SetGrid(chartData.GridLines_IsVisible, chartData.GridLines_NumOfHorizontalLines, chartData.GridLines_NumOfVerticalLines, ToDrawingColor(chartData.GridLinesColor));
            chart.ChartBackColor = ToDrawingColor(chartData.FrameBackgroundColor);
            chart.ZoomMode = (ZoomMode)chartData.ChartZoom;
            if (chartData.ChartZoomRect != null)
            {
                chart.SetVisibleRange(chartData.ChartZoomRect.Left, chartData.ChartZoomRect.Right, chartData.ChartZoomRect.Bottom, chartData.ChartZoomRect.Top);
            }

            if (chartData.GraphMarkerData != null)
            {
                chart.GraphMarkerData = chartData.GraphMarkerData;
            }
            if (chartData.GraphRidersData != null)
            {
                chart.GraphRidersData = chartData.GraphRidersData;
            }
            chart.IsFreezAxes = m_IsFreezAxes;

            // Marker moves are kept in the chart data, so a save holds the markers where they are.
            chart.MarkersDeltaChanged += delegate (object sender, MarkersDeltaChanged_EventArgs args)
            {
                chartData.GraphMarkerData = chart.GraphMarkerData;
                if (CurrentMarkerDataEvent != null)
                {
                    CurrentMarkerDataEvent(sender, args);
                }
            };

            // Zooms are kept the same way, so the analysis of what is displayed and a save use the
            // range shown.
            chart.ChartZoomEvent += delegate (string chartName, string xAxisTitle, System.Drawing.RectangleF zoomRect)
            {
                chartData.ChartZoomRect = new ZoomRect { Left = zoomRect.X, Right = zoomRect.X + zoomRect.Width, Bottom = zoomRect.Y, Top = zoomRect.Y + zoomRect.Height };
            };

            if (chartData.IsPropertiesEnabled)
            {
                chart.PropertiesRequestedEvent += delegate (string chartName, string xAxisTitle, GeneralServicesForTools.SimpleEvent_EventArgs e)
                {
                    IsPropertiesMode = true;
                    if (GoToChartContainerPropertyEvent != null)
                    {
                        GoToChartContainerPropertyEvent(this, new ChartData_EventArgs(chartData));
                    }
                };
            }

            chart.Redraw();
            // A chart not zoomed yet shows what it shows when drawn.
            if (chartData.ChartZoomRect == null)
            {
                Scale x = chart.GraphPane.XAxis.Scale, y = chart.GraphPane.YAxis.Scale;
                chartData.ChartZoomRect = new ZoomRect { Left = x.Min, Right = x.Max, Bottom = y.Min, Top = y.Max };
            }
            return chart;
        }

        private static System.Drawing.Color ToDrawingColor(System.Windows.Media.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        private static List<double> IndexVector(int count)
        {
            List<double> index = new List<double>(count);
            for (int i = 0; i < count; i++)
            {
                index.Add(i);
            }
            return index;
        }

        /// <summary>
        /// Horizontal: one chart a row; Vertical: one chart a column; Matrix: a square-like grid.
        /// </summary>
        private void LayoutCharts()
        {
            int count = m_Charts.Count;
            int columns = 1;
            if (ChartsOrder == ChartListPropertiesHandler.ChartsOrder.Vertical)
            {
                columns = Math.Max(count, 1);
            }
            else if (ChartsOrder == ChartListPropertiesHandler.ChartsOrder.Matrix)
            {
                columns = (int)Math.Ceiling(Math.Sqrt(count));
            }
            int rows = count == 0 ? 0 : (count + columns - 1) / columns;

            for (int c = 0; c < columns; c++)
            {
                GRID_Charts.ColumnDefinitions.Add(new ColumnDefinition());
            }
            for (int r = 0; r < rows; r++)
            {
                GRID_Charts.RowDefinitions.Add(new RowDefinition());
            }

            for (int i = 0; i < count; i++)
            {
                WindowsFormsHost host = new WindowsFormsHost() { Child = m_Charts[i] };
                Grid.SetRow(host, i / columns);
                Grid.SetColumn(host, i % columns);
                GRID_Charts.Children.Add(host);
            }
        }

        /// <summary>
        /// Takes back a chart edited on the properties page and shows the charts again.
        /// </summary>
        public void SetChatData(ChartData chartData)
        {
            IsPropertiesMode = false;
            List<ChartData> charts = LoadedCharts;
            if (charts != null && chartData != null)
            {
                int index = charts.FindIndex(c => c.ChartIndex == chartData.ChartIndex);
                if (index >= 0)
                {
                    charts[index] = chartData;
                }
            }
            InitiateCharts();
        }

        /// <summary>
        /// Joins the X axes of the loaded charts.
        /// </summary>
        public void SetChartConnected()
        {
            List<ChartData> charts = LoadedCharts;
            if (charts == null)
            {
                return;
            }
            foreach (ChartData chartData in charts)
            {
                chartData.IsConnectedX = true;
            }
        }

        /// <summary>
        /// Shows a pair of vertical markers on the chart at that index.
        /// </summary>
        public void SetVerticalMarkers(int chartIndex)
        {
            if (chartIndex < 0 || chartIndex >= m_Charts.Count)
            {
                return;
            }
            MarkerData markerData = new MarkerData() { MarkersType = GraphMarkersType.Vertical };
            m_Charts[chartIndex].GraphMarkerData = markerData;
            List<ChartData> charts = LoadedCharts;
            if (charts != null && chartIndex < charts.Count)
            {
                charts[chartIndex].GraphMarkerData = m_Charts[chartIndex].GraphMarkerData;
            }
        }

        public void ClearCharts()
        {
            foreach (ZedGraphWrapper chart in m_Charts)
            {
                chart.Dispose();
            }
            m_Charts.Clear();
            GRID_Charts.Children.Clear();
            GRID_Charts.RowDefinitions.Clear();
            GRID_Charts.ColumnDefinitions.Clear();
        }
    }
}
