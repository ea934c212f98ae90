/*
 * Repeatedly sends one fixed command to the current connection, one request at a time, for testing
 * communication. Start clears the stop flag and sends if no reply is outstanding; each reply
 * received while not stopped sends the next request, which forms the loop. The registration in the
 * constructor routes replies and timeouts to DalvaTroCommunicatorEvent. A reply containing "ERR"
 * is reported in a dialog and does not send again, and a timeout only clears the pending flag, so
 * in both cases the loop halts until Start is clicked again.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GeneralServicesForTools;
using Communication;
using UIDataControlsInteractionWithController;
using SelneNia;
using IxveDor;

namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for TestCommunications.xaml
    /// </summary>
    public partial class TestCommunications : Page, GeneralServices.CynevexPageCommunicationInterface
    {
        /// <summary>
        /// Id returned by Register. Send uses it so replies are routed back to
        /// DalvaTroCommunicatorEvent.
        /// </summary>
        ulong m_CommunicatorId;
        /// <summary>
        /// True means the loop is stopped; it starts true so replies do not trigger sends before
        /// Start is clicked.
        /// </summary>
        bool m_IsStopSending; 
        /// <summary>
        /// True from Send until a reply, timeout or disconnect; it stops Start from sending a
        /// second request while one is in flight.
        /// </summary>
        bool m_IsReplyPending;
        //=============================
        public TestCommunications() 
        {
            InitializeComponent();
            
            m_IsStopSending = true;

            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);

            // The page stays disabled until Connect finds a current connection.
            IsEnabled = false;
        }
        //========================
        #region Communication
        public void Connect()
        {
            int connectionIndex = ConnHandlerList.Instance.CurrentConnectionIndex;
            CommHandler connection = ConnHandlerList.Instance.GetConnection(connectionIndex);
            if (connection == null)
            {
                return;
            }

            IsEnabled = true;
        }
        public void Disconnect(bool isCommunicationError = false)
        {
            IsEnabled = false;
            m_IsReplyPending = false;
        }
        private void MessageReceived(DalvaTroCommunicatorEventArgs e)
        {
            m_IsReplyPending = false;
            // An error reply is handled and shown, then the method returns, so no next request is
            // sent even when sending is not stopped.
            if (e.MessageFromController.Contains("ERR"))
            {
                Services services = new Services();
                services.HandlerErrorFromController(e, null);
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.Question),
                   MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.Error), EDialogTheme.INFO, "", "", false);
                return;
            }

            if (!m_IsStopSending)
            {
                Send();
            }
        }
        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    {
                        MessageReceived(e);
                    }
                    break;
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    {
                        m_IsReplyPending = false;
                    }
                    break;
                default:

                    break;
            }
        }
        void Send()
        {
            int connectionIndex = ConnHandlerList.Instance.CurrentConnectionIndex;
            CommHandler connection = ConnHandlerList.Instance.GetConnection(connectionIndex);
            if (connection == null)
            {
                // With no connection nothing is sent and the pending flag stays false, so a later
                // Start can try again.
                return;
            }
            m_IsReplyPending = true;
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, "AAccel" + "\r", connection, 3500d);
        }
        #endregion
        #region BUTTONS
        private void BTN_StartSending_Click(object sender, RoutedEventArgs e)
        {
            m_IsStopSending = false;
            if (!m_IsReplyPending)
            {
                Send();
            }
        }

        private void BTN_StopSending_Click(object sender, RoutedEventArgs e)
        {
            // Only the flag is cleared; a request already in flight still gets its reply, but that
            // reply sends nothing more.
            m_IsStopSending = true;
        }
        #endregion
    }
}
