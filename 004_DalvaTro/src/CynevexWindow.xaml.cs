/*
 * Runs the main shell. The constructor wires the side bars, connection events and shortcut list,
 * loads the page data through PagesNavigator, builds the icon menu and shows the navigator's
 * current page. Every route to a tool (menu pop-up, side bar, a page's own request, Alt keys) ends
 * in ShowPage(int), which lets the leaving page refuse, moves the controller link from the old
 * page to the new one and sets which toolbars show. The connection state lives in m_IsConnected:
 * ConnectController sets it on the UI thread after a worker-thread connect, and
 * DisconnectController clears it.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Communication;
using GeneralServices;
using GeneralServicesForTools;
using IxveDor;
using SelneNia;
using UIDataControlsInteractionWithController;

namespace DalvaTro
{
    /// <summary>
    /// The start window (App.StartupUri): the tool menu built from the menu data file, the
    /// favourites and recent side bars, the connection/axis/view combos, the general buttons and
    /// a Frame that shows the current page. Pages are created by PagesNavigator.
    /// </summary>
    public partial class CynevexWindow : Window
    {
        /// <summary>
        /// Creates the pages and holds the menu data in which names, indexes and page classes are
        /// looked up.
        /// </summary>
        private PagesNavigator m_PagesNavigator;
        /// <summary>
        /// The page shown in FRAME_Page; null until the first ShowPage gets through, so each use is
        /// an 'as' cast followed by a null check.
        /// </summary>
        private Page m_CurrentPage;
        /// <summary>
        /// Each page ever shown, held once; Add returning true marks a first showing, and
        /// Window_Closing walks this set.
        /// </summary>
        private System.Collections.Generic.HashSet<Page> m_CreatedPages = new System.Collections.Generic.HashSet<Page>();
        /// <summary>
        /// Target of Alt+R; -1 until the first switch between two different pages.
        /// </summary>
        private int m_PreviousPageIndex = -1;
        /// <summary>
        /// True only between a successful ConnectController and the next DisconnectController; it
        /// gates page Connect calls, the Ctrl shortcuts, Alt+K and Save to flash.
        /// </summary>
        private bool m_IsConnected;
        /// <summary>
        /// Filled by Register in the constructor; the Ctrl shortcut commands are sent under this
        /// id.
        /// </summary>
        private ulong m_ShortcutsCommunicatorId;
        private Info m_Info = new Info();

        public CynevexWindow()
        {
            InitializeComponent();
            SIDEBAR_Favorites.Header = "Favorites";
            SIDEBAR_Recent.Header = "Recent Tools";
            SIDEBAR_Favorites.m_NewPageSelected += SideBar_NewPageSelected;
            SIDEBAR_Recent.m_NewPageSelected += SideBar_NewPageSelected;
            SIDEBAR_Favorites.m_PinItemToFavorit += PinItemToFavorit;
            SIDEBAR_Recent.m_PinItemToFavorit += PinItemToFavorit;

            // Whichever thread raises the event, the combo is refilled only on the UI thread.
            ConnHandlerList.Instance.ConnectionsListChangesEvent += (s, e) => Dispatcher.Invoke(new Action(FillConnectionsCombo));
            FillConnectionsCombo();
            DalvaTroCommunicator.Instance.DisconnectedEvent += CommunicationErrorEventHandler;
            DalvaTroCommunicator.Instance.CommunicationNotOpentEvent += CommunicationErrorEventHandler;
            // Registered with an empty handler: only the id is needed, so replies to shortcut
            // commands are dropped.
            DalvaTroCommunicator.Instance.Register(new DalvaTroCommunicatorEvent((s, e) => { }), ref m_ShortcutsCommunicatorId);
            ShortcutsListHandler.Instance.ShortcutItemsList = ShortcutsListHandler.Instance.ReadShortcutsFromFile(ShortcutsListHandler.DefaultShortCutFilePath);
            // Starts offline; ConnectController and DisconnectController flip these two flags
            // together.
            Log4NetWrapper.Instance.OffLine = true;
            Log4NetWrapper.Instance.OnLine = false;

            // The language picks the menu file (0 = English, 1 = Chinese); it follows the
            // language of the installed caption table.
            MainMenu.LanguageType = TabLikeButtonText.Instance.TabLikeButtonTextIsEnglish ? 0 : 1;
            m_PagesNavigator = new PagesNavigator();
            try
            {
                // Passes this window's handler so pages can ask for another tool; if loading fails
                // the constructor stops after the dialog, leaving no menu and no page.
                m_PagesNavigator.InitPagesData(InternalToolChangedEventHandler);
            }
            catch (Exception e)
            {
                ModalDialogHandler.Instance.ShowModalWindow(Properties.DalvaTro_Strings.Default.ErrorOnStart, e.Message, EDialogTheme.ERROR);
                return;
            }
            BuildMainMenu();
            ShowPage(m_PagesNavigator.GetCurrentPageIndex());
        }

        #region Menu

        private void BuildMainMenu()
        {
            // Each icon's position in the menu data, counted from 0.
            int index = 0;
            foreach (MainMenuItemDescription item in m_PagesNavigator.MainMenuData.ListOfItems)
            {
                SubMenu subMenu = new SubMenu();
                subMenu.TheSubMenuDescription = item.SubMenu;
                subMenu.InitIcons();
                MainMenuIcon icon = new MainMenuIcon();
                icon.IconeName = item.Name;
                icon.Index = index++;
                icon.Source = item.IconFile;
                icon.ToolTip = item.ToolTipData;
                icon.SubMenuDescription = item.SubMenu;
                icon.SubMenu = subMenu;
                // StaysOpen keeps the pop-up from closing on outside clicks, so opening and
                // closing follow only the mouse events below; each icon's lambdas capture its own
                // popup.
                Popup popup = new Popup { Child = subMenu, PlacementTarget = icon, Placement = PlacementMode.Bottom, StaysOpen = true };
                icon.MainMenuIconMouseEnterEvent += (s, e) => popup.IsOpen = true;
                // Leaving downwards goes into the sub-menu, which then closes it on its own leave.
                icon.MainMenuIconMouseLeaveEvent += (s, e) => { if (e.Y < icon.ActualHeight) popup.IsOpen = false; };
                subMenu.MouseLeavEvent += (s, e) => popup.IsOpen = false;
                // The pop-up closes before ShowPage, so it is gone even if the leaving page
                // refuses the switch.
                subMenu.SubMenuItemClickedEvent += (s, e) => { popup.IsOpen = false; ShowPage(e.SubMenuItemDescription.Name); };
                subMenu.SubMenuItemPinToFavoritEvent += PinItemToFavorit;
                PANEL_MainMenu.Children.Add(icon);
            }
        }

        private void SideBar_NewPageSelected(object sender, MenuItemDescriptionEventArgs e)
        {
            ShowPage(e.SubMenuItemDescription.Name);
        }

        /// <summary>
        /// Raised from both side bars and from every sub-menu, so pinning works the same from each
        /// of them.
        /// </summary>
        private void PinItemToFavorit(object sender, MenuItemDescriptionEventArgs e)
        {
            SIDEBAR_Favorites.SetMenuItem(CopyItem(e.SubMenuItemDescription, -1));
        }

        /// <summary>
        /// Each side bar keeps its own slot number in Index, so it gets its own copy of the item.
        /// </summary>
        private static SubMenuItemDescription CopyItem(SubMenuItemDescription item, int index)
        {
            SubMenuItemDescription copy = new SubMenuItemDescription(item.Name, item.PageClass, item.IconFile, item.SmallIconFile, item.ToolTipData);
            copy.ContextMenuItemsList = item.ContextMenuItemsList;
            copy.Index = index;
            return copy;
        }

        #endregion Menu

        #region Page switch

        /// <summary>
        /// A page asks for another tool (Prev/Next, sub-tools): e.Message is the sub-item name.
        /// </summary>
        private void InternalToolChangedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Pages may raise this off the UI thread; Invoke runs the switch on the UI thread and
            // waits for it to finish.
            Dispatcher.Invoke(new Action(() => ShowPage(e.Message)));
        }

        private void ShowPage(string itemName)
        {
            ShowPage(m_PagesNavigator.GetIndexByName(itemName));
        }

        private void ShowPage(int index)
        {
            SubMenuItemDescription item = m_PagesNavigator.GetItemDescritpionByIndex(index);
            // "NA" marks menu entries without a page: nothing changes, not even the recent list.
            if (item == null || item.PageClass == "NA")
            {
                return;
            }
            CynevexPageBaseInterface current = m_CurrentPage as CynevexPageBaseInterface;
            // The leaving page can refuse; a page outside CynevexPageBaseInterface always lets go.
            if (current != null && m_CurrentPage != null && !current.IsCanExitPage())
            {
                return;
            }
            Page page = m_PagesNavigator.GetPageByIndex(index);
            // Re-showing the same page keeps its link; only a page being left is disconnected, and
            // only while connected.
            if (page != m_CurrentPage && m_CurrentPage is CynevexPageCommunicationInterface && m_IsConnected)
            {
                ((CynevexPageCommunicationInterface)m_CurrentPage).Disconnect(false);
            }
            MultiSubToolsInterface multiSubTools = page as MultiSubToolsInterface;
            if (multiSubTools != null)
            {
                // A page hosting several tools is told which one the item names, also when that
                // page stays on screen.
                multiSubTools.SetTool(item.Name);
            }
            if (m_CurrentPage != null && page != m_CurrentPage)
            {
                // Read before CurrentPageIconData is reassigned below; re-showing the current page
                // keeps the old value.
                m_PreviousPageIndex = m_PagesNavigator.GetCurrentPageIndex();
            }
            FRAME_Page.Navigate(page);
            // Add returns true only on the first showing, so a Tester page is subscribed once
            // however often it is shown.
            if (m_CreatedPages.Add(page) && page is Tester)
            {
                ((Tester)page).CommunicationErrorEvent += CommunicationErrorEventHandler;
            }
            m_CurrentPage = page;
            m_PagesNavigator.CurrentPageIconData = item;
            // The recent bar gets its own copy with Index 0, so its slot numbering never touches
            // the menu's item.
            SIDEBAR_Recent.SetItemAtTop(CopyItem(item, 0));
            // Saved to disk on every switch, not only at exit.
            SettingsHandler.Instance.SetSettingsData("LastToolIndex", index.ToString());
            SettingsHandler.Instance.Save();

            CynevexPageBaseInterface pageBase = page as CynevexPageBaseInterface;
            // Pages outside CynevexPageBaseInterface get every toolbar.
            PANEL_Communication.Visibility = (pageBase == null || pageBase.DoShowCommunicationCombo()) ? Visibility.Visible : Visibility.Collapsed;
            PANEL_GeneralButtons.Visibility = (pageBase == null || pageBase.DoShowGeneralButtons()) ? Visibility.Visible : Visibility.Collapsed;
            CBOX_Axis.Visibility = (pageBase == null || pageBase.DoShowAxisCombo()) ? Visibility.Visible : Visibility.Collapsed;
            // The views a page takes are its menu item's <ContextMenu> list.
            CBOX_View.ItemsSource = item.ContextMenuItemsList;
            CBOX_View.Visibility = (item.ContextMenuItemsList.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
            // The new page is told the axis already selected, since the combo raises no change for
            // it.
            if (pageBase != null && CBOX_Axis.SelectedItem != null)
            {
                pageBase.AxisChanged((string)CBOX_Axis.SelectedItem);
            }
            // When the link was up before the switch, the new page connects once it is current.
            if (m_IsConnected && page is CynevexPageCommunicationInterface)
            {
                ((CynevexPageCommunicationInterface)page).Connect();
            }
        }

        private int GetIndexByPageClass(string className)
        {
            // Linear search where the first match wins; page classes carry the DalvaTro. prefix,
            // so "Terminal" matches "DalvaTro.Terminal". Returns -1 when nothing matches.
            for (int index = 0; index < m_PagesNavigator.GetNumberOfItems(); index++)
            {
                if (m_PagesNavigator.GetItemDescritpionByIndex(index).PageClass == "DalvaTro." + className)
                {
                    return index;
                }
            }
            return -1;
        }

        #endregion Page switch

        #region Connection

        private void FillConnectionsCombo()
        {
            // Rebuilt from scratch in connection-index order, so SelectedIndex maps straight onto
            // CurrentConnectionIndex.
            CBOX_Connections.Items.Clear();
            for (int index = 0; index < ConnHandlerList.Instance.NumOfConnections; index++)
            {
                CBOX_Connections.Items.Add(ConnHandlerList.Instance.GetConnection(index).ConnectionData.m_Name);
            }
            CBOX_Connections.SelectedIndex = ConnHandlerList.Instance.CurrentConnectionIndex;
        }

        private void CBOX_Connections_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored while connected, so the open link's index can't change under it; setting
            // SelectedIndex in FillConnectionsCombo also lands here.
            if (CBOX_Connections.SelectedIndex >= 0 && !m_IsConnected)
            {
                ConnHandlerList.Instance.CurrentConnectionIndex = CBOX_Connections.SelectedIndex;
            }
        }

        private void BTN_Connect_Click(object sender, RoutedEventArgs e)
        {
            ConnectController();
        }

        private void BTN_Disconnect_Click(object sender, RoutedEventArgs e)
        {
            DisconnectController(false);
        }

        /// <summary>
        /// Full connect (identity and command table) on a worker thread, with the progress window
        /// shown meanwhile; then the current page connects on the UI thread, as pages touch their
        /// controls in Connect.
        /// </summary>
        private void ConnectController()
        {
            // Nothing happens without a chosen connection or when already connected.
            CommHandler comm = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (comm == null || m_IsConnected)
            {
                return;
            }
            ProgressBarWindow progress = new ProgressBarWindow();
            progress.Owner = this;
            progress.Show();
            // Disabled at once so a second click can't start another connect while the worker
            // runs.
            BTN_Connect.IsEnabled = false;
            new Thread(() =>
            {
                // Blocks only the worker thread, so the UI and the progress window stay
                // responsive.
                bool isConnected = DalvaTroCommunicator.Instance.Connect(comm, true);
                // All control and state changes happen back on the UI thread; m_IsConnected is set
                // only here.
                Dispatcher.Invoke(new Action(() =>
                {
                    progress.Close();
                    // Stays disabled on success; after a failure it is enabled again so the user
                    // can retry.
                    BTN_Connect.IsEnabled = !isConnected;
                    if (!isConnected)
                    {
                        ModalDialogHandler.Instance.ShowModalWindow(Title, DalvaTroCommunicator.Instance.FailMessage, EDialogTheme.ERROR);
                        return;
                    }
                    m_IsConnected = true;
                    Log4NetWrapper.Instance.OnLine = true;
                    Log4NetWrapper.Instance.OffLine = false;
                    BTN_Disconnect.IsEnabled = true;
                    CBOX_Connections.IsEnabled = false;
                    CBOX_Axis.Items.Clear();
                    // At least one entry even when the identity reports no axes: 3 axes give A, B,
                    // C, and 0 axes give just A.
                    for (int axis = 0; axis < Math.Max(1, ControllerIdentityContainer.Instance.NumberOfAxes); axis++)
                    {
                        CBOX_Axis.Items.Add(((char)('A' + axis)).ToString());
                    }
                    // After Clear the index is -1, so this raises CBOX_Axis_SelectionChanged and
                    // the page gets AxisChanged before its Connect below.
                    CBOX_Axis.SelectedIndex = 0;
                    CynevexPageCommunicationInterface page = m_CurrentPage as CynevexPageCommunicationInterface;
                    if (page != null)
                    {
                        page.Connect();
                    }
                }));
            }).Start();
        }

        private void DisconnectController(bool isCommunicationError)
        {
            if (!m_IsConnected)
            {
                return;
            }
            // Cleared first, so a nested call stops at the check above.
            m_IsConnected = false;
            CynevexPageCommunicationInterface page = m_CurrentPage as CynevexPageCommunicationInterface;
            if (page != null)
            {
                page.Disconnect(isCommunicationError);
            }
            CommHandler comm = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            // After a communication error the link is left alone rather than closed from here.
            if (comm != null && !isCommunicationError)
            {
                comm.Disconnect();
            }
            Log4NetWrapper.Instance.OnLine = false;
            Log4NetWrapper.Instance.OffLine = true;
            BTN_Connect.IsEnabled = true;
            BTN_Disconnect.IsEnabled = false;
            CBOX_Connections.IsEnabled = true;
            // A save cut off by the disconnect gets no reply.
            BTN_SaveToFlash.IsEnabled = true;
        }

        private void CommunicationErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                CynevexPageBaseInterface page = m_CurrentPage as CynevexPageBaseInterface;
                // A page can handle the error itself by returning false; pages outside the
                // interface always lead to a disconnect.
                if (page == null || page.CynevexWindoDoHandleCommunicationError())
                {
                    DisconnectController(true);
                }
            }));
        }

        #endregion Connection

        #region Combos and general buttons

        private void CBOX_Axis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CynevexPageBaseInterface page = m_CurrentPage as CynevexPageBaseInterface;
            if (page != null && CBOX_Axis.SelectedItem != null)
            {
                page.AxisChanged((string)CBOX_Axis.SelectedItem);
            }
        }

        private void CBOX_View_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CynevexPageBaseInterface page = m_CurrentPage as CynevexPageBaseInterface;
            if (page != null && CBOX_View.SelectedItem != null)
            {
                page.ViewChanged((string)CBOX_View.SelectedItem);
            }
        }

        private void BTN_SaveToFlash_Click(object sender, RoutedEventArgs e)
        {
            // Offline nothing is sent, so no end would come.
            if (!m_IsConnected)
            {
                return;
            }
            CynevexGeneralButtonsInterface page = m_CurrentPage as CynevexGeneralButtonsInterface;
            if (page != null)
            {
                page.SaveToFlashStarted();
            }
            DataControlsSaver saver = new DataControlsSaver();
            // One handler serves both the end and the error event, so the button and the page are
            // restored either way, on the UI thread.
            SimpleEvent ended = (s, args) => Dispatcher.Invoke(new Action(() =>
            {
                BTN_SaveToFlash.IsEnabled = true;
                if (page != null)
                {
                    page.SaveToFlashEnded();
                }
            }));
            saver.SaveEndedEvent += ended;
            saver.ErrorEvent += ended;
            // Disabled before Save so a second click can't start another save;
            // DisconnectController enables it again.
            BTN_SaveToFlash.IsEnabled = false;
            saver.Save();
        }

        private void BTN_PassWord_Click(object sender, RoutedEventArgs e)
        {
            new PassWord { Owner = this }.Show();
        }

        private void BTN_ParWindow_Click(object sender, RoutedEventArgs e)
        {
            new ParWindow { Owner = this }.Show();
        }

        private void BTN_DataRecording_Click(object sender, RoutedEventArgs e)
        {
            new DataRecordingWindow { Owner = this }.Show();
        }

        #endregion Combos and general buttons

        #region Keys

        /// <summary>
        /// The Alt keys listed on the HowTo page; Ctrl+key sends a user shortcut's commands.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only exactly Alt: Alt+Ctrl or Alt+Shift match neither this branch nor the Ctrl one.
            if (Keyboard.Modifiers == ModifierKeys.Alt)
            {
                e.Handled = true;
                // While Alt is held, WPF reports the pressed key in SystemKey, and Key reads
                // System.
                switch (e.SystemKey)
                {
                    case Key.T: ShowPage(GetIndexByPageClass("Terminal")); break;
                    case Key.P: ShowPage(GetIndexByPageClass("Parameters")); break;
                    case Key.G: ShowPage(GetIndexByPageClass("GraphicViewer")); break;
                    case Key.M: ShowPage(GetIndexByPageClass("MotionsPanel")); break;
                    case Key.U: ShowPage(GetIndexByPageClass("UserProgramIDE")); break;
                    case Key.H: ShowPage(GetIndexByPageClass("HowTo")); break;
                    case Key.I: m_Info.ShowInfoWindow(); break;
                    // Goes back to the page left at the last switch; with -1, ShowPage goes on
                    // only if the navigator returns an item for it.
                    case Key.R: ShowPage(m_PreviousPageIndex); break;
                    case Key.D: DisconnectController(false); break;
                    case Key.C: ConnectController(); break;
                    case Key.K: if (m_IsConnected) { new AllMotorsOff().Start(); } break;
                    // Any other Alt key is passed on to default handling.
                    default: e.Handled = false; break;
                }
                return;
            }
            // Only while connected, as the commands go straight to the controller.
            if (Keyboard.Modifiers == ModifierKeys.Control && m_IsConnected)
            {
                CommHandler comm = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
                foreach (ShortcutItem shortcut in ShortcutsListHandler.Instance.ShortcutItemsList)
                {
                    // The key names are compared without regard to case, so a shortcut keyed "f5"
                    // matches Key.F5; every matching shortcut sends, not just the first.
                    if (!string.IsNullOrEmpty(shortcut.Key) && shortcut.Key.ToUpper() == e.Key.ToString().ToUpper())
                    {
                        // Commands may be split by line breaks or ';', and each is trimmed and
                        // sent with a CR appended: "a; b" followed by CR LF sends "a" and then
                        // "b".
                        foreach (string command in shortcut.Commands.Split(new[] { '\r', '\n', ';' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            DalvaTroCommunicator.Instance.Send(m_ShortcutsCommunicatorId, command.Trim() + "\r", comm);
                        }
                        e.Handled = true;
                    }
                }
            }
        }

        #endregion Keys

        /// <summary>
        /// Every page shown so far is asked whether it may close, then closed; then the link goes.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // All pages are asked before any is closed, so a single refusal cancels the exit with
            // every page still open.
            foreach (Page page in m_CreatedPages)
            {
                if (page is CynevexPageBaseInterface && !((CynevexPageBaseInterface)page).IsCanExitPage())
                {
                    e.Cancel = true;
                    return;
                }
            }
            foreach (Page page in m_CreatedPages)
            {
                if (page is CynevexPageBaseInterface)
                {
                    ((CynevexPageBaseInterface)page).Close();
                }
            }
            // A normal disconnect that also closes the link; it does nothing when already offline.
            DisconnectController(false);
        }
    }
}
