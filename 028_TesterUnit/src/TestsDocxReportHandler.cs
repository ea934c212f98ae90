/*
 * Writes a test report as an RTF document through NRtfTree's RtfDocument. Calls go in this order:
 * constructor, WriteHeader, one WriteSingleTestResults per test, an optional WriteUserComment,
 * WriteFooter, then Close. AddDuration and AddTestsTotalResult need WriteHeader first, because
 * they replace the "DURATION" and "Passed or Failed" placeholders that the header writes. Each
 * method takes its style from RegularTextFormat, which builds a new 12 pt black format on every
 * read, so colour or bold set in one method never carries into another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using GeneralServicesForTools;

using NRtfTree.Util;

namespace TesterUnit
{
    public class TestsDocxReportHandler
    {
        /// <summary>
        /// Printed at the top of every report.
        /// </summary>
        public const string TESTER_VERSION = "1.0";
        private RtfDocument m_RtfReportDocument;
        /// <summary>
        /// Running test number, which is 1 after the first WriteSingleTestResults call.
        /// </summary>
        int m_TestsCounter;
        string m_ReportFilePath;

        public enum TestResultTypes
        {
            Confirmed,
            Skipped,
            Passed,
            Failed
        }

        /// <summary>
        /// Throws DirectoryNotFoundException when the report's folder does not exist. A bare file
        /// name has an empty folder name, so it throws too.
        /// </summary>
        public TestsDocxReportHandler(string reportFilePath)
        {
            string dir = Path.GetDirectoryName(reportFilePath);
            if (!Directory.Exists(dir))
            {
                throw new DirectoryNotFoundException();
            }

            m_ReportFilePath = reportFilePath;
            m_RtfReportDocument = new RtfDocument(reportFilePath);
        }

        public void Close()
        {
            m_RtfReportDocument.Close();
            string rtfExt =".RTF";
            string docExt = ".doc";
            m_ReportFilePath.Replace(rtfExt, docExt);
        }

        /// <summary>
        /// Passed gives green text and Failed red text; Confirmed or Skipped replace the
        /// placeholder with empty text.
        /// </summary>
        public void AddTestsTotalResult(TestResultTypes testsTotalResult)
        {

            RtfTextFormat textFormat = RegularTextFormat;
            string str = "";

            if (testsTotalResult == TestResultTypes.Passed)
            {
                textFormat.color = Color.Green;
                str = "Passed";
            }
            else if (testsTotalResult == TestResultTypes.Failed)
            {
                textFormat.color = Color.Red;
                str = "Failed";
            }

            // The search format must match the format the placeholder was written with (bold,
            // 12 pt) for the replacement to find it.
            RtfTextFormat placeholderFormat = RegularTextFormat;
            placeholderFormat.bold = true;
            textFormat.bold = true;
            m_RtfReportDocument.ReplaceText("Passed or Failed", placeholderFormat, str, textFormat);
        }

        public void AddDuration(TimeSpan testsDuration)
        {
            RtfTextFormat textFormat = RegularTextFormat;

            // "F02" gives two decimals, so 90 seconds becomes "Duration: 1.50 minutes". The
            // placeholder was written in the regular format, so the search uses the same format.
            string str = "Duration: " + testsDuration.TotalMinutes.ToString("F02") + " minutes";
            m_RtfReportDocument.ReplaceText("DURATION", RegularTextFormat, str, textFormat);
        }

        void AddNewLine(int numberOfLines)
        {
            for (int i = 0; i < numberOfLines; i++)
            {
                m_RtfReportDocument.AddNewLine();
            }
        }

        /// <summary>
        /// Writes underlined tab characters to draw a horizontal rule, and turns underline on in
        /// the format it receives.
        /// </summary>
        void DrawLine(int numberOfLines, RtfTextFormat format)
        {
            format.underline = true;
            for (int i = 0; i < numberOfLines; i++)
            {
                m_RtfReportDocument.AddText("\t",format);
            }
        }

        /// <summary>
        /// Writes the text \tab, the RTF control word for a tab, rather than the tab characters
        /// DrawLine uses.
        /// </summary>
        void AddTabs(int numberOfLines, RtfTextFormat format)
        {
            for (int i = 0; i < numberOfLines; i++)
            {
                m_RtfReportDocument.AddText(@"\tab", format);
            }
        }

        void AddSpaces(int numberOfLines, RtfTextFormat format)
        {
            for (int i = 0; i < numberOfLines; i++)
            {
                m_RtfReportDocument.AddText(" ", format);
            }
        }
        /// <summary>
        /// Doubles each backslash, so C:\dir becomes C:\\dir, because RTF reads a single backslash
        /// as the start of a control word.
        /// </summary>
        public string DoubleBackSlash(string theStr)
        {
            theStr = theStr.Replace(@"\", @"\\");
            return theStr;
        }

        /// <summary>
        /// Besides the fixed fields, the header lists every file named in the burn package with its
        /// version. It also writes the "DURATION" and bold "Passed or Failed" placeholders that
        /// AddDuration and AddTestsTotalResult replace later.
        /// </summary>
        public void WriteHeader(string dateTime, string technician, string burnFilePackagePath, string serialNumber, string motorBurnInTime)
        {
            RtfTextFormat format = RegularTextFormat;
            m_RtfReportDocument.AddText("Automatic Test Version: " + TESTER_VERSION, format);
            AddNewLine(2);
            AddTabs(1, format);
            m_RtfReportDocument.AddText("Test Report – Controller S/N  " + serialNumber, format);
            AddNewLine(1);
            DrawLine(64, format);
            AddNewLine(2);
            format.underline = false;
            m_RtfReportDocument.AddText("Date and time: ", format);
            m_RtfReportDocument.AddText(dateTime, format);
            AddNewLine(2);
            m_RtfReportDocument.AddText("Technician: ", format);
            m_RtfReportDocument.AddText(technician, format);
            AddNewLine(1);
            burnFilePackagePath = DoubleBackSlash(burnFilePackagePath);
            m_RtfReportDocument.AddText("Burn file package: ", format);
            m_RtfReportDocument.AddText(burnFilePackagePath, format);
            AddNewLine(1);
            GetBurnFile(burnFilePackagePath);
            m_RtfReportDocument.AddText("Driver burn-in time: ", format);
            m_RtfReportDocument.AddText(motorBurnInTime, format);
            m_RtfReportDocument.AddText(" minutes", format);
            AddNewLine(2);
            m_RtfReportDocument.AddText("DURATION", format);
            AddNewLine(1);
            DrawLine(64, format);
            AddNewLine(2);
            format.underline = false;
            AddTabs(5, format);
            format.bold = true;
            // Written bold at 12 pt in black, the exact format AddTestsTotalResult searches with.
            m_RtfReportDocument.AddText("Passed or Failed", format);
            AddNewLine(1);
            format.bold = false;
            DrawLine(64, RegularTextFormat);
            format = RegularTextFormat;
            AddNewLine(2);
            m_RtfReportDocument.AddText("Tests results:", format);
            AddNewLine(2);
        }

        /// <summary>
        /// Splits at the first colon and skips the colon plus one character after it. For example,
        /// "Firmware: C:\fw.hex" gives type "Firmware" and path "C:\fw.hex". A line with no colon
        /// sets both outputs to null.
        /// </summary>
        void GetFileData(string fileLine, ref string fileType,ref string filePath)
        {
            int ind = fileLine.IndexOf(":");
            if (ind < 0)
            {
                fileType = null;
                filePath = null;
                return;
            }
            fileType = fileLine.Substring(0, ind);
            filePath = fileLine.Substring(ind + 2);
        }

        /// <summary>
        /// Swaps the extension for "ver", e.g. "fw.hex" reads "fw.ver". Any read error yields an
        /// empty version.
        /// </summary>
        string GetBurnFileVersion(string burnFilePath)
        {
            int ind = burnFilePath.LastIndexOf(".");
            if (ind < 0)
            {
                return "";
            }
            burnFilePath = burnFilePath.Substring(0, ind + 1);
            burnFilePath = burnFilePath + "ver";
            string retStr = "";
            try
            {
                StreamReader sr = new StreamReader(burnFilePath);
                retStr = sr.ReadLine();
                sr.Close();
            }
            catch (Exception)
            {
                return "";
            }
            return retStr;
        }

        void WriteBurnFile(string fileType, string filePath)
        {
            RtfTextFormat format = RegularTextFormat;
            AddTabs(1, format);
            m_RtfReportDocument.AddText(fileType + " file: ", format);
            filePath = DoubleBackSlash(filePath);
            m_RtfReportDocument.AddText(filePath, format);
            AddNewLine(1);
            AddTabs(1, format);
            m_RtfReportDocument.AddText("Version: ", format);
            m_RtfReportDocument.AddText(GetBurnFileVersion(filePath), format);
            AddNewLine(1);
        }

        /// <summary>
        /// An empty path skips the section; each "Type: path" line of the package file adds one
        /// file entry with its version, and a blank line or one without a colon is skipped.
        /// </summary>
        void GetBurnFile(string burnFilePackagePath)
        {
            if(burnFilePackagePath =="")
                return;
            StreamReader sr = new StreamReader(burnFilePackagePath);

            string tmp = sr.ReadLine();
            
            while (tmp != null)
            {
                string fileType=null;
                string filePath=null;
                GetFileData(tmp, ref fileType, ref filePath);
                if (filePath != null)
                {
                    WriteBurnFile(fileType, filePath);
                }
                tmp = sr.ReadLine();
            }
        }

        /// <summary>
        /// At most eight values go on a line, and after the eighth the line wraps and is indented,
        /// so 10 values give 8 and then 2. Each value is followed by ", " and shows in red when its
        /// flag is false. The flag list must be at least as long as the value list.
        /// </summary>
        void WriteMeasuredValues(List<string> measuredValues, List<bool> isMeasuredValuesValid)
        {
            if (measuredValues == null || measuredValues.Count == 0)
            {
                return;
            }

            RtfTextFormat format = RegularTextFormat;
            AddTabs(1, format);
            m_RtfReportDocument.AddText("Measured: ", format);
            int counter = 0;
            for (int i = 0; i < measuredValues.Count; i++)
            {
                if (counter > 7)
                {
                    counter = 0;
                    AddNewLine(1);
                    AddTabs(1, format);
                }

                if (!isMeasuredValuesValid[i])
                {
                    format.color = Color.Red;
                }
                else
                {
                    format.color = Color.Black;
                }

                m_RtfReportDocument.AddText(measuredValues[i] + ", ", format);
                counter++;
            }
            AddNewLine(1);

        }

        /// <summary>
        /// Numbers each call from 1 and writes the name, then tabs and the coloured result word.
        /// The measured values follow on the next lines.
        /// </summary>
        public void WriteSingleTestResults(string testName, TestResultTypes testResult,List<string> measuredValues, List<bool> isMeasuredValuesValid)
        {
            m_TestsCounter++;

            RtfTextFormat format = RegularTextFormat;

            string testIndexAndName = "Test " + m_TestsCounter.ToString() + ": " + testName;
            m_RtfReportDocument.AddText(testIndexAndName, format);

            string testResultStr = "";
            switch (testResult)
            {
                case TestResultTypes.Confirmed:
                    format.color = Color.Green;
                    testResultStr = "Confirmed";
                    break;

                case TestResultTypes.Skipped:
                    format.color = Color.Black;
                    testResultStr = "Skipped";
                    break;

                case TestResultTypes.Passed:
                    format.color = Color.Green;
                    testResultStr = "Passed";
                    break;

                case TestResultTypes.Failed:
                    format.color = Color.Red;
                    testResultStr = "Failed";
                    break;

            }


            // A rough width used to pick how many tabs align the result word: characters of the
            // name line plus the result word, times the 12 pt size. For example, "Test 3: Check
            // Voltage" (21) plus "Passed" (6) gives 27 × 12 = 324, which is under 350, so 8 tabs.
            int length = testIndexAndName.Length + testResultStr.Length;
            length *= format.size;
            // These exact test names get fixed tab counts instead of the width rule.
            if (testName == "Connect all the tester cables" || testName == "Power on the 220v AC voltage")
            {
                AddTabs(5, format);
            }
            else if (testName == "Check FPGA Version " || testName == "Check Analog Input")
            {
                AddTabs(6, format);
            }
            else if (testName == "Power on the 220v AC voltage - verify" || testName == "Check the CAN Communication")
            {
                AddTabs(4, format);
            }
            else if (testName == "Perform burn in for 2 minutes with repetitive PTP motion")
            {
                AddTabs(1, format);
            }
            else if (length < 225)
            {
                AddTabs(9, format);
            }
            else if (length < 350)
            {
                AddTabs(8, format);
            }
            else if (length < 410)
            {
                AddTabs(7, format);
            }
            else if (length < 500)
            {
                AddTabs(6, format);
            }
            else if (length < 539)
            {
                AddTabs(5, format);
            }
            else if (length < 570)
            {
                AddTabs(4, format);
            }
            else if (length < 670)
            {
                AddTabs(3, format);
            }
            else
            {
                AddTabs(2, format);
            }

            m_RtfReportDocument.AddText(testResultStr, format);
            AddNewLine(1);

            WriteMeasuredValues(measuredValues, isMeasuredValuesValid);
        }

        public void WriteUserComment(string comment)
        {
            RtfTextFormat format = RegularTextFormat;

            // The user comment starts on a new page after the test results.
            m_RtfReportDocument.AddPageBreak();
            DrawLine(64, RegularTextFormat);
            AddNewLine(2);
            m_RtfReportDocument.AddText("User comment: ", format);
            AddNewLine(1);
            m_RtfReportDocument.AddText(comment, format);
            AddNewLine(2);
        }

        public void WriteFooter(string technician)
        {
            RtfTextFormat format = RegularTextFormat;

            DrawLine(64, format);
            AddNewLine(2);
            format = RegularTextFormat;
            m_RtfReportDocument.AddText("Name: ", format);
            m_RtfReportDocument.AddText(technician, format);
            AddTabs(2, format);
            m_RtfReportDocument.AddText("Date: ", format);
            DateTime dt = DateTime.Now;

            // Uses the first of the current culture's standard date and time strings for the
            // present moment.
            string date = dt.GetDateTimeFormats()[0];
            m_RtfReportDocument.AddText(date, format);
            AddTabs(2, format);
            m_RtfReportDocument.AddText("Signature: ", format);
            // A short underlined run of 10 tabs serves as the signature line.
            DrawLine(10, RegularTextFormat);
        }

        /// <summary>
        /// A new object on every read, so changes a method makes to its format never reach other
        /// calls.
        /// </summary>
        RtfTextFormat RegularTextFormat
        {
            get
            {
                return new RtfTextFormat { size = 12, bold = false, underline = false, color = Color.Black };
            }
        }
    }
}
