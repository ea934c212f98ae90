/*
 * Edits one encoder's error-mapping table settings (source encoder, start position, number of
 * points and position gap) against a motion controller, and derives helper values as the user
 * types. Connect builds the encoder combo and a map from controller command strings to the
 * controls that hold their values. Upload, download and clear all walk that shared list and map,
 * so Connect must run before any of them. Text-change handlers recompute the gap in a second unit
 * and the table's far end, and switch formulas when the motor type text is "5". m_IsCanExitTool
 * tracks unsaved edits: edit handlers clear it, and finished transfers or a disconnect set it
 * again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Xml;
using Communication;
using GeneralServices;
using GeneralServicesForTools;
using UIDataControlsInteractionWithController;

namespace FeedbackLib
{
    /// <summary>
    /// Interaction logic for ErrorMapping_EncoderData.xaml
    /// </summary>
    public partial class ErrorMapping_EncoderData : UserControl, CynevexPageCommunicationInterface, SubToolInterface, CynevexPageBaseInterface
    {
        //Event
        private SimpleEvent uploadEndedEvent;
        private SimpleEvent downloadEndedEvent;
        private SimpleEvent errorEvent;

        /// <summary>
        /// Command strings and their command-to-control map, rebuilt by InitCommandList on each
        /// Connect and handed to the uploader, the downloader and the clearer; both are null until
        /// the first Connect.
        /// </summary>
        private List<string> m_CommandsList;
        private System.Collections.Generic.Dictionary<string, Control> m_CommandStringToControl;
        /// <summary>
        /// True when the page holds no unsaved edits. Edit handlers set it false, and a finished
        /// upload or download or a disconnect sets it true; IsCanExitPage and IsDataChanged both
        /// read it.
        /// </summary>
        private bool m_IsCanExitTool;
        private DataControlsUploader m_DataControlsUploader;
        /// <summary>
        /// Selects which controller array slot the indexed commands use; only 1 and 2 get labels
        /// and tooltips, so set it before Connect and before the control loads.
        /// </summary>
        private int m_EncoderNumber;

        public bool Invert;	
      
        #region SubToolInterface Members

        /// <summary>
        /// Add and remove use a compare-and-swap loop: combine or remove the handler on a snapshot,
        /// publish it only if the field still holds that snapshot, and otherwise retry, so
        /// concurrent subscriptions are not lost without taking a lock.
        /// </summary>
        public event SimpleEvent UploadEndedEvent
        {
            add     { SimpleEvent eventHandler = uploadEndedEvent;     SimpleEvent tempEventHandler;      do { tempEventHandler = eventHandler;      SimpleEvent combinedEventHandler = (SimpleEvent)Delegate.Combine(tempEventHandler, value);       eventHandler = System.Threading.Interlocked.CompareExchange(ref uploadEndedEvent, combinedEventHandler, tempEventHandler);       } while (eventHandler != tempEventHandler); }
            remove  { SimpleEvent eventHandler = uploadEndedEvent;     SimpleEvent tempEventHandler;      do { tempEventHandler = eventHandler;      SimpleEvent combinedEventHandler = (SimpleEvent)Delegate.Remove(tempEventHandler, value);        eventHandler = System.Threading.Interlocked.CompareExchange(ref uploadEndedEvent, combinedEventHandler, tempEventHandler);       } while (eventHandler != tempEventHandler); }
        }

        public event SimpleEvent DownloadEndedEvent
        {
            add     {   SimpleEvent eventHandler = downloadEndedEvent;      SimpleEvent tempEventHandler;       do { tempEventHandler = eventHandler;       SimpleEvent combinedEventHandler = (SimpleEvent)Delegate.Combine(tempEventHandler, value);       eventHandler = System.Threading.Interlocked.CompareExchange(ref downloadEndedEvent, combinedEventHandler, tempEventHandler);       } while (eventHandler != tempEventHandler); }
            remove  {   SimpleEvent eventHandler = downloadEndedEvent;      SimpleEvent tempEventHandler;       do { tempEventHandler = eventHandler;       SimpleEvent combinedEventHandler = (SimpleEvent)Delegate.Remove(tempEventHandler, value);        eventHandler = System.Threading.Interlocked.CompareExchange(ref downloadEndedEvent, combinedEventHandler, tempEventHandler);       } while (eventHandler != tempEventHandler); }
        }

        public event SimpleEvent ErrorEvent
        {
            add     {   SimpleEvent eventHandler = errorEvent;      SimpleEvent tempEventHandler;       do { tempEventHandler = eventHandler;       SimpleEvent combinedEventHandler = (SimpleEvent)Delegate.Combine(tempEventHandler, value);       eventHandler = System.Threading.Interlocked.CompareExchange(ref errorEvent, combinedEventHandler, tempEventHandler);       } while (eventHandler != tempEventHandler); }
            remove  {   SimpleEvent eventHandler = errorEvent;      SimpleEvent tempEventHandler;       do { tempEventHandler = eventHandler;       SimpleEvent combinedEventHandler = (SimpleEvent)Delegate.Remove(tempEventHandler, value);        eventHandler = System.Threading.Interlocked.CompareExchange(ref errorEvent, combinedEventHandler, tempEventHandler);       } while (eventHandler != tempEventHandler); }
        }

        #endregion

        #region CynevexPageCommunicationInterface Members

        /// <summary>
        /// Does nothing when the current connection slot has no handler. Otherwise it rebuilds the
        /// combo and the command map, then refreshes the derived gap: the DDR formula for motor
        /// type "5" and the counts formula for "4"; other motor types leave it unchanged.
        /// </summary>
        public void Connect()
        {
            CommHandler connection = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);

            if (connection == null)
            {
                return;
            }

            InitCombo();

            InitCommandList();

            if (TBOX_MotorType.Text == "5")
            {
                DDRIntGap();
                return;
            }

            if (TBOX_MotorType.Text == "5" || TBOX_MotorType.Text == "4")
            {
                IntGap();
            }
        }

        /// <summary>
        /// Blanks every mapped control through DataControlsClear, marks the page as having nothing
        /// unsaved, and detaches the shared uploader.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            DataControlsClear dataControlsClear = new DataControlsClear();
            dataControlsClear.StartClear(m_CommandsList, m_CommandStringToControl);
            m_IsCanExitTool = true;
            m_DataControlsUploader.Disconnect();
        }

        #endregion

        #region CynevexPageBaseInterface Members

        public bool IsCanExitPage()
        {
            return m_IsCanExitTool;
        }

        /// <summary>
        /// Always the inverse of IsCanExitPage, since both read the same flag.
        /// </summary>
        public bool IsDataChanged()
        {
            return !m_IsCanExitTool;
        }

        public void Close()
        {
        }

        #endregion

        #region AgitoWindoCommunicationAdditoinalInterface Members

        /// <summary>
        /// Fixed answers to the hosting window: connecting is allowed, the communication combo and
        /// general buttons are shown, and the axis combo is not; axis and view changes are ignored.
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
       
        public ErrorMapping_EncoderData()
        {
            InitializeComponent();

            // Language 0 fills the direction combo in English and 1 in Chinese; any other
            // LanguageType keeps the XAML items. Index 0 is forward and 1 reverse in both, which
            // IntStartPosition relies on.
            if (SelneNia.MainMenu.LanguageType == 0)
            {
                CBOX_Direction.Items.Clear();
                CBOX_Direction.Items.Add("Forward");
                CBOX_Direction.Items.Add("Reverse");
                CBOX_Direction.SelectedIndex = 0;
            }
            //如果是中文的话
            if (SelneNia.MainMenu.LanguageType == 1)
            {
                CBOX_Direction.Items.Clear();
                CBOX_Direction.Items.Add("正向");
                CBOX_Direction.Items.Add("反向");
                CBOX_Direction.SelectedIndex = 0;
            }

            // The uploader is created once and reused for every upload; its end and error events
            // are forwarded through this control's own events.
            m_DataControlsUploader = new DataControlsUploader();
            m_DataControlsUploader.UploadingEndedEvent += new SimpleEvent(UploadEndedEventHandler);
            m_DataControlsUploader.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            m_IsCanExitTool = true;
        }

        /// <summary>
        /// Registers each controller command with the control that shows its value. The first four
        /// are indexed by EncoderNumber, so with EncoderNumber 2 the first becomes "MapEncoder[2]";
        /// the last four are unindexed. Each call replaces the list and the map with new instances.
        /// </summary>
        private void InitCommandList()
        {      
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();

            Services uIDataControlsInteractionService = new Services();
            uIDataControlsInteractionService.AddToMessagesList("MapEncoder[" + EncoderNumber + "]", CBOX_Encoder, false, 
                ref m_CommandsList, ref m_CommandStringToControl);
            uIDataControlsInteractionService.AddToMessagesList("MapStartPos[" + EncoderNumber + "]", TBOX_StartPosition, false,
                ref m_CommandsList, ref m_CommandStringToControl);
            uIDataControlsInteractionService.AddToMessagesList("MapLength[" + EncoderNumber + "]", TBOX_TableLength, false,
                ref m_CommandsList, ref m_CommandStringToControl);
            uIDataControlsInteractionService.AddToMessagesList("MapPosGap[" + EncoderNumber + "]", TBOX_PositionGap, false,
                ref m_CommandsList, ref m_CommandStringToControl);
            uIDataControlsInteractionService.AddToMessagesList("PoleDistance", TBOX_PoleDistance, false,
                ref m_CommandsList, ref m_CommandStringToControl);
            uIDataControlsInteractionService.AddToMessagesList("EncRes", TBOX_EncoderResolution, false,
                ref m_CommandsList, ref m_CommandStringToControl);
            uIDataControlsInteractionService.AddToMessagesList("EncDir", TBOX_EncDir, false,
                ref m_CommandsList, ref m_CommandStringToControl);
            // Ties TBOX_MotorType to the controller, so any change in its text runs
            // TBOX_MotorType_TextChanged and switches between the DDR and counts layouts.
            uIDataControlsInteractionService.AddToMessagesList("MotorType", TBOX_MotorType, false,
                ref m_CommandsList, ref m_CommandStringToControl);
        }     
     
        /// <summary>
        /// Tab and LeftShift are skipped so that moving focus, including Shift+Tab, does not mark
        /// the field as edited. Any other key colors the field and the end-position box blue and
        /// flags unsaved data.
        /// </summary>
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.LeftShift)
            {
                return;
            }

            Control control = sender as Control;
            if (control == null)
            {
                return;
            }
            control.Foreground = Brushes.RoyalBlue;
            TBOX_StartPosition_End.Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;
        }

        /// <summary>
        /// Item 0 is the unknown entry, followed by two entries per axis, main then auxiliary,
        /// numbered from 1 and lettered from A. With two axes the list is Unknown, 1 - A main, 2 -
        /// A auxiliary, 3 - B main, 4 - B auxiliary, so an item's index equals its number. For any
        /// other LanguageType the combo stays empty.
        /// </summary>
        public void InitCombo()
        {
            CBOX_Encoder.Items.Clear();
            char axisName = 'A';
            //如果是英文的话
            if (SelneNia.MainMenu.LanguageType == 0)
            {
                CBOX_Encoder.Items.Add("Unknown");
            }
            //如果是中文的话
            if (SelneNia.MainMenu.LanguageType == 1)
            {
                CBOX_Encoder.Items.Add("未知");    
            }
            int cnt = 1;
            for (int i = 0; i < ControllerIdentityContainer.Instance.NumberOfAxes; i++)
            {
                //如果是英文的话
                if (SelneNia.MainMenu.LanguageType == 0)
                {
                    string description = cnt.ToString() + " - " + axisName + " axis main encoder";
                    CBOX_Encoder.Items.Add(description);
                    cnt++;

                    description = cnt.ToString() + " - " + axisName + " axis auxiliary encoder";
                    CBOX_Encoder.Items.Add(description);
                    cnt++;
                }
                //如果是中文的话
                if (SelneNia.MainMenu.LanguageType == 1)
                {
                    string description = cnt.ToString() + " - " + axisName + " 轴主编码器";
                    CBOX_Encoder.Items.Add(description);
                    cnt++;

                    description = cnt.ToString() + " - " + axisName + " 轴辅助编码器";
                    CBOX_Encoder.Items.Add(description);
                    cnt++;
                }

                // Incrementing the char moves to the next letter, A to B and so on.
                axisName++;
            }
        }

        //start position
        public string StartPosition
        {
            get { return TBOX_StartPosition.Text; }
            set { TBOX_StartPosition.Text = value; }
        }

        public string TableLength
        {
            get { return TBOX_TableLength.Text; }
            set { TBOX_TableLength.Text = value; }
        }

        public string PositionGap
        {
            get { return TBOX_PositionGap.Text; }
            set { TBOX_PositionGap.Text = value; }
        }

        public string PositionGap_um
        {
            // In DDR mode (motor type "5") the getter returns the degree gap box, otherwise the
            // derived result box; the setter always writes the derived box.
            get 
            {
                if (TBOX_MotorType.Text == "5")
                {
                    return TBOX_PositionGap_DDR.Text; ;
                }
                else
                {
                    return TBOX_PositionGap_um.Text;
                }
            }
            set { TBOX_PositionGap_um.Text = value; }
        }

        public string EncoderDescription
        {
            get { return CBOX_Encoder.Text; }
            set { CBOX_Encoder.Text = value; }
        }

        public int EncoderNumber
        {
            get 
            {
                return m_EncoderNumber; 
            }
            // Only 1 and 2 change the encoder and table-length captions; any other value is stored
            // but leaves the labels as they are.
            set
            {
                m_EncoderNumber = value;
                if (value == 1)
                {
                    LABLE_Encoder.Content = "第一编码器:";
                    LABEL_TableLength.Content = "补偿点的个数:";
                }
                else if (value == 2)
                {
                    LABLE_Encoder.Content = "第2编码器:";
                    LABEL_TableLength.Content = "补偿点的个数:";
                }
            }
        }

        public string PoleDistance
        {
            get { return TBOX_PoleDistance.Text; }
            set { TBOX_PoleDistance.Text = value; }
        }
        public string EncoderResolution
        {
            get { return TBOX_EncoderResolution.Text; }
            set { TBOX_EncoderResolution.Text = value; }
        }

        public string EncDir
        {
            get { return TBOX_EncDir.Text; }
            set { TBOX_EncDir.Text = value; }
        }

        public string Direction
        {
            get { return CBOX_Direction.Text; }
            set { CBOX_Direction.Text = value; }
        }

        public string MotorType
        {
            get { return TBOX_MotorType.Text; }
            set { TBOX_MotorType.Text = value; }
        }

        /// <summary>
        /// Discards edits by re-reading every mapped value from the controller through the shared
        /// uploader.
        /// </summary>
        public void BTN_CancelChanges_Click()
        {
            StartUploadingData();
        }

        /// <summary>
        /// For motor type "5", the derived counts in TBOX_PositionGap_um are copied into
        /// TBOX_PositionGap, the box mapped to MapPosGap, so the controller receives counts rather
        /// than degrees. The copy must happen before StartDownloading. Afterwards the edit colors
        /// of the position and DDR boxes are reset to black.
        /// </summary>
        public void BTN_ApplyChanges_Click()
        {
            //2013-11-13添加DDR,为了收到间距测量值的counts值后进行计算；
            if (TBOX_MotorType.Text == "5")
            {
               TBOX_PositionGap.Text = TBOX_PositionGap_um.Text;
            }
            StartDownloading();
            TBOX_StartPosition_Start.Foreground = Brushes.Black;
            TBOX_StartPosition_End.Foreground = Brushes.Black;
            TBOX_PositionGap_DDR.Foreground = Brushes.Black;
        }
        
        public void BTN_OffLine_Click()
        {
            
        }

        public string Axis { get; set; }

        public int MoreData { get; set; }

        #region 文本提示
        /// <summary>
        /// Tooltips are chosen from EncoderNumber at load time; numbers other than 1 or 2 leave
        /// them unset.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //如果是第一编码器
            if (EncoderNumber == 1)
            {
                CBOX_Encoder.ToolTip = "";
                TBOX_StartPosition.ToolTip = "定义补偿的起始位置，此位置取决于编码器的反馈位置的正负";
                TBOX_TableLength.ToolTip = "定义补偿点的个数";
                TBOX_PositionGap.ToolTip = "定义补偿点的间隔";
            }
            else if (EncoderNumber == 2)
            {
                CBOX_Encoder.ToolTip = "Selects which encoder is used as the second source for the mapping";
                TBOX_StartPosition.ToolTip = "Defines the second encoder position (for 2D mapping) that refers to the beginning of the table";
                TBOX_TableLength.ToolTip = "Defines the number of columns in the table for 2D mapping";
                TBOX_PositionGap.ToolTip = "Defines the position gap of the second source encoder (for 2D mapping) between two table entries";
            }
        }
        #endregion
        #region Uploading

        /// <summary>
        /// Completion and errors arrive through the handlers subscribed in the constructor.
        /// </summary>
        private void StartUploadingData()
        {
            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, "A");
        }

        #endregion

        #region Downloading

        /// <summary>
        /// A new downloader is created and subscribed on every apply, so each download reports
        /// through its own instance. Its cursor handler runs before its error handling.
        /// </summary>
        private void StartDownloading()
        {                            
            DataControlsDownloader dataControlsDownloader = new DataControlsDownloader();
            dataControlsDownloader.DownloadingEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            dataControlsDownloader.BeforeErrorHandlingEvent += new SimpleEvent(BeforeErrorHandlingEventHandler);
            dataControlsDownloader.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            dataControlsDownloader.StartDownloading(m_CommandsList, m_CommandStringToControl, "A");                 
        }

        #endregion

        #region Events handling

        /// <summary>
        /// Both end handlers mark the page as having nothing unsaved and re-raise the event with
        /// this control as sender, so listeners see the page rather than the uploader or
        /// downloader.
        /// </summary>
        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCanExitTool = true;
            if (uploadEndedEvent != null)
            {
                uploadEndedEvent(this, e);
            }            
        }

        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCanExitTool = true;
            if (downloadEndedEvent != null)
            {
                downloadEndedEvent(this, e);
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the cursor reset synchronously on this control's UI thread,
        /// whatever thread raises the event; a null OverrideCursor restores normal cursors.
        /// </summary>
        private void BeforeErrorHandlingEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                                delegate()
                                {
                                    Mouse.OverrideCursor = null;
                                }
                            ));    
        }

        /// <summary>
        /// Forwarded from the shared uploader and from each downloader.
        /// </summary>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (errorEvent != null)
            {
                errorEvent(this, e);    
            }
        }

        #endregion

        /// <summary>
        /// Writes four sibling elements, each preceded by a newline and two tabs for indentation.
        /// The encoder is stored as the combo's display text, not its index, so ReadEncoderData can
        /// restore it only when the combo holds the same text.
        /// </summary>
        public void WriteEncoderData(XmlTextWriter textWriter)
        {               
                textWriter.WriteWhitespace("\r\n\t\t");
                textWriter.WriteStartElement("Encoder");
                textWriter.WriteString(CBOX_Encoder.Text);
                textWriter.WriteEndElement();

                textWriter.WriteWhitespace("\r\n\t\t");
                textWriter.WriteStartElement("StartPosition");
                textWriter.WriteString(TBOX_StartPosition.Text);
                textWriter.WriteEndElement();

                textWriter.WriteWhitespace("\r\n\t\t");
                textWriter.WriteStartElement("TableLength");
                textWriter.WriteString(TBOX_TableLength.Text);
                textWriter.WriteEndElement();

                textWriter.WriteWhitespace("\r\n\t\t");
                textWriter.WriteStartElement("PositionGap");
                textWriter.WriteString(TBOX_PositionGap.Text);
                textWriter.WriteEndElement();

        }

        /// <summary>
        /// Matches children by element name: unknown names are skipped, and a missing element
        /// leaves its control unchanged. Setting a text box here runs its TextChanged handler,
        /// which recomputes the derived values.
        /// </summary>
        public void ReadEncoderData(XmlNode node)
        {      
                foreach (XmlElement xmlNode in node.ChildNodes)
                {
                    if (xmlNode.Name == "Encoder")
                    {
                        GetEncoderFromFile(xmlNode.InnerText);
                    }
                    if (xmlNode.Name == "StartPosition")
                    {
                        TBOX_StartPosition.Text = xmlNode.InnerText;
                    }
                    if (xmlNode.Name == "TableLength")
                    {
                        TBOX_TableLength.Text = xmlNode.InnerText;
                    }
                    if (xmlNode.Name == "PositionGap")
                    {
                        TBOX_PositionGap.Text = xmlNode.InnerText;
                    }
                }
        }

        /// <summary>
        /// Selects the first combo item whose text equals the stored text exactly. If none matches,
        /// for example a file saved in the other language or with more axes, the selection stays as
        /// it was.
        /// </summary>
        void GetEncoderFromFile(String innerText)
        {
            for (int i = 0; i < CBOX_Encoder.Items.Count; i++)
            {
                String encoder = CBOX_Encoder.Items.GetItemAt(i) as String;
                if (encoder != null && encoder == innerText)
                {
                    CBOX_Encoder.SelectedIndex = i;
                    break;
                }
            }    
        }
        /// <summary>
        /// Index 1 is the first entry after the unknown item, that is the axis A main encoder when
        /// at least one axis exists. The defaults are start 0, one point and gap 1.
        /// </summary>
        public void Clear()
        {
            CBOX_Encoder.SelectedIndex = 1;
            TBOX_StartPosition.Text = "0";
            TBOX_TableLength.Text = "1";
            TBOX_PositionGap.Text = "1";
        }

        /// <summary>
        /// Empty text or "Not supported" counts as no edit and clears the unsaved flag; any other
        /// selection colors the combo blue and flags unsaved data.
        /// </summary>
        private void CBOX_Encoder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Control control = sender as Control;
            if (control == null)
            {
                return;
            }

            if (((ComboBox)control).Text == "Not supported" || ((ComboBox)control).Text == "")
            {
                control.Foreground = Brushes.Black;
                m_IsCanExitTool = true;        
            }
            else
            {
                control.Foreground = Brushes.RoyalBlue;
                m_IsCanExitTool = false;
            }  
        }

        /// <summary>
        /// A new counts gap refreshes the derived gap with the formula for the motor type, then the
        /// end position, which uses this box in both modes.
        /// </summary>
        private void TBOX_PositionGap_TextChanged(object sender, TextChangedEventArgs e)
        {
            //2013-11-13添加DDR,为了手工输入counts值后进行计算；
            if (TBOX_MotorType.Text == "5")
            {
                DDRIntGap();
            }
            else
            {
                IntGap();
            }

            IntStartPosition();
        }

        /// <summary>
        /// Pole distance feeds the counts formula, so a change recomputes the derived gap for the
        /// current motor type.
        /// </summary>
        private void TBOX_PoleDistance_TextChanged(object sender, TextChangedEventArgs e)
        {
            //2013-11-13添加DDR,为了手工输入DDR马达步距角进行计算；
            if (TBOX_MotorType.Text == "5")
            {
                DDRIntGap(); 
                return;
            }

            IntGap();   
        }

        /// <summary>
        /// Resolution feeds both formulas, so a change recomputes the derived gap for the current
        /// motor type.
        /// </summary>
        private void TBOX_EncoderResolution_TextChanged(object sender, TextChangedEventArgs e)
        {
            //2013-11-13添加DDR,为了手工输入编码器分辨率进行计算；
            if (TBOX_MotorType.Text == "5")
            {
                DDRIntGap();
                return;
            }

            IntGap();  
        }

        //20131113添加DDR,手工输入参数进行计算；
        private void DDRIntGap()
        {
            // Converts the degree gap to counts as resolution times degrees over 360, rounded by
            // N0 to a whole number with group separators removed. For example, resolution 360000
            // and 10 degrees give 10000. Any parse failure, including an empty box, blanks the
            // result instead of throwing.
            try
            {
                TBOX_PositionGap_um.Text = (Convert.ToDouble(TBOX_EncoderResolution.Text) * Convert.ToDouble(TBOX_PositionGap_DDR.Text) / 360).ToString("N0").Replace(",", ""); 
                TBOX_PositionGap.Foreground = Brushes.RoyalBlue;
            }
            catch (Exception ex)
            {
                TBOX_PositionGap_um.Text = "";
            }  
        }

        private void IntGap()
        {
            // Computes gap times pole distance, divided by 10 and then by resolution, all in
            // Int32, so each division truncates from left to right. For example, gap 1000, pole 60
            // and resolution 5 give 60000, then 6000, then 1200. A product beyond Int32 range
            // wraps unless overflow checking is on. An empty or non-numeric box or a zero
            // resolution throws, and the catch blanks the result.
            try
            {
                TBOX_PositionGap_um.Text = (Convert.ToInt32(TBOX_PositionGap.Text) *
                    Convert.ToInt32(TBOX_PoleDistance.Text) / 10 / Convert.ToInt32(TBOX_EncoderResolution.Text)).ToString("N0").Replace(",", "");
            }
            catch(Exception ex)
            {
                TBOX_PositionGap_um.Text = "";
            }  
        }

        private void IntStartPosition()
        {
           // Derives the table's far end from the entered start, point count and counts gap.
           // Forward: end = (length - 1) * gap + start, so 11 points, gap 100 and start 500 give
           // 1500, and the mapped start box keeps 500. Reverse: end = start - (length - 1) * gap
           // gives -500, and that end becomes the mapped start. The bold label marks which value
           // is sent, and a parse failure leaves every box as it was.
           try
           {
               //正向的时候
               if (CBOX_Direction.SelectedIndex == 0)
               {
                   TBOX_StartPosition_End.Text = ((Convert.ToDouble(TBOX_TableLength.Text) - 1) * Convert.ToDouble(TBOX_PositionGap.Text) +
                       Convert.ToDouble(TBOX_StartPosition_Start.Text)).ToString("N0").Replace(",", "");

                   TBOX_StartPosition.Text = TBOX_StartPosition_Start.Text;

                   LB_StartPosition_Start.FontWeight = FontWeights.Bold;
                   LB_StartPosition_End.FontWeight = FontWeights.Normal;
               }
               //反向的时候
               else if (CBOX_Direction.SelectedIndex == 1)
               {
                   TBOX_StartPosition_End.Text = (Convert.ToDouble(TBOX_StartPosition_Start.Text) - (Convert.ToDouble(TBOX_TableLength.Text) - 1) * 
                       Convert.ToDouble(TBOX_PositionGap.Text)).ToString("N0").Replace(",", "");

                   TBOX_StartPosition.Text = TBOX_StartPosition_End.Text;

                   LB_StartPosition_Start.FontWeight = FontWeights.Normal;
                   LB_StartPosition_End.FontWeight = FontWeights.Bold;
               }
           }
           catch (Exception ex)
           {

           }
        }

        /// <summary>
        /// Both the point count and the gap are needed to derive the end, so an empty one shows a
        /// message, blanks the end box and skips marking the edit.
        /// </summary>
        private void TBOX_StartPosition_Start_TextChanged(object sender, TextChangedEventArgs e)
        {         
            if (TBOX_TableLength.Text == "" || TBOX_PositionGap.Text == "")
            {
                MessageBox.Show("“补偿点的个数”及“位置间隙”不能为空");
                TBOX_StartPosition_End.Text = "";
                return;
            }

            IntStartPosition();

            Control control = sender as Control;
            if (control == null)
            {
                return;
            }
            control.Foreground = Brushes.RoyalBlue;
            TBOX_StartPosition_End.Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;
        
        }

        /// <summary>
        /// Shared handler for plain text boxes: colors the edited box and flags unsaved data.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            Control control = sender as Control;
            if (control == null)
            {
                return;
            }
            control.Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;
        }

        /// <summary>
        /// Switching direction changes which end is sent as the start position, so the end is
        /// recomputed and marked as edited.
        /// </summary>
        private void CBOX_Direction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IntStartPosition();
            TBOX_StartPosition_End.Foreground = Brushes.RoyalBlue;
        }

        /// <summary>
        /// DDR mode also reruns DDRIntGap; in every mode the end position is recomputed for the new
        /// point count.
        /// </summary>
        private void TBOX_TableLength_TextChanged(object sender, TextChangedEventArgs e)
        {
            //2013-11-13添加DDR,为了手工输入补偿点个数进行计算；
            if (TBOX_MotorType.Text == "5")
            {
                DDRIntGap();
            }

            IntStartPosition();
        }

        private void TBOX_MotorType_TextChanged(object sender, TextChangedEventArgs e)
        {
            //20131113添加DDR,如果当前电机类型为DDR时；
            if (TBOX_MotorType.Text == "5")
            {
                // Motor type "5" switches to degree entry: the unit labels change, the counts box
                // is hidden and the degree box is shown.
                LB_Counts.Content = "度";
                LB_mm.Content = "counts)";
                TBOX_PositionGap.Visibility = Visibility.Hidden;
                TBOX_PositionGap_DDR.Visibility = Visibility.Visible;
                DDRIntGap();
                // An empty degree box is seeded from the counts gap as 360 / (resolution / gap),
                // rounded by N0 to whole degrees. For example, resolution 360000 and gap 10000
                // give 10 degrees.
                if (TBOX_PositionGap_DDR.Text == "")
                {
                    try
                    {
                        TBOX_PositionGap_DDR.Text = (360 / (Convert.ToDouble(TBOX_EncoderResolution.Text) / 
                            Convert.ToDouble(TBOX_PositionGap.Text))).ToString("N0").Replace(",", "");
                        // Setting the degree text runs its TextChanged handler, which recomputes
                        // counts and colors the box blue. Resetting it to black afterwards keeps a
                        // seeded value from looking like a user edit.
                        TBOX_PositionGap_DDR.Foreground = Brushes.Black;
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
            else
            {
                // Other motor types return to counts entry with a length result and hide the
                // degree box.
                IntGap();
                LB_Counts.Content = "counts";
                LB_mm.Content = "mm)";
                TBOX_PositionGap.Visibility = Visibility.Visible;
                TBOX_PositionGap_DDR.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Typing in the degree box recomputes the counts and marks the box as edited.
        /// </summary>
        private void TBOX_PositionGap_DDR_TextChanged(object sender, TextChangedEventArgs e)
        {
            //20131011添加DDR，手动输入值；
            DDRIntGap();
            TBOX_PositionGap_DDR.Foreground = Brushes.RoyalBlue;
        }

       
    }
}
