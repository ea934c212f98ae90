/*
 * Hosts a set of configuration panels inside one page and shows one panel at a time in BRDR_Main,
 * next to a terminal box. SetTool picks the panel by display name, and Prev/Next walk the same
 * ordered name list by raising InternalToolChangedEvent. Connect, Disconnect, axis changes and the
 * Cancel/Apply buttons are forwarded to whichever panel is BRDR_Main.Children[0].
 * EnableConnectedControl locks or unlocks the panel, the action buttons and the terminal; panel
 * and saver events unlock them again when their work ends or fails. The offline flag of
 * Log4NetWrapper decides whether controls start unlocked when no link is up.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Threading;
using ConfigurationLib;
using UIDataControlsInteractionWithController;
using TerminalControls;
using GeneralServicesForTools;
using Communication;
using GeneralServices;

namespace DalvaTro
{
    public partial class Configuration : Page, CynevexPageCommunicationInterface, MultiSubToolsInterface, GeneralServices.CynevexPageBaseInterface
    {
        /// <summary>
        /// Raised by Prev/Next with the neighbouring panel name in the event args. Within this
        /// class the shown panel changes only in SetTool, so a handler must pass the name back to
        /// SetTool for the move to take effect.
        /// </summary>
        public event SimpleEvent InternalToolChangedEvent;

        /// <summary>
        /// Maps each display name to its single panel instance. Panels are created once in
        /// InitToolsList and reused, so a panel keeps its state when the user leaves it and comes
        /// back.
        /// </summary>
        private Dictionary<string, UserControl> m_ConfigurationNameToTool;
        /// <summary>
        /// Holds the same names as the dictionary, in the order they were added. This order alone
        /// defines what Prev and Next move to.
        /// </summary>
        private List<string> m_ConfigurationToolsName;
        /// <summary>
        /// Position of the shown panel in the name list. It is only updated when SetTool finds the
        /// name, so it stays at the old value for an unknown name.
        /// </summary>
        private int m_CurrentToolIndex;

        /// <summary>
        /// The name map and list are built once per page, so their contents depend on the language
        /// setting in effect at construction time.
        /// </summary>
        public Configuration()
        {
            InitializeComponent();
            InitToolsList();
        }

        public void SetTool(string subToolName)
        {
            // An unknown name leaves the current panel, label and buttons as they were, but
            // readTXT below still runs.
            if (m_ConfigurationNameToTool.ContainsKey(subToolName))
            {
                LABLE_PageName.Content = subToolName;
                // Clearing first keeps exactly one child in the border. Every other method treats
                // Children[0] as the active panel, so the order Clear then Add matters.
                BRDR_Main.Children.Clear();
                UserControl tcSel = m_ConfigurationNameToTool[subToolName];
                BRDR_Main.Children.Add(tcSel);

                // The list position, not the dictionary, drives Prev/Next. With six panels, index
                // 0 disables Prev and index 5 disables Next.
                m_CurrentToolIndex = m_ConfigurationToolsName.IndexOf(subToolName);
                // With a single-entry list, index 0 matches this branch first, so Next stays
                // enabled even though BTN_Next_Click will then find no further panel and return.
                if (m_CurrentToolIndex == 0)
                {
                    BTN_Prev.IsEnabled = false;
                    BTN_Next.IsEnabled = true;
                }
                else if (m_CurrentToolIndex == m_ConfigurationToolsName.Count - 1)
                {
                    BTN_Prev.IsEnabled = true;
                    BTN_Next.IsEnabled = false;
                }
                else
                {
                    BTN_Prev.IsEnabled = true;
                    BTN_Next.IsEnabled = true;
                }
            }
            // Runs on every SetTool call, so each panel switch resets the lock state from the
            // offline flag and triggers the panel's offline action.
            readTXT();
        }

        public void Connect()
        {
            // Looks up the connection at the current index. A null result returns before the panel
            // or terminal is told anything and before controls are unlocked.
            CommHandler t_Conn = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (t_Conn == null)
            {
                return;
            }

            // Dispatcher.Invoke is synchronous, so the panel has finished its own Connect before
            // the terminal is called and before the controls are enabled.
            BRDR_Main.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    CynevexPageCommunicationInterface t_IntFace = BRDR_Main.Children[0] as CynevexPageCommunicationInterface;
                    if (t_IntFace != null)
                    {
                        t_IntFace.Connect();
                    }
                }));

            Terminal_Box.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    Terminal_Box.Connect();
                }));

            //Only enable contains communication
            EnableConnectedControl(true);
        }

        /// <summary>
        /// Both the panel and the terminal are told false, whatever value the caller passes for
        /// isCommunicationError.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            BRDR_Main.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    CynevexPageCommunicationInterface t_IntFace = BRDR_Main.Children[0] as CynevexPageCommunicationInterface;
                    if (t_IntFace != null)
                    {
                        t_IntFace.Disconnect(false);
                    }
                }));

            Terminal_Box.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    Terminal_Box.Disconnect(false);
                }));

            // In offline mode the controls stay usable after a disconnect; otherwise they are
            // locked until the next Connect.
            if (Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);
                return;
            }

            EnableConnectedControl(false);
        }

        /// <summary>
        /// Returns true when the shown panel has no objection. When the panel objects, the user is
        /// asked with message code 11, and choosing Yes still allows leaving.
        /// </summary>
        public bool IsCanExitPage()
        {
            Boolean isCanExitPage = true;
            BRDR_Main.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    // Only the shown panel is asked. A panel that does not implement
                    // CynevexPageBaseInterface always lets the page be left.
                    CynevexPageBaseInterface t_IntFace = BRDR_Main.Children[0] as CynevexPageBaseInterface;
                    if (t_IntFace != null)
                    {
                        isCanExitPage = t_IntFace.IsCanExitPage();
                    }
                }));
            if (!isCanExitPage)
            {
                // The page label doubles as the dialog title, so it shows the name last passed to
                // SetTool.
                bool isOk = SelneNia.ModalDialogHandler.Instance.ShowModalWindow((string)LABLE_PageName.Content, MessBoxShowData.Instance.GetDataDescriptionByCode(11),
                        SelneNia.EDialogTheme.INFO, "Yes", "No", false);
                if (!isOk)
                {
                    return false;
                }
                else
                {
                    isCanExitPage = true;
                }
            }
            return isCanExitPage;
        }

        /// <summary>
        /// Reports only the shown panel. A panel without CynevexPageBaseInterface counts as
        /// unchanged, so the result is false.
        /// </summary>
        public Boolean IsDataChanged()
        {
            Boolean isCanExitPage = false;
            BRDR_Main.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    CynevexPageBaseInterface t_IntFace = BRDR_Main.Children[0] as CynevexPageBaseInterface;
                    if (t_IntFace != null)
                    {
                        isCanExitPage = t_IntFace.IsDataChanged();
                    }
                }));
            return isCanExitPage;
        }

        /// <summary>
        /// Nothing is released here; panels and their event subscriptions live as long as the page.
        /// </summary>
        public void Close()
        {
            
        }

        /// <summary>
        /// The four getters below return fixed true values, so the host always allows connecting
        /// and always shows the communication combo, general buttons and axis combo for this page.
        /// </summary>
        public Boolean IsAllowedConnected()
        {
            return true;
        }

        public Boolean DoShowCommunicationCombo()
        {
            return true;
        }

        public Boolean DoShowGeneralButtons()
        {
            return true;
        }

        public Boolean DoShowAxisCombo()
        {
            return true;
        }

        /// <summary>
        /// Forwards directly to the private handler, which ignores an empty axis string.
        /// </summary>
        public void AxisChanged(string axis)
        {
            AxisChangedEventHandler(axis);
        }

        /// <summary>
        /// View changes have no effect on this page.
        /// </summary>
        public void ViewChanged(string newView)
        {
        }

        /// <summary>
        /// Always true, so this page reports that it handles communication errors.
        /// </summary>
        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        //Disable or enable all controls except connect controls
        private void EnableConnectedControl(Boolean isEnabled)
        {
            // Each control is updated through its own Dispatcher.Invoke and waits until done. The
            // Count check lets this run before any panel has been placed. BTN_Prev and BTN_Next
            // are not touched, so navigation stays available while locked.
            BRDR_Main.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate ()
            {
                if ((BRDR_Main.Children.Count > 0) && (BRDR_Main.Children[0] != null))
                {
                    BRDR_Main.Children[0].IsEnabled = isEnabled;
                }
            }));

            BTN_CancelChanges.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    BTN_CancelChanges.IsEnabled = isEnabled;
                }));

            BTN_ApplyChanges.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    BTN_ApplyChanges.IsEnabled = isEnabled;
                }));

            BTN_SaveToFlash.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    BTN_SaveToFlash.IsEnabled = isEnabled;
                }));

            Terminal_Box.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    Terminal_Box.IsEnabled = isEnabled;
                }));
        }

        /// <summary>
        /// Locks the controls first. Unlocking depends on the panel raising one of the ended or
        /// error events subscribed in InitToolsList; a panel without SubToolInterface raises none
        /// of them here, so the controls stay locked.
        /// </summary>
        private void BTN_CancelChanges_Click(object sender, RoutedEventArgs e)
        {
            EnableConnectedControl(false);

            BRDR_Main.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    SubToolInterface t_SubToolInterface = BRDR_Main.Children[0] as SubToolInterface;
                    if (t_SubToolInterface != null)
                    {
                        t_SubToolInterface.BTN_CancelChanges_Click();
                    }
                }));
        }

        /// <summary>
        /// Forwards to the shown panel's own apply routine. If the panel does not implement
        /// SubToolInterface, nothing is applied.
        /// </summary>
        private void BTN_ApplyChanges_Click(object sender, RoutedEventArgs e)
        {
            // Controls are locked before the panel applies and stay locked until an end or error
            // event.
            EnableConnectedControl(false);

            BRDR_Main.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    SubToolInterface t_SubToolInterface = BRDR_Main.Children[0] as SubToolInterface;
                    if (t_SubToolInterface != null)
                    {
                        t_SubToolInterface.BTN_ApplyChanges_Click();
                    }
                }));
        }

        private void BTN_SaveToFlash_Click(object sender, RoutedEventArgs e)
        {
            // Unapplied edits trigger a warning with message code 32. Cancel stops before anything
            // is locked; OK saves what the device already holds, since the edits themselves are
            // not applied here.
            if (IsDataChanged())
            {
                bool isOk = SelneNia.ModalDialogHandler.Instance.ShowModalWindow((string)LABLE_PageName.Content, MessBoxShowData.Instance.GetDataDescriptionByCode(32),
                        SelneNia.EDialogTheme.INFO, "OK", "Cancel", false);
                if (!isOk)
                {
                    return;
                }
            }
            EnableConnectedControl(false);
            // A new saver is created on each click and only its ErrorEvent or SaveEndedEvent
            // unlocks the controls again.
            DataControlsSaver t_Saver = new DataControlsSaver();
            t_Saver.ErrorEvent += ErrorEventHandler;
            t_Saver.SaveEndedEvent += SaveEndedEventHandler;
            t_Saver.Save();
        }

        /// <summary>
        /// Shared by the saver and all six panels, so any reported error leaves the controls
        /// unlocked for another try.
        /// </summary>
        private void ErrorEventHandler(Object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }

        private void SaveEndedEventHandler(Object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }

        /// <summary>
        /// Upload and download completions from any panel have the same effect: the locked controls
        /// become usable again.
        /// </summary>
        private void UploadEndedEventHandler(Object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }

        private void DownloadEndedEventHandler(Object sender, SimpleEvent_EventArgs e)
        {
            EnableConnectedControl(true);
        }

        /// <summary>
        /// Only raises the event with the previous name. For example, at index 2 in the English
        /// list this sends "Protections", and at index 0 nothing happens.
        /// </summary>
        private void BTN_Prev_Click(object sender, RoutedEventArgs e)
        {
            int t_ConfigIndex = m_CurrentToolIndex - 1;
            if (t_ConfigIndex < 0)
            {
                return;
            }

            String t_ConfigName = m_ConfigurationToolsName[t_ConfigIndex];
            if (InternalToolChangedEvent != null)
            {
                InternalToolChangedEvent(this, new SimpleEvent_EventArgs(t_ConfigName));
            }
        }

        /// <summary>
        /// Mirror of Prev. With six panels, index 5 gives 6, which is past Count - 1, so the method
        /// returns without raising the event.
        /// </summary>
        private void BTN_Next_Click(object sender, RoutedEventArgs e)
        {
            int t_ConfigIndex = m_CurrentToolIndex + 1;
            if (t_ConfigIndex > (m_ConfigurationToolsName.Count - 1))
            {
                return;
            }

            String t_AxisName = m_ConfigurationToolsName[t_ConfigIndex];
            if (InternalToolChangedEvent != null)
            {
                InternalToolChangedEvent(this, new SimpleEvent_EventArgs(t_AxisName));
            }
        }

        /// <summary>
        /// An empty string means no axis is selected and is ignored, so neither the panel nor the
        /// terminal changes axis.
        /// </summary>
        private void AxisChangedEventHandler(string axis)
        {
            if (axis == "")
            {
                return;
            }

            BRDR_Main.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    SubToolInterface t_IntFace = BRDR_Main.Children[0] as SubToolInterface;
                    if (t_IntFace != null)
                    {
                        // The axis is set before the panel's cancel routine runs, so that routine
                        // works against the new axis.
                        t_IntFace.Axis = axis;
                        t_IntFace.BTN_CancelChanges_Click();
                    }
                }));

            Terminal_Box.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    // The terminal follows the same axis, so both views refer to the one axis
                    // chosen in the host combo.
                    Terminal_Box.Axis = axis;
                }));
        }

        /// <summary>
        /// Builds the name map and the name list side by side from the language setting.
        /// LanguageType 1 and 0 use the same six panel classes in the same order and differ only in
        /// the names; any other value leaves both collections empty.
        /// </summary>
        private void InitToolsList()
        {
            m_ConfigurationNameToTool = new Dictionary<string, UserControl>();
            m_ConfigurationToolsName = new List<string>();
            // Each panel is cast to SubToolInterface to hook its Download, Upload and Error
            // events. A panel class that does not implement it would throw InvalidCastException
            // here, in the constructor.
            if (SelneNia.MainMenu.LanguageType == 1)
            {
                m_ConfigurationNameToTool.Add("电机参数配置", new Config_MotorParameter());
                ((SubToolInterface)m_ConfigurationNameToTool["电机参数配置"]).DownloadEndedEvent += DownloadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["电机参数配置"]).UploadEndedEvent += UploadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["电机参数配置"]).ErrorEvent += ErrorEventHandler;
                // The list entry is added after the dictionary entry, and the same literal is used
                // for both, so SetTool's ContainsKey and IndexOf always agree for any shown name.
                m_ConfigurationToolsName.Add("电机参数配置");

                m_ConfigurationNameToTool.Add("保护", new Config_Safe());
                ((SubToolInterface)m_ConfigurationNameToTool["保护"]).DownloadEndedEvent += DownloadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["保护"]).UploadEndedEvent += UploadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["保护"]).ErrorEvent += ErrorEventHandler;
                m_ConfigurationToolsName.Add("保护");

                m_ConfigurationNameToTool.Add("数字I/O", new Config_IO_Digital());
                ((SubToolInterface)m_ConfigurationNameToTool["数字I/O"]).DownloadEndedEvent += DownloadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["数字I/O"]).UploadEndedEvent += UploadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["数字I/O"]).ErrorEvent += ErrorEventHandler;
                m_ConfigurationToolsName.Add("数字I/O");

                m_ConfigurationNameToTool.Add("控制模式", new Config_Select_Mode());
                ((SubToolInterface)m_ConfigurationNameToTool["控制模式"]).DownloadEndedEvent += DownloadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["控制模式"]).UploadEndedEvent += UploadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["控制模式"]).ErrorEvent += ErrorEventHandler;
                m_ConfigurationToolsName.Add("控制模式");

                m_ConfigurationNameToTool.Add("误差补偿", new FeedbackLib.ErrorMapping());
                ((SubToolInterface)m_ConfigurationNameToTool["误差补偿"]).DownloadEndedEvent += DownloadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["误差补偿"]).UploadEndedEvent += UploadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["误差补偿"]).ErrorEvent += ErrorEventHandler;
                m_ConfigurationToolsName.Add("误差补偿");

                m_ConfigurationNameToTool.Add("PDO数据", new HelpDocomentLib.PdoData_Terminal());
                ((SubToolInterface)m_ConfigurationNameToTool["PDO数据"]).DownloadEndedEvent += DownloadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["PDO数据"]).UploadEndedEvent += UploadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["PDO数据"]).ErrorEvent += ErrorEventHandler;
                m_ConfigurationToolsName.Add("PDO数据");

            }
            // The two language checks are independent ifs but test different values, so at most
            // one set is added. Running both would duplicate no key.
            if (SelneNia.MainMenu.LanguageType == 0)
            {
                m_ConfigurationNameToTool.Add("Parameter", new Config_MotorParameter());
                ((SubToolInterface)m_ConfigurationNameToTool["Parameter"]).DownloadEndedEvent += DownloadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["Parameter"]).UploadEndedEvent += UploadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["Parameter"]).ErrorEvent += ErrorEventHandler;
                m_ConfigurationToolsName.Add("Parameter");

                m_ConfigurationNameToTool.Add("Protections", new Config_Safe());
                ((SubToolInterface)m_ConfigurationNameToTool["Protections"]).DownloadEndedEvent += DownloadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["Protections"]).UploadEndedEvent += UploadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["Protections"]).ErrorEvent += ErrorEventHandler;
                m_ConfigurationToolsName.Add("Protections");

                m_ConfigurationNameToTool.Add("Digital I/Os", new Config_IO_Digital());
                ((SubToolInterface)m_ConfigurationNameToTool["Digital I/Os"]).DownloadEndedEvent += DownloadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["Digital I/Os"]).UploadEndedEvent += UploadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["Digital I/Os"]).ErrorEvent += ErrorEventHandler;
                m_ConfigurationToolsName.Add("Digital I/Os");

                m_ConfigurationNameToTool.Add("Select_Mode", new Config_Select_Mode());
                ((SubToolInterface)m_ConfigurationNameToTool["Select_Mode"]).DownloadEndedEvent += DownloadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["Select_Mode"]).UploadEndedEvent += UploadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["Select_Mode"]).ErrorEvent += ErrorEventHandler;
                m_ConfigurationToolsName.Add("Select_Mode");

                m_ConfigurationNameToTool.Add("Error Mapping", new FeedbackLib.ErrorMapping());
                ((SubToolInterface)m_ConfigurationNameToTool["Error Mapping"]).DownloadEndedEvent += DownloadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["Error Mapping"]).UploadEndedEvent += UploadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["Error Mapping"]).ErrorEvent += ErrorEventHandler;
                m_ConfigurationToolsName.Add("Error Mapping");

                m_ConfigurationNameToTool.Add("PDO Data", new HelpDocomentLib.PdoData_Terminal());
                ((SubToolInterface)m_ConfigurationNameToTool["PDO Data"]).DownloadEndedEvent += DownloadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["PDO Data"]).UploadEndedEvent += UploadEndedEventHandler;
                ((SubToolInterface)m_ConfigurationNameToTool["PDO Data"]).ErrorEvent += ErrorEventHandler;
                m_ConfigurationToolsName.Add("PDO Data");
            }
        }

        /// <summary>
        /// Sets the initial lock state when the page loads: open in offline mode, otherwise locked
        /// until Connect unlocks it.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);
                return;
            }

            EnableConnectedControl(false);
        }

        /// <summary>
        /// These three handlers toggle the whole page rather than single controls. The pressed
        /// event disables everything, and either the ended or the error event enables it again.
        /// </summary>
        private void AllMotorsOffEndedEventHandler(Object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    IsEnabled = true;
                }));
        }

        private void AllMotorsOffErrorEventHandler(Object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    IsEnabled = true;
                }));
        }

        /// <summary>
        /// Setting IsEnabled on the page also disables its children, including the Prev and Next
        /// buttons that EnableConnectedControl leaves alone.
        /// </summary>
        private void AllMotorsOffPressedEventHandler(Object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    IsEnabled = false;
                }));
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Resets the lock state from the offline flag and then asks the shown panel to run its
        /// offline action. It is called at the end of every SetTool, after the new panel is already
        /// Children[0].
        /// </summary>
        private void readTXT()
        {
            if (Log4NetWrapper.Instance.OffLine)
            {
                EnableConnectedControl(true);
            }
            else
            {
                // Online, the controls stay locked here until Connect or a panel or saver event
                // unlocks them.
                EnableConnectedControl(false);
            }

            BRDR_Main.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    // Only a panel that implements SubToolInterface gets the offline call; any
                    // other panel is left as it is.
                    SubToolInterface t_SubToolInterface = BRDR_Main.Children[0] as SubToolInterface;
                    if (t_SubToolInterface != null)
                    {
                        t_SubToolInterface.BTN_OffLine_Click();
                    }
                }));

        }
    }
}
