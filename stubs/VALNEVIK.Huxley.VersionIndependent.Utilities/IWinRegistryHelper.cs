// Stand-in for the maker's VALNEVIK.Huxley.VersionIndependent.Utilities library: the members its callers use.
using System;

namespace VALNEVIK.Huxley.VersionIndependent.Utilities
{
    /// <summary>
    /// Reads the Huxley servers' settings from the registry.
    /// </summary>
    public interface IWinRegistryHelper
    {
        int? GetServerLocatorPortNumber();
        int? GetServerPortNumber(string productVersion);
        int? GetLibraryServerPortNumber();
        Version[] GetInstalledServersVersion();
    }
}
