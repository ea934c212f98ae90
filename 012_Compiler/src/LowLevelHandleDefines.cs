namespace Compiler
{
    using System;
    using Compiler.Properties;
    using GeneralServicesForTools;

    /// <summary>
    /// This class use for handle the defines in low level code - replace for true values
    /// </summary>
    class LowLevelHandleDefines
    {
        /// <summary>
        /// This function check if parameter is exist in the message list
        /// </summary>
        /// <param name="token">Parmater that should to be find in message list</param>
        /// <param name="controllerMessagesDataContainer">Controller's messages data container</param>
        /// <returns>If it is in message list</returns>
        private bool IsParameterExistInMessageList(Parameter token, ControllerMessagesDataContainer controllerMessagesDataContainer)
        {
            // Without a container or a mnemonic map, the answer is false instead of an exception.
            if (controllerMessagesDataContainer == null)
            {
                return false;
            }

            if (controllerMessagesDataContainer.MnemonicToData == null)
            {
                return false;
            }

            string parameterName = token.ParameterName;
            //Remove the first axis letter
            parameterName = parameterName.Substring(1);
            if (parameterName == String.Empty)
            {
                throw new LowLevelExpressionBuilder_ParameterNotValid_Exception(token.TokenIndex, token.ParameterName);
            }

            //Remove indexes
            int indexIndex = parameterName.IndexOf("[");
            if (indexIndex >= 0)
            {
                // Drops the index part, e.g. "VEL[2]" becomes "VEL".
                parameterName = parameterName.Substring(0, indexIndex);
            }

            //Check if you tha pareameter name (without the axis letter, and note the case) is in the conroller messages
            if (!controllerMessagesDataContainer.MnemonicToData.ContainsKey(parameterName.ToUpper()))
            {
                throw new LowLevelExpressionBuilder_ParameterNotFoundInMessageList_Exception(token.TokenIndex, token.ParameterName);
            }

            return true;
        }

        /// <summary>
        /// This function takes parameter with high level to low level descritpion and calculate the parameter
        /// </summary>
        /// <param name="controllerMessagesDataContainer">Controller's messages data container</param>
        ///<param name="token">Data of the token to compile</param>
        public void ReplaceParameterWithCanDescritpion(ControllerMessagesDataContainer controllerMessagesDataContainer, ref Parameter token)
        {
            // Throws if ParameterName is empty; callers ensure at least two characters first.
            string axisLetter = token.ParameterName.Substring(0, 1);
            string nameWithoutAxisLetter = token.ParameterName.Substring(1);
            // Length of the mnemonic; cut back to before "[" when an index is present.
            int mnemonicLength = nameWithoutAxisLetter.Length;

            int indexIndex = nameWithoutAxisLetter.IndexOf("[");
            int index = -1;
            if (indexIndex >= 0)
            {
                mnemonicLength = indexIndex;
                int indexIndex2 = nameWithoutAxisLetter.IndexOf("]");
                indexIndex++;
                // Text between the brackets, e.g. "AVEL[3]" gives "3"; Substring throws when "]"
                // is missing or comes before "[".
                string indexString = nameWithoutAxisLetter.Substring(indexIndex, indexIndex2 - indexIndex);
                // An index that does not parse makes the parameter invalid.
                if (!Int32.TryParse(indexString, out index))
                {
                    throw new LowLevelExpressionBuilder_ParameterNotValid_Exception(token.TokenIndex, token.ParameterName);
                }
            }

            string mnimonicName = nameWithoutAxisLetter.Substring(0, mnemonicLength);

            ControllerMessagesData messagesData = null;
            // A missing key raises KeyNotFoundException, which becomes a compiler error with the
            // token position; a null container ends up here too.
            try
            {
                messagesData = controllerMessagesDataContainer.MnemonicToData[mnimonicName.ToUpper()];
            }
            catch
            {
                throw new LowLevelExpressionBuilder_NoDataForMessages_Exception(token.TokenIndex, token.ParameterName);
            }

            ControllerMessagesData.BoolData hasIndex = ControllerMessagesData.BoolData.False;
            // An index of 0 or more marks the message as indexed.
            if (index >= 0)
            {
                hasIndex = ControllerMessagesData.BoolData.True;
            }

            int canMessageDescription = CanDescriptionBuilder.GetCanDescription(axisLetter, messagesData.CANCode, hasIndex, index);
            string parameterName = token.ParameterName;
            // The replacement's entry is the numeric CAN description, while ParameterName keeps
            // the source name for error messages.
            token = new Parameter(canMessageDescription.ToString());
            token.ParameterName = parameterName;
        }

        /// <summary>
        /// Recursively try to change the parameter value acording to file defenies and his dependecs' files defines
        /// value
        /// </summary>
        /// <param name="fileDependencyData">The file that the low level code work on</param>
        /// <param name="token">Parameter that we try to change acording to his "defines"</param>
        /// <returns>If exchange is</returns>
        public bool ChangeParameterAcordingToDefine(FileDependencyData fileDependencyData, ref Parameter token)
        {
            // The file's own defines win over those of its dependencies.
            if (fileDependencyData.DefinesNameToValue.ContainsKey(token.ParameterName))
            {
                // The define's value becomes the new name, so a define naming another define is
                // not resolved again here.
                token = new Parameter(fileDependencyData.DefinesNameToValue[token.ParameterName]);
                return true;
            }
            else
            {
                // Dependencies are searched depth first in list order, so the first match found
                // wins; a cycle in dependencies would recurse without end.
                foreach (FileDependencyData fileDependsOn in fileDependencyData.FilesThisFileDependsOn)
                {
                    if (fileDependsOn.DefinesNameToValue.ContainsKey(token.ParameterName))
                    {
                        token = new Parameter(fileDependsOn.DefinesNameToValue[token.ParameterName]);
                        return true;
                    }
                    else
                    {
                        bool wasChanged = this.ChangeParameterAcordingToDefine(fileDependsOn, ref token);
                        if (wasChanged)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
