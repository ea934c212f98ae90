/*
 * Wraps one XmlDocument tied to a single file path: a constructor loads the file, callers read,
 * write or create elements by XPath, and SaveXml writes the whole document back to that same path.
 * Every member works on the shared m_XmlDocument, so reads see unsaved edits and nothing reaches
 * disk until SaveXml runs. The one-argument constructor leaves the document empty on a missing or
 * unparsable file, while the flagged constructor lets parse errors escape. ReadSubNodesTextNodes
 * flattens repeated records into name/text pairs, which ControllerMessagesData uses to load
 * message definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using System.Xml.Serialization;
using System.IO;



namespace GeneralServicesForTools
{
    public class CynevexXmlHandler
    {

        /// <summary>
        /// The in-memory document that every member reads and edits; it stays null when the flagged
        /// constructor gets false.
        /// </summary>
        private XmlDocument m_XmlDocument;
        /// <summary>
        /// Used both for loading and by SaveXml, so a save overwrites the file that was read.
        /// </summary>
        private string m_XmlFilePath;


        #region constructors

        public CynevexXmlHandler(String xmlFilePath)
        {
            m_XmlFilePath = xmlFilePath;
            m_XmlDocument = new XmlDocument();
            // With no resolver, loading does not fetch DTDs or external entities that the file
            // refers to.
            m_XmlDocument.XmlResolver = null;
            // An empty path, a missing file or unparsable content all leave the document empty
            // rather than throwing, so later queries find no nodes.
            OpenXmlDocument(xmlFilePath); 
        }

        public CynevexXmlHandler(String xmlFilePath, bool openFile)
        {
            // Only true sets anything up; with false both fields stay null and every other member
            // fails with a NullReferenceException.
            if (openFile)
            {
                m_XmlFilePath = xmlFilePath;
                m_XmlDocument = new XmlDocument();
                m_XmlDocument.XmlResolver = null;
                OpenXmlDocumentExten(xmlFilePath);
            }
        }

        private void OpenXmlDocumentExten(String xmlFilePath)
        {
            if (xmlFilePath == null || xmlFilePath == "")
                return;
            if (File.Exists(xmlFilePath.Replace('\\', Path.DirectorySeparatorChar)) == true)
            {
                    // Load parses the file directly, so unlike OpenXmlDocument a malformed file
                    // throws XmlException out of the constructor; a missing file just leaves the
                    // document empty.
                    m_XmlDocument.Load(xmlFilePath);
            }
        }

        private void OpenXmlDocument(String xmlFilePath)
        {
            if (xmlFilePath == null || xmlFilePath == "")
                return;

            if (File.Exists(xmlFilePath.Replace('\\', Path.DirectorySeparatorChar)) == true)
            {
                String xmlStrData = GetStrDataFromXmlFile(xmlFilePath);
                
                // Any parse error is swallowed here, leaving the document with no nodes.
                try
                {
                    if (xmlStrData != null && xmlStrData != "")
                    {
                        m_XmlDocument.LoadXml(xmlStrData);
                    }
                }
                catch
                {
                }
            }
        }

        private String GetStrDataFromXmlFile(String xmlFilePath)
        {
            if (xmlFilePath == null || xmlFilePath == "")
                return "";

            StreamReader sr = new StreamReader(xmlFilePath);
            // The buffer is sized by the byte length, which is at least the number of decoded
            // characters, so the string is cut to readCount to drop the unused tail.
            char[] cArray = new char[sr.BaseStream.Length];
            int readCount = sr.Read(cArray, 0, (int)sr.BaseStream.Length);
            sr.Close();
            string fileInStr = new string(cArray, 0, readCount);
            return fileInStr;
        }


        #endregion

        #region search tags by names from the xml

        /// <summary>
        /// One leaf element found by ReadSubNodesTextNodes: its tag name and its text.
        /// </summary>
        public class TextNodeData
        {
            public string m_NodeName;
            public string m_NodeText;

            public TextNodeData()
            {
            }
        }

        /// <summary>
        /// find all sub nodes (and their sub nodes that don't have more childs)
        /// </summary>
        /// <param name="nodeToSearch">the node xml path that we search its sub nodes</param>
        /// <returns>a list of TextNodeData list</returns>
        public List<List<TextNodeData>> ReadSubNodesTextNodes(String nodeToSearch)
        {
            List<List<TextNodeData>> ret_list = new List<List<TextNodeData>>();

            XmlNodeList subNodeList;
            List<TextNodeData> subNodeDataList;
            TextNodeData itemToAdd;

            try
            {

                // nodeToSearch is an XPath expression evaluated from the document node; an invalid
                // one throws and makes the method return null.
                subNodeList = m_XmlDocument.SelectNodes(nodeToSearch);


                foreach (XmlNode currNode in subNodeList)
                {
                    subNodeDataList = new List<TextNodeData>();

                    XmlNodeList currNodeList = currNode.ChildNodes;
                    foreach (XmlNode currSubNode in currNodeList)
                    {
                        // Keeps only children whose first child has no children of its own,
                        // typically a text-only element such as <CANCode>5</CANCode>; empty
                        // elements and elements wrapping further elements are skipped.
                        if (currSubNode.FirstChild != null && currSubNode.FirstChild.FirstChild == null)
                        {

                            itemToAdd = new TextNodeData();

                            itemToAdd.m_NodeName = currSubNode.Name;
                            itemToAdd.m_NodeText = currSubNode.InnerText;

                            subNodeDataList.Add(itemToAdd);
                        }
                    }
                    // One inner list per matched node, in document order, even when it is empty:
                    // two Message elements give two lists of name/text pairs.
                    ret_list.Add(subNodeDataList);
                }
            }
            catch (Exception)
            {
                // Callers get null, not an empty list, on any failure.
                return null;
            }

            return ret_list;
        }

        /// <summary>
        /// get the file itself as a node and all child nodes below it
        /// </summary>
        /// <returns></returns>
        public XmlNode GetFileXmlData()
        {
            // DocumentElement is the root element even when the file starts with an XML declaration.
            return m_XmlDocument.DocumentElement;
        }


        /// <summary>
        /// Get a node by its name
        /// </summary>
        /// <param name="nodeName">node to search for</param>
        /// <returns>the node and all the nodes that it contains in tree structure</returns>
        public XmlNodeList GetXmlNodeByName(String nodeName)
        {
            // nodeName is evaluated as XPath from the document node, so a bare name matches only a
            // root element of that name; no match gives an empty list.
            XmlNodeList xmlNodeLst = m_XmlDocument.SelectNodes(nodeName);
            return xmlNodeLst;
        }


        #endregion


        public class CynevexXmlHandler_TagNotFound_Exception : Exception
        {
            /// <summary>
            /// The message carries the XPath that found no node.
            /// </summary>
            public CynevexXmlHandler_TagNotFound_Exception(string nodeName)
                : base(nodeName)
            {
            }
        }                

        #region Create/Write Node Info

        /// <summary>
        /// create a new node in the xml as the last node
        /// </summary>
        /// <param name="nodeName">the name of the node to create - just the node name</param>
        /// <param name="nodeText">the text in the node</param>
        public void CreateNewNode(String nodeName, String nodeText)
        {
            if (nodeName == null)
                throw new ArgumentNullException("nodeName");

            if (nodeName == "")
                throw new ArgumentException("nodeName");

            if (nodeText == null)
                throw new ArgumentNullException("nodeText");

            if (nodeText == "")
                throw new ArgumentException("nodeText");

            // Only the last path segment becomes the element name: "Settings/Port" creates <Port>
            // directly under the root, whatever the earlier segments name.
            int lastSlashIdx = nodeName.LastIndexOf("/");
            if (lastSlashIdx >= 0)
            {
                nodeName = nodeName.Substring(lastSlashIdx + 1); //take the last slash

            }

            XmlNode newNode = m_XmlDocument.CreateElement(nodeName);
            newNode.InnerText = nodeText;

            XmlNode parentNode = null;
            if (m_XmlDocument.ChildNodes.Count > 0)
            {
                // The root element is ChildNodes[1] when a declaration comes first; in an empty
                // document the new element becomes the root.
                if (m_XmlDocument.ChildNodes[0].GetType().Name == "XmlDeclaration")
                {
                    parentNode = m_XmlDocument.ChildNodes[1];  //first node after file decl
                }
                else
                {
                    parentNode = m_XmlDocument.ChildNodes[0];
                }
            }
            else
            {
                parentNode = m_XmlDocument;
            }


            parentNode.AppendChild(newNode);  //put last still inside parent
        }


        /// <summary>
        /// Write text to node
        /// </summary>
        /// <param name="nodeName">node to write the text to</param>
        /// <param name="nodeText">node text to write</param>
        public void WriteNodeText(String nodeName, String nodeText, bool createIfDontExist)
        {
            if (nodeName == null)
                throw new ArgumentNullException("nodeName");

            if (nodeName == "")
                throw new ArgumentException("nodeName");

            if (nodeText == null)
                throw new ArgumentNullException("nodeText");

            if (nodeText == "")
                throw new ArgumentException("nodeText");

            XmlNodeList xmlNodeLst = m_XmlDocument.SelectNodes(nodeName);

            if (xmlNodeLst.Count == 0)
            {
                if (createIfDontExist == false)
                    throw new CynevexXmlHandler_TagNotFound_Exception(nodeName);
                else
                {
                    // The missing node is created from the last segment of nodeName directly under
                    // the root, so a deeper path is not rebuilt.
                    CreateNewNode(nodeName, nodeText);
                    return;
                }
            }
            // When several nodes match, only the first is changed.
            xmlNodeLst[0].InnerText = nodeText;
        }


      
        #endregion

        #region Read Node Info

        /// <summary>
        /// Read node text
        /// </summary>
        /// <param name="nodeName">the node to get the text from</param>
        /// <returns>the node text</returns>
        public String ReadTextNode(String nodeName)
        {
            if (nodeName == null)
                throw new ArgumentNullException("nodeName");

            if (nodeName == "")
                throw new ArgumentException("nodeName");

            XmlNodeList xmlNodeLst = m_XmlDocument.SelectNodes(nodeName);

            if (xmlNodeLst.Count == 0)
                throw new CynevexXmlHandler_TagNotFound_Exception(nodeName);

            // InnerText joins the text of all descendants, so an element with child elements
            // returns their texts run together.
            return xmlNodeLst[0].InnerText;

        }

        #endregion


        /// <summary>
        /// saves the xml
        /// </summary>
        public void SaveXml()
        {
            bool needToSaveAgain = true;
            int attemptsLeft = 5;
            // An IOException, such as a short lock by another process, is retried a few times; the
            // last one propagates to the caller, as does any other exception.
            while (needToSaveAgain)
            {
                try
                {
                        m_XmlDocument.Save(m_XmlFilePath);
                }
                catch (IOException) when (--attemptsLeft > 0)
                {
                    System.Threading.Thread.Sleep(100);
                    continue;
                }
                needToSaveAgain = false;
            }
        }
    }

}
