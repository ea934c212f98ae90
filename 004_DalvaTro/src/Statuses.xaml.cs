/*
 * Hosts a frame that shows one of two status views, BasicStatuses or StatusesLargeTerminal, and
 * forwards the host window's page calls to them. Both views are created once in the constructor
 * and reused, so switching views navigates between the same two instances. Connect reads the
 * "Statuses" setting to choose which view to show and connect. ViewChanged switches views at run
 * time, and Close writes the shown view's title back to the settings, so the next Connect reopens
 * that view. Disconnect, IsCanExitPage and Close act on whatever page the frame currently holds.
 * Axis changes go to both views.
 */
namespace DalvaTro {
    using System;
    using StatusesLibrary;
    using GeneralServices;
    using GeneralServicesForTools;

    /// <summary>
    /// Statuses
    /// </summary>
    public partial class Statuses : System.Windows.Controls.Page, CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface {
        /// <summary>
        /// Kept for the page's lifetime; while the other view is shown, this instance stays alive
        /// with its state and its last axis.
        /// </summary>
        private StatusesLibrary.BasicStatuses m_BasicStatuses;

        private StatusesLibrary.StatusesLargeTerminal m_StatusesLargeTerminal;

        /// <summary>
        /// Statuses Constructor
        /// </summary>
        public Statuses() {
            // InitializeComponent builds graphicViewerFrame, which every later method uses.
            this.InitializeComponent();

            // Insert code required on object creation below this point.
            this.m_BasicStatuses = new StatusesLibrary.BasicStatuses();
            this.m_StatusesLargeTerminal = new StatusesLibrary.StatusesLargeTerminal();
        }

        /// <summary>
        /// Does nothing with the views if the "Statuses" setting matches neither view name. In that
        /// case the frame keeps whatever it showed before.
        /// </summary>
        public void Connect()
        {
            // When the page is get connected we need to know which Status View has been selected by the user !
            // check settings to see which view is was selected.
            if (GeneralServicesForTools.SettingsHandler.Instance.GetSettingsData("Statuses") == "BasicStatuses")
            {
                // Invoke runs the navigation on the frame's dispatcher and waits for it, so the
                // navigation is requested before the view's own Connect below runs.
                this.graphicViewerFrame.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                            new Action(() =>
                                                            {
                                                                graphicViewerFrame.Navigate(m_BasicStatuses);
                                                            }));

                m_BasicStatuses.Connect();
            }
            else if (GeneralServicesForTools.SettingsHandler.Instance.GetSettingsData("Statuses") == "StatusesLargeTerminal")
            {
                this.graphicViewerFrame.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                            new Action(() =>
                                                            {
                                                                graphicViewerFrame.Navigate(m_StatusesLargeTerminal);
                                                            }));

                m_StatusesLargeTerminal.Connect();
            }

            Communication.CommHandler selectedComm = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
        }

        /// <summary>
        /// Disconnects only the view the frame currently shows; the hidden view is left as it is.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            GeneralServices.CynevexPageCommunicationInterface theCynevexPageInterface = null;
            
            if (this.graphicViewerFrame != null)
            {
                // Invoke blocks until the delegate finishes, so the local is already assigned when
                // the null check below reads it.
                this.graphicViewerFrame.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                        new Action(() =>
                                                        {
                                                            theCynevexPageInterface = this.graphicViewerFrame.Content as GeneralServices.CynevexPageCommunicationInterface;
                                                        }));
            }

            // A null frame, empty content, or content without the communication interface ends the
            // call quietly.
            if (theCynevexPageInterface == null) { return; }

            theCynevexPageInterface.Disconnect(isCommunicationError);
        }

        public bool IsCanExitPage() {
            // The frame content is read as a Page; when the frame holds nothing, exit is allowed.
            System.Windows.Controls.Page thePage = (System.Windows.Controls.Page)this.graphicViewerFrame.Content;
            if (thePage == null) { return true; }

            GeneralServices.CynevexPageBaseInterface theCynevexPageInterface = thePage as GeneralServices.CynevexPageBaseInterface;
            // The shown view decides; content that lacks the base interface never blocks leaving
            // the page.
            if(theCynevexPageInterface != null) {return theCynevexPageInterface.IsCanExitPage();}

            return true;
        }

        /// <summary>
        /// This page never reports unsaved data itself and does not ask the shown view.
        /// </summary>
        public bool IsDataChanged() { 
            return false; 
		}

        public void Close()
        {
            // An empty frame skips both the close and the settings save below.
            System.Windows.Controls.Page thePage = (System.Windows.Controls.Page)this.graphicViewerFrame.Content;
            if (thePage == null) { return; }

            GeneralServices.CynevexPageBaseInterface theCynevexPageInterface = thePage as GeneralServices.CynevexPageBaseInterface;
            if (theCynevexPageInterface != null) { theCynevexPageInterface.Close(); }

            // Save the last opened page
            if (thePage.Title == "BasicStatuses")
            {
                // "BasicStatuses" is the value Connect compares against, so the next start shows
                // this view. The shown page's Title must equal this exact string for the branch to
                // run.
                GeneralServicesForTools.SettingsHandler.Instance.SetSettingsData("Statuses", "BasicStatuses");
                GeneralServicesForTools.SettingsHandler.Instance.SetSettingsData("Statuses_CurrentToolSelectedView", "4");
            }
            else if (thePage.Title == "StatusesLargeTerminal")
            {
                GeneralServicesForTools.SettingsHandler.Instance.SetSettingsData("Statuses", "StatusesLargeTerminal");
                GeneralServicesForTools.SettingsHandler.Instance.SetSettingsData("Statuses_CurrentToolSelectedView", "5");
            }
            
            // Saves even when the title matched neither branch; in that case only whatever the
            // shown view's Close wrote is persisted.
            GeneralServicesForTools.SettingsHandler.Instance.Save();
        }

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
        /// Both views get the axis, not only the shown one, so a later ViewChanged shows a view
        /// that already targets the current axis.
        /// </summary>
        public void AxisChanged(string axis)
        {
            this.m_BasicStatuses.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                new Action(() =>
                                                    {
                                                        this.m_BasicStatuses.Axis = axis;
                                                    }));

            this.m_StatusesLargeTerminal.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                new Action(() =>
                                                    {
                                                        this.m_StatusesLargeTerminal.Axis = axis;
                                                    }));
        }

        //
        // Called when view changes -> CynevexWindow view combo is changed !!!
        //
        public void ViewChanged(string newView)
        {
            // newView must equal the combo text exactly. The order is: navigate, disconnect the
            // view being left, connect the new one, then record the choice. Any other text changes
            // nothing and only triggers the Save at the end.
            if (newView == "View: Basic") {
                this.graphicViewerFrame.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                        new Action(() =>
                                                        {
                                                            graphicViewerFrame.Navigate(m_BasicStatuses);
                                                        }));

                m_StatusesLargeTerminal.Disconnect();
                m_BasicStatuses.Connect();
				
				// Only the "Statuses" key is updated here; the "Statuses_CurrentToolSelectedView"
				// value is written only by Close.
				GeneralServicesForTools.SettingsHandler.Instance.SetSettingsData("Statuses", "BasicStatuses");
			}
			else if (newView == "View: Large Terminal")
			{
                this.graphicViewerFrame.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                        new Action(() =>
                                                        {
                                                            graphicViewerFrame.Navigate(m_StatusesLargeTerminal);
                                                        }));

                m_BasicStatuses.Disconnect();
                m_StatusesLargeTerminal.Connect();

                GeneralServicesForTools.SettingsHandler.Instance.SetSettingsData("Statuses", "StatusesLargeTerminal");
            }

            GeneralServicesForTools.SettingsHandler.Instance.Save();
        }

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        //============================
        private void CBOX_SelectAxisConnectEnded(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            // Reconnects whichever view the frame holds. The lookup runs inside the dispatcher
            // call, so the content is read on the frame's thread.
            this.graphicViewerFrame.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                    new Action(() =>
                                                        {
                                                            GeneralServices.CynevexPageCommunicationInterface theCynevexPageInterface = null;
                                                            if (this.graphicViewerFrame != null)
                                                            {
                                                                theCynevexPageInterface = this.graphicViewerFrame.Content as GeneralServices.CynevexPageCommunicationInterface;
                                                            }

                                                            if (theCynevexPageInterface == null) { return; }

                                                            theCynevexPageInterface.Connect();
											            }));
        }

        /// <summary>
        /// Together with the two handlers below, this locks the page while the all-motors-off
        /// operation runs. Pressed disables the page; ended or error enable it again.
        /// </summary>
        private void AllMotorsOffEndedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                    new Action(() =>
                                                        {
                                                            this.IsEnabled = true;
											            }));
        }

        private void AllMotorsOffErrorEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                    new Action(() =>
                                                        {
                                                            this.IsEnabled = true;
											            }));
        }

        private void AllMotorsOffPressedEventHandler(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                    new Action(() =>
                                                        {
                                                            this.IsEnabled = false;											
											            }));
            
        }
    }
}
