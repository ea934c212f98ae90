/*
 * Runs either a statistics analysis or a step-response analysis on one data vector of a loaded
 * graph, and shows the result in a modal dialog. The user picks a vector in CBOX_Vector, which
 * Analysis_Base fills. CBOX_OfChart is then refilled with the charts of
 * LoadedGraphsData[GraphParent] that plot that vector. CBOX_AnalysisType picks the analysis.
 * CBOX_VectorRange picks which samples are used: the whole vector, the samples between the chart's
 * markers, or the samples inside the zoomed area. Marker and zoom limits are turned into sample
 * indexes by snapping to the nearest X values and then moving inward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows;
using SelneNia;
using GeneralServicesForTools;

namespace Charter
{
    /// <summary>
    /// Interaction logic for Analysis_Performance.xaml
    /// </summary>
    public partial class Analysis_Performance : UserControl, AnalysisUserControlInterface, IComponentConnector
    {
        /// <summary>
        /// Holds the GraphParent key and fills the data-source combo boxes for this control.
        /// </summary>
        private Analysis_Base m_Analysis_Base;
        private List<ComboBox> m_DataSourceComboLists;
        /// <summary>
        /// Static, so every instance shares it; it only chooses the language of the step-analysis
        /// text, and values other than 0 and 1 show nothing.
        /// </summary>
        public static int LangType = 0;

        ////////////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////////////
        #region Functions

        private void VectorAvg(List<double> vectorData, ref double vectorAvg, ref double sum)
        {
            // Returns both the sum and the mean through ref. An empty list gives 0/0, which is NaN
            // in double arithmetic.
            sum = 0;
            foreach (double d in vectorData)
            {
                sum += d;
            }
            vectorAvg = sum / vectorData.Count;
        }

        /// <summary>
        /// Square root of the mean of squares; for {3, 4} this is sqrt((9 + 16) / 2) ≈ 3.536.
        /// </summary>
        private double VectorRMS(List<double> vectorData)
        {
            double sum = 0;
            double rms = 0;

            foreach (double d in vectorData)
            {
                sum += Math.Pow(d, 2);
            }
            rms = Math.Sqrt(sum / vectorData.Count);
            return rms;
        }

        /// <summary>
        /// RMS of the deviations from avg, which is the population standard deviation; for {3, 4}
        /// with avg 3.5 this is sqrt((0.25 + 0.25) / 2) = 0.5.
        /// </summary>
        private double VectorAC_RMS(List<double> vectorData, double avg)
        {
            double sum = 0;
            double acRMS = 0;

            foreach (double d in vectorData)
            {
                sum += Math.Pow(d - avg, 2);
            }
            acRMS = Math.Sqrt(sum / vectorData.Count);
            return acRMS;
        }

        /// <summary>
        /// Gets the samples for the chosen range and shows the count, X limits, mean, RMS, AC RMS,
        /// extremes and spread in one dialog.
        /// </summary>
        private void CalculateStatistics()
        {
            double from, to;
            List<double> dataToProcess = GetSelectedRangeToHandle(out from, out to);
            // Null means no vector or chart is selected, the range combo has an unexpected index,
            // the markers are off, or the marker or zoom indexes are invalid.
            if (dataToProcess == null)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(10), MessBoxShowData.Instance.GetDataDescriptionByCode(88), EDialogTheme.INFO, "", "", false);
                return;
            }
            String show = "";

            // With fewer than two points only the count and X limits are shown; the count is
            // formatted with F03, so 1 appears as 1.000.
            if (dataToProcess.Count < 2)
            {
                show =
                     "Number of points:\t"
                    + dataToProcess.Count.ToString("F03")
                    + "\r\n" + "X axis minimum:\t"
                    + from.ToString("F03")
                    + "\r\n" + "X axis maximum:\t"
                    + to.ToString("F03")
                    + "\r\n" + "No information";
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(10), show, EDialogTheme.INFO, "", "", false);
                return;
            }

            //////////////////////////////////////////////////
            // We generate all the data
            double vectorAvg = 0;
            double sum = 0;
            VectorAvg(dataToProcess, ref vectorAvg, ref sum);
            double rms = VectorRMS(dataToProcess);
            double acRms = VectorAC_RMS(dataToProcess, vectorAvg);
            double max = dataToProcess.Max();
            double min = dataToProcess.Min();
            // Peak-to-peak spread of the selected samples.
            double tolerance = max - min;
            double tolerancePercentage = 0;
            // The percentage is relative to the mean and is skipped when the mean is zero to avoid
            // dividing by zero; with min 9, max 11 and mean 10 the spread is 2 and the percentage
            // is 20.
            if (vectorAvg != 0)
            {
                tolerancePercentage = tolerance / vectorAvg * 100;
            }
            show =
                "Number of points:\t"
                + dataToProcess.Count.ToString("F03")
                + "\r\nX axis minimum:\t"
                + from.ToString("F03")
                + "\r\nX axis maximum:\t"
                + to.ToString("F03")
                + "\r\nAverage:\t\t"
                + vectorAvg.ToString("F03")
                + "\r\nRMS:\t\t\t"
                + rms.ToString("F03")
                + "\r\nAC RMS:\t\t"
                + acRms.ToString("F03")
                + "\r\nMaximum:\t\t"
                + max.ToString("F03")
                + "\r\nMinimum:\t\t"
                + min.ToString("F03")
                + "\r\nTolerance:\t\t"
                + tolerance.ToString("F03")
                + "\r\n";
            if (vectorAvg == 0)
            {
                show += "Tolerance %:\t\tCan't calculate";
            }
            else
            {
                show += "Tolerance %:\t\t"
                + tolerancePercentage.ToString("F03");
            }
            SelneNia.ModalDialogHandler.Instance.ShowModalWindow(GeneralServicesForTools.MessBoxShowData.Instance.GetHeaderDescriptionByCode(10), show, SelneNia.EDialogTheme.INFO, "", "", false);
        }


        #endregion


        ////////////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////////////
        #region Interface implementation

        public string GraphParent
        {
            // Key into LoadedGraphsData that selects which loaded graph's charts are searched.
            get { return m_Analysis_Base.GraphParent; }
            set { m_Analysis_Base.GraphParent = value; }
        }

        public void SetDataSourceList()
        {
            // Only CBOX_Vector is in the list, so it is the only combo box Analysis_Base fills.
            m_Analysis_Base.SetDataSourceList(m_DataSourceComboLists);
        }

        #endregion


        ////////////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////////////
        #region Other events

        public Analysis_Performance()
        {
            InitializeComponent();

            m_Analysis_Base = new Analysis_Base();
            m_DataSourceComboLists = new List<System.Windows.Controls.ComboBox>();
            m_DataSourceComboLists.Add(CBOX_Vector);
        }


        private void CBOX_Vector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 returns early and leaves CBOX_OfChart as it was.
            if (CBOX_Vector.SelectedIndex == 0)
            {
                return;
            }
            ChartDataSource chartDataSource = GetSelectedChartDataSource();
            if (chartDataSource == null)
            {
                return;
            }
            // Cleared first so the list holds only charts that contain the newly selected vector.
            CBOX_OfChart.Items.Clear();
            // We look for the charts that contain the selected vector
            foreach (ChartData chart in LoadedGraphsData.Instance[GraphParent].ChartDataList)
            {
                bool contains = false;
                foreach (ChartDataSource source in chart.ChartLines)
                {
                    // Charts are matched by vector title, not by object identity.
                    if (source.Title == chartDataSource.Title)
                    {
                        contains = true;
                        break;
                    }
                }
                if (contains)
                {
                    ComboBoxItem CBOX_Item = new ComboBoxItem();
                    CBOX_Item.Content = chart;
                    CBOX_OfChart.Items.Add(CBOX_Item);
                }
                CBOX_OfChart.SelectedIndex = 0;
            }
        }


        /// <summary>
        /// Returns null when nothing is selected or the selected item's content is not a
        /// ChartDataSource.
        /// </summary>
        private ChartDataSource GetSelectedChartDataSource()
        {
            ComboBoxItem comboBoxItem = CBOX_Vector.SelectedItem as ComboBoxItem;
            if (comboBoxItem == null)
            {
                return null;
            }
            ChartDataSource chartDataSource = comboBoxItem.Content as ChartDataSource;
            if (chartDataSource == null)
            {
                return null;
            }
            return chartDataSource;
        }


        private ChartData GetSelectedChart()
        {
            ComboBoxItem comboBoxItem = CBOX_OfChart.SelectedItem as ComboBoxItem;
            if (comboBoxItem == null)
            {
                return null;
            }
            ChartData chartData = comboBoxItem.Content as ChartData;
            if (chartData == null)
            {
                return null;
            }
            return chartData;
        }

        private void BTN_Analyze_Click(object sender, RoutedEventArgs e)
        {
            // Index 0 runs statistics, index 1 runs the step analysis, and any other index does
            // nothing.
            switch (CBOX_AnalysisType.SelectedIndex)
            {
                case 0:
                    CalculateStatistics();
                    break;
                case 1:
                    CalculateStep();
                    break;
                default:
                    break;
            }
        }

        private void CBOX_AnalysisType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The step analysis works only on the marker range, so items 0 and 2 are disabled and
            // item 1 is forced. Other analysis types re-enable them and reset to the whole range.
            // The null check covers the handler firing before CBOX_VectorRange has been created.
            if (CBOX_AnalysisType.SelectedIndex == 1)
            {
                if (CBOX_VectorRange == null)
                {
                    return;
                }
                ComboBoxItem tempCBOXItem = CBOX_VectorRange.Items[0] as ComboBoxItem;
                tempCBOXItem.IsEnabled = false;
                tempCBOXItem = CBOX_VectorRange.Items[2] as ComboBoxItem;
                tempCBOXItem.IsEnabled = false;
                CBOX_VectorRange.SelectedIndex = 1;
            }
            else
            {
                if (CBOX_VectorRange == null)
                {
                    return;
                }
                ComboBoxItem tempCBOXItem = CBOX_VectorRange.Items[0] as ComboBoxItem;
                tempCBOXItem.IsEnabled = true;
                tempCBOXItem = CBOX_VectorRange.Items[2] as ComboBoxItem;
                tempCBOXItem.IsEnabled = true;
                CBOX_VectorRange.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Treats the samples between the vertical markers as a step response and estimates step
        /// size, peak time, overshoot, damping and bandwidth from them.
        /// </summary>
        private void CalculateStep()
        {
            ChartDataSource chartDataSource = GetSelectedChartDataSource();
            if (chartDataSource == null)
            {
                return;
            }
            ChartData chart = GetSelectedChart();
            if (chart == null)
            {
                return;
            }
            // Needs vertical markers because MajorX and MinorX are read as the start and end of
            // the step.
            if (chart.GraphMarkerData.MarkersType != ZedGraph.GraphMarkersType.Vertical)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(33), MessBoxShowData.Instance.GetDataDescriptionByCode(89), EDialogTheme.INFO, "", "", false);
                return;
            }
            // Analysing the X-axis vector against itself is refused.
            if (chartDataSource.Title == chart.ChartXAxis.Title)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(33), MessBoxShowData.Instance.GetDataDescriptionByCode(90), EDialogTheme.INFO, "", "", false);
                return;
            }

            // We get the range to work with
            int ixstart = 0;
            int ixend = 0;
            // MajorX is used as the lower limit and MinorX as the upper one; if the markers lie in
            // the other order, ixstart ends up above ixend and the range is rejected below.
            GetVerticalMarkersRangeIndexes(chart.ChartXAxis.Data, chart.GraphMarkerData.MajorX, chart.GraphMarkerData.MinorX, out ixstart, out ixend);
            // The indexes can fall outside the data after the inward snapping, or cross when both
            // markers sit between the same two samples.
            if (ixstart < 0 || ixstart >= chart.ChartXAxis.Data.Count || ixend < 0 || ixend >= chart.ChartXAxis.Data.Count || ixstart > ixend)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(33), MessBoxShowData.Instance.GetDataDescriptionByCode(91), EDialogTheme.INFO, "", "", false);
                return;
            }
            // GetRange takes ixend - ixstart + 1 items, so both ends are included. The Y vector is
            // sliced with the X indexes, so it must be at least as long as the X axis.
            List<double> selectedX = chart.ChartXAxis.Data.GetRange(ixstart, ixend - ixstart + 1);
            List<double> selctedY = chartDataSource.Data.GetRange(ixstart, ixend - ixstart + 1);

            // Some protection
            if (selectedX.Count == 0 || selctedY.Count == 0)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(33), MessBoxShowData.Instance.GetDataDescriptionByCode(91), EDialogTheme.INFO, "", "", false);
                return;
            }

            // We calculate the desired data
            double xStart = chart.ChartXAxis.Data[ixstart];
            double xEnd = chart.ChartXAxis.Data[ixend];
            double yStart = chartDataSource.Data[ixstart];
            double yEnd = chartDataSource.Data[ixend];

            double max = selctedY.Max();
            // IndexOf returns the first occurrence of the maximum, so the peak time is measured to
            // the earliest peak sample.
            int ixMax = selctedY.IndexOf(max);
            double xMaxValue = selectedX[ixMax];
            double peakTime = xMaxValue - xStart;
            double stepSize = yEnd - yStart;
            // The peak must be larger in magnitude than the final value; otherwise there is no
            // overshoot to measure.
            if (Math.Abs(max) <= Math.Abs(yEnd))
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(33), MessBoxShowData.Instance.GetDataDescriptionByCode(92), EDialogTheme.INFO, "", "", false);
                return;
            }
            double overshoot = 0;
            double overshootPercent = 0;
            // A zero step size cannot be used to normalise the overshoot.
            if (yEnd != yStart)
            {
                // Overshoot as a fraction of the step; with yStart 0, yEnd 1 and max 1.2 it is
                // 0.2, which is 20 %.
                overshoot = Math.Abs((max - yEnd) / stepSize);
                overshootPercent = overshoot * 100;
            }
            else
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(33), MessBoxShowData.Instance.GetDataDescriptionByCode(93), EDialogTheme.INFO, "", "", false);
                return;
            }
            // Math.Log of 0, possible only in the case of exact equality, gives negative infinity,
            // and the damping then becomes NaN.
            double logOvershootSquared = Math.Log(overshoot) * Math.Log(overshoot);
            // Second-order damping from overshoot, ζ = sqrt(ln²(OS) / (ln²(OS) + π²)), with π
            // taken as 3.1416. For OS 0.2, ln² ≈ 2.590, so ζ = sqrt(2.590 / 12.460) ≈ 0.456.
            double damping = Math.Sqrt(logOvershootSquared / (logOvershootSquared + Math.Pow(3.1416, 2)));
            double bandwidth = 0;
            if (peakTime != 0)
            {
                // Computes 1 / (2·Tp) divided by sqrt(1 − ζ²); Tp 0.1 s and ζ 0.456 give about
                // 5.62 Hz. A peak time of zero leaves it at 0.
                bandwidth = 1 / (2 * peakTime * Math.Sqrt(1 - Math.Pow(damping, 2)));
            }

            // The units are always written as seconds and Hz; only the labels change with
            // LangType.
            if (LangType == 0)
            {
                string show = "Start time:\t" + xStart.ToString("F06") +
                        " seconds\r\n" + "End time:\t" + xEnd.ToString("F06") +
                        " seconds\r\n" + "Step size:\t" + stepSize.ToString("F06") +
                        "\r\n" + "Peak time:\t" + peakTime.ToString("F06") +
                        " seconds\r\n" + "Overshoot:\t" + overshootPercent.ToString("F06") +
                        " %\r\n" + "Damping:\t" + damping.ToString("F06") +
                        "\r\n" + "Bandwidth:\t" + bandwidth.ToString("F06") +
                        "Hz";
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(10), show, EDialogTheme.INFO, "", "", false);
            }
            else if (LangType == 1)
            {
                string show = "开始时间:\t" + xStart.ToString("F06") +
                        " seconds\r\n" + "结束时间:\t" + xEnd.ToString("F06") +
                        " seconds\r\n" + "上升尺寸:\t" + stepSize.ToString("F06") +
                        "\r\n" + "峰值时间:\t" + peakTime.ToString("F06") +
                        " seconds\r\n" + "过冲百分比:\t" + overshootPercent.ToString("F06") +
                        " %\r\n" + "阻尼:\t" + damping.ToString("F06") +
                        "\r\n" + "带宽:\t" + bandwidth.ToString("F06") +
                        "Hz";
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(10), show, EDialogTheme.INFO, "", "", false);
            }
        }

        /// <summary>
        /// Finds the sample nearest each limit and moves it inward, so the start index is the first
        /// sample at or above lowerLimit and the end index is the last at or below upperLimit. With
        /// data {0, 1, 2, 3}, limits 1.4 and 2.4 give indexes 2 and 2. Limits 1.6 and 1.8 give 2
        /// and 1, a crossed range that callers reject. On equal distances Aggregate keeps the later
        /// value, and IndexOf then returns that value's first position. An empty list makes
        /// Aggregate throw.
        /// </summary>
        private void GetVerticalMarkersRangeIndexes(List<double> data, double lowerLimit, double upperLimit, out int startingIndex, out int endingIndex)
        {
            double nearest = 0;
            nearest = data.Aggregate((x, y) => Math.Abs(x - lowerLimit) < Math.Abs(y - lowerLimit) ? x : y);
            startingIndex = data.IndexOf(nearest);
            // Moving one sample right can give data.Count, which callers treat as out of range.
            if (nearest < lowerLimit)
            {
                startingIndex += 1;
                if (startingIndex >= 0 && startingIndex < data.Count)
                {
                    nearest = data[startingIndex];
                }
            }

            nearest = data.Aggregate((x, y) => Math.Abs(x - upperLimit) < Math.Abs(y - upperLimit) ? x : y);
            endingIndex = data.IndexOf(nearest);
            // Moving one sample left can give −1, which callers likewise reject.
            if (nearest > upperLimit)
            {
                endingIndex -= 1;
                if (endingIndex >= 0 && endingIndex < data.Count)
                {
                    nearest = data[endingIndex];
                }
            }
        }

        /// <summary>
        /// Returns the source samples between the chart's markers. It shows a message and returns
        /// null when there are no markers, and returns null when the snapped indexes are invalid.
        /// </summary>
        private List<double> GetVerticalMarkersRange(ChartData selectedChartData, ChartDataSource selectedDataSource, out int startingIndex, out int endingIndex, out double startingX, out double endingX)
        {
            startingIndex = 0;
            endingIndex = 0;
            List<double> selectedDataSourceDataToHandle = null;
            double nearXVal = 0;
            // Defaults to the first and last X values, which are kept when the markers are off.
            startingX = selectedChartData.ChartXAxis.Data[0];
            endingX = selectedChartData.ChartXAxis.Data[selectedChartData.ChartXAxis.Data.Count - 1];
            if (selectedChartData.GraphMarkerData != null && selectedChartData.GraphMarkerData.MarkersType != ZedGraph.GraphMarkersType.None)
            {
                GetVerticalMarkersRangeIndexes(selectedChartData.ChartXAxis.Data, selectedChartData.GraphMarkerData.MajorX, selectedChartData.GraphMarkerData.MinorX, out startingIndex, out endingIndex);
                // The reported limits are the marker positions, not the X values of the snapped
                // samples.
                startingX = selectedChartData.GraphMarkerData.MajorX;
                endingX = selectedChartData.GraphMarkerData.MinorX;
                // Indexes are checked against the source vector's length, since that is the list
                // being sliced.
                if (startingIndex < 0 || startingIndex >= selectedDataSource.Data.Count || endingIndex < 0 || endingIndex >= selectedDataSource.Data.Count || startingIndex > endingIndex)
                {
                    return selectedDataSourceDataToHandle;
                }
                selectedDataSourceDataToHandle = selectedDataSource.Data.GetRange(startingIndex, endingIndex - startingIndex + 1);

                if (selectedDataSourceDataToHandle.Count == 0)
                {
                    double rangeCenter = (selectedChartData.GraphMarkerData.MinorX - selectedChartData.GraphMarkerData.MajorX) / 2;
                    rangeCenter += selectedChartData.GraphMarkerData.MajorX;
                    nearXVal = selectedChartData.ChartXAxis.Data.Aggregate((x, y) => Math.Abs(x - rangeCenter) < Math.Abs(y - rangeCenter) ? x : y);
                    int nearXValIx = selectedChartData.ChartXAxis.Data.IndexOf(nearXVal);
                    if (nearXVal >= selectedChartData.GraphMarkerData.MajorX && nearXVal <= selectedChartData.GraphMarkerData.MinorX)
                    {
                        selectedDataSourceDataToHandle.Add(selectedDataSource.Data[nearXValIx]);
                    }
                    else
                    {
                        if (selectedDataSourceDataToHandle.Count == 1)
                        {
                            selectedDataSourceDataToHandle.Clear();
                        }
                    }
                }
            }
            else
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(10), MessBoxShowData.Instance.GetDataDescriptionByCode(86), EDialogTheme.INFO, "", "", false);
            }
            return selectedDataSourceDataToHandle;
        }

        /// <summary>
        /// Same as the marker range, but bounded by the left and right edges of the chart's zoom
        /// rectangle, and with no message when the range is invalid.
        /// </summary>
        private List<double> GetDisplayedRange(ChartData selectedChartData, ChartDataSource selectedDataSource, out double startingX, out double endingX)
        {
            int startingIndex = 0;
            int endingIndex = 0;
            List<double> selectedDataSourceDataToHandle = null;
            double nearXVal = 0;
            startingX = selectedChartData.ChartXAxis.Data[0];
            endingX = selectedChartData.ChartXAxis.Data[selectedChartData.ChartXAxis.Data.Count - 1];
            GetVerticalMarkersRangeIndexes(selectedChartData.ChartXAxis.Data, selectedChartData.ChartZoomRect.Left, selectedChartData.ChartZoomRect.Right, out startingIndex, out endingIndex);
            // Reports the zoom edges as the X limits rather than sample values.
            startingX = selectedChartData.ChartZoomRect.Left;
            endingX = selectedChartData.ChartZoomRect.Right;
            if (startingIndex < 0 || startingIndex >= selectedDataSource.Data.Count || endingIndex < 0 || endingIndex >= selectedDataSource.Data.Count || startingIndex > endingIndex)
            {
                return selectedDataSourceDataToHandle;
            }
            selectedDataSourceDataToHandle = selectedDataSource.Data.GetRange(startingIndex, endingIndex - startingIndex + 1);
            if ((selectedDataSourceDataToHandle.Count == 0))
            {
                double rangeCenter = (selectedChartData.ChartZoomRect.Right - selectedChartData.ChartZoomRect.Left) / 2;
                rangeCenter += selectedChartData.ChartZoomRect.Left;
                nearXVal = selectedChartData.ChartXAxis.Data.Aggregate((x, y) => Math.Abs(x - rangeCenter) < Math.Abs(y - rangeCenter) ? x : y);
                int nearXValIx = selectedChartData.ChartXAxis.Data.IndexOf(nearXVal);
                if (nearXVal >= selectedChartData.ChartZoomRect.Left && nearXVal <= selectedChartData.ChartZoomRect.Right)
                {
                    selectedDataSourceDataToHandle.Add(selectedDataSource.Data[nearXValIx]);
                }
            }
            return selectedDataSourceDataToHandle;
        }


        /// <summary>
        /// Resolves the selected vector and chart, then picks the samples according to
        /// CBOX_VectorRange. It returns null if either selection is missing.
        /// </summary>
        private List<double> GetSelectedRangeToHandle(out double startingX, out double endingX)
        {
            startingX = 0;
            endingX = 0;
            int startingIndex = 0;
            int endingIndex = 0;
            ChartDataSource selectedDataSource = GetSelectedChartDataSource();
            if (selectedDataSource == null)
            {
                return null;
            }
            ChartData selectedChartData = GetSelectedChart();
            if (selectedChartData == null)
            {
                return null;
            }

            List<double> selectedDataSourceDataToHandle = null;
            // Defaults to the full X-axis span, which case 0 keeps.
            startingX = selectedChartData.ChartXAxis.Data[0];
            endingX = selectedChartData.ChartXAxis.Data[selectedChartData.ChartXAxis.Data.Count - 1];
            switch (CBOX_VectorRange.SelectedIndex)
            {
                case 0: // Whole range
                    // Returns the source's own list rather than a copy, so callers must only read
                    // it.
                    selectedDataSourceDataToHandle = selectedDataSource.Data;
                    break;
                case 1: // Markers range
                    selectedDataSourceDataToHandle = GetVerticalMarkersRange(selectedChartData, selectedDataSource, out startingIndex, out endingIndex, out startingX, out endingX);
                    break;
                case 2: // What is displayed
                    selectedDataSourceDataToHandle = GetDisplayedRange(selectedChartData, selectedDataSource, out startingX, out endingX);
                    break;
                default:
                    // An unexpected index shows a message and returns null, after which
                    // CalculateStatistics shows a second message.
                    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(10), MessBoxShowData.Instance.GetDataDescriptionByCode(87), EDialogTheme.INFO, "", "", false);
                    break;
            }
            return selectedDataSourceDataToHandle;
        }

        #endregion
    }
}
