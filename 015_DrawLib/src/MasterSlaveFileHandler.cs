/*
 * Loads a two-column comma-separated master/slave table into a SimpleTable grid and the caller's
 * lists, and writes the grid back as the same text. Both methods show a modal error dialog and do
 * nothing when the path is empty, and they return silently when the grid is null. Reading and
 * writing both stop at the first line or row whose two fields are empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using Colors = System.Drawing.Color;
using SelneNia;
using GeneralServicesForTools;
using BraroFen;

namespace DrawLib
{
    public class MasterSlaveFileHandler
    {
        public void ReadMasterSlaveFile(string filePath, SimpleTable simpleTable_MasterSlave, ref List<double> master, ref List<double> slave)  
        {
            if (filePath == "")
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((ushort)MessBoxShowData.HeaderEnumCodes.Err_ErrorTop), MessBoxShowData.Instance.GetDataDescriptionByCode((ushort)MessBoxShowData.DataEnumCodes.Err_NoFilesFound), EDialogTheme.INFO, "", "");
            }
            else
            {
                if (simpleTable_MasterSlave == null)
                    return;

                // Only the grid is cleared. master and slave are only appended to, so they match
                // the file only if the caller passes them in empty.
                simpleTable_MasterSlave.DeleteAllRow();
                using (StreamReader MyStreamR = new StreamReader(filePath))
                {
                    string TempLine = MyStreamR.ReadLine();
                    int rowIndex = 0;


                    while (TempLine != null)
                    {
                        char[] delimiterChars = { ',' };
                        string[] words = TempLine.Split(delimiterChars);
                        // A blank pair ends reading; returning leaves the using block, which still
                        // closes the reader.
                        if (words[0] == "" && (words.Length < 2 || words[1] == ""))
                        {
                            return;
                        }
                        // A row is added for every non-blank line, but rowIndex advances only for
                        // a parsed pair. After a bad line, the next good pair fills the row added
                        // for it, and the unfilled rows gather at the end of the grid.
                        simpleTable_MasterSlave.AddRow();

                        double masterValue = 0;
                        // The file holds invariant numbers, as WriteMasterSlaveFile writes them;
                        // the cell text follows the current culture, like the rest of the grid.
                        bool bResult = double.TryParse(words[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out masterValue);

                        if (bResult && words.Length > 1)
                        {
                            double slaveValue = 0;
                            bResult = double.TryParse(words[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out slaveValue);
                            if (bResult)
                            {
                                simpleTable_MasterSlave.SetTextToCell(rowIndex, 0, Convert.ToString(masterValue));
                                simpleTable_MasterSlave.SetCellForeColor(rowIndex, 0, Colors.RoyalBlue.A, Colors.RoyalBlue.R, Colors.RoyalBlue.G, Colors.RoyalBlue.B);

                                simpleTable_MasterSlave.SetTextToCell(rowIndex, 1, Convert.ToString(slaveValue));
                                simpleTable_MasterSlave.SetCellForeColor(rowIndex, 1, Colors.RoyalBlue.A, Colors.RoyalBlue.R, Colors.RoyalBlue.G, Colors.RoyalBlue.B);

                                // The first valid row must have a master value of 0. Otherwise its
                                // cell turns red and ArgumentException reaches the caller, which
                                // leaves the grid partly filled and that row out of the lists.
                                if (rowIndex == 0 && (masterValue != 0))
                                {
                                    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((ushort)MessBoxShowData.HeaderEnumCodes.Err_ErrorTop), MessBoxShowData.Instance.GetDataDescriptionByCode((ushort)MessBoxShowData.DataEnumCodes.Err_MasterSlaveFirstVal), EDialogTheme.INFO, "", "");
                                    simpleTable_MasterSlave.SetCellForeColor(rowIndex, 0, Colors.Red.A, Colors.Red.R, Colors.Red.G, Colors.Red.B);

                                    throw new System.ArgumentException(); 
                                }

                                master.Add(masterValue);
                                slave.Add(slaveValue);
                                rowIndex++;
                            }
                        }

                        TempLine = MyStreamR.ReadLine();
                    }
                }
            }
        }//ReadMasterSlaveFile

        public void WriteMasterSlaveFile(string filePath, SimpleTable simpleTable_MasterSlave)
        {
            if (filePath == "")
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((ushort)MessBoxShowData.HeaderEnumCodes.Err_ErrorTop), MessBoxShowData.Instance.GetDataDescriptionByCode((ushort)MessBoxShowData.DataEnumCodes.Err_NoFilesFound), EDialogTheme.INFO, "", "");
                return;
            }
            if (simpleTable_MasterSlave == null)
                return;

            // Replaces any existing file, with one row per line. A pair of numbers is written in
            // the invariant culture, so a decimal comma never splits a field; other cells are
            // written as their raw grid text.
            StreamWriter MyStreamW = new StreamWriter(filePath);
            List<List<string>> table = simpleTable_MasterSlave.GetTableTexts();
            foreach (List<string> row in table)
            {
                if (row[0] == "" && row[1] == "")
                    break;

                double masterValue, slaveValue;
                if (double.TryParse(row[0], out masterValue) && double.TryParse(row[1], out slaveValue))
                    MyStreamW.WriteLine(Convert.ToString(masterValue, CultureInfo.InvariantCulture) + "," + Convert.ToString(slaveValue, CultureInfo.InvariantCulture));
                else
                    MyStreamW.WriteLine(row[0] + "," + row[1]);
            }
            MyStreamW.Close();
        }//WriteMasterSlaveFile
    }//class
}//namespace
