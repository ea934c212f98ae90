/*
 * STAND-IN for Microsoft Excel's COM interop assembly (Microsoft.Office.Interop.Excel).
 * Excel is a host program that can't be had here, so this holds only the members that
 * CynevexExcelHandler calls. A workbook is a plain grid of cells in memory: Open/_Open read a
 * text file (tab, comma or semicolon separated), cells are read and written through Cells/
 * Value2, and SaveAs/Save write the cells it holds as tab-separated text lines. Charts are kept
 * as plain objects and are not drawn or saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlPlatform { xlMacintosh = 1, xlWindows = 2, xlMSDOS = 3 }
    public enum XlFileFormat { xlCSV = 6, xlWorkbookNormal = -4143 }
    public enum XlSaveAsAccessMode { xlNoChange = 1, xlShared = 2, xlExclusive = 3 }
    public enum XlChartType { xlLine = 4 }
    public enum XlRowCol { xlRows = 1, xlColumns = 2 }

    /// <summary>The spreadsheet program; created through its CLSID like the real one.</summary>
    [ComVisible(true), Guid("00024500-0000-0000-C000-000000000046")]
    public class Application
    {
        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();
        public void Quit() { Workbooks.List.Clear(); }
    }

    public class Workbooks
    {
        internal readonly List<Workbook> List = new List<Workbook>();

        /// <summary>
        /// Reads any file as delimited text, choosing a separator per line (Delimiter if the line
        /// holds it, else tab, semicolon, comma) and skipping empty fields; Excel instead opens
        /// real workbook formats.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null,
            object Password = null, object WriteResPassword = null, object IgnoreReadOnlyRecommended = null,
            object Origin = null, object Delimiter = null, object Editable = null, object Notify = null,
            object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            Workbook book = new Workbook();
            ((Worksheet)book.ActiveSheet).Load(Filename, Delimiter as string);
            List.Add(book);
            return book;
        }

        public Workbook _Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter,
            object Editable, object Notify, object Converter, object AddToMru)
        {
            return Open(Filename, Delimiter: Delimiter);
        }

        public Workbook Add(object Template)
        {
            Workbook book = new Workbook();
            List.Add(book);
            return book;
        }
    }

    public class Workbook
    {
        private readonly Worksheet m_Sheet = new Worksheet();
        private string m_Path;

        public object ActiveSheet { get { return m_Sheet; } }

        /// <summary>
        /// FileFormat and the other options are ignored: the cells are always written as
        /// tab-separated text, even for xlCSV, which Excel writes comma-separated.
        /// </summary>
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution,
            object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            m_Path = (string)Filename;
            m_Sheet.SaveText(m_Path);
        }

        /// <summary>
        /// Filename is ignored, and the sheet is rewritten only to the path of an earlier SaveAs;
        /// Excel would save under the given Filename.
        /// </summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            if (SaveChanges is bool && (bool)SaveChanges && m_Path != null)
                m_Sheet.SaveText(m_Path);
        }
    }

    public class Worksheet
    {
        // Cells by (row, column), both 1-based as in Excel.
        internal readonly SortedDictionary<int, SortedDictionary<int, object>> CellValues =
            new SortedDictionary<int, SortedDictionary<int, object>>();
        private readonly ChartObjects m_Charts = new ChartObjects();

        public CellsAccessor Cells { get { return new CellsAccessor(this); } }

        /// <summary>
        /// Always anchored at A1, unlike Excel, whose used range starts at the first used cell.
        /// </summary>
        public Range UsedRange
        {
            get
            {
                int rows = CellValues.Count == 0 ? 0 : CellValues.Keys.Max();
                int cols = CellValues.Count == 0 ? 0 : CellValues.Values.Max(r => r.Count == 0 ? 0 : r.Keys.Max());
                return new Range(this, 1, 1, rows, cols);
            }
        }

        /// <summary>
        /// Index is ignored and the whole collection comes back; in Excel an index selects one
        /// ChartObject.
        /// </summary>
        public object ChartObjects(object Index) { return m_Charts; }

        public Range get_Range(object Cell1, object Cell2)
        {
            int r1, c1, r2, c2;
            ParseAddress((string)Cell1, out r1, out c1);
            ParseAddress((string)Cell2, out r2, out c2);
            return new Range(this, r1, c1, r2 - r1 + 1, c2 - c1 + 1);
        }

        internal object GetValue(int row, int col)
        {
            SortedDictionary<int, object> r;
            object v;
            return CellValues.TryGetValue(row, out r) && r.TryGetValue(col, out v) ? v : null;
        }

        internal void SetValue(int row, int col, object value)
        {
            SortedDictionary<int, object> r;
            if (!CellValues.TryGetValue(row, out r))
                CellValues[row] = r = new SortedDictionary<int, object>();
            r[col] = value;
        }

        internal void Load(string path, string delimiter)
        {
            CellValues.Clear();
            string[] lines = File.ReadAllLines(path);
            for (int i = 0; i < lines.Length; i++)
            {
                char sep = !string.IsNullOrEmpty(delimiter) && lines[i].Contains(delimiter) ? delimiter[0]
                         : lines[i].Contains('\t') ? '\t' : lines[i].Contains(';') ? ';' : ',';
                string[] parts = lines[i].Split(sep);
                for (int j = 0; j < parts.Length; j++)
                {
                    if (parts[j] == "")
                        continue;
                    double number;
                    SetValue(i + 1, j + 1, double.TryParse(parts[j], System.Globalization.NumberStyles.Float,
                        System.Globalization.CultureInfo.InvariantCulture, out number) ? (object)number : parts[j]);
                }
            }
        }

        internal void SaveText(string path)
        {
            Range used = UsedRange;
            List<string> lines = new List<string>();
            for (int i = 1; i <= used.Rows.Count; i++)
            {
                string[] cells = new string[used.Columns.Count];
                for (int j = 1; j <= cells.Length; j++)
                    cells[j - 1] = Convert.ToString(GetValue(i, j), System.Globalization.CultureInfo.InvariantCulture);
                lines.Add(string.Join("\t", cells));
            }
            File.WriteAllLines(path, lines);
        }

        private static void ParseAddress(string address, out int row, out int col)
        {
            string letters = new string(address.TakeWhile(char.IsLetter).ToArray()).ToUpperInvariant();
            col = letters.Aggregate(0, (c, ch) => c * 26 + (ch - 'A' + 1));
            row = int.Parse(address.Substring(letters.Length));
        }
    }

    /// <summary>Cells[row, column]; reading gives a one-cell Range, writing sets the value.</summary>
    public class CellsAccessor
    {
        private readonly Worksheet m_Sheet;
        private readonly int m_Row, m_Col;
        internal CellsAccessor(Worksheet sheet, int row = 1, int col = 1) { m_Sheet = sheet; m_Row = row; m_Col = col; }

        public object this[object row, object column]
        {
            get { return new Range(m_Sheet, m_Row + Convert.ToInt32(row) - 1, m_Col + Convert.ToInt32(column) - 1, 1, 1); }
            set { m_Sheet.SetValue(m_Row + Convert.ToInt32(row) - 1, m_Col + Convert.ToInt32(column) - 1, value is Range ? ((Range)value).Value2 : value); }
        }
    }

    public class Range
    {
        private readonly Worksheet m_Sheet;
        private readonly int m_Row, m_Col, m_RowCount, m_ColCount;

        internal Range(Worksheet sheet, int row, int col, int rowCount, int colCount)
        {
            m_Sheet = sheet; m_Row = row; m_Col = col; m_RowCount = rowCount; m_ColCount = colCount;
        }

        public Counted Rows { get { return new Counted(m_RowCount); } }
        public Counted Columns { get { return new Counted(m_ColCount); } }
        public CellsAccessor Cells { get { return new CellsAccessor(m_Sheet, m_Row, m_Col); } }

        /// <summary>
        /// Only the top-left cell is read or written; Excel gives a two-dimensional array for a
        /// multi-cell range.
        /// </summary>
        public object Value2
        {
            get { return m_Sheet.GetValue(m_Row, m_Col); }
            set { m_Sheet.SetValue(m_Row, m_Col, value); }
        }
    }

    public class Counted
    {
        internal Counted(int count) { Count = count; }
        public int Count { get; }
    }

    public class ChartObjects
    {
        /// <summary>
        /// The new chart is not kept by the collection or the sheet, unlike Excel, which adds it to
        /// the sheet.
        /// </summary>
        public ChartObject Add(double Left, double Top, double Width, double Height) { return new ChartObject(); }
    }

    public class ChartObject
    {
        public Chart Chart { get; } = new Chart();
    }

    public class Chart
    {
        public XlChartType ChartType { get; set; }
        public Range SourceData { get; private set; }
        public void SetSourceData(Range Source, object PlotBy) { SourceData = Source; }
    }
}
