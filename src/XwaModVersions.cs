/*
 * Defines the JSON shape of the mod catalogue, made of mods, their versions and their download
 * sources, and loads that catalogue. DownloadModVersions tries the URL first, then a file with the
 * same name in the local packages folder, and deserializes whichever text it got with Json.NET. It
 * returns null when the URL is empty or when neither source yields any text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace XwaInstallerManager
{
    public sealed class XwaModSourceUrl
    {
        public string SourceName { get; set; } = string.Empty;
        public string Url { get; set; } = string.Empty;
    }

    public sealed class XwaModVersion
    {
        /// <summary>
        /// A fixed invariant-culture layout with minute precision and a literal UTC suffix.
        /// </summary>
        private const string DateTimeFormat = "yyyy-MM-dd HH:mm 'UTC'";

        public string Version { get; set; } = string.Empty;
        public string InstallerFileName { get; set; } = string.Empty;
        public string Date { get; set; }
        public string ChangeLog { get; set; } = string.Empty;

        /// <summary>
        /// Get-only lists: when deserializing, Json.NET fills the existing list instead of
        /// replacing it.
        /// </summary>
        public List<XwaModSourceUrl> Sources { get; } = new();

        public string PrerequisiteModId { get; set; } = string.Empty;
        public string PrerequisiteVersion { get; set; } = string.Empty;

        [JsonIgnore]
        public DateTime DateUtc
        {
            get
            {
                // A null or mismatched Date leaves result at DateTime.MinValue. The styles make a
                // parsed value a UTC DateTime.
                DateTime.TryParseExact(Date, DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var result);
                return result;
            }
            // Seconds and anything smaller are dropped, so a set followed by a get returns the
            // time truncated to the minute.
            set => Date = value.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }
        public bool IsBaseVersion { get; set; }
    }

    public sealed class XwaMod
    {
        public string ModId { get; set; } = string.Empty;
        public string BaseKey { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string ShortName { get; set; } = string.Empty;
        public string Company { get; set; } = string.Empty;
        public string Url { get; set; } = string.Empty;
        public List<XwaModVersion> Versions { get; } = new();
    }

    public sealed class XwaModVersions
    {
        public static XwaModVersions DownloadModVersions(string contentUrl)
        {
            if (string.IsNullOrEmpty(contentUrl))
                return null;
            var contents = WebClientHelpers.DownloadText(contentUrl);

            // try to read it from a local file
            if (string.IsNullOrEmpty(contents))
            {
                try
                {
                    // Only the last segment of the URL is kept, so a catalogue URL ending in
                    // name.json maps to name.json in the packages folder.
                    var file = Path.Combine(GlobalSettings.InstallerPackagesFolder, Path.GetFileName(contentUrl));
                    if (File.Exists(file))
                    {
                        contents = File.ReadAllText(file, GlobalSettings.Encoding);
                    }
                }
                catch
                {
                    // A read error is treated the same as a missing file.
                    contents = null;
                }
            }

            if (string.IsNullOrEmpty(contents))
            {
                return null;
            }

            // Malformed JSON throws from here to the caller, and JSON that is the literal null
            // returns null.
            return JsonConvert.DeserializeObject<XwaModVersions>(contents);
        }

        public List<XwaMod> Mods { get; } = new();
    }
}
