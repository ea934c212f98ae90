/*
 * Hosts three views (a table, a master settings panel and a graph) and moves their values between
 * the controller and the controls. Connect asks the controller for the active table number, and
 * ServiceEndedEvent turns the reply into a combo selection, which triggers an upload. Apply and
 * Begin Motion send a table number instead, and the controller's confirmation starts a download.
 * After an upload the graph is redrawn; after a download m_IsMoving decides between starting a
 * move and redrawing the graph. Each transfer first rebuilds m_CommandsList and
 * m_CommandStringToControl, and the control stays disabled until the matching end handler runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GeneralServices;
using GeneralServicesForTools;
using UIDataControlsInteractionWithController;

namespace MotionLib
{
    /// <summary>
    /// Carries table bounds from m_ECAM_Table.GetDownloadedTable to m_ECAM_Graph.DrawGraph;
    /// DrawGraph in ECAM overwrites Gap with the value typed on the master panel.
    /// </summary>
    public class ECAM_TableDataEvent_Args 
    {
        public int StartIndex;
        public int EndIndex;
        public int CycleStartIndex;
        public int CycleEndIndex;
        public int Gap;
        public ECAM_TableDataEvent_Args()
        {
        }

        public ECAM_TableDataEvent_Args(int startIndex, int endIndex, int cycleStartIndex, int cycleEndIndex, int gap)
        {
            StartIndex = startIndex;
            EndIndex = endIndex;
            CycleStartIndex = cycleStartIndex;
            CycleEndIndex = cycleEndIndex;
            Gap = gap;
        }
    }

	public partial class ECAM : UserControl, CynevexPageCommunicationInterface, SubToolInterface
	{
        /// <summary>
        /// Raised from UploadEndedEventHandler after the control is re-enabled and before the
        /// master description and graph are refreshed.
        /// </summary>
        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;
        private ECAM_Table m_ECAM_Table;
        private ECAM_Master m_ECAM_Master;
        private ECAM_Graph m_ECAM_Graph;
        private bool m_IsCanExitTool;
        private DataControlsUploader m_DataControlsUploader;
        private MotionGeneralServices m_MotionGeneralServices;
        /// <summary>
        /// Commands to transfer in the next upload or download, rebuilt by Connect,
        /// StartUploadingData and StartDownloading before each use.
        /// </summary>
        private List<string> m_CommandsList;
        /// <summary>
        /// Pairs each command string with the control that shows its value; it is always rebuilt
        /// together with m_CommandsList.
        /// </summary>
        private Dictionary<string, Control> m_CommandStringToControl;
        /// <summary>
        /// Set by Begin Motion and cleared by Apply; DownloadEndedEventHandler reads it to decide
        /// whether a move follows the download.
        /// </summary>
        private bool m_IsMoving;
        /// <summary>
        /// True only between Connect and the first table-number reply, so InitStatusHandler learns
        /// that reply came from connecting.
        /// </summary>
        bool m_IsConnecting;

        public ECAM()
        {
            this.InitializeComponent();
            m_DataControlsUploader = new DataControlsUploader();
            // Upload completion and errors are routed here so the control can be re-enabled and
            // the events passed on to its own subscribers.
            m_DataControlsUploader.UploadingEndedEvent += UploadEndedEventHandler;
            m_DataControlsUploader.ErrorEvent += ErrorEventHandler;
            m_ECAM_Table = new ECAM_Table();
            m_ECAM_Master = new ECAM_Master();
            m_ECAM_Graph = new ECAM_Graph();

            m_ECAM_Table.IsShowCycleCounter = true;
            m_ECAM_Master.IsGapReadOnly = false;

            m_MotionGeneralServices = new MotionGeneralServices();
            m_MotionGeneralServices.ErrorEvent += ErrorEventHandler;
            // Replies to table-number queries and settings arrive through this event and drive the
            // whole upload/download sequence.
            m_MotionGeneralServices.ServiceEndedEvent += ServiceEndedEvent;

            m_IsCanExitTool = true;
            m_IsMoving = false;
            m_IsConnecting = false;
        }

        /// <summary>
        /// With no current connection it returns before touching any view, so nothing is connected
        /// and no query is sent.
        /// </summary>
        public void Connect()
        {
            Communication.CommHandler communication = Communication.ConnHandlerList.Instance.GetConnection(
                Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
            if (communication == null)
            {
                return;
            }

            this.m_ECAM_Table.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            // Each child view is connected on its own dispatcher, so Connect may
                            // be called from a thread other than the UI thread.
                            this.m_ECAM_Table.Connect();
                        }
                    ));
            this.m_ECAM_Master.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            this.m_ECAM_Master.Connect();
                        }
                    ));

            m_IsConnecting = true;
            // The combo is filled before the query is sent, so the reply handled in
            // ServiceEndedEvent has items to select.
            InitActiveTableCombo();

            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();

            UIDataControlsInteractionWithController.Services services = new UIDataControlsInteractionWithController.Services();
            services.AddToMessagesList("ECAMTableNum", this.CBOX_ActiveECAMTable, false, ref m_CommandsList, ref m_CommandStringToControl);
            // Builds the command list for table 1, including the ECAMTableNum entry bound to the
            // combo.
            m_ECAM_Table.InitCommandList(1, ref m_CommandsList, ref m_CommandStringToControl);
            m_ECAM_Master.InitCommandList(1, ref m_CommandsList, ref m_CommandStringToControl);

            // Its reply comes back through ServiceEndedEvent, which selects the reported table and
            // leads to the first upload.
            m_MotionGeneralServices.GetECAMTableNum("A");
            
        }
        public void Disconnect(bool isCommunicationError = false)
        {

            this.m_ECAM_Table.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            this.m_ECAM_Table.Disconnect();
                        }
                    ));
            this.m_ECAM_Master.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                       new Action(() =>
                       {
                           this.m_ECAM_Master.Disconnect();
                       }
                   ));
        }
        /// <summary>
        /// The result is captured before the child views are disconnected; both views are
        /// disconnected whatever the result is.
        /// </summary>
        public bool IsCanExitPage()
        {
            var result = m_IsCanExitTool;

            this.m_ECAM_Table.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            this.m_ECAM_Table.Disconnect();
                        }
                    ));
            this.m_ECAM_Master.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                       new Action(() =>
                       {
                           this.m_ECAM_Master.Disconnect();
                       }
                   ));
            return result;
        }
        public bool IsDataChanged()
        {
            // Data counts as changed exactly when the tool may not be exited.
            return (!m_IsCanExitTool);
        }
        public void Close()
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
        public void AxisChanged(String axis)
        {
        }
        public void ViewChanged(String newView)
        {
        }
        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }
        /// <summary>
        /// Fills the combo with "1" to "N", where N is MaxArrayIndex of the ECAMSTART message, or 1
        /// when that mnemonic is unknown. Item index i stands for table i + 1; for example, N = 4
        /// gives items "1" to "4". An N of 0 or less leaves the combo empty.
        /// </summary>
        private void InitActiveTableCombo()
        {
            int maxNumberOfTables = 1;
            if (ControllerMessagesDataContainer.Instance.MnemonicToData.ContainsKey("ECAMStart".ToUpper()))
	        {
		        ControllerMessagesData message = ControllerMessagesDataContainer.Instance.MnemonicToData["ECAMStart".ToUpper()];
                maxNumberOfTables = message.MaxArrayIndex;
	        } 
            CBOX_ActiveECAMTable.Items.Clear();
            for (int i = 1; i <= maxNumberOfTables; i++)
            {
                CBOX_ActiveECAMTable.Items.Add(i.ToString());
            }
        }
        /// <summary>
        /// Runs the setup on the UI thread because it reads the combo and disables the control,
        /// then starts the upload for the selected table.
        /// </summary>
        private void StartUploadingData()
        {
            bool isAborted = false;
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action(() =>
            {
                this.IsEnabled = false;

                m_CommandsList = new List<string>();
                m_CommandStringToControl = new Dictionary<string, Control>();


                int tableNumber = 1;
                this.CBOX_ActiveECAMTable.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            tableNumber =this.CBOX_ActiveECAMTable.SelectedIndex + 1;  
                        }
                    ));
                // With no selection, SelectedIndex is -1 and tableNumber is 0. The upload is then
                // skipped and the control is enabled again.
                if (tableNumber == 0)
                {
                    this.IsEnabled = true;
                    // Return leaves only the lambda, so this flag is what stops the outer method
                    // from starting the upload.
                    isAborted = true;
                    return;
                }
                // Only the table and master commands for the chosen table are included; the
                // ECAMTableNum entry added in Connect is not.
                m_ECAM_Table.InitCommandList(tableNumber, ref m_CommandsList, ref m_CommandStringToControl);
                m_ECAM_Master.InitCommandList(tableNumber, ref m_CommandsList, ref m_CommandStringToControl);
            }
                ));

            if (isAborted)
            {
                return;
            }
            string axis = Axis;
            // An empty or null axis falls back to "A".
            if (axis == null || axis == "")
            {
                axis = "A";
            }
            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, axis);
        }
        /// <summary>
        /// Mirrors StartUploadingData, but writes the control values to the controller on axis "A"
        /// using a new downloader for each call.
        /// </summary>
        private void StartDownloading()
        {
            bool isAborted = false;
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action(() =>
            {
                this.IsEnabled = false;

                m_CommandsList = new List<string>();
                m_CommandStringToControl = new Dictionary<string, Control>();

                int tableNumber = 1;
                CBOX_ActiveECAMTable.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            tableNumber = CBOX_ActiveECAMTable.SelectedIndex + 1;
                        }
                    ));
                // A missing selection gives table 0; the download is then skipped and the control
                // re-enabled.
                if (tableNumber == 0)
                {
                    this.IsEnabled = true;
                    isAborted = true;
                    return;
                }
                m_ECAM_Table.InitCommandList(tableNumber, ref m_CommandsList, ref m_CommandStringToControl);
                m_ECAM_Master.InitCommandList(tableNumber, ref m_CommandsList, ref m_CommandStringToControl);
            }
                ));
            if (isAborted)
            {
                return;
            }
            DataControlsDownloader downloader = new DataControlsDownloader();
            downloader.DownloadingEndedEvent += DownloadEndedEventHandler;
            downloader.ErrorEvent += ErrorEventHandler;
            downloader.StartDownloading(m_CommandsList, m_CommandStringToControl, "A");
        }
        /// <summary>
        /// Re-enables the control, forwards the event, refreshes the master description and then
        /// redraws the graph from the uploaded table.
        /// </summary>
        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action(() =>
            {
                this.IsEnabled = true;
            }));
            if (this.UploadEndedEvent != null)
            {
                this.UploadEndedEvent(sender, e);
            }
            m_ECAM_Master.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                            new Action(() =>
                            {
                                this.m_ECAM_Master.GetMasterDescriptionFromCanCode();
                            }
               ));

            DrawGraph();
        }
        /// <summary>
        /// After Apply, it only redraws the graph; after Begin Motion, it starts an ECAM_Start
        /// move, and the control is re-enabled again when that move ends.
        /// </summary>
        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action(() =>
            {
                this.IsEnabled = true;
            }));
            if (this.DownloadEndedEvent != null)
            {
                this.DownloadEndedEvent(sender, e);
            }
            m_ECAM_Master.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                            new Action(() =>
                            {
                                this.m_ECAM_Master.GetMasterDescriptionFromCanCode();
                            }
               ));

            if (m_IsMoving)
            {
                MoveHandling moveHandling = new MoveHandling();
                moveHandling.MotiondEndedEvent += MoveEndedEventHandler;
                moveHandling.ErrorEvent += ErrorEventHandler;

                // The graph is not redrawn on this path.
                moveHandling.Start(Axis, (int)CynevexGeneralServices.PostionMovment.ECAM_Start);
            }
            else
                DrawGraph();
        }
        /// <summary>
        /// Runs on the UI thread because it reads the master's gap text box and draws into the
        /// graph view.
        /// </summary>
        private void DrawGraph()
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                   new Action(() =>
                   {
                       ECAM_TableDataEvent_Args dataEvent = this.m_ECAM_Table.GetDownloadedTable();
                       if (dataEvent == null)
                       {
                           // When the table yields no data, the existing graph is left as it is.
                           return;
                       }
                       // A gap that fails to parse becomes 0; for example, "12" gives Gap 12 and
                       // "abc" gives 0.
                       int.TryParse(m_ECAM_Master.TBOX_Gap.Text, out dataEvent.Gap);
                       this.m_ECAM_Graph.DrawGraph(dataEvent);
                   }
               ));
        }
        private void MoveEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                   new Action(() =>
                   {
                       this.IsEnabled = true;
                   }));

        }
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (this.ErrorEvent != null)
            {
                this.ErrorEvent(sender, e);
            }
        }
        private void SaveEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
          new Action(() =>
          {
              this.IsEnabled = true;
          }));
        }
        
        /// <summary>
        /// Handles only replies to ECAMTableNum messages. A sent message containing "=" is a set,
        /// which Apply or Begin Motion caused, so the download follows. Any other ECAMTableNum
        /// message is a query, and its reply selects a table.
        /// </summary>
        private void ServiceEndedEvent(object sender, IxveDor.DalvaTroCommunicatorEventArgs e)
        {
            if (e.MessageSend.Contains("ECAMTableNum"))
            {
                if (e.MessageSend.Contains("="))
                {
                    this.StartDownloading();
                }
                else
                {
                    int tableNumber;
                    char[] trimChars = { '\r', '>' };
                    // Trim strips carriage returns and '>' from both ends only; for example,
                    // "3\r>" becomes "3", giving table 3 and combo index 2. A reply that does not
                    // parse gives 0, and index -1 clears the selection.
                    string strNumber = e.MessageFromController.Trim(trimChars);
                    int.TryParse(strNumber, out tableNumber);
                    CBOX_ActiveECAMTable.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
              new Action(() =>
              {
                  // Setting SelectedIndex to its current value raises no SelectionChanged, so this
                  // branch starts the upload directly. The other branch relies on the selection
                  // handler to start it.
                  if (CBOX_ActiveECAMTable.SelectedIndex == (tableNumber - 1))
                  {
                      this.StartUploadingData();
                  }
                  else
                  {
                      CBOX_ActiveECAMTable.SelectedIndex = (tableNumber - 1);
                  }
              }));
                    m_ECAM_Table.InitStatusHandler(tableNumber,m_IsConnecting);
                    // Cleared after the first reply, so later queries such as Cancel are not
                    // reported as connecting.
                    m_IsConnecting = false;
                } 
            }
       }


        /// <summary>
        /// Clears the main border and shows one view for the tab caption; the English and localized
        /// captions map to the same three views. The graph tab also hides the command buttons.
        /// "Terminal" and any unknown caption leave the border empty.
        /// </summary>
        public void SetTab(string tabName)
        {
            VisiblityOfButtons(Visibility.Visible);
            BORDER_Main.Children.Clear();
            
            if (TabLikeButtonText.Instance.TabLikeButtonTextIsEnglish)
            {
                switch (tabName)
                {
                    case "ECAM":
					    BORDER_Main.Children.Add(m_ECAM_Table);
					    break;
                    case "ECAM Master":
					    BORDER_Main.Children.Add(m_ECAM_Master);
					    break;
                    case "ECAM Graph":
					    BORDER_Main.Children.Add(m_ECAM_Graph);
                        VisiblityOfButtons(Visibility.Hidden);

                        break;
					case "Terminal":	
						break;
                    default:
                        break;
                }
            }
            else if (! TabLikeButtonText.Instance.TabLikeButtonTextIsEnglish)
            {
                switch (tabName)
                {
                    case "电子凸轮":
					    BORDER_Main.Children.Add(m_ECAM_Table);
					    break;
                    case "电子凸轮主轴":
					    BORDER_Main.Children.Add(m_ECAM_Master);
					    break;
                    case "电子凸轮表":
					    BORDER_Main.Children.Add(m_ECAM_Graph);
                        VisiblityOfButtons(Visibility.Hidden);
                        break;
					case "终端":
						break;
                    default:
                        break;
                }
            }
        }
        private void VisiblityOfButtons(Visibility visibility)
        {
            BTN_MotorOn.Visibility = visibility;
            BTN_MotorOff.Visibility = visibility;
            BTN_Stop.Visibility = visibility;
            BTN_StopECAM.Visibility = visibility;
            BTN_Abort.Visibility = visibility;
            BTN_CancelChanges.Visibility = visibility;
            BTN_ApplyChanges.Visibility = visibility;
            BTN_SaveToFlash.Visibility = visibility;
            BTN_BeginMotion.Visibility = visibility;
        }
        private void BTN_MotorOn_Click(object sender, RoutedEventArgs e)
        {
            m_MotionGeneralServices.MotorOn(this.Axis);
        }
        private void BTN_MotorOff_Click(object sender, RoutedEventArgs e)
        {
            m_MotionGeneralServices.MotorOff(this.Axis);
        }

        private void BTN_Stop_Click(object sender, RoutedEventArgs e)
        {
            m_MotionGeneralServices.Stop(this.Axis);
        }

        private void BTN_StopECAM_Click(object sender, RoutedEventArgs e)
        {
            m_MotionGeneralServices.StopECAM(this.Axis);
        }

        private void BTN_Abort_Click(object sender, RoutedEventArgs e)
        {
            m_MotionGeneralServices.Abort(this.Axis);
        }

        private void BTN_CancelChanges_Click(object sender, RoutedEventArgs e)
        {
            // Asks again for the active table number, which through ServiceEndedEvent uploads the
            // controller's values into the controls.
            m_MotionGeneralServices.GetECAMTableNum("A");
        }

        /// <summary>
        /// Sends the selected table number; the controller's confirmation leads to a download, and
        /// because m_IsMoving is false no motion follows. With no selection the number sent is 0.
        /// </summary>
        private void BTN_ApplyChanges_Click(object sender, RoutedEventArgs e)
        {
            m_IsMoving = false;
            int tableNumber = 0;
            this.CBOX_ActiveECAMTable.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        tableNumber = this.CBOX_ActiveECAMTable.SelectedIndex + 1;               
                    }
                ));
            m_MotionGeneralServices.SetECAMTableNum("A", tableNumber);
        }

        private void BTN_SaveToFlash_Click(object sender, RoutedEventArgs e)
        {
            // When IsDataChanged reports unsaved changes, the user must confirm in a modal dialog;
            // declining cancels the save.
            if (IsDataChanged())
            {
                bool doTask = SelneNia.ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(38),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(32), SelneNia.EDialogTheme.INFO);
                if (!doTask)
                {
                    return;
                }
            }

            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    // The control stays disabled until SaveEndedEventHandler re-enables it.
                    this.IsEnabled = false;
                }));
            DataControlsSaver saver = new DataControlsSaver();
            saver.ErrorEvent += ErrorEventHandler;
            saver.SaveEndedEvent += SaveEndedEventHandler;
            saver.Save();
        }

        /// <summary>
        /// Like Apply, but m_IsMoving makes DownloadEndedEventHandler start the ECAM_Start move
        /// after the download.
        /// </summary>
        private void BTN_BeginMotion_Click(object sender, RoutedEventArgs e)
        {
            m_IsMoving = true;
            int tableNumber = 0;
            this.CBOX_ActiveECAMTable.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        tableNumber = this.CBOX_ActiveECAMTable.SelectedIndex + 1;
                    }
                ));
            m_MotionGeneralServices.SetECAMTableNum("A", tableNumber);
        }

        public String Axis
        {
            get
            {
                // The master view holds the axis value; the setter copies it to both views so they
                // address the same axis.
                return m_ECAM_Master.Axis;
            }
            set
            {
                m_ECAM_Master.Axis = value;
                m_ECAM_Table.Axis = value;
            }
        }

        public void BTN_CancelChanges_Click()
        {
            
        }

        public void BTN_ApplyChanges_Click()
        {
           
        }

        public void BTN_OffLine_Click()
        {
           
        }

        public int MoreData
        {
            get;
            set;
        }



        /// <summary>
        /// Uploads the newly selected table, then resets the table's status handling for it with
        /// the connecting flag false.
        /// </summary>
        private void CBOX_ActiveECAMTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StartUploadingData();
            int tableNumber = 1;
            this.CBOX_ActiveECAMTable.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        tableNumber = this.CBOX_ActiveECAMTable.SelectedIndex + 1;
                    }
                ));
            m_ECAM_Table.InitStatusHandler(tableNumber,false);
        }



    }
}
