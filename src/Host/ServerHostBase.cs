#region Imports
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using Huxley.ServerLocator.Model.ServiceHosts;
#endregion

namespace Huxley.ServerLocator.Model.Host
{
   /// <summary>
    /// A very basic implementation of the Service host model for use the Service Locator process and the Integration Test Process
    /// </summary>
    public abstract class ServerHostBase : IDisposable
    {
        #region Properties
        /// <summary>
		/// Gets the list of the Host.
		/// </summary>
		/// <value>The Service Hosts</value>
        public ConcurrentDictionary<Type, ServiceHostBase> ServiceHosts { get; private set; }

		/// <summary>
		/// Gets the Service Host Factory.
		/// </summary>
		/// <value>The Service Host Factory</value>
        protected IServiceHostFactory ServiceHostFactory { get; private set; }
        #endregion

        #region Inits
        /// <summary>
        /// Initializes a new instance of the <see cref="ServerHostBase"/> class.
        /// </summary>
        protected ServerHostBase() : this(new ServiceHostFactory()) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerHostBase"/> class.
        /// </summary>
        /// <param name="serviceHostFactory">The service host factory.</param>
        internal ServerHostBase(IServiceHostFactory serviceHostFactory)
        {
            // Keyed by the service implementation type, so each service has at most one host and a
            // recovered host replaces the faulted one under the same key.
            ServiceHosts = new ConcurrentDictionary<Type, ServiceHostBase>();
            ServiceHostFactory = serviceHostFactory;
        }
        #endregion

        #region Start/Stop
		/// <summary>
		/// Starts the services.
		/// </summary>
        public void StartServices()
        {
            // Hosts must exist before they are opened; a failure opening one host is logged and
            // does not stop the others from opening.
            CreateServiceHosts();
            OpenServiceHosts();
        }

       /// <summary>
       /// Stops the services.
       /// </summary>
        public void StopServices()
        {
            // Hosts are closed before the dictionary is cleared, since once cleared they can no
            // longer be reached to close.
            CloseServiceHosts();
            ServiceHosts.Clear();
        }
        #endregion

        #region Host Creation

        /// <summary>
		/// Creates the service hosts.
		/// </summary>
        protected abstract void CreateServiceHosts();
        #endregion

        #region Host Open/Close
		/// <summary>
		/// Opens the service hosts.
		/// </summary>
        protected void OpenServiceHosts()
        {
            foreach (ServiceHostBase host in ServiceHosts.Values)
            {
                OpenServiceHost(host);
            }
        }

		/// <summary>
		/// Closes the service hosts.
		/// </summary>
        protected void CloseServiceHosts()
        {
			// Hosts already closed or closing are skipped, because closing them again would only
			// raise errors that get logged.
			var serviceHosts = ServiceHosts.Values.Where(sh => 
                ((sh.State != CommunicationState.Closed) && (sh.State != CommunicationState.Closing)));

        	foreach (var host in serviceHosts)
            {
                CloseServiceHost(host);
            }
        }

		/// <summary>
		/// Opens the service host.
		/// </summary>
		/// <param name="serviceHost">The service host.</param>
        internal void OpenServiceHost(ServiceHostBase serviceHost)
        {
            if (serviceHost == null) return;

            Type type = serviceHost.Description.ServiceType;
            // The fault handler is attached before Open so a fault raised while opening is still
            // handled and can trigger recovery.
            serviceHost.Faulted += OnServiceHostFaulted;
            try 
            {
                serviceHost.Open();
            }
            catch(Exception e)
            {
                // Open failures are logged rather than rethrown, so StartServices can return with
                // some hosts not opened.
                WriteLoggerEntry(string.Format(Constants.ServerHost_ErrorOnOpeningService, type, e.Message), EventLogEntryType.Error);
            }

        }

		/// <summary>
		/// Closes a service host.
		/// </summary>
		/// <param name="serviceHost">The service host.</param>
        private void CloseServiceHost(ServiceHostBase serviceHost)
        {
            Type type = serviceHost.Description.ServiceType;
            try
            {
                // Detaching first keeps a fault raised during Close from starting a recovery while
                // the service is being stopped.
                serviceHost.Faulted -= OnServiceHostFaulted;
                serviceHost.Close();
            }
            catch(Exception e)
            {
                WriteLoggerEntry(string.Format(Constants.ServerHost_ErrorOnClosingService, type, e.Message), EventLogEntryType.Error);
                try 
                {
                    // Abort is the fallback when Close throws; its own failure is only logged, so
                    // stopping always continues to the next host.
                    serviceHost.Abort();
                }
                catch(Exception ex)
                {
                    WriteLoggerEntry(string.Format(Constants.ServerHost_ErrorOnAbortingService, type, ex.Message), EventLogEntryType.Error);
                }
            }
        }
        #endregion
        #region Recovery
		/// <summary>
		/// Called when service host faulted.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnServiceHostFaulted(object sender, EventArgs e)
        {
            var host = sender as ServiceHost;

            // Only hosts that track their own fault count can be recovered, because the retry
            // limit is read from the host itself.
            if (host == null || !(host is IServiceHostFaultStats))
                throw new ArgumentException("Expected ServiceHost/IServiceHostFaultStats","sender");

            Type hostType = host.Description.ServiceType;

            WriteLoggerEntry(string.Format(Constants.ServerHost_ServiceHostFaulted, hostType),EventLogEntryType.Error);

            // The handler is detached and the host aborted before the key check, so a faulted host
            // is always torn down even when it cannot be replaced.
            host.Faulted -= OnServiceHostFaulted;
            host.Abort();

            // A missing key means the services were stopped, or the host was never registered, so
            // no replacement is created.
            if(!ServiceHosts.ContainsKey(hostType))
            {
                WriteLoggerEntry(string.Format(Constants.ServerHost_CannotRecoverHost,hostType),EventLogEntryType.Error);
                return;
            }

            var faultedHostStats = (IServiceHostFaultStats)host;
            faultedHostStats.FaultedCount++;

            // The count is carried over to each new host, so MaxFaultRetries limits restarts over
            // the whole run. With a limit of 3, the fourth fault is not restarted.
            if (faultedHostStats.FaultedCount <= faultedHostStats.MaxFaultRetries)
            {
                WriteLoggerEntry(string.Format(Constants.ServerHost_RestartingFaultedService, hostType),EventLogEntryType.Information);
                var newHost = ServiceHostFactory.CreateServiceHost(host.GetType());
                ((IServiceHostFaultStats)newHost).FaultedCount = faultedHostStats.FaultedCount;

                // The new host replaces the faulted one before it is opened, so a fault during
                // Open finds the key and counts as another retry.
                ServiceHosts[hostType] = newHost;
                OpenServiceHost(newHost);
            } 
        }
        #endregion

        #region Logger
        /// <summary>
		/// Writes the logger entry.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="type">The type.</param>
        internal void WriteLoggerEntry(string message, EventLogEntryType type = EventLogEntryType.Information)
        {
            // A new event log handle is opened for each entry and disposed straight away.
            using (var logger = new Logger())
            {
                try
                {
                    // Logging failures are swallowed so a broken event log cannot break opening,
                    // closing or recovery.
                    logger.WriteEntry(message, type);
                }
                catch { } // squashed!
            }
        }
        #endregion

        #region IDisposable Members
		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public virtual void Dispose()
        {
            // Dispose only stops the services; stopping never throws on host errors because close
            // and abort failures are logged.
            StopServices();
            GC.SuppressFinalize(this);
        }
        #endregion


    }
}
