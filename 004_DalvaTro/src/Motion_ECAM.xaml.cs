using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using StatusesLibrary;
using Communication;
using System.Windows.Threading;
using TerminalControls;
using GeneralServices;
using GeneralServicesForTools;
using SelneNia;
using DataRecordingLibrary;
using MotionLib;

namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for Motion_ECAM.xaml
    /// </summary>
    public partial class Motion_ECAM : CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface
    {
        /// <summary>
        /// The terminal control
        /// </summary>
        private TerminalControl m_Terminal;

        /// <summary>
        /// The ECAM page
        /// </summary>
        private ECAM m_ECAM;

        /// <summary>
        /// Initializes a new instance of the <see cref="Motion_ECAM"/> class.
        /// </summary>
        public Motion_ECAM()
        {
            InitializeComponent();

            DRECORD_GraphicViewerControl.GraphParent = "ECAM";
            TAB_Buttons.ButtonClickedEvent += TAB_Buttons_Clicked;
            m_ECAM = new ECAM();
            m_Terminal = new TerminalControl();
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Definition));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Edit));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Execute_ECAM));
            TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Terminal));

            // GetDataDescriptionByCode is called here only to see if it throws; the result is
            // discarded. If it throws, the catch calls the same lookup again, so that call can
            // throw too and escape the constructor.
            try
            {
                TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Definition);
            }
            catch{
                TAB_Buttons.AddButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Definition));
            }
            // Clicking the Definition tab raises ButtonClickedEvent, and the handler hooked up
            // above navigates the frame to the ECAM page and saves the "ECAM_SubTool" setting. So
            // opening the page always resets the stored tab to Definition.
            TAB_Buttons.ClickButton(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Definition));
            
            // In offline mode the ECAM page stays enabled without a connection; online it stays
            // disabled until Connect succeeds.
            if (Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);
            }
            else
            {
                EnableConnectedControl(false);
            }
        }

        /// <summary>
        /// Called by the parent when connection was made.
        /// </summary>
        public void Connect()
        {
            // Each call to a control is marshalled onto that control's own dispatcher with a
            // synchronous Invoke. This lets the parent call these methods from any thread, and
            // each one returns only after the control has been updated.
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.DRECORD_GraphicViewerControl.Connect();
                }
            ));

            this.m_ECAM.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.m_ECAM.Connect();
                }
            ));

            // The graph and ECAM views are connected before the connection is looked up, so they
            // receive Connect even when there is no current connection. The status view, terminal
            // and the enabled state are updated only when a connection exists.
            int currConnInd = ConnHandlerList.Instance.CurrentConnectionIndex;
            CommHandler currConn = ConnHandlerList.Instance.GetConnection(currConnInd);
            // With no connection, EnableConnectedControl is not called, so the ECAM page keeps
            // whatever enabled state it had before.
            if (currConn == null) { return; } // no valid connection - nowhere to send


            this.Focus();

            this.STATUS_VerySmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.STATUS_VerySmallControl.Connect();
                }
            ));

            this.m_Terminal.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.m_Terminal.Connect();
                }
            ));

            EnableConnectedControl(true);
        }

        /// <summary>
        /// Called by the parent when disconected.
        /// </summary>
        /// <param name="isCommunicationError">if set to <c>true</c> [is communication error].</param>
        public void Disconnect(bool isCommunicationError = false)
        {
            this.STATUS_VerySmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    // Every child is passed false here, even when isCommunicationError is true, so
                    // a communication failure is handled the same as a normal disconnect.
                    this.STATUS_VerySmallControl.Disconnect(false);
                }
            ));

            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.DRECORD_GraphicViewerControl.Disconnect(false);
                }
            ));

            this.m_Terminal.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.m_Terminal.Disconnect(false);
                }
            ));

            this.m_ECAM.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.m_ECAM.Disconnect(false);
                }
            ));

            // The same offline rule as in the constructor: a disconnect disables the ECAM page
            // only when the tool is online.
            if (Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);
            }
            else
            {
                EnableConnectedControl(false);
            }
        }

        /// <summary>
        /// Checks if can exit page.
        /// </summary>
        /// <returns></returns>
        public bool IsCanExitPage()
        {
            bool isCanExitPage = true;

            // Invoke blocks until the delegate has run, so the captured local already holds the
            // control's answer when the next line reads it.
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    isCanExitPage = this.DRECORD_GraphicViewerControl.IsCanExitPage();
                }
            ));

            // The graph viewer is asked first; if it refuses, the ECAM page is never queried and
            // no dialog is shown.
            if (isCanExitPage == false) { return isCanExitPage; }

            this.m_ECAM.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    isCanExitPage = this.m_ECAM.IsCanExitPage();
                }
            ));

            if (isCanExitPage == false)
            {
                // Answering No keeps the user on the page (returns false); answering Yes overrides
                // the ECAM page's refusal so the exit goes ahead.
                bool res = ModalDialogHandler.Instance.ShowModalWindow
                (
                    MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.mbCheckChanges),
                    MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.unSaved),
                    EDialogTheme.INFO,
                    "Yes",
                    "No",
                    false
                );

                if (res == false)
                {
                    return res;
                }
                else
                {
                    isCanExitPage = true;
                }
            }

            this.STATUS_VerySmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.STATUS_VerySmallControl.Disconnect(false);
                }
            ));
            
            return isCanExitPage;
        }

        /// <summary>
        /// Checks if any of the data was changed.
        /// </summary>
        /// <returns></returns>
        public bool IsDataChanged()
        {
            // The variable name is reused, but here true means some data changed. The results are
            // OR-ed, so one changed control is enough to return true.
            bool isCanExitPage = false;

            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    isCanExitPage |= this.DRECORD_GraphicViewerControl.IsDataChanged();
                }
            ));

            this.m_ECAM.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    isCanExitPage |= this.m_ECAM.IsDataChanged();
                }
            ));

            return isCanExitPage;
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            this.DRECORD_GraphicViewerControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.DRECORD_GraphicViewerControl.Close();
                }
            ));

            this.m_ECAM.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.m_ECAM.Close();
                }
            ));
        }

        /// <summary>
        /// Determines whether this instance is allowed to connected.
        /// </summary>
        /// <returns></returns>
        public bool IsAllowedConnected()
        {
            return true;
        }

        /// <summary>
        /// Determines whether do show communication combo.
        /// </summary>
        /// <returns></returns>
        public bool DoShowCommunicationCombo()
        {
            return true;
        }

        /// <summary>
        /// Determines whether [do show general buttons].
        /// </summary>
        /// <returns></returns>
        public bool DoShowGeneralButtons()
        {
            return true;
        }

        /// <summary>
        /// Determines whether [do show axis combo].
        /// </summary>
        /// <returns></returns>
        public bool DoShowAxisCombo()
        {
            return true;
        }

        /// <summary>
        /// Called by the parent when the axis is changed.
        /// </summary>
        /// <param name="axis">The new axis.</param>
        public void AxisChanged(string axis)
        {
            this.STATUS_VerySmallControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.STATUS_VerySmallControl.Axis = axis;
                }
            ));

            this.m_ECAM.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.m_ECAM.Axis = axis;
                }
            ));
        }   

        /// <summary>
        /// Views the changed.
        /// </summary>
        /// <param name="newView">The new view.</param>
        public void ViewChanged(string newView)
        {
        }


        /// <summary>
        /// Called by the parent when the communication crashes to ask if it should handle the communication error by itself
        /// </summary>
        /// <returns>true if page wants to handle</returns>
        public bool CynevexWindoDoHandleCommunicationError()
        {
            // Always returning true tells the parent that this page handles communication errors
            // itself.
            return true;
        }

        /// <summary>
        /// Enables the connected control.
        /// </summary>
        /// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
        private void EnableConnectedControl(bool isEnabled)
        {
            // Only the ECAM page is enabled or disabled here. The terminal, graph and status view
            // stay usable whatever the connection state.
            this.m_ECAM.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.m_ECAM.IsEnabled = (isEnabled);
                }
            ));
        }

        /// <summary>
        /// Handles the Error event of the Loader control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="GeneralServicesForTools.SimpleEvent_EventArgs"/> instance containing the event data.</param>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }

        /// <summary>
        /// Handles the UploadEnded event of the Loader control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="GeneralServicesForTools.SimpleEvent_EventArgs"/> instance containing the event data.</param>
        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }


        /// <summary>
        /// Handles the DownloadEnded event of the Loader control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="GeneralServicesForTools.SimpleEvent_EventArgs"/> instance containing the event data.</param>
        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }

        /// <summary>
        /// This takes the same path as AxisChanged but updates only the ECAM page; the status
        /// view's axis is left as it was.
        /// </summary>
        private void AxisChangedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.m_ECAM.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.m_ECAM.Axis = e.Message;
                }
            ));
        }

        private void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {
            this.FRAME_Main.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    // Terminal is matched with Contains, but the other tabs need an exact match. A
                    // message that matches none of them still gets saved as the remembered tab
                    // below.
                    if (e.Message.Contains(TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Terminal)))
                    {
                        this.FRAME_Main.Navigate(m_Terminal);
                    }
                    else if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Definition))
                    {
                        this.m_ECAM.SetTab(e.Message);
                        this.FRAME_Main.Navigate(m_ECAM);
                    }
                    else if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Edit))
                    {
                        this.m_ECAM.SetTab(e.Message);
                        this.FRAME_Main.Navigate(m_ECAM);
                    }
                    else if (e.Message == TabLikeButtonText.Instance.GetDataDescriptionByCode((int)TabLikeButtonText.ECODES.Execute_ECAM))
                    {
                        this.m_ECAM.SetTab(e.Message);
                        this.FRAME_Main.Navigate(m_ECAM);
                    }
                    // Every click writes the setting and saves it right away, so the last tab
                    // chosen survives a restart even if the tool closes abnormally.
                    SettingsHandler.Instance.SetSettingsData("ECAM_SubTool", e.Message);
                    SettingsHandler.Instance.Save();
                }
            ));
        }

        /// <summary>
        /// Handles the Ended event of the AllMotorsOff control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="GeneralServicesForTools.SimpleEvent_EventArgs"/> instance containing the event data.</param>
        private void AllMotorsOffEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.IsEnabled = true;
                }
            ));
        }

        /// <summary>
        /// Handles the Error event of the AllMotorsOff control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="GeneralServicesForTools.SimpleEvent_EventArgs"/> instance containing the event data.</param>
        private void AllMotorsOffErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.IsEnabled = true;
                }
            ));
        }

        /// <summary>
        /// Handles the Pressed event of the AllMotorsOff control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="GeneralServicesForTools.SimpleEvent_EventArgs"/> instance containing the event data.</param>
        private void AllMotorsOffPressedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // This disables the whole page while all motors are being switched off. Both the Ended
            // and the Error handlers enable it again, so a failed command does not leave the page
            // locked.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    this.IsEnabled = false;
                }
            ));
        }
    }
}
