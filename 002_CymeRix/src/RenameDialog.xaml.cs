using System.Windows;

namespace CymeRix
{
    /// <summary>
    /// Asks for a project file's new name (TBOX_Name); IsOk tells whether the user confirmed it.
    /// </summary>
    public partial class RenameDialog : Window
    {
        public bool IsOk;

        public RenameDialog()
        {
            InitializeComponent();
            TBOX_Name.Focus();
        }

        private void BTN_Ok_Click(object sender, RoutedEventArgs e)
        {
            IsOk = TBOX_Name.Text.Trim() != "";
            Close();
        }
    }
}
