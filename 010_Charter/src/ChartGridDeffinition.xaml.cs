/*
 * Exposes a form's grid settings as typed properties and copies them between the form and a
 * ChartData object. GetDataFromChart fills the controls from the chart, and SetDataToChart writes
 * the controls' current values back. Each property reads or writes its control directly, so the
 * controls hold the only copy of the values.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using GeneralServicesForTools;

namespace Charter
{
    /// <summary>
    /// Interaction logic for ChartGridDeffinition.xaml
    /// </summary>
    public partial class ChartGridDeffinition : UserControl
    {
        public ChartGridDeffinition()
        {
            InitializeComponent();
        }

		public Int32 GridLines_NumOfHorizontalLines
		{ 
			get
			{
				int temp;
				// If the entry is blank, non-numeric or outside the Int32 range, the getter
				// returns 0 instead of throwing, so "abc" or "" becomes 0.
				bool result=Int32.TryParse(txtNumberOfHorizontalLines.Text, out temp);
				if (!result)
					return 0;	
				return temp;	
			} 
			set 
			{
				txtNumberOfHorizontalLines.Text = value.ToString(); 
			}
		}
		public Int32 GridLines_NumOfVerticalLines
		{ 
			get
			{
				int temp;
				bool result=Int32.TryParse(txtNumberOfVerticalLines.Text, out temp);
				if (!result)
					return 0;	
				return temp;
			} 
			set 
			{
				txtNumberOfVerticalLines.Text = value.ToString(); 
			}
		}
		public Boolean GridLines_IsVisible
		{ 
			get
			{
				// IsChecked is nullable, so comparing it with true turns both unchecked and
				// indeterminate (null) into false.
				return ( checkIsGridLinesVisible.IsChecked == true );
			} 
			set 
			{
				checkIsGridLinesVisible.IsChecked = value;
			}
		}
		public Boolean IsLogarithmic
		{ 
			get
			{
				return ( checkIsLogarithmic.IsChecked == true );
			} 
			set { checkIsLogarithmic.IsChecked = value; }
		}


		public void GetDataFromChart( ChartData chartData )
		{	
			GridLines_NumOfHorizontalLines	= chartData.GridLines_NumOfHorizontalLines;
			GridLines_NumOfVerticalLines	= chartData.GridLines_NumOfVerticalLines;
			GridLines_IsVisible				= chartData.GridLines_IsVisible;
            // The single logarithmic box maps only to the chart's X-axis flag.
            IsLogarithmic = chartData.IsXLogarithmic;
		}

		public void SetDataToChart( ref ChartData chartData )
		{	
			chartData.GridLines_NumOfHorizontalLines	= GridLines_NumOfHorizontalLines;
			chartData.GridLines_NumOfVerticalLines	    = GridLines_NumOfVerticalLines;
			chartData.GridLines_IsVisible				= GridLines_IsVisible;
            chartData.IsXLogarithmic                    = IsLogarithmic;
		}

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }

}
