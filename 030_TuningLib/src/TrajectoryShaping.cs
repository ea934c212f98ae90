/*
 * The trajectory-shaping tab container: shows the Acc/Dec shaping view (MoreData 0) or the input
 * shaping view (MoreData 1) and passes Axis, Connect/Disconnect, Cancel/Apply/OffLine and can-exit
 * to both, as the Current/Velocity/Position containers do for theirs.
 */
using System.Windows.Controls;
using GeneralServices;
using GeneralServicesForTools;

namespace TuningLib
{
    /// <summary>
    /// Holds two shaping views and forwards every page call to both, the Acc/Dec view first, so
    /// Cancel, Apply and OffLine read or write both views' parameters whatever MoreData shows.
    /// </summary>
    public class TrajectoryShaping : UserControl, SubToolInterface, CynevexPageCommunicationInterface, CynevexPageBaseInterface
    {
        private TrajectoryShaping_AccDecShapingTuning m_AccDecShaping;
        private TrajectoryShaping_InputShapingTuning m_InputShaping;
        private StackPanel m_Panel;
        private int m_MoreData;
        private string m_Axis;

        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;

        public TrajectoryShaping()
        {
            m_AccDecShaping = new TrajectoryShaping_AccDecShapingTuning();
            m_InputShaping = new TrajectoryShaping_InputShapingTuning();
            foreach (SubToolInterface view in new SubToolInterface[] { m_AccDecShaping, m_InputShaping })
            {
                // Child events are re-raised with the child, not this container, as sender, so
                // each view's event reaches the host separately and a single Cancel can raise
                // UploadEndedEvent once per view.
                view.UploadEndedEvent += (sender, e) => { if (UploadEndedEvent != null) UploadEndedEvent(sender, e); };
                view.DownloadEndedEvent += (sender, e) => { if (DownloadEndedEvent != null) DownloadEndedEvent(sender, e); };
                view.ErrorEvent += (sender, e) => { if (ErrorEvent != null) ErrorEvent(sender, e); };
            }
            m_Panel = new StackPanel();
            Content = m_Panel;
            // The MoreData setter clears and refills m_Panel, so the panel must exist before this
            // line; with 0 both views are added.
            MoreData = 0;
        }

        public void Connect()
        {
            // Both views connect here, whether or not they are on the panel.
            m_AccDecShaping.Connect();
            m_InputShaping.Connect();
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            m_AccDecShaping.Disconnect(isCommunicationError);
            m_InputShaping.Disconnect(isCommunicationError);
        }

        /// <summary>
        /// Exit is allowed only when both views allow it, while one changed view is enough to
        /// report changed data.
        /// </summary>
        public bool IsCanExitPage() { return m_AccDecShaping.IsCanExitPage() && m_InputShaping.IsCanExitPage(); }
        public bool IsDataChanged() { return m_AccDecShaping.IsDataChanged() || m_InputShaping.IsDataChanged(); }
        public void Close() { m_AccDecShaping.Close(); m_InputShaping.Close(); }
        public bool IsAllowedConnected() { return true; }
        public bool DoShowCommunicationCombo() { return true; }
        public bool DoShowGeneralButtons() { return true; }
        public bool DoShowAxisCombo() { return true; }
        public void AxisChanged(string axis) { Axis = axis; }
        public void ViewChanged(string newView) { }
        public bool CynevexWindoDoHandleCommunicationError() { return true; }

        public void BTN_CancelChanges_Click() { m_AccDecShaping.BTN_CancelChanges_Click(); m_InputShaping.BTN_CancelChanges_Click(); }
        public void BTN_ApplyChanges_Click() { m_AccDecShaping.BTN_ApplyChanges_Click(); m_InputShaping.BTN_ApplyChanges_Click(); }
        public void BTN_OffLine_Click() { m_AccDecShaping.BTN_OffLine_Click(); m_InputShaping.BTN_OffLine_Click(); }

        public string Axis
        {
            get { return m_Axis; }
            // Pushes the axis into both views so their next upload or download addresses the same
            // axis; AxisChanged goes through here too.
            set { m_Axis = value; m_AccDecShaping.Axis = value; m_InputShaping.Axis = value; }
        }

        /// <summary>
        /// 0 shows both shaping views (Acc/Dec above input shaping); the host shows its terminal
        /// for 5 (TuningTabsType.Terminal).
        /// </summary>
        public int MoreData
        {
            get { return m_MoreData; }
            set
            {
                m_MoreData = value;
                // Clearing first lets the setter run more than once, because WPF throws when an
                // element that already has a parent is added again.
                m_Panel.Children.Clear();
                // Only Terminal empties the panel; every other value, 1 included, shows both views
                // in the same order.
                if (value != (int)TuningTabsType.Terminal)
                {
                    m_Panel.Children.Add(m_AccDecShaping);
                    m_Panel.Children.Add(m_InputShaping);
                }
            }
        }
    }
}
