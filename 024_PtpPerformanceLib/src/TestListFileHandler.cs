using System.Collections.Generic;
using GeneralServicesForTools;
using System.Xml;

namespace PtpPerformanceLib
{
    /// <summary>
    /// Xml file hendler.
    /// knows how to read and write data to xml file.
    /// </summary>
    public class TestListFileHandler
    {
        /// <summary>
        /// Read PtpPerformanceTestData List From xml file.
        /// </summary>
        /// <param name="filePath">File Path.</param>
        /// <returns>PtpPerformanceTestList.</returns>
        public static List<PtpPerformanceTestData> ReadListFromFile(string filePath)
        {
            // An empty file with no test entries gives null, not this empty list, so callers must
            // check for null as well as for an empty list.
            List<PtpPerformanceTestData> ptpPerformanceTestDataList = new List<PtpPerformanceTestData>();
            // Create CynevexXmlHandler.
            CynevexXmlHandler agitoXmlHandler = new CynevexXmlHandler(filePath);
            // Get XML list.
            XmlNodeList xmlNodeList = agitoXmlHandler.GetXmlNodeByName("PtpPerformanceTestDataList/PtpPerformanceTestData");
            // The path lists only test entries directly under the PtpPerformanceTestDataList root
            // element, and no match at all is reported as null.
            if (xmlNodeList.Count == 0)
            {
                // Callers get null here, never an empty list.
                return null;
            }
            // Each entry must have its Name child before MotionDataList or StartPositionDataList.
            // The object is created only when Name is read, so a list element that comes first
            // meets a null object and throws.
            foreach (XmlNode xmlNode in xmlNodeList)
            {
                // Set default info.
                PtpPerformanceTestData ptpPerformanceTestData = null;
                
                // Lopp all child nodes.
                foreach (XmlNode tempXmlNode in xmlNode.ChildNodes)
                {
                    // Check XML tag.
                    if (tempXmlNode.Name == "Name")
                    {
                        // Creat new object.
                        ptpPerformanceTestData = new PtpPerformanceTestData();
                        // Set name.
                        ptpPerformanceTestData.m_Name = tempXmlNode.InnerText;
                    }
                    else if (tempXmlNode.Name == "MotionDataList")
                    {
                        // Creat new object.
                        ptpPerformanceTestData.m_MotionDataList = new List<MotionData>();
                        // Loop axis data nodes.
                        foreach (XmlElement motionData in tempXmlNode.ChildNodes)
                        {
                            // Add only the axis data nodes.
                            if (motionData.Name == "MotionData")
                            {
                                // Creat new object.
                                MotionData chMotionData = new MotionData();
                                // read the data.
                                chMotionData.ReadFromFile(motionData);
                                // Add to list.
                                ptpPerformanceTestData.m_MotionDataList.Add(chMotionData);
                            }
                        }
                    }
                    else if (tempXmlNode.Name == "StartPositionDataList")
                    {
                        // Creat new object.
                        ptpPerformanceTestData.m_StartPositionDataList = new List<StartPositionData>();
                        // Loop axis data nodes.
                        foreach (XmlElement motionData in tempXmlNode.ChildNodes)
                        {
                            // Add only the axis data nodes.
                            if (motionData.Name == "StartPositionData")
                            {
                                // Creat new object.
                                StartPositionData chStartPositionData = new StartPositionData();
                                // read the data.
                                chStartPositionData.ReadFromFile(motionData);
                                // Add to list.
                                ptpPerformanceTestData.m_StartPositionDataList.Add(chStartPositionData);
                            }
                        }
                    }
                }
                
                // Add PtpPerformanceTestData.
                ptpPerformanceTestDataList.Add(ptpPerformanceTestData);
            }
            // An entry with no Name child is added as a null item, so the list can hold nulls.
            return ptpPerformanceTestDataList;
        }

        /// <summary>
        /// Writes Ptp PerformanceTest Data List to file.
        /// </summary>
        /// <param name="ptpPerformanceTestDataList">Ptp Performance Test DataList const class.</param>
        /// <param name="filePath">File Path.</param>
        public static void WriteList(List<PtpPerformanceTestData> ptpPerformanceTestDataList, string filePath)
        {
            // Defin text writer.
            XmlTextWriter xmlTextWriter = new XmlTextWriter(filePath, null);
            try
            {
            // Start document.
            xmlTextWriter.WriteStartDocument();
            // The whitespace calls only lay the file out one element per line with tab indents.
            // Readers select by element name, so removing them changes the layout but not the
            // data.
            xmlTextWriter.WriteWhitespace("\r\n");

            // Crate XML element.
            xmlTextWriter.WriteStartElement("PtpPerformanceTestDataList");
            // Each entry is written as a PtpPerformanceTestData element under this root, which is
            // the path ReadListFromFile selects on.
            xmlTextWriter.WriteWhitespace("\r\n");

            // Print text list.
            foreach (PtpPerformanceTestData ptpPerformanceTestData in ptpPerformanceTestDataList)
            {
                // Check null.
                if (ptpPerformanceTestData != null)
                {
                    // Write whitespace for readbilety.
                    xmlTextWriter.WriteWhitespace("\t");
                    // Crate XML element.
                    xmlTextWriter.WriteStartElement("PtpPerformanceTestData");
                    // Name is written first because the reader creates the entry object only when
                    // it meets Name.
                    xmlTextWriter.WriteWhitespace("\r\n\t\t");

                    // Crate XML element.
                    xmlTextWriter.WriteStartElement("Name");
                    // Only the entry name is written as text here. Each motion and start position
                    // writes its own child elements through WriteToFile.
                    xmlTextWriter.WriteString(ptpPerformanceTestData.m_Name);
                    // Add close element.
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteWhitespace("\r\n\t\t");
                    // The element names written here must match the tags ReadListFromFile compares
                    // against, or the entries load with no motions or start positions.
                    xmlTextWriter.WriteStartElement("MotionDataList");
                    xmlTextWriter.WriteWhitespace("\r\n\t\t\t");

                    // Both lists must be non-null. A null list throws here and leaves the file
                    // only partly written.
                    foreach (MotionData motionData in ptpPerformanceTestData.m_MotionDataList)
                    {
                        motionData.WriteToFile(xmlTextWriter);
                    }

                    xmlTextWriter.WriteWhitespace("\r\n\t\t");
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteWhitespace("\r\n\t\t");
                    xmlTextWriter.WriteStartElement("StartPositionDataList");
                    xmlTextWriter.WriteWhitespace("\r\n\t\t\t");

                    // Each start position writes itself through the same writer, so the whole
                    // entry ends up in one element.
                    foreach (StartPositionData motionData in ptpPerformanceTestData.m_StartPositionDataList)
                    {
                        motionData.WriteToFile(xmlTextWriter);
                    }
                    
                    xmlTextWriter.WriteWhitespace("\r\n\t\t");
                    xmlTextWriter.WriteEndElement();
                    // Write whitespace for readbilety.
                    xmlTextWriter.WriteWhitespace("\r\n\t");
                    // Add close element.
                    xmlTextWriter.WriteEndElement();
                    // Null entries in the list are skipped, so the file can hold fewer entries
                    // than the list.
                    xmlTextWriter.WriteWhitespace("\r\n");
                }
            }
            
            // Add close element.
            xmlTextWriter.WriteEndElement();

            // End document.
            xmlTextWriter.WriteEndDocument();
            }
            finally
            {
                // Close file.
                xmlTextWriter.Close();
            }
        }

    }
}
