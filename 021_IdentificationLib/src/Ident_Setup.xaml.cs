/*
 * Moves identification setup and protection values between the page's text boxes and
 * GeneralSetupData and ProtectionsData objects. The Set methods write each field with ToString,
 * and the Get methods parse each box back through Services, returning null when any field fails.
 * Saving and loading are left to whoever subscribes to the two events; the page itself only raises
 * them.
 */
namespace IdentificationLib
{
    using System.Windows;
    using UIDataControlsInteractionWithController;

    /// <summary>
    /// Setup page of the identification: edits the general setup (GeneralSetupData) and the
    /// protections (ProtectionsData); its save and load buttons raise the events the host page
    /// handles with the .ais file.
    /// </summary>
    public partial class Ident_Setup : System.Windows.Controls.UserControl
    {
        public event GeneralServicesForTools.SimpleEvent SaveSetupDataEvent;
        public event GeneralServicesForTools.SimpleEvent LoadSetupDataEvent;

        public Ident_Setup()
        {
            // The boxes exist only after InitializeComponent, so the defaults from the two data
            // constructors are written after it.
            this.InitializeComponent();
            SetSetupData(new GeneralSetupData());
            SetProtectionsData(new ProtectionsData());
        }

        private void BTN_SaveSetupAndExcitationTable_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the click does nothing.
            if (SaveSetupDataEvent != null)
            {
                SaveSetupDataEvent(this, new GeneralServicesForTools.SimpleEvent_EventArgs());
            }
        }

        private void BTN_LoadSetupAndExcitationTable_Click(object sender, RoutedEventArgs e)
        {
            if (LoadSetupDataEvent != null)
            {
                LoadSetupDataEvent(this, new GeneralServicesForTools.SimpleEvent_EventArgs());
            }
        }

        /// <summary>
        /// Returns null when a value does not parse (the parser has told the user).
        /// </summary>
        public GeneralSetupData GetSetupData()
        {
            GeneralSetupData setupData = new GeneralSetupData();
            try
            {
                // Fields are parsed in order; the first one that throws skips the rest and the
                // partly filled object is discarded by the catch.
                setupData.BiasToAddToExcitation = Services.GetDoubleNumber(TBOX_BiasToAddToExcitation.Text, "Bias to add to excitation", true);
                setupData.NumberOfPeriodsToAnalyze = Services.GetIntNumber(TBOX_NumberOfPeriodsToAnalyze.Text, "Number of periods to analyze", true);
                setupData.NumberOfPoitsPerPeriod = Services.GetIntNumber(TBOX_NumberOfPoitsPerPeriod.Text, "Number of points per period", true);
                setupData.EstimationType = Services.GetIntNumber(TBOX_EstimationType.Text, "Estimation type", true);
                setupData.OpenLoopExtractingType = Services.GetIntNumber(TBOX_OpenLoopExtractingType.Text, "Open loop extracting type", true);
                // Maximal and minimal amplitude are not compared here; AmplitudeValidation applies
                // the minimum then the maximum, so crossed limits end at the maximum.
                setupData.MaximalExcitationAmplitude = Services.GetIntNumber(TBOX_MaximalExcitationAmplitude.Text, "Maximal excitation amplitude", true);
                setupData.MinimalExcitationAmplitude = Services.GetIntNumber(TBOX_MinimalExcitationAmplitude.Text, "Minimal excitation amplitude", true);
            }
            catch
            {
                // The catch takes any exception, so callers must check for null before using the
                // result.
                return null;
            }
            return setupData;
        }

        public void SetSetupData(GeneralSetupData setupData)
        {
            // Plain ToString uses the current culture, so a bias of 0.5 may appear as 0,5
            // depending on the culture's decimal separator.
            TBOX_BiasToAddToExcitation.Text = setupData.BiasToAddToExcitation.ToString();
            TBOX_NumberOfPeriodsToAnalyze.Text = setupData.NumberOfPeriodsToAnalyze.ToString();
            TBOX_NumberOfPoitsPerPeriod.Text = setupData.NumberOfPoitsPerPeriod.ToString();
            TBOX_EstimationType.Text = setupData.EstimationType.ToString();
            TBOX_OpenLoopExtractingType.Text = setupData.OpenLoopExtractingType.ToString();
            TBOX_MaximalExcitationAmplitude.Text = setupData.MaximalExcitationAmplitude.ToString();
            TBOX_MinimalExcitationAmplitude.Text = setupData.MinimalExcitationAmplitude.ToString();
        }

        /// <summary>
        /// Returns null when a value does not parse (the parser has told the user).
        /// </summary>
        public ProtectionsData GetProtectionsData()
        {
            ProtectionsData protectionsData = new ProtectionsData();
            try
            {
                // Same order rule as GetSetupData: a failing box stops the parse of the ones after
                // it.
                protectionsData.MinimalOutputAmplitude = Services.GetDoubleNumber(TBOX_MinimalOutputAmplitude.Text, "Minimal output amplitude", true);
                protectionsData.MaximalOutputAmplitude = Services.GetDoubleNumber(TBOX_MaximalOutputAmplitude.Text, "Maximal output amplitude", true);
                protectionsData.MaximalPositionError = Services.GetDoubleNumber(TBOX_MaximalPositionError.Text, "Maximal position error", true);
            }
            catch
            {
                // As with the setup data, a null result means at least one box did not parse.
                return null;
            }
            return protectionsData;
        }

        public void SetProtectionsData(ProtectionsData protectionsData)
        {
            // Writes the protection defaults 0, 1000000 and 100000 when called from the
            // constructor.
            TBOX_MinimalOutputAmplitude.Text = protectionsData.MinimalOutputAmplitude.ToString();
            TBOX_MaximalOutputAmplitude.Text = protectionsData.MaximalOutputAmplitude.ToString();
            TBOX_MaximalPositionError.Text = protectionsData.MaximalPositionError.ToString();
        }
    }
}
