/*
 * Loads controller message definitions from an XML file into a ControllerMessagesDataContainer.
 * InitCommandsList replaces the container's list, lookup maps and mnemonic list, adds two fixed
 * entries, and indexes the messages read from the file. It then calls ReadCategories, which reads
 * the category section of the same file. Categories resolve member codes through CanCodeToData, so
 * that map must be filled before ReadCategories runs.
 */
using System;
using System.Collections.Generic;

namespace GeneralServicesForTools
{
    /// <summary>
    /// Thrown when reading the file gives null instead of a message list.
    /// </summary>
    public class ControllerMessagesDataHandler_NoMessageDataFound_Exception : Exception
    {
        public ControllerMessagesDataHandler_NoMessageDataFound_Exception()
            : base()
        {
        }
    }

    /// <summary>
    /// Thrown by ReadCategories when a category member code is not an integer.
    /// </summary>
    public class ControllerMessagesDataHandler_InvalidDataInFile_Exception : Exception
    {
        public ControllerMessagesDataHandler_InvalidDataInFile_Exception()
            : base()
        {
        }
    }
    
    public class ControllerMessagesDataHandler_NoCommunication_Exception : Exception
    {
        public ControllerMessagesDataHandler_NoCommunication_Exception()
            : base()
        {
        }
    }

    public class ControllerMessagesDataHandler
    {
        public void InitCommandsList(String controllerCommandsListFile, 
                                     ControllerMessagesDataContainer controllerMessagesDataContainer)
        {
            // The collections are replaced before any check, so a failed load leaves the container
            // empty rather than holding earlier data.
            controllerMessagesDataContainer.ControllerMessagesList = new List<ControllerMessagesData>();
            controllerMessagesDataContainer.MnemonicToData = new Dictionary<string, ControllerMessagesData>();
            controllerMessagesDataContainer.CanCodeToData = new Dictionary<int, ControllerMessagesData>(); 
            controllerMessagesDataContainer.AllMessagesMnemonic = new List<string>();

            // Backslashes become the platform separator only for this existence check; the reader
            // and ReadCategories still get the path unchanged.
            if (!System.IO.File.Exists(controllerCommandsListFile.Replace('\\', System.IO.Path.DirectorySeparatorChar)))
            {
                throw new System.IO.FileNotFoundException();
            }

            List<ControllerMessagesData> commandsList = ControllerMessagesData.ReadParametersFromXmlFile(controllerCommandsListFile);
            if (commandsList == null)
            {
                throw new ControllerMessagesDataHandler_NoMessageDataFound_Exception();
            }
            
            ControllerMessagesData controllerMessagesData = new ControllerMessagesData();

            controllerMessagesData.CANCode = 0;
            controllerMessagesData.Mnemonic = "None";
            // A blank mnemonic and "NONE" both map to code 0; "All" is stored with that exact
            // casing, not upper-cased like the other keys. Neither fixed entry is added to
            // ControllerMessagesList or AllMessagesMnemonic.
            controllerMessagesDataContainer.MnemonicToData.Add("", controllerMessagesData);
            controllerMessagesDataContainer.MnemonicToData.Add(controllerMessagesData.Mnemonic.ToUpper(), controllerMessagesData);
            controllerMessagesDataContainer.CanCodeToData.Add(0, controllerMessagesData);

            controllerMessagesData = new ControllerMessagesData();
            controllerMessagesData.CANCode = -1;
            controllerMessagesData.Mnemonic = "All";
            controllerMessagesDataContainer.MnemonicToData.Add("All", controllerMessagesData);
            controllerMessagesDataContainer.CanCodeToData.Add(-1, controllerMessagesData);

            foreach (ControllerMessagesData controllerMessageData in commandsList)
            {
                // Every message read from the file goes into the full list, including those the
                // check below leaves out of the lookups.
                controllerMessagesDataContainer.ControllerMessagesList.Add(controllerMessageData);
                // Messages whose mnemonic contains this string stay in the full list but are left
                // out of both maps and the mnemonic list.
                if (!controllerMessageData.Mnemonic.Contains("ZZZZZZZZZZZZZ"))
                {
                    // The first entry wins on duplicates. For example, a file message with code 0
                    // stays in the list, but CanCodeToData[0] still returns the fixed "None"
                    // entry.
                    if (!controllerMessagesDataContainer.MnemonicToData.ContainsKey(controllerMessageData.Mnemonic.ToUpper()))
                    {
                        controllerMessagesDataContainer.MnemonicToData.Add(controllerMessageData.Mnemonic.ToUpper(),
                                                                           controllerMessageData);
                    }

                    if (!controllerMessagesDataContainer.CanCodeToData.ContainsKey(controllerMessageData.CANCode))
                    {
                        controllerMessagesDataContainer.CanCodeToData.Add(controllerMessageData.CANCode,
                                                                          controllerMessageData);
                    }

                    if (!controllerMessagesDataContainer.AllMessagesMnemonic.Contains(controllerMessageData.Mnemonic.ToUpper()))
                    {
                        controllerMessagesDataContainer.AllMessagesMnemonic.Add(controllerMessageData.Mnemonic.ToUpper());
                    }
                    
                }
                
            }

            controllerMessagesDataContainer.CategoriesList = ReadCategories(controllerCommandsListFile, controllerMessagesDataContainer);
        }

        /// <summary>
        /// Builds categories in file order. Within each Category node, a CategoryName starts a
        /// category, and each later CategoryMemberCanCode adds the mnemonic mapped to that code.
        /// </summary>
        private List<MessageCategory> ReadCategories(string filePath, ControllerMessagesDataContainer controllerMessagesDataContainer)
        {
            List<MessageCategory> categoriesList = new List<MessageCategory>();

            CynevexXmlHandler xmlHandler = new CynevexXmlHandler(filePath);

            List<List<CynevexXmlHandler.TextNodeData>> subNodes = xmlHandler.ReadSubNodesTextNodes("ControllerCommand/ControllerCommandCategoriesList/Category");
            foreach (List<CynevexXmlHandler.TextNodeData> subNode in subNodes)
            {
                MessageCategory messageCategory = new MessageCategory();

                foreach (CynevexXmlHandler.TextNodeData nodeData in subNode)
                {
                    if (nodeData.m_NodeName == "CategoryName")
                    {
                        messageCategory.CategoryName = nodeData.m_NodeText;
                        messageCategory.MessagesList = new List<string>();
                        categoriesList.Add(messageCategory);
                    }
                    else if (nodeData.m_NodeName == "CategoryMemberCanCode")
                    {
                        int cancode;
                        bool canCodeConvertedToInt =  Int32.TryParse(nodeData.m_NodeText, out cancode);
                        if (!canCodeConvertedToInt)
                        {
                            throw new ControllerMessagesDataHandler_InvalidDataInFile_Exception();
                        }

                        // Codes that are not in the map are skipped without error; this includes
                        // codes of messages whose mnemonic contains the marker string.
                        if (controllerMessagesDataContainer.CanCodeToData.ContainsKey(cancode))
                        {
                            ControllerMessagesData controllerMessagesData = controllerMessagesDataContainer.CanCodeToData[cancode];
                            // The mnemonic is added as stored, not upper-cased; for example, code
                            // 0 adds "None".
                            messageCategory.MessagesList.Add(controllerMessagesData.Mnemonic);
                        }
                    }
                }
            }

            return categoriesList;
        }
    }
}
