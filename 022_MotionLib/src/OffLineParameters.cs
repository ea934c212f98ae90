using System;
using System.Collections.Generic;
using System.IO;
using GeneralServicesForTools;

namespace MotionLib
{
    /// <summary>
    /// Offline load of the plain parameter pages (MotionParametersPage, 030's LoopParametersView):
    /// the page's section of PcSuiteData\par.txt in the program folder maps each box, in order, to
    /// the key of the offline parameter file (key=value lines), as Homing does.
    /// </summary>
    public static class OffLineParameters
    {
        /// <summary>
        /// The file's value for each line of the section, in order (null where the file lacks the
        /// key); null when online or when no offline file is chosen.
        /// </summary>
        public static string[] Read(string parSection)
        {
            if (Log4NetWrapper.Instance.OffLine_File == "" || Log4NetWrapper.Instance.OnLine)
            {
                return null;
            }
            List<string> keys = new List<string>();
            bool isInSection = false;
            foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PcSuiteData", "par.txt")))
            {
                if (isInSection && line.Contains("#"))
                {
                    break;
                }
                if (isInSection && line.Contains("="))
                {
                    keys.Add(line.Split('=')[1]);
                }
                isInSection |= line == "#[" + parSection + "]";
            }
            string[] values = new string[keys.Count];
            foreach (string line in File.ReadAllLines(Log4NetWrapper.Instance.OffLine_File))
            {
                string[] pair = line.Split('=');
                int index = keys.IndexOf(pair[0]);
                if (pair.Length == 2 && index >= 0)
                {
                    values[index] = pair[1];
                }
            }
            return values;
        }
    }
}
