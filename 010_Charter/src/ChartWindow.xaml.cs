using System;
using System.Windows;

namespace Charter
{
    /// <summary>
    /// A window of its own showing a copy of a graph ("Duplicate Window"); the copy is kept in
    /// LoadedGraphsData under the window's GraphParent and dropped when the window closes.
    /// </summary>
    public partial class ChartWindow : Window
    {
        private string m_GraphParent;

        public ChartWindow()
        {
            InitializeComponent();
        }

        public string GraphParent
        {
            get { return m_GraphParent; }
            set
            {
                m_GraphParent = value;
                CHART_Handler.GraphParent = value;
            }
        }

        public ChartListPropertiesHandler.ChartsOrder SelectedChartsOrder
        {
            set { CHART_Handler.SelectedChartsOrder = value; }
        }

        public string GraphFile
        {
            get { return CHART_Handler.GraphFile; }
            set
            {
                CHART_Handler.GraphFile = value;
                Title = System.IO.Path.GetFileName(value);
            }
        }

        public void LoadChartNotFromFile()
        {
            CHART_Handler.LoadChartNotFromFile();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            CHART_Handler.Close();
            LoadedGraphsData.Instance.Remove(m_GraphParent);
        }
    }
}
