/*
 * Hosts a small status control and a motion panel, and passes the host's connect, disconnect, axis
 * and exit calls on to them. Every call that touches a child control goes through that control's
 * Dispatcher.Invoke, which blocks the caller until the UI thread has run the delegate. Connect
 * does nothing unless the current connection index resolves to a handler. Three motor-off handlers
 * disable the whole page when the operation is pressed and enable it again when it ends or fails.
 */
using System.Windows;
using System.Windows.Controls;
using GeneralServices;
using Communication;
using System.Windows.Threading;

namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for MotionsPanel.xaml
    /// </summary>
    public partial class MotionsPanel : Page, CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface
    {
        public MotionsPanel()
        {
            InitializeComponent();
        }

        #region CynevexPageCommunicationInterface Members

        public void Connect()
        {
            // Looks up the handler for the selected connection; with none, the status control is
            // left untouched.
            int currentConnection = ConnHandlerList.Instance.CurrentConnectionIndex;
            CommHandler connection = ConnHandlerList.Instance.GetConnection(currentConnection);

            if (null == connection)
            {
                return;
            }

            // Focus it, otherwise the communication does not work.
            this.Focus();

            // Invoke is synchronous, so Connect returns only after the status control has
            // connected on its UI thread.
            this.STATUS_SmallControl.Dispatcher.Invoke(DispatcherPriority.Normal
                                   , new System.Action(delegate()
                                   {
                                       this.STATUS_SmallControl.Connect();
                                   }));
        }

        /// <summary>
        /// The isCommunicationError argument is not used; both children always get
        /// Disconnect(false), the status control first, then the motion panel.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            this.STATUS_SmallControl.Dispatcher.Invoke(DispatcherPriority.Normal
                , new System.Action(delegate()
                {
                    this.STATUS_SmallControl.Disconnect(false);
                }));

            this.MOTION_MotionPanel.Dispatcher.Invoke(DispatcherPriority.Normal
                , new System.Action(delegate()
                {
                    this.MOTION_MotionPanel.Disconnect(false);
                }));
        }

		/// <summary>
		/// Before leaving, the status control is disconnected and the motion panel closed, and the
		/// exit is then always allowed.
		/// </summary>
		public bool IsCanExitPage()
		{
			this.STATUS_SmallControl.Dispatcher.Invoke( DispatcherPriority.Normal
								   , new System.Action( delegate()
                {
                    this.STATUS_SmallControl.Disconnect(false);
                }));

			this.MOTION_MotionPanel.Dispatcher.Invoke( DispatcherPriority.Normal
								   , new System.Action( delegate()
                { 
                    this.MOTION_MotionPanel.Close();
                } ));
			return true;
		}

        /// <summary>
        /// Always false, so the page never reports unsaved changes.
        /// </summary>
        public bool IsDataChanged()
        {
            return false;
        }

        public void Close()
        {
        }

		/// <summary>
		/// The page may stay connected, and it asks the host to show the communication combo, the
		/// general buttons and the axis combo.
		/// </summary>
		public bool IsAllowedConnected()
		{
			return true;
		}

        public bool DoShowCommunicationCombo()
        {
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

        /// <summary>
        /// Both children get the new axis name; only the motion panel calls Connect afterwards, so
        /// it works on the new axis.
        /// </summary>
        public void AxisChanged(string axis)
        {
            this.STATUS_SmallControl.Dispatcher.Invoke( DispatcherPriority.Normal 
                                   , new System.Action( delegate() 
                { 
                    this.STATUS_SmallControl.Axis = axis;
                } ));
            this.MOTION_MotionPanel.Dispatcher.Invoke( DispatcherPriority.Normal 
                                   , new System.Action( delegate() 
                { 
                    this.MOTION_MotionPanel.Axis = axis;
                    this.MOTION_MotionPanel.Connect();
                } ));
        }

        public void ViewChanged(string newView)
        {
        }

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Re-enables the page, and with it every child control, once the all-motors-off operation
        /// has ended.
        /// </summary>
        private void AllMotorsOffEndedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke( DispatcherPriority.Normal 
                , new System.Action( delegate() 
                { 
                    this.IsEnabled = true; 
                } ) );
        }

        /// <summary>
        /// An error also re-enables the page, so it never stays disabled after a failed operation.
        /// </summary>
        private void AllMotorsOffErrorEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal
                , new System.Action(delegate()
                {
                    this.IsEnabled = true;
                }));
        }

        /// <summary>
        /// Setting IsEnabled false on the page disables all its child controls until the ended or
        /// error handler runs.
        /// </summary>
        private void AllMotorsOffPressedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal
                , new System.Action(delegate()
                {
                    this.IsEnabled = false;
                }));
        }
    }
}
