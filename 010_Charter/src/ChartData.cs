using System;
using System.Collections.Generic;
using System.Windows.Media;
using ZedGraph;

namespace Charter
{
    /// <summary>
    /// Which axes a chart zooms: both, only X or only Y. Written to the graph file as its int value.
    /// </summary>
    public enum ChartZoomTypes
    {
        XY = 0,
        X = 1,
        Y = 2
    }

    /// <summary>
    /// Colour kept as its ARGB value, so the data classes load where no WPF is at hand; the
    /// callers see System.Windows.Media.Color.
    /// </summary>
    internal static class ArgbColor
    {
        public static Color ToColor(uint argb)
        {
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }

        public static uint FromColor(Color color)
        {
            return ((uint)color.A << 24) | ((uint)color.R << 16) | ((uint)color.G << 8) | color.B;
        }
    }

    /// <summary>
    /// One vector of data (a line of a chart, or the X axis of a chart).
    /// </summary>
    public class ChartDataSource
    {
        private uint m_Color = 0xFF000000;

        public string Title { get; set; }

        public Color Color
        {
            get { return ArgbColor.ToColor(m_Color); }
            set { m_Color = ArgbColor.FromColor(value); }
        }

        public System.Drawing.Drawing2D.DashStyle LineStyle;

        public ChartDataSource XAxisDataSource { get; set; }

        public List<double> Data { get; set; }

        public ChartDataSource()
        {
            Title = "";
            LineStyle = System.Drawing.Drawing2D.DashStyle.Solid;
        }

        /// <summary>
        /// Copy: the data list is shared, the X axis source is the same object.
        /// </summary>
        public ChartDataSource(ChartDataSource source)
        {
            Title = source.Title;
            m_Color = source.m_Color;
            LineStyle = source.LineStyle;
            XAxisDataSource = source.XAxisDataSource;
            Data = source.Data;
        }

        public override string ToString()
        {
            return Title;
        }
    }

    /// <summary>
    /// The corners of the zoomed area of a chart.
    /// </summary>
    public class ZoomRect
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    /// <summary>
    /// Everything that describes one chart of a graph.
    /// </summary>
    public class ChartData
    {
        private uint m_FrameBackgroundColor = 0xFFFFFFFF;
        private uint m_GridLinesColor = 0xFF6F6F6F;

        public string ChartTitle { get; set; }
        public int ChartIndex { get; set; }
        public ChartDataSource ChartXAxis { get; set; }
        public List<ChartDataSource> ChartLines;
        public bool IsConnectedX { get; set; }

        public Color FrameBackgroundColor
        {
            get { return ArgbColor.ToColor(m_FrameBackgroundColor); }
            set { m_FrameBackgroundColor = ArgbColor.FromColor(value); }
        }

        public Color GridLinesColor
        {
            get { return ArgbColor.ToColor(m_GridLinesColor); }
            set { m_GridLinesColor = ArgbColor.FromColor(value); }
        }

        public bool IsXLogarithmic { get; set; }
        public int GridLines_NumOfHorizontalLines { get; set; }
        public int GridLines_NumOfVerticalLines { get; set; }
        public bool GridLines_IsVisible { get; set; }
        public int ChartVisualMode { get; set; }
        public ChartZoomTypes ChartZoom { get; set; }
        public ZoomRect ChartZoomRect { get; set; }
        public MarkerData GraphMarkerData;
        public RidersData GraphRidersData;

        /// <summary>
        /// When false the chart offers no way to its properties page.
        /// </summary>
        public bool IsPropertiesEnabled { get; set; }

        public ChartData()
        {
            ChartTitle = "";
            GridLines_NumOfHorizontalLines = 5;
            GridLines_NumOfVerticalLines = 5;
            GridLines_IsVisible = true;
            IsPropertiesEnabled = true;
        }

        public override string ToString()
        {
            return ChartTitle;
        }
    }

    /// <summary>
    /// The header of a recording as the controller sent it with the data.
    /// </summary>
    public class UploadedDataHeader
    {
        public int ActualLengthOfRecordedData { get; set; }
        public int RecordedParameters1 { get; set; }
        public int RecordedParameters2 { get; set; }
        public int RecordedParameters3 { get; set; }
        public int RecordedParameters4 { get; set; }
        public int RequestedLengthOfRecordedData { get; set; }
        public int RecordingGep { get; set; }
        public int TriggerSource { get; set; }
        public int TriggerMask { get; set; }
        public int TriggerType { get; set; }
        public int TriggerValue { get; set; }
        public int TriggerPosition { get; set; }
        public int ControllerSamplePerSeconde { get; set; }
        public int IndexOfFirstElement { get; set; }
        public int IndexOfTriggerLocation { get; set; }
        public int IndexOfLastElement { get; set; }
        public int UserUnitsForPara1 { get; set; }
        public int UserUnitsForPara2 { get; set; }
        public int UserUnitsForPara3 { get; set; }
        public int UserUnitsForPara4 { get; set; }
    }

    /// <summary>
    /// The texts about a graph: comment, time, controller, user, client and project.
    /// </summary>
    public class GraphAboutData
    {
        public string GraphComment { get; set; }
        public string RecordingTime { get; set; }
        public string ControllerType { get; set; }
        public string ControllerFwVersion { get; set; }
        public string UserName { get; set; }
        public string ClientName { get; set; }
        public string ProjectName { get; set; }

        public GraphAboutData()
        {
            GraphComment = "";
            RecordingTime = "";
            ControllerType = "";
            ControllerFwVersion = "";
            UserName = "";
            ClientName = "";
            ProjectName = "";
        }

        public GraphAboutData(GraphAboutData source)
        {
            GraphComment = source.GraphComment;
            RecordingTime = source.RecordingTime;
            ControllerType = source.ControllerType;
            ControllerFwVersion = source.ControllerFwVersion;
            UserName = source.UserName;
            ClientName = source.ClientName;
            ProjectName = source.ProjectName;
        }
    }

    /// <summary>
    /// The graphs shown in the program, one for each parent (page or window) name.
    /// </summary>
    public class LoadedGraphsData
    {
        public class GraphData
        {
            public UploadedDataHeader UploadedDataHeader { get; set; }
            public List<ChartDataSource> DataSourceList { get; set; }
            public List<ChartData> ChartDataList { get; set; }
            public GraphAboutData GraphAboutData { get; set; }

            public GraphData()
            {
                UploadedDataHeader = new UploadedDataHeader();
                DataSourceList = new List<ChartDataSource>();
                ChartDataList = new List<ChartData>();
                GraphAboutData = new GraphAboutData();
            }

            /// <summary>
            /// Copy with lists of its own; the data sources and charts in them are the same objects.
            /// </summary>
            public GraphData(GraphData source)
            {
                UploadedDataHeader = source.UploadedDataHeader;
                DataSourceList = source.DataSourceList == null ? null : new List<ChartDataSource>(source.DataSourceList);
                ChartDataList = source.ChartDataList == null ? null : new List<ChartData>(source.ChartDataList);
                GraphAboutData = source.GraphAboutData == null ? null : new GraphAboutData(source.GraphAboutData);
            }
        }

        private static readonly LoadedGraphsData m_Instance = new LoadedGraphsData();
        private readonly Dictionary<string, GraphData> m_Graphs = new Dictionary<string, GraphData>();

        public static LoadedGraphsData Instance
        {
            get { return m_Instance; }
        }

        public int Count
        {
            get { return m_Graphs.Count; }
        }

        public bool IsContains(string graphParent)
        {
            return graphParent != null && m_Graphs.ContainsKey(graphParent);
        }

        public void Add(string graphParent, GraphData graphData)
        {
            m_Graphs[graphParent] = graphData;
        }

        public void Remove(string graphParent)
        {
            m_Graphs.Remove(graphParent);
        }

        /// <summary>
        /// Null when nothing is loaded under that parent.
        /// </summary>
        public GraphData this[string graphParent]
        {
            get
            {
                GraphData graphData;
                if (graphParent == null || !m_Graphs.TryGetValue(graphParent, out graphData))
                {
                    return null;
                }
                return graphData;
            }
            set
            {
                m_Graphs[graphParent] = value;
            }
        }
    }

    public class ChartData_EventArgs : EventArgs
    {
        public ChartData TheChartData { get; set; }

        public ChartData_EventArgs(ChartData chartData)
        {
            TheChartData = chartData;
        }
    }

    public delegate void ChartData_EventHandler(object sender, ChartData_EventArgs e);
}
