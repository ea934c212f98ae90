using System;
using System.Windows;
using GeneralServicesForTools;

namespace SelneNia
{
    /// <summary>
    /// The colour scheme of a MessageDialog balloon: ERROR and INFO take their colours from the
    /// Balloon* settings.
    /// </summary>
    public enum EDialogTheme { ERROR, INFO }

    /// <summary>
    /// The button a MessageDialog was dismissed with.
    /// </summary>
    public enum EButtons { OK, CANCEL }

    /// <summary>
    /// MessBoxShowData codes of the texts the IDE shows in its dialogs.
    /// </summary>
    public static class EModalWinodwCodes
    {
        public const int MSG_ErrorOccurred_HeaderDescriptionCode = 3;
        public const int MSG_ControllerIsNotConnected_DataDescriptionCode = 25;
        public const int MSG_DoYouWantToContinue_DataDescriptionCode = 26;
        public const int MSG_ProjectFileIsNotFound_DataDescriptionCode = 34;
        public const int MSG_ProjectIsNotCompiled_DataDescriptionCode = 36;
        public const int MSG_FileNotFound_DataDescriptionCode = 37;
        public const int MSG_EndOfSendingFile_DataDescriptionCode = 38;
    }

    /// <summary>
    /// The language of the menus and texts: 0 English, 1 Chinese.
    /// </summary>
    public class MainMenu
    {
        public static int LanguageType = 0;
    }

    /// <summary>
    /// Shows the MessageDialog balloon modally on the UI thread and returns whether its first
    /// (OK / yes) button was pressed.
    /// </summary>
    public class ModalDialogHandler
    {
        private static ModalDialogHandler m_Instance;
        /// <summary>
        /// The dialog, kept as object so this class loads where WPF is missing.
        /// </summary>
        private object m_Dialog;

        public static ModalDialogHandler Instance
        {
            get
            {
                if (m_Instance == null)
                    m_Instance = new ModalDialogHandler();
                return m_Instance;
            }
        }

        public bool ShowModalWindow(string header, Object body, EDialogTheme theme, string yes = "", string no = "", bool showCheckBox = false)
        {
            Log4NetWrapper.Instance.LogInfo("ModalDialogHandler", "ShowModalWindow", header + ": " + body);
            try
            {
                return ShowOnUiThread(header, body, theme, yes, no, showCheckBox);
            }
            catch (Exception exception) when (exception is System.IO.FileNotFoundException || exception is TypeLoadException)
            {
                // No WPF on this runtime (Mono): the message stays in the log only.
                return false;
            }
        }

        private bool ShowOnUiThread(string header, Object body, EDialogTheme theme, string yes, string no, bool showCheckBox)
        {
            Application app = Application.Current;
            if (app != null && !app.Dispatcher.CheckAccess())
            {
                return (bool)app.Dispatcher.Invoke(new Func<bool>(() => ShowOnUiThread(header, body, theme, yes, no, showCheckBox)));
            }

            if (m_Dialog == null)
                m_Dialog = new MessageDialog();
            MessageDialog dialog = (MessageDialog)m_Dialog;
            dialog.SetModalDialog(header, body, theme, yes, no, showCheckBox);
            dialog.SetFocus();
            dialog.ShowDialog();
            return dialog.ClickedButton == EButtons.OK;
        }
    }
}
