#region Imports
using Huxley.ServerLocator.Model.ServiceHosts;
#endregion

namespace Huxley.ServerLocator.Model.Host
{
    /// <summary>
    /// Hosts the server locator service
    /// </summary>
    public class ServerLocatorHost : ServerHostBase
    {
        #region Inits
        /// <summary>
        /// General constructor
        /// </summary>
        public ServerLocatorHost() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerLocatorHost"/> class.
        /// </summary>
        /// <param name="serviceHostFactory">The service host factory.</param>
        internal ServerLocatorHost(IServiceHostFactory serviceHostFactory) : base(serviceHostFactory) { }
        #endregion

        #region Host Creation
        /// <summary>
        /// Creates the service hosts.
        /// </summary>
        protected override void CreateServiceHosts()
        {     
            // Closing and clearing first means calling StartServices again replaces the hosts
            // instead of dropping older ones while they are still open.
            CloseServiceHosts();
            ServiceHosts.Clear();

            var serviceLocatorhost = ServiceHostFactory.CreateServiceHost<ServerLocatorServiceHost>();
            
            // The key is the implementation type, which matches the key used by fault recovery in
            // the base class.
            ServiceHosts.TryAdd(serviceLocatorhost.Description.ServiceType, serviceLocatorhost);
        }
        #endregion
    }
}
