/*
 * Loads five small tables of controller values into the page, lets the user edit them and writes
 * them back; buttons on the page also call ignition and injection enable/disable services
 * directly. Reading and writing each run as a chain: table 1 is started, and each table's end
 * handler starts the next, so tables always move in order 1 to 5. Only table 5's end handler, or
 * any table's error handler, turns the controls back on. Factor columns travel as fixed-point
 * integers with 16 fraction bits and are shown as decimals with three places. m_IsCanExitTool is
 * the shared unsaved-edits flag: starting a cell edit clears it, and a finished table-5 transfer,
 * an error, a disconnect or a confirmed exit sets it again. Cell colours track edit state: gray
 * while editing, blue when changed, black when loaded or unchanged, red when invalid or named by a
 * transfer error.
 */
using System.Windows;
using System.Windows.Controls;
using Communication;
using GeneralServicesForTools;
using System.Collections.Generic;
using BraroFen;
using SelneNia;
using System.Windows.Forms;
using System.Windows.Media;
using System;
using UIDataControlsInteractionWithController;
using GeneralServices;

namespace DalvaTro
{
	/// <summary>
	/// Interaction logic for spark_factors.xaml
	/// </summary>
	public partial class Spark_Factors : Page, GeneralServicesForTools.SparkInterface, CynevexPageCommunicationInterface, GeneralServices.CynevexPageBaseInterface
	{
		/// <summary>
		/// Each SimpleTable field is paired with a first-upload flag. While the flag is true, that
		/// table's begin-edit handler ignores edits, so nothing is recorded as a user change before
		/// the table's load has started the next table.
		/// </summary>
		private SimpleTable m_SimpleTable_Table3;
		private bool m_IsFirstUpload_Table3;
		private SimpleTable m_SimpleTable_Table5;
		private bool m_IsFirstUpload_Table5;
		private SimpleTable m_SimpleTable_Table2;
		private bool m_IsFirstUpload_Table2;
		public event SimpleEvent InternalToolChangedEvent;
		/// <summary>
		/// True while there are no unsaved edits. IsDataChanged returns its inverse, and
		/// IsCanExitPage asks the user before leaving while it is false.
		/// </summary>
		private bool m_IsCanExitTool;
		private SparkLib.SparkServices m_SparkServices;
		/// <summary>
		/// All five tables share one uploader field and one downloader field. Each
		/// StartUploading_/StartDownloading_ method replaces the field, so an end handler must read
		/// m_DataUploader.TableData before it starts the next table.
		/// </summary>
		private TableDataUploader m_DataUploader;
		private TableDataDownloader m_DataDownloader;

		private SimpleTable m_SimpleTable_Table1;
		private bool m_IsFirstUpload_Table1;
		private SimpleTable m_SimpleTable_Table4;
		private bool m_IsFirstUpload_Table4;

		/// <summary>
		/// Constructor
		/// </summary>
		public Spark_Factors()
		{
			InitializeComponent();
			m_IsCanExitTool = true;
			m_SparkServices = new SparkLib.SparkServices();

			// The five Init methods create the table fields. They must run before Disconnect or
			// any transfer handler runs, because those use the fields without null checks.
			InitInjectionPulseWidthCorrectionFactor_1();
			InitInjectionPulseWidthCorrectionFactor_2();
			InitInjectionPulseWidthCorrectionFactor_3();
			InitTemperatureReading();
			InitPressureReading();
			
			// Controls stay off until a load finishes, so nothing can be edited or sent before
			// Connect has filled the tables.
			EnableControls(false);
		}
		
		public void Connect()
		{
			CommHandler comm = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
			// With no current connection nothing is loaded, and the controls keep whatever state
			// they already had.
			if (comm == null)
			{
				return;
			}
			
			// Resetting all five flags makes every table ignore edit starts again until its own
			// load has run.
			m_IsFirstUpload_Table1 = true;
			m_IsFirstUpload_Table2 = true;
			m_IsFirstUpload_Table3 = true;
			m_IsFirstUpload_Table4 = true;
			m_IsFirstUpload_Table5 = true;
			StartUploadingData();
		}
		
		public void Disconnect(bool isCommunicationError = false)
		{
			// Marks the page clean, so leaving after a disconnect asks no question. Any unsaved
			// edits are dropped along with the cleared texts.
			m_IsCanExitTool = true;
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				m_SimpleTable_Table1.ClearTableTexts();
				m_SimpleTable_Table2.ClearTableTexts();
				m_SimpleTable_Table3.ClearTableTexts();
				m_SimpleTable_Table4.ClearTableTexts();
				m_SimpleTable_Table5.ClearTableTexts();
			
				EnableControls(false);
			}
			));		
		}
		
		public bool IsCanExitPage()
		{
			// With pending edits the user is asked. A negative answer keeps the page open. A
			// positive one marks the page clean and lets it close without writing any table.
			if (m_IsCanExitTool == false)
			{
				bool result = ModalDialogHandler.Instance.ShowModalWindow((string)LABLE_PageName.Content,  MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.QUESTION_SAVE_CHANGES), EDialogTheme.INFO);
				
				if (result == false)
				{
					return false;
				}
				else
				{
					m_IsCanExitTool = true;
				}
			}
			
			return m_IsCanExitTool;
		}
		
		public bool IsDataChanged()
		{
			return !m_IsCanExitTool;
		}
		
		public void Close()
		{
		}
		
		/// <summary>
		/// The interface answers here are fixed: connecting is allowed, the communication combo and
		/// general buttons are shown, and the axis combo is hidden.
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
		
		/// <summary>
		/// Answers true unconditionally.
		/// </summary>
		public bool CynevexWindoDoHandleCommunicationError()
		{
			return true;
		}
		
		private void EnableControls(bool isEnable)
		{
			// Switches every table host and button together. It goes through Dispatcher.Invoke so
			// that callers on any thread may use it.
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{		
				TABLE_InjectionPulseWidthCorrectionFactor_1.IsEnabled = isEnable;
				TABLE_InjectionPulseWidthCorrectionFactor_2.IsEnabled = isEnable;
				TABLE_InjectionPulseWidthCorrectionFactor_3.IsEnabled = isEnable;
				TABLE_TemperatureReading.IsEnabled = isEnable;
				TABLE_PressureReading.IsEnabled = isEnable;
				BTN_CancelChanges.IsEnabled = isEnable;
				BTN_ApplyChanges.IsEnabled = isEnable;
				BTN_SaveToFlash.IsEnabled = isEnable;
				BTN_EnableIgnition1.IsEnabled = isEnable;
				BTN_DisableIgnition1.IsEnabled = isEnable;
				BTN_EnableIgnition2.IsEnabled = isEnable;
				BTN_DisableIgnition2.IsEnabled = isEnable;
				BTN_EnableInjection1.IsEnabled = isEnable;
				BTN_DisableInjection1.IsEnabled = isEnable;
				BTN_EnableInjection2.IsEnabled = isEnable;
				BTN_DisableInjection2.IsEnabled = isEnable;
			}
			));
		}
		
		/// <summary>
		/// Subscribed only to the flash saver, so a failed save gives the controls back just as a
		/// finished one does.
		/// </summary>
		private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
		{
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				EnableControls(true);
			}
			));
		}
		
		private void StartUploadingData()
		{
			// The controls stay off for the whole five-table load. They return in the table-5
			// upload end handler or in whichever error handler fires.
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				EnableControls(false);
			}
			));
			
			// Only table 1 is started here; each upload end handler starts the next table.
			StartUploading_Table1();
		}
		
		private void StartDownloading()
		{
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				EnableControls(false);
			}
			));
			// Starts the write chain at table 1; each download end handler starts the next table,
			// and table 5's handler turns the controls back on.
			StartDownloading_Table1();
		}

		private void BTN_Prev_Click(object sender, RoutedEventArgs e)
		{
			// With no subscriber to InternalToolChangedEvent nothing happens. Otherwise the name
			// of the neighbouring page is passed in the event args.
			if (InternalToolChangedEvent != null)
			{
				InternalToolChangedEvent(this, new SimpleEvent_EventArgs("Injection Configuration"));
			}
		}
		
		private void BTN_Next_Click(object sender, RoutedEventArgs e)
		{
			if (InternalToolChangedEvent != null)
			{
				InternalToolChangedEvent(this, new SimpleEvent_EventArgs("Spark Operation"));
			}
		}
			
		public void BTN_CancelChanges_Click(object sender, RoutedEventArgs e)
		{
			// Discards edits by loading all five tables again, which overwrites cell texts and
			// colours. The page is marked clean only when table 5's load or an error ends the
			// chain.
			StartUploadingData();
		}
		
		public void BTN_ApplyChanges_Click(object sender, RoutedEventArgs e)
		{
			// Writes all five tables in order. Red cells are still sent, because the colouring
			// never blocks the transfer.
			StartDownloading();

		}
		
		private void BTN_SaveToFlash_Click(object sender, RoutedEventArgs e)
		{
			// With unsaved edits the user must confirm first; cancelling returns before anything
			// is disabled or saved.
			if (IsDataChanged() == true)
			{
				bool result = ModalDialogHandler.Instance.ShowModalWindow((string)LABLE_PageName.Content, MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.FOR_CONFIRM_CLICK_OK), EDialogTheme.INFO, "OK", "Cancel", false);
				
				if (result == false)
				{
					return;
				}
			}
			
			// The controls come back in SaveEndedEventHandler or ErrorEventHandler. Neither of
			// them changes m_IsCanExitTool, so the page's changed state is kept across a save.
			EnableControls(false);
			DataControlsSaver saver = new DataControlsSaver();		 
			saver.ErrorEvent += ErrorEventHandler;
			saver.SaveEndedEvent += SaveEndedEventHandler;
			saver.Save();
		}
		
		private void SaveEndedEventHandler(object sender, SimpleEvent_EventArgs e)
		{
			EnableControls(true);
		}
		
		private void TableKeyUpEvent(object sender, SimpleEvent_EventArgs e)
		{
			// Any key release in a table marks the page as having unsaved data.
			m_IsCanExitTool = false;
		}

		private void BTN_EnableIgnition1_Click(object sender, RoutedEventArgs e)
		{
			// Each of these buttons forwards straight to the matching m_SparkServices call, with
			// no confirmation and no effect on the unsaved-edits flag.
			m_SparkServices.EnableIgnition_1();
		}

		private void BTN_DisableIgnition1_Click(object sender, RoutedEventArgs e)
		{
			m_SparkServices.DisableIgnition_1();
		}

		private void BTN_EnableIgnition2_Click(object sender, RoutedEventArgs e)
		{
			m_SparkServices.EnableIgnition_2();
		}

		private void BTN_DisableIgnition2_Click(object sender, RoutedEventArgs e)
		{
			m_SparkServices.DisableIgnition_2();
		}

		private void BTN_EnableInjection1_Click(object sender, RoutedEventArgs e)
		{
			m_SparkServices.EnableInjection_1();
		}

		private void BTN_DisableInjection1_Click(object sender, RoutedEventArgs e)
		{
			m_SparkServices.DisableInjection_1();
		}

		private void BTN_EnableInjection2_Click(object sender, RoutedEventArgs e)
		{
			m_SparkServices.EnableInjection_2();
		}

		private void BTN_DisableInjection2_Click(object sender, RoutedEventArgs e)
		{
			m_SparkServices.DisableInjection_2();
		}

		/// <summary>
		/// Builds table 1 with a temperature column and one factor column. The column names are the
		/// same strings, in the same order, that StartUploading_Table1 and StartDownloading_Table1
		/// pass to the transfer objects.
		/// </summary>
		private void InitInjectionPulseWidthCorrectionFactor_1()
		{
			m_IsFirstUpload_Table1 = true;
			m_SimpleTable_Table1 = new SimpleTable();
			m_SimpleTable_Table1.SetCellEndEditHandler(TableCellEndEditEventHandler_Table1);
			m_SimpleTable_Table1.SetCellBeginEditHandler(TableCellBeginEditEventHandler_Table1);
			
			List<SimpleTableColumn> columnList = new List<SimpleTableColumn>();
			SimpleTableColumn col;
			
			col = new SimpleTableColumn();
			col.ColumnName = "TempTable";
			col.ColumnHeader = "Temp. [°C]";
			col.IsCanResize = false;
			columnList.Add(col);

			col = new SimpleTableColumn();
			col.ColumnName = "TempFact";
			col.ColumnHeader = "Inj. Factor";
			col.IsCanResize = false;
			columnList.Add(col);
			
			m_SimpleTable_Table1.ColumnsList = columnList;
			m_SimpleTable_Table1.IsRowResizable = false;
			// Rows are fixed at 20, and adding and deleting rows is blocked below, so the uploader
			// is always asked for exactly this many rows.
			m_SimpleTable_Table1.NumberOfRows = 20;
			m_SimpleTable_Table1.IsRowHeaderVisible = false;
			m_SimpleTable_Table1.IsMultiSelectAllowed = false;
			
			for (int i = 0; i < m_SimpleTable_Table1.NumberOfColumns; ++i)
			{
				m_SimpleTable_Table1.SetColumnWidth(i, 80);
			}
			
			m_SimpleTable_Table1.IsAllowAddRow(false);
			m_SimpleTable_Table1.IsAllowDeleteRow(false);
			m_SimpleTable_Table1.SetTableTextAlignment(DataGridViewContentAlignment.MiddleRight);

			// Hosting the table as the Child of the page element makes it visible. EnableControls
			// then switches the host, not the table itself.
			TABLE_InjectionPulseWidthCorrectionFactor_1.Child = m_SimpleTable_Table1;
		}

		private void StartUploading_Table1()
		{
			List<string> tableNames = new List<string>();
			
			tableNames.Add("TempTable");
			tableNames.Add("TempFact");
			
			// Requests both columns for NumberOfRows rows. TableUploadEndedEvent_Table1 or
			// TableDataHandlingErrorEvent_Table1 receives the outcome.
			m_DataUploader = new TableDataUploader(tableNames, m_SimpleTable_Table1.NumberOfRows);
			m_DataUploader.UploadEndedEvent += TableUploadEndedEvent_Table1;
			m_DataUploader.ErrorEvent += TableDataHandlingErrorEvent_Table1;
			m_DataUploader.Start();
		}

		private void StartDownloading_Table1()
		{
			List<string> tableNames = new List<string>();

			tableNames.Add("TempTable");
			tableNames.Add("TempFact");

			m_DataDownloader = new TableDataDownloader(tableNames);
			m_DataDownloader.DownloadEndedEvent += TableDownloadEndedEvent_Table1;
			m_DataDownloader.ErrorEvent += TableDataHandlingErrorEvent_Table1;

			List<List<string>> tableData = null;
			// A synchronous Invoke reads the texts on the UI thread, so tableData is set before
			// the following lines use it.
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				tableData = m_SimpleTable_Table1.GetTableTexts();
			}
			));

			// Resets every cell to black, removing blue and red marks before sending. Invoke is
			// synchronous, so each lambda sees the current row and col; an asynchronous call would
			// see later values of these shared loop variables.
			for (int row = 0; row < m_SimpleTable_Table1.NumberOfRows; ++row)
			{
				System.Action action = null;
				for (int col = 0; col < m_SimpleTable_Table1.NumberOfColumns; ++col)
				{
					this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, action = new System.Action(() =>
					{
						m_SimpleTable_Table1.SetCellForeColor(row, col, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
					}
					));
				}
			}
			// The factor cells show scaled decimal text, so they are converted back to the raw
			// fixed-point value before sending.
			ScaleFactorColumnsToRaw(tableData, 1);
			m_DataDownloader.Start(tableData);
		}

		/// <summary>
		/// Converts the shown factor texts in the given columns back to the controller's
		/// fixed-point form with 16 fraction bits.
		/// </summary>
		private static void ScaleFactorColumnsToRaw(List<List<string>> tableData, params int[] columns)
		{
			// Rewrites the given columns of tableData in place. For example, "1.5" becomes 1.5 ×
			// 65536 = 98304, and "0.0001" becomes 6.5536, which rounds to 7. Math.Round's default
			// rounds exact halves to the even neighbour.
			foreach (List<string> theRow in tableData)
			{
				foreach (int col in columns)
				{
					double value;
					// Columns beyond the row's length, and texts that do not parse as a number in
					// the current culture, are sent exactly as typed.
					if (col < theRow.Count && double.TryParse(theRow[col], out value))
					{
						theRow[col] = ((long)Math.Round(value * 65536.0)).ToString();
					}
				}
			}
		}

		/// <summary>
		/// Turns each raw factor into three-decimal text; for example, 98304 / 65536 = 1.5 is shown
		/// as "1.500". A raw value that fails to parse shows as "0.000", because TryParse sets
		/// input to 0. Three places lose precision: 65537 shows as "1.000" and would be written
		/// back as 65536.
		/// </summary>
		private void TableUploadEndedEvent_Table1(object sender, SimpleEvent_EventArgs e)
		{
			// Read before StartUploading_Table2 replaces m_DataUploader.
			List<List<string>> tableData = m_DataUploader.TableData;
			double input;
			
			for (int row = 0; row < tableData.Count; ++row)
			{
				List<string> theRow = tableData[row];
				System.Action action = null;
				for (int col = 0; col < theRow.Count; ++col)
				{
					if (col == 1)
					{
						double.TryParse(theRow[col], out input);
						input /= 65536.0;
						theRow[col] = input.ToString("F03");
					}
					
					// Synchronous Invoke again keeps the captured row, col and theRow at their
					// current values while the cell is filled.
					this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, action = new System.Action(() =>
					{
						m_SimpleTable_Table1.SetCellEditMode(row, col, false);
						m_SimpleTable_Table1.SetTextToCell(row, col, theRow[col]);
						m_SimpleTable_Table1.SetCellForeColor(row, col, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
					}
					));

				}
			}

			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				m_SimpleTable_Table1.SelectCell(0, 0);
			}
			));
			// Chains on to table 2. This table's first-upload flag is cleared only after that call
			// returns.
			StartUploading_Table2();

			m_IsFirstUpload_Table1 = false;

		}
		
		private void TableDownloadEndedEvent_Table1(object sender, SimpleEvent_EventArgs e)
		{
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				m_SimpleTable_Table1.SelectCell(0, 0);
			}
			));
			// Continues the write chain with table 2; the controls stay off.
			StartDownloading_Table2();
		}
		
		private void TableDataHandlingErrorEvent_Table1(object sender, SimpleEvent_EventArgs e)
		{
			// Expects the message as "row,col" and marks that cell red. A message of any other
			// shape marks no cell, and a part that fails to parse gives index 0.
			char[] delimiterChars = { ',' };
			string[] splittedMessage = e.Message.Split(delimiterChars);

			if (splittedMessage.Length == 2)
			{
				int rowIndex;
				int colIndex;
				int.TryParse(splittedMessage[0], out rowIndex);
				int.TryParse(splittedMessage[1], out colIndex);

				this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
				{
					m_SimpleTable_Table1.SetCellForeColor(rowIndex, colIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
				}
				));
			}

			// The chain stops here: later tables are not transferred, the controls come back and
			// the page counts as clean.
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				m_SimpleTable_Table1.SelectCell(0, 0);
				EnableControls(true);
			}
			));
			m_IsCanExitTool = true;
		}
		
		private void TableCellEndEditEventHandler_Table1(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			// Edits ending while the table is being cleared are ignored.
			if (m_SimpleTable_Table1.IsClearing == true)
			{
				return;
			}

			// A null tag means the begin-edit handler never recorded this cell, for example during
			// the first load, so no colouring is done.
			if (m_SimpleTable_Table1.GetCellTag(e.RowIndex, e.ColumnIndex) == null)
			{
				return;
			}

			// Changed value was entered
			m_SimpleTable_Table1.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Blue.A, Colors.Blue.R, Colors.Blue.G, Colors.Blue.B);

			// The colours are applied in sequence: blue for changed, black if the text equals the
			// one saved when the edit began, then red if invalid. The last colour set is the one
			// shown. The page stays marked as changed even when the text is back to its old value.
			string newStr = m_SimpleTable_Table1.GetTextFromCell(e.RowIndex, e.ColumnIndex);
			string tagStr = m_SimpleTable_Table1.GetCellTag(e.RowIndex, e.ColumnIndex) as string;

			if (tagStr == newStr)
			{
				m_SimpleTable_Table1.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
			}

			int intValue;
			double doubleValue;
			// Column 0 must parse as an Int32 of any sign. Column 1 must be a number greater than
			// zero, so "0", "-1" and "abc" all turn red.
			switch (e.ColumnIndex)
			{
				case 0:
					bool canConvert1 = Int32.TryParse(newStr, out intValue);
					if ((canConvert1 == false))
					{
						m_SimpleTable_Table1.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
					}
					break;
				case 1:
					bool canConvert2 = Double.TryParse(newStr, out doubleValue);
					if ((canConvert2 == false) || (doubleValue == 0) || (doubleValue < 0))
					{
						m_SimpleTable_Table1.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
					}
					break;
			}
		}
		
		private void TableCellBeginEditEventHandler_Table1(object sender, System.Windows.Forms.DataGridViewCellCancelEventArgs e)
		{
			// Edits that start while the table is being cleared are ignored.
			if (m_SimpleTable_Table1.IsClearing == true)
			{
				return;
			}

			// Ignored until this table's load has run, so cells never edited before then keep a
			// null tag.
			if (m_IsFirstUpload_Table1 == true)
			{
				return; 
			}

			m_IsCanExitTool = false;
			
			// Start Editing
			m_SimpleTable_Table1.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Gray.A, Colors.Gray.R, Colors.Gray.G, Colors.Gray.B);
			// Saves the text from before the edit in the cell tag, so the end-edit handler can
			// compare against it.
			m_SimpleTable_Table1.SetCellTag(e.RowIndex, e.ColumnIndex, m_SimpleTable_Table1.GetTextFromCell(e.RowIndex, e.ColumnIndex));
		}

		/// <summary>
		/// Builds table 4, which pairs a reading column with a temperature column. Both columns
		/// hold plain integers with no scaling.
		/// </summary>
		private void InitTemperatureReading()
		{
			m_IsFirstUpload_Table4 = true;
			m_SimpleTable_Table4 = new SimpleTable();
			m_SimpleTable_Table4.SetCellEndEditHandler(TableCellEndEditEventHandler_Table4);
			m_SimpleTable_Table4.SetCellBeginEditHandler(TableCellBeginEditEventHandler_Table4);
			
			List<SimpleTableColumn> columnList = new List<SimpleTableColumn>();
			SimpleTableColumn col;
			
			col = new SimpleTableColumn();
			col.ColumnName = "TempRead";
			col.ColumnHeader = "Reading [mv]";
			col.IsCanResize = false;
			columnList.Add(col);
			
			col = new SimpleTableColumn();
			col.ColumnName = "TempValue";
			col.ColumnHeader = "Temp. [°C]";
			col.IsCanResize = false;
			columnList.Add(col);
			
			m_SimpleTable_Table4.ColumnsList = columnList;
			m_SimpleTable_Table4.IsRowResizable = false;
			m_SimpleTable_Table4.NumberOfRows = 20;
			m_SimpleTable_Table4.IsRowHeaderVisible = false;
			m_SimpleTable_Table4.IsMultiSelectAllowed = false;
			
			for (int i = 0; i < m_SimpleTable_Table4.NumberOfColumns; ++i)
			{
				m_SimpleTable_Table4.SetColumnWidth(i, 80);
			}
			
			m_SimpleTable_Table4.IsAllowAddRow(false);
			m_SimpleTable_Table4.IsAllowDeleteRow(false);
			m_SimpleTable_Table4.SetTableTextAlignment(DataGridViewContentAlignment.MiddleRight);
			
			TABLE_TemperatureReading.Child = m_SimpleTable_Table4;
		}
		
		private void StartUploading_Table4()
		{
			List<string> tableNames = new List<string>();
			
			tableNames.Add("TempRead");
			tableNames.Add("TempValue");
			
			// Requests both columns for NumberOfRows rows. TableUploadEndedEvent_Table4 or
			// TableDataHandlingErrorEvent_Table4 receives the outcome.
			m_DataUploader = new TableDataUploader(tableNames, m_SimpleTable_Table4.NumberOfRows);
			m_DataUploader.UploadEndedEvent += TableUploadEndedEvent_Table4;
			m_DataUploader.ErrorEvent += TableDataHandlingErrorEvent_Table4;
			m_DataUploader.Start();
		}
		
		private void StartDownloading_Table4()
		{
			List<string> tableNames = new List<string>();
			
			tableNames.Add("TempRead");
			tableNames.Add("TempValue");
			
			m_DataDownloader = new TableDataDownloader(tableNames);
			m_DataDownloader.DownloadEndedEvent += TableDownloadEndedEvent_Table4;
			m_DataDownloader.ErrorEvent += TableDataHandlingErrorEvent_Table4;
			
			List<List<string>> tableData = null;
			// A synchronous Invoke reads the texts on the UI thread before the recolouring and the
			// send.
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				tableData = m_SimpleTable_Table4.GetTableTexts();
			}
			));
			
			for (int row = 0; row < m_SimpleTable_Table4.NumberOfRows; ++row)
			{
				System.Action action = null;
				for (int col = 0; col < m_SimpleTable_Table4.NumberOfColumns; ++col)
				{
					this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, action = new System.Action(() =>
					{
						m_SimpleTable_Table4.SetCellForeColor(row, col, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
					}
					));
				}
			}
			// This table has no factor column, so the texts are sent as typed.
			m_DataDownloader.Start(tableData);
		}
		
		private void TableUploadEndedEvent_Table4(object sender, SimpleEvent_EventArgs e)
		{
			// Must be read before StartUploading_Table5 replaces m_DataUploader. Values are shown
			// exactly as received.
			List<List<string>> tableData = m_DataUploader.TableData;
			for (int row = 0; row < tableData.Count; ++row)
			{
				List<string> theRow = tableData[row];
				System.Action action = null;
				for (int col = 0; col < theRow.Count; ++col)
				{
					this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, action = new System.Action(() =>
					{
						m_SimpleTable_Table4.SetCellEditMode(row, col, false);
						m_SimpleTable_Table4.SetTextToCell(row, col, theRow[col]);
						m_SimpleTable_Table4.SetCellForeColor(row, col, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
					}
					));

				}
			}
			
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				m_SimpleTable_Table4.SelectCell(0, 0);
			}
			));
			// Chains on to table 5, the last table in the load.
			StartUploading_Table5();
			
			m_IsFirstUpload_Table4 = false;
			
		}
		
		private void TableDownloadEndedEvent_Table4(object sender, SimpleEvent_EventArgs e)
		{
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				m_SimpleTable_Table4.SelectCell(0, 0);
			}
			));
			// Continues the write chain with table 5, whose handler ends it.
			StartDownloading_Table5();

		}
		
		private void TableDataHandlingErrorEvent_Table4(object sender, SimpleEvent_EventArgs e)
		{
			// Same handling as table 1: a "row,col" message marks that cell red, then the chain
			// stops and the page is enabled and marked clean.
			char[] delimiterChars = { ',' };
			string[] splittedMessage = e.Message.Split(delimiterChars);
			
			if (splittedMessage.Length == 2)
			{
				int rowIndex;
				int colIndex;
				int.TryParse(splittedMessage[0], out rowIndex);
				int.TryParse(splittedMessage[1], out colIndex);
				
				this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
				{
					m_SimpleTable_Table4.SetCellForeColor(rowIndex, colIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
				}
				));
			}
			
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				m_SimpleTable_Table4.SelectCell(0, 0);
				EnableControls(true);
			}
			));
			m_IsCanExitTool = true;
		}
		
		private void TableCellEndEditEventHandler_Table4(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			// Edits ending while the table is being cleared are ignored.
			if (m_SimpleTable_Table4.IsClearing == true)
			{
				return;
			}

			// A null tag means the edit start was never recorded, so no colouring is done.
			if (m_SimpleTable_Table4.GetCellTag(e.RowIndex, e.ColumnIndex) == null)
			{
				return;
			}
			
			// Changed value was entered
			m_SimpleTable_Table4.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Blue.A, Colors.Blue.R, Colors.Blue.G, Colors.Blue.B);
			
			string newStr = m_SimpleTable_Table4.GetTextFromCell(e.RowIndex, e.ColumnIndex);
			string tagStr = m_SimpleTable_Table4.GetCellTag(e.RowIndex, e.ColumnIndex) as string;
			
			// Goes back to black when the text matches the value saved at the start of the edit.
			if (tagStr == newStr)
			{
				m_SimpleTable_Table4.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
			}
			
			int intValue;
			bool canConvert;
			// Column 0 must be an integer of at least 0. Column 1 may be any integer, so "-40" is
			// accepted but "21.5" turns red.
			switch (e.ColumnIndex)
			{
				case 0:
					canConvert = Int32.TryParse(newStr, out intValue);
					if ((canConvert == false) || (intValue < 0))
					{
						m_SimpleTable_Table4.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
					}
					break;
				case 1:
					canConvert = Int32.TryParse(newStr, out intValue);
					if ((canConvert == false))
					{
						m_SimpleTable_Table4.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
					}
					break;
			}
		}
		
		private void TableCellBeginEditEventHandler_Table4(object sender, System.Windows.Forms.DataGridViewCellCancelEventArgs e)
		{
			if (m_SimpleTable_Table4.IsClearing == true)
			{
				return;
			}

			// Ignored until table 4's own load has run.
			if (m_IsFirstUpload_Table4 == true)
			{
				return; 
			}

			m_IsCanExitTool = false;
			
			// Start Editing
			m_SimpleTable_Table4.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Gray.A, Colors.Gray.R, Colors.Gray.G, Colors.Gray.B);
			// Saves the text from before the edit for the end-edit comparison.
			m_SimpleTable_Table4.SetCellTag(e.RowIndex, e.ColumnIndex, m_SimpleTable_Table4.GetTextFromCell(e.RowIndex, e.ColumnIndex));
		}
		/// <summary>
		/// Builds table 3, which pairs a pressure column with one factor column that uses the same
		/// 16-fraction-bit scaling as table 1.
		/// </summary>
		private void InitInjectionPulseWidthCorrectionFactor_3()
		{
			m_IsFirstUpload_Table3 = true;
			m_SimpleTable_Table3 = new SimpleTable();
			m_SimpleTable_Table3.SetCellEndEditHandler(TableCellEndEditEventHandler_Table3);
			m_SimpleTable_Table3.SetCellBeginEditHandler(TableCellBeginEditEventHandler_Table3);
			
			List<SimpleTableColumn> columnList = new List<SimpleTableColumn>();
			SimpleTableColumn col;
			
			col = new SimpleTableColumn();
			col.ColumnName = "PressTable";
			col.ColumnHeader = "Pressure [mbar]";
			col.IsCanResize = false;
			columnList.Add(col);

			col = new SimpleTableColumn();
			col.ColumnName = "PressFact";
			col.ColumnHeader = "Inj. Factor";
			col.IsCanResize = false;
			columnList.Add(col);
			
			m_SimpleTable_Table3.ColumnsList = columnList;
			m_SimpleTable_Table3.IsRowResizable = false;
			m_SimpleTable_Table3.NumberOfRows = 20;
			m_SimpleTable_Table3.IsRowHeaderVisible = false;
			m_SimpleTable_Table3.IsMultiSelectAllowed = false;
			
			for (int i = 0; i < m_SimpleTable_Table3.NumberOfColumns; ++i)
			{
				m_SimpleTable_Table3.SetColumnWidth(i, 80);
			}
			
			m_SimpleTable_Table3.IsAllowAddRow(false);
			m_SimpleTable_Table3.IsAllowDeleteRow(false);
			m_SimpleTable_Table3.SetTableTextAlignment(DataGridViewContentAlignment.MiddleRight);

			TABLE_InjectionPulseWidthCorrectionFactor_3.Child = m_SimpleTable_Table3;
		}

		private void StartUploading_Table3()
		{
			List<string> tableNames = new List<string>();
			
			tableNames.Add("PressTable");
			tableNames.Add("PressFact");
			
			// Requests both columns for NumberOfRows rows. TableUploadEndedEvent_Table3 or
			// TableDataHandlingErrorEvent_Table3 receives the outcome.
			m_DataUploader = new TableDataUploader(tableNames, m_SimpleTable_Table3.NumberOfRows);
			m_DataUploader.UploadEndedEvent += TableUploadEndedEvent_Table3;
			m_DataUploader.ErrorEvent += TableDataHandlingErrorEvent_Table3;
			m_DataUploader.Start();
		}

		private void StartDownloading_Table3()
		{
			List<string> tableNames = new List<string>();

			tableNames.Add("PressTable");
			tableNames.Add("PressFact");

			m_DataDownloader = new TableDataDownloader(tableNames);
			m_DataDownloader.DownloadEndedEvent += TableDownloadEndedEvent_Table3;
			m_DataDownloader.ErrorEvent += TableDataHandlingErrorEvent_Table3;

			List<List<string>> tableData = null;
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				tableData = m_SimpleTable_Table3.GetTableTexts();
			}
			));
			// Converts the factor column to raw values in tableData only. The cells keep showing
			// decimals, and the loop below changes only their colours.
			ScaleFactorColumnsToRaw(tableData, 1);

			for (int row = 0; row < m_SimpleTable_Table3.NumberOfRows; ++row)
			{
				System.Action action = null;
				for (int col = 0; col < m_SimpleTable_Table3.NumberOfColumns; ++col)
				{
					this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, action = new System.Action(() =>
					{
						m_SimpleTable_Table3.SetCellForeColor(row, col, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
					}
					));
				}
			}

			// Sends the converted copy, then continues in TableDownloadEndedEvent_Table3 or the
			// error handler.
			m_DataDownloader.Start(tableData);
		}

		private void TableUploadEndedEvent_Table3(object sender, SimpleEvent_EventArgs e)
		{
			// Must be read before StartUploading_Table4 replaces m_DataUploader. Column 1 is
			// divided by 65536 exactly as in table 1.
			List<List<string>> tableData = m_DataUploader.TableData;
			double input;
			
			for (int row = 0; row < tableData.Count; ++row)
			{
				List<string> theRow = tableData[row];
				System.Action action = null;
				for (int col = 0; col < theRow.Count; ++col)
				{
					if (col == 1)
					{
						double.TryParse(theRow[col], out input);
						input /= 65536.0;
						theRow[col] = input.ToString("F03");
					}
					
					this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, action = new System.Action(() =>
					{
						m_SimpleTable_Table3.SetCellEditMode(row, col, false);
						m_SimpleTable_Table3.SetTextToCell(row, col, theRow[col]);
						m_SimpleTable_Table3.SetCellForeColor(row, col, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
					}
					));

				}
			}

			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				m_SimpleTable_Table3.SelectCell(0, 0);
			}
			));
			// Chains on to table 4; this table's first-upload flag is cleared after the call.
			StartUploading_Table4();

			m_IsFirstUpload_Table3 = false;

		}
		
		private void TableDownloadEndedEvent_Table3(object sender, SimpleEvent_EventArgs e)
		{
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				m_SimpleTable_Table3.SelectCell(0, 0);
			}
			));
			// Continues the write chain with table 4.
			StartDownloading_Table4();
		}
		
		private void TableDataHandlingErrorEvent_Table3(object sender, SimpleEvent_EventArgs e)
		{
			// Same handling as table 1: a "row,col" message marks that cell red, then the chain
			// stops and the page is enabled and marked clean.
			char[] delimiterChars = { ',' };
			string[] splittedMessage = e.Message.Split(delimiterChars);

			if (splittedMessage.Length == 2)
			{
				int rowIndex;
				int colIndex;
				int.TryParse(splittedMessage[0], out rowIndex);
				int.TryParse(splittedMessage[1], out colIndex);

				this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
				{
					m_SimpleTable_Table3.SetCellForeColor(rowIndex, colIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
				}
				));
			}

			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				m_SimpleTable_Table3.SelectCell(0, 0);
				EnableControls(true);
			}
			));
			m_IsCanExitTool = true;
		}
		
		private void TableCellEndEditEventHandler_Table3(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			// Edits ending while the table is being cleared are ignored.
			if (m_SimpleTable_Table3.IsClearing == true)
			{
				return;
			}

			// A null tag means the edit start was never recorded, so no colouring is done.
			if (m_SimpleTable_Table3.GetCellTag(e.RowIndex, e.ColumnIndex) == null)
			{
				return;
			}

			// Changed value was entered
			m_SimpleTable_Table3.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Blue.A, Colors.Blue.R, Colors.Blue.G, Colors.Blue.B);

			string newStr = m_SimpleTable_Table3.GetTextFromCell(e.RowIndex, e.ColumnIndex);
			string tagStr = m_SimpleTable_Table3.GetCellTag(e.RowIndex, e.ColumnIndex) as string;

			// Goes back to black when the text matches the value saved at the start of the edit.
			if (tagStr == newStr)
			{
				m_SimpleTable_Table3.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
			}

			int intValue;
			double doubleValue;
			// Both columns must be greater than zero: column 0 as an integer and column 1 as a
			// number. So "0" turns red in either column.
			switch (e.ColumnIndex)
			{
				case 0:
					bool canConvert1 = Int32.TryParse(newStr, out intValue);
					if ((canConvert1 == false) || (intValue == 0) || (intValue < 0))
					{
						m_SimpleTable_Table3.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
					}
					break;
				case 1:
					bool canConvert2 = Double.TryParse(newStr, out doubleValue);
					if ((canConvert2 == false) || (doubleValue == 0) || (doubleValue < 0))
					{
						m_SimpleTable_Table3.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
					}
					break;
			}
		}
		
		private void TableCellBeginEditEventHandler_Table3(object sender, System.Windows.Forms.DataGridViewCellCancelEventArgs e)
		{
			if (m_SimpleTable_Table3.IsClearing == true)
			{
				return;
			}

			// Ignored until table 3's own load has run.
			if (m_IsFirstUpload_Table3 == true)
			{
				return; 
			}

			m_IsCanExitTool = false;
			
			// Start Editing
			m_SimpleTable_Table3.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Gray.A, Colors.Gray.R, Colors.Gray.G, Colors.Gray.B);
			// Saves the text from before the edit for the end-edit comparison.
			m_SimpleTable_Table3.SetCellTag(e.RowIndex, e.ColumnIndex, m_SimpleTable_Table3.GetTextFromCell(e.RowIndex, e.ColumnIndex));
		}

		/// <summary>
		/// Builds table 5, which pairs a reading column with a pressure column. Both columns hold
		/// plain integers with no scaling.
		/// </summary>
		private void InitPressureReading()
		{
			m_IsFirstUpload_Table5 = true;
			m_SimpleTable_Table5 = new SimpleTable();
			m_SimpleTable_Table5.SetCellEndEditHandler(TableCellEndEditEventHandler_Table5);
			m_SimpleTable_Table5.SetCellBeginEditHandler(TableCellBeginEditEventHandler_Table5);
			
			List<SimpleTableColumn> columnList = new List<SimpleTableColumn>();
			SimpleTableColumn col;
			
			col = new SimpleTableColumn();
			col.ColumnName = "PressRead";
			col.ColumnHeader = "Reading [mv]";
			col.IsCanResize = false;
			columnList.Add(col);
			
			col = new SimpleTableColumn();
			col.ColumnName = "PressValue";
			col.ColumnHeader = "Pressure [mbar]";
			col.IsCanResize = false;
			columnList.Add(col);
			
			m_SimpleTable_Table5.ColumnsList = columnList;
			m_SimpleTable_Table5.IsRowResizable = false;
			m_SimpleTable_Table5.NumberOfRows = 20;
			m_SimpleTable_Table5.IsRowHeaderVisible = false;
			m_SimpleTable_Table5.IsMultiSelectAllowed = false;
			
			for (int i = 0; i < m_SimpleTable_Table5.NumberOfColumns; ++i)
			{
				m_SimpleTable_Table5.SetColumnWidth(i, 80);
			}
			
			m_SimpleTable_Table5.IsAllowAddRow(false);
			m_SimpleTable_Table5.IsAllowDeleteRow(false);
			m_SimpleTable_Table5.SetTableTextAlignment(DataGridViewContentAlignment.MiddleRight);
			
			TABLE_PressureReading.Child = m_SimpleTable_Table5;
		}
		
		private void StartUploading_Table5()
		{
			List<string> tableNames = new List<string>();
			
			tableNames.Add("PressRead");
			tableNames.Add("PressValue");
			
			// Last upload of the load chain. Its end handler turns the controls back on.
			m_DataUploader = new TableDataUploader(tableNames, m_SimpleTable_Table5.NumberOfRows);
			m_DataUploader.UploadEndedEvent += TableUploadEndedEvent_Table5;
			m_DataUploader.ErrorEvent += TableDataHandlingErrorEvent_Table5;
			m_DataUploader.Start();
		}
		
		private void StartDownloading_Table5()
		{
			List<string> tableNames = new List<string>();
			
			tableNames.Add("PressRead");
			tableNames.Add("PressValue");
			
			m_DataDownloader = new TableDataDownloader(tableNames);
			m_DataDownloader.DownloadEndedEvent += TableDownloadEndedEvent_Table5;
			m_DataDownloader.ErrorEvent += TableDataHandlingErrorEvent_Table5;
			
			List<List<string>> tableData = null;
			// A synchronous Invoke reads the texts on the UI thread before the recolouring and the
			// send.
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				tableData = m_SimpleTable_Table5.GetTableTexts();
			}
			));
			
			for (int row = 0; row < m_SimpleTable_Table5.NumberOfRows; ++row)
			{
				System.Action action = null;
				for (int col = 0; col < m_SimpleTable_Table5.NumberOfColumns; ++col)
				{
					this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, action = new System.Action(() =>
					{
						m_SimpleTable_Table5.SetCellForeColor(row, col, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
					}
					));
				}
			}
			
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				m_SimpleTable_Table5.GetTableTexts();
			}
			));
			
			// This table has no factor column, so the texts are sent as typed.
			m_DataDownloader.Start(tableData);
		}
		
		/// <summary>
		/// Last link of the load chain. Besides filling the table, it turns the controls back on
		/// and marks the page clean.
		/// </summary>
		private void TableUploadEndedEvent_Table5(object sender, SimpleEvent_EventArgs e)
		{
			List<List<string>> tableData = m_DataUploader.TableData;
			for (int row = 0; row < tableData.Count; ++row)
			{
				List<string> theRow = tableData[row];
				System.Action action = null;
				for (int col = 0; col < theRow.Count; ++col)
				{
					this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, action = new System.Action(() =>
					{
						m_SimpleTable_Table5.SetCellEditMode(row, col, false);
						m_SimpleTable_Table5.SetTextToCell(row, col, theRow[col]);
						m_SimpleTable_Table5.SetCellForeColor(row, col, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
					}
					));
				}
			}

			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				m_SimpleTable_Table5.SelectCell(0, 0);
				EnableControls(true);
			}
			));
			m_IsCanExitTool = true;
			
			m_IsFirstUpload_Table5 = false;
			
		}
		
		/// <summary>
		/// Last link of the write chain. It turns the controls back on and marks the page clean,
		/// since all five tables have been sent.
		/// </summary>
		private void TableDownloadEndedEvent_Table5(object sender, SimpleEvent_EventArgs e)
		{
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				m_SimpleTable_Table5.SelectCell(0, 0);
				EnableControls(true);
			}
			));
			m_IsCanExitTool = true;
		}
		
		private void TableDataHandlingErrorEvent_Table5(object sender, SimpleEvent_EventArgs e)
		{
			// Same handling as the other tables: a "row,col" message marks that cell red, then the
			// page is enabled and marked clean.
			char[] delimiterChars = { ',' };
			string[] splittedMessage = e.Message.Split(delimiterChars);
			
			if (splittedMessage.Length == 2)
			{
				int rowIndex;
				int colIndex;
				int.TryParse(splittedMessage[0], out rowIndex);
				int.TryParse(splittedMessage[1], out colIndex);
				
				this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
				{
					m_SimpleTable_Table5.SetCellForeColor(rowIndex, colIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
				}
				));
			}
			
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				m_SimpleTable_Table5.SelectCell(0, 0);
				EnableControls(true);
			}
			));
			m_IsCanExitTool = true;
		}
		
		private void TableCellEndEditEventHandler_Table5(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			// Edits ending while the table is being cleared are ignored.
			if (m_SimpleTable_Table5.IsClearing == true)
			{
				return;
			}

			// A null tag means the edit start was never recorded, so no colouring is done.
			if (m_SimpleTable_Table5.GetCellTag(e.RowIndex, e.ColumnIndex) == null)
			{
				return;
			}
			
			// Changed value was entered
			m_SimpleTable_Table5.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Blue.A, Colors.Blue.R, Colors.Blue.G, Colors.Blue.B);
			
			string newStr = m_SimpleTable_Table5.GetTextFromCell(e.RowIndex, e.ColumnIndex);
			string tagStr = m_SimpleTable_Table5.GetCellTag(e.RowIndex, e.ColumnIndex) as string;
			
			// Goes back to black when the text matches the value saved at the start of the edit.
			if (tagStr == newStr)
			{
				m_SimpleTable_Table5.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
			}
			
			int intValue;
			bool canConvert;
			// Column 0 must be an integer of at least 0; column 1 may be any integer.
			switch (e.ColumnIndex)
			{
				case 0:
					canConvert = Int32.TryParse(newStr, out intValue);
					if ((canConvert == false) || (intValue < 0))
					{
						m_SimpleTable_Table5.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
					}
					break;
				case 1:
					bool canConvert1 = Int32.TryParse(newStr, out intValue);
					if ((canConvert1 == false))
					{
						m_SimpleTable_Table5.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
					}
					break;
			}
		}
		
		private void TableCellBeginEditEventHandler_Table5(object sender, System.Windows.Forms.DataGridViewCellCancelEventArgs e)
		{
			if (m_SimpleTable_Table5.IsClearing == true)
			{
				return;
			}

			// Ignored until table 5's own load has run.
			if (m_IsFirstUpload_Table5 == true)
			{
				return; 
			}

			m_IsCanExitTool = false;
			
			// Start Editing
			m_SimpleTable_Table5.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Gray.A, Colors.Gray.R, Colors.Gray.G, Colors.Gray.B);
			// Saves the text from before the edit for the end-edit comparison.
			m_SimpleTable_Table5.SetCellTag(e.RowIndex, e.ColumnIndex, m_SimpleTable_Table5.GetTextFromCell(e.RowIndex, e.ColumnIndex));
		}

		/// <summary>
		/// Builds table 2, the only three-column table: a Vin column followed by two factor
		/// columns, both scaled by 65536.
		/// </summary>
		private void InitInjectionPulseWidthCorrectionFactor_2()
		{
			m_IsFirstUpload_Table1 = true;
			m_SimpleTable_Table2 = new SimpleTable();
			m_SimpleTable_Table2.SetCellEndEditHandler(TableCellEndEditEventHandler_Table2);
			m_SimpleTable_Table2.SetCellBeginEditHandler(TableCellBeginEditEventHandler_Table2);
			
			List<SimpleTableColumn> columnList = new List<SimpleTableColumn>();
			SimpleTableColumn col;
			
			col = new SimpleTableColumn();
			col.ColumnName = "VinTable";
			col.ColumnHeader = "Vin [mv]";
			col.IsCanResize = false;
			columnList.Add(col);

			col = new SimpleTableColumn();
			col.ColumnName = "IgnitVInFact";
			col.ColumnHeader = "Ignit. Factor";
			col.IsCanResize = false;
			columnList.Add(col);

			col = new SimpleTableColumn();
			col.ColumnName = "VinFact";
			col.ColumnHeader = "Inj. Factor";
			col.IsCanResize = false;
			columnList.Add(col);
			
			m_SimpleTable_Table2.ColumnsList = columnList;
			m_SimpleTable_Table2.IsRowResizable = false;
			m_SimpleTable_Table2.NumberOfRows = 20;
			m_SimpleTable_Table2.IsRowHeaderVisible = false;
			m_SimpleTable_Table2.IsMultiSelectAllowed = false;
			
			for (int i = 0; i < m_SimpleTable_Table2.NumberOfColumns; ++i)
			{
				m_SimpleTable_Table2.SetColumnWidth(i, 80);
			}
			
			m_SimpleTable_Table2.IsAllowAddRow(false);
			m_SimpleTable_Table2.IsAllowDeleteRow(false);
			m_SimpleTable_Table2.SetTableTextAlignment(DataGridViewContentAlignment.MiddleRight);

			TABLE_InjectionPulseWidthCorrectionFactor_2.Child = m_SimpleTable_Table2;
		}

		private void StartUploading_Table2()
		{
			List<string> tableNames = new List<string>();
			
			tableNames.Add("VinTable");
			tableNames.Add("IgnitVInFact");
			tableNames.Add("VinFact");
			
			// Requests all three columns for NumberOfRows rows. TableUploadEndedEvent_Table2 or
			// TableDataHandlingErrorEvent_Table2 receives the outcome.
			m_DataUploader = new TableDataUploader(tableNames, m_SimpleTable_Table2.NumberOfRows);
			m_DataUploader.UploadEndedEvent += TableUploadEndedEvent_Table2;
			m_DataUploader.ErrorEvent += TableDataHandlingErrorEvent_Table2;
			m_DataUploader.Start();
		}

		private void StartDownloading_Table2()
		{
			List<string> tableNames = new List<string>();

			tableNames.Add("VinTable");
			tableNames.Add("IgnitVInFact");
			tableNames.Add("VinFact");

			m_DataDownloader = new TableDataDownloader(tableNames);
			m_DataDownloader.DownloadEndedEvent += TableDownloadEndedEvent_Table2;
			m_DataDownloader.ErrorEvent += TableDataHandlingErrorEvent_Table2;

			List<List<string>> tableData = null;
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				tableData = m_SimpleTable_Table2.GetTableTexts();
			}
			));
			// Both factor columns, 1 and 2, are converted to raw fixed-point values; the Vin
			// column is sent as typed.
			ScaleFactorColumnsToRaw(tableData, 1, 2);
			
			for (int row = 0; row < m_SimpleTable_Table2.NumberOfRows; ++row)
			{
				System.Action action = null;
				for (int col = 0; col < m_SimpleTable_Table2.NumberOfColumns; ++col)
				{
					this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, action = new System.Action(() =>
					{
						m_SimpleTable_Table2.SetCellForeColor(row, col, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
					}
					));
				}
			}

			m_DataDownloader.Start(tableData);
		}

		private void TableUploadEndedEvent_Table2(object sender, SimpleEvent_EventArgs e)
		{
			// Must be read before StartUploading_Table3 replaces m_DataUploader.
			List<List<string>> tableData = m_DataUploader.TableData;
			double input;
			
			for (int row = 0; row < tableData.Count; ++row)
			{
				List<string> theRow = tableData[row];
				System.Action action = null;
				for (int col = 0; col < theRow.Count; ++col)
				{
					// Both factor columns are shown as decimals; for example, a raw 32768 becomes
					// "0.500".
					if (col == 1 || col == 2)
					{
						double.TryParse(theRow[col], out input);
						input /= 65536.0;
						theRow[col] = input.ToString("F03");
					}
					
					this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, action = new System.Action(() =>
					{
						m_SimpleTable_Table2.SetCellEditMode(row, col, false);
						m_SimpleTable_Table2.SetTextToCell(row, col, theRow[col]);
						m_SimpleTable_Table2.SetCellForeColor(row, col, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
					}
					));

				}
			}

			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				m_SimpleTable_Table2.SelectCell(0, 0);
			}
			));
			// Chains on to table 3; this table's first-upload flag is cleared after the call.
			StartUploading_Table3();

			m_IsFirstUpload_Table2 = false;

		}
		
		private void TableDownloadEndedEvent_Table2(object sender, SimpleEvent_EventArgs e)
		{
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				m_SimpleTable_Table2.SelectCell(0, 0);
			}
			));
			// Continues the write chain with table 3.
			StartDownloading_Table3();
		}
		
		private void TableDataHandlingErrorEvent_Table2(object sender, SimpleEvent_EventArgs e)
		{
			// Same handling as table 1: a "row,col" message marks that cell red, then the chain
			// stops and the page is enabled and marked clean.
			char[] delimiterChars = { ',' };
			string[] splittedMessage = e.Message.Split(delimiterChars);

			if (splittedMessage.Length == 2)
			{
				int rowIndex;
				int colIndex;
				int.TryParse(splittedMessage[0], out rowIndex);
				int.TryParse(splittedMessage[1], out colIndex);

				this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
				{
					m_SimpleTable_Table2.SetCellForeColor(rowIndex, colIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
				}
				));
			}

			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				m_SimpleTable_Table2.SelectCell(0, 0);
				EnableControls(true);
			}
			));
			m_IsCanExitTool = true;
		}
		
		private void TableCellEndEditEventHandler_Table2(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			// Edits ending while the table is being cleared are ignored.
			if (m_SimpleTable_Table2.IsClearing == true)
			{
				return;
			}

			// A null tag means the edit start was never recorded, so no colouring is done.
			if (m_SimpleTable_Table2.GetCellTag(e.RowIndex, e.ColumnIndex) == null)
			{
				return;
			}

			// Changed value was entered
			m_SimpleTable_Table2.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Blue.A, Colors.Blue.R, Colors.Blue.G, Colors.Blue.B);

			string newStr = m_SimpleTable_Table2.GetTextFromCell(e.RowIndex, e.ColumnIndex);
			string tagStr = m_SimpleTable_Table2.GetCellTag(e.RowIndex, e.ColumnIndex) as string;

			// Goes back to black when the text matches the value saved at the start of the edit.
			if (tagStr == newStr)
			{
				m_SimpleTable_Table2.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
			}

			int intValue;
			double doubleValue;
			// Column 0 must be an integer greater than zero. Both factor columns must be numbers
			// greater than zero, so "0.000" turns red.
			switch (e.ColumnIndex)
			{
				case 0:
					bool canConvert1 = Int32.TryParse(newStr, out intValue);
					if ((canConvert1 == false) || (intValue == 0) || (intValue < 0))
					{
						m_SimpleTable_Table2.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
					}
					break;
				case 1:
				case 2:
					bool canConvert2 = Double.TryParse(newStr, out doubleValue);
					if ((canConvert2 == false) || (doubleValue == 0) || (doubleValue < 0))
					{
						m_SimpleTable_Table2.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
					}
					break;
			}
		}
		
		private void TableCellBeginEditEventHandler_Table2(object sender, System.Windows.Forms.DataGridViewCellCancelEventArgs e)
		{
			if (m_SimpleTable_Table2.IsClearing == true)
			{
				return;
			}

			// Ignored while this table's first-upload flag is true.
			if (m_IsFirstUpload_Table2 == true)
			{
				return; 
			}

			m_IsCanExitTool = false;
			
			// Start Editing
			m_SimpleTable_Table2.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Gray.A, Colors.Gray.R, Colors.Gray.G, Colors.Gray.B);
			// Saves the text from before the edit for the end-edit comparison.
			m_SimpleTable_Table2.SetCellTag(e.RowIndex, e.ColumnIndex, m_SimpleTable_Table2.GetTextFromCell(e.RowIndex, e.ColumnIndex));
		}
	}
}
