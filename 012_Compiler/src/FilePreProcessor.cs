/*
 * Scans the text of a source file and each of its include files for preprocessor directives,
 * passing defines and variable definitions to their handlers and recording #information and #event
 * lines in the shared FileDependencyData. Include files are handled in list order before the main
 * file, and each file goes through defines, variable definitions, #information lines and #event
 * lines in that order. The genDataOcupiedItems array is passed by reference to the variable
 * handler, so occupied slots carry over from file to file. Event errors are reported as character
 * offsets into the file text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using GeneralServicesForTools;

namespace Compiler
{
    /// <summary>
    /// One #event directive: the name is the first word after the keyword and the function is the
    /// second.
    /// </summary>
    public class EventData
    {
        public string EventName;
        public string EventFunction;
    }

    /// <summary>
    /// ExceptionFileIndex is a character offset into the file text, not a line;
    /// ProjectCompiler_Exception converts it to a line number by counting CRLF breaks.
    /// </summary>
    public class FilePreProcessor_Exception : Exception
    {
        public int ExceptionFileIndex { get; set; }
        public string ErrorDescription { get; set; }

        public FilePreProcessor_Exception(int exceptionFileIndex)
        {
            ExceptionFileIndex = exceptionFileIndex;
        }
    }

    public class FilePreProcessor_InvalidEventExpression_Exception : FilePreProcessor_Exception
    {
        public FilePreProcessor_InvalidEventExpression_Exception(int exceptionFileIndex)
            : base(exceptionFileIndex)
        {
            ErrorDescription = "The event expression is invalid";
        }
    }

    public class FilePreProcessor
    {
        #region Progress event

        /// <summary>
        /// Every progress message, including those of the DefinesHandler created for each file,
        /// goes out through this event.
        /// </summary>
        public event CompilerEvent ProgressReportEvent;

        #endregion
 
        public void Process(string fileData, ref FileDependencyData fileDependencyData, ref bool[] genDataOcupiedItems)
        { 
            ReportProgress("Start preprocessing...");

            // Process the include files themself
            //
            foreach (string includeFilePath in fileDependencyData.IncludeFilesList)
            {
                // Include files are read whole from their paths; their directives land in the same
                // FileDependencyData as the main file's.
                StreamReader reader = new StreamReader(includeFilePath);
                string includeFileData = reader.ReadToEnd();
                reader.Close();

                ProcessSingleFile(includeFileData, ref fileDependencyData, ref genDataOcupiedItems);
            }

            // The main file comes last, after all of its includes.
            ProcessSingleFile(fileData, ref fileDependencyData, ref genDataOcupiedItems);
        }

        private void ProcessSingleFile(string fileData, ref FileDependencyData fileDependencyData, ref bool[] genDataOcupiedItems)
        {
            // Handle the definitions
            //
            DefinesHandler definesHandler = new DefinesHandler();
            // This subscription forwards the handler's messages to this class's own subscribers.
            definesHandler.ProgressReportEvent += ReportProgress;
            definesHandler.HandleDefines(fileData, ref fileDependencyData);

            // Handle the "define variables" case
            //
            DefineVarHandler defineVarHandler = new DefineVarHandler();
            defineVarHandler.HandleDefineVars(fileData, ref fileDependencyData, ref genDataOcupiedItems);

            // Handle the information definitions
            //
            GetInformation(fileData, ref fileDependencyData);

            // Handle the event definitions
            //
            GetEvents(fileData, ref fileDependencyData);

            ReportProgress("Preprocessing ended...");
        }

        /// <summary>
        /// Collects the rest of each #information line, trimmed of spaces and tabs; for
        /// "#information\tMain panel\r\n" the entry is "Main panel".
        /// </summary>
        private void GetInformation(string fileData, ref FileDependencyData fileDependencyData)
        {
            ReportProgress("Handle informatin processor directive...");

            int currentFileIndex = 0;
            while (currentFileIndex < fileData.Length)
            {
                // Get the information define
                //
                int informationStart = fileData.IndexOf("#information", currentFileIndex);
                if (informationStart < 0)
                {
                    break;
                }

                // A directive on the last line, with no CRLF after it, runs to the end of the
                // text.
                int newLineStart = fileData.IndexOf("\r\n", informationStart);
                if (newLineStart < 0)
                {
                    newLineStart = fileData.Length;
                }

                string information = fileData.Substring(informationStart + "#information".Length,
                    newLineStart - (informationStart + "#information".Length));

                char[] trimM = { ' ', '\t' };
                information = information.Trim(trimM);

                fileDependencyData.InformationList.Add(information);

                ReportProgress("Found information directive " + information + "...");

                // The next search starts at the CRLF, past the directive just read; when this
                // equals the text length the loop ends.
                currentFileIndex = newLineStart;
            }

            ReportProgress("Finished to handle informatin processor directive...");
        }

        // The syntax for event expression is:
        // #event<event><whitespace(s)><name><newline>
        //
        //e.g: #event TestButton_OnClick	Func_TestButton_OnClick
        //
        private void GetEvents(string fileData, ref FileDependencyData fileDependencyData)
        {
            ReportProgress("Handle event processor directive...");

            int currentFileIndex = 0;
            while (currentFileIndex < fileData.Length)
            {
                // Get the event define
                //
                int eventStart = fileData.IndexOf("#event", currentFileIndex);
                if (eventStart < 0)
                {
                    break;
                }

                int newLineStart = fileData.IndexOf("\r\n", eventStart);
                if (newLineStart < 0)
                {
                    newLineStart = fileData.Length;
                }

                string eventData = fileData.Substring(eventStart + "#event".Length,
                    newLineStart - (eventStart + "#event".Length));

                char[] trimM = { ' ', '\t', '\r', '\n' };
                // For "#event A\tB" the split gives "", "A" and "B"; the empty pieces left by
                // leading or doubled separators are then removed.
                string[] events = eventData.Split(trimM);
                List<string> events_From_Source_List = events.ToList();

                // Remove all empty entries
                //
                bool somethingRemoved = true;
                while (somethingRemoved)
                {
                    // List.Remove takes out one "" per call and returns false once none is left,
                    // which ends the loop.
                    somethingRemoved = events_From_Source_List.Remove("");
                }

                // Exactly two words must remain; one, three or more words fail with the offset of
                // the "#event" text.
                if (events_From_Source_List.Count != 2)
                {
                    throw new FilePreProcessor_InvalidEventExpression_Exception(eventStart);
                }

                EventData eventDataItem = new EventData();
                eventDataItem.EventName = events_From_Source_List[0];
                eventDataItem.EventFunction = events_From_Source_List[1];

                fileDependencyData.EventsList.Add(eventDataItem);

                ReportProgress("Found event " + eventDataItem.EventName + "/" + eventDataItem.EventFunction + "...");

                currentFileIndex = newLineStart;
            }

            ReportProgress("Finished to handle event processor directive...");
        }

        /// <summary>
        /// Raises the progress event only when something is subscribed; with no subscriber the
        /// message is dropped.
        /// </summary>
        private void ReportProgress(string message)
        {
            if (ProgressReportEvent != null)
            {
                ProgressReportEvent(message);
            }
        }
    }
}
