/*
 * Holds the data for one sub-menu entry and the event arguments that carry such an entry to
 * handlers. An entry is filled either through its constructor or from the child nodes of one XML
 * item element. That XML is read strictly by position, and its sixth node supplies the
 * context-menu strings. FavoritMenuItemDescriptionEventArgs adds an index to the base arguments so
 * a handler can tell which favourite slot the entry belongs to.
 */
using System;
using System.Collections.Generic;
using System.Xml;


namespace GeneralServices
{
    public class SubMenuItemDescription
    {
        public SubMenuItemDescription()
        {

        }
        public override string ToString()
        {
            return Name;
        }

        public SubMenuItemDescription(string name, string pageClass, string iconFile, string smallIconFile, string toolTipData)
        {
            Name = name;
            PageClass = pageClass;
            IconFile = iconFile;
            SmallIconFile = smallIconFile;
            ToolTipData = toolTipData;
        }

        public string Name { get; set; }
        public string PageClass { get; set; }
        public string IconFile { get; set; }
        public string SmallIconFile { get; set; }
        public string ToolTipData { get; set; }
        public int Index { get; set; }

        public List<string> ContextMenuItemsList { get; set; }

        /// <summary>
        /// Reads by position, not by element name: nodes 0 to 4 give Name, PageClass, IconFile,
        /// SmallIconFile and ToolTipData, and node 5's children become the context menu. Renaming
        /// elements changes nothing, but reordering them mixes up the fields. With fewer than six
        /// nodes, the indexer yields null and the next InnerText access throws. Index is never set
        /// here.
        /// </summary>
        public void InitFromXlmNode(XmlNodeList xnList)
        {
            XmlNode node = null;
            int cnt = 0;

            node = xnList[cnt++];
            Name = node.InnerText;
            node = xnList[cnt++];
            PageClass = node.InnerText;
            node = xnList[cnt++];
            IconFile = node.InnerText;
            node = xnList[cnt++];
            SmallIconFile = node.InnerText;
            node = xnList[cnt++];
            ToolTipData = node.InnerText;
            node = xnList[cnt++];
            GetContextMenu(node.ChildNodes);
        }


        /// <summary>
        /// Builds a new list on every call, so repeated loading replaces the context menu instead
        /// of appending to it. Each child node contributes its InnerText as one entry.
        /// </summary>
        private void GetContextMenu(XmlNodeList xnList)
        {
            ContextMenuItemsList = new List<string>();
            foreach (XmlNode node in xnList)
            {
                ContextMenuItemsList.Add(node.InnerText);
            }
        }
   }

    public class PositionEventArgs : EventArgs
    {
        public double X { get; set; }
        public double Y { get; set; }
        public PositionEventArgs(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }
    }

    public class MenuItemDescriptionEventArgs : EventArgs
    {
        protected SubMenuItemDescription m_SubMenuItemDescription;


        public MenuItemDescriptionEventArgs(SubMenuItemDescription subMenuItemDescription)
        {
            m_SubMenuItemDescription = subMenuItemDescription;
        }

        public SubMenuItemDescription SubMenuItemDescription { get { return m_SubMenuItemDescription; } }
    }

    public class FavoritMenuItemDescriptionEventArgs : MenuItemDescriptionEventArgs
    {
        /// <summary>
        /// The only constructor overwrites this, so -1 is never seen by callers.
        /// </summary>
        int m_FavoritMenuIndex = -1;

        public FavoritMenuItemDescriptionEventArgs(SubMenuItemDescription subMenuItemDescription, int favoritMenuIndex)
             : base(subMenuItemDescription)
        {
           
            m_FavoritMenuIndex = favoritMenuIndex;
        }

        public int FavoritMenuIndex { get { return m_FavoritMenuIndex; } }
    }

}
