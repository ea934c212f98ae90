/*
 * Presents Start, Pause, Stop, Abort and Resume buttons for a test run, and tracks in two flags
 * whether a run is active and whether it is paused. Each button handler first updates those flags.
 * It then calls EnableControls so that only the buttons valid for the new state can be used, and
 * only afterwards raises its public event, so subscribers see the buttons already switched. The
 * owner calls TestEnded when a run finishes on its own, which returns the buttons to the idle
 * layout.
 */
using System.Windows;
using System.Windows.Controls;
using GeneralServicesForTools;

namespace PtpPerformanceLib
{
    /// <summary>
    /// Interaction logic for PerformTests_TestRunning.xaml
    /// </summary>
    public partial class PerformTests_TestRunning : UserControl
    {
        public event SimpleEvent BTN_Start_ClickEvent;
        public event SimpleEvent BTN_Pause_ClickEvent;
        public event SimpleEvent BTN_Stop_ClickEvent;
        public event SimpleEvent BTN_Abort_ClickEvent;
        public event SimpleEvent BTN_Resume_ClickEvent;


        /// <summary>
        /// Set by Start and cleared by Stop, Abort and TestEnded; whenever it is false,
        /// EnableControls picks the idle layout whatever m_IsPaused holds.
        /// </summary>
        bool m_IsRunning;
        /// <summary>
        /// Only matters while m_IsRunning is true; Stop and Abort leave it as it is, and Start
        /// clears it again.
        /// </summary>
        bool m_IsPaused;



        public PerformTests_TestRunning()
        {
            InitializeComponent();

            m_IsRunning = false;
            m_IsPaused = false;            
        }


        //First Time Click.
        private void BTN_Start_Click(object sender, RoutedEventArgs e)
        {
            m_IsRunning = true;
            m_IsPaused = false;
            // Passing the control's current IsEnabled keeps its overall enabled state and only
            // rearranges which buttons are enabled.
            EnableControls(this.IsEnabled);

            if (BTN_Start_ClickEvent != null)
            {
                SimpleEvent_EventArgs eventArgs = new SimpleEvent_EventArgs();
                BTN_Start_ClickEvent(this, eventArgs);
            }
        }

        private void BTN_Pause_Click(object sender, RoutedEventArgs e)
        {
            m_IsPaused = true;
            EnableControls(this.IsEnabled);
            if (BTN_Pause_ClickEvent != null)
            {
                SimpleEvent_EventArgs eventArgs = new SimpleEvent_EventArgs();
                BTN_Pause_ClickEvent(this, eventArgs);
            }
        }

        private void BTN_Stop_Click(object sender, RoutedEventArgs e)
        {
            m_IsRunning = false;
            EnableControls(this.IsEnabled);
            if (BTN_Stop_ClickEvent != null)
            {
                SimpleEvent_EventArgs eventArgs = new SimpleEvent_EventArgs();
                BTN_Stop_ClickEvent(this, eventArgs);
            }
        }

        private void BTN_Abort_Click(object sender, RoutedEventArgs e)
        {
            m_IsRunning = false;
            EnableControls(this.IsEnabled);
            if (BTN_Abort_ClickEvent != null)
            {
                SimpleEvent_EventArgs eventArgs = new SimpleEvent_EventArgs();
                BTN_Abort_ClickEvent(this, eventArgs);
            }
        }

        private void BTN_Resume_Click(object sender, RoutedEventArgs e)
        {
            m_IsPaused = false;
            EnableControls(this.IsEnabled);
            if (BTN_Resume_ClickEvent != null)
            {
                SimpleEvent_EventArgs eventArgs = new SimpleEvent_EventArgs();
                BTN_Resume_ClickEvent(this, eventArgs);
            }
        }

        public void TestEnded()
        {
            m_IsRunning = false;
            EnableControls(this.IsEnabled);
        }

        public void EnableControls(bool isEnable)
        {
            this.IsEnabled = isEnable;

            // With isEnable true the three layouts are: idle, only Start; running, Pause, Stop and
            // Abort; paused, Stop, Abort and Resume. With isEnable false, every button in the
            // chosen layout gets the opposite value.
            if (m_IsRunning == false)
            {
                BTN_Start.IsEnabled = isEnable;
                BTN_Pause.IsEnabled = !isEnable;
                BTN_Stop.IsEnabled = !isEnable;
                BTN_Abort.IsEnabled = !isEnable;
                BTN_Resume.IsEnabled = !isEnable;
            }
            else if (m_IsPaused == false)
            {
                BTN_Start.IsEnabled = !isEnable;
                BTN_Pause.IsEnabled = isEnable;
                BTN_Stop.IsEnabled = isEnable;
                BTN_Abort.IsEnabled = isEnable;
                BTN_Resume.IsEnabled = !isEnable;
            }
            else if (m_IsPaused == true)
            {
                BTN_Start.IsEnabled = !isEnable;
                BTN_Pause.IsEnabled = !isEnable;
                BTN_Stop.IsEnabled = isEnable;
                BTN_Abort.IsEnabled = isEnable;
                BTN_Resume.IsEnabled = isEnable;
            }    
   
        }
    }
}
