using System.Collections.Generic;
using System.IO;

namespace Charter
{
    /// <summary>
    /// Lays the charts of a template graph file over other data: each template chart keeps its
    /// look (title, colours, grid, markers) and takes its lines and X axis from the data sources of
    /// the same name.
    /// </summary>
    public class TemplateFileHandler
    {
        /// <summary>
        /// Reads the template file and applies its charts to the given data sources. result is false
        /// when the file is missing or none of its lines is found in the data.
        /// </summary>
        public void GetTemplateFileData(string filePath, UploadedDataHeader uploadedDataHeader, List<ChartDataSource> dataSourceList,
            ref List<ChartData> chartDataList, ref ChartListPropertiesHandler.ChartsOrder chartsOrder, ref GraphAboutData graphAboutData, out bool result)
        {
            result = false;
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath.Replace('\\', Path.DirectorySeparatorChar)))
            {
                return;
            }

            UploadedDataHeader templateHeader = null;
            List<ChartData> templateCharts = null;
            List<ChartDataSource> templateSources = null;
            ChartListPropertiesHandler.ChartsOrder templateOrder = chartsOrder;
            GraphAboutData templateAbout = new GraphAboutData();
            new GraphFileHandler().ReadFile(filePath, ref templateHeader, ref templateCharts, ref templateSources, ref templateOrder, ref templateAbout);

            List<ChartDataSource> sources = dataSourceList;
            CreateChartListAcordingToTemplate(false, ref sources, ref templateCharts, ref result);
            if (!result)
            {
                return;
            }

            chartDataList = templateCharts;
            chartsOrder = templateOrder;
            graphAboutData = templateAbout;
        }

        /// <summary>
        /// chartDataList holds the template's charts and is changed in place to show the data sources.
        /// With isShowTemplateLine each template line that has data stays in its chart as
        /// "&lt;name&gt; (template)" and is added to the data sources, so it is saved with them.
        /// </summary>
        public void CreateChartListAcordingToTemplate(bool isShowTemplateLine, ref List<ChartDataSource> dataSourceList, ref List<ChartData> chartDataList, ref bool result)
        {
            result = false;
            if (dataSourceList == null || chartDataList == null)
            {
                return;
            }

            List<ChartDataSource> templateLines = new List<ChartDataSource>();
            bool isLineFound = false;

            foreach (ChartData chart in chartDataList)
            {
                if (chart.ChartXAxis != null)
                {
                    chart.ChartXAxis = FindByTitle(dataSourceList, chart.ChartXAxis.Title) ?? chart.ChartXAxis;
                }

                List<ChartDataSource> lines = new List<ChartDataSource>();
                if (chart.ChartLines != null)
                {
                    foreach (ChartDataSource templateLine in chart.ChartLines)
                    {
                        ChartDataSource source = FindByTitle(dataSourceList, templateLine.Title);
                        if (source != null)
                        {
                            // The template line's look with the data source's data.
                            ChartDataSource line = new ChartDataSource(templateLine);
                            line.Title = source.Title;
                            line.XAxisDataSource = source.XAxisDataSource;
                            line.Data = source.Data;
                            lines.Add(line);
                            isLineFound = true;
                        }

                        if (isShowTemplateLine && templateLine.Data != null)
                        {
                            ChartDataSource shownTemplateLine = new ChartDataSource(templateLine);
                            shownTemplateLine.Title = templateLine.Title + " (template)";
                            lines.Add(shownTemplateLine);
                            templateLines.Add(shownTemplateLine);
                        }
                    }
                }
                chart.ChartLines = lines;
            }

            if (!isLineFound)
            {
                return;
            }

            // Added to the caller's own list, so a caller that passed a copy of the reference
            // (014 GraphicViewerControl) writes them with the data.
            dataSourceList.AddRange(templateLines);
            result = true;
        }

        private static ChartDataSource FindByTitle(List<ChartDataSource> dataSourceList, string title)
        {
            foreach (ChartDataSource source in dataSourceList)
            {
                if (source != null && source.Title == title)
                {
                    return source;
                }
            }
            return null;
        }
    }
}
