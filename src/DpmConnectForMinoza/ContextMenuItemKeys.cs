/*
 * Holds the names set on the tray context menu items, so code can find those items by name.
 */
namespace Zentevik.DpmConnectForMinoza
{
    public static class ContextMenuItemKeys
    {
        public const string About = "CONTEXT_ABOUT";
        public const string Settings = "CONTEXT_SETTINGS";
        public const string Help = "CONTEXT_HELP";
        public const string Exit = "CONTEXT_EXIT";

        /// <summary>
        /// Lists the items that ShowDialog disables while an exclusive dialog is visible.
        /// </summary>
        public static string[] GetFormDisplayerMenuItemKeys()
        {
            return new string[] { ContextMenuItemKeys.About, ContextMenuItemKeys.Settings };
        }
    }
}
