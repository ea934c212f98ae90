/*
 * Shows suite, connection and controller details in a modal dialog, and passes connect and
 * disconnect status on to the LED indicator control. ShowInfoWindow can be reached from a label
 * click or called directly. It rebuilds a FlowDocument from three paragraph builders in a fixed
 * order: suite version and date, then the current communication channel, then the controller
 * identity. The suite text comes from values pushed in through the write-only AssemblyVersion and
 * AssemblyDate setters. Channel data comes from the current entry of the connection list, and
 * controller data from the controller identity singleton.
 */
using System;

namespace SelneNia
{
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;

    using GeneralServices;
    using GeneralServicesForTools;

    /// <summary>
    /// Interaction logic for Info.xaml
    /// </summary>
    public partial class Info : UserControl, CynevexPageCommunicationInterface
    {
        /// <summary>
        /// Filled only through the AssemblyVersion and AssemblyDate setters. If they are never set,
        /// string concatenation treats the null as empty, so the dialog shows the Version and Date
        /// labels with nothing after them.
        /// </summary>
        private string m_AssemblyVersion;
        private string m_AssemblyDate;

        // Fields
        private FlowDocument m_Info;

        public Info()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The LEDs are marked connected only when the connection list holds a connection at its
        /// current index; with none, they are left unchanged. Dispatcher.Invoke runs the update
        /// synchronously on the thread that owns the LED control, so this method can be called from
        /// a non-UI thread.
        /// </summary>
        public void Connect()
        {
            int t_currentConnectionIndex = Communication.ConnHandlerList.Instance.CurrentConnectionIndex;
            Communication.CommHandler t_currentConnection = Communication.ConnHandlerList.Instance.GetConnection(t_currentConnectionIndex);

            if (t_currentConnection == null)
            {
                return;
            }

            // send the connected status
            CTRL_InfoLeds.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                         new Action(
                             delegate
                             {
                                 CTRL_InfoLeds.Connect();
                             }));
        }

        /// <summary>
        /// Unlike Connect, no connection check is made here, so the LEDs are always told to
        /// disconnect. The caller's flag says whether a communication error caused the disconnect.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            // send the communication error status
            CTRL_InfoLeds.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                         new Action(
                             delegate
                             {
                                 CTRL_InfoLeds.Disconnect(isCommunicationError);
                             }));
        }

        private Paragraph GetPcSuiteDescription()
        {
            // Reads the version and date fields at build time, so the dialog reflects whatever the
            // setters last stored.
            Paragraph t_suiteDescription = new Paragraph() { Inlines ={
                                                                         new Underline(new Run("PC Suite")),
                                                                         new Run("\r\n"+"Version:\t" + m_AssemblyVersion + "\r\n" + "Date:\t\t" + m_AssemblyDate)
                                                                     }
            };

            return t_suiteDescription;
        }

        /// <summary>
        /// A null handler yields only the heading and a "No connection" line. Otherwise the name,
        /// connection type and product name are listed, followed by type-specific settings.
        /// </summary>
        private Paragraph GetConnectionChannelData(Communication.CommHandler comm)
        {
            Paragraph t_channelDescription = new Paragraph();

            t_channelDescription.Inlines.Add(new Underline(new Run("Communication Channel")));

            if (comm == null)
            {
                t_channelDescription.Inlines.Add(new Run("\r\n" + "No connection"));
                return t_channelDescription;
            }

            string info =
                "\r\n" + "Name:\t\t\t" + comm.ConnectionData.m_Name +
                "\r\n" + "Connection:\t\t" + comm.CommType +
                "\r\n" + "Product type:\t\t" + ProductsContainer.Instance.ProductIdToName[comm.ConnectionData.m_ControllerType];

            // Only CAN and RS-232 add extra lines. Any other connection type shows just the name,
            // type and product lines.
            if (comm.CommType == Communication.CommHandler.CommTypes.CAN)
            {
                info += "\r\n" + "Baud rate:\t\t" + comm.ConnectionData.m_CAN_BaudRate + " " + "bits/sec" +
                        "\r\n" + "Channel:\t\t" + comm.ConnectionData.m_CAN_Channel +
                        "\r\n" + "Send address:\t\t" + comm.ConnectionData.m_CAN_SendAddress +
                        "\r\n" + "Receive address:\t" + comm.ConnectionData.m_CAN_ReceiveAddress +
                        "\r\n" + "Delay:\t\t\t" + comm.ConnectionData.m_CAN_Delay + " " + "samples";
            }
            else if (comm.CommType == Communication.CommHandler.CommTypes.RS_232)
            {
                info += "\r\n" + "Baud rate:\t\t" + comm.ConnectionData.m_Rs232_BaudRate + " " + "bits/sec" +
                        "\r\n" + "Port name:\t\t" + comm.ConnectionData.m_Rs232_PortName +
                        "\r\n" + "Parity:\t\t\t" + comm.ConnectionData.m_Rs232_Parity +
                        "\r\n" + "Stop bit:\t\t" + comm.ConnectionData.m_Rs232_StopBit;
            }

            t_channelDescription.Inlines.Add(new Run(info));

            return t_channelDescription;
        }

        /// <summary>
        /// The handler is used only to decide whether a connection exists. Every value shown comes
        /// from the controller identity singleton, not from the handler.
        /// </summary>
        private Paragraph GetControllerData(Communication.CommHandler comm)
        {
            Paragraph t_controllerDescription = new Paragraph();

            t_controllerDescription.Inlines.Add(new Underline(new Run("Connected Controller")));

            if (comm == null)
            {
                t_controllerDescription.Inlines.Add(new Run("\r\n" + "Information not available, no connection"));
                return t_controllerDescription;
            }

            // get the versions of the hardware.
            double t_hardwareVer = ControllerIdentityContainer.Instance.HardwareVersion / 1000.0;
            // Each version is held as an integer scaled by 1000, divided by 1000.0 and later
            // formatted with F03, so a stored 2345 is shown as 2.345. The floating-point divisor
            // keeps the fraction that integer division would drop.
            double t_firmwareVer = ControllerIdentityContainer.Instance.FirmwareVersion / 1000.0;
            double t_fpgaVer = ControllerIdentityContainer.Instance.FPGAVersion / 1000.0;
            double t_bootFirmwareVer = ControllerIdentityContainer.Instance.BootFirmwareVersion / 1000.0;

            t_controllerDescription.Inlines.Add(new Run(
                "\r\n" + "Product type:\t\t\t\t" + ProductsContainer.Instance.ProductIdToName[ControllerIdentityContainer.Instance.ProductType] +
                "\r\n" + "Serial number:\t\t\t\t" + "N/A" +
                "\r\n" + "Hardware version:\t\t\t" + t_hardwareVer.ToString("F03") +
                "\r\n" + "Firmware version:\t\t\t" + t_firmwareVer.ToString("F03") +
                "\r\n" + "FPGA version:\t\t\t\t" + t_fpgaVer.ToString("F03") +
                "\r\n" + "Manufacturing date:\t\t\t" + ControllerIdentityContainer.Instance.ManufacturingDate +
                "\r\n" + "Tester code:\t\t\t\t" + "N/A" +
                "\r\n" + "Customer code:\t\t\t" + "N/A" +
                "\r\n" + "Max. cont. current:\t\t\t" + ControllerIdentityContainer.Instance.MaxContCurrent + "mA" +
                "\r\n" + "Max. peak current:\t\t\t" + ControllerIdentityContainer.Instance.MaxPeakCurrent + "mA" +
                "\r\n" + "Minimal bus voltage:\t\t\t" + "N/A" +
                "\r\n" + "Maximal bus voltage:\t\t\t" + "N/A" +
                "\r\n" + "Current loop sample rate:\t\t" + ControllerIdentityContainer.Instance.CurrentLoopSampleRate + "Hz" +
                "\r\n" + "Max. data recording points:\t\t" + ControllerIdentityContainer.Instance.MaxDataRecordingPoints +
                "\r\n" + "Max. number of vectors for recording:\t" + ControllerIdentityContainer.Instance.MaxNumberOfVectorsForRecording +
                "\r\n" + "Number of axes:\t\t\t" + ControllerIdentityContainer.Instance.NumberOfAxes +
                "\r\n" + "Boot firmware version:\t\t\t" + t_bootFirmwareVer.ToString("F03")));

            return t_controllerDescription;
        }

        /// <summary>
        /// Click handler on the info label; it opens the same dialog as a direct ShowInfoWindow
        /// call.
        /// </summary>
        private void LABLE_Info_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowInfoWindow();
        }

        public void ShowInfoWindow()
        {
            // A new document replaces the previous one on every call, so each dialog shows values
            // read at that moment.
            m_Info = new FlowDocument();

            // Initialize the information.
            m_Info.Blocks.Add(GetPcSuiteDescription());

            // The same handler, possibly null, feeds both the channel and controller sections, so
            // both report the no-connection case together.
            Communication.CommHandler t_comm = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
            m_Info.Blocks.Add(GetConnectionChannelData(t_comm));

            m_Info.Blocks.Add(GetControllerData(t_comm));

            // show the information.
            ModalDialogHandler.Instance.ShowModalWindow(
                GeneralServicesForTools.MessBoxShowData.Instance.GetHeaderDescriptionByCode(10),
                m_Info,
                EDialogTheme.INFO);
        }

        /// <summary>
        /// Write-only. The value is read only when the suite paragraph is built, so it must be set
        /// before ShowInfoWindow for it to appear.
        /// </summary>
        public string AssemblyVersion
        {
            set { m_AssemblyVersion = value; }
        }

        public string AssemblyDate
        {
            set { m_AssemblyDate = value; }
        }
    }
}
