/*
 * Creates and extends an XML graph file holding two charts, gain and phase, plotted against a
 * logarithmic frequency axis. InitiatAfrFile writes a new file with a default uploaded-data
 * header, the two chart definitions, the chart order and the about data through GraphFileHandler,
 * and shows an error dialog if writing fails. AddLine reloads the whole file and adds a numbered
 * Line to each chart. It also adds five DataSource elements under Graph (gain, phase, the two
 * quality series and frequency) and saves over the file. The chart lines and the data sources
 * share a 1-based suffix from lineCounter, which links each line to its series and x axis.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Controls;
using Charter;
using System.Xml;
using System.Windows.Media;
using GeneralServicesForTools;

namespace IdentificationLib
{
    public class WriteToAFRFile
    {
        /// <summary>
        /// Picked by lineCounter in AddLineToChartLines; with 13 entries, only counters 0 to 12
        /// have a color, and a larger counter throws an index exception.
        /// </summary>
        public static List<string> m_OptionalColors = new List<string>() { "#FFFF0000", "#FF00FF00", "#FF0000FF", "#FFFFA500", "#FF800080", "#FFFF1493", "#FF4169E1", "#FF00CED1", "#FF006400", "#FFDAA520", "#FFDB7093", "#FFDA70D6", "#FF9B30FF" };
        public void InitiatAfrFile(string filePath)
        {
            try
            {
                // 1. define the needed objects

                // a. objects of uploaded data header
                // build the upload data header
                UploadedDataHeader uploadedDataHeader = new UploadedDataHeader();

                ChartListPropertiesHandler.ChartsOrder chartsOrder = ChartListPropertiesHandler.ChartsOrder.Horizontal;
                Charter.GraphAboutData graphAboutData = new Charter.GraphAboutData();
                // c. initialize XmlWrite object.
                XmlTextWriter xmlWrite = new XmlTextWriter(filePath, null);

                // the first line of the document
                xmlWrite.WriteStartDocument();
                xmlWrite.WriteWhitespace("\r\n");

                // the <Graph> element
                xmlWrite.WriteStartElement("Graph");
                xmlWrite.WriteWhitespace("\r\n");

                GraphFileHandler graphFileHandler = new GraphFileHandler();

                // write the uploaded data header
                graphFileHandler.WriteUploadedDataHeader(uploadedDataHeader, ref xmlWrite);

                // 2. build the charts and gather them to a list.
                List<ChartData> chartDataList = new List<ChartData>();
                // Gain is added before phase; AddLine treats the first Chart node as gain and the
                // second as phase.
                ChartData gainChartData = InitChart("Gain [dB]", 1);
                chartDataList.Add(gainChartData);

                ChartData phaseChartData = InitChart("Phase [deg]", 2);
                chartDataList.Add(phaseChartData);

                // write the charts data
                graphFileHandler.WriteChartData(ref xmlWrite, chartDataList);

                xmlWrite.WriteWhitespace("\t");

                // write the graphs order
                xmlWrite.WriteStartElement("ChartOrder");
                // Writes the enum name as text, "Horizontal".
                xmlWrite.WriteString(chartsOrder.ToString());
                xmlWrite.WriteEndElement();
                xmlWrite.WriteWhitespace("\r\n");

                // write the graph about data
                graphFileHandler.WriteGraphAboutData(xmlWrite, graphAboutData);

                // the ending </Graph> element
                xmlWrite.WriteEndElement();

                xmlWrite.WriteEndDocument();

                // terminate the xmlWritre - ready for writing.
                xmlWrite.Close();
            }
            catch (Exception exc)
            {
                SelneNia.ModalDialogHandler.Instance.ShowModalWindow(GeneralServicesForTools.MessBoxShowData.Instance.GetHeaderDescriptionByCode(16)
                    , (GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(145) + "\r\n" + exc.Message + "\r\n" + GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(23)), SelneNia.EDialogTheme.ERROR);
            }
        }
        /// <summary>
        /// Both charts share these settings: properties disabled, grey grid lines and a logarithmic
        /// x axis titled Frequency.
        /// </summary>
        private ChartData InitChart(string chartName, int index)
        {
            ChartData chartData = new ChartData();
            chartData.ChartTitle = chartName;
            chartData.ChartIndex = index;
            chartData.IsPropertiesEnabled = false;
            chartData.GridLines_IsVisible = true;
            chartData.GridLinesColor = System.Windows.Media.Color.FromRgb(111, 111, 111);
            chartData.IsXLogarithmic = true;
            chartData.ChartXAxis = new ChartDataSource();
            chartData.ChartXAxis.Title = "Frequency";
            return chartData;
        }

        public void AddLine(string filePath, List<double> gain, List<double> phase, List<double> harmonicsQuality
            , List<double> noiseQuality, List<double> frequency, int lineCounter)
        {
            XmlDocument xmlDocument = new XmlDocument();
            // A null resolver stops external resources from being fetched while the document
            // loads.
            xmlDocument.XmlResolver = null;
            StreamReader graphFileStreamReader = new StreamReader(filePath);

            string docStr = graphFileStreamReader.ReadToEnd();
            graphFileStreamReader.Close();

            // initiate the XML document
            xmlDocument.LoadXml(docStr);


            XmlNodeList chartsNodeList = xmlDocument.SelectNodes("Graph/Chart");
            XmlNodeList chartLinesNodeList = xmlDocument.SelectNodes("Graph/Chart/ChartLines");
            // The first call after InitiatAfrFile finds no ChartLines and adds one to each of the
            // first two charts; later calls reuse them.
            if (chartLinesNodeList.Count == 0)
            {
                XmlNode chartLinesNode = xmlDocument.CreateElement("ChartLines");
                chartsNodeList[0].AppendChild(chartLinesNode);

                chartLinesNode = xmlDocument.CreateElement("ChartLines");
                chartsNodeList[1].AppendChild(chartLinesNode);
            }

            XmlNode chartNode = chartsNodeList[0];
            // The line names Gain_n and Phase_n match the data source names added below, which is
            // how each line finds its series.
            AddLineToChartLines(xmlDocument, chartNode, "Gain", lineCounter);
            chartNode = chartsNodeList[1];
            AddLineToChartLines(xmlDocument, chartNode, "Phase", lineCounter);
            // For example, lineCounter 0 adds Gain_1, Phase_1, HarmonicsQuality_1, NoiseQuality_1
            // and Frequency_1.
            AddDataSource(xmlDocument, "Gain", gain, lineCounter);
            AddDataSource(xmlDocument, "Phase", phase, lineCounter);
            AddDataSource(xmlDocument, "HarmonicsQuality", harmonicsQuality, lineCounter);
            AddDataSource(xmlDocument, "NoiseQuality", noiseQuality, lineCounter);
            AddDataSource(xmlDocument, "Frequency", frequency, lineCounter);

            // The updated document replaces the whole file.
            xmlDocument.Save(filePath);
        }

        //<DataSource>
        //    <Name>Gain</Name>
        //    <Color>#00000000</Color>
        //    <XAxisDataSource>Frequency</XAxisDataSource>
        //    <DataList>
        //    <Data1>-43.9529884214815</Data1>
        //    <Data2>-40.2543766120937</Data2>
        //    </DataList>
        //</DataSource>
        private void AddDataSource(XmlDocument xmlDocument, string name, List<double> dataList, int lineCounter)
        {
            // Each new DataSource is appended after the existing children of the first Graph
            // element.
            XmlNodeList graphNodeList = xmlDocument.SelectNodes("Graph");
            XmlNode newNode = xmlDocument.CreateElement("DataSource");

            // <Name>Gain</Name>
            XmlNode nameNode = xmlDocument.CreateElement("Name");
            nameNode.InnerText = name + "_" + (lineCounter+1).ToString();
            newNode.AppendChild(nameNode);

            // <Color>#00000000</Color>
            XmlNode newChildNode = xmlDocument.CreateElement("Color");
            newChildNode.InnerText = "#00000000";
            newNode.AppendChild(newChildNode);

            //<XAxisDataSource>Frequency</XAxisDataSource>

            newChildNode = xmlDocument.CreateElement("XAxisDataSource");
            // Every series of the same line, Frequency_n included, names Frequency_n as its x
            // axis.
            newChildNode.InnerText = "Frequency_" + (lineCounter + 1).ToString();
            newNode.AppendChild(newChildNode);

            // <DataList>
            XmlNode dataListNode = xmlDocument.CreateElement("DataList");

            // Values become Data1 to DataN in list order; an empty list gives an empty DataList.
            for (int i = 0; i < dataList.Count; i++)
            {
                double data = dataList[i];

                // <DataX>Value</DataX>
                XmlNode dataNode = xmlDocument.CreateElement("Data" + (i + 1));
                // double.ToString uses the current culture, so the decimal separator follows the
                // machine's settings.
                dataNode.InnerText = data.ToString();

                dataListNode.AppendChild(dataNode);
            }
            newNode.AppendChild(dataListNode);
            graphNodeList[0].AppendChild(newNode);
        }

        //<ChartLines>
        //    <Line>
        //        <LineName>Voltage_2</LineName>
        //        <LineColor>#FFFF4500</LineColor>
        //    </Line>
        //</ChartLines>
        private void AddLineToChartLines(XmlDocument xmlDocument, XmlNode chartNode, string lineName, int lineCounter)
        {
            // <ChartLines>
            XmlNodeList chartLinesNodeList = chartNode.SelectNodes("ChartLines");
            XmlNode newNode = xmlDocument.CreateElement("Line");

            // <LineName>Voltage_2</LineName>
            XmlNode lineNameNode = xmlDocument.CreateElement("LineName");
            lineNameNode.InnerText = lineName + "_" + (lineCounter + 1).ToString();
            newNode.AppendChild(lineNameNode);

            // <LineColor>#FFFF0000</LineColor>
            XmlNode lineColorNode = xmlDocument.CreateElement("LineColor");
            // Gain and phase lines with the same counter get the same palette color.
            lineColorNode.InnerText = m_OptionalColors[lineCounter];
            newNode.AppendChild(lineColorNode);

            // The line goes into the chart's first ChartLines element.
            chartLinesNodeList[0].AppendChild(newNode);
        }
    }
}
