/*
 * Checks the menu data files against the compiled program without loading WPF. The English and
 * Chinese menu files are parsed, and every page class they name is looked up in a map of type name
 * to base type, read from the DalvaTro assembly's metadata. String literals read from the same
 * metadata confirm that Configuration items name sub-tools the code contains. Other tests check
 * each page's view list against the shipped settings and round-trip the shortcut list through a
 * file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using GeneralServices;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program's start: PagesNavigator builds its pages from the menu data files, and each
    /// item's PageClass is resolved with Type.GetType in the DalvaTro assembly.
    /// </summary>
    public class DalvaTroTests
    {
        [Theory]
        [InlineData("MenuItemsData.xml", "Cam Table", "Error Mapping", "PDO Data")]
        [InlineData("MenuItemsDataCN.xml", "凸轮表", "误差补偿", "PDO数据")]
        public void EveryMenuItemResolvesToAPageOfTheProgram(string menuFile, string camTable, string errorMapping, string pdoData)
        {
            MainMenuDescription menu = new MainMenuDescription();
            menu.InitFromXlmNode(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PcSuiteData", menuFile));
            Assert.NotEmpty(menu.ListOfItems);

            // Any type from the assembly would do; ShortcutsListHandler is used only to locate it.
            var baseTypes = ReadBaseTypes(typeof(DalvaTro.ShortcutsListHandler).Assembly.Location);
            var subItems = menu.ListOfItems.SelectMany(item => item.SubMenu.ListOfItems).ToList();
            // Names are the navigator's dictionary keys, and item 0 is its fallback page.
            Assert.Equal(subItems.Count, subItems.Select(item => item.Name).Distinct().Count());
            Assert.NotEqual("NA", subItems[0].PageClass);
            foreach (SubMenuItemDescription item in subItems.Where(item => item.PageClass != "NA"))
            {
                // Only the direct base type is compared, and ReadBaseTypes omits types whose base
                // is defined in DalvaTro itself, so such a page would fail here.
                Assert.True(baseTypes.ContainsKey(item.PageClass), item.Name + ": " + item.PageClass + " is not in DalvaTro");
                Assert.Equal("System.Windows.Controls.Page", baseTypes[item.PageClass]);
            }
            // Configuration shows the sub-tool whose name (a string in the program) is the item's.
            var strings = ReadUserStrings(typeof(DalvaTro.ShortcutsListHandler).Assembly.Location);
            // User strings are the literal strings in the IL, so each Configuration item's
            // displayed name must appear there word for word.
            Assert.All(subItems.Where(item => item.PageClass == "DalvaTro.Configuration"), item => Assert.Contains(item.Name, strings));
            Assert.Equal("DalvaTro.Motion_CamTable", subItems.Single(item => item.Name == camTable).PageClass);
            // The localized names come from the InlineData, so the same checks run against both
            // menu files.
            Assert.All(new[] { errorMapping, pdoData }, name => Assert.Equal("DalvaTro.Configuration", subItems.Single(item => item.Name == name).PageClass));
        }

        [Theory]
        [InlineData("MenuItemsData.xml")]
        [InlineData("MenuItemsDataCN.xml")]
        public void ViewComboOffersEachPageTheViewsItsCodeCompares(string menuFile)
        {
            // The window fills the view combo from the item's <ContextMenu> list; each page's
            // shipped (default) view is one of its names.
            MainMenuDescription menu = new MainMenuDescription();
            menu.InitFromXlmNode(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PcSuiteData", menuFile));
            // ToDictionary throws if two items with view lists share a PageClass.
            var views = menu.ListOfItems.SelectMany(item => item.SubMenu.ListOfItems).Where(item => item.ContextMenuItemsList.Count > 0)
                            .ToDictionary(item => item.PageClass, item => item.ContextMenuItemsList);
            var settings = new GeneralServicesForTools.SettingsHandler(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PcSuiteData", "Settings.xml"));
            // Maps a page class (without the "DalvaTro." prefix) to the settings key that holds
            // its default view; three of the keys differ from the class names.
            var pageToSetting = new System.Collections.Generic.Dictionary<string, string> {
                { "Terminal", "Terminal" }, { "Motion_Jogging", "Motion_Jogging" }, { "Motion_Gearing", "Motion_Gearing" }, { "Motion_PTP", "Motion_Point_To_Point" },
                { "Motion_PulseDirection", "Motion_Pulse_Direction" }, { "Spark_SparkOperation", "SparkOperation" } };
            // Statuses has views but no settings key, so it is added separately; sorting makes the
            // comparison independent of menu order.
            Assert.Equal(pageToSetting.Keys.Select(page => "DalvaTro." + page).Concat(new[] { "DalvaTro.Statuses" }).OrderBy(page => page), views.Keys.OrderBy(page => page));
            foreach (var page in pageToSetting)
                Assert.Contains(settings.GetSettingsData(page.Value), views["DalvaTro." + page.Key]);
            Assert.Equal(new[] { "View: Basic", "View: Large Terminal" }, views["DalvaTro.Statuses"]);
        }

        [Fact]
        public void ShortcutsPageSavesAndLoadsTheShortcutList()
        {
            // The Shortcuts page's Save / Load: the list written to a file comes back in order.
            string file = Path.Combine(Path.GetTempPath(), "DalvaTroShortcuts.xml");
            var list = new System.Collections.ObjectModel.ObservableCollection<ShortcutItem>
            {
                new ShortcutItem { Name = "Speed", Commands = "ASP=100", Key = "1" },
                new ShortcutItem { Name = "Begin", Commands = "ABG", Key = "B" },
            };
            // Uses a fixed file name in the temp folder, overwritten on each run.
            DalvaTro.ShortcutsListHandler.Instance.WriteShortcutsToFile(file, list);
            var read = DalvaTro.ShortcutsListHandler.Instance.ReadShortcutsFromFile(file);
            Assert.Equal(new[] { "Speed|ASP=100|1", "Begin|ABG|B" }, read.Select(i => i.Name + "|" + i.Commands + "|" + i.Key));
            // A file that does not exist reads back as an empty list, not an error.
            Assert.Empty(DalvaTro.ShortcutsListHandler.Instance.ReadShortcutsFromFile(file + ".missing"));
        }

        private static System.Collections.Generic.HashSet<string> ReadUserStrings(string assemblyPath)
        {
            var strings = new System.Collections.Generic.HashSet<string>();
            using (var pe = new PEReader(File.OpenRead(assemblyPath)))
            {
                MetadataReader reader = pe.GetMetadataReader();
                // User-string handles start at heap offset 1, since offset 0 is the heap's empty
                // entry. GetNextHandle steps entry by entry until it returns a nil handle past the
                // end.
                for (UserStringHandle handle = System.Reflection.Metadata.Ecma335.MetadataTokens.UserStringHandle(1); !handle.IsNil; handle = System.Reflection.Metadata.Ecma335.MetadataReaderExtensions.GetNextHandle(reader, handle))
                {
                    strings.Add(reader.GetUserString(handle));
                }
            }
            return strings;
        }

        /// <summary>
        /// WPF does not load under Mono, so the program's types are read from its metadata:
        /// full type name -> full name of its base type.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> ReadBaseTypes(string assemblyPath)
        {
            var baseTypes = new System.Collections.Generic.Dictionary<string, string>();
            using (var pe = new PEReader(File.OpenRead(assemblyPath)))
            {
                MetadataReader reader = pe.GetMetadataReader();
                foreach (TypeDefinitionHandle handle in reader.TypeDefinitions)
                {
                    TypeDefinition type = reader.GetTypeDefinition(handle);
                    // Types whose base is defined in the same assembly (a TypeDefinition) or that
                    // have no base at all are skipped, so only types deriving from an external
                    // type get an entry.
                    if (type.BaseType.Kind != HandleKind.TypeReference)
                    {
                        continue;
                    }
                    TypeReference baseType = reader.GetTypeReference((TypeReferenceHandle)type.BaseType);
                    // The key is the namespace plus "." plus the name, so a type with an empty
                    // namespace, such as a nested type, gets a key starting with ".".
                    baseTypes[reader.GetString(type.Namespace) + "." + reader.GetString(type.Name)] =
                        reader.GetString(baseType.Namespace) + "." + reader.GetString(baseType.Name);
                }
            }
            return baseTypes;
        }
    }
}
