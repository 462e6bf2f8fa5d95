using System;
using System.Diagnostics;
using System.ServiceModel;
using Huxley.ServerLocator.Model.ServiceContracts;
using VALNEVIK.Huxley.VersionIndependent.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace Huxley.ServerLocator.Model.ServiceImplementations
{
    public class ServerLocator : IServerLocator
    {
        #region Constants
        /// <summary>
        /// This logger writes to the logging utilities, while host problems go to the event log
        /// through Logger.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region Fields
        private readonly IWinRegistryHelper _winRegistryHelper;
        #endregion

        #region Constructor
        public ServerLocator() : this(new WinRegistryHelper())
        {            
        }

        internal ServerLocator(IWinRegistryHelper winRegistryHelper)
        {
            #region Guard
            Logger.Debug("Entering - ServerLocator()");
            #endregion

            _winRegistryHelper = winRegistryHelper;

            #region Guard
            Logger.Debug("Leaving - ServerLocator()");
            #endregion
        }
        #endregion

        #region Implementation of IServerLocator
        /// <summary>
        /// Returns the Port number of the App server for a given product version.
        /// If no product version is given, the port number of the most recently installed App server is returned.
        /// </summary>
        /// <returns>The Port number of the App server. Returns <code>null</code> if the port number could not be
        /// determined.</returns>
        /// <exception cref="FaultException"></exception>
        public int? GetServerPortNumber(string productVersion)
        {
            #region Guard
            Logger.Debug("Entering - GetServerPortNumber(productVersion={0})", productVersion);
            #endregion

            try
            {
                // A null or empty productVersion is passed to the helper unchanged.
                var portNumber = _winRegistryHelper.GetServerPortNumber(productVersion);

                #region Guard
                Logger.Debug("Server port number={0}", portNumber);
                #endregion

                return portNumber;
            }
            catch (Exception exception)
            {
                #region Guard
                // The exception is logged and rethrown as it is, so WCF decides what fault the
                // client receives.
                Logger.ErrorException("Caught Exception while getting the server port number", exception);
                #endregion

                throw;
            }
            finally
            {
                #region Guard
                Logger.Debug("Leaving - GetServerPortNumber()");
                #endregion
            }
        }

        /// <summary>
        /// Returns the Port number for the library server.
        /// </summary>
        /// <returns>The Port number of the library server. Returns <code>null</code> if the port number
        /// could not be determined.</returns>
        /// <exception cref="FaultException"></exception>
        public int? GetLibraryServerPortNumber()
        {
            #region Guard
            Logger.Debug("Entering - GetLibraryServerPortNumber()");
            #endregion

            try
            {
                var portNumber = _winRegistryHelper.GetLibraryServerPortNumber();

                #region Guard
                Logger.Debug("Library port number={0}", portNumber);
                #endregion

                return portNumber;
            }
            catch (Exception exception)
            {
                #region Guard
                Logger.ErrorException("Caught Exception while getting the library server port number", exception);
                #endregion

                throw;
            }
            finally
            {
                #region Guard
                Logger.Debug("Leaving - GetLibraryServerPortNumber()");
                #endregion
            }
        }

        /// <summary>
        /// Returns an array of version numbers of all the currently installed App Servers
        /// </summary>
        /// <returns>An array of all the version number of the installed App Servers</returns>
        public Version[] GetInstalledServersVersion()
        {
            try
            {
                // Unlike the port lookups, errors here reach the client as a FaultException
                // carrying only a fixed message.
                return _winRegistryHelper.GetInstalledServersVersion();

            }
            catch (Exception exception)
            {
                Logger.ErrorException("Caught Exception while getting an array of installed servers version from registry",  exception);
                throw new FaultException("Caught Exception while getting an array of installed servers version from registry");
            }
        }

        #endregion
    }
}
