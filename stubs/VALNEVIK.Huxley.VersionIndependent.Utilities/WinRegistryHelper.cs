// Stand-in for the maker's VALNEVIK.Huxley.VersionIndependent.Utilities library: the members its callers use.
using System;
using System.Linq;
using Microsoft.Win32;

namespace VALNEVIK.Huxley.VersionIndependent.Utilities
{
    /// <summary>
    /// Reads the Huxley servers' settings from HKEY_LOCAL_MACHINE\SOFTWARE\VALNEVIK\Huxley.
    /// </summary>
    public class WinRegistryHelper : IWinRegistryHelper
    {
        private const string HuxleyKey = @"SOFTWARE\VALNEVIK\Huxley\";
        private const string AppServerKey = HuxleyKey + "AppServer";
        private const string PortNumberValue = "PortNumber";

        public int? GetServerLocatorPortNumber()
        {
            return GetPortNumber(HuxleyKey + "ServerLocator");
        }

        /// <summary>
        /// A null or empty product version gives the port of the highest installed version.
        /// </summary>
        public int? GetServerPortNumber(string productVersion)
        {
            if (string.IsNullOrEmpty(productVersion))
            {
                var versions = GetInstalledServersVersion();
                if (versions.Length == 0) return null;
                productVersion = versions.Max().ToString();
            }
            return GetPortNumber(AppServerKey + @"\" + productVersion);
        }

        public int? GetLibraryServerPortNumber()
        {
            return GetPortNumber(HuxleyKey + "LibraryServer");
        }

        /// <summary>
        /// Each subkey of AppServer is named by the version of an installed App server.
        /// </summary>
        public Version[] GetInstalledServersVersion()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(AppServerKey))
            {
                return key == null ? new Version[0] : key.GetSubKeyNames().Select(Version.Parse).ToArray();
            }
        }

        private static int? GetPortNumber(string keyName)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(keyName))
            {
                return key == null ? null : key.GetValue(PortNumberValue) as int?;
            }
        }
    }
}
