#region Imports
using System;
using System.ServiceModel;
#endregion

namespace Huxley.ServerLocator.Model.ServiceHosts
{
    /// <summary>
    /// A simple implementation of a Host Factory used by the Host and itegration test project
    /// </summary>
    public class ServiceHostFactory : IServiceHostFactory
    {
        #region IServiceHostFactory Members
		/// <summary>
		/// Creates the service host.
		/// </summary>
		/// <typeparam name="T">The type of service host</typeparam>
		/// <returns>An instace of the service host.</returns>
        public T CreateServiceHost<T>() where T: ServiceHostBase, new()
        {
            // The new() constraint allows creation without reflection; the host constructor does
            // all endpoint setup.
            return new T();
        }
        #endregion

        #region IServiceHostFactory Members
		/// <summary>
		/// Creates the service host.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns></returns>
        public ServiceHostBase CreateServiceHost(Type type)
        {
            // The type is checked before reflection so a wrong type fails with ArgumentException
            // rather than a cast error.
            if (!typeof(ServiceHostBase).IsAssignableFrom(type))
                throw new ArgumentException("type");

            // A public parameterless constructor is required; otherwise Activator throws.
            return (ServiceHostBase)Activator.CreateInstance(type);
        }
        #endregion
    }
}
