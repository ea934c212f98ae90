/*
 * Edits the controller's acceleration/deceleration shaping settings: an on/off selection bound to
 * AccShapeOn, and a fixed-height table whose rows pair an AccShapeDist distance with an
 * AccShapeFact factor. Reading runs in two stages: the control uploader fills the combo, and its
 * end event starts the table uploader, whose end event converts the factors and raises
 * UploadEndedEvent. Writing follows the same order: the control downloader sends the combo, then
 * the table is scaled and sent. Cell and combo colours show edit state, and m_IsCanExitTool
 * records whether unsent edits exist for the host's exit and changed checks.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using GeneralServices;
using SelneNia;
using BraroFen;
using GeneralServicesForTools;
using IxveDor;
using UIDataControlsInteractionWithController;
using Communication;
using MotionLib;
using System.Windows.Threading;


namespace TuningLib
{
    /// <summary>
    /// Interaction logic for TrajectoryShaping_AccDecShapingTuning.xaml
    /// </summary>
    public partial class TrajectoryShaping_AccDecShapingTuning : UserControl, SubToolInterface
    {
        #region Private members

        /// <summary>
        /// Hosted inside TABLE_Container; its row count is set from the controller's array size in
        /// InitCommandList, because the user cannot add or delete rows.
        /// </summary>
        private SimpleTable m_SimpleTable;

        /// <summary>
        /// Stays true from Init_Table until the first table upload finishes. Until then, begin-edit
        /// stores no tag, so end-edit leaves cell colours alone.
        /// </summary>
        private bool m_IsFirstUpload;

        /// <summary>
        /// A new uploader and downloader are created for each transfer; the fields keep the latest
        /// one so its end handler can read TableData.
        /// </summary>
        private TableDataUploader m_DataUploader;
        private TableDataDownloader m_DataDownloader;
        /// <summary>
        /// Holds "AccShapeDist" and "AccShapeFact", in column order. It stays empty when the
        /// controller does not report AccShapeDist.
        /// </summary>
        private List<string> m_TableCommandsList;

        /// <summary>
        /// Commands for the non-table controls (only AccShapeOn), mapped to the control that shows
        /// each value.
        /// </summary>
        private List<string> m_CommandsList;
        private Dictionary<string, Control> m_CommandStringToControl;

        /// <summary>
        /// False while there are edits not yet written. Begin-edit and combo changes clear it;
        /// finished transfers, errors and Disconnect set it again.
        /// </summary>
        private bool m_IsCanExitTool;

        /// <summary>
        /// Blocks combo change tracking while values are being loaded; it becomes true only after
        /// the table upload completes.
        /// </summary>
        private bool m_IsInitiated;

        /// <summary>
        /// Created once in the constructor, so its end and error handlers are wired a single time
        /// for every upload.
        /// </summary>
        DataControlsUploader m_DataControlsUploader;

        private MotionGeneralServices m_MotionGeneralServices;

        #endregion Private members

        #region On Table Start & Control Methods

        /// <summary>
        /// Builds the table shell once. Columns are added only for English or Chinese; any other
        /// language leaves the table with no columns.
        /// </summary>
        private void Init_Table()
        {
            m_IsFirstUpload = true;

            m_SimpleTable = new SimpleTable();

            m_SimpleTable.SetCellEndEditHandler(TableCellEndEditEventHandler);
            m_SimpleTable.SetCellBeginEditHandler(TableCellBeginEditEventHandler);


            List<SimpleTableColumn> columnsList = new List<SimpleTableColumn>();
            if (MainMenu.LanguageType == 0)
            {
                SimpleTableColumn column1Header = new SimpleTableColumn();
                column1Header.ColumnName = "Distance to target [user-units]";
                column1Header.ColumnHeader = "Distance to target [user-units]";
                column1Header.ToolTip = "AccShapeDist; defines a distance to the final target.";
                column1Header.IsCanResize = false;
                columnsList.Add(column1Header);

                column1Header = new SimpleTableColumn();
                column1Header.ColumnName = "Acc./Dec. Factor";
                column1Header.ColumnHeader = "Acc./Dec. Factor";
                column1Header.ToolTip = "AccShapeFact; defines the factor to apply on acceleration and deceleration at the distance defined in the left.";
                column1Header.IsCanResize = false;
                columnsList.Add(column1Header);
            }

            if (MainMenu.LanguageType == 1)
            {
                SimpleTableColumn column1Header = new SimpleTableColumn();
                column1Header.ColumnName = "Distance to target [user-units]";
                column1Header.ColumnHeader = "距离目标位置 [user-units]";
                column1Header.ToolTip = "AccShapeDist; defines a distance to the final target.";
                column1Header.IsCanResize = false;
                columnsList.Add(column1Header);

                column1Header = new SimpleTableColumn();
                column1Header.ColumnName = "Acc./Dec. Factor";
                column1Header.ColumnHeader = "加速/减速 因子";
                column1Header.ToolTip = "AccShapeFact; defines the factor to apply on acceleration and deceleration at the distance defined in the left.";
                column1Header.IsCanResize = false;
                columnsList.Add(column1Header);
            }


            m_SimpleTable.ColumnsList = columnsList;
            m_SimpleTable.IsRowResizable = false;
            m_SimpleTable.IsRowHeaderVisible = false;
            m_SimpleTable.IsMultiSelectAllowed = false;

            for (int colIndex = 0; colIndex < m_SimpleTable.NumberOfColumns; ++colIndex)
            {
                m_SimpleTable.SetColumnWidth(colIndex, 190);
            }
            // Rows cannot be added or deleted, so the row count always matches the controller
            // array size set in InitCommandList.
            m_SimpleTable.IsAllowAddRow(false);
            m_SimpleTable.IsAllowDeleteRow(false);

            m_SimpleTable.SetTableTextAlignment(System.Windows.Forms.DataGridViewContentAlignment.MiddleRight);


            TABLE_Container.Child = m_SimpleTable;
        }

        /// <summary>
        /// Second upload stage, started from UploadEndedEventHandler after the combo values arrive.
        /// It reads one row per table row for each command in m_TableCommandsList.
        /// </summary>
        private void StartUploading_Table()
        {
            SetCellsToolTips();

            m_DataUploader = new TableDataUploader(m_TableCommandsList, m_SimpleTable.NumberOfRows);
            m_DataUploader.UploadEndedEvent += TableUploadEndedEvent;
            m_DataUploader.ErrorEvent += TableDataHandlingErrorEvent;
            m_DataUploader.Start();
           
        }

        /// <summary>
        /// Second download stage, run after the combo has been written. The table texts are read on
        /// the UI thread, the factor column is scaled to the controller's fixed-point form, and all
        /// cells are reset to black before sending; a factor that does not parse stops it before
        /// anything is sent.
        /// </summary>
        private void StartDownloading_Table()
        {
            m_DataDownloader = new TableDataDownloader(m_TableCommandsList);
            m_DataDownloader.DownloadEndedEvent += TableDownloadEndedEvent;
            m_DataDownloader.ErrorEvent += TableDataHandlingErrorEvent;

			List<List<string>> tableData = null;
            // Invoke blocks until the delegate has run, so tableData is filled before the loop
            // below reads it.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                tableData = m_SimpleTable.GetTableTexts();

                
            }));

            // Multiply by 65536 only for the AccShapeFact parameter.
            for (int row = 0; row < m_SimpleTable.NumberOfRows; ++row)
			{
				List<string> theRow = tableData[row];

				Action action = null;
				for (int col = 0; col < m_SimpleTable.NumberOfColumns; ++col)
				{
					if (col == 1)
					{
                        // Only column 1, the factor, is scaled; the distances in column 0 are sent
                        // as typed.
                        theRow[col] = GetValueDuplicatedBy65536(theRow[col]);
                        // A factor that does not parse has already been reported in a dialog; the
                        // cell is marked red, the host gets ErrorEvent, and no cell is written.
                        if (theRow[col] == null)
                        {
                            TableDataHandlingErrorEvent(this, new SimpleEvent_EventArgs(row.ToString() + ", " + col.ToString()));
                            return;
                        }
					}

                    // Each Invoke is synchronous, so the lambda reads row and col before the loops
                    // move on.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, action = new Action(() =>
									 {
                                         m_SimpleTable.SetCellForeColor(row, col,
                                                                   Colors.Black.A, Colors.Black.R,
																   Colors.Black.G, Colors.Black.B);
									 }));
				}
			}
            m_DataDownloader.Start(tableData);
        }

		
		/// <summary>
		/// Converts a factor to a 16.16 fixed-point integer. For example, "1.5" becomes 1.5 × 65536
		/// = 98304. For "0.3", 19660.8 is cut to 19660 by the int cast. Text that GetDoubleNumber
		/// rejects yields null.
		/// </summary>
		private string GetValueDuplicatedBy65536(string valueStr)
		{
			double tempValue = 0;
			try
			{
				tempValue = Services.GetDoubleNumber(valueStr, "Cell data", true);
			}
			catch
			{
				return null;
			}
			tempValue = tempValue * 65536;
			valueStr = ((int)tempValue).ToString();
			return valueStr;
		}

        /// <summary>
        /// Final upload stage. It turns the fixed-point factors back into decimals and writes every
        /// cell as black, non-editing text. It then marks the page as loaded and clean and forwards
        /// UploadEndedEvent to the host.
        /// </summary>
        private void TableUploadEndedEvent(object sender, SimpleEvent_EventArgs e)
        {
            List<List<string>> tableData = m_DataUploader.TableData;

            for (int row = 0; row < tableData.Count; ++row)
            {
				List<string> theRow = tableData[row];

				Action action = null;
				for (int col = 0; col < theRow.Count; ++col)
				{
					if (col == 1)
					{
						double colValue;
						double.TryParse(theRow[col], out colValue);
						// Reverses the download scaling. For example, 98304 / 65536 = 1.5, shown
						// as "1.5000000" by the seven-decimal format. Text that does not parse
						// becomes 0.
						colValue = colValue/65536;
						theRow[col] = colValue.ToString("F07");
					}

                    this.Dispatcher.Invoke(DispatcherPriority.Normal, action = delegate()
					{
						m_SimpleTable.SetCellEditMode(row, col, false);
						m_SimpleTable.SetTextToCell(row, col, theRow[col]);
						m_SimpleTable.SetCellForeColor(row, col,
                                                Colors.Black.A, Colors.Black.R,
												Colors.Black.G, Colors.Black.B);
                    });
                }
            }

            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => 
			{
                m_SimpleTable.SelectCell(0, 0);
            } ));
			
            // Setting m_IsInitiated here, not after the combo upload, keeps combo selection
            // changes made during loading from being counted as edits.
            m_IsInitiated = true;
            m_IsCanExitTool = true;
			
            if (UploadEndedEvent != null)
            {
                UploadEndedEvent(sender, e);
            }

            // Cleared only after the host has been told, so edits begin to be tracked from this
            // point on.
            m_IsFirstUpload = false;
        }

        /// <summary>
        /// Called when the table download finishes. The page counts as clean again, and the host
        /// gets DownloadEndedEvent.
        /// </summary>
        private void TableDownloadEndedEvent(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                m_SimpleTable.SelectCell(0, 0);
            } ));
			
            m_IsCanExitTool = true;

            if (DownloadEndedEvent != null)
            {
                DownloadEndedEvent(sender, e);
            }
        }

        /// <summary>
        /// Shared by the table uploader and downloader. A message of the form "row,col", such as
        /// "3,1", marks that cell red. A part that fails to parse becomes 0. Any other message
        /// colours no cell but is still forwarded.
        /// </summary>
        private void TableDataHandlingErrorEvent(object sender, SimpleEvent_EventArgs e)
        {
            char[] separator = { ',' };
            string[] split = e.Message.Split(separator);
            if (split.Length == 2)
            {
                int rowIndex;
                int colIndex;
                int.TryParse(split[0], out rowIndex);
                int.TryParse(split[1], out colIndex);

                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    m_SimpleTable.SetCellForeColor(rowIndex, colIndex,
                        Colors.Red.A, Colors.Red.R,
                        Colors.Red.G, Colors.Red.B);
                } ));
            }
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => 
			{
                m_SimpleTable.SelectCell(0, 0);
            } ));
			
            // Exit is allowed again after an error, so a failed transfer does not trap the user on
            // the page.
            m_IsCanExitTool = true;

            if (ErrorEvent != null)
            {
                ErrorEvent(sender, e);
            }
        }

        /// <summary>
        /// Sets the final colour of an edited cell. Blue means changed, black means the text is
        /// unchanged from the tag saved at begin-edit, and red means the text is invalid. Red is
        /// applied last, so it wins over blue or black.
        /// </summary>
        private void TableCellEndEditEventHandler(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            if (m_SimpleTable.IsClearing)
            {
                return;
            }

            // A null tag means begin-edit did not record the old text, as during the first upload,
            // so there is nothing to compare against.
            object tag = m_SimpleTable.GetCellTag(e.RowIndex, e.ColumnIndex);
            if (tag == null)
            {
                return;
            }

            m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex,
            Colors.Blue.A, Colors.Blue.R,
            Colors.Blue.G, Colors.Blue.B);

            string newCellStr = m_SimpleTable.GetTextFromCell(e.RowIndex, e.ColumnIndex);
            string oldCellStr = m_SimpleTable.GetCellTag(e.RowIndex, e.ColumnIndex) as string;

            if (oldCellStr == newCellStr)
            {
                m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex,
                                        Colors.Black.A, Colors.Black.R,
                                        Colors.Black.G, Colors.Black.B);
            }

            int intValue;
            double doubleValue;

            bool isCanParse;

            switch (e.ColumnIndex)
            {
                case 0:
                    
                    // Distances must be whole numbers; "12.5" fails int.TryParse and is shown in
                    // red.
                    isCanParse = int.TryParse(newCellStr, out intValue);
                    if (!isCanParse)
                    {
                        m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex,
                                        Colors.Red.A, Colors.Red.R,
                                        Colors.Red.G, Colors.Red.B);
                        return;
                    }
                 
                    break;
                case 1:

                    isCanParse = double.TryParse(newCellStr, out doubleValue);
                    // Factors must parse as a double and be strictly positive. For example, 0 or
                    // -0.2 is shown in red, while 0.5 passes.
                    if ((!isCanParse) || (doubleValue == 0) || (doubleValue < 0))
                    {
                        m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex,
                                                Colors.Red.A, Colors.Red.R,
                                                Colors.Red.G, Colors.Red.B);
                        
                    }
                    break;

                default:
                    return;
            }
             
        }

        /// <summary>
        /// Marks the cell grey while it is being edited, records the pre-edit text as the cell tag
        /// for the end-edit comparison, and flags the page as changed.
        /// </summary>
        private void TableCellBeginEditEventHandler(object sender, System.Windows.Forms.DataGridViewCellCancelEventArgs e)
        {
            if (m_SimpleTable.IsClearing)
            {
                return;
            }

            if (m_IsFirstUpload)
            {
                return;
            }

            m_IsCanExitTool = false;

            m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex,
                                            Colors.Gray.A, Colors.Gray.R,
                                            Colors.Gray.G, Colors.Gray.B);

            m_SimpleTable.SetCellTag(e.RowIndex, e.ColumnIndex, m_SimpleTable.GetTextFromCell(e.RowIndex, e.ColumnIndex));
        }

        /// <summary>
        /// Sets per-cell tooltips on every row before an upload, because the row count can change
        /// between connections.
        /// </summary>
        public void SetCellsToolTips()
        {
            for (int rowIndex = 0; rowIndex < m_SimpleTable.NumberOfRows; ++ rowIndex)
            {
                for (int colIndex = 0; colIndex < m_SimpleTable.NumberOfColumns; ++colIndex)
                {
                    switch (colIndex)
                    {
                        case 0:
                            m_SimpleTable.SetCellToolTip(rowIndex, colIndex,
							"AccShapeDist; defines a distance to the final target.");
                            break;
                        case 1:
                            m_SimpleTable.SetCellToolTip(rowIndex, colIndex,
							"AccShapeFact; defines the factor to apply on acceleration and deceleration at the distance defined in the left.");
                            break;
						default:
                            break;
                    }
                }
            }
        }
        #endregion On Table Start & Control Methods


        #region Events

        /// <summary>
        /// Raised only after both the combo and table uploads have finished.
        /// </summary>
        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        /// <summary>
        /// Also receives errors forwarded from the control uploader, downloader and motion services
        /// through ErrorEventHandler.
        /// </summary>
        public event SimpleEvent ErrorEvent;

        #endregion Events


        #region Constructor & Destructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public TrajectoryShaping_AccDecShapingTuning()
        {
            // InitializeComponent must run first, because the combo and TABLE_Container used below
            // are created by it.
            InitializeComponent();

            if (MainMenu.LanguageType == 0)
            {
                CBOX_AccelrationDecelerationutShaping.Items.Clear();
                CBOX_AccelrationDecelerationutShaping.Items.Add("0 - Off");
                CBOX_AccelrationDecelerationutShaping.Items.Add("1 - On");
            }
            else if (MainMenu.LanguageType == 1)
            {
                CBOX_AccelrationDecelerationutShaping.Items.Clear();
                CBOX_AccelrationDecelerationutShaping.Items.Add("0 - 关闭");
                CBOX_AccelrationDecelerationutShaping.Items.Add("0 - 打开");
            }

            m_IsInitiated = false;

            m_DataControlsUploader = new DataControlsUploader();
            m_DataControlsUploader.UploadingEndedEvent += UploadEndedEventHandler; 
            m_DataControlsUploader.ErrorEvent += ErrorEventHandler;


            // Motor on/off requests go through this one instance; its errors reach the host
            // through ErrorEventHandler.
            m_MotionGeneralServices = new MotionGeneralServices();
            m_MotionGeneralServices.ErrorEvent += ErrorEventHandler;
            m_MotionGeneralServices.ServiceEndedEvent += ServiceEndedEvent;

            Init_Table();
        }

        #endregion Constructor & Destructor


        #region SubToolInterface Implementation

        public void Connect()
        {
            // With no current connection, nothing is loaded and the page keeps its previous
            // contents.
            CommHandler communicationHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (communicationHandler == null)
            {
                return;
            }

            InitCommandList();
            
            StartUploadingData();
        }

        /// <summary>
        /// Clears the values shown in the controls listed in the command map and allows exit,
        /// whatever edits were pending, before disconnecting the uploader.
        /// </summary>
        public void Disconnect(bool isCommunicationError = false)
        {
            DataControlsClear controlsCeaner = new DataControlsClear();
            controlsCeaner.StartClear(m_CommandsList, m_CommandStringToControl);


#region Table End
            
            m_IsCanExitTool = true;

#endregion Table End

            m_DataControlsUploader.Disconnect();
        }


        public bool IsCanExitPage()
        {
            return m_IsCanExitTool;
        }

        /// <summary>
        /// Pending edits are simply the opposite of being allowed to exit.
        /// </summary>
        public bool IsDataChanged()
        {
            return !m_IsCanExitTool;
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

        /// <summary>
        /// Rebuilt on every Connect, because the connected controller decides whether the table
        /// commands exist and how many rows the table has.
        /// </summary>
        private void InitCommandList()
        {
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();

            Services service = new Services();

            service.AddToMessagesList("AccShapeOn", CBOX_AccelrationDecelerationutShaping, false, ref m_CommandsList, ref m_CommandStringToControl);

            // Table

            m_TableCommandsList = new List<string>();
            // Mnemonics are compared in upper case, so "AccShapeDist" is looked up as
            // "ACCSHAPEDIST".
            if ((ControllerMessagesDataContainer.Instance != null) && 
                (ControllerMessagesDataContainer.Instance.AllMessagesMnemonic != null) && 
                ControllerMessagesDataContainer.Instance.AllMessagesMnemonic.Contains("AccShapeDist".ToUpper()))
            {
                ControllerMessagesData accShapeDistCommand = ControllerMessagesDataContainer.Instance.MnemonicToData["AccShapeDist".ToUpper()];

                if (accShapeDistCommand != null)
                {
                    // The table gets one row per array element reported for AccShapeDist;
                    // AccShapeFact is assumed to share that size.
                    m_SimpleTable.NumberOfRows = accShapeDistCommand.MaxArrayIndex;
                }

                m_TableCommandsList.Clear();
                m_TableCommandsList.Add("AccShapeDist");
                m_TableCommandsList.Add("AccShapeFact");
            }
            else
            {
                // Without AccShapeDist the table is emptied and m_TableCommandsList stays empty,
                // so only the combo is transferred.
                m_SimpleTable.NumberOfRows = 0;
                m_SimpleTable.DeleteAllRow();
            }
        }

        
        #region HandlingEvents

        /// <summary>
        /// Bridges the combo upload to the table upload, running the table stage on the UI thread.
        /// </summary>
        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            CBOX_AccelrationDecelerationutShaping.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                StartUploading_Table();
            }));
        }

        /// <summary>
        /// Bridges the combo download to the table download on the UI thread.
        /// </summary>
        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            TABLE_Container.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                StartDownloading_Table();
            }));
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

        #endregion HandlingEvents

        #region Upload & Download
        /// <summary>
        /// Resets m_IsInitiated so that selection changes made while the combo is being filled are
        /// not counted as edits. An unset or empty Axis falls back to "A".
        /// </summary>
        private void StartUploadingData()
        {
            m_IsInitiated = false;

            string axis = Axis;
            if ((axis == null) || (axis == ""))
                axis = "A";
            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, axis);
        }

        /// <summary>
        /// A new downloader is created each time, and its handlers are attached before it starts,
        /// so the end event always reaches DownloadEndedEventHandler.
        /// </summary>
        private void StartDownloading()
        {
            DataControlsDownloader downloadingManager = new DataControlsDownloader();
            downloadingManager.DownloadingEndedEvent += DownloadEndedEventHandler;
            downloadingManager.ErrorEvent += ErrorEventHandler;

            string axis = Axis;
            if ((axis == null) || (axis == ""))
                axis = "A";
            downloadingManager.StartDownloading(m_CommandsList, m_CommandStringToControl, axis);
        }

        #endregion Upload & Download

        #region Button Handling

        /// <summary>
        /// Discards edits by reading every value back from the controller, which repaints the cells
        /// black and allows exit again.
        /// </summary>
        public void BTN_CancelChanges_Click()
        {
            StartUploadingData();
        }


        /// <summary>
        /// Writes the combo first; the table follows from DownloadEndedEventHandler.
        /// </summary>
        public void BTN_ApplyChanges_Click()
        {
            StartDownloading();
        }


        public void BTN_OffLine_Click()
        {
        }

        #endregion Button Handling

        public string Axis { get; set; }

        public int MoreData { get; set; }

        #region Managing changes in control

        /// <summary>
        /// Counts a user's combo change as an edit by turning it RoyalBlue. It does nothing before
        /// loading completes or when the combo has a single item. "Not supported" or empty text is
        /// treated as no edit.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!m_IsInitiated)
                return;

            Control control = sender as Control;
            if (control == null)
                return;

            if ((control is ComboBox) && (((ComboBox)control).Items.Count == 1))
                return;

            string newText = e.AddedItems.Count > 0 ? Convert.ToString(e.AddedItems[0]) : "";
            if ((newText == "Not supported") || (newText == ""))
            {
                control.Foreground = Brushes.Black;
                m_IsCanExitTool = true;
                return;
            }

            control.Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;
        }


        private void TextBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if ((e.Key == Key.Tab) || (e.Key == Key.LeftShift) || (e.Key == Key.RightShift))
            {
                return;
            }

            Control control = sender as Control;
            if (control == null)
                return;

            if ((control is TextBox) && (((TextBox)control).IsReadOnly))
            {
                return;
            }

            control.Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;
        }
        #endregion Managing changes in control

        /// <summary>
        /// Sends motor-on for the current Axis through the shared motion services object.
        /// </summary>
        private void BTN_MotorOn_Click(object sender, RoutedEventArgs e)
        {
            m_MotionGeneralServices.MotorOn(Axis);
        }

        private void BTN_MotorOff_Click(object sender, RoutedEventArgs e)
        {
            m_MotionGeneralServices.MotorOff(Axis);
        }
    }
}
