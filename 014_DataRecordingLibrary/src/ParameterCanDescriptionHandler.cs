/*
 * Converts between a packed integer CAN description and ParameterData, looking the low bits up in
 * the ControllerMessagesDataContainer table.
 */
using GeneralServicesForTools;
using System;

namespace DataRecordingLibrary
{
    public class ParameterCanDescriptionHandler
    {
        #region Public Methodes
        public static ParameterData ParameterDataFromCanDescription(int canDescription)
        {
            var retVal = new ParameterData();
            // The low 9 bits select the table entry.
            int canCode = (canDescription & 511); // Get the Can code
     

            if(!(ControllerMessagesDataContainer.Instance.CanCodeToData.ContainsKey(canCode)))
            {
                // Unknown codes and empty mnemonics both give null rather than a partly filled
                // object.
                return null;
            }
               
            retVal.ParameterFullData = ControllerMessagesDataContainer.Instance.CanCodeToData[canCode];
            if(retVal.ParameterFullData.Mnemonic == "")
            {
                return null;
            }

            // Bits 10 to 12 give the axis and bits 16 to 27 the index; for example, 198661 gives
            // code 5, axis 2 ('C') and index 3.
            int axisIndex = (canDescription & 7168) >> 10;

            retVal.ParameterIndex = (canDescription & 268369920) >> 16;

            // The axis index 0 to 7 maps to the letters 'A' to 'H'.
            char axis = Convert.ToChar(Convert.ToByte('A') + axisIndex);
            retVal.ParameterAxis = axis.ToString ();
            return retVal;
        }
        public static int CanDescriptionFromParameterData(ParameterData parameterData)
        {
            if(
                 (parameterData == null ) ||
                 (parameterData.ParameterFullData == null ) ||
                (parameterData.ParameterFullData.Mnemonic == "")
              )
            {
                // Returns 0, the same value that InitiateDataSources treats as an unused slot.
                return 0;
            }

            int can = CanDescriptionBuilder.GetCanDescription(parameterData.ParameterAxis, parameterData.ParameterFullData.CANCode, parameterData.ParameterFullData.IsArray, parameterData.ParameterIndex);
            return can;
        }
        #endregion Public Methodes
    }

}
