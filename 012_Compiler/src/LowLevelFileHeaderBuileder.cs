using System;
using System.Collections.Generic;


namespace Compiler
{
    public class LowLevelFileHeaderBuileder
    {
        /// <summary>
        /// Builds a header of "% nnnnnn" offsets giving where each section starts, then prepends it
        /// to the code; offsets are character counts with "\r" line ends.
        /// </summary>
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

            fileInformation += "% 000000" +"\r";

            DateTime date=DateTime.Now;
            // Uses the third standard format of the current culture, so the date text varies by
            // machine locale.
            string dateString = date.GetDateTimeFormats()[2];
            fileInformation += "% " + dateString + "\r";

            fileInformation += "% " + lowLevelCodeFileName + "\r";

            fileInformation+= "inform" + "\r";

            fileInformation += "lables" + "\r";

            fileInformation += "events" + "\r";

            fileInformation += "% lowcod" + "\r";


            fileInformation += "% endcod" + "\r";

            // Each placeholder is replaced with a fixed six-digit value of the same length as
            // "inform"+"% ", so later offsets stay valid; for example 120 becomes "% 000120".
            int informationPosition=fileInformation.Length+1;
            fileInformation = fileInformation.Replace("\rinform\r", "\r% " + informationPosition.ToString("000000") + "\r");

            foreach (FileDependencyData data in orgenizedFiles)
            {
                foreach (string line in data.InformationList)
                {
                    fileInformation = fileInformation + line + "\r";
                }
            }

            // Labels and events share a start here, since no label lines are written between them.
            int labelsPosition = fileInformation.Length + 1;
            fileInformation = fileInformation.Replace("\rlables\r", "\r% " + labelsPosition.ToString("000000") + "\r");

            int eventsPosition = fileInformation.Length + 1;
            fileInformation = fileInformation.Replace("\revents\r", "\r% " + eventsPosition.ToString("000000") + "\r");

            foreach (FileDependencyData data in orgenizedFiles)
            {
                foreach (EventData currEvent in data.EventsList)
                {
                    fileInformation += currEvent.EventName + " " + currEvent.EventFunction + "\r";
                }
            }


            // The placeholders "lowcod" and "endcod" are six characters like the numbers replacing
            // them, so the length measured here is unchanged after replacement.
            int lowLevelCodePosition = fileInformation.Length;
            fileInformation = fileInformation.Replace("lowcod", lowLevelCodePosition.ToString("000000"));

            // End offset is the header length plus the code length, the total size of the file.
            int end = fileInformation.Length + lowLevelCode.Length;
            fileInformation = fileInformation.Replace("endcod", end.ToString("000000"));

            lowLevelCode = fileInformation + lowLevelCode;

            return lowLevelCode;
        }
    }
}
