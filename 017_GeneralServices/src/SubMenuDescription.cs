/*
 * Parses a sub-menu element into an item count and a list of SubMenuItemDescription entries, which
 * MainMenuItemDescription uses for its SubMenu.
 */
using System.Collections.Generic;
using System.Xml;

namespace GeneralServices
{
    public class SubMenuDescription
    {
        public SubMenuDescription()
        {

        }
        public SubMenuDescription(int numberOfItems, List<SubMenuItemDescription> listOfItems)
        {
            NumberOfItems = numberOfItems;
            ListOfItems = listOfItems;
        }

        public int NumberOfItems { get; set; }
        public List<SubMenuItemDescription> ListOfItems { get; set; }
        
        public void InitFromXlmNode(XmlNodeList xnList)
        {
            ListOfItems = new List<SubMenuItemDescription>();
            foreach(XmlNode node in xnList)
            {
                // The first node, found by reference, holds the count. If it does not parse, the
                // count becomes 0. Every other node is one item whose children are read by
                // position.
                if (node == xnList[0])
                {
                    int n = 0;
                    int.TryParse(node.InnerText,out n);
                    NumberOfItems = n;
                }
                else
                {

                    SubMenuItemDescription smi = new SubMenuItemDescription();
                    smi.InitFromXlmNode(node.ChildNodes);
                    ListOfItems.Add(smi);
                                                    
                }
            }

        }
    }

}
