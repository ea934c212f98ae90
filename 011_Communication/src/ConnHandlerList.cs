/*
 * Keeps the saved connection list in memory as one shared instance and stores it in an XML file
 * under the application's base directory. The first use of Instance reads the file, and each
 * stored description text is rebuilt into a CAN or RS-232 handler. Callers pick the active
 * connection through CurrentConnectionIndex and GetConnection, then edit, reorder and write the
 * list back with SaveList. Subscribers are told through ConnectionsListChangesEvent only after the
 * list is read or saved, not after AddConnection, Clear or a move.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using GeneralServicesForTools;

namespace Communication
{
    /// <summary>
    /// The saved list of connections. Each connection is kept in the list file as its
    /// ConnectionData description text, one Connection element each.
    /// </summary>
    public class ConnHandlerList
    {
        private static ConnHandlerList m_Instance;

        private List<CommHandler> m_List = new List<CommHandler>();

        public static string ListFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PcSuiteData", "ConnectionsList.xml");

        public event SimpleEvent ConnectionsListChangesEvent;

        public int CurrentConnectionIndex { get; set; }

        /// <summary>
        /// Set to false by SaveList; nothing in this class sets it to true.
        /// </summary>
        public bool SaveCon;

        public static ConnHandlerList Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new ConnHandlerList();
                    // Loading happens on first access, so the file is read before any caller gets
                    // the instance; the event raised inside InitList has no subscribers yet.
                    m_Instance.InitList();
                }
                return m_Instance;
            }
        }

        public int NumOfConnections
        {
            get { return m_List.Count; }
        }

        public CommHandler GetConnection(int index)
        {
            // An index outside the list gives null rather than an exception, so callers such as
            // the configuration pages check for null before using the result.
            if (index < 0 || index >= m_List.Count)
            {
                return null;
            }
            return m_List[index];
        }

        public void AddConnection(ConnectionData connectionData)
        {
            m_List.Add(CreateCommHandler(connectionData));
        }

        public void Clear()
        {
            m_List.Clear();
        }

        public void InitList()
        {
            // Replaces the whole in-memory list, so entries added but not saved are dropped; a
            // missing file gives an empty list.
            m_List = ReadListFromFile(ListFilePath);
            RaiseChanged();
        }

        public void SaveList()
        {
            WriteList(m_List, ListFilePath);
            SaveCon = false;
            RaiseChanged();
        }

        public bool IsNameExistInList(string name)
        {
            // Uses exact, case-sensitive string comparison on the name.
            return m_List.Exists(c => c.ConnectionData.m_Name == name);
        }

        public CommHandler FindConnectionInList(string description)
        {
            // Compares against the same ToString text that WriteList stores, so a description read
            // from the file finds its entry.
            return m_List.Find(c => c.ConnectionData.ToString() == description);
        }

        /// <summary>
        /// The index is one higher than the position, as the connections page passes it: n moves
        /// the item at n-1 one place up.
        /// </summary>
        public void MoveItemUp(int index)
        {
            Swap(index - 1, index - 2);
        }

        public void MoveItemDown(int index)
        {
            // For example, MoveItemDown(3) swaps positions 2 and 3; on the last item the second
            // position is past the end and Swap does nothing.
            Swap(index - 1, index);
        }

        private void Swap(int a, int b)
        {
            // Any position out of range makes the move a no-op, e.g. MoveItemUp(1) asks for
            // Swap(0, -1).
            if (a < 0 || b < 0 || a >= m_List.Count || b >= m_List.Count)
            {
                return;
            }
            CommHandler tmp = m_List[a];
            m_List[a] = m_List[b];
            m_List[b] = tmp;
        }

        private void RaiseChanged()
        {
            if (ConnectionsListChangesEvent != null)
            {
                ConnectionsListChangesEvent(this, new SimpleEvent_EventArgs());
            }
        }

        private static CommHandler CreateCommHandler(ConnectionData connectionData)
        {
            if (connectionData.m_CommType == CommHandler.CommTypes.CAN)
            {
                return new CommHandler_CAN(connectionData);
            }
            // Every type other than CAN gets an RS-232 handler.
            return new CommHandler_RS_232(connectionData);
        }

        public static List<CommHandler> ReadListFromFile(string path)
        {
            List<CommHandler> result = new List<CommHandler>();
            if (!File.Exists(path))
            {
                return result;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            // GetElementsByTagName finds Connection elements at any depth, not only under the
            // root.
            foreach (XmlNode node in doc.GetElementsByTagName("Connection"))
            {
                ConnectionData connectionData = ConnectionData.FromDescriptionString(node.InnerText);
                // Entries whose text does not parse back into ConnectionData are skipped, so the
                // list can be shorter than the file.
                if (connectionData != null)
                {
                    result.Add(CreateCommHandler(connectionData));
                }
            }
            return result;
        }

        public static void WriteList(List<CommHandler> list, string path)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("ConnectionsList");
            doc.AppendChild(root);
            foreach (CommHandler commHandler in list)
            {
                XmlElement node = doc.CreateElement("Connection");
                node.InnerText = commHandler.ConnectionData.ToString();
                root.AppendChild(node);
            }
            // Save writes the file fresh from the list, so the file holds exactly the current
            // entries in list order.
            doc.Save(path);
        }
    }
}
