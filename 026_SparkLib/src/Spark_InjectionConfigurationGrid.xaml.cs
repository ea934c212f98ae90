/*
 * A WPF user control that hosts two WinForms SimpleTable grids: an injection grid with a Speed
 * column plus 26 lettered columns over 20 rows, and a one-row throttle grid with 26 lettered
 * columns. Uploading and downloading are chained: the public start methods run the injection grid
 * first, and its end handler starts the throttle grid, so the public end events fire only after
 * both grids finish. Cell edit handlers colour cells to show their state and clear the shared
 * m_IsCanExitTool flag, which IsCanExit and IsDataChanged report. IsPulseWidth decides the header
 * text, the field names and whether injection values are scaled by 65536. Init must run before any
 * upload, download or clear, because the grids are created there.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Forms;
using GeneralServicesForTools;
using System.Windows.Forms.Integration;
using BraroFen;
using System.Windows.Media;

namespace SparkLib
{
    //==============================================================================================================
    public partial class Spark_InjectionConfigurationGrid : System.Windows.Controls.UserControl
    {
        //-------------------------------------------------------------------------------------------------
        #region events

        public event SimpleEvent UploadEndedEvent = null;
        /// <summary>
        /// Raised by the throttle grid's download end handler, so it fires only after both grids
        /// have been sent.
        /// </summary>
        public event SimpleEvent DownloadEndedEvent = null;
        /// <summary>
        /// Raised by either grid's error handler, after the failing cell has been marked red.
        /// </summary>
        public event SimpleEvent ErrorEvent = null;

        #endregion


        //-------------------------------------------------------------------------------------------------
        #region private Members
       
        private bool m_IsCanExitTool = true;


        /// <summary>
        /// The single-row throttle grid, created in InitThrottleTable; it stays null until Init
        /// runs.
        /// </summary>
        private SimpleTable m_SimpleTable_Table2 = null;
        private TableDataUploader m_DataUploader_Table2 = null;	    // The data uploader of the table, handling the table fields assembly
        private TableDataDownloader m_DataDownloader_Table2 = null;	// The data downloader of the table, handling the table fields assembly

        private SimpleTable m_SimpleTable = null;			// If the initialized flag is set, this is the simple table for the data
        private TableDataUploader m_DataUploader_Table1 = null;	// The data uploader of the table, handling the table fields assembly
        private TableDataDownloader m_DataDownloader_Table1 = null;	// The data downloader of the table, handling the table fields assembly


        #endregion

        //-------------------------------------------------------------------------------------------------
        #region public Members

        public bool IsPulseWidth
        {
            // Read by Init for the header text, by the injection field-name builders and by the
            // 65536 scaling, so it should be set before Init and kept unchanged between an upload
            // and the matching download.
            get;
            set;
        }

        public System.Windows.Controls.TextBox ThrottleInput
        {
            get;
            set;
        }

        public bool IsFirstUpload
        {
            // While true, both begin-edit handlers return early, so no cell is tagged and
            // m_IsCanExitTool is not cleared; TableUploadEndedEvent_Table2 sets it back to false.
            get;
            set;
        }
        #endregion

        //-------------------------------------------------------------------------------------------------
        #region ctor
        /// <summary>
        /// CTOR
        /// </summary>
        public Spark_InjectionConfigurationGrid()
        {
            InitializeComponent();
            // Starts clean, so IsCanExit reports true until a begin-edit handler clears the flag.
            this.m_IsCanExitTool = true;
        }
        #endregion

        //-------------------------------------------------------------------------------------------------
        #region Init
        public void Init(ref System.Collections.Generic.List<string> commandsList, ref System.Collections.Generic.Dictionary<string, System.Windows.Controls.Control> commandStringToControl)
        {
            // Both grids are built here; every upload, download and clear method dereferences
            // them, so those must not be called before Init.
            this.InitInjectionTable();
            this.InitThrottleTable();

            // The header follows IsPulseWidth as it stands at Init time; changing the property
            // later does not update it.
            if (this.IsPulseWidth)
            {
                this.TBOX_InjectionHeader.Text = "Injection pulse width [usec]";
            }
            else
            {
                this.TBOX_InjectionHeader.Text = "Injection pulse position [degrees]";
            }
        }
        #endregion


        //-------------------------------------------------------------------------------------------------
        #region UploadData
        public void StartUploadingData()
        {
            // Only the injection grid is started here; its end handler starts the throttle upload,
            // which in turn raises UploadEndedEvent.
            this.StartUploading_Table1();
        }
        #endregion

        //-------------------------------------------------------------------------------------------------
        #region DownloadData
        public void StartDownloadingData()
        {
            // Only the injection grid is sent here; its end handler starts the throttle download,
            // which raises DownloadEndedEvent.
            this.StartDownloading_Table1();
        }
        #endregion

        //-------------------------------------------------------------------------------------------------
        #region ClearTables
        public void ClearTables()
        {
            // Clears the cell texts of both grids; it leaves m_IsCanExitTool and IsFirstUpload as
            // they are.
            this.ClearTable();
            this.ClearTable_Table2();
        }
        #endregion


        //-------------------------------------------------------------------------------
        #region IsCanExit
        /// <summary>
        /// Returns true if the tool can exit without asking the user if to save before
        /// </summary>
        /// <returns></returns>
        public bool IsCanExit()
        {
            return this.m_IsCanExitTool;
        }
        #endregion

        //-------------------------------------------------------------------------------------------------
        #region IsDataChanged
        /// <summary>
        /// Returns true if the tool data changed (this also means the IsCanExit returns false)
        /// </summary>
        /// <returns></returns>
        public bool IsDataChanged()
        {
            // The flag's negation, so the two methods always disagree.
            return !this.m_IsCanExitTool;
        }
        #endregion

        #region upload throttle table

        private void InitThrottleTable()
        {
            this.m_SimpleTable_Table2 = new SimpleTable();

            this.m_SimpleTable_Table2.SetCellEndEditHandler(TableCellEndEditEventHandler_Table2);
            this.m_SimpleTable_Table2.SetCellBeginEditHandler(TableCellBeginEditEventHandler_Table2);
            // Scrolling this grid also scrolls the injection grid through InjectTableScrollEvent,
            // whose own horizontal bar is hidden.
            this.m_SimpleTable_Table2.ScrollEvent += new System.Windows.Forms.ScrollEventHandler(this.InjectTableScrollEvent);

            List<SimpleTableColumn> cols = new List<SimpleTableColumn>();
            char c = 'A';
            // Twenty-six columns named and headed A through Z, built by incrementing the character
            // from 'A'.
            for (int i = 0; i < 26; i++)
            {
                SimpleTableColumn col = new SimpleTableColumn();
                col.ColumnName = c.ToString();
                col.ColumnHeader = c.ToString();
                col.IsCanResize = false;
                cols.Add(col);
                c = (char)(c + 1);
            }

            this.m_SimpleTable_Table2.ColumnsList = cols;
            this.m_SimpleTable_Table2.IsRowResizable = false;
            // A single row; the uploader is given this count, so the throttle data has one row.
            this.m_SimpleTable_Table2.NumberOfRows = 1;
            this.m_SimpleTable_Table2.IsRowHeaderVisible = false;
            this.m_SimpleTable_Table2.IsMultiSelectAllowed = false;
            for (int i = 0; i < this.m_SimpleTable_Table2.NumberOfColumns; i++)
            {
                // Each column is fixed at 80 pixels, the same width the injection grid uses.
                this.m_SimpleTable_Table2.SetColumnWidth(i, 80);
            }
            this.m_SimpleTable_Table2.IsAllowAddRow(false);
            this.m_SimpleTable_Table2.IsAllowDeleteRow(false);
            this.m_SimpleTable_Table2.IsColumnsHeaderVisible(false);
            this.m_SimpleTable_Table2.SetTableTextAlignment(System.Windows.Forms.DataGridViewContentAlignment.MiddleRight);

            // Placed as the child of the TABLE_Throttle host element.
            this.TABLE_Throttle.Child = this.m_SimpleTable_Table2;
        }


        private void StartUploading_Table2()
        {
            List<string> theFields = new List<string>();
            for (int i = 0; i < (this.m_SimpleTable_Table2.NumberOfColumns); i++)
            {
                // Field names are one-based while columns are zero-based: column 0 maps to
                // "Throttle[1]" and column 25 to "Throttle[26]".
                theFields.Add("Throttle[" + (i + 1).ToString() + "]");
            }

            // The uploader is given the field names and the row count; its results arrive through
            // UploadEndedEvent or ErrorEvent.
            m_DataUploader_Table2 = new TableDataUploader(theFields, this.m_SimpleTable_Table2.NumberOfRows);
            m_DataUploader_Table2.UploadEndedEvent += TableUploadEndedEvent_Table2;
            m_DataUploader_Table2.ErrorEvent += TableDataHandlingErrorEvent_Table2;
            m_DataUploader_Table2.Start();
        }
        private void StartDownloading_Table2()
        {
            // The same field names as the upload, so downloaded columns line up with the uploaded
            // ones.
            List<string> theFields = new List<string>();
            for (int i = 0; i < (this.m_SimpleTable_Table2.NumberOfColumns); i++)
            {
                theFields.Add("Throttle[" + (i + 1).ToString() + "]");
            }

            m_DataDownloader_Table2 = new TableDataDownloader(theFields);
            m_DataDownloader_Table2.DownloadEndedEvent += TableDownloadEndedEvent_Table2;
            m_DataDownloader_Table2.ErrorEvent += TableDataHandlingErrorEvent_Table2;

            List<List<string>> tableData = null;
            // Dispatcher.Invoke runs on the UI thread and blocks until it returns, so tableData is
            // filled before it is used below.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        tableData = this.m_SimpleTable_Table2.GetTableTexts();
                    }));

            // Every cell is reset to black before sending, which clears blue or red marks left by
            // earlier edits or errors.
            for (int row = 0; row < this.m_SimpleTable_Table2.NumberOfRows; row++)
            {

                Action theAction = null;


                for (int col = 0; col < this.m_SimpleTable_Table2.NumberOfColumns; col++)
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    theAction = new Action(() =>
                    {
                        this.m_SimpleTable_Table2.SetCellForeColor(row, col, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
                    }));
                }
            }


            // The texts are sent as read, with no conversion; validity was only shown by colour
            // while editing.
            m_DataDownloader_Table2.Start(tableData);
        }
        private void TableUploadEndedEvent_Table2(object sender, SimpleEvent_EventArgs e)
        {

            // Row and column indexes of the uploaded data map one-to-one to grid cells.
            List<List<string>> tableData = this.m_DataUploader_Table2.TableData;
            for (int row = 0; row < tableData.Count; row++)
            {
                List<string> theRow = tableData[row];
                Action theAction = null;

                for (int col = 0; col < theRow.Count; col++)
                {
                    // Invoke is synchronous, so each lambda reads row and col before the loop
                    // advances them.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    theAction = new Action(() =>
                    {
                        string s = theRow[col];

                        // Edit mode is turned off before writing, the text is written, and the
                        // colour is reset so uploaded values show as unchanged.
                        this.m_SimpleTable_Table2.SetCellEditMode(row, col, false);
                        this.m_SimpleTable_Table2.SetTextToCell(row, col, s);
                        this.m_SimpleTable_Table2.SetCellForeColor(row, col, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
                    }));
                }
            }


            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action(() =>
            {
                this.m_SimpleTable_Table2.SelectCell(0, 0);
            }));

            // The first upload is complete, so from now on the begin-edit handlers count edits as
            // changes.
            IsFirstUpload = false;

            if (this.UploadEndedEvent != null)
            {
                this.UploadEndedEvent(this, new GeneralServicesForTools.SimpleEvent_EventArgs());
            }
        }
        private void TableDownloadEndedEvent_Table2(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action(() =>
            {
                this.m_SimpleTable_Table2.SelectCell(0, 0);
            }));

            // Only the end of the throttle download, the last step of the chain, marks the data as
            // saved.
            this.m_IsCanExitTool = true;

            if (this.DownloadEndedEvent != null)
            {
                this.DownloadEndedEvent(this, new GeneralServicesForTools.SimpleEvent_EventArgs());
            }
        }
        private void TableDataHandlingErrorEvent_Table2(object sender, SimpleEvent_EventArgs e)
        {
            /////////////////////////////////////////////
            // select the error cell
            char[] delim = new char[] { ',' };    // the separator between the fields
            // The message is expected as "row,col"; for example "0,7" turns row 0, column 7 red. A
            // part that does not parse becomes 0 through TryParse, and any other number of parts
            // skips the colouring.
            string[] got = e.Message.Split(delim);
            if (got.Length == 2)
            {
                int rowIndex;
                int colIndex;
                int.TryParse(got[0], out rowIndex);
                int.TryParse(got[1], out colIndex);

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    this.m_SimpleTable_Table2.SetCellForeColor(rowIndex, colIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
                }));
            }


            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action(() =>
            {
                this.m_SimpleTable_Table2.SelectCell(0, 0);
                this.m_SimpleTable.SelectCell(0, 1);
            }));


            // Listeners receive new, empty event arguments, not the original message.
            if (this.ErrorEvent != null)
            {
                this.ErrorEvent(this, new GeneralServicesForTools.SimpleEvent_EventArgs());
            }
        }
        private void TableCellEndEditEventHandler_Table2(object sender, DataGridViewCellEventArgs e)
        {
            // Edits raised while the grid is being cleared are ignored.
            if (this.m_SimpleTable_Table2.IsClearing)
            {
                return;
            }
            // A null tag means the begin-edit handler stored no original text, as during the first
            // upload or clearing, so no colour is applied.
            if (this.m_SimpleTable_Table2.GetCellTag(e.RowIndex, e.ColumnIndex) == null)
            {
                return;
            }



            // Blue marks a changed cell; it reverts to black below when the new text equals the
            // original text stored in the tag.
            this.m_SimpleTable_Table2.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Blue.A, Colors.Blue.R, Colors.Blue.G, Colors.Blue.B);


            string strNewVal = this.m_SimpleTable_Table2.GetTextFromCell(e.RowIndex, e.ColumnIndex);
            string str = this.m_SimpleTable_Table2.GetCellTag(e.RowIndex, e.ColumnIndex) as string;
            if (str == strNewVal)
            {
                this.m_SimpleTable_Table2.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
            }


            int outValue;
            bool parseRes;

            // Throttle entries must be whole and non-negative: "-3" and "2.5" turn red, while "0"
            // is accepted.
            parseRes = int.TryParse(strNewVal, out outValue);
            if (!parseRes || outValue < 0)
            {
                this.m_SimpleTable_Table2.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
            }
        }
        private void TableCellBeginEditEventHandler_Table2(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (this.m_SimpleTable_Table2.IsClearing)
            {
                return;
            }
            //Do not consider data changed for first upload
            if (IsFirstUpload)
            {
                return;
            }
            this.m_IsCanExitTool = false;


            // Gray marks the cell being edited, and the tag saves its text before the edit for
            // comparison when the edit ends.
            this.m_SimpleTable_Table2.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Gray.A, Colors.Gray.R, Colors.Gray.G, Colors.Gray.B);
            this.m_SimpleTable_Table2.SetCellTag(e.RowIndex, e.ColumnIndex, this.m_SimpleTable_Table2.GetTextFromCell(e.RowIndex, e.ColumnIndex));
        }
        #endregion



        private void InjectTableScrollEvent(object sender, ScrollEventArgs e)
        {
            // The throttle grid's scroll offset is moved back by one and replayed on the injection
            // grid, keeping both grids scrolled together.
            e.NewValue = e.NewValue - 1;
            m_SimpleTable.SimulateScroll(sender, e);
        }

        private void ClearTable_Table2()
        {
            // Clears only the throttle grid's texts.
            this.m_SimpleTable_Table2.ClearTableTexts();
        }


        #region upload/down load info table 1
        private void InitInjectionTable()
        {
            this.m_SimpleTable = new SimpleTable();

            this.m_SimpleTable.SetCellEndEditHandler(TableCellEndEditEventHandler_Table1);
            this.m_SimpleTable.SetCellBeginEditHandler(TableCellBeginEditEventHandler_Table1);


            List<SimpleTableColumn> cols = new List<SimpleTableColumn>();
            // The first column is Speed with an empty header, followed by A through Z, giving 27
            // columns.
            SimpleTableColumn sumFields = new SimpleTableColumn();
            sumFields.ColumnName = "Speed";
            sumFields.ColumnHeader = "";
            sumFields.IsCanResize = false;
            cols.Add(sumFields);
            char c = 'A';
            for (int i = 0; i < 26; i++)
            {
                sumFields = new SimpleTableColumn();
                sumFields.ColumnName = c.ToString();
                sumFields.ColumnHeader = c.ToString();
                sumFields.IsCanResize = false;
                cols.Add(sumFields);
                c = (char)(c + 1);
            }

            this.m_SimpleTable.ColumnsList = cols;
            this.m_SimpleTable.IsRowResizable = false;
            // Twenty rows; the uploader is told this count and the download reads back the same
            // number.
            this.m_SimpleTable.NumberOfRows = 20;
            this.m_SimpleTable.IsRowHeaderVisible = false;
            this.m_SimpleTable.IsMultiSelectAllowed = false;

            for (int i = 0; i < this.m_SimpleTable.NumberOfColumns; i++)
            {
                this.m_SimpleTable.SetColumnWidth(i, 80);
            }
            // Column 0 is frozen so the Speed values stay visible while the lettered columns
            // scroll.
            this.m_SimpleTable.IsColumnFrozen(0, true);
            this.m_SimpleTable.IsAllowAddRow(false);
            this.m_SimpleTable.IsAllowDeleteRow(false);
            // The grid's own horizontal bar is hidden; horizontal scrolling comes from the
            // throttle grid's scroll event.
            this.m_SimpleTable.HideHorizontalScrollBar();
            this.m_SimpleTable.SetTableTextAlignment(System.Windows.Forms.DataGridViewContentAlignment.MiddleRight);

            TABLE_Injections.Child = this.m_SimpleTable;
        }
        private void StartUploading_Table1()
        {
            List<string> theFields = new List<string>();
            // Speed is always the first field, and the loop starts at column 1 to skip it.
            theFields.Add("Speed");
            char c = 'A';
            for (int i = 1; i < (this.m_SimpleTable.NumberOfColumns); i++)
            {
                // Each name is "Inject", then W for pulse width or P for position, then a letter:
                // "InjectWA" to "InjectWZ" or "InjectPA" to "InjectPZ", 26 names in all.
                string str = "Inject";
                if (this.IsPulseWidth)
                {
                    str += "W";
                }
                else
                {
                    str += "P";
                }
                str += c;
                c = (char)(c + 1);
                theFields.Add(str);
            }


            // The uploader receives 27 field names and 20 rows.
            m_DataUploader_Table1 = new TableDataUploader(theFields, this.m_SimpleTable.NumberOfRows);
            m_DataUploader_Table1.UploadEndedEvent += TableUploadEndedEvent_Table1;
            m_DataUploader_Table1.ErrorEvent += TableDataHandlingErrorEvent_Table1;
            m_DataUploader_Table1.Start();
        }
        private void StartDownloading_Table1()
        {
            List<string> theFields = new List<string>();
            theFields.Add("Speed");
            char c = 'A';
            for (int i = 1; i < (this.m_SimpleTable.NumberOfColumns); i++)
            {
                // The name pattern matches StartUploading_Table1, so both directions use the same
                // fields.
                string str = "Inject";
                if (this.IsPulseWidth)
                {
                    str += "W";
                }
                else
                {
                    str += "P";
                }
                str += c;
                c = (char)(c + 1);
                theFields.Add(str);
            }



            m_DataDownloader_Table1 = new TableDataDownloader(theFields);
            m_DataDownloader_Table1.DownloadEndedEvent += TableDownloadEndedEvent_Table1;
            m_DataDownloader_Table1.ErrorEvent += TableDataHandlingErrorEvent_Table1;


            List<List<string>> tableData = null;
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        // Read synchronously on the UI thread, so tableData is set before the
                        // conversion loop runs.
                        tableData = this.m_SimpleTable.GetTableTexts();
                    }));

            for (int row = 0; row < tableData.Count; row++)
            {
                List<string> theRow = tableData[row];
                for (int col = 0; col < theRow.Count; col++)
                {
                    // In position mode, every column except Speed is scaled up before sending:
                    // "1.5" becomes 98304, "0.00001" becomes 0 after truncation, and unparsable
                    // text becomes 0. Pulse-width values are sent as typed.
                    if (col >= 1 && !this.IsPulseWidth)
                    {
                        double val;
                        double.TryParse(theRow[col], out val);
                        val *= 65536;
                        // The cast truncates toward zero, so fractions finer than 1/65536 are
                        // dropped.
                        theRow[col] = ((int)val).ToString();
                    }
                }
            }


            // The list is changed in place by the loop above and then handed to the downloader.
            m_DataDownloader_Table1.Start(tableData);
        }
        private void TableUploadEndedEvent_Table1(object sender, SimpleEvent_EventArgs e)
        {

            List<List<string>> tableData = this.m_DataUploader_Table1.TableData;
            for (int row = 0; row < tableData.Count; row++)
            {
                List<string> theRow = tableData[row];
                Action theAction = null;

                for (int col = 0; col < theRow.Count; col++)
                {
                    // The reverse of the download scaling: 98304 becomes 1.5 and is shown as
                    // "1.500", always with three decimals.
                    if (col >= 1 && !this.IsPulseWidth)
                    {
                        double val;
                        double.TryParse(theRow[col], out val);
                        val /= 65536;
                        theRow[col] = val.ToString("F03");
                    }

                    // Synchronous Invoke, so the lambda reads the already converted theRow[col]
                    // and the current row and col.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    theAction = new Action(() =>
                    {
                        string s = theRow[col];

                        this.m_SimpleTable.SetCellEditMode(row, col, false);
                        this.m_SimpleTable.SetTextToCell(row, col, s);
                        this.m_SimpleTable.SetCellForeColor(row, col, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
                    }));
                }
            }


            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action(() =>
            {
                this.m_SimpleTable.SelectCell(0, 0);
            }));

            // The throttle upload starts only after the injection grid is filled; its end handler
            // raises UploadEndedEvent.
            StartUploading_Table2();
        }
        private void TableDownloadEndedEvent_Table1(object sender, SimpleEvent_EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action(() =>
            {
                this.m_SimpleTable.SelectCell(0, 0);
            }));


            // Every cell of the injection grid is reset to black once it has been sent.
            for (int row = 0; row < this.m_SimpleTable.NumberOfRows; row++)
            {

                Action theAction = null;


                for (int col = 0; col < this.m_SimpleTable.NumberOfColumns; col++)
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    theAction = new Action(() =>
                    {
                        this.m_SimpleTable.SetCellForeColor(row, col, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
                    }));
                }
            }


            // The throttle download starts only after the injection grid is sent; it raises
            // DownloadEndedEvent and marks the data as saved.
            StartDownloading_Table2();
        }
        private void TableDataHandlingErrorEvent_Table1(object sender, SimpleEvent_EventArgs e)
        {
            /////////////////////////////////////////////
            // select the error cell
            char[] delim = new char[] { ',' };    // the separator between the fields
            // The same "row,col" parsing as the throttle handler, applied to the injection grid.
            string[] got = e.Message.Split(delim);
            if (got.Length == 2)
            {
                int rowIndex;
                int colIndex;
                int.TryParse(got[0], out rowIndex);
                int.TryParse(got[1], out colIndex);

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    this.m_SimpleTable.SetCellForeColor(rowIndex, colIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
                }));
            }


            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new Action(() =>
            {
                this.m_SimpleTable.SelectCell(0, 0);
                this.m_SimpleTable.SelectCell(0, 1);
            }));


            // The chain stops here, because neither the throttle upload nor the throttle download
            // is started after an error.
            if (this.ErrorEvent != null)
            {
                this.ErrorEvent(this, new GeneralServicesForTools.SimpleEvent_EventArgs());
            }
        }
        private void TableCellEndEditEventHandler_Table1(object sender, DataGridViewCellEventArgs e)
        {
            // Ignores edits raised while the grid is being cleared.
            if (this.m_SimpleTable.IsClearing)
            {
                return;
            }
            // No original text in the tag means the edit began during the first upload or a clear,
            // so it is not judged.
            if (this.m_SimpleTable.GetCellTag(e.RowIndex, e.ColumnIndex) == null)
            {
                return;
            }



            this.m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Blue.A, Colors.Blue.R, Colors.Blue.G, Colors.Blue.B);


            string strNewVal = this.m_SimpleTable.GetTextFromCell(e.RowIndex, e.ColumnIndex);
            string str = this.m_SimpleTable.GetCellTag(e.RowIndex, e.ColumnIndex) as string;
            if (str == strNewVal)
            {
                this.m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Black.A, Colors.Black.R, Colors.Black.G, Colors.Black.B);
            }


            // The Speed column, and every column in pulse-width mode, needs a positive whole
            // number, so "0" and "-5" turn red. In position mode, any decimal text that parses
            // passes, such as "-2.5", since it is later scaled by 65536.
            if (e.ColumnIndex == 0 || this.IsPulseWidth)
            {
                int outValue;
                bool parseRes;

                parseRes = int.TryParse(strNewVal, out outValue);
                if (!parseRes || outValue == 0 || outValue < 0)
                {
                    this.m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
                }
            }
            else if (e.ColumnIndex >= 1)
            {
                double outValue;
                bool parseRes;
                parseRes = double.TryParse(strNewVal, out outValue);
                if (!parseRes)
                {
                    this.m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);
                }
            }



        }
        private void TableCellBeginEditEventHandler_Table1(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Begin-edit events raised while clearing are ignored.
            if (this.m_SimpleTable.IsClearing)
            {
                return;
            }
            //Do not consider data changed for first upload
            if (IsFirstUpload)
            {
                return;
            }
            // Any edit after the first upload marks the tool as having unsaved data until the next
            // completed download.
            this.m_IsCanExitTool = false;


            // Gray shows the cell being edited, and the tag keeps its previous text so the end
            // handler can detect an unchanged value.
            this.m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, Colors.Gray.A, Colors.Gray.R, Colors.Gray.G, Colors.Gray.B);
            this.m_SimpleTable.SetCellTag(e.RowIndex, e.ColumnIndex, this.m_SimpleTable.GetTextFromCell(e.RowIndex, e.ColumnIndex));
        }





        #endregion

        private void ClearTable()
        {
            // Clears only the injection grid's texts.
            this.m_SimpleTable.ClearTableTexts();
        }


    }
    //==============================================================================================================
}
