/*
 * Shows the process data values and homing parameters that the controller reports on a
 * Configuration sub-tool, and lets the user edit and send four homing values. The constructor pairs each
 * upper-cased command name with a read-only text box and gives both to a status handler that
 * refreshes them. Connect, usually reached through the Axis setter, starts that handler and an
 * upload; Disconnect and Close stop the handler. Whenever the mapping selector box or one of the
 * four live HomingDef boxes changes text, TBOX_XMLSelect_TextChanged renames, shows and hides the
 * rows for the current language, then copies the live homing values into the editable boxes. The
 * Download button passes those editable values on with the axis, and m_IsCanExitTool records
 * unsent edits between a key press and the end of an upload or download.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using GeneralServices;
using GeneralServicesForTools;
using IxveDor;
using SelneNia;
using Communication;
using StatusesLibrary;
using UIDataControlsInteractionWithController;

namespace HelpDocomentLib
{
    /// <summary>
    /// Interaction logic for PdoData_Terminal.xaml
    /// </summary>
    public partial class PdoData_Terminal : UserControl, SubToolInterface, CynevexPageCommunicationInterface, CynevexPageBaseInterface
    {
        #region Members

        // Layers
        List<string> m_CommandsList;
        /// <summary>
        /// Pairs each command in m_CommandsList with the control that the uploader, the downloader
        /// and the clearer fill or read. InitCommandList rebuilds both collections on every
        /// Connect.
        /// </summary>
        Dictionary<string, Control> m_CommandStringToControl;
        /// <summary>
        /// True while no unsent edit exists. TextBox_KeyUp clears it when the user types in an
        /// editable box; the constructor, Disconnect and the end of an upload or download set it
        /// again. IsDataChanged returns its inverse.
        /// </summary>
        bool m_IsCanExitTool;
        /// <summary>
        /// Identifier that the communicator's Register call fills in through ref in the
        /// constructor. It is passed back with every Send this page makes.
        /// </summary>
        UInt64 m_CommunicatorId;
        /// <summary>
        /// Stored and returned only through MoreData.
        /// </summary>
        GeneralServices.TuningTabsType m_TabToShow;
        /// <summary>
        /// False from the start of each upload until UploadEndedEventHandler runs.
        /// </summary>
        bool m_IsInitiated;
        /// <summary>
        /// Upper-cased names of the values the status handler refreshes. Each one must also be a
        /// key in m_StatusesCommandStringToTextBox, which names the box that shows its value.
        /// </summary>
        List<string> m_StatusesCommandsList;
        Dictionary<string, Control> m_StatusesCommandStringToTextBox;
        List<string> m_SupportDataCommandsList;
        StatusHandler m_StatusHandler;
        DataControlsUploader m_DataControlsUploader;
        /// <summary>
        /// Only the commutation button sets this. If it is true when a download ends,
        /// DownloadEndedEventHandler sends the commutation mode command once and clears it.
        /// Connect, Disconnect and the apply button reset it, so an ordinary download never sends
        /// that command.
        /// </summary>
        bool m_IsPerformCommutationPressed;
        /// <summary>
        /// Services objects whose motor and tuning calls the button handlers make. Their errors are
        /// forwarded through ErrorEventHandler.
        /// </summary>
        MotionLib.MotionGeneralServices m_MotionGeneralServices;
        TuningLib.TuningGeneralServices m_TuningGeneralServices;
        #endregion

        #region Data Members

        /// <summary>
        /// Axis prefix for commands. The Axis setter never stores null or empty text, so this stays
        /// null until a non-empty axis is set; uploads and downloads then fall back to A.
        /// </summary>
        private string m_Axis;

        #endregion

        #region Events

        /// <summary>
        /// Raised after an upload finishes, with the uploader's sender and arguments passed through
        /// unchanged.
        /// </summary>
        public event SimpleEvent UploadEndedEvent;
        /// <summary>
        /// Raised after a download finishes, before any commutation command is sent.
        /// </summary>
        public event SimpleEvent DownloadEndedEvent;
        /// <summary>
        /// Raised for errors from the uploader, the downloader, both services objects and
        /// communicator error messages.
        /// </summary>
        public event SimpleEvent ErrorEvent;

        #endregion

        #region Ctor

        /// <summary>
        /// Builds the command map and the status handler and wires up the helper objects. It only
        /// prepares them: nothing is refreshed or uploaded until Connect runs.
        /// </summary>
        public PdoData_Terminal()
        {
            // Has to come first, because the map below stores references to the named boxes, and
            // those exist only after the XAML is loaded.
            InitializeComponent();

            m_IsCanExitTool = true;

            // Registers the page's message handler once for its lifetime. The id written back
            // through ref is the one later Send calls use.
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);

            //Own initiations
            m_SupportDataCommandsList = new List<string>();
            m_SupportDataCommandsList.Add("PolePrs".ToUpper());
            m_SupportDataCommandsList.Add("EncRes".ToUpper());
            // Statuses
            m_StatusesCommandStringToTextBox = new Dictionary<string, Control>();
            // Keys are upper-cased to match the upper-cased names in m_StatusesCommandsList below;
            // a mismatched key would leave that value with no box. Each RecPDOData index fills a
            // fixed box in the left column and each SendPDOData index a fixed box in the right
            // column. TBOX_XMLSelect_TextChanged changes only the labels and visibility beside
            // those boxes, never which index a box shows.
            m_StatusesCommandStringToTextBox.Add("RecPDOData[1]".ToUpper(), TBOX_RecControlWord);
            m_StatusesCommandStringToTextBox.Add("RecPDOData[2]".ToUpper(), TBOX_PosTarget);
            m_StatusesCommandStringToTextBox.Add("RecPDOData[3]".ToUpper(), TBOX_SpeedTarget);
            m_StatusesCommandStringToTextBox.Add("RecPDOData[4]".ToUpper(), TBOX_TorqueTarget);
            m_StatusesCommandStringToTextBox.Add("RecPDOData[5]".ToUpper(), TBOX_IOTarget);
            m_StatusesCommandStringToTextBox.Add("RecPDOData[6]".ToUpper(), TBOX_RECPDODATA6);
            m_StatusesCommandStringToTextBox.Add("RecPDOData[7]".ToUpper(), TBOX_RECPDODATA7);
            m_StatusesCommandStringToTextBox.Add("RecPDOData[8]".ToUpper(), TBOX_RECPDODATA8);
            m_StatusesCommandStringToTextBox.Add("RecPDOData[9]".ToUpper(), TBOX_Probe);
            m_StatusesCommandStringToTextBox.Add("SendPDOData[1]".ToUpper(), TBOX_SendControlWord);
            m_StatusesCommandStringToTextBox.Add("SendPDOData[2]".ToUpper(), TBOX_AcutalPos);
            m_StatusesCommandStringToTextBox.Add("SendPDOData[3]".ToUpper(), TBOX_ActualSpeed);
            m_StatusesCommandStringToTextBox.Add("SendPDOData[4]".ToUpper(), TBOX_ActualTorque);
            m_StatusesCommandStringToTextBox.Add("SendPDOData[5]".ToUpper(), TBOX_ActualIO);
            m_StatusesCommandStringToTextBox.Add("SendPDOData[6]".ToUpper(), TBOX_SENDPDODATA6);
            m_StatusesCommandStringToTextBox.Add("SendPDOData[7]".ToUpper(), TBOX_SENDPDODATA7);
            m_StatusesCommandStringToTextBox.Add("SendPDOData[8]".ToUpper(), TBOX_SENDPDODATA8);
            m_StatusesCommandStringToTextBox.Add("SendPDOData[9]".ToUpper(), TBOX_SENDPDODATA9);
            m_StatusesCommandStringToTextBox.Add("SendPDOData[10]".ToUpper(), TBOX_SENDPDODATA10);
            // The selector and the four live HomingDef boxes all raise TextChanged into the same
            // handler, so a refreshed value in any of them re-runs the relabeling.
            m_StatusesCommandStringToTextBox.Add("XMLSelect".ToUpper(), TBOX_XMLSelect);
            m_StatusesCommandStringToTextBox.Add("HomingDef[14]".ToUpper(), TBOX_HomingDef14);
            m_StatusesCommandStringToTextBox.Add("HomingDef[16]".ToUpper(), TBOX_HomingDef16);
            m_StatusesCommandStringToTextBox.Add("HomingDef[17]".ToUpper(), TBOX_HomingDef17);
            m_StatusesCommandStringToTextBox.Add("HomingDef[18]".ToUpper(), TBOX_HomingDef18);
            
            // Holds the same names as the map keys above. Dictionary.Add throws on a duplicate
            // key, so each name can appear in the map only once.
            m_StatusesCommandsList = new List<string>();
            m_StatusesCommandsList.Add("RecPDOData[1]".ToUpper());
            m_StatusesCommandsList.Add("RecPDOData[2]".ToUpper());
            m_StatusesCommandsList.Add("RecPDOData[3]".ToUpper());
            m_StatusesCommandsList.Add("RecPDOData[4]".ToUpper());
            m_StatusesCommandsList.Add("RecPDOData[5]".ToUpper());
            m_StatusesCommandsList.Add("RecPDOData[6]".ToUpper());
            m_StatusesCommandsList.Add("RecPDOData[7]".ToUpper());
            m_StatusesCommandsList.Add("RecPDOData[8]".ToUpper());
            m_StatusesCommandsList.Add("RecPDOData[9]".ToUpper());
            m_StatusesCommandsList.Add("SendPDOData[1]".ToUpper());
            m_StatusesCommandsList.Add("SendPDOData[2]".ToUpper());
            m_StatusesCommandsList.Add("SendPDOData[3]".ToUpper());
            m_StatusesCommandsList.Add("SendPDOData[4]".ToUpper());
            m_StatusesCommandsList.Add("SendPDOData[5]".ToUpper());
            m_StatusesCommandsList.Add("SendPDOData[6]".ToUpper());
            m_StatusesCommandsList.Add("SendPDOData[7]".ToUpper());
            m_StatusesCommandsList.Add("SendPDOData[8]".ToUpper());
            m_StatusesCommandsList.Add("SendPDOData[9]".ToUpper());
            m_StatusesCommandsList.Add("SendPDOData[10]".ToUpper());
            m_StatusesCommandsList.Add("XMLSelect".ToUpper());
            m_StatusesCommandsList.Add("HomingDef[14]".ToUpper());
            m_StatusesCommandsList.Add("HomingDef[16]".ToUpper());
            m_StatusesCommandsList.Add("HomingDef[17]".ToUpper());
            m_StatusesCommandsList.Add("HomingDef[18]".ToUpper());
           
            // Written before the StatusHandler is built, because the handler is given this
            // settings key by name rather than the value itself.
            SettingsHandler.Instance.SetSettingsData("Tune_Commutation_StatusItemsUpdate", "0.5");
            // Receives the list and the map built above, so both must be complete before this
            // call.
            m_StatusHandler = new StatusHandler(m_StatusesCommandsList, m_StatusesCommandStringToTextBox, 
                                                null, null,
                                                "Tune_Commutation_StatusItemsUpdate", null, null, null, false, 0);

            m_IsInitiated = false;

            // Layers
            m_DataControlsUploader = new DataControlsUploader();
            // The same uploader is reused for every upload and for the homing download, so its
            // handlers are attached only once, here. A new downloader is created for each download
            // in StartDownloading instead.
            m_DataControlsUploader.UploadingEndedEvent += new SimpleEvent(UploadEndedEventHandler);
            m_DataControlsUploader.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            // Errors from the motion and tuning services reach the page's ErrorEvent through the
            // same ErrorEventHandler as the uploader's.
            m_MotionGeneralServices = new MotionLib.MotionGeneralServices();
            m_MotionGeneralServices.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            m_MotionGeneralServices.ServiceEndedEvent += new DalvaTroCommunicatorEvent(ServiceEndedEvent);

            m_TuningGeneralServices = new TuningLib.TuningGeneralServices();
            m_TuningGeneralServices.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            m_TuningGeneralServices.ServiceEndedEvent += new DalvaTroCommunicatorEvent(ServiceEndedEvent);

            m_IsPerformCommutationPressed = false;
        }

        #endregion

        #region SubToolInterface Members

        /// <summary>
        /// Starts live refresh and a full upload for the current connection. If no connection is
        /// selected it returns before touching the status handler, so nothing starts.
        /// InitCommandList must run before StartUploadingData, because the upload is given the
        /// collections it creates.
        /// </summary>
        public void Connect() // do
        {
            // Uses the connection currently selected in the shared connection list; a null entry
            // means there is no connection.
            CommHandler commHandler = (CommHandler)ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (commHandler == null)
            {
                return;
            }

            m_StatusHandler.Connect();

            // Drops any pending commutation request left over from an earlier session.
            m_IsPerformCommutationPressed = false;
            InitCommandList();
            StartUploadingData();

       }

        /// <summary>
        /// Empties the controls named in m_CommandsList, marks the page as exitable with no
        /// commutation pending, and stops both the status handler and the uploader. It relies on
        /// Connect having built m_CommandsList and m_CommandStringToControl.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false) // do
        {
            // Layers
            DataControlsClear dataControlsClear = new DataControlsClear();
            // Passes the same two collections the last upload used, so exactly those controls are
            // cleared.
            dataControlsClear.StartClear(m_CommandsList, m_CommandStringToControl);

            m_IsCanExitTool = true;
            m_IsPerformCommutationPressed = false;

            m_StatusHandler.Disconnect(false);
            m_DataControlsUploader.Disconnect();
        }

        /// <summary>
        /// Refuses to let the page close while an edit is unsent. When closing is allowed, it also
        /// stops the status handler, so a caller that asks and then stays on the page has no live
        /// refresh until Connect runs again.
        /// </summary>
        public bool IsCanExitPage() // do
        {
            if (m_IsCanExitTool)
            {
                m_StatusHandler.Disconnect(false);
            }
            return m_IsCanExitTool;
        }

        /// <summary>
        /// Turns true on the first key press in an editable box and false again when an upload or
        /// download ends.
        /// </summary>
        public bool IsDataChanged() // do
        {
            return !m_IsCanExitTool; 
        }

        /// <summary>
        /// Stops only the status handler; unlike Disconnect, it leaves the uploader and the
        /// controls as they are.
        /// </summary>
        public void Close() // do
        {
            m_StatusHandler.Disconnect(false);
        }

        /// <summary>
        /// These answers are fixed: the page may be connected, and it shows the communication combo
        /// and the general buttons but not the axis combo.
        /// </summary>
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

        #endregion

        #region Private Methood

        /// <summary>
        /// Replaces the command list and the control map with new, empty collections before each
        /// upload. The upload, download and clear steps all read these two fields, so their
        /// contents decide which controls those steps touch.
        /// </summary>
        private void InitCommandList()
        {
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();
            Services services = new Services();
        }

        #region UploadingHandlers

        /// <summary>
        /// Runs when the shared uploader finishes. Every control has just been refilled from the
        /// controller, so the page counts as initiated with no unsent edit, and subscribers to
        /// UploadEndedEvent are then told.
        /// </summary>
        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsInitiated = true;
            m_IsCanExitTool = true;
            if (UploadEndedEvent != null)
            {
                UploadEndedEvent(sender, e);
            }
        }

        /// <summary>
        /// Runs when a download started by StartDownloading finishes. It first clears the edit flag
        /// and notifies subscribers. Only if the commutation button started this download does it
        /// then send one commutation mode command.
        /// </summary>
        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCanExitTool = true;
            if (DownloadEndedEvent != null)
            {
                DownloadEndedEvent(sender, e);
            }

            // Commutation
            if (m_IsPerformCommutationPressed) // Commutation performing is needed
            {
                // Cleared before sending, so a later download made without the button sends
                // nothing extra, even when the connection check below returns early.
                m_IsPerformCommutationPressed = false;
                CommHandler commHandlerCurr = (CommHandler)ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
                if (commHandlerCurr == null)
                {
                    return;
                }

                string message = "";

                // The command index depends on the controller's product type: type 1 uses
                // ComtMode[1] and every other type ComtMode[5], both with the same value. The
                // message begins with the Axis property as stored; C# treats a null axis as empty
                // text, so the message then starts directly with ComtMode.
                if (ControllerIdentityContainer.Instance.ProductType == 1) // SScan
                {
                    message = Axis + "ComtMode[1]=1282\r";
                }
                else  // CYNEVEX
                {
                    message = Axis + "ComtMode[5]=1282\r";
                }

                // Sends with the id that Register filled in the constructor, over the connection
                // read just above.
                DalvaTroCommunicator.Instance.Send(m_CommunicatorId, message, commHandlerCurr, 3500);
            }
            // ~Commutation
        }

        /// <summary>
        /// Forwards an error from any helper to ErrorEvent with the original sender and arguments.
        /// If nothing subscribes, the error is dropped.
        /// </summary>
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

        #endregion

        #region UploadingHandlers

        /// <summary>
        /// Starts a full upload into the controls in m_CommandStringToControl and marks the page as
        /// not initiated until UploadEndedEventHandler runs.
        /// </summary>
        private void StartUploadingData() // do
        {
            m_IsInitiated = false;

            // Layers
            string currentAxis = Axis;
            // An unset axis becomes A for this call only; m_Axis itself stays null.
            if (currentAxis == null || currentAxis == "")// Cynevex
            {
                currentAxis = "A";
            }

            // The uploader reports completion through UploadEndedEventHandler, which the
            // constructor attached once.
            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, currentAxis);
        }

        /// <summary>
        /// Creates a new downloader for each call and attaches the end and error handlers to it, so
        /// handlers do not pile up on a shared object over repeated downloads. It sends whatever
        /// m_CommandsList and m_CommandStringToControl hold, with the same A default for an unset
        /// axis as StartUploadingData.
        /// </summary>
        private void StartDownloading() // do
        {
            // Layers
            DataControlsDownloader dataControlsDownloader = new DataControlsDownloader();
            dataControlsDownloader.DownloadingEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            dataControlsDownloader.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            string currentAxis = Axis;
            if (currentAxis == null || currentAxis == "")// Cynevex
            {
                currentAxis = "A";
            }

            dataControlsDownloader.StartDownloading(m_CommandsList, m_CommandStringToControl, currentAxis);
        }

        #endregion

        /// <summary>
        /// Discards edits by reloading every value from the controller. m_IsCanExitTool returns to
        /// true only when that upload ends.
        /// </summary>
        public void BTN_CancelChanges_Click()
        {
            StartUploadingData();
        }

        /// <summary>
        /// Downloads the edits with the commutation flag cleared, so no commutation command follows
        /// this download.
        /// </summary>
        public void BTN_ApplyChanges_Click()
        {
            m_IsPerformCommutationPressed = false;
            StartDownloading();
        }

        public void BTN_OffLine_Click()
        {
        }

        #region GetSetData

        /// <summary>
        /// Setting a non-empty axis stores it and reconnects at once, which restarts refresh and
        /// uploads all data for that axis; setting the same axis again still reconnects. Null or
        /// empty values are ignored and leave the old axis and the connection untouched.
        /// </summary>
        public string Axis
        {
            set
            {
                if (value == null || value == "")
                {
                    return;
                }
                m_Axis = value;
                Connect();
            }
            get
            {
                return m_Axis;
            }
        }

        /// <summary>
        /// Converts between int and TuningTabsType with no range check, so any int is stored and
        /// returned as given.
        /// </summary>
        public int MoreData
        {
            set
            {
                m_TabToShow = (TuningTabsType)value;
            }
            get
            {
                return (int)m_TabToShow;
            }
        }

        #endregion
        

        /// <summary>
        /// Reads the text of the command that was sent, not the reply, and matches only the
        /// ComtMode[5] form used for controllers that are not type 1.
        /// </summary>
        private void HandleReceivedMessage(DalvaTroCommunicatorEventArgs e)
        {

            string messageSend = e.MessageSend;
            if (messageSend.Contains("ComtMode[5]=1282\r"))
            {
            }
        }


        #region DalvaTroCommunicatorHandler
        /// <summary>
        /// Handles every message the communicator reports under this page's registration. Received
        /// messages go to HandleReceivedMessage, error messages raise ErrorEvent with this page as
        /// sender and empty arguments, and other event types are ignored.
        /// </summary>
        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    {
                        HandleReceivedMessage(e);
                    }
                    break;
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    {
                        if (ErrorEvent != null)
                        {
                            ErrorEvent(this, new SimpleEvent_EventArgs());
                        }
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Marks a manual edit: the edited box turns royal blue and the page refuses to close until
        /// an upload or download ends. Tab and left Shift are skipped so that moving focus does not
        /// count as an edit. Read-only boxes, which show live values, never count.
        /// </summary>
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.LeftShift)
            { 
                return;
            }
            Control changedControl = sender as Control;
            if (changedControl == null)
            {
                return;
            }

            if (changedControl is TextBox && (changedControl as TextBox).IsReadOnly)
            {
                return;
            }

            changedControl.Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;
        }

        /// <summary>
        /// Sets the commutation flag before downloading, so DownloadEndedEventHandler sends the
        /// commutation mode command once the download ends.
        /// </summary>
        private void BTN_PerformCommutation_Click(object sender, RoutedEventArgs e)
        {
            m_IsPerformCommutationPressed = true;
            StartDownloading();
        }

        /// <summary>
        /// Calls the tuning service's CommutBegin before MotorOn, the reverse of
        /// BTN_CurrTestOn_Click, which switches the motor on first and then calls InjectType. These
        /// handlers pass the axis as stored, without the A default that uploads and downloads
        /// apply.
        /// </summary>
        private void BTN_MotorOn_Click(object sender, RoutedEventArgs e)
        {
            m_TuningGeneralServices.CommutBegin(Axis);
            m_MotionGeneralServices.MotorOn(Axis);
        }
        private void BTN_CurrTestOn_Click(object sender, RoutedEventArgs e)
        {
            m_MotionGeneralServices.MotorOn(Axis);
            m_TuningGeneralServices.InjectType(Axis);
        }

        private void BTN_MotorOff_Click(object sender, RoutedEventArgs e)
        {
            m_MotionGeneralServices.MotorOff(Axis);
        }

        private void BTN_Refresh_Click(object sender, RoutedEventArgs e)
        {
            m_TuningGeneralServices.GetComtMode4(Axis);
        }

        #endregion

        /// <summary>
        /// Renames the process data rows for the mapping number in the selector box and the current
        /// language, then copies the live HomingDef values into the editable boxes. It runs on
        /// every text change of the selector and of the four live HomingDef boxes, because several
        /// labels depend on whether HomingDef[14], [16], [17] or [18] reads 100 or 200. The boxes
        /// never move; only the label text and visibility beside them change.
        /// </summary>
        private void TBOX_XMLSelect_TextChanged(object sender, TextChangedEventArgs e)
        {

            // The parsed mapping number. Its binary form drives both layout choices below.
            int XMLSValue;

            // 若为空，则赋17值，去掉PDO
            try
            {
                if (TBOX_XMLSelect.Text == "")
                {
                    XMLSValue = 17;
                }
                else
                {
                    // Commas are removed first so that a value displayed with group separators,
                    // such as 8,193, still parses as 8193.
                    XMLSValue = Convert.ToInt32(TBOX_XMLSelect.Text.Replace(",", ""));
                }
                
            }
            catch (Exception)
            {
                // Any conversion failure, including a value beyond the Int32 range, falls back to
                // the same 17 used for empty text.
                XMLSValue = 17;
            }

            // The editable boxes' tooltips are reset to their plain names first. The layout
            // branches below may replace the [14], [16], [17] and [18] tooltips with hints about
            // which field a value of 100 or 200 swaps in.
            TBOX_HD14.ToolTip = @"HomingDef[14]";
            TBOX_HD16.ToolTip = @"HomingDef[16]";
            TBOX_HD17.ToolTip = @"HomingDef[17]";
            TBOX_HD18.ToolTip = @"HomingDef[18]";



            // A value below 17 is raised to 17 in this branch and skips all relabeling, so the
            // labels keep the previous layout and only the copy at the end runs. Empty or
            // unparsable text is already 17 and takes the else branch instead. There, binary 10001
            // has length 5 and low bits 10001, which match no branch, so again no label changes.
            if (XMLSValue < 17)
            {
                XMLSValue = 17;
            }
            else
            {
                // Binary text has no leading zeros, so its length is the position of the highest
                // set bit plus one: 8193 gives 10000000000001, length 14. The length picks the
                // right-column (SendPDOData) layout, and the last five digits pick the left-column
                // (RecPDOData) layout.
                string BinFormat = Convert.ToString(XMLSValue, 2);

                // Lengths 9 to 14 each have a layout. Any other length, such as 5 to 8 for values
                // 17 to 255, or 15 and above for 16384 upward, leaves the right column as it was.
                int BinFormatlen = BinFormat.Length;

                // 第5位，rec第五个，send第5个，第9位，第10位
                if (BinFormatlen ==14)
                {
                    // Length 14, values 8192 to 16383: right rows through SendPDOData[9] are
                    // shown. Each name from the [3] row down shifts by one place, so [3] reads as
                    // torque. HomingDef[17] picks the name of the [9] row.
                    LB_ActualSpeed.Visibility = Visibility.Visible;
                    LB_ActualTorque.Visibility = Visibility.Visible;
                    LB_IOState.Visibility = Visibility.Visible;
                    LB_Mode.Visibility = Visibility.Visible;
                    LB_ERR.Visibility = Visibility.Visible;
                    LB_Offset.Visibility = Visibility.Visible;
                    LB_ProbeState.Visibility = Visibility.Visible;
                    LB_SENDPDODATA10.Visibility = Visibility.Hidden;


                    TBOX_ActualIO.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA6.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA7.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA8.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA9.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA10.Visibility = Visibility.Hidden;

                    TBOX_HD17.ToolTip = @"HomingDef[17]=100时，可将“编码器单圈绝对位置值”替换为“探针1下降沿位置”
HomingDef[17]=200时，可将“编码器单圈绝对位置值”替换为“探针2上升沿位置”";
                    TBOX_HD18.ToolTip = @"HomingDef[18]";


                    // LanguageType 0 selects English names and 1 Chinese names. Any other value
                    // leaves the label text unchanged, while the visibility set above still
                    // applies.
                    if (MainMenu.LanguageType == 0)
                    {
                        LB_ActualSpeed.Content = "Actual Torque:";
                        LB_ActualTorque.Content = "IO State:";
                        LB_IOState.Content = "Operation Mode:";
                        LB_Mode.Content = "Probe State:";
                        LB_ERR.Content = "Probe Rising Edge Pos:";
                        LB_Offset.Content = "Encoder multi loop value:";
                              // Compared as exact text, so only the status box showing exactly 100
                              // or 200 selects a probe name.
                              if (TBOX_HomingDef17.Text == "100")
                              {
                                  LB_ProbeState.Content = "Probe 1 Down position:";
                              }
                        else if (TBOX_HomingDef17.Text == "200")
                        {
                            LB_ProbeState.Content = "Probe 2 Up position:";
                              }
                        else
                        {
                            LB_ProbeState.Content = "Abs Pos Of Single Loop Encoder:";
                              }
                         }
                    else if (MainMenu.LanguageType == 1)
                    {
                        LB_ActualSpeed.Content = "实际转矩:";
                        LB_ActualTorque.Content = "IO状态:";
                        LB_IOState.Content = "操作模式:";
                        LB_Mode.Content = "探针状态:";
                        LB_ERR.Content = "探针上升沿抓取位置值:";
                        LB_Offset.Content = "编码器多圈值:";
                              if (TBOX_HomingDef17.Text == "100")
                              {
                                  LB_ProbeState.Content = "探针1下降沿位置:";
                              }
                        else if (TBOX_HomingDef17.Text == "200")
                        {
                            LB_ProbeState.Content = "探针2上升沿位置:";
                              }
                        else
                        {
                            LB_ProbeState.Content = "编码器单圈绝对位置值:";
                              }
                         }

                }
                else if(BinFormatlen==13)
                {
                    // Length 13, values 4096 to 8191: right rows stop after SendPDOData[8].
                    // HomingDef[17] and HomingDef[18] at 100 rename the [3] and [4] rows, and [7]
                    // and [8] hold the two encoder values.
                    LB_ActualSpeed.Visibility = Visibility.Visible;
                    LB_ActualTorque.Visibility = Visibility.Visible;
                    LB_IOState.Visibility = Visibility.Visible;
                    LB_Mode.Visibility = Visibility.Visible;
                    LB_ERR.Visibility = Visibility.Visible;
                    LB_Offset.Visibility = Visibility.Visible;
                    LB_ProbeState.Visibility = Visibility.Hidden;
                    LB_SENDPDODATA10.Visibility = Visibility.Hidden;


                    TBOX_ActualIO.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA6.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA7.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA8.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA9.Visibility = Visibility.Hidden;
                    TBOX_SENDPDODATA10.Visibility = Visibility.Hidden;
                    TBOX_HD17.ToolTip = @"HomingDef[17]=100时，可将“实际速度”替换为“探针1上升沿位置”";
                    TBOX_HD18.ToolTip = @"HomingDef[18]=100时，可将“实际转矩”替换为“探针状态”";

                    if (MainMenu.LanguageType == 0)
                    {
                        if (TBOX_HomingDef17.Text == "100")
                        {
                            LB_ActualSpeed.Content = "Probe 1 Up position:";
                        }
                        else
                        {
                            LB_ActualSpeed.Content = "Actual Speed:";
                        }
                        if (TBOX_HomingDef18.Text == "100")
                        {
                            LB_ActualTorque.Content = "Probe State:";
                        }
                        else
                        {
                            LB_ActualTorque.Content = "Actual Torque:";
                        }
                        LB_IOState.Content = "IO State:";
                        LB_Mode.Content = "Operation Mode:";
                        LB_ERR.Content = "Encoder multi loop value:";
                        LB_Offset.Content = "Abs Pos Of Single Loop Encoder:";
                     }
                    else if (MainMenu.LanguageType == 1)
                    {
                        if (TBOX_HomingDef17.Text == "100")
                        {
                            LB_ActualSpeed.Content = "探针1上升沿位置:";
                        }
                        else
                        {
                            LB_ActualSpeed.Content = "实际速度:";
                        }
                        if (TBOX_HomingDef18.Text == "100")
                        {
                            LB_ActualTorque.Content = "探针状态:";
                        }
                        else
                        {
                            LB_ActualTorque.Content = "实际转矩:";
                        }
                        LB_IOState.Content = "IO状态:";
                        LB_Mode.Content = "操作模式:";
                        LB_ERR.Content = "编码器多圈值:";
                        LB_Offset.Content = "编码器单圈绝对位置值:";
                      }
                }
                else if (BinFormatlen == 12)
                {
                    // Length 12, values 2048 to 4095: only right rows through SendPDOData[6] are
                    // shown, with the names from the [3] row down moved up two places.
                    LB_ActualSpeed.Visibility = Visibility.Visible;
                    LB_ActualTorque.Visibility = Visibility.Visible;
                    LB_IOState.Visibility = Visibility.Visible;
                    LB_Mode.Visibility = Visibility.Visible;
                    LB_ERR.Visibility = Visibility.Hidden;
                    LB_Offset.Visibility = Visibility.Hidden;
                    LB_ProbeState.Visibility = Visibility.Hidden;
                    LB_SENDPDODATA10.Visibility = Visibility.Hidden;


                    TBOX_ActualIO.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA6.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA7.Visibility = Visibility.Hidden;
                    TBOX_SENDPDODATA8.Visibility = Visibility.Hidden;
                    TBOX_SENDPDODATA9.Visibility = Visibility.Hidden;
                    TBOX_SENDPDODATA10.Visibility = Visibility.Hidden;
                    TBOX_HD17.ToolTip = @"HomingDef[17]";
                    TBOX_HD18.ToolTip = @"HomingDef[18]";

                    if (MainMenu.LanguageType == 0)
                    {
                        LB_ActualSpeed.Content = "IO State:";
                        LB_ActualTorque.Content = "Operation Mode:";
                        LB_IOState.Content = "Encoder multi loop value:";
                        LB_Mode.Content = "Abs Pos Of Single Loop Encoder:";
                    }
                    else if (MainMenu.LanguageType == 1)
                    {
                        LB_ActualSpeed.Content = "IO状态:";
                        LB_ActualTorque.Content = "操作模式:";
                        LB_IOState.Content = "编码器多圈值:";
                        LB_Mode.Content = "编码器单圈绝对位置值:";
                    }
                }
                else if (BinFormatlen == 11)
                {
                    // Length 11, values 1024 to 2047: the same rows as length 14 are shown. Here
                    // HomingDef[17] picks the name of the SendPDOData[8] row, and the [9] row
                    // reads as the follower code.
                    LB_ActualSpeed.Visibility = Visibility.Visible;
                    LB_ActualTorque.Visibility = Visibility.Visible;
                    LB_IOState.Visibility = Visibility.Visible;
                    LB_Mode.Visibility = Visibility.Visible;
                    LB_ERR.Visibility = Visibility.Visible;
                    LB_Offset.Visibility = Visibility.Visible;
                    LB_ProbeState.Visibility = Visibility.Visible;
                    LB_SENDPDODATA10.Visibility = Visibility.Hidden;


                    TBOX_ActualIO.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA6.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA7.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA8.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA9.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA10.Visibility = Visibility.Hidden;
                    TBOX_HD17.ToolTip = @"HomingDef[17]=100时，可将“跟随误差”替换为“探针1下降沿位置”
HomingDef[17]=200时，可将“跟随误差”替换为“探针2上升沿位置”";
                    TBOX_HD18.ToolTip = @"HomingDef[18]";


                    if (MainMenu.LanguageType == 0)
                    {
                        LB_ActualSpeed.Content = "Actual Torque:";
                        LB_ActualTorque.Content = "IO State:";
                        LB_IOState.Content = "Operation Mode:";
                        LB_Mode.Content = "Probe State:";
                        LB_ERR.Content = "Probe Rising Edge Pos:";
                        if (TBOX_HomingDef17.Text == "100")
                        {
                            LB_Offset.Content = "Probe 1 Down position:";
                        }
                        else if (TBOX_HomingDef17.Text == "200")
                        {
                            LB_Offset.Content = "Probe 2 Up position:";
                        }
                        else
                        {
                            LB_Offset.Content = "Follower Offset:";
                        }
                        LB_ProbeState.Content = "Follower code:";
                    }
                    else if (MainMenu.LanguageType == 1)
                    {
                        LB_ActualSpeed.Content = "实际转矩:";
                        LB_ActualTorque.Content = "IO状态:";
                        LB_IOState.Content = "操作模式:";
                        LB_Mode.Content = "探针状态:";
                        LB_ERR.Content = "探针上升沿抓取位置值:";
                        if (TBOX_HomingDef17.Text == "100")
                        {
                            LB_Offset.Content = "探针1下降沿位置:";
                        }
                        else if (TBOX_HomingDef17.Text == "200")
                        {
                            LB_Offset.Content = "探针2上升沿位置:";
                        }
                        else
                        {
                            LB_Offset.Content = "跟随误差:";
                        }
                        LB_ProbeState.Content = "跟随代码:";
                      }

                }
                else if (BinFormatlen == 10)
                {
                    // Length 10, values 512 to 1023: every right row through SendPDOData[10] is
                    // shown. [5] is the error code and HomingDef[17] picks the name of [6]; IO
                    // state, operation mode, probe state and the probe rising edge position fill
                    // [7] to [10].
                    LB_ActualSpeed.Visibility = Visibility.Visible;
                    LB_ActualTorque.Visibility = Visibility.Visible;
                    LB_IOState.Visibility = Visibility.Visible;
                    LB_Mode.Visibility = Visibility.Visible;
                    LB_ERR.Visibility = Visibility.Visible;
                    LB_Offset.Visibility = Visibility.Visible;
                    LB_ProbeState.Visibility = Visibility.Visible;
                    LB_SENDPDODATA10.Visibility = Visibility.Visible;

                    TBOX_ActualIO.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA6.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA7.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA8.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA9.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA10.Visibility = Visibility.Visible;
                    TBOX_HD17.ToolTip = @"HomingDef[17]=100时，可将“跟随误差”替换为“探针1下降沿位置”
HomingDef[17]=200时，可将“跟随误差”替换为“探针2上升沿位置”";
                    TBOX_HD18.ToolTip = @"HomingDef[18]";


                    if (MainMenu.LanguageType == 0)
                    {
                        LB_ActualSpeed.Content = "Actual Speed:";
                        LB_ActualTorque.Content = "Actual Torque:";
                        LB_IOState.Content = "ERR code:";
                        if (TBOX_HomingDef17.Text == "100")
                        {
                            LB_Mode.Content = "Probe 1 Down position:";
                        }
                        else if (TBOX_HomingDef17.Text == "200")
                        {
                            LB_Mode.Content = "Probe 2 Up position:";
                        }
                        else
                        {
                            LB_Mode.Content = "Follower Offset:";
                        }
                        LB_ERR.Content = "IO State:";
                        LB_Offset.Content = "Operation Mode:";
                        LB_ProbeState.Content = "Probe State:";
                        LB_SENDPDODATA10.Content = "Probe Rising Edge Pos:";
                      }
                    else if (MainMenu.LanguageType == 1)
                    {
                        LB_ActualSpeed.Content = "实际速度:";
                        LB_ActualTorque.Content = "实际转矩:";
                        LB_IOState.Content = "错误代码:";
                        if (TBOX_HomingDef17.Text == "100")
                        {
                            LB_Mode.Content = "探针1下降沿位置:";
                        }
                        else if (TBOX_HomingDef17.Text == "200")
                        {
                            LB_Mode.Content = "探针2上升沿位置:";
                        }
                        else
                        {
                            LB_Mode.Content = "跟随误差:";
                        }
                        LB_ERR.Content = "IO状态:";
                        LB_Offset.Content = "操作模式:";
                        LB_ProbeState.Content = "探针状态:";
                        LB_SENDPDODATA10.Content = "探针上升沿抓取位置值:";
                     }

                }
                else if (BinFormatlen == 9)
                {
                    // Length 9, values 256 to 511: right rows through SendPDOData[6] are shown,
                    // named for [3] to [6] as in the length 13 layout.
                    LB_ActualSpeed.Visibility = Visibility.Visible;
                    LB_ActualTorque.Visibility = Visibility.Visible;
                    LB_IOState.Visibility = Visibility.Visible;
                    LB_Mode.Visibility = Visibility.Visible;
                    LB_ERR.Visibility = Visibility.Hidden;
                    LB_Offset.Visibility = Visibility.Hidden;
                    LB_ProbeState.Visibility = Visibility.Hidden;
                    LB_SENDPDODATA10.Visibility = Visibility.Hidden;


                    TBOX_SENDPDODATA6.Visibility = Visibility.Visible;
                    TBOX_SENDPDODATA7.Visibility = Visibility.Hidden;
                    TBOX_SENDPDODATA8.Visibility = Visibility.Hidden;
                    TBOX_SENDPDODATA9.Visibility = Visibility.Hidden;
                    TBOX_SENDPDODATA10.Visibility = Visibility.Hidden;
                    TBOX_HD17.ToolTip = @"HomingDef[17]=100时，可将“实际速度”替换为“探针1上升沿位置”";
                    TBOX_HD18.ToolTip = @"HomingDef[18]=100时，可将“实际转矩”替换为“探针状态”";
                    
                    if (MainMenu.LanguageType == 0)
                    {
                        if (TBOX_HomingDef17.Text == "100")
                        {
                            LB_ActualSpeed.Content = "Probe 1 Up position:";
                        }
                        else
                        {
                            LB_ActualSpeed.Content = "Actual Speed:";
                        }
                        if (TBOX_HomingDef18.Text == "100")
                        {
                            LB_ActualTorque.Content = "Probe State:";
                        }
                        else
                        {
                            LB_ActualTorque.Content = "Actual Torque:";
                        }
                        LB_IOState.Content = "IO State:";
                        LB_Mode.Content = "Operation Mode:";
                    }
                    else if (MainMenu.LanguageType == 1)
                    {
                        if (TBOX_HomingDef17.Text == "100")
                        {
                            LB_ActualSpeed.Content = "探针1上升沿位置:";
                        }
                        else
                        {
                            LB_ActualSpeed.Content = "实际速度:";
                        }
                        if (TBOX_HomingDef18.Text == "100")
                        {
                            LB_ActualTorque.Content = "探针状态:";
                        }
                        else
                        {
                            LB_ActualTorque.Content = "实际转矩:";
                        }
                        LB_IOState.Content = "IO状态:";
                        LB_Mode.Content = "操作模式:";
                    }
                }

                // 第1位
                string numfirstbit = BinFormat.Substring(BinFormatlen-5, 5);

                // The last five binary digits are the value's low five bits, and each branch
                // expects exactly one of them set. A low part such as 00011 or 00000 matches no
                // branch and leaves the left column unchanged. The value is at least 17 here, so
                // the binary text has at least five digits and the Substring above stays in range.
                if (numfirstbit == ("00001"))
                {
                    // Low bits 00001: left rows through RecPDOData[6] are shown. HomingDef[16] or
                    // HomingDef[14] at 100 renames the [3] or [4] row.
                    LB_SpeedTarget.Visibility = Visibility.Visible;
                    LB_TorqueTarget.Visibility = Visibility.Visible;
                    LB_IOTarget.Visibility = Visibility.Visible;
                    LB_OperatorMode.Visibility = Visibility.Visible;
                    LB_VelocityOffset.Visibility = Visibility.Hidden;
                    LB_MomentOffset.Visibility = Visibility.Hidden;
                    LB_Probe.Visibility = Visibility.Hidden;

                    TBOX_IOTarget.Visibility = Visibility.Visible;
                    TBOX_RECPDODATA6.Visibility = Visibility.Visible;
                    TBOX_RECPDODATA7.Visibility = Visibility.Hidden;
                    TBOX_RECPDODATA8.Visibility = Visibility.Hidden;
                    TBOX_Probe.Visibility = Visibility.Hidden;
                    TBOX_HD16.ToolTip = @"HomingDef[16]=100时，可将“目标速度”替换为“力矩模式速度限制”";
                    TBOX_HD14.ToolTip = @"HomingDef[14]=100时，可将“目标转矩”替换为“探针功能”";
                    if (MainMenu.LanguageType == 0)
                    {
                        if (TBOX_HomingDef16.Text == "100")
                        {
                            LB_SpeedTarget.Content = "Moment mode speed limit:";
                        }
                        else
                        {
                            LB_SpeedTarget.Content = "Target Speed:";
                        }
                        if (TBOX_HomingDef14.Text == "100")
                        {
                            LB_TorqueTarget.Content = "Probe function:";
                        }
                        else
                        {
                            LB_TorqueTarget.Content = "Target Torque:";
                        }
                        LB_IOTarget.Content = "IO Control:";
                        LB_OperatorMode.Content = "Operation Mode:";
                    }
                    else if (MainMenu.LanguageType == 1)
                    {
                        if (TBOX_HomingDef16.Text == "100")
                        {
                            LB_SpeedTarget.Content = "力矩模式速度限制:";
                        }
                        else
                        {
                            LB_SpeedTarget.Content = "目标速度:";
                        }
                        if (TBOX_HomingDef14.Text == "100")
                        {
                            LB_TorqueTarget.Content = "探针功能:";
                        }
                        else
                        {
                            LB_TorqueTarget.Content = "目标转矩:";
                        }
                        LB_IOTarget.Content = "IO控制:";
                        LB_OperatorMode.Content = "操作模式:";
                    }
                }
                else if (numfirstbit == ("00010"))
                {
                    // Low bits 00010: all nine left rows are shown. The two offsets sit at
                    // RecPDOData[5] and [6], and IO control, operation mode and probe function
                    // move down to [7] to [9]. HomingDef[16] at 100 renames the [5] row.
                    LB_SpeedTarget.Visibility = Visibility.Visible;
                    LB_TorqueTarget.Visibility = Visibility.Visible;
                    LB_IOTarget.Visibility = Visibility.Visible;
                    LB_OperatorMode.Visibility = Visibility.Visible;
                    LB_VelocityOffset.Visibility = Visibility.Visible;
                    LB_MomentOffset.Visibility = Visibility.Visible;
                    LB_Probe.Visibility = Visibility.Visible;

                    TBOX_IOTarget.Visibility = Visibility.Visible;
                    TBOX_RECPDODATA6.Visibility = Visibility.Visible;
                    TBOX_RECPDODATA7.Visibility = Visibility.Visible;
                    TBOX_RECPDODATA8.Visibility = Visibility.Visible;
                    TBOX_Probe.Visibility = Visibility.Visible;
                    TBOX_HD14.ToolTip = @"HomingDef[14]";
                    TBOX_HD16.ToolTip = @"HomingDef[16]=100时，可将“速度偏移”替换为“力矩模式速度限制”";

                    if (MainMenu.LanguageType == 0)
                    {
                        LB_SpeedTarget.Content = "Target Speed:";
                        LB_TorqueTarget.Content = "Target Torque:";
                        if (TBOX_HomingDef16.Text == "100")
                        {
                            LB_IOTarget.Content = "Moment mode speed limit:";
                        }
                        else
                        {
                            LB_IOTarget.Content = "Velocity Offset:";
                        }
                        LB_OperatorMode.Content = "Moment Offset:";
                        LB_VelocityOffset.Content = "IO Control:";
                        LB_MomentOffset.Content = "Operation Mode:";
                        LB_Probe.Content = "Probe function:";
                    }
                    else if (MainMenu.LanguageType == 1)
                    {
                        LB_SpeedTarget.Content = "目标速度:";
                        LB_TorqueTarget.Content = "目标转矩:";
                        if (TBOX_HomingDef16.Text == "100")
                        {
                            LB_IOTarget.Content = "力矩模式速度限制:";
                        }
                        else
                        {
                            LB_IOTarget.Content = "速度偏移:";
                        }
                        LB_OperatorMode.Content = "力矩偏移:";
                        LB_VelocityOffset.Content = "IO控制:";
                        LB_MomentOffset.Content = "操作模式:";
                        LB_Probe.Content = "探针功能:";

                      }

                }
                else if (numfirstbit == ("00100"))
                {
                    // Low bits 00100: left rows through RecPDOData[8] are shown. Target speed is
                    // absent, so each name from torque on sits one row higher than by default, and
                    // [7] holds the torque-mode speed limit.
                    LB_SpeedTarget.Visibility = Visibility.Visible;
                    LB_TorqueTarget.Visibility = Visibility.Visible;
                    LB_IOTarget.Visibility = Visibility.Visible;
                    LB_OperatorMode.Visibility = Visibility.Visible;
                    LB_VelocityOffset.Visibility = Visibility.Visible;
                    LB_MomentOffset.Visibility = Visibility.Visible;
                    LB_Probe.Visibility = Visibility.Hidden;

                    TBOX_IOTarget.Visibility = Visibility.Visible;
                    TBOX_RECPDODATA6.Visibility = Visibility.Visible;
                    TBOX_RECPDODATA7.Visibility = Visibility.Visible;
                    TBOX_RECPDODATA8.Visibility = Visibility.Visible;
                    TBOX_Probe.Visibility = Visibility.Hidden;
                    TBOX_HD14.ToolTip = @"HomingDef[14]";
                    TBOX_HD16.ToolTip = @"HomingDef[16]";
                    if (MainMenu.LanguageType == 0)
                    {
                        LB_SpeedTarget.Content = "Target Torque:";
                        LB_TorqueTarget.Content = "IO Control:";
                        LB_IOTarget.Content = "Operation Mode:";
                        LB_OperatorMode.Content = "Moment Offset:";
                        LB_VelocityOffset.Content = "Moment mode speed limit:";
                        LB_MomentOffset.Content = "Probe function:";
                    }
                    else if (MainMenu.LanguageType == 1)
                    {
                        LB_SpeedTarget.Content = "目标转矩:";
                        LB_TorqueTarget.Content = "IO控制:";
                        LB_IOTarget.Content = "操作模式:";
                        LB_OperatorMode.Content = "力矩偏移:";
                        LB_VelocityOffset.Content = "力矩模式速度限制:";
                        LB_MomentOffset.Content = "探针功能:";

                     }

                }
                else if (numfirstbit == ("01000"))
                {
                    // Low bits 01000: only RecPDOData[1] to [4] are shown, with [3] and [4] named
                    // IO control and operation mode.
                    LB_SpeedTarget.Visibility = Visibility.Visible;
                    LB_TorqueTarget.Visibility = Visibility.Visible;
                    LB_IOTarget.Visibility = Visibility.Hidden;
                    LB_OperatorMode.Visibility = Visibility.Hidden;
                    LB_VelocityOffset.Visibility = Visibility.Hidden;
                    LB_MomentOffset.Visibility = Visibility.Hidden;
                    LB_Probe.Visibility = Visibility.Hidden;

                    TBOX_IOTarget.Visibility = Visibility.Hidden;
                    TBOX_RECPDODATA6.Visibility = Visibility.Hidden;
                    TBOX_RECPDODATA7.Visibility = Visibility.Hidden;
                    TBOX_RECPDODATA8.Visibility = Visibility.Hidden;
                    TBOX_Probe.Visibility = Visibility.Hidden;
                    TBOX_HD14.ToolTip = @"HomingDef[14]";
                    TBOX_HD16.ToolTip = @"HomingDef[16]";
                    if (MainMenu.LanguageType == 0)
                    {
                        LB_SpeedTarget.Content = "IO Control:";
                        LB_TorqueTarget.Content = "Operation Mode:";
                        }
                    else if (MainMenu.LanguageType == 1)
                    {
                        LB_SpeedTarget.Content = "IO控制:";
                        LB_TorqueTarget.Content = "操作模式:";
                        }

                }
                else if (numfirstbit == ("10000"))
                {
                    // Low bits 10000: RecPDOData[1] to [5] are shown, and the [5] row is named
                    // probe function.
                    LB_SpeedTarget.Visibility = Visibility.Visible;
                    LB_TorqueTarget.Visibility = Visibility.Visible;
                    LB_IOTarget.Visibility = Visibility.Visible;
                    LB_OperatorMode.Visibility = Visibility.Hidden;
                    LB_VelocityOffset.Visibility = Visibility.Hidden;
                    LB_MomentOffset.Visibility = Visibility.Hidden;
                    LB_Probe.Visibility = Visibility.Hidden;

                    TBOX_IOTarget.Visibility = Visibility.Visible;
                    TBOX_RECPDODATA6.Visibility = Visibility.Hidden;
                    TBOX_RECPDODATA7.Visibility = Visibility.Hidden;
                    TBOX_RECPDODATA8.Visibility = Visibility.Hidden;
                    TBOX_Probe.Visibility = Visibility.Hidden;
                    TBOX_HD14.ToolTip = @"HomingDef[14]";
                    TBOX_HD16.ToolTip = @"HomingDef[16]";
                    if (MainMenu.LanguageType == 0)
                    {
                        LB_SpeedTarget.Content = "IO Control:";
                        LB_TorqueTarget.Content = "Operation Mode:";
                        LB_IOTarget.Content = "Probe function:";
                        }
                    else if (MainMenu.LanguageType == 1)
                    {
                        LB_SpeedTarget.Content = "IO控制:";
                        LB_TorqueTarget.Content = "操作模式:";
                        LB_IOTarget.Content = "探针功能:";
                        }


                }


                // Applied after both layouts, so it overrides them. 514 is binary 1000000010,
                // length 10 with low bits 00010, and both of those layouts show probe rows; this
                // step hides the left probe row and the right SendPDOData[9] and [10] rows again.
                if(XMLSValue== 514)
                {
                    LB_Probe.Visibility = Visibility.Hidden;
                    TBOX_Probe.Visibility = Visibility.Hidden;
                    LB_ProbeState.Visibility = Visibility.Hidden;
                    TBOX_SENDPDODATA9.Visibility = Visibility.Hidden;
                    LB_SENDPDODATA10.Visibility = Visibility.Hidden;
                    TBOX_SENDPDODATA10.Visibility = Visibility.Hidden;


                }
            }



            // 显示HomingDef的实际数值
            TBOX_HD14.Text = TBOX_HomingDef14.Text;
            // This copy runs on every call. Whenever the selector or any live HomingDef text
            // changes, all four editable boxes are overwritten with the live values, replacing
            // anything typed into them.
            TBOX_HD16.Text = TBOX_HomingDef16.Text;
            TBOX_HD17.Text = TBOX_HomingDef17.Text;
            TBOX_HD18.Text = TBOX_HomingDef18.Text;
        }

        /// <summary>
        /// Reads the four editable boxes as text and hands them, in the order 14, 16, 17, 18 and
        /// with the axis as stored, to the uploader's HomingDef call. No parsing is done here, and
        /// m_IsCanExitTool is left unchanged.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            string featureVal = TBOX_HD14.Text; ;
            string BreakVal = TBOX_HD16.Text;
            string BreakStateVal = TBOX_HD17.Text;
            string readerVal = TBOX_HD18.Text;

            // 把数值发送到对应变量中
            m_DataControlsUploader.HomingDef(Axis, featureVal, BreakVal, BreakStateVal, readerVal);

        }

        /// <summary>
        /// Performs the same copy as the end of TBOX_XMLSelect_TextChanged, from the read-only live
        /// boxes to the editable ones. It sends nothing to the controller, and because the editable
        /// boxes have no TextChanged handler, it causes no relabeling.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // 把数值恢复到真实数据
            TBOX_HD14.Text = TBOX_HomingDef14.Text;
            TBOX_HD16.Text = TBOX_HomingDef16.Text;
            TBOX_HD17.Text = TBOX_HomingDef17.Text;
            TBOX_HD18.Text = TBOX_HomingDef18.Text;
        }
    }
}
