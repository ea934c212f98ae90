using System.Collections.Generic;
using System.Windows.Controls;
using GeneralServicesForTools;
using SelneNia;
using Charter.Properties;

namespace Charter
{
    /// <summary>
    /// What the analysis pages share: the vector lists and adding a computed vector to the graph.
    /// </summary>
    public class Analysis_Base
    {
        public string GraphParent { get; set; }

        /// <summary>
        /// Each combo gets a first placeholder item, then one item per data source (the item's
        /// content is the ChartDataSource itself).
        /// </summary>
        public void SetDataSourceList(List<ComboBox> comboBoxes)
        {
            LoadedGraphsData.GraphData graphData = LoadedGraphsData.Instance[GraphParent];
            foreach (ComboBox comboBox in comboBoxes)
            {
                comboBox.Items.Clear();
                comboBox.Items.Add(new ComboBoxItem() { Content = "Select a vector" });
                if (graphData != null && graphData.DataSourceList != null)
                {
                    foreach (ChartDataSource source in graphData.DataSourceList)
                    {
                        comboBox.Items.Add(new ComboBoxItem() { Content = source });
                    }
                }
                comboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Adds the vector as a new data source of the graph (X axis as the first data source's), or
        /// replaces the one of that name when the user agrees.
        /// </summary>
        public void AddNewVector(List<double> data, string name, List<ComboBox> comboBoxes)
        {
            string header = MessBoxShowData.Instance.GetHeaderDescriptionByCode(10);
            LoadedGraphsData.GraphData graphData = LoadedGraphsData.Instance[GraphParent];
            if (graphData == null || graphData.DataSourceList == null || data == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(name))
            {
                ModalDialogHandler.Instance.ShowModalWindow(header, CharterLib_Strings.Default.NewVectorNameEmpty, EDialogTheme.INFO);
                return;
            }

            ChartDataSource existing = graphData.DataSourceList.Find(s => s.Title == name);
            if (existing != null)
            {
                if (!ModalDialogHandler.Instance.ShowModalWindow(header, CharterLib_Strings.Default.NewVectorNameExist, EDialogTheme.INFO, "Yes", "No", false))
                {
                    return;
                }
                existing.Data = data;
            }
            else
            {
                ChartDataSource newVector = new ChartDataSource() { Title = name, Data = data };
                if (graphData.DataSourceList.Count > 0)
                {
                    newVector.XAxisDataSource = graphData.DataSourceList[0].XAxisDataSource;
                }
                graphData.DataSourceList.Add(newVector);
            }

            SetDataSourceList(comboBoxes);
            ModalDialogHandler.Instance.ShowModalWindow(header, CharterLib_Strings.Default.NewVectorCreated, EDialogTheme.INFO);
        }
    }
}
