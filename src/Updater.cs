using System.Diagnostics;
using System.Reflection;
using System.Windows;

namespace XwaInstallerManager
{
    internal static class Updater
    {
        /// <summary>
        /// No self-updater ships with the manager, so this only starts the program anew and
        /// closes the running one; the newer version has to be put in place by hand.
        /// </summary>
        public static void RestartAutoUpdate()
        {
            Process.Start(Assembly.GetEntryAssembly().Location);
            Application.Current.Shutdown();
        }
    }
}
