/*
 * A user control that shows drive status in a set of text boxes and exposes each box through a
 * property so callers can fill it. It also keeps static text tables for the states it shows. Its
 * one piece of logic copies the driver status box into the logger's MotorON flag whenever that
 * box's text changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace StatusesLibrary
{
    /// <summary>
    /// Interaction logic for StatusReport.xaml
    /// </summary>
    public partial class StatusReport : UserControl
    {
        Brush m_ValidTextColor = Brushes.DarkBlue;

        Brush m_InvalidTextColor = Brushes.Red;
        
        public StatusReport()
        {
            InitializeComponent();
            // Sets the end-reason box's brush in code at construction, replacing whatever
            // foreground it started with.
            TBOX_LastMotionEndedDueTo.Foreground = Brushes.Black;
        }

        /// <summary>
        /// The two entries are the prefixes that TBOX_DriverStatus_TextChanged looks for.
        /// </summary>
        public static string[] DriverStatus_TextList =
        {
            "Motor OFF",
            "Motor ON"
        };
        /// <summary>
        /// Returns the control itself rather than its text, so callers set Text and Foreground
        /// directly. The setter changes which box the field refers to, and the TextChanged handler
        /// reads through that field.
        /// </summary>
        public System.Windows.Controls.TextBox DriverStatus
        {
            get { return TBOX_DriverStatus; }
            set { TBOX_DriverStatus = value; }
        }

        /// <summary>
        /// Twelve entries; the last one is the text for a status not covered by the others.
        /// </summary>
        public static string[] MotionStatus_TextList =
        {
            "No Motion",
            "In Motion", 
            "Repetitive Wait", 
            "Repetitive stop requested", 
            "Stop requested", 
            "Accelerating",
            "Decelerating",
            "Last smoothing",
            "ECAM Stop",
            "FIFO Stop",
            "Waiting for input to start",
            "Unknown motion status – Notify Cynevex"
        };
        public System.Windows.Controls.TextBox MotionStatus
        {
            get { return TBOX_MotionStatus; }
            set { TBOX_MotionStatus = value; }
        }

        /// <summary>
        /// Holds only the no-error text.
        /// </summary>
        public static string[] LastMotorFault_TextList =
        {
            "No error"
        };
        public System.Windows.Controls.TextBox LastMotorFault
        {
            get { return TBOX_LastMotorFault; }
            set { TBOX_LastMotorFault = value; }
        }

        /// <summary>
        /// Sixteen entries; the last one covers an end reason not listed before it.
        /// </summary>
        public static string[] LastMotionEndedDueTo_TextList =
        {
            "Motion ended normally", 
            "Motion ended due to Stop request", 
            "Motion ended due to Abort request", 
            "Motion ended due to Stop Rep. request",        
            "Motion ended due to RLS", 
            "Motion ended due to FLS", 
            "Motion ended due to Reverse Pos. Limit", 
            "Motion ended due to Forward Pos. Limit",        
            "Motion ended due to Motor Off by user", 
            "Motion ended due to user request to stop ECAM",
            "Motion ended due to user request to stop FIFO",  
            "Motion ended due to index detection",  
            "Motion ended due to Collision", 
            "Motion ended due to Suspend", 
            "Motion ended due to IO CCLR", 
            "Unknown motion end reason – Notify Cynevex"
        };
       

        public System.Windows.Controls.TextBox LastMotionEndedDueTo
        {
            get { return TBOX_LastMotionEndedDueTo; }
            set { TBOX_LastMotionEndedDueTo = value; }
        }

        /// <summary>
        /// Two texts, with no text box property on this control.
        /// </summary>
        public static string[] GeneralStatusRegister_TextList =
        {
            "Not completed", 
            "Completed"
        };

        /// <summary>
        /// The logger's MotorON flag tracks the start of the displayed text, which MotorOn follows
        /// with the operation mode. The compared strings must stay identical to the
        /// DriverStatus_TextList entries.
        /// </summary>
        private void TBOX_DriverStatus_TextChanged(object sender, TextChangedEventArgs e)
        {
            // StartsWith uses the current culture here. The early return skips the ON test, though
            // "Motor OFF" text could not match it anyway, since the two strings differ at their
            // eighth character.
            if (TBOX_DriverStatus.Text.StartsWith("Motor OFF"))
            {
                GeneralServicesForTools.Log4NetWrapper.Instance.MotorON = false;
                return;

            }
            // Any text that starts with neither known string, including empty, leaves MotorON at
            // its previous value.
            if (TBOX_DriverStatus.Text.StartsWith("Motor ON"))
            {
                GeneralServicesForTools.Log4NetWrapper.Instance.MotorON = true;

            }
            
        }

    }
}
