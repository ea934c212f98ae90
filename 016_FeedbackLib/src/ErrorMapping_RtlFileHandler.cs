/*
 * Reads a measurement text file, averages the measured error at each target over the runs,
 * converts each average to encoder counts and hands the lines to an error mapping table.
 * ReadFromFile first scans header lines for the target count, the spacing between the first two
 * targets and the run count. It then skips to the RunTargetData section and collects each data
 * line's value into a list per run. On an empty line followed by an ENVIRONMENT:: or EQUIPMENT::
 * line, it builds DATA with one integer per line. WriteMapTable then fills the first encoder's
 * length and gap boxes, reads both encoders' settings and calls SetMapTable; Target_count, Gap,
 * Run_count and DATA are instance fields shared by both methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BraroFen;
using System.Windows.Controls;
using UIDataControlsInteractionWithController;
using System.Windows.Media;
using System.Text.RegularExpressions;

namespace FeedbackLib
{
    public class ErrorMapping_RtlFileHandler
    {
        
        /// <summary>
        /// Accumulates the converted table, one value per line, appended in the forward direction
        /// and prepended in reverse.
        /// </summary>
        private string DATA="";
        /// <summary>
        /// -1 means not yet read; the header loop runs until none of these three is still -1.
        /// </summary>
        private int Target_count = -1;
        private int Run_count = -1;
        private int Gap = -1;
        public void ReadFromFile(string filePath,ErrorMapping_EncoderData encoderData_1, ErrorMapping_EncoderData encoderData_2, ErrorMapping_Table errorMapping_Table, ComboBox mappingType)
        {
            // An empty path does nothing, and the table and encoder boxes are left as they are.
            if (filePath == "")
            {
                return;
            }
           
            StreamReader streamReader = new StreamReader(filePath);
            try
            {
           
            string tempString = "";
            string[] tempArray;
            // Keeps reading header lines until the target count, gap and run count have all been
            // found, in any order.
            while (Target_count == -1 || Gap == -1 || Run_count == -1)
            {
                tempString = streamReader.ReadLine();
                if (tempString.Contains("Target-count:"))
                {
                    tempArray = tempString.Split(':');
                    // The text after the colon is parsed as a 16-bit integer.
                    Target_count = Convert.ToInt16(tempArray[1]);
                }
                else if (tempString.Contains("Targets :"))
                {
                    // The line after "Targets :" lists target positions, and runs of whitespace
                    // become "#", so "0 10 20" gives ["0","10","20"] and Gap = 10 - 0 = 10.
                    tempString = new Regex("[\\s]+").Replace(streamReader.ReadLine(), "#");
                    tempArray = tempString.Split('#');
                    Gap = Convert.ToInt16(Convert.ToDouble(tempArray[1]) - Convert.ToDouble(tempArray[0]));
                }
                else if (tempString.Contains("Run-count:"))
                {
                    tempArray = tempString.Split(':');
                    Run_count = Convert.ToInt16(tempArray[1]);
                }

            }
            List<double> target1_run = new List<double>();
            List<double> target2_run = new List<double>();
            List<double> target3_run = new List<double>();
            List<double> target4_run = new List<double>();
            List<double> target5_run = new List<double>();
            List<double> target6_run = new List<double>();
            string pendingLine = null;
            // Skips everything up to the section header, ignoring spaces, so "Run Target Data:"
            // also matches.
            do
            {
                tempString = streamReader.ReadLine();
            }
            while (tempString.Replace(" ", "") != "RunTargetData:");
            while (true)
            {
                // A line held back from the previous pass is used before a new one is read.
                tempString = new Regex("[\\s]+").Replace(pendingLine ?? streamReader.ReadLine(), "#");
                pendingLine = null;
                // Only a truly empty line lands here; the next line is read to see whether the
                // data section has ended.
                if (tempString == "")
                {
                    // get the last line
                    // to comput the mapping data to int array

                    string endString = streamReader.ReadLine();
                    // An ENVIRONMENT:: or EQUIPMENT:: line ends the data; any other line is held
                    // in pendingLine and parsed on the next pass, so blank lines inside the data
                    // are skipped without losing the line after them.
                    if(endString.Contains("ENVIRONMENT::")||endString.Contains("EQUIPMENT::"))
                    {

                    
                    double avgResult = 0;
                    double deviation = 0;
                    // Odd runs are indexed by j and even runs by Target_count-1-j, so even runs
                    // are taken in reverse target order; with 5 targets, j = 0 pairs run 1's first
                    // value with run 2's fifth.
                    for (int j = 0; j < Target_count; j++)
                    {
                        avgResult = 0;
                        if (Run_count == 1)
                        {
                            avgResult = target1_run[j] / Run_count; 
                        }
                        else if (Run_count == 2)
                        {
                            avgResult = (target1_run[j] + target2_run[Target_count - 1 - j]) / Run_count;
                        }
                        else if (Run_count == 3)
                        {
                            avgResult = (target1_run[j] + target2_run[Target_count - 1 - j]
                             + target3_run[j]) / Run_count;
                        }
                        else if (Run_count == 4)
                        {
                            avgResult = (target1_run[j] + target2_run[Target_count - 1 - j]
                            + target3_run[j] + target4_run[Target_count - 1 - j]) / Run_count;
                        }
                        else if (Run_count == 5)
                        {
                            avgResult = (target1_run[j] + target2_run[Target_count - 1 - j]
                            + target3_run[j] + target4_run[Target_count - 1 - j] + target5_run[j]) / Run_count;
                        }
                        else if(Run_count >= 6)
                        {
                            // Only the first six runs count: any Run_count above six still sums
                            // six runs and divides by six.
                            avgResult = (target1_run[j] + target2_run[Target_count - 1 - j]
                            + target3_run[j] + target4_run[Target_count - 1 - j] + target5_run[j]
                            + target6_run[Target_count - 1 - j]) / 6;
                        }

						// Motor type "5" scales the average by EncoderResolution/360, so 2.0 with
						// resolution 4096 gives 22.76; any other type divides by PoleDistance and
						// by 100, then multiplies by EncoderResolution.
						if (encoderData_1.MotorType == "5")
                        {
                            avgResult = avgResult * Convert.ToInt32(encoderData_1.EncoderResolution) / 360.0;
                        }
                        else
                        {
                            avgResult = avgResult / Convert.ToInt32(encoderData_1.PoleDistance) / 100.0 * Convert.ToInt32(encoderData_1.EncoderResolution);
                        }

                        // Adding or subtracting 0.5 before the int cast rounds half away from
                        // zero: 22.76 becomes 23, and -1.3 becomes -1.8, which truncates to -1.
                        if (avgResult >= 0)
                        {
                            avgResult = avgResult + 0.5;
                        }
                        else
                        {
                            avgResult = avgResult - 0.5;
                        }
                        // Forward direction appends each value; reverse negates it and prepends
                        // it, which reverses the table order.
                        if (encoderData_1.Direction == "正向" || encoderData_1.Direction == "Forward")
                        {
                            // DATA starts empty, so forward output begins with a line break and
                            // reverse output ends with one; a direction matching neither
                            // language's label adds no line for that target.
                            DATA = DATA + "\r\n" + Convert.ToString((int)(avgResult));
                        }
                        else if (encoderData_1.Direction == "反向" || encoderData_1.Direction == "Reverse")
                        {
                            DATA = Convert.ToString((int)(-avgResult)) + "\r\n" + DATA;
                        }

                    }
                    // Leaves the read loop once the table is built.
                    break;
                }
                    pendingLine = endString;
                    continue;
                }
               
                // Field 0 is the run number and field 2 the measured value; lines from runs other
                // than 1 to 6 are parsed but dropped.
                string[] mResult = tempString.Split('#');
                double result = Convert.ToDouble(mResult[2]);
                
                if (mResult[0] == "1")
                {
                    target1_run.Add(result);
                }
                else if (mResult[0] == "2")
                {
                    target2_run.Add(result);
                }
                else if (mResult[0] == "3")
                {
                    target3_run.Add(result);
                }
                else if (mResult[0] == "4")
                {
                    target4_run.Add(result);
                }
                else if (mResult[0] == "5")
                {
                    target5_run.Add(result);
                }
                else if (mResult[0] == "6")
                {
                    target6_run.Add(result);
                }

            }

            }
            finally
            {
                // Closes the file whether or not parsing throws; an exception still reaches the
                // caller, and the table is not written.
                streamReader.Close();
            }

            string startIndexInMapTable = "0";
            WriteMapTable(DATA, encoderData_1, encoderData_2, errorMapping_Table, mappingType, startIndexInMapTable);
        }

        private void WriteMapTable(string tableData, ErrorMapping_EncoderData encoderData_1,ErrorMapping_EncoderData encoderData_2,ErrorMapping_Table errorMapping_Table,ComboBox mappingType,string startIndexInMapTable)
        {
            int encoderPositionStart_1 = 0;
            int encoderPositionGap_1 = 0;
            try
            {
                encoderData_1.TBOX_TableLength.Text = Target_count.ToString();
                // The gap in file units times 10 times resolution, over pole distance, is rounded:
                // Gap 10, resolution 4096 and pole distance 200 give 2048. "N0" adds group
                // separators, which the Replace strips.
                encoderData_1.TBOX_PositionGap.Text = Math.Floor(Gap * 10.0 * Convert.ToInt32(encoderData_1.TBOX_EncoderResolution.Text) / Convert.ToInt32(encoderData_1.TBOX_PoleDistance.Text) + 0.5).ToString("N0").Replace(",","");
                encoderData_1.TBOX_TableLength.Foreground = Brushes.RoyalBlue;
                encoderData_1.TBOX_PositionGap.Foreground = Brushes.RoyalBlue;

                // Some results here are not used; if any of these calls throws, the method returns
                // before SetMapTable, though the two boxes above are already filled.
                Services.GetIntNumber(startIndexInMapTable, "Start index in MapTable", true);
                encoderPositionStart_1 = Services.GetIntNumber(encoderData_1.StartPosition, "1st encoder start position", true);
                Services.GetIntNumber(encoderData_1.TableLength, "1st encoder table length", true);
                encoderPositionGap_1 = Services.GetIntNumber(encoderData_1.PositionGap, "1st encoder position gap", true);
                Services.GetIntNumber(encoderData_1.PositionGap_um, "1st encoder position gap um", true);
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

            // The table length passed is Target_count from the file, not the first encoder's
            // TableLength.
            errorMapping_Table.SetMapTable(tableData, encoderPositionStart_1, Target_count, encoderPositionGap_1,encoderPositionStart_2, encoderPositionLength_2, encoderPositionGap_2);
        
        }
       
    }
}
