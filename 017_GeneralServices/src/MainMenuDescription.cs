/*
 * Loads the tool's top-level menu from an XML file. The file's root node comes from
 * CynevexXmlHandler. Its first child holds the item count, and every later child describes one
 * main item. A main item fills its fields by element name and hands a SubMenu element to
 * SubMenuDescription, which in turn builds SubMenuItemDescription objects. The result is a
 * three-level tree: main menu, main items, sub-menu items.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using GeneralServicesForTools;

namespace GeneralServices
{
    public class MainMenuItemDescription
    {
        public MainMenuItemDescription()
        {

        }
        public override string ToString()
        {
            return Name;
        }

        public MainMenuItemDescription(string name, string iconFile, string toolTipData, SubMenuDescription subMenu)
        {
            Name = name;
            IconFile = iconFile;
            ToolTipData = toolTipData;
            SubMenu = subMenu;
        }

        public string Name { get; set; }
        public string IconFile { get; set; }
        public string ToolTipData { get; set; }
        public SubMenuDescription SubMenu { get; set; }

        /// <summary>
        /// Matches children by element name, so their order is free and unknown elements are
        /// ignored. A second SubMenu element replaces the first one.
        /// </summary>
        public void InitFromXlmNode(XmlNodeList xnList)
        {
            foreach (XmlNode node in xnList)
            {
                if (node.Name == "Name") Name = node.InnerText;
                if (node.Name == "IconFile") IconFile = node.InnerText;
                if (node.Name == "ToolTipData") ToolTipData = node.InnerText;
                if (node.Name == "SubMenu")
                {
                    SubMenu = new SubMenuDescription();
                    SubMenu.InitFromXlmNode(node.ChildNodes); 
                }
                
            }
        }

    }

    public class MainMenuDescription
    {
        private int m_NumberOfItems;
        private List<MainMenuItemDescription> m_ListOfItems;

        public MainMenuDescription()
        {

        }
        public MainMenuDescription(int numberOfItems, List<MainMenuItemDescription> listOfItems)
        {
            m_NumberOfItems = numberOfItems;
            m_ListOfItems = listOfItems;
        }

        public int NumberOfItems { get { return m_NumberOfItems; } }
        public List<MainMenuItemDescription> ListOfItems { get { return m_ListOfItems; } }

        /// <summary>
        /// Each call starts a fresh list. A count that does not parse leaves NumberOfItems at 0,
        /// and the count is never compared with the number of items actually read.
        /// </summary>
        public void InitFromXlmNode(string xmlFilePath)
        {
            CynevexXmlHandler xmlHandler = new CynevexXmlHandler(xmlFilePath);
            XmlNode node = xmlHandler.GetFileXmlData();
            if (node == null)
            {
                throw new MainMenuDescription_FileNotValid_Exception();
            }

            m_ListOfItems = new List<MainMenuItemDescription>();
            foreach (XmlNode xn in node.ChildNodes)
            {
                // This is a reference comparison, so only the very first child node is treated as
                // the count, even if a later node has the same text.
                if (xn == node.FirstChild) int.TryParse(xn.InnerText, out m_NumberOfItems);
                else
                {
                    MainMenuItemDescription mmid = new MainMenuItemDescription();
                    mmid.InitFromXlmNode(xn.ChildNodes);
                    m_ListOfItems.Add(mmid);
                }
            }

        }

        public class MainMenuDescription_FileNotValid_Exception : Exception { }
    }
}
