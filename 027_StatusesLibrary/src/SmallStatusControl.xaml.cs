/*
 * The status panel of a tool page: driver, fault, motion and motion-end status, motor current and
 * bus voltage of Axis, polled through StatusHandler.
 */
using System.Windows.Controls;
using GeneralServices;

namespace StatusesLibrary
{
    public partial class SmallStatusControl : UserControl, CynevexPageCommunicationInterface
    {
        /// <summary>
        /// Every public member below only forwards to this connector.
        /// </summary>
        private readonly StatusDisplayConnector m_Connector;

        public SmallStatusControl()
        {
            InitializeComponent();
            // "StatusesEmbeddedInTools" is the settings key for the poll period in seconds. Both
            // spark panels use the same key, so all three embedded panels poll at one period.
            m_Connector = new StatusDisplayConnector("StatusesEmbeddedInTools");
            // These four items bind to text boxes from the control's markup. Only motor current
            // and bus voltage are built at run time as rows of PANEL_Items.
            m_Connector.AddItem("MotorOn", STATUS_Report.DriverStatus);
            m_Connector.AddItem("ConFlt", STATUS_Report.LastMotorFault);
            m_Connector.AddItem("MotionStat", STATUS_Report.MotionStatus);
            m_Connector.AddItem("MotionReason", STATUS_Report.LastMotionEndedDueTo);
            m_Connector.AddItem(PANEL_Items, "Motor current", "MotorCurr");
            m_Connector.AddItem(PANEL_Items, "Bus voltage", "VBus");
        }

        /// <summary>
        /// A change made while polling applies from the next command on.
        /// </summary>
        public string Axis
        {
            get { return m_Connector.Axis; }
            set { m_Connector.Axis = value; }
        }

        public bool IsConnected
        {
            get { return m_Connector.IsConnected; }
        }

        public void Connect()
        {
            m_Connector.Connect();
        }

        /// <summary>
        /// IsConnected turns false even when Connect was never called.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            m_Connector.Disconnect(isCommunicationError);
        }
    }
}
