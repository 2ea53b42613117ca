/*
 * Backs the main window of the installer manager: it holds the package list, exposes the commands
 * the view binds to, and merges the published mod catalogue into that list. The constructor reads
 * the app's own version, hooks every package added to the list so that a change in download state
 * re-evaluates the gated commands, then refreshes the packages. Checking for updates first asks
 * whether the manager itself should be updated, and if so restarts through Updater. Otherwise it
 * refreshes the local packages and adds each catalogue version that has a source and an installer
 * file. The update and settings commands stay disabled while any package is downloading.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using iNKORE.UI.WPF.Modern.Controls;
using Semver;
using Application = System.Windows.Application;
using MessageBox = iNKORE.UI.WPF.Modern.Controls.MessageBox;

namespace XwaInstallerManager
{
    public partial class ViewModel : ObservableObject
    {
        public XwaPackages Packages { get; } = new XwaPackages();

        public ViewModel()
        {
            // An absent or unparseable informational version leaves assemblyVersion null, so
            // version 0.0.0 is used instead.
            SemVersion.TryParse(
                Assembly.GetExecutingAssembly()
                    .GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion,
                SemVersionStyles.Any, out var assemblyVersion);
            AssemblyVersion = assemblyVersion ?? new SemVersion(0);

            // Each package added reports its download state, so the commands that CanDownload
            // gates are re-read when a download starts or ends.
            Packages.Packages.CollectionChanged += (sender, e) =>
            {
                foreach (XwaPackage package in e.NewItems ?? Array.Empty<XwaPackage>())
                {
                    package.PropertyChanged += OnPackagePropertyChanged;
                }
            };

            // Runs after the handler is attached, so the packages that Refresh adds are hooked
            // too.
            Packages.Refresh();
        }

        private void OnPackagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(XwaPackage.DownloadVisibilityState))
            {
                CheckForUpdatesCommand.NotifyCanExecuteChanged();
                OpenSettingsWindowCommand.NotifyCanExecuteChanged();
            }
        }

        public SemVersion AssemblyVersion { get; private set; }
        /// <summary>
        /// Drops build metadata for display, so 1.4.0+abc is shown as 1.4.0.
        /// </summary>
        public string AssemblyVersionString => AssemblyVersion.WithoutMetadata().ToString();
        public SemVersion AssemblyVersionUpdate { get; private set; }

        /// <summary>
        /// True when no package is downloading, including when the list is empty. The generated
        /// commands re-read this only when NotifyCanExecuteChanged is raised.
        /// </summary>
        public bool CanDownload => Packages.Packages.All(t => t.DownloadVisibilityState != XwaPackage.DownloadState.Downloading);

        [RelayCommand]
        public void ExplorePackagesFolder()
        {
            if (Directory.Exists(GlobalSettings.InstallerPackagesFolder))
            {
                Process.Start(GlobalSettings.InstallerPackagesFolder);
            }
        }

        [RelayCommand(CanExecute = nameof(CanDownload))]
        public void CheckForUpdates()
        {
            if (CheckingXwaInstallerManager())
            {
                Updater.RestartAutoUpdate();
            }
            else
            {
                Packages.Refresh();

                FetchInstallerPackages();
            }
        }

        private bool CheckingXwaInstallerManager()
        {
            var responses = Array.Empty<string>();

            if (responses.Length < 1)
            {
                return false;
            }

            SemVersion.TryParse(responses[0], SemVersionStyles.Any, out var latestVersion);
            AssemblyVersionUpdate = latestVersion;

            // Prompts only when both versions are known and the running one sorts strictly before
            // the latest. Returning true sends control to the self-update path instead of the
            // package refresh.
            if (AssemblyVersion != null && latestVersion != null &&
                AssemblyVersion.CompareSortOrderTo(latestVersion) < 0 &&
                MessageBox.Show(Application.Current.MainWindow,
                    "An update for X-Wing Alliance Installer Manager is available.\n" + $"Current version is v{AssemblyVersion}.\n"
                    + $"Updated version is v{AssemblyVersionUpdate}.\n" + "Do you want to install it now?",
                    "X-Wing Alliance Installer Manager Update", MessageBoxButton.YesNo,
                    MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }

        private void FetchInstallerPackages()
        {
            var updateChannel = ManagerSettings.Default.UpdateChannel;
            // The literal setting "Main channel" stands for the default catalogue address. Any
            // other value is used as the catalogue URL itself.
            if (updateChannel == "Main channel")
            {
                updateChannel = GlobalSettings.XwaInstallerPackagesUrl;
            }
            var modVersions = XwaModVersions.DownloadModVersions(updateChannel);

            // Null covers a failed download with no local copy, an empty channel setting, or a
            // catalogue whose JSON is the literal null.
            if (modVersions == null)
            {
                MessageBox.Show(Application.Current.MainWindow,
                    "Failed online check for versions file. Please make sure the XwaInstallerManager has access to the internet.",
                    "X-Wing Alliance Installer Manager", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            foreach (var mod in modVersions.Mods)
            {
                foreach (var modVersion in mod.Versions)
                {
                    if (modVersion.Sources.Count == 0)
                    {
                        continue;
                    }
                    // Only the first listed source is used; any later sources are ignored here.
                    var sourceUrl = modVersion.Sources[0].Url;
                    var installerName = modVersion.InstallerFileName;

                    if (string.IsNullOrEmpty(sourceUrl) || string.IsNullOrEmpty(installerName))
                    {
                        continue;
                    }
                    var url = Path.Combine(sourceUrl, installerName);

                    // Called for every usable version, not just the newest one. The date passed is
                    // the parsed UTC date, or DateTime.MinValue if the date text did not parse.
                    Packages.AddOrUpdatePackage(url, null, modVersion.DateUtc, mod, modVersion);
                }
            }
        }

        [RelayCommand(CanExecute = nameof(CanDownload))]
        public void OpenSettingsWindow()
        {
            var settingsWindow = new SettingsWindow(Application.Current.MainWindow);
            settingsWindow.ShowDialog();
            // The mod directory may have changed.
            LaunchXwaManagerCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Evaluated whenever the command is queried, for example after the settings dialog closes.
        /// The directory comes from the saved settings.
        /// </summary>
        public bool CanLaunchXwaManager => File.Exists(Path.Combine(
            ManagerSettings.Default.MainXwaDirectory, "XwaManager", "XwaManager.exe"));

        [RelayCommand(CanExecute = nameof(CanLaunchXwaManager))]
        public void LaunchXwaManager()
        {
            var path = Path.Combine(ManagerSettings.Default.MainXwaDirectory, "XwaManager", "XwaManager.exe");
            // Checked again because the file may have gone since the command was enabled. The main
            // window closes only after the process has been started.
            if (File.Exists(path))
            {
                Process.Start(path);
                Application.Current.MainWindow?.Close();
            }
        }
    }

}
