/*
 * Hosts a combo box of miscellaneous analyses and shows the chosen one in a frame. The constructor
 * registers each option's display text with its control in a dictionary, so the selected string is
 * the lookup key. On load or selection change, the chosen control gets this control's GraphParent,
 * refreshes its data source list and is navigated to.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

namespace Charter
{
    /// <summary>
    /// Interaction logic for Analysis_Miscellaneous.xaml
    /// </summary>
    public partial class Analysis_Miscellaneous : UserControl, AnalysisUserControlInterface
    {

        /// <summary>
        /// Keyed by the exact combo box item text; a selected item with no entry here would throw
        /// on lookup.
        /// </summary>
        private Dictionary<string, AnalysisUserControlInterface> m_SelectedAnalysisToControl;


        public Analysis_Miscellaneous()
        {
            InitializeComponent();
            m_SelectedAnalysisToControl = new Dictionary<string, AnalysisUserControlInterface>();

            CBOX_MiscellaneousType.Items.Add("Convert temperature to degrees for Product1");
            Analysis_Miscellaneous_SolviliaTemperatureConvertion AOTC = new Analysis_Miscellaneous_SolviliaTemperatureConvertion();
            // This key must match the item text added above character for character.
            m_SelectedAnalysisToControl.Add("Convert temperature to degrees for Product1",AOTC);

            CBOX_MiscellaneousType.SelectedIndex = 0;
        }
        #region Event Handlers

        private void CBOX_MiscellaneousType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CBOX_MiscellaneousType.SelectedIndex < 0) return;
            SetSelectedControl();
        }

        #endregion

        #region Functions

        private void SetSelectedControl()
        {
            if (CBOX_MiscellaneousType.SelectedItem == null) return;
            AnalysisUserControlInterface selectedControl = m_SelectedAnalysisToControl[(string)CBOX_MiscellaneousType.SelectedItem];
            // Set before SetDataSourceList so the value is in place when that call runs.
            selectedControl.GraphParent = GraphParent;
            selectedControl.SetDataSourceList();
            FRAME_Main.Navigate(selectedControl);

        }

        #endregion



        #region AnalysisUserControl

        public string GraphParent{get; set;}

        #endregion

        #region AnalysisUserControlInterface Members
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SetSelectedControl();
        }

        /// <summary>
        /// Left empty; the selected child's list is refreshed in SetSelectedControl instead.
        /// </summary>
        public void SetDataSourceList() { }

        #endregion
    }
}
