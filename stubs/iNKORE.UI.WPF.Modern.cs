// Stand-in for the iNKORE.UI.WPF.Modern theme library, which no registry here serves. It holds
// only the members that the manager calls: MessageBox hands on to System.Windows.MessageBox, and
// the theme calls do nothing, since the styling is the library's renderer.
using System.Windows;

namespace iNKORE.UI.WPF.Modern
{
    public enum ElementTheme
    {
        /// <summary>
        /// Light is the only member here, so its value is 0. The library's enum puts Default first
        /// and also has Dark.
        /// </summary>
        Light
    }

    public static class ThemeManager
    {
        public static void SetIsThemeAware(Window window, bool value)
        {
        }

        public static void SetRequestedTheme(Window window, ElementTheme value)
        {
        }
    }
}

namespace iNKORE.UI.WPF.Modern.Helpers.Styles
{
    public enum BackdropType
    {
        Mica
    }
}

namespace iNKORE.UI.WPF.Modern.Controls
{
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            return System.Windows.MessageBox.Show(messageBoxText, caption);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.MessageBox.Show(messageBoxText, caption, button, icon);
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText)
        {
            return System.Windows.MessageBox.Show(owner, messageBoxText);
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.MessageBox.Show(owner, messageBoxText, caption, button, icon);
        }
    }
}

namespace iNKORE.UI.WPF.Modern.Controls.Primitives
{
    public static class TitleBar
    {
        /// <summary>
        /// Both title bar setters are ignored here, so the window keeps the normal system caption.
        /// </summary>
        public static void SetExtendViewIntoTitleBar(Window window, bool value)
        {
        }

        public static void SetIsBackButtonVisible(Window window, bool value)
        {
        }
    }
}

namespace iNKORE.UI.WPF.Modern.Controls.Helpers
{
    public static class WindowHelper
    {
        public static void SetSystemBackdropType(Window window, Modern.Helpers.Styles.BackdropType value)
        {
        }

        public static void SetUseModernWindowStyle(Window window, bool value)
        {
        }
    }
}
