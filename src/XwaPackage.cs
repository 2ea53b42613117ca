/*
 * Represents one mod package as a bindable view model: a download URL, a local zip path and the
 * mod metadata, with commands to download, validate and install it. Setting the URL or path runs
 * change handlers that update the download button state and a size message, and the file name,
 * base name and full-package flag are derived from those two strings. Download streams the URL
 * into the installer packages folder under a cancellation source, then points PackagePath at the
 * result. Install requires the zip to hold an install script and a Package.json, picks a target
 * directory through dialogs that depend on whether the package is full and has a prerequisite,
 * then hands the archive and paths to MainCore to configure and install.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FolderBrowserForWPF;
using Newtonsoft.Json;
using XwaInstallerLibCore;
using iNKORE.UI.WPF.Modern;
using iNKORE.UI.WPF.Modern.Controls;
using iNKORE.UI.WPF.Modern.Controls.Primitives;
using MessageBox = iNKORE.UI.WPF.Modern.Controls.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace XwaInstallerManager
{
    /// <summary>
    /// Package of an installable XWA Mod.
    /// </summary>
    public partial class XwaPackage : ObservableObject
    {
        /// <summary>
        /// Non-null only while a download runs; Download refuses to start a second one while it is
        /// set, DownloadCancel signals it, and Download resets it to null when finished.
        /// </summary>
        CancellationTokenSource _cts;

        /// <summary>
        /// Changing the URL refreshes every name and flag derived from it and re-evaluates whether
        /// Download can execute; OnPackageUrlChanged then updates the button state and size
        /// message.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(HasPackageUrl), nameof(HasPackagePath), nameof(PackageFileName), nameof(PackageBaseName), nameof(HasPackageFileName), nameof(IsFullPackage))]
        [NotifyCanExecuteChangedFor(nameof(DownloadCommand))]
        string _packageUrl;

        [ObservableProperty]
        DateTime _packageDate;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(LaunchUrlCommand))]
        XwaMod _mod;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(LaunchChangeLogCommand))]
        XwaModVersion _modVersion;

        /// <summary>
        /// The local zip path takes precedence over the URL for the file name, so changing it
        /// refreshes the same derived values plus IsPackageValid and whether Install can execute.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(HasPackageUrl), nameof(HasPackagePath), nameof(PackageFileName), nameof(PackageBaseName), nameof(HasPackageFileName), nameof(IsFullPackage), nameof(IsPackageValid))]
        [NotifyCanExecuteChangedFor(nameof(InstallCommand))]
        string _packagePath;

        /// <summary>
        /// Drives which of the three download buttons is visible and whether Download can execute;
        /// see DownloadState.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(DownloadButtonVisibility), nameof(RedownloadButtonVisibility), nameof(DownloadCancelButtonVisibility))] // Notify changed also showing and hiding buttons.
        [NotifyCanExecuteChangedFor(nameof(DownloadCommand))]
        DownloadState _downloadVisibilityState;

        [ObservableProperty]
        string _downloadProgressMessage;

        /// <summary>
        /// Result of the last archive scan in CheckValidPackage, meaningful only for the path held
        /// in _cachedPackagePath.
        /// </summary>
        bool _cachedIsValid;

        public XwaPackage()
        {
        }

        /// <summary>
        /// Assigns the URL before the path, so the path handler runs last and decides the final
        /// button state; the generated change handlers only run for values that differ from the
        /// current null. Example: a URL with a null path leaves the state at Download, a path with
        /// a null URL gives None, and both give Redownload with the local file size as the message.
        /// </summary>
        public XwaPackage(string url, string path)
        {
            PackageUrl = url;
            PackagePath = path;
        }

        public override string ToString()
        {
            // Shows the package file name, which is empty when neither a path nor a URL is set.
            return PackageFileName;
        }

        partial void OnPackageUrlChanged(string value)
        {
            // A URL alone offers Download; a URL with a local path offers Redownload. An empty URL
            // with no path also lands on Download here, but the Download command stays disabled
            // because HasPackageUrl is false.
            DownloadVisibilityState = HasPackagePath ? DownloadState.Redownload : DownloadState.Download;
            if (!string.IsNullOrEmpty(value))
            {
                // Queries the remote file size through HttpDownloadHelpers inside the property
                // setter, so the setter returns only after this query and the message shows the
                // download size formatted by StrFormatByteSize.
                long length = HttpDownloadHelpers.RetrieveFileLength(value);
                DownloadProgressMessage = NativeMethods.StrFormatByteSize(length);
            }
        }

        partial void OnPackagePathChanged(string value)
        {
            // Ignores whether the new path is empty: with a URL the state becomes Redownload,
            // otherwise None, so a local-only package never shows a download button.
            DownloadVisibilityState = HasPackageUrl ? DownloadState.Redownload : DownloadState.None;
            // The size message is replaced by the local file's size only when the file exists;
            // otherwise the previous message, such as the remote size, stays.
            if (!string.IsNullOrEmpty(value) && File.Exists(value))
            {
                var fileInfo = new FileInfo(value);
                DownloadProgressMessage = NativeMethods.StrFormatByteSize(fileInfo.Length);
            }
        }

        /// <summary>
        /// Exactly one of these three is Visible for the Download, Redownload and Downloading
        /// states; None hides all of them.
        /// </summary>
        public Visibility DownloadButtonVisibility => DownloadVisibilityState == DownloadState.Download ? Visibility.Visible : Visibility.Collapsed;

        public Visibility RedownloadButtonVisibility => DownloadVisibilityState == DownloadState.Redownload ? Visibility.Visible : Visibility.Collapsed;

        public Visibility DownloadCancelButtonVisibility => DownloadVisibilityState == DownloadState.Downloading ? Visibility.Visible : Visibility.Collapsed;

        public bool HasPackageFileName => !string.IsNullOrEmpty(PackageFileName);

        public bool HasPackageUrl => !string.IsNullOrEmpty(PackageUrl);

        public bool HasPackagePath => !string.IsNullOrEmpty(PackagePath);

        /// <summary>
        /// The local path wins over the URL; for a URL, GetFileName takes the text after the last
        /// slash.
        /// </summary>
        public string PackageFileName => HasPackagePath ? Path.GetFileName(PackagePath) : HasPackageUrl ? Path.GetFileName(PackageUrl) : string.Empty;

        public string PackageBaseName
        {
            get
            {
                // Cuts at the first underscore, then drops any extension. Example:
                // MyMod_Full_2.zip gives MyMod, and MyMod.zip, with no underscore, also gives
                // MyMod. This name is the default install sub-folder and appears in dialog titles.
                string text = PackageFileName;
                int pos = text.IndexOf('_');
                if (pos != -1) text = text.Substring(0, pos);
                text = Path.GetFileNameWithoutExtension(text);
                return text;
            }
        }

        /// <summary>
        /// True when the file name contains _Full_ in any case, as in MyMod_Full_2.zip; Install
        /// then builds a fresh game folder instead of patching an existing one.
        /// </summary>
        public bool IsFullPackage => HasPackageFileName && PackageFileName.IndexOf("_Full_", StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>
        /// Comes from the version metadata; null when ModVersion is null, which makes
        /// HasPrerequisite false.
        /// </summary>
        public string Prerequisite => ModVersion?.PrerequisiteModId;

        public bool HasPrerequisite => !string.IsNullOrEmpty(Prerequisite);

        /// <summary>
        /// Evaluated on each read through CheckValidPackage, which caches the archive scan per
        /// path.
        /// </summary>
        public bool IsPackageValid => CheckValidPackage();

        string _cachedPackagePath = string.Empty;
        /// <summary>
        /// A package counts as valid only when its zip holds both script.nsi and Package.json at
        /// the archive root, matched without regard to case; files inside sub-folders do not count
        /// because the full entry name is compared.
        /// </summary>
        public bool CheckValidPackage()
        {
            // While downloading, the file at the path may be incomplete, so it reports invalid
            // without touching the cache.
            if (DownloadVisibilityState == DownloadState.Downloading) return false;
            if (!HasPackagePath)
            {
                _cachedIsValid = false;
                _cachedPackagePath = string.Empty;
                return false;
            }
            // Reuses the last result while the path is unchanged, compared without case, so
            // repeated reads of IsPackageValid open the zip only once per path.
            if (string.Equals(PackagePath, _cachedPackagePath, StringComparison.OrdinalIgnoreCase))
            {
                return _cachedIsValid;
            }
            // The cache is reset before the scan, and the new path is stored only after the scan
            // finishes.
            _cachedIsValid = false;
            _cachedPackagePath = string.Empty;
            bool hasScript = false;
            bool hasJson = false;
            try
            {
                using (var archive = ZipFile.OpenRead(PackagePath))
                {
                    foreach (var item in archive.Entries)
                    {
                        // Directory entries are skipped so only files can satisfy the two checks.
                        if (item.IsDirectory()) continue;
                        string entryName = item.FullName;
                        if (string.Equals(entryName, "script.nsi", StringComparison.OrdinalIgnoreCase))
                        {
                            hasScript = true;
                            continue;
                        }
                        if (string.Equals(entryName, "Package.json", StringComparison.OrdinalIgnoreCase))
                        {
                            hasJson = true;
                            continue;
                        }
                    }
                }
            }
            catch
            {
                // Any exception while opening or listing the zip, such as a missing or corrupt
                // file, makes the package invalid instead of propagating.
                hasScript = false;
                hasJson = false;
            }
            _cachedIsValid = hasScript && hasJson;
            // The result, valid or not, is remembered for this path.
            _cachedPackagePath = PackagePath;
            return _cachedIsValid;
        }

        [RelayCommand]
        public void DownloadCancel()
        {
            // Only signals the token; Download itself deletes the partial file and restores the
            // button state once the transfer stops.
            _cts?.Cancel();
        }

        /// <summary>
        /// Can execute only with a URL. Whatever the outcome, it ends with _cts cleared and
        /// PackagePath pointing at the downloaded file, or cleared when no file exists at the
        /// destination.
        /// </summary>
        [RelayCommand(CanExecute = nameof(HasPackageUrl))]
        public async Task Download()
        {
            // Guards against a second concurrent download of this package.
            if (_cts != null)
                return;

            if (!HasPackageUrl)
            {
                DownloadVisibilityState = DownloadState.None;
                return;
            }

            _cts = new CancellationTokenSource();

            // Switching to Downloading shows the cancel button and makes CheckValidPackage report
            // invalid until the transfer ends.
            DownloadVisibilityState = DownloadState.Downloading;

            Directory.CreateDirectory(GlobalSettings.InstallerPackagesFolder);

            string source = PackageUrl;
            // PackageFileName prefers the existing local file name, so a redownload writes under
            // the same name in the packages folder. Example: PackagePath ending in
            // MyMod_Full_2.zip gives the packages folder plus MyMod_Full_2.zip; with no path the
            // name comes from the URL.
            string destination = Path.Combine(GlobalSettings.InstallerPackagesFolder, PackageFileName);

            try
            {
                DownloadProgressMessage = "Downloading...";
                // Each progress text from the helper replaces the message shown for the package.
                await HttpDownloadHelpers.DownloadFileAsync(source, destination, progress =>
                {
                    DownloadProgressMessage = progress;
                }, _cts.Token);

                // A cancelled transfer that returned without throwing shows no confirmation.
                if (!_cts.IsCancellationRequested)
                {
                    // Make sure the main window is not minimized. Without this the MessageBox may show behind the Window.
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                        Application.Current.MainWindow.WindowState = WindowState.Normal;

                    // Owned by the main window so the box stays in front of it.
                    MessageBox.Show(Application.Current.MainWindow, "Downloaded:\n" + PackageFileName);
                }
            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Any other failure is shown with its full details and the partial file is
                // removed.
                MessageBox.Show(ex.ToString(), "Error");
                File.Delete(destination);
            }

            // A cancellation, whether or not it surfaced as TaskCanceledException, also removes
            // the partial file.
            if (_cts.IsCancellationRequested)
            {
                File.Delete(destination);
            }

            _cts = null;

            // Clearing the path first makes the next assignment a real change even when
            // destination equals the old path, so the path handler and the notifications for
            // IsPackageValid and Install run again.
            PackagePath = null;

            // Check if the file was successfully downloaded.
            if (File.Exists(destination))
            {
                // File downloaded.
                DownloadVisibilityState = DownloadState.Redownload;
                // The path handler sets Redownload again and shows the downloaded file's size.
                PackagePath = destination;
            }
            else
            {
                // File was not downloaded or it was deleted.
                DownloadVisibilityState = DownloadState.Download;
            }
        }

        /// <summary>
        /// Runs as a BusyAction with the main window's busy indicator; message boxes, dialogs and
        /// MainCore calls go through the dispatcher delegate, and each value read after a
        /// dispatcher call assumes the action has finished when dispatcher returns.
        /// </summary>
        [RelayCommand(CanExecute = nameof(IsPackageValid))]
        public void Install()
        {
            // Re-checks validity at invocation time, so an invalid package does nothing even if
            // the method is called directly.
            if (!IsPackageValid) return;

            var busyIndicator = (Application.Current.MainWindow as MainWindow)?.busyIndicator;

            BusyAction.Run(busyIndicator, dispatcher =>
            {
                // Every install path below is built under the main mod directory, so nothing
                // proceeds without it.
                if (string.IsNullOrEmpty(ManagerSettings.Default.MainXwaDirectory) || !Directory.Exists(ManagerSettings.Default.MainXwaDirectory))
                {
                    dispatcher(() =>
                    {
                        MessageBox.Show("A mod directory was not selected. You can do it in the manager settings.", "Press Ctrl+C to copy the message below", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    });
                    return;
                }

                string installPath = ManagerSettings.Default.MainXwaDirectory;

                // Without version metadata the directory selection is skipped and MainCore
                // receives the main mod directory only as a suggestion, with no default path.
                bool hasJson = ModVersion != null;
                if (hasJson)
                {
                    if (IsFullPackage)
                    {
                        // Full package.
                        if (!HasPrerequisite)
                        {
                            // It has no prerequisite. Ask for "vanilla" X-Wing Alliance directory.
                            string vanillaPath = ManagerSettings.Default.VanillaXwaDirectory;
                            // A full package without a prerequisite is built from a copy of the
                            // vanilla game, so that directory must be set and exist.
                            if (string.IsNullOrEmpty(vanillaPath) || !Directory.Exists(vanillaPath))
                            {
                                // Error.
                                dispatcher(() =>
                                {
                                    MessageBox.Show("A vanilla X-Wing: Alliance directory was not selected. You can do it in the manager settings.", "Press Ctrl+C to copy the message below", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                });
                                return;
                            }

                            // Install mod in a sub-folder with the base name of the package.
                            installPath = installPath + "\\" + PackageBaseName;
                            // Select a new installation directory.
                            installPath = GetNewInstallDirectory("vanilla", vanillaPath, installPath, dispatcher);
                            // A null result means the user cancelled or the folder was refused,
                            // and the install stops before any copy.
                            if (string.IsNullOrEmpty(installPath)) return;

                            // Copy "vanilla" X-Wing Alliance directory to the selected directory.
                            FolderHelpers.CopyFolderDialog(vanillaPath, installPath, value => busyIndicator.BusyContent = value, dispatcher);
                        }
                        else
                        {
                            // It has a prerequisite mod. Ask for the prerequisite mod directory.
                            string prerequisitePath = ManagerSettings.Default.MainXwaDirectory + "\\" + Prerequisite;
                            // Stays None when the prerequisite folder is missing, which goes
                            // straight to the folder browser below.
                            MessageBoxResult result = MessageBoxResult.None;
                            if (Directory.Exists(prerequisitePath))
                            {
                                dispatcher(() =>
                                {
                                    result = MessageBox.Show($"The mod requires {Prerequisite}. It has been detected in \"{prerequisitePath}\".\nDo you want to use it?\nIf not, you will be able to select one.", $"Install {PackageBaseName} package.", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                });
                            }
                            // Example: with main directory D:\Mods and prerequisite BaseMod,
                            // D:\Mods\BaseMod is offered when it exists; No, or a missing folder,
                            // opens the browser starting in D:\Mods.
                            if (result != MessageBoxResult.Yes)
                            {
                                // A cancelled folder browser leaves the path null and stops the install.
                                prerequisitePath = null;
                                dispatcher(() =>
                                {
                                    FolderBrowserForWPF.Dialog openFileDialog = new()
                                    {
                                        Title = $"Select a X-Wing: Alliance folder where {Prerequisite} is installed.",
                                        FileName = installPath + "\\"
                                    };
                                    // Select the X-Wing Alliance directory where the prerequisite mod is installed.
                                    if (openFileDialog.ShowDialog() != true)
                                        return;
                                    prerequisitePath = openFileDialog.FileName;
                                });
                                if (prerequisitePath == null) return;
                            }

                            // Install mod in a sub-folder with the base name of the package.
                            installPath = installPath + "\\" + PackageBaseName;
                            // Select a new installation directory.
                            installPath = GetNewInstallDirectory(Prerequisite, prerequisitePath, installPath, dispatcher);
                            // As in the vanilla branch, the chosen folder must be new, empty and
                            // outside the prerequisite folder, which is then copied into it.
                            if (string.IsNullOrEmpty(installPath)) return;

                            // Copy the X-Wing Alliance directory to the selected directory.
                            FolderHelpers.CopyFolderDialog(prerequisitePath, installPath, value => busyIndicator.BusyContent = value, dispatcher);
                        }
                    }
                    else
                    {
                        // Not full package.
                        if (!HasPrerequisite)
                        {
                            // Not full package.
                            installPath = ManagerSettings.Default.MainXwaDirectory + "\\" + PackageBaseName;
                            // Patches go into an existing folder: the default is the main
                            // directory plus the base name, offered only if it exists.
                            MessageBoxResult result = MessageBoxResult.None;
                            if (Directory.Exists(installPath))
                            {
                                dispatcher(() =>
                                {
                                    result = MessageBox.Show($"{PackageBaseName} has been detected in \"{installPath}\".\nDo you want to install the patch into this folder?\nIf not, you will be able to select one.", $"Install {PackageBaseName} package.", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                });
                            }
                            if (result != MessageBoxResult.Yes)
                            {
                                // Otherwise the browser starts at the most recently written game
                                // folder under the main directory; when none is found the helper
                                // returns the main directory itself and the base name is appended.
                                // Example: D:\Mods with no game sub-folder suggests D:\Mods\MyMod.
                                installPath = GetMostRecentDirectoryInDirectory(ManagerSettings.Default.MainXwaDirectory);
                                if (string.Equals(installPath, ManagerSettings.Default.MainXwaDirectory, StringComparison.OrdinalIgnoreCase))
                                {
                                    installPath = installPath + "\\" + PackageBaseName;
                                }
                                installPath = SelectInstallDirectory(PackageBaseName, installPath, dispatcher);
                            }

                            if (string.IsNullOrEmpty(installPath)) return;
                        }
                        else
                        {
                            // It has a prerequisite mod. 
                            installPath = ManagerSettings.Default.MainXwaDirectory + "\\" + Prerequisite;
                            // Same flow, but the patch targets the prerequisite's folder, so its
                            // name replaces the base name in the default path and the browser
                            // title.
                            MessageBoxResult result = MessageBoxResult.None;
                            if (Directory.Exists(installPath))
                            {
                                dispatcher(() =>
                                {
                                    result = MessageBox.Show($"{Prerequisite} has been detected in \"{installPath}\".\nDo you want to install the patch into this folder?\nIf not, you will be able to select one.", $"Install {PackageBaseName} package.", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                });
                            }
                            if (result != MessageBoxResult.Yes)
                            {
                                installPath = GetMostRecentDirectoryInDirectory(ManagerSettings.Default.MainXwaDirectory);
                                if (string.Equals(installPath, ManagerSettings.Default.MainXwaDirectory, StringComparison.OrdinalIgnoreCase))
                                {
                                    installPath = installPath + "\\" + Prerequisite;
                                }

                                installPath = SelectInstallDirectory(Prerequisite, installPath, dispatcher);
                            }

                            if (string.IsNullOrEmpty(installPath)) return;
                        }
                    }

                }

                // The busy text changes before MainCore runs.
                dispatcher(() =>
                {
                    busyIndicator.BusyContent = $"Installing {PackageBaseName}...";
                });

                // MainCore is configured through static state, so everything it needs is assigned
                // just before the calls and the package-specific values are cleared in the finally
                // block below.
                MainCore.InstallerMode = InstallerMode.WithoutRestoreBackup;
                // Lets MainCore style each window it creates with the same look as this manager.
                MainCore.SetWindowPropertiesCallback = WindowPropertiesCallback;

                using (var archive = ZipFile.OpenRead(PackagePath))
                {
                    MainCore.PackageArchive = archive;
                    MainCore.PackagePath = PackagePath;
                    // Only packages with metadata get a fixed default path; otherwise MainCore
                    // gets the main mod directory as a suggestion only.
                    MainCore.PackageDefaultInstallPath = hasJson ? installPath : null;
                    MainCore.PackageSuggestedInstallPath = installPath;

                    try
                    {
                        bool ret = false;

                        // Config and Install both report failure by returning non-zero, and a
                        // failing Config skips Install. The flag is set inside the dispatched
                        // action because a return there only leaves the lambda.
                        dispatcher(() =>
                        {
                            if (MainCore.Config() != 0)
                            {
                                ret = true;
                                return;
                            }
                        });
                        if (ret) return;

                        dispatcher(() =>
                        {
                            if (MainCore.Install() != 0)
                            {
                                ret = true;
                                return;
                            }
                        });
                        if (ret) return;
                    }
                    finally
                    {
                        // Runs before the using block disposes the archive, so MainCore holds no
                        // reference to it afterwards; InstallerMode and
                        // PackageSuggestedInstallPath keep their values.
                        MainCore.SetWindowPropertiesCallback = null;
                        MainCore.PackageArchive = null;
                        MainCore.PackagePath = null;
                        MainCore.PackageDefaultInstallPath = null;
                    }
                }
            });
        }

        /// <summary>
        /// Returns an existing, empty folder outside basePath for a fresh install, or null when the
        /// user cancels or the choice is refused. A missing default folder is offered and created
        /// on Yes; an existing default, or No, leads to a folder browser that starts in the
        /// default's parent.
        /// </summary>
        string GetNewInstallDirectory(string baseName, string basePath, string installPath, Action<Action> dispatcher)
        {
            string folder = string.Empty;

            // Check if default installPath folder exists.
            if (!Directory.Exists(installPath))
            {
                dispatcher(() =>
                {
                    if (MessageBox.Show($"Do you want to install the mod into the default directory \"{installPath}\" ?\nIf not, you will be able to select a folder where the mod will be installed into.", $"Create a X-Wing: Alliance folder for {PackageBaseName}.", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        Directory.CreateDirectory(installPath);
                        folder = installPath;
                    }
                });
            }

            // Install the mod into another directory.
            if (string.IsNullOrEmpty(folder))
            {
                dispatcher(() =>
                {
                    FolderBrowserForWPF.Dialog openFileDialog = new()
                    {
                        Title = $"Create a X-Wing: Alliance folder. It should be an empty folder.",
                        FileName = Path.GetDirectoryName(installPath) + "\\"
                    };
                    // Select the directory where the new folder will be created.
                    if (openFileDialog.ShowDialog() != true)
                        return;
                    folder = openFileDialog.FileName;
                });
            }

            // Covers a cancelled browser and a chosen folder that does not exist.
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return null;

            // A non-empty folder is refused so the copy starts from an empty target.
            if (!FolderHelpers.IsDirectoryEmpty(folder))
            {
                dispatcher(() =>
                {
                    MessageBox.Show($"The selected folder is not empty.\nFolder is {folder}", "Press Ctrl+C to copy the message below", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                });
                return null;
            }

            // The trailing separators make this a folder-boundary test. Example: with basePath
            // C:\XWA, both C:\XWA and C:\XWA\Mods are refused, while C:\XWA2 is accepted because
            // C:\XWA2\ does not start with C:\XWA\.
            if (!string.IsNullOrEmpty(basePath) && (folder + "\\").StartsWith(basePath + "\\", StringComparison.OrdinalIgnoreCase))
            {
                dispatcher(() =>
                {
                    MessageBox.Show($"The selected directory is a subdirectory of your {baseName} X-Wing: Alliance directory. Do NOT select the folder where your {baseName} XWA is installed.", "Select mod directory", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                });
                return null;
            }

            return folder;
        }

        /// <summary>
        /// Patches go into an existing install, so unlike GetNewInstallDirectory there is no
        /// emptiness check. Only folders inside the vanilla install are refused.
        /// </summary>
        string SelectInstallDirectory(string baseName, string installPath, Action<Action> dispatcher)
        {
            string folder = string.Empty;

            // The browser starts at the suggested path, which may be the most recent game folder
            // or a default sub-folder that does not exist yet.
            dispatcher(() =>
            {
                FolderBrowserForWPF.Dialog openFileDialog = new()
                {
                    Title = $"Select a X-Wing: Alliance folder where {baseName} is installed.",
                    FileName = installPath
                };
                if (openFileDialog.ShowDialog() != true)
                    return;
                folder = openFileDialog.FileName;
            });

            // Null on cancel or when the chosen folder does not exist.
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return null;

            string vanillaDir = ManagerSettings.Default.VanillaXwaDirectory;
            // Uses the same trailing-separator test as GetNewInstallDirectory, so the vanilla
            // folder itself is refused too.
            if (!string.IsNullOrEmpty(vanillaDir) && (folder + "\\").StartsWith(vanillaDir + "\\", StringComparison.OrdinalIgnoreCase))
            {
                dispatcher(() =>
                {
                    MessageBox.Show($"The selected directory is a subdirectory of your vanilla X-Wing: Alliance directory. Do NOT select the folder where your vanilla XWA is installed.", "Select mod directory", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                });
                return null;
            }

            return folder;
        }

        /// <summary>
        /// Among sub-folders that XwaSettings.IsXWADirectory accepts, picks the one with the latest
        /// write time; returns the given path when none qualifies and an empty string when the path
        /// is missing.
        /// </summary>
        static string GetMostRecentDirectoryInDirectory(string path)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                return string.Empty;
            var recentDir = new DirectoryInfo(path).GetDirectories().Where(d => XwaSettings.IsXWADirectory(d.FullName)).OrderByDescending(d => d.LastWriteTimeUtc).FirstOrDefault();
            return recentDir?.FullName ?? path;
        }

        /// <summary>
        /// Applied to windows MainCore creates: theme-aware with a forced light theme, Mica
        /// backdrop, modern window style, and a title bar that is not extended and has no back
        /// button.
        /// </summary>
        private static void WindowPropertiesCallback(Window window)
        {
            ThemeManager.SetIsThemeAware(window, true);
            TitleBar.SetExtendViewIntoTitleBar(window, false);
            iNKORE.UI.WPF.Modern.Controls.Helpers.WindowHelper.SetSystemBackdropType(window, iNKORE.UI.WPF.Modern.Helpers.Styles.BackdropType.Mica);
            TitleBar.SetIsBackButtonVisible(window, false);
            iNKORE.UI.WPF.Modern.Controls.Helpers.WindowHelper.SetUseModernWindowStyle(window, true);
            ThemeManager.SetRequestedTheme(window, ElementTheme.Light);
        }

        /// <summary>
        /// Enables LaunchUrl; the command re-queries it whenever Mod is replaced.
        /// </summary>
        public bool CanLaunchUrl => !string.IsNullOrEmpty(Mod?.Url);

        [RelayCommand(CanExecute = nameof(CanLaunchUrl))]
        void LaunchUrl()
        {
            NavigateTo(Mod?.Url);
        }


        /// <summary>
        /// Enables LaunchChangeLog; the command re-queries it whenever ModVersion is replaced.
        /// </summary>
        public bool CanLaunchChangeLog => !string.IsNullOrEmpty(ModVersion?.ChangeLog);

        [RelayCommand(CanExecute = nameof(CanLaunchChangeLog))]
        void LaunchChangeLog()
        {
            NavigateTo(ModVersion?.ChangeLog);
        }

        /// <summary>
        /// Opens only absolute http or https addresses through Process.Start; empty, relative or
        /// other-scheme values are ignored without a message.
        /// </summary>
        void NavigateTo(string url)
        {
            if (string.IsNullOrEmpty(url))
                return;

            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
                return;

            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                return;

            System.Diagnostics.Process.Start(uri.AbsoluteUri);
        }

        /// <summary>
        /// None: no URL, so no download button. Download: a URL without a local file. Redownload: a
        /// URL with a local file. Downloading: a transfer is running and only the cancel button
        /// shows.
        /// </summary>
        public enum DownloadState
        {
            None,
            Download,
            Redownload,
            Downloading
        }
    }
}
