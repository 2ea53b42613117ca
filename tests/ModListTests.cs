/*
 * Checks how XwaModVersions reads a JSON mod list through Newtonsoft.Json. Both tests parse the
 * same two-mod list. Its first mod has a full release with one download source and a patch that
 * names a prerequisite and writes its date in another form.
 */
using System;
using Newtonsoft.Json;
using Xunit;

namespace XwaInstallerManager.Tests
{
    public class ModListTests
    {
        private const string ModList = @"{
  ""Mods"": [
    { ""ModId"": ""TFTC"", ""Name"": ""Tour of Duty"", ""Url"": ""https://example.com/tftc"",
      ""Versions"": [
        { ""Version"": ""1.2"", ""InstallerFileName"": ""TFTC_Full_1.2.zip"", ""Date"": ""2024-05-06 07:08 UTC"",
          ""Sources"": [ { ""SourceName"": ""Main"", ""Url"": ""https://example.com/files/"" } ] },
        { ""Version"": ""1.3"", ""InstallerFileName"": ""TFTC_Patch_1.3.zip"", ""Date"": ""6 May 2024"",
          ""PrerequisiteModId"": ""TFTC"" }
      ] },
    { ""ModId"": ""XWAU"", ""Name"": ""Upgrade"", ""Versions"": [] }
  ]
}";

        [Fact]
        public void ListFillsModsVersionsAndSources()
        {
            var modVersions = JsonConvert.DeserializeObject<XwaModVersions>(ModList);

            Assert.Equal(new[] { "TFTC", "XWAU" }, modVersions.Mods.ConvertAll(t => t.ModId));
            var versions = modVersions.Mods[0].Versions;
            Assert.Equal(2, versions.Count);
            Assert.Equal("https://example.com/files/", versions[0].Sources[0].Url);
            // A version with no Sources in the JSON must still give an empty list, not null.
            Assert.Empty(versions[1].Sources);
            Assert.Equal("TFTC", versions[1].PrerequisiteModId);
            // "2024-05-06 07:08 UTC" must become 07:08 on 6 May 2024, marked as UTC by the next
            // assert.
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 0), versions[0].DateUtc);
            Assert.Equal(DateTimeKind.Utc, versions[0].DateUtc.Kind);
        }

        [Fact]
        public void BadDateOrNoAddressGivesNoValue()
        {
            var modVersions = JsonConvert.DeserializeObject<XwaModVersions>(ModList);

            // The patch's date, written as "6 May 2024", must give DateTime.MinValue instead of a
            // parse error.
            Assert.Equal(DateTime.MinValue, modVersions.Mods[0].Versions[1].DateUtc);
            // A null address must give null, not an exception.
            Assert.Null(XwaModVersions.DownloadModVersions(null));
        }
    }
}
