namespace Compiler
{
    using System;

    /// <summary>
    /// This class contains the exception to use in the low level building code
    /// </summary>
    public class LowLevelExpressionBuilder_Exception : Exception
    {
        /// <summary>
        /// Gets or sets the exception file index
        /// </summary>
        public int ExceptionFileIndex { get; set; }

        /// <summary>
        /// Gets or sets the error description
        /// </summary>
        public string ErrorDescription { get; set; }

        /// <summary>
        /// Initialize a new instance of the <see cref="LowLevelExpressionBuilder_Exception"/> class.
        /// </summary>
        /// <param name="exceptionFileIndex">The exception's file index.</param>
        public LowLevelExpressionBuilder_Exception(int exceptionFileIndex)
        {
            // Position of the failing token in the source, used to place the error.
            this.ExceptionFileIndex = exceptionFileIndex;            
        }
    }

    /// <summary>
    /// Raised when a flow control block has no end; the type name goes into the message.
    /// </summary>
    public class LowLevelExpressionBuilder_FlowControlEndNotFound_Exception : LowLevelExpressionBuilder_Exception
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="LowLevelExpressionBuilder_FlowControlEndNotFound_Exception"/> class.
        /// </summary>
        /// <param name="exceptionFileIndex">The exception's file index.</param>
        public LowLevelExpressionBuilder_FlowControlEndNotFound_Exception(int exceptionFileIndex, string flowControlType)
            : base(exceptionFileIndex)
        {
            this.ErrorDescription = flowControlType + " end not found";
        }
    }

    /// <summary>
    /// Raised for a call of a name with no known function.
    /// </summary>
    public class LowLevelExpressionBuilder_CallToUnknownFunction_Exception : LowLevelExpressionBuilder_Exception
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="LowLevelExpressionBuilder_CallToUnknownFunction_Exception"/> class.
        /// </summary>
        /// <param name="exceptionFileIndex">The exception's file index.</param>
        public LowLevelExpressionBuilder_CallToUnknownFunction_Exception(int exceptionFileIndex, string functionName)
            : base(exceptionFileIndex)
        {
            this.ErrorDescription = "Function " + functionName + " is unknown";
        }
    }

    /// <summary>
    /// Raised when a comparison lacks one of its two operands.
    /// </summary>
    public class LowLevelExpressionBuilder_EquetionHaveOnlyOneParam_Exception : LowLevelExpressionBuilder_Exception
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="LowLevelExpressionBuilder_EquetionHaveOnlyOneParam_Exception"/> class.
        /// </summary>
        /// <param name="exceptionFileIndex">The exception's file index.</param>
        public LowLevelExpressionBuilder_EquetionHaveOnlyOneParam_Exception(int exceptionFileIndex)
            : base(exceptionFileIndex)
        {
            this.ErrorDescription = "Equesion have only one parameter";
        }
    }

    /// <summary>
    /// Raised when a two-operand operator has only one operand.
    /// </summary>
    public class LowLevelExpressionBuilder_OperatorHaveOnlyOneParam_Exception : LowLevelExpressionBuilder_Exception
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="LowLevelExpressionBuilder_OperatorHaveOnlyOneParam_Exception"/> class.
        /// </summary>
        /// <param name="exceptionFileIndex">The exception's file index.</param>
        public LowLevelExpressionBuilder_OperatorHaveOnlyOneParam_Exception(int exceptionFileIndex)
            : base(exceptionFileIndex)
        {
            this.ErrorDescription = "Operator have only one parameter";
        }
    }

    /// <summary>
    /// Raised when a math function has no argument.
    /// </summary>
    public class LowLevelExpressionBuilder_MathFunctionParameterNotFound_Exception : LowLevelExpressionBuilder_Exception
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="LowLevelExpressionBuilder_MathFunctionParameterNotFound_Exception"/> class.
        /// </summary>
        /// <param name="exceptionFileIndex">The exception's file index.</param>
        public LowLevelExpressionBuilder_MathFunctionParameterNotFound_Exception(int exceptionFileIndex, string mathFunctionName)
            : base(exceptionFileIndex)
        {
            this.ErrorDescription = "Function " + mathFunctionName + " parameter is not found";
        }
    }

    /// <summary>
    /// The message points to a lack of connection as a likely cause.
    /// </summary>
    public class LowLevelExpressionBuilder_MessageListIsEmpty_Exception : LowLevelExpressionBuilder_Exception
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="LowLevelExpressionBuilder_MessageListIsEmpty_Exception"/> class.
        /// </summary>
        /// <param name="exceptionFileIndex">The exception's file index.</param>
        public LowLevelExpressionBuilder_MessageListIsEmpty_Exception(int exceptionFileIndex)
            : base(exceptionFileIndex)
        {
            this.ErrorDescription = "The MessagesList of the controller is empty. Perhaps the communication is not connected";
        }
    }

    /// <summary>
    /// Raised when the mnemonic, without axis letter or index, is not in the message map.
    /// </summary>
    public class LowLevelExpressionBuilder_ParameterNotFoundInMessageList_Exception : LowLevelExpressionBuilder_Exception
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="LowLevelExpressionBuilder_ParameterNotFoundInMessageList_Exception"/> class.
        /// </summary>
        /// <param name="exceptionFileIndex">The exception's file index.</param>
        public LowLevelExpressionBuilder_ParameterNotFoundInMessageList_Exception(int exceptionFileIndex, string searchedParameter)
            : base(exceptionFileIndex)
        {
            this.ErrorDescription = "The parameter " + searchedParameter + " is not found in controller's messages list";
        }
    }

    /// <summary>
    /// Raised for names under two characters.
    /// </summary>
    public class LowLevelExpressionBuilder_ParameterDontHaveAxisLetter_Exception : LowLevelExpressionBuilder_Exception
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="LowLevelExpressionBuilder_ParameterDontHaveAxisLetter_Exception"/> class.
        /// </summary>
        /// <param name="exceptionFileIndex">The exception's file index.</param>
        public LowLevelExpressionBuilder_ParameterDontHaveAxisLetter_Exception(int exceptionFileIndex, string searchedParameter)
            : base(exceptionFileIndex)
        {
            this.ErrorDescription = "The parameter " + searchedParameter + " dose not have axis letter";
        }
    }

    /// <summary>
    /// Raised when nothing is left after the axis letter.
    /// </summary>
    public class LowLevelExpressionBuilder_ParameterNotValid_Exception : LowLevelExpressionBuilder_Exception
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="LowLevelExpressionBuilder_ParameterNotValid_Exception"/> class.
        /// </summary>
        /// <param name="exceptionFileIndex">The exception's file index.</param>
        public LowLevelExpressionBuilder_ParameterNotValid_Exception(int exceptionFileIndex, string searchedParameter)
            : base(exceptionFileIndex)
        {
            this.ErrorDescription = "The parameter " + searchedParameter + " is not valid";
        }
    }

    /// <summary>
    /// Raised when the mnemonic lookup for a CAN description fails.
    /// </summary>
    public class LowLevelExpressionBuilder_NoDataForMessages_Exception : LowLevelExpressionBuilder_Exception
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="LowLevelExpressionBuilder_NoDataForMessages_Exception"/> class.
        /// </summary>
        /// <param name="exceptionFileIndex">The exception's file index.</param>
        public LowLevelExpressionBuilder_NoDataForMessages_Exception(int exceptionFileIndex, string searchedParameter)
            : base(exceptionFileIndex)
        {
            this.ErrorDescription = "No data found for the messages \"" + searchedParameter + "\". Please make sure the communication is connected";
        }
    }

    /// <summary>
    /// The message puts the found and the expected type on separate lines.
    /// </summary>
    public class LowLevelExpressionBuilder_TokenOfUnExpectedTypeFound_Exception : LowLevelExpressionBuilder_Exception
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="LowLevelExpressionBuilder_TokenOfUnExpectedTypeFound_Exception"/> class.
        /// </summary>
        /// <param name="exceptionFileIndex">The exception's file index.</param>
        public LowLevelExpressionBuilder_TokenOfUnExpectedTypeFound_Exception(int exceptionFileIndex, string foundTokenType, string expectedTokenType)
            : base(exceptionFileIndex)
        {
            this.ErrorDescription = "Found token of type " + foundTokenType + "\r\n" + "Expected token of type " + expectedTokenType;
        }
    }
}
