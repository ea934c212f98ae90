/*
 * Builds a WPF page for a controller's digital outputs: a row of clickable lamps for the output
 * port value, a row for its logic value, and one mode drop-down per output, all laid out on
 * canvases when Connect runs. Values move between controller and page through text boxes and
 * combos registered in a command list; a DataControlsUploader fills them and a
 * DataControlsDownloader sends them. After each transfer the text is parsed as a number, and bit i
 * of that number lights lamp i. While the page is connected, a StatusHandler keeps refreshing the
 * output port box. Lamps are green for values read back, royal blue for pending edits and white
 * for cleared bits, and m_IsCanExitTool records whether unsaved edits exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using SelneNia;
using Communication;
using StatusesLibrary;
using GeneralServices;
using UIDataControlsInteractionWithController;
using GeneralServicesForTools;
using System.Globalization;

namespace ConfigurationLib
{
    /// <summary>
    /// Interaction logic for DigitalOutput.xaml
    /// </summary>
    public partial class DigitalOutput : UserControl, CynevexPageCommunicationInterface, SubToolInterface
    {
        //Event Handlers
        public event SimpleEvent UploadEndedEvent;
        /// <summary>
        /// Raised after a download finishes, before the text boxes and lamps are repainted from the
        /// values just sent.
        /// </summary>
        public event SimpleEvent DownloadEndedEvent;
        /// <summary>
        /// Forwards error events from both the uploader and each downloader created in
        /// StartDownloading.
        /// </summary>
        public event SimpleEvent ErrorEvent;

        #region Member's\Property's
        /// <summary>
        /// One lamp per output bit, in bit order, so index i shows bit 2^i of the output port
        /// value. It is rebuilt on each Connect.
        /// </summary>
        private List<Led> m_OutputLedsList;
        /// <summary>
        /// One lamp per logic bit, indexed in the same way as the output lamps and rebuilt together
        /// with them.
        /// </summary>
        private List<Led> m_LogicLedsList;

        /// <summary>
        /// True when the page holds no unsaved edits. Keys, lamp clicks, text changes and combo
        /// changes clear it, and the end of an upload or download sets it again. IsDataChanged
        /// reports its inverse.
        /// </summary>
        bool m_IsCanExitTool;
        /// <summary>
        /// Command names sent to the uploader and downloader. InitCommandList creates it with the
        /// port and logic entries, and InitCombos appends one DOutMode[n] entry per combo, so it
        /// must exist before InitCombos runs.
        /// </summary>
        List<string> m_CommandsList;
        /// <summary>
        /// Maps each command name in m_CommandsList to the control that shows or supplies its
        /// value.
        /// </summary>
        Dictionary<string, Control> m_CommandStringToControl;

        //Controls the expansion of the leds
        private double m_LedsLeftStart; //x start
        /// <summary>
        /// Horizontal distance between neighbouring lamps, labels and combos. Connect sets it to
        /// 88, so lamp i sits at 97 + 88*i.
        /// </summary>
        private double m_LedsLeftSteps; //steps
        /// <summary>
        /// Lamp, label and combo count for each row. Connect sets it to 8 when ProductType is 1 and
        /// to 9 otherwise.
        /// </summary>
        private int m_NumberOfLeds;

        /// <summary>
        /// Mask applied to the logic value after an output refresh. It is 0xFFFF when ProductType
        /// is 1 and 0x1FFF otherwise.
        /// </summary>
        private uint m_InputsMask;

        /// <summary>
        /// Polls the single DOUTPORT status command and writes the result into TBOX_OutputContent.
        /// It then raises StatusUpdatedEvent, which repaints the output lamps.
        /// </summary>
        StatusHandler m_StatusHandler;
        /// <summary>
        /// Holds the one upper-cased command the status handler polls. It is separate from
        /// m_CommandsList, which drives full uploads and downloads.
        /// </summary>
        List<string> m_OutPortCommandsList;
        Dictionary<string, Control> m_OutPortCommandStringToTextBox;

        //Property's
        public string Axis { get; set; }
        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        public int MoreData { get; set; }

        /// <summary>
        /// Set by the refresh button so the next upload end takes the short path, which repaints
        /// the lamps only. That path leaves the combos alone and does not raise UploadEndedEvent.
        /// </summary>
        private bool m_OutputsRefresh;

        /// <summary>
        /// One uploader serves both the initial load and the Cancel and Refresh buttons, so its
        /// events are subscribed once here.
        /// </summary>
        DataControlsUploader m_DataControlsUploader;
        #endregion

        #region Constructur
        /// <summary>
        /// Creates only the status handler and the uploader. Lamps, labels, combos and command
        /// lists wait until Connect, because their count depends on the connected product type.
        /// </summary>
        public DigitalOutput()
        {
            InitializeComponent();

            m_IsCanExitTool = true;

            //Status Handler
            m_OutPortCommandStringToTextBox = new Dictionary<string, Control>();
            // The key is upper-cased to match the command string registered in
            // m_OutPortCommandsList on the next lines.
            m_OutPortCommandStringToTextBox.Add("DOutPort".ToUpper(), TBOX_OutputContent);

            m_OutPortCommandsList = new List<string>();
            m_OutPortCommandsList.Add("DOutPort".ToUpper());

            // The settings key passed here is the same one GetStatusWaitPeriod reads to decide
            // whether embedded statuses are shown at all.
            m_StatusHandler = new StatusHandler(m_OutPortCommandsList, m_OutPortCommandStringToTextBox, null, null, "StatusesEmbeddedInTools", null, null, null, false, 0);
            m_StatusHandler.StatusUpdatedEvent += new SimpleEvent(StatusUpdatedEventHandler);

            //Uploader
            m_DataControlsUploader = new DataControlsUploader();
            m_DataControlsUploader.UploadingEndedEvent += new SimpleEvent(UploadEndedEventHandler);
            m_DataControlsUploader.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            // Cleared so the first upload after Connect takes the full path and fills the combos
            // too.
            m_OutputsRefresh = false;
        }
        #endregion

        #region Status handling
        /// <summary>
        /// Runs after the status handler has written a new port value into TBOX_OutputContent. It
        /// only turns that text into lamp colours.
        /// </summary>
        private void StatusUpdatedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            SetOutputContent();
        }

        /// <summary>
        /// Repaints the output lamps from the status text, or empties the box when embedded
        /// statuses are switched off.
        /// </summary>
        private void SetOutputContent()
        {
            // Read before the dispatcher call, so the settings lookup runs on the calling thread.
            double waitPeriod = GetStatusWaitPeriod();

            int number = 0;

            TBOX_OutputContent.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action
            (
                delegate()
                {   
                    // A period of 0 means statuses are off, or the setting could not be read. The
                    // box is then blanked and the lamps keep their previous colours.
                    if (waitPeriod == 0)
                    {
                        TBOX_OutputContent.Text = "";
                        return;
                    }
                      

                    // Thousand separators are allowed under en-US rules, so a status text of
                    // "1,024" parses as 1024 and lights lamp 10. Unparsable text leaves number at
                    // 0, which turns every lamp white.
                    CultureInfo en = new CultureInfo("en-US");

                    int.TryParse(TBOX_OutputContent.Text, NumberStyles.AllowThousands, en, out number); 

                    // Passes false, so the lamps for set bits turn green because they reflect
                    // controller state.
                    SetOutputLedsAcordingToNumber(number, false);

                }
            ));  
        }

        /// <summary>
        /// Returns 0 whenever the settings lookup throws, for example when the key is absent, so a
        /// missing setting behaves like a switched-off status display.
        /// </summary>
        private double GetStatusWaitPeriod()
        {
            try
            {
                return SettingsHandler.Instance.GetDoubleSettingsData("StatusesEmbeddedInTools");
            }
            catch
            {
                return 0;
            }
        }

        #endregion
        #region Interface Methods
        /// <summary>
        /// Builds the whole page for the current connection, then starts the first upload and the
        /// live status polling. It returns without doing anything if there is no current
        /// connection.
        /// </summary>
        public void Connect()
        {
            CommHandler commH = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);

            if (commH == null)
                return;

            // These positions match the layout used by labels, lamps and combos: the first lamp
            // sits at x = 97 and each later one 88 further right.
            m_NumberOfLeds = 9;
            m_LedsLeftStart = 97;
            m_LedsLeftSteps = 88;

            m_InputsMask = 0x1FFF;

            // Product type 1 hides the refresh button, shows 8 outputs and uses the wider 16-bit
            // logic mask. Every other type shows 9 outputs and the refresh button.
            if (ControllerIdentityContainer.Instance.ProductType == 1)
            {
                BTN_RefreshOutputs.Visibility = Visibility.Hidden;
                m_NumberOfLeds = 8;

                m_InputsMask = 0xFFFF;
            }
            else
            {
                BTN_RefreshOutputs.Visibility = Visibility.Visible;
                m_NumberOfLeds = 9;
            }

            // The order matters. InitCommandList creates the lists that InitCombos appends to, and
            // all controls must exist before StartUploadingData fills them.
            InitCommandList();
            InitLabels();
            InitOutputLeds();
            InitLogicLeds();
            InitCombos();

            StartUploadingData();

            // Status polling starts last, so the first status update finds the output lamps
            // already built.
            m_StatusHandler.Connect();
        }

        /// <summary>
        /// Resets the page to empty values, then stops status polling and the uploader. The
        /// isCommunicationError flag is not used.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            // Clear replaces the command lists with only the port and logic entries. The mode
            // combos are added back on the next Connect, which rebuilds them.
            Clear();
            // Leaving is allowed after a disconnect, because no edits remain to download.
            m_IsCanExitTool = true;

            m_StatusHandler.Disconnect(false);
            m_DataControlsUploader.Disconnect();
        }

        public bool IsCanExitPage()
        {
            // Live status is stopped only when leaving is allowed; while edits are unsaved the
            // page stays open and keeps updating.
            if (m_IsCanExitTool)
                m_StatusHandler.Disconnect(false);
            return m_IsCanExitTool;
        }

        /// <summary>
        /// Edits made through keys, lamp clicks, text changes or combo selections count as changed
        /// data until the next upload or download ends.
        /// </summary>
        public bool IsDataChanged()
        {
            return !m_IsCanExitTool;
        }

        public void Close() //Must be for panel interface
        {

        }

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

        #region Labels
        /// <summary>
        /// Places one "CN n" label above each output. For i = 0 to 7 the number is 39 + i, giving
        /// CN 39 to CN 46, and i = 8 gives 47, which is replaced by 1, so a 9-output product ends
        /// with CN 1.
        /// </summary>
        private void InitLabels()
        {
            CANVAS_Labels.Children.Clear();

            int num = 0;

            double top = 0;
            // Starts 9 units left of the first lamp. With the shift below, the first label lands
            // at 97 - 9 - 3 = 85 and the second at 173.
            double left = (m_LedsLeftStart - 9);

            for (int i = 0; i < m_NumberOfLeds; i++)
            {
                // Entry 10 and beyond would wrap to a second row 200 units lower, with a different
                // left offset from the first row.
                if (i == 9)
                {
                    top += 200;
                    left = (m_LedsLeftStart - 2);
                }

                Label values = new Label();

                num = 39 + i;

                if (num == 47)
                    num = 1;


                values.Content = "CN " + num;
                values.FontFamily = new FontFamily("Verdana");

                BrushConverter converter = new BrushConverter();
                values.Foreground = (Brush)converter.ConvertFromString(SelneNia.Properties.Settings.Default.CLR_TextBlack);

                CANVAS_Labels.Children.Add(values);
                Canvas.SetTop(values, top);

                double tmpLeft = left;

                // The content always starts with "CN ", so this 3-unit shift applies to every
                // label.
                if (((string)(values.Content)).Length > 1)
                    tmpLeft -= 3;

                Canvas.SetLeft(values, tmpLeft);

                left += m_LedsLeftSteps;
            }
        }
        #endregion

        #region Combos
        /// <summary>
        /// Builds one mode combo per output, one slot to the right of each lamp column. Each combo
        /// is named CBOX_Mode_n and registered as command DOutMode[n], so the uploader and
        /// downloader move its value along with the port and logic values.
        /// </summary>
        private void InitCombos()
        {
            CANVAS_Combo.Children.Clear();

            Services services = new Services();

            double top = -30;
            double left = 75;

            for (int i = 0; i < m_NumberOfLeds; i++)
            {
                if (i == 9)
                {
                    top += 200;
                    left = 75;
                }

                // A row caption is drawn only at the start of each row, at x = 0. The combos for
                // that row start at x = 75.
                if (i == 0 || i == 9)
                {
                    Label label = new Label();

                    // The caption and the item texts come from MainMenu.LanguageType: 0 gives
                    // English and 1 gives Chinese. Any other value leaves the caption empty.
                    if (MainMenu.LanguageType == 0 /* English */)
                    {
                        label.Content = "Mode:";
                    }
                    if (MainMenu.LanguageType == 1 /* 中文 */)
                    {
                        label.Content = "功能配置:";
                    }
                    label.FontFamily = new FontFamily("Verdana");

                    BrushConverter converterT = new BrushConverter();
                    label.Foreground = (Brush)converterT.ConvertFromString(SelneNia.Properties.Settings.Default.CLR_TextBlack);

                    CANVAS_Combo.Children.Add(label);
                    Canvas.SetTop(label, top);
                    Canvas.SetLeft(label, 0);
                }

                ComboBox COMB_Mode = new ComboBox();
                COMB_Mode.Width = 60;

                // Any selection change, including one set by an upload, colours the combo blue and
                // marks the page as edited. The upload handler resets the flag afterwards.
                COMB_Mode.SelectionChanged += new SelectionChangedEventHandler(this.ComboBox_SelectionChanged);

                // On product type 1 the list holds modes 0 to 6 followed by "Unknown". Item index
                // equals mode number, which is what SetUploadedComboData relies on.
                if (ControllerIdentityContainer.Instance.ProductType == 1)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = "0 - Output";
                    COMB_Mode.Items.Add(item);

                    item = new ComboBoxItem();
                    item.Content = "1 - Enc. Emul. A";
                    COMB_Mode.Items.Add(item);

                    item = new ComboBoxItem();
                    item.Content = "2 - Enc. Emul. B";
                    COMB_Mode.Items.Add(item);

                    item = new ComboBoxItem();
                    item.Content = "3 - Enc. Emul. I";
                    COMB_Mode.Items.Add(item);

                    item = new ComboBoxItem();
                    item.Content = "4 - Alarm";
                    COMB_Mode.Items.Add(item);

                    item = new ComboBoxItem();
                    item.Content = "5 - Strobe 1 out";
                    COMB_Mode.Items.Add(item);

                    item = new ComboBoxItem();
                    item.Content = "6 - Strobe 2 out";
                    COMB_Mode.Items.Add(item);

                    item = new ComboBoxItem();
                    item.Content = "Unknown";
                    COMB_Mode.Items.Add(item);
                }
                else
                {
                    // For other product types, each item's position is its mode number, from 0 up
                    // to the last numbered entry, followed by a catch-all entry. The English list
                    // ends at 20 and the Chinese list at 25.
                    ComboBoxItem item = new ComboBoxItem();

                    if (MainMenu.LanguageType == 0 /* English */)
                    {
                        item.Content = "0 - No Function";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "1 - Servo Ready";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "2 - Motor On";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "3 - In Motion";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "4 - No Function";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "5 - No Function";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "6 - No Function";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "7 - No Function";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "8 - In target";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "9 - Fault/Alarm";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "10 - Warnings founds in last motion";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "11 - No Function";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "12 - RLS or FLS are active";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "13 - Out of travel (RevPosLim, FwdPosLim)";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "14 - Regeneration is activated";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "15 - No Function";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "16 - Motor brake is activated";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "17 - Torque arrival";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "18 - Speed arrival";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "19 -Low speed";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "20 -Homing Complete";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "Unknown";
                        COMB_Mode.Items.Add(item);
                    }
                    if (MainMenu.LanguageType == 1 /* 中文 */)
                    {
                        item.Content = "0 - 无功能";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "1 - 伺服准备好";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "2 - 电机使能";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "3 - 运行中";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "4 - 无功能";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "5 - 无功能";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "6 - 无功能";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "7 - 无功能";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "8 - 定位完成";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "9 - 报警输出";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "10 - 编码器Z相信号";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "11 - 无功能";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "12 - 正向限位或反向限位被激活";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "13 - 超出软限位位置";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "14 - 再生制动被激活";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "15 - 无功能";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "16 - 电机刹车被激活";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "17 - 转矩到达输出";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "18 - 速度到达输出";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "19 -低速输出";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "20 -回零完成输出";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "21 -工位检测输出0";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "22 -工位检测输出1";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "23 -工位检测输出2";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "24 -工位检测输出3";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "25 -工位检测输出4";
                        COMB_Mode.Items.Add(item);

                        item = new ComboBoxItem();
                        item.Content = "无功能";
                        COMB_Mode.Items.Add(item);
                    }
                }

                COMB_Mode.Name = "CBOX_Mode_" + (i + 1);

                // The combo is registered under a 1-based index: the first combo becomes
                // DOutMode[1].
                services.AddToMessagesList("DOutMode[" + (i + 1) + "]", COMB_Mode, false, ref m_CommandsList, ref m_CommandStringToControl);

                CANVAS_Combo.Children.Add(COMB_Mode);
                Canvas.SetTop(COMB_Mode, top);
                Canvas.SetLeft(COMB_Mode, left);

                left += m_LedsLeftSteps;
            }
        }
        #endregion

        #region Commands List
        /// <summary>
        /// Resets the command lists to the two bit-field entries: the output port and its logic
        /// value. InitCombos then appends the per-output mode entries.
        /// </summary>
        private void InitCommandList()
        {
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();

            Services services = new Services();

            services.AddToMessagesList("DOutPort", TBOX_OutputContent, false, ref m_CommandsList, ref m_CommandStringToControl);
            services.AddToMessagesList("DOutLog", TBOX_LogicContent, false, ref m_CommandsList, ref m_CommandStringToControl);
        }
        #endregion

        #region Uploading
        /// <summary>
        /// Copies each uploaded mode value into its combo's selection. The uploader is expected to
        /// leave the value in Tag as a boxed double, so a Tag of 3.0 selects the fourth item.
        /// Labels on the same canvas are skipped by the type test.
        /// </summary>
        private void SetUploadedComboData()
        {
            foreach (Control control in CANVAS_Combo.Children)
            {
                ComboBox COMB_Mode = control as ComboBox;

                if (COMB_Mode != null && COMB_Mode.Tag != null)
                {
                    double num = (double)(COMB_Mode.Tag);
                    COMB_Mode.SelectedIndex = (int)num;
                }
                
            }
        }

        /// <summary>
        /// Turns freshly uploaded text into lamp colours, fills the combos and clears the edited
        /// flag. Each UI step goes through Dispatcher.Invoke, so it runs on the UI thread even when
        /// the uploader calls back from elsewhere.
        /// </summary>
        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // The refresh path repaints only the two lamp rows and returns early. It does not
            // touch the combos and does not raise UploadEndedEvent.
            if (m_OutputsRefresh)
            {
                TBOX_OutputContent.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action
                (
                    delegate()
                    {
                        int number;

                        int.TryParse(TBOX_OutputContent.Text, out number);

                        SetOutputLedsAcordingToNumber(number, false);
                    }
                ));

                TBOX_LogicContent.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action
                (
                    delegate()
                    {
                        int number;

                        int.TryParse(TBOX_LogicContent.Text, out number);

                        // Masks the logic value to the product's bit width. With the 0x1FFF mask,
                        // 8193 (0x2001) is written back as 1.
                        uint tmp = (uint)(number & m_InputsMask);
                        // Writing Text here triggers the TextChanged handler, which paints the
                        // lamps blue. The next call repaints them green, and the edited flag is
                        // cleared further down.
                        TBOX_LogicContent.Text = tmp.ToString();

                        SetLogicLedsAcordingToNumber(number, false);
                    }
                ));

                m_OutputsRefresh = false;
                m_IsCanExitTool = true;
                return;
            }
            else
            {
                TBOX_OutputContent.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action
                (
                    delegate()
                    {
                        int number;

                        int.TryParse(TBOX_OutputContent.Text, out number);

                        SetOutputLedsAcordingToNumber(number, false);
                    }
                ));  

                TBOX_LogicContent.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action
                (
                    delegate()
                    {
                        int number;

                        int.TryParse(TBOX_LogicContent.Text, out number);

                        SetLogicLedsAcordingToNumber(number, false);
                    }
                ));  
            }

            // Combos are filled last. Each SelectedIndex change triggers
            // ComboBox_SelectionChanged, so m_IsCanExitTool must be reset after this call, not
            // before.
            CANVAS_Combo.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action
                (
                    delegate()
                    {
                        SetUploadedComboData();
                    }
                ));

            m_IsCanExitTool = true;

            if (UploadEndedEvent != null)
                UploadEndedEvent(this, e);
        }
        #endregion

        #region Downloading

        /// <summary>
        /// Finishes a download: it clears the edited flag, notifies listeners, then rewrites both
        /// boxes as unsigned values masked to 24 bits and repaints the lamps green.
        /// </summary>
        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCanExitTool = true;


            if (DownloadEndedEvent != null)
                DownloadEndedEvent(this, e);

            TBOX_OutputContent.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action
                (
                    delegate()
                    {
                        int number;

                        int.TryParse(TBOX_OutputContent.Text, out number);

                        // Example: text 16777217 (0x1000001) is written back as 1. The lamps are
                        // still driven by the unmasked number, but only its low 8 or 9 bits reach
                        // a lamp.
                        TBOX_OutputContent.Text = ((uint)(number & 0x00FFFFFF)).ToString();
                        SetOutputLedsAcordingToNumber(number, false);
                    }
                ));

            TBOX_LogicContent.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action
                (
                    delegate()
                    {
                        int number;

                        int.TryParse(TBOX_LogicContent.Text, out number);

                        // Setting Text here fires TextChanged, which paints the lamps blue and
                        // marks the page as edited again. The next call repaints the lamps green,
                        // and m_IsCanExitTool is then reset.
                        TBOX_LogicContent.Text = ((uint)(number & 0x00FFFFFF)).ToString();
                        SetLogicLedsAcordingToNumber(number, false);
                        m_IsCanExitTool = true;
                    }
                ));  

        }
        #endregion

        #region Error Handler
        /// <summary>
        /// Relays the uploader or downloader error to whoever subscribed to this page's ErrorEvent.
        /// </summary>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (ErrorEvent != null)
                ErrorEvent(this, e);
        }
        #endregion

        #region Uploading - Downloading

        /// <summary>
        /// Does nothing before InitCommandList has run. Otherwise it uploads every registered
        /// command for the current axis, defaulting to "A" when Axis is null or empty.
        /// </summary>
        private void StartUploadingData()
        {
            if (m_CommandsList == null || m_CommandStringToControl == null)
                return;

            string axis = this.Axis;

            if (axis == null || axis == "")
                axis = "A";

            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, axis);
        }

        /// <summary>
        /// Creates a new downloader for each call and subscribes it, then sends the current
        /// contents of every registered control for the same axis rule used when uploading.
        /// </summary>
        private void StartDownloading()
        {
            DataControlsDownloader downloader = new DataControlsDownloader();
            downloader.DownloadingEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            downloader.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            string axis = this.Axis;

            if (axis == null || axis == "")
                axis = "A";

            downloader.StartDownloading(m_CommandsList, m_CommandStringToControl, axis);
        }

        #endregion 

        #region Leds handling
        /// <summary>
        /// Lights the lamp when every bit of searechedBit is set in number: blue for a pending
        /// edit, green otherwise. Any other case turns it white. Example: number 5 with bit 4 gives
        /// green or blue, and with bit 2 gives white.
        /// </summary>
        private void SetLedColorAcordingToNumber(Led led, int number, int searechedBit, bool doSetLedColorToBlue = false)
        {
            led.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action
                (
                    delegate()
                    {

                        if ((number & searechedBit) == searechedBit)
                        {
                            if (doSetLedColorToBlue)
                            {
                                led.LedColor = Brushes.RoyalBlue;
                            }
                            else
                            {
                                led.LedColor = Brushes.Green;
                            }
                        }
                        else
                        {
                            led.LedColor = Brushes.White;
                        }

                        led.InvalidateVisual();
                    }
                ));
        }
        /// <summary>
        /// Reads a lamp back as one bit: green or royal blue gives 1 and anything else gives 0. The
        /// comparison uses the same Brushes instances this class assigns.
        /// </summary>
        private int GetNumberAcordingToLedColor(Led led)
        {
            int number = 0;

            // The result is written from inside the synchronous Invoke, so number already holds
            // the lamp state when the method returns.
            led.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action
                (
                    delegate()
                    {
                        if (led.LedColor == Brushes.Green || led.LedColor == Brushes.RoyalBlue)
                        {
                            number = 1;
                        }
                        else
                        {
                            number = 0;
                        }
                    }
                ));

            return number;
        }
        #endregion 

        #region Buttons

        /// <summary>
        /// Cancelling discards edits by uploading the controller's values again, which repaints
        /// everything green and clears the edited flag.
        /// </summary>
        public void BTN_CancelChanges_Click()
        {
            StartUploadingData();
        }

        /// <summary>
        /// Applying sends every registered value, including the mode combos, through a new
        /// downloader.
        /// </summary>
        public void BTN_ApplyChanges_Click()
        {
            StartDownloading();
        }

        public void BTN_OffLine_Click()
        {

        }
        #endregion

        #region General Functions

        /// <summary>
        /// Marks the page as edited and tints the changed combo blue. Combos with exactly one item
        /// are ignored.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ComboBox)sender).Items.Count == 1)
                return;

            ((ComboBox)sender).Foreground = Brushes.RoyalBlue;  
            m_IsCanExitTool = false;
        }

        /// <summary>
        /// Empties the port and logic controls through DataControlsClear, turns every lamp white
        /// and blanks the output box. It replaces the command lists, so StartUploadingData works on
        /// these two entries only until Connect rebuilds the full lists.
        /// </summary>
        private void Clear()
        {
            //Inti Command list
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();

            m_CommandsList.Add("DOutPort");
            m_CommandsList.Add("DOutLog");

            m_CommandStringToControl.Add("DOutPort", TBOX_OutputContent);
            m_CommandStringToControl.Add("DOutLog", TBOX_LogicContent);
            
            DataControlsClear clearControlsData = new DataControlsClear();
            clearControlsData.StartClear(m_CommandsList, m_CommandStringToControl);

            SetOutputLedsAcordingToNumber(0);

            SetLogicLedsAcordingToNumber(0);

            TBOX_OutputContent.Text = "";
        }
        #endregion

        #region Buttons
        /// <summary>
        /// Requests a lamp-only upload. The flag makes UploadEndedEventHandler skip the combos and
        /// the UploadEndedEvent notification.
        /// </summary>
        private void BTN_OutputsRefresh_Click(object sender, RoutedEventArgs e)
        {
            m_OutputsRefresh = true;
            StartUploadingData();
        }
        #endregion

        #region LOGIC FUNCTION

        /*********************************************************LGOIC*********************************/
        #region TEXT CHANGED
        private void TBOX_LogicContent_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any text change, whether typed, uploaded or produced by a lamp click, marks the page
            // as edited and shows the parsed bits in blue. Text that does not parse turns every
            // lamp white.
            TBOX_LogicContent.Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;

            int number;

            int.TryParse(TBOX_LogicContent.Text, out number);

            SetLogicLedsAcordingToNumber(number, true);
        }
        #endregion
        #region Init
        /// <summary>
        /// Creates one white, clickable logic lamp per output on CANVAS_Logic, spaced like the
        /// output lamps, with a caption at the start of the row. The old list and canvas contents
        /// are discarded.
        /// </summary>
        private void InitLogicLeds()
        {
            m_LogicLedsList = new List<Led>();

            CANVAS_Logic.Children.Clear();

            double top = 5;
            double left = m_LedsLeftStart;

            for (int i = 0; i < m_NumberOfLeds; i++)
            {
                if (i == 9)
                {
                    top += 200;
                    left = m_LedsLeftStart;
                }

                if (i == 0 || i == 9)
                {
                    Label outputLable = new Label();

                    if (MainMenu.LanguageType == 0 /* English */)
                    {
                        outputLable.Content = "Logic:";
                    }
                    if (MainMenu.LanguageType == 1 /* 中文 */)
                    {
                        outputLable.Content = "逻辑:";
                    }
                    outputLable.FontFamily = new FontFamily("Verdana");

                    BrushConverter converterT = new BrushConverter();
                    outputLable.Foreground = (Brush)converterT.ConvertFromString(SelneNia.Properties.Settings.Default.CLR_TextBlack);

                    CANVAS_Logic.Children.Add(outputLable);
                    Canvas.SetTop(outputLable, top - 5);
                    Canvas.SetLeft(outputLable, 0);
                }

                Led led = new Led();

                led.LedColor = Brushes.White;

                led.MouseLeftButtonUp += new MouseButtonEventHandler(LED_Logic_MouseLeftButtonUp);

                CANVAS_Logic.Children.Add(led);
                Canvas.SetTop(led, top);
                Canvas.SetLeft(led, left);

                left += m_LedsLeftSteps;

                m_LogicLedsList.Add(led);
            }
        }
        #endregion
        #region Set Number
        /// <summary>
        /// Paints logic lamp i from bit 2^i of number, so 6 lights lamps 1 and 2. It does nothing
        /// before the lamps exist.
        /// </summary>
        private void SetLogicLedsAcordingToNumber(int number, bool doSetLedColorToBlue = false)
        {
            if (m_LogicLedsList == null)
                return;

            for (int i = 0; i < m_LogicLedsList.Count; i++)
            {
                int searchedBit = (int)Math.Pow(2, i);

                Led led = m_LogicLedsList[i];
                SetLedColorAcordingToNumber(led, number, searchedBit, doSetLedColorToBlue);
            } 
        }
        #endregion
        #region get Number
        /// <summary>
        /// Rebuilds the logic value from the lamp colours: lamp i adds 1 &lt;&lt; i when lit, so
        /// lit lamps 0 and 3 give 9.
        /// </summary>
        private int GetLogicLedsSumming()
        {
            int num = 0;

            for (int i = 0; i < m_LogicLedsList.Count; i++)
            {
                Led led = m_LogicLedsList[i];
                int ledState = GetNumberAcordingToLedColor(led);

                num += ( ledState << i);
            }

            return num;
        }
        #endregion
        #region Key Ups

        /// <summary>
        /// Tab and left Shift are ignored, so moving focus through the box does not mark the page
        /// as edited.
        /// </summary>
        private void TBOX_LogicContent_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.LeftShift)
                return;

            TBOX_LogicContent.Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;

            int number;

            int.TryParse(TBOX_LogicContent.Text, out number);

            SetLogicLedsAcordingToNumber(number, true);

        }
        #endregion 

        #region Led Mouse Up

        /// <summary>
        /// Toggles one logic bit by clicking its lamp. A lit lamp goes white and a white one goes
        /// blue, and the box text is then recomputed from all lamps.
        /// </summary>
        private void LED_Logic_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Led led = sender as Led;

            if (led == null)
                return;


            led.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action
                (
                    delegate()
                    {

                        if (led.LedColor == Brushes.Green || led.LedColor == Brushes.RoyalBlue)
                        {
                            led.LedColor = Brushes.White;
                        }
                        else
                        {
                            led.LedColor = Brushes.RoyalBlue;
                        }

                        led.InvalidateVisual();
                    }

                ));

            // Writing the summed value into the box triggers TextChanged as well, so the lamps and
            // the edited flag are updated twice on the same value.
            TBOX_LogicContent.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action
                (
                    delegate()
                    {
                        TBOX_LogicContent.Text = GetLogicLedsSumming().ToString();
                        TBOX_LogicContent.Foreground = Brushes.RoyalBlue;
                    }
                ));

            int number;

            // The text now matches the lamps. Re-parsing it repaints every lamp blue for a set
            // bit, so bits that were green before the click also turn blue.
            int.TryParse(TBOX_LogicContent.Text, out number);

            SetLogicLedsAcordingToNumber(number, true);

            m_IsCanExitTool = false;

        }
        #endregion


        #endregion

        #region OUTPUT FUNCTION
        /*******************************************************OUTPUT********************************/
        #region Init
        private void InitOutputLeds()
        {
            // Builds the output lamp row on CANVAS_Outputs in the same layout as the logic row.
            // Clicking a lamp here toggles the matching bit of the output port value.
            m_OutputLedsList = new List<Led>();

            CANVAS_Outputs.Children.Clear();

            double top = 5;
            double left = m_LedsLeftStart;

            for (int i = 0; i < m_NumberOfLeds; i++)
            {
                if (i == 9)
                {
                    top += 200;
                    left = m_LedsLeftStart;
                }

                if (i == 0 || i == 9)
                {
                    Label outputLable = new Label();

                    if (MainMenu.LanguageType == 0 /* English */)
                    {
                        outputLable.Content = "Output:";
                    }
                    if (MainMenu.LanguageType == 1 /* 中文 */)
                    {
                        outputLable.Content = "输出:";
                    }
                    
                    outputLable.FontFamily = new FontFamily("Verdana");

                    BrushConverter converterT = new BrushConverter();
                    outputLable.Foreground = (Brush)converterT.ConvertFromString(SelneNia.Properties.Settings.Default.CLR_TextBlack);

                    CANVAS_Outputs.Children.Add(outputLable);
                    Canvas.SetTop(outputLable, top - 5);
                    Canvas.SetLeft(outputLable, 0);
                }

                Led led = new Led();

                led.LedColor = Brushes.White;

                led.MouseLeftButtonUp += new MouseButtonEventHandler(LED_Output_MouseLeftButtonUp);

                CANVAS_Outputs.Children.Add(led);
                Canvas.SetTop(led, top);
                Canvas.SetLeft(led, left);

                left += m_LedsLeftSteps;

                m_OutputLedsList.Add(led);
            }
        }
        #endregion
        #region Set Number
        /// <summary>
        /// Paints output lamp i from bit 2^i of number. Example: 258 (binary 100000010) lights
        /// lamps 1 and 8, and lamp 8 exists only on 9-output products.
        /// </summary>
        private void SetOutputLedsAcordingToNumber(int number, bool doSetLedColorToBlue = false)
        {
            if (m_OutputLedsList == null)
                return;

            for (int i = 0; i < m_OutputLedsList.Count; i++)
            {
                int searchedBit = (int)Math.Pow(2, i);

                Led led = m_OutputLedsList[i];
                SetLedColorAcordingToNumber(led, number, searchedBit, doSetLedColorToBlue);
            }
        }
        #endregion
        #region get Number
        /// <summary>
        /// Sums 1 &lt;&lt; i for every lit output lamp, the inverse of
        /// SetOutputLedsAcordingToNumber over the bits that have lamps.
        /// </summary>
        private int GetOutputLedsSumming()
        {
            int num = 0;

            for (int i = 0; i < m_OutputLedsList.Count; i++)
            {
                Led led = m_OutputLedsList[i];
                int ledState = GetNumberAcordingToLedColor(led);

                num += (ledState << i);
            }

            return num;
        }
        #endregion
        #region Key Ups

        /// <summary>
        /// Typing a port value marks the page as edited and previews the bits in blue on each key
        /// release, except Tab and left Shift.
        /// </summary>
        private void TBOX_OutputContent_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.LeftShift)
                return;

            TBOX_OutputContent.Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;

            int number;

            int.TryParse(TBOX_OutputContent.Text, out number);

            SetOutputLedsAcordingToNumber(number, true);

        }
        #endregion

        #region Led Mouse up
        /// <summary>
        /// Toggles one output bit by clicking its lamp, recomputes the port value from all output
        /// lamps and marks the page as edited.
        /// </summary>
        private void LED_Output_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Led led = sender as Led;

            if (led == null)
                return;

            // Lamps whose Name contains "LED_Inverted" do not respond to clicks.
            if (led.Name.Contains("LED_Inverted"))
                return;

            led.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action 
                (
                    delegate()
                    {

                        if (led.LedColor == Brushes.Green || led.LedColor == Brushes.RoyalBlue)
                        {
                            led.LedColor = Brushes.White;
                        }
                        else
                        {
                            led.LedColor = Brushes.RoyalBlue;
                        }

                        led.InvalidateVisual();
                    }
                
                ));

            TBOX_OutputContent.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action
                (
                    delegate()
                    {
                        // The box always receives the sum of the lit lamps, so any bits above the
                        // lamp count that were in the old text are dropped.
                        TBOX_OutputContent.Text = GetOutputLedsSumming().ToString();
                        TBOX_OutputContent.Foreground = Brushes.RoyalBlue;
                    }
                ));  

            int number;

            int.TryParse(TBOX_OutputContent.Text, out number);

            // Repaints every set bit in blue, marking the whole output value as pending until the
            // next download or upload.
            SetOutputLedsAcordingToNumber(number, true);

            m_IsCanExitTool = false;
         
        }
        #endregion 

        #endregion

    }
}
