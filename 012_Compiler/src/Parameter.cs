namespace Compiler
{
    using GeneralServicesForTools;

    /// <summary>
    /// Repersent a Parameter in the program that represent a mnimonic consy value - no
    /// will need to be exchange to value - x -> 10
    /// </summary>
    internal class Parameter : NumberBase
    {
        #region Members

        /// <summary>
        /// Save the parameter name related property
        /// </summary>
        public string ParameterName { get; set; }

        /// <summary>
        /// Always 0 here; the real value is resolved later through defines or the message list, not
        /// through this property.
        /// </summary>
        public override int Value
        {
            get
            {
                return 0;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initialize a new instance of the <see cref="Parameter"/> class.
        /// </summary>
        /// <param name="value">The parameter's name.</param>
        public Parameter(string value)
            : base(value)
        {
            // Starts equal to the entry, but callers may overwrite it after construction to keep
            // the original name.
            this.ParameterName = value;
        }

        #endregion

        #region Setters

        /// <summary>
        /// The function get parameter with the mnimonic name and exchange it to the mentinned value
        /// </summary>
        /// <param name="fileDependencyData">fileDependencyData </param>
        /// <param name="token">Token to repalce true value </param>
        public void SetTrueValueToParameter(FileDependencyData fileDependencyData, ref Token token)
        {
            // Throws InvalidCastException if the token passed in is not a Parameter.
            Parameter parameter = (Parameter)token;
            // For "-X" the define of X is looked up, and its value is negated below.
            bool isNegative = token is NegativeParameter;
            if (isNegative) { parameter = new Parameter(parameter.ParameterName.Substring(1)); }

            // A define may replace the parameter with a new Parameter whose name is the define's
            // value.
            LowLevelHandleDefines lowLevelHandleDefines = new LowLevelHandleDefines();
            bool isDefine = lowLevelHandleDefines.ChangeParameterAcordingToDefine(fileDependencyData, ref parameter);
            if (isNegative && !isDefine) { parameter = (Parameter)token; isNegative = false; }

            // Names shorter than two characters cannot hold an axis letter plus a mnemonic; a
            // one-digit define value such as "5" is a number and passes on.
            if (parameter.ParameterName.Length < 2 && !double.TryParse(parameter.ParameterName, out _))
            {
                throw new LowLevelExpressionBuilder_ParameterDontHaveAxisLetter_Exception(token.TokenIndex, token.Entry);
            }
            
            double derivedVariableValue;
            
            //If it is a number - convert the token to number
            bool isDouble = double.TryParse(parameter.ParameterName, out derivedVariableValue);
            // A define that resolves to a numeric text, e.g. "12.5", becomes a Number token (for
            // "-X" its value negated); anything else stays a Parameter (a NegativeParameter).
            if (isDouble)
            {
                token = new Number(isNegative ? 0 - derivedVariableValue : derivedVariableValue);
            }
            else
            {
                token = isNegative ? new NegativeParameter("-" + parameter.ParameterName) { TokenIndex = token.TokenIndex } : parameter;
            }
        }

        #endregion
    }
}
