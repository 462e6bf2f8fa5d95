using System.ServiceModel;

namespace Huxley.ServerLocator.Model.ServiceHosts
{
    /// <summary>
    /// Interface for a service host factory.
    /// This is used by the Service Locator Host when recovering the services
    /// </summary>
    public interface IServiceHostFactory
    {
        T CreateServiceHost<T>() where T : ServiceHostBase, new();
        /// <summary>
        /// The type must derive from ServiceHostBase; recovery passes the faulted host's runtime
        /// type here.
        /// </summary>
        ServiceHostBase CreateServiceHost(System.Type type);
    }
}
