/*
 * Saves an error-mapping setup to an XML file and loads it back into the given UI objects.
 * SaveToFile writes one ErrorMapping root holding MappingType, StartIndexInMapTable, Encoder_1,
 * Encoder_2, MapTable and EasyTableFilling in that order, and lets the encoder and filling objects
 * write their own child elements. ReadFromFile walks the root's children in document order and
 * routes each one to its owner. The map table is rebuilt through WriteMapTable, which uses the
 * mapping type, start index and encoder values already loaded from earlier elements, so the save
 * order is what makes loading work.
 */
using System.Windows.Controls;
using System.Xml;

using GeneralServicesForTools;
using SelneNia;
using UIDataControlsInteractionWithController;


namespace FeedbackLib
{
    public class ErrorMapping_XmlFileHandler
    {
        //========= Save =========================
        public void SaveToFile( 
                                string filePath,
                                string startIndexInMapTable,
                                string mappingType,
                                ErrorMapping_EncoderData encoderData_1,
                                ErrorMapping_EncoderData encoderData_2,
                                ErrorMapping_Table errorMapping_Table,
                                ErrorMapping_EasyTableFilling easyTableFilling)
        {
            // The whitespace writes below lay out the file by hand: one tab for children of the
            // root, and a newline before each closing tag of a nested element so that tag sits on
            // its own line.
            XmlTextWriter textWriter = new XmlTextWriter(filePath, null);
            textWriter.WriteStartDocument();
            textWriter.WriteWhitespace("\r\n");
            textWriter.WriteStartElement("ErrorMapping");
            textWriter.WriteWhitespace("\r\n\t");                   //------                              
            textWriter.WriteStartElement("MappingType");
            textWriter.WriteString(mappingType);  
            textWriter.WriteEndElement();
            textWriter.WriteWhitespace("\r\n\t");                   //------                              
            textWriter.WriteStartElement("StartIndexInMapTable");
            textWriter.WriteString(startIndexInMapTable);  
            textWriter.WriteEndElement();
            textWriter.WriteWhitespace("\r\n\t");                   //------                              
            textWriter.WriteStartElement("Encoder_1");
            encoderData_1.WriteEncoderData(textWriter);
            textWriter.WriteWhitespace("\r\n\t");
            textWriter.WriteEndElement();                           //Encoder_1 end.
            textWriter.WriteWhitespace("\r\n\t");                   //------                
            textWriter.WriteStartElement("Encoder_2");
            encoderData_2.WriteEncoderData(textWriter);
            textWriter.WriteWhitespace("\r\n\t");
            textWriter.WriteEndElement();                           //Encoder_2 end.
            textWriter.WriteWhitespace("\r\n\t");                   //------                              
            // The whole map table is one string from GetMapTable, written as the element's text,
            // so WriteString escapes any markup characters it contains.
            string mapTable = errorMapping_Table.GetMapTable();
            textWriter.WriteStartElement("MapTable");
            textWriter.WriteString(mapTable);  
            textWriter.WriteEndElement();
            textWriter.WriteWhitespace("\r\n\t");
            textWriter.WriteStartElement("EasyTableFilling");             //------                              
            easyTableFilling.WriteEasyFillingData(textWriter);
            textWriter.WriteWhitespace("\r\n\t");
            textWriter.WriteEndElement();                           //EasyTableFilling end.
            textWriter.WriteWhitespace("\r\n\t");
            textWriter.WriteEndElement();                           //'ErrorMapping' ending
            textWriter.WriteWhitespace("\r\n");
            textWriter.WriteEndDocument();
            textWriter.Close();     
        }
        //========= Read =========================
        public void ReadFromFile(string filePath,
                                ErrorMapping_EncoderData encoderData_1,
                                ErrorMapping_EncoderData encoderData_2,
                                ErrorMapping_Table errorMapping_Table,
                                ComboBox mappingType,
                                ErrorMapping_EasyTableFilling easyTableFilling,
                                out string startIndexInMapTable)
        {
            // The out value is set first so that every early return yields an empty start index.
            // An empty path or a missing encoder, table or combo box returns without touching
            // anything.
            startIndexInMapTable = "";
            if (filePath == "")
                return;

            if (encoderData_1 == null || encoderData_2 == null || errorMapping_Table == null || mappingType == null)
                return;

            try
            {
                CynevexXmlHandler xmlReader = new CynevexXmlHandler(filePath);
                // Only the first ErrorMapping element is used, and if there is none the method
                // returns silently.
                XmlNodeList xmlNodeList = xmlReader.GetXmlNodeByName("ErrorMapping");
                if (xmlNodeList.Count == 0)
                    return;
                //Try to read
                foreach (XmlNode node in xmlNodeList[0].ChildNodes)
                {
                    if (node.Name == "MappingType")
                        GetMappingType(node.InnerText, mappingType);
                    else
                    if (node.Name == "StartIndexInMapTable")
                        startIndexInMapTable = node.InnerText;
                    else
                    if (node.Name == "Encoder_1")
                        encoderData_1.ReadEncoderData(node);
                    else
                    if (node.Name == "Encoder_2")
                        encoderData_2.ReadEncoderData(node);
                    else
                    if (node.Name == "MapTable")
                        WriteMapTable(node, encoderData_1, encoderData_2, errorMapping_Table, mappingType, startIndexInMapTable);
                    else
                    if (node.Name == "EasyTableFilling")
                        easyTableFilling.ReadEasyFillingData(node);
                }
            }
            catch
            {   //Impossible to read. The file is corrupted or wrong file type. //I can't find inner nodes. The file is corrupted or wrong file type.
                // Any exception while reading ends up here, including one thrown by the encoder,
                // table or filling objects. Elements handled before the failure keep their loaded
                // values, and the user gets a modal message.
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(14),
                                                            MessBoxShowData.Instance.GetDataDescriptionByCode(206),
                                                            EDialogTheme.INFO,
                                                            "",
                                                            "",
                                                            false);
            }
        }


        /// <summary>
        /// Selects the first combo item whose string content exactly equals the saved text, and
        /// with no match the current selection stays. Items that are not ComboBoxItem are skipped,
        /// while an item with non-string content makes the cast throw into ReadFromFile's catch.
        /// </summary>
        private void GetMappingType(string innerText, ComboBox mappingType)
        {
            for (int i = 0; i < mappingType.Items.Count; i++)
            {
                ComboBoxItem item = mappingType.Items[i] as ComboBoxItem;
                if (item != null)
                {
                    string itemText = (string)item.Content;
                    if (itemText == innerText)
                    {
                        mappingType.SelectedIndex = i;
                        break;
                    }
                }
            }       
        }

        private void WriteMapTable(XmlNode node, 
                                    ErrorMapping_EncoderData encoderData_1,
                                    ErrorMapping_EncoderData encoderData_2,
                                    ErrorMapping_Table errorMapping_Table,
                                    ComboBox mappingType,
                                    string startIndexInMapTable)
        {
            int encoderded_1st_StartPosition = 0;
            int encoderded_1st_TableLength = 0;
            int encoderded_1st_PositionGap = 0;
            // If the start index or any first-encoder value fails to convert, the method returns
            // and the map table is left as it was.
            try
            {
                Services.GetIntNumber(startIndexInMapTable, "Start index in MapTable", true);
                encoderded_1st_StartPosition = Services.GetIntNumber(encoderData_1.StartPosition, "1st encoder start position", true);
                encoderded_1st_TableLength = Services.GetIntNumber(encoderData_1.TableLength, "1st encoder table length", true);
                encoderded_1st_PositionGap = Services.GetIntNumber(encoderData_1.PositionGap, "1st encoder position gap", true);
            }
            catch 
            {
                return;
            }

            int encoderded_2nd_StartPosition = 0;
            int encoderded_2nd_TableLength = 0;
            int encoderded_2nd_PositionGap = 0;
            // Second-encoder values are read only when the combo's item at index 2 is selected;
            // otherwise they are passed as zeros. A conversion failure here returns and leaves
            // the map table as it was.
            if (mappingType.SelectedIndex == 2)
            {
                try
                {
                    encoderded_2nd_StartPosition = Services.GetIntNumber(encoderData_2.StartPosition, "2st encoder start position", true);
                    encoderded_2nd_TableLength = Services.GetIntNumber(encoderData_2.TableLength, "2st encoder table length", true);
                    encoderded_2nd_PositionGap = Services.GetIntNumber(encoderData_2.PositionGap, "2st encoder position gap", true);
                }
                catch
                {
                    return;
                }
            }

            errorMapping_Table.SetMapTable(node.InnerText, encoderded_1st_StartPosition, encoderded_1st_TableLength, encoderded_1st_PositionGap,
                                                           encoderded_2nd_StartPosition, encoderded_2nd_TableLength, encoderded_2nd_PositionGap);
        }

        } //End of class ErrorMapping_XmlFileHandler
}
