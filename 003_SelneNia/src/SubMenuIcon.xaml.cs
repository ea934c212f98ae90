/*
 * Shows one sub-menu entry as an image icon and turns user actions on it into SimpleEvent
 * notifications. The constructor fills the icon's context menu with a pin item and a more-info
 * item, in English or Chinese depending on MainMenu.LanguageType. Mouse enter, mouse leave,
 * left-button press and the pin item each raise their own event, with this control as sender. More
 * Info opens an information dialog that names IconeName.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GeneralServices;
using GeneralServicesForTools;

namespace SelneNia
{
    public partial class SubMenuIcon : UserControl
    {
        /// <summary>
        /// Each event is raised with this control as sender and a new, empty SimpleEvent_EventArgs.
        /// When no handler is attached, nothing happens.
        /// </summary>
        public event SimpleEvent SubMenuItemClickedEvent;
        public event SimpleEvent SubMenuItemPinEvent;
        public event SimpleEvent SubMenuItemEnterEvent;
        public event SimpleEvent SubMenuItemLeaveEvent;

        public SubMenuItemDescription SubMenuItemDescription { get; set; }
        public string IconeName { get; set; }
        public int Index { get; set; }

        public SubMenuIcon()
        {
            this.InitializeComponent();

            // Clearing first removes any items the markup defined, so only the two items added
            // below appear. If LanguageType is neither 0 nor 1, the menu is left empty.
            theIcon.ContextMenu.Items.Clear();

            if (MainMenu.LanguageType == 0)
            {
                MenuItem menuItemToAdd = new MenuItem();
                menuItemToAdd.Header = "Pin To Favorite";

                menuItemToAdd.Click += SubMenuItemPin;
                theIcon.ContextMenu.Items.Add(menuItemToAdd);

                MenuItem menuItemMoreInfo = new MenuItem();
                menuItemMoreInfo.Header = "More Info";

                menuItemMoreInfo.Click += SubMenuMoreInfo;
                theIcon.ContextMenu.Items.Add(menuItemMoreInfo);
            }
            else if (MainMenu.LanguageType == 1)
            {
                MenuItem menuItemToAdd = new MenuItem();
                menuItemToAdd.Header = "添加到常用中";

                menuItemToAdd.Click += SubMenuItemPin;
                theIcon.ContextMenu.Items.Add(menuItemToAdd);

                MenuItem menuItemMoreInfo = new MenuItem();
                menuItemMoreInfo.Header = "更多信息";

                menuItemMoreInfo.Click += SubMenuMoreInfo;
                theIcon.ContextMenu.Items.Add(menuItemMoreInfo);
            }
        }
        
        /// <summary>
        /// This property is write-only. A null value clears the image; any other string is read as
        /// a relative URI.
        /// </summary>
        public string Source
        {
            set
            {
                if (value == null)
                {
                    theIcon.Source = null;
                    return;
                }
                
                System.Windows.Media.Imaging.BitmapImage img = new System.Windows.Media.Imaging.BitmapImage();
                // UriSource must be set between BeginInit and EndInit, because a BitmapImage reads
                // its settings only during that initialization.
                img.BeginInit();
                img.UriSource = new Uri(value, UriKind.Relative);
                img.EndInit();
                
                theIcon.Source = img;
            }
        }

        private void SubMenuItemPin(object sender, RoutedEventArgs e)
        {
            if (SubMenuItemPinEvent != null)
                SubMenuItemPinEvent(this, new SimpleEvent_EventArgs());
        }

        private void SubMenuMoreInfo(object sender, RoutedEventArgs e)
        {
            // The message joins the text looked up by code 14 with IconeName in double quotes and
            // a trailing space. The empty strings and false are passed unchanged.
            ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.Information),
                                                        MessBoxShowData.Instance.GetDataDescriptionByCode(14) + "\"" + IconeName + "\" ",
                                                        EDialogTheme.INFO,
                                                        "",
                                                        "",
                                                        false);
        }

        private void BRD_Icon_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (SubMenuItemEnterEvent != null)
                SubMenuItemEnterEvent(this, new SimpleEvent_EventArgs());
        }

        private void BRD_Icon_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (SubMenuItemLeaveEvent != null)
                SubMenuItemLeaveEvent(this, new SimpleEvent_EventArgs());
        }

        /// <summary>
        /// The click event fires on button press, not on release.
        /// </summary>
        private void BRD_Icon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (SubMenuItemClickedEvent != null)
                SubMenuItemClickedEvent(this, new SimpleEvent_EventArgs());
        }
    }
}
