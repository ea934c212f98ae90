/*
 * A sidebar icon control that holds one menu item description and its slot number, and passes
 * clicks and context-menu choices to subscribers as events carrying that description. Before
 * raising an event, each handler copies the icon's Index into the description, so the receiver
 * knows which slot was acted on. SetContextMenu must be called to build the menu; it picks the
 * entries and their header language from MainMenu.LanguageType and from whether the item is
 * offered pinning or unpinning. "More Info" raises no event and opens an information dialog that
 * names the icon.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GeneralServices;

namespace SelneNia
{
    public partial class SideBarMenuIcon : UserControl
    {
        /// <summary>
        /// Each of these events is raised only by a handler below and carries a
        /// MenuItemDescriptionEventArgs built from m_SubMenuItemDescription; for the menu handlers,
        /// the sender is the clicked MenuItem.
        /// </summary>
        public event SubMenuItemEvent m_NewPageSelected;
        public event SubMenuItemEvent m_SideBarItemPin;
        public event SubMenuItemEvent m_SideBarItemUnpin;
        public event SubMenuItemEvent m_SideBarItemMoveUp;
        public event SubMenuItemEvent m_SideBarItemMoveDown;

        /// <summary>
        /// Set only through IconSubMenuItemDescription; it should be assigned before any subscribed
        /// click arrives, because the handlers write its Index and pass it on.
        /// </summary>
        private SubMenuItemDescription m_SubMenuItemDescription;
        private string m_IconeName = "";
        /// <summary>
        /// Copied into the description's Index each time an event is raised, not when it is set.
        /// </summary>
        private int m_Index;

        public SideBarMenuIcon()
        {
            InitializeComponent();
        }

        public string Source
        {
            // The property has no getter; null clears the image, and any other string is read as a
            // relative URI, so a string that is not a valid relative URI makes the Uri constructor
            // throw.
            set
            {
                if (value == null)
                {
                    theIcon.Source = null;
                    return;
                }

                BitmapImage theBitMapIcon = new BitmapImage();
                // Setting UriSource between BeginInit and EndInit makes the image load from it as
                // one initialisation.
                theBitMapIcon.BeginInit();
                theBitMapIcon.UriSource = new Uri(value, UriKind.Relative);
                theBitMapIcon.EndInit();

                theIcon.Source = theBitMapIcon;
            }
        }

        public SubMenuItemDescription IconSubMenuItemDescription
        {
            set
            {
                m_SubMenuItemDescription = value;
            }

        }

        public string IconeName
        {
            get
            {
                // Also forms the quoted name in the More Info dialog text.
                return (this.m_IconeName);
            }
            set
            {
                this.m_IconeName = value;
            }

        }

        public int Index
        {
            get
            {
                return (this.m_Index);
            }
            set
            {
                this.m_Index = value;
            }
           
        }
        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // With no subscriber the click is ignored and the description's Index is left as it
            // was.
            if (m_NewPageSelected != null)
            {
                this.m_SubMenuItemDescription.Index = this.m_Index;
                this.m_NewPageSelected(sender, new MenuItemDescriptionEventArgs(this.m_SubMenuItemDescription));
            }
        }

        public void SetContextMenu(bool isPinToFav)
        {
            MenuItem item = null;
            // Each call replaces the previous menu, so handlers attached by an earlier call are
            // dropped along with it.
            this.BRD_Icon.ContextMenu = new ContextMenu();

            // Only LanguageType values 0 and 1 add entries; any other value leaves an empty menu.
            // Both branches build the same order: pin or unpin, Move Up, Move Down, a separator,
            // More Info.
            if (MainMenu.LanguageType == 0)
            {
                if (isPinToFav)
                {
                    item = new MenuItem();
                    item.Header = "Pin To Favorite";
                    item.Click += new RoutedEventHandler(SideBarItemPinToFavorit);
                    this.BRD_Icon.ContextMenu.Items.Add(item);
                }
                else
                {
                    item = new MenuItem();
                    item.Header = "UnPin From Favorite";
                    item.Click += new RoutedEventHandler(SideBarItemUnpinToFavorit);
                    this.BRD_Icon.ContextMenu.Items.Add(item);
                }

                item = new MenuItem();
                item.Header = "Move Up";
                item.Click += new RoutedEventHandler(SideBarItemMoveUp);
                this.BRD_Icon.ContextMenu.Items.Add(item);

                item = new MenuItem();
                item.Header = "Move Down";
                item.Click += new RoutedEventHandler(SideBarItemMoveDown);
                this.BRD_Icon.ContextMenu.Items.Add(item);

                this.BRD_Icon.ContextMenu.Items.Add(new Separator());

                item = new MenuItem();
                item.Header = "More Info";
                item.Click += new RoutedEventHandler(SideBarItemMoreInfo);
                this.BRD_Icon.ContextMenu.Items.Add(item);
            }

            // The same layout as the branch above with other headers, wired to the same handlers.
            if (MainMenu.LanguageType == 1)
            {
                if (isPinToFav)
                {
                    item = new MenuItem();
                    item.Header = "锁定到常用中";
                    item.Click += new RoutedEventHandler(SideBarItemPinToFavorit);
                    this.BRD_Icon.ContextMenu.Items.Add(item);
                }
                else
                {
                    item = new MenuItem();
                    item.Header = "从最近中解除";
                    item.Click += new RoutedEventHandler(SideBarItemUnpinToFavorit);
                    this.BRD_Icon.ContextMenu.Items.Add(item);
                }

                item = new MenuItem();
                item.Header = "上移";
                item.Click += new RoutedEventHandler(SideBarItemMoveUp);
                this.BRD_Icon.ContextMenu.Items.Add(item);

                item = new MenuItem();
                item.Header = "下移";
                item.Click += new RoutedEventHandler(SideBarItemMoveDown);
                this.BRD_Icon.ContextMenu.Items.Add(item);

                this.BRD_Icon.ContextMenu.Items.Add(new Separator());

                item = new MenuItem();
                item.Header = "更多信息";
                item.Click += new RoutedEventHandler(SideBarItemMoreInfo);
                this.BRD_Icon.ContextMenu.Items.Add(item);
            }
        }

        private void SideBarItemPinToFavorit(object sender, RoutedEventArgs e)
        {
            // Pin, Unpin, MoveUp and MoveDown follow one pattern: do nothing without a subscriber,
            // otherwise stamp Index and raise the matching event.
            if (m_SideBarItemPin != null)
            {
                this.m_SubMenuItemDescription.Index = this.m_Index;
                this.m_SideBarItemPin(sender, new MenuItemDescriptionEventArgs(this.m_SubMenuItemDescription));
            }
        }

        private void SideBarItemUnpinToFavorit(object sender, RoutedEventArgs e)
        {
            if (m_SideBarItemUnpin != null)
            {
                this.m_SubMenuItemDescription.Index = this.m_Index;
                this.m_SideBarItemUnpin(sender, new MenuItemDescriptionEventArgs(this.m_SubMenuItemDescription));
            }
        }

        private void SideBarItemMoveUp(object sender, RoutedEventArgs e)
        {
            if (m_SideBarItemMoveUp != null)
            {
                this.m_SubMenuItemDescription.Index = this.m_Index;
                this.m_SideBarItemMoveUp(sender, new MenuItemDescriptionEventArgs(this.m_SubMenuItemDescription));
            }
        }

        private void SideBarItemMoveDown(object sender, RoutedEventArgs e)
        {
            if (m_SideBarItemMoveDown != null)
            {
                this.m_SubMenuItemDescription.Index = this.m_Index;
                this.m_SideBarItemMoveDown(sender, new MenuItemDescriptionEventArgs(this.m_SubMenuItemDescription));
            }
        }

        private void SideBarItemMoreInfo(object sender, RoutedEventArgs e)
        {
            // The message is data text 14 followed by the icon name in quotes; for example,
            // IconeName "Alarms" makes the text end with "Alarms" in quotes and a trailing space.
            ModalDialogHandler.Instance.ShowModalWindow(GeneralServicesForTools.MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)GeneralServicesForTools.MessBoxShowData.HeaderEnumCodes.Information),
                GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(14) + " \"" + this.IconeName + "\" ", EDialogTheme.INFO, "","",false);
        }
    }
}
