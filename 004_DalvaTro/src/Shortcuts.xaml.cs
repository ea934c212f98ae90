/*
 * Provides a page for editing keyboard shortcuts, each pairing a name, a command text and a key
 * string, kept in the shared ShortcutsListHandler collection and shown in LBOX_ShortCuts.
 * Selecting a list entry copies it into the three edit boxes, and the add, update, delete and move
 * buttons change the shared collection, rebind the list box and clear m_IsCanExitPage to mark
 * unsaved changes. Save writes the collection to the default shortcut file and Cancel reloads it
 * from there, both setting the flag back to true. Other files can be loaded, appended or saved
 * through file dialogs. The communication methods pass connect, disconnect and axis changes to the
 * terminal control on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Forms;


using SelneNia;
using Communication;
using GeneralServices;
using GeneralServicesForTools;


namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for Shortcuts.xaml
    /// </summary>
    public partial class Shortcuts : Page, CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface
    {
        /// <summary>
        /// Characters a shortcut key may not begin with; the add and update handlers compare them
        /// case-sensitively against the first character of the key box.
        /// </summary>
        List<char> m_ControlCharInUse;
        /// <summary>
        /// True when no edits are pending since the last load, save or cancel; any edit or key
        /// release in the wired text boxes sets it to false.
        /// </summary>
        private bool m_IsCanExitPage;


        /// <summary>
        /// Builds the reserved key list and starts with no pending changes.
        /// </summary>
        public Shortcuts()
        {
            InitializeComponent();
            m_ControlCharInUse = new List<char>();
            m_ControlCharInUse.Add('+');
            m_ControlCharInUse.Add('-');
            m_ControlCharInUse.Add('C');
            m_ControlCharInUse.Add('E');
            m_ControlCharInUse.Add('S');
            m_IsCanExitPage = true;
        }

        /// <summary>
        /// Uses the current connection index to fetch a handler; with none available it only
        /// disconnects the terminal if the terminal is enabled, otherwise it tells the terminal to
        /// connect.
        /// </summary>
        public void Connect()
        {
            int connectionIndex = ConnHandlerList.Instance.CurrentConnectionIndex;
            CommHandler commHandler = ConnHandlerList.Instance.GetConnection(connectionIndex);
            if (commHandler == null)
            {
                // The enabled state is read through the dispatcher because this method may be
                // called off the UI thread; Invoke runs the delegate synchronously and returns its
                // bool.
                if ((bool)Terminal_Box.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    (Func<bool>)delegate() { return Terminal_Box.IsEnabled; }) == true)
                {
                    Disconnect();
                }
                return;
            }
            Terminal_Box.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                (Action)delegate()
                    {
                        Terminal_Box.Connect();
                    });
        }

        /// <summary>
        /// Always asks the terminal to disconnect with false, whatever isCommunicationError holds,
        /// marshalled synchronously onto the UI thread.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            Terminal_Box.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                (Action)delegate()
                    {
                        Terminal_Box.Disconnect(false);
                    });
        }


        /// <summary>
        /// When edits are pending, asks a Yes/No question and blocks leaving the page on No; with
        /// no pending edits it always allows leaving.
        /// </summary>
        public bool IsCanExitPage()
        {
            if (m_IsCanExitPage == false)
            {
                bool k;
                k = ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(20), MessBoxShowData.Instance.GetDataDescriptionByCode(11), EDialogTheme.INFO, "Yes", "No");
                if (k == false)
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsDataChanged()
        {            
            // Reports pending edits as the inverse of the exit flag.
            return !m_IsCanExitPage;
        }

        // Close methods do nothing here.
        public void Close()
        {
        }


        // For all of these methods, no implementation is required here.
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
        /// Forwards the new axis name to the terminal on the UI thread.
        /// </summary>
        public void AxisChanged(string axis)
        {
            Terminal_Box.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                (Action)delegate()
                    {
                        Terminal_Box.Axis = axis;
                    });
        }

        public void ViewChanged(string newView)
        {
            // nothing to implement.
        }

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }




        /// <summary>
        /// Adds a shortcut from the edit boxes after two checks: the key must not start with a
        /// reserved character and must not equal an existing key. An empty key passes the first
        /// check but still counts as a duplicate of another empty key.
        /// </summary>
        private void BTN_AddShortcut_Click(object sender, RoutedEventArgs e)
        {
            foreach (char currchr in m_ControlCharInUse)
            {
                // The length test keeps Text[0] from throwing on an empty key box.
                if (TB_ShortcutChar.Text.Length > 0 && currchr == TB_ShortcutChar.Text[0])
                {
                    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(20), MessBoxShowData.Instance.GetDataDescriptionByCode(64), EDialogTheme.ERROR);
                    return;
                }
            }

            // Compares the full key string, so "ab" and "a" are different keys.
            foreach (ShortcutItem currShcut in LBOX_ShortCuts.Items)
            {
                if (currShcut.Key == TB_ShortcutChar.Text)
                {
                    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(20), MessBoxShowData.Instance.GetDataDescriptionByCode(65), EDialogTheme.ERROR);
                    return;
                }
            }


            ShortcutItem newShortcut = new ShortcutItem();
            newShortcut.Name = TB_ShortcutName.Text;
            newShortcut.Commands = TB_ShortcutCmd.Text;
            newShortcut.Key = TB_ShortcutChar.Text;

            // add the shortcut to the list.            
            ShortcutsListHandler.Instance.ShortcutItemsList.Add(newShortcut);

            // Bind the data to the listbox.
            LBOX_ShortCuts.ItemsSource = ShortcutsListHandler.Instance.ShortcutItemsList;
            // Selects the new last entry, which also fires SelectionChanged and refills the edit
            // boxes with the same values.
            LBOX_ShortCuts.SelectedIndex = LBOX_ShortCuts.Items.Count - 1;

            m_IsCanExitPage = false;
        }



        /// <summary>
        /// Writes the edit boxes back into the selected item, found by its list box index in the
        /// shared collection.
        /// </summary>
        private void BTN_UpdateShortcut_Click(object sender, RoutedEventArgs e)
        {
            if (LBOX_ShortCuts.SelectedIndex < 0)
            {
                return;
            }

            int selectedIndex = LBOX_ShortCuts.SelectedIndex;



            // Key checks run only when the key changed, so saving an item under its own key is not
            // rejected as a duplicate of itself.
            if (ShortcutsListHandler.Instance.ShortcutItemsList[LBOX_ShortCuts.SelectedIndex].Key != TB_ShortcutChar.Text)
            {
                foreach (char currchr in m_ControlCharInUse)
                {
                    if (TB_ShortcutChar.Text.Length > 0 && currchr == TB_ShortcutChar.Text[0])
                    {
                        ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(20), MessBoxShowData.Instance.GetDataDescriptionByCode(64), EDialogTheme.ERROR);
                        return;
                    }
                }

                // The selected item cannot match here, since its key differs from the text being
                // checked.
                foreach (ShortcutItem currShcut in LBOX_ShortCuts.Items)
                {
                    if (currShcut.Key == TB_ShortcutChar.Text)
                    {
                        ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(20), MessBoxShowData.Instance.GetDataDescriptionByCode(65), EDialogTheme.ERROR);
                        return;
                    }
                }
            }



            // SelectedIndex is read again on each line; the checks above show no dialog on this
            // path, so it still holds the index saved in selectedIndex.
            ShortcutsListHandler.Instance.ShortcutItemsList[LBOX_ShortCuts.SelectedIndex].Name = TB_ShortcutName.Text;
            ShortcutsListHandler.Instance.ShortcutItemsList[LBOX_ShortCuts.SelectedIndex].Commands = TB_ShortcutCmd.Text;
            ShortcutsListHandler.Instance.ShortcutItemsList[LBOX_ShortCuts.SelectedIndex].Key = TB_ShortcutChar.Text;

            // to update the data on the listbox.
            LBOX_ShortCuts.ItemsSource = null;
            // Because the same collection is assigned again, clearing ItemsSource first makes the
            // list box rebuild its entries so the edited fields appear; the selection is then
            // restored from the saved index.
            LBOX_ShortCuts.ItemsSource = ShortcutsListHandler.Instance.ShortcutItemsList;
            LBOX_ShortCuts.SelectedIndex = selectedIndex;

            m_IsCanExitPage = false;
        }


        /// <summary>
        /// Removes the selected item and keeps a nearby selection. Example: with three items and
        /// index 2 deleted, two remain, 2 &gt; 1, so index 1 is selected; deleting index 0 of three
        /// keeps index 0.
        /// </summary>
        private void BTN_DeleteShortcut_Click(object sender, RoutedEventArgs e)
        {
            if (LBOX_ShortCuts.SelectedIndex < 0)
            {
                return;
            }

            int selectedIndex = LBOX_ShortCuts.SelectedIndex;
            
            ShortcutsListHandler.Instance.ShortcutItemsList.RemoveAt(LBOX_ShortCuts.SelectedIndex);

            // to update the data on the listbox.
            LBOX_ShortCuts.ItemsSource = ShortcutsListHandler.Instance.ShortcutItemsList; ;
            // When the last item was deleted the list is empty, so the selection becomes -1 and
            // SelectionChanged leaves the edit boxes unchanged.
            if (selectedIndex > (LBOX_ShortCuts.Items.Count - 1) )
            {
                LBOX_ShortCuts.SelectedIndex = LBOX_ShortCuts.Items.Count - 1;
            }
            else
            {
                LBOX_ShortCuts.SelectedIndex = selectedIndex;
            }
            


            m_IsCanExitPage = false;
        }

        /// <summary>
        /// Moves the selected item up one place; nothing happens with no selection or when it is
        /// already first.
        /// </summary>
        private void BTN_MoveUpShortcut_Click(object sender, RoutedEventArgs e)
        {
            if (LBOX_ShortCuts.SelectedIndex < 0)
            {
                return;
            }

            if (LBOX_ShortCuts.SelectedIndex == 0)
            {
                return;
            }


            int selectedIndex = LBOX_ShortCuts.SelectedIndex;
            

            // The item is held before removal so it can be inserted again at its new place.
            ShortcutItem tempshortcut = LBOX_ShortCuts.SelectedItem as ShortcutItem;

            if (tempshortcut == null)
            {
                return;
            }

            ShortcutsListHandler.Instance.ShortcutItemsList.RemoveAt(selectedIndex);
            // Example: the item at index 2 is removed and then inserted at index 1, swapping it
            // with its former neighbour, and index 1 is selected.
            ShortcutsListHandler.Instance.ShortcutItemsList.Insert(selectedIndex - 1, tempshortcut);

            // to update the data on the listbox.
            LBOX_ShortCuts.ItemsSource = ShortcutsListHandler.Instance.ShortcutItemsList;
            LBOX_ShortCuts.SelectedIndex = selectedIndex - 1;


            m_IsCanExitPage = false;
        }

        /// <summary>
        /// Mirror of move up: the last item cannot move down, and otherwise the item at index i
        /// ends up at i + 1, which after removal is the slot just past its old neighbour.
        /// </summary>
        private void BTN_MoveDownShortcut_Click(object sender, RoutedEventArgs e)
        {
            if (LBOX_ShortCuts.SelectedIndex < 0)
            {
                return;
            }

            if (LBOX_ShortCuts.SelectedIndex == (LBOX_ShortCuts.Items.Count - 1) )
            {
                return;
            }

            int selectedIndex = LBOX_ShortCuts.SelectedIndex;


            ShortcutItem tempshortcut = LBOX_ShortCuts.SelectedItem as ShortcutItem;

            if (tempshortcut == null)
            {
                return;
            }

            ShortcutsListHandler.Instance.ShortcutItemsList.RemoveAt(selectedIndex);
            ShortcutsListHandler.Instance.ShortcutItemsList.Insert(selectedIndex + 1, tempshortcut);

            // to update the data on the listbox.
            LBOX_ShortCuts.ItemsSource = ShortcutsListHandler.Instance.ShortcutItemsList;
            LBOX_ShortCuts.SelectedIndex = selectedIndex + 1;

            m_IsCanExitPage = false;

        }


        /// <summary>
        /// Replaces the whole list with a chosen file after a Yes/No confirmation; the
        /// pending-changes flag is left as it was.
        /// </summary>
        private void BTN_LoadShortcut_Click(object sender, RoutedEventArgs e)
        {            
            bool answer = ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(20), MessBoxShowData.Instance.GetDataDescriptionByCode(66), EDialogTheme.INFO, "Yes", "No");
            if (answer == false)
            {
                return;
            }

            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Filter = "Xml file|*.xml";

            try
            {
                // If the setting tag is missing, the exception is swallowed and the dialog keeps
                // its default start folder.
                dialog.InitialDirectory = SettingsHandler.Instance.GetSettingsData("Shortcut_Load_StartDirectory");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
            }

            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // The folder of the chosen file is stored under a key of its own, so load, append and
            // save-as each reopen in the last folder they used.
            string initialFolder = System.IO.Path.GetDirectoryName(dialog.FileName);
            SettingsHandler.Instance.SetSettingsData("Shortcut_Load_StartDirectory", initialFolder);


            string filenameToLoad = dialog.FileName;
            ShortcutsListHandler.Instance.ShortcutItemsList.Clear();
            LoadShortcutFile(filenameToLoad);
        }



        /// <summary>
        /// Reads a chosen file and appends its items after the current ones without any duplicate
        /// key check, then marks the page as changed, since the added items are not yet in the
        /// default file.
        /// </summary>
        private void BTN_LoadAppendShortcut_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Filter = "Xml file|*.xml";

            try
            {
                dialog.InitialDirectory = SettingsHandler.Instance.GetSettingsData("Shortcut_LoadAppend_StartDirectory");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
            }

            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            SettingsHandler.Instance.SetSettingsData("Shortcut_LoadAppend_StartDirectory", System.IO.Path.GetDirectoryName(dialog.FileName));

            string filenameToLoad = dialog.FileName;
            ObservableCollection<ShortcutItem> tempCol = ShortcutsListHandler.Instance.ReadShortcutsFromFile(filenameToLoad);
            foreach (ShortcutItem shortcut in tempCol)
            {
                ShortcutsListHandler.Instance.ShortcutItemsList.Add(shortcut);
            }

            LBOX_ShortCuts.ItemsSource = ShortcutsListHandler.Instance.ShortcutItemsList;

            m_IsCanExitPage = false;
        }



        /// <summary>
        /// Writes the current list to a chosen file; this does not clear pending changes, because
        /// only the default file counts as saved.
        /// </summary>
        private void BTN_SaveAsShortcut_Click(object sender, RoutedEventArgs e)
        {

            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            dialog.Filter = "Xml file|*.xml";

            try
            {
                dialog.InitialDirectory = SettingsHandler.Instance.GetSettingsData("Shortcuts_SaveAsShortcut_StartDirectory");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
            }

            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            string initialFolder = System.IO.Path.GetDirectoryName(dialog.FileName);
            SettingsHandler.Instance.SetSettingsData("Shortcuts_SaveAsShortcut_StartDirectory", initialFolder);


            string filenameToWrite = dialog.FileName;
            SaveShortcutFile(filenameToWrite);
        }


        /// <summary>
        /// Saves to the default file and clears the pending-changes flag, so leaving the page no
        /// longer prompts.
        /// </summary>
        private void BTN_SaveChanges_Click(object sender, RoutedEventArgs e)
        {
            SaveShortcutFile(ShortcutsListHandler.DefaultShortCutFilePath);
            m_IsCanExitPage = true;
        }

        /// <summary>
        /// Discards edits by reloading the default file into the shared collection.
        /// </summary>
        private void BTN_CancelChanges_Click(object sender, RoutedEventArgs e)
        {
            ShortcutsListHandler.Instance.ShortcutItemsList.Clear();
            LoadShortcutFile(ShortcutsListHandler.DefaultShortCutFilePath);
            m_IsCanExitPage = true;
        }



        /// <summary>
        /// Reads the file into a new collection, puts it into the shared handler in place of the
        /// previous one and rebinds the list box, then selects the first entry so its fields fill
        /// the edit boxes.
        /// </summary>
        private void LoadShortcutFile(string fileToLoad)
        {
            ShortcutsListHandler.Instance.ShortcutItemsList = ShortcutsListHandler.Instance.ReadShortcutsFromFile(fileToLoad);
            LBOX_ShortCuts.ItemsSource = ShortcutsListHandler.Instance.ShortcutItemsList;
            LBOX_ShortCuts.SelectedIndex = 0;
        }

        /// <summary>
        /// Writes the shared collection to the given path through the handler.
        /// </summary>
        private void SaveShortcutFile(string fileToWrite)
        {            
            ShortcutsListHandler.Instance.WriteShortcutsToFile(fileToWrite, ShortcutsListHandler.Instance.ShortcutItemsList);
        }


        /// <summary>
        /// Reloads the default shortcut file each time the page is loaded, so the list starts from
        /// saved data.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ShortcutsListHandler.Instance.ShortcutItemsList.Clear();
            LoadShortcutFile(ShortcutsListHandler.DefaultShortCutFilePath);
            LBOX_ShortCuts.SelectedIndex = 0;            
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Any key release in the boxes wired to this handler counts as an edit, even one that
        /// leaves the text unchanged, such as an arrow key.
        /// </summary>
        private void TBOX_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            m_IsCanExitPage = false;
        }

        /// <summary>
        /// Copies the selected item into the three edit boxes, which the add and update buttons
        /// later read; no selection or a non-shortcut item leaves the boxes as they are.
        /// </summary>
        private void LBOX_ShortCuts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LBOX_ShortCuts.SelectedIndex < 0)
            {
                return;
            }

            ShortcutItem temp = LBOX_ShortCuts.SelectedItem as ShortcutItem;
            if (temp == null)
            {
                return;
            }

            TB_ShortcutName.Text = temp.Name;
            TB_ShortcutCmd.Text = temp.Commands;
            TB_ShortcutChar.Text = temp.Key;
        }
    }
}
