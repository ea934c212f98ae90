/*
 * Holds one controller command or parameter definition as read from the definitions XML, with
 * flags kept as three-state BoolData. ReadParametersFromXmlFile builds a list of these by asking
 * CynevexXmlHandler for the name/text pairs of every Message record and mapping each tag onto a
 * field. GetCanMessage turns a definition into the CAN code for an axis and array index, and
 * ToString renders it as tab-aligned text. Fields missing from a record keep their defaults: 0 for
 * numbers, null for Mnemonic and NA for flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GeneralServicesForTools
{
    public class ControllerMessagesData
    {

        /// <summary>
        /// NA is the first member and so the default; it marks a flag that was absent or held
        /// anything other than "0" or "1".
        /// </summary>
        public enum BoolData { NA, True, False };

        public int CANCode;
        public String Mnemonic;
        public BoolData IsCommand;
        public BoolData ReadOnly;
        public BoolData OKInMotion;
        public BoolData OKMotorOn;
        public BoolData IsArray;
        public BoolData IsSaveToFlash;
        public BoolData IsAxisRelated;
        public int MaxArrayIndex;
        public int MinValue;
        /// <summary>
        /// Also read by GetJerkValuesList for the JERK entry, where it is capped at 16.
        /// </summary>
        public int MaxValue;
        public int InUserUnits;
        public int Implemented;
        public int DefaultValue;
        public int ScalingFact;

        public BoolData IsParameter
        {
            get {
                // True only when IsCommand is explicitly False, so a definition whose IsCommand is
                // NA is reported as not a parameter.
                if (IsCommand == BoolData.False)
                    return BoolData.True;
                else
                    return BoolData.False;
            }
        }

        /// <summary>
        /// Build the CAN message code for the given axis and array index
        /// </summary>
        public int GetCanMessage(int axisIndex, int arrayIndex)
        {
            int canMessage = CANCode;
            // Same bit layout as CanDescriptionBuilder, but axisIndex is already numeric and the
            // index is added only for True, not NA: CANCode 5, axis 2, index 3 gives 5 + 2048 +
            // 196608 = 198661.
            canMessage += axisIndex << 10;

            if (IsArray == BoolData.True)
                canMessage += arrayIndex << 16;

            return canMessage;
        }




        #region Class Methods

        /// <summary>
        /// Get parameter of controller from xml file
        /// </summary>
        /// <param name="parametersFileNmae">the file name with the parameters</param>
        /// <returns></returns>
        public static List<ControllerMessagesData> ReadParametersFromXmlFile(String parametersFileNmae)
        {
            List<ControllerMessagesData> retList = new List<ControllerMessagesData>();

            String paramFileFullPath = parametersFileNmae;

            // The name is used as given, so a relative name resolves against the current
            // directory; a missing or malformed file yields no records and an empty list.
            CynevexXmlHandler xmlHandler = new CynevexXmlHandler(paramFileFullPath);

            
            // The path starts at the root, so the root element must be ControllerCommand; each
            // Message under MessagesList becomes one entry, in file order.
            List<List<CynevexXmlHandler.TextNodeData>> messagesNodeList = xmlHandler.ReadSubNodesTextNodes("ControllerCommand/MessagesList/Message");

            foreach (List<CynevexXmlHandler.TextNodeData> currMessageList in messagesNodeList)
            {
                ControllerMessagesData currMessageData = new ControllerMessagesData();
                // Tags match by exact, case-sensitive name; unknown tags are ignored and a
                // repeated tag overwrites the earlier value.
                foreach (CynevexXmlHandler.TextNodeData currNode in currMessageList)
                {
                    if (currNode.m_NodeName == "CANCode")
                    {
                        // Convert.ToInt32 throws FormatException on non-numeric text, here and for
                        // every numeric tag below, which aborts the whole load.
                        currMessageData.CANCode = Convert.ToInt32(currNode.m_NodeText);
                        continue;
                    }

                    if (currNode.m_NodeName == "Mnemonic")
                    {
                        currMessageData.Mnemonic = currNode.m_NodeText;
                        continue;
                    }

                    if (currNode.m_NodeName == "IsCommand")
                    {
                        // Only exactly "1" and "0" are recognised; anything else, such as "true"
                        // or text with spaces, gives NA.
                        if (currNode.m_NodeText == "1")
                        {
                            currMessageData.IsCommand = BoolData.True;
                        }
                        else if (currNode.m_NodeText == "0")
                        {
                            currMessageData.IsCommand = BoolData.False;
                        }
                        else
                            currMessageData.IsCommand = BoolData.NA;

                        continue;
                    }

                    if (currNode.m_NodeName == "ReadOnly")
                    {
                        if (currNode.m_NodeText == "0")
                        {
                            currMessageData.ReadOnly = BoolData.False;
                        }
                        else if (currNode.m_NodeText == "1")
                        {
                            currMessageData.ReadOnly = BoolData.True;
                        }
                        else
                            currMessageData.ReadOnly = BoolData.NA;
                        continue;
                    }

                    if (currNode.m_NodeName == "OKInMotion")
                    {
                        if (currNode.m_NodeText == "0")
                        {
                            currMessageData.OKInMotion = BoolData.False;
                        }
                        else if (currNode.m_NodeText == "1")
                        {
                            currMessageData.OKInMotion = BoolData.True;
                        }
                        else
                            currMessageData.OKInMotion = BoolData.NA;
                        continue;
                    }

                    if (currNode.m_NodeName == "OKMotorOn")
                    {
                        if (currNode.m_NodeText == "0")
                        {
                            currMessageData.OKMotorOn = BoolData.True;
                        }
                        else if (currNode.m_NodeText == "1")
                        {
                            currMessageData.OKMotorOn = BoolData.False;
                        }
                        else
                            currMessageData.OKMotorOn = BoolData.NA;
                        continue;
                    }

                    if (currNode.m_NodeName == "IsArray")
                    {
                        if (currNode.m_NodeText == "0")
                        {
                            currMessageData.IsArray = BoolData.False;
                        }
                        else if (currNode.m_NodeText == "1")
                        {
                            currMessageData.IsArray = BoolData.True;
                        }
                        else
                            currMessageData.IsArray = BoolData.NA;
                        continue;
                    }

                    // The XML tag names differ from the field names here and for AxisRelated
                    // below.
                    if (currNode.m_NodeName == "SaveToFlash")
                    {
                        if (currNode.m_NodeText == "0")
                        {
                            currMessageData.IsSaveToFlash = BoolData.False;
                        }
                        else if (currNode.m_NodeText == "1")
                        {
                            currMessageData.IsSaveToFlash = BoolData.True;
                        }
                        else
                            currMessageData.IsSaveToFlash = BoolData.NA;
                        continue;
                    }

                    if (currNode.m_NodeName == "AxisRelated")
                    {
                        if (currNode.m_NodeText == "0")
                        {
                            currMessageData.IsAxisRelated = BoolData.False;
                        }
                        else if (currNode.m_NodeText == "1")
                        {
                            currMessageData.IsAxisRelated = BoolData.True;
                        }
                        else
                            currMessageData.IsAxisRelated = BoolData.NA;
                        continue;
                    }

                    if (currNode.m_NodeName == "MaxArrayIndex")
                    {
                        currMessageData.MaxArrayIndex = Convert.ToInt32(currNode.m_NodeText);
                        continue;
                    }

                    if (currNode.m_NodeName == "MinValue")
                    {
                        currMessageData.MinValue = Convert.ToInt32(currNode.m_NodeText);
                        continue;
                    }

                    if (currNode.m_NodeName == "MaxValue")
                    {
                        currMessageData.MaxValue = Convert.ToInt32(currNode.m_NodeText);
                        continue;
                    }

                    if (currNode.m_NodeName == "InUserUnits")
                    {
                        currMessageData.InUserUnits = Convert.ToInt32(currNode.m_NodeText);
                        continue;
                    }
                    if (currNode.m_NodeName == "Implemented")
                    {
                        currMessageData.Implemented = Convert.ToInt32(currNode.m_NodeText);
                        continue;
                    }

                    if (currNode.m_NodeName == "DefaultValue")
                    {
                        currMessageData.DefaultValue = Convert.ToInt32(currNode.m_NodeText);
                        continue;
                    }

                    if (currNode.m_NodeName == "ScalingFact")
                    {
                        currMessageData.ScalingFact = Convert.ToInt32(currNode.m_NodeText);
                        continue;
                    }
                }
                // Added even when no known tag was found, leaving an all-default entry.
                retList.Add(currMessageData);
            }

            return retList;
        }


        public override string ToString()
        {

            String parameterDesc;
            // Each label is followed by tabs to align values, lines end in \r\n and blank lines
            // separate groups.
            parameterDesc = "Mnemonic: \t\t\t" + Mnemonic + "\r\nCAN code: \t\t\t" + CANCode.ToString() + "\r\n\r\nType: \t\t\t\t";

            // Any value other than True, NA included, shows as the negative choice, here and for
            // every flag below.
            if (IsCommand == BoolData.True)
            {
                parameterDesc += "Command";
                parameterDesc += "\r\n";
            }
            else
                parameterDesc += "Parameter\r\n";

            parameterDesc += "Access: \t\t\t\t";
            if (ReadOnly == BoolData.True)
                parameterDesc += "Read only\r\n\r\n";
            else
                parameterDesc += "Read / Write\r\n\r\n";

            parameterDesc += "Allowed in motion: \t\t";
            if (OKInMotion == BoolData.True)
                parameterDesc += "Yes\r\n";
            else
                parameterDesc += "No\r\n";

            parameterDesc += "Allowed with motor on: \t\t";
            if (OKMotorOn == BoolData.True)
                parameterDesc += "Yes\r\n\r\n";
            else
                parameterDesc += "No\r\n\r\n";

            if (IsArray == BoolData.True)
            {
                parameterDesc += "Array with index range of: \t\t";
                // The range always starts at 1 and is shown only for arrays.
                parameterDesc += "1" + " : " + MaxArrayIndex.ToString() + "\r\n\r\n";
            }

            parameterDesc += "Save to flash: \t\t\t";
            if (IsSaveToFlash == BoolData.True)
                parameterDesc += "Yes\r\n\r\n";
            else
                parameterDesc += "No\r\n\r\n";

            parameterDesc += "Axis related: \t\t\t";
            if (IsAxisRelated == BoolData.True)
                parameterDesc += "Yes\r\n\r\n";
            else
                parameterDesc += "No\r\n\r\n";

            // "#,#0" groups thousands with the current culture's separator, e.g. 1234567 as
            // 1,234,567, and still prints 0 for zero.
            parameterDesc += "Min value: \t\t\t" + MinValue.ToString("#,#0") + "\r\nMax value: \t\t\t" + MaxValue.ToString("#,#0") + "\r\nDefault value: \t\t\t" + DefaultValue.ToString("#,#0") + "\r\n\r\n";

            // Values outside 0-3 add no user-units line at all.
            switch (InUserUnits)
            {
                case 0: parameterDesc += "User units: \t\t\tNo user units\r\n\r\n"; break;
                case 1: parameterDesc += "User units: \t\t\tIn user units\r\n\r\n"; break;
                case 2: parameterDesc += "User units: \t\t\tAux user units\r\n\r\n"; break;
                case 3: parameterDesc += "User units: \t\t\tPulse direction user units\r\n\r\n"; break;
            }
            parameterDesc += "Implementation status: \t\t";

            // 0 means future, 1 and 2 both mean implemented, and any other number, negatives
            // included, reads Not implemented.
            switch (Implemented)
            {
                case 0: parameterDesc += "For future implementation\r\n\r\n"; break;
                case 1:
                case 2: parameterDesc += "Implemented\r\n\r\n"; break;
                default: parameterDesc += "Not implemented\r\n\r\n"; break;
            }

            return parameterDesc;
        }


        #endregion

    }
}
