// Stand-in for XwaInstallerLibCore, the installer engine, which is not rebuilt here. Config()
// accepts the package as it is; Install() extracts the package's files, but its script.nsi and
// Package.json, into the install path.
using System;
using System.IO;
using System.IO.Compression;
using System.Windows;

namespace XwaInstallerLibCore
{
    public enum InstallerMode
    {
        WithoutRestoreBackup
    }

    public static class MainCore
    {
        public static InstallerMode InstallerMode { get; set; }

        public static Action<Window> SetWindowPropertiesCallback { get; set; }

        public static ZipArchive PackageArchive { get; set; }

        public static string PackagePath { get; set; }

        public static string PackageDefaultInstallPath { get; set; }

        public static string PackageSuggestedInstallPath { get; set; }

        public static int Config()
        {
            return 0;
        }

        /// <summary>
        /// Returns 0 once every file is in place, and 1 when any of them fails.
        /// </summary>
        public static int Install()
        {
            var installPath = PackageDefaultInstallPath ?? PackageSuggestedInstallPath;
            try
            {
                foreach (var entry in PackageArchive.Entries)
                {
                    if (entry.FullName.EndsWith("/")
                        || string.Equals(entry.FullName, "script.nsi", StringComparison.OrdinalIgnoreCase)
                        || string.Equals(entry.FullName, "Package.json", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    var target = Path.Combine(installPath, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }
    }

    public static class XwaSettings
    {
        /// <summary>
        /// A game folder is one that holds the game's executable.
        /// </summary>
        public static bool IsXWADirectory(string path)
        {
            return File.Exists(Path.Combine(path, "XWINGALLIANCE.EXE"));
        }
    }
}
