/*
 * A WPF user control that shows an encoder error-mapping table and exchanges its values with a
 * controller, one command at a time. InitTable builds a SimpleTable with a read-only first column
 * of first-encoder position labels, then either one error column or one column per second-encoder
 * position. StartUploading queries every value cell and StartDownloading writes every value cell,
 * through the shared m_CommandsList and m_CommandsListIndex. Each reply handled by MessageReceived
 * advances the index and calls SendNextMessage, which sends the next command or raises the
 * matching end event once the list is done. Value cells map to MapTable indices in column-major
 * order, and the commands, tooltips, GetMapTable and SetMapTable all use that order. The edit
 * handlers colour cells and clear m_IsCanExitTool, which backs IsCanExitPage and IsDataChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using GeneralServicesForTools;
using System.Windows.Forms;
using IxveDor;
using UIDataControlsInteractionWithController;
using SelneNia;
using BraroFen;
using System.Windows;
using Communication;

namespace FeedbackLib
{
    /// <summary>
    /// Interaction logic for ErrorMapping_Table.xaml
    /// </summary>
    public partial class ErrorMapping_Table : System.Windows.Controls.UserControl
    {
        #region public event

        /// <summary>
        /// Raised when every query in an upload sequence has had a non-error reply, or at once when
        /// StartUploading finds no table.
        /// </summary>
        public event SimpleEvent UploadEndedEvent;
        /// <summary>
        /// Raised when every write command in a download sequence has had a non-error reply, or at
        /// once when StartDownloading finds no table.
        /// </summary>
        public event SimpleEvent DownloadEndedEvent;
        /// <summary>
        /// Carries the controller's reply text when that reply contains "ERR"; the command index is
        /// not advanced, so the sequence stops and neither end event fires.
        /// </summary>
        public event SimpleEvent ErrorEvent;

        #endregion

        #region private members

        /// <summary>
        /// Put before each position number in the column-0 row labels; FindRowIndexRange cuts this
        /// many characters off a label and parses the rest, so a label must be this prefix followed
        /// directly by the number.
        /// </summary>
        private const string TABLE_ROW_HEADER_INIT = "1st Enc.= ";
        /// <summary>
        /// Put before each second-encoder position in the column headers; SetTextToRange checks for
        /// it in column 1's header to tell a 2D table from a 1D one.
        /// </summary>
        private const string TABLE_COLUMN_HEADER_INIT = "2nd Enc.= ";

        #endregion

        #region public members

        /// <summary>
        /// Builds one query per value cell, starting at startIndex, then sends only the first;
        /// every later query is sent from MessageReceived after the previous reply arrives.
        /// </summary>
        public void StartUploading(int startIndex)
        {
            if (m_SimpleTable == null)
            {
                //empty table
                if (UploadEndedEvent != null)
                {
                    UploadEndedEvent(this, new SimpleEvent_EventArgs());
                }
                return;
            }
            // MessageReceived reads this flag to decide whether replies are written into cells,
            // and SendNextMessage reads it to pick the end event.
            m_IsUploading = true;
            // Column 0 holds the labels, so it is left out of the count; e.g. 4 rows and 3 columns
            // give 4 × 2 = 8 queries, MapTable[startIndex] to MapTable[startIndex + 7].
            int numberOfItemsInMessage = m_SimpleTable.NumberOfRows * (m_SimpleTable.NumberOfColumns - 1);
            m_StartIndex = startIndex;
            m_CommandsList = new List<string>();
            for (int i = startIndex; i < numberOfItemsInMessage + startIndex; i++)
            {
                // The axis prefix is added at send time in SendNextMessage, not here.
                string command = "MapTable[" + i.ToString() + "]\r";
                m_CommandsList.Add(command);
            }

            // Resetting the index restarts the reply-driven chain from the first command.
            m_CommandsListIndex = 0;
            SendNextMessage();
        }

        /// <summary>
        /// Builds one assignment per value cell from the cell's current text, then sends the first;
        /// the rest follow one per reply, as in uploading.
        /// </summary>
        public void StartDownloading(int startIndex)
        {
            if (m_SimpleTable == null)
            {
                //empty table
                if (DownloadEndedEvent != null)
                {
                    DownloadEndedEvent(this, new SimpleEvent_EventArgs());
                }
                return;
            }
            m_IsUploading = false;
            m_CommandsList = new List<string>();
            m_StartIndex = startIndex;
            int ind = startIndex;
            // Columns are the outer loop, so cell (i, j) gets index startIndex + (j - 1) × rows +
            // i; e.g. 4 rows and startIndex 100 put cell (1, 2) at MapTable[105].
            for (int j = 1; j < m_SimpleTable.NumberOfColumns; j++)
            {
                for (int i = 0; i < m_SimpleTable.NumberOfRows; i++)
                {
                    // Any open edit on the cell is closed before its text is read.
                    if (m_SimpleTable.IsInEditMode(i, j))
                    {
                        m_SimpleTable.SetCellEditMode(i, j, false); //end edit mode if needed
                    }
                    // Resetting the foreground to black clears the gray, blue or red edit colours
                    // from earlier edits.
                    m_SimpleTable.SetCellForeColor(i, j, (int)System.Windows.Media.Colors.Black.A, (int)System.Windows.Media.Colors.Black.R, 
                                                   (int)System.Windows.Media.Colors.Black.G, (int)System.Windows.Media.Colors.Black.B);
                    // The cell text goes into the command unparsed, so whatever the cell shows is
                    // what is sent.
                    string command = "MapTable[" + ind.ToString() + "] = " + m_SimpleTable.GetTextFromCell(i, j) + "\r";
                    ind++;
                    m_CommandsList.Add(command);
                }
            }

            m_CommandsListIndex = 0;
            SendNextMessage();
        }

        /// <summary>
        /// Sends m_CommandsList[m_CommandsListIndex], or finishes the sequence once the index has
        /// passed the last command.
        /// </summary>
        private void SendNextMessage()
        {
            if (m_CommandsListIndex >= m_CommandsList.Count)
            {
                // From here on the edit handlers stop ignoring edits, whether the finished
                // sequence was an upload or a download.
                m_IsFirstUpload = false;
                //termination event
                if (m_IsUploading && UploadEndedEvent != null)
                {
                    UploadEndedEvent(this, new SimpleEvent_EventArgs());
                }
                else if (!m_IsUploading && DownloadEndedEvent != null)
                {
                    DownloadEndedEvent(this, new SimpleEvent_EventArgs());
                }
                return;
            }
            DalvaTroCommunicator com = DalvaTroCommunicator.Instance;
            ulong commId = m_CommunicatorId;
            Communication.CommHandler handler = Communication.ConnHandlerList.Instance.GetConnection(Communication.ConnHandlerList.Instance.CurrentConnectionIndex);
            // With no current connection nothing is sent and no end event is raised, so the
            // sequence stays stopped at this index.
            if (handler == null)
            {
                return;
            }
            // Each command is sent with the axis string in front of it, using the id returned when
            // the constructor registered with the communicator.
            com.Send(commId, m_Axis + m_CommandsList[m_CommandsListIndex], handler, 3500);
        }

        /// <summary>
        /// Callback registered in the constructor; event types other than MessageReceived are
        /// ignored.
        /// </summary>
        private void DalvaTroCommunicatorEvent(Object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    MessageReceived(e);
                    break;
            }
        }

        private void MessageReceived(DalvaTroCommunicatorEventArgs e)
        {
            // Any reply containing "ERR" ends the chain here: the error goes to the shared error
            // handler and ErrorEvent, and no further command is sent.
            if (e.MessageFromController.Contains("ERR"))
            {
                UIDataControlsInteractionWithController.Services services = new UIDataControlsInteractionWithController.Services();
                services.HandlerErrorFromController(e, (System.Windows.Controls.Control)null);
                if (ErrorEvent != null)
                {
                    ErrorEvent(this, new SimpleEvent_EventArgs(e.MessageFromController));
                }
                return;
            }
            // Replies to download commands are not parsed; only the index advances.
            if (m_IsUploading)
            {
                int number;
                int itemIndex = m_CommandsListIndex;
                // The reply belongs to the command at m_CommandsListIndex, so the column-major
                // order is reversed here; e.g. with 4 rows, index 6 gives columnOffset 1, col 2,
                // row 2.
                int columnOffset = itemIndex / m_SimpleTable.NumberOfRows;
                int col = columnOffset + 1;
                int row = itemIndex - columnOffset * m_SimpleTable.NumberOfRows;
                // Carriage returns and '>' are trimmed from both ends; if the rest is not an
                // integer, TryParse leaves number at 0 and the cell shows "0".
                string answer = e.MessageFromController.Trim(new char[] { '\r', '>' });
                int.TryParse(answer, out number);
                // The cell write runs through the control's Dispatcher, which executes it on the
                // control's UI thread.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate
                    {
                        m_SimpleTable.SetTextToCell(row, col, number.ToString());
                    }));
            }
            // Advancing only after a reply arrives is what keeps at most one command outstanding.
            m_CommandsListIndex++;
            SendNextMessage();
        }

        /// <summary>
        /// Writes ValueToFill into every value cell whose row label position, and in 2D also column
        /// header position, lies in the given ranges. It expects InitTable to have run and the
        /// positions to rise along the rows and columns.
        /// </summary>
        public void SetTextToRange(int firstEncoderStart, int firstEncoderEnd, int secondEncoderStart, int secondEncoderEnd, int ValueToFill)
        {
            //validate input:
            int start_1, end_1;
            //check in table that all visible 1'st encoder readings are within the range [start, end]
            FindRowIndexRange(firstEncoderStart, firstEncoderEnd, out start_1, out end_1);

            string firstHeader = m_SimpleTable.GetColumnHeader(1);
            // In a 1D table the single error column's header does not carry the second-encoder
            // prefix, so this is false.
            bool hasSecondEncoder = firstHeader.Contains(TABLE_COLUMN_HEADER_INIT);
            int start_2 = -1, end_2 = -1;
            if (hasSecondEncoder)
            {
                //check in table that all visible 2'nd encoder readings are within the range [start, end]
                FindColumnIndexRange(secondEncoderStart, secondEncoderEnd, out start_2, out end_2);
            }

            // FindRowIndexRange leaves end_1 at -1 when no labelled row is at or below
            // firstEncoderEnd; in that case an error dialog is shown and nothing is written.
            if (start_1 < 0 || end_1 < 0)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(37), 
                                                            MessBoxShowData.Instance.GetDataDescriptionByCode(120), EDialogTheme.ERROR);
                return;
            }
            if (hasSecondEncoder)
            {
                if (start_2 < 0 || end_2 < 0)
                {
                    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(37), 
                                                                MessBoxShowData.Instance.GetDataDescriptionByCode(121), EDialogTheme.ERROR);
                    return;
                }
            }

            //select all cells to edit
            if (start_1 > 0)
            {
                // Selects a value cell in column 1 before filling: row 0 when the fill starts
                // after row 0, otherwise row 1.
                m_SimpleTable.SelectCell(0, 1);//select first row
            }
            else
            {
                m_SimpleTable.SelectCell(1, 1);//select second row
            }
            // E.g. labels 0, 51200 and 102400 with range [1000, 110000] give start_1 1 and end_1
            // 2, so rows 1 and 2 are filled; if start_1 > end_1 the loop writes nothing.
            for (int row = start_1; row <= end_1; row++)
            {
                if (hasSecondEncoder)
                {
                    for (int col = start_2; col <= end_2; col++)
                    {
                        m_SimpleTable.SetTextToCell(row, col, ValueToFill.ToString());
                    }
                }
                else
                {
                    m_SimpleTable.SetTextToCell(row, 1, ValueToFill.ToString());
                }
            }
        }

        //find encoder rows indicies that are visible and within range of [firstEncoderStart, firstEncoderEnd]
        private void FindRowIndexRange(int firstEncoderStart, int firstEncoderEnd, out int firstEncoderStartIndex, out int firstEncoderEndIndex)
        {
            // The start stays at row 0 unless a label lies below the range, and the end stays -1
            // until some label is at or below the upper bound.
            firstEncoderStartIndex = 0;
            firstEncoderEndIndex = -1;
            for (int i = 0; i < m_SimpleTable.NumberOfRows; i++)//iterate on rows
            {
                string rowHeader = m_SimpleTable.GetTextFromCell(i, 0);
                if (rowHeader == null || rowHeader == "")
                {
                    continue;
                }

                int indInName = rowHeader.IndexOf(TABLE_ROW_HEADER_INIT);
                if (indInName >= 0)// a row which shows an encoder reading position
                {
                    // The number is taken from right after the prefix, which matches how
                    // InitRowsFor1stEncoder builds the labels.
                    string strPos = rowHeader.Substring(TABLE_ROW_HEADER_INIT.Length);

                    int encoderPosVal = 0;
                    try
                    {
                        encoderPosVal = UIDataControlsInteractionWithController.Services.GetIntNumber(strPos, "Value of cell[" + i.ToString() + ", 0]");
                    }
                    catch //strPos is empty
                    {
                        // A label that fails to parse stops the whole scan, so the indices found
                        // so far are kept.
                        break;
                    }
                    //the following can occur only in ascending mode:
                    //            -  first one of the 4 positions (position[0]) is smaller then firstEncoderStart
                    //            -  last one of the 4 positions (position[3]) is bigger then firstEncoderEnd
                    if (encoderPosVal < firstEncoderStart)
                    { firstEncoderStartIndex = i + 1; }

                    // With rising positions, the start ends up one past the last row below the
                    // range and the end on the last row not above it.
                    if (encoderPosVal <= firstEncoderEnd)
                    {
                        firstEncoderEndIndex = i;
                    }
                }
            }
        }
        //find encoder columns indicies that are visible and within range of [secondEncoderStart, secondEncoderEnd]
        private void FindColumnIndexRange(int secondEncoderStart, int secondEncoderEnd, out int secondEncoderStartIndex, out int secondEncoderEndIndex)
        {
            // Index 0 is the label column, so a start still at 0 after the scan is moved to 1 at
            // the end; an end left at 0 makes the fill loop empty.
            secondEncoderStartIndex = 0;
            secondEncoderEndIndex = 0;
            // Same rule as FindRowIndexRange, but over column headers from column 1 on.
            for (int j = 1; j < m_SimpleTable.NumberOfColumns; j++)
            {
                string collHeader = m_SimpleTable.GetColumnHeader(j);
                if (collHeader == null || collHeader == "")
                {
                    continue;
                }

                int indInName = collHeader.IndexOf(TABLE_COLUMN_HEADER_INIT);
                if (indInName >= 0)// a column which shows an second encoder reading position
                {
                    string strPos = collHeader.Substring(TABLE_COLUMN_HEADER_INIT.Length);
                    int colHeader = 0;
                    try
                    {
                        colHeader = UIDataControlsInteractionWithController.Services.GetIntNumber(strPos, "header of column[" + j.ToString() + "]");
                    }
                    catch //strPos is empty
                    {
                        // Returning here skips the adjustment below, so the start can stay at 0.
                        return;
                    }

                    //the following can occur only in ascending mode:
                    //            -  first one of the 4 positions in second encoder is smaller then secondEncoderStart
                    //            -  last one of the 4 positions in second encoder is bigger then secondEncoderEnd
                    if (colHeader < secondEncoderStart)
                    { secondEncoderStartIndex = j + 1; }

                    if (colHeader <= secondEncoderEnd)
                    {
                        secondEncoderEndIndex = j;
                    }
                }
            }
            // No header lay below secondEncoderStart, so the fill begins at the first value
            // column, 1.
            if (secondEncoderStartIndex == 0)//second column in the table is the first coding position
            {
                secondEncoderStartIndex = secondEncoderStartIndex + 1;
            }
        }

        #endregion

        #region ctor
        /// <summary>
        /// Registers with the communicator singleton, which writes this control's id into
        /// m_CommunicatorId for later Send calls.
        /// </summary>
        public ErrorMapping_Table()
        {
            InitializeComponent();
            // Until the first command sequence finishes, the edit handlers ignore cell edits.
            m_IsFirstUpload = true;
            // The control starts with no unsaved edits.
            m_IsCanExitTool = true;
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
        }
        #endregion

        #region global interface functions
	    public void Connect()
	    {       
	    }

	    public void Disconnect( bool isCommunicationError = false)
        {            
	    }

	    /// <summary>
	    /// True while no edit has started since the last reset; IsDataChanged returns the opposite.
	    /// </summary>
	    public bool IsCanExitPage()
	    {
            return m_IsCanExitTool;
	    }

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

	    public void ViewChanged(string newView)
	    {
	    }
	    public bool CynevexWindoDoHandleCommunicationError()
	    {
		    return true;
	    }
	    public void KillAll()
	    {        
	    }
        #endregion

        #region private functions

        private void InitCommandList()
        {
        }

        /// <summary>
        /// Builds a new SimpleTable each call and makes it the content of TABLE_ErrorMapping; the
        /// startIndex and axis stored here are reused by tooltips, commands and SetMapTable.
        /// </summary>
        public void InitTable(int startIndex, int startPosition_1, int tableLength_1, int positionGap_1, int startPosition_2, int tableLength_2, int positionGap_2, string axis)
        {
            m_StartIndex = startIndex;
            m_Axis = axis;
            m_SimpleTable = new SimpleTable();
            // These handlers drive the edit colours and the unsaved-data flag.
            m_SimpleTable.SetCellEndEditHandler(TableCellEndEditEventHandler);
            m_SimpleTable.SetCellBeginEditHandler(TableCellBeginEditEventHandler);
            List<SimpleTableColumn> columns = new List<SimpleTableColumn>();
            SimpleTableColumn stc = new SimpleTableColumn();
            stc.ColumnName = "FeedbackReadings";
            stc.ColumnHeader = "反馈位置";
            stc.IsCanResize = false;
            stc.ColumnBackground = System.Drawing.Color.SkyBlue;
            // Column 0 only shows the first-encoder position labels, so it cannot be edited.
            stc.IsReadOnly = true;
            columns.Add(stc) ;
            // A second-encoder length of 0 means a 1D table with a single error column.
            if (tableLength_2 == 0)
            {
                stc = new SimpleTableColumn();
                stc.ColumnName = "Error";
                stc.ColumnHeader = "误差值 [counts]";
                stc.IsCanResize = false;
                columns.Add(stc);
            }
            else
            {
                InitColumnsFor2ndEncoder(startPosition_2, tableLength_2, positionGap_2, ref columns);
            }
            m_SimpleTable.ColumnsList = columns;

            m_SimpleTable.IsRowResizable = false;
            // The rows must exist before InitRowsFor1stEncoder and SetTableToolTips write into
            // them further down.
            m_SimpleTable.NumberOfRows = tableLength_1;
            m_SimpleTable.IsRowHeaderVisible = false;
            m_SimpleTable.IsMultiSelectAllowed = false;
            m_SimpleTable.IsAllowAddRow(false);
            m_SimpleTable.IsAllowDeleteRow(false);
            m_SimpleTable.IsColumnFrozen(0, true);
            m_SimpleTable.SetHeaderBackgroundColor(System.Drawing.Color.SkyBlue);

            m_SimpleTable.SetTableTextAlignment(DataGridViewContentAlignment.MiddleRight);

            for (int i = 0; i < m_SimpleTable.NumberOfColumns; i++)
            {
                m_SimpleTable.SetColumnWidth(i, 150);
            }
            // The selected-cell colour is parsed from a colour string in the application settings.
            System.Windows.Media.Color clr = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(SelneNia.Properties.Settings.Default.CLR_MainTop1);
            m_SimpleTable.SetSelectedCellBackgroundColor(clr.A, clr.R, clr.G, clr.B);
            InitRowsFor1stEncoder(startPosition_1, tableLength_1, positionGap_1);
            SetTableToolTips();

            // The table is shown only once it is fully built.
            TABLE_ErrorMapping.Child = m_SimpleTable;
        }

        /// <summary>
        /// Numbers tooltips in the same column-major order as StartDownloading, so each value
        /// cell's tooltip names the MapTable index its value goes to.
        /// </summary>
        private void SetTableToolTips()
        {
            int ind = m_StartIndex;
            for (int j = 1; j < m_SimpleTable.NumberOfColumns; j++)
            {
                for (int i = 0; i < m_SimpleTable.NumberOfRows; i++)
                {
                    m_SimpleTable.SetCellToolTip(i, j, "MapTable[" + ind.ToString() + "]; Error value, in [counts] at the location defined by the table entry (or entries for 2D mapping)");
                    ind++;
                }
            }

        }

        /// <summary>
        /// Adds one column per second-encoder position; e.g. start 0, gap 100 and length 3 give
        /// headers with 0, 100 and 200 after the prefix.
        /// </summary>
        private void InitColumnsFor2ndEncoder(int startPosition_2, int tableLength_2, int positionGap_2, ref List<SimpleTableColumn> columnsList)
        {
            int arrayPosCounter = startPosition_2;
            for (int i = 0; i < tableLength_2; i++)
            {
                string headerName = TABLE_COLUMN_HEADER_INIT + arrayPosCounter;
                SimpleTableColumn stc = new SimpleTableColumn();
                stc.ColumnName = "2ndEnc_" + i.ToString();
                stc.ColumnHeader = headerName;
                stc.IsCanResize = false;
                columnsList.Add(stc);
                arrayPosCounter += positionGap_2;
            }
        }

        private void InitRowsFor1stEncoder(int startPosition_1, int tableLength_1, int positionGap_1)
        {
            //table example:       position[0];   error[counts] 
            // -  row1:          1st Enc.= 0;	    Error value, in [counts] at the location defined by the table entry (or entries for 2D mapping)
            // -  row2:          1st Enc.= 51200;	Error value, in [counts] at the location defined by the table entry (or entries for 2D mapping)
            // -  row3:          1st Enc.= 102400;	Error value, in [counts] at the location defined by the table entry (or entries for 2D mapping)
            // -  ...
            // -  (non 2D mapping row_tableLength_1:          1st Enc.= 25600000;    Error value, in [counts] at the location defined by the table entry (or entries for 2D mapping)

            int arrayPosCounter = startPosition_1;
            for (int i = 0; i < tableLength_1; i++)
            {
                // Labels are written as cell text in column 0 because row headers are hidden;
                // FindRowIndexRange parses them back.
                string rowHeaderName = TABLE_ROW_HEADER_INIT + arrayPosCounter;
                m_SimpleTable.SetTextToCell(i, 0, rowHeaderName);
                arrayPosCounter += positionGap_1;
            }
        }

	    /// <summary>
	    /// A key press in the table counts as unsaved data.
	    /// </summary>
	    private void TableKeyUpEvent( Object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
	    {
		    m_IsCanExitTool = false;
	    }

        private void TableDataHandlingErrorEvent(Object sender, SimpleEvent_EventArgs e)
        {
            // The message is expected as "row,col"; any other shape skips the colouring, and a
            // part that fails to parse becomes 0.
            string[] cellPos = e.Message.Split(new char[] { ',' });
            if (cellPos.Length == 2)
            {
                int rowIndex, colIndex;
                int.TryParse(cellPos[0], out rowIndex);
                int.TryParse(cellPos[1], out colIndex);
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate
                    {
                        //red color for wrong entry
                        m_SimpleTable.SetCellForeColor(rowIndex, colIndex, (int)System.Windows.Media.Colors.Red.A, (int)System.Windows.Media.Colors.Red.R, (int)System.Windows.Media.Colors.Red.G, (int)System.Windows.Media.Colors.Red.B);
                    }));
                
            }
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate
                    {
                        // Selecting cell (0, 0) moves the selection onto the read-only label
                        // column.
                        m_SimpleTable.SelectCell(0, 0);
                    }));

            // After this the control again reports that it can exit with no unsaved data.
            m_IsCanExitTool = true;
        }

	    #region EventHandler
        /// <summary>
        /// Colours a cell after an edit ends by comparing its text with the text saved in its tag
        /// by TableCellBeginEditEventHandler.
        /// </summary>
        private void TableCellEndEditEventHandler(Object sender,DataGridViewCellEventArgs e)
        {
            if (m_SimpleTable.IsClearing)
            {
                return;
            }
            // Edits before the first completed transfer are not coloured.
            if (m_IsFirstUpload) //the cells will cleared from the gui, first time uploads from controller do not count
            {
                return;
            }
            // A missing tag means the edit did not start through the begin-edit handler, so there
            // is nothing to compare.
            if(m_SimpleTable.GetCellTag(e.RowIndex, e.ColumnIndex) == null)
            {
                return;
            }
            //color cell to blue
            m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, (int)System.Windows.Media.Colors.Blue.A, (int)System.Windows.Media.Colors.Blue.R, (int)System.Windows.Media.Colors.Blue.G, (int)System.Windows.Media.Colors.Blue.B);
            // Despite the names, cellTag holds the cell's current text and cellVal holds the text
            // saved when the edit began.
            string cellTag = m_SimpleTable.GetTextFromCell(e.RowIndex, e.ColumnIndex);
            string cellVal = m_SimpleTable.GetCellTag(e.RowIndex, e.ColumnIndex) as string;
            if(cellVal == cellTag)
            { 
                //no text changed, return to former cell color
                m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, (int)System.Windows.Media.Colors.Black.A, (int)System.Windows.Media.Colors.Black.R, (int)System.Windows.Media.Colors.Black.G, (int)System.Windows.Media.Colors.Black.B);
            }
            int temp;
            // The integer check runs even when the text is unchanged, so a non-number such as
            // "12a" ends up red rather than blue or black.
            bool isNumber = int.TryParse(cellTag, out temp);
            if (!isNumber)
            {
                //red color for wrong entry
                m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, (int)System.Windows.Media.Colors.Red.A, (int)System.Windows.Media.Colors.Red.R, (int)System.Windows.Media.Colors.Red.G, (int)System.Windows.Media.Colors.Red.B);
            }
        }

        /// <summary>
        /// Saves the cell's text into its tag so the end-edit handler can tell whether it changed.
        /// </summary>
        private void TableCellBeginEditEventHandler(Object sender,DataGridViewCellCancelEventArgs e)
        {
            if (m_SimpleTable.IsClearing)
            {
                return;
            }
            if (m_IsFirstUpload) //the cells will cleared from the gui, first time uploads from controller do not count
            {
                return;
            }
            // Starting an edit marks the page as having unsaved data.
            m_IsCanExitTool = false;
            //color cell to gray
            m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, (int)System.Windows.Media.Colors.Gray.A, (int)System.Windows.Media.Colors.Gray.R, (int)System.Windows.Media.Colors.Gray.G, (int)System.Windows.Media.Colors.Gray.B);
            m_SimpleTable.SetCellTag(e.RowIndex, e.ColumnIndex, m_SimpleTable.GetTextFromCell(e.RowIndex, e.ColumnIndex));
        }
        #endregion
        #endregion

        #region public members

        /// <summary>
        /// Removes all rows and columns but keeps the table object, so later calls still find a
        /// table.
        /// </summary>
        public void Clear()
        {
            if (m_SimpleTable == null)
            {
                return;
            }
            m_SimpleTable.DeleteAllRow();
            m_SimpleTable.DeleteAllColumns();
        }

        /// <summary>
        /// Lists the values in column-major order, each followed by "\r\n", which is the order
        /// SetMapTable reads and the order of the MapTable indices; e.g. 2 rows give (0,1), (1,1),
        /// (0,2), (1,2).
        /// </summary>
        public string GetMapTable()
        {
            string allText = "";
            for (int j = 1; j < m_SimpleTable.NumberOfColumns; j++)
            {
                for (int i = 0; i < m_SimpleTable.NumberOfRows; i++)
                {
                    allText += m_SimpleTable.GetTextFromCell(i, j) + "\r\n";
                }
            }
            return allText;
        }

        /// <summary>
        /// Checks the entry count against the given sizes, rebuilds the table, then fills the value
        /// cells in column-major order.
        /// </summary>
        public void SetMapTable(string mapTableData, int startPosition_1, int tableLength_1, int positionGap_1, int startPosition_2, int tableLength_2, int positionGap_2)
        {
            char[] delimiterChars = { '\r', '\n' };
            //split fields
            List<string> cellsList = mapTableData.Split(delimiterChars).ToList();
            // Splitting "\r\n" on both characters leaves empty pieces between them; removing every
            // empty piece also drops blank lines.
            while (cellsList.Contains(""))
            {
                cellsList.Remove("");
            }
            int rowsCount, colsCount;
            // A 1D table has one value column.
            if (tableLength_2 < 1)
                colsCount = 1;
            else
                colsCount = tableLength_2;

            // Integer division: e.g. 12 entries with tableLength_2 3 give 4 rows.
            rowsCount = cellsList.Count / colsCount;
            // The right-hand side is integer division, and only its result is stored as a double;
            // 12 entries with tableLength_1 4 give 3.
            double rowsCountDoubleCheck = cellsList.Count / tableLength_1;
            // Zeroed only when all three second-encoder values are 0, so it then matches a
            // tableLength_2 of 0.
            if (startPosition_2 == 0 && tableLength_2 == 0 && positionGap_2 == 0)
                rowsCountDoubleCheck = 0; //2nd encoder is not relevant 
            // Because of the integer divisions, 13 entries with sizes 4 and 3 also pass; only the
            // first 12 are then placed.
            if (rowsCount != tableLength_1 ||
                rowsCountDoubleCheck != tableLength_2)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(14), 
                                                            MessBoxShowData.Instance.GetDataDescriptionByCode(122), EDialogTheme.ERROR);
                return;
            }
            this.Clear();
            // The table is rebuilt with the start index and axis stored by the previous InitTable
            // call.
            InitTable(m_StartIndex, startPosition_1, tableLength_1, positionGap_1, startPosition_2, tableLength_2, positionGap_2, m_Axis);
            int counter = 0;
            bool isErrInUpload = false;
            for (int j = 1; j < m_SimpleTable.NumberOfColumns; j++)
            {
                for (int i = 0; i < m_SimpleTable.NumberOfRows; i++)
                {
                    int temp; 
                    // A non-integer entry is still placed in its cell but coloured red, and one
                    // dialog is shown after all cells are filled.
                    bool isNumber = int.TryParse(cellsList[counter], out temp);
                    if (!isNumber)
                    {
                        isErrInUpload = true;
                        m_SimpleTable.SetCellForeColor(i, j, (int)System.Windows.Media.Colors.Red.A, (int)System.Windows.Media.Colors.Red.R, (int)System.Windows.Media.Colors.Red.G, (int)System.Windows.Media.Colors.Red.B);
                    }
                    m_SimpleTable.SetTextToCell(i, j, cellsList[counter++]);
                }
            }
            if (isErrInUpload)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(14), 
                                                            MessBoxShowData.Instance.GetDataDescriptionByCode(123), EDialogTheme.ERROR);
            }
        }

        public int NumberOfTableRows
        {
            get { return m_SimpleTable.NumberOfRows; }
        }
        /// <summary>
        /// Includes the read-only label column.
        /// </summary>
        public int NumberOfTableColumns
        {
            get { return m_SimpleTable.NumberOfColumns; }
        }

    #endregion
        
        #region private members
	    /// <summary>
	    /// Put in front of every command sent.
	    /// </summary>
	    private string m_Axis;
	    /// <summary>
	    /// Rebuilt by each StartUploading or StartDownloading call; the position in the list
	    /// decides the target cell.
	    /// </summary>
	    private List<string>  m_CommandsList;
	    /// <summary>
	    /// Advanced only after a non-error reply.
	    /// </summary>
	    private int m_CommandsListIndex;
	    /// <summary>
	    /// Filled in by Register in the constructor and passed with every Send.
	    /// </summary>
	    private UInt64 m_CommunicatorId;
        private bool m_IsUploading;
	    private bool m_IsCanExitTool;
        private SimpleTable m_SimpleTable;
        /// <summary>
        /// Set true in the constructor and cleared by the first completed command sequence; while
        /// it is true, the edit handlers do nothing.
        /// </summary>
        private bool m_IsFirstUpload;
        /// <summary>
        /// MapTable index of the first value cell, (0, 1).
        /// </summary>
        private int m_StartIndex;
        #endregion
    }
}
