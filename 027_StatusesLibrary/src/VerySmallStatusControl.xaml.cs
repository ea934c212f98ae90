/*
 * The smallest status strip of a tool page: motor on/off and motion status of Axis, polled through
 * StatusHandler.
 */
using System.Windows.Controls;
using GeneralServices;

namespace StatusesLibrary
{
    public partial class VerySmallStatusControl : UserControl, CynevexPageCommunicationInterface, CynevexGeneralButtonsInterface
    {
        private readonly StatusDisplayConnector m_Connector;

        public VerySmallStatusControl()
        {
            InitializeComponent();
            m_Connector = new StatusDisplayConnector("StatusesEmbeddedInTools");
            m_Connector.AddItem(PANEL_Items, "Motor", "MotorOn");
            m_Connector.AddItem(PANEL_Items, "Motion", "MotionStat");
        }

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

        public void Disconnect(bool isCommunicationError = false)
        {
            m_Connector.Disconnect(isCommunicationError);
        }

        /// <summary>
        /// Polling pauses while the controller saves to flash.
        /// </summary>
        public void SaveToFlashStarted()
        {
            m_Connector.Pause();
        }

        public void SaveToFlashEnded()
        {
            m_Connector.Resume();
        }
    }
}
