/*
 * A WPF page for looking up controller messages and viewing the controller's error log. On Connect
 * it gives the message list the shared ControllerMessagesDataContainer and registers 64 ErrLog
 * entries, each tied to a text box created in code. It then starts the uploader for the current
 * axis, which defaults to "A". Events from CTRL_WorkWithOfflineAboutFile switch between connected
 * and offline sources and write lookup failures into TBOX_MessageData. Selecting a mnemonic or
 * typing a CAN code looks the message up in that control's current container. The upload button
 * arranges the 64 values into 8 rows of 8 fields, and the clear button clears errors and restarts
 * uploading.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using Communication;
using ConfigurationLib;
using UIDataControlsInteractionWithController;
using GeneralServicesForTools;
using GeneralServices;
using SelneNia;
using DataRecordingLibrary;
using MotionLib;
using System.Windows.Threading;
using System.ComponentModel;

namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for Documentation.xaml
    /// </summary>
    public partial class Documentation : Page, CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface
    {
        
        /// <summary>
        /// InitCommandList creates these two collections and fills them, so StartUploadingData does
        /// nothing until a connection has run InitCommandList.
        /// </summary>
        private List<string> m_CommandsList;
        private Dictionary<string, Control> m_CommandStringToControl;
        private DataControlsUploader m_DataControlsUploader;
        private MotionGeneralServices m_MotionGeneralServices;

        /// <summary>
        /// This field changes only through the Axis setter, so it stays null until a non-empty axis
        /// arrives.
        /// </summary>
        private string m_Axis;

        // ErrLog 값을 받는 텍스트박스 배열 (TB는 메세지 단위)
        private TextBox[] TB = new TextBox[65];
        

        // 데이터 그리드 리스트
        ObservableCollection<DG_List> infoList = new ObservableCollection<DG_List>();

        // 데이터 그리드 구조체
        public struct DG_List
        {
            /// <summary>
            /// Each row is one error log entry with every field kept as text; Log holds the
            /// interpreted description and Time is the sort key used after upload.
            /// </summary>
            public string Log { get; set; }
            public string Time { get; set; }
            public string Ia { get; set; }
            public string Ib { get; set; }
            public string Vel { get; set; }
            public string PosRef { get; set; }
            public string Pos { get; set; }
            public string Vdc { get; set; }
        };

        #region CynevexInterface


        // Axis 의 이름 가져오기
        public string Axis
        {
            get { return m_Axis; }
            set
            {
                // Null or empty input is ignored, so the previous axis stays in effect; when none
                // has ever been set, StartUploadingData falls back to "A".
                if (value == null || value == ""){ return; }
                m_Axis = value;
            }
        }

        // 페이지를 나가도 페널티가 없을 때 true 를 반환
        public bool IsCanExitPage()
        {
            return true;
        }

        // 데이터 내용이 변했을 시 Yes = true, No = false
        public bool IsDataChanged()
        {
            return false;
        }

        // Window 창의 원할한 실행을 위한 종료
        public void Close(){}

        // 연결 기능 활성화 연결 + 비연결
        public bool IsAllowedConnected()
        {
            return true;
        }

        //  연결 콤보박스 활성화
        public bool DoShowCommunicationCombo()
        {
            return true;
        }

        // 연결 버튼들 활성화 땡김, 끔, 기록
        public bool DoShowGeneralButtons()
        {
            return false;
        }

        // 선택한 Axis 콤보박스 활성화
        public bool DoShowAxisCombo()
        {
            return false;
        }

        // 선택된 Axis 설정
        public void AxisChanged(string axis)
        {
            Axis = axis;
        }

        // 뷰 변경 시
        public void ViewChanged(string newView)
        {
        }

        // 연결 끊겼을 때
        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Both the message list and the CAN code box start disabled, and only Connect or a mode
        /// event enables them again.
        /// </summary>
        public Documentation() //Documentation 페이지 실행 시 무조건 한 번 실행되는 것
        {
            
            InitializeComponent(); //본 Documentation 화면 세팅

            // 기본 실행 정보 초기화
            CTRL_ControllerMessagesList.MessageSelectionChangedEvent += new SimpleEvent(MessageSelectionChangedEventHandler);

            // 메세지 정보가 담긴 이벤트가 실행될 시 Enable 상태로 전환하기
            CTRL_ControllerMessagesList.IsEnabled = false;
            TBOX_MessageCanCode.IsEnabled = false;

            CTRL_WorkWithOfflineAboutFile.ProductNotFoundEvent += new SimpleEvent(ProductNotFoundEventHandler);
            CTRL_WorkWithOfflineAboutFile.NoVersionFoundForProductFoundEvent += new SimpleEvent(NoVersionFoundForProductFoundEventHandler);
            CTRL_WorkWithOfflineAboutFile.NoDataFoundForProductVersionEvent += new SimpleEvent(NoDataFoundForProductVersionEventHandler);
            CTRL_WorkWithOfflineAboutFile.WorkConnectSetEvent += new SimpleEvent(WorkConnectSetEventHandler);
            CTRL_WorkWithOfflineAboutFile.WorkOfflineSetEvent += new SimpleEvent(WorkOfflineSetEventHandler);
            CTRL_WorkWithOfflineAboutFile.AboutFileDataReceivedEvent += new SimpleEvent(AboutFileDataReceivedEventHandler);

            // 기본 연결 객체 초기화
            m_DataControlsUploader = new DataControlsUploader();
            // One uploader and one motion service exist per page; every StartUploadingData and
            // ClearErr call reuses them.
            m_MotionGeneralServices = new MotionGeneralServices();
        }

        public void Connect()
        {
            //연결된 컨트롤러의 컨넥션 핸들러를 가져옴
            int connIndex = ConnHandlerList.Instance.CurrentConnectionIndex;
            // A null handler for the current index means no controller is attached, so the page
            // stays disabled and no upload starts.
            CommHandler c = ConnHandlerList.Instance.GetConnection(connIndex);
            if (c == null) return; // 연결되어 있지 않은 경우 리턴

            // 연결되면 실행
            // 메세지 함수 초기화
            CTRL_ControllerMessagesList.IsEnabled = true;
            TBOX_MessageCanCode.IsEnabled = true;

            //컨트롤 리스트를 연결된 상태로 init
            try
            {
                // If this throws, the dialog is shown and the method goes on; command registration
                // and uploading still run.
                CTRL_ControllerMessagesList.MessagesDataContainer = ControllerMessagesDataContainer.Instance;
                CTRL_ControllerMessagesList.InitCategories();
            }
            catch (Exception exc)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(4),
                 MessBoxShowData.Instance.GetDataDescriptionByCode(33) + "InitCategories\r\n" + exc.Message + "\r\n"
                  + MessBoxShowData.Instance.GetDataDescriptionByCode(35), EDialogTheme.INFO, "", "", false);
            }
            
            // Each Connect builds a new command list, dictionary and set of text boxes before the
            // upload starts, so a reconnect never reuses the previous registrations.
            InitCommandList(); 
            StartUploadingData(); } // 데이터 업로드

        //연결 끊길 시 사용
        public void Disconnect(bool isCommunicationError = false)
        {
            // Only connected mode depends on the controller, so offline mode keeps its list and
            // text on a disconnect.
            if (CTRL_WorkWithOfflineAboutFile.WorkConnected)
            {
                CTRL_ControllerMessagesList.IsEnabled = false;
                TBOX_MessageCanCode.IsEnabled = false;
                Clear();
            }
        }

        private void InitCommandList()
        {
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();
            
            // ErrLog[1] ~ ErrLog[64] 를 메세지 리스트에 추가함
            UIDataControlsInteractionWithController.Services services = new UIDataControlsInteractionWithController.Services();
            // The loop runs for i from 1 to 64, so TB[0] is never used; BTN_Upload_Click later
            // reads TB[1] to TB[64] in this same order.
            for(int i=1;i<65;i++)
            {
                TB[i] = new TextBox();
                services.AddToMessagesList("ErrLog[" + i + "]", TB[i], false, ref m_CommandsList, ref m_CommandStringToControl);
            }
        }

        private void StartUploadingData()
        {
            // 둘 중 하나라도 메세지가 없으면 리턴
            if (m_CommandsList == null || m_CommandStringToControl == null) return;
            
            // Axis 의 주소를 가져옴
            string axis = Axis;
            // For example, with Axis never set the uploader is started with "A".
            if (axis == null || axis == "") axis = "A";

            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, axis);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The product list is filled before connected mode is selected; any failure in
                // either step is shown as a dialog.
                CTRL_WorkWithOfflineAboutFile.InitProductsList();
                CTRL_WorkWithOfflineAboutFile.WorkConnected = true;
            }
            catch (Exception exc)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(4),
                 MessBoxShowData.Instance.GetDataDescriptionByCode(33) + "Page_Loaded\r\n" + exc.Message + "\r\n"
                  + MessBoxShowData.Instance.GetDataDescriptionByCode(35), EDialogTheme.INFO, "", "", false);
            }
        }

        // 메세지 선택 시 정보 표시
        private void MessageSelectionChangedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            try
            {
                if (CTRL_WorkWithOfflineAboutFile.CurrentControllerMessagesDataContainer == null) return;

                if (CTRL_WorkWithOfflineAboutFile.CurrentControllerMessagesDataContainer.MnemonicToData == null)
                    return;

                // The selected mnemonic is upper-cased before the lookup; if the lookup throws,
                // the catch below reports it as a dialog.
                ControllerMessagesData data = CTRL_WorkWithOfflineAboutFile.CurrentControllerMessagesDataContainer.MnemonicToData[CTRL_ControllerMessagesList.SelectedMessage.ToUpper()];
                TBOX_MessageData.Text = data.ToString();
                TBOX_MessageCanCode.Text = data.CANCode.ToString();
            }
            catch (Exception exc)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(4),
                 MessBoxShowData.Instance.GetDataDescriptionByCode(33) + "MessageSelectionChangedEventHandler\r\n" + exc.Message + "\r\n"
                  + MessBoxShowData.Instance.GetDataDescriptionByCode(35), EDialogTheme.INFO, "", "", false);
            }
        }

        private void TBOX_MessageCanCode_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (CTRL_WorkWithOfflineAboutFile.CurrentControllerMessagesDataContainer == null) return;
                    
                if (CTRL_WorkWithOfflineAboutFile.CurrentControllerMessagesDataContainer.CanCodeToData == null) return;

                int canCode = 0;
                // If parsing fails, canCode stays 0. For example "12A" is looked up as 0 and shows
                // "Unknown CAN code" unless 0 is a key.
                Int32.TryParse(TBOX_MessageCanCode.Text.ToUpper(), out canCode);
                if (!CTRL_WorkWithOfflineAboutFile.CurrentControllerMessagesDataContainer.CanCodeToData.ContainsKey(canCode))
                {
                    TBOX_MessageData.Text = "Unknown CAN code";
                    return;
                }					
				// The ContainsKey check above means only known codes reach this indexer, so an
				// unknown code produces a text message instead of an exception.
				ControllerMessagesData data = CTRL_WorkWithOfflineAboutFile.CurrentControllerMessagesDataContainer.CanCodeToData[canCode];
				TBOX_MessageData.Text = data.ToString();                
            }
            catch (Exception exc)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(4),
                 MessBoxShowData.Instance.GetDataDescriptionByCode(33) + "TBOX_MessageCanCode_KeyUp\r\n" + exc.Message + "\r\n"
                  + MessBoxShowData.Instance.GetDataDescriptionByCode(35), EDialogTheme.INFO, "", "", false);
            }
        }


        // 메세지 정보를 모두 지워줌
        private void Clear()
        {
            // Clears the list and both text boxes; Disconnect and both mode handlers call it so no
            // data from the previous source stays visible.
            CTRL_ControllerMessagesList.Clear();
            TBOX_MessageCanCode.Text = "";
            TBOX_MessageData.Text = "";
        }
        

        // 연결 모드가 선택되었을 때
        private void WorkConnectSetEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            try
            {
                // Offline results are cleared first, so nothing stale remains even when no
                // controller is found below.
                Clear();

                int connIndex = ConnHandlerList.Instance.CurrentConnectionIndex;
                CommHandler c = ConnHandlerList.Instance.GetConnection(connIndex);


                // 연결이 끊겨 컨트롤러가 없으면 메세지 정보를 가져올 수 없다.
                if (c == null)
                {
                    // Without a controller there is nothing to browse, so input is disabled.
                    CTRL_ControllerMessagesList.IsEnabled = false;
                    TBOX_MessageCanCode.IsEnabled = false;
                    Clear();
                    return;
                }


                CTRL_ControllerMessagesList.IsEnabled = true;
                TBOX_MessageCanCode.IsEnabled = true;

                // 연결된 컨트롤러의 메세지 데이터 컨테이너로 설정
                CTRL_WorkWithOfflineAboutFile.CurrentControllerMessagesDataContainer = ControllerMessagesDataContainer.Instance;

                CTRL_ControllerMessagesList.MessagesDataContainer = ControllerMessagesDataContainer.Instance;
            }
            catch (Exception exc)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(4),
                 MessBoxShowData.Instance.GetDataDescriptionByCode(33) + "RADIO_HelpForConnectedController_Checked\r\n" + exc.Message + "\r\n"
                  + MessBoxShowData.Instance.GetDataDescriptionByCode(35), EDialogTheme.INFO, "", "", false);
            }
        }

        // 오프라인 모드가 선택되었을 때
        private void WorkOfflineSetEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            try
            {
                Clear(); // 메세지 정보 모두 지우기
                CTRL_ControllerMessagesList.IsEnabled = true;
                TBOX_MessageCanCode.IsEnabled = true;
            }
            catch (Exception exc)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(4),
                 MessBoxShowData.Instance.GetDataDescriptionByCode(33) + "RADIO_HelpForOfflineFirmware_Checked\r\n" + exc.Message + "\r\n"
                  + MessBoxShowData.Instance.GetDataDescriptionByCode(35), EDialogTheme.INFO, "", "", false);
            }
        }


        // WorkWithOfflineAboutFile에서 받아온 정보를 CTRL_ControllerMessageList로 전달
        private void AboutFileDataReceivedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            
            // Only the list needs updating here, because the lookup handlers already read the
            // container straight from the offline control.
            CTRL_ControllerMessagesList.MessagesDataContainer = CTRL_WorkWithOfflineAboutFile.CurrentControllerMessagesDataContainer;
        }


        /// <summary>
        /// A missing product invalidates the whole list, so the list and the CAN code are cleared
        /// and the event text is shown in their place.
        /// </summary>
        private void ProductNotFoundEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            CTRL_ControllerMessagesList.Clear(); //메세지 정보를 전체 클리어
            TBOX_MessageCanCode.Text = "";
            TBOX_MessageData.Text = e.Message;
        }

        /// <summary>
        /// For a missing version or missing data, only the message text changes and the list is
        /// left as it is.
        /// </summary>
        private void NoVersionFoundForProductFoundEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            TBOX_MessageData.Text = e.Message;
        }

        private void NoDataFoundForProductVersionEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            TBOX_MessageData.Text = e.Message;
        }

        // listBox에서 선택한 매뉴얼 pdf 파일 열기
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens while no item is selected.
            if (listBox1.SelectedValue != null)
            {
                string path;
                path = System.AppDomain.CurrentDomain.BaseDirectory;
                path = path + "pdf\\";
                string list = listBox1.SelectedItem.ToString();
                // The file name is the second space-separated word of the item's text. For example
                // "Manual Guide.pdf" opens BaseDirectory + "pdf\Guide.pdf", and any later words
                // are dropped.
                string[] word = list.Split(' ');


                path = path + word[1];

                System.Diagnostics.Process.Start(path);
            }

        }

        // 그림 불러오기
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Media.Imaging.BitmapImage bmi = new System.Windows.Media.Imaging.BitmapImage();
                // BitmapImage properties must be set between BeginInit and EndInit, and loading
                // happens at EndInit.
                bmi.BeginInit();
                // The image is read from a fixed absolute path. If the file is not there, loading
                // throws, and the catch below shows that as a dialog.
                bmi.UriSource = new Uri(@"E:\1.PNG", UriKind.RelativeOrAbsolute);
                bmi.EndInit();
                // The image is assigned only after a successful load, so a failure leaves the
                // previous picture in place.
                image1.Source = bmi;
            }
            catch (Exception exc)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(4),
                 MessBoxShowData.Instance.GetDataDescriptionByCode(33) + "button2_Click\r\n" + exc.Message + "\r\n"
                  + MessBoxShowData.Instance.GetDataDescriptionByCode(35), EDialogTheme.INFO, "", "", false);
            }
        }

        private void image1_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
        }

        // ErrLog(64개) 확인 버튼
        private void BTN_Upload_Click(object sender, RoutedEventArgs e)
        {
            // The text boxes exist only after InitCommandList has run on a connection.
            if (TB[1] == null) return;
            // The grid is detached and the collection dropped, so each click rebuilds all rows
            // from the current text box values.
            infoList = null;
            DG_ERRLog.ItemsSource = infoList;
            int i = 1;
            // There are 8 rows of 8 boxes each, and i runs through 1 to 64. For example, row 2
            // uses TB[9] as its code, TB[10] as Time and TB[16] as Vdc.
            for (int j = 1; j < 9; j++)
            {   
                if (infoList == null) infoList = new ObservableCollection<DG_List>();
                    DG_List List = new DG_List();
                    // The first box of each row must hold integer text, because Convert.ToInt32
                    // turns it into the code passed to the error interpreter.
                    List.Log = ControllerErrorInterpreter.Instance.GetErrorDescriptionByCode(Convert.ToInt32(TB[i++].Text));
                    List.Time = TB[i++].Text;
                    List.Ia = TB[i++].Text;
                    List.Ib = TB[i++].Text;
                    List.Vel = TB[i++].Text;
                    List.PosRef = TB[i++].Text;
                    List.Pos = TB[i++].Text;
                    List.Vdc = TB[i++].Text;
                    infoList.Add(List);
                // ItemsSource is set to null and then assigned again after each row so the grid
                // rebinds to the growing collection.
                DG_ERRLog.AutoGenerateColumns = false;
                DG_ERRLog.CanUserAddRows = true;
                DG_ERRLog.ItemsSource = null;
                DG_ERRLog.ItemsSource = infoList;
            }
            // Time is a string, so the sort is by text. For example "9" comes before "10" in
            // descending order.
            S("Time", System.ComponentModel.ListSortDirection.Descending);
        }

        private void S(string str, ListSortDirection direction)
        {

            // The sort is applied to the default view of the grid's current source, which is
            // infoList.
            ICollectionView dataView = CollectionViewSource.GetDefaultView(DG_ERRLog.ItemsSource);
            dataView.SortDescriptions.Clear();
            dataView.SortDescriptions.Add(new SortDescription(str, direction));
            dataView.Refresh();
            // The sort arrow is always placed on the first displayed column, whichever property
            // the view was actually sorted by.
            DG_ERRLog.ColumnFromDisplayIndex(0).SortDirection = direction;
        }

        // 에러 클리어 버튼
        private void BTN_ClearErr_Click(object sender, RoutedEventArgs e)
        {
            // Axis is passed as it is here, with no "A" fallback, unlike in StartUploadingData.
            m_MotionGeneralServices.ClearErr(Axis);
            infoList = null;
            DG_ERRLog.ItemsSource = infoList;
            // Uploading restarts with the existing registrations, and it returns at once if no
            // connection has created them.
            StartUploadingData();
        }
    }
}
