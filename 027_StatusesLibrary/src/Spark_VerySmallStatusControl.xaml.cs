/*
 * The smallest status strip of the spark page: motor on/off and the controller fault of Axis,
 * polled through StatusHandler.
 */
using System.Windows.Controls;
using GeneralServices;

namespace StatusesLibrary
{
    public partial class Spark_VerySmallStatusControl : UserControl, CynevexPageCommunicationInterface
    {
        /// <summary>
        /// Every public member below only forwards to this connector.
        /// </summary>
        private readonly StatusDisplayConnector m_Connector;

        public Spark_VerySmallStatusControl()
        {
            InitializeComponent();
            m_Connector = new StatusDisplayConnector("StatusesEmbeddedInTools");
            // Unlike the other panels, both values are built as labelled rows of PANEL_Items, so
            // the markup needs only that panel.
            m_Connector.AddItem(PANEL_Items, "Motor", "MotorOn");
            m_Connector.AddItem(PANEL_Items, "Fault", "ConFlt");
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
