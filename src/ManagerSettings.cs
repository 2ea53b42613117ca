using System.Configuration;

namespace XwaInstallerManager
{
    /// <summary>
    /// Settings kept between starts. User settings are saved per user by Save(); the alternate DNS
    /// server is an application setting, read from the program's config file.
    /// </summary>
    public sealed class ManagerSettings : ApplicationSettingsBase
    {
        public static ManagerSettings Default { get; } = (ManagerSettings)Synchronized(new ManagerSettings());

        /// <summary>
        /// "Main channel" stands for GlobalSettings.XwaInstallerPackagesUrl; any other value is a
        /// list's address.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Main channel")]
        public string UpdateChannel
        {
            get => (string)this[nameof(UpdateChannel)];
            set => this[nameof(UpdateChannel)] = value;
        }

        /// <summary>
        /// The folder that holds the installed mods. Empty, never null, until it is chosen, since
        /// Path.Combine reads it.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MainXwaDirectory
        {
            get => (string)this[nameof(MainXwaDirectory)];
            set => this[nameof(MainXwaDirectory)] = value;
        }

        /// <summary>
        /// The unmodified game that full packages are copied from.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string VanillaXwaDirectory
        {
            get => (string)this[nameof(VanillaXwaDirectory)];
            set => this[nameof(VanillaXwaDirectory)] = value;
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("8.8.8.8")]
        public string AlternateDnsServer => (string)this[nameof(AlternateDnsServer)];
    }
}
