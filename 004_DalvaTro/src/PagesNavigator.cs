/*
 * Builds a flat, zero-based page index from the menu XML and hands out WPF pages for it, creating
 * each page only when it is first asked for. InitPagesData must run before any other member. It
 * loads the menu file chosen by the language setting and walks every main item's sub items in
 * order. As it goes it fills the name-to-index and index-to-description maps, reserves one null
 * page slot per sub item, and then picks the start page from the saved LastToolIndex setting.
 * GetPageByIndex and the name and current-page lookups resolve indices through these maps.
 * InitPage builds pages by reflection and wires them to the shared tool-changed event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using GeneralServices;
using GeneralServicesForTools;
using System.IO;
using SelneNia;
using DalvaTro.Properties;


namespace DalvaTro
{
    public class PagesNavigator
    {
        #region Internal classes

        public class PagesNavigator_PageIsNull_Exception : Exception { public PagesNavigator_PageIsNull_Exception() : base() { } };

        #endregion Internal Classes


        #region Private Members
        private MainMenuDescription m_MainMenu;

        /// <summary>
        /// Maps each sub item name to its flat position. Names must be unique across all main
        /// menus, because Add throws on a repeat and InitPagesData then fails.
        /// </summary>
        private Dictionary<string, int> m_PageNameToPageIndex;
        /// <summary>
        /// Reverse of m_PageNameToPageIndex, keyed by the same flat index, so both maps always hold
        /// the same set of indices.
        /// </summary>
        private Dictionary<int, SubMenuItemDescription> m_PagePageIndexToItemDescription;
        /// <summary>
        /// Holds one slot per sub item at the same index as the maps. A slot is null until
        /// GetPageByIndex builds its page, and stays null for "NA" items.
        /// </summary>
        private List<Page> m_PagesList;
        /// <summary>
        /// Sub item of the page shown now; GetCurrentPageIndex derives the index from its Name
        /// rather than storing it separately.
        /// </summary>
        private SubMenuItemDescription m_CurrentPageIconData;
        /// <summary>
        /// The Configuration and IOs pages are made once, up front. InitPage hands out these
        /// instances instead of new ones, so the pages subscribed to the event in InitPagesData are
        /// the ones shown.
        /// </summary>
        private Configuration m_Configuration;
        private IOs m_IOs;

        /// <summary>
        /// Stored by InitPagesData so that InitPage can subscribe pages that are created later, on
        /// demand.
        /// </summary>
        private SimpleEvent m_InternalToolChangedEvent;
        #endregion Private Members

        #region C'TOR
        public PagesNavigator()
        {
            m_Configuration = new Configuration();
            m_IOs = new IOs();
        }

        /// <summary>
        /// Init classes and create maps to handle the change between pages
        /// </summary>
        public void InitPagesData(SimpleEvent InternalToolChangedEvent)
        {
            string menuDataFile = "";
            m_InternalToolChangedEvent = InternalToolChangedEvent;
            Log4NetWrapper.Instance.LogDebug("PagesNavigator", "InitPagesData()", "Starting");
            m_Configuration.InternalToolChangedEvent += InternalToolChangedEvent;
            m_IOs.InternalToolChangedEvent += InternalToolChangedEvent;
            // LanguageType 0 picks the default menu file and 1 the CN one. Any other value leaves
            // the path empty, so the File.Exists check below fails and the not-found exception is
            // thrown.
            if (MainMenu.LanguageType == 0)
            {
                menuDataFile = "PcSuiteData\\MenuItemsData.xml";
            }
            else if (MainMenu.LanguageType == 1)
            {
                menuDataFile = "PcSuiteData\\MenuItemsDataCN.xml";
            }
            if (File.Exists(menuDataFile) == false)
            {
                throw new Exception(Properties.DalvaTro_Strings.Default.MenuDataFileNotFound);
            }
            try
            {
                Log4NetWrapper.Instance.LogDebug("PagesNavigator", "InitPagesData()", "Init MainMenu items");
                m_MainMenu = new MainMenuDescription();
                m_MainMenu.InitFromXlmNode(menuDataFile);
            }
            catch (Exception)
            {
                // Any parse error is replaced by a generic message; the original exception text is
                // not kept.
                throw new Exception(Properties.DalvaTro_Strings.Default.FailedReadMenuDataXML);
            }

            m_PageNameToPageIndex = new Dictionary<string, int>();
            m_PagePageIndexToItemDescription = new Dictionary<int, SubMenuItemDescription>();
            m_PagesList = new List<Page>();
            string itemname = "";
            Log4NetWrapper.Instance.LogDebug("PagesNavigator", "InitPagesData()", "Go over items and init classes");
            try
            {
                // Counts across all main items, so indices are flat. With sub menus of 3 and 2
                // items, the first menu's items get 0–2 and the second's get 3–4.
                int pageIndex = 0;
                foreach (MainMenuItemDescription item in m_MainMenu.ListOfItems)
                {
                    Log4NetWrapper.Instance.LogDebug("PagesNavigator", "InitPagesData()", "Initiating " + item.Name);

                    #region Go over all items and init the pages and the maps to match name to index and index to the page itself
                    foreach (SubMenuItemDescription subItem in item.SubMenu.ListOfItems)
                    {
                        Log4NetWrapper.Instance.LogDebug("PagesNavigator", "InitPagesData()", "Initiating " + subItem.Name);
                        // Kept outside the loop so the catch below can report which sub item was
                        // being processed when a duplicate name or other error stopped it.
                        itemname = subItem.Name;
                        m_PageNameToPageIndex.Add(subItem.Name, pageIndex);
                        m_PagePageIndexToItemDescription.Add(pageIndex, subItem);
                        pageIndex++;
                        // Both branches add null: pages are built lazily by GetPageByIndex, and
                        // this slot only keeps m_PagesList aligned with the maps.
                        if (subItem.PageClass == "NA")
                        {
                            m_PagesList.Add(null);
                        }
                        else
                        {
                            Page page = null;
                            m_PagesList.Add(page);
                        }
                    } 
                    #endregion
                }

                // Defaults to 1 when the setting can't be read; the empty catch makes a missing or
                // bad setting fall back silently.
                int initialSubItemIndex = 1;
                try
                {
                    initialSubItemIndex = SettingsHandler.Instance.GetInt32SettingsData("LastToolIndex");
                }
                catch
                {
                }

                // An out-of-range saved index, e.g. 7 when only 5 pages exist, resets to 0. With
                // no sub items at all, Count is 0, index 0 is not in the map, and the lookup
                // throws, which the outer catch wraps.
                if (initialSubItemIndex < 0 || initialSubItemIndex >= m_PagePageIndexToItemDescription.Count)
                {
                    initialSubItemIndex = 0;
                }

                m_CurrentPageIconData = m_PagePageIndexToItemDescription[initialSubItemIndex];
                // A placeholder item can't be shown, so the first page is used instead.
                if (m_CurrentPageIconData.PageClass == "NA")
                {
                    m_CurrentPageIconData = m_PagePageIndexToItemDescription[0];
                }

            }
            catch (Exception e)
            {
                throw new Exception(Properties.DalvaTro_Strings.Default.GeneralErrorDuringMenuInitiation + " - Page: " + itemname + " - " + e.Message);
            }
        }

        /// <summary>
        /// Creates the page for one sub item, returning null for "NA" and otherwise an instance of
        /// the type named by PageClass, which Type.GetType must resolve or CreateInstance throws.
        /// For Configuration and IOs the shared instances replace the new object. Pages
        /// implementing either event interface get the stored tool-changed handler added.
        /// </summary>
        private System.Windows.Controls.Page InitPage(SubMenuItemDescription subItem)
        {
            if (subItem.PageClass == "NA")
            {
                return null;
            }
            Page page = null;
            Type classType = Type.GetType(subItem.PageClass);
            page = (Page) Activator.CreateInstance(classType);
            // Matched on the short type name only, so a class named Configuration or IOs in any
            // namespace is mapped to the shared instance.
            if (classType.Name == "Configuration")
            {
                page = m_Configuration;
            }
            else if (classType.Name == "IOs")
            {
                page = m_IOs;
            }
            SparkInterface pageInterface = page as SparkInterface;
            if (pageInterface != null)
            {
                pageInterface.InternalToolChangedEvent += m_InternalToolChangedEvent;
            }
            TuningPageInterface tuningPageInterface = page as TuningPageInterface;
            if (tuningPageInterface != null)
            {
                tuningPageInterface.InternalToolChangedEvent += m_InternalToolChangedEvent;
            }

            return page;
        }
        #endregion C'TOR


        #region Public Methods

        public MainMenuDescription MainMenuData
        {
            get { return m_MainMenu; }
        }

        public SubMenuItemDescription CurrentPageIconData
        {
            get { return m_CurrentPageIconData; }
            set { m_CurrentPageIconData = value; }
        }

        /// <summary>
        /// Get the page by page index
        /// </summary>
        public Page GetPageByIndex(int index)
        {
            // Out-of-range indices return null instead of throwing.
            if (index < 0 || index >= m_PagesList.Count)
            {
                return null;
            }
            // First access builds and caches the page. An "NA" item yields null again, so it is
            // retried on each call and still returns null.
            if (m_PagesList[index] == null)
            {
                SubMenuItemDescription subItem = m_PagePageIndexToItemDescription[index];
                m_PagesList[index] = InitPage(subItem);
            }


            return m_PagesList[index];
        }

        /// <summary>
        /// Get the current page.
        /// </summary>
        public Page GetCurrentPage()
        {
            int currentPageIndex = GetCurrentPageIndex();
            return GetPageByIndex(currentPageIndex);
        }

        /// <summary>
        /// Get a page by a page name
        /// </summary>
        public Page GetPageByName(string pageName)
        {
            // An unknown name throws KeyNotFoundException from the dictionary indexer.
            int pageIndex = m_PageNameToPageIndex[pageName];
            return GetPageByIndex(pageIndex);
        }

        /// <summary>
        /// get the current page index
        /// </summary>
        public int GetCurrentPageIndex()
        {
            // The CurrentPageIconData setter accepts any item; if its Name isn't registered, this
            // lookup throws.
            int currentPageIndex = m_PageNameToPageIndex[m_CurrentPageIconData.Name];
            return currentPageIndex;
        }

        /// <summary>
        /// Get page sub menu item description based on page index
        /// </summary>
        public SubMenuItemDescription GetItemDescritpionByIndex(int index)
        {
            // Only negative indices are screened; an index at or beyond the page count throws from
            // the dictionary.
            if (index < 0)
            {
                return null;
            }
            SubMenuItemDescription description = m_PagePageIndexToItemDescription[index];

            return description;
        }

        /// <summary>
        /// Get based on item description
        /// </summary>
        public int GetIndexByItemDescription(SubMenuItemDescription subMenuItemDescription)
        {
            // Null maps to -1, the same marker GetIndexByName uses for a missing name.
            if (subMenuItemDescription == null)
            {
                return -1;
            }
            int itemIndex = m_PageNameToPageIndex[subMenuItemDescription.Name];
            return itemIndex;
        }
        /// <summary>
        /// get by item name
        /// </summary>
        public int GetIndexByName(string name)
        {
            // Null or empty gives -1, while a non-empty unknown name throws.
            if (name == null || name == "")
            {
                return -1;
            }
            int itemIndex = m_PageNameToPageIndex[name];
            return itemIndex;
        }

        /// <summary>
        /// Get number of registered pages
        /// </summary>
        public int GetNumberOfItems()
        {
            // Equals the total number of sub items across all main menus, "NA" ones included.
            return (m_PagesList.Count);
        } 
        #endregion Public Methods

    }
}
