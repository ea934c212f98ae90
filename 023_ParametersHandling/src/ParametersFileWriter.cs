/*
 * Writes a parameters file. The constructor creates or overwrites the file at the path and writes
 * a comment header. AddParameter then appends one name=value line per call, and Close must be
 * called to release the file.
 */
using System;
using System.Globalization;
using System.IO;

namespace ParametersHandling
{
    public class ParametersFileWriter
    {
        private StreamWriter m_FileWriter;

        public ParametersFileWriter(string parametersFilePath,string controllerType,string controllerVersion)
        {
            m_FileWriter = new StreamWriter(parametersFilePath);
            AddHeaderToFile(controllerType, controllerVersion);
        }

        private void AddHeaderToFile(string controllerType, string controllerVersion)
        {
            // Uses en-US formatting so the header date does not depend on the machine's culture.
            IFormatProvider uiFormatForDate = new CultureInfo("en-US", true);
            // Header lines start with //, so ParametersFileReader skips them as comments.
            m_FileWriter.WriteLine("//");
            m_FileWriter.WriteLine("// Uploaded parameters");
            m_FileWriter.WriteLine("//");
            m_FileWriter.WriteLine("// Controller type: " + controllerType);
            m_FileWriter.WriteLine("// Date: " + DateTime.Now.ToString("dd MMMM yyyy", uiFormatForDate));
            m_FileWriter.WriteLine("// Firmware version: " + controllerVersion);
            m_FileWriter.WriteLine("//");
        }

        public void AddParameter(string message,int data)
        {
            message = message + "=" + data.ToString();
            m_FileWriter.WriteLine(message);
            // Flushing after each line keeps the parameters already written on disk if the upload
            // stops before Close.
            m_FileWriter.Flush();
        }

        public void Close()
        {
            m_FileWriter.Close();
        }
    }
}
