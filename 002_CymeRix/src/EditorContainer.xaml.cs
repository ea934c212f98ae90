/*
 * Keeps one file's text in TBOX_Editor and tracks unsaved edits in m_IsModified. The TextChanged
 * handler sets that flag, and loading, clearing and saving reset it. Whenever the code itself
 * replaces the text, it raises m_IsLoading around the change so that only user edits count.
 * Loading another file or closing goes through IsCanExit first, which asks the user only when the
 * text is modified. Save falls back to Save As when no path is set, and Save As stores the chosen
 * path and then calls Save.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GeneralServicesForTools;

namespace CymeRix
{
    /// <summary>
    /// The IDE's text editor for one file at a time: load, save, save as, close (asking before
    /// unsaved changes are lost), edit, find, and marking a line (a compiler error's line).
    /// FileLoadedEvent carries the loaded file's name.
    /// </summary>
    public partial class EditorContainer : UserControl
    {
        public event SimpleEvent FileLoadedEvent;
        public event SimpleEvent FileModifiedEvent;
        public event SimpleEvent FileSavedEvent;

        /// <summary>
        /// Empty when nothing is loaded; Save treats empty or null as no path and opens Save As.
        /// </summary>
        private string m_LoadedFilePath = "";
        /// <summary>
        /// Handed on unchanged when Open loads another file; null after Clear.
        /// </summary>
        private ProjectData m_ProjectData;
        private bool m_IsModified;
        /// <summary>
        /// True only while the code replaces the text, so that TextChanged does not mark the file
        /// modified.
        /// </summary>
        private bool m_IsLoading;

        public EditorContainer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting the path loads nothing; the next Save writes the current text to it.
        /// </summary>
        public string LoadedFilePath
        {
            get { return m_LoadedFilePath; }
            set { m_LoadedFilePath = value; }
        }

        public string EditorText
        {
            get { return TBOX_Editor.Text; }
        }

        public void LoadFile(string filePath, ProjectData projectData)
        {
            // Only a different path goes through CloseFile and its prompt; asking for the path
            // already loaded rereads it in place.
            if (filePath != m_LoadedFilePath && !CloseFile())
                return;
            // When the file is missing after a successful close, the editor stays empty with no
            // path.
            if (!File.Exists(filePath))
                return;

            m_IsLoading = true;
            TBOX_Editor.Text = File.ReadAllText(filePath);
            m_IsLoading = false;
            m_IsModified = false;
            m_LoadedFilePath = filePath;
            m_ProjectData = projectData;
            // Turning undo off and on empties the undo stack, so Undo cannot bring back the
            // previous file's text.
            TBOX_Editor.IsUndoEnabled = false;
            TBOX_Editor.IsUndoEnabled = true;
            // Listeners get the bare file name, not the full path.
            Raise(FileLoadedEvent, Path.GetFileName(filePath));
        }

        /// <summary>False when the file has unsaved changes and the user keeps them.</summary>
        public bool CloseFile()
        {
            if (!IsCanExit())
                return false;
            Clear();
            return true;
        }

        public void Clear()
        {
            // The flag keeps the clearing from counting as an edit.
            m_IsLoading = true;
            TBOX_Editor.Clear();
            m_IsLoading = false;
            m_IsModified = false;
            m_LoadedFilePath = "";
            m_ProjectData = null;
        }

        public bool IsCanExit()
        {
            if (!m_IsModified)
                return true;
            // True when the user picks Yes, meaning the changes may be discarded; No keeps the
            // file open.
            return SelneNia.ModalDialogHandler.Instance.ShowModalWindow(
                MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.Question),
                MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.Quit_without_saving),
                SelneNia.EDialogTheme.INFO, "Yes", "No", false);
        }

        /// <summary>Selects the given line (0-based) and brings it into view.</summary>
        public void MarkLine(int lineIndex)
        {
            // Found in the text itself: the box's line layout is not ready right after LoadFile.
            string text = TBOX_Editor.Text;
            int start = 0;
            for (int i = 0; i < lineIndex && start >= 0; i++)
            {
                int next = text.IndexOf('\n', start);
                start = next < 0 ? -1 : next + 1;
            }
            // A negative index, or one past the last line (start became -1), selects nothing.
            if (lineIndex < 0 || start < 0)
                return;
            // The selection stops before \r or \n, so the line ending is not selected; the last
            // line runs to the end of the text.
            int end = text.IndexOfAny(new[] { '\r', '\n' }, start);
            TBOX_Editor.Focus();
            TBOX_Editor.Select(start, (end < 0 ? text.Length : end) - start);
            // Runs a layout pass first, so that ScrollToLine sees the current lines.
            TBOX_Editor.UpdateLayout();
            TBOX_Editor.ScrollToLine(lineIndex);
        }

        public void ClearAllMarkedLines()
        {
            // Collapses the selection to the caret, which removes a MarkLine highlight.
            TBOX_Editor.Select(TBOX_Editor.CaretIndex, 0);
        }

        #region File menu
        public void Menu_File_Open_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openDialog = new System.Windows.Forms.OpenFileDialog();
            openDialog.RestoreDirectory = true;
            // Compiled .cup files are offered too; the opened file keeps the current project data.
            openDialog.Filter = "User program files|*." + CymeRixControl.SCRIPT_FILE_EXTENTION + ";*." + CymeRixControl.HEADER_FILE_EXTENTION + ";*.cup|All Files|*.*";
            if (openDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            LoadFile(openDialog.FileName, m_ProjectData);
        }

        public void Menu_File_Close_Click(object sender, RoutedEventArgs e)
        {
            CloseFile();
        }

        public void Menu_File_Save_Click(object sender, RoutedEventArgs e)
        {
            if (m_LoadedFilePath == null || m_LoadedFilePath == "")
            {
                Menu_File_SaveAs_Click(sender, e);
                return;
            }
            // Writes the whole text, then clears the modified state so that closing does not ask.
            File.WriteAllText(m_LoadedFilePath, TBOX_Editor.Text);
            m_IsModified = false;
            Raise(FileSavedEvent, Path.GetFileName(m_LoadedFilePath));
        }

        public void Menu_File_SaveAs_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog();
            saveDialog.RestoreDirectory = true;
            saveDialog.Filter = "Script File (*.pup)|*.pup|Header File (*.puh)|*.puh|All Files|*.*";
            if (saveDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            // The path is stored before Save is called, so Save takes its write branch and does
            // not come back here; cancelling keeps the old path.
            m_LoadedFilePath = saveDialog.FileName;
            Menu_File_Save_Click(sender, e);
        }
        #endregion

        #region Edit menu
        public void Menu_Edit_Cut_Click(object sender, RoutedEventArgs e)
        {
            TBOX_Editor.Cut();
        }

        public void Menu_Edit_Copy_Click(object sender, RoutedEventArgs e)
        {
            TBOX_Editor.Copy();
        }

        public void Menu_Edit_Past_Click(object sender, RoutedEventArgs e)
        {
            TBOX_Editor.Paste();
        }

        public void Menu_Edit_Undo_Click(object sender, RoutedEventArgs e)
        {
            TBOX_Editor.Undo();
        }

        public void Menu_Edit_Redo_Click(object sender, RoutedEventArgs e)
        {
            TBOX_Editor.Redo();
        }

        public void Menu_Edit_Find_Click(object sender, RoutedEventArgs e)
        {
            PANEL_Find.Visibility = Visibility.Visible;
            // An empty selection leaves the previous search text in place.
            if (TBOX_Editor.SelectedText != "")
                TBOX_Find.Text = TBOX_Editor.SelectedText;
            TBOX_Find.Focus();
        }
        #endregion

        /// <summary>Enter finds the next occurrence after the caret (from the top when none), Escape hides the bar.</summary>
        private void TBOX_Find_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                PANEL_Find.Visibility = Visibility.Collapsed;
                TBOX_Editor.Focus();
                return;
            }
            if (e.Key != Key.Enter || TBOX_Find.Text == "")
                return;
            // Searching from the end of the current selection lets repeated Enter presses step
            // through the matches. In "ab ab" with the first "ab" selected, the search starts at 2
            // and finds 3, and the next Enter wraps to 0. Case is ignored.
            int index = TBOX_Editor.Text.IndexOf(TBOX_Find.Text, TBOX_Editor.SelectionStart + TBOX_Editor.SelectionLength, StringComparison.OrdinalIgnoreCase);
            if (index < 0)
                index = TBOX_Editor.Text.IndexOf(TBOX_Find.Text, StringComparison.OrdinalIgnoreCase);
            if (index < 0)
                return;
            TBOX_Editor.Select(index, TBOX_Find.Text.Length);
            TBOX_Editor.ScrollToLine(TBOX_Editor.GetLineIndexFromCharacterIndex(index));
        }

        /// <summary>The shortcuts the menu shows: Ctrl+S save, Ctrl+Shift+S save as, Ctrl+F find.</summary>
        private void TBOX_Editor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Without Ctrl nothing is handled, so ordinary typing reaches the box.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
                return;
            // Shift is checked first because Ctrl+Shift+S also has Key.S.
            if (e.Key == Key.S && (Keyboard.Modifiers & ModifierKeys.Shift) != 0)
                Menu_File_SaveAs_Click(this, e);
            else if (e.Key == Key.S)
                Menu_File_Save_Click(this, e);
            else if (e.Key == Key.F)
                Menu_Edit_Find_Click(this, e);
            else
                return;
            // Marking the key handled keeps it from reaching the box; other Ctrl keys such as
            // Ctrl+C return earlier and keep their default behaviour.
            e.Handled = true;
        }

        private void TBOX_Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_IsLoading)
                return;
            // Every change after loading sets the flag and raises FileModifiedEvent with the full
            // path, once per change.
            m_IsModified = true;
            Raise(FileModifiedEvent, m_LoadedFilePath);
        }

        private void Raise(SimpleEvent simpleEvent, string message)
        {
            if (simpleEvent != null)
                simpleEvent(this, new SimpleEvent_EventArgs(message));
        }
    }
}
