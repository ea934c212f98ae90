/*
 * WPF user control that meets the analysis control interface; beyond loading its markup, it holds
 * a settable GraphParent string and does nothing when asked to set data sources.
 */
using System.Windows;
using System.Windows.Controls;
using UIDataControlsInteractionWithController;

namespace Charter
{
    /// <summary>
    /// Interaction logic for Analysis_Filters.xaml
    /// </summary>
    public partial class Analysis_Filters : UserControl, AnalysisUserControlInterface
    {
        public Analysis_Filters()
        {
            // Loads the XAML-defined content; named elements exist only after this call.
            InitializeComponent();           

        }

        #region AnalysisUserControlInterface Members

        public string GraphParent { get; set; }

        /// <summary>
        /// Empty body: calling this has no effect.
        /// </summary>
        public void SetDataSourceList()
        {
        }

        #endregion
    }
}
