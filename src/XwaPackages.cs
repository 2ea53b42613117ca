using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace XwaInstallerManager
{
    /// <summary>
    /// The package list: the local archives of the packages folder joined with the online list by
    /// file name.
    /// </summary>
    public class XwaPackages
    {
        public ObservableCollection<XwaPackage> Packages { get; } = new();

        /// <summary>
        /// Adds the archives that are new in the packages folder and forgets the files that are
        /// gone. A package from the online list keeps its row, to be downloaded again.
        /// </summary>
        public void Refresh()
        {
            foreach (var package in Packages.Where(t => t.HasPackagePath && !File.Exists(t.PackagePath)).ToList())
            {
                if (package.HasPackageUrl)
                {
                    // OnPackagePathChanged sets Redownload when a URL is there, so the state is set
                    // again, as XwaPackage.Download does.
                    package.PackagePath = null;
                    package.DownloadVisibilityState = XwaPackage.DownloadState.Download;
                }
                else
                {
                    Packages.Remove(package);
                }
            }

            if (!Directory.Exists(GlobalSettings.InstallerPackagesFolder))
            {
                return;
            }

            foreach (var file in Directory.GetFiles(GlobalSettings.InstallerPackagesFolder, "*.zip"))
            {
                var package = FindPackage(Path.GetFileName(file));
                if (package == null)
                {
                    Packages.Add(new XwaPackage(null, file) { PackageDate = File.GetLastWriteTimeUtc(file) });
                }
                else if (!package.HasPackagePath)
                {
                    package.PackagePath = file;
                }
            }
        }

        /// <summary>
        /// Gives a package of the online list its metadata. Without a path, the file of the same
        /// name in the packages folder is taken when there is one.
        /// </summary>
        public void AddOrUpdatePackage(string url, string path, DateTime dateUtc, XwaMod mod, XwaModVersion modVersion)
        {
            var fileName = Path.GetFileName(string.IsNullOrEmpty(path) ? url : path);
            if (string.IsNullOrEmpty(path))
            {
                var localPath = Path.Combine(GlobalSettings.InstallerPackagesFolder, fileName);
                path = File.Exists(localPath) ? localPath : null;
            }

            var package = FindPackage(fileName);
            if (package == null)
            {
                package = new XwaPackage(url, path);
                Packages.Add(package);
            }
            else
            {
                package.PackageUrl = url;
                if (path != null)
                {
                    package.PackagePath = path;
                }
            }

            package.PackageDate = dateUtc;
            package.Mod = mod;
            package.ModVersion = modVersion;
        }

        private XwaPackage FindPackage(string fileName)
        {
            return Packages.FirstOrDefault(t => string.Equals(t.PackageFileName, fileName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
