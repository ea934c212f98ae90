using System.Windows.Controls;

namespace CymeRix
{
    /// <summary>
    /// The controller's status beside the user-program IDE: a status panel that polls while
    /// connected. The IDE pauses it (Disconnect) while a program is downloaded.
    /// </summary>
    public partial class UserProgramStatus : UserControl
    {
        public UserProgramStatus()
        {
            InitializeComponent();
        }

        public void Connect()
        {
            STATUS_Control.Connect();
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            STATUS_Control.Disconnect(isCommunicationError);
        }

        public bool IsCanExitPage()
        {
            return true;
        }

        public void Close()
        {
            STATUS_Control.Disconnect(false);
        }
    }
}
