/*
 * Compiles one source file to low-level text. Compile reads the file and runs FilePreProcessor
 * over it with a fresh FileDependencyData and a 1001-slot occupancy array. It then hands the same
 * text to CompileToLowLevelCode and returns its LowLevelText. Progress messages from both stages
 * are forwarded through this class's own ProgressReportEvent. Errors from reading, preprocessing
 * and compiling are each rewrapped as a ProjectCompiler_Exception that carries the file path.
 */
namespace Compiler
{
    using System.Collections.Generic;
    using GeneralServicesForTools;
    using System.Threading;
    using System.IO;

    public class FileCompiler
    {
        /// <summary>
        /// Backing delegate for ProgressReportEvent; it is null while no handler is attached, which
        /// ReportProgress checks.
        /// </summary>
        private CompilerEvent progressReportEvent;

        public event CompilerEvent ProgressReportEvent
        {
            // Stores the combined delegate with a compare-and-swap loop. If another thread changed
            // the field between the read and the exchange, the loop reads it again, so concurrent
            // subscriptions do not overwrite each other.
            add
            {
                CompilerEvent oldHandler;
                CompilerEvent newHandler;
                do
                {
                    oldHandler = this.progressReportEvent;
                    newHandler = (CompilerEvent)System.Delegate.Combine(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange<CompilerEvent>(ref this.progressReportEvent, newHandler, oldHandler) != oldHandler);
            }
            // Same retry loop as add, using Delegate.Remove. Removing a handler that is not
            // attached leaves the invocation list unchanged.
            remove
            {
                CompilerEvent oldHandler;
                CompilerEvent newHandler;
                do
                {
                    oldHandler = this.progressReportEvent;
                    newHandler = (CompilerEvent)System.Delegate.Remove(oldHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange<CompilerEvent>(ref this.progressReportEvent, newHandler, oldHandler) != oldHandler);
            }
        }

        /// <summary>
        /// Only the line-to-location map comes from the caller and is filled through ref. The
        /// function index table, line counter and output string start fresh on each call.
        /// </summary>
        public string Compile(ControllerMessagesDataContainer controllerMessagesDataContainer, string filePath, ref Dictionary<int, LocationInHighCode> lowLevelCodeLineToHighCodeLocation)
        {
            FilePreProcessor filePreProcessor = new FilePreProcessor();
            // The subscription is made before processing so that the preprocessor's messages reach
            // this class's listeners.
            filePreProcessor.ProgressReportEvent += new CompilerEvent(this.ReportProgress);
            this.ReportProgress("Start handling file " + filePath + "...");

            string fileData = this.ReadCurrentFile(filePath);

            // In the pre proccessing we find out which items (programs, variables ...) are used and changad, in respect who this script file is included in the current compiling 
            // process. (If not there can be conflicts between different script files project.
            bool[] genDataOcupiedItems = new bool[1001];
            FileDependencyData fileDependencyData = new FileDependencyData();
            fileDependencyData.FilePath = filePath;
            Dictionary<string, int> userFunctionNameToIndex = new Dictionary<string, int>();
            int logLevelCodeLine = 0;
            string output = "";
            // PreProcess hands back the same string it was given, so the compile stage sees the
            // file text exactly as read.
            fileData = this.PreProcess(fileData, filePreProcessor, ref fileDependencyData, ref genDataOcupiedItems);
            this.CompileToLowLevel(fileData, fileDependencyData, controllerMessagesDataContainer, ref output, ref userFunctionNameToIndex, ref lowLevelCodeLineToHighCodeLocation, ref logLevelCodeLine);
            return output;
        }

        public string ReadCurrentFile(string filePath)
        {
            string fileData = "";
            try
            {
                System.IO.StreamReader streamReader = new System.IO.StreamReader(filePath);
                fileData = streamReader.ReadToEnd();
                streamReader.Close();
            }
            catch (System.Exception e)
            {
                ProjectCompiler_Exception compilerException = new ProjectCompiler_Exception() { FilePath = filePath, FileLine = 0, ErrorDescription = "Failed to read the project file: \r\n" + e.Message };
                throw compilerException;
            }

            return fileData;
        }

        /// <summary>
        /// Only FilePreProcessor_Exception is translated; other exception types pass through
        /// unchanged.
        /// </summary>
        public string PreProcess(string fileData, FilePreProcessor filePreProcessor, ref FileDependencyData fileDependencyData, ref bool[] genDataOcupiedItems)
        {
            try
            {
                // Process receives a local copy, so if it assigns a new value to its ref argument,
                // only that copy changes.
                FileDependencyData fileDependencyDataCopy = fileDependencyData;
                filePreProcessor.Process(fileData, ref fileDependencyDataCopy, ref genDataOcupiedItems);
            }
            catch (FilePreProcessor_Exception e)
            {
                ProjectCompiler_Exception compilerException = new ProjectCompiler_Exception(fileDependencyData.FilePath, e);
                throw compilerException;
            }

            return fileData;
        }

        public void CompileToLowLevel(string fileData, FileDependencyData fileDependencyData, ControllerMessagesDataContainer controllerMessagesDataContainer, ref string output, ref Dictionary<string, int> userFunctionNameToIndex, ref Dictionary<int, LocationInHighCode> lowLevelCodeLineToHighCodeLocation, ref int logLevelCodeLine)
        {
            try
            {
                CompileToLowLevelCode compileToLowLevelCode = new CompileToLowLevelCode();
                compileToLowLevelCode.ProgressReportEvent += new CompilerEvent(this.ReportProgress);
                compileToLowLevelCode.Compile(fileData, fileDependencyData, output.Length, controllerMessagesDataContainer, ref userFunctionNameToIndex, ref lowLevelCodeLineToHighCodeLocation, ref logLevelCodeLine);
                output += compileToLowLevelCode.LowLevelText;
            }
            catch (TokensFinder_Exception e)
            {
                ProjectCompiler_Exception compilerException = new ProjectCompiler_Exception() { FilePath = fileDependencyData.FilePath, FileLine = e.ExceptionFileIndex, ErrorDescription = e.ErrorDescription };
                throw compilerException;
            }
            catch (Compile_EmptyInputString_Exception)
            {
                ProjectCompiler_Exception compilerException = new ProjectCompiler_Exception() { FilePath = fileDependencyData.FilePath, FileLine = 0, ErrorDescription = "File is empty" };
                throw compilerException;
            }
            catch (LowLevelExpressionBuilder_Exception e)
            {
                ProjectCompiler_Exception compilerException = new ProjectCompiler_Exception() { FilePath = fileDependencyData.FilePath, FileLine = e.ExceptionFileIndex, ErrorDescription = e.ErrorDescription };
                throw compilerException;
            }
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void ReportProgress(string message)
        {
            if (this.progressReportEvent != null)
            {
                this.progressReportEvent(message);
            }
        }
    }
}
