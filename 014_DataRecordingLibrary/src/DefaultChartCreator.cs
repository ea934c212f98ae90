/*
 * Builds a default chart description for recorded parameters. It creates one line per parameter,
 * titled by the parameter's ToString and coloured from a fixed palette, plus an x axis titled
 * Recording Time. The frame is white with a grey five-by-five grid. GetDefaultChart fills the
 * lines first and then the general settings, and a null parameter list leaves the chart's line
 * list null.
 */
using System.Collections.Generic;
using SynoFen;
using System.Windows.Media;
using System.Windows;
using ZedGraph;

namespace DataRecordingLibrary
{
    public class DefaultChartCreator
    {
        /// <summary>
        /// A palette of six colours in a fixed order, so the first parameter's line is red and the
        /// second green.
        /// </summary>
        private List<Color> m_DefaultLineColor;

        public DefaultChartCreator()
        {
            m_DefaultLineColor = new List<Color>();
            m_DefaultLineColor.Add(Colors.Red);
            m_DefaultLineColor.Add(Colors.Green);
            m_DefaultLineColor.Add(Colors.Blue);
            m_DefaultLineColor.Add(Colors.Purple);
            m_DefaultLineColor.Add(Colors.Black);
            m_DefaultLineColor.Add(Colors.Brown);
        }

        public Charter.ChartData GetDefaultChart(List<ParameterData> parameterDataList)
        {
            Charter.ChartData ret = new Charter.ChartData();

            ret.ChartTitle = "Chart 1";
            ret.ChartXAxis = new Charter.ChartDataSource();
            ret.ChartXAxis.Title = "Recording Time";

            // ChartLines is passed by reference so that CreateChartLines can replace it with a new
            // list, or with null.
            CreateChartLines(parameterDataList, ref ret.ChartLines);
            SetGeneralData(ref ret);

            return ret;
        }

        private void SetMarkerData(ref Charter.ChartData chartData)
        {
            MarkerData markersData = new MarkerData();
            markersData.MarkersType = GraphMarkersType.LinesToZero;
            markersData.MajorX = 0;
            markersData.MajorY = 0;
            markersData.MinorX = 0;
            markersData.MinorY = 0;
        }

        private void CreateChartLines(List<ParameterData> parameterDataList, ref List<Charter.ChartDataSource> chartLinesList)
        {
            // Set to null first, so a null input leaves ChartLines null rather than holding any
            // earlier list.
            chartLinesList = null;
            if (parameterDataList == null)
            {
                return;
            }

            chartLinesList = new List<Charter.ChartDataSource>();
            int index = 0;
            foreach (ParameterData param in parameterDataList)
            {
                Charter.ChartDataSource line = new Charter.ChartDataSource();
                line.Title = param.ToString();
                // There are only six default colors, so from the seventh parameter on
                // the colors repeat from the start of the list.
                line.Color = m_DefaultLineColor[index++ % m_DefaultLineColor.Count];
                chartLinesList.Add(line);
            }
        }

        private void SetGeneralData(ref Charter.ChartData chartData)
        {
            chartData.FrameBackgroundColor = Colors.White;
            // A mid grey made of equal red, green and blue components of 111.
            chartData.GridLinesColor = System.Windows.Media.Color.FromRgb(111, 111, 111);
            // Five horizontal and five vertical grid lines, which are shown because the visible
            // flag is set below.
            chartData.GridLines_NumOfHorizontalLines = 5;
            chartData.GridLines_NumOfVerticalLines = 5;
            chartData.GridLines_IsVisible = true; 
        }
    }
}
