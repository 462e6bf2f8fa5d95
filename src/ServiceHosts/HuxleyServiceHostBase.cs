#region Imports
using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using VALNEVIK.Huxley.VersionIndependent.Utilities;
#endregion

namespace Huxley.ServerLocator.Model.ServiceHosts
{
    /// <summary>
    /// Host for all the Service Locator services.
    /// </summary>
    public abstract class HuxleyServiceHostBase<TContract, TImplementation> : ServiceHost,
                                                                              IServiceHostFaultStats
    {
        #region Constants
        /// <summary>
        /// Three restarts per service over the process lifetime, counted across replacement hosts.
        /// </summary>
        private const int maxFaultRetries = 3;  
        #endregion
        #region Private Fields
        private IWinRegistryHelper _winRegistryHelper; 
        #endregion

        protected HuxleyServiceHostBase()
            : base(typeof(TImplementation))
        {
            Initialize(new WinRegistryHelper());
        }

        /// <summary>
        /// Initializes a new instance of <see cref="HuxleyServiceHostBase{TContract,TImplementation}"/>
        /// </summary>
        /// <param name="winRegistryHelper">A <see cref="IWinRegistryHelper"/></param>
        internal HuxleyServiceHostBase(IWinRegistryHelper winRegistryHelper)
            : base(typeof(TImplementation))
        {
            Initialize(winRegistryHelper);
        }
        #region IServiceHostFaultStats Members
		/// <summary>
		/// Gets the max fault retries.
		/// </summary>
		/// <value>The max fault retries.</value>
        public int MaxFaultRetries
        {
            get { return maxFaultRetries; }
        }
        #endregion

        #region IServiceHostFaultStats Members
		/// <summary>
		/// Gets or sets the faulted count.
		/// </summary>
		/// <value>The faulted count.</value>
        public int FaultedCount { get; set; }
        #endregion

         /// <summary>
        /// Initializes the service.
        /// </summary>
        /// <param name="winRegistryHelper">The registry helper used to look up the Server Locator port number.</param>
        private void Initialize(IWinRegistryHelper winRegistryHelper)
        {
            _winRegistryHelper = winRegistryHelper;

            //get the port number
            var serviceLocatorPortNumber = _winRegistryHelper.GetServerLocatorPortNumber();
            if (serviceLocatorPortNumber == null)
            {
                var exceptionString = Constants.HuxleyServiceHostBase_CannotFindServerLocatorPortNumber;
                WriteErrorToLog(exceptionString);
                // A missing port makes the constructor throw, so hosts cannot be created, even
                // during fault recovery.
                throw new Exception(exceptionString);
            }

            // The contract type name is used as the last segment of the endpoint address.
            string serviceName = typeof(TContract).Name.Split('.').Last();
            string url = string.Format(Constants.HuxleyServiceHostBase_FullEndpointAddress, serviceLocatorPortNumber.Value, serviceName);

            // A single basic HTTP endpoint is used, at the address built from the resource format,
            // the port and the contract name.
            AddServiceEndpoint(typeof(TContract), new BasicHttpBinding(), new Uri(url));
        }

        #region Logger
		/// <summary>
		/// Writes the error to log.
		/// </summary>
		/// <param name="message">The message.</param>
        internal void WriteErrorToLog(string message)
        {
            // Errors writing to the event log are swallowed so the original failure is still
            // thrown.
            using (var logger = new Logger())
            {
                try
                {
                    logger.WriteEntry(message, EventLogEntryType.Error);
                }
                catch { } // squashed!
            }
        }
        #endregion
    }
}
