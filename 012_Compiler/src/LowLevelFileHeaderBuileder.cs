/*
 * Prepends a text header to low-level code, with each line ending in "\r". Placeholder lines are
 * written first. As the header grows, each placeholder is replaced by the six-digit, zero-padded
 * character offset of its section. The information lines of all files follow the information
 * offset, and "name function" event lines follow the events offset. Finally "lowcod" and "endcod"
 * become the offsets where the code starts and where the whole output ends.
 */
using System;
using System.Collections.Generic;


namespace Compiler
{
    public class LowLevelFileHeaderBuileder
    {
        public string BuildHeader(string lowLevelCode, string lowLevelCodeFileName, List<FileDependencyData> orgenizedFiles)
        {
            /// The low level code file structure:
            /// % 000000
            /// % Thu Marc 17 23:09:08 2016
            /// % compiled.low
            /// inform
            /// % 000000
            /// lables
            /// % 000000
            /// events
            /// 
            string fileInformation = "";

            // This first line stays as literal zeros; no later step replaces it.
            fileInformation += "% 000000" +"\r";

            DateTime date=DateTime.Now;
            // Takes the third of the current culture's standard date-time formats, so the header
            // text, and with it every offset, varies with culture and time.
            string dateString = date.GetDateTimeFormats()[2];
            fileInformation += "% " + dateString + "\r";

            fileInformation += "% " + lowLevelCodeFileName + "\r";

            fileInformation+= "inform" + "\r";

            fileInformation += "lables" + "\r";

            fileInformation += "events" + "\r";

            // "lowcod" and "endcod" have six characters, like their six-digit replacements, so
            // replacing them shifts none of the offsets computed earlier.
            fileInformation += "% lowcod" + "\r";


            fileInformation += "% endcod" + "\r";

            // Each six-character placeholder "inform", "lables", "events" becomes an eight-character
            // "% nnnnnn" (120 becomes "% 000120"), so an offset adds the growth of the placeholders
            // still in front of its section: 6, then 4, then 2.
            int informationPosition=fileInformation.Length+6;
            fileInformation = fileInformation.Replace("\rinform\r", "\r% " + informationPosition.ToString("000000") + "\r");

            foreach (FileDependencyData data in orgenizedFiles)
            {
                foreach (string line in data.InformationList)
                {
                    fileInformation = fileInformation + line + "\r";
                }
            }

            // No label lines are ever appended, so this offset equals the events offset computed
            // next.
            int labelsPosition = fileInformation.Length + 4;
            fileInformation = fileInformation.Replace("\rlables\r", "\r% " + labelsPosition.ToString("000000") + "\r");

            int eventsPosition = fileInformation.Length + 2;
            fileInformation = fileInformation.Replace("\revents\r", "\r% " + eventsPosition.ToString("000000") + "\r");

            // Event lines go at the end of the header, after every earlier offset is fixed, so
            // they shift none of them.
            foreach (FileDependencyData data in orgenizedFiles)
            {
                foreach (EventData currEvent in data.EventsList)
                {
                    fileInformation += currEvent.EventName + " " + currEvent.EventFunction + "\r";
                }
            }


            // Offsets count characters, with each "\r" counted as one.
            int lowLevelCodePosition = fileInformation.Length;
            fileInformation = fileInformation.Replace("lowcod", lowLevelCodePosition.ToString("000000"));

            // Header length plus code length, which is the length of the returned string.
            int end = fileInformation.Length + lowLevelCode.Length;
            fileInformation = fileInformation.Replace("endcod", end.ToString("000000"));

            lowLevelCode = fileInformation + lowLevelCode;

            return lowLevelCode;
        }
    }
}
