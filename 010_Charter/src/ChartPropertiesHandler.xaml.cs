/*
 * Setting PropetiesChartData fills the controls from that chart and from the data sources loaded
 * under GraphParent, so GraphParent has to be set before the chart is handed in. The chart object
 * is kept by reference, and Back to chart writes the edits into that same object before raising
 * the event.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Charter
{
    /// <summary>
    /// Edits one chart: its title, X axis, the data sources it shows and its grid. Back to chart
    /// hands the edited chart on through BackToChartEvent.
    /// </summary>
    public partial class ChartPropertiesHandler : UserControl
    {
        private ChartData m_ChartData;

        public event ChartData_EventHandler BackToChartEvent;

        public ChartPropertiesHandler()
        {
            InitializeComponent();
        }

        public string GraphParent { get; set; }

        public ChartData PropetiesChartData
        {
            get { return m_ChartData; }
            set
            {
                m_ChartData = value;
                // The lists are rebuilt on every assignment, so assigning the same chart again
                // drops any unsaved ticks and selections.
                RefreshDataSourceList();
            }
        }

        /// <summary>
        /// Fills the X axis and line lists from the loaded data sources and marks the chart's own.
        /// </summary>
        public void RefreshDataSourceList()
        {
            CBOX_XAxis.Items.Clear();
            LBOX_Lines.Items.Clear();
            // With no chart, both lists are left empty, and the title box and grid control keep
            // what they showed before.
            if (m_ChartData == null)
            {
                return;
            }

            TBOX_ChartTitle.Text = m_ChartData.ChartTitle;
            CHART_GridDeffinition.GetDataFromChart(m_ChartData);

            // If nothing is loaded under GraphParent, the title and grid are still shown but both
            // lists stay empty.
            LoadedGraphsData.GraphData graphData = LoadedGraphsData.Instance[GraphParent];
            if (graphData == null || graphData.DataSourceList == null)
            {
                return;
            }

            foreach (ChartDataSource source in graphData.DataSourceList)
            {
                CBOX_XAxis.Items.Add(source);
                // Sources are matched by Title, not by object; if several sources share the X axis
                // title, the last one in the list ends up selected.
                if (m_ChartData.ChartXAxis != null && source.Title == m_ChartData.ChartXAxis.Title)
                {
                    CBOX_XAxis.SelectedItem = source;
                }

                bool isInChart = m_ChartData.ChartLines != null && m_ChartData.ChartLines.Exists(l => l.Title == source.Title);
                LBOX_Lines.Items.Add(new CheckBox() { Content = source, IsChecked = isInChart });
            }
        }

        private void BTN_BackToChart_Click(object sender, RoutedEventArgs e)
        {
            if (m_ChartData != null)
            {
                m_ChartData.ChartTitle = TBOX_ChartTitle.Text;
                // When no X axis is selected, the chart keeps its current one.
                if (CBOX_XAxis.SelectedItem is ChartDataSource)
                {
                    m_ChartData.ChartXAxis = (ChartDataSource)CBOX_XAxis.SelectedItem;
                }

                // Lines already in the chart keep their colour and style; new ones take the source's.
                List<ChartDataSource> lines = new List<ChartDataSource>();
                foreach (CheckBox checkBox in LBOX_Lines.Items)
                {
                    ChartDataSource source = (ChartDataSource)checkBox.Content;
                    if (checkBox.IsChecked != true)
                    {
                        continue;
                    }
                    // A line matched by title keeps its own object and look. A new line is a copy
                    // that shares the source's data list and X source.
                    ChartDataSource line = m_ChartData.ChartLines == null ? null : m_ChartData.ChartLines.Find(l => l.Title == source.Title);
                    lines.Add(line ?? new ChartDataSource(source));
                }
                m_ChartData.ChartLines = lines;
                // The chart is passed by ref, so the grid control can replace the object that the
                // event then carries.
                CHART_GridDeffinition.SetDataToChart(ref m_ChartData);
            }

            if (BackToChartEvent != null)
            {
                // The event is raised even without a chart, in which case it carries null.
                BackToChartEvent(this, new ChartData_EventArgs(m_ChartData));
            }
        }
    }
}
