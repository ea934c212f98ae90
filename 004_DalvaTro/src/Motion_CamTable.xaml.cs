/*
 * Puts a DrawLib ControllerData control in the main window as a page: every page interface member
 * forwards to DRAW_ControllerData, and the buttons hand file, spline and transfer work to it.
 * Connect and Disconnect go through the controls' dispatchers, so the window may call them from
 * any thread, and PANEL_Controller is enabled only while a connection exists. Spline reads what
 * the table currently holds, so points are loaded or typed first, and Download then sends the
 * result.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DrawLib;
using GeneralServices;

namespace DalvaTro
{
    /// <summary>
    /// Hosts the cam table (DrawLib ControllerData: Table / Table Data / Master tabs). A
    /// master,slave file is loaded into the table, resampled at the master gap by the cubic spline,
    /// then downloaded to the active ECAM table; Upload reads the table back.
    /// </summary>
    public partial class Motion_CamTable : Page, CynevexPageCommunicationInterface, CynevexPageBaseInterface
    {
        public Motion_CamTable()
        {
            InitializeComponent();
        }

        public void Connect()
        {
            DRAW_ControllerData.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => DRAW_ControllerData.Connect()));
            // With no current connection the drawing is connected but the buttons stay disabled.
            if (Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex) == null)
            {
                return;
            }
            PANEL_Controller.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => PANEL_Controller.IsEnabled = true));
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            // isCommunicationError is not passed on: the drawing always gets false.
            DRAW_ControllerData.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => DRAW_ControllerData.Disconnect(false)));
            PANEL_Controller.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => PANEL_Controller.IsEnabled = false));
        }

        /// <summary>
        /// The drawing control answers the whole page interface, so its rules for leaving, toolbars
        /// and errors apply to this page.
        /// </summary>
        public bool IsCanExitPage() { return DRAW_ControllerData.IsCanExitPage(); }
        public bool IsDataChanged() { return DRAW_ControllerData.IsDataChanged(); }
        public void Close() { DRAW_ControllerData.Close(); }
        public bool IsAllowedConnected() { return DRAW_ControllerData.IsAllowedConnected(); }
        public bool DoShowCommunicationCombo() { return DRAW_ControllerData.DoShowCommunicationCombo(); }
        public bool DoShowGeneralButtons() { return DRAW_ControllerData.DoShowGeneralButtons(); }
        public bool DoShowAxisCombo() { return DRAW_ControllerData.DoShowAxisCombo(); }
        public void AxisChanged(string axis) { DRAW_ControllerData.AxisChanged(axis); }
        public void ViewChanged(string newView) { DRAW_ControllerData.ViewChanged(newView); }
        public bool CynevexWindoDoHandleCommunicationError() { return DRAW_ControllerData.CynevexWindoDoHandleCommunicationError(); }

        private void BTN_Load_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog { Filter = "Master/slave table (*.csv)|*.csv|All files (*.*)|*.*" };
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            List<double> master = new List<double>();
            List<double> slave = new List<double>();
            try
            {
                // The handler writes the rows straight into the table it gets from GetTable.
                new MasterSlaveFileHandler().ReadMasterSlaveFile(dialog.FileName, DRAW_ControllerData.GetTable(), ref master, ref slave);
            }
            catch (ArgumentException)
            {
                // The handler has shown why and marked the first master value red.
            }
        }

        private void BTN_Save_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog { Filter = "Master/slave table (*.csv)|*.csv" };
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                new MasterSlaveFileHandler().WriteMasterSlaveFile(dialog.FileName, DRAW_ControllerData.GetTable());
            }
        }

        /// <summary>
        /// Resamples the table's master/slave points at the master gap; the gap also becomes the
        /// master's gap that Download sends.
        /// </summary>
        private void BTN_Spline_Click(object sender, RoutedEventArgs e)
        {
            List<double> master = new List<double>();
            List<double> slave = new List<double>();
            try
            {
                // Throws ArgumentException when the table's points can't be read; the message is
                // shown and nothing changes.
                DRAW_ControllerData.GetMasterSlaveFromTable(ref master, ref slave);
            }
            catch (ArgumentException error)
            {
                SelneNia.ModalDialogHandler.Instance.ShowModalWindow(Title, error.Message, SelneNia.EDialogTheme.ERROR);
                return;
            }
            List<double> masterSubs;
            // The text boxes go in unparsed; a null result means Start rejected them, and the
            // table is left as it was. IsChecked is nullable, so only true selects the natural
            // spline.
            List<double> slaveSubs = new SplineAlgorithmHandler().Start(master, slave, TBOX_MasterGap.Text, CHECK_NaturalSpline.IsChecked == true, TBOX_RightSlope.Text, TBOX_LeftSlope.Text, out masterSubs);
            if (slaveSubs == null)
            {
                return;
            }
            // Set only after a successful resample, so the gap that Download sends matches the
            // spacing of the new values.
            DRAW_ControllerData.MasterGapText = TBOX_MasterGap.Text;
            DRAW_ControllerData.SetValues(masterSubs, slaveSubs);
        }

        private void BTN_Clear_Click(object sender, RoutedEventArgs e)
        {
            DRAW_ControllerData.Clear();
        }

        private void BTN_Upload_Click(object sender, RoutedEventArgs e)
        {
            // The drawing reads the whole table back from the controller.
            DRAW_ControllerData.UploadAll();
        }

        private void BTN_Download_Click(object sender, RoutedEventArgs e)
        {
            DRAW_ControllerData.DownloadAll();
        }
    }
}
