/*
 * Declares the handler type for sub-menu item events carrying description arguments.
 */
namespace GeneralServices
{
    public delegate void SubMenuItemEvent(object sender, MenuItemDescriptionEventArgs e);
}
