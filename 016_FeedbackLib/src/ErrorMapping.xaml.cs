/*
 * The error-mapping sub-tool: the mapping type (MappingType), the two encoders' map setup
 * (ErrorMapping_EncoderData 1 and 2), the map table (ErrorMapping_Table, MapTable[i] from the
 * start index) and its range filling, and Load/Save through the XML, text and RTL file handlers.
 * Cancel uploads the mapping type, encoder 1, encoder 2, then builds the table from the encoders
 * and uploads it; Apply downloads in the same order. Index 2 of the mapping type is the 2D map
 * (second encoder), as the file handlers read it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GeneralServices;
using GeneralServicesForTools;
using UIDataControlsInteractionWithController;

namespace FeedbackLib
{
    public partial class ErrorMapping : UserControl, SubToolInterface, CynevexPageCommunicationInterface, CynevexPageBaseInterface
    {
        /// <summary>
        /// Raised only at the very end of a Cancel chain, either when the table upload ends or when
        /// StartTableUploading gives up on values it cannot parse.
        /// </summary>
        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        /// <summary>
        /// Relays errors from the mapping-type uploader and downloader, both encoders and the
        /// table, with this control as sender. The next step of a chain starts only from an ended
        /// event, not from an error.
        /// </summary>
        public event SimpleEvent ErrorEvent;

        /// <summary>
        /// Built in Connect. While they are null, Cancel and Apply return at once, so both do
        /// nothing until a connection has been seen.
        /// </summary>
        private List<string> m_CommandsList;
        private Dictionary<string, Control> m_CommandStringToControl;
        /// <summary>
        /// One uploader is reused for every Cancel. Its ended event starts encoder 1's upload,
        /// which is the first link of the Cancel chain.
        /// </summary>
        private DataControlsUploader m_DataControlsUploader;

        public ErrorMapping()
        {
            InitializeComponent();

            m_DataControlsUploader = new DataControlsUploader();
            // The steps end on the communication thread; each next step starts on the UI thread.
            m_DataControlsUploader.UploadingEndedEvent += (s, e) => Dispatcher.Invoke(new Action(ENCODER_1.BTN_CancelChanges_Click));
            m_DataControlsUploader.ErrorEvent += ErrorEventHandler;
            // Encoder 1 finishing starts encoder 2, so the two encoders upload one after the other
            // and never together.
            ENCODER_1.UploadEndedEvent += (s, e) => Dispatcher.Invoke(new Action(ENCODER_2.BTN_CancelChanges_Click));
            // The table is built only after both encoders have uploaded, so InitTable reads the
            // encoder values just read from the controller.
            ENCODER_2.UploadEndedEvent += (s, e) => Dispatcher.Invoke(new Action(StartTableUploading));
            // The table's end is the end of the whole chain. It is re-raised on whatever thread
            // the table raised it, without the Dispatcher.
            TABLE_Map.UploadEndedEvent += (s, e) => { if (UploadEndedEvent != null) UploadEndedEvent(this, e); };
            ENCODER_1.DownloadEndedEvent += (s, e) => Dispatcher.Invoke(new Action(ENCODER_2.BTN_ApplyChanges_Click));
            // The start index is read from the text box when encoder 2 finishes, not when Apply
            // was pressed.
            ENCODER_2.DownloadEndedEvent += (s, e) => Dispatcher.Invoke(new Action(() => TABLE_Map.StartDownloading(GetStartIndex())));
            TABLE_Map.DownloadEndedEvent += (s, e) => { if (DownloadEndedEvent != null) DownloadEndedEvent(this, e); };
            ENCODER_1.ErrorEvent += ErrorEventHandler;
            ENCODER_2.ErrorEvent += ErrorEventHandler;
            TABLE_Map.ErrorEvent += ErrorEventHandler;
            EASY_Filling.FillSelectedTableRangePressedEvent += FillSelectedTableRangePressedEventHandler;
            // The easy-fill table is made visible, so its range fields can drive
            // FillSelectedTableRangePressedEventHandler.
            EASY_Filling.EasyTable.Visibility = Visibility.Visible;
        }

        #region CynevexPageCommunicationInterface / CynevexPageBaseInterface

        public void Connect()
        {
            // With no current connection nothing is registered. On a first Connect the commands
            // list then stays null, and Cancel and Apply stay inert.
            Communication.CommHandler commHandler = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
            if (commHandler == null)
            {
                return;
            }
            ENCODER_1.Connect();
            ENCODER_2.Connect();
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();
            // Only the mapping-type combo belongs to this control's own command list; encoder
            // values go through the encoders' own Connect.
            new Services().AddToMessagesList("MappingType", CBOX_MappingType, false, ref m_CommandsList, ref m_CommandStringToControl);
            // Connect ends by starting the full Cancel chain, so every field is read from the
            // controller after connecting.
            BTN_CancelChanges_Click();
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            // m_CommandsList is kept, so a later Cancel or Apply would still try to run its chain.
            m_DataControlsUploader.Disconnect();
            ENCODER_1.Disconnect(isCommunicationError);
            ENCODER_2.Disconnect(isCommunicationError);
        }

        /// <summary>
        /// Only the encoders are asked. Edits to the mapping type, start index or table do not
        /// block leaving the page or count as changed.
        /// </summary>
        public bool IsCanExitPage() { return ENCODER_1.IsCanExitPage() && ENCODER_2.IsCanExitPage(); }
        public bool IsDataChanged() { return ENCODER_1.IsDataChanged() || ENCODER_2.IsDataChanged(); }
        public void Close() { EASY_Filling.Close(); }
        public bool IsAllowedConnected() { return true; }
        public bool DoShowCommunicationCombo() { return true; }
        public bool DoShowGeneralButtons() { return true; }
        public bool DoShowAxisCombo() { return false; }
        public void AxisChanged(string axis) { }
        public void ViewChanged(string newView) { }
        public bool CynevexWindoDoHandleCommunicationError() { return true; }

        #endregion

        #region SubToolInterface

        public void BTN_CancelChanges_Click()
        {
            if (m_CommandsList == null)
            {
                return;
            }
            // The axis is always "A" here; the Axis property is not used.
            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, "A");
        }

        public void BTN_ApplyChanges_Click()
        {
            if (m_CommandsList == null)
            {
                return;
            }
            // Unlike the reused uploader, each Apply makes a new downloader and wires its end to
            // encoder 1's Apply, which starts the download chain.
            DataControlsDownloader dataControlsDownloader = new DataControlsDownloader();
            dataControlsDownloader.DownloadingEndedEvent += (s, e) => Dispatcher.Invoke(new Action(ENCODER_1.BTN_ApplyChanges_Click));
            dataControlsDownloader.ErrorEvent += ErrorEventHandler;
            dataControlsDownloader.StartDownloading(m_CommandsList, m_CommandStringToControl, "A");
        }

        public void BTN_OffLine_Click()
        {
        }

        public string Axis { get; set; }

        public int MoreData { get; set; }

        #endregion

        /// <summary>
        /// Builds the table from the encoders' start, length and gap (the second encoder's only
        /// for the 2D map) and uploads it; values that don't parse end the upload without a table.
        /// </summary>
        private void StartTableUploading()
        {
            try
            {
                // For mapping types other than index 2 the second encoder's start, length and gap
                // stay 0, 0, 0 in InitTable.
                int[] second = new int[3];
                if (CBOX_MappingType.SelectedIndex == 2)
                {
                    second = new[] { Services.GetIntNumber(ENCODER_2.StartPosition, "2st encoder start position"), Services.GetIntNumber(ENCODER_2.TableLength, "2st encoder table length"), Services.GetIntNumber(ENCODER_2.PositionGap, "2st encoder position gap") };
                }
                // Cleared first so rows from an earlier build do not mix with the new table.
                TABLE_Map.Clear();
                TABLE_Map.InitTable(GetStartIndex(), Services.GetIntNumber(ENCODER_1.StartPosition, "1st encoder start position"), Services.GetIntNumber(ENCODER_1.TableLength, "1st encoder table length"),
                                    Services.GetIntNumber(ENCODER_1.PositionGap, "1st encoder position gap"), second[0], second[1], second[2], "A");
            }
            catch (InvalidCastException)
            {
                // The chain is reported as ended even though no table was sent, so a waiting
                // caller is released. The table has already been cleared by then only if the
                // failure happened after Clear.
                if (UploadEndedEvent != null)
                    UploadEndedEvent(this, new SimpleEvent_EventArgs());
                return;
            }
            // Reached only when InitTable succeeded.
            TABLE_Map.StartUploading(GetStartIndex());
        }

        private int GetStartIndex()
        {
            int startIndex;
            // A failed parse leaves 0, so an empty or non-numeric start index such as "abc" gives
            // index 0.
            int.TryParse(TBOX_StartIndex.Text, out startIndex);
            return startIndex;
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (ErrorEvent != null)
                ErrorEvent(this, e);
        }

        private void CBOX_MappingType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marked to be sent on Apply; an upload sets it back to black after selecting.
            CBOX_MappingType.Foreground = Brushes.RoyalBlue;
            // The easy-fill panel uses its second-encoder fields only for the 2D map.
            EASY_Filling.IsWithSecondEncoder = CBOX_MappingType.SelectedIndex == 2;
        }

        private void FillSelectedTableRangePressedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            try
            {
                // All five values are parsed before SetTextToRange is called, so one bad field
                // leaves the table untouched. The second-encoder fields are parsed even when the
                // map is not 2D. The empty catch hides the failure from the user.
                TABLE_Map.SetTextToRange(Services.GetIntNumber(EASY_Filling.FirstEncoderStart, "First encoder start"), Services.GetIntNumber(EASY_Filling.FirstEncoderEnd, "First encoder end"),
                                         Services.GetIntNumber(EASY_Filling.SecondEncoderStart, "Second encoder start"), Services.GetIntNumber(EASY_Filling.SecondEncoderEnd, "Second encoder end"),
                                         Services.GetIntNumber(EASY_Filling.ValueToFill, "Value to fill"));
            }
            catch (InvalidCastException)
            {
            }
        }

        private void BTN_Load_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Filter = "Error mapping (*.xml)|*.xml|Map table (*.txt)|*.txt|Laser calibration (*.rtl)|*.rtl";
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            // The extension is lower-cased, so ".TXT" and ".Rtl" are matched. Any extension other
            // than .txt or .rtl is read as XML.
            string extension = System.IO.Path.GetExtension(dialog.FileName).ToLower();
            if (extension == ".txt")
            {
                // Text and RTL loads leave TBOX_StartIndex and the easy-fill fields as they were;
                // only the XML handler returns a start index.
                new ErrorMapping_TextFileHandler().ReadFromFile(dialog.FileName, ENCODER_1, ENCODER_2, TABLE_Map, CBOX_MappingType);
            }
            else if (extension == ".rtl")
            {
                new ErrorMapping_RtlFileHandler().ReadFromFile(dialog.FileName, ENCODER_1, ENCODER_2, TABLE_Map, CBOX_MappingType);
            }
            else
            {
                string startIndex;
                new ErrorMapping_XmlFileHandler().ReadFromFile(dialog.FileName, ENCODER_1, ENCODER_2, TABLE_Map, CBOX_MappingType, EASY_Filling, out startIndex);
                TBOX_StartIndex.Text = startIndex;
            }
        }

        private void BTN_Save_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            // Saving offers no RTL format.
            dialog.Filter = "Error mapping (*.xml)|*.xml|Map table (*.txt)|*.txt";
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            if (System.IO.Path.GetExtension(dialog.FileName).ToLower() == ".txt")
            {
                // A text save holds only the table, without the start index, mapping type or
                // encoders.
                new ErrorMapping_TextFileHandler().SaveToFile(dialog.FileName, TABLE_Map);
            }
            else
            {
                // With no selected ComboBoxItem the mapping type is saved as an empty string.
                ComboBoxItem mappingType = CBOX_MappingType.SelectedItem as ComboBoxItem;
                new ErrorMapping_XmlFileHandler().SaveToFile(dialog.FileName, TBOX_StartIndex.Text, mappingType == null ? "" : (string)mappingType.Content,
                                                             ENCODER_1, ENCODER_2, TABLE_Map, EASY_Filling);
            }
        }
    }
}
