/*
 * Builds a WPF user control that shows one icon per item of a submenu description and re-raises
 * the icons' events to outside listeners. A caller sets TheSubMenuDescription and then calls
 * InitIcons, which creates each icon and subscribes private handlers to its click, pin, enter and
 * leave events. Click and pin are wrapped with the icon's item description, while enter and leave
 * pass through unchanged.
 */
using GeneralServices;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GeneralServicesForTools;

namespace SelneNia {
    public partial class SubMenu : UserControl {
        public SubMenu() {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only and read only by InitIcons, so setting it after the icons are built does not
        /// change them.
        /// </summary>
        private SubMenuDescription m_SubMenuDescription;
        public SubMenuDescription TheSubMenuDescription {
            set { m_SubMenuDescription = value;  }
        }
    
        /// <summary>
        /// Appends the icons to SP_Main in ListOfItems order, so each call adds another set. A null
        /// description leaves the panel as it is.
        /// </summary>
        public void InitIcons() {
            if (m_SubMenuDescription == null)
                return;
            SubMenuIcon subMenuIcon;
            foreach (SubMenuItemDescription subMenuItemDescription in m_SubMenuDescription.ListOfItems) {
                subMenuIcon = new SubMenuIcon();
                subMenuIcon.IconeName = subMenuItemDescription.Name;
                subMenuIcon.Source = subMenuItemDescription.IconFile;
                subMenuIcon.ToolTip = subMenuItemDescription.ToolTipData;
                subMenuIcon.SubMenuItemDescription = subMenuItemDescription;
                subMenuIcon.Visibility = System.Windows.Visibility.Visible;
                
                subMenuIcon.SubMenuItemClickedEvent += new SimpleEvent(SubMenuItemClickedEventHandler);
                subMenuIcon.SubMenuItemPinEvent += new SimpleEvent(SubMenuItemPinToFavoritEventHandler);
                subMenuIcon.SubMenuItemEnterEvent += new SimpleEvent(SubMenuItemMouseEnterEventHandler);
                subMenuIcon.SubMenuItemLeaveEvent += new SimpleEvent(SubMenuItemMouseLeaveEventHandler);

                SP_Main.Children.Add(subMenuIcon);
            }
        }

        private void SubMenuItemClickedEventHandler(object sender, SimpleEvent_EventArgs e) {
            // Only senders that are SubMenuIcon are forwarded, because the event payload is that
            // icon's SubMenuItemDescription.
            SubMenuIcon menuItem = sender as SubMenuIcon;
            if (menuItem == null)
                return;
            if (SubMenuItemClickedEvent != null)
                SubMenuItemClickedEvent(sender, new MenuItemDescriptionEventArgs(menuItem.SubMenuItemDescription));
        }

        private void SubMenuItemPinToFavoritEventHandler(object sender, SimpleEvent_EventArgs e) {
            SubMenuIcon menuItem = sender as SubMenuIcon;
            if (menuItem == null)
                return;
            if (SubMenuItemPinToFavoritEvent != null)
                SubMenuItemPinToFavoritEvent(sender, new MenuItemDescriptionEventArgs(menuItem.SubMenuItemDescription));
        }


        /// <summary>
        /// Keeps the icon as sender and passes the original args, so listeners can tell which icon
        /// the mouse entered.
        /// </summary>
        private void SubMenuItemMouseEnterEventHandler(object sender, SimpleEvent_EventArgs e) {
            if (SubMenuItemEnterEvent != null)
                SubMenuItemEnterEvent(sender, e);
        }
    
        private void SubMenuItemMouseLeaveEventHandler(object sender, SimpleEvent_EventArgs e) {
            if (SubMenuItemLeaveEvent != null)
                SubMenuItemLeaveEvent(sender, e);
        }

        /// <summary>
        /// Fires with the control itself as sender when the mouse leaves the whole submenu, not a
        /// single icon.
        /// </summary>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e) {
            if (MouseLeavEvent != null)
                MouseLeavEvent(this, new SimpleEvent_EventArgs());
        }

        public event SubMenuItemEvent SubMenuItemClickedEvent;
        public event SimpleEvent MouseLeavEvent;
        public event SimpleEvent SubMenuItemEnterEvent;
        public event SimpleEvent SubMenuItemLeaveEvent;
        public event SubMenuItemEvent SubMenuItemPinToFavoritEvent;
    }
}
