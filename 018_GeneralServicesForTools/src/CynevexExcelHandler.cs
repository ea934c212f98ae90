/*
 * Drives Excel through COM interop to open or create one workbook, read its used cells as rows,
 * write rows, save and add a line chart. The application, workbook, active sheet, used range, path
 * and saved culture are fields shared by every method. OpenFile must run first to set them.
 * CloseFile must run last to quit the application, release each COM object and restore the thread
 * culture.
 */
using System;
using System.Collections;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Globalization;

namespace GeneralServicesForTools
{
    public class CynevexExcelHandler
    {
        public class CynevexExcelHandlerException : Exception
        {
            public CynevexExcelHandlerException(string message)
                : base(message)
            {
            }
        }

        Application m_ExcelApp;
        Workbook m_WorkBook;
        Worksheet m_WorkSheet;
        Range m_FileUsedRange;
        String m_FilePath = "";
        /// <summary>
        /// Thread culture from before OpenFile; CloseFile puts it back.
        /// </summary>
        CultureInfo m_CultInfo;

        /// <summary>
        /// Opens filePath if it exists; otherwise starts a new empty workbook that Save later
        /// writes to that path. With isHebrewFormat, the current thread's culture becomes he-IL
        /// until CloseFile.
        /// </summary>
        public void OpenFile(String filePath,
                             bool readOnly,
                             bool openApp, 
                             bool isHebrewFormat = false)
        {
            m_FilePath = filePath;
            m_CultInfo = Thread.CurrentThread.CurrentCulture;

            if (isHebrewFormat)
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("he-IL");
            }

            // Starts a new spreadsheet application (with the interop assembly, a new process through
            // COM), so every open needs a matching CloseFile or the process stays running.
            m_ExcelApp = new Application();
            if (openApp)
            {
                m_ExcelApp.Visible = true;
            }

            // Suppresses dialogs, so a SaveAs onto an existing file does not stop for a prompt.
            m_ExcelApp.DisplayAlerts = false;
            if (File.Exists(filePath))
            {
                try
                {
                    // An open failure is passed on to the caller with its original cause.
                    m_WorkBook = m_ExcelApp.Workbooks.Open(filePath, 0, readOnly, 5, "", "", true,
                    XlPlatform.xlWindows, "\t", false, false, 0, true, 1, 0);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            else
            {
                m_WorkBook = m_ExcelApp.Workbooks.Add(Type.Missing);
            }

            // Only the active sheet is used, and ReadFromFile reads the range found here, not
            // cells written later outside it.
            m_WorkSheet = (Worksheet)m_WorkBook.ActiveSheet;
            m_FileUsedRange = m_WorkSheet.UsedRange;
        }

        /// <summary>
        /// Saves the CSV beside its source with an .xls extension, using its own application in
        /// place of m_ExcelApp. The finally block closes it even if the open or the save fails.
        /// </summary>
        public void ConvertCsvToXls(string filePath)
        {
            try
            {
                m_ExcelApp = new Application();
                try
                {
                    // A failed open is passed on to the caller; the finally block still closes the
                    // application.
                    m_WorkBook = m_ExcelApp.Workbooks._Open(filePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, false, Type.Missing, Type.Missing, false);
                }
                catch (Exception)
                {
                    throw;
                }

                // Removes only the file name's last extension, so "data.log.csv" saves as
                // "data.log.xls". A file name with no dot keeps its whole name.
                string filePathWithOutExtention = Path.ChangeExtension(filePath, null);
                m_WorkBook.SaveAs(filePathWithOutExtention + ".xls", Microsoft.Office.Interop.Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            finally
            {
                CloseFile();
            }
        }

        /// <summary>
        /// Every member is checked for null, so this runs after a partial OpenFile. Close and Quit
        /// failures are swallowed so the COM releases still happen.
        /// </summary>
        public void CloseFile()
        {
            if (m_FileUsedRange != null)
            {
                releaseObject(m_FileUsedRange);
            }

            if (m_WorkBook != null)
            {
                try
                {
                    // The first false discards unsaved edits, so call Save first to keep them.
                    m_WorkBook.Close(false, false, false); 
                }
                catch (Exception)
                {
                    //Messages are ignored.
                }

                releaseObject(m_WorkBook);
                m_WorkBook = null;
            }

            if (m_ExcelApp != null)
            {
                try
                {
                    m_ExcelApp.Quit();
                }
                catch (Exception)
                {
                    //Messages are ignored.
                }

                releaseObject(m_ExcelApp);
                m_ExcelApp = null;
                GC.Collect();
            }

            if (m_WorkSheet != null)
            {
                releaseObject(m_WorkSheet);
            }

            if (m_CultInfo != null)
            {
                Thread.CurrentThread.CurrentCulture = m_CultInfo;
            }
        }

        public void Save()
        {
            try
            {
                // Saves to the path given to OpenFile in the default format, and any save failure
                // is passed on to the caller.
                m_WorkBook.SaveAs(m_FilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, 
                                  Type.Missing, XlSaveAsAccessMode.xlNoChange, 
                                  Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns one ArrayList per used row, each holding Value2 of every used column: numbers
        /// come back as doubles, dates as serial numbers and empty cells as null. Cells is relative
        /// to the used range, so if that range starts at B2, row 1 column 1 is B2. On failure the
        /// application is quit and the error rethrown.
        /// </summary>
        public ArrayList ReadFromFile()
        {
            ArrayList itemList = new ArrayList();

            try
            {
                for (int i = 0; i < m_FileUsedRange.Rows.Count; i++)
                {
                    ArrayList vals = new ArrayList();
                    for (int j = 1; j <= m_FileUsedRange.Columns.Count; j++)
                    {
                        vals.Add((m_FileUsedRange.Cells[i + 1, j] as Range).Value2);
                    }

                    itemList.Add(vals);
                }

            }
            catch (Exception)
            {
                m_ExcelApp.Quit();
                throw;
            }

            return itemList;
        }

        /// <summary>
        /// rowIndex is zero-based and counts from the sheet's top: rowIndex 0 with three strings
        /// fills A1, B1 and C1.
        /// </summary>
        public void WriteRowToFile(List<string> rowList, int rowIndex)
        {
            for (int i = 0; i < rowList.Count; i++)
            {
                m_WorkSheet.Cells[rowIndex+1, i + 1] = rowList[i];
            }
        }

        /// <summary>
        /// Drops one COM reference; a release failure is ignored, and a collection runs each time.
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

        /// <summary>
        /// Needs OpenFile first; before it m_ExcelApp is null and this throws
        /// NullReferenceException.
        /// </summary>
        public void OpenApp()
        {
            m_ExcelApp.Visible = true;
        }

        /// <summary>
        /// Adds a 300 by 300 point line chart at left 100, top 20 on the sheet. Each column of the
        /// cell range between the two addresses, such as "A1" and "B10", is plotted as one series.
        /// </summary>
        public void CreateChart( string rangeStart, string rangeEnd )
        {
            ChartObjects chartObjs = (ChartObjects)m_WorkSheet.ChartObjects(Type.Missing);
            ChartObject myChart = chartObjs.Add(100, 20, 300, 300);
            Chart chartPage = myChart.Chart;
            chartPage.ChartType = XlChartType.xlLine;
            Range chartRange;
            chartRange = m_WorkSheet.get_Range(rangeStart, rangeEnd);
            chartPage.SetSourceData(chartRange, XlRowCol.xlColumns);
        }
    }
}
