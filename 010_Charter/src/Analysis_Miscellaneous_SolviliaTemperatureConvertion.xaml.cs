/*
 * Lets the user pick a vector of the graph under GraphParent and convert each of its samples to
 * degrees. The result is stored through the shared Analysis_Base as a new vector, or replaces an
 * existing one, under the name typed in the text box. Analysis_Base then refills the vector combo.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GeneralServices;

namespace Charter
{
    /// <summary>
    /// Converts a recorded temperature vector from controller samples to degrees and adds the
    /// result to the graph as a new vector.
    /// </summary>
    public partial class Analysis_Miscellaneous_SolviliaTemperatureConvertion : UserControl, AnalysisUserControlInterface
    {
        private Analysis_Base m_Analysis_Base;
        private List<ComboBox> m_DataSourceComboLists;

        public Analysis_Miscellaneous_SolviliaTemperatureConvertion()
        {
            InitializeComponent();
            m_Analysis_Base = new Analysis_Base();
            m_DataSourceComboLists = new List<ComboBox>() { CBOX_TemperatureVector };
        }

        public string GraphParent
        {
            get { return m_Analysis_Base.GraphParent; }
            set { m_Analysis_Base.GraphParent = value; }
        }

        public void SetDataSourceList()
        {
            m_Analysis_Base.SetDataSourceList(m_DataSourceComboLists);
        }

        private void BTN_Convert_Click(object sender, RoutedEventArgs e)
        {
            ComboBoxItem item = CBOX_TemperatureVector.SelectedItem as ComboBoxItem;
            ChartDataSource source = item == null ? null : item.Content as ChartDataSource;
            // The placeholder item holds a string, not a ChartDataSource, so clicking while it is
            // selected does nothing.
            if (source == null || source.Data == null)
            {
                return;
            }

            // ConvertAll builds a new list with one converted value per sample and leaves the
            // source list as it is.
            List<double> degrees = source.Data.ConvertAll(TemperatureValuesConverter.ControllerSamplesToDegrees);
            m_Analysis_Base.AddNewVector(degrees, TBOX_NewVectorName.Text, m_DataSourceComboLists);
        }
    }
}
