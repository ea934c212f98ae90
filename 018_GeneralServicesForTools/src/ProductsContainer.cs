/*
 * Builds two lookup tables between controller product ids and names from the Products/Product
 * elements of an XML file, read once in the constructor. Each Product's Id and Name child texts
 * fill both dictionaries, so a lookup works in either direction.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace GeneralServicesForTools
{
    /// <summary>
    /// The controller products the suite knows, by the id a controller gives in AIdentity[1],
    /// read from PcSuiteData\ProductsList.xml in the program folder.
    /// </summary>
    public class ProductsContainer
    {
        private static ProductsContainer m_Instance;

        public static ProductsContainer Instance
        {
            get
            {
                // Created on first access; every later caller gets the same tables.
                if (m_Instance == null)
                {
                    m_Instance = new ProductsContainer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PcSuiteData", "ProductsList.xml"));
                }
                return m_Instance;
            }
        }

        public Dictionary<int, string> ProductIdToName = new Dictionary<int, string>();
        public Dictionary<string, int> ProductNameToId = new Dictionary<string, int>();

        public ProductsContainer(string productsFilePath)
        {
            CynevexXmlHandler xmlHandler = new CynevexXmlHandler(productsFilePath);
            List<List<CynevexXmlHandler.TextNodeData>> products = xmlHandler.ReadSubNodesTextNodes("Products/Product");
            foreach (List<CynevexXmlHandler.TextNodeData> product in products)
            {
                // A Product with no Id child keeps -1 as its key.
                int id = -1;
                string name = null;
                foreach (CynevexXmlHandler.TextNodeData node in product)
                {
                    if (node.m_NodeName == "Id")
                        id = Convert.ToInt32(node.m_NodeText);
                    else if (node.m_NodeName == "Name")
                        name = node.m_NodeText;
                }
                // Indexer assignment, not Add: a repeated id or name replaces the earlier entry,
                // so the last Product in the file wins.
                ProductIdToName[id] = name;
                ProductNameToId[name] = id;
            }
        }
    }
}
