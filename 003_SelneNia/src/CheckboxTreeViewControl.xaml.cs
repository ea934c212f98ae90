/*
 * Builds and drives a WPF tree of checkboxes under a fixed "All Tests" root, keeping the checked
 * states of groups and their children consistent. SetData fills two lookups: a map from header
 * text to tree item, and a list of the non-root items in creation order. The map resolves a
 * checkbox's DataContext, or a TextBlock's text, back to its item, and the public methods use list
 * indices. Each item's checkbox is found by searching the visual tree for an element named "chk".
 * That search, and most of the reads and writes, are run through the item's Dispatcher.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System;

namespace SelneNia
{
    /// <summary>
    /// Interaction logic for CheckboxTreeView.xaml
    /// </summary>
    public partial class CheckboxTreeViewControl : UserControl
    {
        /// <summary>
        /// Input record for one row. Text becomes the header and lookup key, IsEnabled is stored in
        /// the tree item's Tag, and ForegroundColor becomes the item's Foreground.
        /// </summary>
        public class CheckboxTreeViewItem
        {
            public string Text;
            public bool IsChecked;
            public bool IsEnabled;
            public Brush ForegroundColor;
        }

        /// <summary>
        /// Non-root items in the order CreateNewItem made them; the public index-based methods
        /// index into this list, so index 0 is the first item after the root.
        /// </summary>
        private List<TreeViewItem> m_TreeViewItemsList = null;
        /// <summary>
        /// Header text to tree item, including the root under "All Tests"; keys are unique because
        /// CreateNewItem pads duplicates.
        /// </summary>
        private Dictionary<string, TreeViewItem> m_ItemNameToTreeViewItem = null;
        public CheckboxTreeViewControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates an item, attaches it under parent when parent is not null, and registers it in
        /// both lookups. It returns null when SetData has not yet created the lookups.
        /// </summary>
        private TreeViewItem CreateNewItem(ref TreeViewItem parent, CheckboxTreeViewItem item)
        {
            if (m_ItemNameToTreeViewItem == null ||
                m_TreeViewItemsList == null)
            {
                return null;
            }

            TreeViewItem newItem = new TreeViewItem();
            newItem.Header = item.Text;
            newItem.IsExpanded = true;
            // Tag holds IsEnabled as a boxed bool; the click handlers and ResetAllColors read it
            // back to treat disabled rows differently.
            newItem.Tag = item.IsEnabled;
            newItem.Foreground = item.ForegroundColor;

            if (parent != null)
            {
                parent.Items.Add(newItem);
            }
            // Header text is the lookup key, so a duplicate name gets leading spaces, one at a
            // time, until it is unique.
            while (m_ItemNameToTreeViewItem.ContainsKey((string)(newItem.Header)))
            {
                newItem.Header = " " + newItem.Header;
            }
            // Example: three items all named "Run" are stored as "Run", " Run" and "  Run", and
            // each row shows its padded header.
            m_ItemNameToTreeViewItem.Add((string)(newItem.Header), newItem);
            m_TreeViewItemsList.Add(newItem);
            return newItem;
        }

        /// <summary>
        /// Rebuilds the whole tree. In each category list, the first non-null entry becomes a child
        /// of the root and every later entry becomes its child. Example: [[A,B,C],[D]] gives root
        /// children A and D, puts B and C under A, and yields list indices A=0, B=1, C=2, D=3.
        /// </summary>
        public void SetData(List<List<CheckboxTreeViewItem>> listItems)
        {
            m_TreeViewItemsList = new List<TreeViewItem>();
            m_ItemNameToTreeViewItem = new Dictionary<string, TreeViewItem>();
            TreeViewItem rootItem = new TreeViewItem();
            rootItem.Header = "All Tests";
            rootItem.IsExpanded = true;
            // Each call replaces any earlier root, and both lookups are replaced.
            treeView1.Items.Clear();
            treeView1.Items.Add(rootItem);
            // Only the root goes into the map and not the list, so list indices start at the first
            // real item.
            m_ItemNameToTreeViewItem.Add((string)(rootItem.Header), rootItem);
            foreach (List<CheckboxTreeViewItem> categoryList in listItems)
            {
                if (categoryList == null)
                {
                    continue;
                }

                // Null entries are skipped, so the first non-null item of a category becomes the
                // group parent.
                bool isFirstChild = true;
                TreeViewItem parentItem = null;
                foreach (CheckboxTreeViewItem item in categoryList)
                {
                    if (item != null)
                    {
                        if (isFirstChild)
                        {
                            isFirstChild = false;
                            parentItem = CreateNewItem(ref rootItem, item);
                        }
                        else
                        {
                            CreateNewItem(ref parentItem, item);
                        }
                    }
                }
            }
        }

        #region Checkbox clicked events

        /// <summary>
        /// Pushes a group checkbox's new state down to every descendant whose checkbox is currently
        /// true or false. Then it sets the group to true when every counted child is checked, false
        /// when every one is unchecked, and null when they are mixed or none were counted.
        /// </summary>
        private void OnGroupCheckBoxClicked(CheckBox checkBox, TreeViewItem item)
        {
            List<CheckBox> selectedCheckBoxes = GetSelectedCheckBoxes(item.Items);
            bool isChecked = checkBox.IsChecked == true;
            int nChecked = 0;
            int nUnChecked = 0;
            foreach (CheckBox chk in selectedCheckBoxes)
            {
                // Checkboxes whose DataContext is not a known header are neither changed nor
                // counted.
                if (!m_ItemNameToTreeViewItem.ContainsKey((string)(chk.DataContext)))
                {
                    continue;
                }

                // A checkbox whose Tag is false is left as it is and counted as checked. Example:
                // unchecking a group with one such child and two normal ones gives nChecked=1 and
                // nUnChecked=2, so the group becomes null.
                if (chk.Tag != null && !((bool)(chk.Tag)))
                {
                   nChecked++;
                }
                else
                {
                    if (isChecked)
                    {
                        nChecked++;
                    }
                    else
                    {
                        nUnChecked++;
                    }
                    chk.IsChecked = isChecked;
                }
            }
            if (nChecked > 0 && nUnChecked == 0)
            {
                checkBox.IsChecked = true;
                return;
            }
            if (nChecked == 0 && nUnChecked > 0)
            {
                checkBox.IsChecked = false;
                return;
            }
            checkBox.IsChecked = null;
        }

        /// <summary>
        /// A leaf is kept two-state: when a click cycles it to indeterminate, it is forced to
        /// false.
        /// </summary>
        private void OnChildCheckBoxClicked(CheckBox checkBox, TreeViewItem item)
        {
            if (checkBox.IsChecked == null)
            {
                checkBox.IsChecked = false;
            }
        }

        /// <summary>
        /// Recomputes the checkbox of the clicked item's direct parent from all of that parent's
        /// descendants whose state is true or false. It moves only one level up, so clicking a
        /// nested child updates its group item but not the root.
        /// </summary>
        private void HandleParenOnClicked(CheckBox checkBox, TreeViewItem item)
        {
            TreeViewItem parentItem = (TreeViewItem)(item.Parent);
            List<CheckBox> selectedCheckBoxes = GetSelectedCheckBoxes(parentItem.Items);
            // With no counted checkboxes, isAllChecked stays true and the parent becomes checked.
            bool isAllChecked = true;
            bool isSomthingChecked = false;
            bool isChecked;
            foreach (CheckBox chk in selectedCheckBoxes)
            {
                isChecked = (chk.IsChecked == true);
                isAllChecked &= isChecked;
                isSomthingChecked |= isChecked;
            }
            UIElement element = GetChildControl(parentItem, "chk");
            if (element != null)
            {
                if (isAllChecked)
                {
                    ((CheckBox)(element)).IsChecked = true;
                }
                else if (!isSomthingChecked)
                {
                    ((CheckBox)(element)).IsChecked = false;
                }
                else
                {
                    ((CheckBox)(element)).IsChecked = null;
                }
            }
        }

        /// <summary>
        /// Handler for a checkbox click. It looks up the item through the checkbox's DataContext
        /// and applies group or leaf rules. After that, it refreshes the parent's tri-state
        /// whenever the item sits under another TreeViewItem.
        /// </summary>
        private void OnCheckBoxClicked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (!m_ItemNameToTreeViewItem.ContainsKey((string)(checkBox.DataContext)))
            {
                return;
            }
            TreeViewItem item = m_ItemNameToTreeViewItem[(string)(checkBox.DataContext)];
            if (item == null)
            {
                return;
            }
            if (item.HasItems)
            {
                OnGroupCheckBoxClicked(checkBox, item);
            }
            else
            {
                // Tag null or true means the row is enabled. A disabled leaf is snapped back to
                // checked, so a click cannot clear it.
                if (item.Tag == null || (bool)(item.Tag))
                {
                    OnChildCheckBoxClicked(checkBox, item);
                }
                else
                {
                    checkBox.IsChecked = true;
                }
            }
            if (item.Parent != null && item.Parent.GetType() == typeof(TreeViewItem))
            {
                HandleParenOnClicked(checkBox, item);
            }
        }

        /// <summary>
        /// Depth-first collection of the "chk" checkboxes in items and all their descendants. Each
        /// item's own checkbox comes before those of its subtree, and indeterminate ones are left
        /// out.
        /// </summary>
        private List<CheckBox> GetSelectedCheckBoxes(ItemCollection items)
        {
            if (items == null)
            {
                return null;
            }
            List<CheckBox> selectedCheckBoxes = new List<CheckBox>();
            foreach (TreeViewItem item in items)
            {
                UIElement element = GetChildControl(item, "chk");
                if (element != null)
                {
                    CheckBox checkBox = (CheckBox)(element);
                    if (checkBox.IsChecked != null)
                    {
                        selectedCheckBoxes.Add(checkBox);
                    }
                }
                List<CheckBox> subItems = GetSelectedCheckBoxes(item.Items);
                selectedCheckBoxes = selectedCheckBoxes.Concat(subItems).ToList<CheckBox>();
            }
            return selectedCheckBoxes;
        }
        /// <summary>
        /// Pre-order search of the visual tree under parentObject for the first FrameworkElement
        /// whose Name equals childName. It returns null when none matches.
        /// </summary>
        private UIElement GetChildControl(DependencyObject parentObject, string childName)
        {
            UIElement element = null;
            if (parentObject != null)
            {
                int totalChild = 0;
                // The child count is read through the dispatcher before the loop, and each child
                // is then fetched the same way.
                parentObject.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    totalChild = VisualTreeHelper.GetChildrenCount(parentObject);
                }));
                for (int i = 0; i < totalChild; i++)
                {
                    DependencyObject childObject = null;
                    parentObject.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        childObject = VisualTreeHelper.GetChild(parentObject, i);
                        // return element that equal childName
                        if (childObject is FrameworkElement && (childObject as FrameworkElement).Name == childName)
                        {
                            element = childObject as UIElement;
                            // This return leaves only the lambda; the check after the Invoke call
                            // is what stops the loop once a match is found.
                            return;
                        }
                        // Recursion into the child, whose result is tested after the Invoke to end
                        // the search early.
                        element = GetChildControl(childObject, childName);
                    }));
                    if (element != null)
                    {
                        break;
                    }
                }
            }
            return element;
        }

        #endregion

        #region Interfaces

        /// <summary>
        /// True only when the checkbox at this list index is definitely checked; indeterminate, a
        /// missing checkbox or an out-of-range index all give false. The list must already exist,
        /// so SetData has to have run first.
        /// </summary>
        public bool IsItemChecked(int index)
        {
            if (index < 0 || index >= m_TreeViewItemsList.Count)
            {
                return false;
            }
            TreeViewItem item = m_TreeViewItemsList[index];
            UIElement element = GetChildControl(item, "chk");
            if (element == null)
            {
                return false;
            }
            bool isChecked = false;
            element.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                isChecked = ((CheckBox)(element)).IsChecked == true;
            }));
            return isChecked;
        }

        /// <summary>
        /// Paints the row's TreeViewItem background, not the checkbox; an out-of-range index is
        /// ignored.
        /// </summary>
        public void SetItemColor(int index, System.Windows.Media.Brush color)
        {
            if (index < 0 || index >= m_TreeViewItemsList.Count)
            {
                return;
            }
            TreeViewItem item = m_TreeViewItemsList[index];
            if (item == null)
            {
                return;
            }

            item.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                item.Background = color;
            }));
        }

        /// <summary>
        /// Sets the checkbox's Background and BorderBrush for the item at this list index; nothing
        /// happens when the index is out of range or no "chk" is found.
        /// </summary>
        public void SetChckeBoxColor(int index, System.Windows.Media.Brush background, System.Windows.Media.Brush border)
        {
            if (index < 0 || index >= m_TreeViewItemsList.Count)
            {
                return;
            }
            TreeViewItem item = m_TreeViewItemsList[index];
            UIElement element = GetChildControl(item, "chk");
            if (element == null)
            {
                return;
            }
            element.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                ((CheckBox)(element)).Background = background;
                ((CheckBox)(element)).BorderBrush = border;
            }));
        }

        /// <summary>
        /// Restores checkbox colours on every non-root item. Enabled rows copy the root checkbox's
        /// current background and border, and disabled rows get White and Silver. It returns early
        /// if SetData has not run or the root has no "chk".
        /// </summary>
        public void ResetAllColors()
        {
            if (m_ItemNameToTreeViewItem == null)
            {
                return;
            }
            // These Black values are overwritten by the root checkbox's brushes before they are
            // used.
            Brush baseBackColor = Brushes.Black;
            Brush baseBorderColor = Brushes.Black;
            TreeViewItem root = m_ItemNameToTreeViewItem["All Tests"];
            UIElement rootElement = GetChildControl(root, "chk");
            if (rootElement == null)
            {
                return;
            }
            root.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                baseBackColor = ((CheckBox)(rootElement)).Background;
                baseBorderColor = ((CheckBox)(rootElement)).BorderBrush;
            }));
            for (int i = 0; i < m_TreeViewItemsList.Count; i++)
            {
                // The cast relies on CreateNewItem having stored a bool in Tag for every listed
                // item.
                if ((bool)(m_TreeViewItemsList[i].Tag) == false)
                {
                    SetChckeBoxColor(i, Brushes.White, Brushes.Silver); 
                }
                else
                {
                    SetChckeBoxColor(i, baseBackColor, baseBorderColor); 
                }
            }
        }
                                    
        #endregion

        /// <summary>
        /// Clears any selection at once, so clicking a row never leaves it shown as selected.
        /// </summary>
        private void treeView1_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            treeView1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                TreeViewItem item = treeView1.SelectedItem as TreeViewItem;
                if (item != null)
                {
                    item.IsSelected = false;
                }
            }));
        }

        /// <summary>
        /// Toggles the checkbox of the TreeViewItem that raised the event; only true becomes false,
        /// and false or null becomes true. It does nothing when the sender is not a TreeViewItem.
        /// </summary>
        private void treeView1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            treeView1.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                TreeViewItem item = sender as TreeViewItem;
                if (item != null)
                {
                    UIElement element = GetChildControl(item, "chk");
                    bool isChecked = !(((CheckBox)(element)).IsChecked == true);
                    ((CheckBox)(element)).IsChecked = isChecked;        
                }
            }));
        }

        /// <summary>
        /// Lets a click on a row's label toggle its checkbox. It then runs OnCheckBoxClicked, so
        /// group and parent rules apply as for a direct click.
        /// </summary>
        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock textblock = sender as TextBlock;
            // The label text has to match the stored header exactly, including any padding spaces
            // added for duplicates.
            TreeViewItem item = m_ItemNameToTreeViewItem[textblock.Text];
            UIElement element = GetChildControl(item, "chk");
            if (element == null)
            {
                return;
            }

            // A disabled checkbox ignores label clicks as well.
            if (((CheckBox)element).IsEnabled == false)
            {
                return;
            }

            bool isChecked = !(((CheckBox)(element)).IsChecked == true);
            ((CheckBox)(element)).IsChecked = isChecked;
            OnCheckBoxClicked(element, new RoutedEventArgs());
        }
        /// <summary>
        /// Write-only switch that sets IsHitTestVisible on the root item. In WPF, false there stops
        /// mouse hit testing for the root and everything beneath it. The "All Tests" key must
        /// exist, so SetData has to run first.
        /// </summary>
        public bool DoAllowClick
        {
            set
            {
                TreeViewItem root   = m_ItemNameToTreeViewItem["All Tests"];
                root.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    root.IsHitTestVisible = value;
                }));
            }
        }
    }
}
