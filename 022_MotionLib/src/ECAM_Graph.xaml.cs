/*
 * Reads a range of table entries from the controller one request at a time and plots them as a
 * single line chart. DrawGraph queues one AGenData[i] request per index and sends the first. Each
 * reply arrives through DalvaTroCommunicatorEvent, and a parsed value is stored before the next
 * request goes out, so requests never overlap. When every request has been answered, SetGraph
 * builds the Y line from the collected values and an X axis spaced by Gap, then hands the chart to
 * CHART_List on its dispatcher. An error reply or a value that won't parse stops the sequence
 * without drawing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using Communication;
using IxveDor;
using GeneralServicesForTools;
using UIDataControlsInteractionWithController;
using SelneNia;


namespace MotionLib
{
    /// <summary>
    /// Interaction logic for ECAM_Graph.xaml
    /// </summary>
    public partial class ECAM_Graph : UserControl
    {
        /// <summary>
        /// Raised with the controller's text when a reply contains ERR.
        /// </summary>
        public event SimpleEvent ErrorEvent;

        /// <summary>
        /// Pending requests in index order; m_MessagesListIndex points at the one awaiting a reply
        /// and advances only after that reply parses.
        /// </summary>
        private List<String> m_MessagesList;
        private int m_MessagesListIndex;
        /// <summary>
        /// Parsed reply values, one per answered request in request order; these become the chart's
        /// Y data.
        /// </summary>
        private List<double> m_GraphPointsY;
        /// <summary>
        /// Id written by the communicator on registration and passed with every Send.
        /// </summary>
        private ulong m_CommunicatorId;


        /// <summary>
        /// Kept so that CreateGraphXAxis can rebuild the same index range and read Gap after the
        /// replies arrive.
        /// </summary>
        private ECAM_TableDataEvent_Args m_TableDataEvent_Args;

        public ECAM_Graph()
        {
            InitializeComponent();

            // Registers the reply callback once per control; the id written into m_CommunicatorId
            // names this control in later sends.
            DalvaTroCommunicator.Instance.Register(
                new DalvaTroCommunicatorEvent(DalvaTroCommunicatorEvent),
                ref m_CommunicatorId);

            // Starts the chart container with an empty chart, so it exists before any data is
            // drawn.
            Charter.ChartData chart = new Charter.ChartData();
            chart.IsPropertiesEnabled = false;
            CHART_List.InitChartContainer(chart);
        }
        public void DrawGraph(ECAM_TableDataEvent_Args tableDataEvent_Args)
        {
            this.m_TableDataEvent_Args = tableDataEvent_Args;

            m_MessagesList = new List<string>();

            // The range is inclusive: StartIndex 2 and EndIndex 4 give AGenData[2], AGenData[3]
            // and AGenData[4], each ending in a carriage return. If EndIndex is below StartIndex
            // the list is empty and the graph is drawn at once with no points.
            for (int i = tableDataEvent_Args.StartIndex; i <= tableDataEvent_Args.EndIndex; ++i)
            {
                m_MessagesList.Add("AGenData" + @"[" + i.ToString() + @"]" + '\r');
            }

            // A fresh list and a zero index discard any earlier run's state before the first send.
            m_GraphPointsY = new List<double>();

            m_MessagesListIndex = 0;

            SendNextMessage();

        }
        private void SendNextMessage()
        {
            // All requests have been answered, so the chart is drawn instead of sending another
            // request.
            if (m_MessagesListIndex >= m_MessagesList.Count)
            {
                SetGraph();
                return;
            }
            CommHandler currentConnection = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            // With no active connection nothing is sent and no reply will come, so the run stops
            // here without drawing.
            if (currentConnection == null)
            {
                return;
            }


            String messageToSend = m_MessagesList[m_MessagesListIndex];

            // The reply to this send reaches MessageReceived, which calls back here for the next
            // index; 3500 is passed to Send as given.
            DalvaTroCommunicator.Instance.Send(
                                m_CommunicatorId,
                                messageToSend,
                                currentConnection,
                                3500);
        }
        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            // Only received messages are handled; other event types are ignored.
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    {
                        MessageReceived(e);
                        break;
                    }
            }
        }
        private void MessageReceived(DalvaTroCommunicatorEventArgs e)
        {
            // An error reply ends the run: the index is not advanced and nothing more is sent.
            if (e.MessageFromController.Contains("ERR"))
            {
                Services services = new Services();
                services.HandlerErrorFromController(e, null);

                if (ErrorEvent != null)
                {
                    ErrorEvent(this, new SimpleEvent_EventArgs(e.MessageFromController));
                }
                return;
            }
            // Strips carriage returns and '>' from both ends, so "12.5\r>" parses as 12.5.
            // Thousands separators are accepted in the invariant culture, so 1,234.5 reads as
            // 1234.5.
            Char[] charsToTrim = { '\r', '>' };
            string valueAsString = e.MessageFromController.Trim(charsToTrim);
            double valueAsDouble;
            bool ParseSuccessfuly = Double.TryParse(valueAsString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out valueAsDouble);

            if (ParseSuccessfuly == false)
            {
                // Shows a fixed error dialog and stops the run without recording the point.
                ModalDialogHandler.Instance.ShowModalWindow(   MessBoxShowData.Instance.GetHeaderDescriptionByCode(38),
                                                          MessBoxShowData.Instance.GetDataDescriptionByCode(146),
                                                           EDialogTheme.ERROR);
                return;
            }


            // The value is stored before the index advances, so m_GraphPointsY stays aligned with
            // the request order.
            m_GraphPointsY.Add(valueAsDouble);
            m_MessagesListIndex++;

            SendNextMessage();
        }

        private void SetGraph()
        {
            Charter.ChartData chartData = new Charter.ChartData();
            chartData.IsPropertiesEnabled = false;

            chartData.ChartLines = new List<Charter.ChartDataSource>();
            Charter.ChartDataSource newLine = GetDataSource(this.m_GraphPointsY, System.Windows.Media.Colors.Blue, "ECAM table");
            chartData.ChartLines.Add(newLine);

            // Gives the same count as there are requested indices, so each Y value gets an X.
            List<double> xPosition = CreateGraphXAxis();

            Charter.ChartDataSource xAxis = GetDataSource(xPosition, System.Windows.Media.Colors.Black,"");
            
            chartData.ChartXAxis = xAxis;

            chartData.GridLines_IsVisible = true;
            chartData.GridLinesColor = System.Windows.Media.Color.FromRgb(0x6f, 0x6f, 0x6f);

            // Invoke runs the update on the chart's dispatcher thread and waits for it, whichever
            // thread delivered the last reply.
            this.CHART_List.Dispatcher.Invoke(
                                        DispatcherPriority.Normal,
                                        new Action(
                                                            delegate()
                                                            {
                                                                    this.CHART_List.SetChatData(chartData);
                                                            }));

        }
        private List<double> CreateGraphXAxis()
        {
            List<double> xValues = new List<double>();
            int value = 0;

            // Positions start at 0 and step by Gap, not by the table index: StartIndex 2, EndIndex
            // 4 and Gap 5 give 0, 5, 10.
            for (int i = this.m_TableDataEvent_Args.StartIndex; i <= this.m_TableDataEvent_Args.EndIndex; ++i)
            {
                xValues.Add(value);
                value += this.m_TableDataEvent_Args.Gap;
            }

            return xValues;
        }
        /// <summary>
        /// Copies the values into a new list, so the chart's data does not share the caller's list,
        /// then sets the line's color and title.
        /// </summary>
        private Charter.ChartDataSource GetDataSource(List<double> valuesList, System.Windows.Media.Color lineColor, string lineName)
        {
            Charter.ChartDataSource chartDataSource = new Charter.ChartDataSource();
            chartDataSource.Data = new List<double>();

            foreach (double val in valuesList)
            {
                chartDataSource.Data.Add(val);
            }

            chartDataSource.Color = lineColor;
            chartDataSource.Title = lineName;

            return chartDataSource;
        }
    }
}
