/*
 * Tests XwaPackage and XwaPackages against real files in a fresh temporary folder that each test
 * creates and deletes. It checks how file names split into a base name and a full-package flag. It
 * builds zip archives entry by entry to see which layouts CheckValidPackage accepts. It also
 * checks that adding a path already in the list updates that entry in place.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace XwaInstallerManager.Tests
{
    /// <summary>
    /// OnPackagePathChanged calls shlwapi, which Mono lacks, for a file that exists. So each path
    /// is set before its file is written.
    /// </summary>
    public sealed class PackageTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own GUID-named folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public PackageTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The recursive delete removes every zip a test wrote. It runs after each test.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void FileNameGivesBaseNameAndKind()
        {
            // "MyMod_Full_1.zip" counts as a full package. "MyMod_Full.zip", with nothing after
            // Full, does not, and neither does plain "MyMod.zip". All three give the base name
            // MyMod.
            var full = new XwaPackage(null, Path.Combine(_folder, "MyMod_Full_1.zip"));
            var notFull = new XwaPackage(null, Path.Combine(_folder, "MyMod_Full.zip"));
            var plain = new XwaPackage(null, Path.Combine(_folder, "MyMod.zip"));

            Assert.Equal(new[] { "MyMod", "MyMod", "MyMod" }, new[] { full.PackageBaseName, notFull.PackageBaseName, plain.PackageBaseName });
            Assert.Equal(new[] { true, false, false }, new[] { full.IsFullPackage, notFull.IsFullPackage, plain.IsFullPackage });
            // A new package starts with DownloadState.None.
            Assert.Equal(XwaPackage.DownloadState.None, full.DownloadVisibilityState);
        }

        [Fact]
        public void OnlyRootScriptAndMetadataMakeAValidPackage()
        {
            // Both files sit at the archive root here. An extra "Data/" folder entry does not
            // spoil the check.
            Assert.True(CheckPackage("valid.zip", "script.nsi", "Package.json", "Data/"));
            // The same two files under a subfolder are rejected.
            Assert.False(CheckPackage("nested.zip", "sub/script.nsi", "sub/Package.json"));
            Assert.False(CheckPackage("nojson.zip", "script.nsi"));

            var notZip = new XwaPackage { PackagePath = Path.Combine(_folder, "notzip.zip") };
            File.WriteAllText(notZip.PackagePath, "not a zip");
            // A file that is not a zip must give false, not an exception.
            Assert.False(notZip.CheckValidPackage());
        }

        [Fact]
        public void SameFileNameUpdatesTheListedPackage()
        {
            var packages = new XwaPackages();
            var oldMod = new XwaMod { Name = "Old" };
            var newMod = new XwaMod { Name = "New" };
            var newVersion = new XwaModVersion { Version = "2" };

            packages.AddOrUpdatePackage(null, Path.Combine(_folder, "MyMod_Full_1.zip"), DateTime.MinValue, oldMod, new XwaModVersion());
            // The upper-case path matches the first one. Names are compared without regard to
            // case, so the listed package takes the new mod, version and date instead of being
            // added a second time.
            packages.AddOrUpdatePackage(null, Path.Combine(_folder, "MYMOD_FULL_1.ZIP"), new DateTime(2024, 1, 1), newMod, newVersion);

            var package = Assert.Single(packages.Packages);
            Assert.Same(newMod, package.Mod);
            Assert.Same(newVersion, package.ModVersion);
            Assert.Equal(new DateTime(2024, 1, 1), package.PackageDate);
        }

        private bool CheckPackage(string fileName, params string[] entries)
        {
            var package = new XwaPackage { PackagePath = Path.Combine(_folder, fileName) };
            // The archive is written fully before CheckValidPackage opens it, because disposing it
            // at the end of the using block flushes it.
            using (var archive = ZipFile.Open(package.PackagePath, ZipArchiveMode.Create))
            {
                foreach (var entry in entries)
                {
                    // Each entry holds its own name as text, so Package.json contains no real
                    // JSON. The valid case shows the check does not need to parse it.
                    using (var writer = new StreamWriter(archive.CreateEntry(entry).Open(), Encoding.UTF8))
                    {
                        writer.Write(entry);
                    }
                }
            }
            return package.CheckValidPackage();
        }
    }
}
