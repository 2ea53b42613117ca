/*
 * Tests three things in ViewModel: the version string it shows, which commands are told to requery
 * CanExecute when package state changes, and when XwaManager can be launched. The last test
 * changes the shared ManagerSettings.Default and restores it in a finally block.
 */
using System;
using System.IO;
using Xunit;

namespace XwaInstallerManager.Tests
{
    public class ViewModelTests
    {
        [Fact]
        public void StartShowsTheVersionWithoutMetadata()
        {
            // The version must be exactly three dot-separated numbers, with no fourth part or
            // metadata suffix.
            Assert.Matches(@"^\d+\.\d+\.\d+$", new ViewModel().AssemblyVersionString);
        }

        [Fact]
        public void CommandsAreToldWhenWhatTheyDependOnChanges()
        {
            var viewModel = new ViewModel();
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            // No file is ever written at this path, and the package starts with no mod and no
            // version.
            viewModel.Packages.AddOrUpdatePackage(null, path, DateTime.MinValue, null, null);
            var package = viewModel.Packages.Packages[0];
            // told collects the events in the order they fire, so the final assert checks both
            // which events fired and their order.
            var told = string.Empty;
            viewModel.CheckForUpdatesCommand.CanExecuteChanged += (sender, e) => told += "update ";
            viewModel.OpenSettingsWindowCommand.CanExecuteChanged += (sender, e) => told += "settings ";
            package.LaunchUrlCommand.CanExecuteChanged += (sender, e) => told += "url ";
            package.LaunchChangeLogCommand.CanExecuteChanged += (sender, e) => told += "changelog ";

            package.DownloadVisibilityState = XwaPackage.DownloadState.Downloading;
            // While any package is downloading, update checks are off. The state change must raise
            // CanExecuteChanged on both view-model commands.
            Assert.False(viewModel.CheckForUpdatesCommand.CanExecute(null));
            // Adding the same path again updates the listed package. It now has a mod URL and a
            // changelog, so its two launch commands must be told.
            viewModel.Packages.AddOrUpdatePackage(null, path, DateTime.MinValue,
                new XwaMod { Url = "https://example.com/mod" }, new XwaModVersion { ChangeLog = "https://example.com/log" });

            Assert.Equal("update settings url changelog ", told);
            Assert.True(package.LaunchUrlCommand.CanExecute(null));
        }

        [Fact]
        public void XwaManagerLaunchesOnlyFromTheModDirectory()
        {
            var viewModel = new ViewModel();
            var modDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(modDirectory, "XwaManager"));
            // An empty file is enough, so the launch check looks only for
            // XwaManager\XwaManager.exe under the mod directory.
            File.WriteAllText(Path.Combine(modDirectory, "XwaManager", "XwaManager.exe"), string.Empty);
            try
            {
                // The stored main directory is not this new temp folder, so launching starts off.
                Assert.False(viewModel.CanLaunchXwaManager);
                ManagerSettings.Default.MainXwaDirectory = modDirectory;
                Assert.True(viewModel.CanLaunchXwaManager);
            }
            finally
            {
                // Reload runs in finally so the changed directory does not outlast this test, even
                // when an assert fails.
                ManagerSettings.Default.Reload();
                Directory.Delete(modDirectory, true);
            }
        }
    }
}
