/*
 * Packs a CAN message code, axis and array index into one int and unpacks it again: bits 0-9 hold
 * the code, bits 10-11 the axis and bits 16 and up the array index. The fields are added, not
 * masked, so they stay apart only while the code is below 1024 and the axis index is 0 to 3.
 */
using System;

namespace GeneralServicesForTools
{
    public  class CanDescriptionBuilder
    {

        public static int GetCanDescription(string axisLeter, int CANCode, ControllerMessagesData.BoolData isArray, int index)
        {
            // CAN description:
            // Bite 0-9: CAN message code (0 -
            // Bite 10 - 11: Axis -  4 axis - 0: X, 1: Y, 2: Z, 3: A
            // Bite 12 - 15: not used in one controller, space for 16 controllers.
            // Bite 16 - 19: array index 1 - 15


            //firstly we'll put the type, and if it's array write the index value
            int canDescription = CANCode;
            

            int axisIndex = 0;
            // An empty string means axis 0; otherwise the first letter's distance from 'A' is the
            // index, so "B" or "b" gives 1, and "B", code 5, array index 3 encode as 5 + (1 << 10)
            // + (3 << 16) = 197637.
            if (axisLeter != "")
            {
                axisIndex = Convert.ToByte(axisLeter.ToUpper()[0]) - Convert.ToByte('A');
            }

            int shifter = axisIndex << 10;
            //shift by 10 places to add the axisIndex
            canDescription += shifter;

            // Only False skips the index; NA is encoded like True.
            if (isArray == ControllerMessagesData.BoolData.False)
                return canDescription;

            //write the array index
            shifter = index << 16;
            //shift by 16 places to add the array index
            canDescription += shifter;

            return canDescription;

        }

        public static void GetParameterFromCanDescription(int canDescription, out int canCode, out string axis, out int arrayIndex)
        {
        
            // Decoding 197637 gives code 197637 & 0x3ff = 5, axis (197637 >> 10) & 3 = 1, shown as
            // "B", and index 3.
            canCode = canDescription & 0x3ff;

            int axisIndex = canDescription >> 10;
            axisIndex &= 0x3;

            int aCode = Convert.ToInt32('A');

            axis = Convert.ToChar(aCode + axisIndex).ToString();

            // Everything from bit 16 up becomes the index, with no mask.
            arrayIndex = canDescription >> 16;
        }


    }
}
