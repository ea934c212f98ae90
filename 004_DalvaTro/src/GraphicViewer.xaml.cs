/*
 * A WPF page that hosts a graph viewer control and passes the host's connect, disconnect,
 * exit-check, data-changed and close requests on to it. Each request runs on the control's
 * dispatcher through a blocking Invoke, so the caller gets the control's answer back directly. A
 * single connected flag is set by Connect and cleared by Disconnect or by an exit the control
 * allows. The motor-off handlers disable the page when the command is pressed and enable it again
 * when it ends or fails.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Communication;
using GeneralServices;
using DataRecordingLibrary;
using GeneralServicesForTools;
using StatusesLibrary;
using MathNet.Numerics.IntegralTransforms;
using System.Windows.Threading;

namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for GraphicViewer.xaml
    /// </summary>
    public partial class GraphicViewer : Page, CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface
    {
        /// <summary>
        /// Set only by Connect, after a connection is found; cleared by Disconnect and by an
        /// IsCanExitPage call that returns true.
        /// </summary>
        private bool m_IsConnected;

        public GraphicViewer()
        {
            m_IsConnected = false;

            InitializeComponent();
            // Set after InitializeComponent, because that call creates the control.
            DRECORD_GraphicViewerControl.GraphParent = "GraphicViewer";
        }

        public void Connect()
        {

            int curConnIndex = ConnHandlerList.Instance.CurrentConnectionIndex;
            CommHandler conn = ConnHandlerList.Instance.GetConnection(curConnIndex);


            // With no connection at the current index, the control is not told to connect and the
            // flag is left as it was.
            if (conn == null)
            {
                return;
            }

            DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal,
                        (ThreadStart)delegate { DRECORD_GraphicViewerControl.Connect(); });

            // The control is told to connect on every call; this check only skips setting a flag
            // that is already true.
            if (m_IsConnected)
                return;

            m_IsConnected = true;
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            m_IsConnected = false;


            DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal,
                        (ThreadStart)delegate { DRECORD_GraphicViewerControl.Disconnect(false); });
        }

        public bool IsCanExitPage()
        {
            bool isCanExitPage = true;

            // Invoke waits for the delegate, so the captured local holds the control's answer
            // before the test below reads it.
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal,
                        (ThreadStart)delegate { isCanExitPage = DRECORD_GraphicViewerControl.IsCanExitPage(); });
            
            if (isCanExitPage == true)
            {
                // Leaving the page counts as disconnecting, so the next Connect sets the flag
                // again.
                m_IsConnected = false;
            }

            return isCanExitPage;
        }

        public bool IsDataChanged()
        {
            bool isCanExitPage = false;

            DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal,
            (ThreadStart)delegate { isCanExitPage = DRECORD_GraphicViewerControl.IsDataChanged(); });
          
            return isCanExitPage;
        }

        //--------------------------------------------------------------------------
        // Close
        public void Close()
        {
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal,
                    (ThreadStart)delegate { DRECORD_GraphicViewerControl.Close(); });
        }


        public bool IsAllowedConnected()
        {
            return true;
        }

        public bool DoShowCommunicationCombo() {
            return true;
        }

        public bool DoShowGeneralButtons()
        {
            return true;
        }

        public bool DoShowAxisCombo()
        {
            return true;
        }

        public void AxisChanged(string axis)
        {
            
        }

        public void ViewChanged(string newView)
        {
        
        }

        public bool CynevexWindoDoHandleCommunicationError() 
        {
            return true;
        }

        private void AllMotorsOffEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Invoke moves the IsEnabled change onto the page's own thread, whichever thread
            // raised the event.
            this.Dispatcher.Invoke(DispatcherPriority.Normal,
                        (ThreadStart)delegate { this.IsEnabled = true; });
        }

        private void AllMotorsOffErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal,
                        (ThreadStart)delegate { this.IsEnabled = true; });
        }

        private void AllMotorsOffPressedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal,
                        (ThreadStart)delegate { this.IsEnabled = false; });
        }

    }
}
