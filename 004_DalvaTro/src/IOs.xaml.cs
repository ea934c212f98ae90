/*
 * A WPF page that hosts the digital and analog I/O configuration controls in BRDR_Main, shows one
 * at a time, and forwards connection, axis, exit-check and button actions to the shown control and
 * to Terminal_Box. The constructor fills a name-to-control map and an ordered name list. SetTool
 * swaps the displayed control. Prev/Next do not switch by themselves: they raise
 * InternalToolChangedEvent with the neighbouring name, and the subscriber is expected to call
 * SetTool. Most forwarding methods read BRDR_Main.Children[0], so they expect SetTool to have
 * placed a control first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using UIDataControlsInteractionWithController;
using Communication;
using System.Windows.Threading;
using GeneralServicesForTools;
using ConfigurationLib;
using SelneNia;
using GeneralServices;

namespace DalvaTro
{
    public partial class IOs : Page, GeneralServices.CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface, GeneralServices.MultiSubToolsInterface
    {
        #region member

        /// <summary>
        /// Backing delegate for InternalToolChangedEvent; BTN_Prev_Click and BTN_Next_Click invoke
        /// it with the name of the sub-tool to show next.
        /// </summary>
        private SimpleEvent mp;

        /// <summary>
        /// Keys are the exact display names given to SetTool, including the double space in
        /// "Digital  I/Os", so a caller's string must match character for character.
        /// </summary>
        private Dictionary<string, System.Windows.Controls.UserControl> m_ConfigurationNameToTool;
        /// <summary>
        /// Insertion order defines Prev/Next navigation: index 0 is "Digital  I/Os" and index 1 is
        /// "Analog  I/Os".
        /// </summary>
        private List<string> m_ConfigurationToolsName;

        /// <summary>
        /// Index into m_ConfigurationToolsName of the control last placed by SetTool; it stays 0
        /// until SetTool succeeds.
        /// </summary>
        private int m_CurrentToolIndex;

        #endregion

        #region general_methods
        public IOs()
        {
            InitializeComponent();

            m_ConfigurationNameToTool = new Dictionary<string, UserControl>();
            m_ConfigurationToolsName = new List<string>();
            {
                // The cast to SubToolInterface throws if the control does not implement it. All
                // three subscribed handlers only re-enable the page controls once a download,
                // upload or error ends.
                m_ConfigurationNameToTool.Add("Digital  I/Os", new Config_IO_Digital());
                ((GeneralServices.SubToolInterface)m_ConfigurationNameToTool["Digital  I/Os"]).DownloadEndedEvent += DownloadEndedEventHandler;
                ((GeneralServices.SubToolInterface)m_ConfigurationNameToTool["Digital  I/Os"]).UploadEndedEvent += UploadEndedEventHandler;
                ((GeneralServices.SubToolInterface)m_ConfigurationNameToTool["Digital  I/Os"]).ErrorEvent += ErrorEventHandler;
                // Adding the name after the map entry keeps the list order equal to construction
                // order, which Prev/Next rely on.
                m_ConfigurationToolsName.Add("Digital  I/Os");
            }

            {
                m_ConfigurationNameToTool.Add("Analog  I/Os", new Config_IO_Analog());
                ((GeneralServices.SubToolInterface)m_ConfigurationNameToTool["Analog  I/Os"]).DownloadEndedEvent += DownloadEndedEventHandler;
                ((GeneralServices.SubToolInterface)m_ConfigurationNameToTool["Analog  I/Os"]).UploadEndedEvent += UploadEndedEventHandler;
                ((GeneralServices.SubToolInterface)m_ConfigurationNameToTool["Analog  I/Os"]).ErrorEvent += ErrorEventHandler;
                m_ConfigurationToolsName.Add("Analog  I/Os");
            }
        }

        // Event
        public event SimpleEvent InternalToolChangedEvent
        {
            // Custom accessors take a lock on this so concurrent subscribe and unsubscribe calls
            // cannot lose a handler while combining into mp.
            add
            {
                lock (this)
                {
                    mp = (SimpleEvent)Delegate.Combine(mp, value);
                }
            }
            remove
            {
                lock (this)
                {
                    mp = (SimpleEvent)Delegate.Remove(mp, value);
                }
            }
        }




        public void SetTool(string subToolName)
        {
            // Names not in the map are ignored, leaving the current control and index unchanged.
            if (m_ConfigurationNameToTool.ContainsKey(subToolName))
            {
                LABLE_PageName.Content = subToolName;
                // Clearing first keeps exactly one child, so Children[0] is always the active
                // sub-tool in the other methods.
                BRDR_Main.Children.Clear();

                UserControl curPage = m_ConfigurationNameToTool[subToolName];
                BRDR_Main.Children.Add(curPage);

                // For example, SetTool("Analog  I/Os") sets the index to 1, so Prev can later go
                // back to index 0.
                m_CurrentToolIndex = m_ConfigurationToolsName.IndexOf(subToolName);
            }
        }


        #region CynevexPageCommunicationInterface_interface
        public void Connect()
        {
            var conn = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            // With no current connection, neither the terminal nor the sub-tool is connected.
            if (conn == null) return;

            // Dispatcher.Invoke runs synchronously on the UI thread, so Connect can be called from
            // another thread. The terminal connects before the sub-tool.
            Terminal_Box.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
            (
            delegate
            {
                Terminal_Box.Connect();
            }
            ));

            BRDR_Main.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
            (
            delegate
            {
                // Only a sub-tool that implements the communication interface is told to connect;
                // others are left alone.
                var interf = BRDR_Main.Children[0] as CynevexPageCommunicationInterface;
                if (interf != null)
                    interf.Connect();

            }
            ));
        }

        public void Disconnect(bool isCommunicationError = false)
        {

            // Teardown runs in the reverse order of Connect: the sub-tool first, then the
            // terminal.
            BRDR_Main.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
            (
            delegate
            {
                var interf = BRDR_Main.Children[0] as CynevexPageCommunicationInterface;
                if (interf != null)
                    interf.Disconnect();

            }
            ));

            Terminal_Box.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
            (
            delegate
            {
                Terminal_Box.Disconnect();
            }
            ));

            // In offline mode the controls stay editable after a disconnect; otherwise they are
            // disabled.
            if (Log4NetWrapper.Instance.OffLine)
                EnableConnectedControl(true);
            else
                EnableConnectedControl(false);
        }

        #endregion

        #region CynevexPageBaseInterface_interface

        public bool IsCanExitPage()
        {
            // Defaults to true, so a sub-tool that lacks CynevexPageBaseInterface never blocks
            // leaving the page.
            bool isCanExitPage = true;

            BRDR_Main.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
            (
            delegate
            {
                var interf = BRDR_Main.Children[0] as CynevexPageBaseInterface;
                if (interf != null)
                    isCanExitPage = interf.IsCanExitPage();
            }
            ));

            if (!isCanExitPage)
            {
                // When the sub-tool reports it cannot exit, the user is asked with Yes/No text
                // from message code 11. Yes lets the page exit anyway, and No returns false.
                bool approved = ModalDialogHandler.Instance.ShowModalWindow((string)LABLE_PageName.Content, MessBoxShowData.Instance.GetDataDescriptionByCode(11),
                      EDialogTheme.INFO, "Yes", "No", false);
                if (!approved)
                    return false;
                else
                    isCanExitPage = true;
            }
            return isCanExitPage;

        }

        public bool IsDataChanged()
        {
            // Despite its name, this variable holds the sub-tool's IsDataChanged result, which
            // defaults to false when the interface is missing.
            bool isCanExitPage = false;

            BRDR_Main.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
            (
            delegate
            {
                var interf = BRDR_Main.Children[0] as CynevexPageBaseInterface;
                if (interf != null)
                    isCanExitPage = interf.IsDataChanged();
            }
            ));

            return isCanExitPage;

        }

        public void Close()
        {
        }
        #endregion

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

        public void AxisChanged(string axis)
        {

            // The new axis goes to the terminal first and then to the shown sub-tool, if it
            // implements SubToolInterface.
            Terminal_Box.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
            (
            delegate
            {
                Terminal_Box.Axis = axis;
            }
            ));

            BRDR_Main.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
            (
            delegate
            {
                var interf = BRDR_Main.Children[0] as SubToolInterface;
                if (interf != null)
                    interf.Axis = axis;
            }
            ));
        }
        public void ViewChanged(string newView)
        {

        }

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }
        /// <summary>
        /// Enables or disables the shown sub-tool, the three action buttons and the terminal
        /// together. Each change goes through its own control's dispatcher, so callers on any
        /// thread can use this.
        /// </summary>
        private void EnableConnectedControl(bool isEnabled)
        {
            BRDR_Main.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
            (
            delegate
            {
                // Guards against a null first child before setting IsEnabled.
                if (BRDR_Main.Children[0] != null)
                    BRDR_Main.Children[0].IsEnabled = isEnabled;
            }
            ));

            BTN_CancelChanges.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
            (
             delegate
             {
                 BTN_CancelChanges.IsEnabled = isEnabled;
             }
             ));

            BTN_ApplyChanges.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
           (
            delegate
            {
                BTN_ApplyChanges.IsEnabled = isEnabled;
            }
            ));

            BTN_SaveToFlash.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
           (
            delegate
            {
                BTN_SaveToFlash.IsEnabled = isEnabled;
            }
            ));

            Terminal_Box.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
           (
            delegate
            {
                Terminal_Box.IsEnabled = isEnabled;
            }
            ));
        }
        #endregion

        #region buttons_handler
        private void BTN_CancelChanges_Click(object sender, RoutedEventArgs e)
        {
            // When online, the controls are disabled while the sub-tool cancels.
            // UploadEndedEventHandler, DownloadEndedEventHandler or ErrorEventHandler re-enables
            // them.
            if (Log4NetWrapper.Instance.OffLine)
                EnableConnectedControl(true);
            else
                EnableConnectedControl(false);

            BRDR_Main.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
            (
            delegate
            {
                var interf = BRDR_Main.Children[0] as SubToolInterface;
                if (interf != null)
                    interf.BTN_CancelChanges_Click();
            }
            ));
        }
        private void BTN_ApplyChanges_Click(object sender, RoutedEventArgs e)
        {
            // Same disable-then-forward pattern as cancel; the sub-tool's completion or error
            // event re-enables the controls.
            if (Log4NetWrapper.Instance.OffLine)
                EnableConnectedControl(true);
            else
                EnableConnectedControl(false);

            BRDR_Main.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
            (
            delegate
            {
                var interf = BRDR_Main.Children[0] as SubToolInterface;
                if (interf != null)
                    interf.BTN_ApplyChanges_Click();
            }
            ));
        }
        private void BTN_SaveToFlash_Click(object sender, RoutedEventArgs e)
        {
            bool approved;

            // Unsaved edits trigger an OK/Cancel warning with message code 32. Cancel returns
            // before anything is disabled or saved.
            if (IsDataChanged())
            {
                approved = ModalDialogHandler.Instance.ShowModalWindow((string)LABLE_PageName.Content, MessBoxShowData.Instance.GetDataDescriptionByCode(32),
                                                 EDialogTheme.INFO, "OK", "Cancel", false);

                if (!approved)
                    return;
            }

            if (Log4NetWrapper.Instance.OffLine)
                EnableConnectedControl(true);
            else
                EnableConnectedControl(false);

            // A new saver is created per click, and its save-ended or error event re-enables the
            // controls.
            DataControlsSaver saver = new DataControlsSaver();
            saver.ErrorEvent += ErrorEventHandler;
            saver.SaveEndedEvent += SaveEndedEventHandler;
            saver.Save();
        }
        #endregion

        #region subtool_interface_handler
        private void BTN_Prev_Click(object sender, RoutedEventArgs e)
        {
            // At index 0 there is no previous tool, so nothing is raised. From index 1 the event
            // carries "Digital  I/Os". m_CurrentToolIndex changes only when SetTool is called.
            int newIndex = m_CurrentToolIndex - 1;
            if (newIndex < 0)
                return;

            string newInternalName = this.m_ConfigurationToolsName[newIndex];
            if (mp != null)
                mp(this, new SimpleEvent_EventArgs(newInternalName));
        }
        private void BTN_Next_Click(object sender, RoutedEventArgs e)
        {
            int newIndex = m_CurrentToolIndex + 1;
            // With two tools, the last valid index is 1, so Next from the analog tool does
            // nothing.
            if (newIndex > this.m_ConfigurationToolsName.Count - 1)
                return;

            string newInternalName = this.m_ConfigurationToolsName[newIndex];
            if (mp != null)
                mp(this, new SimpleEvent_EventArgs(newInternalName));
        }
        #endregion

        /// <summary>
        /// These four handlers re-enable the controls even when online, ending the disabled state
        /// set before an operation.
        /// </summary>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }
        private void SaveEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }
        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }
        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }
        /// <summary>
        /// Sets the initial enabled state on load: editable offline, disabled online until an
        /// operation completes.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (Log4NetWrapper.Instance.OffLine)
                EnableConnectedControl(true);
            else
                EnableConnectedControl(false);

        }
        private void AllMotorsOffEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Unlike EnableConnectedControl, the all-motors-off handlers toggle the whole page.
            // The pressed handler disables it, and the ended and error handlers enable it again.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.IsEnabled = true;
            }));
        }
        private void AllMotorsOffErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.IsEnabled = true;
            }));
        }
        private void AllMotorsOffPressedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.IsEnabled = false;
            }));
        }

    }
}
