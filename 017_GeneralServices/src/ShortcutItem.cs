/*
 * Stores a shortcut's name, command text and key as strings. The copy constructor builds an
 * independent item with the same three values.
 */
namespace GeneralServices
{
    public class ShortcutItem
    {
        public string Name { get; set; }
        public string Commands { get; set; }
        public string Key { get; set; }

        public ShortcutItem()
        { 
        }

        public ShortcutItem(ShortcutItem item)
        {
            Name = item.Name;
            Commands = item.Commands;
            Key = item.Key;
        }
    }
}
