/*
 * The common body of the loop "control" sub-pages (CurrentControl, VelocityControl,
 * PositionControl): the loop's gains, plus the run sequence the containers drive. A recording
 * start in the host's graphic viewer (RecStartGivenEventHandler) asks the container to write the
 * motion sub-page (DownloadMotionEvent); when that ends the container calls Continue(), which
 * starts the motion (Begin) and asks for the display data (DownloadDisplayEvent). A download that
 * no run asked for (Apply on a sub-page), or that follows a run whose motion download failed
 * (MotionDownloadFailed), starts nothing.
 */
using System.Windows.Controls;
using GeneralServicesForTools;
using GeneralServicesWithCommunication;

namespace TuningLib
{
    public class LoopControlView : LoopParametersView
    {
        public event SimpleEvent DownloadMotionEvent;
        public event SimpleEvent DownloadDisplayEvent;
        public event SimpleEvent StopRecordingEvent;

        private SendOneMessage m_SendOneMessage;
        private bool m_IsMotionDownloadAsked;

        public LoopControlView()
        {
            m_SendOneMessage = new SendOneMessage();
            m_SendOneMessage.ErrorEvent += (sender, e) =>
            {
                if (StopRecordingEvent != null)
                    StopRecordingEvent(this, new SimpleEvent_EventArgs());
                ErrorEventHandler(sender, e);
            };
        }

        public void RecStartGivenEventHandler()
        {
            m_IsMotionDownloadAsked = true;
            if (DownloadMotionEvent != null)
                DownloadMotionEvent(this, new SimpleEvent_EventArgs());
        }

        public void Continue()
        {
            if (!m_IsMotionDownloadAsked)
                return;
            m_IsMotionDownloadAsked = false;
            m_SendOneMessage.SendMessage(CommandAxis, "Begin");
            if (DownloadDisplayEvent != null)
                DownloadDisplayEvent(this, new SimpleEvent_EventArgs());
        }

        public void MotionDownloadFailed()
        {
            m_IsMotionDownloadAsked = false;
        }
    }

    public class CurrentControl : LoopControlView
    {
        /// <summary>The current command type combo of Current_Motion, shown here too.</summary>
        public ComboBox CBOX_CurrentCommandType { get; set; }

        public CurrentControl()
        {
            AddTextBox("CurrGain", "Current loop gain");
            AddTextBox("CurrKi", "Current loop integral gain");
            AddTextBox("CurrLimMode", "Current limit mode");
            AddTextBox("PeakCL", "Peak current limit");
        }
    }

    public class VelocityControl : LoopControlView
    {
        public ComboBox CBOX_VelocityCommandType { get; set; }

        public VelocityControl()
        {
            AddTextBox("VelGain", "Velocity loop gain");
            AddTextBox("VelKi", "Velocity loop integral gain");
            AddTextBox("MaxVel", "Maximal velocity");
            AddTextBox("MaxAcc", "Maximal acceleration");
        }
    }

    public class PositionControl : LoopControlView
    {
        public ComboBox CBOX_PositionCommandType { get; set; }

        public PositionControl()
        {
            AddTextBox("PosGain", "Position loop gain");
            AddTextBox("PosKi", "Position loop integral gain");
            AddTextBox("MaxPosErr", "Maximal position error");
            AddTextBox("InTargetTol", "In-target tolerance");
        }
    }

    /// <summary>
    /// The command of the current test: injection type, amplitude and frequency.
    /// </summary>
    public class Current_Motion : LoopParametersView
    {
        public ComboBox CBOX_CurrentCommandType;

        public Current_Motion()
        {
            CBOX_CurrentCommandType = AddComboBox("InjectType", "Current command type", "0 - None", "1 - Step", "2 - Sine", "3 - Square");
            AddTextBox("InjectCurrAmp", "Current amplitude");
            AddTextBox("InjectFreq", "Frequency");
        }
    }

    /// <summary>
    /// The motion of the velocity test: mode, speed, acceleration and deceleration.
    /// </summary>
    public class Velocity_Motion : LoopParametersView
    {
        public ComboBox CBOX_VelocityCommandType;

        public Velocity_Motion()
        {
            CBOX_VelocityCommandType = AddComboBox("MotionMode", "Velocity command type", "0 - Jog", "1 - Point to point", "2 - Repetitive");
            AddTextBox("Speed", "Speed");
            AddTextBox("Accel", "Acceleration");
            AddTextBox("Deceleration", "Deceleration");
        }
    }

    /// <summary>
    /// The motion of the position test: mode, relative target, speed and acceleration.
    /// </summary>
    public class Position_Motion : LoopParametersView
    {
        public ComboBox CBOX_PositionCommandType;

        public Position_Motion()
        {
            CBOX_PositionCommandType = AddComboBox("MotionMode", "Position command type", "0 - Jog", "1 - Point to point", "2 - Repetitive");
            AddTextBox("RelTrgt", "Relative target");
            AddTextBox("Speed", "Speed");
            AddTextBox("Accel", "Acceleration");
            AddTextBox("Deceleration", "Deceleration");
        }
    }

    /// <summary>
    /// The loop's filter rows, built by FilterGroupeHandler (filterType 1 current, 2 velocity,
    /// 3 position); the filter definition array holds three filters of five slots. Edits mark the
    /// page changed, and Apply writes the edited ones as on the other sub-pages.
    /// </summary>
    public class FiltersView : LoopParametersView
    {
        private const int NUMBER_OF_FILTERS = 3;
        private int m_FilterType;
        private Canvas[] m_FilterCanvases = new Canvas[NUMBER_OF_FILTERS];
        private FilterGroupeHandler m_FilterGroupeHandler = new FilterGroupeHandler();

        public FiltersView(int filterType)
        {
            m_FilterType = filterType;
            for (int i = 0; i < NUMBER_OF_FILTERS; i++)
            {
                m_FilterCanvases[i] = new Canvas { Height = 60, Width = 560 };
                AddElement(m_FilterCanvases[i]);
            }
        }

        protected override void InitCommandList()
        {
            base.InitCommandList();
            for (int i = 0; i < NUMBER_OF_FILTERS; i++)
            {
                m_FilterGroupeHandler.BuidFilterControlsGroupe(ref m_CommandsList, ref m_CommandStringToControl,
                    TextBox_KeyUp,
                    (sender, e) => { m_FilterGroupeHandler.SelectionChangedHandler((ComboBox)sender); MarkChanged(); },
                    (sender, e) => { ((Control)sender).Foreground = System.Windows.Media.Brushes.RoyalBlue; MarkChanged(); },
                    m_FilterCanvases[i], i + 1, m_FilterType);
            }
        }
    }

    public class Current_Filters : FiltersView
    {
        public Current_Filters() : base(1) { }
    }

    public class Velocity_Filters : FiltersView
    {
        public Velocity_Filters() : base(2) { }
    }

    /// <summary>
    /// Automatic gain (inertia) statuses: on/off and status words.
    /// </summary>
    public class Inertia_Statuses : LoopParametersView
    {
        public Inertia_Statuses()
        {
            AddTextBox("AutoGOn", "Automatic gain on");
            AddTextBox("AutoGStatus[15]", "Estimated inertia");
            AddTextBox("AutoGStatus[22]", "Status 22");
            AddTextBox("AutoGStatus[23]", "Status 23");
            AddTextBox("AutoGStatus[24]", "Status 24");
            AddTextBox("AutoGStatus[25]", "Status 25");
            AddTextBox("AutoGStatus[26]", "Status 26");
        }
    }

    public class Inertia_Modes : LoopParametersView
    {
        public Inertia_Modes()
        {
            AddComboBox("AutoGMode", "Automatic gain mode", "0 - Off", "1 - Estimate", "2 - Estimate and adapt");
        }
    }

    public class Inertia_Configuration : LoopParametersView
    {
        public Inertia_Configuration()
        {
            AddTextBox("AutoGKt", "Torque constant");
            AddTextBox("AutoGJm", "Motor inertia");
            AddTextBox("AutoGMinLen", "Minimal motion length");
        }
    }

    /// <summary>
    /// The gains of the three loops on one page (the point-to-point motion page's loop tab).
    /// </summary>
    public class LoopParams : LoopParametersView
    {
        public LoopParams()
        {
            AddTextBox("CurrGain", "Current loop gain");
            AddTextBox("CurrKi", "Current loop integral gain");
            AddTextBox("VelGain", "Velocity loop gain");
            AddTextBox("VelKi", "Velocity loop integral gain");
            AddTextBox("PosGain", "Position loop gain");
            AddTextBox("PosKi", "Position loop integral gain");
        }
    }
}
