/*
 * Keeps up to five menu items in fixed slots and shows them as a column of icons in StackP_Fav.
 * Each item carries its own Index, and the slot helpers keep it in step with the item's slot as
 * items are pinned, pushed to the top, removed or swapped. Each change to the slots ends with
 * SetIcons, which rebuilds every icon and hooks its events back to this control. A header
 * containing "Recent" changes how existing items and context menus behave. Page selections and pin
 * requests are passed on through the two public events.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GeneralServicesForTools;
using GeneralServices;

namespace SelneNia
{
    /// <summary>
    /// Interaction logic for SideBarMenu.xaml
    /// </summary>
    public partial class SideBarMenu : UserControl
    {
        public event SubMenuItemEvent m_NewPageSelected;
        public event SubMenuItemEvent m_PinItemToFavorit;

        private const int MAX_NUM_OF_ICONS = 5;
        /// <summary>
        /// Null marks an empty slot. The constructor fixes the length at MAX_NUM_OF_ICONS.
        /// </summary>
        private SubMenuItemDescription[] m_MenuItemsDescriptoinList;

        public SideBarMenu()
        {
            InitializeComponent();
            m_MenuItemsDescriptoinList = new SubMenuItemDescription[MAX_NUM_OF_ICONS];
        }

        /// <summary>
        /// Returns an empty string for an out-of-range index or an empty slot, so callers can
        /// compare names without a null check.
        /// </summary>
        private string GetItemName(int index)
        {
            if (index < 0 || index >= m_MenuItemsDescriptoinList.Length)
                return "";
            if (m_MenuItemsDescriptoinList[index] != null)
                return m_MenuItemsDescriptoinList[index].Name;
            return "";
        }

        private bool IsNameExist(string name)
        {
            bool name_exist = false;
            for (int index = 0; index < m_MenuItemsDescriptoinList.Length; index++)
            {
                string item_name = GetItemName(index);
                name_exist |= (item_name == name);
            }
            return name_exist;
        }

        private void PinNewItem(SubMenuItemDescription item)
        {
            if (item == null)
                return;
            if (IsNameExist(item.Name))
                return;

            int index;
            // If no slot is null, the loop ends with index equal to the length. The check below
            // uses that to show the list-full dialog, and the item keeps its old Index.
            for (index = 0; index < m_MenuItemsDescriptoinList.Length; index++)
            {
                if (m_MenuItemsDescriptoinList[index] == null)
                {
                    m_MenuItemsDescriptoinList[index] = item;
                    item.Index = index;
                    break;
                }
            }

            if (index >= m_MenuItemsDescriptoinList.Length)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.ERROR), MessBoxShowData.Instance.GetDataDescriptionByCode(15), EDialogTheme.ERROR, "", "", false);
            }
        }

        public void SetMenuItem(SubMenuItemDescription item)
        {
            if (item == null)
                return;
            // A negative Index marks an item that has no slot yet. Otherwise the item replaces
            // whatever sits in its recorded slot.
            if(item.Index < 0)
                PinNewItem(item);
            else
                m_MenuItemsDescriptoinList[item.Index] = item;
            SetIcons();
        }

        public void SetItemAtTop(SubMenuItemDescription item)
        {
            if (item == null)
                return;

            // An item already present is reordered only in a recent list. Otherwise nothing
            // changes and the icons are not rebuilt.
            if (IsNameExist(item.Name))
            {
                if ((TBLOCK_Header.Text).Contains("Recent"))
                    MoveToTop(item);
                return;
            }

            //new item - delete last and shift others
            for (int index = m_MenuItemsDescriptoinList.Length - 1; index >= 0; index--)
                SetItemInNewIndex(index - 1, index);
            // The loop above copies slot 3 to 4, then 2 to 3, down to 0 to 1; index 0 is rejected
            // by SetItemInNewIndex. So A,B,C,D,E plus X becomes X,A,B,C,D, and E is dropped.
            m_MenuItemsDescriptoinList[0] = item;
            m_MenuItemsDescriptoinList[0].Index = 0;
            SetIcons();
        }

        public SubMenuItemDescription[] CurrentItems
        {
            // Returns the live array, so a caller's changes alter this menu's slots, but the icons
            // are not rebuilt.
            get { return m_MenuItemsDescriptoinList; }
        }

        private void SetIcons()
        {
            if (m_MenuItemsDescriptoinList == null)
                return;

            int i_Index = 0;

            // The old icons are discarded and new ones created, so handlers are attached only to
            // the fresh icons.
            StackP_Fav.Children.Clear();
            foreach (SubMenuItemDescription i_item in m_MenuItemsDescriptoinList)
            {
                SideBarMenuIcon smi = new SideBarMenuIcon();
                if (i_item != null)
                { 
                    smi.IconeName = i_item.Name;
                    smi.Source = i_item.SmallIconFile;
                    smi.ToolTip = i_item.ToolTipData;
                    smi.IconSubMenuItemDescription = i_item;
                    // i_Index counts only filled slots, so an icon's Index equals its slot number
                    // only when no empty slot comes before it.
                    smi.Index = i_Index++;
                    smi.SetContextMenu((TBLOCK_Header.Text).Contains("Recent"));
                    smi.m_NewPageSelected += new SubMenuItemEvent(NewPageSelected);
                    smi.m_SideBarItemPin += new SubMenuItemEvent(SideBarItemPin);
                    smi.m_SideBarItemUnpin += new SubMenuItemEvent(SideBarItemUnpin);
                    smi.m_SideBarItemMoveUp += new SubMenuItemEvent(SideBarItemMoveUp);
					smi.m_SideBarItemMoveDown += new SubMenuItemEvent(SideBarItemMoveDown);
                }
                else
                {
                    // Empty slots still get an icon with no image, so there is one icon per slot.
                    smi.Source = null;
                }
                StackP_Fav.Children.Add(smi);
            }
        }

        private void SetItemInNewIndex(int oldIndex, int newIndex)
        {
            if (oldIndex < 0 || oldIndex >= m_MenuItemsDescriptoinList.Length || newIndex < 0 || newIndex >= m_MenuItemsDescriptoinList.Length)
                return;
            // The reference is copied, not moved: the old slot still holds the item until the
            // caller overwrites or clears it.
            m_MenuItemsDescriptoinList[newIndex] = m_MenuItemsDescriptoinList[oldIndex];
            if (m_MenuItemsDescriptoinList[newIndex] != null)
                m_MenuItemsDescriptoinList[newIndex].Index = newIndex;
        }

        private void ReplaceTwoItems(int index_1, int index_2)
        {
            if (index_1 < 0 || index_1 >= m_MenuItemsDescriptoinList.Length || index_2 < 0 || index_2 >= m_MenuItemsDescriptoinList.Length)
                return;
            SubMenuItemDescription tempDescription = m_MenuItemsDescriptoinList[index_1];
            if (tempDescription == null)
                return;

            // For (2,1), slot 2 first takes slot 1's item, which gets Index 2. Slot 1 then takes
            // the saved item, which gets Index 1. Nothing happens if slot index_1 is empty.
            SetItemInNewIndex(index_2, index_1);
            m_MenuItemsDescriptoinList[index_2] = tempDescription;
            if (m_MenuItemsDescriptoinList[index_2] != null)
                m_MenuItemsDescriptoinList[index_2].Index = index_2;
        }

        private void SideBarItemPin(object sender, MenuItemDescriptionEventArgs e)
        {
            // Forwards with this control as sender, whereas NewPageSelected passes on the icon
            // that raised the event.
            if (m_PinItemToFavorit != null)
                m_PinItemToFavorit(this, e);
        }

        private void SideBarItemUnpin(object sender, MenuItemDescriptionEventArgs e)
        {
            int lastIndex = m_MenuItemsDescriptoinList.Length - 1;
            // Each later item moves up one slot and the last slot is cleared: removing B from
            // A,B,C,D,E gives A,C,D,E and one empty slot. This relies on the item's Index matching
            // its slot.
            for (int index = e.SubMenuItemDescription.Index; index < lastIndex; index++)
                SetItemInNewIndex(index + 1, index);
            m_MenuItemsDescriptoinList[lastIndex] = null;
            SetIcons();
        }

        private void SideBarItemMoveUp(object sender, MenuItemDescriptionEventArgs e)
        {
            if (e.SubMenuItemDescription.Index == 0)
                return;

            ReplaceTwoItems(e.SubMenuItemDescription.Index, e.SubMenuItemDescription.Index -1);
            SetIcons();
        }

        private void SideBarItemMoveDown(object sender, MenuItemDescriptionEventArgs e)
        {
            if (e.SubMenuItemDescription.Index == m_MenuItemsDescriptoinList.Length - 1)
                return;
            // Stops an item from being swapped into an empty slot below it.
            if(m_MenuItemsDescriptoinList[e.SubMenuItemDescription.Index + 1] == null)
                return;
            ReplaceTwoItems(e.SubMenuItemDescription.Index, e.SubMenuItemDescription.Index + 1);
            SetIcons();
        }

        private void NewPageSelected(object sender, MenuItemDescriptionEventArgs e)
        {
            if (m_NewPageSelected != null)
                m_NewPageSelected(sender, e);
        }

        private void MoveToTop(SubMenuItemDescription item)
        {
            // Starts from the item's own Index but prefers the slot found by name, with the last
            // match winning, because the item passed from SetItemAtTop may not be the one stored.
            int index = item.Index;
            for (int i = 0; i < m_MenuItemsDescriptoinList.Length; i++)
            {
                string item_name = GetItemName(i);
                if (item_name == item.Name)
                    index = i;
            }
            // Bubbles the item up by successive swaps. From slot 3, the swaps (3,2), (2,1), (1,0)
            // put it first and push the items above it down one.
            for (int i = index; i > 0; i--)
            {
                ReplaceTwoItems(i, i - 1);
            }
            SetIcons();
        }

        private void ResetFavorites_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < m_MenuItemsDescriptoinList.Length; i++)
            {
                // Every slot becomes empty, and SetIcons then shows five icons with no image.
                m_MenuItemsDescriptoinList[i] = null;
            }
            SetIcons();
        }

        public string Header
        {
            // Write-only. SetItemAtTop and SetIcons read this text to detect a recent list, but
            // setting it does not rebuild existing icons.
            set { TBLOCK_Header.Text = value; }
        }
    }
}
