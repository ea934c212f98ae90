/*
 * Wraps one docked DataGridView and exposes operations on rows, columns and cells, addressed by
 * plain row and column indices. The ColumnsList setter builds columns from SimpleTableColumn
 * descriptions; rows are then added, and each row's resizability is fixed from IsRowResizable at
 * the moment it is created. Most cell accessors go through GetCell, which returns null for
 * out-of-range indices, so those getters and setters return a default or do nothing. Grid scroll
 * and content-click events are re-raised to subscribers. An optional right-click menu inserts or
 * deletes a row at the index recorded when the right button is released.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BraroFen
{
    public partial class SimpleTable : UserControl
    {
        public SimpleTable()
        {
            InitializeComponent();

            // The narrow row header stays at 15 pixels; IsRowHeaderVisible later turns off its
            // width resizing.
            dataGridView1.RowHeadersWidth = 15;
            dataGridView1.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            // The settings string is parsed by ColorTranslator.FromHtml, and the result becomes
            // the initial selection background. SetSelectedCellBackgroundColor can replace it
            // later.
            Color c = ColorTranslator.FromHtml(SelneNia.Properties.Settings.Default.CLR_MainTop1);
                

            dataGridView1.RowsDefaultCellStyle.SelectionBackColor = c;

        }

        public void SetTableTextAlignment(DataGridViewContentAlignment alignment) {
            // Applies to every cell through the grid's default style, because ColumnsList sets
            // only the back colour on each column's style.
            dataGridView1.DefaultCellStyle.Alignment = alignment;
            
        }

        public void SetCheckBoxCellValue(int row, int col, bool isChecked)
        {
            // The cast yields null for text cells as well as for out-of-range indices, so the call
            // does nothing on anything but a checkbox cell.
            DataGridViewCheckBoxCell c = GetCell(row, col) as DataGridViewCheckBoxCell;
            if (c == null) return;
            c.Value = isChecked;
        }

        public void SetTextToCell(int row, int col, string text)
        {
            DataGridViewCell c = GetCell(row, col);
            if (c == null) return;
            c.Value = text;
        }

        public bool GetCheckBoxCellValue(int row, int col)
        {
            DataGridViewCheckBoxCell c = GetCell(row, col) as DataGridViewCheckBoxCell;
            if (c == null) return false;
            // EditingCellFormattedValue is read instead of Value, so a check the user has toggled
            // but not yet committed is already reported.
            return (bool)c.EditingCellFormattedValue;
        }

        public string GetTextFromCell(int row, int col)
        {
            
            DataGridViewCell c = GetCell(row, col);
            if (c == null) return "";

            if (c.IsInEditMode)
            {
                // Copies the text being typed into Value, so a cell still under edit returns what
                // is on screen rather than its last committed value.
                c.Value = c.EditedFormattedValue;

               
            }

            if (c.Value == null) return ""; 
            return c.Value.ToString();

        }

        public void SetCellForeColor(int row, int col, int colorA, int colorR, int colorG, int colorB)
        {
            DataGridViewCell c = GetCell(row, col);
            if (c == null) return;
            // Color.FromArgb throws ArgumentException if any component lies outside 0 to 255.
            Color color = Color.FromArgb(colorA, colorR, colorG, colorB);
            c.Style.ForeColor = color;
            // The selection fore colour is set as well, so the text keeps this colour while the
            // cell is selected.
            c.Style.SelectionForeColor = color;
        }

        public void IsAllowDeleteRow(bool isAllowDeleteRow)
        {
            this.dataGridView1.AllowUserToDeleteRows = isAllowDeleteRow;
        }

        public void IsAllowAddRow(bool isAllowAddRow)
        {
            this.dataGridView1.AllowUserToAddRows = isAllowAddRow;
        }

        public void SetCellEditMode(int row, int col, bool isInEditMode)
        {
            DataGridViewCell cell = GetCell(row, col);
            if (cell == null) return;
            DataGridViewCell previousCurrentCell = dataGridView1.CurrentCell;
            // The target cell becomes current only for the BeginEdit call. Its flag is BeginEdit's
            // select-all argument. The earlier current cell, possibly null, is restored
            // afterwards.
            dataGridView1.CurrentCell = cell;
            dataGridView1.BeginEdit(isInEditMode);
            dataGridView1.CurrentCell = previousCurrentCell;
        }

        public void SetCellBeginEditHandler(DataGridViewCellCancelEventHandler beginEditHandler)
        {
            // Handlers are added, never replaced, so each call attaches one more subscriber.
            dataGridView1.CellBeginEdit += beginEditHandler;
        }

        public void SetCellEndEditHandler(DataGridViewCellEventHandler endEditHandler)
        {
            dataGridView1.CellEndEdit += endEditHandler;
        }

        public void SetCellTag(int row, int col, Object obj)
        {
            DataGridViewCell c = GetCell(row, col);
            if (c == null) return;
            c.Tag = obj;
        }

        public object GetCellTag(int row, int col)
        {
            DataGridViewCell c = GetCell(row, col);
            if (c == null) return null;
            return c.Tag;
        }

        public void SetColumnWidth(int col, int width)
        {
            // Indexes the column collection directly, so an out-of-range col throws
            // ArgumentOutOfRangeException instead of being ignored.
            dataGridView1.Columns[col].Width = width;
        }

        public List<List<string>> GetTableTexts()
        {
            // Produces one inner list per row in display order. NumberOfRows counts the grid's
            // new-row placeholder when adding rows is allowed, so that row appears as a list of
            // empty strings.
            List<List<string>> tableTexts = new List<List<string>>();

            for (int r = 0; r < this.NumberOfRows; r++)
            {
                List<string> rowText = new List<string>();

                for (int c = 0; c < this.NumberOfColumns; c++)
                {
                    DataGridViewCell cell= this.GetCell(r, c);

                    if (cell != null)
                    {
                        if (cell.IsInEditMode)
                        {
                            // Commits any in-progress edit first, so the text read next matches
                            // what the user sees.
                            cell.Value = cell.EditedFormattedValue;
                        }
                        
                        string text = this.GetTextFromCell(r, c);
                        rowText.Add(text);
                    }
                }

                tableTexts.Add(rowText);
            }

            return tableTexts;
        }

        public void ClearTableTexts() {
            // Kept true only while the cells are blanked, so edit handlers attached through
            // SetCellBeginEditHandler or SetCellEndEditHandler can check IsClearing and tell this
            // programmatic reset from user edits.
            IsClearing = true;
            for (int row = 0; row < this.NumberOfRows; row++)
            {
                for (int col = 0; col < this.NumberOfColumns; col++)
                {
                    this.SetCellEditMode(row, col, false);
                    this.SetTextToCell(row, col, "");
                    
                }
            }
            IsClearing = false;
        }

        public void IsColumnFrozen(int col, bool isFrozen)
        {
            dataGridView1.Columns[col].Frozen = isFrozen;
        }

        public void IsRowFrozen(int row, bool isFrozen)
        {
            dataGridView1.Rows[row].Frozen = isFrozen;
        }

        public void IsColumnsHeaderVisible(bool isVisible)
        {
            dataGridView1.ColumnHeadersVisible = isVisible;
        }

        public void HideHorizontalScrollBar()
        {
            dataGridView1.ScrollBars = ScrollBars.Vertical;
        }

        public void SimulateScroll(Object sender, ScrollEventArgs e)
        {
            // Matches the ScrollEventHandler signature, so it can be subscribed to another table's
            // ScrollEvent and keep both tables at the same horizontal offset. For example,
            // NewValue 120 sets the offset to 120.
            if (e.ScrollOrientation != ScrollOrientation.HorizontalScroll) return;
            dataGridView1.HorizontalScrollingOffset = Math.Abs(e.NewValue);
        }

        public void SelectCell(int row, int col)
        {
            DataGridViewCell c = GetCell(row, col);
            if (c == null) return;
            dataGridView1.CurrentCell = c;
        }

        public void AddRow()
        {
            DataGridViewRow row = new DataGridViewRow();
            // Resizability is fixed per row when the row is created, so changing IsRowResizable
            // later does not affect rows already added.
            if (IsRowResizable)
            {
                row.Resizable = DataGridViewTriState.True;
            }
            else
            {
                row.Resizable = DataGridViewTriState.False;
            }


            dataGridView1.Rows.Add(row);
        }

        public void InsertRow(int index) {
            DataGridViewRow row = new DataGridViewRow();
            if (IsRowResizable)
            {
                row.Resizable = DataGridViewTriState.True;
            }
            else
            {
                row.Resizable = DataGridViewTriState.False;
            }
            // Rows at index and after it move down by one.
            dataGridView1.Rows.Insert(index, row);
        }

        public void DeleteRow(int row)
        {
            dataGridView1.Rows.RemoveAt(row);
        }

        public void DeleteAllRow()
        {
            dataGridView1.Rows.Clear();
        }

        public void DeleteAllColumns()
        {
            dataGridView1.Columns.Clear();
        }

        public void SetHeaderBackgroundColor(Color color)
        {
            dataGridView1.ColumnHeadersDefaultCellStyle.BackColor = color;
        }

        public void SetTableCellsTextColor(Color color)
        {
            for (int row = 0; row < this.NumberOfRows; row++)
            {
                for (int col = 0; col < this.NumberOfColumns; col++)
                {
                    DataGridViewCell c = this.GetCell(row, col);
                    
                    // Row and col always come from the loop bounds here, so every cell exists.
                    c.Style.ForeColor = color;
                    
                }
            }
        }

        public void EnableTable(bool isEnabled) {
            dataGridView1.Enabled = isEnabled;
        }
        
        public string GetColumnHeader(int col) {
            // The cast assumes the header value is a string or null.
            return (string)(dataGridView1.Columns[col].HeaderCell.Value);
        }

        public void SelectCell(int row, int col, bool isSelected) {
            DataGridViewCell c= GetCell(row, col);

            // Unlike the null-checked setters, this and SetCellToolTip need row and col to name an
            // existing cell.
            c.Selected = isSelected;
            
        }


        public void SetCellToolTip(int row, int col, string toolTip) {
            DataGridViewCell c = GetCell(row, col);
            c.ToolTipText=toolTip;
        }


        private DataGridViewCell GetCell(int row, int col)
        {

            // Both indices are range-checked, so callers get null rather than an exception for
            // negative or too-large values.
            if (row < 0 || row >= dataGridView1.Rows.Count)
                return null;
            DataGridViewRow r = dataGridView1.Rows[row];
            if (col < 0 || col >= r.Cells.Count)
                return null;
            return r.Cells[col];
        }


        public bool IsInEditMode(int row, int col) {
            DataGridViewCell cell=GetCell(row, col);
            if (cell == null)
            {
                return false;
            }

            return cell.IsInEditMode;
        }

        public void SetSelectedCellBackgroundColor(int colorA, int colorR, int colorG, int colorB)
        {
            Color c = Color.FromArgb(colorA, colorR, colorG, colorB);
            // Overrides the colour chosen in the constructor for all rows' selected cells.
            dataGridView1.RowsDefaultCellStyle.SelectionBackColor = c;
        }

        public List<SimpleTableColumn> ColumnsList
        {
            set 
            {
                // Columns are appended after any existing ones, so assigning twice without
                // DeleteAllColumns doubles the columns.
                foreach (SimpleTableColumn simpleColumn in value)
                {

                    if (!simpleColumn.IsCheckBoxColumn)
                    {
                        DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
                        column.HeaderText = simpleColumn.ColumnHeader;
                        column.Name = simpleColumn.ColumnName;
                        column.ReadOnly = simpleColumn.IsReadOnly;
                        
                        if (simpleColumn.IsCanResize)
                        {
                            column.Resizable = DataGridViewTriState.True;
                            
                        }
                        else
                        {
                            column.Resizable = DataGridViewTriState.False;
                        }
                        // Only text columns receive the resize, background and sort settings;
                        // checkbox columns below take just header, name and read-only.
                        column.DefaultCellStyle.BackColor = simpleColumn.ColumnBackground;

                        column.SortMode = simpleColumn.SortMode;


                        dataGridView1.Columns.Add(column);

                    }
                    else {
                        DataGridViewCheckBoxColumn column = new DataGridViewCheckBoxColumn();
                        column.HeaderText = simpleColumn.ColumnHeader;
                        column.Name = simpleColumn.ColumnName;
                        column.ReadOnly = simpleColumn.IsReadOnly;

                        dataGridView1.Columns.Add(column);
                    }

                    if (simpleColumn.IsChangeColumnHeaderAlignment)
                    {
                        // Header alignment is grid-wide, so when several descriptions ask for it,
                        // the last one in the list wins.
                        dataGridView1.ColumnHeadersDefaultCellStyle.Alignment = simpleColumn.ColumnHeaderAlignment;
                        
                    }


                }
            }
        }

        public void AddRow(int num)
        {
            // Replaces all rows rather than appending. For example, num 3 leaves exactly three
            // rows, and num 0 or less leaves none.
            dataGridView1.Rows.Clear();
            for (int i = 0; i < num; i++)
            {
                DataGridViewRow row = new DataGridViewRow();
                if (IsRowResizable)
                {
                    row.Resizable = DataGridViewTriState.True;
                }
                else
                {
                    row.Resizable = DataGridViewTriState.False;
                }
                dataGridView1.Rows.Add(row);
            }
        }

        public int NumberOfRows {
            get {
                return dataGridView1.Rows.Count;
            }
            set {
                // Behaves like AddRow(int): assigning a count clears the grid and rebuilds that
                // many fresh rows, so all cell values and tags are lost.
                dataGridView1.Rows.Clear();
                for (int i = 0; i < value; i++)
                {
                    DataGridViewRow row = new DataGridViewRow();
                    if (IsRowResizable)
                    {
                        row.Resizable = DataGridViewTriState.True;
                    }
                    else
                    {
                        row.Resizable = DataGridViewTriState.False;
                    }
                    dataGridView1.Rows.Add(row);
                }
            } 
        }
       

        public int NumberOfColumns
        {
            get
            {
                return dataGridView1.Columns.Count;
            }
        }

        public bool IsRowHeaderVisible
        {
            set
            {
                this.dataGridView1.RowHeadersVisible = value;
                // Row header width resizing is switched off each time visibility is set.
                this.dataGridView1.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            }
        }
       
        public bool IsRowResizable
        {
            get;
            set;
        }

        public bool IsMultiSelectAllowed
        {
            set
            {
                this.dataGridView1.MultiSelect = value;
            }
        }

        public bool IsClearing
        {
            get;
            set;
        }

        private void dataGridView1_Scroll(Object sender, ScrollEventArgs e)
        {
            if (this.ScrollEvent != null)
            {
                // Re-raised with the grid, not this control, as sender.
                this.ScrollEvent(sender, e);
            }
        }

        private void dataGridView1_CellStateChanged(Object sender,  DataGridViewCellStateChangedEventArgs e) {
        }

        private void dataGridView1_KeyPress(object sender, KeyPressEventArgs e) {
        }
        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (this.CellContentClickedEvent != null)
            {
                this.CellContentClickedEvent(sender, e);
            }
        }

        public void SetContextMenu() {
            // Starts with no recorded row. A new menu is built on each call and replaces any
            // earlier one.
            m_RightClickedRowIndex = -1;
            ContextMenuStrip menu= new ContextMenuStrip();
            ToolStripMenuItem menuItem = new ToolStripMenuItem("Add");
            menuItem.Click += new EventHandler(this.AddEventHandler);
            menu.Items.Add(menuItem);
            menuItem = new ToolStripMenuItem("delete");
            menuItem.Click += new EventHandler(this.DeleteEventHandler);
            menu.Items.Add(menuItem);
           
            dataGridView1.ContextMenuStrip=menu;
        }

        private void AddEventHandler(Object sender, EventArgs e)

        {
            DataGridViewRow row = new DataGridViewRow();
            if (IsRowResizable)
            {
                row.Resizable = DataGridViewTriState.True;
            }
            else
            {
                row.Resizable = DataGridViewTriState.False;
            }


            // Inserts at the index recorded by CellMouseUp, so the new row takes the clicked row's
            // place. For example, after a right-click on row 2 the new row is 2 and the old row
            // becomes 3. With no row recorded (a header or empty-area right-click) it goes at the end.
            if (m_RightClickedRowIndex < 0) dataGridView1.Rows.Add(row);
            else dataGridView1.Rows.Insert(m_RightClickedRowIndex, row);
        }

        private void DeleteEventHandler(Object sender, EventArgs e) 
        {
            if (m_RightClickedRowIndex < 0) return;
            try
            {
                dataGridView1.Rows.RemoveAt(m_RightClickedRowIndex);
            }
            catch (InvalidOperationException) {
                if (this.DeletingUnCommitedRow != null)
                    this.DeletingUnCommitedRow(this, new GeneralServicesForTools.SimpleEvent_EventArgs());
            }
        }

        private void dataGridView1_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // RowIndex is -1 on the column header, so header right-clicks select nothing.
            if (e.Button == MouseButtons.Right && e.RowIndex >= 0)
            {
                // Selecting the row gives visual feedback on which row the context menu will act
                // on.
                dataGridView1.Rows[e.RowIndex].Selected = true;
                
            }
        }

        private void dataGridView1_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Recorded for every right-button release, including -1 from the column header,
                // and read later by the Add and Delete menu handlers.
                m_RightClickedRowIndex = e.RowIndex;
            }
        }

    }

    /// <summary>
    /// Describes one column for the SimpleTable.ColumnsList setter, which reads it once when the
    /// column is created.
    /// </summary>
    public class SimpleTableColumn {

        public SimpleTableColumn()
        {
            // ColumnHeaderAlignment is applied only when this flag is set, so a default
            // description leaves the header alignment unchanged.
            this.IsChangeColumnHeaderAlignment = false;
        }

        public string ColumnName{get;set;}
        public string ColumnHeader{get;set;}
        public bool IsCanResize { get; set; }
        public Color ColumnBackground { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsFrozen { get; set; }
        public DataGridViewColumnSortMode SortMode { get; set; }

        public bool IsChangeColumnHeaderAlignment;
        public DataGridViewContentAlignment ColumnHeaderAlignment;
        public string ToolTip { get; set; }
        public bool IsCheckBoxColumn { get; set; }
    }
}
#pragma warning restore 1591
