using Huxley.ServerLocator.Model.ServiceContracts;
using Huxley.ServerLocator.Model.ServiceHosts;
using Huxley.ServerLocator.Model.ServiceImplementations;
using VALNEVIK.Huxley.VersionIndependent.Utilities;

namespace Huxley.ServerLocator.Model.Host
{
    /// <summary>
    /// Creating this host reads the locator port from the registry and throws when no port is
    /// found.
    /// </summary>
    public class ServerLocatorServiceHost : HuxleyServiceHostBase<IServerLocator, ServiceImplementations.ServerLocator>
    {
        /// <summary>
        /// Recovery needs this parameterless constructor, because both factory methods create hosts
        /// through it.
        /// </summary>
        public ServerLocatorServiceHost()
        {
        }

        /// <summary>
        /// Initialize the instance of a <see cref="ServerLocatorServiceHost"/>
        /// </summary>
        /// <param name="registryHelper">An instance of a <see cref="IWinRegistryHelper"/></param>
        internal ServerLocatorServiceHost(IWinRegistryHelper registryHelper) : base(registryHelper)
        {
        }
    }
}
