/*
 * The event table page hosted by the Event (marks) page: the table's start and end GenData
 * indexes and one value per row. Connect, Cancel and a change of axis read the table from the
 * controller through EventTableUploader; Apply writes it back through EventTableDownloader. Edits
 * turn blue and clear m_IsCanExitTool until the next upload, download or error.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using BraroFen;
using Communication;
using GeneralServices;
using GeneralServicesForTools;

namespace FeedbackLib
{
    /// <summary>
    /// Interaction logic for EventControl.xaml
    /// </summary>
    public partial class EventControl : UserControl, CynevexPageCommunicationInterface, CynevexPageBaseInterface, SubToolInterface
    {
        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;

        /// <summary>
        /// One uploader and one downloader live for the page's lifetime. Their ended and error
        /// events are wired once in the constructor.
        /// </summary>
        private EventTableUploader m_EventTableUploader;
        private EventTableDownloader m_EventTableDownloader;
        private SimpleTable m_SimpleTable;
        /// <summary>
        /// True while there are no unsent edits. Key presses and cell edits clear it; upload end,
        /// download end, error and Disconnect set it again.
        /// </summary>
        private bool m_IsCanExitTool;
        /// <summary>
        /// Holds the last non-empty axis set through Axis; CurrentAxis supplies "A" while it is
        /// unset.
        /// </summary>
        private string m_Axis;

        public EventControl()
        {
            InitializeComponent();

            m_IsCanExitTool = true;

            m_SimpleTable = new SimpleTable();
            List<SimpleTableColumn> columns = new List<SimpleTableColumn>();
            SimpleTableColumn column = new SimpleTableColumn();
            column.ColumnName = "EventValue";
            column.ColumnHeader = "GenData value";
            columns.Add(column);
            m_SimpleTable.ColumnsList = columns;
            // Lets the user add rows, so Apply can send more values than were uploaded.
            m_SimpleTable.IsAllowAddRow(true);
            // Ending a cell edit colours that cell and marks the page as changed.
            m_SimpleTable.SetCellEndEditHandler(TableCellEndEditEventHandler);
            TABLE_EventTable.Child = m_SimpleTable;

            m_EventTableUploader = new EventTableUploader();
            m_EventTableUploader.UploadingEndedEvent += new EventTableUploaderEvent(UploadingEndedEventHandler);
            m_EventTableUploader.ErrorEvent += new SimpleEvent(ErrorEventHandler);

            m_EventTableDownloader = new EventTableDownloader();
            m_EventTableDownloader.DownloadingEndedEvent += new SimpleEvent(DownloadingEndedEventHandler);
            m_EventTableDownloader.ErrorEvent += new SimpleEvent(ErrorEventHandler);
        }

        public string Axis
        {
            get { return m_Axis; }
            set
            {
                // Null or empty keeps the previous axis and does not reconnect.
                if (value == null || value == "")
                    return;
                m_Axis = value;
                // Any non-empty value re-reads the table, even when it equals the current axis.
                Connect();
            }
        }

        public int MoreData { get; set; }

        private string CurrentAxis
        {
            get { return (m_Axis == null || m_Axis == "") ? "A" : m_Axis; }
        }

        #region Page interfaces

        public void Connect()
        {
            CommHandler commHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (commHandler == null)
                return;
            // Reads the start, end and values of CurrentAxis; the results arrive in
            // UploadingEndedEventHandler.
            m_EventTableUploader.Start(CurrentAxis);
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            // Disconnect only forgets unsent edits; the uploader and downloader are not stopped.
            m_IsCanExitTool = true;
        }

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

        public bool IsAllowedConnected() { return true; }

        public bool DoShowCommunicationCombo() { return true; }

        public bool DoShowGeneralButtons() { return true; }

        public bool DoShowAxisCombo() { return true; }

        public void AxisChanged(string axis) { }

        public void ViewChanged(string newView) { }

        public bool CynevexWindoDoHandleCommunicationError() { return true; }

        #endregion

        #region Buttons

        public void BTN_CancelChanges_Click()
        {
            // Cancel is a re-read through Connect, so it does nothing without a connection.
            // m_IsCanExitTool stays false until the upload ends.
            Connect();
        }

        public void BTN_ApplyChanges_Click()
        {
            string start = "";
            string end = "";
            List<List<string>> tableText = null;
            // The UI values are copied through the Dispatcher so Apply can be called from a non-UI
            // thread. Start and end go to the downloader as raw text, with no check here.
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                start = TBOX_EventTableStart.Text;
                end = TBOX_EventTableEnd.Text;
                tableText = m_SimpleTable.GetTableTexts();
            }));
            m_EventTableDownloader.Start(CurrentAxis, start, end, tableText);
        }

        public void BTN_OffLine_Click()
        {
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Shows the uploaded indexes and one row per value; the table's empty new-row line stays
        /// below them.
        /// </summary>
        private void UploadingEndedEventHandler(object sender, EventTableUploader_EventArgs e)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                TBOX_EventTableStart.Text = e.GenDataStartIndex.ToString();
                TBOX_EventTableEnd.Text = e.GenDataEndIndex.ToString();
                TBOX_EventTableStart.Foreground = Brushes.Black;
                TBOX_EventTableEnd.Foreground = Brushes.Black;

                // A null value list is treated as empty, so no rows are added.
                List<string> values = e.UploadedTableValues ?? new List<string>();
                // Adds one row per uploaded value, then fills column 0 by row index, 0 to Count-1.
                m_SimpleTable.AddRow(values.Count);
                for (int i = 0; i < values.Count; i++)
                    m_SimpleTable.SetTextToCell(i, 0, values[i]);
            }));

            // Set after the Invoke returns, so the flag and UploadEndedEvent follow the UI update,
            // on the uploader's thread.
            m_IsCanExitTool = true;
            if (UploadEndedEvent != null)
                UploadEndedEvent(this, new SimpleEvent_EventArgs());
        }

        private void DownloadingEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // Only the index boxes turn black; table cells edited before the download keep
                // their blue colour.
                TBOX_EventTableStart.Foreground = Brushes.Black;
                TBOX_EventTableEnd.Foreground = Brushes.Black;
            }));

            m_IsCanExitTool = true;
            if (DownloadEndedEvent != null)
                DownloadEndedEvent(this, new SimpleEvent_EventArgs());
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // An error also lets the page be left, and the event is re-raised with fresh arguments
            // rather than e.
            m_IsCanExitTool = true;
            if (ErrorEvent != null)
                ErrorEvent(this, new SimpleEvent_EventArgs());
        }

        private void TBOX_KeyUp(object sender, KeyEventArgs e)
        {
            // Tab and LeftShift are ignored, so moving focus does not mark a box as changed. Any
            // other key, arrows included, does.
            if (e.Key == Key.Tab || e.Key == Key.LeftShift)
                return;
            ((TextBox)sender).Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;
        }

        private void TableCellEndEditEventHandler(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // ARGB 255, 65, 105, 225 is RoyalBlue, matching the colour of edited text boxes.
            m_SimpleTable.SetCellForeColor(e.RowIndex, e.ColumnIndex, 255, 65, 105, 225);
            m_IsCanExitTool = false;
        }

        #endregion
    }
}
