/*
 * Builds a parameter page from label and mnemonic pairs. Each pair becomes a labelled text box,
 * and the mnemonic list and box list stay index-aligned, so the command list, the offline load and
 * each subclass's par.txt order all match by position. Connect and Cancel read the controller's
 * values into the boxes through DataControlsUploader. Apply and Begin write them back through
 * DataControlsDownloader, and Begin starts motion only after that write ends. Typing marks the
 * page as changed; finished uploads, Apply downloads, Connect, Disconnect and offline loads clear
 * the mark. Errors from every helper leave through one ErrorEvent.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GeneralServices;
using GeneralServicesForTools;
using UIDataControlsInteractionWithController;

namespace MotionLib
{
    /// <summary>
    /// Shared body of the plain motion pages (Gearing, Jogging, PTP, PulseDirection): one text box
    /// per controller parameter, uploaded on Connect and Cancel, downloaded on Apply, loaded from
    /// the offline parameter file through the page's PcSuiteData\par.txt section, as Homing does;
    /// and the Motor On / Motor Off / Begin / Stop / Abort buttons of MotionGeneralServices and
    /// MoveHandling.
    /// </summary>
    public class MotionParametersPage : UserControl, SubToolInterface, CynevexPageCommunicationInterface
    {
        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;

        /// <summary>
        /// Section name handed to OffLineParameters.Read, which matches the line "#[" + section +
        /// "]" in par.txt.
        /// </summary>
        private readonly string m_ParSection;
        private readonly int m_MotionMode;
        /// <summary>
        /// Index-aligned with m_TextBoxes: entry i is the mnemonic for box i. InitCommandList and
        /// BTN_OffLine_Click both rely on this pairing.
        /// </summary>
        private readonly List<string> m_Mnemonics = new List<string>();
        private readonly List<TextBox> m_TextBoxes = new List<TextBox>();
        private List<string> m_CommandsList;
        private Dictionary<string, Control> m_CommandStringToControl;
        private readonly DataControlsUploader m_DataControlsUploader;
        private readonly MotionGeneralServices m_MotionGeneralServices;
        /// <summary>
        /// True when the boxes match what was last uploaded, downloaded or loaded. A key typed in a
        /// box sets it false, so IsDataChanged reports true.
        /// </summary>
        private bool m_IsCanExitTool = true;
        private string m_Axis;

        /// <param name="parSection">The par.txt section name, e.g. "PTP".</param>
        /// <param name="motionMode">The MotionMode the Begin button starts.</param>
        /// <param name="parameters">Label and mnemonic pairs, in par.txt order.</param>
        protected MotionParametersPage(string parSection, int motionMode, params string[] parameters)
        {
            m_ParSection = parSection;
            m_MotionMode = motionMode;
            StackPanel panel = new StackPanel();
            // Pairs are read two at a time and a trailing unpaired string is dropped. For example,
            // PTP's 16 strings give 8 rows, and a 7-string array would give 3.
            for (int i = 0; i + 1 < parameters.Length; i += 2)
            {
                StackPanel row = new StackPanel { Orientation = Orientation.Horizontal };
                row.Children.Add(new Label { Content = parameters[i], Width = 180 });
                TextBox textBox = new TextBox { Width = 120 };
                textBox.KeyUp += TextBox_KeyUp;
                row.Children.Add(textBox);
                panel.Children.Add(row);
                m_Mnemonics.Add(parameters[i + 1]);
                m_TextBoxes.Add(textBox);
            }
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal };
            // The lambdas read m_MotionGeneralServices when clicked, not when built, so its
            // assignment further down is in place before any click.
            AddButton(buttons, "Motor On", () => m_MotionGeneralServices.MotorOn(Axis));
            AddButton(buttons, "Motor Off", () => m_MotionGeneralServices.MotorOff(Axis));
            AddButton(buttons, "Begin", Begin);
            AddButton(buttons, "Stop", () => m_MotionGeneralServices.Stop(Axis));
            AddButton(buttons, "Abort", () => m_MotionGeneralServices.Abort(Axis));
            panel.Children.Add(buttons);
            Content = panel;

            m_DataControlsUploader = new DataControlsUploader();
            m_DataControlsUploader.UploadingEndedEvent += UploadEndedEventHandler;
            m_DataControlsUploader.ErrorEvent += ErrorEventHandler;
            m_MotionGeneralServices = new MotionGeneralServices();
            m_MotionGeneralServices.ErrorEvent += ErrorEventHandler;
            // Built here too, so Disconnect, Cancel and Apply have non-null lists even if Connect
            // has not yet found a connection.
            InitCommandList();
        }

        private static void AddButton(Panel panel, string text, Action action)
        {
            Button button = new Button { Content = text, Margin = new Thickness(2), MinWidth = 70 };
            button.Click += (s, e) => action();
            panel.Children.Add(button);
        }

        private void InitCommandList()
        {
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();
            Services services = new Services();
            for (int i = 0; i < m_Mnemonics.Count; i++)
            {
                // Each box is registered under its mnemonic, so uploads and downloads can move
                // values between the box and the controller by name.
                services.AddToMessagesList(m_Mnemonics[i], m_TextBoxes[i], false, ref m_CommandsList, ref m_CommandStringToControl);
            }
        }

        /// <summary>
        /// Writes the page's values, then sets the motion mode, turns the motor on and begins.
        /// </summary>
        private void Begin()
        {
            // A new MoveHandling and downloader are made on every click; each one's handlers live
            // only as long as that click's run.
            MoveHandling moveHandling = new MoveHandling();
            moveHandling.ErrorEvent += ErrorEventHandler;
            DataControlsDownloader downloader = new DataControlsDownloader();
            // Motion starts only from the download-ended event, so the controller already holds
            // the page's values when Start is called with the page's mode.
            downloader.DownloadingEndedEvent += (s, e) => moveHandling.Start(Axis, m_MotionMode);
            downloader.ErrorEvent += ErrorEventHandler;
            downloader.StartDownloading(m_CommandsList, m_CommandStringToControl, Axis);
        }

        public string Axis
        {
            // Falls back to "A" when no axis was set, so commands always carry an axis name.
            get { return string.IsNullOrEmpty(m_Axis) ? "A" : m_Axis; }
            set
            {
                // An empty value is ignored and does not trigger a reconnect.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                m_Axis = value;
                // Changing the axis re-reads the boxes from the controller for the new axis.
                Connect();
            }
        }

        public int MoreData { get; set; }

        public void Connect()
        {
            // Looks up the connection at the current index. With none, the boxes keep their
            // contents and the change mark is left as it is.
            Communication.CommHandler handler = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
            if (handler == null)
            {
                return;
            }
            // Rebuilds the lists before each upload, so the maps point at this page's boxes
            // afresh.
            InitCommandList();
            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, Axis);
            m_IsCanExitTool = true;
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            // Empties the boxes first, then stops the uploader; the change mark is cleared because
            // nothing is left to apply.
            new DataControlsClear().StartClear(m_CommandsList, m_CommandStringToControl);
            m_DataControlsUploader.Disconnect();
            m_IsCanExitTool = true;
        }

        public bool IsCanExitPage()
        {
            return m_IsCanExitTool;
        }

        public bool IsDataChanged()
        {
            return !m_IsCanExitTool;
        }

        public void Close()
        {
        }

        public void BTN_CancelChanges_Click()
        {
            // Cancel discards edits by reading the controller's values again; the mark is cleared
            // when that upload ends.
            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, Axis);
        }

        public void BTN_ApplyChanges_Click()
        {
            DataControlsDownloader downloader = new DataControlsDownloader();
            downloader.DownloadingEndedEvent += DownloadEndedEventHandler;
            downloader.ErrorEvent += ErrorEventHandler;
            // The mark is cleared in DownloadEndedEventHandler, so a failed download leaves the
            // page flagged as changed.
            downloader.StartDownloading(m_CommandsList, m_CommandStringToControl, Axis);
        }

        /// <summary>
        /// Offline load: each text box takes its value from the offline parameter file through the
        /// page's par.txt section (OffLineParameters); a box whose key the file lacks is left as it is.
        /// </summary>
        public void BTN_OffLine_Click()
        {
            // Returns null when the program is online or no offline file is chosen; the boxes are
            // then left untouched.
            string[] values = OffLineParameters.Read(m_ParSection);
            if (values == null)
            {
                return;
            }
            // Bounded by both lengths, so a section with more or fewer lines than the page has
            // boxes fills only the overlapping positions.
            for (int i = 0; i < values.Length && i < m_TextBoxes.Count; i++)
            {
                if (values[i] != null)
                {
                    m_TextBoxes[i].Text = values[i];
                }
            }
            // Loaded values count as the baseline, so the page can be left without a warning.
            m_IsCanExitTool = true;
        }

        public bool IsAllowedConnected() { return true; }
        public bool DoShowCommunicationCombo() { return true; }
        public bool DoShowGeneralButtons() { return true; }
        public bool DoShowAxisCombo() { return false; }
        public void AxisChanged(string axis) { }
        public void ViewChanged(string newView) { }
        public bool CynevexWindoDoHandleCommunicationError() { return true; }

        private void TextBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Skips Tab, so moving focus into a box by Tab does not mark it as edited.
            if (e.Key == System.Windows.Input.Key.Tab)
            {
                return;
            }
            ((Control)sender).Foreground = Brushes.RoyalBlue;
            // Only this handler sets the flag false.
            m_IsCanExitTool = false;
        }

        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // A finished upload means the boxes match the controller again.
            m_IsCanExitTool = true;
            if (UploadEndedEvent != null)
            {
                UploadEndedEvent(sender, e);
            }
        }

        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCanExitTool = true;
            if (DownloadEndedEvent != null)
            {
                DownloadEndedEvent(sender, e);
            }
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (ErrorEvent != null)
            {
                ErrorEvent(sender, e);
            }
        }
    }

    /// <summary>
    /// Point-to-point page: relative and absolute targets with their profile (MotionMode 1).
    /// </summary>
    public class PTP : MotionParametersPage
    {
        /// <summary>
        /// Eight pairs give eight rows in this order, which must match the PTP section of par.txt
        /// because offline values are placed by position.
        /// </summary>
        public PTP()
            : base("PTP", 1,
                   "Relative target [cnt]", "RelTrgt", "Absolute target [cnt]", "AbsTrgt",
                   "Speed [cnt/sec]", "Speed", "Acceleration [cnt/sec^2]", "Accel",
                   "Deceleration [cnt/sec^2]", "Decel", "Emergency deceleration", "EmrgDec",
                   "Jerk", "Jerk", "Repeat wait [ms]", "RptWait")
        {
        }
    }

    /// <summary>
    /// Jogging page: the jog speed and profile (MotionMode 0, as MotionPanel_Jogging starts it).
    /// </summary>
    public class Jogging : MotionParametersPage
    {
        /// <summary>
        /// Five pairs, five rows, in the order of the Jogging section of par.txt.
        /// </summary>
        public Jogging()
            : base("Jogging", 0,
                   "Speed [cnt/sec]", "Speed", "Acceleration [cnt/sec^2]", "Accel",
                   "Deceleration [cnt/sec^2]", "Decel", "Emergency deceleration", "EmrgDec",
                   "Jerk", "Jerk")
        {
        }
    }

    /// <summary>
    /// Gearing page: the electronic gear ratio to the master and the follow limits.
    /// </summary>
    public class Gearing : MotionParametersPage
    {
        /// <summary>
        /// Six pairs, six rows; the order must follow the Gearing section of par.txt.
        /// </summary>
        public Gearing()
            : base("Gearing", 4,
                   "Gear ratio numerator", "GearNum", "Gear ratio denominator", "GearDen",
                   "Gear master", "GearMaster", "Acceleration [cnt/sec^2]", "Accel",
                   "Deceleration [cnt/sec^2]", "Decel", "Emergency deceleration", "EmrgDec")
        {
        }
    }

    /// <summary>
    /// Pulse and direction page: the scaling of the pulse input to motor counts.
    /// </summary>
    public class PulseDirection : MotionParametersPage
    {
        /// <summary>
        /// Four pairs, four rows, in the order of the PulseDirection section of par.txt.
        /// </summary>
        public PulseDirection()
            : base("PulseDirection", 5,
                   "Pulse scaling numerator", "PDNum", "Pulse scaling denominator", "PDDen",
                   "Pulse input mode", "PDMode", "Emergency deceleration", "EmrgDec")
        {
        }
    }
}
