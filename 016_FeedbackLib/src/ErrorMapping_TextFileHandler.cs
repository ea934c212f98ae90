/*
 * Saves an error mapping table to a text file and loads one back. SaveToFile writes GetMapTable's
 * string as it is. ReadFromFile reads the whole file unparsed and passes it to WriteMapTable.
 * WriteMapTable reads the first encoder's start, length and gap, and the second encoder's only for
 * mapping type index 2, then calls SetMapTable. If any of those reads throws, the method returns
 * and the table is left unchanged.
 */
using System.IO;
using BraroFen;
using System.Windows.Controls;
using UIDataControlsInteractionWithController;

namespace FeedbackLib
{
    public class ErrorMapping_TextFileHandler
    {
        public void SaveToFile(string filePath, ErrorMapping_Table errorMapping_Table)
        {
            string tableData= errorMapping_Table.GetMapTable();
 
            StreamWriter streamWriter = new StreamWriter(filePath);
            streamWriter.Write(tableData);

            streamWriter.Close();
        }

        public void ReadFromFile(string filePath, ErrorMapping_EncoderData encoderData_1, ErrorMapping_EncoderData encoderData_2, ErrorMapping_Table errorMapping_Table, ComboBox mappingType)
        {
            StreamReader streamReader = new StreamReader(filePath);
            string tableData = streamReader.ReadToEnd();

            streamReader.Close();
            string startIndexInMapTable = "0";
            WriteMapTable(tableData, encoderData_1, encoderData_2, errorMapping_Table, mappingType, startIndexInMapTable);
        }

        private void WriteMapTable(string tableData, ErrorMapping_EncoderData encoderData_1, ErrorMapping_EncoderData encoderData_2, ErrorMapping_Table errorMapping_Table, ComboBox mappingType, string startIndexInMapTable)
        {
            int encoderPositionStart_1 = 0;
            int encoderPositionLength_1 = 0;
            int encoderPositionGap_1 = 0;
            try
            {
                // The result of this call is not used.
                Services.GetIntNumber(startIndexInMapTable, "Start index in MapTable", true);
                encoderPositionStart_1 = Services.GetIntNumber(encoderData_1.StartPosition, "1st encoder start position", true);
                encoderPositionLength_1 = Services.GetIntNumber(encoderData_1.TableLength, "1st encoder table length", true);
                encoderPositionGap_1 = Services.GetIntNumber(encoderData_1.PositionGap, "1st encoder position gap", true);
            }
            catch
            {
                return;
            }
            int encoderPositionStart_2 = 0;
            int encoderPositionLength_2 = 0;
            int encoderPositionGap_2 = 0;
            // data of second encoder setting
            if (mappingType.SelectedIndex == 2)
            {
                try
                {
                    encoderPositionStart_2 = Services.GetIntNumber(encoderData_2.StartPosition, "2st encoder start position", true);
                    encoderPositionLength_2 = Services.GetIntNumber(encoderData_2.TableLength, "2st encoder table length", true);
                    encoderPositionGap_2 = Services.GetIntNumber(encoderData_2.PositionGap, "2st encoder position gap", true);
                }
                catch
                {
                    return;
                }

            }

            // Here the length comes from the first encoder's TableLength, and zeros stand for the
            // second encoder unless index 2 is selected.
            errorMapping_Table.SetMapTable(tableData, encoderPositionStart_1, encoderPositionLength_1, encoderPositionGap_1, encoderPositionStart_2, encoderPositionLength_2, encoderPositionGap_2);

        }
    
    }
}
