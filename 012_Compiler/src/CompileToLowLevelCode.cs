namespace Compiler
{
    using System;
    using System.Collections.Generic;
    using GeneralServicesForTools;

    /// <summary>
    /// This exception calss is thrown when the input string is none or empty
    /// </summary>
    public class Compile_EmptyInputString_Exception : Exception
    {
    }

    /// <summary>
    /// Handle convert from high level code to low level code
    /// </summary>
    public class CompileToLowLevelCode
    {
        #region Events

        /// <summary>
        /// Parser and builder progress messages are forwarded through this event; it may have no
        /// subscribers.
        /// </summary>
        public event CompilerEvent ProgressReportEvent;

        #endregion

        #region Properties

        /// <summary>
        /// Holds the result of the last Compile call only.
        /// </summary>
        public string LowLevelText { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// This function get high level code and convert it to low level code with additional data
        /// </summary>
        /// <param name="input"></param>
        /// <param name="fileDependencyData">Define the file dependancy</param>
        /// <param name="initialIndex"></param>
        /// <param name="controllerMessagesDataContainer">Conatins the entire relevant messages data for the controller - if get null will init defualt
        /// </param>
        /// <param name="userFunctionNameToIndex">Save the connection bewetten user function name and his index</param>
        ///<param name="lowLevelCodeLineToHighCodeLocation">Contains the connection beween the high level code to low level code - this is used for debuging reasons</param>
        ///<param name="logLevelCodeLine">Define the current logic line - it is outpur of this function</param>
        /// <exception cref="Compile_EmptyInputString_Exception">Thrown if the input string is empty</exception>
        public void Compile(
            string input,
            FileDependencyData fileDependencyData,
            int initialIndex,
            ControllerMessagesDataContainer controllerMessagesDataContainer,
            ref Dictionary<string, int> userFunctionNameToIndex,
            ref Dictionary<int, LocationInHighCode> lowLevelCodeLineToHighCodeLocation,
            ref int logLevelCodeLine)
        {
            // Both null and "" are rejected before parsing; whitespace-only input is still passed
            // on.
            if (input == null || input == String.Empty)
            {
                throw new Compile_EmptyInputString_Exception();
            }

            // The trailing line break gives the last line an end marker, so assignment bracketing
            // and line-based parsing close it like any other line.
            input += "\r\n";
            Parser parser = new Parser();
            // Subscribed before Parse so that its start messages reach this class's listeners.
            parser.ProgressReportEvent += this.ReportProgress;
            Queue<Token> output = parser.Parse(input);
            LowLevelExpressionBuilder builder = new LowLevelExpressionBuilder();
            builder.ProgressReportEvent += this.ReportProgress;
            // The ref arguments are updated by the builder, so callers can chain several files by
            // passing them back in.
            this.LowLevelText = builder.ProcessPostfix(
                output,
                fileDependencyData,
                initialIndex,
                controllerMessagesDataContainer,
                ref userFunctionNameToIndex,
                ref lowLevelCodeLineToHighCodeLocation,
                ref logLevelCodeLine);
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// This function call the progress event with the current message
        /// </summary>
        /// <param name="message">message to show</param>
        private void ReportProgress(string message)
        {
            // Null check, because invoking an event with no handlers throws.
            if (this.ProgressReportEvent != null)
            {
                this.ProgressReportEvent(message);
            }
        }

        #endregion
    }
}
