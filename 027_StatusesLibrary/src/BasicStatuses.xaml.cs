/*
 * The statuses page (its Title names it to the host): the driver, fault and motion status with the
 * currents, voltages, temperature, status register and inputs of Axis, polled through
 * StatusHandler.
 */
using System.Windows.Controls;
using GeneralServices;

namespace StatusesLibrary
{
    public partial class BasicStatuses : Page, CynevexPageCommunicationInterface
    {
        /// <summary>
        /// The one connector owns the item list and the poller. Every public member below only
        /// forwards to it, so the page keeps no polling state of its own.
        /// </summary>
        private readonly StatusDisplayConnector m_Connector;

        public BasicStatuses()
        {
            InitializeComponent();
            // "StatusesCollectPeriodSec" is the settings key for the poll period in seconds. No
            // error-log box is passed, so the controller's error log is not read on this page.
            m_Connector = new StatusDisplayConnector("StatusesCollectPeriodSec");
            // The first four items bind to text boxes declared in the page's markup. The eleven
            // after them are built at run time as labelled rows of PANEL_Items, in this order.
            m_Connector.AddItem("MotorOn", STATUS_Report.DriverStatus);
            m_Connector.AddItem("ConFlt", STATUS_Report.LastMotorFault);
            m_Connector.AddItem("MotionStat", STATUS_Report.MotionStatus);
            m_Connector.AddItem("MotionReason", STATUS_Report.LastMotionEndedDueTo);
            m_Connector.AddItem(PANEL_Items, "Motor current", "MotorCurr");
            m_Connector.AddItem(PANEL_Items, "Current Ia", "Ia");
            m_Connector.AddItem(PANEL_Items, "Current Ib", "Ib");
            m_Connector.AddItem(PANEL_Items, "Voltage Va", "Va");
            m_Connector.AddItem(PANEL_Items, "Voltage Vb", "Vb");
            m_Connector.AddItem(PANEL_Items, "Voltage Vc", "Vc");
            m_Connector.AddItem(PANEL_Items, "Bus voltage", "VBus");
            m_Connector.AddItem(PANEL_Items, "Power temperature", "PwrTemp");
            m_Connector.AddItem(PANEL_Items, "Status register", "StatReg");
            m_Connector.AddItem(PANEL_Items, "Digital inputs", "DInPort");
            m_Connector.AddItem(PANEL_Items, "Analog input", "AInPort");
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

        /// <summary>
        /// Every Connect rebuilds the command list from all items added above, then starts polling
        /// on the current Axis.
        /// </summary>
        public void Connect()
        {
            m_Connector.Connect();
        }

        /// <summary>
        /// The flag is passed on to the poller unchanged, and IsConnected turns false even if
        /// Connect was never called.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            m_Connector.Disconnect(isCommunicationError);
        }
    }
}
