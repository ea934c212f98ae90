using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;
using GeneralServices;

namespace DalvaTro
{
    /// <summary>
    /// Holds the user's keyboard shortcuts (name, command text, key) and reads/writes them as an
    /// XML list. The default file lives in PcSuiteData beside the program.
    /// </summary>
    public class ShortcutsListHandler
    {
        private static ShortcutsListHandler m_Instance;

        public static ShortcutsListHandler Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new ShortcutsListHandler();
                }
                return m_Instance;
            }
        }

        public static string DefaultShortCutFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PcSuiteData", "Shortcuts.xml");

        public ObservableCollection<ShortcutItem> ShortcutItemsList { get; set; } = new ObservableCollection<ShortcutItem>();

        /// <summary>
        /// A missing file gives an empty list.
        /// </summary>
        public ObservableCollection<ShortcutItem> ReadShortcutsFromFile(string path)
        {
            if (!File.Exists(path))
            {
                return new ObservableCollection<ShortcutItem>();
            }
            using (FileStream stream = File.OpenRead(path))
            {
                return (ObservableCollection<ShortcutItem>)new XmlSerializer(typeof(ObservableCollection<ShortcutItem>)).Deserialize(stream);
            }
        }

        public void WriteShortcutsToFile(string path, ObservableCollection<ShortcutItem> list)
        {
            using (FileStream stream = File.Create(path))
            {
                new XmlSerializer(typeof(ObservableCollection<ShortcutItem>)).Serialize(stream, list);
            }
        }
    }
}
