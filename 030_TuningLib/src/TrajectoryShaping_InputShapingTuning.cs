/*
 * Shows one axis's input-shaping settings as a combo box and four text boxes, each bound to a
 * drive command, and moves their values between the screen and the drive. Connect builds the
 * command-to-control map and starts an upload. The uploader's end event marks the screen as loaded
 * and unchanged, while user edits turn a control blue and mark the page as changed. Apply hands
 * the map to a new downloader, Cancel uploads again, and Disconnect clears the mapped controls.
 * Typing a vibration cycle count from 1 to 15 fills the matching damping box from a fixed table,
 * and readPar can fill the boxes from a parameter template overlaid with an offline file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using UIDataControlsInteractionWithController;
using GeneralServices;
using IxveDor;
using Communication;
using MotionLib;
using System.Windows.Media.Media3D;
using Environment = System.Environment;

using SimpleEvent = GeneralServicesForTools.SimpleEvent;
using SimpleEvent_EventArgs = GeneralServicesForTools.SimpleEvent_EventArgs;
using System.IO;

namespace TuningLib
{
    /// <summary>
    /// Interaction logic for TrajectoryShaping_InputShapingTuning.xaml
    /// </summary>
    /// 
    public partial class TrajectoryShaping_InputShapingTuning : UserControl, SubToolInterface, CynevexPageCommunicationInterface, CynevexPageBaseInterface
    {
         #region Private Members

        /// <summary>
        /// Drive command names in the order they were registered; upload, download and the clear on
        /// disconnect all walk this list.
        /// </summary>
        private List <string> m_CommandsList;
        /// <summary>
        /// Maps each command name to the control that shows its value; InitCommandList builds it
        /// together with m_CommandsList, so the two always describe the same commands.
        /// </summary>
        private Dictionary<string, Control> m_CommandStringToControl;
        /// <summary>
        /// True while the displayed values match what was last uploaded, downloaded, cleared or
        /// read from file; user edits set it false, and IsCanExitPage and IsDataChanged report it
        /// and its inverse.
        /// </summary>
        private bool m_IsCanExitTool;
        /// <summary>
        /// False while an upload is running, so ComboBox_SelectionChanged does not count selections
        /// made before the upload ends as user edits.
        /// </summary>
        private bool m_IsInitiated;
        private DataControlsUploader m_DataControlsUploader;
        MotionGeneralServices m_MotionGeneralServices;
        /// <summary>
        /// Working values for readPar and writeTB, indexed in the order of the lines in the
        /// TrajectoryShaping section of par.txt.
        /// </summary>
        string[] TB = new string[50];


        #endregion Private Members

        #region C'tor

        public TrajectoryShaping_InputShapingTuning()
        {
            // Both languages add the off item at index 0 and the on item at index 1, so an index
            // means the same in either; any other LanguageType leaves the combo with the items the
            // markup gives it, which is none.
            this.InitializeComponent();
            if (SelneNia.MainMenu.LanguageType == 0)
            {
                CBOX_InputShaping.Items.Clear();
                CBOX_InputShaping.Items.Add("0 - Off");
                CBOX_InputShaping.Items.Add("1 - On");
            }
            else if (SelneNia.MainMenu.LanguageType == 1)
            {
                CBOX_InputShaping.Items.Clear();
                CBOX_InputShaping.Items.Add("0 - 关闭");
                CBOX_InputShaping.Items.Add("1 - 打开");
            }

            m_IsInitiated = false;
            // Initiate the data control uploader object
            m_DataControlsUploader = new DataControlsUploader();
            // The uploader's end and error events go through local handlers so the page can update
            // its flags before passing them on to its own listeners.
            m_DataControlsUploader.UploadingEndedEvent += new SimpleEvent(UploadEndedEventHandler);
            m_DataControlsUploader.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            // Initiate the motion services object
            m_MotionGeneralServices = new MotionGeneralServices();
            m_MotionGeneralServices.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            m_MotionGeneralServices.ServiceEndedEvent += new DalvaTroCommunicatorEvent(ServiceEndedEvent);

            // Set the textboxes text format
            MessageHandlingInstructions dataselector1 = new MessageHandlingInstructions(65536, MessageHandlingInstructionsFactorTypes.DivideByFactor, 65536, MessageHandlingInstructionsFactorTypes.DuplicateByFactor, "F07");
            
            // Each of the four value boxes gets its own MessageHandlingInstructions object with
            // the same settings, so no two boxes share one DataContext.
            TBOX_FirstFrequency.DataContext = dataselector1;
            dataselector1 = new MessageHandlingInstructions(65536, MessageHandlingInstructionsFactorTypes.DivideByFactor, 65536, MessageHandlingInstructionsFactorTypes.DuplicateByFactor, "F07");
            TBOX_FirstDampingFactor.DataContext = dataselector1;
            dataselector1 = new MessageHandlingInstructions(65536, MessageHandlingInstructionsFactorTypes.DivideByFactor, 65536, MessageHandlingInstructionsFactorTypes.DuplicateByFactor, "F07");
            TBOX_SecondFrequency.DataContext = dataselector1;
            dataselector1 = new MessageHandlingInstructions(65536, MessageHandlingInstructionsFactorTypes.DivideByFactor, 65536, MessageHandlingInstructionsFactorTypes.DuplicateByFactor, "F07");
            TBOX_SecondDampingFactor.DataContext = dataselector1;
            // Setting these raises the Checked handlers below, so the screen starts in cycle mode:
            // both cycle boxes are enabled and both damping boxes are disabled.
            FirstVibraCycleRadio.IsChecked = true;
            SecondVibraCycleRadio.IsChecked = true;
        }
        #endregion C'tor

        #region Public Methods

        public void Connect()
        {
            // Looks up the connection currently selected in the shared connection list; without
            // one, no command list is built and nothing is uploaded.
            CommHandler comm = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            
            if (comm == null)
            {
                return;
            }
            
            // The command list must exist before the upload starts, because the uploader is given
            // exactly the commands registered there.
            InitCommandList();
            StartUploadingData();

            
        }

        public void Disconnect(bool isCommunicationError = false)
        {            //Clears the page display and is totally essential
            // Clearing walks the same command list and control map that the upload used.
            DataControlsClear clear = new DataControlsClear();
            clear.StartClear(m_CommandsList, m_CommandStringToControl);
            // Indication that we are ready to exit the tool
            m_IsCanExitTool = true;
            m_DataControlsUploader.Disconnect();
        }

        /// <summary>
        /// Exit is allowed only when no user edit has happened since the last upload, download,
        /// clear or file read.
        /// </summary>
        public bool IsCanExitPage()
        {
            return m_IsCanExitTool;
        }

        /// <summary>
        /// Returns the inverse of m_IsCanExitTool, so the two answers always change together.
        /// </summary>
        public bool IsDataChanged()
        {
            return !m_IsCanExitTool;
        }

        public void Close()
        {

        }
            //This method checks if the screen should normally connect to the 
            //current connection. Some screen prevent clicking on connect 
            //so that the displayed data definitly belongs to the current displayed connection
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
            return false;
        }
        public void AxisChanged(string axis)
        {
        }

        public void ViewChanged(string newView)
        {
        }
        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }



        #region Implementation of SubToolInterface

        private void readPar()
        {
            // Nothing is read unless an offline file has been chosen and the suite is not in
            // online mode.
            if (GeneralServicesForTools.Log4NetWrapper.Instance.OffLine_File == "" || GeneralServicesForTools.Log4NetWrapper.Instance.OnLine)
            {
                return;
            }

            string[] parLines = new string[50];
            string[] parKeys = new string[50];
            string parLine;
            int index;
            int errorCounter = 0;
            string offLineLine = "";
            string offLineKey = "";
            string offLineValue = "";
            // The template par.txt lives under the startup folder; inside its TrajectoryShaping
            // section each line has the form name=key, and the section ends at the next line
            // containing '#' or at end of file.
            string path = System.Windows.Forms.Application.StartupPath + "\\PcSuiteData\\par.txt";

            using (System.IO.StreamReader parFile = new System.IO.StreamReader(path))
            using (System.IO.StreamReader offLineFile = new System.IO.StreamReader(GeneralServicesForTools.Log4NetWrapper.Instance.OffLine_File))
            {

            // Skip to the section of this page
            while (true)
            {
                // Lines are read until the section header appears; if the file ends first, the
                // method returns and the boxes keep their current text.
                string sectionLine = parFile.ReadLine();
                if (sectionLine == "#[TrajectoryShaping]")
                {
                    break;
                }
                if (sectionLine == null)
                {
                    return;
                }
            }

            index = 0;
            while (true)
            {
                parLines[index] = parFile.ReadLine();
                parLine = parLines[index];
                if (parLine == null || parLine.Contains("#"))
                {
                    break;
                }
                string[] parts = parLine.Split('=');
                // The part before '=' becomes the default TB entry and the part after it becomes
                // the key to look for, both at the same index; for example, a line X_Y=K puts X_Y
                // in TB and K in parKeys.
                TB[index] = parts[0];
                parKeys[index] = parts[1];
                index++;
            }

            index = 0;
            while (true)
            {
                // Each non-empty offline line is split as key=value; when the key is one of the
                // template keys, the inner scan finds its index, overwrites that TB entry with the
                // value, and resets index to 0 for the next line.
                offLineLine = offLineFile.ReadLine();
                if (offLineLine == null)
                {
                    break;
                }
                if (offLineLine != "")
                {
                    // A line with no '=' throws when parts[1] is read and is counted; after more
                    // than 50 such lines the user is told to choose the file again, the offline
                    // file choice is cleared, and the boxes are not written.
                    try
                    {
                        string[] parts = offLineLine.Split('=');
                        offLineKey = parts[0];
                        offLineValue = parts[1];

                        if (parKeys.Contains(offLineKey))
                        {
                            while (true)
                            {
                                if (parKeys[index] == offLineKey)
                                {
                                    TB[index] = offLineValue;
                                    index = 0;
                                    break;
                                }
                                index++;
                            }
                        }
                    }
                    catch
                    {
                        if (errorCounter > 50)
                        {
                            MessageBox.Show("文件选择有误，请重新选择");
                            GeneralServicesForTools.Log4NetWrapper.Instance.OffLine_File = "";
                            return;
                        }
                        errorCounter++;
                    }
                }
            }

            // Values that were not found in the offline file keep their placeholder names
            index = 0;
            // An underscore marks an entry that still holds its template name, and such an entry
            // becomes "***"; the scan stops at the first empty slot.
            while (true)
            {
                if (TB[index] == null)
                {
                    break;
                }
                if (TB[index].Contains("_"))
                {
                    TB[index] = "***";
                }
                index++;
            }
            // The boxes were just filled from TB, which raised TextChanged for each of them, so
            // the page is marked unchanged only afterwards.
            writeTB();
            m_IsCanExitTool = true;
            }
        }

        private void writeTB()
        {
            // The first four TB entries go to the boxes in the order first frequency, first
            // damping, second frequency, second damping, so the par.txt lines must keep that
            // order; the fifth entry selects the combo item.
            int i = 0;
            TBOX_FirstFrequency.Text = TB[i++];
            TBOX_FirstDampingFactor.Text = TB[i++];

            TBOX_SecondFrequency.Text = TB[i++];
            TBOX_SecondDampingFactor.Text = TB[i++];

            // Placeholders become "-1" only after the text boxes were written, so the boxes show
            // "***" while the combo gets index -1, which in WPF leaves no item selected.
            for (int j = 0; j < 50; j++)
            {
                if (TB[j] == "***")
                {
                    TB[j] = "-1";
                }
            }
            CBOX_InputShaping.SelectedIndex = Convert.ToInt16(TB[i++]);
        }


        private void InitCommandList()
        {
            // Both collections are recreated on every connect, so commands registered for an
            // earlier connection are dropped.
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();
            
            // If a registration throws, the exception is swallowed and the lists keep whatever was
            // added before the failing entry.
            try
            {
                m_CommandStringToControl = new Dictionary<string, Control>();
                // Only the shaping switch, the two frequencies and the two damping factors are
                // bound to drive commands; the cycle count boxes are not, so a cycle count reaches
                // the drive only as the damping factor it produced.
                new Services().AddToMessagesList("ShapingOn", CBOX_InputShaping, false, ref m_CommandsList, ref m_CommandStringToControl);
                new Services().AddToMessagesList("ShapingFreq[1]", TBOX_FirstFrequency, false, ref m_CommandsList, ref m_CommandStringToControl);
                new Services().AddToMessagesList("ShapingDamp[1]", TBOX_FirstDampingFactor, false, ref m_CommandsList, ref m_CommandStringToControl);
                new Services().AddToMessagesList("ShapingFreq[2]", TBOX_SecondFrequency, false, ref m_CommandsList, ref m_CommandStringToControl);
                new Services().AddToMessagesList("ShapingDamp[2]", TBOX_SecondDampingFactor, false, ref m_CommandsList, ref m_CommandStringToControl);
            }
            catch (Exception )
            {

            }
        }

        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Setting both flags once the upload has ended marks the loaded values as unchanged,
            // whatever TextChanged did in the meantime, and lets combo selections count as edits
            // from now on.
            m_IsInitiated = true;
            m_IsCanExitTool = true;
           
            if (UploadEndedEvent != null)
            {
                UploadEndedEvent(sender, e);
            }
        }

        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // After a finished download the page may be left again.
            m_IsCanExitTool = true;
            if (DownloadEndedEvent != null)
            {
                DownloadEndedEvent(sender, e);
            }
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {

            if (ErrorEvent != null)
            {
                ErrorEvent(sender, e);
            }
        }

        private void ServiceEndedEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
        }

        private void StartUploadingData()
        {
            // Clearing m_IsInitiated first means no combo selection counts as an edit until
            // UploadEndedEventHandler runs.
            m_IsInitiated = false;
            string tempAxis = null;
            tempAxis = Axis;
            // A null or empty Axis falls back to axis "A"; StartDownloading applies the same rule,
            // so both directions address the same axis.
            if (tempAxis == null || tempAxis == "")
            {
                tempAxis = "A";
            }
            
            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, tempAxis);
        }

        private void StartDownloading()
        {
            
            // A new downloader is created for every apply, with its own end and error
            // subscriptions.
            DataControlsDownloader dataControlsDownloader = new DataControlsDownloader();
            
            dataControlsDownloader.DownloadingEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            dataControlsDownloader.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            string tempAxis = null;
            tempAxis = Axis;
            if (tempAxis == null || tempAxis == "")
            {
                tempAxis = "A";
            }
            
            dataControlsDownloader.StartDownloading(m_CommandsList, m_CommandStringToControl, tempAxis);
        }

        public void BTN_CancelChanges_Click()
        {
            // Cancelling reads every mapped value from the drive again, replacing edits that were
            // not applied.
            StartUploadingData();
        }

        public void BTN_ApplyChanges_Click()
        {
            // Applying hands the whole command list and control map to a new downloader.
            StartDownloading();
        }

        public void BTN_OffLine_Click()         
        {
            readPar();
        }
        /// <summary>
        /// The motor buttons pass Axis as it is set, while upload and download substitute "A" when
        /// it is null or empty.
        /// </summary>
        public string Axis { get; set; }

        public int MoreData { get; set; }

        #endregion Implementation of SubToolInterface

        #region Implementation of CynevexPageCommunicationInterface

        public event SimpleEvent UploadEndedEvent;

        public event SimpleEvent DownloadEndedEvent;

        public event SimpleEvent ErrorEvent;

        #endregion Implementation of CynevexPageCommunicationInterface
        #endregion Public Methods
        #region Events
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selections made before an upload has ended are not treated as edits.
            if (m_IsInitiated == false)
            {
                return;
            }

            Control currentControl = sender as Control;
            if (currentControl == null)
            {
                return;
            }

            if (currentControl is ComboBox && ((ComboBox)currentControl).Items.Count == 1)
            {
                return;     // CBX_IsActive is read-only item (Items count is 1)
            }
            // A combo showing "Not supported" or nothing is drawn black and does not count as an
            // edit; any other selection turns it blue and marks the page as changed.
            string newText = e.AddedItems.Count > 0 ? Convert.ToString(e.AddedItems[0]) : "";
            if (newText == "Not supported" || newText == "")
            {
                currentControl.Foreground = Brushes.Black;
                m_IsCanExitTool = true;
                return;
            }
            currentControl.Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;
        }

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Tab and either Shift key only move focus or start a shifted key, so they neither colour
            // the box nor mark the page as changed.
            if (e.Key == Key.Tab || e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                return;
            }

            Control currentControl = sender as Control;

            if (currentControl == null)
            {
                return;     
            }

            if (currentControl is TextBox && ((TextBox)currentControl).IsReadOnly)
            {
                return;       
            }

            // Any other key colours the box blue, even if its text did not change.
            currentControl.Foreground = Brushes.RoyalBlue;
            int vibrationCycle = 0;
            // The conversion runs when either group is in cycle mode and the key was released in
            // one of the two cycle boxes; each cycle box is enabled, and so gets key events, only
            // while its own group's cycle radio is checked.
            if (FirstVibraCycleRadio.IsChecked == true || SecondVibraCycleRadio.IsChecked == true)
            {
                if (((TextBox)currentControl).Name.ToString()=="FirstVibratCycleText" || ((TextBox)currentControl).Name.ToString()=="SecondVibratCycleText")
                {
                    // The whole text is parsed on each key release, so typing 12 first converts 1
                    // to 0.4 and then 12 to 0.046; deleting all the text fails the parse and shows
                    // the warning.
                    if (int.TryParse(((TextBox)currentControl).Text, out vibrationCycle))
                    {
                        // Counts outside 1 to 15, such as 0 or 20, show the warning dialog and
                        // leave the damping box as it was.
                        if (vibrationCycle < 1 || vibrationCycle > 15)
                        {
                            SelneNia.ModalDialogHandler.Instance.ShowModalWindow(GeneralServicesForTools.MessBoxShowData.Instance.GetHeaderDescriptionByCode(49), GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(202), SelneNia.EDialogTheme.INFO);
                        }
                        else
                        {
                            // Each count maps to a fixed factor that falls as the count rises,
                            // from 0.4 at one cycle to 0.035 at fifteen, written with the current
                            // culture's decimal separator; only the damping box of the same group
                            // changes, so 4 in FirstVibratCycleText writes 0.15 to
                            // TBOX_FirstDampingFactor.
                            switch (vibrationCycle)
                            {
                                case 1:
                                    if (((TextBox)currentControl).Name.ToString()=="FirstVibratCycleText")
                                    {TBOX_FirstDampingFactor.Text = 0.4.ToString();}
                                    if (((TextBox)currentControl).Name.ToString()=="SecondVibratCycleText")
                                    {TBOX_SecondDampingFactor.Text = 0.4.ToString();}
                                    break;
                                case 2:
                                    if (((TextBox)currentControl).Name.ToString()=="FirstVibratCycleText")
                                    {TBOX_FirstDampingFactor.Text = 0.3.ToString();}
                                    if (((TextBox)currentControl).Name.ToString()=="SecondVibratCycleText")
                                    {TBOX_SecondDampingFactor.Text = 0.3.ToString();}
                                    break;
                                case 3:
                                    if (((TextBox)currentControl).Name.ToString()=="FirstVibratCycleText")
                                    {TBOX_FirstDampingFactor.Text = 0.2.ToString();}
                                    if (((TextBox)currentControl).Name.ToString()=="SecondVibratCycleText")
                                    {TBOX_SecondDampingFactor.Text = 0.2.ToString();}
                                    break;
                                case 4:
                                    if (((TextBox)currentControl).Name.ToString()=="FirstVibratCycleText")
                                    {TBOX_FirstDampingFactor.Text = 0.15.ToString();}
                                    if (((TextBox)currentControl).Name.ToString()=="SecondVibratCycleText")
                                    {TBOX_SecondDampingFactor.Text = 0.15.ToString();}
                                    break;
                                case 5:
                                    if (((TextBox)currentControl).Name.ToString()=="FirstVibratCycleText")
                                    {TBOX_FirstDampingFactor.Text = 0.13.ToString();}
                                    if (((TextBox)currentControl).Name.ToString()=="SecondVibratCycleText")
                                    {TBOX_SecondDampingFactor.Text = 0.13.ToString();}
                                    break;
                                case 6:
                                    if (((TextBox)currentControl).Name.ToString()=="FirstVibratCycleText")
                                    {TBOX_FirstDampingFactor.Text = 0.11.ToString();}
                                    if (((TextBox)currentControl).Name.ToString()=="SecondVibratCycleText")
                                    {TBOX_SecondDampingFactor.Text = 0.11.ToString();}
                                    break;
                                case 7:
                                    if (((TextBox)currentControl).Name.ToString()=="FirstVibratCycleText")
                                    {TBOX_FirstDampingFactor.Text = 0.1.ToString();}
                                    if (((TextBox)currentControl).Name.ToString()=="SecondVibratCycleText")
                                    {TBOX_SecondDampingFactor.Text = 0.1.ToString();}
                                    break;
                                case 8:
                                    if (((TextBox)currentControl).Name.ToString()=="FirstVibratCycleText")
                                    {TBOX_FirstDampingFactor.Text = 0.09.ToString();}
                                    if (((TextBox)currentControl).Name.ToString()=="SecondVibratCycleText")
                                    {TBOX_SecondDampingFactor.Text = 0.09.ToString();}
                                    break;
                                case 9:
                                    if (((TextBox)currentControl).Name.ToString()=="FirstVibratCycleText")
                                    {TBOX_FirstDampingFactor.Text = 0.07.ToString();}
                                    if (((TextBox)currentControl).Name.ToString()=="SecondVibratCycleText")
                                    {TBOX_SecondDampingFactor.Text = 0.07.ToString();}
                                    break;
                                case 10:
                                    if (((TextBox)currentControl).Name.ToString()=="FirstVibratCycleText")
                                    {TBOX_FirstDampingFactor.Text = 0.06.ToString();}
                                    if (((TextBox)currentControl).Name.ToString()=="SecondVibratCycleText")
                                    {TBOX_SecondDampingFactor.Text = 0.06.ToString();}
                                    break;
                                case 11:
                                    if (((TextBox)currentControl).Name.ToString()=="FirstVibratCycleText")
                                    {TBOX_FirstDampingFactor.Text = 0.05.ToString();}
                                    if (((TextBox)currentControl).Name.ToString()=="SecondVibratCycleText")
                                    {TBOX_SecondDampingFactor.Text = 0.05.ToString();}
                                    break;
                                case 12:
                                    if (((TextBox)currentControl).Name.ToString()=="FirstVibratCycleText")
                                    {TBOX_FirstDampingFactor.Text = 0.046.ToString();}
                                    if (((TextBox)currentControl).Name.ToString()=="SecondVibratCycleText")
                                    {TBOX_SecondDampingFactor.Text = 0.046.ToString();}
                                    break;
                                case 13:
                                    if (((TextBox)currentControl).Name.ToString()=="FirstVibratCycleText")
                                    {TBOX_FirstDampingFactor.Text = 0.043.ToString();}
                                    if (((TextBox)currentControl).Name.ToString()=="SecondVibratCycleText")
                                    {TBOX_SecondDampingFactor.Text = 0.043.ToString();}
                                    break;
                                case 14:
                                    if (((TextBox)currentControl).Name.ToString()=="FirstVibratCycleText")
                                    {TBOX_FirstDampingFactor.Text = 0.04.ToString();}
                                    if (((TextBox)currentControl).Name.ToString()=="SecondVibratCycleText")
                                    {TBOX_SecondDampingFactor.Text = 0.04.ToString();}
                                    break;
                                case 15:
                                    if (((TextBox)currentControl).Name.ToString()=="FirstVibratCycleText")
                                    {TBOX_FirstDampingFactor.Text = 0.035.ToString();}
                                    if (((TextBox)currentControl).Name.ToString()=="SecondVibratCycleText")
                                    {TBOX_SecondDampingFactor.Text = 0.035.ToString();}
                                    break;
                            }
                        }
                        // Any whole number, in range or not, turns the cycle box black again; text
                        // that is not a whole number leaves it blue.
                        currentControl.Foreground = Brushes.Black;

                    }
                    else
                    {
                        SelneNia.ModalDialogHandler.Instance.ShowModalWindow(GeneralServicesForTools.MessBoxShowData.Instance.GetHeaderDescriptionByCode(49), GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(202), SelneNia.EDialogTheme.INFO);
                    }
                }
            }
            // Every key except Tab and either Shift key leaves the page marked as changed, including one
            // that only brought up the warning.
            m_IsCanExitTool = false;
        }

        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            // Fires for text set in code too, such as the damping value written by TextBox_KeyUp
            // or the values written by writeTB, so those also mark the page as changed.
            Control currentControl = sender as Control;
            if (currentControl == null)
            {
                return;
            }
            // Only "Not supported" counts as unchanged text; any other content, including empty
            // text, turns the box blue and marks the page as changed.
            if (((TextBox)currentControl).Text != "Not supported")
            {
                currentControl.Foreground = Brushes.RoyalBlue;
                m_IsCanExitTool = false;
                return;
            }
            currentControl.Foreground = Brushes.Black;
            m_IsCanExitTool = true;
        }

        private void BTN_MotorOn_Click(object sender, RoutedEventArgs e)
        {
            // Uses the motion services object created once in the constructor, whose ErrorEvent is
            // passed on to this page's listeners.
            m_MotionGeneralServices.MotorOn(Axis);
        }

        private void BTN_MotorOff_Click(object sender, RoutedEventArgs e)
        {
            m_MotionGeneralServices.MotorOff(Axis);
        }
        #endregion Events

        /// <summary>
        /// Radios with the same GroupName exclude each other, so in the first group only one of the
        /// cycle box and the damping box is editable at a time; in cycle mode the damping factor is
        /// written only from the cycle count.
        /// </summary>
        private void FirstVibraCycleRadio_Checked(object sender, RoutedEventArgs e)
        {
            FirstVibratCycleText.IsEnabled = true;
            TBOX_FirstDampingFactor.IsEnabled = false;
        }

        private void FirstDampFactorRadio_Checked(object sender, RoutedEventArgs e)
        {
            FirstVibratCycleText.IsEnabled = false;
            TBOX_FirstDampingFactor.IsEnabled = true;
        }

        /// <summary>
        /// Makes the same switch for the second group, which works independently of the first.
        /// </summary>
        private void SecondVibraCycleRadio_Checked(object sender, RoutedEventArgs e)
        {
            SecondVibratCycleText.IsEnabled = true;
            TBOX_SecondDampingFactor.IsEnabled = false;
        }

        private void SecondDampFactorRadio_Checked(object sender, RoutedEventArgs e)
        {
            SecondVibratCycleText.IsEnabled = false;
            TBOX_SecondDampingFactor.IsEnabled = true;
        }

        private void TBOX_FirstFrequency_TextChanged(object sender, TextChangedEventArgs e)
        {

        }


    }
}
