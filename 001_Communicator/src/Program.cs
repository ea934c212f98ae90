/*
 * Starts the Windows Forms message loop with a CommunicatorForm as its main window.
 */
using System;
using System.Windows.Forms;

namespace Communicator
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new CommunicatorForm());
        }
    }
}
