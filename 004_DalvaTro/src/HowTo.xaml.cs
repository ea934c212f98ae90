/*
 * A help-only page: the constructor fills the local help panel with the Alt-key tool shortcuts,
 * and each interface member returns a fixed answer, so the page reports no changed data, never
 * blocks leaving and hides the communication, general-button and axis controls.
 */
using System;

namespace DalvaTro
{
	/// <summary>
	/// Interaction logic for HowTo.xaml
    /// 
	/// </summary>
	public partial class HowTo : System.Windows.Controls.Page, GeneralServices.CynevexPageBaseInterface
    {
		public  HowTo()
		{
			InitializeComponent();
            // Entries are separated by CRLF pairs, so each shortcut after the first sits below a
            // blank line.
            this.localHelp.HelpText="Tools shortcuts:\r\n\r\n\r\nAlt-T: Terminal\r\n" +
                                                      "\r\nAlt-P: Parameters" +
													  "\r\n\r\nAlt-G: Graphic Viewer" +
													  "\r\n\r\nAlt-M: Motions Panel" +
                                                      "\r\n\r\nAlt-U: IDE" +
													  "\r\n\r\nAlt-H: How to?" +
                                                      "\r\n\r\nAlt-I: Info" +
                                                      "\r\n\r\nAlt-R: Last tool" +
													  "\r\n\r\nAlt-D: Disconnect" +
													  "\r\n\r\nAlt-C: Connect" +
													  "\r\n\r\nAlt-K: Kill All";
		}

		public bool IsCanExitPage() { return true; }
        public bool IsDataChanged() { return false; }

        /// <summary>
        /// The page subscribes to no events, so there is nothing to release on close.
        /// </summary>
        public void Close()
        {
        }
        public bool IsAllowedConnected() { return true; }
        public bool DoShowCommunicationCombo() { return false; }
        public bool DoShowGeneralButtons() { return false; }
        public bool DoShowAxisCombo() { return false; }
        public void AxisChanged(String axis) { }
        public void ViewChanged(String newView) { }
        public bool CynevexWindoDoHandleCommunicationError() { return true; }
	}
}
