/*
 * Loads and saves the identification setup as an XML file whose root IdentificationSetup holds
 * GeneralSetup, ExcitationTable, Protections and AutomationData sections. Read opens the file
 * through a handler and fetches each section by path. It hands each section to a static parser
 * that fills one settings object, or a list of excitation rows, by matching child element names.
 * Write streams the same sections with an XmlTextWriter, one private writer per section, and
 * indents by hand with explicit whitespace. Element names on both sides must match exactly: the
 * readers compare XmlNode.Name with string literals and pass over any name they do not know.
 */
using System.Collections.Generic;
using System.Xml;
using System.Windows;
using UIDataControlsInteractionWithController;

namespace IdentificationLib
{
    /// <summary>
    /// Holds no fields, so Read and Write share no state. Each call opens its own handler or
    /// writer, and one instance can serve any number of files.
    /// </summary>
    public class ReadWriteAisFile
    {
        /// <summary>
        /// Builds one excitation row per ExcitationData node. Within a node the children may come
        /// in any order: the first of Frequency, Amplitude or SettingTime starts a new row, the
        /// others fill that row, and the row is added to the list only when its SettingTime element
        /// is reached. A row with no SettingTime is never added.
        /// </summary>
        private static void ExcitationTableLisst(XmlNodeList xmlNodeList, out List<ExcitationTableData> excitationTableDataList)
        {
            // The list is created before the try, so the out parameter is always assigned. If a
            // child throws, the empty catch ends the whole walk, and rows already added stay in
            // the list while later nodes are skipped.
            excitationTableDataList = new List<ExcitationTableData>();
            try
            {
                foreach (XmlNode xnode in xmlNodeList)
                {
                    // An ExcitationData element with no children contributes no row.
                    if (xnode.HasChildNodes)
                    {
                        // Reset for every node, so a half-filled row never carries into the next
                        // ExcitationData. Example: children Frequency 10, SettingTime 2,
                        // SettingTime 3 give two rows. The first is Frequency 10 with SettingTime
                        // 2 and no Amplitude set. The second has only SettingTime 3, because the
                        // second SettingTime starts a fresh row.
                        ExcitationTableData excitationTableData = null;
                        // The loop variable is typed XmlNode, so child nodes that are not elements
                        // are walked too and matched by name like the others.
                        foreach (XmlNode innerData in xnode.ChildNodes)
                        {
                            if (innerData.Name == "Frequency")
                            {
                                excitationTableData = excitationTableData ?? new ExcitationTableData();
                                // All three are parsed with Services.GetDoubleNumber, as they are
                                // written (a calculated amplitude has a fraction). The label passed
                                // with each value is the text those helpers associate with that field.
                                excitationTableData.Frequency = Services.GetDoubleNumber(innerData.InnerText, "Frequency", true);
                            }
                            else if (innerData.Name == "Amplitude")
                            {
                                excitationTableData = excitationTableData ?? new ExcitationTableData();
                                excitationTableData.Amplitude = Services.GetDoubleNumber(innerData.InnerText, "Excitation amplitude", true);
                            }
                            if (innerData.Name == "SettingTime")
                            {
                                excitationTableData = excitationTableData ?? new ExcitationTableData();
                                excitationTableData.SettingTime = Services.GetDoubleNumber(innerData.InnerText, "Setting time", true);
                                // Adding here is what closes a row. Setting the variable to null
                                // next makes the following field start a new object, so rows
                                // already in the list are not changed afterwards.
                                excitationTableDataList.Add(excitationTableData);
                                excitationTableData = null;
  
                            }
                        }
                    }
                }
                    
            }
            catch
            {
            }
        }


        #region read

        /// <summary>
        /// Uses only the first node of the list; any further Protections nodes are ignored. On an
        /// empty list the caller still gets a new ProtectionsData holding whatever its constructor
        /// sets.
        /// </summary>
        private static void ReadProtections(XmlNodeList xmlNodeList, out ProtectionsData protectionsData)
        {
            protectionsData = new ProtectionsData();
            // Checking Count first keeps xmlNodeList[0] below from being read on an empty list.
            if (xmlNodeList.Count == 0)
            {
                return;
            }
            // Unknown children are skipped. A repeated child overwrites the earlier value, since
            // each match assigns again.
            foreach (XmlNode protectionXNode in xmlNodeList[0].ChildNodes)
            {
                if (protectionXNode.Name == "MinimalOutputAmplitude")
                {
                    double lfData;
                    // The TryParse result is not checked. On text that does not parse, lfData is
                    // set to 0, so a bad or empty value loads as 0 rather than keeping the
                    // constructor's value. Parsing and the writer's ToString both use the current
                    // culture, so values round-trip only between cultures with the same
                    // separators. For example, 1,5 written under a comma-decimal culture reads as
                    // 15 under en-US, where the comma is a group separator.
                    double.TryParse(protectionXNode.InnerText, out lfData);

                    protectionsData.MinimalOutputAmplitude = lfData;
                }

                else if (protectionXNode.Name == "MaximalOutputAmplitude")
                {
                    double lfData;
                    double.TryParse(protectionXNode.InnerText, out lfData);

                    protectionsData.MaximalOutputAmplitude = lfData;
                }

                else if (protectionXNode.Name == "MaximalPositionError")
                {
                    double lfData;
                    double.TryParse(protectionXNode.InnerText, out lfData);

                    protectionsData.MaximalPositionError = lfData;
                }
            }
        }

        /// <summary>
        /// Follows the ReadProtections pattern: first node only, children matched by name,
        /// unparsable text becoming 0 or false. It uses bool, double and int parsers field by
        /// field.
        /// </summary>
        private static void ReadAutomation(XmlNodeList xmlNodeList, out AutomationData automationData)
        {
            automationData = new AutomationData();
            if (xmlNodeList.Count == 0)
            {
                return;
            }
            foreach (XmlNode innerData in xmlNodeList[0].ChildNodes)
            {
                if (innerData.Name == "AutomaticExcitationAmplitudeByResultsQuality")
                {
                    bool lbData;
                    // bool.TryParse ignores case and surrounding white space, so the True and
                    // False that bool.ToString writes in WriteAutomation read back. Any other
                    // text, such as 1, yields false.
                    bool.TryParse(innerData.InnerText, out lbData);

                    automationData.AutomaticExcitationAmplitudeByResultsQuality = lbData;
                }

                else if (innerData.Name == "NoiseQualityUpperThreshold")
                {
                    double lfData;
                    double.TryParse(innerData.InnerText, out lfData);

                    automationData.NoiseQualityUpperThreshold = lfData;
                }

                else if (innerData.Name == "HarmonicQualityUpperThreshold")
                {
                    double lfData;
                    double.TryParse(innerData.InnerText, out lfData);

                    automationData.HarmonicQualityUpperThreshold = lfData;
                }

                else if (innerData.Name == "AmplitudeAdditionInEachTrial")
                {
                    double lfData;
                    double.TryParse(innerData.InnerText, out lfData);

                    automationData.AmplitudeAdditionInEachTrial = lfData;
                }

                else if (innerData.Name == "NumberOfAdditionalTrials")
                {
                    // Read as a double, so text 3 and 3.0 both load as 3.
                    double lfData;
                    double.TryParse(innerData.InnerText, out lfData);

                    automationData.NumberOfAdditionalTrials = lfData;
                }
                else if (innerData.Name == "IsRecordTheLastResultEvenIfItsStillBad")
                {
                    bool lbData;
                    bool.TryParse(innerData.InnerText, out lbData);

                    automationData.IsRecordTheLastResultEvenIfItsStillBad = lbData;
                }
                else if (innerData.Name == "IsStopIdentificationAndAlarmAboutFailure")
                {
                    bool lbData;
                    bool.TryParse(innerData.InnerText, out lbData);

                    automationData.IsStopIdentificationAndAlarmAboutFailure = lbData;
                }
                else if (innerData.Name == "AutomaticExcitationAmplitude")
                {
                    bool lbData;
                    bool.TryParse(innerData.InnerText, out lbData);

                    automationData.AutomaticExcitationAmplitude = lbData;
                }
                else if (innerData.Name == "LowFrequency")
                {
                    double lfData;
                    double.TryParse(innerData.InnerText, out lfData);

                    automationData.LowFrequency = lfData;
                }
                else if (innerData.Name == "LowRequiredOutputAmplitude")
                {
                    double lfData;
                    double.TryParse(innerData.InnerText, out lfData);

                    automationData.LowRequiredOutputAmplitude = lfData;
                }
                else if (innerData.Name == "HighFrequency")
                {
                    double lfData;
                    double.TryParse(innerData.InnerText, out lfData);

                    automationData.HighFrequency = lfData;
                }
                else if (innerData.Name == "HighRequiredOutputAmplitude")
                {
                    double lfData;
                    double.TryParse(innerData.InnerText, out lfData);

                    automationData.HighRequiredOutputAmplitude = lfData;
                }
                else if (innerData.Name == "MaximalAllowedAmplitudeChange")
                {
                    double lfData;
                    double.TryParse(innerData.InnerText, out lfData);

                    automationData.MaximalAllowedAmplitudeChange = lfData;
                }
                else if (innerData.Name == "AutomaticFrequencyGrid")
                {
                    bool lbData;
                    bool.TryParse(innerData.InnerText, out lbData);

                    automationData.AutomaticFrequencyGrid = lbData;
                }
                else if (innerData.Name == "AdditionalCycle")
                {
                    int lbData;
                    // AdditionalCycle is read as an int: text 2 loads as 2, while 2.5 fails
                    // int.TryParse and loads as 0.
                    int.TryParse(innerData.InnerText, out lbData);

                    automationData.AdditionalCycle = lbData;
                }
                else if (innerData.Name == "MaximalGainChange")
                {
                    double lfData;
                    double.TryParse(innerData.InnerText, out lfData);

                    automationData.MaximalGainChange = lfData;
                }
                else if (innerData.Name == "MaximalPhaseChange")
                {
                    double lfData;
                    double.TryParse(innerData.InnerText, out lfData);
                    automationData.MaximalPhaseChange = lfData;     
                }
            }
        }

        /// <summary>
        /// Fills GeneralSetupData from the first GeneralSetup node. Only BiasToAddToExcitation is
        /// parsed as a double; the other six fields are parsed as int.
        /// </summary>
        private static void ReadGeneralSetup(XmlNodeList xmlNodeList, out GeneralSetupData generalSetupData)
        {
            generalSetupData = new GeneralSetupData();
            if (xmlNodeList.Count == 0)
            {
                return;
            }
            foreach (XmlNode innerData in xmlNodeList[0].ChildNodes)
            {
                if (innerData.Name == "BiasToAddToExcitation")
                {
                    double lfData;
                    double.TryParse(innerData.InnerText, out lfData);
                    
                        generalSetupData.BiasToAddToExcitation = lfData;
                }

                else if (innerData.Name == "NumberOfPeriodsToAnalyze")
                {
                    int lfData;
                    // int.TryParse accepts surrounding white space and a leading sign but no
                    // decimal point, so 5 loads as 5 and 5.0 loads as 0.
                    int.TryParse(innerData.InnerText, out lfData);

                        generalSetupData.NumberOfPeriodsToAnalyze = lfData;
                }

                else if (innerData.Name == "NumberOfPoitsPerPeriod")
                {
                    // The element name is spelled the same way in WriteGeneralSetup. Changing one
                    // without the other makes this value load as the default.
                    int lfData;
                    int.TryParse(innerData.InnerText, out lfData);

                        generalSetupData.NumberOfPoitsPerPeriod = lfData;
                }

                else if (innerData.Name == "EstimationType")
                {
                    int lfData;
                    int.TryParse(innerData.InnerText, out lfData);

                        generalSetupData.EstimationType = lfData;
                }

                else if (innerData.Name == "OpenLoopExtractingType")
                {
                    int lfData;
                    int.TryParse(innerData.InnerText, out lfData);

                        generalSetupData.OpenLoopExtractingType = lfData;
                }
                else if (innerData.Name == "MaximalExcitationAmplitude")
                {
                    int lfData;
                    // The excitation amplitude limits are parsed as int too, so a limit with a
                    // fractional part in the file loads as 0.
                    int.TryParse(innerData.InnerText, out lfData);

                    generalSetupData.MaximalExcitationAmplitude = lfData;
                }
                else if (innerData.Name == "MinimalExcitationAmplitude")
                {
                    int lfData;
                    int.TryParse(innerData.InnerText, out lfData);

                    generalSetupData.MinimalExcitationAmplitude = lfData;
                }
            }
        }

        /// <summary>
        /// Each section is fetched by its own path lookup, not by position, so the read order here
        /// need not match the order Write emits. Every out parameter is assigned by its parser even
        /// when its section is absent, provided the lookup returns an empty list.
        /// </summary>
        public void Read(string filePath, out GeneralSetupData generalSetupData, out ProtectionsData protectionsData, out List<ExcitationTableData> excitationTableDataList, out AutomationData automationData)
        {
            GeneralServicesForTools.CynevexXmlHandler lXmlHandler = new GeneralServicesForTools.CynevexXmlHandler(filePath);
            // Every lookup path starts at IdentificationSetup, the root element Write opens first.
            XmlNodeList xmlNodeList = lXmlHandler.GetXmlNodeByName("IdentificationSetup/GeneralSetup");

            //general setup
            ReadGeneralSetup(xmlNodeList, out generalSetupData);

            //Protections
            xmlNodeList = lXmlHandler.GetXmlNodeByName("IdentificationSetup/Protections");
            ReadProtections(xmlNodeList, out protectionsData);

            //ExcitationTable
            xmlNodeList = lXmlHandler.GetXmlNodeByName("IdentificationSetup/ExcitationTable/ExcitationData");
            // This path goes down to ExcitationData, so each node in the list is one row element,
            // not the table.
            ExcitationTableLisst(xmlNodeList, out excitationTableDataList);

            //Automation
            xmlNodeList = lXmlHandler.GetXmlNodeByName("IdentificationSetup/AutomationData");
            ReadAutomation(xmlNodeList, out automationData);
        }

        #endregion


        #region write

        /// <summary>
        /// Writes one ExcitationData element with its children in the order Frequency, Amplitude,
        /// SettingTime; ExcitationTableLisst reads the children in any order.
        /// </summary>
        private void ExcitationTableData (XmlTextWriter textWriter, ExcitationTableData excitationTableData)
        {
            // Two tabs place the row inside ExcitationTable; its three fields below get three
            // tabs.
            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("ExcitationData");

            textWriter.WriteWhitespace("\r\n\t\t\t");
            textWriter.WriteStartElement("Frequency");
            textWriter.WriteString(excitationTableData.Frequency.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t\t");
            textWriter.WriteStartElement("Amplitude");
            textWriter.WriteString(excitationTableData.Amplitude.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t\t");
            textWriter.WriteStartElement("SettingTime");
            textWriter.WriteString(excitationTableData.SettingTime.ToString());
            textWriter.WriteEndElement();

            // The closing tag gets its own line at the row's depth, so the end tag lines up with
            // the start tag.
            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteEndElement();
        }

        /// <summary>
        /// A null list writes no ExcitationTable element. An empty list writes an empty
        /// ExcitationTable, which reads back as an empty list.
        /// </summary>
        private void WriteExcitationTableDataList (XmlTextWriter textWriter, List<ExcitationTableData> excitationTableDataList)
        {
            if (excitationTableDataList == null)
            {
                return;
            }

            // One tab nests ExcitationTable directly under the root, at the same depth as the
            // other sections.
            textWriter.WriteWhitespace("\r\n\t");
            textWriter.WriteStartElement("ExcitationTable");
            foreach (ExcitationTableData excitationTableData in excitationTableDataList)
            {
                // Calls the private method that shares its name with the row type; the argument
                // list makes the name bind to the method.
                ExcitationTableData(textWriter, excitationTableData);
            }
            textWriter.WriteWhitespace("\r\n\t");
            textWriter.WriteEndElement();
        }

        /// <summary>
        /// There is no null check here, unlike WriteGeneralSetup, so protectionsData must be
        /// non-null or reading its first property throws. Child order does not matter to
        /// ReadProtections, which matches by name.
        /// </summary>
        private void WriteProtections(XmlTextWriter textWriter, ProtectionsData protectionsData)
        {
            textWriter.WriteWhitespace("\r\n\t");
            textWriter.WriteStartElement("Protections");

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("MinimalOutputAmplitude");
            // ToString uses the current culture, so the decimal separator in the file follows the
            // machine's settings at save time.
            textWriter.WriteString(protectionsData.MinimalOutputAmplitude.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("MaximalOutputAmplitude");
            textWriter.WriteString(protectionsData.MaximalOutputAmplitude.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("MaximalPositionError");
            textWriter.WriteString(protectionsData.MaximalPositionError.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t");
            textWriter.WriteEndElement();

        }

        /// <summary>
        /// Like WriteProtections, this has no null check, so automationData must be non-null.
        /// Booleans come out as True or False from bool.ToString, the forms ReadAutomation parses
        /// back.
        /// </summary>
        private void WriteAutomation(XmlTextWriter textWriter, AutomationData automationData)
        {
            textWriter.WriteWhitespace("\r\n\t");
            textWriter.WriteStartElement("AutomationData");

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("AutomaticExcitationAmplitudeByResultsQuality");
            textWriter.WriteString(automationData.AutomaticExcitationAmplitudeByResultsQuality.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("NoiseQualityUpperThreshold");
            textWriter.WriteString(automationData.NoiseQualityUpperThreshold.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("HarmonicQualityUpperThreshold");
            textWriter.WriteString(automationData.HarmonicQualityUpperThreshold.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("AmplitudeAdditionInEachTrial");
            textWriter.WriteString(automationData.AmplitudeAdditionInEachTrial.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("NumberOfAdditionalTrials");
            // A whole-number double prints without a decimal part, so 3 is written as 3.
            textWriter.WriteString(automationData.NumberOfAdditionalTrials.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("IsRecordTheLastResultEvenIfItsStillBad");
            textWriter.WriteString(automationData.IsRecordTheLastResultEvenIfItsStillBad.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("IsStopIdentificationAndAlarmAboutFailure");
            textWriter.WriteString(automationData.IsStopIdentificationAndAlarmAboutFailure.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("AutomaticExcitationAmplitude");
            textWriter.WriteString(automationData.AutomaticExcitationAmplitude.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("LowFrequency");
            textWriter.WriteString(automationData.LowFrequency.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("LowRequiredOutputAmplitude");
            textWriter.WriteString(automationData.LowRequiredOutputAmplitude.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("HighFrequency");
            textWriter.WriteString(automationData.HighFrequency.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("HighRequiredOutputAmplitude");
            textWriter.WriteString(automationData.HighRequiredOutputAmplitude.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("MaximalAllowedAmplitudeChange");
            textWriter.WriteString(automationData.MaximalAllowedAmplitudeChange.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("AutomaticFrequencyGrid");
            textWriter.WriteString(automationData.AutomaticFrequencyGrid.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("AdditionalCycle");
            // Written as an int, matching the int parse in ReadAutomation.
            textWriter.WriteString(automationData.AdditionalCycle.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("MaximalGainChange");
            textWriter.WriteString(automationData.MaximalGainChange.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("MaximalPhaseChange");
            textWriter.WriteString(automationData.MaximalPhaseChange.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t");
            textWriter.WriteEndElement();
        }

        /// <summary>
        /// A null generalSetupData leaves out the GeneralSetup element. Read then yields a default
        /// GeneralSetupData, provided the lookup returns an empty list for the missing path.
        /// </summary>
        private void  WriteGeneralSetup(XmlTextWriter textWriter, GeneralSetupData generalSetupData)
        {
            if (generalSetupData == null)
            {
                return;
            }

            textWriter.WriteWhitespace("\r\n\t");
            textWriter.WriteStartElement("GeneralSetup");

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("BiasToAddToExcitation");
            // This is the one field in the section that ReadGeneralSetup parses as a double; the
            // rest must be written as whole numbers to read back.
            textWriter.WriteString(generalSetupData.BiasToAddToExcitation.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("NumberOfPeriodsToAnalyze");
            textWriter.WriteString(generalSetupData.NumberOfPeriodsToAnalyze.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("NumberOfPoitsPerPeriod");
            textWriter.WriteString(generalSetupData.NumberOfPoitsPerPeriod.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("EstimationType");
            textWriter.WriteString(generalSetupData.EstimationType.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("OpenLoopExtractingType");
            textWriter.WriteString(generalSetupData.OpenLoopExtractingType.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("MaximalExcitationAmplitude");
            textWriter.WriteString(generalSetupData.MaximalExcitationAmplitude.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t");
            textWriter.WriteStartElement("MinimalExcitationAmplitude");
            textWriter.WriteString(generalSetupData.MinimalExcitationAmplitude.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t");
            textWriter.WriteEndElement();
        }
        

        /// <summary>
        /// Write
        /// </summary>
        public void Write(string filePath, GeneralSetupData generalSetupData, ProtectionsData protectionsData, List<ExcitationTableData> excitationTableDataList, AutomationData automationData)
        {
            // A null encoding makes XmlTextWriter write UTF-8 and leave the encoding attribute out
            // of the XML declaration. The file at filePath is created, or replaced if it exists.
            XmlTextWriter textWriter = new XmlTextWriter(filePath, null);
            // WriteStartDocument emits the XML declaration, so it must come before any element.
            textWriter.WriteStartDocument();

            textWriter.WriteWhitespace("\r\n");
            // Every section writer nests inside this root, so all of them must run between this
            // start and the matching WriteEndElement below. The sections are written as
            // GeneralSetup, ExcitationTable, Protections, AutomationData, and only the first two
            // are left out when their argument is null.
            textWriter.WriteStartElement("IdentificationSetup"); // Parent

            //general setup
            WriteGeneralSetup(textWriter, generalSetupData);

            //Excitation Table
            WriteExcitationTableDataList(textWriter, excitationTableDataList);

            //Protections
            WriteProtections(textWriter, protectionsData);

            //Automation
            WriteAutomation(textWriter, automationData);

            //end parent
            textWriter.WriteWhitespace("\r\n");
            // Closes IdentificationSetup. WriteEndDocument then closes any element still open and
            // ends the document.
            textWriter.WriteEndElement();

            //end document
            textWriter.WriteEndDocument();
            // Close flushes buffered output to the file and releases it; until it runs, the file
            // content may be incomplete.
            textWriter.Close();
        }

        #endregion
    }
}
