using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Charter
{
    /// <summary>
    /// The Analysis tab: one page per kind of analysis, all on the graph loaded under GraphParent.
    /// </summary>
    public partial class Analysis : UserControl
    {
        private string m_GraphParent;

        public Analysis()
        {
            InitializeComponent();
        }

        private IEnumerable<AnalysisUserControlInterface> Pages
        {
            get
            {
                return new AnalysisUserControlInterface[] { ANALYSIS_Performance, ANALYSIS_BitManipulation, ANALYSIS_Miscellaneous, ANALYSIS_Filters };
            }
        }

        public string GraphParent
        {
            get { return m_GraphParent; }
            set
            {
                m_GraphParent = value;
                foreach (AnalysisUserControlInterface page in Pages)
                {
                    page.GraphParent = value;
                }
            }
        }

        /// <summary>
        /// The vector lists are filled each time the tab is shown, so they follow the loaded graph.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (AnalysisUserControlInterface page in Pages)
            {
                page.SetDataSourceList();
            }
        }
    }
}
