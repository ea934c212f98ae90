using System.Collections.Generic;
using System.IO;

namespace CymeRix
{
    /// <summary>
    /// The commands that download a compiled user program (.cup) to the controller, as the IDE's
    /// Controller/Download sends them one after the other: ADownloadUProg, each program line, and
    /// the closing marker #123.
    /// </summary>
    public static class UserProgramCommands
    {
        public static List<string> GetDownloadCommands(string fileName, Communication.CommHandler currCommHandler)
        {
            StreamReader reader = new StreamReader(fileName);
            List<string> UPCmdList = new List<string>();
            UPCmdList.Add("ADownloadUProg" + "\r");
            string linePrefix = "";
            // On a CAN connection every program line and the closing marker get the "@#Firmware:"
            // prefix. The opening "ADownloadUProg" command never gets it.
            if (currCommHandler is Communication.CommHandler_CAN)
            {
                linePrefix = "@#Firmware:";
            }
            string line = reader.ReadLine();
            while (line != null)
            {
                UPCmdList.Add(linePrefix + line + "\r");
                line = reader.ReadLine();
            }
            // Closing marker sent after the last program line.
            UPCmdList.Add(linePrefix + "#123" + "\r");
            reader.Close();
            return UPCmdList;
        }
    }
}
