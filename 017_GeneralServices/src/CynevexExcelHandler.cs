/*
 * Wraps one Excel COM session for reading, writing and charting a single worksheet. OpenFile
 * starts Excel, opens or creates a workbook, and caches the active sheet and its used range in
 * fields. ReadFromFile, WriteRowToFile, CreateChart, OpenApp and Save depend on those fields, so
 * OpenFile must run first. CloseFile ends the session: it closes the workbook without saving,
 * quits Excel, releases the COM references and restores the thread culture that OpenFile saved.
 * ConvertCsvToXls runs its own session and ends it through CloseFile.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Globalization;
using Excel = Microsoft.Office.Interop.Excel;

namespace GeneralServices
{
    public class CynevexExcelHandler
    {
        #region New Excel

        public class CynevexExcelHandlerException : Exception
        {
            public CynevexExcelHandlerException(string message)
                : base(message)
            {
            }
        }

        private Excel.Application m_ExcelApp;
        private Excel.Workbook m_WorkBook;
        private Excel.Worksheet m_WorkSheet;
        private Excel.Range m_FileUsedRange;
        /// <summary>
        /// Thread culture captured by OpenFile before any change; CloseFile puts it back.
        /// </summary>
        private CultureInfo m_CultInfo;

        /// <summary>
        /// Path given to OpenFile; Save writes there even when OpenFile created a new workbook
        /// because no file existed.
        /// </summary>
        private string m_FilePath = "";

        public void OpenFile(string filePath, bool readOnly, bool openApp, bool isHebrewFormat = false)
        {
            m_FilePath = filePath;

            //	Save current thread culture so it will not affect Excel format
            m_CultInfo = Thread.CurrentThread.CurrentCulture;

            if (isHebrewFormat)
            {
                // Only the calling thread's culture changes, and it stays he-IL until CloseFile
                // restores the saved one.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("he-IL");
            }

            Type excelType = Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"));
            // Creates the COM object for this class id and casts it to the Excel application
            // interface.
            m_ExcelApp = (Excel.Application)Activator.CreateInstance(excelType);

            if (openApp == true)
            {
                m_ExcelApp.Visible = true;
            }

            // Prevents Excel prompts, so calls such as SaveAs over an existing file do not wait on
            // a dialog.
            m_ExcelApp.DisplayAlerts = false;

            if (File.Exists(filePath) == true)
            {
                // If opening fails, Excel is closed, the culture is restored and the exception is
                // rethrown to the caller.
                try
                {
                    m_WorkBook = m_ExcelApp.Workbooks.Open(
                        filePath,
                        0,
                        readOnly,
                        5,
                        "",
                        "",
                        true,
                        Excel.XlPlatform.xlWindows, "\t",
                        false,
                        false,
                        0,
                        true,
                        1,
                        0);
                }
                catch (Exception)
                {
                    CloseFile();
                    throw;
                }
            }
            else
            {
                // With no file at the path, the session starts from an empty workbook, and Save
                // later creates the file.
                m_WorkBook = m_ExcelApp.Workbooks.Add(Missing.Value);
            }

            m_WorkSheet = (Excel.Worksheet)m_WorkBook.ActiveSheet;
            // UsedRange is captured once here, so ReadFromFile sees the sheet as it was when
            // opened, not rows written since.
            m_FileUsedRange = m_WorkSheet.UsedRange;
        }

        /// <summary>
        /// Opens the file in a new Excel instance, saves a copy in the xls workbook format, and
        /// ends the session through the finally block even when opening or saving throws.
        /// </summary>
        public void ConvertCsvToXls(string filePath)
        {
            try
            {
                Type excelType = Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"));
                m_ExcelApp = (Excel.Application)Activator.CreateInstance(excelType);

                try
                {
                    m_WorkBook = m_ExcelApp.Workbooks._Open(filePath, Type.Missing,
                        Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                        false, Type.Missing, Type.Missing, false);
                }
                catch (Exception)
                {
                    throw;
                }

                // For example, C:\data\report.csv becomes C:\data\report.xls; the path is cut at
                // its last dot, wherever that dot falls.
                int colIndex = filePath.LastIndexOf(".");
                string csvName = filePath.Substring(0, colIndex);
                m_WorkBook.SaveAs(csvName + ".xls", Excel.XlFileFormat.xlWorkbookNormal, Missing.Value, Missing.Value,
                    Missing.Value, Missing.Value, Excel.XlSaveAsAccessMode.xlNoChange, Missing.Value, Missing.Value, Missing.Value,
                    Missing.Value, Missing.Value);
            }
            finally
            {
                CloseFile();
            }
        }

        /// <summary>
        /// Each step checks its field for null, so this can run after OpenFile fails partway, as
        /// OpenFile's catch does.
        /// </summary>
        public void CloseFile()
        {
            if (m_FileUsedRange != null)
            {
                this.releaseObject(m_FileUsedRange);
            }

            if (m_WorkBook != null)
            {
                try
                {
                    // SaveChanges is false, so any edits not written by Save are lost.
                    m_WorkBook.Close(false, false, false);
                }
                catch (Exception)
                {
                }

                releaseObject(m_WorkBook);
                m_WorkBook = null;
            }

            if (m_ExcelApp != null)
            {
                try
                {
                    // Errors from Close and Quit are ignored so that the COM references are still
                    // released.
                    m_ExcelApp.Quit();
                }
                catch (Exception)
                {
                }

                releaseObject(m_ExcelApp);
                m_ExcelApp = null;
                GC.Collect();
            }

            if (m_WorkSheet != null)
            {
                releaseObject(m_WorkSheet);
            }

            //	Restore culture info
            if (m_CultInfo != null)
            {
                Thread.CurrentThread.CurrentCulture = m_CultInfo;
            }
        }

        /// <summary>
        /// Errors are passed on to the caller, so a failed save is signalled.
        /// </summary>
        public void Save()
        {
            try
            {
                // With no format argument, SaveAs uses its default format. OpenFile must have set
                // m_WorkBook first, or this throws NullReferenceException.
                m_WorkBook.SaveAs(m_FilePath, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                    Missing.Value, Excel.XlSaveAsAccessMode.xlNoChange, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns one ArrayList per used-range row, holding each cell's Value2 in column order.
        /// Numbers come back as double, text as string and empty cells as null. For example, a
        /// 2-row by 3-column range gives two lists of three values each.
        /// </summary>
        public ArrayList ReadFromFile()
        {
            ArrayList allLines = new ArrayList();

            try
            {
                for (int i = 0; i < m_FileUsedRange.Rows.Count; i++)
                {
                    ArrayList fileLine = new ArrayList();

                    for (int j = 1; j <= m_FileUsedRange.Columns.Count; j++)
                    {
                        // Cells is 1-based and relative to the used range, so if that range starts
                        // at B3, Cells[1,1] is B3.
                        fileLine.Add(((Excel.Range)m_FileUsedRange.Cells[i + 1, j]).Value2);
                    }

                    allLines.Add(fileLine);
                }
            }
            catch (Exception)
            {
                // Excel is quit before the exception is rethrown, but the fields still hold their
                // references for CloseFile.
                m_ExcelApp.Quit();
                throw;
            }

            return allLines;
        }

        /// <summary>
        /// rowIndex is zero-based and counts from A1 of the sheet, not from the used range:
        /// rowIndex 0 with a and b writes A1 and B1. Nothing reaches disk until Save.
        /// </summary>
        public void WriteRowToFile(List<string> rowList, int rowIndex)
        {
            for (int i = 0; i < rowList.Count; i++)
            {
                m_WorkSheet.Cells[rowIndex + 1, i + 1] = rowList[i];
            }
        }

        /// <summary>
        /// Releases this wrapper's reference, ignores any exception and forces a garbage collection
        /// on every call.
        /// </summary>
        private void releaseObject(object obj)
        {
            try
            {
                Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch
            {
                obj = null;
            }
            finally
            {
                GC.Collect();
            }
        }

        #endregion

        /// <summary>
        /// m_ExcelApp is only set between OpenFile and CloseFile.
        /// </summary>
        public void OpenApp()
        {
            m_ExcelApp.Visible = true;
        }

        /// <summary>
        /// Adds a line chart at left 100, top 20, sized 300 by 300 points. It plots the range
        /// between the two cell addresses, such as A1 and B10, with one series per column.
        /// </summary>
        public void CreateChart(string rangeStart, string rangeEnd)
        {
            Excel.ChartObjects chartObjects = (Excel.ChartObjects)m_WorkSheet.ChartObjects(Type.Missing);
            Excel.ChartObject chartObject = (Excel.ChartObject)chartObjects.Add(100, 20, 300, 300);
            Excel.Chart chartPage = chartObject.Chart;
            chartPage.ChartType = Excel.XlChartType.xlLine;

            Excel.Range dataRange = (Excel.Range)m_WorkSheet.get_Range(rangeStart, rangeEnd);
            chartPage.SetSourceData(dataRange, Excel.XlRowCol.xlColumns);
        }
    }
}
