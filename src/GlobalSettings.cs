using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace XwaInstallerManager
{
    /// <summary>
    /// Fixed settings that the user does not edit, unlike ManagerSettings.
    /// </summary>
    public static class GlobalSettings
    {
        /// <summary>
        /// Downloads land beside the program, so the manager keeps its packages wherever it is
        /// copied.
        /// </summary>
        public static string InstallerPackagesFolder { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InstallerPackages");

        /// <summary>
        /// The address that the "Main channel" update channel stands for. The real list's address
        /// is not known here, so this one is a placeholder: set the update channel to a list's
        /// address in the settings.
        /// </summary>
        public static string XwaInstallerPackagesUrl { get; } = "https://example.com/XwaInstallerPackages/XwaModVersions.json";

        public static Encoding Encoding { get; } = Encoding.UTF8;

        /// <summary>
        /// The DNS server that the last download attempts ask, read from ManagerSettings so that a
        /// config file can point it elsewhere.
        /// </summary>
        public static IPEndPoint AlternateEndPoint => new(IPAddress.Parse(ManagerSettings.Default.AlternateDnsServer), 53);

        /// <summary>
        /// The caller owns the handler and disposes it, so the client leaves it alone.
        /// </summary>
        public static HttpClient CreateHttpClient(HttpMessageHandler handler)
        {
            return new HttpClient(handler, false);
        }
    }
}
