/*
 * Turns a measured frequency-response gain graph into tuning values for a servo axis and sends
 * them to the controller. Marker events from the graph fill in notch-filter frequency, depth and
 * width and keep the graph's curves. The bandwidth button then fits a straight line of gain
 * against log10 frequency over the marked range and derives a plant gain, an inertia ratio and
 * suggested position and velocity gains from it. The filter buttons build command strings for the
 * axis and send them. The copy button writes the chosen estimates into a numbered parameter set
 * through a downloader. When the control loads it uploads the values registered by Connect, and
 * the control stays disabled until that upload ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ZedGraph;
using GeneralServicesForTools;
using SelneNia;
using System.Windows.Threading;
using System.Windows.Media;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;

using MathNet.Numerics.LinearAlgebra.Double;
using Control = System.Windows.Controls.Control;
using UIDataControlsInteractionWithController;
using System.IO;
using Microsoft.Win32;
using StatusesLibrary;



namespace IdentificationLib
{
    public partial class  Ident_Auto_Design : UserControl 
    {
        /// <summary>
        /// Curves taken from the gain graph at the last accepted marker event; the bandwidth fit
        /// reads its points from these.
        /// </summary>
        private CurveList m_AllGraphCurves;
        /// <summary>
        /// Command names for the upload started on load, filled by InitCommandList.
        /// </summary>
        private List<string> m_CommandsList;
        private Dictionary<string, Control> m_CommandStringToControl;
        /// <summary>
        /// Upper-cased parameter names for one parameter set, in the same order as the keys of the
        /// dictionary below; rebuilt by StartStatusesReading.
        /// </summary>
        private List<string> m_StautsCommandsList;
        private Dictionary<string, Control> m_StatusCommandStringToControl;
        private SimpleStatusHandler m_SimpleStatusHandler;
        private string m_Axis;
        /// <summary>
        /// Per-curve values where the major marker crosses each curve; the set-selection combo
        /// index picks an entry, and the same index is used in the minor list.
        /// </summary>
        private List<double> m_MajorMarkerCurvsCrossPoints;
        private List<double> m_MinorMarkerCurvsCrossPoints;
        private DataControlsUploader m_DataControlsUploader;

        public Ident_Auto_Design()
        {
            // KtJm and ENC_res are hidden right after the XAML is built.
            InitializeComponent();

            KtJm.Visibility = System.Windows.Visibility.Hidden;

            ENC_res.Visibility = Visibility.Hidden;

            m_SimpleStatusHandler = new SimpleStatusHandler("StatusesEmbeddedInTools");

            // The last saved bandwidth is restored; any failure reading the setting falls back to
            // 0.
            double lastUsedDesiredBandwidth;
            try
            {
                lastUsedDesiredBandwidth = SettingsHandler.Instance.GetDoubleSettingsData("Ident_Auto_Design_DesiredBandwidth");
            }
            catch
            {
                lastUsedDesiredBandwidth = 0;
            }
            TBOX_DesiredBandwidth.Text = lastUsedDesiredBandwidth.ToString();
            // Kt is displayed through a factor of 2^16 (65536) and Jm, below, through 2^24
            // (16777216), used with the DivideByFactor and DuplicateByFactor modes.
            GeneralServices.MessageHandlingInstructions doubleNumbersInstractions = new GeneralServices.MessageHandlingInstructions(Math.Pow(2, 16), GeneralServices.MessageHandlingInstructionsFactorTypes.DivideByFactor, Math.Pow(2, 16), GeneralServices.MessageHandlingInstructionsFactorTypes.DuplicateByFactor, "");
            TBOX_Kt.DataContext = doubleNumbersInstractions;
            doubleNumbersInstractions = new GeneralServices.MessageHandlingInstructions(Math.Pow(2, 24), GeneralServices.MessageHandlingInstructionsFactorTypes.DivideByFactor, Math.Pow(2, 24), GeneralServices.MessageHandlingInstructionsFactorTypes.DuplicateByFactor, "");
            TBOX_Jm.DataContext = doubleNumbersInstractions;

            // One uploader serves every load; its end event re-enables the control that
            // StartUploadingData disabled.
            m_DataControlsUploader = new DataControlsUploader();
            m_DataControlsUploader.UploadingEndedEvent += new SimpleEvent(UploadEndedEventHandler);
            m_DataControlsUploader.ErrorEvent += new SimpleEvent(ErrorEventHandler);
        }

        #region external functions and arguments classes
        /// <summary>
        /// Builds the command lists that the load-time upload uses, so it needs to run before that
        /// upload reads them.
        /// </summary>
        public void Connect()
        {
            InitCommandList();
        }
        
        public void Disconnect()
        {
            Close();
        }

        /// <summary>
        /// Saves the bandwidth only when the box is not empty, so an empty box leaves the
        /// previously saved value in place.
        /// </summary>
        public void Close()
        {
            if (TBOX_DesiredBandwidth.Text != "")
            {
                SettingsHandler.Instance.SetSettingsData("Ident_Auto_Design_DesiredBandwidth", TBOX_DesiredBandwidth.Text);
            }
        }

        
        public class FrequencyVectorPair
	    {
                public double Frequency;
                public double One;
            
                public FrequencyVectorPair(double frequency, double one)
	            {
                    Frequency = frequency;
                    One = one;
	            }
	    }
        #endregion
        
        #region  helper functions

        /// <summary>
        /// Registers the three controller commands with their text boxes;
        /// Services.AddToMessagesList fills both the list and the dictionary through ref.
        /// </summary>
        private void InitCommandList()
        {
            m_CommandsList = new List<string> { };
            m_CommandStringToControl = new Dictionary<string, Control> { };

            Services dataControlsInteractionWithControllerServices = new Services();
            dataControlsInteractionWithControllerServices.AddToMessagesList("AutoGKt", TBOX_Kt, false, ref m_CommandsList, ref m_CommandStringToControl);
            dataControlsInteractionWithControllerServices.AddToMessagesList("AutoGJm", TBOX_Jm, false, ref m_CommandsList, ref m_CommandStringToControl);
            dataControlsInteractionWithControllerServices.AddToMessagesList("EncRes", TBOX_EncRes, false, ref m_CommandsList, ref m_CommandStringToControl);
        }

        /// <summary>
        /// Builds keys such as "POSGAIN[2]" for setIndex 2. The list and the dictionary receive the
        /// same four strings, and each call replaces both objects.
        /// </summary>
        private void StartStatusesReading(int setIndex)
        {
            m_StatusCommandStringToControl = new Dictionary<string, Control> { };
            m_StatusCommandStringToControl.Add( ("PosGain[" + setIndex.ToString() + "]").ToUpper(), TBOX_ContPosGain );
            m_StatusCommandStringToControl.Add(( "VelGain[" + setIndex.ToString() + "]").ToUpper(), TBOX_ContVelGain );
            m_StatusCommandStringToControl.Add(( "VelKi[" + setIndex.ToString() + "]").ToUpper(), TBOX_ContVelKi );
            m_StatusCommandStringToControl.Add(( "AccFFW[" + setIndex.ToString() + "]").ToUpper(), TBOX_ContAccFFGain );

            m_StautsCommandsList = new List<string>();
            m_StautsCommandsList.Add(("PosGain[" + setIndex.ToString() + "]").ToUpper() );
            m_StautsCommandsList.Add(( "VelGain[" + setIndex.ToString() + "]").ToUpper() );
            m_StautsCommandsList.Add(( "VelKi[" + setIndex.ToString() + "]").ToUpper() );
            m_StautsCommandsList.Add(( "AccFFW[" + setIndex.ToString() + "]").ToUpper() );
        }

        public void CurrentMarkerDataChanged(object sender, MarkersDeltaChanged_EventArgs e)
        {
            //no display if the current graph is not gain
            CANVAS_AutoDesign.IsEnabled = false;
            // The canvas is disabled first, so it stays disabled when the sender is not a graph
            // wrapper, its title lacks "Gain", or its markers are not amplitude-time markers.
            SynoFen.ZedGraphWrapper originZedGraphWrap = sender as SynoFen.ZedGraphWrapper;
            if (originZedGraphWrap == null)
                return;
            if (!originZedGraphWrap.GraphTitle.Contains("Gain"))
                return;
            if (originZedGraphWrap.GraphMarkerData.MarkersType != GraphMarkersType.AmplitudeTimeMarker)
                return;

            CANVAS_AutoDesign.IsEnabled = true;
            // A null event leaves the canvas enabled but changes none of the values.
            if (e == null)
                return;

            CBOX_VibrationSuppretionSelectSetToMark.Items.Clear();
            for (int i = 0; i < e.MajorMarkerCurvsCrossPoints.Count; i++)
                CBOX_VibrationSuppretionSelectSetToMark.Items.Add((i + 1).ToString());
            // Setting SelectedIndex raises SelectionChanged before the cross-point fields are
            // replaced below, so the depth is recalculated explicitly once they are stored.
            CBOX_VibrationSuppretionSelectSetToMark.SelectedIndex = 0;

            CBOX_AutomaticTuningOfNotchFilterSelectSetToMark.Items.Clear();
            for (int i = 0; i < e.MajorMarkerCurvsCrossPoints.Count; i++)
                CBOX_AutomaticTuningOfNotchFilterSelectSetToMark.Items.Add((i+1).ToString());
            CBOX_AutomaticTuningOfNotchFilterSelectSetToMark.SelectedIndex = 0;

            double frequency = e.MajorLocation.X;
            TBOX_FrequencyRangeStart.Text = frequency.ToString("F02");
            frequency = e.MinorLocation.X;
            TBOX_FrequencyRangeEnd.Text = frequency.ToString("F02");

            // Keeps the curves for BTN_DesiredBandwidth_Click, which can only fit after at least
            // one accepted marker event.
            m_AllGraphCurves = originZedGraphWrap.GetAllCurves();

            //enable all controls
            CBOX_VibrationSuppretionSelectSetToMark.IsEnabled = true;
            TBOX_VibrationSuppretionFilterFrequency.IsEnabled = true;
            TBOX_VibrationSuppretionFilterDepth.IsEnabled = true;
            TBOX_VibrationSuppretionFilterWidth.IsEnabled = true;
            BTN_CalculateVibrationSuppressionFilter.IsEnabled = true;
            CBOX_AutomaticTuningOfNotchFilterSelectSetToMark.IsEnabled = true;
            TBOX_CurrentCommandFilterFrequency.IsEnabled = true;
            TBOX_CurrentCommandFilterDepth.IsEnabled = true;
            TBOX_CurrentCommandFilterWidth.IsEnabled = true;
            BTN_CalculateCurrentCommandFilter.IsEnabled = true;

            //take the major marker frequency as the filter frequency
            double resonanceFrequency;
            resonanceFrequency = e.MajorLocation.X;
            resonanceFrequency = Math.Abs(resonanceFrequency);
            TBOX_VibrationSuppretionFilterFrequency.Text = resonanceFrequency.ToString("F02");
            TBOX_CurrentCommandFilterFrequency.Text = resonanceFrequency.ToString("F02");
            m_MajorMarkerCurvsCrossPoints = e.MajorMarkerCurvsCrossPoints;
            m_MinorMarkerCurvsCrossPoints = e.MinorMarkerCurvsCrossPoints;

            // Runs after both cross-point lists are stored so the depth uses this event's values.
            CalculateDepth();

            // The width is twice the marker spacing; for example, a major marker at 120 Hz and a
            // minor marker at 100 Hz give 40.00.
            double SPOSPT2WIDTH = Math.Abs((e.MajorLocation.X - e.MinorLocation.X) * 2);
            TBOX_VibrationSuppretionFilterWidth.Text = (Math.Abs(SPOSPT2WIDTH)).ToString("F02");
            TBOX_CurrentCommandFilterWidth.Text = (Math.Abs(SPOSPT2WIDTH)).ToString("F02");
        }


        /// <summary>
        /// For each set combo, depth is |major[i] - minor[i]| at the selected index; for example,
        /// -20 and -35 give 15.00. If the minor list is empty, the depth is just |major[i]|. The
        /// index is checked only against the major list.
        /// </summary>
        private void CalculateDepth()
        {
            int posSelectedIndex = CBOX_VibrationSuppretionSelectSetToMark.SelectedIndex;
            int velCurrentSelectedIndex = CBOX_AutomaticTuningOfNotchFilterSelectSetToMark.SelectedIndex;
            if (posSelectedIndex >= 0 && posSelectedIndex < m_MajorMarkerCurvsCrossPoints.Count)
            {
                double posDepth = 0;
                if (m_MajorMarkerCurvsCrossPoints.Count != 0)
                    posDepth = m_MajorMarkerCurvsCrossPoints[posSelectedIndex];
                if (m_MinorMarkerCurvsCrossPoints.Count != 0)
                    posDepth -= m_MinorMarkerCurvsCrossPoints[posSelectedIndex];
                posDepth = Math.Abs(posDepth);
                TBOX_VibrationSuppretionFilterDepth.Text = posDepth.ToString("F02");
            }
            if (velCurrentSelectedIndex >= 0 && velCurrentSelectedIndex < m_MajorMarkerCurvsCrossPoints.Count)
            {
                double velCurrentDepth = 0;
                if (m_MajorMarkerCurvsCrossPoints.Count != 0)
                    velCurrentDepth = m_MajorMarkerCurvsCrossPoints[velCurrentSelectedIndex];
                if (m_MinorMarkerCurvsCrossPoints.Count != 0)
                    velCurrentDepth -= m_MinorMarkerCurvsCrossPoints[velCurrentSelectedIndex];
                velCurrentDepth = Math.Abs(velCurrentDepth);
                TBOX_CurrentCommandFilterDepth.Text = velCurrentDepth.ToString("F02");
            }
        }

        /// <summary>
        /// Builds the n×2 least-squares design matrix: column 0 holds each point's X (log10
        /// frequency from GetPointsRange) and column 1 holds 1, so the fit yields a slope and an
        /// intercept.
        /// </summary>
        private MathNet.Numerics.LinearAlgebra.Double.DenseMatrix GetFreqVect(List<PointPair> allCurvesRange)
        {
            MathNet.Numerics.LinearAlgebra.Double.DenseMatrix returnedMatrix = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(allCurvesRange.Count, 2);
            for (int i = 0; i < allCurvesRange.Count; i++)
            {
                PointPair p = allCurvesRange[i];
                returnedMatrix[i, 0] = p.X;
                returnedMatrix[i, 1] = 1;
            }
            return returnedMatrix;
        }

        /// <summary>
        /// Solves the normal equations (AᵀA)⁻¹Aᵀy, giving a 2×1 result with the slope in [0,0] and
        /// the intercept in [1,0]. For points (1, -20) and (2, -60) the result is slope -40 and
        /// intercept 20. AᵀA is singular when every X is equal, which the caller rejects
        /// beforehand.
        /// </summary>
        private MathNet.Numerics.LinearAlgebra.Matrix<double> DuplicateMatrices(MathNet.Numerics.LinearAlgebra.Double.DenseVector gainVect, MathNet.Numerics.LinearAlgebra.Double.DenseMatrix freqVect)
        {
            MathNet.Numerics.LinearAlgebra.Matrix<double> t = freqVect.Transpose();
            MathNet.Numerics.LinearAlgebra.Matrix<double> multipliedMatrix = t * freqVect;
            MathNet.Numerics.LinearAlgebra.Matrix<double> invertedMatrix = multipliedMatrix.Inverse();
            MathNet.Numerics.LinearAlgebra.Matrix<double> duplicatedMatrix = invertedMatrix * t;
            MathNet.Numerics.LinearAlgebra.Matrix<double> Ft = gainVect.ToColumnMatrix();
            duplicatedMatrix *= Ft;
            return duplicatedMatrix;
        }

        /// <summary>
        /// Returns the Y values in the same order as the rows of GetFreqVect.
        /// </summary>
        private MathNet.Numerics.LinearAlgebra.Double.DenseVector GetRangeGain(List<PointPair> allCurvesRange)
        {
            MathNet.Numerics.LinearAlgebra.Double.DenseVector returnedMatrix = new MathNet.Numerics.LinearAlgebra.Double.DenseVector(allCurvesRange.Count);
            for (int i = 0; i < allCurvesRange.Count; i++)
            {
                PointPair p = allCurvesRange[i];
                returnedMatrix[i] = p.Y;
            }
            return returnedMatrix;
        }

        /// <summary>
        /// Cuts the points between two frequencies and replaces each X with its log10, so X must be
        /// positive for a finite result. The index shifts assume X rises along the list. Because
        /// GetRange takes endIndex - startIndex items, the point at the end index is left out. With
        /// X = 10,20,30,40,50, start 22 and end 47, the start index goes 1 to 2, the end index goes
        /// 4 to 3, and only 30 is returned.
        /// </summary>
        private List<PointPair> GetPointsRange(CurveItem curve, double freqStart, double freqEnd)
        {
            // Populate POINTPAIR LIST
            PointPairList points = (PointPairList)curve.Points;
            //Get the point in the scope nerest to freqStart
            PointPair nerestPointStart = points.Aggregate((a, b) => Math.Abs(a.X - freqStart) < Math.Abs(b.X - freqStart) ? a : b);
            // If the nearest point lies below the start, the next point is used so the range
            // begins inside it.
            int startIndex = points.IndexOf(nerestPointStart);
            if (nerestPointStart.X < freqStart)
                startIndex++;
            //Get the point in the scope nerest to freqEnd
            PointPair nerestPointEnd = points.Aggregate((a, b) => Math.Abs(a.X - freqEnd) < Math.Abs(b.X - freqEnd) ? a : b);
            int endIndex = points.IndexOf(nerestPointEnd);
            if (nerestPointEnd.X > freqEnd)
                endIndex--;

            int startGetRange = 0;
            int rangeCount = 0;
            // A reversed range, where start is after end, is taken from the lower index.
            if (endIndex > startIndex)
            {
                startGetRange = startIndex;
                rangeCount = endIndex - startIndex;
            }
            else
            {
                startGetRange = endIndex;
                rangeCount = startIndex - endIndex;
            }

            //Get the range of the points requied
            List<PointPair> allCurvesPointsRange = points.GetRange(startGetRange, rangeCount);
            List<PointPair> allCurvesLogPointsRange = new List<PointPair>();
            foreach (PointPair pair in allCurvesPointsRange)
            {
                PointPair pairLog = new PointPair(Math.Log10(pair.X), pair.Y);
                allCurvesLogPointsRange.Add(pairLog);
            }
            return allCurvesLogPointsRange;
        }

        #endregion

        #region Calculation functions

        private void BTN_DesiredBandwidth_Click(object sender, RoutedEventArgs e)
        {
            double freqStart = 0, freqEnd = 0;
            try
            {
                // GetDoubleNumber throws on bad text, and the handler then returns without
                // calculating.
                freqStart = Services.GetDoubleNumber(TBOX_FrequencyRangeStart.Text, "Frequency range start", true);
                freqEnd = Services.GetDoubleNumber(TBOX_FrequencyRangeEnd.Text, "Frequency range end", true);
            }
            catch
            {
                return;
            }

            List<PointPair> allCurvesRange = new List<PointPair>();
            for (int i = 0; i < m_AllGraphCurves.Count; i++)
            {
                List<PointPair> curveRange = GetPointsRange(m_AllGraphCurves[i], freqStart, freqEnd);
                allCurvesRange.AddRange(curveRange);
            }
            // Points from every curve are merged and sorted by log-frequency before fitting.
            allCurvesRange.Sort((a, b) => a.X.CompareTo(b.X));
            // No points, or all points at one frequency, would make the matrix inversion singular,
            // so the fit is skipped.
            if (allCurvesRange.Count == 0 || allCurvesRange[0].X == allCurvesRange[allCurvesRange.Count - 1].X)
                return;


            DenseVector RangeGain = GetRangeGain(allCurvesRange);
            DenseMatrix freqVectArr = GetFreqVect(allCurvesRange);

            MathNet.Numerics.LinearAlgebra.Matrix<double> gainArr = DuplicateMatrices(RangeGain, freqVectArr);
            // The fitted slope must lie between -45 and -35 per decade of frequency; any other
            // slope shows an error with the value and stops.
            if (gainArr[0, 0] < -45 || gainArr[0, 0] > -35)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16), MessBoxShowData.Instance.GetDataDescriptionByCode(127) + gainArr[0, 0].ToString(), SelneNia.EDialogTheme.ERROR);
                return;
            }
            // The intercept is treated as decibels: for intercept 20, 10^(20/20) = 10, times (2π)²
            // ≈ 39.478, gives Kl ≈ 394.78, shown as 395.
            double Kl = Math.Pow((2 * Math.PI), 2) * Math.Pow(10, (gainArr[1, 0] / 20));
            if (Kl == 0)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16), MessBoxShowData.Instance.GetDataDescriptionByCode(128), SelneNia.EDialogTheme.ERROR);
                return;
            }
            // Adding 0.5 before the int cast rounds positive values to the nearest integer.
            TBOX_AutoIdenEstimatedGain.Text = ((int)(Kl + 0.5)).ToString();
            
            // Jm is read after the gain is displayed, so the estimated gain appears even when Jm
            // is invalid or zero.
            double Jm;
            try
            {
                Jm = Services.GetDoubleNumber(TBOX_Jm.Text, "Jm", true);
            }
            catch
            {
                return;
            }
            if (Jm == 0)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(16), MessBoxShowData.Instance.GetDataDescriptionByCode(129), SelneNia.EDialogTheme.ERROR);
                return;
            }
            
            double Kt = 0;
            double wb = 0;
            double encRes = 1;
            try
            {
                Kt = Services.GetDoubleNumber(TBOX_Kt.Text, "Kt", true);
                wb = Services.GetDoubleNumber(TBOX_DesiredBandwidth.Text, "Desired bandwidth", true);
                encRes = Services.GetDoubleNumber(TBOX_EncRes.Text, "Encoder resolution", true);
            }
            catch
            {
                return;
            }

            // Combines Kt (scaled by 0.001), 1/Kl, 1/Jm and encoder counts per radian; 1 is
            // subtracted and the result is shown in percent.
            double JRATIO = ((Kt * 0.001 * (1 / Kl) * (1 / Jm) * (encRes / (2 * Math.PI))) - 1) * 100;
            TBOX_AutoIdenEstimatedJRAT.Text = ((int)(JRATIO + 0.5)).ToString();
            
            // For a bandwidth of 50: PGAIN = 157.08 → 157, and VKI below = 31.4 → 31.
            double PGAIN = wb * Math.PI;
            TBOX_EstPosGain.Text = ((int)(PGAIN + 0.5)).ToString();
            // The velocity gain scales the bandwidth by 2^16·2π and divides by Kl, so a larger
            // plant gain gives a smaller velocity gain; the feed-forward gain divides 2^22 by Kl.
            double VGAIN = wb * (1 << 16) * 2 * Math.PI / Kl;
            TBOX_EstVelGain.Text = ((int)(VGAIN + 0.5)).ToString();
            double VKI = wb * 0.2 * Math.PI;
            TBOX_EstVelKi.Text = ((int)(VKI + 0.5)).ToString();
            double ACCFF = Math.Pow(2, 22) / Kl;
            TBOX_EstAccFFGain.Text = ((int)(ACCFF + 0.5)).ToString();
        }
        #endregion

        #region Commands senders

        /// <summary>
        /// m_Axis is set before the combo index changes, so the SelectionChanged handler it may
        /// trigger sees a non-null axis and starts the status handler. If an index is already
        /// selected, the lists come from the earlier selection change.
        /// </summary>
        public string Axis 
        {
            get
            {
                return m_Axis;
            }
            set
            {
                m_Axis = value;
                m_SimpleStatusHandler.Axis = value;

                if (CBOX_AutoUpdateParametersSetNo.SelectedIndex < 0)
                    CBOX_AutoUpdateParametersSetNo.SelectedIndex = 0;

                m_SimpleStatusHandler.Start(m_StautsCommandsList, m_StatusCommandStringToControl);
            }
        }

        /// <summary>
        /// Frequency and width are sent ×100 and truncated (123.456 → 12345); depth is rounded
        /// (14.6 → 15). Every command is prefixed with Axis and ends with a carriage return, and
        /// Calcfilters is sent last after the filter definition. A null Axis concatenates as an
        /// empty string.
        /// </summary>
        private void BTN_CalculateCurrentCommandFilter_Click(object sender, RoutedEventArgs e)
        {
            double freq, depth, width;
            try
            {
                freq = Services.GetDoubleNumber(TBOX_CurrentCommandFilterFrequency.Text, "Current command filter frequency", true);
                depth = Services.GetDoubleNumber(TBOX_CurrentCommandFilterDepth.Text, "Current command filter depth", true);
                width = Services.GetDoubleNumber(TBOX_CurrentCommandFilterWidth.Text, "Current command filter width", true);
            }
            catch
            {
                return;
            }

            List<string> commandList = new List<string>();
            commandList.Add(Axis + "VelFiltOn[2]=1" + '\r');
            commandList.Add(Axis + "VelFiltDef[6]=8" + '\r');
            commandList.Add(Axis + "VelFiltDef[7]=" + (int)(freq * 100) + '\r');
            commandList.Add(Axis + "VelFiltDef[8]=" + (int)(depth + 0.5) + '\r');
            commandList.Add(Axis + "VelFiltDef[9]=" + (int)(width * 100) + '\r');
            commandList.Add(Axis + "Calcfilters" + '\r');

            SendFilterCalculation sendCommandRequest = new SendFilterCalculation();
            sendCommandRequest.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            sendCommandRequest.SendEndedEvent += new GeneralServicesForTools.SimpleEvent(FilterCalculationCommandsSendEndedEventHandler);
            sendCommandRequest.Send(commandList);
        }

        /// <summary>
        /// Same scheme as the current-command filter, but it writes the PosFiltOn/PosFiltDef slots.
        /// </summary>
        private void BTN_CalculateVibrationSuppressionFilter_Click(object sender, RoutedEventArgs e)
        {
            double filterFreq, filterDepth, filterWidth;
            try
            {
                filterFreq = Services.GetDoubleNumber(TBOX_VibrationSuppretionFilterFrequency.Text, "Current command filter frequency", true);
                filterDepth = Services.GetDoubleNumber(TBOX_VibrationSuppretionFilterDepth.Text, "Current command filter depth", true);
                filterWidth = Services.GetDoubleNumber(TBOX_VibrationSuppretionFilterWidth.Text, "Current command filter width", true);
            }
            catch
            {
                return;
            }

            List<string> commandList = new List<string>();
            commandList.Add(Axis + "PosFiltOn[1]=1" + '\r');
            commandList.Add(Axis + "PosFiltDef[1]=8" + '\r');
            commandList.Add(Axis + "PosFiltDef[2]=" + (int)(filterFreq * 100) + '\r');
            commandList.Add(Axis + "PosFiltDef[3]=" + (int)(filterDepth + 0.5) + '\r');
            commandList.Add(Axis + "PosFiltDef[4]=" + (int)(filterWidth * 100) + '\r');
            commandList.Add(Axis + "Calcfilters" + '\r');

            SendFilterCalculation sendCommandRequest = new SendFilterCalculation();
            sendCommandRequest.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            sendCommandRequest.SendEndedEvent += new GeneralServicesForTools.SimpleEvent(FilterCalculationCommandsSendEndedEventHandler);
            sendCommandRequest.Send(commandList);
        }

        /// <summary>
        /// Errors raised by the uploader, the downloader and the command senders all arrive here
        /// and produce no action.
        /// </summary>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
        }

        #region upload
        
        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Dispatcher.Invoke runs the colour change on the UI thread that owns the text boxes.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    TBOX_ContPosGain.Foreground = Brushes.DarkBlue;
                    TBOX_ContVelGain.Foreground = Brushes.DarkBlue;
                    TBOX_ContVelKi.Foreground = Brushes.DarkBlue;
                    TBOX_ContAccFFGain.Foreground = Brushes.DarkBlue;
                }
            ));
        }
        #endregion

        private void FilterCalculationCommandsSendEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
        }

        /// <summary>
        /// Copies each checked estimate into its controller box. The status lists are then rebuilt
        /// for the chosen set and those four boxes are downloaded, with axis "A" used when none is
        /// set.
        /// </summary>
        private void BTN_CopyParametersToController_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)CHECK_PosGain.IsChecked)
                this.TBOX_ContPosGain.Text = TBOX_EstPosGain.Text;
            if ((bool)CHECK_VelGain.IsChecked)
                this.TBOX_ContVelGain.Text = TBOX_EstVelGain.Text;
            if ((bool)CHECK_VelKI.IsChecked)
                this.TBOX_ContVelKi.Text = TBOX_EstVelKi.Text;
            if ((bool)CHECK_AccFFGain.IsChecked)
                this.TBOX_ContAccFFGain.Text = TBOX_EstAccFFGain.Text;

            int autoUpdateParametersSetNo = CBOX_AutoUpdateParametersSetNo.SelectedIndex;
            // Combo index 0 maps to set 1.
            StartStatusesReading(autoUpdateParametersSetNo + 1);  //sets are numbered from 1 through 5

            DataControlsDownloader dataControlsDownloader = new DataControlsDownloader();
            dataControlsDownloader.DownloadingEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            dataControlsDownloader.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            dataControlsDownloader.StartDownloading(m_StautsCommandsList, m_StatusCommandStringToControl, String.IsNullOrEmpty(m_Axis) ? "A" : m_Axis);
        }
        #endregion

       /// <summary>
       /// Rebuilds the set's parameter names on each selection; the status handler restarts only
       /// after Axis has been assigned.
       /// </summary>
       private void CBOX_AutoUpdateParametersSetNo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int autoUpdateParametersSetNo = CBOX_AutoUpdateParametersSetNo.SelectedIndex;
            StartStatusesReading(autoUpdateParametersSetNo + 1);  //sets are numbered from 1 through 5
            if (m_Axis != null)
                m_SimpleStatusHandler.Start(m_StautsCommandsList, m_StatusCommandStringToControl);
        }

        /// <summary>
        /// Both set combos skip the depth calculation until a marker event has supplied cross
        /// points.
        /// </summary>
        private void CBOX_VibrationSuppretionSelectSetToMark_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_MajorMarkerCurvsCrossPoints == null || m_MajorMarkerCurvsCrossPoints.Count == 0)
                return;
            CalculateDepth();
        }

        private void CBOX_AutomaticTuningOfNotchFilterSelectSetToMark_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_MajorMarkerCurvsCrossPoints == null || m_MajorMarkerCurvsCrossPoints.Count == 0)
                return;
            CalculateDepth();
        }

       

        #region upload
        
        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Re-enables the control on the UI thread when the upload finishes.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.IsEnabled = true;
                }
            ));
        }

        /// <summary>
        /// The control is disabled on the UI thread before the upload starts, and axis "A" is used
        /// when none has been assigned.
        /// </summary>
        private void StartUploadingData()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.IsEnabled = false;
                }
            ));
            string axis = m_Axis;
            if (axis == null || axis == "")
                axis = "A";
            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, axis);
        }
        #endregion

        /// <summary>
        /// Every Loaded event starts a new upload of the registered commands.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            StartUploadingData();
        }
    }
}
